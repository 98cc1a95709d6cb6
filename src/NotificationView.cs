/*
 * Badge that counts actionable items and shows the number, or hides when there are none.
 * Serialized flags choose which sources count: affordable store items, claimable achievement ranks
 * and pending Facebook requests. It refreshes one frame after being enabled, and again whenever
 * coins, gems or the request list change.
 */
using UnityEngine;
using System.Collections;

public class NotificationView : MonoBehaviour
{
	// LEGACY: Used for plist serialization. Do not modify!
	[SerializeField]
	private bool	store;
	[SerializeField]
	private bool	achievements;
	[SerializeField]
	private bool	requests;
	
	// Private
	private tk2dTextMesh	textMeshText;
	
	// Methods
	private void Awake()
	{
        // Root
		this.textMeshText = this.gameObject.FindChild("Text").GetComponent<tk2dTextMesh>();
	}
	
	private void OnEnable()
	{
		Currency.OnCoinsChanged += Currency_OnCoinsChanged;
		Currency.OnGemsChanged += Currency_OnGemsChanged;
		Messages.OnRequestsDataChanged += Messages_OnRequestsDataChanged;
		
		Coroutine.Create(this, this.CoroutineDelayedRefresh());
	}
	
	private void OnDisable()
	{
		Currency.OnCoinsChanged -= Currency_OnCoinsChanged;
		Currency.OnGemsChanged -= Currency_OnGemsChanged;
		Messages.OnRequestsDataChanged -= Messages_OnRequestsDataChanged;
	}

    private void Currency_OnCoinsChanged()
    {
        this.Refresh();
    }

    private void Currency_OnGemsChanged()
    {
        this.Refresh();
    }

	private void Messages_OnRequestsDataChanged()
	{
		this.Refresh();
	}

	private void Refresh()
    {
        int count = 0;

        // Counts unlocked power-ups below their maximum rank whose next price is affordable,
        // extras not yet bought, and locked characters.
        if (store == true)
        {
            for (int i = 0; i < Store.config.powerUps.Length; i++)
            {
                // A rank below the number of prices means another upgrade exists; with 3 prices,
                // rank 3 is the maximum and is skipped.
                if (Store.IsPowerUpUnlocked(i) == true && Store.GetRank(i) < Store.config.powerUps[i].prices.Length)
                {
                    if (Currency.CanAfford(Store.config.powerUps[i].prices[StorePrefs.PowerUpRank[i]], Store.config.powerUps[i].priceTypes[StorePrefs.PowerUpRank[i]]) == true)
                        count++;
                }
            }

            for (int i = 0; i < Store.config.extras.Length; i++)
            {
                if (Store.IsExtraPurchased(i) == false)
                {
                    if (Currency.CanAfford(Store.config.extras[i].price, Store.config.extras[i].priceType) == true)
                        count++;
                }
            }

            for (int i = 0; i < Store.config.characters.Length; i++)
            {
                if (Store.IsCharacterUnlocked(i) == false)
                {
                    // A character counts once if either of its two price options is affordable.
                    if (Currency.CanAfford(Store.config.characters[i].valueA, Store.config.characters[i].valueTypeA, i) == true ||
                        Currency.CanAfford(Store.config.characters[i].valueB, Store.config.characters[i].valueTypeB, i) == true)
                        count++;
                }
            }
        }

        if (achievements == true)
        {
            for (int i = 0; i < Achievements.config.achievements.Length; i++)
            {
                int rank = Achievements.GetRank(i);
                int progress = Achievements.GetProgress(i);

                // The rank indexes the next condition; once the rank reaches the number of
                // conditions, the achievement no longer counts.
                if (rank < Achievements.config.achievements[i].conditions.Length && progress >= Achievements.config.achievements[i].conditions[rank])
                    count++;
            }
        }

        if (requests == true)
        {
            if (DalrilinSocial.IsLoggedInFacebook == true)
            {
                // Requests count only while logged in, even if the cached list still holds
                // entries.
                count += Messages.RequestsData.Count;
            }
        }

        // At zero, both renderers are turned off and the old text is left as it was.
        if (count > 0)
        {
            this.renderer.enabled = true;
            this.textMeshText.renderer.enabled = true;
            this.textMeshText.text = count.ToString();
        }
        else
        {
            this.renderer.enabled = false;
            this.textMeshText.renderer.enabled = false;
        }
    }

	private IEnumerator CoroutineDelayedRefresh()
	{
		// Prevent Awake and OnEnable from being executed too soon
		yield return null;

		this.Refresh();
	}
}

/*
 * One character card in the store, offering up to two buy options, A and B, each priced in coins
 * or gems; A may instead require a count of owned collectibles. Setting a price, a currency type
 * or the unlocked flag redraws the card, so Awake must have run first. A successful click spends
 * the currency, or for A just checks the owned count. It then marks the card unlocked, swaps the
 * buy buttons for the select toggle and raises OnBuy.
 */
using UnityEngine;

class StoreCharacterView : MonoBehaviour
{
    private GameObject badge;
    private tk2dUIToggleButton toggleSelect;
    private tk2dUIItem buttonBuyA;
    private tk2dTextMesh textMeshBuyA;
    private tk2dSprite spriteBuyA;
    private tk2dUIItem buttonBuyB;
    private tk2dTextMesh textMeshBuyB;
    private tk2dSprite spriteBuyB;

    private CurrencyType valueTypeA;
    private CurrencyType valueTypeB;
    private int valueA;
    private int valueB;
    private int valueAOwned;
    private bool unlocked;
    private bool selected;

    public event Callback<StoreCharacterView> OnBuy = delegate { };

    public int ID { get; set; }

    public int ValueA { get { return valueA; } set { valueA = value; RefreshPrices(); } }
    public int ValueB { get { return valueB; } set { valueB = value; RefreshPrices(); } }
    /// <summary>
    /// Changing a type redraws the buttons but not the price text, which only the value setters
    /// refresh; set the type before the values for collectible text to show the owned count.
    /// </summary>
    public CurrencyType ValueTypeA { get { return valueTypeA; } set { valueTypeA = value; RefreshButtons(); } }
    public CurrencyType ValueTypeB { get { return valueTypeB; } set { valueTypeB = value; RefreshButtons(); } }
    public int ValueAOwned { get { return valueAOwned; } set { valueAOwned = value; RefreshPrices(); } }
    public bool Unlocked { get { return unlocked; } set { unlocked = value; RefreshButtons(); } }
    /// <summary>
    /// Backed directly by the toggle's on state.
    /// </summary>
    public bool Selected { get { return toggleSelect.IsOn; } set { toggleSelect.IsOn = value; } }

    private void Awake()
    {
        badge = gameObject.FindChild("Badge");
        toggleSelect = gameObject.FindChild("ToggleSelect").GetComponent<tk2dUIToggleButton>();
        buttonBuyA = gameObject.FindChild("ButtonBuyA").GetComponent<tk2dUIItem>();
        textMeshBuyA = gameObject.FindChild("ButtonBuyA/Text").GetComponent<tk2dTextMesh>();
        spriteBuyA = gameObject.FindChild("ButtonBuyA/Icon").GetComponent<tk2dSprite>();
        buttonBuyB = gameObject.FindChild("ButtonBuyB").GetComponent<tk2dUIItem>();
        textMeshBuyB = gameObject.FindChild("ButtonBuyB/Text").GetComponent<tk2dTextMesh>();
        spriteBuyB = gameObject.FindChild("ButtonBuyB/Icon").GetComponent<tk2dSprite>();
    }
    private void OnEnable()
    {
        buttonBuyA.OnClick += buttonBuyA_OnClick;
        buttonBuyB.OnClick += buttonBuyB_OnClick;
    }
    private void OnDisable()
    {
        buttonBuyA.OnClick -= buttonBuyA_OnClick;
        buttonBuyB.OnClick -= buttonBuyB_OnClick;
    }

    private void buttonBuyA_OnClick()
    {
        if (valueTypeA == CurrencyType.Coins)
        {
            // A failed spend opens the currency screen on tab 0 for coins or tab 1 for gems, and
            // the card stays locked.
            if (!Currency.TrySpendCoins(valueA)) { CurrencyUI.ShowTab(0); return; }
            Buy();
        }
        else if (valueTypeA == CurrencyType.Gems)
        {
            if (!Currency.TrySpendGems(valueA)) { CurrencyUI.ShowTab(1); return; }
            Buy();
        }
        else
        {
            // Any other A type is treated as a collectible requirement: with 7 owned and 10 needed
            // nothing happens, and meeting the count spends nothing.
            if (valueAOwned < valueA) return;
            Buy();
        }
    }
    /// <summary>
    /// B acts only for coins or gems; clicks with any other type do nothing.
    /// </summary>
    private void buttonBuyB_OnClick()
    {
        if (valueTypeB == CurrencyType.Coins)
        {
            if (!Currency.TrySpendCoins(valueB)) { CurrencyUI.ShowTab(0); return; }
            Buy();
        }
        else if (valueTypeB == CurrencyType.Gems)
        {
            if (!Currency.TrySpendGems(valueB)) { CurrencyUI.ShowTab(1); return; }
            Buy();
        }
    }

    private void RefreshPrices()
    {
        if (valueTypeA == CurrencyType.Collectible)
        {
            // Shows owned over needed, e.g. 7/10.
            textMeshBuyA.text = valueAOwned + "/" + valueA;
        }
        else
        {
            textMeshBuyA.text = valueA + string.Empty;
        }
        textMeshBuyB.text = valueB + string.Empty;
    }
    private void RefreshButtons()
    {
        if (unlocked)
        {
            if (badge != null) badge.SetActive(false);
            buttonBuyA.gameObject.SetActive(false);
            buttonBuyB.gameObject.SetActive(false);
            toggleSelect.gameObject.SetActive(true);
        }
        else
        {
            if (badge != null) badge.SetActive(true);
            // A button is hidden when its type is None; only coin and gem types get a color and
            // icon, others keep their current look.
            buttonBuyA.gameObject.SetActive(valueTypeA != CurrencyType.None);
            if (valueTypeA == CurrencyType.Coins)
            {
                textMeshBuyA.color = new Color32(255, 142, 0, 255);
                spriteBuyA.SetSprite("Coins");
            }
            else if (valueTypeA == CurrencyType.Gems)
            {
                textMeshBuyA.color = new Color32(89, 158, 216, 255);
                spriteBuyA.SetSprite("Gems");
            }
            buttonBuyB.gameObject.SetActive(valueTypeB != CurrencyType.None);
            if (valueTypeB == CurrencyType.Coins)
            {
                textMeshBuyB.color = new Color32(255, 142, 0, 255);
                spriteBuyB.SetSprite("Coins");
            }
            else if (valueTypeB == CurrencyType.Gems)
            {
                textMeshBuyB.color = new Color32(89, 158, 216, 255);
                spriteBuyB.SetSprite("Gems");
            }
            toggleSelect.gameObject.SetActive(false);
        }
    }

    private void Buy()
    {
        // Sets the field directly instead of through Unlocked, then redraws once before notifying
        // listeners.
        unlocked = true;
        RefreshButtons();
        OnBuy(this);
    }
}

/*
 * A store price button that shows a price in coins, gems or real money and recolors it as the
 * player's balance changes. On click it either spends coins or gems at once or starts a store
 * purchase. Coin and gem clicks settle at once and raise OnBuy. Money clicks lock the button, show
 * a loading object and wait for the store's success or fail event, matched by item name, before
 * unlocking and, on success, raising OnBuy. The Price and PriceType setters redraw immediately, so
 * Awake must have run before either is set.
 */
using UnityEngine;

class BuyButton : MonoBehaviour
{
    private tk2dUIItem uiItem;
    private tk2dTextMesh textMeshPrice;
    private tk2dSprite spriteIcon;
    private GameObject loading;

    private int price;
    private CurrencyType priceType;

    private string purchasingItemName;

    /// <summary>
    /// Starts with an empty delegate so it can be invoked without a null check when no listener is
    /// attached.
    /// </summary>
    public event Callback<BuyButton> OnBuy = delegate { };

    /// <summary>
    /// For money prices this value is an index into DalrilinStore.Items and DalrilinStore.Prices,
    /// not an amount.
    /// </summary>
    public int Price { get { return price; } set { price = value; RefreshPrice(); } }
    public CurrencyType PriceType { get { return priceType; } set { priceType = value; RefreshPrice(); } }

    private void Awake()
    {
        uiItem = GetComponent<tk2dUIItem>();
        spriteIcon = gameObject.FindChild("Icon").GetComponent<tk2dSprite>();
        textMeshPrice = gameObject.FindChild("Text").GetComponent<tk2dTextMesh>();
        loading = gameObject.FindChild("Loading");
    }
    /// <summary>
    /// Handlers attached here are removed in OnDisable, so a disabled button reacts to no clicks,
    /// currency changes or store results.
    /// </summary>
    private void OnEnable()
    {
        uiItem.OnClick += uiItem_OnClick;
        Currency.OnCoinsChanged += Currency_OnCoinsChanged;
        Currency.OnGemsChanged += Currency_OnGemsChanged;
        DalrilinStore.OnPurchaseSuccess += DalrilinStore_OnPurchaseSuccess;
        DalrilinStore.OnPurchaseFail += DalrilinStore_OnPurchaseFail;
    }
    private void OnDisable()
    {
        uiItem.OnClick -= uiItem_OnClick;
        Currency.OnCoinsChanged -= Currency_OnCoinsChanged;
        Currency.OnGemsChanged -= Currency_OnGemsChanged;
        DalrilinStore.OnPurchaseSuccess -= DalrilinStore_OnPurchaseSuccess;
        DalrilinStore.OnPurchaseFail -= DalrilinStore_OnPurchaseFail;
    }

    private void Start()
    {
        if (loading != null) loading.SetActive(false);
    }

    private void uiItem_OnClick()
    {
        if (priceType == CurrencyType.Coins)
        {
            // A failed spend opens the currency screen on tab 0 for coins (tab 1 for gems below),
            // and OnBuy is not raised.
            if (!Currency.TrySpendCoins(price)) { CurrencyUI.ShowTab(0); return; }

            DalrilinAudio.Play("Payment", false);
        }
        else if (priceType == CurrencyType.Gems)
        {
            if (!Currency.TrySpendGems(price)) { CurrencyUI.ShowTab(1); return; }

            DalrilinAudio.Play("Payment", false);
        }
        else if (priceType == CurrencyType.Collectible)
        {

        }
        else if (priceType == CurrencyType.Money)
        {
            // Disabling the item blocks repeat taps until IAPDone runs from the success or fail
            // handler.
            uiItem.enabled = false;
            textMeshPrice.gameObject.SetActive(false);
            loading.SetActive(true);

            // The name is remembered so the store callbacks, which reach every enabled button,
            // only act for this button's own purchase.
            purchasingItemName = DalrilinStore.Items[Price].name;
            DalrilinStore.Purchase(purchasingItemName);
            return;
        }
        else
        {
            return;
        }

        // Reached after a successful coin or gem spend, and also for Collectible prices, whose
        // branch spends nothing.
        OnBuy(this);
    }

    /// <summary>
    /// A balance change only affects the price color of the matching currency.
    /// </summary>
    private void Currency_OnCoinsChanged() { if (priceType == CurrencyType.Coins) RefreshPrice(); }
    private void Currency_OnGemsChanged() { if (priceType == CurrencyType.Gems) RefreshPrice(); }

    private void DalrilinStore_OnPurchaseSuccess(string name, int count)
    {
        if (purchasingItemName == string.Empty) return;
        // Results for other items are ignored here.
        if (name != purchasingItemName) return;

        // Items whose store name ends in Gems also count toward the gem-buying achievement.
        if (name.EndsWith("Gems"))
        {
            Achievements.BoughtGems();
        }
        // Cleared after handling, so a repeated event for the same item returns at the first
        // check.
        purchasingItemName = string.Empty;

        IAPDone();

        OnBuy(this);
    }
    private void DalrilinStore_OnPurchaseFail(string name, bool cancelled)
    {
        if (purchasingItemName == string.Empty) return;
        if (name != purchasingItemName) return;
        purchasingItemName = string.Empty;

        IAPDone();
    }

    /// <summary>
    /// Coin and gem prices show the number and pick one color when the balance covers it and
    /// another when it does not. Money prices show the store's price string, or a localized Buy
    /// label when that string is 0.00. Other types leave the text as it was.
    /// </summary>
    private void RefreshPrice()
    {
        if (priceType == CurrencyType.Coins)
        {
            textMeshPrice.text = price + string.Empty;

            spriteIcon.SetSprite("Coins");
            if (Currency.Coins >= price)
            {
                textMeshPrice.color = new Color32(255, 142, 0, 255);
            }
            else
            {
                textMeshPrice.color = new Color32(255, 69, 69, 255);
            }
        }
        else if (priceType == CurrencyType.Gems)
        {
            textMeshPrice.text = price + string.Empty;

            spriteIcon.SetSprite("Gems");
            if (Currency.Gems >= price)
            {
                textMeshPrice.color = new Color32(89, 158, 216, 255);
            }
            else
            {
                textMeshPrice.color = new Color32(255, 69, 69, 255);
            }
        }
        else if (priceType == CurrencyType.Money)
        {
            if (DalrilinStore.Prices[price] != "0.00")
            {
                textMeshPrice.text = DalrilinStore.Prices[price];
            }
            else
            {
                textMeshPrice.text = DalrilinLocale.Get("Store:Buy");
            }

            spriteIcon.SetSprite("Money");
            textMeshPrice.color = new Color32(17, 216, 93, 255);
        }
    }

    /// <summary>
    /// Undoes the locking done for money clicks.
    /// </summary>
    private void IAPDone()
    {
        uiItem.enabled = true;
        textMeshPrice.gameObject.SetActive(true);
        loading.SetActive(false);
    }
}

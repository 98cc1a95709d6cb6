/*
 * Shows one currency pack: its amount and bonus as text, a top-deal marker, and a buy button that
 * holds the price and price type. Awake must run first, because every setter writes into the
 * children it finds. A buy on the button is raised again as OnBuy with this view, and ID tells the
 * listener which pack it was.
 */
using UnityEngine;

public class CurrencyPackView : MonoBehaviour
{
  tk2dTextMesh textMeshDescription;
  GameObject gameObjectTopDeal;
  BuyButton buyButton;

  int amount;
  int bonus;

  void Awake()
  {
    textMeshDescription = gameObject.FindChild("Description").GetComponent<tk2dTextMesh>();
    gameObjectTopDeal = gameObject.FindChild("TopDeal");
    buyButton = gameObject.FindChild("ButtonBuy").GetComponent<BuyButton>();
  }
  void OnEnable()
  {
    buyButton.OnBuy += buyButton_OnBuy;
  }
  void OnDisable()
  {
    buyButton.OnBuy -= buyButton_OnBuy;
  }

  void RefreshDescription()
  {
    // An amount of 100 with a bonus of 20 reads 100+20, and with no bonus it reads just 100.
    if(bonus == 0)
      textMeshDescription.text = amount + string.Empty;
    else
      textMeshDescription.text = amount + "+" + bonus;
  }

  public int ID
  {
    get;
    set;
  }

  public int Amount
  {
    get
    {
      return amount;
    }
    set
    {
      amount = value;
      RefreshDescription();
    }
  }

  public int Bonus
  {
    get
    {
      return bonus;
    }
    set
    {
      bonus = value;
      RefreshDescription();
    }
  }

  public bool IsTopDeal
  {
    get
    {
      return gameObjectTopDeal.activeSelf;
    }
    set
    {
      gameObjectTopDeal.SetActive(value);
    }
  }

  public int Price
  {
    get
    {
      return buyButton.Price;
    }
    set
    {
      buyButton.Price = value;
    }
  }

  public CurrencyType PriceType
  {
    get
    {
      return buyButton.PriceType;
    }
    set
    {
      buyButton.PriceType = value;
    }
  }

  public event Callback<CurrencyPackView> OnBuy = delegate {};
  
  void buyButton_OnBuy(BuyButton buyButton)
  {
    OnBuy(this);
  }
}

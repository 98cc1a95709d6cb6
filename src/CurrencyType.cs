/// <summary>
/// What a price is paid in. For Money the price is an index into the store items; None hides the
/// buy option.
/// </summary>
public enum CurrencyType
{
    None,
    Coins,
    Gems,
    Money,
    Collectible
}

/// <summary>
/// The price of a spin of the prize wheel, in gems. The first spin after the game starts is free;
/// each spin sets the price of the next to Store.config.giftPrice.
/// </summary>
public class WheelOfFortune {

	static int cost;

	public static event Callback OnCostChanged = delegate {};

	/// <summary>
	/// Gems for the next spin; 0 or less is a free spin.
	/// </summary>
	public static int Cost {
		get {
			return cost;
		}
		set {
			cost = value;
			OnCostChanged();
		}
	}
}

/// <summary>
/// Pays out rewards named by type: "Coins", "Gems", "Energy", "PowerUp" + power-up id (items of
/// it) or "Collectible" + collectible id.
/// </summary>
public static class Reward {
	public static void Give(string type, int amount) {
		if(type == "Coins")
			Currency.Coins += amount;
		else if(type == "Gems")
			Currency.Gems += amount;
		else if(type == "Energy")
			// The stored value: with energy disabled, Currency.Energy reads int.MaxValue.
			Currency.Energy = CurrencyPrefs.Energy + amount;
		else if(type.StartsWith("PowerUp"))
			Store.AddItemAmount(int.Parse(type.Substring("PowerUp".Length)), amount);
		else if(type.StartsWith("Collectible"))
			Currency.Collectibles[int.Parse(type.Substring("Collectible".Length))] += amount;
	}
	
	/// <summary>
	/// Whether the reward would change anything now: energy only below the limit (never when
	/// disabled), power-up items only for unlocked power-ups.
	/// </summary>
	public static bool IsAvailable(string type) {
		if(type == "Energy")
			return Currency.Energy < Currency.EnergyLimit;
		if(type.StartsWith("PowerUp"))
			return Store.IsPowerUpUnlocked(int.Parse(type.Substring("PowerUp".Length)));
		return true;
	}
}

/// <summary>
/// Earn amount horseshoes of tier horseshoe (0-4: a combo of 1 to 5 or more).
/// </summary>
public class HorseshoeCondition : ICondition {
	public int horseshoe;
	public int amount;
	
	public bool IsComplete { get { return Current >= Required; } }
	public float Offset { get { return 1.2F; } }
	public int Current { get { return Game.Horseshoes[horseshoe]; } }
	public int Required { get { return amount; } }
}

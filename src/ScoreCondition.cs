/// <summary>
/// Reach a score of amount.
/// </summary>
public class ScoreCondition : ICondition {
	public int amount;
	
	public bool IsComplete { get { return Current >= Required; } }
	public float Offset { get { return 1.6F; } }
	public int Current { get { return Game.Score; } }
	public int Required { get { return amount; } }
}

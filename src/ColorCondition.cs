/// <summary>
/// Clear amount bubbles of colour id color.
/// </summary>
public class ColorCondition : ICondition {
	public int color;
	public int amount;
	
	public bool IsComplete { get { return Current >= Required; } }
	public float Offset { get { return 1.2F; } }
	public int Current { get { return Game.Matched[color]; } }
	public int Required { get { return amount; } }
}

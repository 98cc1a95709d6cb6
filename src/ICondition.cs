/// <summary>
/// One win condition of a level; the level is won when all of them are complete.
/// </summary>
public interface ICondition {
	bool IsComplete { get; }
	/// <summary>
	/// Width that the condition's view takes in the HUD.
	/// </summary>
	float Offset { get; }
	int Current { get; }
	int Required { get; }
}

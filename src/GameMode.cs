/// <summary>
/// How a level is limited; the name also picks the HUD sprite "Mode" + mode.
/// </summary>
public enum GameMode {
	Classic,
	Time,
	Shots
}

/// <summary>
/// Holds the saved level progress in one shared instance behind static accessors. Every setter sets
/// Dirty before storing. The Scores and Stars getters set it too, because callers can change the
/// returned list without going through a setter.
/// </summary>
public class GamePrefs : IPrefs {
	// Properties ----------------------------------------------------------------------------------
	
	static GamePrefs instance = new GamePrefs();
	public static GamePrefs Instance { get { return instance; } }
	
	public static int Level { get { return instance.level; } set { instance.Dirty = true; instance.level = value; } }
	public static int LevelLast { get { return instance.levelLast; } set { instance.Dirty = true; instance.levelLast = value; } }
	
	public static SmartList<int> Scores { get { instance.Dirty = true; return instance.scores; } set { instance.Dirty = true; instance.scores = value; } }
	public static SmartList<int> Stars { get { instance.Dirty = true; return instance.stars; } set { instance.Dirty = true; instance.stars = value; } }
	
	// Fields --------------------------------------------------------------------------------------
	
	public int level          = 0;
	public int levelLast       = 0;
	public SmartList<int> scores = new SmartList<int>();
	public SmartList<int> stars  = new SmartList<int>();
}

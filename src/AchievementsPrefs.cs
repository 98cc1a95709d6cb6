/// <summary>
/// Holds the achievement save data in one static instance: rank and progress lists indexed by
/// achievement ID, plus the extra state for achievements 9, 10 and 12. Every setter marks the
/// instance Dirty. The Rank and Progress getters also mark it Dirty, because Achievements changes
/// their elements in place through the returned list, for example with Progress[id] += n. The other
/// getters only read.
/// </summary>
public class AchievementsPrefs : IPrefs
{
  public string achievement9Date;
  public int achievement10Last;
  public int achievement12At;

  public SmartList<int> rank = new SmartList<int>();
  public SmartList<int> progress = new SmartList<int>();
  
  static AchievementsPrefs instance = new AchievementsPrefs();
  
  public static AchievementsPrefs Instance
  {
    get
    {
      return instance;
    }
  }

  public static SmartList<int> Rank
  {
    get
    {
      instance.Dirty = true;
      return instance.rank;
    }
    set
    {
      instance.Dirty = true;
      instance.rank = value;
    }
  }
  public static SmartList<int> Progress
  {
    get
    {
      instance.Dirty = true;
      return instance.progress;
    }
    set
    {
      instance.Dirty = true;
      instance.progress = value;
    }
  }
  public static string Achievement9Date
  {
    get
    {
      return instance.achievement9Date;
    }
    set
    {
      instance.Dirty = true;
      instance.achievement9Date = value;
    }
  }
  public static int Achievement10Last
  {
    get
    {
      return instance.achievement10Last;
    }
    set
    {
      instance.Dirty = true;
      instance.achievement10Last = value;
    }
  }
  public static int Achievement12At
  {
    get
    {
      return instance.achievement12At;
    }
    set
    {
      instance.Dirty = true;
      instance.achievement12At = value;
    }
  }
}

/*
 * Tracks progress toward a fixed set of tiered achievements, indexed by ID. Rank and progress are
 * stored in AchievementsPrefs, and tier thresholds and rewards are read from config. Game events
 * call the named helpers, which pass values either to SetProgress, which keeps the best value, or
 * to AddProgress, which adds to a running total. When progress first crosses the threshold of the
 * current rank, OnAchievementComplete fires. The rank only advances when RankUp is called, which
 * reports the tier to the social service and grants the reward. RankUp does not reset progress, so
 * the next tier is judged against the same counter.
 */
using System;
using UnityEngine;

public class Achievements
{
  public class Config
  {
    /// <summary>
    /// conditions, rewards and rewardTypes run side by side: index r holds the threshold, amount
    /// and reward type for rank r, and conditions.Length is the number of tiers.
    /// </summary>
    public struct Achievement
    {
      public int id;

      public int[] conditions;
      public int[] rewards;
      public string[] rewardTypes;
    }

    public Achievement[] achievements;

    public int completedLevelInTime;

    /// <summary>
    /// The ball colors that ClearedBall must see one after another, with no other color in between.
    /// </summary>
    public int[] clearBallsInOrder;
  }
  public static Config config = new Config();

  /// <summary>
  /// The row index is the achievement ID and the column is the tier. RankUp reports these names to
  /// the social service.
  /// </summary>
  static string[][] achievements = new string[][]
  {
    new [] { "Extra Bonus" },
    new [] { "Combo Amateur", "Combo Expert", "Combo Master" },
    new [] { "Chain Amateur", "Chain Expert", "Chain Master" },
    new [] { "Score Warm Up", "Score Chaser", "Score Master" },
    new [] { "Match Seeker", "Bigger is Better", "Mega Matcher" },
    new [] { "The Player", "The Winner", "The Hero" },
    new [] { "Weak, but Skilled", "Experienced", "Expert" },
    new [] { "Baby Collector", "Junior Collector", "Senior Collector" },
    new [] { "Strong", "Powerful", "Invincible" },
    new [] { "Interested", "Bound", "Addicted" },
    new [] { "Day Off", "More Days Off", "Holiday Mode" },
    new [] { "Speedy" },
    new [] { "Step by Step" },
    new [] { "Goal Master" },
    new [] { "Magic Touch" },
  };

  public static event Callback<int, int> OnAchievementComplete = delegate {};


  public static void SetProgress(int achievementID, int progress)
  {
    int rank = AchievementsPrefs.Rank[achievementID];
    // A rank equal to the number of tiers means every tier has been claimed, so nothing more is
    // recorded.
    if(rank >= config.achievements[achievementID].conditions.Length)
      return;

    int currentProgress = AchievementsPrefs.Progress[achievementID];
    // Only a higher value is stored, and completion fires only on the call that crosses the
    // threshold. For example, with threshold 5 and stored value 3, a new value of 6 fires, but a
    // later 7 does not.
    if(currentProgress < progress)
    {
      AchievementsPrefs.Progress[achievementID] = progress;

      int condition = config.achievements[achievementID].conditions[rank];
      if(currentProgress < condition && progress >= condition)
        AchievementComplete(achievementID, rank);
    }
  }
  public static void AddProgress(int achievementID, int progress)
  {
    int rank = AchievementsPrefs.Rank[achievementID];
    if(rank >= config.achievements[achievementID].conditions.Length)
      return;

    int condition = config.achievements[achievementID].conditions[rank];
    int previousProgress = AchievementsPrefs.Progress[achievementID];
    // Adds to the stored total and fires only when this addition crosses the threshold. For
    // example, with threshold 100 and stored 90, adding 15 reaches 105 and fires.
    if((AchievementsPrefs.Progress[achievementID] += progress) >= condition && previousProgress < condition)
      AchievementComplete(achievementID, rank);
  }
  public static void ResetProgress(int achievementID)
  {
    AchievementsPrefs.Progress[achievementID] = 0;
  }
  public static int GetProgress(int achievementID)
  {
    return AchievementsPrefs.Progress[achievementID];
  }

  public static void RankUp(int achievementID)
  {
    int rank = AchievementsPrefs.Rank[achievementID];
    // The old rank is the tier being claimed and indexes the name and reward below, so it must be
    // below the number of tiers.
    AchievementsPrefs.Rank[achievementID] = rank + 1;

    DalrilinSocial.ReportAchievement(achievements[achievementID][rank]);

    // Claiming the last tier makes this achievement fully complete, so the achievement that counts
    // completed ones is updated.
    if(rank + 1 == config.achievements[achievementID].conditions.Length)
      UnlockedOtherAchievement();

    Reward.Give(config.achievements[achievementID].rewardTypes[rank], config.achievements[achievementID].rewards[rank]);
  }
  public static int GetRank(int achievementID)
  {
    return AchievementsPrefs.Rank[achievementID];
  }

  public static void BoughtGems()
  {
    SetProgress(0, 1);
  }
  public static void MadeCombo(int combo)
  {
    SetProgress(1, combo);
  }
  public static void MadeChain(int chain)
  {
    SetProgress(2, chain);
  }
  public static void MadePoints(int points)
  {
    AddProgress(3, points);
  }
  public static void MadeMatches(int count)
  {
    AddProgress(4, count);
  }
  public static void WonLevel(int level)
  {
    SetProgress(5, level);
  }
  public static void PlayedFor(float time)
  {
    AddProgress(6, (int)time);
  }
  public static void CollectedStars(int amount)
  {
    AddProgress(7, amount);
  }
  public static void UnlockedPowerUp()
  {
    AddProgress(8, 1);
  }
  public static void PlayedRound()
  {
    DateTime date = DateTime.Now;
    string dateString = date.Year + "-" + date.Month + "-" + date.Day;
    // Achievement 9 counts rounds within one local calendar day. The first round on a new day
    // stores the new date and resets the count before this round is added.
    if(AchievementsPrefs.Achievement9Date != dateString)
    {
      AchievementsPrefs.Achievement9Date = dateString;
      ResetProgress(9);
    }
    AddProgress(9, 1);

    // Achievement 10 receives the seconds since the previous round. The subtraction cancels the
    // fixed reference time, and because SetProgress keeps the largest value, the longest gap is
    // what is kept.
    var epoch = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
    int timestamp = (int)(DateTime.UtcNow - epoch).TotalSeconds;
    int last = AchievementsPrefs.Achievement10Last;
    // A stored value of 0 means there was no earlier round, so the gap for this round is 0.
    if(last == 0)
      last = timestamp;
    AchievementsPrefs.Achievement10Last = timestamp;
    SetProgress(10, timestamp - last);
  }
  public static void CompletedLevelInTime(float time)
  {
    if(time < config.completedLevelInTime)
      SetProgress(11, 1);
  }
  public static void ClearedBall(int color)
  {
    // After achievement 12 reaches progress 1, the color sequence is no longer followed.
    if(GetProgress(12) == 1)
      return;

    int at = AchievementsPrefs.Achievement12At;
    // A matching color moves the position forward, and any other color resets it to 0 without
    // counting itself as a first step. For example, with the sequence {2,5,3}, the colors 2,5,3
    // complete it, while 2,5,2 resets the position to 0.
    if(color == config.clearBallsInOrder[at])
    {
      at++;
      if(at == config.clearBallsInOrder.Length)
        SetProgress(12, 1);
    }
    else
    {
      at = 0;
    }
    AchievementsPrefs.Achievement12At = at;
  }
  public static void UnlockedOtherAchievement()
  {
    int count = 0;
    // Counts the achievements whose rank equals their number of tiers, which means every tier has
    // been claimed.
    for(int i = 0; i < config.achievements.Length; i++)
    {
      if(AchievementsPrefs.Rank[i] == config.achievements[i].conditions.Length)
        count++;
    }
    SetProgress(13, count);
  }
  public static void TriggeredSpecialBallWithPowerUp()
  {
    SetProgress(14, 1);
  }

  static void AchievementComplete(int achievementID, int rank)
  {
    OnAchievementComplete(achievementID, rank);
    Debug.Log("[Achievements]: Complete " + achievementID + " (Rank: " + rank + ").");
  }
}

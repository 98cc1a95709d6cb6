using UnityEngine;

/// <summary>
/// Write-side helpers for lifetime statistics. Counters accumulate through StatsPrefs setters, and
/// highest values only ever rise.
/// </summary>
public class Stats
{
    public static void Game()
    {
        StatsPrefs.Games++;
    }

    public static void Points(int x)
    {
        StatsPrefs.Points += x;
    }

    public static void Stars(int x)
    {
        StatsPrefs.Stars += x;
    }

    public static void LevelWon()
    {
        StatsPrefs.LevelsWon++;
    }

    public static void LevelLost()
    {
        StatsPrefs.LevelsLost++;
    }

    public static void Match(int count)
    {
        StatsPrefs.Matches += count;
    }

    public static void Combo(int x)
    {
        int highestCombo = StatsPrefs.HighestCombo;

        // Combo only records a new maximum. Equal or lower values change nothing and leave the
        // prefs clean.
        if (x > highestCombo)
            StatsPrefs.HighestCombo = x;
    }

    public static void Chain(int x)
    {
        int highestChain = StatsPrefs.HighestChain;

        if (x > highestChain)
            StatsPrefs.HighestChain = x;
    }

    /// <summary>
    /// Fractional seconds are truncated on every call, so many short calls lose up to almost one
    /// second each. For example, ten calls of 0.9 add 0.
    /// </summary>
    public static void PlayTime(float x)
    {
        StatsPrefs.PlayTime += (int)x;
    }

    public static void EnergySpent(int x)
    {
        StatsPrefs.EnergySpent += x;
    }

    public static void CoinsCollected(int x)
    {
        StatsPrefs.CoinsCollected += x;
    }

    public static void CoinsSpent(int x)
    {
        StatsPrefs.CoinsSpent += x;
    }

    public static void GemsCollected(int x)
    {
        StatsPrefs.GemsCollected += x;
    }

    public static void GemsSpent(int x)
    {
        StatsPrefs.GemsSpent += x;
    }

    public static void PowerUpUsed()
    {
        StatsPrefs.PowerUpsUsed += 1;
    }

    /// <summary>
    /// Returns true only for a strictly greater score, so tying the record does not count as a new
    /// highscore.
    /// </summary>
    public static bool Highscore(int score)
    {
        int highscore = StatsPrefs.Highscore;

        if (score > highscore)
        {
            StatsPrefs.Highscore = score;
            return true;
        }

        return false;
    }
}

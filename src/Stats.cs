/*
 * Static entry points that game code calls to record statistics in StatsPrefs. The counter methods
 * add their argument, or 1, to the stored total. Combo, Chain and Highscore keep a running maximum
 * and write only when the new value is strictly greater. Every write goes through a StatsPrefs
 * setter, which marks the prefs dirty.
 */
using UnityEngine;

public class Stats
{
    public static void Game()
    {
        StatsPrefs.Games++;
    }

    public static void Points(int amount)
    {
        StatsPrefs.Points += amount;
    }

    public static void Stars(int amount)
    {
        StatsPrefs.Stars += amount;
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

    public static void Combo(int value)
    {
        int highestCombo = StatsPrefs.HighestCombo;

        if (value > highestCombo)
            StatsPrefs.HighestCombo = value;
    }

    public static void Chain(int value)
    {
        int highestChain = StatsPrefs.HighestChain;

        if (value > highestChain)
            StatsPrefs.HighestChain = value;
    }

    public static void PlayTime(float amount)
    {
        // The cast truncates toward zero, so an amount of 2.9 adds 2.
        StatsPrefs.PlayTime += (int)amount;
    }

    public static void EnergySpent(int amount)
    {
        StatsPrefs.EnergySpent += amount;
    }

    public static void CoinsCollected(int amount)
    {
        StatsPrefs.CoinsCollected += amount;
    }

    public static void CoinsSpent(int amount)
    {
        StatsPrefs.CoinsSpent += amount;
    }

    public static void GemsCollected(int amount)
    {
        StatsPrefs.GemsCollected += amount;
    }

    public static void GemsSpent(int amount)
    {
        StatsPrefs.GemsSpent += amount;
    }

    public static void PowerUpUsed()
    {
        StatsPrefs.PowerUpsUsed += 1;
    }

    /// <summary>
    /// Returns true only for a strict new record: with 1200 stored, 1250 is saved and returns true,
    /// while 1200 returns false and writes nothing.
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

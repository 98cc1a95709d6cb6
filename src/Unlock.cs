/*
 * Unlocks the power-up configured for the current level and queues its index for callers to read
 * later. In unlockPowerUpAtLevel, each index is a power-up and each value is a level. The first
 * entry matching the current level decides the result; if that power-up is already unlocked, the
 * method returns false without checking further entries.
 */
using System.Collections.Generic;

public class Unlock
{
    [System.Serializable]
    public class Config
    {
        public int[] unlockPowerUpAtLevel;
    }

    public static Config config = new Config();

    private static Queue<int> queue = new Queue<int>();

    public static bool HasUnlocked
    {
        get { return queue.Count > 0; }
    }

    public static int Dequeue()
    {
        // Queue.Dequeue throws on an empty queue, so check HasUnlocked first.
        return queue.Dequeue();
    }

    public static bool TryUnlock()
    {
        for (int i = 0; i < config.unlockPowerUpAtLevel.Length; i++)
        {
            // For example, with the array {3, 7} at level 7, power-up 1 is unlocked and 1 is
            // queued.
            if (config.unlockPowerUpAtLevel[i] == Game.CurrentLevel)
            {
                if (Store.IsPowerUpUnlocked(i) == true)
                    return false;

                Store.UnlockPowerUp(i);
                Achievements.UnlockedPowerUp();
                queue.Enqueue(i);
                return true;
            }
        }

        return false;
    }
}

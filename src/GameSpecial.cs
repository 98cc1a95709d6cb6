/*
 * Turns randomly chosen free pathway bubbles into special bubbles. Two looping coroutines roll the
 * level's per-wave chances to add a gift or a power-up, and each power-up gets an id drawn from
 * those unlocked in the store. In timed or shot-limited levels, reaching the required combo adds a
 * time or shots bubble. Each conversion clones the special prototype, copies the original's
 * pathway state onto it, and swaps it into the original's slot. Pausing disables the component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameSpecial : MonoBehaviour
{
    public static Config config = new Config();

    private void Awake()
    {
        // These handlers are bound here, not in OnEnable, so Game_OnResume keeps listening after
        // Game_OnPause disables the component.
        Game.OnPause += Game_OnPause;
        Game.OnResume += Game_OnResume;
    }

    private void Start()
    {
        allowedPowerUps = new List<int>();
        // Power-up ids 0 through 6 are checked, and only the unlocked ones can be picked. If none
        // are unlocked, the power-up coroutine never starts.
        for (int i = 0; i < 7; i++)
        {
            if (Store.IsPowerUpUnlocked(i))
            {
                allowedPowerUps.Add(i);
            }
        }

        Coroutine.Create(this, CoroutineGift());

        if (allowedPowerUps.Count > 0)
        {
            Coroutine.Create(this, CoroutinePowerUp());
        }
    }

    private void OnEnable()
    {
        // OnDisable repeats this same test so that unsubscribing matches subscribing.
        if (Game.config.levels[Game.CurrentLevel].time != 0 || 
            Game.config.levels[Game.CurrentLevel].shots != 0)
        {
            Game.OnComboChanged += Game_OnComboChanged;
        }
    }

    private void OnDisable()
    {
        if (Game.config.levels[Game.CurrentLevel].time != 0 || 
            Game.config.levels[Game.CurrentLevel].shots != 0)
        {
            Game.OnComboChanged -= Game_OnComboChanged;
        }
    }
    
    private void OnDestroy()
    {
        Game.OnPause -= Game_OnPause;
        Game.OnResume -= Game_OnResume;
    }
    
    private void Game_OnComboChanged()
    {
        // A level with both a time and a shot limit gets only time bubbles. The equality test adds
        // a bubble only when the combo equals the required value exactly.
        if (Game.config.levels[Game.CurrentLevel].time != 0)
        {
            if (Game.Combo == TimeBubble.config.requiredCombo)
            {
                PathwayBubble bubble = AddSpecialBall();
                if (bubble != null)
                    bubble.AddComponent<TimeBubble>();
            }
        }
        else if (Game.config.levels[Game.CurrentLevel].shots != 0)
        {
            if (Game.Combo == ShotsBubble.config.requiredCombo)
            {
                PathwayBubble bubble = AddSpecialBall();
                if (bubble != null)
                    bubble.AddComponent<ShotsBubble>();
            }
        }
    }

    private void Game_OnPause()
    {
        enabled = false;
    }

    private void Game_OnResume()
    {
        enabled = true;
    }

    /// <summary>
    /// A bubble qualifies only if it is ahead on the path (W &gt; 0), unmatched, not already
    /// special, unoffset, and attached to a pathway. The method returns null when none qualify, and
    /// every caller checks for that.
    /// </summary>
    private PathwayBubble GetFreeBubble()
    {
        List<PathwayBubble> list = new List<PathwayBubble>();
        for (int i = 0; i < PathwayBubble.all.Count; i++)
        {
            PathwayBubble bubble = PathwayBubble.all[i];
            if (bubble.W > 0 && !bubble.IsMatched 
                && bubble.GetComponent<SpecialBubble>() == null 
                && bubble.Offset == Vector3.zero
                && bubble.Pathway != null)
            {
                list.Add(bubble);
            }
        }
        if (list.Count <= 0)
            return null;

        return list.GetRandom();
    }
    
    private PathwayBubble AddSpecialBall()
    {
        PathwayBubble bubble = GetFreeBubble();
        if (bubble == null)
            return null;

        // A name of "#4" selects the special prototype at index 4.
        int specialId = int.Parse(bubble.name.TrimStart(new char[] { '#' }));
        
        PathwayBubble special = Game.Prototypes.Specials[specialId].Clone().AddComponent<PathwayBubble>();
        special.AddComponent<SpecialBubble>();
        special.transform.position = bubble.transform.position;
        special.transform.parent = bubble.transform.parent;
        special.Pathway = bubble.Pathway;
        special.IsTeleporting = bubble.IsTeleporting;
        special.HitPoints = bubble.HitPoints;
        special.W = bubble.W;
        special.Pull = bubble.Pull;
        special.Offset = bubble.Offset;
        special.Linked = bubble.Linked;
        
        // Taking the same index keeps the pathway's order unchanged. Because Destroy takes effect
        // only at the end of the frame, clearing Pathway makes both GetFreeBubble and GameShoot's
        // colour scan skip the original in the meantime.
        int i = bubble.Pathway.Bubbles.IndexOf(bubble);
        bubble.Pathway.Bubbles[i] = special;
        bubble.Pathway = null;
        Destroy(bubble.gameObject);
        
        return special;
    }
    
    private IEnumerator CoroutineGift()
    {
        while (true)
        {
            yield return config.timeGift;
            // If the wave's chance is 25, roughly a quarter of the rolls succeed, and each success
            // adds a gift only when a free bubble exists.
            if (Random.Range(0f, 100f) < Game.config.levels[Game.CurrentLevel].chancesGift[Game.CurrentWave])
            {
                PathwayBubble special = AddSpecialBall();
                if (special != null)
                    special.AddComponent<GiftBubble>();
            }
        }
    }
    
    private IEnumerator CoroutinePowerUp()
    {
        while (true)
        {
            yield return config.timePowerUp;
            if (Random.Range(0f, 100f) < Game.config.levels[Game.CurrentLevel].chancesPowerUp[Game.CurrentWave])
            {
                PathwayBubble special = AddSpecialBall();
                if (special != null)
                {
                    PowerUpBubble powerUp = special.AddComponent<PowerUpBubble>();
                    powerUp.PowerUpID = allowedPowerUps.GetRandom();
                }
            }
        }
    }
    
    private float time;
    private List<int> allowedPowerUps;

    public class Config
    {
        public float timeGift;
        public float timePowerUp;
    }
}

/*
 * Builds and updates the in-game HUD for the current level. Awake finds HUD objects by scene path,
 * clones one view per level condition laid out left to right, and shifts the board by their total
 * width. Which remaining-count event it follows is chosen by level type, with time taking
 * precedence over shots and bubbles. Start pushes initial values through the same handlers. Score
 * turns a progress wheel across per-star bands, stars appear as they are earned, and the chain
 * counter slides in while nonzero and out at zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameUI : SingletonBehaviour<GameUI>
{
    private void Awake()
    {
        board = GameObject.Find("/Game/HUD/Objective/Board");
        
        spriteMode = GameObject.Find("/Game/HUD/Objective/Wheel/Mode").GetComponent<tk2dSprite>();
        textMeshMode = GameObject.Find("/Game/HUD/Objective/Wheel/Text").GetComponent<tk2dTextMesh>();
        
        stars = new List<tk2dSprite>();
        // The stars are named "#0" to "#2", so list index i is the star shown when more than i
        // stars are earned.
        for (int i = 0; i < 3; i++)
        {
            GameObject star = GameObject.Find("/Game/HUD/Objective/Wheel/Stars/#" + i);
            stars.Add(star.GetComponent<tk2dSprite>());
        }
        
        conditions = GameObject.Find("/Game/HUD/Objective/Conditions");
        conditionViews = new List<ConditionView>();
        float offset = 0;
        for (int i = 0; i < Game.config.levels[Game.CurrentLevel].conditions.Length; i++)
        {
            ICondition condition = Game.config.levels[Game.CurrentLevel].conditions[i];
            
            ConditionView conditionView = null;
            // Colour and horseshoe views also get an icon sprite name, built from the colour's
            // name or the horseshoe value.
            if (condition is ScoreCondition)
            {
                conditionView = Game.Prototypes.Conditions.Score.Clone().GetComponent<ConditionView>();
            }
            else if (condition is ColorCondition)
            {
                conditionView = Game.Prototypes.Conditions.Color.Clone().GetComponent<ConditionView>();
                conditionView.Icon = "Icon" + PathwayBubble.names[((ColorCondition)condition).color];
            }
            else if (condition is HorseshoeCondition)
            {
                conditionView = Game.Prototypes.Conditions.Horseshoe.Clone().GetComponent<ConditionView>();
                conditionView.Icon = "Horseshoe" + ((HorseshoeCondition)condition).horseshoe;
            }
            conditionView.transform.parent = conditions.transform;
            // Each view sits at the running offset, which then grows by that condition's width.
            // Widths 1.5 and 2 place views at 0 and 1.5 and move the board by 3.5.
            conditionView.transform.localPosition = new Vector3(offset, 0, 0);
            offset += condition.Offset;
            conditionViews.Add(conditionView);
        }
        board.transform.position += new Vector3(offset, 0, 0);

        chain = GameObject.Find("/Game/HUD/BottomLeft/Chain");
        textMeshChain = GameObject.Find("/Game/HUD/BottomLeft/Chain/Text").GetComponent<tk2dTextMesh>();
        
        progress = GameObject.Find("/Game/HUD/Objective/Wheel/Progress");
    }
    
    private void OnEnable()
    {
        Game.OnChainChanged += Game_OnChainChanged;
        Game.OnScoreChanged += Game_OnScoreChanged;
        Game.OnStarsChanged += Game_OnStarsChanged;
        Game.OnComboChanged += Game_OnComboChanged;
        if (Game.config.levels[Game.CurrentLevel].time != 0)
        {
            Game.OnTimeRemainingChanged += Game_OnTimeRemainingChanged;
        }
        else if (Game.config.levels[Game.CurrentLevel].shots != 0)
        {
            Game.OnShotsRemainingChanged += Game_OnShotsRemainingChanged;
        }
        else
        {
            Game.OnBubblesRemainingChanged += Game_OnBubblesRemainingChanged;
        }
    }
    
    private void OnDisable()
    {
        Game.OnChainChanged -= Game_OnChainChanged;
        Game.OnScoreChanged -= Game_OnScoreChanged;
        Game.OnStarsChanged -= Game_OnStarsChanged;
        Game.OnComboChanged -= Game_OnComboChanged;
        if (Game.config.levels[Game.CurrentLevel].time != 0)
        {
            Game.OnTimeRemainingChanged -= Game_OnTimeRemainingChanged;
        }
        else if (Game.config.levels[Game.CurrentLevel].shots != 0)
        {
            Game.OnShotsRemainingChanged -= Game_OnShotsRemainingChanged;
        }
        else
        {
            Game.OnBubblesRemainingChanged -= Game_OnBubblesRemainingChanged;
        }
    }
    
    private void Start()
    {
        // The chain starts at y = -2, the same off-screen spot it moves back to when the chain
        // resets.
        chain.transform.localPosition = new Vector3(0, -2);

        if (Game.config.levels[Game.CurrentLevel].conditions.Length == 0)
        {
            board.SetActive(false);
        }

        spriteMode.SetSprite("Mode" + Game.config.levels[Game.CurrentLevel].mode);
        
        // The handlers are called directly once, so the HUD shows the starting values without
        // waiting for a change event.
        Game_OnStarsChanged();
        Game_OnScoreChanged();
        if (Game.config.levels[Game.CurrentLevel].time != 0)
        {
            Game_OnTimeRemainingChanged();
        }
        else if (Game.config.levels[Game.CurrentLevel].shots != 0)
        {
            Game_OnShotsRemainingChanged();
        }
        else
        {
            Game_OnBubblesRemainingChanged();
        }
    }
    
    private void Game_OnChainChanged()
    {
        if (Game.Chain == 0)
        {
            MoveCoroutine.Accelerate(chain, new Vector3(0, -2), 0.5f, local: true);
        }
        else
        {
            MoveCoroutine.Decelerate(chain, new Vector3(0, 0), 0.5f, local: true);
            // Adding string.Empty converts the integer chain count to text.
            textMeshChain.text = Game.Chain + string.Empty;
        }
    }
    
    private void Game_OnScoreChanged()
    {
        RefreshConditions();

        float rotation;
        // Each star band maps to its own arc, and Mathf.Lerp clamps t to 0..1. For scores {1000,
        // 2500, 5000}, a score of 500 with 0 stars gives Lerp(-210, -180, 0.5) = -195, and 1750
        // with 1 star gives -157.5.
        if (Game.Stars == 0)
        {
            float scoreRight = Game.config.levels[Game.CurrentLevel].scores[0];
            rotation = Mathf.Lerp(-210, -180, Game.Score / scoreRight);
        }
        else if (Game.Stars == 1)
        {
            float scoreSpan = Game.config.levels[Game.CurrentLevel].scores[1] - 
                Game.config.levels[Game.CurrentLevel].scores[0];
            rotation = Mathf.Lerp(-180, -135, (Game.Score - Game.config.levels[Game.CurrentLevel].scores[0]) 
                                  / scoreSpan);
        }
        else if (Game.Stars == 2)
        {
            float scoreSpan = Game.config.levels[Game.CurrentLevel].scores[2] - 
                Game.config.levels[Game.CurrentLevel].scores[1];
            rotation = Mathf.Lerp(-135, -90, (Game.Score - Game.config.levels[Game.CurrentLevel].scores[1]) 
                                  / scoreSpan);
        }
        else
        {
            rotation = -65;
        }
        // Adding 360 keeps the target angle positive, so -195 becomes 165 degrees.
        RotateCoroutine.Rotate(progress, new Vector3(0, 0, 360 + rotation), 0.25f);
    }
    
    private void Game_OnStarsChanged()
    {
        for (int i = 0; i < stars.Count; i++)
        {
            if (i < Game.Stars)
            {
                // Only a star that was inactive is animated, so each newly earned star scales from
                // 1 down to 0.5 once over 0.25 seconds.
                if (!stars[i].gameObject.activeSelf)
                {
                    stars[i].gameObject.SetActive(true);
                    
                    Vector2 from = new Vector2(1, 1);
                    Vector2 to = new Vector2(0.5f, 0.5f);
                    Scale2DCoroutine.Accelerate(stars[i], from, to, 0.25f);
                }
            }
            else
            {
                stars[i].gameObject.SetActive(false);    
            }  
        }
    }

    private void Game_OnComboChanged()
    {
        RefreshConditions();
    }
    
    private void Game_OnTimeRemainingChanged()
    {
        // The cast applies before the division. For example, 125.7 seconds becomes 125, shown as
        // "02:05".
        textMeshMode.text = ((int)Game.TimeRemaining / 60).ToString("D2") + ":" + ((int)Game.TimeRemaining % 60).ToString("D2");
        
        // Under ten seconds, the text switches from white to the other colour.
        if (Game.TimeRemaining < 10)
        {
            textMeshMode.color = new Color32(0xff, 0x45, 0x45, 0xff);
        }
        else
        {
            textMeshMode.color = new Color32(0xff, 0xff, 0xff, 0xff);
        }
    }
    
    private void Game_OnShotsRemainingChanged()
    {
        textMeshMode.text = Game.ShotsRemaining + string.Empty;
    }
    
    private void Game_OnBubblesRemainingChanged()
    {
        textMeshMode.text = Game.BubblesRemaining + string.Empty;
    }
    
    private void RefreshConditions()
    {
        for (int i = 0; i < conditionViews.Count; i++)
        {
            // Conditions are indexed by view index, which relies on Awake having built exactly one
            // view per condition, in order.
            ICondition condition = Game.config.levels[Game.CurrentLevel].conditions[i];
            conditionViews[i].Text = condition.Current + "/" + condition.Required;
            
            // Status is only ever set to Complete here and is never reverted.
            if (condition.IsComplete)
            {
                conditionViews[i].Status = Status.Complete;
            }
        }
    }

    private GameObject board;
    
    private tk2dSprite spriteMode;
    private tk2dTextMesh textMeshMode;
    
    private GameObject progress;
    private List<tk2dSprite> stars;
    
    private GameObject conditions;
    private List<ConditionView> conditionViews;
    
    private GameObject chain;
    private tk2dTextMesh textMeshChain;
}

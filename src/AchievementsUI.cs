/*
 * Runs the achievements popup. Awake finds the tabs, one AchievementView for each configured
 * achievement, the completed counter and the buttons by absolute scene paths, and their events are
 * attached only while the component is enabled. Opening the popup, claiming a tier, or an
 * achievement completing while the popup is visible each lead to RefreshAchievements. It copies
 * rank, progress, tier threshold, reward and localized text from Achievements into every view and
 * totals the counter. A completion also shows a notification whether or not the popup is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsUI : SingletonBehaviour<AchievementsUI>
{
  public static Popup Popup
  {
    get;
    private set;
  }

  tk2dUIItem buttonGameServicesAchievements;
  tk2dSprite spriteGameServicesAchievements;
  tk2dUIItem buttonGameServicesHighscores;
  tk2dSprite spriteGameServicesHighscores;

  GameObject pageAchievements;
  List<AchievementView> achievementViews;

  tk2dTextMesh textmeshCounter;

  tk2dUIItem buttonGo;
  tk2dUIItem buttonClose;

  AchievementNotification achievementNotification;
  
  void Awake()
  {
    Popup = Popup.Find("/Achievements/PopupAchievements");

    buttonGameServicesAchievements = GameObject.Find("/Achievements/PopupAchievements/TabGameServicesAchievements").GetComponent<tk2dUIItem>();
    spriteGameServicesAchievements = GameObject.Find("/Achievements/PopupAchievements/TabGameServicesAchievements/Icon").GetComponent<tk2dSprite>();
    buttonGameServicesHighscores = GameObject.Find("/Achievements/PopupAchievements/TabGameServicesHighscores").GetComponent<tk2dUIItem>();
    spriteGameServicesHighscores = GameObject.Find("/Achievements/PopupAchievements/TabGameServicesHighscores/Icon").GetComponent<tk2dSprite>();
    pageAchievements = GameObject.Find("/Achievements/PopupAchievements/ListAchievements");
    
    achievementViews = new List<AchievementView>();
    for(int i = 0; i < Achievements.config.achievements.Length; i++)
    {
      // Views are found by index under ListAchievements, so the scene needs a #i child for every
      // configured achievement. ID links each view back to its achievement when it is claimed.
      AchievementView achievementView = GameObject.Find("/Achievements/PopupAchievements/ListAchievements/#" + i).GetComponent<AchievementView>();
      achievementView.ID = i;
      achievementViews.Add(achievementView);
    }

    textmeshCounter = GameObject.Find("/Achievements/PopupAchievements/TabAchievements/CompletedCount").GetComponent<tk2dTextMesh>();

    // The Go button sits inside row #0, and RefreshAchievements toggles it only while handling
    // that row.
    buttonGo = GameObject.Find("/Achievements/PopupAchievements/ListAchievements/#0/ButtonGo").GetComponent<tk2dUIItem>();
    buttonClose = GameObject.Find("/Achievements/PopupAchievements/ButtonClose").GetComponent<tk2dUIItem>();

    achievementNotification = GameObject.Find("/Achievements/AchievementNotification").GetComponent<AchievementNotification>();
    
    spriteGameServicesAchievements.SetSprite("GooglePlayGameService");
    spriteGameServicesHighscores.SetSprite("GooglePlayGameServiceLadder");
  }
  void OnEnable()
  {
    Popup.OnShow += Popup_OnShow;
    Popup.OnHide += Popup_OnHide;

    Achievements.OnAchievementComplete += Achievements_OnAchievementComplete;
    
    buttonGameServicesAchievements.OnClick += buttonGameServicesAchievements_OnClick;
    buttonGameServicesHighscores.OnClick += buttonGameServicesHighscores_OnClick;
    for(int i = 0; i < achievementViews.Count; i++)
      achievementViews[i].OnClaim += achievementsViews_OnClaim;

    buttonGo.OnClick += buttonGo_OnClick;
    buttonClose.OnClick += buttonClose_OnClick;
  }
  void OnDisable()
  {
    Popup.OnShow -= Popup_OnShow;
    Popup.OnHide -= Popup_OnHide;

    Achievements.OnAchievementComplete -= Achievements_OnAchievementComplete;

    buttonGameServicesAchievements.OnClick -= buttonGameServicesAchievements_OnClick;
    buttonGameServicesHighscores.OnClick -= buttonGameServicesHighscores_OnClick;
    for(int i = 0; i < achievementViews.Count; i++)
      achievementViews[i].OnClaim -= achievementsViews_OnClaim;

    buttonGo.OnClick -= buttonGo_OnClick;
    buttonClose.OnClick -= buttonClose_OnClick;
  }

  void Popup_OnShow(Popup popup)
  {
    CurrencyHUD.Acquire();
    
    // Puts the list back at a fixed local position each time the popup is shown.
    pageAchievements.transform.localPosition = new Vector3(0f, 0f, -1f);
    Instance.RefreshAchievements();

    DalrilinAnalytics.Log("Achievements", null);
  }
  void Popup_OnHide(Popup popup)
  {
    CurrencyHUD.Release();
  }

  void Achievements_OnAchievementComplete(int achievementID, int rank)
  {
    string title = DalrilinLocale.Get("Achievements:" + achievementID + ":Title:" + rank);
    // The second argument is rank + 1, so the first tier, rank 0, is passed as 1.
    achievementNotification.Show(title, rank + 1);

    // The refresh runs only while the popup is visible, because showing the popup refreshes it
    // anyway.
    if(Popup.IsVisible)
      Instance.RefreshAchievements();
  }

  void buttonGameServicesAchievements_OnClick()
  {
    DalrilinSocial.ShowAchievements();
  }
  void buttonGameServicesHighscores_OnClick()
  {
    DalrilinSocial.ShowHighscores();
  }

  void achievementsViews_OnClaim(AchievementView achievementView)
  {
    DalrilinAnalytics.Log("ClaimAchievement", null);

    // RankUp grants the reward for the claimed tier, and the refresh then shows the next tier or
    // the complete state.
    Achievements.RankUp(achievementView.ID);
    RefreshAchievements();
  }

  void buttonGo_OnClick()
  {
    CurrencyUI.ShowTab(1);

    DalrilinAnalytics.Log("ExtraBonusGo", null);
  }
  void buttonClose_OnClick()
  {
    Popup.Hide();
  }
  
  void RefreshAchievements()
  {
    int allRank = 0;
    int allRankMaximum = 0;

    for(int i = 0; i < achievementViews.Count; i++)
    {
      achievementViews[i].Rank = Achievements.GetRank(i);
      // RankMaximum is the index of the last tier. A rank one past it means every tier is claimed,
      // and AchievementView shows that as complete.
      achievementViews[i].RankMaximum = Achievements.config.achievements[i].conditions.Length - 1;

      // Clamping keeps the tier lookups in range after every tier is claimed. For example, with 3
      // tiers and rank 3 the index is 2, so the last tier's threshold and reward are shown.
      int currentRank = System.Math.Min(achievementViews[i].Rank, achievementViews[i].RankMaximum);
      achievementViews[i].Progress = Achievements.GetProgress(i);
      achievementViews[i].ProgressMaximum = Achievements.config.achievements[i].conditions[currentRank];
      achievementViews[i].RewardAmount = Achievements.config.achievements[i].rewards[currentRank];
      achievementViews[i].RewardType = Achievements.config.achievements[i].rewardTypes[currentRank];
      achievementViews[i].Title = DalrilinLocale.Get("Achievements:" + i + ":Title:" + currentRank);
      string description = DalrilinLocale.Get("Achievements:" + i + ":Description:" + currentRank);
      if(i == 0)
      {
        // The Go button is shown only while achievement 0 has not reached its target.
        if(achievementViews[i].Progress < achievementViews[i].ProgressMaximum)
          buttonGo.gameObject.SetActive(true);
        else
          buttonGo.gameObject.SetActive(false);

        achievementViews[i].Description = description;
      }
      else if(i == 6)
      {
        // Achievements 6 and 10 count seconds. The description shows the target in hours or days,
        // so 36000 seconds is shown as 10 hours.
        achievementViews[i].IsTimeProgress = true;
        achievementViews[i].Description = string.Format(description, achievementViews[i].ProgressMaximum / (60 * 60));
      }
      else if(i == 10)
      {
        achievementViews[i].IsTimeProgress = true;
        achievementViews[i].Description = string.Format(description, achievementViews[i].ProgressMaximum / (24 * 60 * 60));
      }
      else if(i == 11)
      {
        // Achievement 11's description shows the time limit from config, not its threshold, which
        // is 1.
        achievementViews[i].Description = string.Format(description, Achievements.config.completedLevelInTime);
      }
      else
      {
        achievementViews[i].Description = string.Format(description, achievementViews[i].ProgressMaximum);
      }

      allRank += achievementViews[i].Rank;
      // Adding 1 turns the last tier index back into the number of tiers.
      allRankMaximum += achievementViews[i].RankMaximum + 1;
    }

    // Counts claimed tiers across all achievements against the number of tiers.
    textmeshCounter.text = string.Format(DalrilinLocale.Get("Achievements:Completed"), allRank + "/" + allRankMaximum);
  }
}

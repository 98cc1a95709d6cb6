/*
 * Displays one achievement row: a title, a description, a row of rank stars, a progress bar with
 * text, a reward and a claim button. Awake finds each of these children by path, so it must run
 * before any property is set, because every setter writes into them. Setting Rank or RankMaximum
 * redraws the stars. Setting Progress, ProgressMaximum or IsTimeProgress redraws the bar, the text
 * and the visibility of the claim button and reward. That redraw reads the rank fields, so they
 * must already be current. A click on the claim button is raised again as OnClaim, carrying this
 * view.
 */
using System.Collections.Generic;
using UnityEngine;

class AchievementView : MonoBehaviour
{
  tk2dTextMesh textmeshTitle;
  tk2dTextMesh textmeshDescription;
  List<GameObject> listStars;
  tk2dUIProgressBar progressBarProgress;
  tk2dTextMesh textmeshProgressText;
  RewardView rewardView;
  tk2dUIItem buttonClaim;

  int rank;
  int rankMaximum;

  int progress;
  int progressMaximum;

  bool isTimeProgress;
  
  void Awake()
  {
    textmeshTitle = gameObject.FindChild("Title").GetComponent<tk2dTextMesh>();
    textmeshDescription = gameObject.FindChild("Description").GetComponent<tk2dTextMesh>();

    listStars = new List<GameObject>();
    // The loop collects stars named Star #0, Star #1 and so on until the first missing index. The
    // star count therefore comes from the scene, and a gap in the numbering cuts the list short.
    for(int i = 0; ; ++i)
    {
      GameObject gameObjectStar = gameObject.FindChild("Ribbon/Star #" + i);
      if(gameObjectStar == null)
        break;
      listStars.Add(gameObjectStar);
    }

    progressBarProgress = gameObject.FindChild("Progress").GetComponent<tk2dUIProgressBar>();
    textmeshProgressText = gameObject.FindChild("Progress/Text").GetComponent<tk2dTextMesh>();

    rewardView = gameObject.FindChild("Reward").GetComponent<RewardView>();
    buttonClaim = gameObject.FindChild("Claim").GetComponent<tk2dUIItem>();
  }
  void OnEnable()
  {
    // The handler is attached only while the row is enabled, and OnDisable detaches the same
    // handler, so re-enabling never adds it twice.
    buttonClaim.OnClick += buttonClaim_OnClick;
  }
  void OnDisable()
  {
    buttonClaim.OnClick -= buttonClaim_OnClick;
  }


  public int ID
  {
    get;
    set;
  }

  public int Rank
  {
    get
    {
      return rank;
    }
    set
    {
      rank = value;
      RefreshRank();
    }
  }
  public int RankMaximum
  {
    get
    {
      return rankMaximum;
    }
    set
    {
      rankMaximum = value;
      RefreshRank();
    }
  }
  public string Title
  {
    get
    {
      return textmeshTitle.text;
    }
    set
    {
      textmeshTitle.text = value;
    }
  }
  public string Description
  {
    get
    {
      return textmeshDescription.text;
    }
    set
    {
      textmeshDescription.text = value;
    }
  }
  public int Progress
  {
    get
    {
      return progress;
    }
    set
    {
      progress = value;
      RefreshProgress();
    }
  }
  public int ProgressMaximum
  {
    get
    {
      return progressMaximum;
    }
    set
    {
      progressMaximum = value;
      RefreshProgress();
    }
  }

  public bool IsTimeProgress
  {
    get
    {
      return isTimeProgress;
    }
    set
    {
      isTimeProgress = value;
      RefreshProgress();
    }
  }

  public string RewardType
  {
    get
    {
      return rewardView.Type;
    }
    set
    {
      rewardView.Type = value;
    }
  }
  public int RewardAmount
  {
    get
    {
      return rewardView.Count;
    }
    set
    {
      rewardView.Count = value;
    }
  }
  
  /// <summary>
  /// The empty delegate lets OnClaim be raised without a null check.
  /// </summary>
  public event Callback<AchievementView> OnClaim = delegate {};
  
  /// <summary>
  /// Shows the first rank stars and hides the rest, so rank must not exceed the number of stars.
  /// For example, rank 2 with 3 stars shows stars 0 and 1 and hides star 2.
  /// </summary>
  void RefreshRank()
  {
    for(int i = 0; i < rank; ++i)
      listStars[i].SetActive(true);
    for(int i = rank; i < listStars.Count; ++i)
      listStars[i].SetActive(false);
  }
  void RefreshProgress()
  {
    // The value is a plain fraction and is not clamped. For example, 30 of 120 gives 0.25, and
    // progress past the target gives a value above 1.
    progressBarProgress.Value = (float)progress / progressMaximum;

    if(progress >= progressMaximum)
    {
      // Once the target is reached, a rank of at most rankMaximum means a tier is still waiting to
      // be claimed, so the button and reward show. A higher rank means every tier is claimed, so
      // the row shows the complete text and skips the number text below.
      if(rank <= rankMaximum)
      {
        buttonClaim.gameObject.SetActive(true);
        rewardView.gameObject.SetActive(true);
      }
      else
      {
        buttonClaim.gameObject.SetActive(false);
        rewardView.gameObject.SetActive(false);
        textmeshProgressText.text = DalrilinLocale.Get("Achievements:Complete");
        return;
      }
    }
    else
    {
      // Below the target only the claim button is hidden, and the reward keeps whatever visibility
      // it had.
      buttonClaim.gameObject.SetActive(false);
    }

    if(isTimeProgress)
    {
      // Values are in seconds. A target over one day is shown in whole days, so 200000 of 259200
      // seconds gives 2/3. Shorter targets are shown as hours and minutes.
      if(progressMaximum > 24 * 60 * 60)
      {
        int progressDays = progress / (24 * 60 * 60);
        int progressMaximumDays = progressMaximum / (24 * 60 * 60);

        textmeshProgressText.text = progressDays + "/" + progressMaximumDays;
      }
      else
      {
        int progressMinute = progress / 60;
        int progressMaximumMinute = progressMaximum / 60;

        // Seconds are cut down to minutes and then split. For example, 5430 seconds becomes 90
        // minutes, which shows as 01:30.
        string hours = (progressMinute / 60).ToString().PadLeft(2, '0');
        string minutes = (progressMinute % 60).ToString().PadLeft(2, '0');

        string hoursMaximum = (progressMaximumMinute / 60).ToString().PadLeft(2, '0');
        string minutesMaximum = (progressMaximumMinute % 60).ToString().PadLeft(2, '0');

        textmeshProgressText.text = hours + ":" + minutes + "/" + hoursMaximum + ":" + minutesMaximum;
      }
    }
    else
    {
      textmeshProgressText.text = progress + "/" + progressMaximum;
    }
  }


  void buttonClaim_OnClick()
  {
    OnClaim(this);
  }
}

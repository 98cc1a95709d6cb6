using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FeedbackUI : SingletonBehaviour<FeedbackUI>
{
    public static Popup Popup
    {
        get;
        set;
    }

    private tk2dUITextInput inputText;
    private tk2dUIItem buttonSend;
    private tk2dUIItem buttonClose;

    private bool wasPaused;

    void Awake()
    {
        inputText = GameObject.Find("/Feedback/PopupFeedback/TextArea").GetComponent<tk2dUITextInput>();
        buttonSend = GameObject.Find("/Feedback/PopupFeedback/ButtonSend").GetComponent<tk2dUIItem>();
        buttonClose = GameObject.Find("/Feedback/PopupFeedback/ButtonClose").GetComponent<tk2dUIItem>();

        Popup = Popup.Find("/Feedback/PopupFeedback");
    }

    void OnEnable()
    {
        Popup.OnShow += Popup_OnShow;
        Popup.OnHide += Popup_OnHide;
        
        buttonSend.OnClick += buttonSend_OnClick;
        buttonClose.OnClick += buttonClose_OnClick;
    }

    void OnDisable()
    {
        Popup.OnShow -= Popup_OnShow;
        Popup.OnHide -= Popup_OnHide;
        
        buttonSend.OnClick -= buttonSend_OnClick;
        buttonClose.OnClick -= buttonClose_OnClick;
    }

    private void Popup_OnShow(Popup popup)
    {
        inputText.Text = string.Empty;
        
        // Only gameplay scenes pause; LevelSelect starts with "Level" but is excluded by name.
        if (Application.loadedLevelName.StartsWith("Level") && Application.loadedLevelName != "LevelSelect")
        {
            // The prior pause state is kept so closing does not unpause a game that was already
            // paused.
            wasPaused = Game.IsPaused;
            Game.IsPaused = true;
        }
    }

    private void Popup_OnHide(Popup popup)
    {
        if (Application.loadedLevelName.StartsWith("Level")  && Application.loadedLevelName != "LevelSelect")
        {
            Game.IsPaused = wasPaused;
        }
    }

    private void buttonSend_OnClick()
    {
        // Whitespace-only text is not empty here and is sent.
        if (inputText.Text == string.Empty)
        {
            Coroutine.Create(CoroutineShake());
            return;
        }

        DalrilinAnalytics.Log("Feedback", new Dictionary<string, string>
        {
            { "text", inputText.Text }
        });

        Popup.Hide();
        RateUI.ForceShow();
    }

    private void buttonClose_OnClick()
    {
        Popup.Hide();
    }

    private IEnumerator CoroutineShake()
    {
        float xOriginal = Popup.transform.localPosition.x;
        float t = 0;

        var position = Popup.transform.localPosition;
            
        // t rises by 3 per second, so the shake lasts about a third of a second.
        while (t < 1)
        {
            position = Popup.transform.localPosition;
            // The offset decays as 1/sqrt(t+1) and swings around x = 0, not around the original x.
            position.x = Mathf.Sin(t * 25f) / Mathf.Sqrt(t + 1) * 0.2f;
            Popup.transform.localPosition = position;
            
            yield return null;
            t += Time.deltaTime * 3f;
        }
        
        position = Popup.transform.localPosition;
        position.x = xOriginal;
        Popup.transform.localPosition = position;
    }
}

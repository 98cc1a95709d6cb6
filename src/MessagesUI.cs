/*
 * Popup that lists pending requests as rows cloned from a prototype. Each time it shows,
 * RefreshRequests destroys the old rows and builds one per entry in Messages.RequestsData, stacked
 * 1.6 units apart and registered with the clipping area. Accepting a row deletes the request, then
 * either sends energy back or adds one energy. The row then fades out while later rows slide up,
 * and the drag range is recomputed after every rebuild or removal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MessagesUI : SingletonBehaviour<MessagesUI>
{
	// LEGACY: Used for prefabs inspector. Do not modify!
	public static class Prototypes
	{
		public static RequestView requestView;
	}
	
	// Static
	public static Popup		Popup
	{
		get; set;
	}
	
	// Private
	private tk2dUIItem				buttonClose;
	
	private GameObject				listMessages;
	private tk2dClipping			clippingMessages;

	private List<RequestView>		requestViews = new List<RequestView>();
	
	// Methods
	private void Awake()
	{
        // Script
		MessagesUI.Popup = Popup.Find("/Messages/PopupMessages");
		
		// Messages/PopupMessages
		this.buttonClose = GameObject.Find("/Messages/PopupMessages/ButtonClose").GetComponent<tk2dUIItem>();
		
		this.listMessages = GameObject.Find("/Messages/PopupMessages/ListMessages");
		this.clippingMessages = GameObject.Find("/Messages/PopupMessages").GetComponent<tk2dClipping>();
		
		this.AwakePrototypes();
    }

	/// <summary>
	/// The prototype is found before its parent is deactivated, because GameObject.Find does not
	/// return inactive objects.
	/// </summary>
	private void AwakePrototypes()
	{
		// Prototypes
		MessagesUI.Prototypes.requestView = GameObject.Find("/Messages/Prototypes/#? Request").GetComponent<RequestView>();
		
		// LEGACY: Needs to be activated for prefabs inspector. Do not modify!
		GameObject.Find("/Messages/Prototypes").SetActive(false);
	}
	
	private void OnEnable()
	{
		// This handler is empty, so the list is rebuilt only when the popup shows.
		Messages.OnRequestsDataChanged += this.Messages_OnRequestsDataChanged;
		
		MessagesUI.Popup.OnShow += this.Popup_OnShow;
		MessagesUI.Popup.OnHide += this.Popup_OnHide;
		
		this.buttonClose.OnClick += this.buttonClose_OnClick;
	}
	
	private void OnDisable()
	{
		Messages.OnRequestsDataChanged -= this.Messages_OnRequestsDataChanged;
		
		MessagesUI.Popup.OnShow -= this.Popup_OnShow;
		MessagesUI.Popup.OnHide -= this.Popup_OnHide;
		
		this.buttonClose.OnClick -= this.buttonClose_OnClick;
	}

    private void Messages_OnRequestsDataChanged()
    {
    }

	private void Popup_OnShow(Popup popup)
	{
		this.RefreshRequests();
	}
	
	private void Popup_OnHide(Popup popup)
	{
	}

	private void buttonClose_OnClick()
	{
		MessagesUI.Popup.Hide();
	}
	
	private void RefreshRequests()
	{
		// Clear previous
		for (int i = 0; i < this.requestViews.Count; i++)
		{
			// Each row is unregistered from clipping before it is destroyed.
			this.clippingMessages.RemoveAll(this.requestViews[i].gameObject);
			Object.Destroy(this.requestViews[i].gameObject);
		}
		
		this.requestViews.Clear();
		
		// Init new
		for (int i = 0; i < Messages.RequestsData.Count; i++)
		{
			RequestView item = MessagesUI.Prototypes.requestView.Clone();
			item.ID = Messages.RequestsData[i].ID;
			item.UserID = Messages.RequestsData[i].FromUserID;
			item.Name = Messages.RequestsData[i].FromName;
			// "askfor" means a friend asked for energy, so the row offers to send some; any other
			// data is treated as a gift to receive.
			item.Type = Messages.RequestsData[i].Data == "askfor" ? RequestType.Send : RequestType.Receive;
			item.OnAccepted += this.requestView_OnAccepted;
			
			this.requestViews.Add(item);
			
			item.transform.parent = this.listMessages.transform;
			// Row i sits at y = 1.6 - 1.6i, so row 0 is at 1.6, row 1 at 0 and row 2 at -1.6.
			item.transform.localPosition = new Vector3(0f, 1.6f - (i * 1.6f), -1f);
			
			// Failsafe, attach because they might respawn on top of the clipped area
			this.clippingMessages.AddAll(item.gameObject);
		}
		
		this.RefreshMaxDrag();
	}
	
	private void requestView_OnAccepted(RequestView requestView)
	{
        // Removes the request from the Messages data first; the view's own row is removed in the
        // coroutine below.
        Messages.DeleteRequest(requestView.ID);

        if (requestView.Type == RequestType.Send)
		{
            Messages.SendEnergy(new string[] { requestView.UserID } );
        }
        else if(requestView.Type == RequestType.Receive)
		{
		    // Each accepted gift adds exactly one energy.
		    Currency.Energy++;
	    }
		
		Coroutine.Create(this.CoroutineAcceptRequest(requestView));
	}
	
	private IEnumerator CoroutineAcceptRequest(RequestView requestView)
	{
		FadeCoroutine.Fade(requestView.gameObject, 1f, 0f, 0.5f);
    
        yield return 0.25f;
 
		// The row leaves the list before the others move, so each later row's new index is also
		// its target slot.
		int removeIndex = this.requestViews.IndexOf(requestView);
		this.requestViews.RemoveAt(removeIndex);
		
		for (int i = removeIndex; i < this.requestViews.Count; i++)
		{
		    // For example, removing index 1 moves the row now at index 1 (formerly 2) to y 0, with
		    // 0.1 between successive moves.
		    MoveCoroutine.Decelerate(this.requestViews[i].gameObject, new Vector3(0f, 1.6f - (i * 1.6f), -1f), 0.5f, true);
	
		    yield return 0.1f;
		}
		
		yield return 0.25f;
		
		this.clippingMessages.RemoveAll(requestView.gameObject);
		Object.Destroy(requestView.gameObject);
		
		this.RefreshMaxDrag();
	}
	
    private void RefreshMaxDrag()
    {
        // Three rows fit without dragging; 5 rows give a maximum of (5 - 3) * 1.6 = 3.2, and 3 or
        // fewer give 0.
        this.listMessages.GetComponent<tk2dUIDragExItem>().max = new Vector3(0f, Mathf.Max((this.requestViews.Count - 3) * 1.6f, 0f), 0f);
    }
}

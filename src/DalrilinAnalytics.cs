using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Queues analytics events and sends them one by one to the game server while connected and signed
/// in.
/// </summary>
public class DalrilinAnalytics : DalrilinSingleton<DalrilinAnalytics>
{
	/// <summary>
	/// The flurry key.
	/// </summary>
	[SerializeField()]
	private string flurryKey = string.Empty;

	private Coroutine coroutine;

	/// <summary>
	/// The is waiting for log.
	/// </summary>
	bool isWaitingForLog = false;

	private static Dictionary<string, string> dictionaryEmpty = new Dictionary<string, string>();
	/// <summary>
	/// Log the specified eventName and arguments.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	/// <param name="arguments">Arguments.</param>
	public static void Log(string eventName, Dictionary<string, string> arguments = null)
	{
		// Calls without arguments share one empty dictionary instance across events.
		if(arguments == null) {
			arguments = dictionaryEmpty;	
		}


		AnalyticsEvent ev = new AnalyticsEvent ();
		ev.timestamp = DateTimeExt.Timestamp;
		ev.name = eventName;
		ev.arguments = arguments;
		DalrilinAnalyticsPrefs.List.Add(ev);
		DalrilinAnalyticsPrefs.HasPendingEvents = true;
	}

	void Awake () 
	{
	}

	void OnEnable ()
	{
		DalrilinNet.OnConnect += DalrilinNet_OnConnect;
		DalrilinNet.OnDisconnect += DalrilinNet_OnDisconnect;

		UserREC.OnLogEventSuccess += this.UserREC_OnLogEventSuccess;
		UserREC.OnLogEventFail += this.UserREC_OnLogEventFail;
	}

	void OnDisable ()
	{
		DalrilinNet.OnConnect -= DalrilinNet_OnConnect;
		DalrilinNet.OnDisconnect -= DalrilinNet_OnDisconnect;

		UserREC.OnLogEventSuccess -= this.UserREC_OnLogEventSuccess;
		UserREC.OnLogEventFail -= this.UserREC_OnLogEventFail;
	}

	/// <summary>
	/// Ons the connect.
	/// </summary>
	void DalrilinNet_OnConnect ()
	{
		// Sending starts on each connect and stops on disconnect; unsent events stay queued in
		// between.
		this.coroutine = Coroutine.Create(this, CoroutineTransmitPending());
	}

	/// <summary>
	/// Ons the disconnect.
	/// </summary>
	void DalrilinNet_OnDisconnect ()
	{
		this.coroutine.Stop();
	}

	/// <summary>
	/// Users the R log event success.
	/// </summary>
	/// <param name="netSocket">Net socket.</param>
	void UserREC_OnLogEventSuccess (NetSocket netSocket)
	{
		this.isWaitingForLog = false;
	}
	
	/// <summary>
	/// Users the R log event fail.
	/// </summary>
	/// <param name="netSocket">Net socket.</param>
	void UserREC_OnLogEventFail (NetSocket netSocket)
	{
		Debug.LogError ("[DalrilinAnalytics]: Log event failed.");
		this.isWaitingForLog = false;
	}
	
	IEnumerator CoroutineTransmitPending() 
	{
		while (true)
		{
			yield return null;
			
			if (!DalrilinNet.IsAuthenticated) {
				continue;
			}
			
			while (DalrilinAnalyticsPrefs.HasPendingEvents)
			{
				// Exactly one event is in flight at a time; the next waits for the server reply.
				AnalyticsEvent ev = DalrilinAnalyticsPrefs.List[0];

				this.isWaitingForLog = true;
				DalrilinNet.Socket.Send(UserREC.OnLogEvent.Call(ev.name, ev.timestamp, ev.arguments));

				while (this.isWaitingForLog)
				{
					yield return null;
				}

				// Removed only after a reply, so an event still waiting at disconnect is sent
				// again on the next connect. A failure reply also ends the wait, so a failed event
				// is dropped, not retried.
				DalrilinAnalyticsPrefs.List.RemoveAt(0);

				if (DalrilinAnalyticsPrefs.List.Count <= 0) {
					DalrilinAnalyticsPrefs.HasPendingEvents = false;
				}
			}
		}
	}
}

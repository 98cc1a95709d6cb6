/*
 * Queues pending gifts and plays them in an overlay: Add raises a counter, and Show starts a
 * coroutine only when that counter is positive. The coroutine fades the overlay in, then loops
 * once per pending gift. Each pass picks a gift type by weighted chance among the types Reward
 * reports as available, and waits for a click or Escape on a first step. It then grants the reward
 * and waits again on a second step showing the type's title and amount. After the last gift the
 * overlay fades out and OnDone fires. config.gifts must be assigned before Show, since the picker
 * reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gift : SingletonBehaviour<Gift>
{
	public class Config
	{
		public struct Gift
		{
			public string type;
			public float chance;
			public int amount;
		}
		public Gift[] gifts;

	}
	public static event Callback OnDone = delegate {};
	public static Config config = new Config();

	public static int Count
	{
		get
		{
			return Instance.count;
		}
	}

	public static void Add()
	{
		Instance.count++;
	}

	public static void Show()
	{
		// Needed because the loop below is do-while: without this check, a zero count would still
		// grant one gift.
		if(Instance.count <= 0) return;
		Coroutine.Create(Instance, Instance.CoroutineShow());
	}

	private GameObject overlay;
	private GameObject step1;
	private GameObject step2;
	private tk2dTextMesh textMeshTitle;
	private tk2dTextMesh textMeshText;
	private GameObject gifts;
	private int count;

	private void Awake()
	{
		overlay = GameObject.Find("/Gift/OverlayGift");
		step1 = GameObject.Find("/Gift/OverlayGift/Step1");
		step2 = GameObject.Find("/Gift/OverlayGift/Step2");
		textMeshTitle = GameObject.Find("/Gift/OverlayGift/Step2/Title").GetComponent<tk2dTextMesh>();
		textMeshText = GameObject.Find("/Gift/OverlayGift/Step2/Text").GetComponent<tk2dTextMesh>();
		gifts = GameObject.Find("/Gift/OverlayGift/Step2/Gifts");
	}

	private void Start()
	{
		// A zero-length fade sets the overlay fully transparent at once, matching the alpha of 0
		// that the show fade starts from.
		FadeCoroutine.Fade(overlay, 1.0f, 0.0f, 0.0f);
		overlay.SetActive(false);
	}	

	/// <summary>
	/// Weighted pick. For example, with available chances 1 and 3 the total is 4, and a roll of 2.5
	/// drops to 1.5 and then to -1.5, so the second entry wins. The list holds copies, so
	/// Array.IndexOf maps the winner back by value, and identical entries resolve to the first one.
	/// When nothing is available the total is 0 and the method falls back to index 0.
	/// </summary>
	private int GetRandomGiftIndex()
	{
		List<Config.Gift> list = new List<Config.Gift>();
		for(int i = 0; i < config.gifts.Length; i++)
		{
			if(Reward.IsAvailable(config.gifts[i].type))
			{
				list.Add(config.gifts[i]);
			}
		}
		float totalChance = 0.0f;
		for(int i = 0; i < list.Count; i++)
		{
			totalChance += list[i].chance;
		}
		float value = UnityEngine.Random.Range(0.0f, totalChance);
		for(int i = 0; i < list.Count; i++)
		{
			value -= list[i].chance;
			if(value <= 0.0f) return Array.IndexOf(config.gifts, list[i]);
		}
		return 0;
	}

	private IEnumerator CoroutineShow()
	{
		step1.SetActive(false);
		step2.SetActive(false);
		overlay.SetActive(true);
		yield return FadeCoroutine.Fade(overlay, 0.0f, 1.0f, 0.5f);
		do
		{
			var i = GetRandomGiftIndex();
			textMeshTitle.text = DalrilinLocale.Get("Reward:" + config.gifts[i].type);
			textMeshText.text = "+" + config.gifts[i].amount;
			for(int j = 0; j < gifts.transform.childCount; j++)
			{
				GameObject gift = gifts.transform.GetChild(j).gameObject;
				gift.SetActive(gift.name == config.gifts[i].type);
			}
			step1.SetActive(true);
			yield return FadeCoroutine.Fade(step1, 0.0f, 1.0f, 0.5f);
			// Polls once per frame until the left mouse button is released or Escape is pressed.
			while(!Input.GetMouseButtonUp(0) && !Input.GetKeyDown(KeyCode.Escape))
			{
				yield return null;
			}
			yield return FadeCoroutine.Fade(step1, 1.0f, 0.0f, 0.5f);
			step1.SetActive(false);
			DalrilinAudio.Play("Reward", false);
			Reward.Give(config.gifts[i].type, config.gifts[i].amount);
			step2.SetActive(true);
			yield return FadeCoroutine.Fade(step2, 0.0f, 1.0f, 0.5f);
			while(!Input.GetMouseButtonUp(0) && !Input.GetKeyDown(KeyCode.Escape))
			{
				yield return null;
			}
			yield return FadeCoroutine.Fade(step2, 1.0f, 0.0f, 0.5f);
			step2.SetActive(false);
			// The loop condition is checked after this decrement, so gifts added with Add while
			// the overlay is open are shown in the same run.
			count--;
		}
		while(count > 0);
		yield return FadeCoroutine.Fade(overlay, 1.0f, 0.0f, 0.5f);
		overlay.SetActive(false);
		OnDone();
	}
}

/*
 * Loads a square profile picture for a user ID from the public Facebook Graph picture endpoint and
 * shows it on this object's sprite. Two static dictionaries are shared by every view: finished
 * textures by ID, and requests still downloading by ID, so views asking for the same user wait on
 * one request. Awake must run before UserID is set, because showing a texture uses the sprite
 * component that Awake fetches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AvatarView : MonoBehaviour
{
	private tk2dSpriteFromTexture spriteFromTexture;
	private string userID;
	private string url;
	private static Dictionary<string, Texture> cache = new Dictionary<string, Texture>();
	private static Dictionary<string, WWW> cacheDownloading = new Dictionary<string, WWW>();

	public string UserID
	{
		get
		{
			return userID;
		}
		set
		{
			userID = value;
			url = "http://graph.facebook.com/" + userID + "/picture?width=128&height=128";
			if(cache.ContainsKey(userID))
			{
				UseTexture(cache[userID]);
			}
			else
			{
				WWW www;
				// Two views set to the same ID both run a coroutine on one shared request;
				// whichever finishes second finds the texture cached and skips the add.
				if(cacheDownloading.ContainsKey(userID))
				{
					www = cacheDownloading[userID];
				}
				else
				{
					www = new WWW(url);
					cacheDownloading[userID] = www;
				}
				Coroutine.Create(this, CoroutineDownloadAvatar(userID, www));
			}
		}
	}

	private void Awake()
	{
		spriteFromTexture = GetComponent<tk2dSpriteFromTexture>();
	}

	/// <summary>
	/// id is the user the download is for; the picture is shown only while the view still shows
	/// that user.
	/// </summary>
	private IEnumerator CoroutineDownloadAvatar(string id, WWW www)
	{
		yield return www;
		if(id == userID)
		{
			UseTexture(www.texture);
		}
		if(!cache.ContainsKey(id))
		{
			cache.Add(id, www.texture);
		}
		cacheDownloading.Remove(id);
	}

	private void UseTexture(Texture texture)
	{
		tk2dSpriteCollectionSize collectionSize = new tk2dSpriteCollectionSize();
		collectionSize.pixelsPerMeter = 100f;
		// At 100 pixels per unit, the 128-pixel picture spans 1.28 units.
		spriteFromTexture.Create(collectionSize, texture, tk2dBaseSprite.Anchor.MiddleCenter);
	}
}

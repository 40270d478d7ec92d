/*
 * Keeps the player's gift list and per-gift timers in a lazily created singleton that survives
 * scene loads. UpdateGifts takes a decoded app-request response and keeps only requests that are
 * addressed to the current user, come from this app and carry a well-formed gift payload. It turns
 * each of these into a Gift, registers unknown senders as friends, updates the gifts icon count
 * and loads the timers from PlayerPrefs the first time. AddDebugGift fills the same list and
 * timers with sample data, and DeleteGift removes one entry.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GiftsController : MonoBehaviour
{
	[HideInInspector]
	public bool getGiftResponce = false;
	
	/// <summary>
	/// Backing field for Instance; it stays null until the first Instance read builds the object.
	/// </summary>
	private static GiftsController instance;
	
	public int boosterTimeLimit;
	public int livesTimeLimit;
	public int boostersLimit;
	
	/// <summary>
	/// Null until UpdateGifts or AddDebugGift runs; both replace the whole list rather than
	/// appending to it.
	/// </summary>
	public List<Gift> gifts;
	
	/// <summary>
	/// Keyed by gift name (boomerang, addmoves, life). Each value is loaded from the PlayerPrefs
	/// key formed by the name plus "_gift_timer", or is 0 when that key is absent.
	/// </summary>
	public Dictionary<string, int> giftsTimer;
	
	public GiftsController()
	{
	}
	
	void Awake()
	{
		// Keeps the controller alive across scene loads so the gift list and timers persist.
		DontDestroyOnLoad(transform.gameObject);
	}
	
	public static GiftsController Instance
	{
		get 
		{
			// The first access builds a new GameObject, adds this component, parents it under the
			// shared controller holder and sets the limits; later reads return the same instance.
			if (instance == null)
			{
		        GameObject go = new GameObject();
				instance = go.AddComponent<GiftsController>();
				go.name = "GiftsController";
				go.transform.parent = Common.GetControllerHolder();
				instance.Initialize();
			}
			return instance; 
		}
	}
	
	void Initialize()
	{
		// The limits are set only here, so a controller not created through Instance skips this
		// and keeps whatever values it was given.
		this.boosterTimeLimit = 4 * 60;
		
		this.livesTimeLimit = 15 * 60;
		
		this.boostersLimit = 5;
	}
	
	public void DeleteGift(Gift gift)
	{
		// List.Remove drops the first equal entry and does nothing if the gift is absent; the icon
		// count is not refreshed here.
		gifts.Remove(gift);
	}
	
	public void AddDebugGift()
	{
		// Replaces any real gifts with four samples that share one request id: two addmoves, one
		// life and one boomerang.
		gifts = new List<Gift>();
		
		Gift gift = new Gift();
		
		gift.fullID = "123_456";
		
		gift.fromFBID = "100000000000001";
		gift.fromFBNAME = "Sam";
		
		gift.name = "addmoves";
		
		gift.fromFriend = GameController.Instance.GetFriend("100000000000002");
		
		gifts.Add(gift);
			
		gift = new Gift();
		
		gift.fullID = "123_456";
		
		gift.fromFBID = "100000000000001";
		gift.fromFBNAME = "Sam";
		
		gift.name = "addmoves";
		
		gift.fromFriend = GameController.Instance.GetFriend("100000000000002");
		
		gifts.Add(gift);
		
		gift = new Gift();
		
		gift.fullID = "123_456";
		
		gift.fromFBID = "100000000000001";
		gift.fromFBNAME = "Sam";
		
		gift.name = "life";
		
		gift.fromFriend = GameController.Instance.GetFriend("100000000000002");
		
		gifts.Add(gift);
		
		gift = new Gift();
		
		gift.fullID = "123_456";
		
		gift.fromFBID = "100000000000001";
		gift.fromFBNAME = "Sam";
		
		gift.name = "boomerang";
		
		gift.fromFriend = GameController.Instance.GetFriend("100000000000002");
		
		gifts.Add(gift);
		
		// Unlike UpdateGifts, this always rebuilds the timers from PlayerPrefs, even if they were
		// already loaded.
		giftsTimer = new Dictionary<string, int>();
		
		giftsTimer["boomerang"] = 0;
		if (PlayerPrefs.HasKey("boomerang_gift_timer"))
		{
			giftsTimer["boomerang"] = PlayerPrefs.GetInt("boomerang_gift_timer");
		}
		
		giftsTimer["addmoves"] = 0;
		if (PlayerPrefs.HasKey("addmoves_gift_timer"))
		{
			giftsTimer["addmoves"] = PlayerPrefs.GetInt("addmoves_gift_timer");
		}
		
		giftsTimer["life"] = 0;
		if (PlayerPrefs.HasKey("life_gift_timer"))
		{
			giftsTimer["life"] = PlayerPrefs.GetInt("life_gift_timer");
		}
	}
	
	public void UpdateGifts(Dictionary<string, object> answer)
	{
		// The list is cleared first, so a response without data leaves no gifts; that early return
		// also skips the icon update and the timer load below.
		gifts = new List<Gift>();
		
		if (!answer.ContainsKey("data"))
		{
			Debug.LogWarning("[GiftsController] [UpdateGifts] answer does NOT have 'data' key");
			return;
		}
		
		// Each item is cast to a dictionary describing one app request, read for its to,
		// application, from, id and data entries.
		IList requests = answer["data"] as IList;
		
		foreach (object request in requests)
		{
			Dictionary<string, object> requestData = request as Dictionary<string, object>;
			
			if (!requestData.ContainsKey("to"))
			{
				Debug.LogWarning("[GiftsController] [UpdateGifts] requestData does NOT have 'to' key");
				continue;
			}
			
			Dictionary<string, object> toData = requestData["to"] as Dictionary<string, object>;
			
			// Skips requests whose recipient id is not the signed-in user's.
			if (toData["id"].ToString() != UserController.Instance.fbID)
			{
				continue;
			}
			
			Dictionary<string, object> applicationData = requestData["application"] as Dictionary<string, object>;
			
			// Only requests carrying this app's id count as gifts.
			if (applicationData["id"].ToString() != FacebookController.Instance.FBAPPID)
			{
				continue;
			}
			
			if (!requestData.ContainsKey("data"))
			{
				Debug.LogWarning("[GiftsController] [UpdateGifts] requestData does NOT have 'data' key");
				continue;
			}
			
			string giftData = requestData["data"].ToString();
			
			// The request's data field is itself JSON text. A gift needs the shape
			// {"data":{"gift":"name"}} with a non-empty string name, or the request is skipped.
			JSONObject giftDataJSON = new JSONObject(giftData);
			
			if (giftDataJSON.type != JSONObject.Type.OBJECT)
			{
				continue;
			}
			
			if (giftDataJSON["data"] == null || giftDataJSON["data"].type != JSONObject.Type.OBJECT)
			{
				Debug.LogWarning("[GiftsController] [UpdateGifts] JSON data Error. giftdata[data] is NULL or is not object");
				continue;
			}
			
			if (giftDataJSON["data"].GetField ("gift") == null || giftDataJSON["data"]["gift"].type != JSONObject.Type.STRING)
			{
				Debug.LogWarning("[GiftsController] [UpdateGifts] JSON data Error. giftdata[data][gift] is NULL or is not string");
				continue;
			}
			
			string giftName = giftDataJSON["data"]["gift"].str;
			
			if (string.IsNullOrEmpty(giftName))
			{
				Debug.LogWarning("[GiftsController] [UpdateGifts] JSON data Error. giftdata[data][gift] is NULL or empty");
				continue;
			}
			
			// Normalises "moves" to "addmoves", the name that giftsTimer and the sample gifts use,
			// so both spellings become one gift type.
			if (giftName == "moves")
			{
				giftName = "addmoves";
			}
			
			Dictionary<string, object> fromData = requestData["from"] as Dictionary<string, object>;
			
			Gift gift = new Gift();
			
			// fullID holds the request's own id, taken as text.
			gift.fullID = requestData["id"].ToString();
		
			gift.fromFBID = fromData["id"].ToString();
			gift.fromFBNAME = fromData["name"].ToString();
			
			gift.name = giftName;
			
			gifts.Add(gift);
			
			// Unknown senders are added as installed friends so the lookup below and later ones by id find them.
			if (!GameController.Instance.friends.ContainsKey(gift.fromFBID))
			{
				Friend friend = new Friend(gift.fromFBID, gift.fromFBNAME);
				friend.installed = true;
				GameController.Instance.friends.Add(gift.fromFBID, friend);
			}
			
			// After the block above, the sender is in friends under this id, so GetFriend has an
			// entry to look up.
			gift.fromFriend = GameController.Instance.GetFriend(gift.fromFBID);
		}
		
		// The icon shows the number of gifts kept after filtering; for example, five requests of
		// which two are for another app give a count of 3.
		if (GameController.Instance.giftsIcon != null)
		{
			GameController.Instance.giftsIcon.SetCount(gifts.Count);
		}
		
		// Timers load from PlayerPrefs only on the first update that gets this far; later calls
		// keep the values already in memory.
		if (giftsTimer == null)
		{
			giftsTimer = new Dictionary<string, int>();
			
			giftsTimer["boomerang"] = 0;
			if (PlayerPrefs.HasKey("boomerang_gift_timer"))
			{
				giftsTimer["boomerang"] = PlayerPrefs.GetInt("boomerang_gift_timer");
			}
			
			giftsTimer["addmoves"] = 0;
			if (PlayerPrefs.HasKey("addmoves_gift_timer"))
			{
				giftsTimer["addmoves"] = PlayerPrefs.GetInt("addmoves_gift_timer");
			}
			
			giftsTimer["life"] = 0;
			if (PlayerPrefs.HasKey("life_gift_timer"))
			{
				giftsTimer["life"] = PlayerPrefs.GetInt("life_gift_timer");
			}
		}
	}
}

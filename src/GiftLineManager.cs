/*
 * Drives one row of the gifts dialog. Init loads the sender's avatar, InitMode picks a mode from
 * the gift's name, the player's lives, the gift cooldown timer and the received flag, and
 * InitLineByMode styles the button to match. DoAction, reached from the button, either claims the
 * gift and waits for the server, sends one back, or shows a full or timer message. Update counts
 * down the cooldown on the button, and the lives or boosters refresh events rerun InitMode.
 */
using UnityEngine;
using System.Collections;

public class GiftLineManager : MonoBehaviour {
	
	public UIPanel		giftLinePanel;
	public UITexture	avatar;
	public Material 	defMaterial;
	public UISprite		giftSprite;
	public UILabel		title;
	public UILocalize	description;
	public UISprite 	button;
	public UILocalize 	buttonTitle;
	
	public GameObject	loading;
	
	public Gift 		gift;
	
	[HideInInspector]
	public GiftsDialog dialog;
	[HideInInspector]
	public int 			num;
	
	/// <summary>
	/// Holds one of "get", "full", "timer" or "sendback". InitMode and GetGift set it; DoAction,
	/// InitLineByMode and Update read it.
	/// </summary>
	private string		mode;
	
	private float 		lastTimerUpdate;

	private EventHandler giftCallback;
	private EventHandlerFriend avatarCallback;
	
	// Use this for initialization
	void Awake () {
		
		giftCallback = null;

		giftLinePanel.enabled = false;
		StartCoroutine (EnablePanel());

	}
	
	private IEnumerator EnablePanel() {
		
		yield return new WaitForSeconds(0.2f);
		
		// The panel is enabled only when there are fewer than 4 gifts and num is below 4;
		// otherwise the UIPanel component is destroyed, not the row.
		if (GiftsController.Instance.gifts.Count < 4) {
			if (num < 4) {
				giftLinePanel.enabled = true;
			} else {
				Destroy (giftLinePanel);
			}
		} else {
			Destroy (giftLinePanel);
		}

	}
	
	public void Init () {
		
		avatar.material = defMaterial;
		avatar.shader = Shader.Find ("Unlit/Transparent Colored");
		
		if (gift.fromFriend != null) {
			
			if (avatarCallback == null) {
				avatarCallback = new EventHandlerFriend (OnPlayerInitialized);
			}
			gift.fromFriend.GetFriendsTexture (avatarCallback);
			gift.fromFriend.Refresh();
			
		} else {
			avatar.material = null;
		}
		
		InitMode();
		InitLineByMode();
		
	}
	
	public void DoAction () {
		
		// clickAllowed lives on the dialog, so a claim in progress blocks the actions of every
		// row.
		if (!dialog.clickAllowed)
			return;
		
		if (mode == "get") {
			
			dialog.clickAllowed = false;
			StartCoroutine (GetGift());
			
		} else if (mode == "sendback") {
			
			SendGiftBack();
			
		} else if (mode == "full") {
			
			SimpleMessageDialog script = DialogsController.Instance.GetSimpleMessageDialog();
			script.title		= "Dialogs.Gifts.TitleFullGifts";
			script.message		= "Dialogs.Gifts.DescriptionFullGifts";
			DialogsController.Instance.Show(script.gameObject, true);	
			
		} else if (mode == "timer") {
			
			SimpleMessageDialog script = DialogsController.Instance.GetSimpleMessageDialog();
			script.title		= "Dialogs.Gifts.TitleTimerGifts";
			script.message		= "Dialogs.Gifts.DescriptionTimerGifts";
			DialogsController.Instance.Show(script.gameObject, true);	
			
		}
		
	}
	
	private IEnumerator GetGift () {
		
		// The row switches to send back before any reply, and the received flag keeps it there
		// when InitMode runs again.
		mode = "sendback";
		
		gift.received = true;
		
		InitLineByMode();
		
		FacebookController.Instance.DeleteAppRequest (gift.fullID);
		
		// Life and booster gifts ask the server and wait for getGiftResponce; any other name sets
		// it true, so the loop below ends at once.
		if (gift.name == "life") {
			GiftsController.Instance.getGiftResponce = false;
			ServerController.Instance.GetGift (gift.name, gift.fromFBID);			
		
		} else if (GameController.Instance.boosters.ContainsKey (gift.name)) {
			
			GiftsController.Instance.getGiftResponce = false;
			ServerController.Instance.GetGift (gift.name, gift.fromFBID);
			
		} else {
			
			GiftsController.Instance.getGiftResponce = true;
			
		}
		
		if (gift.name == "life") {
			// The timer entry gets the current time minus 1, and PlayerPrefs stores the current
			// time under the name plus _gift_timer. This starts the cooldown that InitMode and
			// Update compare against. The same writes repeat once the server answers.
			GiftsController.Instance.giftsTimer[gift.name] = GameController.Instance.GetTime() - 1;
			PlayerPrefs.SetInt (gift.name + "_gift_timer", GameController.Instance.GetTime());
			PlayerPrefs.Save ();
			
			ServerController.Instance.OnLivesInitedFake();
			
		} else {
			
			GiftsController.Instance.giftsTimer[gift.name] = GameController.Instance.GetTime() - 1;
			PlayerPrefs.SetInt (gift.name + "_gift_timer", GameController.Instance.GetTime());
			PlayerPrefs.Save ();
			
			GameController.Instance.OnBoostersInitedFake();
			
		}
		
		// Polls every 0.1 seconds. An error is logged at 10 seconds, and at 20 seconds the
		// coroutine stops without deleting the gift; the rows take clicks again.
		int respCounter = 0;
		while (GiftsController.Instance.getGiftResponce != true) {
			yield return new WaitForSeconds(0.1f);
			respCounter ++;
			
			if (respCounter == 100)
				Debug.LogError ("[GiftLineManager] [GetGift] error. No responce from server.");
				
			if (respCounter == 200) {
				Debug.LogError ("[GiftLineManager] [GetGift] error. No responce from server. 2");
				dialog.clickAllowed = true;
				yield break;
			}
		}
		
		// After the reply, lives or items are refreshed from the server, the gift is deleted, and
		// the gifts icon shows the new count.
		if (gift.name == "life") {
			ServerController.Instance.RefreshLives();
			
			GiftsController.Instance.giftsTimer[gift.name] = GameController.Instance.GetTime() - 1;
			PlayerPrefs.SetInt (gift.name + "_gift_timer", GameController.Instance.GetTime());
			PlayerPrefs.Save ();
			
			ServerController.Instance.OnLivesInitedFake();
			
		} else {
			
			ServerController.Instance.RefreshItems();
			
			GiftsController.Instance.giftsTimer[gift.name] = GameController.Instance.GetTime() - 1;
			PlayerPrefs.SetInt (gift.name + "_gift_timer", GameController.Instance.GetTime());
			PlayerPrefs.Save ();
			
			GameController.Instance.OnBoostersInitedFake();
			
		}
		
		GiftsController.Instance.DeleteGift (gift);
		
		GameController.Instance.giftsIcon.SetCount (GiftsController.Instance.gifts.Count);
		
		dialog.clickAllowed = true;

		yield break;
		
	}
	
	private void SendGiftBack () {
		
		// Sends one gift of the same name back to the sender and removes this row from the
		// dialog's list and view.
		FacebookController.Instance.SendGiftToUser (gift.fromFBID, gift.name, 1);
		
		dialog.initedGifts.Remove (this);
		dialog.RemoveLine (gameObject);
		
	}
	
	private void InitMode () {
		
		// Modes are decided in order: get by default, full for a life gift when lives are at
		// maxLives, timer while a get gift is still in cooldown, and sendback over all of them
		// once the gift is received. A life gift timed at 1000, with now at 1500 and a cooldown of
		// 3600, has only 500 seconds elapsed, so it becomes timer.
		mode = "get";
		
		if (gift.name == "life") {
			
			giftSprite.spriteName = "icon_heard_top";

			if (UserController.Instance.lives >= UserController.Instance.maxLives) {
				mode = "full";
			}
			// The refresh handler is created and subscribed once, to OnLivesRefresh for lives and
			// to OnBoostersInited otherwise; OnEnable and OnDisable later add and remove that same
			// delegate.
			if (giftCallback == null) {
				giftCallback = new EventHandler(LivesRefreshed);
				ServerController.Instance.OnLivesRefresh += giftCallback;
			}
			
		} else {
			giftSprite.spriteName = "icon_" + gift.name;
			
			if (giftCallback == null) {
				giftCallback = new EventHandler(BoostersRefreshed);
				GameController.Instance.OnBoostersInited += giftCallback;
			}
		}
		
		giftSprite.MakePixelPerfect();
		
		// Without a named sender the title keeps its existing text.
		if (gift.fromFriend != null && !string.IsNullOrEmpty(gift.fromFriend.name)) {
			title.text = "From " + gift.fromFriend.name;
		}
		
		description.key = "Dialogs.Gifts.AcceptAndSendBack";
		// Boomerang has its own cooldown, and every other non-life name uses the moves cooldown.
		if (mode == "get" && GiftsController.Instance.giftsTimer != null && GiftsController.Instance.giftsTimer.ContainsKey (gift.name)) {
			if (gift.name == "life") {
				if (GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[gift.name] < Config.life_gift_cooldown_time) {
					mode = "timer";
				}
			} else if (gift.name == "boomerang") {
				if (GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[gift.name] < Config.boomerang_gift_cooldown_time) {
					mode = "timer";
				}
			} else {
				if (GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[gift.name] < Config.moves_gift_cooldown_time) {
					mode = "timer";
				}	
			}
		}
		
		if(gift.received) {
			mode = "sendback";
		}
		
	}
	
	private void InitLineByMode () {
		
		if (mode == "get") {
			button.alpha = 1;
			buttonTitle.key = "Dialogs.Gifts.GetButton";
			buttonTitle.postFixValue = string.Empty;
			button.spriteName = "choose_gift_gray_button";
			button.color = Color.green;
		}
		
		if (mode == "full") {
			buttonTitle.key = "Dialogs.Gifts.FullButton";
			buttonTitle.postFixValue = string.Empty;
			button.alpha = 1;
			button.spriteName = "choose_gift_gray_button";
			button.color = Color.white;
		}	
		
		if (mode == "sendback") {
			buttonTitle.key = "Dialogs.Gifts.SendBackButton";
			buttonTitle.postFixValue = string.Empty;
			button.alpha = 1;
			button.spriteName = "choose_gift_gray_button";
			button.color = Color.green;
		}
		
		if (mode == "timer") {
			// The key is cleared here, and Update writes the countdown into postFixValue.
			buttonTitle.key = string.Empty;
			button.alpha = 1;
			button.spriteName = "choose_gift_gray_button";
			button.color = Color.red;
		}
		
		buttonTitle.Localize();
		
	}
	
	void OnPlayerInitialized(Friend fr){
		if(avatar) {
			avatar.material = null;
			avatar.mainTexture = fr.GetFriendsTexture (PicSize.Normal);
			avatar.shader = Shader.Find ("Unlit/Transparent Colored");
		}
		
		if (avatarCallback != null) {
			gift.fromFriend.RemoveListener (avatarCallback);
		}
	}
	
	private void LivesRefreshed () {
		
		InitMode();
		InitLineByMode();
		
	}
	
	private void BoostersRefreshed () {
		
		InitMode();
		InitLineByMode();
		
	}
	
	void OnEnable () {
		
		// While giftCallback is null, as it is before InitMode first runs, nothing is added. The
		// isAlive checks keep these calls off controllers that report they are not alive.
		if (gift != null && gift.name == "life" && giftCallback != null && ServerController.isAlive) {
			ServerController.Instance.OnLivesRefresh += giftCallback;
		}
		
		else if (giftCallback != null && GameController.isAlive) {
			GameController.Instance.OnBoostersInited += giftCallback;
		}
		
	}
	
	void OnDisable () {
		
		if (gift != null && gift.name == "life" && giftCallback != null && ServerController.isAlive) {
			ServerController.Instance.OnLivesRefresh -= giftCallback;		
		}
		
		else if (giftCallback != null && GameController.isAlive) {
			GameController.Instance.OnBoostersInited -= giftCallback;
		}
		
	}
	
	// Use this for initialization
	void Start () {
		
		NGUITools.SetActive (loading, false);
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// The countdown refreshes at most every 0.2 s, timed by lastTimerUpdate, which starts at
		// 0.
		if (mode == "timer" && Time.time - lastTimerUpdate >= 0.2f) {
			
			lastTimerUpdate = Time.time;
			
			int seconds = 0;
			
			if (!GiftsController.Instance.giftsTimer.ContainsKey (gift.name)) return;

			if (gift.name == "life") {
				// Seconds left are the stored time plus the cooldown minus now: 1000 + 3600 - 1500
				// = 3100, shown as 51:40.
				seconds = GiftsController.Instance.giftsTimer[gift.name] + Config.life_gift_cooldown_time - GameController.Instance.GetTime();
			} else if (gift.name == "boomerang") {
				seconds = GiftsController.Instance.giftsTimer[gift.name] + Config.boomerang_gift_cooldown_time - GameController.Instance.GetTime();
			} else {
				seconds = GiftsController.Instance.giftsTimer[gift.name] + Config.moves_gift_cooldown_time - GameController.Instance.GetTime();
			}
			
			// A life gift that fills up during the countdown is rerun and becomes full.
			if (gift.name == "life" && UserController.Instance.lives >= UserController.Instance.maxLives) {
				buttonTitle.postFixValue = string.Empty;
				buttonTitle.Localize();
				InitMode();
				InitLineByMode();
				return;
			}
			
			// Once the cooldown ends InitMode is rerun, so the row leaves timer mode.
			if (seconds <= 0) {
				buttonTitle.postFixValue = string.Empty;
				InitMode();
				InitLineByMode();
				return;
			}

			string hours = string.Empty;
			// 3725 seconds gives minutes 62, then hours 1 with minutes 2, shown as 1:02:05. The
			// seconds, and the minutes once hours are shown, are zero-padded.
			int minutes = seconds / 60;
			int remainingSeconds = seconds - minutes * 60;
			string remainingSecondsStr = remainingSeconds.ToString();
			if (remainingSecondsStr.Length == 1) {
				remainingSecondsStr = "0" + remainingSecondsStr;
			}

			if (minutes > 59) {
				hours = Mathf.FloorToInt ((float) (minutes / 60)).ToString () + ":";
				minutes -= Mathf.FloorToInt ((float) (minutes / 60)) * 60;
			}

			buttonTitle.postFixValue = hours + minutes.ToString(hours.Length > 0 ? "00" : "0") + ":" + remainingSecondsStr;
			buttonTitle.Localize();
			
		}
		
		// In get mode a life gift switches to full as soon as lives reach maxLives, and once it
		// does, this check stops matching.
		if (mode == "get" && gift.name == "life" && UserController.Instance.lives >= UserController.Instance.maxLives) {
			LivesRefreshed ();
		}
		
	}
	
}

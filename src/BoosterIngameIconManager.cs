/*
 * Drives one in-game booster button: once a level id is set it compares the level with the
 * booster's unlock level, shows the normal or greyed ("_d") icon and records whether the booster
 * is usable. Every 1.5 seconds Update re-greys or restores the icon from field state such as
 * boomerang permission, animals on the field, parachute mode, ice and nets. A tap that passes
 * every guard either spends one owned booster (server call, local decrement, counter label, effect
 * through DoAction) or opens the purchase dialog. A press held longer than 0.4 seconds shows a
 * hover tooltip and makes the click that follows do nothing.
 */
using UnityEngine;
using System.Collections;


public class BoosterIngameIconManager : MonoBehaviour {
	
	public UISprite sprite;
	public UISprite background;
	public CountInformerManager infoManager;
	public Boosters boosterName;
	public TooltipManager tooltip;
	public TooltipManager tooltipHover;
	/// <summary>
	/// Set only by Init from the level check; OnClick shows the locked tooltip while it is false,
	/// and Update only restores the enabled look when it is true.
	/// </summary>
	[HideInInspector] public bool avaiable;
	/// <summary>
	/// Seconds between Update's icon refreshes; stateTestLastTime starts at 0, so the first refresh
	/// runs once Time.time passes 1.5.
	/// </summary>
	private float stateTestDelta = 1.5f;
	private float stateTestLastTime;
	/// <summary>
	/// Press length in seconds that separates a tap from a long touch; touchStarted is 0 whenever
	/// no press is in progress, which Update relies on.
	/// </summary>
	private float touchTime = 0.4f;
	private float touchStarted;
	/// <summary>
	/// Keeps the hover tooltip to one showing per press; OnPress clears it on release.
	/// </summary>
	private bool specialTooltipShowed;
	private bool longTouch;
	/// <summary>
	/// Owned count at Init or at the last spend; OnClick compares it with the live count before
	/// spending.
	/// </summary>
	private int startUserCount;

	void Start () {
		StartCoroutine(Init());
	}

	private IEnumerator Init() {
		// A level id of 0 is treated as not loaded yet, so this polls once per frame until the
		// level controller has one.
		do {
			yield return new WaitForEndOfFrame();
		} while (GameLevelController.Instance.levelId == 0);
		// Without an entry for this booster Init stops here, leaving avaiable false and
		// startUserCount 0.
		if(GameController.Instance.boosters == null || !GameController.Instance.boosters.ContainsKey(boosterName.ToString())) {
			Debug.LogError("[BoosterIngameIconManager] [Init] Error! GameController.Instance.boosters is NOT INITED");
			yield break;			
		}
		// Example: unlock level 5 on level 3 gives the "_d" sprites and avaiable false; on level 5
		// or later the normal sprites and avaiable true.
		if(GameLevelController.Instance.levelId < GameController.Instance.boosters[boosterName.ToString()].level) {
			background.spriteName = "ingame_booster_background_d";
			sprite.spriteName = "icon_" + boosterName.ToString() + "_d";
			sprite.MakePixelPerfect();								
			avaiable = false;
		} else{
			background.spriteName = "ingame_booster_background";
			sprite.spriteName = "icon_" + boosterName.ToString();
			sprite.MakePixelPerfect();
			avaiable = true;
			
		}
		// The count is captured here and again after each use; OnClick spends a booster only while
		// the live count still equals this snapshot.
		startUserCount = GameController.Instance.boosters[boosterName.ToString()].userCount;
	}

	void OnPress(bool isDown) {
		if(isDown) {
			touchStarted = Time.time;
		} else {
			// The release classifies the press: held for 0.6 s gives longTouch true, so OnClick
			// returns without acting; held for 0.2 s gives false.
			if(Time.time - touchStarted > touchTime) {				
				longTouch = true;
			} else {				
				longTouch = false;
			}				
			// Zeroing touchStarted stops Update's hover-tooltip timer, and clearing the flag lets
			// the next press show it again.
			touchStarted = 0;
			specialTooltipShowed = false;
			tooltipHover.Hide();
		}
	}

	void OnClick() {
		// Marked before any guard, so even taps that are rejected below count as player activity.
		GameLevelController.Instance.playerIsActive = true;
		if(DialogsController.Instance.OpenedDialogs > 0) {
			return;
		}
		if(CubesController.Instance.animalsOnField <= 0) {
			return;
		}
		if(longTouch) {
			return;
		}
		if(!avaiable) {
			// The text key is built from the booster name plus "Locked", with the unlock level
			// passed as its argument; the tooltip shows for 2.5 s.
			tooltip.SetText("Dialogs.LevelDialog.Tooltip.Booster" + boosterName.ToString() + "Locked", new string[] {GameController.Instance.boosters[boosterName.ToString()].level.ToString()});
			tooltip.Show(transform.localPosition, "left", 2.5f);
			return;
		}
		if(!GameLevelController.Instance.inited
		   || CubesController.Instance.animalsOnField < 1
		   || GameLevelController.Instance.pausedByDialog
		   || GameLevelController.Instance.paused
		   || GameLevelController.Instance.pausedByTutorial
		   ) {
			return;
		}
		// These per-booster checks match the conditions under which Update greys the icon:
		// boomerang must be allowed, parachute mode must be off, antiice needs ice and scissors
		// needs nets.
		if(boosterName == Boosters.boomerang && !GameLevelController.Instance.boomerangAllowed) {
			return;
		}
		if(boosterName == Boosters.parachute) {
			if(CubesController.Instance.animalsOnField < 1 || GameLevelController.Instance.parachuteMode) {			
				return;
			}
		}
		if(boosterName == Boosters.antiice && !CubesController.Instance.iceOnScreen) {
			return;
		}
		if(boosterName == Boosters.scissors && !CubesController.Instance.netsOnScreen) {
			return;
		}
		// Spends only when at least one is owned and the live count still equals the snapshot.
		// Example: snapshot 2 and live 2 sends the server call, leaves count and snapshot at 1,
		// shows 1 and runs the effect. Otherwise the purchase dialog opens.
		if(GameController.Instance.boosters[boosterName.ToString()].userCount > 0 && startUserCount == GameController.Instance.boosters[boosterName.ToString()].userCount) {
			ServerController.Instance.UseBooster(boosterName.ToString());
			// The local count is decremented right after the server call, and the snapshot and the
			// counter label are refreshed from it before the effect runs.
			GameController.Instance.boosters[boosterName.ToString()].userCount--;
			startUserCount = GameController.Instance.boosters[boosterName.ToString()].userCount;
			infoManager.Count = GameController.Instance.boosters[boosterName.ToString()].userCount;
			DoAction();
		} else {
			// The dialog is given the booster name and a reference to this component before it is
			// shown.
			BuyBoosterDialog dialog = DialogsController.Instance.GetDialog("BuyBoosterDialog") as BuyBoosterDialog;
			dialog.boosterName = boosterName;
			dialog.boosterIconManager = this;
			DialogsController.Instance.Show(dialog.gameObject, false);
		}
	}

	/// <summary>
	/// Public, so the effect can be run from outside OnClick; it dispatches on the enum's name, and
	/// a name with no case only logs an error.
	/// </summary>
	public void DoAction() {
		switch (boosterName.ToString()) {
			case "boomerang":
				StartCoroutine(GameLevelController.Instance.girl.Boomerang());
				break;
			case "antiice":
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_breakIce);
				CubesController.Instance.RemoveAllIce();
				// Clearing the flag makes Update grey the icon and OnClick refuse antiice until
				// the flag is set again.
				CubesController.Instance.iceOnScreen = false;
				break;
			case "scissors":
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_breakNet);
				CubesController.Instance.RemoveAllNets();
				CubesController.Instance.netsOnScreen = false;
				break;
			case "parachute":
				DoParachute();
				break;
			default:
				Debug.LogError("Booster action not found. Name = " + boosterName.ToString());
				break;
		}
	}

	private void DoParachute() {		
		if(!GameLevelController.Instance.parachuteMode) {
			// An index of -1 means no animal was found, and nothing happens.
			int index = CubesController.Instance.GetIndexOfOneAnimal();
			if(index != -1) {
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.helper_parachute);
				CubesController.Instance.GetCubeByField(index).animalManager.StartParachute();
				// Parachute mode blocks further parachute taps in OnClick and makes Update grey
				// this icon.
				GameLevelController.Instance.parachuteMode = true;
			}		
		}
	}	

	void Update () {
		// Each booster has two rules: grey when its condition fails whatever avaiable is, restore
		// only when avaiable. The spriteName comparisons keep MakePixelPerfect from running on
		// every refresh.
		if(stateTestLastTime +  stateTestDelta < Time.time) {
			stateTestLastTime = Time.time;
			//boomerang
			if(boosterName == Boosters.boomerang && !GameLevelController.Instance.boomerangAllowed && background.spriteName != "ingame_booster_background_d") {
				background.spriteName = "ingame_booster_background_d";
				sprite.spriteName = "icon_" + boosterName.ToString() + "_d";
				sprite.MakePixelPerfect();					
			}
			if(avaiable && boosterName == Boosters.boomerang && GameLevelController.Instance.boomerangAllowed && background.spriteName != "ingame_booster_background") {
				background.spriteName = "ingame_booster_background";
				sprite.spriteName = "icon_" + boosterName.ToString();
				sprite.MakePixelPerfect();					
			}
			//parachute
			if(boosterName == Boosters.parachute) {
				if(CubesController.Instance.animalsOnField < 1 || GameLevelController.Instance.parachuteMode) {
					if(background.spriteName != "ingame_booster_background_d") {
						background.spriteName = "ingame_booster_background_d";
						sprite.spriteName = "icon_" + boosterName.ToString() + "_d";
						sprite.MakePixelPerfect();					
					}
				}
			}
			if(avaiable && boosterName == Boosters.parachute && CubesController.Instance.animalsOnField > 0 && !GameLevelController.Instance.parachuteMode && background.spriteName != "ingame_booster_background") {
				background.spriteName = "ingame_booster_background";
				sprite.spriteName = "icon_" + boosterName.ToString();
				sprite.MakePixelPerfect();					
			}
			//antiice
			if(boosterName == Boosters.antiice && !CubesController.Instance.iceOnScreen && background.spriteName != "ingame_booster_background_d") {
				background.spriteName = "ingame_booster_background_d";
				sprite.spriteName = "icon_" + boosterName.ToString() + "_d";
				sprite.MakePixelPerfect();						
			}
			if(avaiable && boosterName == Boosters.antiice && CubesController.Instance.iceOnScreen && background.spriteName != "ingame_booster_background") {
				background.spriteName = "ingame_booster_background";
				sprite.spriteName = "icon_" + boosterName.ToString();
				sprite.MakePixelPerfect();					
			}
			//scissors
			if(boosterName == Boosters.scissors && !CubesController.Instance.netsOnScreen && background.spriteName != "ingame_booster_background_d") {
				background.spriteName = "ingame_booster_background_d";
				sprite.spriteName = "icon_" + boosterName.ToString() + "_d";
				sprite.MakePixelPerfect();						
			}
			if(avaiable && boosterName == Boosters.scissors && CubesController.Instance.netsOnScreen && background.spriteName != "ingame_booster_background") {
				background.spriteName = "ingame_booster_background";
				sprite.spriteName = "icon_" + boosterName.ToString();
				sprite.MakePixelPerfect();					
			}
		}		
		// Fires once while the finger is still down past touchTime, filling the hover tooltip for
		// this booster and showing it for 5 s.
		if(touchStarted > 0 && !specialTooltipShowed && Time.time - touchStarted > touchTime) {
			specialTooltipShowed = true;
			tooltipHover.boosterName = boosterName;
			tooltipHover.Init();
			tooltipHover.Show(transform.localPosition, "left", 5f);
		}	
	}
}

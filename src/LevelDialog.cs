/*
 * Runs the dialog shown before a level starts (mode "prelevel") and after it ends (mode
 * "finishlevel"). InitDialog clears the booster flags, resets the stars and photo, and marks
 * tutorial levels. It then runs GetLevelData to fill the leaderboard rows and branches to
 * InitPrelevel or InitFinishlevel; DialogOpened then plays the animations and starts any tutorial.
 * StartLevel totals the prices of the selected boosters in GameController.levelFinishedCoins,
 * settles them with the server and loads the level scene. ResetDialog undoes the per-open state
 * and may refund boosters when the dialog closes. The dialog shares nearly all its state with the
 * GameController, UserController and DialogsController singletons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;



public class LevelDialog : DialogsParent
{
	public UILocalize title;
	public UISprite star1;
	public UISprite star2;
	public UISprite star3;
	public UILocalize playNow;
	public GameObject arrowBoxBooster;
	public UIPanel topPlayersPanel;
	/// <summary>
	/// Holders behind the booster icons; shown in prelevel mode and hidden in finishlevel mode.
	/// </summary>
	public UISprite[] baseBoostersHolders;
	/// <summary>
	/// Leaderboard rows. Their count sets how many friends GetLevelData ranks and where the current
	/// user is forced in.
	/// </summary>
	public Player[] playersLines;
	public BoosterIconManager addMovesBooster;
	public BoosterIconManager bombBooster;
	public BoosterIconManager colorBombBooster;
	public BoosterIconManager starBombBooster;
	public UISprite photoSprite;
	public LevelResultsManager resultsPanel;
	public GameObject boostersTitle;
	public TooltipManager tooltip;
	public PlayLevelButtonManager playButton;
	public UISprite heardAnim;
	public GameObject heardAnimPanel;
	public BoxCollider lockCollider;
	
	public GameObject FBLoginButton;
	public GameObject FBLoginDescription;
	public GameObject InviteAllButton;

	[HideInInspector]
	public LevelIconManager levelIcon;
	[HideInInspector]
	public bool isLevelTutorial;
	[HideInInspector]
	public int stars;
	[HideInInspector]
	public int points;
	[HideInInspector]
	public string status;
	[HideInInspector]
	public int levelID;
	[HideInInspector]
	public string mode;
	[HideInInspector]
	public bool playerClickable;
	[HideInInspector]
	public bool isForPhone = false;
	private List<string> selectedBoosters;




	#region implemented abstract members of DialogsParent
	public override void DialogOpened ()
	{
		base.DialogOpened ();
		// Stars are animated only on the result screen. The points are added to the running
		// GameController score here, once per open.
		if(stars > 0 && mode == "finishlevel")
		{
			StartCoroutine(ShowStars());
			GameController.Instance.scores += points;
		}

		StartCoroutine(RepositionBackground());


		topPlayersPanel.enabled = true;
		Hashtable hash = new Hashtable();
		Vector3 vec = new Vector3(0f, 0f, 5f); 
		// InitDialog parks the panel off to one side, so this tween slides it into place. On phone
		// the target is near the bottom edge: with screenHeight 640 and dialogsMulty 1, y = -320 +
		// 50 = -270.
		if(isForPhone){
			float offset = 50f * GameController.Instance.dialogsMulty;
			vec.y = -GameController.Instance.screenHeight / 2f + offset;
		}
		hash.Add("position", vec);
		hash.Add("islocal", true);
		hash.Add("time", 1f);
		hash.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.MoveTo(topPlayersPanel.gameObject, hash);

		//for location 1
		if(mode == "prelevel" && levelID == 2)
		{
			NGUITools.SetActive(arrowBoxBooster, true);
			Vector3 newPos = playNow.transform.parent.localPosition;
			newPos.y += 30f * GameController.Instance.dialogsMulty;
			newPos.z = 0;
			arrowBoxBooster.transform.localPosition = newPos;
			arrowBoxBooster.gameObject.GetComponent<ArrowPointerAnimator>().objBasePosition = newPos;
		}

		//tutorial 5
		if(mode == "prelevel" && levelID == 5)
		{
			DialogsController.Instance.dialogs.prelevelTutorial.levelDialog = this;
			StartCoroutine(DialogsController.Instance.dialogs.prelevelTutorial.StartTutorial5());
		}

		//tutorial 8
		if(mode == "prelevel" && levelID == 8)
		{
			DialogsController.Instance.dialogs.prelevelTutorial.levelDialog = this;
			StartCoroutine(DialogsController.Instance.dialogs.prelevelTutorial.StartTutorial8());
		}

		//tutorial 14
		if(mode == "prelevel" && levelID == 14)
		{
			DialogsController.Instance.dialogs.prelevelTutorial.levelDialog = this;
			StartCoroutine(DialogsController.Instance.dialogs.prelevelTutorial.StartTutorial14());
		}

		//tutorial 18
		if(mode == "prelevel" && levelID == 18)
		{
			DialogsController.Instance.dialogs.prelevelTutorial.levelDialog = this;
			StartCoroutine(DialogsController.Instance.dialogs.prelevelTutorial.StartTutorial18());
		}
		
		NGUITools.SetActive(DialogsController.Instance.dialogs.prelevelTutorialMap.gameObject, false);
	}
	
	public override void InitDialog ()
	{
		base.InitDialog ();

		// Registers this dialog as the active one; ResetDialog clears the reference.
		GameController.Instance.levelDialog = this;

		playButton.Enable();
		// The panel is disabled and placed 170 units (scaled) off to the side so that DialogOpened
		// can tween it back in.
		topPlayersPanel.enabled = false;
		if(isForPhone){
			topPlayersPanel.transform.localPosition = new Vector3(0f, -170f * GameController.Instance.dialogsMulty, 5f);
		}
		else{
			topPlayersPanel.transform.localPosition = new Vector3(-170f * GameController.Instance.dialogsMulty, 0f, 5f);
		}
		GameController.Instance.addMovesBoost = false;
		GameController.Instance.radiusBombBoost = false;
		GameController.Instance.colorBombBoost = false;
		GameController.Instance.starBombBoost = false;
		selectedBoosters = new List<string>();

		if(star1 != null) star1.spriteName = "level_star_1_off";
		if(star2 != null) star2.spriteName = "level_star_2_off";
		if(star3 != null) star3.spriteName = "level_star_3_off";
		if(photoSprite != null) photoSprite.spriteName = "level_dialog_photo";

		isLevelTutorial = false;
		if (mode == "prelevel")
		{
			if(levelID == 5 || levelID == 8 || levelID == 14 || levelID == 18)
			{
				isLevelTutorial = true;
			}
		}
		// GetLevelData does not yield until its last line, so it fills stars, points and status
		// before InitPrelevel reads them. Keep this call ahead of both Init branches and
		// ShowPhoto.
		StartCoroutine(GetLevelData());


		if(mode == "prelevel")
		{
			GameController.Instance.startingLevel = true;
			
			InitPrelevel();
		}
		
		if(mode == "finishlevel")
		{
			//clear progress flag
			PlayerPrefs.SetInt("levelSaved", 0);
			PlayerPrefs.Save();
			GameController.Instance.startingLevel = false;
			
			InitFinishlevel();
		}

		// A prelevel "finished" status still passes this test, but ShowPhoto leaves the default
		// photo for it.
		if(!string.IsNullOrEmpty(status))
		{
			ShowPhoto();
		}

		// Set last, after every branch above has finished setting up the dialog.
		playerClickable = true;
	}

	/// <summary>
	/// Runs when the dialog is torn down. It may switch to the promo scene instead, or refund
	/// booster prices, then clears the per-level state.
	/// </summary>
	protected override void ResetDialog ()
	{
		int try_count = 0;
		if(PlayerPrefs.HasKey("levels_tries")){
			try_count = PlayerPrefs.GetInt("levels_tries");
		}
		// Every promo_levels_delta-th counted try on the result screen loads the Promo scene. The
		// return skips the rest of the reset. With delta 5, a count of 10 matches and resets the
		// counter to 0, while 7 does not. The delta must be nonzero for the modulo.
		if(mode == "finishlevel" && try_count > 0 && ((try_count % Config.promo_levels_delta) == 0)){
			PlayerPrefs.SetInt("levels_tries", 0);
			Application.LoadLevel ("Promo");
			return;
		}
		if(levelID == 1 && mode == "finishlevel" && status == "success")
		{
			DialogsController.Instance.dialogs.prelevelTutorialMap.StartTutorial2map();
		}
		
		// Sums the prices of the selected paid boosters. Tutorial levels are skipped, as in
		// StartLevel and ReselectBoosters.
		int coinsRollback = 0;
		if(addMovesBooster.selected && !isLevelTutorial)
		{
			coinsRollback += GameController.Instance.boosters["addmoves"].coinsPrice;
		}
		if(bombBooster.selected && !isLevelTutorial)
		{
			coinsRollback += GameController.Instance.boosters["radiusbomb"].coinsPrice;
		}
		if(colorBombBooster.selected && !isLevelTutorial)
		{
			coinsRollback += GameController.Instance.boosters["colorbomb"].coinsPrice;
		}
		if(starBombBooster.selected && !isLevelTutorial)
		{
			coinsRollback += GameController.Instance.boosters["starbomb"].coinsPrice;
		}

		addMovesBooster.Reset();
		bombBooster.Reset();
		colorBombBooster.Reset();
		starBombBooster.Reset();
		// The refund is credited only while startingLevel is false. InitDialog sets it true for
		// prelevel and false for finishlevel, and PlayButtonClicked also clears it on the result
		// screen.
		if(!GameController.Instance.startingLevel) UserController.Instance.Coins += coinsRollback;
		NGUITools.SetActive(arrowBoxBooster, false);
		for(int i = 0; i < playersLines.Length; i++)
		{
			playersLines[i].ResetLine();
		}
		tooltip.Hide();
		this.status = string.Empty;
		GameController.Instance.levelFinishedStatus = string.Empty;
		GameController.Instance.levelDialog = null;
	}
	#endregion





	#region Buttons Methods
	/// <summary>
	/// On the pre-level screen it starts the level. On the result screen a success reports to
	/// Facebook, may ask for a rating and closes the dialog, while a fail or no-moves reopens the
	/// level.
	/// </summary>
	public void PlayButtonClicked()
	{
		if(mode == "prelevel")
		{
			StartLevel();
			if(levelID == 2)
			{
				NGUITools.SetActive(arrowBoxBooster, false);
			}
		}

		if(mode == "finishlevel")
		{
			GameController.Instance.startingLevel = false;			

			if(status == "success")
			{
				FacebookController.Instance.DoCompleteLevelCall(levelID, GameController.Instance.levels[levelID].userTopScore, stars);
				Debug.Log("this.levelID = " + levelID + " || this.stars = " + stars);
				// The rating request needs a level above 25 won with three stars, and "rated"
				// still 0. A positive "ratedlater" works as a countdown: from 2, two qualifying
				// wins only lower it, and the third one asks.
				if((levelID > 25) && (stars > 2)){
					Debug.Log("PlayerPrefs.GetInt(rated) = " + PlayerPrefs.GetInt("rated"));
					 if(PlayerPrefs.GetInt("rated") == 0){
						Debug.Log("PlayerPrefs.GetInt(ratedlater) = " + PlayerPrefs.GetInt("ratedlater"));
						if(PlayerPrefs.GetInt("ratedlater") < 1){
							Debug.Log("ask for rate");
							
							string title = "Do you like SafariEscape?";
				            string message = "If you enjoy our mobile game, please rate it and help us make it better!";
				
				            EtceteraAndroid.askForReviewNow(title, message, false);
						}
						else{
							PlayerPrefs.SetInt("ratedlater", (PlayerPrefs.GetInt("ratedlater") - 1));
						}
					}
				}
				DialogsController.Instance.Close(gameObject);
			}
			
			if(status == "fail" || status == "nomoves")
			{
				// Passes the same levelID, so this reopens the dialog for the level just failed;
				// InitFinishlevel labels the button Retry.
				NextLevel(levelID);
			}
		}
	}


	/// <summary>
	/// Two guards come first: a negative coin counter opens NeedCoinsDialog and no lives opens the
	/// buy-lives dialog; either returns before anything is charged.
	/// </summary>
	public void StartLevel()
	{
		//check coins
		if(GameController.Instance.coinsButton.Counter < 0)
		{
			NeedCoinsDialog needCoins = DialogsController.Instance.GetDialog("NeedCoinsDialog") as NeedCoinsDialog;
			DialogsController.Instance.Show(needCoins.gameObject, true);
			return;
		}

		//check lives
		if(UserController.Instance.lives < 1)
		{
			BuyExtraDialog buyExtra = DialogsController.Instance.GetBuyExtraLivesDialog();
			buyExtra.buyType = "lives";
			DialogsController.Instance.Show(buyExtra.gameObject, true);
			return;
		}

		// Locks the dialog and disables the play button before the delayed load, so the level
		// cannot be started twice.
		lockCollider.enabled = true;

		playButton.Disable();
		GameController.Instance.levelFinishedCoins = 0;
		GameController.Instance.levelFinishedCash = 0;
		GameController.Instance.addMovesBoost = false;
		GameController.Instance.radiusBombBoost = false;
		GameController.Instance.colorBombBoost = false;
		GameController.Instance.starBombBoost = false;

		// Each selected booster sets its GameController flag. On non-tutorial levels its price is
		// subtracted from levelFinishedCoins, so with prices 10 and 20 selected the total ends at
		// -30.
		if(addMovesBooster.selected)
		{
			GameController.Instance.addMovesBoost = true;
			if(!isLevelTutorial)
			{
				GameController.Instance.levelFinishedCoins -= GameController.Instance.boosters["addmoves"].coinsPrice;
			}
		}
		if(bombBooster.selected)
		{
			GameController.Instance.radiusBombBoost = true;
			if(!isLevelTutorial)
			{
				GameController.Instance.levelFinishedCoins -= GameController.Instance.boosters["radiusbomb"].coinsPrice;
			}
		}
		if(colorBombBooster.selected)
		{
			GameController.Instance.colorBombBoost = true;
			if(!isLevelTutorial)
			{
				GameController.Instance.levelFinishedCoins -= GameController.Instance.boosters["colorbomb"].coinsPrice;
			}
		}
		if(starBombBooster.selected)
		{
			GameController.Instance.starBombBoost = true;
			if(!isLevelTutorial)
			{
				GameController.Instance.levelFinishedCoins -= GameController.Instance.boosters["starbomb"].coinsPrice;
			}
		}

		GameController.Instance.startLevel = levelID;
		//session stuff
		UserController.Instance.currentLevel = levelID;

		// With limited lives one life is used now and the load is delayed for the heart animation.
		// With unlimited lives the coin total is settled at once and the level loads immediately.
		if(!GameController.Instance.lives.isUnlim)
		{
			GameController.Instance.lives.UseOne();//"use" live on client
			AnimateUseLive();
			StartCoroutine(LoadAfterDelay());
		}
		else
		{
			// Sends the negative total to the server and subtracts it from the local Coins, so -30
			// raises Coins by 30. It is zeroed afterwards, which makes the addition in LoadNoDelay
			// add nothing.
			ServerController.Instance.AddCoins(GameController.Instance.levelFinishedCoins);
			UserController.Instance.Coins -= GameController.Instance.levelFinishedCoins;
			GameController.Instance.levelFinishedCoins = 0;
			//session stuff
			UserController.Instance.attemptsPerSession++;
			
			LoadNoDelay();
		}
	}

	/// <summary>
	/// Charges again for boosters that are still selected. It is the counterpart of the refund in
	/// ResetDialog, and like it leaves a tutorial level's free boosters out.
	/// </summary>
	public void ReselectBoosters()
	{
		if(addMovesBooster.selected && !isLevelTutorial)
		{
			UserController.Instance.Coins -= GameController.Instance.boosters["addmoves"].coinsPrice;
		}
		if(bombBooster.selected && !isLevelTutorial)
		{
			UserController.Instance.Coins -= GameController.Instance.boosters["radiusbomb"].coinsPrice;
		}
		if(colorBombBooster.selected && !isLevelTutorial)
		{
			UserController.Instance.Coins -= GameController.Instance.boosters["colorbomb"].coinsPrice;
		}
		if(starBombBooster.selected && !isLevelTutorial)
		{
			UserController.Instance.Coins -= GameController.Instance.boosters["starbomb"].coinsPrice;
		}
	}


	/// <summary>
	/// Stops the music, closes this dialog and loads "LevelScene" after 0.1 seconds.
	/// </summary>
	private void LoadNoDelay()
	{
		GameController.Instance.currentMusic.Stop();
		UserController.Instance.Coins += GameController.Instance.levelFinishedCoins;
		DialogsController.Instance.Close(gameObject);
		GameController.Instance.LoadLevel("LevelScene", 0.1f, true);
	}

	/// <summary>
	/// Waits 1 second, stops the music, waits 0.5 more, then settles coins and removes a life on
	/// the server before loading. This gives the heart animation from AnimateUseLive time to
	/// finish.
	/// </summary>
	IEnumerator LoadAfterDelay()
	{
		yield return new WaitForSeconds(1f);
		GameController.Instance.currentMusic.Stop();
		yield return new WaitForSeconds(0.5f);

		ServerController.Instance.AddCoins(GameController.Instance.levelFinishedCoins);
		UserController.Instance.Coins -= GameController.Instance.levelFinishedCoins;
		GameController.Instance.levelFinishedCoins = 0;
		//session stuff
		UserController.Instance.attemptsPerSession++;
		
		ServerController.Instance.RemoveLive();
		DialogsController.Instance.Close(gameObject);
		GameController.Instance.LoadLevel("LevelScene", 0.1f, true);
	}



	/// <summary>
	/// Closes this dialog at once, then fetches a level dialog and shows it for level num with that
	/// level's map icon.
	/// </summary>
	public void NextLevel(int num)
	{
		// locationID is read but not used afterwards.
		int locationID = GameController.Instance.levels[num].locationId;
		DialogsController.Instance.CloseImmediately(gameObject);

		LevelDialog newLevel = DialogsController.Instance.GetLevelDialog();
		newLevel.levelID = num;
		newLevel.levelIcon = GameController.Instance.GetLevelIcon(num);
		DialogsController.Instance.Show(newLevel.gameObject, false);
	}

	
	#endregion


	#region Common Init methods

	/// <summary>
	/// Switches the layout to booster selection: results hidden, title, holders and all four
	/// boosters shown. A toggle is called only when the state differs.
	/// </summary>
	void InitPrelevel()
	{
		if(resultsPanel.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(resultsPanel.gameObject, false);
		}
		
		if(!boostersTitle.activeInHierarchy)
		{
			NGUITools.SetActive(boostersTitle, true);
		}
		for(int i = 0; i < baseBoostersHolders.Length; i++)
		{
			if(!baseBoostersHolders[i].gameObject.activeInHierarchy)
			{
				NGUITools.SetActive(baseBoostersHolders[i].gameObject, true);
			}
		}
		
		if(!addMovesBooster.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(addMovesBooster.gameObject, true);
		}
		if(!bombBooster.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(bombBooster.gameObject, true);
		}
		if(!colorBombBooster.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(colorBombBooster.gameObject, true);
		}
		if(!starBombBooster.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(starBombBooster.gameObject, true);
		}

		addMovesBooster.Init();
		bombBooster.Init();
		colorBombBooster.Init();
		starBombBooster.Init();

		title.postFixValue = levelID.ToString();
		title.Localize();

		playNow.key = "Dialogs.PreLevel.PlayButton";
		playNow.Localize();
		
		// stars comes from GetLevelData, which already ran in InitDialog; a level with 2 stars
		// lights star1 and star2.
		if(stars > 0 && star1 != null) star1.spriteName = "level_star_1_on";
		if(stars > 1 && star2 != null) star2.spriteName = "level_star_2_on";
		if(stars > 2 && star3 != null) star3.spriteName = "level_star_3_on";
	}

	/// <summary>
	/// The mirror of InitPrelevel: boosters and their title are hidden, the results panel is shown,
	/// and the button label follows status.
	/// </summary>
	void InitFinishlevel()
	{
		for(int i = 0; i < baseBoostersHolders.Length; i++)
		{
			if(baseBoostersHolders[i].gameObject.activeInHierarchy)
			{
				NGUITools.SetActive(baseBoostersHolders[i].gameObject, false);
			}
		}
		
		if(addMovesBooster.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(addMovesBooster.gameObject, false);
		}
		if(bombBooster.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(bombBooster.gameObject, false);
		}
		if(colorBombBooster.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(colorBombBooster.gameObject, false);
		}
		if(starBombBooster.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(starBombBooster.gameObject, false);
		}

		addMovesBooster.Hide();
		bombBooster.Hide();
		colorBombBooster.Hide();
		starBombBooster.Hide();

		if(!resultsPanel.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(resultsPanel.gameObject, true);
		}
		
		if(boostersTitle.activeInHierarchy)
		{
			NGUITools.SetActive(boostersTitle, false);
		}

		title.postFixValue = levelID.ToString();
		title.Localize();

		resultsPanel.Init(this);
		if(status == "fail" || status == "nomoves")
		{
			playNow.key = "Dialogs.PreLevel.RetryButton";
		}
		if(status == "success")
		{
			playNow.key = "Dialogs.PassFriend.Share";
		}
		playNow.Localize();

		// Refreshes lives from the server, reloads Facebook gifts when the user has a Facebook id,
		// and fetches the map background if GameController needs it.
		ServerController.Instance.RefreshLives();


		if(!string.IsNullOrEmpty(UserController.Instance.fbID))
		{
			FacebookController.Instance.GetActualGifts();
		}
		GameController.Instance.GetBackgroundIfNeeded();
		
		StartCoroutine(ShowAdsAfterTime(1.5f));
	}


	IEnumerator ShowAdsAfterTime(float time)
	{
		yield return new WaitForSeconds(time);
	}

	/// <summary>
	/// Plays the star reveal. Stars are reset to off, and after 0.1 seconds each earned star lights
	/// up and punches its scale by a third of its size. Each one waits 0.7 seconds before the next,
	/// so three stars take about 1.5 seconds.
	/// </summary>
	IEnumerator ShowStars()
	{
		star1.spriteName = "level_star_1_off";
		star2.spriteName = "level_star_2_off";
		star3.spriteName = "level_star_3_off";
		yield return new WaitForSeconds(0.1f);

		// A failed result zeroes the stars field as well as the display, so code that reads stars
		// afterwards sees 0.
		if(status == "fail" || status == "nomoves")
		{
			stars = 0;
		}


		if(stars > 0)
		{
			star1.spriteName = "level_star_1_on";
			Hashtable iTweenSettings = new Hashtable();
			iTweenSettings.Add("amount", star1.gameObject.transform.localScale
			                   / 1.3f);
			iTweenSettings.Add("time", 0.6f);
			iTween.PunchScale(star1.gameObject, iTweenSettings);
			yield return new WaitForSeconds(0.7f);
		}
		if(stars > 1)
		{
			star2.spriteName = "level_star_2_on";
			Hashtable iTweenSettings = new Hashtable();
			iTweenSettings.Add("amount", star2.gameObject.transform.localScale
			                   / 1.3f);
			iTweenSettings.Add("time", 0.6f);
			iTween.PunchScale(star2.gameObject, iTweenSettings);
			yield return new WaitForSeconds(0.7f);
		}
		if(stars > 2)
		{
			star3.spriteName = "level_star_3_on";
			Hashtable iTweenSettings = new Hashtable();
			iTweenSettings.Add("amount", star3.gameObject.transform.localScale
			                   / 1.3f);
			iTweenSettings.Add("time", 0.6f);
			iTween.PunchScale(star3.gameObject, iTweenSettings);
		}
	}


	void ShowPhoto()
	{
		if(status == "success")
		{
			photoSprite.spriteName = "level_dialog_photo_success";
		}
		
		if(status == "fail" || status == "nomoves")
		{
			photoSprite.spriteName = "level_dialog_photo_fail";
		}
	}

	/// <summary>
	/// Fills the leaderboard rows for levelID. Up to playersLines.Length friends who reached the
	/// first star threshold are ranked with the current user, and any empty rows are filled with
	/// invite targets or hidden. It only yields at its end, so StartCoroutine runs all of it
	/// synchronously.
	/// </summary>
	IEnumerator GetLevelData()
	{
		if(GameController.Instance.levels == null)
		{
			Debug.LogWarning("[LevelDialog] [GetLevelData] ERROR! GameController.Instance.levels is NULL!!!");
			yield break;
		}
		if (!GameController.Instance.levels.ContainsKey(levelID))
		{
			Debug.LogWarning("No data for level [" + levelID + "]");
			yield break;
		}
		// Before a level, stars and best score come from saved level data; any star marks the
		// level "finished".
		if(mode == "prelevel")
		{
			if(GameController.Instance.levels.ContainsKey(levelID))
			{
				stars = GameController.Instance.levels[levelID].userStars;
				points = GameController.Instance.levels[levelID].userTopScore;
				if(stars > 0)
				{
					status = "finished";
				}
				else
				{
					status = string.Empty;
				}
			}
		}
		List<FriendPoints> friendsList = new List<FriendPoints>();
		List<string> idsInFriendsList = new List<string>();

		List<Friend> friendsForList = new List<Friend>();
		if(GameController.Instance.levels.ContainsKey(levelID) && GameController.Instance.levels[levelID].friendsOnLevel != null && GameController.Instance.levels[levelID].friendsOnLevel.Count > 0){
			friendsForList = SortFriendsByScore(GameController.Instance.levels[levelID].friendsOnLevel, levelID);
		}
		

		// stars[0] is used as a percentage of maxScore: maxScore 20000 with stars[0] 30 gives a
		// cut-off of 6000 points.
		int minScore = Mathf.RoundToInt(GameController.Instance.levels[levelID].maxScore / 100f * GameController.Instance.levels[levelID].stars[0]);
		 
		// Friends are listed only for a Facebook user. A friend counts once per fid, needs a score
		// at or above the cut-off, and the list stops at the number of rows.
		if(friendsForList.Count > 0 && UserController.Instance.isFB)
		{
			int addedFriends = 0;
			foreach(Friend fr in friendsForList)
			{	
				if(fr.score.ContainsKey(levelID) && !idsInFriendsList.Contains(fr.fid) && fr.score[levelID] >= minScore)
				{
					friendsList.Add(new FriendPoints(fr, friendsList.Count + 1, fr.score[levelID], false));
					idsInFriendsList.Add(fr.fid);
					addedFriends++;
					if(addedFriends >= playersLines.Length)
					{
						break;
					}
				}
			}
		}

		bool meShowed = false;
		// This writes to the shared level data, so a best score below the cut-off becomes 0 for
		// every later reader.
		if(GameController.Instance.levels[levelID].userTopScore < minScore)
		{
			GameController.Instance.levels[levelID].userTopScore = 0;
		}

		int inited = 0;
		if(friendsList.Count > 0)
		{
			int playerIndex = 0;
			int friendIndex = 0;
			// Merges the current user into the ranked friends. With 3 rows, friends at 900, 500
			// and 300 and the user at 600, the rows become 900, user, 500. With the user at 100,
			// the check for the last free row puts the user in row 3 instead.
			do
			{
				// The user row goes in ahead of the first friend who scored less. friendIndex is
				// not advanced, so that friend takes the next row.
				if(!meShowed && GameController.Instance.levels[levelID].userTopScore > friendsList[friendIndex].friend.score[levelID] && friendIndex < playersLines.Length)
				{
					meShowed = true;
					Friend mFriend = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
					if(null != GameController.Instance.friends && GameController.Instance.friends.ContainsKey(UserController.Instance.fbID))
					{
						mFriend = GameController.Instance.friends[UserController.Instance.fbID];
					}
					mFriend.me = true;
					FriendPoints newFriendPoints = new FriendPoints(mFriend, inited + 1
					                                                , GameController.Instance.levels[levelID].userTopScore, true);
					playersLines[playerIndex].friend = newFriendPoints;
					playersLines[playerIndex].inviteIt = false;
					playersLines[playerIndex].Init();
					inited++;
					playerIndex++;
				}
				if(playerIndex < playersLines.Length)
				{
					// The user's own entry in the friends list is drawn with the user's top score.
					// When the user has already been shown, the entry is skipped by advancing
					// friendIndex only.
					if(friendsList[friendIndex].friend.fid == UserController.Instance.fbID)
					{
						if(!meShowed)
						{
							meShowed = true;
							
							Friend mFriend = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
							if(null != GameController.Instance.friends && GameController.Instance.friends.ContainsKey(UserController.Instance.fbID))
							{
								mFriend = GameController.Instance.friends[UserController.Instance.fbID];
							}
							mFriend.me = true;
							FriendPoints newFriendPoints = new FriendPoints(mFriend, inited + 1
							                                                , GameController.Instance.levels[levelID].userTopScore, true);
							playersLines[playerIndex].friend = newFriendPoints;
							playersLines[playerIndex].inviteIt = false;
							playersLines[playerIndex].Init();
							inited++;
							playerIndex++;
						}
						else
						{
							friendIndex++;
						}
					}
					else
					{
						playersLines[playerIndex].friend = friendsList[friendIndex];
						// Renumbers the friend's entry by its visible position, because a user row
						// may have been inserted above it.
						playersLines[playerIndex].friend.number = inited + 1;
						playersLines[playerIndex].inviteIt = false;
						playersLines[playerIndex].Init();
						inited++;
						playerIndex++;
						friendIndex++;
					}
				}
				else
				{
					Debug.LogError("[LevelDialog] [GetLevelData] 'i' is greater then this.playersLines.Length. playersLines.Length = " + playersLines.Length);
				}
				if(inited >= playersLines.Length)
				{
					break;
				}
				// Keeps the user on the board: when only the last row is left and the user has not
				// appeared, the user takes it.
				if(inited == (playersLines.Length - 1) && !meShowed)
				{
					meShowed = true;
					
					Friend mFriend = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
					if(null != GameController.Instance.friends && GameController.Instance.friends.ContainsKey(UserController.Instance.fbID))
					{
						mFriend = GameController.Instance.friends[UserController.Instance.fbID];
					}
					mFriend.me = true;
					FriendPoints newFriendPoints = new FriendPoints(mFriend, inited + 1
					                                                , GameController.Instance.levels[levelID].userTopScore, true);
					playersLines[playerIndex].friend = newFriendPoints;
					playersLines[playerIndex].inviteIt = false;
					playersLines[playerIndex].Init();
					inited++;
				}
				if(inited >= playersLines.Length)
				{
					break;
				}
			}
			while (playerIndex < playersLines.Length && friendIndex < friendsList.Count);
		}
		// Leftover rows go first to the user, if the user has a Facebook id and has not been shown
		// yet. The rest go to invite targets, whose fids join the exclusion list so none repeats;
		// a row with no target is hidden.
		if(inited < playersLines.Length)
		{
			for(int i = inited; i < playersLines.Length; i++)
			{
				if(!meShowed && !string.IsNullOrEmpty(UserController.Instance.fbID))
				{
					Friend mFriend = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
					if(null != GameController.Instance.friends && GameController.Instance.friends.ContainsKey(UserController.Instance.fbID))
					{
						mFriend = GameController.Instance.friends[UserController.Instance.fbID];
					}
					mFriend.me = true;
					FriendPoints newFriendPoints = new FriendPoints(mFriend, inited + 1
					                                                , GameController.Instance.levels[levelID].userTopScore, true);
					playersLines[i].friend = newFriendPoints;
					playersLines[i].inviteIt = false;
					playersLines[i].Init();
					inited++;
					meShowed = true;
				}
				else
				{
					Friend friendForInvite = Friend.GetFriendForInvite(idsInFriendsList);
					if(friendForInvite != null)
					{
						playersLines[i].friend = new FriendPoints(friendForInvite, inited + 1, 0, false);
						playersLines[i].inviteIt = true;
						playersLines[i].Init();
						inited++;
					}
					else
					{
						NGUITools.SetActive(playersLines[i].gameObject, false);
					}
					if(playersLines[i].friend != null && playersLines[i].friend.friend != null)
					{
						idsInFriendsList.Add(playersLines[i].friend.friend.fid);
					}
				}
			}
		}

		// Any filled row hides the login prompt and shows invite-all. With no rows, a non-Facebook
		// user gets the login prompt; a Facebook user with no rows leaves the buttons as they
		// were.
		if(inited > 0)
		{
			NGUITools.SetActive(FBLoginButton, false);
			NGUITools.SetActive(FBLoginDescription, false);
			
			if(InviteAllButton != null)
				NGUITools.SetActive(InviteAllButton, true);
		}
		else if(!UserController.Instance.isFB)
		{
			NGUITools.SetActive(FBLoginButton, true);
			NGUITools.SetActive(FBLoginDescription, true);
			
			if(InviteAllButton != null)
				NGUITools.SetActive(InviteAllButton, false);
		}
		yield return null;
	}

	/// <summary>
	/// Waits until levelIcon is assigned, then scrolls the map for about one second toward the
	/// icon. The scroll happens only when the icon lies at positive x and levelID is below 105.
	/// </summary>
	IEnumerator RepositionBackground()
	{
		while(levelIcon == null)
		{
			yield return new WaitForEndOfFrame();
		}
		Vector3 background = GameController.Instance.mapBackground.transform.localPosition;
		if(levelIcon == null)
		{
			levelIcon = GameController.Instance.GetLevelIcon(levelID);
		}
		Vector3 icon = levelIcon.transform.localPosition;

		// The check reduces to icon.x minus |background.x|; moveDelta is that value. With icon.x
		// 800 and background.x -300, moveDelta is 500.
		float delta = icon.x + GameController.Instance.screenWidth / 2f - Mathf.Abs(background.x);
		UIDraggablePanel draggablePanel = GameController.Instance.mapBackground.gameObject.GetComponent<UIDraggablePanel>();
		if((delta != GameController.Instance.screenWidth / 2f) && icon.x > 0 && levelID < 105)
		{
			//move
			float moveDelta = delta - GameController.Instance.screenWidth / 2f;
			float startTime = Time.time;
			// Each frame moves by -moveDelta times the frame time, so over one second the map
			// shifts by roughly -moveDelta in total.
			do
			{	
				draggablePanel.MoveRelative(new Vector3(-moveDelta * Time.deltaTime, 0f, 0f));
				yield return new WaitForEndOfFrame();
			}
			while((startTime + 1f) > Time.time);
		}
		yield break;
	}
	#endregion

	#region Animation stuff




	/// <summary>
	/// Starts the heart animation from the top of the screen to the play button, slightly in front.
	/// iTween then calls HeardMoveFinished and HeardScaleFinished by name, so renaming those
	/// methods breaks the chain.
	/// </summary>
	void AnimateUseLive()
	{
		// The previous run left the panel at 1.5 times its size, so the scale is reset here.
		heardAnimPanel.transform.localScale = Vector3.one;
		heardAnim.enabled = true;
		heardAnimPanel.transform.localPosition = new Vector3(0, GameController.Instance.screenHeight / 2, - 2);
		heardAnim.MakePixelPerfect();
		
		Hashtable hash = new Hashtable();
		hash.Add("position", playButton.transform.localPosition - new Vector3(0, 0, 2));
		hash.Add("islocal", true);
		hash.Add("time", 1f);
		hash.Add("oncompletetarget", this.gameObject);
		hash.Add("oncomplete", "HeardMoveFinished");
		iTween.MoveTo(heardAnimPanel.gameObject, hash);
	}




	void HeardMoveFinished()
	{
		Hashtable hash = new Hashtable();
		hash.Add("scale", heardAnimPanel.transform.localScale * 1.5f);
		hash.Add("time", 0.15f);
		hash.Add("oncompletetarget", this.gameObject);
		hash.Add("oncomplete", "HeardScaleFinished");
		iTween.ScaleTo(heardAnimPanel.gameObject, hash);
	}

	void HeardScaleFinished()
	{
		heardAnim.enabled = false;
	}
	#endregion
	
	/// <summary>
	/// Returns up to 6 friends who have a score for level, highest first, by repeatedly picking the
	/// best remaining one. It works on a copy, so originalList is unchanged. Ties keep list order,
	/// and friends without a score for the level are left out.
	/// </summary>
	List<Friend> SortFriendsByScore(List<Friend> originalList, int level)
	{
		List<Friend> sortedList = new List<Friend>();
		List<Friend> oldList = new List<Friend>(originalList);
		while(true){
			int highest_index = -1;
			int highest_score = -999999;
			for(int i = 0; i < oldList.Count; i++)
	        {
				if(oldList[i].score.ContainsKey(level) && 
					(oldList[i].score[level] > highest_score)
					&& !sortedList.Contains(oldList[i])
					)
				{
					highest_score=oldList[i].score[level];
					highest_index=i;
				}
	        }
			if(highest_index > -1){
				sortedList.Add(oldList[highest_index]);
				oldList.RemoveAt(highest_index);
			}
			// Stops when nothing is left to pick, six are chosen, or the copy is empty.
			if(highest_index < 0 || sortedList.Count == 6 || oldList.Count == 0){
				break;
			}
		}
		return sortedList;
	}
}

/*
 * Drives the lives counter in the top panel. Start registers this component with GameController
 * and schedules Init two frames later; Init reads the lives from UserController and picks one of
 * three modes: a refill countdown while lives are below the maximum, an unlimited-lives countdown
 * with a widened background, or a static counter. Update refreshes the active countdown every 0.2
 * seconds, and when a countdown runs out it asks the server to refresh lives or runs Init again.
 * Clicking opens the buy-lives dialog unless another dialog is already open.
 */
using UnityEngine;
using System.Collections;

public class LivesManager : MonoBehaviour {

	public UILabel counter;
	public UILocalize counterLocalize;
	public UISprite heartSprite;
	public UISprite plusSprite;
	
	public UISprite backgroundSprite;
	
	public GameObject timerCounter;
	public UILabel timerCounterText;
	
	[HideInInspector]
	public bool isUnlim = false;
	
	private bool needCounter = false;
	private float counterUpdateDelta;
	private float counterLastUpdate;

	private float startTime;
	
	private Vector3 baseSize = Vector3.zero;
	private Vector3 basePosition = Vector3.zero;
	
	void Start () {
		GameController.Instance.lives = this;
		
		counterLocalize.enabled = false;
		counterLocalize.locEnabled = false;
		
		needCounter = false;
		counterUpdateDelta = 0.2f;
		
		counter.text = UserController.Instance.lives.ToString() + "/" + UserController.Instance.maxLives.ToString();
		counter.MakePixelPerfect();
		
		StartCoroutine(InitDelay());
	}

	
	IEnumerator InitDelay() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Init();
	}
	
	public void Init() {
		// The first call records the background's scene scale and position; later calls keep them,
		// so SetItBig always widens from the original size.
		if (baseSize == Vector3.zero) {
			baseSize = backgroundSprite.transform.localScale;
			basePosition = backgroundSprite.transform.localPosition;
		}
		
		isUnlim = false;
		needCounter = false;
		SetItOriginal();
		
		counter.text = UserController.Instance.lives.ToString() + "/" + UserController.Instance.maxLives.ToString();
		heartSprite.spriteName = "icon_heard_top";
		
		if (UserController.Instance.lives < UserController.Instance.maxLives) {
			needCounter = true;
			// Backdates startTime by the time already spent in the current refill interval, e.g. a
			// delta of 1800 with 1500 left gives now - 300, so Update shows 25:00.
			startTime = Time.time - (UserController.Instance.lifeTimeDelta - UserController.Instance.lifeTimeLeft);
			// Places the last update far enough back that the next Update redraws at once.
			counterLastUpdate = Time.time - counterUpdateDelta - 1f;
			
			NGUITools.SetActive(timerCounter, true);
			timerCounterText.text = string.Empty;
			timerCounterText.MakePixelPerfect();
		} else {
			needCounter = false;
			NGUITools.SetActive(timerCounter, false);
			
			if (UserController.Instance.unlimTimeLeft > 0f) {
				heartSprite.spriteName = "icon_heard_unlim_top";
				SetItBig();
				
				isUnlim = true;
				needCounter = true;
				startTime = Time.time;
				counterLastUpdate = Time.time - counterUpdateDelta - 1f;
			}
		}
		
		heartSprite.MakePixelPerfect();
	}
	
	public void UseOne() {
		// Only displays a count one lower; the stored lives value is not changed here.
		counter.text = (UserController.Instance.lives - 1).ToString() + "/" + UserController.Instance.maxLives.ToString();
	}
	
	void Update() {
		if (needCounter == true) {
			if (Time.time - counterLastUpdate > counterUpdateDelta) {
				if (isUnlim) {
					// Subtracts the time since the previous tick from the stored unlimited time
					// and restarts the tick from now, so UserController holds the remaining time.
					UserController.Instance.unlimTimeLeft -= Time.time - startTime;
					startTime = Time.time;
					
					if (UserController.Instance.unlimTimeLeft <= 0f) {
						isUnlim = false;
						
						counterLocalize.enabled = false;
						counterLocalize.locEnabled = false;
						
						// When unlimited time ends the label goes back to plain text and Init runs
						// again after two frames to choose the new mode.
						StartCoroutine(InitDelay());
					} else {
						ShowUnlimCounter();
						counterLastUpdate = Time.time - counterUpdateDelta;
					}
				}  else {
					// Seconds left in the current refill interval, e.g. a delta of 1800 with 125 s
					// elapsed gives 1675, shown as 27:55.
					int seconds = (int)(UserController.Instance.lifeTimeDelta - (Time.time - startTime));
					int minutes = seconds/60;
					int remainingSeconds = seconds - minutes * 60;
					
					string remainingSecondsStr = remainingSeconds.ToString();
					if (remainingSecondsStr.Length == 1) {
						remainingSecondsStr = "0" + remainingSecondsStr;
					}
					
					timerCounterText.text = (minutes).ToString() + ":" + remainingSecondsStr;
				
					// At zero the countdown stops, the timer is hidden and the server controller
					// is asked to refresh the lives.
					if (seconds <= 0) {
						ServerController.Instance.RefreshLives();
						needCounter = false;
						
						NGUITools.SetActive(timerCounter, false);
						timerCounterText.text = string.Empty;
					}
				}
				counterLastUpdate = Time.time;
			}
		}
	}
		

	void OnClick() {
		if ( DialogsController.Instance.OpenedDialogs > 0 ) {
			return;
		}
		BuyExtraDialog extraDialog = DialogsController.Instance.GetBuyExtraLivesDialog();
		extraDialog.buyType = "lives";
		DialogsController.Instance.Show(extraDialog.gameObject, false);
	}
	
	void SetItBig() {
		// The background grows to 1.5 times its width and shifts right by a quarter of the new
		// width; the counter follows it, 1 unit nearer on z, and the plus icon is hidden.
		float newSize = baseSize.x * 1.5f;
		Vector3 newScale = new Vector3(newSize, baseSize.y, 1);
		Vector3 newPosition = new Vector3(basePosition.x + (newSize / 4), basePosition.y, basePosition.z);
		Vector3 newCounterPosition = newPosition - new Vector3(0f, 0f, 1f);
		
		backgroundSprite.transform.localScale = newScale;
		backgroundSprite.transform.localPosition = newPosition;
		counter.transform.localPosition = newCounterPosition;
		
		plusSprite.enabled = false;
	}
	
	void SetItOriginal() {
		Vector3 newPosition = basePosition;
		Vector3 newCounterPosition = newPosition - new Vector3(0f, 0f, 1f);
		
		backgroundSprite.transform.localScale = baseSize;
		backgroundSprite.transform.localPosition = newPosition;
		counter.transform.localPosition = newCounterPosition;
		
		plusSprite.enabled = true;
	}
	
	void ShowUnlimCounter() {
		if (! counterLocalize.enabled) {
			counterLocalize.enabled = true;
			counterLocalize.locEnabled = true;
		}
		
		if (UserController.Instance.unlimTimeLeft <= 0f) {
			counter.text = string.Empty;
			return;
		}
		
		string dateCountText = string.Empty;
		if (counterLocalize.values.Length > 0) {
			dateCountText = counterLocalize.values[0];
		}

		// Uses the largest whole unit: days when at least 86400 s remain, hours when at least
		// 3600, otherwise m:ss; days and hours are rounded, so 1.6 days shows 2.
		if (UserController.Instance.unlimTimeLeft / 86400f >= 1f) {
			counterLocalize.values = new string[] { Mathf.RoundToInt(UserController.Instance.unlimTimeLeft / 86400f).ToString() };
			counterLocalize.key = "TopPanel.Lives.DaysLeft";
		} else if (UserController.Instance.unlimTimeLeft / 3600f >= 1f) {
			counterLocalize.values = new string[] { Mathf.RoundToInt(UserController.Instance.unlimTimeLeft / 3600f).ToString() };
			counterLocalize.key = "TopPanel.Lives.HoursLeft";
		} else {
			int seconds = (int)UserController.Instance.unlimTimeLeft;
			int minutes = seconds/60;
			int remainingSeconds = seconds - minutes * 60;
			
			string remainingSecondsStr = remainingSeconds.ToString();
			if (remainingSecondsStr.Length == 1) {
				remainingSecondsStr = "0" + remainingSecondsStr;
			}
			
			counterLocalize.values = new string[] { (minutes).ToString() + ":" + remainingSecondsStr };
			counterLocalize.key = "TopPanel.Lives.MinutesLeft";
		}
		
		counterLocalize.Localize();
	}
}

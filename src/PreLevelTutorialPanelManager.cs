/*
 * Runs the guided tutorial overlay that appears before certain levels and on the level map. It
 * highlights one target with the `tutorial1Boxes` frame and shows the girl panel with a localized
 * text key. Input is gated by two string states: `OnClickAction` decides what a click on this
 * panel does, and `tutorial1Boxes.actionStep` holds the action name that `BoxClicked` dispatches
 * on. Each booster tutorial first frames the booster, then frames the play button, then starts the
 * level and hides itself. Every step sets both states to "none" before its waits and animations,
 * so clicks made during a transition are only logged. `Start` must have chosen `girlPanel`, and
 * `levelDialog` must be assigned, before any `StartTutorialN` coroutine runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreLevelTutorialPanelManager : MonoBehaviour {
	/// <summary>
	/// Hidden from the Inspector and null by default, so code must assign it before a booster
	/// tutorial starts, because every booster step reads its boosters and play button.
	/// </summary>
	[HideInInspector]
	public LevelDialog levelDialog = null;
	public Transform arrowBoxBooster;
	public Transform level2;
	public UISprite background;

	public TutorialGirlPanelManager girlPanelTablet;
	public TutorialGirlPanelManager girlPanelPhone;
	/// <summary>
	/// Points at either the phone or the tablet girl panel, as chosen in `Start`; the other one is
	/// deactivated.
	/// </summary>
	private TutorialGirlPanelManager girlPanel;

	/// <summary>
	/// Either "phone" or "tablet" after `Start`. Some girl-panel placements test this value instead
	/// of `levelDialog.isForPhone`, and the two can disagree.
	/// </summary>
	private string mode = "";
	public TutorialBoxesManager tutorial1Boxes;
	/// <summary>
	/// Scale of the highlight box taken just before a punch animation, so that an interrupted punch
	/// can be undone instead of compounding.
	/// </summary>
	Vector3 tutorial1BoxesSize = new Vector3();

	/// <summary>
	/// Current meaning of a click on this panel. Its initial empty value matches no case, so an
	/// early click only logs a warning.
	/// </summary>
	string OnClickAction = "";

//////////////////////
	void  Start (){
		// The panel starts at z -100; the map tutorial later moves it to z -2.
		this.transform.localPosition = new Vector3(0 ,0 , -100);

		// Chooses the layout by resolution. For example, a height of 640 gives phone, 1334x750
		// gives phone through the width test, and 1024x768 gives tablet because 768 is excluded.
		if((Screen.height < 720 && Screen.height != 768) || Screen.width == 1334 ){
			this.girlPanel = this.girlPanelPhone;
			NGUITools.SetActive(this.girlPanelTablet.gameObject, false);
			this.mode = "phone";
		}else{
			this.girlPanel = this.girlPanelTablet;
			NGUITools.SetActive(this.girlPanelPhone.gameObject, false);
			this.mode = "tablet";
		}
	}

	/// <summary>
	/// Waits until the end of the frame, then shows the highlight box at unit scale.
	/// </summary>
	IEnumerator Init ()
	{
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
		this.tutorial1Boxes.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Called on a click on this panel and dispatched by `OnClickAction`. A "HelpN" action only
	/// re-punches the highlight box, "close" hides the panel, and any value without a case falls
	/// through to the warning.
	/// </summary>
	private void OnClick ()
	{
		string action = this.OnClickAction;
		if (action != null) {
			switch (action) {
			case "none":
				Debug.Log ("please wait...");
				return;
			case "close":
				NGUITools.SetActive(this.gameObject, false);
				return;
			case "Tutorial5Step1Help":
				Tutorial5Step1Help();
				return;
			case "Tutorial8Step1Help":
				Tutorial8Step1Help();
				return;
			case "Tutorial14Step1Help":
				Tutorial14Step1Help();
				return;
			case "Tutorial18Step1Help":
				Tutorial18Step1Help();
				return;
			case "Tutorial2mapStep1Action2":
				Tutorial2mapStep1Action2();
				return;
			}
		}
		Debug.LogWarning ("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = " + this.OnClickAction);
	}

	/// <summary>
	/// Dispatches on `actionName` after any board interaction. A `targetField` of -1 skips the
	/// board entirely, and every tutorial here arms the box with -1. "Step1" actions run as
	/// coroutines because they wait between stages; "Step2" and map actions finish in one call.
	/// </summary>
	public void BoxClicked(int targetField , string actionName ,string targetType = "box"){
		if(targetField != -1 && targetType == "box"){
			CubesController.Instance.CheckBoxTouch(targetField);
		}
		if(targetField != -1 && targetType == "bomb"){
			// A bomb touch is forwarded only when the cube at that field has a bomb manager.
			if(CubesController.Instance.GetCubeByField(targetField).bombManager != null){
				CubesController.Instance.GetCubeByField(targetField).bombManager.OnClick();
			}
		}

		if (actionName != null) {
			switch (actionName) {
			case "none":
				Debug.Log ("please wait...");
				return;
			case "Tutorial5Step1Action":
				StartCoroutine(Tutorial5Step1Action());
				return;
			case "Tutorial5Step2Action":
				Tutorial5Step2Action();
				return;
			case "Tutorial8Step1Action":
				StartCoroutine(Tutorial8Step1Action());
				return;
			case "Tutorial8Step2Action":
				Tutorial8Step2Action();
				return;
			case "Tutorial14Step1Action":
				StartCoroutine(Tutorial14Step1Action());
				return;
			case "Tutorial14Step2Action":
				Tutorial14Step2Action();
				return;
			case "Tutorial18Step1Action":
				StartCoroutine(Tutorial18Step1Action());
				return;
			case "Tutorial18Step2Action":
				Tutorial18Step2Action();
				return;
			case "Tutorial2mapStep1Action":
				Tutorial2mapStep1Action();
				return;
			}
		}
		Debug.LogWarning ("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
	}

///////////////// 5 row
	public IEnumerator StartTutorial5 ()
	{
		// Locks both click paths before the wait so that nothing acts on the half-built overlay.
		this.OnClickAction = "none";
		this.tutorial1Boxes.actionStep = "none";

		yield return new WaitForSeconds(0.1f);

		NGUITools.SetActive(this.gameObject, true);
		// The booster is prepared for the tutorial before its position is read.
		this.levelDialog.colorBombBooster.InitForTutorial();

		Vector3 pos = this.levelDialog.colorBombBooster.transform.localPosition;
		// Offsets scale with `dialogsMulty`; with a multiplier of 2 the box sits 3.6 left of and
		// 32 below the booster.
		pos.x -= 1.8f * GameController.Instance.dialogsMulty;
		pos.y -= 16 * GameController.Instance.dialogsMulty;
		pos.z = -10;

		this.tutorial1Boxes.transform.localPosition = pos;
		// A wide, flat frame for the booster. On phones it grows by 1.2, so the x scale becomes
		// 0.92 × 1.2 = 1.104 times `dialogsMulty`.
		this.tutorial1Boxes.transform.localScale = new Vector3(0.92f,0.4f,1) * GameController.Instance.dialogsMulty;
		if(this.levelDialog.isForPhone){
			this.tutorial1Boxes.transform.localScale *= 1.2F;
		}

		NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);

		// The box only becomes clickable one short wait after it is shown.
		yield return new WaitForSeconds(0.1f);

		this.tutorial1Boxes.targetField = -1;
		// A box click now advances to the play-button step, while a click elsewhere on the panel
		// only punches the box to draw the eye.
		this.tutorial1Boxes.actionStep = "Tutorial5Step1Action";
		this.OnClickAction = "Tutorial5Step1Help";

		if(this.levelDialog.isForPhone){
			// Moves only the local `pos` copy, so the box stays put and only the girl panel below
			// it is affected.
			pos.y -= 90 * GameController.Instance.dialogsMulty;
		}

		this.girlPanel.transform.localPosition = new Vector3(pos.x + 45 * GameController.Instance.dialogsMulty,pos.y + 20 * GameController.Instance.dialogsMulty ,-10);
		// On tablet this overrides the placement just made. With a multiplier of 1, the girl sits
		// at 45 right of the booster and `pos.y` + 100.
		if(this.mode == "tablet"){
			this.girlPanel.transform.localPosition = new Vector3(pos.x + 45 * GameController.Instance.dialogsMulty, pos.y + 100 * GameController.Instance.dialogsMulty ,-10);
		}

		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T5_.Step1");
	}

	/// <summary>
	/// If a punch is still running, it is destroyed and the scale saved before it is restored.
	/// Without this, a punch started mid-punch would record an inflated scale as the new base.
	/// </summary>
	void Tutorial5Step1Help(){
		iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
		if(tw != null){
			Destroy(tw);
			this.tutorial1Boxes.transform.localScale = this.tutorial1BoxesSize;
		}
		
		this.tutorial1BoxesSize = this.tutorial1Boxes.transform.localScale;
		
		Hashtable table = new Hashtable();
		// Punches the box by half of its current scale on each axis over 0.5 seconds.
		table.Add("amount",this.tutorial1Boxes.transform.localScale * 0.5F);
		table.Add("islocal",true);
		table.Add("time", 0.5F);
		iTween.PunchScale(this.tutorial1Boxes.gameObject,table);
	}
	
	/// <summary>
	/// Second stage, entered by clicking the framed booster. It moves the frame onto the play
	/// button's parent and arms the final action.
	/// </summary>
	IEnumerator Tutorial5Step1Action ()
	{
		this.OnClickAction = "none";
		this.tutorial1Boxes.actionStep = "none";
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
		if(tw != null){
			Destroy(tw);
			// `Destroy` takes effect at the end of the frame, so a short wait lets the punch tween
			// actually stop before the scale is set below.
			yield return new WaitForSeconds(0.1f); 
		}

		// Selects the booster the tutorial has just framed.
		this.levelDialog.colorBombBooster.Select(false,true);

		Vector3 pos = this.levelDialog.playNow.transform.parent.localPosition;
		pos.y -= 8 * GameController.Instance.dialogsMulty;
		pos.z = -10;

		this.tutorial1Boxes.transform.localPosition = pos;
		this.tutorial1Boxes.transform.localScale = new Vector3(0.65f,0.7f,1) * GameController.Instance.dialogsMulty;

		// `Rotate` is relative to the current rotation, so this turns the frame a further -90
		// degrees about z.
		this.tutorial1Boxes.transform.Rotate(new Vector3(0,0,-90F));


		if(this.levelDialog.isForPhone){
			pos.y -= 20 * GameController.Instance.dialogsMulty;
		}

		this.girlPanel.transform.localPosition = new Vector3(pos.x + 20* GameController.Instance.dialogsMulty,pos.y + 105* GameController.Instance.dialogsMulty,-10);

		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T5_.Step2");

		yield return new WaitForSeconds(0.3f);

		this.tutorial1Boxes.targetField = -1;
		this.tutorial1Boxes.actionStep = "Tutorial5Step2Action";
		// `OnClickAction` keeps the Step1 help, so a panel click still punches the box, which now
		// frames the play button.
		this.OnClickAction = "Tutorial5Step1Help";

	}

	/// <summary>
	/// Final stage: starts the level through the dialog's play handler and then hides the tutorial
	/// panel.
	/// </summary>
	void Tutorial5Step2Action ()
	{
		this.levelDialog.PlayButtonClicked();
		NGUITools.SetActive(this.gameObject, false);
	}

///////////////// 8 row
	public IEnumerator StartTutorial8 ()
	{
		// Same flow as tutorial 5, but for the star bomb booster and with its own offsets and text
		// keys.
		this.OnClickAction = "none";
		this.tutorial1Boxes.actionStep = "none";
		
		yield return new WaitForSeconds(0.1f);
		
		NGUITools.SetActive(this.gameObject, true);
		this.levelDialog.starBombBooster.InitForTutorial();

		Vector3 pos = this.levelDialog.starBombBooster.transform.localPosition;
		// The horizontal nudge for this booster is 2.2 units times the multiplier.
		pos.x -= 2.2f * GameController.Instance.dialogsMulty;
		pos.y -= 16 * GameController.Instance.dialogsMulty;
		pos.z = -10;

		this.tutorial1Boxes.transform.localPosition = pos;
		this.tutorial1Boxes.transform.localScale = new Vector3(0.92f,0.4f,1) * GameController.Instance.dialogsMulty;
		if(this.levelDialog.isForPhone ){
			this.tutorial1Boxes.transform.localScale *= 1.2F;
		}

		NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);

		yield return new WaitForSeconds(0.1f);

		this.tutorial1Boxes.targetField = -1;
		this.tutorial1Boxes.actionStep = "Tutorial8Step1Action";
		this.OnClickAction = "Tutorial8Step1Help";

		if(this.levelDialog.isForPhone ){
			pos.y -= 90 * GameController.Instance.dialogsMulty;
		}

		this.girlPanel.transform.localPosition = new Vector3(pos.x + 45 * GameController.Instance.dialogsMulty,pos.y + 20 * GameController.Instance.dialogsMulty ,-10);
		if(this.mode == "tablet"){
			this.girlPanel.transform.localPosition = new Vector3(pos.x + 45 * GameController.Instance.dialogsMulty, pos.y + 100 * GameController.Instance.dialogsMulty ,-10);
		}

		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T8_.Step1");
	}
	
	/// <summary>
	/// Same restore-save-punch sequence as `Tutorial5Step1Help`, applied to the shared box.
	/// </summary>
	void Tutorial8Step1Help(){
		iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
		if(tw != null){
			Destroy(tw);
			this.tutorial1Boxes.transform.localScale = this.tutorial1BoxesSize;
		}
		
		this.tutorial1BoxesSize = this.tutorial1Boxes.transform.localScale;
		
		Hashtable table = new Hashtable();
		table.Add("amount",this.tutorial1Boxes.transform.localScale * 0.5F);
		table.Add("islocal",true);
		table.Add("time", 0.5F);
		iTween.PunchScale(this.tutorial1Boxes.gameObject,table);
	}
	
	/// <summary>
	/// Same play-button stage as tutorial 5, with different girl-panel offsets.
	/// </summary>
	IEnumerator Tutorial8Step1Action ()
	{
		this.OnClickAction = "none";
		this.tutorial1Boxes.actionStep = "none";
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
		if(tw != null){
			Destroy(tw);
			yield return new WaitForSeconds(0.1f); 
		}
		
		this.levelDialog.starBombBooster.Select(false,true);

		Vector3 pos = this.levelDialog.playNow.transform.parent.localPosition;
		pos.y -= 8 * GameController.Instance.dialogsMulty;
		pos.z = -10;
		
		this.tutorial1Boxes.transform.localPosition = pos;
		this.tutorial1Boxes.transform.localScale = new Vector3(0.65f,0.7f,1) * GameController.Instance.dialogsMulty;
		
		this.tutorial1Boxes.transform.Rotate(new Vector3(0,0,-90F));
		
		if(this.levelDialog.isForPhone ){
			// Only on phones is the girl also shifted right by 140, which partly cancels the -100
			// applied next; with a multiplier of 1, the net x is +40 and the net y is +125.
			pos.y -= 40 * GameController.Instance.dialogsMulty;
			pos.x += 140 * GameController.Instance.dialogsMulty;
		}
		
		this.girlPanel.transform.localPosition = new Vector3(pos.x - 100 * GameController.Instance.dialogsMulty ,pos.y + 165 * GameController.Instance.dialogsMulty,-10);
		
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T8_.Step2");
		
		yield return new WaitForSeconds(0.3f);
		
		this.tutorial1Boxes.targetField = -1;
		this.tutorial1Boxes.actionStep = "Tutorial8Step2Action";
		this.OnClickAction = "Tutorial8Step1Help";
		
	}

	/// <summary>
	/// Starts the level and hides the panel, as in the other final steps.
	/// </summary>
	void Tutorial8Step2Action ()
	{
		this.levelDialog.PlayButtonClicked();
		NGUITools.SetActive(this.gameObject, false);
	}

///////////////// 14 row
	public IEnumerator StartTutorial14 ()
	{
		// Same flow for the add-moves booster, with no horizontal nudge.
		this.OnClickAction = "none";
		this.tutorial1Boxes.actionStep = "none";
		
		yield return new WaitForSeconds(0.1f);
		
		NGUITools.SetActive(this.gameObject, true);
		this.levelDialog.addMovesBooster.InitForTutorial();
		
		Vector3 pos = this.levelDialog.addMovesBooster.transform.localPosition;
		pos.x -= 0 * GameController.Instance.dialogsMulty;
		pos.y -= 16 * GameController.Instance.dialogsMulty;
		pos.z = -10;
		
		this.tutorial1Boxes.transform.localPosition = pos;
		this.tutorial1Boxes.transform.localScale = new Vector3(0.92f,0.4f,1) * GameController.Instance.dialogsMulty;
		if(this.levelDialog.isForPhone ){
			this.tutorial1Boxes.transform.localScale *= 1.2F;
		}
		
		NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
		
		yield return new WaitForSeconds(0.1f);
		
		this.tutorial1Boxes.targetField = -1;
		this.tutorial1Boxes.actionStep = "Tutorial14Step1Action";
		this.OnClickAction = "Tutorial14Step1Help";
		
		if(this.levelDialog.isForPhone ){
			// On phones, the 160 shift combines with the +145 below, so the girl lands 15 units
			// left of the booster.
			pos.x -= 160 * GameController.Instance.dialogsMulty; //tam ortaya almak icin..
			pos.y -= 90 * GameController.Instance.dialogsMulty;
		}
		
		this.girlPanel.transform.localPosition = new Vector3(pos.x + 145 * GameController.Instance.dialogsMulty,pos.y + 20 * GameController.Instance.dialogsMulty ,-10);
		if(this.mode == "tablet"){
			// On tablet this overrides the placement with the common +45 / +100 offsets.
			this.girlPanel.transform.localPosition = new Vector3(pos.x + 45 * GameController.Instance.dialogsMulty, pos.y + 100 * GameController.Instance.dialogsMulty ,-10);
		}
		
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T14_.Step1");
	}
	
	/// <summary>
	/// Same restore-save-punch sequence, applied to the shared box.
	/// </summary>
	void Tutorial14Step1Help(){
		iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
		if(tw != null){
			Destroy(tw);
			this.tutorial1Boxes.transform.localScale = this.tutorial1BoxesSize;
		}
		
		this.tutorial1BoxesSize = this.tutorial1Boxes.transform.localScale;
		
		Hashtable table = new Hashtable();
		table.Add("amount",this.tutorial1Boxes.transform.localScale * 0.5F);
		table.Add("islocal",true);
		table.Add("time", 0.5F);
		iTween.PunchScale(this.tutorial1Boxes.gameObject,table);
	}
	
	/// <summary>
	/// Play-button stage for the add-moves booster; the girl is centred on x above the button.
	/// </summary>
	IEnumerator Tutorial14Step1Action ()
	{
		this.OnClickAction = "none";
		this.tutorial1Boxes.actionStep = "none";
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
		if(tw != null){
			Destroy(tw);
			yield return new WaitForSeconds(0.1f); 
		}
		
		this.levelDialog.addMovesBooster.Select(false,true);
		
		Vector3 pos = this.levelDialog.playNow.transform.parent.localPosition;
		pos.y -= 8 * GameController.Instance.dialogsMulty;
		pos.z = -10;
		
		this.tutorial1Boxes.transform.localPosition = pos;
		this.tutorial1Boxes.transform.localScale = new Vector3(0.65f,0.7f,1) * GameController.Instance.dialogsMulty;
		
		this.tutorial1Boxes.transform.Rotate(new Vector3(0 ,0 , -90F));
		
		if(this.levelDialog.isForPhone ){
			pos.y -= 20 * GameController.Instance.dialogsMulty;
		}
		
		this.girlPanel.transform.localPosition = new Vector3(pos.x ,pos.y + 145 * GameController.Instance.dialogsMulty,-10);
		
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T14_.Step2");
		
		yield return new WaitForSeconds(0.3f);
		
		this.tutorial1Boxes.targetField = -1;
		this.tutorial1Boxes.actionStep = "Tutorial14Step2Action";
		this.OnClickAction = "Tutorial14Step1Help";
		
	}

	/// <summary>
	/// Starts the level and hides the panel.
	/// </summary>
	void Tutorial14Step2Action ()
	{
		this.levelDialog.PlayButtonClicked();
		NGUITools.SetActive(this.gameObject, false);
	}

///////////////// 18 row
	public IEnumerator StartTutorial18 ()
	{
		// Same flow for the bomb booster.
		this.OnClickAction = "none";
		this.tutorial1Boxes.actionStep = "none";
		
		yield return new WaitForSeconds(0.1f);
		
		NGUITools.SetActive(this.gameObject, true);
		this.levelDialog.bombBooster.InitForTutorial();
		
		Vector3 pos = this.levelDialog.bombBooster.transform.localPosition;
		pos.x -= 2.1f * GameController.Instance.dialogsMulty;
		pos.y -= 16 * GameController.Instance.dialogsMulty;
		pos.z = -10;
		
		this.tutorial1Boxes.transform.localPosition = pos;
		this.tutorial1Boxes.transform.localScale = new Vector3(0.92f,0.4f,1) * GameController.Instance.dialogsMulty;
		if(this.levelDialog.isForPhone ){
			this.tutorial1Boxes.transform.localScale *= 1.2F;
		}
		
		NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
		
		yield return new WaitForSeconds(0.1f);
		
		this.tutorial1Boxes.targetField = -1;
		this.tutorial1Boxes.actionStep = "Tutorial18Step1Action";
		this.OnClickAction = "Tutorial18Step1Help";
		
		if(this.levelDialog.isForPhone ){
			// The phone drop of 210, combined with the +120 below, puts the girl 90 units under
			// the booster.
			pos.y -= 210 * GameController.Instance.dialogsMulty;
		}
		
		this.girlPanel.transform.localPosition = new Vector3(pos.x ,pos.y + 120 * GameController.Instance.dialogsMulty ,-10);
		if(this.mode == "tablet"){
			// On tablet the girl sits 100 above the booster, with no x offset.
			this.girlPanel.transform.localPosition = new Vector3(pos.x, pos.y + 100 * GameController.Instance.dialogsMulty ,-10);
		}
		
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T18_.Step1");
	}
	
	/// <summary>
	/// Same restore-save-punch sequence, applied to the shared box.
	/// </summary>
	void Tutorial18Step1Help(){
		iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
		if(tw != null){
			Destroy(tw);
			this.tutorial1Boxes.transform.localScale = this.tutorial1BoxesSize;
		}
		
		this.tutorial1BoxesSize = this.tutorial1Boxes.transform.localScale;
		
		Hashtable table = new Hashtable();
		table.Add("amount",this.tutorial1Boxes.transform.localScale * 0.5F);
		table.Add("islocal",true);
		table.Add("time", 0.5F);
		iTween.PunchScale(this.tutorial1Boxes.gameObject,table);
	}
	
	/// <summary>
	/// Play-button stage for the bomb booster.
	/// </summary>
	IEnumerator Tutorial18Step1Action ()
	{
		this.OnClickAction = "none";
		this.tutorial1Boxes.actionStep = "none";
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tw = this.tutorial1Boxes.gameObject.GetComponent<iTween>();
		if(tw != null){
			Destroy(tw);
			yield return new WaitForSeconds(0.1f); 
		}
		
		this.levelDialog.bombBooster.Select(false,true);
		
		Vector3 pos = this.levelDialog.playNow.transform.parent.localPosition;
		pos.y -= 8 * GameController.Instance.dialogsMulty;
		pos.z = -10;
		
		this.tutorial1Boxes.transform.localPosition = pos;
		this.tutorial1Boxes.transform.localScale = new Vector3(0.65f,0.7f,1) * GameController.Instance.dialogsMulty;
		
		this.tutorial1Boxes.transform.Rotate(new Vector3(0 ,0 , -90F));
		if(this.levelDialog.isForPhone ){
			pos.y -= 20 * GameController.Instance.dialogsMulty;
		}
		
		this.girlPanel.transform.localPosition = new Vector3(pos.x,pos.y + 145 * GameController.Instance.dialogsMulty ,-10);

		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T18_.Step2");
		
		yield return new WaitForSeconds(0.3f);
		
		this.tutorial1Boxes.targetField = -1;
		this.tutorial1Boxes.actionStep = "Tutorial18Step2Action";
		this.OnClickAction = "Tutorial18Step1Help";
		
	}
	
	/// <summary>
	/// Starts the level and hides the panel.
	/// </summary>
	void Tutorial18Step2Action ()
	{
		this.levelDialog.PlayButtonClicked();
		NGUITools.SetActive(this.gameObject, false);
	}


	/// <summary>
	/// Entry point for the map tutorial, which points at the level 2 icon. It is a plain method
	/// that launches the coroutine itself, unlike the booster tutorials. The dark background is
	/// hidden here and restored by either teardown method.
	/// </summary>
	public void StartTutorial2map(){
		NGUITools.SetActive(this.gameObject, true);
		NGUITools.SetActive(this.background.gameObject, false);
		this.OnClickAction = "none";
		
		StartCoroutine (StartTutorial2mapC());
	}
	
	IEnumerator StartTutorial2mapC ()
	{
		yield return new WaitForSeconds(0.5f);
		
		// Input stays locked until the overlay is fully placed at the end of the coroutine.
		this.OnClickAction = "none";
		
		
		Transform selectedLevel = null;
		// Searches the loaded `LevelIconManager` objects for the one with `levelID` 2; the first
		// match wins.
		LevelIconManager[] levels = UnityEngine.Object.FindObjectsOfType<LevelIconManager>();
		Debug.LogWarning ("levels = " + levels.Length);
		if(levels.Length > 0){
			for(int i= 0; i < levels.Length ; i++){
				if(levels[i].levelID == 2){
					selectedLevel = levels[i].gameObject.transform;
					break;
				}
			}
		}
		
		Vector3 pos = new Vector3(0,0,0);

		// If no such icon is found, the frame falls back to the origin plus the offsets below.
		if(selectedLevel != null){
			pos = selectedLevel.localPosition;
		}
		pos.x += 35* GameController.Instance.dialogsMulty;
		pos.y += 15* GameController.Instance.dialogsMulty;
		pos.z = -10;
		
		
		this.tutorial1Boxes.transform.localPosition = pos;
		// A frame three times wider than it is tall, spread over the icon.
		this.tutorial1Boxes.transform.localScale = new Vector3(3f,1,1) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive(this.tutorial1Boxes.gameObject, true);
		
		this.tutorial1Boxes.targetField = -1;
		this.tutorial1Boxes.actionStep = "Tutorial2mapStep1Action";
		
		// The box keeps its click handling with its visuals hidden, so only the pointer arrow
		// shows the target.
		this.tutorial1Boxes.DisableBoxRenderers();
		
		
		// hand
		
		this.arrowBoxBooster.localPosition = pos;
		// The pointer animator is given the same base position as the arrow.
		this.arrowBoxBooster.gameObject.GetComponent<ArrowPointerAnimator>().objBasePosition = pos;
		this.arrowBoxBooster.transform.localScale = new Vector3(1, 1, 1);
		NGUITools.SetActive(this.arrowBoxBooster.gameObject , true);
		
		yield return new WaitForSeconds(0.1f);
		
		this.girlPanel.transform.localPosition = new Vector3(pos.x + 140 * GameController.Instance.dialogsMulty ,pos.y + 10 * GameController.Instance.dialogsMulty ,-10);
		// On phones the girl goes 50 below the icon instead of 140 to its right.
		if(this.mode == "phone"){
			this.girlPanel.transform.localPosition = new Vector3(pos.x, pos.y - 50 * GameController.Instance.dialogsMulty ,-10);
		}
		
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T2map.Step1");


		// Brought to z -2 for the map, compared with -100 set in `Start`.
		this.transform.localPosition = new Vector3(0 ,0 , -2);
		// Clicking anywhere other than the framed icon dismisses the map tutorial without opening
		// a dialog.
		this.OnClickAction = "Tutorial2mapStep1Action2";
	}
	
	/// <summary>
	/// Called when the framed level icon is clicked. It opens the level dialog for level 2 in
	/// "prelevel" mode, then tears down the map overlay. `level2` is optional; when it is null, the
	/// dialog's level icon is left unchanged.
	/// </summary>
	void Tutorial2mapStep1Action ()
	{
		LevelDialog levelDialog = DialogsController.Instance.GetLevelDialog();
		levelDialog.levelID = 2;
		levelDialog.mode = "prelevel";
		if(level2 != null){
			levelDialog.levelIcon = level2.gameObject.GetComponent<LevelIconManager>();
		}
		
		DialogsController.Instance.Show(levelDialog.gameObject, false);
		
		// The girl panel is parked far off screen rather than deactivated.
		this.girlPanel.transform.localPosition = new Vector3(0 ,-2000 , -10);
		NGUITools.SetActive(this.arrowBoxBooster.gameObject , false);
		
		// Renderers are switched back on before the box is hidden, so later tutorials that reuse
		// the box show it normally.
		this.tutorial1Boxes.EnableBoxRenderers();
		NGUITools.SetActive(this.tutorial1Boxes.gameObject , false);
		
		// Restores the background hidden in `StartTutorial2map`, so later booster tutorials show
		// it again.
		NGUITools.SetActive(this.background.gameObject , true);
		
		NGUITools.SetActive(this.gameObject, false);
	}

	/// <summary>
	/// Same teardown as `Tutorial2mapStep1Action`, but without opening the level dialog.
	/// </summary>
	void Tutorial2mapStep1Action2 ()
	{
		this.girlPanel.transform.localPosition = new Vector3(0 ,-2000 , -10);
		NGUITools.SetActive(this.arrowBoxBooster.gameObject , false);
		
		this.tutorial1Boxes.EnableBoxRenderers();
		NGUITools.SetActive(this.tutorial1Boxes.gameObject , false);
		
		NGUITools.SetActive(this.background.gameObject , true);
		
		NGUITools.SetActive(this.gameObject, false);
	}
}

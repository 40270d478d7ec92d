/*
 * Manages the game's modal dialogs. It creates dialog prefabs by name from a Dialogs panel, keeps
 * one instance of each, and tracks which dialogs are open by the names of their instances. Show
 * slides a dialog down from above the screen with iTween, sends it InitPosition, InitDialog and
 * DialogOpened messages, and fades in a dimming background. Close slides the dialog back up, sends
 * it DialogClosed, and fades the background out once no dialogs are counted as open. The
 * Get*Dialog methods create an instance on first request and then return its component. Loader
 * overlays and level result screens share the same panel and background.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DialogsController : MonoBehaviour {
	
	/// <summary>
	/// Backing field for Instance. It is looked up once by scene object name and then cached.
	/// </summary>
	private static DialogsController instance;
	public Dialogs dialogs;	
	/// <summary>
	/// Keyed by prefab name, such as "GiftsDialog". Values are the instantiated copies. Nothing in
	/// this class removes entries, so each dialog is created at most once and then reused.
	/// </summary>
	private Dictionary<string, GameObject> dialogsList;
	/// <summary>
	/// Holds instance names, such as "GiftsDialog(Clone)", not prefab names. Its Count sets the
	/// depth offsets in Show and decides whether the background stays visible.
	/// </summary>
	public List<string> openedDialogs;
	
	// ------------------------------------------------- OBJETO INSTANCE --------------------------------------------
	public static DialogsController Instance {
		get {
			if (instance == null) {
				GameObject go = GameObject.Find("DialogsController");
				instance = go.GetComponent<DialogsController>();
				// Falls back to the "DialogsPanel" scene object when no Dialogs reference was
				// assigned in the inspector or through RegisterDialogs.
				if (instance.dialogs == null) {
					GameObject dg = GameObject.Find("DialogsPanel");
					if (dg != null) {
						instance.dialogs = dg.GetComponent<Dialogs>();
					} else {
						Debug.LogError("GameObject Dialogs not found in the scene");
					}
				}
			}
			return instance;
		}
	}
	
	
	// ------------------------------------------------- AWAKE --------------------------------------------
	void Awake () {
		dialogsList = new Dictionary<string, GameObject>();
		openedDialogs = new List<string>();
	}
	
	
	// ------------------------------------------------- OPENED DIALOGS ----------------------------------
	public bool IsDialogOpened(string name) {
		if (openedDialogs.Contains(name)) {
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// For example, "SettingsDialogNew" is looked up in the open list as
	/// "SettingsDialogNew(Clone)", because Unity appends that suffix to instantiated copies.
	/// </summary>
	public GameObject GetOpenedDialogObject(string name)
	{
		// Returns an object only when the name is among the created dialogs and its instance
		// (listed as open under the clone's name) is open.
		if( IsDialogOpened( name + "(Clone)" ) == false )
			return null;
		if( dialogsList.ContainsKey( name ) == false )
			return null;
		return dialogsList[ name ];
	}

	// ------------------------------------------------- DIALOGS PANEL --------------------------------------------
	public void RegisterDialogs(Dialogs d) {
		dialogs=d;
	}
	
	public int OpenedDialogs {
		get {
			return openedDialogs.Count;
		}
	}
	
	
	/// <summary>
	/// Searches dialogsWindows linearly for a prefab with this exact name. On a miss it only logs,
	/// and the dictionary stays unchanged.
	/// </summary>
	public void CreateDialog(string name) {
		for (int i=0; i<dialogs.dialogsWindows.Length; i++) {
			if (dialogs.dialogsWindows[i].name == name) {
				GameObject newDialog = Instantiate(dialogs.dialogsWindows[i]);
				// Setting transform.parent keeps the world scale, so the local scale is reset to
				// one to match the panel.
				newDialog.transform.parent = dialogs.transform;
				newDialog.transform.localScale = Vector3.one;
				// Callers check ContainsKey first, because Dictionary.Add throws if the name is
				// already present.
				dialogsList.Add(name, newDialog);
				return;
			}
		}
		Debug.LogError("[DialogsController] [CreateDialog] Error. Dialog name = '"+name+"' not found in [this.dialogs.dialogsWindows]");
	}
	
	
	
	
	/// <summary>
	/// Adapts a dialog built for one screen size by multiplying its layout by dialogsMulty. At a
	/// factor of exactly 1 it only runs the pixel-perfect pass.
	/// </summary>
	public void InitDialogToScreen(GameObject dialog) {
		float scaleMulty = GameController.Instance.dialogsMulty;
		if (scaleMulty == 1) {
			dialog.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);
			return;
		}
		Vector3 defPosition = new Vector3(0f,0f,0f);
		Transform[] allTransforms = dialog.GetComponentsInChildren<Transform>();
		foreach(Transform tr in allTransforms) {			
			// Only the zero vector has zero length, so only transforms at the local origin are
			// skipped. Z is never scaled. For example, at 1.5, (100, -33, 5) becomes (150, -50,
			// 5), since Mathf.Round takes -49.5 to the even value -50.
			if (tr.transform.localPosition.magnitude != defPosition.magnitude) {
				Vector3 newPosition = tr.transform.localPosition;
				newPosition.x = Mathf.Round(newPosition.x * scaleMulty);
				newPosition.y = Mathf.Round(newPosition.y * scaleMulty);
				tr.transform.localPosition = newPosition;
			}
			// Scales whose length differs from that of (1,1,1) are multiplied on all three axes.
			// For example, (2,2,1) becomes (3,3,1.5) at 1.5.
			if (tr.transform.localScale.magnitude != Vector3.one.magnitude) {
				tr.transform.localScale *= scaleMulty;
			}
			
			BoxCollider box = tr.transform.gameObject.GetComponent<BoxCollider>();
			if (box != null) {
				// Colliders sized 1 by 1 in x and y are left unchanged.
				if (box.size.x != 1 || box.size.y != 1) {
					box.size *= scaleMulty;
				}
			}
			
			UILabel lbl = tr.transform.gameObject.GetComponent<UILabel>();
			if (lbl != null) {
				// The cast truncates: a width of 301 at 1.5 gives 451, not 452.
				lbl.lineWidth = (int) (lbl.lineWidth * scaleMulty);
			}
		}
		dialog.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);
	}
	
	// ------------------------------------------------- BEHAVIOUR DIALOGS ----------------------------------
	
	public void Show(GameObject dialog, bool ignoreOpenTest = false) {
		// Unless ignoreOpenTest is set, a new dialog is refused while any dialog is open. The
		// connection-problem dialog is the one exception: it only logs the warning and carries on.
		if (ignoreOpenTest == false && this.OpenedDialogs > 0) {
			Debug.LogWarning("[DialogsController] [Show] new dialog is not allowed! this.openedDialogs = "+this.OpenedDialogs);
			if (dialog.name != "ConnectionProblemDialog(Clone)" ) {
				return;
			}
		}
		// The level controller is notified only in the "level" scene, with the dialog's
		// DialogsParent component.
		if (GameController.Instance.sceneName == "level") {
			GameLevelController.Instance.PauseByDialog(dialog.GetComponent<DialogsParent>(), false);
		}
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_openClosePanel);
		
		dialogs.dialogsBackground.transform.localScale = new Vector3((GameController.Instance.screenWidth+4), (GameController.Instance.screenHeight+4), 1.0f);
		
		// An inactive background starts at alpha 0, so FadeInBackground fades it up from
		// transparent.
		if (dialogs.dialogsBackground.activeInHierarchy == false) {
			UISprite background = dialogs.dialogsBackground.GetComponent<UISprite>();
			background.alpha = 0;
		}
	
		// Removing first keeps each name in the list once and moves a re-shown dialog to the end.
		if( openedDialogs.Contains( dialog.name ) )
		{
			openedDialogs.Remove(dialog.name);
		}
		
		openedDialogs.Add(dialog.name);
		NGUITools.SetActive(dialog, true);				
		// RequireReceiver logs an error if no component handles InitPosition. Receivers see the
		// position from before the dialog is moved above the screen.
		dialog.BroadcastMessage ("InitPosition", SendMessageOptions.RequireReceiver);
		
		Vector3 newPosition = Vector3.zero;
		// The target is 3% of screen height below centre. Each open dialog adds 10 units toward
		// the camera. For example, the first dialog at height 720 starts at (0, 720, -50) and
		// springs to (0, -21.6, -50).
		newPosition -= new Vector3(0, GameController.Instance.screenHeight*0.03f, this.OpenedDialogs*10+40); 
		dialog.transform.localPosition = new Vector3(0, (float)GameController.Instance.screenHeight, -this.OpenedDialogs*10-40);
		
        Hashtable moveToParams = new Hashtable();
        moveToParams.Add("position", newPosition);
        moveToParams.Add("islocal", true);
        moveToParams.Add("time", 0.8f);
        moveToParams.Add("easetype", iTween.EaseType.spring);
        // When the 0.8 s spring ends, iTween calls DialogOpened on the dialog itself.
        moveToParams.Add("oncomplete", "DialogOpened");
        moveToParams.Add("oncompletetarget", dialog);
		
        iTween.MoveTo(dialog, moveToParams);
		// Sent right after the slide starts, so one-time setup such as screen scaling runs while
		// the dialog moves.
		dialog.BroadcastMessage ("InitDialog", SendMessageOptions.RequireReceiver);
		
        StartCoroutine(FadeInBackground());
    }
	
    
    public void ShowImmediately(GameObject dialog)
    {
    	// Skips the open-count check, the duplicate removal, the sound, the motion and the
    	// background. The dialog stays where it is, and DialogOpened arrives at once.
    	openedDialogs.Add(dialog.name);
    	NGUITools.SetActive(dialog, true);
    	dialog.BroadcastMessage ("InitPosition", SendMessageOptions.RequireReceiver);
    	dialog.BroadcastMessage ("DialogOpened", SendMessageOptions.RequireReceiver);
    }
    
    
    public void Close(GameObject dialog) {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_openClosePanel);
		
        // Removes one occurrence by instance name. The count can reach zero before the 0.2 s slide
        // finishes.
        openedDialogs.Remove(dialog.name);
		
        Vector3 newPosition = new Vector3(0, GameController.Instance.screenHeight, 0);
		
        Hashtable moveToParams = new Hashtable();
        moveToParams.Add("position", newPosition);
        moveToParams.Add("islocal", true);
        moveToParams.Add("time", 0.2f);
        moveToParams.Add("easetype", iTween.EaseType.linear);
        // DialogClosed is called on the dialog when the upward slide ends. The receiver is
        // expected to deactivate and reset it.
        moveToParams.Add("oncomplete", "DialogClosed");
        moveToParams.Add("oncompletetarget", dialog);
		
        iTween.MoveTo(dialog, moveToParams);

        dialogs.dialogsBackground.transform.localPosition = Vector3.zero;

        // The background is kept while a level is starting or while other dialogs remain open.
        if (this.OpenedDialogs == 0 && !GameController.Instance.startingLevel) {
            StartCoroutine(FadeOutBackground());
        }
    }
	
	public void CloseImmediately(GameObject dialog)
	{
		openedDialogs.Remove(dialog.name);
		// The single-argument overload requires a receiver, so a dialog without a DialogClosed
		// handler logs an error.
		dialog.BroadcastMessage("DialogClosed");

		if (this.OpenedDialogs == 0 && !GameController.Instance.startingLevel) {
			StartCoroutine(FadeOutBackground());
		}
	}
    
	// Homescreen
	
	public IEnumerator ShowMapStartDialogs() {

		// This coroutine acts 0.1 s after it is started.
		yield return new WaitForSeconds(0.1f);
		
		// A positive levelFinished marks a pending result. GetLevelDialog sets prelevel defaults,
		// and these are then overwritten. The result fields are cleared after Show so the result
		// is not shown again on the next visit.
		if (GameController.Instance.levelFinished > 0) {
			LevelDialog dialog = Instance.GetLevelDialog();
			
			dialog.levelID   = GameController.Instance.levelFinished;
			dialog.mode      = "finishlevel";
			
			dialog.stars	 = GameController.Instance.levelFinishedStars;
			dialog.points	 = GameController.Instance.levelFinishedPoints;
			dialog.status    = GameController.Instance.levelFinishedStatus;
			
			Instance.Show(dialog.gameObject);
			
			GameController.Instance.levelFinished = 0;
			GameController.Instance.levelFinishedStars = 0;
			GameController.Instance.levelFinishedPoints = 0;
			GameController.Instance.levelFinishedStatus = string.Empty;
		}
		
		if (GameController.Instance.dailyBonus != null) {
			if (GameController.Instance.dailyBonus.isBonus == true) {
				
				// The flag is cleared before the level check, so the bonus is used up even when
				// maxLevel is 1 or less.
				GameController.Instance.dailyBonus.isBonus = false;
				
				if (UserController.Instance.maxLevel > 1) {
					DailyBonusDialog dailyBonusDialog = Instance.GetDialog("DailyBonusDialog") as DailyBonusDialog;
					// Shown over the level result when that was shown just above, so the bonus is
					// not lost.
					Instance.Show(dailyBonusDialog.gameObject, true);
				}
			}
		}
	}
	
    /// <summary>
    /// These result screens are instantiated fresh at z -60 and are never added to openedDialogs,
    /// so they do not count as open dialogs.
    /// </summary>
    public void ShowFinishSuccess(int stars) {
        StartCoroutine(FadeInBackground());
		
		FinishSuccessManager finishDialog = Instantiate(dialogs.finishSuccess) as FinishSuccessManager;
        finishDialog.transform.parent = dialogs.transform;
        finishDialog.transform.localScale = Vector3.one;
        finishDialog.transform.localPosition = new Vector3(0, 0, -60);
        finishDialog.stars = stars;
    }
	
	public void ShowFinishLose(bool cleared, int stars) {
        StartCoroutine(FadeInBackground());
		
		GameOverManager finishDialog = Instantiate(dialogs.finishLose) as GameOverManager;
        finishDialog.transform.parent = dialogs.transform;
        finishDialog.transform.localScale = Vector3.one;
        finishDialog.transform.localPosition = new Vector3(0, 0, -60);
		
		// A zero-star result overrides the out-of-moves text. With cleared false and stars 0, the
		// key ends as "Dialogs.GameOver.NoStars".
		if (cleared == false)
        	finishDialog.description.key = "Dialogs.GameOver.OutOfMoves";
        if( stars < 1 )
        	finishDialog.description.key = "Dialogs.GameOver.NoStars";
    }
	
	
	// ------------------------------------------------- LOADER ----------------------------------
	public void ShowBackground() {
		// Does nothing when more than one dialog is open. Otherwise it fades the background to
		// full alpha 1 instead of the default 0.5.
		if (this.OpenedDialogs > 1) {
			return;
		}
        StartCoroutine(FadeInBackground(1.0f));
	}
	
	
	public void ShowLoader( string additionalInfo = "" ) {
		NGUITools.SetActive(dialogs.loader, true);
		LoaderManager lm = dialogs.loader.GetComponent<LoaderManager>();
		if (lm != null) {
			lm.additionalInfo = additionalInfo;
		} else {
			Debug.LogError("[DialogsController] [ShowLoader] Error. [LoaderManager] not found on [" + dialogs.loader.name + "]");
		}
	}
	
	public void HideFirstLoading() {
        if (dialogs && dialogs.firstLoader) {
            NGUITools.SetActive(dialogs.firstLoader, false);
        }
	}
	
    public void HideLoading() {
        if (dialogs && dialogs.loader) {
            NGUITools.SetActive(dialogs.loader, false);
        }
        // Fades the background even when there is no loader to hide.
        StartCoroutine(FadeOutBackground());
    }
	
    public void HideLoadingSmooth() {
        StartCoroutine(HideLoadingC());
    }
	
    public IEnumerator HideLoadingC() {
		if (dialogs && dialogs.loader) {
			UIPanel loaderBackground = dialogs.loader.GetComponent<UIPanel>();
			LoaderManager loaderManager = dialogs.loader.GetComponent<LoaderManager>();
			loaderManager.HideClock();
	        // Steps the alpha through 0.9, 0.8 … 0.2, which is eight steps of 0.05 s, or 0.4 s. It
	        // then hides the loader and restores alpha 1, so the next ShowLoader appears opaque.
	        for (int i=9; i>1; i--) {
	            loaderBackground.alpha = i/10f;
	            yield return new WaitForSeconds(0.05f);
	        }
	        loaderManager.ShowClock();
	        NGUITools.SetActive(dialogs.loader, false);
	        loaderBackground.alpha = 1;
		} else {
			Debug.LogWarning("[DialogsController] [HideLoading] this.dialogs OR this.dialogs.loader IS NULL");
		}
    }
	
	
    public void SaveLoader() {
        // Keeps the dialogs root alive across scene loads and destroys the listed anchors and
        // backgrounds under it.
        DontDestroyOnLoad(dialogs.root);
        Destroy(dialogs.anchorLeftBottom);
        Destroy(dialogs.anchorLeft);
        Destroy(dialogs.anchorTop);
        Destroy(dialogs.background);
        Destroy(dialogs.backgroundPanel);
    }
	
	
	// ------------------------------------------------- BACKGROUNDS ----------------------------------
    private IEnumerator FadeInBackground(float toAlpha = 0.5f) {
		// Adds 0.05 per frame until the alpha reaches toAlpha. From 0 to 0.5 this takes about ten
		// frames.
		dialogs.dialogsBackground.transform.localScale = new Vector3((GameController.Instance.screenWidth*2), (GameController.Instance.screenHeight*2), 1.0f);
		UISprite sprite = dialogs.dialogsBackground.GetComponent<UISprite>();
        NGUITools.SetActive(dialogs.dialogsBackground, true);
        while (sprite.alpha < toAlpha) {
            sprite.alpha += 0.05f
            ;
            yield return new WaitForEndOfFrame();
            // Reactivates the background if something turned it off mid-fade, such as the last
            // step of FadeOutBackground.
            if (dialogs.dialogsBackground.activeInHierarchy == false) {
                NGUITools.SetActive(dialogs.dialogsBackground, true);
            }
        }
        NGUITools.SetActive(dialogs.dialogsBackground, true);
    }
	
    private IEnumerator FadeOutBackground() {
		dialogs.dialogsBackground.transform.localScale = new Vector3((GameController.Instance.screenWidth*2), (GameController.Instance.screenHeight*2), 1.0f);
		UISprite sprite = dialogs.dialogsBackground.GetComponent<UISprite>();
        // Always subtracts at least once. From 0.5 the steps are 0.3, 0.1 and then -0.1, which is
        // three frames.
        do {
            sprite.alpha -= 0.2f;
            yield return new WaitForEndOfFrame();
        } while (sprite.alpha > 0);
		
        yield return new WaitForSeconds(0.5f);
		
        // After the 0.5 s wait, a newly opened dialog restores the half-dim and keeps the
        // background active.
        if (this.OpenedDialogs > 0) {
            sprite.alpha = 0.5f;
            yield break;
        }
		
		// A pending level result status, such as "fail" set by ExitDialog, also keeps the
		// background dimmed instead of hiding it.
		if (string.IsNullOrEmpty(GameController.Instance.levelFinishedStatus) == false)  {
			sprite.alpha = 0.5f;
			yield break;
		}
		NGUITools.SetActive(dialogs.dialogsBackground, false);
    }
	
	
	
	// ---------------------------------------- GET DIALOGS ---------------------------------
	public System.Object GetDialog(string name) {
		// Creates the dialog on first use. GetComponent(string) looks up a component by type name,
		// so the prefab name must also be the component's class name. The untyped result is cast
		// by callers.
		if (dialogsList.ContainsKey(name) == false){
			CreateDialog(name);
		}
		if (dialogsList.ContainsKey(name) == false) {
			Debug.LogWarning("[DialogsController] [GetDialog] Error. Dialog not found ["+name+"]");
			return null;
		}		
		
		GameObject dialogObject = dialogsList[name];
		
		if (dialogObject.GetComponent(name) == null) {
			Debug.LogError("[DialogsController] [GetDialog] ERROR. Component ["+name+"] not found on GameObject ["+dialogObject.name+"]");
			return null;
		}
		return dialogObject.GetComponent(name);
    }
	
	public LevelDialog GetLevelDialog() {
		string dialogName = "LevelDialog";
		
		// The phone layout is used only when no level result is pending and the screen is either
		// 1334 wide or under 720 high. For example, 1280×720 gets "LevelDialog" and 1334×750 gets
		// "LevelDialogPhone". Result screens always use "LevelDialog".
		if (Screen.width == 1334 && GameController.Instance.levelFinished == 0) {
			dialogName = "LevelDialogPhone";
		}
		
		if (Screen.height < 720 && GameController.Instance.levelFinished == 0) {
			dialogName = "LevelDialogPhone";
		}
		
		if (dialogsList.ContainsKey(dialogName) == false){
			CreateDialog(dialogName);
		}	
		
		GameObject levelDialog = dialogsList[dialogName];
		LevelDialog dialogScript = levelDialog.GetComponent<LevelDialog>();
		
		if( dialogName == "LevelDialogPhone" ) {
			dialogScript.isForPhone = true;
		}
		
		// Each call resets the cached instance to prelevel defaults. Callers that show results
		// overwrite these fields afterwards.
		dialogScript.levelID   = 0;
		dialogScript.mode      = "prelevel";
		dialogScript.status    = string.Empty;
		
		dialogScript.stars	   = 0;
		dialogScript.points	   = 0;
		
		return dialogScript;
	}
	
	/// <summary>
	/// Each typed getter below follows the same pattern: create on first request, then index the
	/// dictionary by the prefab name and return the component.
	/// </summary>
	public LevelOverDialog GetLevelOverDialog() {
		if (dialogsList.ContainsKey("LevelOverDialog") == false){
			CreateDialog("LevelOverDialog");
		}
		
		GameObject levelDialog = dialogsList["LevelOverDialog"];
		
    	return levelDialog.GetComponent<LevelOverDialog>();
	}
	
    public BuyExtraDialog GetBuyExtraDialog() {
        if (dialogsList.ContainsKey("BuyExtraDialog") == false) {
            CreateDialog("BuyExtraDialog");
        }
		
        GameObject dialog = dialogsList["BuyExtraDialog"];
		
    	return dialog.GetComponent<BuyExtraDialog>();
    }	
	
	/// <summary>
	/// This is a separate prefab instance from GetBuyExtraDialog's, carrying the same component
	/// type.
	/// </summary>
	public BuyExtraDialog GetBuyExtraLivesDialog() {
	    if (dialogsList.ContainsKey("BuyExtraLivesDialog") == false) {
	        CreateDialog("BuyExtraLivesDialog");
	    }
	
	    GameObject dialog = dialogsList["BuyExtraLivesDialog"];
	
		return dialog.GetComponent<BuyExtraDialog>();
	}

    public GiftsDialog GetGiftsDialog() {
        if (dialogsList.ContainsKey("GiftsDialog") == false) {
            CreateDialog("GiftsDialog");
        }

        GameObject dialog = dialogsList["GiftsDialog"];

        return dialog.GetComponent<GiftsDialog>();
    }
	
    public SettingsDialogNew GetSettingsDialog() {
        if (dialogsList.ContainsKey("SettingsDialogNew") == false) {
            CreateDialog("SettingsDialogNew");
        }

        GameObject dialog = dialogsList["SettingsDialogNew"];

        return dialog.GetComponent<SettingsDialogNew>();
    }

	
	
	
    public SimpleMessageDialog GetSimpleMessageDialog() {
        if (dialogsList.ContainsKey("SimpleMessageDialog") == false) {
            CreateDialog("SimpleMessageDialog");
        }

        GameObject dialog = dialogsList["SimpleMessageDialog"];

        return dialog.GetComponent<SimpleMessageDialog>();
    }
	
	public SelectFriendsDialog GetSelectFriendsDialog() {
	    if (dialogsList.ContainsKey("SelectFriendsDialog") == false) {
	        CreateDialog("SelectFriendsDialog");
	    }

	    GameObject dialog = dialogsList["SelectFriendsDialog"];

	    return dialog.GetComponent<SelectFriendsDialog>();
	}
}

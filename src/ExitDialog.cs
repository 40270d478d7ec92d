/*
 * A level dialog that pauses gameplay once it has finished opening. It then resumes the level or
 * ends it as a failure, depending on the action the player chose.
 */
using UnityEngine;

public class ExitDialog : DialogsParent {
    /// <summary>
    /// Pausing waits for the end of the opening slide, not the start of Show.
    /// </summary>
    public override void DialogOpened() {
        base.DialogOpened();
        GameLevelController.Instance.PauseByDialog(this, true);
    }
	
	public override void DoAction(string actionType = "") {
    	// Clicks are ignored while dialogClickAllowed is false. Otherwise the level is unpaused
    	// before any action, even an unrecognised one.
    	if (dialogClickAllowed == false) {
    		Debug.Log("[Dialog] click NOT allowed");
    		return;
    	}
		
    	GameLevelController.Instance.PauseByDialog(this, false);
		
		if( actionType == "exit")  {
			ExitLevel();
		} else if( actionType == "resume") {
			ResumeLevel();
		}  else {
			Debug.LogWarning("[ExitDialog] [DoAction] actionType NOT allowed. actionType = "+actionType);
		}
	}

    private void ResumeLevel() {
        GameLevelController.Instance.PauseByDialog(this, false);
        DialogsController.Instance.Close(this.gameObject);
    }

    private void ExitLevel() {
        GameLevelController.Instance.PauseByDialog(this, false);
        // The status is set before FinishLevel runs. A non-empty status also makes
        // FadeOutBackground keep the background dimmed.
        GameController.Instance.levelFinishedStatus = "fail";
        GameLevelController.Instance.FinishLevel(false);
        DialogsController.Instance.Close(this.gameObject);
    }
}

/*
 * Generic message box whose title and text are localization keys that the caller sets before
 * showing it. In the level scene it pauses the game while open. When it closes, the game resumes
 * only if no other dialog is still open.
 */
using UnityEngine;
using System.Collections;

public class SimpleMessageDialog : DialogsParent
{	
	public UILocalize titleLoc;
	public UILocalize descriptionLoc;
	
	[HideInInspector]
	public string title;
	[HideInInspector]
	public string message;
	[HideInInspector]
	public string messageDetails;

	// Use this for initialization
	public override void InitDialog () 
	{	
		base.InitDialog();
					
		titleLoc.key = title;
		descriptionLoc.key = message;
		// messageDetails is added after the localized message.
		descriptionLoc.postFixValue = messageDetails;
		titleLoc.Localize();
		descriptionLoc.Localize();
	}
	
	public override void DialogOpened()
	{
		base.DialogOpened();
		
		if(GameController.Instance.sceneName == "level")
		{
			// paused is set at once, while the PauseByDialog call waits for the end of the frame.
			GameLevelController.Instance.paused = true;	
			StartCoroutine(PauseInMoment());
		}
	}
	
	IEnumerator PauseInMoment(bool status = true)
	{
		yield return new WaitForEndOfFrame();
		
		GameLevelController.Instance.PauseByDialog(this, status);
	}
	
	protected override void ResetDialog()
    {
		if(GameController.Instance.sceneName == "level")
		{
			if(DialogsController.Instance.OpenedDialogs == 0)
			{
				GameLevelController.Instance.PauseByDialog(this, false);
				GameLevelController.Instance.paused = false;
			}
			else
			{
				GameLevelController.Instance.PauseByDialog(this, true);
			}
		}
	}
	
	public override void DoAction(string actionType = "")
	{
		// Clicks that arrive while dialogClickAllowed is false are ignored and the dialog stays
		// open.
		if(dialogClickAllowed == false)
		{
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		
		if(GameController.Instance.sceneName == "level")
		{
			GameLevelController.Instance.PauseByDialog(this, false);
		}
				
		DialogsController.Instance.Close(this.gameObject);
	}
}

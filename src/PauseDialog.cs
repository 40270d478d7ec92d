/*
 * Pauses the level while shown. InitDialog sets the paused flag, DialogOpened also pauses through
 * PauseByDialog, and any allowed action undoes both and closes the dialog.
 */
using UnityEngine;

public class PauseDialog : DialogsParent {
	
	
	public override void InitDialog () 
	{
		base.InitDialog();
		
		GameLevelController.Instance.paused = true;
	}
	
	public override void DialogOpened () 
	{
		base.DialogOpened();
		GameLevelController.Instance.PauseByDialog(this, true);
	}
	
	
	protected override void ResetDialog () 
	{
	}
	
	
	public override void DoAction(string actionType = "")
	{
		if ( !dialogClickAllowed )
		{
			Debug.Log("[Dialog] click NOT allowed"); return;
		}
		
		GameLevelController.Instance.PauseByDialog(this, false);
		GameLevelController.Instance.paused = false;

		DialogsController.Instance.Close(gameObject);
	}
}

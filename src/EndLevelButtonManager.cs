/*
 * Opens the exit dialog on click only when the level is inited, not paused by a dialog, no dialog
 * is open and animals remain on the field.
 */
using UnityEngine;

public class EndLevelButtonManager : MonoBehaviour
{			
	void OnClick()
	{
		if (!GameLevelController.Instance.pausedByDialog && DialogsController.Instance.OpenedDialogs < 1 && GameLevelController.Instance.inited && 
		CubesController.Instance.animalsOnField > 0)
		{
			//do not issue dialog if game is not started
			
			ExitDialog dialog = DialogsController.Instance.GetDialog("ExitDialog") as ExitDialog;
			DialogsController.Instance.Show(dialog.gameObject, false);		
		}			
	}
}

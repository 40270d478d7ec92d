/*
 * Closes the assigned dialog unless its DialogsParent disallows clicks. In the level scene,
 * GameLevelController.PauseByDialog is called with false first. Closing either level dialog clone
 * also clears startingLevel.
 */
using UnityEngine;

public class CloseDialogButtonManager : MonoBehaviour
{			
	public GameObject dialog;
	void Awake()
	{
		if (dialog == null)
			Debug.LogError("CloseDialogButtonManager NOT inited");
	}
	
	void OnClick()
	{
		DialogsParent thisDialog 	= dialog.GetComponent<DialogsParent>();
		if (thisDialog == null)
		{
			// A missing DialogsParent is only logged; the dialog is still closed below.
			Debug.LogError("[Dialog] cannot get DialogsParent");
		}
		
		if (thisDialog != null && !thisDialog.dialogClickAllowed) 
		{
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		
		if (thisDialog != null && GameController.Instance.sceneName == "level")
		{
			GameLevelController.Instance.PauseByDialog(thisDialog, false);
		}
		
		// Matches the instantiated names of both level dialog prefabs, so renaming a prefab skips
		// this reset.
		if (dialog.name == "LevelDialog(Clone)" || dialog.name == "LevelDialogPhone(Clone)")
		{
			GameController.Instance.startingLevel = false;
		}
		
		DialogsController.Instance.Close(dialog);			
	}
	
}

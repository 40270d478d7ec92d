/*
 * A Facebook login button. It registers with GameController in Start, waits two frames, then hides
 * itself if the user is already on Facebook; DisableButton hides it too. A click opens
 * FBloginDialog unless a dialog is already open.
 */
using System.Collections;
using UnityEngine;

public class FacebookButtonManager : MonoBehaviour
{
	
	public void DisableButton()
	{
		NGUITools.SetActive(gameObject, false);
	}
	
	void Start()
	{
		GameController.Instance.facebookButton = this;
		StartCoroutine(InitDelay());
	}
	
	IEnumerator InitDelay()
	{
		// isFB is read only after two frames, so a value set shortly after Start is still seen.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
	    if (UserController.Instance.isFB)
	    {
	        NGUITools.SetActive(gameObject, false);
	    }
	}
	
	void OnClick()
	{
		if (DialogsController.Instance.OpenedDialogs > 0) {return;}
		
		FBloginDialog dialog = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
		DialogsController.Instance.Show(dialog.gameObject, false);
		
	}
}

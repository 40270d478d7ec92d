/*
 * A close button for a settings dialog. It registers on GameController in Awake and starts hidden
 * and unclickable. Show makes it visible for a given dialog, and a click hides it again by reusing
 * Start before closing that dialog.
 */
using UnityEngine;

public class CloseSettingsDialogButtonManager : MonoBehaviour
{
	public UISprite			button;
	public BoxCollider 		collider;
	
	[HideInInspector]
	public GameObject		dialog;
	
	void Awake()
	{
		GameController.Instance.settingsDialogClose = this; //!WARNING
	}
	
	void Start()
	{
		button.enabled 			= false;
		collider.enabled 		= false;
	}
	
	public void Show(GameObject sdialog)
	{
		dialog = sdialog;
		
		button.enabled 			= true;
		collider.enabled 		= true;
	}
	
	void OnClick()
	{
		if (dialog == null)
		{
			return;
		}
		
		// Calling Start again only hides the sprite and disables the collider.
		Start();
		DialogsController.Instance.Close(dialog);			
	}
	
}

using UnityEngine;

/// <summary>
/// Base of the dialogs DialogsController shows. Show sends InitPosition and InitDialog, its open
/// tween ends in DialogOpened, and the close tween (or CloseImmediately) ends in DialogClosed,
/// which hides the dialog, puts it back where InitPosition found it and resets it. Clicks are
/// refused from Show until the dialog has opened.
/// </summary>
public class DialogsParent : MonoBehaviour {
	
	[HideInInspector]
	public bool dialogClickAllowed = false;
	
	private Vector3 defaultLocalPosition;
	private bool sizeInited = false;
	
	public virtual void InitPosition() {
		// Sent by Show before the dialog is moved off screen, so this is its resting position.
		defaultLocalPosition = transform.localPosition;
		dialogClickAllowed = false;
	}
	
	public virtual void InitDialog() {
		// Screen fitting multiplies sizes in place, so it runs on the first opening only.
		if (!sizeInited) {
			sizeInited = true;
			DialogsController.Instance.InitDialogToScreen(gameObject);
			InitSpecialElements();
		}
	}
	
	public virtual void DialogOpened() {
		dialogClickAllowed = true;
	}
	
	/// <summary>
	/// Dialogs without actions of their own just close.
	/// </summary>
	public virtual void DoAction(string actionType = "") {
		if (!dialogClickAllowed) {
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		DialogsController.Instance.Close(gameObject);
	}
	
	/// <summary>
	/// Sizes the parts the screen fitting in InitDialogToScreen does not cover; runs once, right
	/// after it.
	/// </summary>
	protected virtual void InitSpecialElements() {
	}
	
	protected virtual void ResetDialog() {
	}
	
	private void DialogClosed() {
		dialogClickAllowed = false;
		NGUITools.SetActive(gameObject, false);
		transform.localPosition = defaultLocalPosition;
		ResetDialog();
	}
}

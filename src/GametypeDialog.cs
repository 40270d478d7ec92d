/*
 * Hides the first loader's loading capsule while this dialog is shown and shows it again on reset.
 * Once the dialog is open, it is moved to z -90.
 */
using UnityEngine;

public class GametypeDialog : DialogsParent {
	public override void InitDialog() {
		base.InitDialog();
		if (GameController.Instance.firstLoader != null) {
			NGUITools.SetActive(GameController.Instance.firstLoader.loadingCapsule.gameObject, false);
		}
	}
	
	public override void DialogOpened() {
		base.DialogOpened();
		
		Vector3 lpos = this.gameObject.transform.localPosition;
		lpos.z = -90f; 
		this.gameObject.transform.localPosition = lpos;
	}
	
	protected override void ResetDialog() {
		if (GameController.Instance.firstLoader != null) {
			NGUITools.SetActive(GameController.Instance.firstLoader.loadingCapsule.gameObject, true);
		}
	}
}

/*
 * Click handler that, for a Facebook user, opens the friend selection dialog with every friend
 * preselected and no gift; anyone else gets the Facebook login dialog instead.
 */
using UnityEngine;

public class InviteAllInLevelManager : MonoBehaviour {

	public LevelDialog levelDialog;
		
	void OnClick() {
		if ( UserController.Instance.isFB ) {
			SelectFriendsDialog sfd = DialogsController.Instance.GetSelectFriendsDialog();
			sfd.forGift = string.Empty;
			sfd.autoselectAll = true;
			DialogsController.Instance.Show(sfd.gameObject, true);
		} else {
			FBloginDialog fbLogin = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
			DialogsController.Instance.Show(fbLogin.gameObject, true);
		}
	}
}

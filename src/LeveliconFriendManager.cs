/*
 * Shows a friend's avatar on a level icon. Start positions and scales the icon by the dialog
 * multiplier, then asks the Friend data for its picture, with OnPlayerInitialized as the callback,
 * and stores the friend's id on the button. When the callback runs it swaps in the loaded texture
 * with an unlit transparent shader, unregisters itself, and sets the avatar scale again one frame
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeveliconFriendManager : MonoBehaviour {

	public UITexture avatar;
	
	public Material defMaterial;
	public FriendIconButtonManager button;
	
	[HideInInspector]
	public Friend friendData;
	[HideInInspector]
	public bool friendAlone;
	
	private Vector3 avatarSize;
	private Vector3 basePosition;
	
	private EventHandlerFriend avatarCallback;
	
	void Start() {
		// A lone icon keeps its own x and y; otherwise it is centred and moved down by 15 units
		// times the multiplier.
		if (friendAlone) {
			basePosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -1f);
		} else {
			basePosition = new Vector3(0,-15f * GameController.Instance.dialogsMulty,-3f);
		}
		
		// Пропорции
		DialogsController.Instance.InitDialogToScreen(gameObject);
	
		avatarSize = new Vector3(18.5f, 18.5f, 1f);
		avatarSize *= GameController.Instance.dialogsMulty;
		
		NGUITools.SetActive(avatar.gameObject, true);
		avatar.transform.localScale = avatarSize;
		avatar.transform.localPosition += new Vector3(1f, 0, 0) * GameController.Instance.dialogsMulty;

		if (friendData == null) {
			Debug.LogError("[LeveliconFriendManager] [Start] this.friendData IS NULL");
			return;
		}
		
		avatar.material = defMaterial;

		// The delegate is created once so the same instance can be passed to RemoveListener later.
		if (avatarCallback == null) {
			avatarCallback = new EventHandlerFriend (OnPlayerInitialized);
		}
		friendData.GetFriendsTexture(avatarCallback);
		friendData.Refresh();
		
		transform.localPosition = basePosition;
		if (friendData != null) {
			button.fid = friendData.fid;
		}
		
		// The button is hidden on the player's own icon.
		if (friendData.fid == UserController.Instance.fbID) {
			NGUITools.SetActive(button.gameObject, false);
		}
	}
	
	void OnPlayerInitialized(Friend fr) {
		if (avatar) {
			avatar.material = null;
			avatar.mainTexture = fr.GetFriendsTexture(PicSize.Normal);
			avatar.shader = Shader.Find("Unlit/Transparent Colored");
			if (avatar.shader == null) {
				Debug.LogError("[LeveliconFriendManager] [OnPlayerInitialized] SHADER NOT FOUND");
			}
			
			// с первого раза размер углом косит
			StartCoroutine(ReinitAvatarSize());
		}
		if (avatarCallback != null) {
			friendData.RemoveListener(avatarCallback);
		}
	}
	
	IEnumerator ReinitAvatarSize() {
		yield return new WaitForEndOfFrame();
		avatar.transform.localScale = avatarSize;
	}
}

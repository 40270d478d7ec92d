/*
 * Fills a friend row that has a checkbox. Start places the dialog and sizes the avatar to 27 units
 * square times dialogsMulty. Init, once friendData is set, shows the first name and the
 * friendTexture placeholder, then asks for the friend's picture, which OnPlayerInitialized swaps
 * in before removing its listener.
 */
using UnityEngine;

public class FriendBoxManager : MonoBehaviour {
	
	public UILabel		name;
	public UITexture 	avatar;
	public Material 	defMaterial;
	public UICheckbox 	checkbox;
	
	public Texture		friendTexture;
	
	[HideInInspector]
	public Friend 	friendData;
	
	private Vector3		avatarSize;
	private EventHandlerFriend avatarCallback;
	
	// Use this for initialization
	void Start () {
		
		DialogsController.Instance.InitDialogToScreen (gameObject);
	
		avatarSize = new Vector3 (27, 27, 1);
		avatarSize *= GameController.Instance.dialogsMulty;
	
		NGUITools.SetActive (avatar.gameObject, true);
		avatar.transform.localScale = avatarSize;
		avatar.transform.localPosition += new Vector3 (0, 1.5f, 0) * GameController.Instance.dialogsMulty;
		
	}
	
	public void Init () {
		
		// The first name goes through Common.StringMaxLength with a limit of 8 and an empty
		// suffix.
		name.text = Common.StringMaxLength (friendData.firstName, 8, string.Empty);
		avatar.material = null;
		avatar.mainTexture = friendTexture;
		avatar.shader = Shader.Find ("Unlit/Transparent Colored");
		
		if (avatarCallback == null) {
			avatarCallback = new EventHandlerFriend (OnPlayerInitialized);
		}
		friendData.GetFriendsTexture (avatarCallback);
		friendData.Refresh();
		
	}
	
	void OnPlayerInitialized(Friend fr){
		if(avatar) {
			avatar.mainTexture = fr.GetFriendsTexture (PicSize.Normal);
		}
		
		if (avatarCallback != null) {
			friendData.RemoveListener (avatarCallback);
		}
	}
}

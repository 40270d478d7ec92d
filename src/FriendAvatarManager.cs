/*
 * Shows a friend's avatar beside the friend bonus value. Start sizes the avatar. Init needs
 * friendData to be set; it asks for the friend's picture and refreshes the friend, after which
 * OnPlayerInitialized shows the picture and removes its own listener.
 */
using UnityEngine;

public class FriendAvatarManager : MonoBehaviour {
	
	public UILabel		value;
	public UITexture 	avatar;
	
	[HideInInspector]
	public Friend 	friendData;
	
	public Vector3		avatarSize;
	
	private EventHandlerFriend avatarCallback;
	
	// Use this for initialization
	void Start () {
		
		avatarSize = new Vector3 (27, 27, 1);
		avatarSize *= GameController.Instance.dialogsMulty;
		avatar.transform.localScale = avatarSize;
		avatar.transform.localPosition += new Vector3 (0, 1, 0) * GameController.Instance.dialogsMulty;
		value.text = Config.dailyBonus_friendBonus.ToString ();
		
	}
	
	public void Init () {
		
		// Creating the delegate only once lets OnPlayerInitialized remove the same delegate that
		// was passed in.
		if (avatarCallback == null) {
			avatarCallback = new EventHandlerFriend (OnPlayerInitialized);
		}
		friendData.GetFriendsTexture(avatarCallback);
		friendData.Refresh();
		
	}
	
	void OnPlayerInitialized(Friend fr){
		if(avatar) {
			avatar.material = null;
			avatar.mainTexture = fr.GetFriendsTexture (PicSize.Normal);
		}
		
		if (avatarCallback != null) {
			friendData.RemoveListener (avatarCallback);
		}
	}
}

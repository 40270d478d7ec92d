/*
 * Clicking hides the sprite and sends one life as a gift to the user whose id is fid.
 */
using UnityEngine;

public class FriendIconButtonManager : MonoBehaviour {
	
	public UISprite 	sprite;
	
	[HideInInspector]
	public string 		fid;

	void OnClick() {
		
		NGUITools.SetActive (sprite.gameObject, false);
		FacebookController.Instance.SendGiftToUser (fid, "life", 1);
	}
}

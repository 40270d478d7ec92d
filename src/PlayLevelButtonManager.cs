/*
 * Play button for the level dialog: a click forwards to PlayButtonClicked, and Disable dims it to
 * 30% alpha and turns off its collider until Enable is called.
 */
using UnityEngine;

public class PlayLevelButtonManager : MonoBehaviour {
	public LevelDialog levelDialog;
	
	public UISprite background;
	public UILabel title;
	
	public BoxCollider collider;
	
	public void Enable() {
		title.alpha = 1;
		background.alpha = 1f;
		collider.enabled = true;
	}
	
	public void Disable() {
		title.alpha = 0.3f;
		background.alpha = 0.3f;
		collider.enabled = false;
	}
	
	void OnClick() {
		levelDialog.PlayButtonClicked();
	}
}

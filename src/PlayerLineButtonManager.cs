/*
 * Action button on a player row. SetType chooses an icon for "invite", "life" or "topstars" and
 * enables the panel one second later; any other type hides the button and disables the panel. When
 * the row's dialog allows clicks, a click hides the icon and passes the stored type to the
 * player's DoAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerLineButtonManager : MonoBehaviour {

	public Player player;
	public UISprite sprite;
	
	public UIPanel panel;

	private string type;
	
	public void SetType(string type) {
		NGUITools.SetActive(sprite.gameObject, true);
		
		this.type = type;
		sprite.enabled = true;
		
		gameObject.GetComponent<BoxCollider>().enabled = true;
		
		if (this.type == "invite") {
			sprite.spriteName = "top_friends_add";
			sprite.enabled = true;

			if (panel != null && this.gameObject != null) {
				StartCoroutine(PanelEnableDelay());
			}
		} else if (this.type == "life") {
			sprite.spriteName = "top_friends_life";
			sprite.enabled = true;
			
			if (panel != null && this.gameObject != null) {
				StartCoroutine(PanelEnableDelay());
			}
		} else if (this.type == "topstars") {
			sprite.spriteName = "top_friends_stars";
			sprite.enabled = true;
			
			if (panel != null && this.gameObject != null) {
				StartCoroutine(PanelEnableDelay());
			}
		} else {
			// An unrecognised type, null included, deactivates the whole button.
			NGUITools.SetActive(this.gameObject, false);
			
			if (panel != null) { 
				panel.enabled = false;
			}
		}
	}
	
	private IEnumerator PanelEnableDelay() {
		yield return new WaitForSeconds(1);
		if (panel != null) {
			panel.enabled = true;	
		}
	}
	
	void OnClick() {
		if (player.dialog.playerClickable) {
			NGUITools.SetActive(sprite.gameObject, false);
			player.DoAction(type);
		}
	}
}

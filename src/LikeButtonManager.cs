/*
 * Button that opens the game's Facebook page in the browser on click; DisableButton hides it, and
 * Start runs a coroutine that only waits two frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LikeButtonManager : MonoBehaviour {

	public void DisableButton() {
		NGUITools.SetActive(gameObject, false);
	}
	
	void Start() {
		StartCoroutine(InitDelay());
	}
	
	IEnumerator InitDelay() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
	}
	
	void OnClick () {
		Application.OpenURL("https://www.facebook.com/" + Config.FACEBOOK_PAGE_ID);
	}
}

/*
 * Button that loads the "Promo" scene on click and destroys its parent object; DisableButton hides
 * it, and Start only waits two frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoreGamesButtonManager : MonoBehaviour {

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
	
	void OnClick() {
		GameController.Instance.LoadLevel("Promo", 0.2f, true);
		Destroy(transform.parent.gameObject);
	}
}

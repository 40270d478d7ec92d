/*
 * Button that opens the privacy policy page in the browser on click; DisableButton hides it.
 */
using UnityEngine;
public class PrivacyButtonManager : MonoBehaviour {

	public UILabel label;
// Use this for initialization
	void Start () {
		
	}
	public void DisableButton() {
		NGUITools.SetActive(gameObject, false);
	}
	
	void OnClick () {
		Application.OpenURL("https://cdn.example/privacy/privacy.html");		
	}
}

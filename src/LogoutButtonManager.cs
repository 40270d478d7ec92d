/*
 * Button whose label reads "Facebook Login" when the user name is "Guest" and "Facebook Logout"
 * otherwise; a click only logs the current name, and DisableButton hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogoutButtonManager : MonoBehaviour {
public UILabel label;
public GameObject go_settingsPanel;

	public void DisableButton() {
		NGUITools.SetActive(gameObject, false);
	}
	
	void Start() {
		StartCoroutine(InitDelay());
		if (UserController.Instance.fbNAME=="Guest")	{
		label.text="Facebook Login";
		}else	{
		label.text="Facebook Logout";		
		}
	}
	
	IEnumerator InitDelay() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
	}
	
	void OnClick () {
	 Debug.Log("LogoutButtonManager:: "+ "fbNAME="+UserController.Instance.fbNAME);
	}
}

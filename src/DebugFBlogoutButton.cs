/*
 * Clears the saved isFB flag in PlayerPrefs and the in-memory fbID; UserController.isFB is left as
 * is.
 */
using UnityEngine;

public class DebugFBlogoutButton : MonoBehaviour
{			
	void OnClick()
	{
		Debug.Log("[DebugFBlogoutButton] DO LOGOUT"); 
		PlayerPrefs.SetInt("isFB", 0);
		UserController.Instance.fbID = string.Empty;
	}
}

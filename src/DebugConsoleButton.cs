/*
 * Toggles the Console component on the MapScene object; turning it on also logs the device, mobile
 * user and Facebook IDs. Nothing happens when no MapScene object exists.
 */
using System;
using UnityEngine;

public class DebugConsoleButton : MonoBehaviour
{			
	void OnClick()
	{			
		GameObject go = GameObject.Find("MapScene");
		
		if (go != null)
		{
			if (go.GetComponent<Console>().enabled)
			{
				go.GetComponent<Console>().enabled = false;
			}
			else
			{
				go.GetComponent<Console>().enabled = true;
		
				Debug.Log("your device ID is [" + UserController.Instance.deviceID + "]");
				Debug.Log("your mobile [userId] is [" + UserController.Instance.mobileID + "]");
				Debug.Log("your FACEBOOK ID is [" + UserController.Instance.fbID+ "]");
			}
		}
	}
}

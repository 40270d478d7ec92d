/*
 * Opens the Android email composer through Prime31's Etcetera plugin, addressed to
 * Config.SUPPORT_EMAIL. The text names the Facebook user when known, plus the OS and device model.
 */
using UnityEngine;


public class ContactUsButtonManager: MonoBehaviour
{			
	void OnClick()
	{
		string bodyText = "Mobile App feedback from ";
		
		if (!string.IsNullOrEmpty(UserController.Instance.fbID))
		{
			bodyText += UserController.Instance.fbNAME + " (" + UserController.Instance.fbID + ") ";
		}
		
		bodyText += "[" + SystemInfo.operatingSystem + ", " + SystemInfo.deviceModel + "]";
		Prime31.EtceteraAndroid.showEmailComposer(Config.SUPPORT_EMAIL, bodyText, string.Empty, false);	
	}
}

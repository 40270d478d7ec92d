/*
 * Button that, when clicked, opens the platform review prompt through the Etcetera Android plugin
 * with a fixed title and message. DisableButton hides it through NGUI.
 */
using System.Collections;
using UnityEngine;

public class RateButtonManager : MonoBehaviour {

    public void DisableButton()
    {
        // Deactivates the whole GameObject, so the button gets no more clicks until something
        // reactivates it.
        NGUITools.SetActive(gameObject, false);
    }

    void Start () {
	    StartCoroutine(InitDelay());
	}

    IEnumerator InitDelay() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
    }
	
    void OnClick() {
        string title = "Do you like Safari Escape?";
        string message = "If you enjoy our mobile game, please rate it and help us make it better!";
        Prime31.EtceteraAndroid.askForReviewNow(title, message, false);
    }
}

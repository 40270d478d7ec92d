/*
 * A language flag in the settings dialog. Init scales the flag and localizes its title, and
 * InitColor highlights the current language. A click switches the language and reloads the game
 * from the "Start" scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlagManager : MonoBehaviour {
    public UITexture texture;
    public UILocalize title;
    public string language = "";
	
	private SettingsDialogNew dialog;
	
	
	public void Init(SettingsDialogNew sdialog) {
		this.dialog = sdialog;
		
		float multi = GameController.Instance.dialogsMulty;
		// Multiplies the current scale, so each call compounds. For example, at dialogsMulty 2 the
		// scale is multiplied by 0.42.
		texture.transform.localScale *= (0.21f*multi);
		title.key = "Dialogs.Settings.Language."+this.language;
		title.Localize();
	}
	
	public void InitColor() {
		UILabel lbl = title.gameObject.GetComponent<UILabel>();
		// The current language is shown in white and every other language in yellow.
		if (Localization.instance.currentLanguage == this.language) {
			lbl.color = Color.white;
		} else {
			lbl.color = Color.yellow;
		}
	}
	
	
    private void OnClick() {
		string key = string.Empty;
		// Reverse lookup in the languages map: the first key whose value equals this flag's
		// language is used.
		foreach(KeyValuePair<string, string> p in GameController.Instance.languages) {
			if (p.Value == this.language) {
				key = p.Key;
				break;
			}
		}
		if (string.IsNullOrEmpty(key)) {
			Debug.LogError("[FlagManager] Cannot find languge by this.language ["+this.language+"]");
			return;
		}
		
        // Clicking the language already in use does nothing. A change saves the key, clears the
        // level result, marks the controller uninitialised and destroys "Controllers" before
        // reloading "Start".
        if (Localization.instance.currentLanguage != this.language) {
            GameController.Instance.localeLang    = key;
            Localization.instance.currentLanguage = this.language;
			
			PlayerPrefs.SetString("language", GameController.Instance.localeLang);
			// Restart scene
			GameController.Instance.levelFinishedStatus = string.Empty;
			GameController.Instance.controllerInited = false;
			
			GameObject obj = GameObject.Find("Controllers");
			if (obj != null) {
				Destroy(obj);
			}
			
			Application.LoadLevel("Start");
        }
    }
}

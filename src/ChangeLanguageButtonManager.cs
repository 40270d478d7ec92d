/*
 * Steps the game language by direction through GameController.Instance.languages, wrapping at both
 * ends. It then saves the language key to PlayerPrefs under "language" and relocalises the label.
 */
using System;
using UnityEngine;

public class ChangeLanguageButtonManager : MonoBehaviour
{
	public int 	direction = 0;
	public UILocalize languageName;
	
	void Start()
	{
	    SetCurrentLanguageName();
	}
	
	void OnClick()
	{
	    // id ends as the 1-based position of the current language. If localeLang is not a key, the
	    // loop runs out with id equal to Count, and id stays 0 only when the list is empty.
	    int id = 0;
	    foreach (var el in GameController.Instance.languages)
	    {
	        id++;
			if (el.Key == GameController.Instance.localeLang)
			{
				break;
			}
	    }
		
		if (id == 0)
		{
			  Debug.LogError("[ChangeLanguageButtonManager] Language not found at all!");
			return;
		}
	
	    // Example with 3 languages: from position 1 with direction -1, id becomes 0 and wraps to
	    // 3; from 3 with +1 it becomes 4 and wraps to 1.
	    id += direction;
	
	    if (id == 0)
	    {
	        id = GameController.Instance.languages.Count;
	    }
	    else if (id > GameController.Instance.languages.Count)
	    {
	        id = 1; 
	    }
	
	    int current = 0;
	    foreach (var el in GameController.Instance.languages)
	    {
	        current++;
	        if (current == id)
	        {
	            GameController.Instance.localeLang 		= el.Key;
	            Localization.instance.currentLanguage 	= el.Value;
	            PlayerPrefs.SetString("language", GameController.Instance.localeLang);
	
	            SetCurrentLanguageName();
	            break;
	        }
	    }
	}
	
	void SetCurrentLanguageName()
	{
	    // The key is built from the language value, not the dictionary key.
	    languageName.key = "Dialogs.Settings.Language." + Localization.instance.currentLanguage;
	    languageName.Localize();
	}
}

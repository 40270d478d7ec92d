/*
 * Toggle for either sound or music, chosen by type being "sound" or "music". Start loads the
 * stored 0/1 flag from PlayerPrefs, saving 1 when none exists. A click flips that flag and saves
 * it. Both paths copy the flag into GameController, then UpdateSprite tints the icon white for on
 * and grey for off. For music, UpdateSprite also plays or pauses the current track, so this runs
 * at startup as well as on each click.
 */
using UnityEngine;

public class SoundAndMusicButtonsManager : MonoBehaviour {

	public UISprite sprite;
	public string type;
	
	void Start () {
	    
		// Any other type value skips both branches here and in OnClick and UpdateSprite, so the
		// button then does nothing.
		if (type == "sound")
		{
            if (PlayerPrefs.HasKey("sound"))
            {
                GameController.Instance.sound = PlayerPrefs.GetInt("sound");
            }
            else
            {
                PlayerPrefs.SetInt("sound", 1);
                GameController.Instance.sound = PlayerPrefs.GetInt("sound");
            }
		}

        if (type == "music")
        {
            if (PlayerPrefs.HasKey("music"))
            {
                GameController.Instance.music = PlayerPrefs.GetInt("music");
            }
            else
            {
                PlayerPrefs.SetInt("music", 1);
                GameController.Instance.music = PlayerPrefs.GetInt("music");
            }
        }
		
		UpdateSprite();
	}
    
	void OnClick ()
	{
        if (type == "sound")
        {
            int s = PlayerPrefs.GetInt("sound");
            // Any stored value other than 1 becomes 1, so a missing key (read as 0) switches the
            // setting on.
            if (s == 1)
            {
                s = 0;
            }
            else
            {
                s = 1;
            }
            PlayerPrefs.SetInt("sound", s);
            GameController.Instance.sound = PlayerPrefs.GetInt("sound");
        }

        if (type == "music")
        {
            int m = PlayerPrefs.GetInt("music");
            if (m == 1)
            {
                m = 0;
            }
            else
            {
                m = 1;
            }
            PlayerPrefs.SetInt("music", m);
            GameController.Instance.music = PlayerPrefs.GetInt("music");
        }
		
		UpdateSprite();
	}
	
	void UpdateSprite ()
	{
	    if (type == "sound")
	    {
	        if (GameController.Instance.sound == 1)
	        {
                sprite.color = Color.white;
	        }
	        else
	        {
                sprite.color = Color.grey;
	        }
	    }

        if (type == "music")
        {
            if (GameController.Instance.music == 1)
            {
                sprite.color = Color.white;
                // This runs on every Start and click, so the track is resumed whenever music is
                // on.
                GameController.Instance.currentMusic.Play();
            }
            else
            {
                sprite.color = Color.grey;
                GameController.Instance.currentMusic.Pause();
            }
        }
	}
}

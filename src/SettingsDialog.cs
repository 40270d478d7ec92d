/*
 * Settings panel that shows the player's name and two volume sliders, applying and storing each
 * value on every change. InitDialog records the language, and ResetDialog compares it with the
 * current one. If it changed, ResetDialog clears controller state, destroys the "Controllers"
 * object and loads the "Start" scene.
 */
using UnityEngine;

public class SettingsDialog : DialogsParent 
{
	public UIScrollBar scrollBarMusic;
	public UIScrollBar scrollBarSound;
    public UILabel username;
	public UILabel musicVol;
	public UILabel soundVol;
    
    private string startLanguage;
	
	// Use this for initialization
	public override void InitDialog () 
	{	
		base.InitDialog();
		
		username.text = UserController.Instance.fbNAME;
        
        startLanguage = PlayerPrefs.GetString("language");
	}
	
	public override void DoAction(string actionType = "")
	{
        // Any action just closes the dialog; the volumes are already saved while the sliders move.
        DialogsController.Instance.Close(this.gameObject);
	}
	
	protected override void InitSpecialElements()
	{
		float multy = GameController.Instance.dialogsMulty;
		
		scrollBarMusic.scrollValue = GameController.Instance.musicVol;
		scrollBarSound.scrollValue = GameController.Instance.soundVol;
		
		scrollBarMusic.onChange += OnMusicScrollBarChange;
		scrollBarSound.onChange += OnSoundScrollBarChange;
		
		// e.g. a volume of 0.456 becomes 45.6, which rounds to "46%".
		musicVol.text = Mathf.RoundToInt(GameController.Instance.musicVol * 100).ToString() + "%";
		soundVol.text = Mathf.RoundToInt(GameController.Instance.soundVol * 100).ToString() + "%";
	}
	
	private void OnMusicScrollBarChange(UIScrollBar sb)
	{	
		GameController.Instance.musicVol = scrollBarMusic.scrollValue;
		PlayerPrefs.SetFloat("musicVol", GameController.Instance.musicVol);
		musicVol.text = Mathf.RoundToInt(GameController.Instance.musicVol * 100) + "%";
		
		// Applied to the playing music source at once, so the change is heard while dragging.
		GameController.Instance.currentMusic.musicSource.volume = GameController.Instance.musicVol;
	}
	
	private void OnSoundScrollBarChange(UIScrollBar sb)
	{	
		GameController.Instance.soundVol = scrollBarSound.scrollValue;
		PlayerPrefs.SetFloat("soundVol", GameController.Instance.soundVol);
		soundVol.text = Mathf.RoundToInt(GameController.Instance.soundVol * 100)  + "%";
		
		// Plays a UI effect so the new sound volume can be heard.
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
	}
	
	protected override void ResetDialog()
    {
        if(startLanguage != PlayerPrefs.GetString("language"))
        {
            Debug.Log("[SettingsDialog] [ResetDialog] language is changed. New = " + PlayerPrefs.GetString("language"));
            // Clears the level result and the init flag before the controller object is destroyed
            // and the Start scene is loaded.
            GameController.Instance.levelFinishedStatus = string.Empty;
            GameController.Instance.controllerInited = false;
            
			GameObject go = GameObject.Find("Controllers");
			if(go != null)
			{
            	Destroy(go);
			}
			
            Application.LoadLevel("Start");
        }
    }
}

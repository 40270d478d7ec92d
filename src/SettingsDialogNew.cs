/*
 * Full-screen settings panel with language flags. Its backgrounds are sized from the screen, and
 * each flag is given this dialog and then has its color set. On opening it also shows the shared
 * close control for this dialog.
 */
using UnityEngine;

public class SettingsDialogNew : DialogsParent 
{
	public UISprite fullBack;
	public UISprite settingsBack;
	public UISprite languageBack;
	
	public FlagManager[] flags;
    
    private string startLanguage;
	
	public override void InitDialog ()
	{	
		base.InitDialog();

        startLanguage = PlayerPrefs.GetString("language");
	}
	
	public override void DialogOpened()
	{
		base.DialogOpened();
		
		GameController.Instance.settingsDialogClose.Show(this.gameObject);
	}
	
	public override void DoAction(string actionType = "")
	{
        DialogsController.Instance.Close(this.gameObject);
	}
	
	protected override void InitSpecialElements()
	{
		// Width is the screen width plus 10. The heights of 185 and 220 scale with dialogsMulty,
		// e.g. 185 at 2 gives 370.
		fullBack.transform.localScale = new Vector3(GameController.Instance.screenWidth + 10, GameController.Instance.screenHeight + 200, 1);
		settingsBack.transform.localScale = new Vector3(GameController.Instance.screenWidth + 10, 185 * GameController.Instance.dialogsMulty, 1);
		languageBack.transform.localScale = new Vector3(GameController.Instance.screenWidth + 10, 220 * GameController.Instance.dialogsMulty, 1);
		
		for(int i = 0; i < this.flags.Length; i++)
		{
			this.flags[i].Init(this);
		}
		
		this.InitFlagsColors();
	}
	
	/// <summary>
	/// Kept apart from the flags' Init, so colors can be applied again without initializing the
	/// flags again.
	/// </summary>
	public void InitFlagsColors()
	{
		for(int i = 0; i < this.flags.Length; i++)
		{
			this.flags[i].InitColor();
		}
	}
	
	protected override void ResetDialog()
    {
    }
}

/*
 * Drives one booster slot of a LevelDialog. Init unlocks the slot only when both the dialog's
 * level and the user's max level reach the booster's required level; otherwise it shows a greyed
 * icon. Clicking a locked slot shows a tooltip with the unlock level. Clicking an unlocked slot
 * toggles selection: Select charges the coin price and UnSelect refunds it. The choice is kept in
 * PlayerPrefs under "selectedBooster" plus the booster name, and Init restores it on the next
 * opening except on tutorial levels. Every sprite name gets a "phone_" prefix when the dialog is
 * the phone variant.
 */
using UnityEngine;

public class BoosterIconManager : MonoBehaviour
{
	public LevelDialog		levelDialog;
	public UISprite			sprite;
	public UILabel			priceText;
	public UISprite     	coin;
	public Boosters			boosterType;
	public UISprite     	background;
	public BoxCollider  	boosterCollider;
	
    [HideInInspector]
	public bool				selected 	= false;
	/// <summary>
	/// Decides which branch OnClick takes: unlock tooltip or selection toggle.
	/// </summary>
	bool					isLocked	= false;
	
	public void Init()
	{
		// Both checks must pass. Example: required level 10, dialog level 12 and max level 9 gives
		// a locked slot.
		if (levelDialog.levelID >= GameController.Instance.boosters[boosterType.ToString()].level && 
			UserController.Instance.maxLevel >= GameController.Instance.boosters[boosterType.ToString()].level)
		{
			priceText.text 				= GameController.Instance.boosters[boosterType.ToString()].coinsPrice.ToString();
			priceText.enabled 			= true;
			coin.enabled  				= true;
			
			coin.spriteName 			= "icon_coin_small";
			if (levelDialog.isForPhone)
			{
			    coin.spriteName 		= "phone_" + coin.spriteName;
			}
			coin.MakePixelPerfect();
			
			sprite.spriteName 			= "icon_" + boosterType.ToString();
			if (levelDialog.isForPhone)
			{
			    sprite.spriteName 		= "phone_" + sprite.spriteName;
			}
			sprite.MakePixelPerfect();
			
			// This is also the unselected background for unlocked slots; Select swaps in
			// pre_level_booster_select_2.
			background.spriteName		= "pre_level_booster_locked";
			if (levelDialog.isForPhone)
			{
			    background.spriteName 	= "phone_" + background.spriteName;
			}
			background.MakePixelPerfect();
			
			isLocked 					= false;
			
			if (levelDialog.isLevelTutorial)
			{
				// Tutorial levels clear the stored choice, so a selection is never carried into or
				// out of them.
				PlayerPrefs.SetInt("selectedBooster" + boosterType.ToString(), 0);
			}
			else 
			{
				if (PlayerPrefs.HasKey("selectedBooster" + boosterType.ToString()) && 
				PlayerPrefs.GetInt("selectedBooster" + boosterType.ToString()) == 1)
				{
				    // Default arguments mean no tooltip, and the coin price is deducted again for
				    // the restored selection.
				    Select();	
				}
			}
		}
		else
		{
			priceText.enabled 			= false;
			coin.enabled 				= false;
			
			sprite.spriteName			= "icon_" + boosterType.ToString() + "_d";
			background.spriteName		= "pre_level_booster_locked";
			if (levelDialog.isForPhone)
			{
			    sprite.spriteName 		= "phone_" + sprite.spriteName;
			    background.spriteName 	= "phone_" + background.spriteName;
			}
			background.MakePixelPerfect();
			isLocked 					= true;
		}
		// Enabled in both branches, so locked slots still receive clicks and can show their unlock
		// tooltip.
		boosterCollider.enabled 		= true;
	}
	
	
	/// <summary>
	/// Shows the unlocked look with price "0" without the level check or restoring a stored
	/// selection.
	/// </summary>
	public void InitForTutorial()
	{
		priceText.text 				= "0";
		priceText.enabled 			= true;
		coin.enabled  				= true;
		
		sprite.spriteName 			= "icon_" + boosterType.ToString();
		if (levelDialog.isForPhone)
		{
		    sprite.spriteName 		= "phone_" + sprite.spriteName;
		}
		sprite.MakePixelPerfect();
		
		background.spriteName		= "pre_level_booster_locked";
		if (levelDialog.isForPhone)
		{
		    background.spriteName 	= "phone_" + background.spriteName;
		}
		background.MakePixelPerfect();
		
		isLocked 					= false;
	}
	
	/// <summary>
	/// Turning off the collider makes the slot unclickable until Init runs again.
	/// </summary>
	public void Hide()
	{
		priceText.enabled 			= false;
		coin.enabled 				= false;
		boosterCollider.enabled 	= false;

		sprite.spriteName 			= "icon_" + boosterType.ToString();
		if (levelDialog.isForPhone)
		{
		    sprite.spriteName 		= "phone_" + sprite.spriteName;
		}
	}
	
	void Start()
	{
	}
	
	public void OnClick()
	{
		if (isLocked)
		{
			// The required level is passed as the tooltip's format argument.
			string[] strs = new string[]{GameController.Instance.boosters[boosterType.ToString()].level.ToString()};
			
			levelDialog.tooltip.SetText("Dialogs.LevelDialog.Tooltip.Booster"+boosterType.ToString()+"Locked", 
				strs, 
				string.Empty, 
				string.Empty);
			levelDialog.tooltip.Show(transform.localPosition, "top", 2.5f);
		}
		else
		{
		    if (!selected)
		    {
		    	SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		        // A player-made selection shows the description tooltip and charges the price.
		        Select(true, false);
		    }
		    else
		    {
		        UnSelect();
		    }			
		}
	}
	
	/// <summary>
	/// Clears selection and restores the unselected look without refunding coins or touching
	/// PlayerPrefs.
	/// </summary>
	public void Reset()
	{
		this.selected = false;
		
		background.spriteName = "pre_level_booster_locked";
		if (levelDialog.isForPhone)
		{
		    background.spriteName 	= "phone_" + background.spriteName;
		}
		
		priceText.enabled 			= true;
		coin.enabled  				= true;
	}
	
	bool isEnoughMoney()
	{
		// Compares against the counter shown on the coins button, not
		// UserController.Instance.Coins.
		if (GameController.Instance.coinsButton.Counter >= GameController.Instance.boosters[boosterType.ToString()].coinsPrice)
		{
		    return true;
		}
		else
			return false;
		
	}
	
	public void Select(bool showTooltip = false, bool isFree = false)
	{
		    if (!PlayerPrefs.HasKey("selectedBooster" + boosterType.ToString()))
		    {
		        PlayerPrefs.SetInt("selectedBooster" + boosterType.ToString(), 1);
		    }
		    
		    PlayerPrefs.SetInt("selectedBooster" + boosterType.ToString(), 1);
		
			// On tutorial levels the stored flag ends at 0 even though the slot is selected now.
			if (levelDialog.isLevelTutorial)
			{
				PlayerPrefs.SetInt("selectedBooster" + boosterType.ToString(), 0);
			}
		
			if (showTooltip)
			{
				string[] strs = new string[0];
				// Only the extra-moves tooltip receives an argument, the number of moves from
				// Config.
				if (boosterType == Boosters.addmoves)
				{
					strs = new string[]{Config.extra_moves_booster.ToString()};
				}
				
				levelDialog.tooltip.SetText("Dialogs.LevelDialog.Tooltip.Booster"+boosterType.ToString()+"Description", 
					strs, 
					string.Empty, 
					string.Empty);
				levelDialog.tooltip.Show(transform.localPosition, "top", 4f);
			}
		
		if (!isFree)
		{
		    // The price is subtracted from UserController.Instance.Coins here with no balance
		    // comparison; UnSelect adds the same amount back.
		    UserController.Instance.Coins -= GameController.Instance.boosters[boosterType.ToString()].coinsPrice;
		}
		
		selected = true;
		
		background.spriteName 		= "pre_level_booster_select_2";
		if (levelDialog.isForPhone)
		{
		    background.spriteName 	= "phone_" + background.spriteName;
		}
	}
	
	void UnSelect()
	{
		    if (!PlayerPrefs.HasKey("selectedBooster" + boosterType.ToString()))
		    {
		        PlayerPrefs.SetInt("selectedBooster" + boosterType.ToString(), 0);
		    }
		    
		    PlayerPrefs.SetInt("selectedBooster" + boosterType.ToString(), 0);
		    
		    // The refund mirrors Select, so toggling twice leaves the balance unchanged.
		    UserController.Instance.Coins += GameController.Instance.boosters[boosterType.ToString()].coinsPrice;
		priceText.enabled 			= true;
		coin.enabled 				= true;
		
		selected = false;
		background.spriteName		= "pre_level_booster_locked";
		if (levelDialog.isForPhone)
		{
		    background.spriteName 	= "phone_" + background.spriteName;
		}
	}
}

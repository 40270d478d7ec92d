/*
 * Holds game tuning values as static fields filled from an AMF associative array, plus a cache of
 * sound effect clips loaded from Resources. Init must run before anything reads the fields; until
 * then the ints read 0, the strings null and starCoins null. Init reads each key in turn, so a
 * missing key or a wrongly typed value throws there and leaves every later field unassigned.
 * LoadSoundEffects fills allAudioClips once, keyed by soundEffectsTypes, and later calls do
 * nothing while the dictionary holds any entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Prime31;
using Amf;

public static class Config
{
	/// <summary>
	/// Score amounts read by Init.
	/// </summary>
	public static int		score_perMove;
	public static int		score_perTile;
	public static int		score_perAnimal;
	public static int		score_perBombGem;
	public static int		score_perBonusGem;
	
	/// <summary>
	/// Set only by Init, from the key of the same name, like every int field here.
	/// </summary>
	public static int		prompt_moves_left;
	
	public static int		extra_moves;
	public static int		extra_moves_booster;
	
	public static int		sleep_duration;
	public static int		smoke_duration;
	public static int		poacher_sleep_duration;
	public static int		radius_bomb_radius;
	public static int 		bomb_effect_rows;
	public static int 		bomb_min_rows;
	public static int 		bomb_max_rows;
	
	public static int		max_gift_amount;
	public static int		life_gift_cooldown_time;		// cooldown time until you can gift a life to your friends
	public static int		boomerang_gift_cooldown_time; 	// cooldown time until you can gift a boomerang to your friends
	public static int		moves_gift_cooldown_time; 		// cooldown time until you can gift moves to your friends	
	/// <summary>
	/// Given a value at declaration, and Init never assigns it.
	/// </summary>
	public static string 	livesXpromoUrl = "https://www.promo-banners.example/api_banners/xpromo_nolifes/init/bl/en/";
	public static int	 	free_life_time;

	public static int 		friend_value;
	public static int 		cash_value;
	
	/// <summary>
	/// Stored as text through ToString, so the payload value is never parsed as a number here.
	/// </summary>
	public static string 	dailyBonus_returnDays;
	public static int 		dailyBonus_friendBonus;
	
	public static int 		promo_levels_delta;
	
	/// <summary>
	/// Exactly three coin values parsed from the comma-separated game_starCoins text; stays null if
	/// the text never had three parts.
	/// </summary>
	public static int[]		starCoins;
	
	public static string	SUPPORT_EMAIL;
	public static string	FACEBOOK_PAGE_ID;
	public static string	iTunes_App_ID;
	public static string	notification_title;
	public static string	notification_description;

	/// <summary>
	/// Filled by LoadSoundEffects, one entry per soundEffectsTypes value it loads.
	/// </summary>
	public static Dictionary<soundEffectsTypes, AudioClip> allAudioClips = new Dictionary<soundEffectsTypes, AudioClip>();
	public static Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
	
	//===============================
	// Status Methods
	//===============================	
	
	public static void Init(Amf3Array data)
	{
		// Init only assigns the static fields and returns nothing.
		Debug.Log("[Config] [Init]");
		
		// The (int) cast unboxes, so it works only when the stored object is a boxed int; a boxed
		// double or a string throws InvalidCastException.
		score_perMove = (int)data.AssociativeArray	["score_perMove"];
		score_perTile = (int)data.AssociativeArray	["score_perTile"];
		score_perAnimal = (int)data.AssociativeArray["score_perAnimal"];
		score_perBombGem = (int)data.AssociativeArray["score_perBombGem"];
		score_perBonusGem = (int)data.AssociativeArray["score_perBonusGem"];
		
		prompt_moves_left = (int)data.AssociativeArray["prompt_moves_left"];
		
		extra_moves = (int)data.AssociativeArray["extra_moves"];
		extra_moves_booster = (int)data.AssociativeArray["extra_moves_booster"];
		
		sleep_duration = (int)data.AssociativeArray["sleep_duration"];
		smoke_duration = (int)data.AssociativeArray["smoke_duration"];
		poacher_sleep_duration = (int)data.AssociativeArray["poacher_sleep_duration"];
		
		radius_bomb_radius = (int)data.AssociativeArray["radius_bomb_radius"];
		bomb_effect_rows = (int)data.AssociativeArray["bomb_effect_rows"];
		bomb_min_rows = (int)data.AssociativeArray["bomb_min_rows"];
		bomb_max_rows = (int)data.AssociativeArray["bomb_max_rows"];
		
		max_gift_amount = (int)data.AssociativeArray["max_gift_amount"];
		life_gift_cooldown_time = (int)data.AssociativeArray["life_gift_cooldown_time"];
		boomerang_gift_cooldown_time = (int)data.AssociativeArray["boomerang_gift_cooldown_time"];
		moves_gift_cooldown_time = (int)data.AssociativeArray["moves_gift_cooldown_time"];
		free_life_time = (int)data.AssociativeArray["free_life_time"];
		
		friend_value = (int)data.AssociativeArray["friend_value"];
		cash_value = (int)data.AssociativeArray["cash_value"];
		
		// ToString keeps whatever form the payload value has, so this field can hold any text.
		dailyBonus_returnDays =  data.AssociativeArray["dailyBonus_returnDays"].ToString();
		dailyBonus_friendBonus = (int)data.AssociativeArray["dailyBonus_friendBonus"];
		
		promo_levels_delta = (int)data.AssociativeArray["promo_levels_delta"];
		
		// The string fields go through ToString, so a null value here throws
		// NullReferenceException and stops Init.
		SUPPORT_EMAIL = data.AssociativeArray["SUPPORT_EMAIL"].ToString();
		FACEBOOK_PAGE_ID = data.AssociativeArray["FACEBOOK_PAGE_ID"].ToString();
		notification_title = data.AssociativeArray["notification_title"].ToString();
		notification_description = data.AssociativeArray["notification_description"].ToString();
		// Assigned a fixed literal, not read from data.
		iTunes_App_ID = "YOUR_ITUNES_APP_ID";
		
		// For example "10,20,30" splits into three parts and gives starCoins {10, 20, 30}.
		string starCoinsText = data.AssociativeArray["game_starCoins"].ToString();
		string [] parts = starCoinsText.Split(',');
		// Any count other than three, such as "10,20" with two parts, only logs an error, and
		// starCoins keeps its earlier value.
		if (parts.Length==3)
		{
			// The array is assigned before any parsing, so if int.Parse throws FormatException on
			// a later part, starCoins stays a partly filled array with zeros.
			starCoins = new int[3];
			starCoins[0] = int.Parse(parts[0]);
			starCoins[1] = int.Parse(parts[1]);
			starCoins[2] = int.Parse(parts[2]);
		}
		else
		{
			Debug.LogError("[Config] [Init] Error. game_starCoins has wrong format. ["+starCoinsText+"]");		
		}
		
	}
	
	//===============================
	// Sounds ...
	//===============================	
	
	public static void LoadSoundEffects() {
		// The guard matters because Dictionary.Add throws ArgumentException on a duplicate key, so
		// a second full pass would fail on its first entry.
		if(allAudioClips.Count == 0) {
			  // Resources.Load with "as AudioClip" stores null when the asset is missing or is not
			  // an AudioClip, so callers can get a null clip for a key that exists.
			  allAudioClips.Add(soundEffectsTypes.ui_openClosePanel, Resources.Load("sounds/ui/openClosePanel") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.ui_select, Resources.Load("sounds/ui/select") as AudioClip);
			  
			  
			  allAudioClips.Add(soundEffectsTypes.game_bonus, Resources.Load("sounds/game/bonus") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_breakIce, Resources.Load("sounds/game/breakIce") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_breakNet, Resources.Load("sounds/game/breakNet") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_compactSlide, Resources.Load("sounds/game/compactSlide") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_dropGem, Resources.Load("sounds/game/dropGem") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_levelComplete, Resources.Load("sounds/game/levelComplete") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_levelFailed, Resources.Load("sounds/game/levelFailed") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_match, Resources.Load("sounds/game/match") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_saveAnimal, Resources.Load("sounds/game/saveAnimal") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_shape1, Resources.Load("sounds/game/shape1") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_shape2, Resources.Load("sounds/game/shape2") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_shape3, Resources.Load("sounds/game/shape3") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_shape4, Resources.Load("sounds/game/shape4") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.game_shape5, Resources.Load("sounds/game/shape5") as AudioClip);
			  
			  
			  // Helper sounds come from the helpers subfolder under sounds/game.
			  allAudioClips.Add(soundEffectsTypes.helper_boomerang, Resources.Load("sounds/game/helpers/boomerang") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.helper_boomerangHit, Resources.Load("sounds/game/helpers/boomerangHit") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.helper_colorBomb, Resources.Load("sounds/game/helpers/colorBomb") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.helper_parachute, Resources.Load("sounds/game/helpers/parachute") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.helper_radiusBomb, Resources.Load("sounds/game/helpers/radiusBomb") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.helper_starBomb, Resources.Load("sounds/game/helpers/starBomb") as AudioClip);
			  
			  
			  // Obstacle sounds come from the obstacles subfolder under sounds/game.
			  allAudioClips.Add(soundEffectsTypes.obstacles_dart, Resources.Load("sounds/game/obstacles/dart") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.obstacles_jump, Resources.Load("sounds/game/obstacles/jump") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.obstacles_net, Resources.Load("sounds/game/obstacles/net") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.obstacles_rollSnow, Resources.Load("sounds/game/obstacles/rollSnow") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.obstacles_smoke, Resources.Load("sounds/game/obstacles/smoke") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.obstacles_stomp3Times, Resources.Load("sounds/game/obstacles/stomp3Times") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.obstacles_stompOnce, Resources.Load("sounds/game/obstacles/stompOnce") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.obstacles_throwSnow, Resources.Load("sounds/game/obstacles/throwSnow") as AudioClip);
			  allAudioClips.Add(soundEffectsTypes.obstacles_throwTorch, Resources.Load("sounds/game/obstacles/throwTorch") as AudioClip);
		}
	}
	
	

}

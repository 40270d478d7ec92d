/*
 * Keeps the game-wide state of a Unity game in one object that survives scene loads and is reached
 * through the static Instance property. Initialize drives startup: screen and clock setup, user
 * and server setup, a short wait for a connection, then either Facebook sign-in (whose event leads
 * to InitGame) or a game type dialog. Server responses arrive as AMF arrays or JSON and are turned
 * into dictionaries of locations, levels, boosters, payment packages and friends; LocationsInit
 * must run before InitZonesProgress, and LevelsInit before GetLevel. Background images are fetched
 * one file per call and cached under the persistent data path, with the downloadSourceType and
 * downloadSourceName fields shared between the request and save methods. Pausing and resuming
 * schedule or clear a lives notification.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.IO;


using Prime31;

/// <summary>
/// A GameController can be dropped into a scene, but the static instance field is set only by the
/// Instance getter. A scene copy is not picked up on its own.
/// </summary>
public class GameController : MonoBehaviour
{
	public float cubeDropTime = .03f;
	/// <summary>
	/// Divisor in the UI scale maths. With 0.25, multy is a quarter of startMulty and dialogsMulty
	/// is four times multy times pixelSize.
	/// </summary>
	public float dialogsResolution = .25f;
	
	private static GameController instance;
	/// <summary>
	/// Set true when Instance creates the object and false in OnDestroy. It lets callers check for
	/// a live controller without calling the getter, which would create one.
	/// </summary>
	public static bool isAlive = false;
	private static bool isGameData = false;
	
	public event EventHandler OnBoostersInited;
	public event EventHandler backgroundUpdate;
	
	public int startSec;
	public string localeLang;
	/// <summary>
	/// Filled by InitGame as a map from the two-letter code stored in PlayerPrefs to the language
	/// name that Localization expects.
	/// </summary>
	public Dictionary<string, string> languages;
	public Dictionary<string, string> gameData;
	public Dictionary<string, Friend> friends;
	/// <summary>
	/// Raw per-friend progress rows. ParseFriendsData merges them into the friends dictionary, so
	/// friends has to be built first.
	/// </summary>
	public Amf.Amf3Array friendsRawData;
	public Dictionary<int, Location> locations;
	public Dictionary<int, Level> levels;
	public Dictionary<string, Booster> boosters;
	public Dictionary<string, Extra> extraCoins;
	public Dictionary<string, Extra> extraCash;
	public Dictionary<string, Extra> extraLives;
	public DailyBonus dailyBonus;
	public bool controllerInited;
	public bool sizesInited;
	public bool mapFirstLoad;
	public int cubeSize;
	public float multy;
	public float startMulty;
	/// <summary>
	/// Guards the one-time size calculation in GetCurrentScreenHeight. Later calls refresh
	/// screenHeight but keep the first scale values.
	/// </summary>
	public bool multyInited;
	public float pixelSize;
	public float atlasPixelSize;
	public int screenHeight;
	public string loadLevelName;
	public int scores;
	public string sceneName;
	public bool startingLevel;
	public int startLevel;
	public int levelFinished;
	public int levelFinishedStars;
	public int levelFinishedPoints;
	public int levelFinishedCoins;
	public int levelFinishedCash;
	public int levelFinishedCoinsOriginal;
	public int levelFinishedCashOriginal;
	public int levelAnimalsToSave;
	public int levelAnimalsSaved;
	public string levelFinishedStatus;
	public bool maxLevelAdded;
	public bool colorBombBoost;
	public bool radiusBombBoost;
	public bool starBombBoost;
	public bool addMovesBoost;
	public int sound;
	public int music;
	public float soundVol;
	public float musicVol;
	public LivesManager lives;
	public CashButtonManager cashButton;
	public CoinsButtonManager coinsButton;
	public MapInit mapBackground;
	public GameObject topPanel;
	public GiftsIconManager giftsIcon;
	public FirstLoaderManager firstLoader;
	public MusicManager currentMusic;
	public FacebookButtonManager facebookButton;
	public LevelDialog levelDialog;
	public CloseSettingsDialogButtonManager settingsDialogClose;
	public bool internetConnected;
	
	private string deviceName;
	/// <summary>
	/// Shared by the download, save and texture-save methods. SaveBytes and SaveBackgroundPicture
	/// build their target path from these fields, not from parameters.
	/// </summary>
	private string downloadSourceType;
	private string downloadSourceName;
	/// <summary>
	/// Holds the exact delegate added to OnUserAuthenticated, so the same instance can later be
	/// removed in InitGame and OnDestroy.
	/// </summary>
	private EventHandler FBUserInitedCallback;
	
	public static GameController Instance
    {
        get
        {
            // First access builds a new GameObject and parents it under
            // Common.GetControllerHolder. Awake then marks it to persist across scene loads.
            if (instance == null)
            {
                // Create game object with component GameController
                var gameObject = new GameObject();
                instance = gameObject.AddComponent<GameController>();
               	gameObject.name = "GameController";
				gameObject.transform.parent = Common.GetControllerHolder();
				isAlive = true;
            }

            return instance;
        }
    }
	
	/// <summary>
	/// The callback runs at once only when IsInited is true. Otherwise nothing happens and nothing
	/// is queued for later.
	/// </summary>
	public static void Get(EventHandler callback) {
		if(IsInited) {
			callback();
		}
	}
	
	public static void RemoveListener(EventHandler callback) {
	}

	public static bool IsInited {
		get { return isGameData; }
	}

	

	public int screenWidth {
		get {
			// pixelSize below 1 means the UI root is shorter than the real screen, so the width is
			// scaled the same way. For example, pixelSize 0.5 on a 1920-wide screen gives 960.
			if(pixelSize < 1) {
				return Mathf.RoundToInt(Screen.width * pixelSize);
			} else {
				return Screen.width;
			}
		}
	}

	public float dialogsMulty {
		get { return Instance.multy / Instance.dialogsResolution * Instance.pixelSize; }
	}

	
	public void GetCurrentScreenHeight() {
		// Only the first UIRoot found is used. The loop copies its manualHeight and breaks at
		// once.
		UIRoot[] roots = Resources.FindObjectsOfTypeAll(typeof(UIRoot)) as UIRoot[];
		if(roots == null || roots.Length == 0) {
			Debug.LogWarning("Could not find the UIRoot. Please add a UIRoot to your scene.");
		} else {
			foreach(UIRoot root in roots) {
				screenHeight = root.manualHeight;
				break;
			}
			// Layouts are made for a 320 high screen with 27 unit cubes: pixelSize is one screen
			// pixel in UI units, and dialogsMulty (multy / dialogsResolution * pixelSize) comes to
			// screenHeight / 320.
			if(!multyInited) {
				// Worked example: manualHeight 640 on a 1280-pixel screen gives pixelSize 0.5,
				// startMulty 4 and multy 1. dialogsMulty is then 1 / 0.25 * 0.5 = 2, and cubeSize
				// rounds 27 * 2 to 54.
				pixelSize = atlasPixelSize = (float)screenHeight / Screen.height;
				startMulty = Screen.height / 320f;
				multy = startMulty * dialogsResolution;
				cubeSize = Mathf.RoundToInt(27 * dialogsMulty);
				multyInited = true;
			}
		}
	}
	
	/// <summary>
	/// Runs as a coroutine. Each yield splits setup across frames, and the yield break on a failed
	/// connection leaves the game parked on the connection dialog.
	/// </summary>
	public IEnumerator Initialize() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToLandscapeLeft = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
		
		// Waiting one frame lets the orientation settings above take effect before the clock and
		// controllers are set up.
		yield return new WaitForEndOfFrame();

		InitTime();

		UserController.Instance.Initialize();
		ServerController.Instance.Initialize();
		
		SoundInit();
		
		StartCoroutine(ServerController.Instance.CheckInternetConnection());
		
		// Polls internetConnected every 0.1 s and gives up once the summed wait passes 2, so about
		// twenty polls at most.
		float totalWait = 0;
		while(!internetConnected) {
			yield return new WaitForSeconds(.1f);
			totalWait += .1f;
			if(totalWait > 2) break;
		}
		
		if(!internetConnected) {
			Debug.LogError("NO INTERNET");
			DialogsController.Instance.HideLoading();
			ConnectionProblemDialog dialog = (DialogsController.Instance.GetDialog("ConnectionProblemDialog")) as ConnectionProblemDialog;
			dialog.title = "Dialogs.System.TitleConnectionProblem";
			dialog.message  = "Dialogs.System.DescriptionConnectionProblem";
			DialogsController.Instance.Show(dialog.gameObject, false);
			yield break;
		}
		
		if(GameController.Instance.firstLoader != null) {
			// Moves the first-load progress capsule to 20 once the connection is confirmed.
			if(GameController.Instance.firstLoader.loadingCapsule != null) GameController.Instance.firstLoader.loadingCapsule.currentScore = 20;
		}
		yield return new WaitForEndOfFrame ();

		if(UserController.Instance.isFB) {
			// Subscribing before FacebookController.Initialize means an authentication event
			// raised during initialization already reaches InitGame.
			Subscribe();
			FacebookController.Instance.Initialize();
		} else {
			DialogsController.Instance.HideLoading();
			GametypeDialog dialog =  (DialogsController.Instance.GetDialog("GametypeDialog")) as GametypeDialog;
			DialogsController.Instance.Show(dialog.gameObject, false);
		}
	}

	public void Subscribe() {
		// The null check keeps repeated calls from adding the handler twice.
		if(FBUserInitedCallback == null) {
			FBUserInitedCallback = new EventHandler(InitGame);
			FacebookController.Instance.OnUserAuthenticated += FBUserInitedCallback;
		}
	}
	
	
	public void InitGame() {
		// Scene 0 is treated as the start scene. From any other scene, loading of Start is
		// requested, and the rest of this method still runs in the same call.
		if(Application.loadedLevel != 0) {
			Application.LoadLevel("Start");
		}

		if(UserController.Instance.isFB) {
			FacebookController.Instance.OnUserAuthenticated -= FBUserInitedCallback;
			// The Facebook password is the MD5 hex of the Facebook id followed by the server's
			// gameSecret.
			UserController.Instance.fbPASS = Common.Md5Sum(UserController.Instance.fbID + ServerController.Instance.gameSecret);
			// A stored mobile id means the player already has a mobile account, so that account is
			// merged into the Facebook user instead of a new Facebook user being created.
			if(!string.IsNullOrEmpty(UserController.Instance.mobileID)) {
				//MERGE MOBILE TO FB
				ServerController.Instance.MergeMobileToFBUser();
			} else {
				ServerController.Instance.InitFBUser();
			}
		} else {

			ServerController.Instance.InitMobileUser();
		}
		
		languages = new Dictionary<string, string>();
		languages.Add("en", "English");
		languages.Add("de", "German");
		languages.Add("fr", "French");
		languages.Add("pt", "Portuguese");
		languages.Add("it", "Italian");
		languages.Add("el", "Greek");
		languages.Add("es", "Spanish");
		languages.Add("tr", "Turkish");
		languages.Add("sv", "Swedish");
		languages.Add("nl", "Dutch");
		languages.Add("nb", "Norwegian");
		
		// The first run stores "en" and saves at once, so the read below always finds a value.
		if(!PlayerPrefs.HasKey("language")) {
			PlayerPrefs.SetString("language", "en");
			
			PlayerPrefs.Save();
		}
		localeLang = PlayerPrefs.GetString("language");
		// The stored code must be one of the keys added above, or the dictionary indexer throws
		// KeyNotFoundException.
		Localization.instance.currentLanguage = languages[localeLang];
	}
	
	public int GetTime() {
		// Adds whole seconds since launch to the epoch seconds captured in InitTime. For example,
		// startSec 100000000 and 12.6 s of runtime give 100000013.
		return Mathf.RoundToInt(Time.realtimeSinceStartup) + startSec;
	}
	
	public Location GetLocation(int id) {
		if(locations != null && locations.ContainsKey(id)) {
			return locations[id];
		}
		
		Debug.LogWarning("Location [" + id + "] is not found");
		return null;
	}
	
	public Level GetLevel(int id) {
		// Unlike GetLocation, this does not check for null, so LevelsInit must have run before it
		// is called.
		if(levels.ContainsKey(id)) {
			return levels[id];
		}
		
		return null;
	}
	
	public void LoadLevel(string name, float timeout = .1f, bool showLoader = true) {
		// The target is only recorded in loadLevelName. The scene actually loaded by LoadLevelTime
		// is always "Loading".
		loadLevelName = name;
		StartCoroutine(LoadLevelTime(name, timeout, showLoader));
	}
	
	/// <summary>
	/// The total delay before the scene switch is 0.1 s plus time. With the default timeout, that
	/// is about 0.2 s after the loader appears.
	/// </summary>
	private IEnumerator LoadLevelTime(string name, float time, bool showLoader) {
		if(showLoader) {
			DialogsController.Instance.ShowLoader(string.Empty);
		}
		yield return new WaitForSeconds(.1f);
		DialogsController.Instance.ShowBackground();
		yield return new WaitForSeconds(time);
		DialogsController.Instance.SaveLoader();
		Application.LoadLevel("Loading");
	}
	
	public LevelIconManager GetLevelIcon(int id) {
		// mapBackground must be set, since only its iconsManagers dictionary is null-checked.
		if(mapBackground.iconsManagers != null && mapBackground.iconsManagers.ContainsKey(id)) {
			return mapBackground.iconsManagers[id];
		}
		
		return null;
	}
	
	public void DebugFBFriendsInit() {
		// Replaces any real friend list with a fixed set of ten test friends, four of them marked
		// as installed, and adds a debug gift.
		friends = new Dictionary<string, Friend>();
		
		//FRIENDS 
		
		friends.Add("100000000000001", new Friend("100000000000001", "Test Friend One"));
		friends.Add("100000000000002", new Friend("100000000000002", "Test Friend Two"));
		friends.Add("100000000000003", new Friend("100000000000003", "Test Friend Three"));
		friends.Add("100000000000004", new Friend("100000000000004", "Test Friend Four"));
		friends.Add("100000000000005", new Friend("100000000000005", "Антон Крайний"));
		friends.Add("100000000000006", new Friend("100000000000006", "Test Friend Six"));
		friends.Add("100000000000007", new Friend("100000000000007", "Test Friend Seven"));
		friends.Add("100000000000008", new Friend("100000000000008", "Сахно Влад"));
		friends.Add("100000000000009", new Friend("100000000000009", "Test Friend Nine"));
		friends.Add("100000000000010", new Friend("100000000000010", "Test Friend Ten"));
		
		friends["100000000000003"].installed = true;
		friends["100000000000007"].installed = true;
		friends["100000000000001"].installed = true;
		friends["100000000000008"].installed = true;
		
		GiftsController.Instance.AddDebugGift();
	}

	public void LocationsInit(Amf.Amf3Array areas) {
		locations = new Dictionary<int, Location>();

		// Each item must hold boxed ints under these keys, or the casts throw. A repeated id makes
		// Add throw ArgumentException.
		foreach(Amf.Amf3Object item in areas.DenseArray) {
			Location locationData = new Location();
			
			locationData.id = (int)item["id"];
			// Every location gets the same placeholder name, since the data carries none.
			locationData.name = "Loc Name";
			locationData.zvalue = (int)item["value"];
			locationData.cashPrize = (int)item["cashPrize"];
			locationData.coinPrize = (int)item["coinPrize"];

			locations.Add(locationData.id, locationData);
		}
	}
	
	/// <summary>
	/// maps is a comma list of zone ids, and an empty value counts as zone 1. Each listed zone is
	/// opened, then every id below the last listed value is opened too. For example, "1,3,5" opens
	/// 1, 3, 5 and then 1 to 4.
	/// </summary>
	public void InitZonesProgress(string maps) {
		
		
		if(string.IsNullOrEmpty(maps)) {
			maps = "1";
		}
		
		var splittedMaps = maps.Split(new char[] {','});

		int maxZone = 0;
		
		for(int i = 0; i < splittedMaps.Length; i++) {
			// maxZone ends up as the last entry in the list, not the largest. For "2,7,4" the fill
			// loop opens 1 to 3 only.
			maxZone = int.Parse(splittedMaps[i]);
			// Any id without a matching entry in locations makes the indexer throw. An entry that
			// is not a number makes int.Parse throw.
			locations[maxZone].isOpen = true;
		}
		
		if(maxZone > 1) {
			for(int i = 1; i < maxZone; i++) {
				locations[i].isOpen = true;
			}
		}
	}
	
	public void LevelsInit(Amf.Amf3Array levels) {
		this.levels = new Dictionary<int, Level>();
		foreach(Amf.Amf3Object item in levels.DenseArray) {
			Level levelData = new Level();
			
			levelData.id = (int)item["id"];
			
			levelData.locationId = (int)item["areaId"];			
			levelData.name = item["title"].ToString();
			levelData.description = item["description"].ToString();
			
			// Levels start open here whatever the player's progress.
			levelData.isOpen = true;
			
			levelData.gemsNo = (int)item["gemsNo"]; 
			levelData.moves = (int)item["moves"];
			levelData.maxScore = (int) item["maxScore"];
			levelData.stars = levelData.ParseStarsSettings((Amf.Amf3Array) item["stars"]);
			levelData.poacherActivity = (int) item["poacherActivity"];
			levelData.poacherSettings = levelData.ParsePoacherSettings(item["poacher"].ToString());
			
			// These rates are read through ToString and Parse, so they work whether the server
			// sends them as numbers or strings.
			levelData.iceRate = int.Parse(item["iceRate"].ToString());
			levelData.barRate = float.Parse(item["barRate"].ToString());
			levelData.minRate = float.Parse(item["minRate"].ToString());
			levelData.rateStep = float.Parse(item["rateStep"].ToString());
			levelData.rateInterval = (int)item["rateInterval"]; 
			
			levelData.layout = item["layout"].ToString();
				
			levelData.layoutTutor = item["layoutTutor"].ToString();
			this.levels.Add(levelData.id, levelData);
		}
	}
	
	/// <summary>
	/// Boosters are keyed by name, not id, so two entries with the same name make Add throw.
	/// </summary>
	public void BoostersInit(Amf.Amf3Array boostersList) {
		boosters = new Dictionary<string, Booster>();
		foreach(Amf.Amf3Object item in boostersList.DenseArray) {

			Booster boosterData = new Booster();

			boosterData.id = (int)item["id"];
			boosterData.name = (string)item["name"];
			boosterData.coinsPrice = (int)item["coinsPrice"];
			boosterData.cashPrice = (int)item["cashPrice"];
			boosterData.level = (int)item["level"];
			boosterData.canBeGift = (bool)item["canBeGift"];
			boosterData.userCount = (int)item["quantity"];
			
			boosters.Add(boosterData.name, boosterData);
		}

		
		// Handlers get no arguments. An exception from one handler is logged as a warning and
		// stops the remaining handlers in the chain.
		if(this.OnBoostersInited != null) {
			try {
				OnBoostersInited();
			} catch(Exception ex) {
				Debug.LogWarning("BoostersInit Exception: " + ex.Message);
			}
		}
	}
	
	/// <summary>
	/// Raises OnBoostersInited again without rebuilding the boosters dictionary.
	/// </summary>
	public void OnBoostersInitedFake() {
		if(this.OnBoostersInited != null) {
			try {
				OnBoostersInited();
			} catch(Exception ex) {
				Debug.LogWarning("BoostersInit Exception: " + ex.Message);
			}
		}
	}
	

	
	public void ParseFriendsData() {
		if(friendsRawData == null) {
			Debug.LogError("[GameController] [ParseFriendsData] Error. [friendsRawData] is NULL");
			return;
		}
		foreach(Amf.Amf3Object item in friendsRawData.DenseArray) {
			var tmpUserId = item["userId"].ToString();
			// Rows for users missing from friends are skipped. The friends dictionary itself must
			// not be null.
			if(Instance.friends.ContainsKey(tmpUserId)) {
				Instance.friends[tmpUserId].maxLevel = int.Parse(item["maxLevel"].ToString());	
				Instance.friends[tmpUserId].overallScore = int.Parse(item["overallScore"].ToString());
				Instance.friends[tmpUserId].highScores = item["highScores"].ToString();
			}
		}
	}
	
	public void PaymentPackagesInit(JSONObject packagesList) {
		extraCoins = new Dictionary<string, Extra>();
		extraCash = new Dictionary<string, Extra>();
		extraLives = new Dictionary<string, Extra>();
		
		foreach(JSONObject item in packagesList.list) {
			Extra extraData = new Extra();
			
			extraData.id = int.Parse(item["id"].str);
			
			string currentStr = string.Empty;
			
			// Package ids select the category: 1 to 5 coins, 6 to 10 cash, 11 and up lives, with
			// 15 and 16 taken back as coins and cash. For example, id 15 ends as coins and is
			// stored under "coins15".
			if(extraData.id < 6) {
				currentStr = "coins";
			} else if (extraData.id < 11){
				currentStr = "cash";
			} else {
				currentStr = "lives";
			}
			if(extraData.id == 15) {
				currentStr = "coins";
			}
			
			if(extraData.id == 16) {
				currentStr = "cash";
			}
			
			extraData.name = currentStr;
			extraData.title = item["title"].str;
			extraData.description = item["description"].str;
			extraData.value = int.Parse(item["currency"].str);
			extraData.price = float.Parse(item["usd"].str);
			
			if(extraData.name == "coins") {
				extraCoins.Add(extraData.name + extraData.id.ToString(), extraData);
			}
			
			if(extraData.name == "cash") {
				extraCash.Add(extraData.name + extraData.id.ToString(), extraData);
			}
			
			if(extraData.name == "lives") {
				// Two lives prices are raised before storing: 50 becomes 100 and 150 becomes 200.
				if(extraData.price == 50f) {
					extraData.price = 100f;
				}

				if(extraData.price == 150f) {
					extraData.price = 200f;
				}
				extraLives.Add(extraData.name + extraData.id.ToString(), extraData);
			}
			
			if(extraData.price == 99f) {
				extraData.price = 100f;
			}
		}
	}

	public void DailyBonusInit(JSONObject data) {
		dailyBonus = new DailyBonus();
		//isBonus
		if(data.HasField("isBonus") && data["isBonus"].type == JSONObject.Type.NUMBER) {
			// Only exactly 1 counts as a bonus. Any other number sets false, and a missing field
			// leaves the new DailyBonus unchanged.
			if(data["isBonus"].n == 1) {
				dailyBonus.isBonus = true;
			} else {
				dailyBonus.isBonus = false;
			}
		} else {
			Debug.LogWarning("[GameController] [DailyBonusInit] Field [isBonus] not found or TYPE is incorrect");
		}
		//----------------------------
		//consecutive
		if(data.HasField("consecutive") && data["consecutive"].type == JSONObject.Type.NUMBER) {
			// The cast truncates (3.7 becomes 3), and the streak is capped at 5, so 8 is stored as
			// 5.
			dailyBonus.consecutive = (int)data["consecutive"].n;
			if(dailyBonus.consecutive > 5) {
				dailyBonus.consecutive = 5;
			}
		} else {
			Debug.LogWarning("[GameController] [DailyBonusInit] Field [consecutive] not found or TYPE is incorrect");
		}
	}
	
	public Friend GetFriend(string id) {
		if(friends != null && friends.ContainsKey(id)) {
			return friends[id];
		} 
		
		Debug.LogError("[GameController] [GetFriend] Error. Friend not found in 'this.friends' by id [" + id + "]");
		return null;
	}
	
		
	public void CheckBackground() {
		StartCoroutine(InitBackgroundsDownloader());
	}
	
	private IEnumerator InitBackgroundsDownloader() {
		// screenHeight stays 0 until GetCurrentScreenHeight finds a UIRoot. The check repeats at
		// the end of each frame until then.
		while(Instance.screenHeight == 0) {
			yield return new WaitForEndOfFrame ();
		}
		
		GetBackgroundIfNeeded();
	}
	
	public void GetBackgroundIfNeeded() {
		Debug.Log("[GameController] [GetBackgroundIfNeeded]");
		
		// Files live under the persistent data path in the source type folder and then in a folder
		// named after the device size, which is URL-escaped only in the download address.
		string currentSizeName = retinaProAtlasController.realDeviceName;
		downloadSourceType = "map_09_2014";

		string downloadUrl = ServerController.Instance.serverRecourcesURL + "/" +  downloadSourceType + "/" + WWW.EscapeURL(currentSizeName) + "/" ; 
		
		// Checks map04.jpg to map17.jpg in order, zero-padding ids below 10.
		for(int i = 4; i <= 17; i++) {
			if(i < 10) {
				downloadSourceName = "map0" + i + ".jpg";
			} else {
				downloadSourceName = "map" + i + ".jpg";
			}
			
			string persistentDataPath = Application.persistentDataPath;
			
			string mapPicturesPath = Path.Combine(persistentDataPath, downloadSourceType);
			mapPicturesPath = Path.Combine(mapPicturesPath, currentSizeName);
			mapPicturesPath = Path.Combine(mapPicturesPath, downloadSourceName);
			
			if(!File.Exists(mapPicturesPath)) {
				string tmpNowDownloading = downloadUrl + downloadSourceName;
				Debug.Log("[GameController] [GetBackgroundIfNeeded] downloadUrl: " + tmpNowDownloading);
				
				try {
					// Starts at most one download per call and returns. The catch only sees errors
					// thrown while starting the request, not failures of the transfer itself.
					WWWSingleton.Instance.RunRequestGetBytes(tmpNowDownloading, SaveBytesAs(downloadSourceType, downloadSourceName));
				} catch(Exception ex) {
					Debug.LogWarning("[GameController] [GetBackgroundIfNeeded] Error. Image [" + tmpNowDownloading + "] not downloaded. Error message: " + ex.Message);
				}

				return;
			}
		}

		// Reached only when all fourteen files exist on disk. The flag is then set and listeners
		// are told to refresh.
		PlayerPrefs.SetInt("map_backgrounds_ready_09_2014", 1);
		
		if(backgroundUpdate != null) {
			backgroundUpdate();
		}
	}
		
		
	public void GetLevelBackgroundIfNeeded(int levelId = 0,int zoneId = 0) {
		
		// Set only by the full scan below, so single-zone downloads never mark everything as
		// ready.
		if(PlayerPrefs.HasKey("level_backfrounds_ready") && PlayerPrefs.GetInt("level_backfrounds_ready") == 1) {
			Debug.LogWarning("[GameController] [GetLevelBackgroundIfNeeded] all levels background is downloaded");
			return ;
		}
		
		string currentSizeName = retinaProAtlasController.realDeviceName;
		
		downloadSourceType = "levels";

		string downloadUrl = ServerController.Instance.serverRecourcesURL + "/" +  downloadSourceType + "/" + WWW.EscapeURL(currentSizeName) + "/" ; 
		int downloadZoneId = 0;

		if(levelId > 0) {
			// After the increment, only a multiple of 13 selects a zone. levelId 12 becomes 13 and
			// gives zone 2, and 25 gives zone 3. Any other level leaves the zone at 0 and falls
			// back to the map backgrounds.
			levelId++;
			if(levelId % 13 == 0) {
				downloadZoneId = levelId / 13;
				downloadZoneId++;
			}
			if(downloadZoneId <2) {
				GetBackgroundIfNeeded();
				return ;
			}
		} else if(zoneId > 0) {
			downloadZoneId = zoneId;
		} else {
			// With no level or zone given, this scans zone-2.jpg to zone-21.jpg and requests the
			// first missing one. The ready flag is set only once all twenty exist.
			for(int i = 2; i <= 21; i++) {
				downloadSourceName = "zone-" + i + ".jpg";
				string persistentDataPath = Application.persistentDataPath;
				
				string mapPicturesPath = Path.Combine(persistentDataPath, downloadSourceType);
				mapPicturesPath = Path.Combine(mapPicturesPath, currentSizeName);
				mapPicturesPath = Path.Combine(mapPicturesPath, downloadSourceName);
				
				if(!File.Exists(mapPicturesPath)) {
					string tmpNowDownloading = downloadUrl + downloadSourceName;
					try {
						WWWSingleton.Instance.RunRequestGetBytes(tmpNowDownloading, SaveBytesAs(downloadSourceType, downloadSourceName));
					} catch(Exception ex) {
						Debug.LogWarning("[GameController] [GetLevelBackgroundIfNeeded] Error. Image [" + tmpNowDownloading + "] not downloaded. Error message: " + ex.Message);
					}
					
					return;
				}
			}	
			
			PlayerPrefs.SetInt("level_backfrounds_ready", 1);
			
			return ;
		}

		downloadSourceName = "zone-" + downloadZoneId + ".jpg" ; 
		
		string persistentDataP = Application.persistentDataPath;
		
		string mapPicturesP = Path.Combine(persistentDataP, downloadSourceType);
		mapPicturesP = Path.Combine(mapPicturesP, currentSizeName);
		mapPicturesP = Path.Combine(mapPicturesP, downloadSourceName);
		
		// An existing file ends the call quietly, with no backgroundUpdate event.
		if(!File.Exists(mapPicturesP)) {
			string tmpNowDownload = downloadUrl + downloadSourceName;
			
			try {
					WWWSingleton.Instance.RunRequestGetBytes(tmpNowDownload, SaveBytesAs(downloadSourceType, downloadSourceName));
			} catch(Exception ex) {
				Debug.LogWarning("[GameController] [GetLevelBackgroundIfNeeded] Error. Image [" + tmpNowDownload + "] not downloaded. Error message: " + ex.Message);
			}
			
			return;
		}
	}
	
	
	// Another download may start before this one ends, so each keeps its own folder and file name.
	private EventHandlerWWWBytes SaveBytesAs(string sourceType, string sourceName) {
		// The shared fields keep these values after the save, so later readers of
		// downloadSourceType see the last completed download.
		return delegate(byte[] bytes) {
			downloadSourceType = sourceType;
			downloadSourceName = sourceName;
			SaveBytes(bytes);
		};
	}
	
	public void SaveBytes(byte[] bytes) {
		Debug.Log("[GameController] [SaveBytes]");
		string currentSizeName = retinaProAtlasController.realDeviceName;
		string persistentDataPath = Application.persistentDataPath;
		string mapPicturesPath = Path.Combine(persistentDataPath, downloadSourceType);
		// Each folder level is created only when missing, and File.WriteAllBytes overwrites any
		// earlier file of that name.
		if(!Directory.Exists(mapPicturesPath)) {
			Directory.CreateDirectory(mapPicturesPath);
		}
		mapPicturesPath = Path.Combine(mapPicturesPath, currentSizeName);
		if(!Directory.Exists(mapPicturesPath)) {
			Directory.CreateDirectory(mapPicturesPath);
		}
		mapPicturesPath = Path.Combine(mapPicturesPath, downloadSourceName);
		
		File.WriteAllBytes(mapPicturesPath, bytes);
		
		// For map backgrounds, saving chains the next missing file only when the player's maxLevel
		// is above 20. Otherwise one download happens per GetBackgroundIfNeeded call.
		if(downloadSourceType == "map_09_2014" && UserController.Instance.maxLevel > 20) {
			GetBackgroundIfNeeded();
		}
		
		// Raised once for every file saved. When the chained call finds nothing missing, it raises
		// the event a second time.
		if(backgroundUpdate != null) {
			backgroundUpdate();
		}
		
		return;
	}
	
	/// <summary>
	/// Saves a texture as PNG bytes under whatever source type and name the shared fields hold from
	/// the last request or save.
	/// </summary>
	public void SaveBackgroundPicture(Texture2D texture) {
		Debug.Log("[GameController] [SaveBackgroundPicture]");
		string currentSizeName = retinaProAtlasController.realDeviceName;
		string persistentDataPath = Application.persistentDataPath;
		string mapPicturesPath = Path.Combine(persistentDataPath, downloadSourceType);
		if(!Directory.Exists(mapPicturesPath)) {
			Directory.CreateDirectory(mapPicturesPath);
		}
		mapPicturesPath = Path.Combine(mapPicturesPath, currentSizeName);
		if(!Directory.Exists(mapPicturesPath)) {
			Directory.CreateDirectory(mapPicturesPath);
		}
		mapPicturesPath = Path.Combine(mapPicturesPath, downloadSourceName);
		
		File.WriteAllBytes(mapPicturesPath, texture.EncodeToPNG());
		
		if(downloadSourceType == "map_09_2014" && UserController.Instance.maxLevel > 20) {
			GetBackgroundIfNeeded();
		}
		
		if(backgroundUpdate != null) {
			backgroundUpdate();
		}
		
		return;
	}

	 
	public bool ShowPassFriendPanel() {
		Debug.Log("[GameController] [ShowPassFriendPanel]");
		
		if(Instance.maxLevelAdded == true && UserController.Instance.isFB == true) {
			
			// Reads the friends on the level one below levelFinished and shows the dialog for the
			// first one whose maxLevel equals levelFinished. For example, levelFinished 8 reads
			// level 7 and looks for a friend with maxLevel 8.
			Level levelData = Instance.GetLevel(Instance.levelFinished - 1);
			if(levelData == null) {
				return false;
			}
			
			if(levelData.friendsOnLevel != null) {
				foreach(Friend f in levelData.friendsOnLevel) {
					if(Instance.friends.ContainsKey(f.fid) == true) {
						if(Instance.friends[f.fid].maxLevel == Instance.levelFinished) {
							PassFriendDialog tmpPassFriendDialog = (DialogsController.Instance.GetDialog("PassFriendDialog")) as PassFriendDialog;
							tmpPassFriendDialog.friend = Instance.friends[f.fid];
							DialogsController.Instance.Show(tmpPassFriendDialog.gameObject, false);
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}
	
	private void InitTime() {
		// Whole seconds from a fixed UTC epoch. ToUniversalTime leaves UtcNow unchanged, and the
		// cast truncates the fraction.
		System.TimeSpan difference = System.DateTime.UtcNow.ToUniversalTime() - new System.DateTime(2012, 1, 1, 0, 0, 0);
		startSec = (int)difference.TotalSeconds;
		
	}
	
	private void SoundInit() {
		// Defaults are 0.7 for sound and 1.0 for music, written only when missing and saved once
		// for both.
		if(!PlayerPrefs.HasKey("soundVol")) {
			PlayerPrefs.SetFloat("soundVol", 0.70f);
		}
		
		GameController.Instance.soundVol = PlayerPrefs.GetFloat("soundVol");
		
		if(!PlayerPrefs.HasKey("musicVol")) {
			PlayerPrefs.SetFloat("musicVol", 1.0f);
		}
		PlayerPrefs.Save();
		
		GameController.Instance.musicVol = PlayerPrefs.GetFloat("musicVol");
	}
	
	private void askForReviewDontAskAgainEvent() {
		PlayerPrefs.SetInt("rated", 1);
	}
	
	private void askForReviewRemindMeLaterEvent() {
		// Remind-later stores 10 in "ratedlater", while both other answers store 1 in "rated".
		PlayerPrefs.SetInt("ratedlater", 10);
	}
	
	private void askForReviewWillOpenMarketEvent() {
		PlayerPrefs.SetInt("rated", 1);
	}
	
	private void OnEnable()
	{
		// Keys are seeded with 0 only when missing, so earlier answers survive each enable.
		if(!PlayerPrefs.HasKey("liked")) {
			PlayerPrefs.SetInt("liked", 0);
		}
		
		if(!PlayerPrefs.HasKey("rated")) {
			PlayerPrefs.SetInt("rated", 0);
		}
		
		if(!PlayerPrefs.HasKey("ratedlater")) {
			PlayerPrefs.SetInt("ratedlater", 0);
		}
		
		// Each subscription here has a matching removal in OnDisable, so enabling again does not
		// double the handlers.
		EtceteraAndroidManager.askForReviewDontAskAgainEvent += askForReviewDontAskAgainEvent;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent += askForReviewRemindMeLaterEvent;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent += askForReviewWillOpenMarketEvent;
	}
		
	private void OnDisable()
	{
		EtceteraAndroidManager.askForReviewDontAskAgainEvent -= askForReviewDontAskAgainEvent;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent -= askForReviewRemindMeLaterEvent;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent -= askForReviewWillOpenMarketEvent;
	}

	private void Awake() {
		// Keeps the controller and its data alive through the Start and Loading scene switches
		// that this class triggers.
		DontDestroyOnLoad(transform.gameObject);
	}

	private void OnDestroy() {
		Application.RegisterLogCallback(null);
		
		if(UserController.Instance.isFB) {
			if(FBUserInitedCallback != null) {
				FacebookController.Instance.OnUserAuthenticated -= FBUserInitedCallback;
				FBUserInitedCallback = null;
			}
		}

		// Clears the static field only when it points to this object, so destroying another copy
		// does not drop the live controller.
		if(instance == this) {
			instance = null;
		}
		isAlive = false;
		
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
	}
	private void OnApplicationPause(bool pauseStatus) {
		Debug.Log ("[OnApplicationPause] pauseStatus = " + pauseStatus);
		if (pauseStatus)
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			SetNotifications();
		}
		else
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			// On resume, lives are refreshed only when InitTime has run (startSec above 100), the
			// server address is known and the map scene is showing.
			if(startSec > 100 && string.IsNullOrEmpty(ServerController.Instance.serverAMFURL) == false && Instance.sceneName == "map") {
				ServerController.Instance.RefreshLives();
			}

			UnSetNotifications();
		}
	}
	
	public void UnSetNotifications () {
		Prime31.EtceteraAndroid.checkForNotifications();
	}
	
	private void SetNotifications () {
		Debug.Log("[SetNotifications] UserController.Instance.lives = " + UserController.Instance.lives + " | UserController.Instance.maxLives = " + UserController.Instance.maxLives);
		// No notification is scheduled when lives are already full or unlimited lives are active.
		if(UserController.Instance.lives >= UserController.Instance.maxLives) {
			return;
		}
		
		if(UserController.Instance.unlimTimeLeft > 0) {
			return;
		}
		// Time until full lives is the current life timer plus one full interval for each further
		// missing life. For example, 2 of 5 lives with 300 s left and an 1800 s interval give 300
		// + 2 * 1800 = 3900 s.
		int secondsToFull = Mathf.RoundToInt(UserController.Instance.lifeTimeLeft);
		if(UserController.Instance.lives + 1 < UserController.Instance.maxLives) {
			secondsToFull += Mathf.RoundToInt((UserController.Instance.maxLives - UserController.Instance.lives - 1) * UserController.Instance.lifeTimeDelta);
		}
		
		int minutesToFull = Mathf.RoundToInt((secondsToFull / 60)) + 1;
		
		string titleTag = Config.notification_title;
		string descriptionTag = Config.notification_description;
		
		// The notification fires 10 s after the computed refill time, and its title and
		// description come from Config.
		int notificationId = Prime31.EtceteraAndroid.scheduleNotification((long)(secondsToFull + 10), titleTag, descriptionTag, descriptionTag, string.Empty, -1);
		Debug.Log("[SetNotifications] notificationId = " + notificationId + " | seconds_to_full = " + secondsToFull);
	}
}

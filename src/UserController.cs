/*
 * Holds the signed-in player's profile, currencies, lives and per-level high scores as a
 * persistent singleton. Login identifiers live in PlayerPrefs, so they survive restarts. Server
 * AMF payloads are copied in by FillData, UpdateExtra, InitLives and UpdateAreas, which also push
 * values into GameController UI and level data and raise the update events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Amf;

public class UserController : MonoBehaviour {
    #region public vars
    public event EventHandler OnMaxLevelUpdate;
    public event EventHandler OnUserDataUpdate;

    /// <summary>
    /// True only when the flag is set and a non-empty fbID is stored; setting true without an id
    /// still reads false.
    /// </summary>
    public bool isFB {
        get {
            if (_isFB && !String.IsNullOrEmpty(fbID)) {
                return true;
            }
            return false;
        }
        set {
            _isFB = value;
        }
    }

    bool _isFB = false;

    /// <summary>
    /// Backed by PlayerPrefs; returns null when the key is absent.
    /// </summary>
    public string fbID {
        get {
            if (PlayerPrefs.HasKey("fbID")) {
                return PlayerPrefs.GetString("fbID");
            } else {
                return null;
            }
        }
        set { PlayerPrefs.SetString("fbID", value); }
    }
    public string fbPASS = null;
    public string fbToken = null;

    public string fbNAME;

    public string mobileID {
        get {
            if (PlayerPrefs.HasKey("mobileID")) {
                return PlayerPrefs.GetString("mobileID");
            } else {
                return null;
            }
        }
        set { PlayerPrefs.SetString("mobileID", value); }
    }
    public string mobilePASS;

    /// <summary>
    /// The first read stores SystemInfo.deviceUniqueIdentifier in PlayerPrefs and later reads
    /// return the stored value, so the id stays fixed across runs.
    /// </summary>
    public string deviceID {
        get {
            if (PlayerPrefs.HasKey("deviceUniqueIdentifier")) {
                return PlayerPrefs.GetString("deviceUniqueIdentifier");
            } else {
                PlayerPrefs.SetString("deviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
                return PlayerPrefs.GetString("deviceUniqueIdentifier");
            }
        }
    }
    public string userId = null;
    public string username = null;
    public string photoPath = null;
    public int currentLevel;
    public int maxLevel;
    public int overallScore = 0;
    public List<HighScore> highScores;

    public int zvalue;


    //LIVES
    public int lives = 0;
    public int maxLives = 0;
    public float lifeTimeDelta = 0;
    public float lifeTimeLeft = 0;
    public float unlimTimeLeft = 0;
    public int attemptsPerSession = 0;

    int _coins = 0;
    /// <summary>
    /// Setting Coins or Cash also updates the matching GameController button counter when that
    /// button exists.
    /// </summary>
    public int Coins {
        get { return _coins; }
        set {
            _coins = value;
            if (GameController.Instance.coinsButton != null) {
                GameController.Instance.coinsButton.Counter = value;
            }
        }
    }
    int _cash = 0;
    public int Cash {
        get { return _cash; }
        set {
            _cash = value;
            if (GameController.Instance.cashButton != null) {
                GameController.Instance.cashButton.Counter = value;
            }
        }
    }
    #endregion
    #region singleton
    private static UserController instance;
    /// <summary>
    /// Lazily created on a new GameObject under the controller holder with fbNAME set to Guest;
    /// Awake then keeps it across scene loads.
    /// </summary>
    public static UserController Instance {
        get {
            if (instance == null) {
                GameObject bootstrap = new GameObject();
                instance = bootstrap.AddComponent<UserController>();
                bootstrap.name = "UserController";
                bootstrap.transform.parent = Common.GetControllerHolder();
                instance.fbNAME = "Guest";
            }
            return instance;
        }
    }
    #endregion

    /// <summary>
    /// Restores the Facebook flag from the isFB pref; a nonzero value counts only when an fbID is
    /// stored, and a missing pref leaves it false.
    /// </summary>
    public void Initialize() {
        isFB = false;
        if (PlayerPrefs.HasKey("isFB")) {
            if (PlayerPrefs.GetInt("isFB") != 0 && !String.IsNullOrEmpty(fbID)) {
                isFB = true;
            } else {
                isFB = false;
            }
        }
    }

    /// <summary>
    /// Copies the full profile from a server object; the casts throw if a field is absent or of
    /// another type. Score parsing writes into GameController levels, so those must exist first.
    /// </summary>
    public void FillData(Amf3Object userData) {
        userId = userData["userId"].ToString();
        username = userData["username"].ToString();
        photoPath = userData["photoPath"].ToString();

        currentLevel = (int)userData["currentLevel"];
        maxLevel = (int)userData["maxLevel"];
        overallScore = (int)userData["overallScore"];

        Coins = (int)userData["coins"];
        Cash = (int)userData["cash"];
        zvalue = (int)userData["value"];

        highScores = ParseScores(userData["highScores"].ToString());

        GameController.Instance.InitZonesProgress((string)userData["maps"]);

        // A throwing listener is logged as a warning and does not abort FillData.
        if (OnUserDataUpdate != null) {
            try {
                OnUserDataUpdate();
            } catch (Exception e) {
                Debug.LogWarning("[UserController] [FillData] OnUserDataUpdate Exception: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Refreshes only the currencies; while a level is starting on the map with its dialog open,
    /// the dialog is asked to reselect boosters.
    /// </summary>
    public void UpdateExtra(Amf3Object userData) {
        Coins = (int)userData["coins"];
        Cash = (int)userData["cash"];
        if (GameController.Instance.sceneName == "map" && GameController.Instance.startingLevel && GameController.Instance.levelDialog != null) {
            GameController.Instance.levelDialog.ReselectBoosters();
        }
    }

    /// <summary>
    /// Reads the array's associative part, then lets the lives display reinitialize from these
    /// fields.
    /// </summary>
    public void InitLives(Amf3Array livesData) {
        lives = (int)livesData.AssociativeArray["lives"];
        maxLives = (int)livesData.AssociativeArray["lifeSlots"];
        lifeTimeDelta = (int)livesData.AssociativeArray["lifeTimeDelta"];
        lifeTimeLeft = (int)livesData.AssociativeArray["lifeTimeLeft"];
        unlimTimeLeft = (int)livesData.AssociativeArray["freeLives"];
        if (GameController.Instance.lives != null) {
            GameController.Instance.lives.Init();
        }
    }

    #region maps
    /// <summary>
    /// Updates only zone progress, then notifies OnMaxLevelUpdate listeners with exceptions logged.
    /// </summary>
    public void UpdateAreas(Amf3Array userData) {
        GameController.Instance.InitZonesProgress((string)userData.AssociativeArray["maps"]);

        if (OnMaxLevelUpdate != null) {
            try {
                OnMaxLevelUpdate();
            } catch (Exception e) {
                Debug.LogWarning("UpdateMaxLevel Exception: " + e.Message);
            }
        }
    }
    #endregion

    /// <summary>
    /// Parses comma-separated score-stars pairs in level order, e.g. '1200-3,800-2' gives level 1
    /// 1200 points with 3 stars and level 2 800 points with 2 stars. Block i maps to level i+1, so
    /// a malformed block is logged and skipped without shifting later levels; a non-numeric part
    /// makes int.Parse throw.
    /// </summary>
    List<HighScore> ParseScores(string scores) {
        List<HighScore> scoresList = new List<HighScore>();
        string[] blocks = scores.Split(',');
        for (int i = 0; i < blocks.Length; i++) {
            string[] pairs = blocks[i].Split('-'); // score-stars
            if (pairs.Length == 2) {
                HighScore hs = new HighScore();
                hs.score = int.Parse(pairs[0]);
                hs.stars = int.Parse(pairs[1]);
                scoresList.Add(hs);
                if (GameController.Instance.levels.ContainsKey(i + 1)) {
                    GameController.Instance.levels[i + 1].userTopScore = hs.score;
                    GameController.Instance.levels[i + 1].userStars = hs.stars;
                }
            } else {
                Debug.LogWarning("[UserController] ParseScores Error. blocks[" + i + "] = [" + blocks[i] + "]");
            }
        }
        return scoresList;
    }

    #region UNITY_CALLBACKS
    void Awake() {
        DontDestroyOnLoad(transform.gameObject);
    }

    /// <summary>
    /// Drops all event listeners and clears the static reference only if this is the live instance,
    /// so Instance can recreate it.
    /// </summary>
    void OnDestroy() {
        if (OnMaxLevelUpdate != null) {
            OnMaxLevelUpdate = null;
        }
        if (OnUserDataUpdate != null) {
            OnUserDataUpdate = null;
        }
        if (instance == this) {
            instance = null;
        }
    }
    #endregion
}

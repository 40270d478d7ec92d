/*
 * Runs one level: StartLevel sizes the field from cube size and spacing, builds the board from the
 * level layout or restores a saved one, then sets up the girl, hunter, moves counter and score
 * capsule. Cube generation in Update starts only after InitDelta sets inited and clears paused,
 * and runs while animals remain and no pause flag, blocked touch or open dialog stops it.
 * FinishLevel copies the results into GameController, picks the outcome, pays coins for newly
 * earned stars, unlocks the next level and sends results to ServerController. SaveState writes the
 * board, score and moves to PlayerPrefs when the app is paused mid-level, and StartLevel restores
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLevelController : MonoBehaviour
{
    /// <summary>
    /// Cached on the first Instance access; stays null and is looked up again on later calls while
    /// no object named "GameLevelController" exists.
    /// </summary>
    private static GameLevelController instance;

    /// <summary>
    /// Changed only through PauseByDialog; read through the pausedByDialog property.
    /// </summary>
    private bool _pausedByDialog;
    public bool paused = false;
    public bool pausedByTutorial = false;
    /// <summary>
    /// When false it blocks cube generation; Update sets it back to true after more than 100
    /// frames.
    /// </summary>
    public bool touchAllowed;
    public bool playerIsActive = false;

    public float generationTimeDelta;
    public bool parachuteMode = false;

    public float fieldHeight;
    public int visibleRows;
    public bool isBuyer = false;

    public bool boomerangAllowed = true;
    /// <summary>
    /// Holds -1 until StartLevel copies the level's move count into it.
    /// </summary>
    public int movesLeft = -1;

    public TutorialPanelManager tutorialsManager;
    public GirlManager girl;
    public HunterManager hunter;
    public CapsuleManager capsule;
    public MovesCounterManager movesCounter;
    public Boosters boosterPurchasining;
    public BoosterIngameIconManager boosterPurchasiningIcon;

    /// <summary>
    /// While true, each AddNewCube adds an ice cube instead of a plain color cube.
    /// </summary>
    public bool icyRow=false;
    public int icyRowsSkipped = 0;

    [HideInInspector]
    public int levelId = 0;
    [HideInInspector]
    public bool tutorialMode = false;
    [HideInInspector]
    public TutorialCircleManager tutorialCircle;
    [HideInInspector]
    public bool inited = false;
    [HideInInspector]
    public bool addMovesGiftUsed = false;

    /// <summary>
    /// Start and every AddNewCube reset this; Update compares it with Time.time to space out new
    /// cubes.
    /// </summary>
    public float lastTimeCubeGenerated;

    /// <summary>
    /// True when StartLevel restored a saved board; Tutorials then starts no tutorial.
    /// </summary>
    private bool restored = false;
    /// <summary>
    /// Counts consecutive frames with touchAllowed false; it is reset to 0 whenever touch is
    /// allowed.
    /// </summary>
    private int touchCounter = 0;

    public static GameLevelController Instance
    {
        get
        {
            if (instance ==  null)
            {
                GameObject g = GameObject.Find("GameLevelController");
                if (g != null)
                {
                    instance = g.GetComponent<GameLevelController>();
                    // The controller starts paused on first lookup and stays that way until
                    // InitDelta clears paused.
                    instance.paused = true;
                }else
                {
                    Debug.LogWarning("Cannot find GameObject [GameLevelController]");
                }
            }
            return instance;
        }
    }

    public bool pausedByDialog
    {
        get { return _pausedByDialog; }
    }

    public void ShowStatus()
    {
        if (inited && (CubesController.Instance.animalsOnField > 0) && !Instance.pausedByDialog && !paused)
        {
			if ((Time.time - lastTimeCubeGenerated) >= generationTimeDelta)
			{
			}
		}
	}

    /// <summary>
    /// Called with no arguments it unpauses, because value defaults to false. With true, time
    /// freezes at the end of the current frame through StopTimeInSeconds, and only then are clicks
    /// enabled on the given dialog. With false, timeScale goes back to 1 at once.
    /// </summary>
    public void PauseByDialog(DialogsParent dialog = null, bool value = false)
    {
        _pausedByDialog = value;
        if (_pausedByDialog)
        {
            StartCoroutine(StopTimeInSeconds(dialog, 0.02f));
        }else
        {
            Time.timeScale = 1.0f;
        }
    }

    public void StartLevel()
    {
        int dotSize = GameController.Instance.cubeSize;
        // The horizontal gap is a percent of the cube size. With cubeSize 100 and cubesHSpace 10
        // the gap is 10, so twelve cubes and eleven gaps give fieldHeight 1310. GirlManager.Init
        // uses this value, so it must be set before girl.Init runs.
        float dotSpace = (dotSize * CubesController.Instance.ccm.cubesHSpace) / 100;
        fieldHeight = 12 * dotSize + 11*(dotSpace);

        float dotVSpace = (dotSize * CubesController.Instance.ccm.cubesVSpace) / 100;
        // Counts how many cube rows plus vertical gaps fit on screen, minus 2. With screenHeight
        // 1920, cube 100 and gap 20 this gives floor(16) - 2 = 14.
        visibleRows = Mathf.FloorToInt(GameController.Instance.screenHeight / (dotSize + dotVSpace))-2;

        levelId = GameController.Instance.startLevel;

        // Any id below 1 falls back to level 1, so the lookups below still find a key.
        if (levelId < 1)
        {
            Debug.LogError("[GameLevelController] [StartLevel] LevelId not found in GameLevelController -> StartLevel. Used [1]");
            levelId = 1;
        }
        
        string layout = GameController.Instance.levels[levelId].layout;
        string layoutTutor = GameController.Instance.levels[levelId].layoutTutor;

        restored = false;
        // A positive "levelSaved" (SaveState stores the level id there) rebuilds the board from
        // the saved state and ignores the layout. FinishLevel writes 0 there.
        if (PlayerPrefs.HasKey("levelSaved") && (PlayerPrefs.GetInt("levelSaved") > 0))
        {
            CubesController.Instance.Restore();
            layout = string.Empty;
            restored = true;
        } else
        {
            // Without a layout the method returns before the girl, hunter, counters, touch flags
            // and tries are set up.
            if (string.IsNullOrEmpty(layout))
            {
                Debug.LogError("[GameLevelController] [StartLevel] Cannot load level data");
                return;
            }

            CubesController.Instance.Init(layout, layoutTutor);
        }

        girl.Init();

        hunter.Init(GameController.Instance.levels[levelId].poacherSettings);


        Instance.movesLeft = GameController.Instance.levels[levelId].moves;

        Instance.movesCounter.Init();
        Instance.capsule.maxScore = GameController.Instance.levels[levelId].maxScore;

        // Star thresholds are percents of maxScore, using float division by 100f. With maxScore
        // 5000 and stars[0] = 40, star1 is 2000.
        Instance.capsule.star1 = Mathf.RoundToInt(GameController.Instance.levels[levelId].maxScore / 100f * GameController.Instance.levels[levelId].stars[0]);
        Instance.capsule.star2 = Mathf.RoundToInt(GameController.Instance.levels[levelId].maxScore / 100f * GameController.Instance.levels[levelId].stars[1]);
        Instance.capsule.star3 = Mathf.RoundToInt(GameController.Instance.levels[levelId].maxScore / 100f * GameController.Instance.levels[levelId].stars[2]);

        capsule.Init();

        touchAllowed = true;
        boomerangAllowed = true;

        // An empty status lets FinishLevel work out the outcome itself.
        GameController.Instance.levelFinishedStatus = string.Empty;
        GameController.Instance.maxLevelAdded = false;

        // adding tries number
        int tries = 0;
        // One counter for all levels, raised by each StartLevel that gets past the layout check.
        if (PlayerPrefs.HasKey("levels_tries"))
        {
            tries = PlayerPrefs.GetInt("levels_tries");
        }
        tries++;
        PlayerPrefs.SetInt("levels_tries", tries);
    }
    
    /// <summary>
    /// Only ids with a branch below start a tutorial, and each id matches at most one branch. A
    /// restored level skips all of them. Setting pausedByTutorial stops cube generation in Update
    /// while the tutorial runs.
    /// </summary>
    public void Tutorials()
    {
        if (!restored && (levelId == 1))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial1());
        }
        if (!restored && (levelId == 2))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial2());
				}
        if (!restored && (levelId == 3))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial3());
        }
        if (!restored && (levelId == 4))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial4());
        }
        if (!restored && (levelId == 5))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial5());
        }

        if (!restored && (levelId == 8))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial8());
        }
        if (!restored && (levelId == 10))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial10());
        }
        if (!restored && (levelId == 11))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial11());
        }
        if (!restored && (levelId == 14))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial14());
        }
        if (!restored && (levelId == 18))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial18());
        }
        if (!restored && (levelId == 21))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial21());
        }
        if (!restored && (levelId == 26))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial26());
        }
        if (!restored && (levelId == 31))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial31());
        }
        if (!restored && (levelId == 34))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial34());
        }
        if (!restored && (levelId == 41))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial41());
        }

        if (!restored && (levelId == 42))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial42());
        }
        if (!restored && (levelId == 46))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial46());
        }
        if (!restored && (levelId == 51))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial51());
        }
        if (!restored && (levelId == 61))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial61());
        }
        if (!restored && (levelId == 71))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial71());
        }
        if (!restored && (levelId == 81))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial81());
        }
        if (!restored && (levelId == 91))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial91());
        }
        if (!restored && (levelId == 101))
        {
            pausedByTutorial = true;
            NGUITools.SetActive(tutorialsManager.gameObject, true);
            StartCoroutine(tutorialsManager.StartTutorial101());
        }
    }

    /// <summary>
    /// With showLevelOver false, results are still computed and saved, but no dialog is shown; the
    /// music stops and the map scene loads instead.
    /// </summary>
    public void FinishLevel(bool showLevelOver = true)
    {
        GameController.Instance.levelFinished = levelId;
        GameController.Instance.levelFinishedStars = Instance.capsule.currentStars;
        GameController.Instance.levelFinishedPoints = Instance.capsule.currentScore;
        GameController.Instance.levelAnimalsToSave = CubesController.Instance.animalsToSave;
        // Saved animals are the level total minus those still on the field. For example, 10 to
        // save with 3 left gives 7.
        GameController.Instance.levelAnimalsSaved = CubesController.Instance.animalsToSave - CubesController.Instance.animalsOnField;

        bool sendData = false;
        // If the status was already set elsewhere, this block is skipped. sendData then stays
        // false, and no coins, star records or unlocks are applied.
        if (string.IsNullOrEmpty(GameController.Instance.levelFinishedStatus))
        {
            // Fewer than one star is a "fail" even if the field is clear. Stars earned while
            // animals remain give "nomoves". Only stars with an empty field count as success.
            if(Instance.capsule.currentStars < 1)
            {
                GameController.Instance.levelFinishedStatus = "fail";
            }else if (CubesController.Instance.animalsOnField > 0)
            {
                GameController.Instance.levelFinishedStatus = "nomoves";
            }else
            {
                sendData = true;
                GameController.Instance.levelFinishedStatus = "success";
                if (GameController.Instance.levels.ContainsKey(GameController.Instance.levelFinished + 1))
                {
                    GameController.Instance.levels[GameController.Instance.levelFinished+1].isOpen = true;
                }

                GameController.Instance.levelFinishedCoinsOriginal = GameController.Instance.levelFinishedCoins;
                // CalcFinishCoins compares against the previous best userStars, so it must run
                // before the update just below raises userStars.
                GameController.Instance.levelFinishedCoins += CalcFinishCoins();
                if (GameController.Instance.levels[GameController.Instance.levelFinished].userStars < GameController.Instance.levelFinishedStars)
                {
                    GameController.Instance.levels[GameController.Instance.levelFinished].userStars = GameController.Instance.levelFinishedStars;
                }
                if (GameController.Instance.levels[GameController.Instance.levelFinished].userTopScore < GameController.Instance.levelFinishedPoints)
                {
                    GameController.Instance.levels[GameController.Instance.levelFinished].userTopScore = GameController.Instance.levelFinishedPoints;
                    // The highscore call is made only when the previous top score is beaten.
                    FacebookController.Instance.DoHighscoreCall(GameController.Instance.levelFinishedPoints);
                }

                // Check if this is next level
                if (GameController.Instance.levels.ContainsKey(GameController.Instance.levelFinished + 1))
                {
                    // Update current level
                    if (GameController.Instance.levelFinished + 1 > UserController.Instance.currentLevel)
                    {
                        // currentLevel moves up by one step, not straight to the finished level
                        // plus one.
                        UserController.Instance.currentLevel = UserController.Instance.currentLevel + 1;
                    }

                    // Update max level
                    if (GameController.Instance.levelFinished + 1 > UserController.Instance.maxLevel)
                    {
                        // maxLevelAdded is used further down: it allows the Facebook results call
                        // only when a new level was unlocked.
                        UserController.Instance.maxLevel = GameController.Instance.levelFinished + 1;
                        GameController.Instance.maxLevelAdded = true;
                    }
                }
            } 
        }

        // Results are sent for every outcome; sendData is true only for success.
        ServerController.Instance.SaveLevelResults(GameController.Instance.levelFinished, GameController.Instance.levelFinishedPoints, GameController.Instance.levelFinishedStars, sendData, GameController.Instance.levelFinishedCoins, GameController.Instance.levelFinishedCash, 0);
        // Clears the saved-session marker so the next StartLevel builds from the layout instead of
        // restoring.
        PlayerPrefs.SetInt("levelSaved", 0);
        
        if (showLevelOver)
        {
            // Success already implies at least one star, because fewer stars give "fail" above.
            if (sendData && (GameController.Instance.levelFinishedStars > 0))
            {
                DialogsController.Instance.ShowFinishSuccess(GameController.Instance.levelFinishedStars);

                StartCoroutine(CubesController.Instance.ShowCubesDestroy());

                if (GameController.Instance.maxLevelAdded && UserController.Instance.isFB)
                {
                    FacebookController.Instance.DoResultsGraphCall(
                        GameController.Instance.levelFinished,
                        GameController.Instance.levelFinishedPoints,
                        GameController.Instance.levelFinishedStars);
                }
            }else
            {
                // This branch receives sendData false for fail and nomoves outcomes, and it also
                // covers a status preset before the call.
                DialogsController.Instance.ShowFinishLose(sendData, GameController.Instance.levelFinishedStars);
                NGUITools.SetActive(Instance.hunter.gameObject, false);
                this.girl.SetSad();
            }
        }else
        {
            GameController.Instance.currentMusic.Stop();
            GameController.Instance.LoadLevel("MapScene", 0.1f, true);
        }
    }

    /// <summary>
    /// Cube generation and normal play begin only after this delay, once inited and paused are
    /// updated.
    /// </summary>
    public IEnumerator InitDelta(float time)
    {
        yield return new WaitForSeconds(time);
        inited = true;
        paused = false;
    }

	/// <summary>
	/// Pays only for stars above the previous best. Config.starCoins entries act as cumulative
	/// rewards for 1, 2 and 3 stars. Going from 1 to 3 stars pays starCoins[2] - starCoins[0].
	/// Going from 0 to 3 pays starCoins[2] in full. No improvement pays 0.
	/// </summary>
	private int CalcFinishCoins()
    {
		if (GameController.Instance.levels[GameController.Instance.levelFinished].userStars >= GameController.Instance.levelFinishedStars)
        {
            return 0;
        }
        // A jump of three stars can only be from 0 to 3.
        if ((GameController.Instance.levelFinishedStars - GameController.Instance.levels[GameController.Instance.levelFinished].userStars) == 3)
        {
            return Config.starCoins[2];
        }
        // The branches below cover each remaining rise within 0 to 3 stars. Any other pair falls
        // through to 0.
        if ((GameController.Instance.levelFinishedStars - GameController.Instance.levels[GameController.Instance.levelFinished].userStars) > 0)
        {
            if ((GameController.Instance.levelFinishedStars == 3) && (GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 1))
            {
                return Config.starCoins[2] - Config.starCoins[0];
            }
            if ((GameController.Instance.levelFinishedStars == 3) && (GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 2))
            {
                return Config.starCoins[2] - Config.starCoins[1];
            }
            if ((GameController.Instance.levelFinishedStars == 2) && (GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 1))
            {
                return Config.starCoins[1] - Config.starCoins[0];
            }
            if ((GameController.Instance.levelFinishedStars == 2) && (GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 0))
            {
                return Config.starCoins[1];
            }
            if ((GameController.Instance.levelFinishedStars == 1) && (GameController.Instance.levels[GameController.Instance.levelFinished].userStars == 0))
            {
                return Config.starCoins[0];
            }
        }
        return 0;
    }

    private void Start()
    {
        // timeScale is global, so a 0 left by PauseByDialog in an earlier scene would otherwise
        // carry into this one.
        Time.timeScale = 1.0f;
        lastTimeCubeGenerated = Time.time;
    }

    /// <summary>
    /// Adds exactly one cube per call and restarts the generation timer. hunterActionAllowed is
    /// passed straight to CubesController.
    /// </summary>
    public void AddNewCube(bool hunterActionAllowed = true)
    {
        bool added = false;
        lastTimeCubeGenerated = Time.time;
        if (icyRow)
        {
            added = true;
            CubesController.Instance.AddNewCube(hunterActionAllowed, true, CubeType.color, CubeSpecial.ice);
        }

        if (!added)
        {
            added = true;
            CubesController.Instance.AddNewCube(hunterActionAllowed, true, CubeType.color, CubeSpecial.none);
        }
    }

    public void SaveState()
    {
        // Storing the level id makes "levelSaved" positive, which StartLevel reads as a request to
        // restore.
        PlayerPrefs.SetInt("levelSaved", levelId);

        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        data.AddField("map", CubesController.Instance.GetCubesState());
        data.AddField("mapcolors", CubesController.Instance.GetMapColors());
        data.AddField("savedanimals", CubesController.Instance.GetSavedAnimals());
        data.AddField("score", Instance.capsule.currentScore);
        data.AddField("moves", Instance.movesLeft);

        PlayerPrefs.SetString("stateData", data.print());
        // Writes the prefs to disk right away, which matters when this runs from
        // OnApplicationPause.
        PlayerPrefs.Save();
    }

    public IEnumerator SetPauseIn(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        // The cast gives null if the registered "PauseDialog" is not a PauseDialog, and the next
        // line would then throw.
        PauseDialog dialog = DialogsController.Instance.GetDialog("PauseDialog") as PauseDialog;
        DialogsController.Instance.Show(dialog.gameObject, false);        
    }

    IEnumerator StopTimeInSeconds(DialogsParent dialog, float seconds)
    {
        // Lets the current frame finish rendering before time is frozen. The seconds argument is
        // not read.
        yield return new WaitForEndOfFrame();

        Time.timeScale = 0;

        if (dialog != null)
        {
            dialog.dialogClickAllowed = true;
        }
    }

    private void Update()
    {
        // All of these must hold before a cube is generated: the level is initialized, animals
        // remain, no dialog, tutorial or manual pause is active, touch is allowed and no dialog is
        // open.
        if (inited && (CubesController.Instance.animalsOnField > 0) && !Instance.pausedByDialog && !paused && !pausedByTutorial && touchAllowed && (DialogsController.Instance.OpenedDialogs == 0))
        {
            // Generate new cube periodically
            if ((Time.time - lastTimeCubeGenerated) >= generationTimeDelta) 
            {
                AddNewCube();
            }
        }

        // Reset touchAllowed if not updated in 100 frames
        if (!touchAllowed)
        {
            touchCounter++;
            // touchAllowed goes back to true after 101 consecutive frames with it false, so a
            // missed reset cannot block input and cube generation for good.
            if (touchCounter>100)
            {
                touchCounter = 0;
                touchAllowed = true;
            }
        } else
        {
            touchCounter = 0;
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Saves only while animals remain on the field, that is, while the level is still being
        // played.
        if (pauseStatus && (CubesController.Instance.animalsOnField > 0))
        {
            Instance.SaveState();
        }
    }
}

/*
 * Runs a board of cubes laid out 12 to a row, where field index row*12+column counts from the
 * top-left cell and larger indices sit lower on screen. Init builds the board from a level map
 * string and Restore builds it from saved JSON; either way CreateCubes then spawns a GameObject
 * for each non-empty cell over several frames. A tap goes through CheckBoxTouch, which clears a
 * same-colored group of three or more, scores it and starts RepositionFreeCubes. That coroutine
 * drops unsupported cubes and ice groups, frees animals that reach the bottom, slides groups
 * sideways to close gaps and then hands control to the hunter. New cubes are appended at the end
 * of the field and may become booster bombs, and every move must keep cubesOnField, each Cube's
 * indexOnField and its CubeManager's indexOnField in agreement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reached from other classes through the static Instance property rather than a serialized
/// reference, so exactly one GameObject named "CubesController" is expected in the scene.
/// </summary>
public class CubesController : MonoBehaviour
{
    /// <summary>
    /// Cached result of the scene lookup done by Instance; it stays null until a matching
    /// GameObject is found.
    /// </summary>
    private static CubesController instance;
    public int fieldWidthCubes = 12;
    /// <summary>
    /// Every Cube created since the last Init or Restore, in creation order. Entries are only ever
    /// appended, so an index into this list (the cube's originalId) stays valid for the whole
    /// level; cleared cubes stay here with type empty.
    /// </summary>
    public List<Cube> originalCubes;
    /// <summary>
    /// Maps field index to an index into originalCubes. A value of -1 marks a field with no cube,
    /// for example the slot AddNewCube reserves before filling it or the cell an animal leaves when
    /// it is freed. GetCubeByField treats -1 as an empty cube.
    /// </summary>
    public List<int> cubesOnField;
    /// <summary>
    /// Pending vertical moves gathered during one drop pass, keyed by originalCubes index with the
    /// target field as value; RepositionFreeCubes animates them and rebuilds the dictionary on
    /// every pass.
    /// </summary>
    public Dictionary<int, int> cubesToMoveVertically;
    /// <summary>
    /// Pending sideways moves, in the same key and value form, filled by DoGroupCorrection and
    /// animated at the end of RepositionFreeCubes.
    /// </summary>
    public Dictionary<int, int> cubesToMoveHorizontally;
    public CubesContainerManager ccm;
    /// <summary>
    /// Read as the number of cube animations still running. This class only resets it to zero,
    /// clamps it at zero and waits for it to fall; the counting itself happens in other classes.
    /// </summary>
    public int inDrop;
    /// <summary>
    /// Animals that CheckAnimalsOnGround has released and sent toward the girl.
    /// </summary>
    public int animalsInRun;
    /// <summary>
    /// Animals spawned on the board and not yet released; CreateCubes raises it and
    /// CheckAnimalsOnGround lowers it. RepositionFreeCubes only tries sideways corrections while it
    /// is above zero.
    /// </summary>
    public int animalsOnField;
    /// <summary>
    /// Set by UpdateSpecialsOnScreen when a net cube lies in the rows it scans.
    /// </summary>
    public bool netsOnScreen;
    /// <summary>
    /// Set by UpdateSpecialsOnScreen, and also by AddNewCubeToIndex when a row completes while an
    /// icy row is pending.
    /// </summary>
    public bool iceOnScreen;
    /// <summary>
    /// Total animals in the level: Init counts map animals, while Restore counts the animals left
    /// on the board plus those already saved.
    /// </summary>
    public int animalsToSave;
    // Angles for pretty animal jump
    [HideInInspector]
    public List<int> angles;
    /// <summary>
    /// Connected groups of ice cells found during the current drop pass. Each group moves down as
    /// one block, and DropIcyGroupIfAllowed removes a group once it has moved.
    /// </summary>
    private List<int[]> icyGroups;
    /// <summary>
    /// Color ids that new color cubes draw from at random. Init fills it with 1..gemsNo, and
    /// Restore loads it from the saved "mapcolors" array.
    /// </summary>
    private List<int> levelColors;
    private int cubeScores = 1;
    private float cubeMultyplier = 1.5f;
    /// <summary>
    /// Names of animals that have reached the girl, in order; GetSavedAnimals writes them out and
    /// RestoreSavedAnimals recreates them.
    /// </summary>
    private List<AnimalName> savedAnimals;
    /// <summary>
    /// Each bomb counter holds the rows left before AddNewCube may turn a new cube into that bomb.
    /// A completed row lowers all three counters by one, and a spawned bomb re-rolls its own
    /// counter in the Config range.
    /// </summary>
    private int colorBombCounter = 0;
    private int radiusBombCounter = 0;
    private int starBombCounter = 0;
    /// <summary>
    /// Cubes added since the last completed row; reaching 12 counts as a completed row even when
    /// the field index is not at the end of a row.
    /// </summary>
    private int boxesAddedInRow = 0;
    /// <summary> 
    /// Special bomb boesters config
    /// </summary>
    private int bonusBoxRate = 5;
    /// <summary> 
    /// contains last granades aoe fields
    /// </summary>
    private Queue<int> lastGranadeField;
    /// <summary>
    /// Lock for RepositionFreeCubes: a new run waits frame by frame while an earlier run still
    /// holds it, so two drop passes never edit the field at the same time.
    /// </summary>
    private bool inRepositionFreeCubes;

    /// <summary>
    /// Returns null when no GameObject named "CubesController" exists, so callers during scene
    /// setup may get null.
    /// </summary>
    public static CubesController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = GameObject.Find("CubesController");
                if (go != null)
                {
                    instance = go.GetComponent<CubesController>();
                }
            }
            return (instance);
        }
    }

    /// <summary>
    /// Builds 12 jump values in 1..5 in which no value repeats the one before it, and an edge value
    /// (1 or 5) is always followed by one from 2..4. Random.Range with ints excludes its upper
    /// bound, so Range(2, 5) yields 2, 3 or 4. Example: 3, 5, 2, 1, 4 is valid, but 5 followed by 1
    /// is not.
    /// </summary>
    public void InitAngles()
    {
        // Keeps an existing list, so Init and Restore called again during a session reuse the same
        // angles.
        if (angles != null && angles.Count > 0) return;

        angles = new List<int>();
        bool noCenter = false;
        int prev = 0;
        do
        {
            int r = 0;
            if (noCenter)
                r = UnityEngine.Random.Range(2, 5);
            else
                r = UnityEngine.Random.Range(1, 6);
            // A draw equal to the previous value is dropped and drawn again, so the loop runs
            // until 12 values have been accepted, not for 12 draws.
            if (r != 0 && r != prev)
            {
                angles.Add(r);
                if (r == 1 || r == 5)
                    noCenter = true;
                else
                    noCenter = false;
                prev = r;
            }

        } while (angles.Count < 12);
    }

    /// <summary>
    /// Builds the board from text. levelMap holds rows separated by commas, with cells in a row
    /// separated by single spaces, and tutorMap may override colors cell by cell. Field indices are
    /// given in reading order, so a 12-column map yields rows that match the 12-wide grid used
    /// everywhere else. The method ends by seeding bombs and starting CreateCubes, which spawns
    /// objects over the next frames, so the board is not fully visible when Init returns.
    /// </summary>
    public void Init(string levelMap, string tutorMap)
    {
        InitAngles();
        savedAnimals = new List<AnimalName>();
        animalsToSave = 0;
        levelColors = new List<int>();
        // Colors run from 1 to the level's gemsNo; for example, gemsNo 4 gives [1, 2, 3, 4].
        for (int i = 1; i <= GameController.Instance.levels[GameLevelController.Instance.levelId].gemsNo; i++)
        {
            levelColors.Add(i);
        }
        originalCubes = new List<Cube>();
        cubesOnField = new List<int>();

        var rows = levelMap.Split(',');
        int indexCounter = 0;

        for (int row = 0; row < rows.Length; row++)
        {
            // Trim drops spaces around each comma-separated row, so "o o, a o" splits the same way
            // as "o o,a o".
            var cols = rows[row].Trim().Split(' ');

            for (int cl = 0; cl < cols.Length; cl++)
            {
                // Every map cell becomes a Cube, including empty ones, so field i and
                // originalCubes index i line up after Init.
                Cube mapCube = new Cube();
                mapCube.active = true;
                mapCube.indexOnField = indexCounter;
                mapCube.originalId = indexCounter;
                // Cell codes: "-" empty, "o" plain color, "a" or "A" animal, "*" ice, "n" net, and
                // "$" a color cube forced to become a bonus box in CreateCubes. Any other token is
                // treated as empty.
                switch (cols[cl])
                {
                    case "-":
                        mapCube.type = CubeType.empty;
                        break;
                    case "o":
                        mapCube.type = CubeType.color;
                        mapCube.special = CubeSpecial.none;
                        break;
                    case "A":
                    case "a":
                        mapCube.type = CubeType.animal;
                        // Random.Range(0, 6) picks one of the first six AnimalName values.
                        mapCube.animalName = (AnimalName)UnityEngine.Random.Range(0, 6);
                        animalsToSave++;
                        break;
                    case "*":
                        mapCube.type = CubeType.color;
                        mapCube.special = CubeSpecial.ice;
                        break;
                    case "n":
                        mapCube.type = CubeType.color;
                        mapCube.special = CubeSpecial.net;
                        break;
                    case "$":
                        mapCube.type = CubeType.color;
                        mapCube.special = CubeSpecial.definitelybonus;
                        break;
                    default:
                        mapCube.type = CubeType.empty;
                        break;
                }
                // Ice, net and "$" cells are color cubes too, so each gets a random level color
                // here.
                if(mapCube.type == CubeType.color)
                {
                    mapCube.color = levelColors[UnityEngine.Random.Range(0, levelColors.Count)];
                }
                originalCubes.Add(mapCube);
                // After Init every field maps to the cube with the same index; later moves break
                // this identity.
                cubesOnField.Add(indexCounter);
                indexCounter++;
            }
        }

        // The tutor map uses the same row and cell layout as levelMap. A number n sets the cube's
        // color to levelColors[n-1]; for example, "2" gives levelColors[1], while tokens that are
        // not numbers keep the random color. Cells are matched by position only, so the tutor map
        // should not have more cells than the level map.
        if (!string.IsNullOrEmpty(tutorMap))
        {
            rows = tutorMap.Split(',');
            indexCounter = 0;
            for (int row = 0; row < rows.Length; row++)
            {
                var cols = rows[row].Trim().Split(' ');

                for (int cl = 0; cl < cols.Length; cl++)
                {
                    int colorIndex = -1;
                    if (int.TryParse(cols[cl], out colorIndex))
                    {
                        if (colorIndex - 1 < levelColors.Count)
                            originalCubes[indexCounter].color = levelColors[colorIndex - 1];
                    }
                    indexCounter++;
                }
            }
        }

        // Init sets 1.25 while Restore sets 0.6; the value is only stored here for
        // GameLevelController.
        GameLevelController.Instance.generationTimeDelta = 1.25f;

        // Random.Range with ints excludes the maximum, so each counter starts in [bomb_min_rows,
        // bomb_max_rows - 1].
        colorBombCounter = UnityEngine.Random.Range(Config.bomb_min_rows, Config.bomb_max_rows );
        radiusBombCounter = UnityEngine.Random.Range(Config.bomb_min_rows, Config.bomb_max_rows );
        starBombCounter = UnityEngine.Random.Range(Config.bomb_min_rows, Config.bomb_max_rows );

        // Runs before CreateCubes so that cubes turned into bombs already have type bomb when
        // CreateCubes picks their prefab and attaches a BombManager.
        SetFirstBoosters();

        StartCoroutine(CreateCubes());
    }

    /// <summary>
    /// Rebuilds the board from the JSON in PlayerPrefs "stateData", whose "map" entries have the
    /// shape GetCubesState writes and whose "mapcolors" and "savedanimals" match GetMapColors and
    /// GetSavedAnimals. A missing or malformed "map" or "mapcolors" stops the restore, while a bad
    /// "score" or "moves" is only logged. Score, moves and saved animals are applied later by
    /// coroutines, and bomb seeding via SetFirstBoosters is skipped because restored bombs come
    /// from the map itself.
    /// </summary>
    public void Restore()
    {
        InitAngles();
        JSONObject stateData = new JSONObject(PlayerPrefs.GetString("stateData"));

        // Returns before any board state is touched, so only the angles from InitAngles have been
        // prepared at this point.
        if (stateData["map"] == null || stateData["map"].type != JSONObject.Type.ARRAY)
        {
            Debug.LogError("[CubesController] [Restore] key 'map' not found or has incorrect format in 'stateData'");
            return;
        }

        levelColors = new List<int>();

        // This check runs after levelColors was reset, so a failure here leaves an empty color
        // list.
        if (stateData["mapcolors"] == null || stateData["mapcolors"].type != JSONObject.Type.ARRAY)
        {
            Debug.LogError("[CubesController] [Restore] key 'mapcolors' not found or has incorrect format in 'stateData'");
            return;
        }

        for (int i = 0; i < stateData["mapcolors"].list.Count; i++)
        {
            levelColors.Add((int)stateData["mapcolors"][i].n);
        }


        savedAnimals = new List<AnimalName>();
        // Saved animals are optional; when present they are parsed by enum name in key order and
        // recreated near the girl after a short delay.
        if (stateData["savedanimals"] != null && stateData["savedanimals"].type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < stateData["savedanimals"].keys.Count; i++)
            {
                String theKey = stateData["savedanimals"].keys[i].ToString();
                savedAnimals.Add((AnimalName)Enum.Parse(typeof(AnimalName), stateData["savedanimals"][theKey].str));
            }
            StartCoroutine(RestoreSavedAnimals());
        }

        if (stateData["score"] == null || stateData["score"].type != JSONObject.Type.NUMBER)
        {
            Debug.LogError("[CubesController] [Restore] key 'score' not found or has incorrect format in 'stateData'");
        }
        else
        {
            // Score and moves are added after a one-second wait in their coroutines, not during
            // this call.
            StartCoroutine(RestoreScore((int)stateData["score"].n));
        }

        if (stateData["moves"] == null || stateData["moves"].type != JSONObject.Type.NUMBER)
        {
            Debug.LogError("[CubesController] [Restore] key 'moves' not found or has incorrect format in 'stateData'");
        }
        else
        {
            StartCoroutine(RestoreMoves((int)stateData["moves"].n));
        }

        originalCubes = new List<Cube>();
        cubesOnField = new List<int>();

        // Fills cubesOnField with 0..n-1 first so that the assignment below can write any saved
        // field index without going out of range.
        for (int i = 0; i < stateData["map"].list.Count; i++)
        {
            cubesOnField.Add(i);
        }

        for (int i = 0; i < stateData["map"].list.Count; i++)
        {
            Cube restoreCube = new Cube();
            // Saved field index; because GetCubesState writes entries in field order, this usually
            // equals i.
            restoreCube.indexOnField = (int)stateData["map"][i]["field"].n;
            CubeType type = (CubeType)Enum.Parse(typeof(CubeType), stateData["map"][i]["type"].str);
            restoreCube.type = type;
            restoreCube.originalId = i;

            // Points the saved field at cube i, rebuilding the field-to-cube map from the saved
            // data.
            cubesOnField[restoreCube.indexOnField] = i;

            // Empty entries carry only field and type in the saved data, so nothing else is read
            // for them.
            if (type == CubeType.empty)
            {
                originalCubes.Add(restoreCube);
            }
            else
            {
                restoreCube.active = stateData["map"][i]["active"].b;
                restoreCube.color = (int)stateData["map"][i]["color"].n;
                restoreCube.isSpecialBox = stateData["map"][i]["isSpecialBox"].b;
                // Enum.Parse throws on unknown names, so a corrupted map entry stops the restore
                // partway through.
                restoreCube.animalName = (AnimalName)Enum.Parse(typeof(AnimalName), stateData["map"][i]["animalName"].str);
                restoreCube.special = (CubeSpecial)Enum.Parse(typeof(CubeSpecial), stateData["map"][i]["special"].str);

                originalCubes.Add(restoreCube);

                if (restoreCube.type == CubeType.animal)
                {
                    // Counts animals still on the board; RestoreSavedAnimals later adds one for
                    // each already saved animal.
                    animalsToSave++;
                }
            }
        }


        GameLevelController.Instance.generationTimeDelta = 0.6f;

        // Bomb counters are rolled again rather than saved, so the rows until the next bomb differ
        // after a restore.
        colorBombCounter = UnityEngine.Random.Range(Config.bomb_min_rows, Config.bomb_max_rows );
        radiusBombCounter = UnityEngine.Random.Range(Config.bomb_min_rows, Config.bomb_max_rows );
        starBombCounter = UnityEngine.Random.Range(Config.bomb_min_rows, Config.bomb_max_rows );

        StartCoroutine(CreateCubes());

        // Snaps the container to its resting position at once, while CreateCubes is still spawning
        // objects over the coming frames.
        ccm.CorrectPosition(0);
        StartCoroutine(GameLevelController.Instance.SetPauseIn(1.0f));
    }

    /// <summary>
    /// Spawns GameObjects for every non-empty cube in originalCubes and wires up its managers. The
    /// work is spread over frames, pausing after the 6th and 12th placed cube of each batch of 12.
    /// The container animation runs alongside for 0.12 s per 12 cubes; 120 cubes, for example, give
    /// 1.2 s.
    /// </summary>
    IEnumerator CreateCubes()
    {
        // для старта анимации дождя, анимация близится к конечной
        yield return new WaitForSeconds(0.05f);
        float duration = originalCubes.Count / 12f * 0.12f;

        ccm.AnimatePosition(ccm.GetActualPosition(0), duration, true);

        int breakCounter = 0;
        int breakDelta = 12;
        int lines = 0;

        for (int i = 0;  i < originalCubes.Count; i++) {
            // Empty cubes get no GameObject, so their go stays unset; code that reads .go checks
            // it where empties may appear.
            if (originalCubes [i].type == CubeType.empty) {
                continue;
            }

            if (originalCubes [i].type == CubeType.animal) {
                // Animals use animalObject, while color and bomb cubes share cubeObject and differ
                // by the components added below.
                originalCubes [i].go = UnityEngine.Object.Instantiate (ccm.animalObject);
            }
            if (originalCubes [i].type == CubeType.color || originalCubes [i].type == CubeType.bomb) {
                originalCubes [i].go = UnityEngine.Object.Instantiate (ccm.cubeObject);
            }

            originalCubes [i].go.name = "Cube_" + (i + 1).ToString ();
            originalCubes [i].go.transform.parent = ccm.gameObject.transform;
            originalCubes [i].go.transform.localScale = new Vector3 (1f, 1f, 1f);
            // Animals are placed at z -1 by GetCubePosition; all other types stay at z 0.
            originalCubes [i].go.transform.localPosition = GetCubePosition (originalCubes [i].indexOnField, originalCubes [i].type);
            originalCubes [i].depth = GetCubeDepth (originalCubes [i]);
            originalCubes [i].cubeManager = originalCubes [i].go.GetComponent<CubeManager> ();
            originalCubes [i].cubeManager.indexOnField = originalCubes [i].indexOnField;

            // Inactive cubes, such as those restored with active false, are drawn at 30 percent
            // opacity until FixBoxesAlpha marks them active.
            if (!originalCubes[i].active)
            {
                originalCubes[i].cubeManager.sprite.alpha = 0.3f;
            }


            if (originalCubes[i].type == CubeType.animal)
            {
                animalsOnField++;
                originalCubes[i].animalManager = originalCubes[i].go.AddComponent<AnimalManager> ();
                originalCubes[i].animalManager.cube = originalCubes[i];
            }

            // check for boxes
            if (originalCubes[i].type == CubeType.color)
            {
                originalCubes[i].boxManager = originalCubes[i].go.AddComponent<BoxManager> ();
                originalCubes[i].boxManager.cube = originalCubes[i];
                // A "$" map cell always becomes a bonus box and has its special cleared, so it
                // then behaves like a plain cube. Other color cubes become bonus boxes with the
                // bonusBoxRate chance.
                if (originalCubes[i].special == CubeSpecial.definitelybonus)
                {
                    originalCubes[i].isSpecialBox = true;
                    originalCubes[i].special = CubeSpecial.none;
                }
                else if (UnityEngine.Random.Range(1, 101) < bonusBoxRate)
                {
                    originalCubes[i].isSpecialBox = true;
                }
            }

            // check for booms
            if (originalCubes[i].type == CubeType.bomb)
            {
                originalCubes[i].bombManager = originalCubes[i].go.AddComponent<BombManager> ();
                originalCubes[i].bombManager.cube = originalCubes[i];
            }

            NGUITools.SetActive(originalCubes[i].go, true);

            breakCounter++;

            // Yields once at the 6th cube and again at the 12th, so about two frames pass per 12
            // placed cubes.
            if(breakCounter == 6)
                yield return new WaitForEndOfFrame();

            if(breakCounter >= breakDelta)
            {
                yield return new WaitForEndOfFrame();
                breakCounter = 0;
                lines += 1;
            }
        }
        yield return new WaitForEndOfFrame();

        // Runs after all objects exist so the net and ice flags reflect the finished board.
        UpdateSpecialsOnScreen();
    }

    /// <summary>
    /// Adds the new cube in the grid.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="hunterActions">If set to <c>true</c> hunter actions.</param>
    public void AddNewCubeToIndex(int index, bool hunterActions, bool checkNewRow = true, CubeType type = CubeType.color, CubeSpecial special = CubeSpecial.none)
    {
        // Builds a new cube at an existing field slot, which the caller must have created
        // (AddNewCube appends a -1 slot; RepositionFreeCubesColumn appends empty cubes). The cube
        // always uses the cubeObject prefab, starts at 30 percent opacity and is not marked active
        // here. When it completes a row, the method also advances the bomb counters, scrolls the
        // container, unstuns animals and steps the ice-row schedule.
        Cube newCube = new Cube();
        newCube.indexOnField = index;
        newCube.type = type;
        newCube.special = special;
        // The color is drawn even for bombs; DoColorBomb later uses the bomb's own color to choose
        // its targets.
        newCube.color = levelColors[UnityEngine.Random.Range(0, levelColors.Count)];

        originalCubes.Add(newCube);

        if (checkNewRow) {
            // Only counted when checkNewRow is true, so cubes added with checkNewRow false never
            // complete a row through this counter.
            boxesAddedInRow++;
        }
        // The new cube goes at the end of originalCubes, so its originalId equals its list index
        // like every other cube.
        int indexInArray = originalCubes.Count - 1;

        cubesOnField[index] = indexInArray;

        originalCubes[indexInArray].originalId = indexInArray;
        originalCubes[indexInArray].go = (UnityEngine.Object.Instantiate(ccm.cubeObject));

        originalCubes[indexInArray].go.name = "Cube_" + (indexInArray + 1).ToString();
        originalCubes[indexInArray].go.transform.parent = ccm.gameObject.transform;
        originalCubes[indexInArray].go.transform.localScale = new Vector3(1f, 1f, 1f);
        originalCubes[indexInArray].go.transform.localPosition = GetCubePosition(originalCubes[indexInArray].indexOnField);
        originalCubes[indexInArray].depth = GetCubeDepth(originalCubes[indexInArray]);
        originalCubes[indexInArray].cubeManager = originalCubes[indexInArray].go.GetComponent<CubeManager>();
        originalCubes[indexInArray].cubeManager.indexOnField = index;
        originalCubes[indexInArray].cubeManager.sprite.alpha = 0.3f;

        if (originalCubes[indexInArray].type == CubeType.color)
        {
            NGUITools.SetActive(originalCubes[indexInArray].go, true);

            // check for boxes
            originalCubes[indexInArray].boxManager = originalCubes[indexInArray].go.AddComponent<BoxManager>();
            originalCubes[indexInArray].boxManager.cube = originalCubes[indexInArray];
            if (UnityEngine.Random.Range(1, 101) < bonusBoxRate)
            {
                originalCubes[indexInArray].isSpecialBox = true;
            }
        }

        // check for booms
        if (originalCubes[indexInArray].type == CubeType.bomb)
        {
            originalCubes[indexInArray].bombManager = originalCubes[indexInArray].go.AddComponent<BombManager>();
            originalCubes[indexInArray].bombManager.cube = originalCubes[indexInArray];
        }

        NGUITools.SetActive(originalCubes[indexInArray].go, true);

        // A row counts as complete when the cube lands in the last column, e.g. index 35 gives 36
        // % 12 == 0, or when 12 counted cubes have been added. Either way the per-row counter
        // starts again from zero.
        if ((checkNewRow && (index + 1) % 12 == 0) || boxesAddedInRow >= 12)
        {
            boxesAddedInRow = 0;
            colorBombCounter--;
            starBombCounter--;
            radiusBombCounter--;
            CubesController.Instance.ccm.CorrectPositionAnimated(0, 0);
            // Each completed row frees stunned animals in the second-to-last full row.
            UnstunAnimalsIfNeeded();

            // Ice rows alternate with skipped rows. A pending icyRow is consumed by setting
            // iceOnScreen; otherwise the skip count grows until it reaches the level's iceRate,
            // which sets icyRow again and launches the hunter's big snowball. With iceRate 3, for
            // example, the third completed row without ice triggers it, and an iceRate of 0 never
            // does.
            if (GameLevelController.Instance.icyRow)
            {
                CubesController.Instance.iceOnScreen = true;
                GameLevelController.Instance.icyRow = false;
            }
            else
            {
                GameLevelController.Instance.icyRowsSkipped++;
                if (GameLevelController.Instance.icyRowsSkipped > 0 && GameController.Instance.levels[GameLevelController.Instance.levelId].iceRate > 0 &&
                    GameLevelController.Instance.icyRowsSkipped >= GameController.Instance.levels[GameLevelController.Instance.levelId].iceRate)
                {
                    GameLevelController.Instance.icyRowsSkipped = 0;
                    GameLevelController.Instance.icyRow = true;
                    StartCoroutine(GameLevelController.Instance.hunter.BigSnowball());
                }
            }
        }
    }

    /// <summary>
    /// Adds the new cube in the grid.
    /// </summary>
    /// <param name="hunterActions">If set to <c>true</c> hunter actions.</param>
    public void AddNewCube(bool hunterActions = true, bool checkNewRow = true, CubeType type = CubeType.color, CubeSpecial special = CubeSpecial.none)
    {
        // if need to add new row - add last cube
        int index = cubesOnField.Count;
        // Reserves the next field with -1 so that AddNewCubeToIndex can write cubesOnField[index]
        // without going out of range.
        cubesOnField.Add(-1);

        // The three bomb checks run in a fixed order, and the first one that fires sets special,
        // which stops the later checks; a cube therefore becomes at most one bomb, with color
        // bombs tried first. A caller-supplied special also skips all three checks.
        if (special == CubeSpecial.none && GameController.Instance.colorBombBoost && colorBombCounter <= 0 && IsBoosterAllowed())
        {
            type = CubeType.bomb;
            special = CubeSpecial.colorbomb;
            colorBombCounter = UnityEngine.Random.Range(Config.bomb_min_rows, Config.bomb_max_rows );
        }

        if (special == CubeSpecial.none && GameController.Instance.radiusBombBoost && radiusBombCounter <= 0 && IsBoosterAllowed())
        {
            type = CubeType.bomb;
            special = CubeSpecial.radiusbomb;
            radiusBombCounter = UnityEngine.Random.Range(Config.bomb_min_rows, Config.bomb_max_rows );
        }

        if (special == CubeSpecial.none && GameController.Instance.starBombBoost && starBombCounter <= 0 && IsBoosterAllowed())
        {
            type = CubeType.bomb;
            special = CubeSpecial.starbomb;
            starBombCounter = UnityEngine.Random.Range(Config.bomb_min_rows, Config.bomb_max_rows );
        }

        AddNewCubeToIndex(index, hunterActions, checkNewRow, type, special);
    }

    /// <summary>
    /// Rolls whether a bomb may appear, weighted by the new cube's column. offset is
    /// cubesOnField.Count mod 12 (the count already includes the reserved slot), halved by integer
    /// division when it lies in 2..9. Examples: offset 0 gives 0/120, so never; offset 1 gives
    /// 10/120; offset 6 becomes 3 and gives 30/120; offset 11 gives 110/120.
    /// </summary>
    private bool IsBoosterAllowed()
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int offset = cubesOnField.Count - fullRows * 12;
        if (offset > 1 && offset < 10) {
            offset = offset / 2;   
        }
        if (UnityEngine.Random.Range(0, 120) < offset * 10)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Sets the cube to empty.
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetCubeEmpty(int index)
    {
        if (index < cubesOnField.Count)
        {
            int originalCubeIndex = cubesOnField[index];
            if (originalCubeIndex > -1 && originalCubeIndex < originalCubes.Count)
            {
                originalCubes[originalCubeIndex].type = CubeType.empty;
                originalCubes[originalCubeIndex].color = 0;
                originalCubes[originalCubeIndex].special = CubeSpecial.none;
            }
        }
    }

    /// <summary>
    /// Get the cube from field.
    /// </summary>
    /// <returns>The cube by field.</returns>
    /// <param name="field">Index on field</param>
    public Cube GetCubeByField(int field)
    {
        int index = -1;
        if (field < cubesOnField.Count)
        {
            try
            {
                index = cubesOnField[field];
            }
            catch (Exception ex)
            {
                Debug.LogWarning("GetCubeByField Exception: " + ex.Message);
            }
        }

        if (index < 0)
        {
            Cube emptyCube = new Cube();
            emptyCube.type = CubeType.empty;

            return (emptyCube);
        }

        return (originalCubes[index]);
    }


    /// <summary>
    /// Check for boxes in group
    /// Method is called from BoxManager.OnPress and get pressed box index
    /// </summary>
    /// <param name="pressedId"></param>
    public void CheckBoxTouch(int indexOnField)
    {
        // Clamps the animation counter so that a negative value cannot keep later waits on inDrop
        // > 0 from ending.
        if (Instance.inDrop < 0) Instance.inDrop = 0;

        // do not allow moves, if there are no moves left
        if (GameLevelController.Instance.movesLeft <= 0)
        {
            GameLevelController.Instance.movesCounter.CheckMovesLeft();
            return;
        }

        int cubeIndex = cubesOnField[indexOnField];

        // The tap is refused only when both conditions hold: the cube is not a plain color type
        // and it carries a special, which covers bombs.
        if (originalCubes[cubeIndex].type != CubeType.color && originalCubes[cubeIndex].special != CubeSpecial.none)
        {
            // animals and specials can't match!
            return;
        }

        // get neigbors
        int[] toKill = GetGroupIds(indexOnField);
        if (toKill.Length < 3)
            return;

        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match);

        // there is minus move
        GameLevelController.Instance.movesCounter.MinusMove();

        // wait until dimm is ended
        GameLevelController.Instance.touchAllowed = false;

        int scored = 0;
        int scoredBonuses = 0;
        // Nets and ice of the matching color are killed along with the rest but add nothing to the
        // score; a bonus box adds to both counts.
        for (int i = 0; i < toKill.Length; i++)
        {
            if (GetCubeByField(toKill[i]).special == CubeSpecial.none)
            {
                scored++;
                if (GetCubeByField(toKill[i]).isSpecialBox)
                {
                    scoredBonuses++;
                }
            }
            // kill boxes
            GetCubeByField(toKill[i]).boxManager.KillBox("touch", false);
        }

        // Scores are added before the drop pass, using per-tile points, not bomb points.
        AddScores(scored, scoredBonuses);

        StartCoroutine(RepositionFreeCubes(true, false, 0.1f));
    }

    /// <summary>
    /// Recalculate all positions on grid.
    /// </summary>
    public IEnumerator RepositionFreeCubes(bool allowHunterAction = true, bool finishAnimation = false, float dropPause = 0.1f)
    {
        // wait until previous reposition is finished
        int inDropTimer1 = 0;
        // Waits with no frame limit, so a run that never clears the lock blocks every later
        // reposition.
        while (inRepositionFreeCubes) {
            inDropTimer1++;
            yield return new WaitForEndOfFrame ();
        }

        inRepositionFreeCubes = true;
        inDrop = 0;

        // check for full rows
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);

        do
        {
            // clear object for drop and append to drop
            icyGroups = new List<int[]>();
            cubesToMoveVertically = new Dictionary<int, int>();
            cubesToMoveHorizontally = new Dictionary<int, int>();

            // start index
            int i = (fullRows - 1) * 12 - 1;

            // drop all free boxes
            do
            {
                // refresh icy groups
                if ((i + 1) % 12 == 0 && icyGroups.Count > 0)
                {
                    int currentRow = (int)Mathf.Floor((i + 1) / 12);
                    if (DropIcyGroupIfAllowed(currentRow))
                    {
                        i = (fullRows - 1) * 12 - 1;
                        continue;
                    }
                }
                // check if box has a free bottom position
                if ((GetCubeByField(i).type != CubeType.empty) && (GetCubeByField(i).special != CubeSpecial.ice) && (GetCubeByField(i + 12).type == CubeType.empty))
                {
                    // GetDropIndex goes to the lowest reachable empty field, so a cube falls
                    // several rows in one move. Scanning from the bottom up means the cubes below
                    // have already settled.
                    int dropIndex = GetDropIndex(i);
                    MoveTo(i, dropIndex);
                    // Keyed by the cube's originalCubes index, so a cube moved twice in one pass
                    // keeps only its final target.
                    cubesToMoveVertically[cubesOnField[dropIndex]] = dropIndex;
                }
                // refresh icy groups
                if (GetCubeByField(i).special == CubeSpecial.ice && !IsCubeInIcyGroups(i))
                {
                    icyGroups.Add(GetIcyGroupIds(i));
                }

                i--;

                // drop last ice groups or empty column
                if (i == 0 && icyGroups.Count > 0 && DropIcyGroupIfAllowed(0))
                {
                    i = (fullRows - 1) * 12 - 1;
                }
            }
            while (i >= 0);

            // start animation
            if (cubesToMoveVertically.Count > 0)
            {
                SoundEffectsController.Instance.PlayEffectDelay(soundEffectsTypes.game_dropGem, 0.1f);
                // drop BUTTONS
                if (!finishAnimation && dropPause > 0)
                {
                    // finishAnimation skips the pause so end-of-level moves start at once.
                    yield return new WaitForSeconds(dropPause);
                }

                int currentRow = 0;
                int row = 0;

                foreach (KeyValuePair<int, int> entry in cubesToMoveVertically)
                {
                    row = (int)Mathf.Floor((entry.Value + 1) / 12);

                    if (row != currentRow)
                    {
                        currentRow = row;
                    }
                    try
                    {
                        if (entry.Key < originalCubes.Count && originalCubes[entry.Key] != null && originalCubes[entry.Key].type != CubeType.empty)
                        {
                            originalCubes[entry.Key].cubeManager.AnimateTo(entry.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("get from originalCubes Exception: " + ex.Message);
                    }
                }

                // check if inDrop > 0 delete only 40 frames
                int inDropTimer = 0;
                // Waits at most 40 frames for the animations to report back, then forces inDrop to
                // zero so the next pass is never held back by a lost count.
                while (inDrop > 0 && inDropTimer < 40) {
                    inDropTimer++;
                    yield return new WaitForEndOfFrame ();
                }
                inDrop = 0;
            }

            // animal is in the air. do again
        } while (!finishAnimation && CheckAnimalsOnGround());

        if (!finishAnimation)
        {
            // check empty columns in the end or start dropping
            if (animalsOnField > 0)
            {

                // find visible empy column
                bool baseExists = false;
                // Walks the bottom full row from left to right. An empty cell in columns 1..10
                // that comes after a non-empty cell is a gap with cubes on its left, which
                // TrySmartCorrection may close by shifting a connected zone.
                int startCube = (fullRows - 1) * 12;
                for (int columnIndex = 0; columnIndex < 12; columnIndex++)
                {
                    int checkCubeIndex = startCube + columnIndex;
                    if (GetCubeByField(checkCubeIndex).type == CubeType.empty)
                    {
                        if (baseExists && columnIndex > 0 && columnIndex < 11)
                        {
                            // need to correct horizontally
                            if (TrySmartCorrection(columnIndex))
                            {
                            }
                        }
                    }
                    else
                    {
                        baseExists = true;
                    }

                }

                // check if some cubes are moving
                if (cubesToMoveHorizontally.Count > 0)
                {
                    // drop CUBES
                    SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_compactSlide);

                    // Animates the shifts that DoGroupCorrection already wrote into cubesOnField,
                    // keyed by originalCubes index.
                    foreach (KeyValuePair<int, int> entry in cubesToMoveHorizontally)
                    {
                        if (entry.Key < originalCubes.Count && originalCubes[entry.Key].type != CubeType.empty)
                        {
                            originalCubes[entry.Key].cubeManager.AnimateTo(entry.Value);
                        }
                        else
                        {
                            Debug.LogWarning("Cube on index [" + originalCubes[entry.Key].indexOnField + "] error horizontal moving. Type = " + originalCubes[entry.Key].type + " | Original ID = " + entry.Key);
                        }
                    }

                    // waiting for animations
                    while (inDrop > 0)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }

        // Touches were blocked by CheckBoxTouch or RemoveAllIce; they are enabled again before the
        // hunter starts.
        GameLevelController.Instance.touchAllowed = true;

        // all cubes are settled on position. do run jumps!
        if (allowHunterAction)
        {
            StartCoroutine(GameLevelController.Instance.hunter.DoHunterAction());
        }

        // check for animals pointer
        if (!finishAnimation)
        {
            // Waits one frame before the pointer check, the specials scan and the moves check,
            // which then see the settled board.
            yield return new WaitForEndOfFrame();

            CubesController.Instance.ccm.CheckAnimalsForPointer();

            UpdateSpecialsOnScreen();
            GameLevelController.Instance.movesCounter.CheckMovesLeft();
        }

        // Cleared last, so a waiting run starts only after this one has finished all of its steps.
        inRepositionFreeCubes = false;

        yield break;
    }

    /// <summary>
    /// Places a cube by its own field and type, so animals get their z offset.
    /// </summary>
    public Vector3 GetCubePosition(Cube cube)
    {
        return GetCubePosition(cube.indexOnField, cube.type);
    }

    /// <summary>
    /// Turns a field index into a local position. The 1-based index gives row and column, with a
    /// column of 0 wrapping to 12 in the row before: field 11 gives index 12, row 1, column 0,
    /// which becomes row 0, column 12. The gaps are percentages of the cube size. X is shifted by
    /// 6.5 cube sizes, so with no gaps column 1 sits at -5.5 sizes and column 12 at +5.5 sizes. Y
    /// falls by one size plus the gap per row.
    /// </summary>
    public Vector3 GetCubePosition(int fieldindex, CubeType type = CubeType.color)
    {
        int index = fieldindex + 1;

        int row = (int)Mathf.Floor(index / 12);
        int column = (index) % 12;

        if (column == 0)
        {
            column = 12;
            row--;
        }

        int size = GameController.Instance.cubeSize;

        float percentV = size * ccm.cubesVSpace / 100;
        float percentH = size * ccm.cubesHSpace / 100;

        float posY = -row * size - row * percentV;
        float posX = 0;

        posX = column * size + (column - 1) * percentH;
        posX -= 6.5f * size + 5 * percentH;

        // Animals sit at z -1, in front of the color and bomb cubes at z 0.
        float posZ = 0f;
        if (type == CubeType.animal)
        {
            posZ = -1f;
        }

        return new Vector3(posX, posY, posZ);
    }

    /// <summary>
    /// Sort depth built from the same row and column math as GetCubePosition: (row*12 + 12 -
    /// column) * 2. Field 0 gives 22, field 11 gives 0 and field 12 gives 46, so depth rises for
    /// lower rows and toward the left within a row, in even steps.
    /// </summary>
    public int GetCubeDepth(Cube cube)
    {
        int index = cube.indexOnField + 1;
        int row = (int)Mathf.Floor(index / 12);
        int column = (index) % 12;

        if (column == 0)
        {
            column = 12;
            row--;
        }

        return ((row * 12 + (12 - column)) * 2);
    }

    /// <summary>
    /// Returns the 0-based column, index mod 12, unlike the 1-based column used by GetCubePosition;
    /// for example, field 13 gives 1.
    /// </summary>
    public int GetColunmFromIndex(int index)
    {
        int row = (int)Mathf.Floor(index / 12);
        int column = index - (row * 12);

        return (column);
    }

    /// <summary>
    /// A field counts as visible when it is among the last 12*visibleRows fields; with 120 fields
    /// and 8 visible rows, that is field 24 and above.
    /// </summary>
    public bool IsPositionVisible(int index)
    {
        int pos = cubesOnField.Count - 12 * GameLevelController.Instance.visibleRows;

        if (index >= pos)
        {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// removes one full column and drops all other cubes
    /// </summary>
    public void RepositionFreeCubesColumn(int columnToKeep)
    {
        inDrop = 0;

        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);

        // clear object for drop and append to drop
        icyGroups = new List<int[]>();
        cubesToMoveVertically = new Dictionary<int, int>();
        cubesToMoveHorizontally = new Dictionary<int, int>();

        // add new empty row to bottom
        int startIndex = cubesOnField.Count;
        // The appended cubes are empty placeholders with no GameObject, added to originalCubes so
        // that their field slots have valid indices.
        for (int i = startIndex; i < startIndex + 12; i++)
        {
            Cube emptyCube = new Cube();
            emptyCube.type = CubeType.empty;

            originalCubes.Add(emptyCube);

            int indexInArray = originalCubes.Count - 1;

            cubesOnField.Add(indexInArray);
        }

        int target = fullRows * 12 - 1;
        int destroyFrom = target + 1;

        for (int i = destroyFrom; i < destroyFrom + 12; i++)
        {
            if (i - destroyFrom == columnToKeep)
            {
                // last row column is empty? 
                if (GetCubeByField(i).type == CubeType.empty)
                {
                    // Replaces the placeholder mapping at i with a real cube; checkNewRow false
                    // keeps it out of row counting and bomb counters.
                    AddNewCubeToIndex(i, false, false);
                }
                else
                {
                    AddNewCubeToIndex(i + 12, false, false);

                }
                // The kept cube is shown at full opacity and marked active at once, unlike the 30
                // percent start given by AddNewCubeToIndex.
                GetCubeByField(i).cubeManager.sprite.alpha = 1f;
                GetCubeByField(i).active = true;
            }
            else
            {
                if (GetCubeByField(i).type != CubeType.empty)
                {
                    // заменяем ячейку в дропе на пустую
                    int tmp = cubesOnField[i + 12];

                    // меняем местами
                    cubesOnField[i + 12] = cubesOnField[i];
                    cubesOnField[i] = tmp;

                    Cube cubeOnField = GetCubeByField(i + 12);
                    originalCubes[cubeOnField.originalId].indexOnField = i + 12;
                    originalCubes[cubeOnField.originalId].cubeManager.MoveTo(i + 12);
                }
            }
        }

        // пересчитываем
        fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);


        // bottom up order!
        for (int i = (fullRows - 1) * 12 - 1; i >= 0; i--)
        {
            // GetCubeByField returns an empty cube for fields past the end, so the i + 12 bound is
            // only a second guard on top of that.
            if ((GetCubeByField(i).type != CubeType.empty) && (GetCubeByField(i).cubeManager != null) && (GetCubeByField(i + 12).type == CubeType.empty && i + 12 < cubesOnField.Count))
            {
                int dropIndex = i + 12;

                MoveTo(i, dropIndex);

                cubesToMoveVertically[cubesOnField[dropIndex]] = dropIndex;
            }
        }

        // start animation
        if (cubesToMoveVertically.Count > 0)
        {
            // droping to empty space
            foreach (KeyValuePair<int, int> entry in cubesToMoveVertically)
            {
                if (originalCubes[entry.Key].type != CubeType.empty)
                    originalCubes[entry.Key].cubeManager.MoveTo(entry.Value);
            }
        }

        CubesController.Instance.ccm.CorrectPosition(0);
    }

    /// <summary>
    /// Checks the bottom 12 cells, counted from the last active cube back toward the top, for
    /// animals that may leave the board. Trailing cubes whose active flag is false are skipped
    /// first. An animal that is neither stunned nor touched is released: the counters move, its
    /// name is saved, it heads to the girl, its field becomes -1 and its column's pointer is turned
    /// off. Field 0 is never examined, because the loop stops when index reaches 0.
    /// </summary>
    public bool CheckAnimalsOnGround()
    {
        int index = cubesOnField.Count - 1;
        int checkCounter = 0;
        bool start = false;
        bool isAnimalOnTheGround = false;

        do
        {
            if (GetCubeByField(index).active)
            {
                start = true;
            }

            if (start)
            {
                if ((GetCubeByField(index).type == CubeType.animal) && (!GetCubeByField(index).animalManager.isStunned)
                    && (!GetCubeByField(index).animalManager.isTourched))
                {
                    GetCubeByField(index).animalManager.isFree = true;
                    animalsOnField--;
                    animalsInRun++;
                    savedAnimals.Add(GetCubeByField(index).animalName);
                    GetCubeByField(index).animalManager.GoToGirl();
                    // Leaves the slot as -1 instead of empty so the next drop pass moves cubes
                    // above it down; the animal's Cube stays in originalCubes.
                    cubesOnField[index] = -1;
                    CubesController.Instance.ccm.DisablePointer(CubesController.Instance.GetColunmFromIndex(index));

                    isAnimalOnTheGround = true;
                }
                checkCounter++;
            }
            index--;
        } while (checkCounter < 12 && index > 0);

        return isAnimalOnTheGround;
    }

    /// <summary>
    /// Writes one JSON object per field in field order: "field" and "type" always, plus "special",
    /// "isSpecialBox", "animalName", "color" and "active" for non-empty cells. Restore reads back
    /// exactly these keys.
    /// </summary>
    public JSONObject GetCubesState()
    {
        JSONObject data =  new JSONObject(JSONObject.Type.ARRAY);

        for (int i = 0; i < cubesOnField.Count; i++)
        {
            JSONObject cube = new JSONObject(JSONObject.Type.OBJECT);
            cube.AddField("field", i);
            Cube origCube = GetCubeByField(i);
            if (origCube == null)
            {
                cube.AddField("type", CubeType.empty.ToString());
                data.Add(cube);
                continue;
            }

            cube.AddField("type", origCube.type.ToString());
            if (origCube.type == CubeType.empty)
            {
                data.Add(cube);
                continue;
            }

            cube.AddField("special", origCube.special.ToString());
            cube.AddField("isSpecialBox", origCube.isSpecialBox);
            cube.AddField("animalName", origCube.animalName.ToString());
            cube.AddField("color", origCube.color);
            cube.AddField("active", origCube.active);

            data.Add(cube);
        }

        return (data);
    }

    public JSONObject GetMapColors()
    {
        JSONObject colors = new JSONObject(JSONObject.Type.ARRAY);

        for (int i = 0; i < levelColors.Count; i++)
        {
            colors.AddField(levelColors[i]);
        }

        return (colors);
    }

    /// <summary>
    /// Keys are "a0", "a1" and so on in save order, which Restore walks through the keys list.
    /// </summary>
    public JSONObject GetSavedAnimals()
    {
        JSONObject saved = new JSONObject(JSONObject.Type.OBJECT);
        for (int i = 0; i < savedAnimals.Count; i++)
        {
            saved.AddField("a" + i.ToString(), savedAnimals[i].ToString());
        }

        return (saved);
    }
    #region PRIVATE METHODS

    /// <summary>
    /// Gets the neigbors for current cube index.
    /// </summary>
    /// <returns>The group indexes.</returns>
    /// <param name="index">Index.</param>
    private int[] GetGroupIds(int index)
    {
        Queue<int> toCheck = new Queue<int>();
        List<int> group = new List<int>();
        List<int> checkedz = new List<int>();

        int color = GetCubeByField(index).color;

        group.Add(index);
        checkedz.Add(index);

        // add neigbors for current index
        int[] neigbors = GetAllowedNeigbors(index);
        for (int i = 0; i < neigbors.Length; i++)
        {
            toCheck.Enqueue(neigbors[i]);
        }

        // A cell with no neighbours of a positive color returns a group of one, which
        // CheckBoxTouch rejects as smaller than three.
        if (toCheck.Count == 0) return (group.ToArray());

        do
        {
            int checkable = toCheck.Dequeue();

            if (checkedz.Contains(checkable))
            {
                // old one
            }
            else
            {
                if (GetCubeByField(checkable).type == CubeType.color && GetCubeByField(checkable).color == color)
                {
                    group.Add(checkable);

                    neigbors = GetAllowedNeigbors(checkable);
                    for (int i = 0; i < neigbors.Length; i++)
                    {
                        toCheck.Enqueue(neigbors[i]);
                    }
                }
                else
                {
                    // wrong color
                }

                checkedz.Add(checkable);
            }

        }
        while (toCheck.Count > 0);

        return (group.ToArray());
    }

    /// <summary>
    /// Gets the ice group ids.
    /// </summary>
    /// <returns>The ice group ids.</returns>
    /// <param name="index">Index.</param>
    private int[] GetIcyGroupIds(int index)
    {
        Queue<int> toCheck = new Queue<int>();
        List<int> group = new List<int>();
        List<int> checkedz = new List<int>();
        int maxRow = -1;

        int currentRow = (int)Mathf.Floor((index + 1) / 12);
        if (currentRow > maxRow)
            maxRow = currentRow;

        group.Add(index);
        checkedz.Add(index);

        // add neigbors for current index
        int[] neigbors = GetAllowedNeigbors(index);
        for (int i = 0; i < neigbors.Length; i++)
        {
            toCheck.Enqueue(neigbors[i]);
        }

        do
        {
            int checkable = -1;
            if (toCheck.Count > 0)
            {
                checkable = toCheck.Dequeue();

            }

            if (checkable < 0)
            {
                break;
            }

            if (checkedz.Contains(checkable))
            {
                // old one
            }
            else
            {
                // Only special ice is tested, so an ice-marked cube of any type extends the group.
                if (GetCubeByField(checkable).special == CubeSpecial.ice)
                {
                    group.Add(checkable);

                    neigbors = GetAllowedNeigbors(checkable);
                    for (int i = 0; i < neigbors.Length; i++)
                    {
                        toCheck.Enqueue(neigbors[i]);
                    }

                    currentRow = (int)Mathf.Floor((checkable + 1) / 12);
                    if (currentRow > maxRow)
                        maxRow = currentRow;

                }

                checkedz.Add(checkable);
            }

        }
        while (toCheck.Count > 0);

        List<int> lastRow = new List<int>();

        // group.Count is read on each pass, so cubes added from lastRow are walked as well.
        for (int i = 0; i < group.Count; i++)
        {
            lastRow = new List<int>();
            currentRow = (int)Mathf.Floor((group[i] + 1) / 12);
            // Only members at least two rows above the lowest group row can have a cube sandwiched
            // below them.
            if (currentRow < (maxRow - 1))
            {
                int checkCube = group[i] + 12;

                currentRow = (int)Mathf.Floor((checkCube + 1) / 12);

                List<int> tempLastRow = new List<int>();
                while (currentRow <= maxRow)
                {

                    if ((checkCube < cubesOnField.Count) && (GetCubeByField(checkCube).type != CubeType.empty) && (GetCubeByField(checkCube).special != CubeSpecial.ice))
                    {
                        tempLastRow.Add(checkCube);
                    }

                    // Pending cubes are committed only when an ice cell closes them from below;
                    // cubes below the last ice cell in a column stay out of the group.
                    if ((tempLastRow.Count > 0) && (GetCubeByField(checkCube).type != CubeType.empty) && (GetCubeByField(checkCube).special == CubeSpecial.ice))
                    {
                        lastRow.AddRange(tempLastRow);
                        tempLastRow = new List<int>();
                    }

                    checkCube += 12;
                    currentRow = (int)Mathf.Floor((checkCube + 1) / 12);
                }
            }

            if (lastRow.Count > 0)
            {
                group.AddRange(lastRow);
            }
        }

        // Removes duplicates that appear when several columns reach the same cells, keeping
        // first-seen order.
        List<int> toReturn = new List<int>();
        for (int i = 0; i < group.Count; i++)
        {
            if (!toReturn.Contains(group[i]))
            {
                toReturn.Add(group[i]);
            }
        }
        return (toReturn.ToArray());
    }

    /// <summary>
    /// Flood-fills all non-empty cells connected to index through up, down, left and right
    /// neighbours, whatever their type or color; TrySmartCorrection treats the result as one block
    /// to shift sideways.
    /// </summary>
    private int[] GetZoneIds(int index)
    {
        Queue<int> toCheck = new Queue<int>();
        List<int> group = new List<int>();
        List<int> checkedz = new List<int>();

        group.Add(index);
        checkedz.Add(index);

        // add neigbors for current index
        int[] neigbors = GetAllowedNeigborsAll(index);

        for (int i = 0; i < neigbors.Length; i++)
        {
            toCheck.Enqueue(neigbors[i]);
        }

        do
        {
            int checkable = -1;
            if (toCheck.Count > 0)
            {
                checkable = toCheck.Dequeue();
            }

            if (checkable < 0)
            {
                break;
            }

            if (checkedz.Contains(checkable))
            {
                // old one
            }
            else
            {
                if (GetCubeByField(checkable).type != CubeType.empty)
                {
                    group.Add(checkable);

                    neigbors = GetAllowedNeigborsAll(checkable);

                    for (int i = 0; i < neigbors.Length; i++)
                    {
                        toCheck.Enqueue(neigbors[i]);
                    }
                }

                checkedz.Add(checkable);
            }

        }
        while (toCheck.Count > 0);

        return (group.ToArray());
    }

    /// <summary>
    /// Gets the allowed neigbors.
    /// </summary>
    /// <returns>The allowed neigbors.</returns>
    /// <param name="index">Index.</param>
    private int[] GetAllowedNeigbors(int index)
    {
        // prev.. next
        int i = index + 1;

        List<int> neigbors = new List<int>();

        // check up
        if (i > 12 && (GetCubeByField(index - 12).color > 0))
        {
            neigbors.Add(index - 12);
        }

        // check bottom
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        // With 10 full rows, i <= 108 means index <= 107, so the cell below lies at most at 119,
        // the last full field.
        if (i <= (fullRows * 12) - 12 && (GetCubeByField(index + 12).color > 0))
        {
            neigbors.Add(index + 12);
        }

        // check left
        int column = i % 12;
        if (column == 0)
        {
            column = 12;
        }

        if (column > 1 && (GetCubeByField(index - 1).color > 0))
        {
            neigbors.Add(index - 1);
        }

        // check right
        if (column <= 11 && (GetCubeByField(index + 1).color > 0))
        {
            neigbors.Add(index + 1);
        }

        return (neigbors.ToArray());
    }

    /// <summary>
    /// Gets the allowed neigbors for zone calculating.
    /// </summary>
    /// <returns>The allowed neigbors.</returns>
    /// <param name="index">Index.</param>
    private int[] GetAllowedNeigborsAll(int index)
    {
        // prev.. next
        int i = index + 1;

        List<int> neigbors = new List<int>();

        // check up
        if (i > 12 && (GetCubeByField(index - 12).type != CubeType.empty))
        {
            neigbors.Add(index - 12);
        }

        // check bottom
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        if (i <= (fullRows * 12) - 12 && (GetCubeByField(index + 12).type != CubeType.empty))
        {
            neigbors.Add(index + 12);
        }

        // check left
        int column = i % 12;
        if (column == 0)
        {
            column = 12;
        }

        if (column > 1 && (GetCubeByField(index - 1).type != CubeType.empty))
        {
            neigbors.Add(index - 1);
        }

        // check right
        if (column <= 11 && (GetCubeByField(index + 1).type != CubeType.empty))
        {
            neigbors.Add(index + 1);
        }

        return (neigbors.ToArray());
    }

    private bool IsCubeInIcyGroups(int index)
    {
        for (int i = 0; i < icyGroups.Count; i++)
        {
            for (int j = 0; j < icyGroups[i].Length; j++)
            {
                if (index == icyGroups[i][j])
                {
                    return (true);
                }
            }
        }

        return (false);
    }

    private bool IsCubeInGroup(int index, int[] idsGroup)
    {
        for (int i = 0; i < idsGroup.Length; i++)
        {
            if (index == idsGroup[i])
            {
                return (true);
            }
        }

        return (false);
    }

    /// <summary>
    /// Drops every collected ice group that can fall and lies entirely in rows already scanned (its
    /// top row is at least newRow). A group can fall only if each bottom-edge cell (one whose cell
    /// below is not in the group) has an empty, non-ice cell below it within the field. The group
    /// falls by the smallest free drop among those edges, measured in whole rows. Returns whether
    /// any group moved.
    /// </summary>
    private bool DropIcyGroupIfAllowed(int newRow)
    {
        List<int> indexToRemove = new List<int>();

        for (int k = 0; k < icyGroups.Count; k++)
        {
            int minRow = 99999;
            int minDistance = 99999;
            bool allowedDrop = true;

            for (int i = 0; i < icyGroups[k].Length; i++)
            {
                int checkRow = (int)Mathf.Floor((icyGroups[k][i] + 1) / 12);
                if (checkRow < minRow)
                {
                    minRow = checkRow;
                }

                if (!IsCubeInGroup(icyGroups[k][i] + 12, icyGroups[k]))
                {
                    if ((icyGroups[k][i] + 12 < cubesOnField.Count) && (GetCubeByField(icyGroups[k][i] + 12).special != CubeSpecial.ice) && (GetCubeByField(icyGroups[k][i] + 12).type == CubeType.empty))
                    {
                        int idrop = GetDropIndex(icyGroups[k][i]);

                        // Example: an edge at field 5 whose GetDropIndex is 29 can fall (29 - 5) /
                        // 12 = 2 rows.
                        int distance = (int)Mathf.Floor((idrop - icyGroups[k][i]) / 12);

                        if (distance < minDistance)
                        {
                            minDistance = distance;
                        }
                    }
                    else
                    {
                        allowedDrop = false;
                        break;
                    }
                }
            }

            if (allowedDrop && minDistance > 0 && minRow >= newRow)
            {
                // All old positions are read from cubesOnField before anything is written, and a
                // vacated slot becomes -1 only if no other member moves into it. Example: members
                // 5 and 17 falling one row give 29 = old 17, 17 = old 5 and 5 = -1, whatever the
                // member order.
                Dictionary<int, int> idsTocheck = new Dictionary<int, int>();

                for (int i = 0; i < icyGroups[k].Length; i++)
                {
                    idsTocheck[icyGroups[k][i] + (minDistance * 12)] = cubesOnField[icyGroups[k][i]];
                    if (!idsTocheck.ContainsKey(icyGroups[k][i]))
                    {
                        idsTocheck[icyGroups[k][i]] = -1;
                    }
                    cubesToMoveVertically[cubesOnField[icyGroups[k][i]]] = icyGroups[k][i] + (minDistance * 12);
                }

                if (idsTocheck.Count > 0)
                {
                    foreach (KeyValuePair<int, int> entry in idsTocheck)
                    {
                        cubesOnField[entry.Key] = entry.Value;
                        if (entry.Value > -1)
                        {
                            originalCubes[entry.Value].indexOnField = entry.Key;
                            originalCubes[entry.Value].go.GetComponent<CubeManager>().indexOnField = entry.Key;
                        }
                    }
                }

                indexToRemove.Add(k);
            }
        }

        // remove moved groups
        bool removed = false;
        if (indexToRemove.Count > 0)
        {
            removed = true;

            // Removed from the highest index down so that the earlier indices stay valid during
            // RemoveAt.
            for (int i = indexToRemove.Count - 1; i >= 0; i--)
            {
                icyGroups.RemoveAt(indexToRemove[i]);
            }
        }

        return (removed);
    }

    /// <summary>
    /// Returns true when the given 0-based column is empty in every full row.
    /// </summary>
    private bool IsColumnEmpty(int column)
    {
        // this function checks for empty verticla row
        // the result is ok, but it hide correct logic for dropping cubes
        // for example, if we have dropped below but not settled cubes

        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        for (int i = 0; i < fullRows; i++)
        {
            if (GetCubeByField(i * 12 + column).type != CubeType.empty)
            {
                return (false);
            }
        }

        return (true);
    }

    /// <summary>
    /// Walks down from index one row at a time while the cell below lies within the full rows and
    /// is empty, returning the lowest such field. Example: with 17 and 29 empty and 41 filled,
    /// index 5 returns 29; with nothing free below, it returns index itself.
    /// </summary>
    private int GetDropIndex(int index)
    {
        int maxFullRow = (int)Mathf.Floor(cubesOnField.Count / 12);

        bool checkBottom = true;
        do
        {
            // check bottom if it not last row already
            if (index + 12 <= maxFullRow * 12 - 1 && GetCubeByField(index + 12).type == CubeType.empty)
            {
                index += 12;
            }
            else
            {
                checkBottom = false;
            }
        }
        while (checkBottom);

        return (index);
    }

    /// <summary>
    /// Tries to close the gap at an empty bottom-row column. It takes the zone of the nearest
    /// non-empty bottom-row cell to the left and of the nearest one to the right. When both exist
    /// and are different zones, one of them shifts sideways toward the gap. Returns false when
    /// either side is missing or both sides belong to one zone, and true once a shift has been
    /// requested.
    /// </summary>
    private bool TrySmartCorrection(int column)
    {
        // check if we could do smart correction
        // get maximum visible row
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);

        // if belowed id's exists
        int[] firstZones = new int[0];

        int fieldIndex;
        // Starts on the empty cell itself and walks left to the row start, stopping at the first
        // non-empty cell.
        for (fieldIndex = (fullRows - 1) * 12 + column; fieldIndex >= (fullRows - 1) * 12; fieldIndex--)
        {
            if (GetCubeByField(fieldIndex).type != CubeType.empty)
            {
                firstZones = GetZoneIds(fieldIndex);
                break;
            }
        }
        if (firstZones.Length < 1)
        {
            return (false);
        }

        // get upper row
        int[] nextZones = new int[0];

        for (fieldIndex = (fullRows - 1) * 12 + column; fieldIndex < fullRows * 12; fieldIndex++)
        {
            if (GetCubeByField(fieldIndex).type != CubeType.empty)
            {
                nextZones = GetZoneIds(fieldIndex);
                break;
            }
        }
        if (nextZones.Length < 1)
        {
            return (false);
        }
        // do nothing if both zones have identical groups
        if (firstZones.Length == nextZones.Length && IsCubeInGroup(firstZones[0], nextZones))
        {
            return (false);
        }

        // A distance direction of +1 shifts toward higher field indices, to the right within a
        // row, and -1 shifts to the left, so the chosen zone always moves toward the gap.
        int tomoveGroup = GetGroupToMove(firstZones, nextZones);
        if (tomoveGroup < 0)
        {
            // move first group down
            DoGroupCorrection(firstZones, GetGroupCorrectionDistance(firstZones, 1));
        }
        else
        {
            DoGroupCorrection(nextZones, GetGroupCorrectionDistance(nextZones, -1));
        }

        return (true);
    }

    /// <summary>
    /// Shifts every cell of a zone by distance fields within its row, using the same
    /// read-all-then-write approach as the ice drop so that overlapping old and new positions
    /// resolve correctly. It records each move in cubesToMoveHorizontally for RepositionFreeCubes
    /// to animate. A distance of 0 changes nothing.
    /// </summary>
    private void DoGroupCorrection(int[] idsGroup, int distance)
    {
        if (distance == 0)
            return;

        Dictionary<int, int> idsTocheck = new Dictionary<int, int>();

        for (int i = 0; i < idsGroup.Length; i++)
        {
            if (idsGroup[i] < cubesOnField.Count)
            {
                idsTocheck[idsGroup[i] + distance] = GetCubeByField(idsGroup[i]).originalId;
                if (!idsTocheck.ContainsKey(idsGroup[i]))
                {
                    idsTocheck[idsGroup[i]] = -1;
                }
                cubesToMoveHorizontally[(GetCubeByField(idsGroup[i]).originalId)] = idsGroup[i] + distance;
            }
        }

        if (idsTocheck.Count > 0)
        {
            foreach (KeyValuePair<int, int> entry in idsTocheck)
            {
                cubesOnField[entry.Key] = entry.Value;
                if (entry.Value > -1)
                {
                    originalCubes[entry.Value].indexOnField = entry.Key;
                    originalCubes[entry.Value].go.GetComponent<CubeManager>().indexOnField = entry.Key;
                }
            }
        }
    }

    /// <summary>
    /// Chooses which of two zones moves: -1 moves the first (left) zone and 1 moves the second. A
    /// zone less than half the size of the other moves; for example, 3 against 7 moves the first,
    /// since 6 &lt; 7. Between similar sizes (4 against 7), the zone whose smallest field index,
    /// its highest cell on screen, comes first stays, and the other moves.
    /// </summary>
    private int GetGroupToMove(int[] firstZone, int[] secondZone)
    {
        // if second is 2 time's bigger, move first group
        if (firstZone.Length * 2 < secondZone.Length)
        {
            return (-1);
        }

        // if first is 2 time's bigger, move second group
        if (secondZone.Length * 2 < firstZone.Length)
        {
            return (1);
        }

        int firstGroupLowestCube = 99999;
        int secondGroupLowestCube = 99999;

        for (int i = 0; i < firstZone.Length; i++)
        {
            if (firstZone[i] < firstGroupLowestCube)
            {
                firstGroupLowestCube = firstZone[i];
            }
        }

        for (int i = 0; i < secondZone.Length; i++)
        {
            if (secondZone[i] < secondGroupLowestCube)
            {
                secondGroupLowestCube = secondZone[i];
            }
        }

        if (firstGroupLowestCube < secondGroupLowestCube)
        {
            return (1);
        }

        return (-1);
    }

    /// <summary>
    /// Finds how far a zone can slide in a direction. For each row it takes the zone's edge cell on
    /// the moving side and counts the empty cells beyond it up to the next filled cell or the row
    /// end. Rows whose edge already touches a filled cell or the field bound are skipped. The
    /// smallest count wins. Example: edge 40, with 41 and 42 empty and 43 filled, gives 2, so the
    /// zone slides until it meets 43. If no row has a free gap, it returns 99999.
    /// </summary>
    private int GetGroupCorrectionDistance(int[] idsGroup, int direction)
    {
        Dictionary<int, int> rows = new Dictionary<int, int>();
        for (int i = 0; i < idsGroup.Length; i++)
        {
            int rowind = (int)Mathf.Floor(idsGroup[i] / 12);
            if (!rows.ContainsKey(rowind))
            {
                rows[rowind] = idsGroup[i];
            }

            if (direction > 0)
            {
                if (idsGroup[i] > rows[rowind])
                {
                    rows[rowind] = idsGroup[i];
                }
            }
            else
            {
                if (idsGroup[i] < rows[rowind])
                {
                    rows[rowind] = idsGroup[i];
                }
            }
        }

        int maxDistance = 99999;

        foreach (KeyValuePair<int, int> entry in rows)
        {
            int checkcubeNumber = entry.Value + direction;

            if (checkcubeNumber < 0 || cubesOnField.Count <= checkcubeNumber || GetCubeByField(entry.Value + direction).type != CubeType.empty)
                continue;

            int startIndex = entry.Value + direction;
            int distance = 0;
            int currentRow = entry.Key;

            do
            {
                distance += direction;
            } while (GetCubeByField(startIndex + distance).type == CubeType.empty && ((int)Mathf.Floor((startIndex + distance) / 12f) == currentRow));

            if (Mathf.Abs(distance) < Mathf.Abs(maxDistance))
            {
                maxDistance = distance;
            }
        }

        return (maxDistance);
    }

    /// <summary>
    /// Adds the scores for killed boxes count.
    /// </summary>
    /// <param name="ids">Ids.</param>
    private void AddScores(int[] ids)
    {
        int bonuses = 0;
        for (int i = 0; i < ids.Length; i++)
        {
            if (GetCubeByField(ids[i]).isSpecialBox)
            {
                bonuses++;
            }
        }

        AddScores(ids.Length, bonuses);
    }

    /// <summary>
    /// Adds bonuses * score_perBonusGem plus the remaining boxes at score_perTile, or at
    /// score_perBombGem when isBombed. Example: 5 boxes with 1 bonus give one bonus score plus four
    /// plain scores.
    /// </summary>
    private void AddScores(int boxes, int bonuses, bool isBombed = false)
    {
        int plainBoxScore = Config.score_perTile;
        if (isBombed)
            plainBoxScore = Config.score_perBombGem;

        GameLevelController.Instance.capsule.currentScore += (bonuses * Config.score_perBonusGem) + ((boxes - bonuses) * plainBoxScore);
    }

    /// <summary>
    /// Fills empty cube rows
    /// </summary>
    /// <returns>The row.</returns>
    public IEnumerator FillRow(float pause = 0f)
    {
        if (cubesOnField.Count % 12 == 0)
        {
            GameLevelController.Instance.AddNewCube(false);
        }

        while (cubesOnField.Count % 12 != 0)
        {
            if (pause > 0)
            {
                yield return new WaitForSeconds(pause);
            }
            
            GameLevelController.Instance.AddNewCube(false);
        }

        yield break;
    }

    /// <summary>
    /// Turns color and bomb cubes in the bottom rows fully opaque and active, resyncing each
    /// CubeManager's indexOnField and ice overlay on the way. It walks up from the last full field
    /// to just above (fullRows - 6) * 12; with 10 full rows that covers fields 119 down to 49.
    /// </summary>
    public void FixBoxesAlpha()
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int index = fullRows * 12 - 1;

        // check front of last 6 ways for alpha
        int minIndex = (fullRows - 6) * 12;
        if (minIndex < 0)
        {
            minIndex = 0;
        }

        do
        {
            if (GetCubeByField(index).type == CubeType.color ||  GetCubeByField(index).type == CubeType.bomb)
            {
                if (GetCubeByField(index).cubeManager != null)
                {
                    GetCubeByField(index).cubeManager.indexOnField = index;
                    GetCubeByField(index).cubeManager.sprite.alpha = 1f;
                    GetCubeByField(index).active = true;

                    // fix for ice cubes
                    if (GetCubeByField(index).special == CubeSpecial.ice)
                    {
                        if (GetCubeByField(index).boxManager != null && GetCubeByField(index).boxManager.iceSprite != null) {
                            GetCubeByField(index).boxManager.iceSprite.alpha = 1f;
                        }
                        else
                        {
                            if (GetCubeByField(index).boxManager == null)
                            {
                                Debug.LogWarning("[CubesController] [FixBoxesAlpha] boxManager NOT FOUND on ICY BOX [" + GetCubeByField(index).go.name + "]");
                            }
                            if (GetCubeByField(index).boxManager.iceSprite == null)
                            {
                                Debug.LogWarning("[CubesController] [FixBoxesAlpha] iceSprite NOT FOUND on ICY BOX [" + GetCubeByField(index).go.name + "]");
                            }
                        }
                    }
                }
            }
            index--;
        } while (index > minIndex);
    }
    #endregion

    #region CUBES SPECIAL ACTIONS

    /// <summary>
    /// Moves the fom oldIndex to newIndex.
    /// </summary>
    /// <param name="oldIndex">Old index.</param>
    /// <param name="newIndex">New index.</param>
    public void MoveTo(int oldIndex, int newIndex)
    {
        int indexInArray = cubesOnField[newIndex];
        cubesOnField[newIndex] = cubesOnField[oldIndex];
        cubesOnField[oldIndex] = indexInArray;

        Cube movingCube = GetCubeByField(newIndex);
        movingCube.indexOnField = newIndex;
        originalCubes[movingCube.originalId] = movingCube;

        GetCubeByField(newIndex).go.GetComponent<CubeManager>().indexOnField = newIndex;
        if (GetCubeByField(oldIndex).go != null)
        {
            GetCubeByField(oldIndex).go.GetComponent<CubeManager>().indexOnField = oldIndex;
        }
    }

    /// <summary>
    /// random dart target
    /// </summary>
    /// <returns>random or index field of animal (-1 if none)</returns>
    public int GetRandomAnimalForDart(bool onlyVisible)
    {
        int from = 0;
        int to = cubesOnField.Count;

        if (onlyVisible)
        {
            from = to - 12 * GameLevelController.Instance.visibleRows;

            if (from < 0) from = 0;
        }

        // check for animals
        List<int> animalFields = new List<int>();
        for (int i = from; i < to; i++)
        {
            if (GetCubeByField(i).type == CubeType.animal && GetCubeByField(i).animalManager != null && !GetCubeByField(i).animalManager.isStunned)
                animalFields.Add(i);
        }

        if (animalFields.Count == 0)
        {
            return (-1);
        }

        // get random
        return (animalFields[UnityEngine.Random.Range(0, animalFields.Count)]);
    }

    /// <summary>
    /// Gets any animal.
    /// </summary>
    /// <returns>The index of one animal.</returns>
    public int GetIndexOfOneAnimal()
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int to = (fullRows - 1) * 12;
        int from = 0;

        for (int i = from; i < to; i++)
        {
            if (GetCubeByField(i).type == CubeType.animal)
                return (i);
        }

        return (-1);
    }

    /// <summary>
    /// Returns the first bomb from the top whose special matches the given type, or -1.
    /// </summary>
    public int GetBombOnField(CubeSpecial type)
    {
        int to = cubesOnField.Count;
        int from = 0;

        // check for bombs
        for (int i = from; i < to; i++)
        {
            if (GetCubeByField(i).type == CubeType.bomb && GetCubeByField(i).special == type)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// random looking target under some animal and shuffle
    /// </summary>
    /// <returns>random or index field of animal (-1 if none)</returns>
    public int GetRandomUnderAnimal(bool onlyVisible)
    {
        int from = 0;
        int to = cubesOnField.Count - 12;

        if (onlyVisible)
        {
            from = to - 12 * GameLevelController.Instance.visibleRows;

            if (from < 0) from = 0;
        }

        // check for animals
        List<int> animalFields = new List<int>();
        for (int i = from; i < to; i++)
        {
            if (GetCubeByField(i).type == CubeType.animal)
                animalFields.Add(i);
        }

        if (animalFields.Count == 0)
        {
            return (-1);
        }

        // shuffle and look random target!
        while (animalFields.Count > 0)
        {
            int rand = animalFields[UnityEngine.Random.Range(0, animalFields.Count)];
            animalFields.Remove(rand);

            // check all under aniaml cubes
            for (int i = rand; i < to; i += 12)
            {
                // found!
                if (GetCubeByField(i).type == CubeType.color && GetCubeByField(i).special == CubeSpecial.none)
                    return (i);
            }
        }

        return (-1);
    }


    /// <summary>
    /// Returns the 0-based column of a random animal above the last 12 fields, or -1; the loop
    /// always returns on its first iteration.
    /// </summary>
    public int GetRandomColumnWithAnimal()
    {
        int from = 0;
        int to = cubesOnField.Count - 12;

        // check for animals
        List<int> animalFields = new List<int>();
        for (int i = from; i < to; i++)
        {
            if (GetCubeByField(i).type == CubeType.animal)
                animalFields.Add(i);
        }

        if (animalFields.Count == 0)
        {
            return (-1);
        }

        // shuffle and look random target!
        while (animalFields.Count > 0)
        {
            int rand = animalFields[UnityEngine.Random.Range(0, animalFields.Count)];
            int randRow = Mathf.RoundToInt (rand / 12);
            return rand - randRow * 12;
        }

        return (-1);
    }


    /// <summary>
    /// Collects, for each column, the empty cell sitting directly on the topmost cube of that
    /// column (above the last 12 fields), but only when that cube is not an animal. Columns
    /// starting with a filled cell, columns whose topmost cube is an animal, and columns with no
    /// cube are skipped. Returns a random candidate or -1.
    /// </summary>
    public int GetRandomEmptyOnTop()
    {
        int to = cubesOnField.Count - 12;

        List<int> magicFields = new List<int>();

        for (int colNum = 0; colNum < 12; colNum++) {
            for (int rowNum = 0; colNum + rowNum * 12 < to; rowNum++) {
                int checkIndex = colNum + rowNum * 12;
                if (checkIndex < to && GetCubeByField (checkIndex).type == CubeType.empty) {
                    if (checkIndex + 12 < to && GetCubeByField (checkIndex + 12).type != CubeType.empty && GetCubeByField (checkIndex + 12).type != CubeType.animal) {
                        magicFields.Add (checkIndex);
                        break;
                    }
                    if (checkIndex + 12 < to && GetCubeByField (checkIndex + 12).type != CubeType.empty) {
                        break;
                    }
                } else {
                    break;
                }
            }
        }

        if (magicFields.Count == 0)
            return (-1);

        // target found!
        return (magicFields[UnityEngine.Random.Range(0, magicFields.Count)]);
    }

    /// <summary>
    /// random plain color cube as net target
    /// </summary>
    /// <returns>random index field of plain color cube (-1 if none)</returns>
    public int GetRandomFieldForNet(bool onlyVisible)
    {
        int from = 0;
        int to = cubesOnField.Count - 12;

        if (onlyVisible)
        {
            from = to - 12 * GameLevelController.Instance.visibleRows;

            if (from < 0) from = 0;
        }

        List<int> cubeForTarget = new List<int>();
        for (int i = from; i < to; i++)
        {
            if (GetCubeByField(i).type == CubeType.color && GetCubeByField(i).special == CubeSpecial.none)
                cubeForTarget.Add(i);
        }

        if (cubeForTarget.Count == 0)
        {
            return (-1);
        }

        return cubeForTarget[UnityEngine.Random.Range(0, cubeForTarget.Count)];
    }

    /// <summary>
    /// fills and freezes cubes of the row under the big snowball
    /// </summary>
    public void BigSnowballAction(int fullRows, float localX)
    {
        for (int i = fullRows * 12; i < (fullRows + 1) * 12; i++)
        {
            Vector3 pos = GetCubePosition(i, CubeType.color);
            if (pos.x > localX - GameController.Instance.cubeSize * 0.5f && pos.x < localX + GameController.Instance.cubeSize * 0.5f)
            {
                if (GetCubeByField(i).type == CubeType.empty)
                {
                    AddNewCube(true);
                }
                if (GetCubeByField(i).special != CubeSpecial.ice && GetCubeByField(i).boxManager != null)
                {
                    StartCoroutine(GetCubeByField(i).boxManager.Froze(false));
                }
            }
        }
    }

    /// <summary>
    /// DO ACTUAL AOE EFFECT FOR c4
    /// </summary>
    /// <param name="centerField">Center field.</param>
    public void DoSmokeEffect(int centerField)
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);

        List<int> targets = new List<int>();
        if (centerField != -1)
        {
            if(lastGranadeField == null)
                lastGranadeField = new Queue<int>();
            lastGranadeField.Enqueue(centerField);

            if(lastGranadeField.Count > 4)
                lastGranadeField.Dequeue();

            if (centerField <= fullRows * 12)
            {
                targets.Add(centerField);
            }

            if (centerField + 1 <= fullRows * 12)
            {
                targets.Add(centerField + 1);
            }

            if (centerField - 1 <= fullRows * 12)
            {
                targets.Add(centerField - 1);
            }

            if (centerField + 12 <= fullRows * 12)
            {
                targets.Add(centerField + 12);
            }

            if (centerField - 12 <= fullRows * 12)
            {
                targets.Add(centerField - 12);
            }

            if (centerField + 11 <= fullRows * 12)
            {
                targets.Add(centerField + 11);
            }

            if (centerField - 11 <= fullRows * 12)
            {
                targets.Add(centerField - 11);
            }

            if (centerField + 13 <= fullRows * 12)
            {
                targets.Add(centerField + 13);
            }

            if (centerField - 13 <= fullRows * 12)
            {
                targets.Add(centerField - 13);
            }

        }

        if (targets.Count > 0)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                CreateSmoke(targets[i]);
            }
        }
    }

    private void CreateSmoke(int index)
    {
        GameObject smoke = GameObject.Instantiate(ccm.boxSmoke, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        smoke.transform.parent = ccm.transform;
        // Placed two units further toward negative z than a color cube, past the -1 used for
        // animals.
        smoke.transform.localPosition = (GetCubePosition(index, CubeType.color) - new Vector3(0, 0, 2));
        BoxSmokeAnimator boxSmokeAnimator = smoke.GetComponent<BoxSmokeAnimator>();
        if (boxSmokeAnimator == null)
        {
            Debug.LogError("[CubesController(Effects)] [CreateSmoke] Error! 'BoxSmokeAnimator' not found on GO " + smoke.name);
            return;
        }
        boxSmokeAnimator.Init();
    }

    /// <summary>
    /// Sets unstunNow on stunned animals in the second-to-last full row; with 120 fields that is
    /// fields 96 to 107. AddNewCubeToIndex calls it each time a row completes.
    /// </summary>
    public void UnstunAnimalsIfNeeded()
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int from = (fullRows - 2) * 12;
        int to = (fullRows - 1) * 12 - 1;

        for (int i = from; i <= to; i++)
        {
            if (GetCubeByField(i).type == CubeType.animal && GetCubeByField(i).animalManager != null && GetCubeByField(i).animalManager.isStunned)
            {
                GetCubeByField(i).animalManager.unstunNow = true;
                Debug.Log("[CubesController] [UnstunAnimalsIfNeeded] animal on field [" + i + "] UNSTUN NOW");
            }
        }
    }

    /// <summary>
    /// color bombs and other bonuses can have negative results on net
    /// i don't know, is it bug or feature, but this method removes all nets from field
    /// </summary>
    public void RemoveAllNets()
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int startIndex = fullRows * 12 - 1;

        for (int i = startIndex; i >= 0; i--)
        {
            if (GetCubeByField(i).type != CubeType.empty && GetCubeByField(i).special == CubeSpecial.net)
            {
                GetCubeByField(i).boxManager.KillBox("touch", false);
            }
        }
    }

    /// <summary>
    /// color bombs and other bonuses can have negative results on net
    /// i don't know, is it bug or feature, but this method removes all ice from field
    /// </summary>
    public void RemoveAllIce()
    {
        GameLevelController.Instance.touchAllowed = false;

        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int startIndex = fullRows * 12 - 1;

        for (int i = startIndex; i >= 0; i--)
        {
            if (GetCubeByField(i).type != CubeType.empty && GetCubeByField(i).special == CubeSpecial.ice)
            {
                GetCubeByField(i).boxManager.KillBox("touch", false);
            }
        }

        StartCoroutine(RepositionFreeCubes(false, false, 0.1f));
    }

    /// <summary>
    /// Gets the cube for granade including effect rows
    /// </summary>
    /// <returns>The cube for granade.</returns>
    public int GetCubeForGranade()
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int minIndex = (fullRows - 10) * 12;
        if (minIndex < 0)
        {
            minIndex = 0;
        }
        int maxIndex = (fullRows - 1) * 12;

        int maxAttempts = 100;

        int cubeIndex = -1;
        do
        {
            maxAttempts--;
            cubeIndex = UnityEngine.Random.Range(minIndex, maxIndex);

            if (GetCubeByField(cubeIndex).type == CubeType.empty)
            {

            }
            else
            {
                if (GetColumnFromIndex(cubeIndex) == 0)
                {
                    cubeIndex++;
                }
                if (GetColumnFromIndex(cubeIndex) == 11)
                {
                    cubeIndex--;
                }

                bool canAdd = true;
                if (lastGranadeField != null && lastGranadeField.Count > 0)
                {
                    foreach(int field in lastGranadeField)
                    {
                        if (Mathf.Abs(GetColumnFromIndex(cubeIndex) - GetColumnFromIndex(field)) < 4
                            && Mathf.Abs(GetRowFromIndex(cubeIndex) - GetRowFromIndex(field)) < 4)
                        {
                            canAdd = false;
                        }
                    }
                }

                if (canAdd)
                {
                    return (cubeIndex);
                }
            }
        }
        while (maxAttempts > 0);

        Debug.LogWarning("[CubesController(effects)] [GetCubeForGranade] Cannot find suitable Cube");
        return (cubeIndex);
    }

    /// <summary>
    /// Returns floor(index / 12), except for exact multiples of 12, which return one more: 25 gives
    /// 2, but 24 gives 3 and 0 gives 1. GetCubeForGranade only compares these values with each
    /// other.
    /// </summary>
    private int GetRowFromIndex(int index)
    {
        int row = (int)Mathf.Floor(index / 12);
        if ((row * 1f) != ((index * 1f) / 12f))
        {
            return (row);
        }
        else
        {
            return (row + 1);
        }
    }

    /// <summary>
    /// Same 0-based column as GetColunmFromIndex, e.g. 13 gives 1.
    /// </summary>
    private int GetColumnFromIndex(int index)
    {
        int row = (int)Mathf.Floor(index / 12);
        int column = index - (row * 12);

        return (column);
    }

    /// <summary>
    /// Kills every color cube of the bomb's color in the bottom bomb_effect_rows full rows,
    /// skipping ice cubes and cubes without a BoxManager. Nets of that color are killed but not
    /// scored. The bomb itself is then removed, scores are added at the bomb rate, and a drop pass
    /// follows with a 0.3 s pause.
    /// </summary>
    public void DoColorBomb(int bombIndexOnField)
    {
        // Kept as a reference so the bomb's color can still be read after other cubes are killed.
        Cube bombCube = GetCubeByField(bombIndexOnField);
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int startIndex = fullRows * 12 - 1;
        int minIndex = startIndex - Config.bomb_effect_rows * 12 + 1;

        if (minIndex < 0)
        {
            minIndex = 0;
        }
        int scored = 0;
        int scoredBonuses = 0;

        for (int i = startIndex; i >= minIndex; i--)
        {
            if (GetCubeByField(i).type == CubeType.color && GetCubeByField(i).special != CubeSpecial.ice && GetCubeByField(i).boxManager != null && GetCubeByField(i).color == bombCube.color)
            {
                if (GetCubeByField(i).special == CubeSpecial.none)
                {
                    scored++;
                    if (GetCubeByField(i).isSpecialBox)
                    {
                        scoredBonuses++;
                    }
                }
                GetCubeByField(i).boxManager.KillBox("colour_bomb", false);
            }
        }

        bombCube.bombManager.KillBomb(true);
        AddScores(scored, scoredBonuses, true);
        StartCoroutine(RepositionFreeCubes(true, false, 0.3f));
    }

    /// <summary>
    /// Kills color cubes in a square of side 2*radius_bomb_radius+1 around the bomb, clamped to
    /// columns 0..11 and to the full rows. Ice and nets inside are killed too, but only cubes
    /// without a special score. Example: radius 1 at field 30 (row 2, column 6) covers rows 1 to 3
    /// and columns 5 to 7, nine cells.
    /// </summary>
    public void DoRadiusBomb(int bombIndexOnField)
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int totalCubesCollected = fullRows * 12;

        int boomRow = (int)Mathf.Floor(bombIndexOnField / 12);
        int boomColumn = bombIndexOnField - (boomRow * 12);

        int minRow = boomRow - Config.radius_bomb_radius;
        int maxRow = boomRow + Config.radius_bomb_radius;
        int minCol = boomColumn - Config.radius_bomb_radius;
        int maxCol = boomColumn + Config.radius_bomb_radius;

        if (minRow < 0)
            minRow = 0;
        // maxRow may equal fullRows, but the checkIndex < totalCubesCollected test below keeps the
        // partial row out.
        if (maxRow > fullRows)
            maxRow = fullRows;
        if (minCol < 0)
            minCol = 0;
        if (maxCol > 11)
            maxCol = 11;

        int scored = 0;
        int scoredBonuses = 0;

        for (int r = minRow; r <= maxRow; r++)
        {
            for (int c = minCol; c <= maxCol; c++)
            {
                int checkIndex = r * 12 + c;

                if (checkIndex < totalCubesCollected && GetCubeByField(checkIndex).type == CubeType.color && GetCubeByField(checkIndex).boxManager != null)
                {
                    GetCubeByField(checkIndex).boxManager.KillBox("radius_bomb", true);
                    if (GetCubeByField(checkIndex).special == CubeSpecial.none)
                    {
                        scored++;
                        if (GetCubeByField(checkIndex).isSpecialBox)
                        {
                            scoredBonuses++;
                        }
                    }
                }
            }
        }

        AddScores(scored, scoredBonuses, true);
        StartCoroutine(RepositionFreeCubes(true, false, 0.4f));
    }

    /// <summary>
    /// Kills color cubes in a cross: the bomb's column within the bottom bomb_effect_rows full
    /// rows, and its whole row. Unlike the other bombs, every killed cube adds to the score,
    /// specials included.
    /// </summary>
    public void DoStarBomb(int bombIndexOnField)
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int totalCubesCollected = fullRows * 12;

        int boomRow = (int)Mathf.Floor(bombIndexOnField / 12);
        int boomColumn = bombIndexOnField - (boomRow * 12);

        int minRow = fullRows - Config.bomb_effect_rows;
        if (minRow < 0)
        {
            minRow = 0;
        }
        int maxRow = fullRows;
        int minCol = 0;
        int maxCol = 11;

        int scored = 0;
        int scoredBonuses = 0;

        for (int r = minRow; r <= maxRow; r++)
        {
            int checkIndex = r * 12 + boomColumn;
            if (checkIndex < totalCubesCollected && GetCubeByField(checkIndex).type == CubeType.color && GetCubeByField(checkIndex).boxManager != null)
            {
                GetCubeByField(checkIndex).boxManager.KillBox("star_bomb", true);
                scored++;
                if (GetCubeByField(checkIndex).isSpecialBox)
                {
                    scoredBonuses++;
                }
            }
        }

        for (int c = minCol; c <= maxCol; c++)
        {
            int checkIndex = boomRow * 12 + c;
            if (GetCubeByField(checkIndex).type == CubeType.color && GetCubeByField(checkIndex).boxManager != null)
            {
                GetCubeByField(checkIndex).boxManager.KillBox("star_bomb", true);
                scored++;
                if (GetCubeByField(checkIndex).isSpecialBox)
                {
                    scoredBonuses++;
                }
            }
        }

        AddScores(scored, scoredBonuses, true);
        StartCoroutine(RepositionFreeCubes(true, false, 0.4f));
    }
    #endregion

    /// <summary>
    /// Updates the specials on screen for disable bonuses buttons
    /// </summary>
    public void UpdateSpecialsOnScreen()
    {
        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        int cubeStartIndex = (fullRows - 1) * 12;
        int minIndex = cubeStartIndex - 12 * GameLevelController.Instance.visibleRows;

        if (minIndex < 0)
            minIndex = 0;

        netsOnScreen = false;
        iceOnScreen = false;

        for (int i = minIndex; i <= cubeStartIndex; i++)
        {
            if (GetCubeByField(i).type == CubeType.color && GetCubeByField(i).special == CubeSpecial.ice)
            {
                iceOnScreen = true;
            }
            if (GetCubeByField(i).type == CubeType.color && GetCubeByField(i).special == CubeSpecial.net)
            {
                netsOnScreen = true;
            }
        }
    }

    /// <summary>
    /// SHOW destroying animation when winlevel!
    /// NO NEED TO DELETE OR ROTATE CUBES!
    /// </summary>
    public IEnumerator ShowCubesDestroy()
    {
        int visibleRows = GameLevelController.Instance.visibleRows;

        Vector3 baseCcmPosition = ccm.GetActualPosition(visibleRows);
        Vector3 targetCcmPosition = ccm.transform.localPosition;
        targetCcmPosition.y -= baseCcmPosition.y;

        float moveTime = visibleRows * 0.08f;
        ccm.AnimatePosition(targetCcmPosition, moveTime, false, true);

        int fullRows = (int)Mathf.Floor(cubesOnField.Count / 12);
        // Example: 20 full rows and 8 visible rows give 240 - 84 = 156, so fields 0 to 155 are
        // cleared and seven full rows stay for the animation.
        int finish = 12 * fullRows - 12 * (visibleRows - 1);
        int start;
        if (finish > 0)
        {
            for (start = 0; start < finish; start++)
            {
                CubesController.Instance.SetCubeEmpty(start);
                if (GetCubeByField(start).go != null)
                    NGUITools.SetActive(GetCubeByField(start).go, false);
            }
        }

        Vector3 containerPos = ccm.transform.localPosition;
        float nextY = containerPos.y;
        start = cubesOnField.Count - 1; // последняя касета на сцене

        if (start < 0)
        {
            start = 0;
        }
        // The first band runs from the last field down to the start of the bottom full row, so any
        // partial row is included.
        finish = fullRows * 12 - 12;
        if (finish < 0)
        {
            finish = 0;
        }

        do
        {
            yield return new WaitForEndOfFrame();

            // The container can be destroyed while this coroutine is waiting for a frame, which
            // ends the effect early.
            if (ccm == null)
            {
                // break effect on last frames
                yield break;
            }

            containerPos = ccm.transform.localPosition;
            if (containerPos.y < nextY)
            {
                for (int i = start; i >= finish; i--)
                {
                    if (GetCubeByField(i).boxManager != null)
                    {
                        if (UnityEngine.Random.Range(1, 10) > 8)
                        {
                            NGUITools.SetActive(GetCubeByField(i).boxManager.gameObject, false);
                        }
                        else
                        {
                            GetCubeByField(i).boxManager.transform.parent = ccm.transform.parent;
                            GetCubeByField(i).boxManager.KillBox("endlevel", true);
                        }
                    }
                    else if (GetCubeByField(i).bombManager != null)
                    {

                        GetCubeByField(i).bombManager.transform.parent = ccm.transform.parent;
                        GetCubeByField(i).bombManager.KillBomb(false);
                    }
                }
                nextY -= GameController.Instance.cubeSize;
                start = finish;
                if (start < 0)
                {
                    start = 0;
                }

                finish = start - 12;
                if (finish < 0)
                {
                    finish = 0;
                }
            }
        }
        while (ccm.transform.localPosition.y > targetCcmPosition.y);

        for (int i = 0; i < CubesController.Instance.cubesOnField.Count; i++)
        {
            if (GetCubeByField(i).go != null)
                NGUITools.SetActive(GetCubeByField(i).go, false);
        }

        yield break;
    }

    /// <summary>
    /// set booster bomb
    /// </summary>
    private void SetFirstBoosters()
    {
        // 1. Color bomb
        if (GameController.Instance.colorBombBoost)
        {
            int rowsBeforeBomb = 100;
            do
            {
                int indexOnField = GetRandomFieldForNet(true);
                rowsBeforeBomb = Mathf.RoundToInt((cubesOnField.Count - indexOnField) / 12);

                if (indexOnField > -1 && rowsBeforeBomb <= 7)
                {
                    originalCubes[indexOnField].type = CubeType.bomb;
                    originalCubes[indexOnField].special = CubeSpecial.colorbomb;
                    colorBombCounter -= rowsBeforeBomb;
                }
                else
                {
                    Debug.LogWarning("[CubesController] [SetFirstBoosters] Error. Cannot get index for booster (colorBombBoost)");
                    if (indexOnField < 0) break;
                }
            }
            while (rowsBeforeBomb > 7);
        }

        // 2. Radius bomb
        if (GameController.Instance.radiusBombBoost)
        {
            int rowsBeforeBomb = 100;
            do
            {
                int indexOnField = GetRandomFieldForNet(true);
                rowsBeforeBomb = Mathf.RoundToInt((cubesOnField.Count - indexOnField) / 12);

                if (indexOnField > -1 && rowsBeforeBomb <= 7)
                {
                    originalCubes[indexOnField].type = CubeType.bomb;
                    originalCubes[indexOnField].special = CubeSpecial.radiusbomb;
                    radiusBombCounter -= rowsBeforeBomb;
                }
                else
                {
                    Debug.LogWarning("[CubesController] [SetFirstBoosters] Error. Cannot get index for booster (radiusBombBoost)");
                    if (indexOnField < 0) break;
                }
            }
            while (rowsBeforeBomb > 7);
        }

        // 3. Star bomb
        if (GameController.Instance.starBombBoost)
        {
            int rowsBeforeBomb = 100;
            do
            {
                int indexOnField = GetRandomFieldForNet(true);
                rowsBeforeBomb = Mathf.RoundToInt((cubesOnField.Count - indexOnField) / 12);

                if (indexOnField > -1 && rowsBeforeBomb <= 7)
                {
                    originalCubes[indexOnField].type = CubeType.bomb;
                    originalCubes[indexOnField].special = CubeSpecial.starbomb;
                    starBombCounter -= rowsBeforeBomb;
                }
                else
                {
                    Debug.LogWarning("[CubesController] [SetFirstBoosters] Error. Cannot get index for booster (starBombBoost)");
                    if (indexOnField < 0) break;
                }
            }
            while (rowsBeforeBomb > 7);
        }
    }

    #region RESTORE RESTORE RESTORE
    /// <summary>
    /// Recreates already saved animals beside the girl after 0.1 s. They sit on cubesPanel with
    /// depth 1000 and are not added to originalCubes or cubesOnField, but each one raises
    /// animalsToSave.
    /// </summary>
    IEnumerator RestoreSavedAnimals()
    {
        Debug.Log("[CubesController] [RestoreSavedAnimals]");
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < savedAnimals.Count; i++)
        {
            Debug.Log("[CubesController] [RestoreSavedAnimals] i = " + i);
            GameObject newCube = UnityEngine.Object.Instantiate(ccm.animalObject);
            newCube.name = "CubeAnimal_" + (i + 1).ToString();
            newCube.transform.parent = CubesController.Instance.ccm.cubesPanel.transform;
            newCube.transform.localScale = new Vector3(1f, 1f, 1f);

            Cube originalCube = new Cube();
            originalCube.depth = 1000;
            originalCube.cubeManager = newCube.GetComponent<CubeManager>();
            originalCube.animalName = savedAnimals[i];

            AnimalManager animalManager = newCube.AddComponent<AnimalManager>();
            animalManager.cube = originalCube;
            newCube.transform.localPosition = animalManager.GetPosNearGirl() + new Vector3(0f, 0f, -20f);
            NGUITools.SetActive(newCube, true);
            CubesController.Instance.animalsToSave++;
        }
    }

    /// <summary>
    /// Adds the saved score after one second, on top of whatever score exists at that time.
    /// </summary>
    IEnumerator RestoreScore(int score)
    {
        Debug.Log("[CubesController] [RestoreScore] score = " + score);
        yield return new WaitForSeconds(1f);
        GameLevelController.Instance.capsule.currentScore += score;
    }

    /// <summary>
    /// Sets the saved move count after one second and updates the counter display.
    /// </summary>
    IEnumerator RestoreMoves(int moves)
    {
        Debug.Log("[CubesController] [RestoreMoves] moves = " + moves);
        yield return new WaitForSeconds(1f);
        GameLevelController.Instance.movesLeft = moves;
        GameLevelController.Instance.movesCounter.SetCounter(moves);
        GameLevelController.Instance.movesLeft = moves;
    }
    #endregion
}

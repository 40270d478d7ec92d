/*
 * Positions the panel holding the cube grid so that the field shifts with its row count. It also
 * keeps per-column animal pointers, which are created on demand and then toggled on and off. Start
 * registers the component as CubesController's ccm, which cube movers use for pointer calls.
 * Animated moves end in PositionCorrected, which snaps to the exact spot, refreshes the pointers
 * and, when asked, starts the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CubesContainerManager : MonoBehaviour {

    public GameObject cubesPanel;
    public GameObject cubeObject;
    public GameObject animalObject;
    public GameObject animalPointer;
    public GameObject boxSmoke;
    public int cubesVSpace;
    public int cubesHSpace;

    private Dictionary<int, GameObject> animalPoints = null;

    // Use this for initialization
    void Start() {
        CubesController.Instance.ccm = this;
        animalPoints = new Dictionary<int, GameObject>();
    }

    public void CorrectPosition(int lines = 0) {
        gameObject.transform.localPosition = GetActualPosition(lines);

        CheckAnimalsForPointer();
    }

    public void CorrectPositionAnimated(int lines = 0, float time = 0f) {
        StartCoroutine(DoCorrectPositionAnimated(lines, time));
    }

    System.Collections.IEnumerator DoCorrectPositionAnimated(int lines = 0, float time = 0f) {
        // Waits until touch is allowed before moving, then marks the player inactive for the move.
        while (!GameLevelController.Instance.touchAllowed) {
            yield return new WaitForEndOfFrame();
        }

        GameLevelController.Instance.playerIsActive = false;

        Vector3 newPosition = GetActualPosition(lines);

        if (time == 0) {
            time = 0.2f;
        }

        Hashtable iTweenSettings = new Hashtable();
        iTweenSettings.Add("position", newPosition);
        iTweenSettings.Add("islocal", true);
        iTweenSettings.Add("time", time);
        iTweenSettings.Add("easetype", iTween.EaseType.spring);
        // On completion, PositionCorrected(false) snaps to the final spot and rechecks pointers
        // without starting the level.
        iTweenSettings.Add("oncomplete", "PositionCorrected");
        iTweenSettings.Add("oncompletetarget", gameObject);
        iTweenSettings.Add("oncompleteparams", false);
        iTween.MoveTo(gameObject, iTweenSettings);

        CubesController.Instance.FixBoxesAlpha();
        CubesController.Instance.UpdateSpecialsOnScreen();

        yield return null;
    }

    public void AnimatePosition(Vector3 targetPosition, float time, bool initGame = false, bool endLevel = false) {
        Hashtable iTweenSettings = new Hashtable();
        iTweenSettings.Add("position", targetPosition);
        iTweenSettings.Add("islocal", true);
        iTweenSettings.Add("time", time);
        iTweenSettings.Add("easetype", iTween.EaseType.linear);
        // An end-of-level move gets no completion callback, so the position is not corrected and
        // the pointers are left as they are.
        if (!endLevel) {
            iTweenSettings.Add("oncomplete", "PositionCorrected");
            iTweenSettings.Add("oncompletetarget", gameObject);
            iTweenSettings.Add("oncompleteparams", initGame);
        }
        iTween.MoveTo(gameObject, iTweenSettings);
    }

    void PositionCorrected(bool initGame) {
        CorrectPosition();

        // Only a move flagged initGame starts the level's delayed init and tutorials.
        if (initGame) {
            StartCoroutine(GameLevelController.Instance.InitDelta(0.2f));

            GameLevelController.Instance.Tutorials();
        }
    }

    public void EnablePointer(int column) {
        // Pointers are created once per column and are only toggled after that.
        if (animalPoints.ContainsKey(column)) {
            NGUITools.SetActive(animalPoints[column], true);
            return;
        }

        CreatePointer(column);
    }

    public void DisablePointer(int column) {
        if (animalPoints.ContainsKey(column)) {
            NGUITools.SetActive(animalPoints[column], false);
        }
    }

    void DisableAllPointers() {
        foreach (KeyValuePair<int, GameObject> o in animalPoints) {
            if (o.Value.activeInHierarchy) {
                NGUITools.SetActive(o.Value, false);
            }
        }
    }

    public void MovePointer(int from, int to) {

        if (animalPoints.ContainsKey(from)) {
            NGUITools.SetActive(animalPoints[from], false);
        }

        if (animalPoints.ContainsKey(to)) {
            NGUITools.SetActive(animalPoints[to], true);
        } else {
            CreatePointer(to);
        }
    }

    private void CreatePointer(int column) {
        GameObject pointer = GameObject.Instantiate(animalPointer);

        // Copies are parented beside the template so that they share its local space.
        pointer.transform.parent = animalPointer.transform.parent.transform;
        pointer.transform.localPosition = GetPositionForPointer(column);
        pointer.gameObject.GetComponent<UISprite>().MakePixelPerfect();

        animalPoints[column] = pointer;

        NGUITools.SetActive(animalPoints[column], true);
    }

    Vector3 GetPositionForPointer(int column) {
        Vector3 p = animalPointer.transform.localPosition;
        p.x = CubesController.Instance.GetCubePosition(column, CubeType.color).x;
        // The pointer goes at the column's x, one and a half cubes below the screen height, at z
        // −15.
        p.y = GameController.Instance.screenHeight - GameController.Instance.cubeSize * 1.5f;
        p.z = -15;
        return p;
    }

    // tools

    public Vector3 GetActualPosition(int setRows = 0) {

        // Count / 12 is integer division, so a part row is dropped; a setRows above zero overrides
        // the result.
        int lines = (int)Mathf.Floor(CubesController.Instance.cubesOnField.Count / 12);

        if (setRows > 0) {
            lines = setRows;
        }

        int cubesize = GameController.Instance.cubeSize;
        int padding = cubesize * cubesVSpace / 100;
        // For example, 60 cubes give 5 rows; with cubeSize 80 and cubesVSpace 10, the padding is 8
        // and y is 5 × 80 + 5 × 8 + 80 = 520.
        float newScreenY = lines * cubesize + lines * padding;

        newScreenY = newScreenY + GameController.Instance.cubeSize; //ряд верхних кубиков должен оставаться постоянно видим

        return new Vector3(0, newScreenY, 0);
    }

    public void CheckAnimalsForPointer() {
        DisableAllPointers();

        int lines = (int)Mathf.Floor(CubesController.Instance.cubesOnField.Count / 12);
        // Scans from cell (lines − 1 − visibleRows) × 12 down to cell 0. For example, 10 rows with
        // 6 visible start at 36, and a start of zero or less scans nothing. Several animals in one
        // column reuse the same pointer.
        int index = (lines - 1) * 12 - GameLevelController.Instance.visibleRows * 12;
        int firstCubeIndex = 0;

        if (index > 0) {
            for (int i = index; i >= firstCubeIndex; i--) {
                if (CubesController.Instance.GetCubeByField(i).type == CubeType.animal) {
                    EnablePointer(CubesController.Instance.GetColunmFromIndex(i));
                }
            }
        }
    }
}

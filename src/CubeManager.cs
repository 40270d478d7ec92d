/*
 * Moves one cube's GameObject between grid cells, either snapping or animating the drop, and keeps
 * the per-column animal pointers in step when the cube carries an animal. Setting indexOnField
 * keeps the previous cell, so pointer moves and visibility checks can use both cells.
 * AnimateTo(int) increments CubesController.inDrop before starting its coroutine.
 */
using UnityEngine;
using System.Collections;

public class CubeManager : MonoBehaviour {

    public UISprite sprite;
    public UISprite animationsOfCubeSprite;
    public UISpriteAnimation animationsOfCube;
    public GameObject fragSprite;

    public GameObject bonusStar;
    public GameObject bonusScore;

    [HideInInspector]
    public UISpriteAnimation sAnimation;

    private int _lastIndexOnField;

    private int _indexOnField;

    public int indexOnField {
        get {
            return _indexOnField;
        }
        set {
            _lastIndexOnField = _indexOnField;
            _indexOnField = value;

            // Depth is refreshed only for a non-empty cell whose object has a BoxManager.
            if (CubesController.Instance.GetCubeByField(indexOnField).type != CubeType.empty) {
                BoxManager bm = gameObject.GetComponent<BoxManager>();

                if (bm != null) {
                    bm.UpdateCubeDepth();
                }
            }
        }
    }

    /// <summary>
    /// Sizes the collider to one cube square with zero depth.
    /// </summary>
    void Start() {
        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        if (bc != null) {
            int cubesize = GameController.Instance.cubeSize;
            bc.size = new Vector3(cubesize, cubesize, 0);
        } else {
            Debug.LogError("BoxCollider not found in CubeManager. GO name = " + gameObject.name);
        }
    }

    public void MoveTo(int newIndex) {
        gameObject.transform.localPosition = CubesController.Instance.GetCubePosition(CubesController.Instance.GetCubeByField(newIndex));

        // Pointer handling uses indexOnField, not newIndex: a visible animal hides its column's
        // pointer, and an off-screen one moves the pointer from the previous column to the current
        // one.
        if (CubesController.Instance.GetCubeByField(indexOnField).animalManager != null) {
            if (CubesController.Instance.IsPositionVisible(indexOnField)) {
                CubesController.Instance.ccm.DisablePointer(CubesController.Instance.GetColunmFromIndex(indexOnField));
            } else {
                CubesController.Instance.ccm.MovePointer(CubesController.Instance.GetColunmFromIndex(_lastIndexOnField), CubesController.Instance.GetColunmFromIndex(indexOnField));
            }
        }
    }

    public void AnimateTo(int newIndex) {

        // A touched animal is left where it is.
        if (CubesController.Instance.GetCubeByField(indexOnField).animalManager != null && CubesController.Instance.GetCubeByField(indexOnField).animalManager.isTourched) {
            return;
        }

        // Only moves that start or end on screen are animated; off-screen moves snap via MoveTo.
        if (CubesController.Instance.IsPositionVisible(newIndex) || CubesController.Instance.IsPositionVisible(_lastIndexOnField)) {
            CubesController.Instance.inDrop++;
            StartCoroutine(AnimateTo(CubesController.Instance.GetCubePosition(CubesController.Instance.GetCubeByField(newIndex))));
        } else {
            MoveTo(newIndex);
        }
    }

    IEnumerator AnimateTo(Vector3 destinationPosition) {
        Vector3 startPosition = gameObject.transform.localPosition;
        float direction = (startPosition.y - destinationPosition.y);

        float t = 0;

        // Speed falls as distance grows, so a drop takes about 1/multy seconds. For example, with
        // multy × pixelSize = 1 and cubeDropTime = 0.1, a 300-unit drop gives 2 / (0.1 × 10) = 2,
        // about 0.5 s, and a 600-unit drop takes about 1 s.
        float multy = 2.0f * (GameController.Instance.multy * GameController.Instance.pixelSize) / (GameController.Instance.cubeDropTime * Mathf.Abs((destinationPosition - startPosition).magnitude) / 30);

        do {
            t += Time.deltaTime * multy;
            gameObject.transform.localPosition = Vector3.Lerp(startPosition, destinationPosition, t);
            yield return new WaitForEndOfFrame();
            // An animal freed mid-drop stops the animation where it is and releases its inDrop
            // count.
            if (CubesController.Instance.GetCubeByField(indexOnField).animalManager != null && CubesController.Instance.GetCubeByField(indexOnField).animalManager.isFree) {
                CubesController.Instance.inDrop--;
                yield break;
            }
        } while (t < 1);

        gameObject.transform.localPosition = destinationPosition;

        // если изменился у, то анимация животного

        if (direction != 0 && CubesController.Instance.GetCubeByField(indexOnField).animalManager != null) {
            // A finished vertical move of an animal plays its dropped effect and updates the
            // pointer as MoveTo does.
            CubesController.Instance.GetCubeByField(indexOnField).animalManager.ShowDroppedEffect();
            if (CubesController.Instance.IsPositionVisible(indexOnField)) {
                CubesController.Instance.ccm.DisablePointer(CubesController.Instance.GetColunmFromIndex(indexOnField));
            } else {
                CubesController.Instance.ccm.MovePointer(CubesController.Instance.GetColunmFromIndex(_lastIndexOnField), CubesController.Instance.GetColunmFromIndex(indexOnField));
            }
        } else {
            CubesController.Instance.inDrop--;
        }
    }
}

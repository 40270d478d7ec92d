/*
 * Throws the grenade sprite at a cube and plays a smoke puff there. DoGranade stores the target
 * index and moves this object with iTween; on arrival MoveGranadeFinished starts ShowSmoke.
 * ShowSmoke grows the smoke over 40 frames and applies CubesController.DoSmokeEffect halfway. It
 * then lets the hunter click and act again, resets the smoke and deactivates the grenade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GranadeManager : MonoBehaviour
{
    public UISprite sprite;
    public bool needStopCheck = false;
    public GameObject smoke;

    private bool needSmoke;
    private float timeStart;
    private float time;
    private int count;
    
    private Vector3 smokeBaseScale;
    List<GameObject> smokes;
    int cubeIndex = 0;

    // Use this for initialization
    private void Start()
    {
        needSmoke = false;
        smokes = new List<GameObject>();
        count = 0;
        // Base scale is taken once, adjusted for dialog scaling; every puff starts from it and
        // resets back to it.
        smokeBaseScale = smoke.transform.localScale * GameController.Instance.dialogsMulty;
    }

    public void DoGranade(int index, Vector3 finishPosition)
    {
        cubeIndex = index;
        // Adds the cube container's local y offset to the target, the same shift ShowSmoke applies
        // to the cube position.
        finishPosition.y += CubesController.Instance.ccm.transform.localPosition.y;

        float speed = 0.001f;

        Hashtable args = new Hashtable();
        // 0.001 seconds per unit of distance, so a 500-unit throw takes 0.5 s. This local time
        // hides the field of the same name.
        float time = speed * (base.transform.localPosition - finishPosition).magnitude;
        args.Add("position", finishPosition);
        args.Add("islocal", true);
        args.Add("time", time);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("oncompletetarget", gameObject);
        args.Add("oncomplete", "MoveGranadeFinished");
        iTween.MoveTo(gameObject, args);
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.obstacles_smoke);
    }

    void MoveGranadeFinished()
    {
        StartCoroutine(ShowSmoke());
    }

    IEnumerator ShowSmoke()
    {
        sprite.enabled = false;

        int counter = 0;
        Vector3 position = CubesController.Instance.GetCubePosition(cubeIndex, CubeType.color);
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = position.z - 70;
        smoke.transform.localPosition = position;
        NGUITools.SetActive(smoke, true);

        float multy = GameController.Instance.multy / GameController.Instance.dialogsResolution * GameController.Instance.pixelSize;
        smoke.transform.localScale = smokeBaseScale;
        float scaleMulty = 1.7f;

        // The puff starts at the base scale divided by 3 × multy, then grows each frame.
        smoke.transform.localScale /= (3.0f * multy);
        do
        {
            yield return new WaitForEndOfFrame();
            // The first 20 frames each add 0.085 to the scale (0.05 × 1.7). After that scaleMulty
            // drops by 0.05 per frame, down to 0.75 on frame 40, so the puff keeps growing but
            // more slowly.
            smoke.transform.localScale += new Vector3(0.05f * scaleMulty, 0.05f * scaleMulty, 0.0f);
            counter++;

            if (counter > 20)
            {
                scaleMulty -= 0.05f;
            }

            if (counter == 20)
            {
                // The smoke effect on the cube fires once, on frame 20 of the 40.
                CubesController.Instance.DoSmokeEffect(cubeIndex);
            }

        } while (counter < 40);

        yield return new WaitForEndOfFrame();

        NGUITools.SetActive(smoke, false);
        smoke.transform.localScale = smokeBaseScale;

        // Gives control back to the hunter only after the puff has finished.
        GameLevelController.Instance.hunter.allowClick = true;
        GameLevelController.Instance.hunter.inAction = false;
        needSmoke = false;
        smokes = new List<GameObject>();
        count = 0;

        // Re-enables the sprite hidden at the start of ShowSmoke, so the object is ready for the
        // next DoGranade after it is reactivated.
        sprite.enabled = true;
        NGUITools.SetActive(base.gameObject, false);
    }
}

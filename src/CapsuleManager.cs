/*
 * Animates a score bar toward currentScore and moves a star marker and divider lines along it as
 * score thresholds are passed. Start saves the stars' resting positions and registers the
 * component with GameLevelController. Init must then run once maxScore and star1 to star3 are set,
 * because its delayed step derives the fill per point and lays the markers out on the bar's width.
 * Update eases the fill by a tenth of the remaining gap each frame. Passing star1 or star2 swaps
 * the shown marker to the next threshold and raises currentStars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Fill meter for the score. The sprite fill is normalised to maxScore, the scale the star markers
/// sit on, so a full capsule means maxScore.
/// </summary>
public class CapsuleManager : MonoBehaviour {

    public UISprite activeSprite;
    public GameObject star1go;
    public GameObject star2go;
    public GameObject star3go;
    public GameObject delim1go;
    public GameObject delim2go;
    public GameObject delim3go;
    public GameObject backgroundGO;

    public int maxScore;
    public int currentScore;
    public int currentStars;
    public int star1;
    public int star2;
    public int star3;

    private float currentSize;
    public float activeFillAmount;

    private float scoreToFillAmount;

    private Vector3 star1base;
    private Vector3 star2base;
    private Vector3 star3base;

    private bool star1enabled;
    private bool star2enabled;
    private bool star3enabled;

    private bool delim3allowed = false;

    // Use this for initialization
    void Start() {
        currentScore = 0;
        currentStars = 0;
        currentSize = 0;
        activeFillAmount = 0;

        GameLevelController.Instance.capsule = this;
        star1base = star1go.transform.localPosition;
        star2base = star2go.transform.localPosition;
        star3base = star3go.transform.localPosition;
    }

    public void Init() {
        StartCoroutine(InitAfterDelay());
    }

    IEnumerator InitAfterDelay() {
        yield return new WaitForSeconds(0.1f);

        // Fill per point of score. For example, maxScore = 2000 gives 0.0005, so 2000 points fills
        // the sprite completely. A zero maxScore divides by zero.
        scoreToFillAmount = 1f / maxScore;

        // Markers are placed along the background's x scale, then shifted to be measured from the
        // bar's centre. For example, width 400, maxScore 2000 and star1 = 500 give 100 from the
        // left edge and a local x of 100 − 200 = −100.
        float capsuleSize = backgroundGO.transform.localScale.x;
        float star1positionX = capsuleSize * star1 / maxScore;
        float star2positionX = capsuleSize * star2 / maxScore;
        float star3positionX = capsuleSize * star3 / maxScore;

        star1base.x = star1positionX - capsuleSize / 2;
        star2base.x = star2positionX - capsuleSize / 2;
        star3base.x = star3positionX - capsuleSize / 2;

        delim1go.transform.localPosition = new Vector3(star1base.x, 0, 0);
        delim2go.transform.localPosition = new Vector3(star2base.x, 0, 0);

        //если границы нельзя сдвигать дольше, то такой ситуации нет
        if (star3positionX < capsuleSize * 0.9f) {
            // The third divider is placed only when it falls before 90% of the bar; otherwise it
            // stays hidden and ShowStar3 never reveals it.
            delim3go.transform.localPosition = new Vector3(star3base.x, 0, 0);
            delim3allowed = true;
        } else {
            NGUITools.SetActive(delim3go, false);
            delim3allowed = false;
        }

        ShowStar1();
    }

    // Update is called once per frame
    void Update() {
        // Each frame closes 10% of the gap between currentScore and the shown currentSize,
        // converted into fill. For example, with maxScore 2000, score 1000 and shown 0, dif2 is
        // 1000 × 0.1 × 0.0005 = 0.05 and currentSize rises by 100; the next frame adds 90. Easing
        // stops once the fill reaches 1.
        if (activeFillAmount < 1f && currentScore > currentSize) {
            float dif = (currentScore - currentSize);
            float dif2 = dif / 100f * 10f * scoreToFillAmount;
            currentSize += dif2 / scoreToFillAmount;
            activeFillAmount += dif2;

            if (activeFillAmount > 1f) {
                activeFillAmount = 1f;
            }

            activeSprite.fillAmount = activeFillAmount;

            // Thresholds are tested against currentScore, not the eased value, so the marker
            // changes as soon as the fill starts moving toward a higher score. If one jump passes
            // both star1 and star2, ShowStar2 and ShowStar3 run in the same frame and currentStars
            // ends at 2.
            if (currentScore >= star1 && !star2enabled) {
                ShowStar2();
            }
            if (currentScore >= star2 && !star3enabled) {
                ShowStar3();
            }

            if (currentScore >= star3) {
                if (currentStars < 3) {
                    currentStars = 3;
                }
            }
        }
    }

    /// <summary>
    /// Leaves divider 1 showing and hides the others, then drops the star from three of its heights
    /// above its resting point with a 0.6 s elastic tween.
    /// </summary>
    private void ShowStar1() {
        NGUITools.SetActive(delim2go, false);
        NGUITools.SetActive(delim3go, false);

        star1enabled = true;
        star1go.GetComponent<UISprite>().enabled = true;
        star1go.transform.localPosition = star1base + new Vector3(0, star1go.transform.localScale.y * 3, 0);
        NGUITools.SetActive(star1go, true);

        Hashtable tweenParams = new Hashtable();
        tweenParams.Add("position", star1base);
        tweenParams.Add("islocal", true);
        tweenParams.Add("time", 0.6f);
        tweenParams.Add("easetype", iTween.EaseType.easeOutElastic);
        iTween.MoveTo(star1go, tweenParams);
    }

    private void ShowStar2() {
        NGUITools.SetActive(delim1go, false);
        NGUITools.SetActive(delim2go, true);
        NGUITools.SetActive(delim3go, false);

        NGUITools.SetActive(star1go, false);
        star2go.GetComponent<UISprite>().enabled = true;

        star2enabled = true;

        // Reaching star1 counts as one star, and this marker now points at star2.
        currentStars = 1;

        star2go.transform.localPosition = star2base + new Vector3(0, star2go.transform.localScale.y * 3, 0);
        NGUITools.SetActive(star2go, true);

        Hashtable tweenParams = new Hashtable();
        tweenParams.Add("position", star2base);
        tweenParams.Add("islocal", true);
        tweenParams.Add("time", 0.6f);
        tweenParams.Add("easetype", iTween.EaseType.easeOutElastic);
        iTween.MoveTo(star2go, tweenParams);
    }

    private void ShowStar3() {
        NGUITools.SetActive(delim1go, false);
        NGUITools.SetActive(delim2go, false);
        if (delim3allowed) {
            NGUITools.SetActive(delim3go, true);
        }

        NGUITools.SetActive(star1go, false);
        NGUITools.SetActive(star2go, false);
        star3go.GetComponent<UISprite>().enabled = true;

        star3enabled = true;

        currentStars = 2;

        star3go.transform.localPosition = star3base + new Vector3(0, star3go.transform.localScale.y * 3, 0);
        NGUITools.SetActive(star3go, true);

        Hashtable tweenParams = new Hashtable();
        tweenParams.Add("position", star3base);
        tweenParams.Add("islocal", true);
        tweenParams.Add("time", 0.6f);
        tweenParams.Add("easetype", iTween.EaseType.easeOutElastic);
        iTween.MoveTo(star3go, tweenParams);
    }

}

/*
 * Shows a score in a label. Start copies GameController's scores into the label. Setting Counter
 * to a new value starts a coroutine that counts the label toward that value over 0.7 s, while an
 * elastic iTween grows the label back from a fifth of its size.
 */
using UnityEngine;
using System.Collections;

public class ScoreManager : MonoBehaviour {

    public UILabel label;

    int _counter = 0;
    public int Counter
    {
        get { return this._counter; }
        set
        {
            // Equal values are ignored. A new value set while a count is running starts a second
            // coroutine, which reads the already updated _counter.
            if (value != this._counter)
            {
                StartCoroutine(UpdateCountTo(value));
            }
        }
    }

    void Start () {
	    label.text = GameController.Instance.scores.ToString();
	}

    IEnumerator UpdateCountTo(int newValue)
    {
        float effectTime = 0.7f;
        // The rate is in points per second. Going from 100 to 800 gives 700 / 0.7 = 1000 per
        // second.
        float delta = (newValue - this._counter) / effectTime;
        float timeStart = Time.time;

        Vector3 baseSize = this.label.transform.localScale;
        this.label.transform.localScale *= 0.2f;

        Hashtable iTweenSettings = new Hashtable();
        iTweenSettings.Add("scale", baseSize);
        iTweenSettings.Add("islocal", true);
        iTweenSettings.Add("time", effectTime);
        iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
        iTween.ScaleTo(this.label.gameObject, iTweenSettings);

        float counter = _counter;
        // _counter holds the target at once, so Counter returns the final value while the
        // animation is still running.
        _counter = newValue;

        do
        {
            counter += delta*Time.deltaTime;
            label.text = Mathf.RoundToInt(counter).ToString();
            yield return new WaitForEndOfFrame();
        } while (Time.time < timeStart+effectTime);

        // Adding up frame times can overshoot or undershoot, so the exact value is written once
        // the time is up.
        label.text = _counter.ToString();
    }
}

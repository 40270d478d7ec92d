/*
 * Reacts to the lifecycle messages that DialogsController broadcasts. InitPosition records a
 * resting position, and InitDialog scales the dialog to the screen once. DialogOpened fills in the
 * title and stars, and DialogClosed hides the dialog and puts it back in place.
 */
using System.Collections;
using UnityEngine;

public class FinishLevelDialog : MonoBehaviour {
    public UISprite starsSprite;
    public UILabel title;
    public int levelID, stars, points;

    public Vector3 defaultLocalPosition;
    bool sizeInited = false;
    string baseTitle;

    void InitPosition() {
        Debug.Log("InitPosition");
        // Recorded before Show moves the dialog above the screen. DialogOpened and DialogClosed
        // both return to this position.
        this.defaultLocalPosition = this.transform.localPosition;
    }

    void DialogOpened() {
        Debug.Log("DialogOpened");
        this.transform.localPosition = this.defaultLocalPosition;
		
        // Appends the level number to the title as it was before the first open.
        if (this.baseTitle == null) this.baseTitle = this.title.text;
        this.title.text = this.baseTitle + " "+this.levelID;
		
		if (this.stars > 0) {
			// For example, two stars selects the sprite "level_results_2_stars". With zero stars
			// the sprite and the animation are left untouched.
			this.starsSprite.spriteName = "level_results_"+this.stars+"_stars";
			Hashtable punchScaleParams = new Hashtable();
			// The stars punch by half their current scale over 0.6 s.
			punchScaleParams.Add("amount", this.starsSprite.gameObject.transform.localScale/2f); 
			punchScaleParams.Add("time", 0.6f); 
			iTween.PunchScale(this.starsSprite.gameObject, punchScaleParams);
		}
    }

    void DialogClosed() {
        Debug.Log("DialogClosed");

        NGUITools.SetActive(this.transform.gameObject, false);
        this.transform.localPosition = this.defaultLocalPosition;
        this.ResetDialog();
    }

    void InitDialog() {
        // Scaling runs once per instance, because InitDialogToScreen multiplies the layout and
        // repeated calls would compound.
        if (sizeInited == false) {
			DialogsController.Instance.InitDialogToScreen(this.transform.gameObject);
            sizeInited = true;
        }
    }

    void ResetDialog() {
	}
}

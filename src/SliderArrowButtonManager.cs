/*
 * Arrow button that moves a scroll bar by 0.1 × direction per click and repeats that move every
 * 0.2 s while held.
 */
using UnityEngine;

public class SliderArrowButtonManager : MonoBehaviour {

    public UIScrollBar scrollBar;
    public int direction;

    float touchStarted = 0;
    float step = 0.1f;
    float touchDelta = 0.2f;
	
    void OnClick ()
    {
        this.scrollBar.scrollValue += this.step*this.direction;
    }

    /// <summary>
    /// A touchStarted of 0 means not pressed; pressing stores the time at which the press began.
    /// </summary>
    void OnPress(bool isDown) {
        if (isDown) {
            this.touchStarted = Time.time;
        }
        else {
            this.touchStarted = 0;
        }
    }

    void Update()
    {
        if (this.touchStarted > 0 && Time.time - this.touchStarted >= this.touchDelta) {
            OnClick();
            // Resetting the start to now makes the next repeat come another 0.2 s later.
            this.touchStarted = Time.time;
        }
    }
}

/*
 * Arrow button for the gifts scroll bar. It works like the plain slider arrow, with repeats every
 * 0.2 s while held, but its step is divided by the number of gifts in the dialog minus one.
 */
using UnityEngine;

public class SliderArrowGiftsButtonManager : MonoBehaviour {

    public GiftsDialog dialog;
    public UIScrollBar scrollBar;
    public int direction;

    float touchStarted = 0;
    float step = 2;
    float touchDelta = 0.2f;

    void OnClick()
    {
        // With 11 gifts the move is 2 × direction / 10 = 0.2. With fewer than two gifts the
        // divisor is clamped to 1, which avoids dividing by zero or by a negative count.
        float gifts_count = dialog.initedGifts.Count - 1;
        if (gifts_count < 1) {
            gifts_count = 1;
        }
        this.scrollBar.scrollValue += this.step*this.direction/gifts_count;
    }

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            this.touchStarted = Time.time;
        }
        else
        {
            this.touchStarted = 0;
        }
    }

    void Update()
    {
        if (this.touchStarted > 0 && Time.time - this.touchStarted >= this.touchDelta)
        {
            OnClick();
            this.touchStarted = Time.time;
        }
    }
}

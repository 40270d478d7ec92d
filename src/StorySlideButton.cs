/*
 * Arrow button that asks the story manager to move by its direction, such as -1 to go back.
 */
using UnityEngine;

public class StorySlideButton : MonoBehaviour {
    public StoryManager sm;
    public int direction;

    void OnClick()
    {
        sm.SlideBy(direction);
    }
}

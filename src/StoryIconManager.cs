/*
 * On a click, opens the linked StoryManager through Show, or logs an error naming this object when
 * no link is set.
 */
using UnityEngine;

public class StoryIconManager : MonoBehaviour
{
    public StoryManager story;

    void OnClick ()
    {
		if (story != null){
			story.Show();
        } else {
            Debug.LogError ("[StoryIconManager] [OnClick] GameObject [" + gameObject.name + "] requires link to StoryManager");
        }
    }
}

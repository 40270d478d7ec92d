/*
 * Ends the story through the assigned StoryManager on click. Awake logs an error if none is
 * assigned.
 */
using UnityEngine;

public class CloseStoryButtonManager : MonoBehaviour
{			
	public StoryManager storyManager;
	void Awake()
	{
		if (storyManager == null)
			Debug.LogError("CloseStoryButtonManager NOT inited");
	}
	
	void OnClick()
	{
		storyManager.FinishStory();
	}
}

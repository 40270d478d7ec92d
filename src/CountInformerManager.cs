/*
 * Shows a booster's count badge only while the count is positive and equal to the count read at
 * level start. Init waits until a level id is set, reads userCount, and then hides the badge if
 * the booster is not available.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CountInformerManager : MonoBehaviour
{
	public BoosterIngameIconManager booster;
	public UILabel num;

	int _cnt		= 0;
	int startCount	= 0;
	
	public int Count
	{
		set
		{
			_cnt = value;
			// Example: start 3 with Count 3 is visible, Count 2 is hidden, and start 0 is always
			// hidden.
			if (_cnt > 0 && _cnt == startCount)
			{
				NGUITools.SetActive(gameObject, true);
			}
			else
			{
				NGUITools.SetActive(gameObject, false);
			}
		}
	}
	
	void Start () 
	{
		StartCoroutine(Init());
	}
	
	IEnumerator Init()
	{
		// Polls every frame until GameLevelController has a non-zero levelId.
		do
		{
			yield return new WaitForEndOfFrame();
		}
		while (GameLevelController.Instance.levelId == 0);
		
		startCount 	= GameController.Instance.boosters[booster.boosterName.ToString()].userCount;
	    Count 		= startCount;
		
		yield return new WaitForEndOfFrame();
		if (!booster.avaiable)
		{
			NGUITools.SetActive(gameObject, false);
		}
	}
}

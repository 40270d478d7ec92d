/*
 * Clicking has no effect, because OnClick has no body.
 */
using UnityEngine;

public class ContinueButtonManager : MonoBehaviour
{			
	public FinishLevelDialog finishLevelDialog;
	
	void OnClick()
	{
	}
}

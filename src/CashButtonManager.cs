/*
 * Shows the user's cash. Start registers this button on GameController and, after 0.01 seconds,
 * loads UserController.Instance.Cash into Counter. Each new Counter value runs UpdateCountTo,
 * which clamps negatives to zero and writes the label. Clicks open the buy-extra dialog for cash
 * unless a level scene is not yet inited or a dialog is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CashButtonManager : MonoBehaviour
{
	bool			inAnimation = false;
	public UILabel 	label;
	int 			_counter = 0;
	
	public int Counter
	{
	    get
	    {
	        return _counter;
	    }
	    
	    set
	    {
	        if (value != _counter)
	        {
	            // Equal values are ignored, so setting the current amount does not rewrite the
	            // label.
	            StartCoroutine(UpdateCountTo(value));
	        }
	    }
	}
	
	void Start ()
	{
		GameController.Instance.cashButton 	= this; //!WARNING
		StartCoroutine(Init());
		NGUITools.MakePixelPerfect(label.transform);
	}
	
	IEnumerator Init()
	{
		yield return new WaitForSeconds(0.01f);
		
	    Counter = UserController.Instance.Cash;
	}
	
	IEnumerator UpdateCountTo(int newValue)
	{
	    if (newValue < 0)
	    {
	        newValue = 0;
	    }
	
	    // Updates wait frame by frame until an earlier one releases inAnimation.
	    while (inAnimation)
	    {
	        yield return new WaitForEndOfFrame();
	    }
	
	    inAnimation = true;
	
	    float		effectTime 	= 0.7f;
	    float		delta 		= (newValue - _counter) / effectTime;
		float		timeStart	= Time.time;
	
		// The label jumps straight to the new value.
		_counter 				= newValue;
    	label.text   			= _counter.ToString();
	    
		inAnimation = false;
		
	    yield break;
	}
	
	void OnClick()
	{
		if (GameController.Instance.sceneName == "level")
		{
			if (!GameLevelController.Instance.inited)
			{
				return;
			}
		}
		
		if (DialogsController.Instance.OpenedDialogs > 0) {return;}
		
		BuyExtraDialog dialog = DialogsController.Instance.GetBuyExtraDialog();
	    dialog.buyType = "cash";	
	    DialogsController.Instance.Show(dialog.gameObject, false);
	}
}

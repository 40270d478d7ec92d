/*
 * Shows the user's coins. It works like the cash button, but a negative balance is kept while
 * GameController.startingLevel is set and then drawn in red. Updates are skipped while the object
 * is inactive, and clicks open the buy-extra dialog for coins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinsButtonManager : MonoBehaviour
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
				// While inactive the new value is dropped and _counter keeps the old one; a later
				// set made while active still updates.
				if (gameObject != null && gameObject.activeInHierarchy)
				{
		            StartCoroutine(UpdateCountTo(value));
				}
	        }
	    }
	}
	
	void Start ()
	{
		GameController.Instance.coinsButton 	= this; //!WARNING
		StartCoroutine(Init());
		NGUITools.MakePixelPerfect(label.transform);
	}
	
	IEnumerator Init()
	{
		yield return new WaitForSeconds(0.01f);
		
	    Counter = UserController.Instance.Coins;
	}
	
	
	IEnumerator UpdateCountTo(int newValue)
	{
	    // Example: -50 coins while startingLevel shows "-50" in red, and at any other time shows
	    // "0".
	    if (newValue < 0 && !GameController.Instance.startingLevel)	//SPECIAL CASE
	    {
	        newValue = 0;
	    }
		
		if (newValue < 0)
		{
			label.color = Color.red;
		}
		else
		{
			label.color = new Color(0.28f, 0.18f, 0.03f);
		}
	
	    while (inAnimation)
	    {
	        yield return new WaitForEndOfFrame();
	    }
	
	    inAnimation = true;
	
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
	    dialog.buyType = "coins";
	    DialogsController.Instance.Show(dialog.gameObject, false);
	}
}

/*
 * Forwards clicks to the assigned BuyExtraDialog's Buy only while Active is true. Setting Active
 * false dims the sprite to 0.4 alpha.
 */
using UnityEngine;

public class BuyExtraButtonManager : MonoBehaviour
{
	public BuyExtraDialog 	dialog;
	public UISprite       	sprite;
	                                	
	bool 			      	_active = true;
	
	[HideInInspector]
	public     bool Active
	{
		set
		{
			_active = value;
			if (value)
			    sprite.alpha = 1f;
			else
				sprite.alpha = 0.4f;
		}
	}
	
	void OnClick()
	{
		if (dialog != null)
		{
			if (_active)
			    dialog.Buy();
		}
		else
		{
			// A missing dialog is only logged; the click does nothing.
			Debug.LogError("Need BuyExtraDialog in dialog variable");
		}
	}
}

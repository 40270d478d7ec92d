/*
 * One purchasable offer box in the buy-extra dialog. Assigning Extra fills in the price, the icon,
 * and either a localised lives description or a formatted amount with a coin or cash icon. A click
 * toggles the matching checkbox in dialog.checkBoxes, chosen from the extra's id. type must be set
 * before Extra, because Init reads it.
 */
using System.Globalization;

using UnityEngine;


public class ExtraBoxManager : MonoBehaviour
{
	public UILabel 		price;
	public UILabel 		value;
	
	public UISprite 	extraIcon;
	public UISprite 	valueIcon;
	public UISprite 	background;

	[HideInInspector]
	public string	 	type;
	
	[HideInInspector]
	public BuyExtraDialog dialog;
	
	Extra				_extra;
	public Extra 		Extra
	{
		get
		{
			return _extra;
		}
		
		set
		{
			// Setting the property rebuilds the whole display through Init.
			_extra = value;
			Init();
		}
	}
	
	public void Disable()
	{
		float alpha = 0.4f;
		
		price.alpha = alpha;
		value.alpha = alpha;
		
		extraIcon.alpha = alpha;
		
		background.alpha = alpha;
	}
	
	void OnClick()
	{
		Debug.Log("[ExtraBoxManager] [OnClick] this._extra.id = " + 
				_extra.id);
		int id = _extra.id;
		// Folds ids 6–10 to 1–5 and ids above 10 down by 10; ids 15 and 16 are then forced to 5.
		if (id > 5 && id < 11)
		{
		  id -= 5;
		}
		if (id > 10)
		{
			id -= 10;
		}
		Debug.Log("[ExtraBoxManager] [OnClick] id = " + id);
		
		UICheckbox checkBox = null;
		
		if (_extra.id == 15) {id = 5;}
		if (_extra.id == 16) {id = 5;}
		
		if (type == "lives")
		{
				Debug.Log("[ExtraBoxManager] [OnClick] lives - checkbox id = " + (4 - id));
		    // Lives example: id 12 folds to 2 and toggles checkBoxes[2].
		    checkBox = dialog.checkBoxes[4 - id];				
		}
		else
		{	
			// Example: id 3 becomes 2 and toggles checkBoxes[3]; id 15 stays 5 and toggles
			// checkBoxes[0].
			if (_extra.id < 14)
				id--;
		    Debug.Log("[ExtraBoxManager] [OnClick] boosters - checkbox id = " + (4 - id));
		    checkBox = dialog.checkBoxes[5 - id];		
		}
		
		if (checkBox.isChecked)
		{
			checkBox.isChecked = false;
		}
		else
		{
			checkBox.isChecked = true;
		}
	}
	
	void Init()
	{
		// Price is held in cents, so 499 shows as "$4.99".
		price.text = "$" + (_extra.price/100f).ToString();
		
		if (type == "lives")
		{
			if (valueIcon != null)
				valueIcon.enabled = false;
			var v = value.gameObject.GetComponent<UILocalize>();
			if (v == null)
				v = value.gameObject.AddComponent<UILocalize>();
			// The description key suffix is id minus 10, so id 12 uses suffix 2.
			v.key = "Dialogs.BuyExtra.ExtraLiveDescription" + (_extra.id - 10).ToString();
		}
		else
		{
			valueIcon.enabled = true;
			
			if (type == "coins")
			{
			    valueIcon.spriteName = "icon_coin_small";
			    valueIcon.MakePixelPerfect();
			}
			else if (type == "cash")
			{
			    valueIcon.spriteName = "icon_cash_background";
			    valueIcon.MakePixelPerfect();
			}
			
			// en-US with zero decimals and comma grouping, so 25000 shows as "25,000" on any
			// device culture.
			var nfi = new CultureInfo("en-US", false).NumberFormat;
			nfi.NumberDecimalDigits = 0;
            nfi.NumberGroupSeparator = ",";
			value.text = string.Format(nfi, "{0:N}", _extra.value);
		}
		
		extraIcon.spriteName = "extra_" + _extra.name + "_" + _extra.id.ToString();
		int spriteId = _extra.id;
		// Ids 15 and 16 reuse the artwork of ids 5 and 10.
		if (spriteId == 15) {spriteId = 5;}
		if (spriteId == 16) {spriteId = 10;}
		extraIcon.spriteName = "extra_" + _extra.name + "_" + spriteId.ToString();
		extraIcon.MakePixelPerfect();
	}
}

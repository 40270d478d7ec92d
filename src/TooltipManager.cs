/*
 * Tooltip panel. SetText localizes a key with values into the text, and Init fills the booster
 * title, description, price and icon. Show places the panel beside a click point and fades it in
 * over ten frames. When given a positive time, Show also makes Update hide the panel after that
 * many seconds.
 */
using UnityEngine;
using System.Collections;

public class TooltipManager : MonoBehaviour
{
    public UIPanel panel;
	public UISprite background;
	public UILocalize text;
	//for Safari special tooltip
	public UILocalize title;
	public UILocalize description;
	public UILabel price;
	public UISprite icon;
	
	[HideInInspector]
	public Boosters boosterName;

	float pointerSize = 32;
    float timer;

	/// <summary>
	/// The optional postfix key and value are passed to UILocalize along with the values.
	/// </summary>
	public void SetText(string key, string[] values, string postFixKey = "", string postFixValue = "") {
		this.text.key = key;
		this.text.postFixKey = postFixKey;
		this.text.postFixValue = postFixValue;
		this.text.values = values;
		this.text.Localize();
	}

	public void Init() {
		InitSpecialTooltip();
	}



    public void Show(Vector3 clickPosition, string orientation = "top", float timeToShow = 0)
    {
        // A zero or negative time leaves the timer unchanged. The tooltip then stays until Hide is
        // called, unless an earlier timer is still running.
        if (timeToShow > 0)
        {
            this.timer = timeToShow;
        }

        SetPosition(clickPosition, orientation);

        StartCoroutine(this.ShowWithAlpha());
    }
    
    public void Hide()
    {
        this.panel.enabled = false;
    }

    IEnumerator ShowWithAlpha()
    {
        this.panel.enabled = true;
        this.panel.alpha = 0;
        // Alpha steps through 0.1, 0.2 … 1.0, one step per frame.
        for (int i = 1; i <= 10; i++)
        {
            yield return new WaitForEndOfFrame();
            this.panel.alpha = i / 10f;
        }
    }
    
    void SetPosition(Vector3 clickPosition, string orientation)
	{
	    float width = this.background.transform.localScale.x;
	    float height = this.background.transform.localScale.y;
	    
		if (orientation == "top")
		{
			// Places the tooltip above the click by 0.6 of the background height plus the scaled
			// pointer. With height 100 and dialogsMulty 1, y = click + 60 + 32.
			float y = clickPosition.y + height*0.6f + this.pointerSize*GameController.Instance.dialogsMulty;
        	this.transform.localPosition = new Vector3(clickPosition.x, y, this.transform.localPosition.z);
		}
		
		// Places the tooltip left of the click by half the width plus the scaled pointer. Any
		// orientation other than "top" or "left" leaves the position unchanged.
		if (orientation == "left")
		{
			float x = clickPosition.x - width*0.5f - this.pointerSize*GameController.Instance.dialogsMulty;
        	this.transform.localPosition = new Vector3(x, clickPosition.y, this.transform.localPosition.z);
		}
	}
    
    void Start ()
    {
    }

    void Update () {
        // Counts down only while positive, so the panel is disabled once when the timer crosses
        // zero.
        if (this.timer > 0) {
            this.timer -= Time.deltaTime;

            if (this.timer <= 0) {
                this.panel.enabled = false;
            }
        }
    }

	void InitSpecialTooltip() {
		// An unknown booster name leaves the title, description, price and icon as they were.
		if (GameController.Instance.boosters.ContainsKey(this.boosterName.ToString())) {
			Booster booster = GameController.Instance.boosters[this.boosterName.ToString()];
			this.title.key =  "Dialogs.Tooltip.BoosterName" + booster.name;
			this.description.key =  "Dialogs.Tooltip.BoosterDescription" + booster.name;
			this.title.Localize();
			this.description.Localize();
			// An owned booster shows its count, such as "3x", with the gift icon; otherwise the
			// panel shows the cash price with the cash icon.
			if (booster.userCount > 0) {
				this.price.text = booster.userCount + "x";
				this.icon.spriteName = "gift_icon";
				this.icon.MakePixelPerfect();
			}
			else {
				this.price.text = booster.cashPrice.ToString();
				this.icon.spriteName = "icon_cash_background";
				this.icon.MakePixelPerfect();
			}
		}
	}
}

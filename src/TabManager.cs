/*
 * Tab in the gifts dialog. A click stores tabName as the dialog's tabMode and rebuilds the dialog.
 * SetActive and SetUnActive switch the tab's background on or off and set the button sprite to
 * green or silver.
 */
using UnityEngine;

public class TabManager : MonoBehaviour {

	public GiftsDialog giftsDialog;
	public UISprite background;
	public UISprite button;
	public int tabName;

	bool baseInited;
	Vector3 basePosition;

	void Awake () {
		this.baseInited = false;
	}



	void OnClick() {
		// Clicking the tab that is already selected does nothing, which avoids a rebuild.
		if (this.giftsDialog.tabMode == this.tabName) {
			return;
		}

		this.giftsDialog.tabMode = this.tabName;
		this.giftsDialog.InitDialog();
	}

	public void SetActive() {
		if (!baseInited) {
			InitBase();
		}

		this.background.enabled = true;
		this.button.spriteName = "gifts_tab_button_green";
	}

	public void SetUnActive() {
		if (!this.baseInited) {
			this.InitBase();
		}

		this.background.enabled = false;
		this.button.spriteName = "gifts_tab_button_silver";
	}

	void InitBase() {
		this.baseInited = true;
	}
}

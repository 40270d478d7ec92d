/*
 * Picks a zone background texture from the starting level number and the device name, then scales
 * it so its height fills the screen. Start launches a coroutine that waits one frame at a time
 * until the screen height is known, and the inited flag keeps the setup to a single run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelBackgroundInit : MonoBehaviour {
	
	public GameObject backgroundSprite;
	
	private bool inited = false;
	
	void Start() {
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		do {
			yield return new WaitForEndOfFrame();
		} while(GameController.Instance.screenHeight == 0);
		
		if ( !inited ) {			
			inited = true;
			
			InitPositionsToScreen();
		}
	}
	
	void InitPositionsToScreen() {
		string detectDevice = retinaProAtlasController.realDeviceName;
		// A plain iPad loads its textures from the @2x folder.
		if ( detectDevice == "iPad" ) {
			detectDevice = "iPad@2x";
		}
		
		// The thresholds are checked in ascending order and each match overwrites the earlier one,
		// so the last threshold exceeded wins; e.g. startLevel 140 passes 133 but not 150, giving
		// zone 4.
		int level = 1;
		if (GameController.Instance.startLevel > 18) {
			level = 2;
		}
		if (GameController.Instance.startLevel > 24) {
			level = 3;
		}
		if (GameController.Instance.startLevel > 40) {
			level = 4;
		}
		if (GameController.Instance.startLevel > 56) {
			level = 5;
		}
		if (GameController.Instance.startLevel > 69) {
			level = 6;
		}
		if (GameController.Instance.startLevel > 100) {
			level = 7;
		}
		if (GameController.Instance.startLevel > 133) {
			level = 4;
		}
		if (GameController.Instance.startLevel > 150) {
			level = 7;
		}
		if (GameController.Instance.startLevel > 166) {
			level = 2;
		}
		if (GameController.Instance.startLevel > 187) {
			level = 7;
		}
		if (GameController.Instance.startLevel > 200) {
			level = 5;
		}

		UITexture bgTexture = backgroundSprite.GetComponent<UITexture>();
		bgTexture.mainTexture = Resources.Load("level_backgrounds/" + detectDevice + "/zone-" + level.ToString()) as Texture;
		// Ratio of texture height to screen height; dividing both sides by it keeps the aspect
		// ratio, e.g. a 2048-high texture on a 1024 screen gives 2 and halves both sides.
		float multy = (float)bgTexture.mainTexture.height / (float)GameController.Instance.screenHeight;
		bgTexture.transform.localScale = new Vector3(bgTexture.mainTexture.width / multy, bgTexture.mainTexture.height / multy, 1f);
	}
}

/*
 * Bootstraps a scene. On Start it works out the current scene from its GameObject's name, records
 * that scene and the top panel in GameController, then starts the level or queues the map dialogs.
 * It hides the loading screen when the controller is already set up or a level has just finished,
 * and clears the level-finished status two seconds later. MakePixelPerfect does one-time screen
 * and font sizing before starting GameController's Initialize coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Loader : MonoBehaviour
{
	public GameObject topPanel;
	
	public UIFont[] fonts;
	
	public Loader()
	{
	}
	
	private void MakePixelPerfect()
	{
		// Runs only while sizesInited is false and then sets it, so later loaders skip both the
		// sizing and Initialize.
		if (!GameController.Instance.sizesInited)
		{
			GameController.Instance.GetCurrentScreenHeight();
			
			PrepareFontsForResolution();
			
			GameController.Instance.sizesInited = true;
			
			StartCoroutine(GameController.Instance.Initialize());
		}
	}
	
	private void PrepareFontsForResolution()
	{
		// Font scale is multy over dialogsResolution, then reduced for some languages; for
		// example, 2 / 1 in French gives 1.6, so a base size of 20 becomes 32.
		float fix = GameController.Instance.multy / GameController.Instance.dialogsResolution;
		
		if (PlayerPrefs.GetString("language") == "de")
		{
			fix *= 0.9f;
		}
		
		if (PlayerPrefs.GetString("language") == "pt")
		{
			fix *= 0.85f;
		}
		
		if (PlayerPrefs.GetString("language") == "fr")
		{
			fix *= 0.8f;
		}

		if (PlayerPrefs.GetString("language") == "el")
		{
			fix *= 0.8f;
		}

		for (int i = 0, count = fonts.Length; i < count; ++i)
		{
			// Each font needs a DefSizeOfFont component holding its base size.
			fonts[i].dynamicFontSize = Mathf.RoundToInt(fonts[i].GetComponent<DefSizeOfFont>().size * fix);
			fonts[i].pixelSize = GameController.Instance.pixelSize;
		}
	}
	
	private void Start()
	{
		GameObject controllers = GameObject.Find("Controllers");
		if (controllers == null)
		{
			Debug.LogError("GameObject [Controllers] NOT FOUND! Bug!");
		}

		// Scene defaults to "map"; the object name then overrides it, and the map start dialogs
		// are only queued while it is still "map" and this is not the start scene.
		GameController.Instance.sceneName = "map";
		GameController.Instance.startingLevel = false;
		
		if (gameObject.name == "LevelScene")
		{
			GameController.Instance.sceneName = "level";
			StartCoroutine(StartLevel());
		}
		
		if (gameObject.name == "PromoScene")
		{
			GameController.Instance.sceneName = "promo";
		}
		
		if (GameController.Instance.sceneName == "map" && gameObject.name != "StartScene")
		{
			StartCoroutine(DialogsController.Instance.ShowMapStartDialogs());
		}
		
		if (gameObject.name == "StartScene")
		{
			GameController.Instance.sceneName = "start";
		}
		
		GameController.Instance.topPanel = topPanel;
		
		if (GameController.Instance.controllerInited)
		{
			if (this.topPanel != null)
			{
				NGUITools.SetActive(topPanel, true);
			}
			
			DialogsController.Instance.HideLoading();
		}
		else if (!string.IsNullOrEmpty(GameController.Instance.levelFinishedStatus))
		{
			// A non-empty levelFinishedStatus marks the controller as initialised and shows the
			// panel the same way as the branch above.
			GameController.Instance.controllerInited = true;
			
			if (this.topPanel != null)
			{
				NGUITools.SetActive(topPanel, true);
			}
			
			DialogsController.Instance.HideLoading();
		}
		
		// Runs in every scene, clearing levelFinishedStatus after 2 seconds so only a scene
		// started within that window sees it.
		StartCoroutine(ResetLevelFinishedStatus());
	}
	
	private IEnumerator ResetLevelFinishedStatus()
	{
		yield return new WaitForSeconds(2f);
		GameController.Instance.levelFinishedStatus = string.Empty;
	}
	
	private IEnumerator StartLevel()
	{
		// Checks once per frame until CubesController has its ccm, so StartLevel does not run
		// before that is set.
		do
		{
			yield return new WaitForEndOfFrame();
		} while (CubesController.Instance.ccm == null);
		
		GameLevelController.Instance.StartLevel();
	}
}

/*
 * Drives the loading screen. On Start it makes the dialogs backdrop opaque, destroys the dialogs'
 * audio listener and loads the target scene additively. Update then checks GameController's
 * loadLevelName and scene flags each frame. When the level, map or promo scene is ready, it clears
 * or renames loadLevelName so the match fires once, then runs FinishLoading. FinishLoading fades
 * out the loader and destroys both the dialogs root and this object.
 */
using System.Collections;
using UnityEngine;

public class LoadingManager : MonoBehaviour
{
	private GameObject dialogs;
	
	public LoadingManager()
	{
	}
	
	void Start()
	{
		SetBackAlpha();
		
		Application.LoadLevelAdditive(GameController.Instance.loadLevelName);
	}
	
	private void SetBackAlpha()
	{
		dialogs = GameObject.Find("DialogsPanel");
		
		if (dialogs != null)
		{
			Dialogs d = dialogs.GetComponent<Dialogs>();
			
			if (d != null)
			{
				GameObject.Destroy(d.audioListener);
				
				LoaderManager lManager = d.loader.GetComponent<LoaderManager>();
				
				if (lManager != null)
				{
					lManager.backtone.alpha = 1;
				}
				else
				{
					Debug.LogError("[LoadingManager] [SetBackAlpha] cannot find 'LoaderManager'");
				}
			}
		}
	}
	
	void Update()
	{
		if (GameController.Instance.loadLevelName == "LevelScene" && !GameController.Instance.startingLevel)
		{
			GameController.Instance.startingLevel = true;

			// Renaming to "level" stops this branch from matching again and lets FinishLoading
			// recognise the level path.
			GameController.Instance.loadLevelName = "level";

			StartCoroutine(FinishLoading());
		}
		
		if (GameController.Instance.loadLevelName == "MapScene" && GameController.Instance.mapBackground != null && GameController.Instance.mapBackground.mapSceneLoaded)
		{
			// Останавливаем Update.
			GameController.Instance.mapBackground.mapSceneLoaded = false;
			
			GameController.Instance.loadLevelName = string.Empty;
			StartCoroutine(FinishLoading());
		}
		
		if (GameController.Instance.loadLevelName == "Promo")
		{
			GameController.Instance.loadLevelName = string.Empty;
			StartCoroutine(FinishLoading());
		}
	}
	
	private IEnumerator FinishLoading()
	{
		// Waits 0.1 s and shows the loader, then hides it smoothly one frame later before
		// destroying the old dialogs.
		yield return new WaitForSeconds(.1f);
		DialogsController.Instance.ShowLoader(string.Empty);
		yield return new WaitForEndOfFrame();
		DialogsController.Instance.HideLoadingSmooth();
		yield return new WaitForEndOfFrame();
		
		if (dialogs != null)
		{
			UIPanel panel = dialogs.GetComponent<UIPanel>();
			
			GameObject.Destroy(dialogs.GetComponent<Dialogs>().root);
		}
		else
		{
			Debug.LogWarning("[LoadingManager] [FinishLoading] this.dialogs IS NULL");
		}

		// Only the LevelScene path sets "level", so only that path clears startingLevel and
		// unpauses the level.
		if (GameController.Instance.loadLevelName == "level")
		{
			GameController.Instance.startingLevel = false;
			GameLevelController.Instance.paused = false;
		}

		GameObject.Destroy(gameObject);
	}
}

/*
 * Fills the level results panel: the number of baby animals to save, the score goal, the points
 * and coins earned, and a green check or a cross for each of the two goals. The score goal is the
 * first star threshold, read as a percentage of the level's maximum score. Both markers start
 * hidden and are revealed by staggered iTween punch-scale animations, which call back into
 * EnableSprite and FixSprite on this object.
 */
using UnityEngine;
using System.Collections;

public class LevelResultsManager : MonoBehaviour {

	public UILabel coinsResult;
	public UILabel pointsResult;
	
	public UILocalize animalsResultTitle;
	public UILocalize pointsResultTitle;
	
	public UISprite animalsCheckpoint;
	public UISprite pointsCheckpoint;
	
	private bool sizeInited = false;
	
	public void Init(LevelDialog levelDialog) {
		// Пропорции
		if (!sizeInited) {
			// Only the first Init call resizes the dialog; later calls keep the size already set.
			DialogsController.Instance.InitDialogToScreen(gameObject);
			sizeInited = true;
		}
		
		// Если вдруг значение некорректно
		if (GameController.Instance.levelAnimalsToSave < 1) {
			GameController.Instance.levelAnimalsToSave = 1;
		}
		
		animalsResultTitle.values = new string[] { GameController.Instance.levelAnimalsToSave.ToString() };
		// A count of 1 uses the singular key and anything larger the plural; the value was clamped
		// to at least 1 just above.
		if (GameController.Instance.levelAnimalsToSave < 2) {
			animalsResultTitle.key = "Dialogs.LevelDialog.BabyAnimal";
		} else {
			animalsResultTitle.key = "Dialogs.LevelDialog.BabyAnimals";
		}
		
		// E.g. maxScore 5000 and stars[0] 60 give 50 * 60 = 3000 points needed.
		int pointsToAchive = Mathf.RoundToInt((GameController.Instance.levels[levelDialog.levelID].maxScore / 100f) * GameController.Instance.levels[levelDialog.levelID].stars[0]);
		pointsResultTitle.values = new string[] { pointsToAchive.ToString() };
		
		coinsResult.text = "0";
		pointsResult.text = GameController.Instance.levelFinishedPoints.ToString();
		
		// Coins earned are the difference from the count recorded at the level start; a negative
		// difference is logged and treated as 0.
		int resultCoins = GameController.Instance.levelFinishedCoins - GameController.Instance.levelFinishedCoinsOriginal;
		if (resultCoins < 0) {
			Debug.LogError("resultsCoins ERROR. resultsCoins = " + resultCoins);
			resultCoins = 0;
		}
			
		// Coins are shown only for a successful level; any other status leaves the label at "0".
		if (levelDialog.status == "success") {
			coinsResult.text = resultCoins.ToString();
		}
		
		// The animals goal counts as met only on an exact match between saved and required.
		if (GameController.Instance.levelAnimalsToSave == GameController.Instance.levelAnimalsSaved) {
			animalsCheckpoint.spriteName = "checkmark_pointer_green_small";
		} else {
			animalsCheckpoint.spriteName = "checkmark_pointer_x_small";
		}
		if (GameController.Instance.levelFinishedPoints >= pointsToAchive) {
			pointsCheckpoint.spriteName = "checkmark_pointer_green_small";
		} else {
			pointsCheckpoint.spriteName = "checkmark_pointer_x_small";
		}
		
		// Both stay hidden until the onstart callback of their tween, so the animals marker
		// appears after 2 s and the points marker after 3 s.
		animalsCheckpoint.enabled = false;
		pointsCheckpoint.enabled = false;
		
		// Resetting to the natural pixel size first makes the punch amount, 1.8 times the scale,
		// relative to that size; FixSprite restores it after the punch.
		animalsCheckpoint.MakePixelPerfect();
		Hashtable checkpointAnimal = new Hashtable();
		checkpointAnimal.Add("amount", animalsCheckpoint.transform.localScale * 1.8f);
		checkpointAnimal.Add("islocal", true);
		checkpointAnimal.Add("delay", 2f);
		checkpointAnimal.Add("time", 1.5f);
		checkpointAnimal.Add("onstart", "EnableSprite");
		checkpointAnimal.Add("onstarttarget", gameObject);
		checkpointAnimal.Add("onstartparams", animalsCheckpoint);
		checkpointAnimal.Add("oncomplete", "FixSprite");
		checkpointAnimal.Add("oncompletetarget", gameObject);
		checkpointAnimal.Add("oncompleteparams", animalsCheckpoint);
		iTween.PunchScale(animalsCheckpoint.gameObject, checkpointAnimal);
		
		pointsCheckpoint.MakePixelPerfect();
		checkpointAnimal = new Hashtable();
		checkpointAnimal.Add("amount", pointsCheckpoint.transform.localScale * 1.8f);
		checkpointAnimal.Add("islocal", true);
		checkpointAnimal.Add("delay", 3f);
		checkpointAnimal.Add("time", 1.5f);
		checkpointAnimal.Add("onstart", "EnableSprite");
		checkpointAnimal.Add("onstarttarget", gameObject);
		checkpointAnimal.Add("onstartparams", pointsCheckpoint);
		checkpointAnimal.Add("oncomplete", "FixSprite");
		checkpointAnimal.Add("oncompletetarget", gameObject);
		checkpointAnimal.Add("oncompleteparams", pointsCheckpoint);
		iTween.PunchScale(pointsCheckpoint.gameObject, checkpointAnimal);
	}
	
	/// <summary>
	/// Receives the onstart message from iTween along with the sprite given as onstartparams.
	/// </summary>
	void EnableSprite(UISprite sprite) {
		sprite.enabled = true;
	}
	
	void FixSprite(UISprite sprite) {
		sprite.MakePixelPerfect();
	}
}

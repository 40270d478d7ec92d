/*
 * Plays the game-over dialog. Game and Over slide in from opposite sides with an elastic ease
 * while the hunter walks across the screen. After 3.5 s the music stops, and after another 0.5 s
 * MapScene loads and the dialog is destroyed.
 */
using UnityEngine;
using System.Collections;

public class GameOverManager : MonoBehaviour {
	
	public UISprite textGame;
	public UISprite textOver;
	public UISprite hunter;
	
	public UILocalize description;

	// Use this for initialization
	void Start () {
		
		DialogsController.Instance.InitDialogToScreen (gameObject);
		StartCoroutine (Show());
	
	}
	
	private IEnumerator Show() {
		
		SoundEffectsController.Instance.PlayEffect (soundEffectsTypes.game_levelFailed);

		Vector3 gameFinishPosition 	= textGame.transform.localPosition;
		Vector3 overFinishPosition 	= textOver.transform.localPosition;

		textGame.enabled = true;
		textOver.enabled = true;

		// Each word starts half of screenWidth away from its saved position, Game to the left and
		// Over to the right, and tweens back in 0.9 s.
		textGame.transform.localPosition -= new Vector3 (GameController.Instance.screenWidth / 2, 0, 0);
		textOver.transform.localPosition += new Vector3 (GameController.Instance.screenWidth / 2, 0, 0);

		Hashtable iTweenSettings 		= new Hashtable ();
		iTweenSettings.Add("position", gameFinishPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.9f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.MoveTo(textGame.gameObject, iTweenSettings);

		iTweenSettings 		= new Hashtable ();
		iTweenSettings.Add("position", overFinishPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.9f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.MoveTo(textOver.gameObject, iTweenSettings);

		hunter.enabled = true;
		
		// The hunter travels from half the screen plus its own width left of its spot to the same
		// distance right, linearly over 5.5 s, so it is still moving when the dialog is destroyed
		// at 4 s.
		Vector3 hunterFinishPosition = hunter.transform.localPosition + new Vector3 (GameController.Instance.screenWidth / 2 + hunter.transform.localScale.x, 0, 0);
		
		hunter.transform.localPosition = hunter.transform.localPosition - new Vector3 (GameController.Instance.screenWidth / 2  + hunter.transform.localScale.x, 0, 0);
		
		iTweenSettings 		= new Hashtable ();
		iTweenSettings.Add("position", hunterFinishPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 5.5f);
		iTweenSettings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(hunter.gameObject, iTweenSettings);

		yield return new WaitForSeconds(3.5f);
		
		GameController.Instance.currentMusic.Stop();
		
		yield return new WaitForSeconds(0.5f);

		GameController.Instance.LoadLevel ("MapScene", 0.1f, true);
		
		Destroy (gameObject);
		
	}
	
}

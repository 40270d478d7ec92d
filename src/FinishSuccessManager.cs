/*
 * Plays the level-complete dialog. A coroutine pops in the nameplate, title, torch and fire in
 * turn, each going from a tenth of its scale times dialogsMulty back to full size with an elastic
 * ease, and then slides in stars by count. Update then keeps pulsing the fire's height. Afterward
 * the music stops, MapScene loads unless ShowPassFriendPanel returns true, and the dialog is
 * destroyed; a click skips straight to that end.
 */
using UnityEngine;
using System.Collections;

public class FinishSuccessManager : MonoBehaviour {
	
	public BackStarRotate backStarRotate;
	
	public UISprite 	nameplate;
	public UISprite 	title;
	public UISprite 	torch;
	public UISprite 	fire;
	public UISprite 	leftStar;
	public UISprite 	centerStar;
	public UISprite 	rightStar;
	
	/// <summary>
	/// Show reads this to pick the stars: 1 shows the center star, 2 the left and right, 3 all
	/// three, and any other value shows none.
	/// </summary>
	[HideInInspector]
	public  int         stars = 1;
	
	/// <summary>
	/// Fire pulse state: animateFireY is the target height and animateFireDir is the scale change
	/// per second. Update subtracts it, so the starting -30 grows the fire first, and its sign
	/// flips at each bound.
	/// </summary>
	private bool 	animateFire = false;
	private float 	animateFireY;
	private float 	animateFireDir = -30f;
	
	
	// Use this for initialization
	void Start () {
		
		DialogsController.Instance.InitDialogToScreen(gameObject);
		StartCoroutine (Show());
		
	}
	
	private IEnumerator Show()	{
		
		SoundEffectsController.Instance.PlayEffect (soundEffectsTypes.game_levelComplete);
		
		yield return new WaitForSeconds(0.2f);
		
		// Nameplate
		//-------------------------------------
		Vector3 toScale = nameplate.transform.localScale;
		// With a scale of 200 and dialogsMulty 2 the nameplate starts at 40, and the tween below
		// brings it back to the 200 saved in toScale; z is forced to 1.
		nameplate.transform.localScale = new Vector3 (toScale.x / 10f * GameController.Instance.dialogsMulty, toScale.y / 10f * GameController.Instance.dialogsMulty , 1);
		nameplate.enabled = true;
		
		Hashtable iTweenSettings 		= new Hashtable ();
		iTweenSettings.Add("scale", toScale);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 1.2f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.ScaleTo(nameplate.gameObject, iTweenSettings); 
		
		yield return new WaitForSeconds(0.1f);
		
		// Title
		//-------------------------------------
		title.enabled = true;
		// The title jumps up by 3 times dialogsMulty for one 0.1 s step and then returns to this
		// saved position.
		Vector3 basePosition = title.transform.localPosition;
		
		yield return new WaitForSeconds(0.1f);
		title.transform.localPosition = basePosition + new Vector3(0, 3f * GameController.Instance.dialogsMulty, 0);
		
		yield return new WaitForSeconds(0.1f);
		title.transform.localPosition = basePosition;
		
		// Torch
		//-------------------------------------
		toScale = torch.transform.localScale;
		torch.transform.localScale = new Vector3 (toScale.x / 10f * GameController.Instance.dialogsMulty, toScale.y / 10f * GameController.Instance.dialogsMulty , 1);
		torch.enabled = true;
		
		iTweenSettings 		= new Hashtable ();
		iTweenSettings.Add("scale", toScale);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.8f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.ScaleTo(torch.gameObject, iTweenSettings); 
		
		backStarRotate.gameObject.SetActive (true);
		backStarRotate.StartAnim();
		
		yield return new WaitForSeconds(0.2f);
		
		// Fire
		//-------------------------------------
		toScale = fire.transform.localScale;
		fire.transform.localScale = new Vector3 (toScale.x / 10f * GameController.Instance.dialogsMulty, toScale.y / 10f * GameController.Instance.dialogsMulty , 1);
		fire.enabled = true;
		
		iTweenSettings 		= new Hashtable ();
		iTweenSettings.Add("scale", toScale);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.8f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.ScaleTo(fire.gameObject, iTweenSettings); 
		
		yield return new WaitForSeconds(0.2f);
		
		AnimateFire (toScale);

		if (stars == 1 || stars == 3) {
			yield return new WaitForSeconds(0.8f);
			ShowStar (centerStar);
		}
		if (stars == 2) {
			yield return new WaitForSeconds(0.8f);
			ShowStar (leftStar, 1);
			
			yield return new WaitForSeconds(0.8f);
			ShowStar (rightStar, -1);
		}
		
		if (stars == 3) {
			yield return new WaitForSeconds(0.8f);
			ShowStar (leftStar);
			
			yield return new WaitForSeconds(0.8f);
			ShowStar (rightStar);
		}

		yield return new WaitForSeconds(2f);
		
		GameController.Instance.currentMusic.Stop();
		
		yield return new WaitForSeconds(0.8f);
		
		if (!GameController.Instance.ShowPassFriendPanel ()) {
			GameController.Instance.LoadLevel ("MapScene", 0.1f, true);
		}

		Destroy (gameObject);
		
	}
	
	private void OnClick() {
		
		GameController.Instance.currentMusic.Stop();
		GameController.Instance.LoadLevel ("MapScene", 0.1f, true);
		
		Destroy (gameObject);
		
	}

	private void ShowStar (UISprite star, int correction = 0) {

		// The star starts 0.8 of its height below its placed spot and a full width times
		// correction to the side, then moves to its spot shifted by half a width times correction.
		// A 40 by 40 star at (0,0) with correction 1 goes from (40,-32) to (20,0), so the two
		// stars move toward each other.
		Vector3 	position = star.transform.localPosition - new Vector3 (0, star.transform.localScale.y * 0.8f , 0);
		Vector3 	from 	= position + new Vector3 (star.transform.localScale.x * correction, 0, 0);
		Vector3 	to 		= star.transform.localPosition + new Vector3 (star.transform.localScale.x* 0.5f * correction, 0, 0);
		
		star.enabled = true;
		star.transform.localPosition = from;
		
		Hashtable iTweenSettings 		= new Hashtable ();
		iTweenSettings.Add("position", to);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.8f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.MoveTo(star.gameObject, iTweenSettings); 

	}

	private void AnimateFire (Vector3 baseScale) {
		animateFire = true;
		animateFireY = baseScale.y;
	}
	
	private void Update() {
		
		if (animateFire) {
			Vector3 scale = fire.transform.localScale;
			scale.y -= animateFireDir * Time.deltaTime;
			
			// With a target height of 100 the fire swings between 95 and 105, and at 30 units per
			// second one sweep takes a third of a second.
			if (scale.y < animateFireY * 0.95f) {
				scale.y = animateFireY * 0.95f;
				animateFireDir *= -1;
			}
			if (scale.y > animateFireY * 1.05f) {
				scale.y = animateFireY * 1.05f;
				animateFireDir *= -1;
			}
			
			fire.transform.localScale =  scale;
		}
	}
}

/*
 * Controls the view of one field box (a Cube): Start picks the box sprite from its colour and its
 * column's perspective angle, sorts it by the negated cube depth and adds an ice or net overlay. A
 * tap shakes the box and, for a plain colour box, passes its field index to
 * CubesController.CheckBoxTouch. KillBox removes a plain box with an explosion and empties its
 * field cell, while an iced or netted box first loses only its covering layer unless fullKill is
 * set. Overlays are clones of the box sprite drawn one depth above it, and the animation
 * coroutines watch cube.special so they stop when the box's state changes while they run.
 */
using UnityEngine;
using System.Collections;

public class BoxManager : MonoBehaviour {
	
	public Cube cube;
	public UISprite iceSprite;
	public UISpriteAnimation iceSpriteAnim;
	/// <summary>
	/// Created lazily by AddNet and destroyed by KillBox when the net is cut.
	/// </summary>
	private UISprite netSprite;
	private UISprite smokeSprite;
	/// <summary>
	/// Scale captured in Start; the touch shake amplitude is 20% of it.
	/// </summary>
	private Vector3 originalSize;
	/// <summary>
	/// Column angle stored by GetSpriteName; it prefixes the static ice sprite name and selects the
	/// ice-creation animation (3 front, lower left, higher right).
	/// </summary>
	private int perspective;
		
	void Start () {
		NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, false);
		// Depth is negated so that a higher cube depth draws further back. Example: cube depth 4
		// gives sprite depth -4 and overlays -3.
		cube.cubeManager.sprite.depth = - cube.depth;
		cube.cubeManager.sprite.spriteName = GetSpriteName();		
		cube.cubeManager.sprite.MakePixelPerfect();
		originalSize = transform.localScale;
		// The box sprite is only switched on here for non-empty cells.
		if(cube.type != CubeType.empty) {
			NGUITools.SetActive(cube.cubeManager.sprite.gameObject, true);
		}	
		if (cube.special == CubeSpecial.ice) {
			// Without animation the ice overlay appears at once in its final state.
			StartCoroutine(Froze(false));
		}
		if (cube.special == CubeSpecial.net) {
			AddNet();
		}
	}	

	void OnClick()	{
		// With time stopped and no dialog open, a tap on any box also resumes the game.
		if(Time.timeScale == 0 && DialogsController.Instance.OpenedDialogs < 1) {
			Time.timeScale = 1;
			GameLevelController.Instance.paused = false;
		}
		GameLevelController.Instance.playerIsActive = true;
		// Shakes only for an active box while touches are allowed, no drop is in progress and
		// animals remain; iced, netted or non-colour boxes only shake.
		if(cube.active && GameLevelController.Instance.touchAllowed && CubesController.Instance.inDrop <= 0 && CubesController.Instance.animalsOnField > 0) {
			DoTouchEffect();
			if(cube.type == CubeType.color && cube.special == CubeSpecial.none ) {
				CubesController.Instance.CheckBoxTouch(cube.indexOnField);
			}
		}
	}
	
	/// <summary>
	/// Recomputes the depth from the controller and re-sorts the box and ice sprites. For colour
	/// boxes it rebuilds the sprite name, since a new column can bring a new perspective, and
	/// renames the ice overlay only when that name changed.
	/// </summary>
	public void UpdateCubeDepth() {
		if(cube == null) {
			Debug.LogWarning("[BoxManager] [UpdateCubeDepth] ERROR. this.cube IS NULL");
			return;
		}
		cube.depth = CubesController.Instance.GetCubeDepth(cube);		
		
		if(cube.cubeManager == null) {
			Debug.LogWarning("[BoxManager] [UpdateCubeDepth] ERROR. this.cube.cubeManager IS NULL");
			return;
		}
		
		cube.cubeManager.sprite.depth = - cube.depth;
		if(iceSprite != null) {
			iceSprite.depth = cube.cubeManager.sprite.depth + 1;
		}
		if(cube.type == CubeType.color) {
			string name = GetSpriteName();
			if(cube.cubeManager.sprite.spriteName != name) {
				cube.cubeManager.sprite.spriteName = name;
				if(cube.special == CubeSpecial.ice && iceSprite != null) {
					iceSprite.spriteName = perspective.ToString() + "_ice";
					iceSprite.MakePixelPerfect();				
				}
			}
		}
	}	

	/// <summary>
	/// The type selects the explosion in KillBoxAnim, and "endlevel" suppresses the bonus star. A
	/// plain box animates only while active in the hierarchy, but its field cell is emptied in
	/// either case.
	/// </summary>
	public void KillBox(string type = "touch", bool fullKill = false) {
		if(cube.special == CubeSpecial.none) {
			if(gameObject.activeInHierarchy) {
				if(cube.isSpecialBox && type != "endlevel") {
					ShowBonusStar();
				}
				StartCoroutine(KillBoxAnim(type));
			}
			CubesController.Instance.SetCubeEmpty(cube.indexOnField);
		} else if(cube.special == CubeSpecial.ice) {
			// special is reset before UnIceBoxAnim starts; that coroutine stops if the box is
			// frozen again, and Froze's animation stops if the ice is removed mid-way.
			cube.special = CubeSpecial.none;
			StartCoroutine(UnIceBoxAnim());
			if(fullKill) {
				CubesController.Instance.SetCubeEmpty(cube.indexOnField);
				NGUITools.SetActive(gameObject, false);
			}
		} else  if(cube.special == CubeSpecial.net) {
			cube.special = CubeSpecial.none;
			StartCoroutine(UnNetBoxAnim());
			// Without fullKill the box stays on the field as a plain box that can be matched.
			Destroy(netSprite.gameObject);
			if(fullKill) {
				CubesController.Instance.SetCubeEmpty(cube.indexOnField);
				NGUITools.SetActive(gameObject, false);
			}
		}
	}

	/// <summary>
	/// Sets special first, then lazily clones the box sprite as the ice overlay with a disabled
	/// animation component. Example: perspective 2 with animation plays "IceCreateLeft" and ends on
	/// "2_ice". If the ice is removed during the animation the coroutine exits before setting the
	/// static sprite.
	/// </summary>
	public IEnumerator Froze(bool withAnim = false) {
		cube.special = CubeSpecial.ice;
		if(iceSprite == null) {
			GameObject newObject = Instantiate(cube.cubeManager.sprite.gameObject, new Vector3(0,0,0), Quaternion.identity) as GameObject;
			newObject.transform.parent = gameObject.transform;
			newObject.transform.localPosition = new Vector3(0,0,0);
			iceSprite = newObject.GetComponent<UISprite>();
			iceSpriteAnim = iceSprite.gameObject.AddComponent<UISpriteAnimation>();
			iceSpriteAnim.enabled = false;
		}
		iceSprite.depth = cube.cubeManager.sprite.depth + 1;
		if(withAnim) {
			// During the creation animation the overlay sits offset by (2, -1) scaled by
			// dialogsMulty; it is moved back to zero afterwards.
			iceSprite.transform.localPosition = new Vector3(2 * GameController.Instance.dialogsMulty, -1 * GameController.Instance.dialogsMulty, 0);
			iceSpriteAnim.loop = false;
			iceSpriteAnim.framesPerSecond = 15;
			if(perspective == 3) {iceSpriteAnim.namePrefix = "IceCreateFront";}
			if(perspective < 3) {iceSpriteAnim.namePrefix = "IceCreateLeft";}
			if(perspective > 3) {iceSpriteAnim.namePrefix = "IceCreateRight";}
			iceSpriteAnim.enabled = true;
			iceSpriteAnim.Reset(0);
			NGUITools.SetActive(iceSprite.gameObject, true);
			iceSprite.MakePixelPerfect();
			while(iceSpriteAnim.isPlaying) {
				if(cube.special == CubeSpecial.none) {
					yield break;
				}
				yield return new WaitForEndOfFrame();
			}
			iceSpriteAnim.enabled = false;
		}
		iceSprite.transform.localPosition = new Vector3(0,0,0);
		iceSprite.spriteName = perspective.ToString() + "_ice";
		iceSprite.MakePixelPerfect();
	}

	/// <summary>
	/// Like Froze without animation: marks the box netted and lays a lazily cloned "net" sprite one
	/// depth above it.
	/// </summary>
	public void AddNet() {
		cube.special = CubeSpecial.net;
		if(netSprite == null) {
			GameObject newObject = Instantiate(cube.cubeManager.sprite.gameObject, new Vector3(0,0,0), Quaternion.identity) as GameObject;
			newObject.transform.parent = gameObject.transform;
			newObject.transform.localPosition = new Vector3(0,0,0);
			netSprite = newObject.GetComponent<UISprite>();
		}
		netSprite.depth = cube.cubeManager.sprite.depth + 1;
		netSprite.spriteName = "net";
		netSprite.MakePixelPerfect();
	}
	
	private void ShowBonusStar() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_bonus);
		GameObject star = Instantiate(cube.cubeManager.bonusStar);
		// Parented under ccm at the box's local position to get the right spot, then moved under
		// the dialogs root so it keeps that world position there, and pushed to z -90.
		star.transform.parent = CubesController.Instance.ccm.transform;
		star.transform.localPosition = transform.localPosition;
		star.transform.parent = DialogsController.Instance.dialogs.transform;
		Vector3 position = star.transform.localPosition;
		position.z = -90f;
		star.transform.localPosition = position;
		GameObject score = Instantiate(cube.cubeManager.bonusScore);
		score.transform.parent = CubesController.Instance.ccm.transform;
		score.transform.localPosition = transform.localPosition;
		score.transform.parent = DialogsController.Instance.dialogs.transform;
		position = score.transform.localPosition;
		position.z = -90f;
		score.transform.localPosition = position;
	}
	
	private void DoTouchEffect() {
		Hashtable args = new Hashtable();
		// Shakes by 20% of the original scale for 0.2 s, in local space.
		args.Add("amount", originalSize * 0.2f);
		args.Add("islocal", true);
		args.Add("time", 0.2f);
		iTween.ShakeScale (gameObject, args);
	}
	
	/// <summary>
	/// Chooses the explosion by type; for any other type the animation stays disabled and the wait
	/// is skipped. AnimateCube shrinks the box sprite in parallel, and the whole box is deactivated
	/// at the end.
	/// </summary>
	private IEnumerator KillBoxAnim(string type) {
		cube.cubeManager.animationsOfCube.framesPerSecond = 15;
		cube.cubeManager.animationsOfCube.namePrefix = "RegularExplode";
		cube.cubeManager.animationsOfCube.enabled = false;
		if(type == "touch" || type == "endlevel") {
			cube.cubeManager.animationsOfCube.loop = false;
			cube.cubeManager.animationsOfCube.enabled = true;
			NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, true);		
		}
		if(type == "colour_bomb") {
			// The colour-bomb explosion is tinted by the box colour through IdToColor; radius and
			// star bombs use white.
			cube.cubeManager.animationsOfCubeSprite.color = IdToColor(cube.color);
			cube.cubeManager.animationsOfCube.namePrefix = "ExplodeColorBomb";
			cube.cubeManager.animationsOfCube.loop = false;
			cube.cubeManager.animationsOfCube.enabled = true;
			NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, true);
		}
		if(type == "radius_bomb" || type == "star_bomb") {
			cube.cubeManager.animationsOfCubeSprite.color = Color.white;
			cube.cubeManager.animationsOfCube.namePrefix = "ExplodeColorBomb";
			cube.cubeManager.animationsOfCube.loop = false;
			cube.cubeManager.animationsOfCube.enabled = true;
			NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, true);
		}
		StartCoroutine(AnimateCube());
		if(cube.cubeManager.animationsOfCube.enabled) {
			do{
				yield return new WaitForEndOfFrame();
			}while(cube.cubeManager.animationsOfCube.isPlaying);				
		}
		cube.cubeManager.animationsOfCube.enabled = false;
		NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, false);
		NGUITools.SetActive(gameObject, false);		
	}	
	
	/// <summary>
	/// Scale goes to 1.15 times base, then shrinks by 0.9 on each of three frames to about 0.84
	/// times base (1.15 × 0.729). It is then hidden and restored to its base scale so a reused box
	/// starts at full size.
	/// </summary>
	private IEnumerator AnimateCube() {
		Vector3 spriteBaseSize = cube.cubeManager.sprite.transform.localScale;
		cube.cubeManager.sprite.transform.localScale *= 1.15f;
		for(int i = 0; i < 3; i++) {
			yield return new WaitForEndOfFrame();
			cube.cubeManager.sprite.transform.localScale *= 0.9f;
		}
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(cube.cubeManager.sprite.gameObject, false);
		cube.cubeManager.sprite.transform.localScale = spriteBaseSize;
	}
	
	private IEnumerator UnIceBoxAnim() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_breakIce);			
		// Uses the animation component that Froze added to the ice overlay.
		UISpriteAnimation anim = iceSprite.gameObject.GetComponent<UISpriteAnimation>();
		anim.framesPerSecond = 15;
		anim.namePrefix ="ice_destroy";
		anim.Reset(0);
		anim.loop = false;
		anim.enabled = true;
		do {
			// If the box was frozen again, the coroutine exits and leaves the overlay visible for
			// the new ice.
			if(cube.special == CubeSpecial.ice) {
				yield break;
			}
			yield return new WaitForEndOfFrame();
		} while(anim.isPlaying);
		anim.enabled = false;
		NGUITools.SetActive(iceSprite.gameObject, false);
	}
	
	private IEnumerator UnNetBoxAnim() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_breakNet);		
		// Plays on the box's shared animationsOfCube object, the same one used by the explosions.
		cube.cubeManager.animationsOfCube.framesPerSecond = 15;
		cube.cubeManager.animationsOfCube.namePrefix ="cutting_net";
		cube.cubeManager.animationsOfCube.loop = false;
		cube.cubeManager.animationsOfCube.enabled = true;
		NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, true);
		do {
			yield return new WaitForEndOfFrame();
		} while(cube.cubeManager.animationsOfCube.isPlaying);
		cube.cubeManager.animationsOfCube.enabled = false;
		NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, false);
	}
	
	/// <summary>
	/// Builds "cube_" + colour + "_" + column angle, plus "_b" for special boxes, and stores the
	/// angle in perspective as a side effect. Example: colour 2, angle 3, special gives
	/// "cube_green_3_b"; an unknown colour logs an error and leaves the colour part empty.
	/// </summary>
	private string GetSpriteName() {		
		string spriteName = "cube_";
		switch (cube.color) {
			case 1:
				spriteName += "red";
				break;
			case 2:
				spriteName += "green";
				break;
			case 3:
				spriteName += "blue";
				break;
			case 4:
				spriteName += "yellow";
				break;
			default:
				Debug.LogError("Error in level map format. Box color not recognized");
				break;
		}				
		int column = CubesController.Instance.GetColunmFromIndex(cube.cubeManager.indexOnField);
		perspective = CubesController.Instance.angles[column];
		spriteName += "_"+ perspective.ToString();		
		if(cube.isSpecialBox) {
			spriteName += "_b";
		}				
		return spriteName;
	}	

	/// <summary>
	/// Maps colour ids 1 to 4 to tints for the colour-bomb explosion; any other id logs an error
	/// and returns white.
	/// </summary>
	private Color IdToColor(int id) {
		Color col = Color.white;
		switch (id) {
			case 1:
				col = new Color(1, 0.6f, 0.6f);
				break;
			case 2:
				col = new Color (0.6f, 1, 0.6f);
				break;
			case 3:
				col = new Color (0.5f, 0.6f, 1);
				break;
			case 4:
				col = Color.yellow;
				break;
			default:
				Debug.LogError("[IdToColor] Error. Bomb color not recognized");	
				break;
		}
		return col;
	}
}

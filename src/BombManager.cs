/*
 * Controls a bomb piece. Start picks its sprite from its special (a tinted color bomb, radius or
 * star) and nudges it sideways. OnClick fires only when the cube is active, touch is allowed, no
 * drop is running and animals remain; it shakes the bomb, spends a move, blocks touch and passes
 * the blast to CubesController. KillBomb frees the field at once and plays explosion frames, plus
 * four flying fragments for a star bomb, before hiding.
 */
using UnityEngine;
using System.Collections;

public class BombManager : MonoBehaviour
{
	public	Cube					cube;
	Vector3 originalSize;

	void Start() 
	{
		NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, false);
		if (cube.type != CubeType.animal)
		{
			NGUITools.SetActive(cube.cubeManager.sprite.gameObject, true);
		}
		// Negative cube depth, the same rule UpdateCubeDepth uses.
		cube.cubeManager.sprite.depth	= -cube.depth;
		cube.cubeManager.sprite.spriteName	= GetSpriteName();
		cube.cubeManager.sprite.MakePixelPerfect();
		if (cube.special == CubeSpecial.colorbomb)
		{
			// Shifts 5% of the sprite's x scale to the left; radius and star bombs shift the same
			// amount to the right.
			cube.cubeManager.sprite.transform.localPosition -= new Vector3(cube.cubeManager.sprite.transform.localScale.x * 0.05f, 0f, 0f);
		}
		if ((cube.special == CubeSpecial.radiusbomb) || (cube.special == CubeSpecial.starbomb))
		{
			cube.cubeManager.sprite.transform.localPosition += new Vector3(cube.cubeManager.sprite.transform.localScale.x * 0.05f, 0f, 0f);
		}
		originalSize = transform.localScale;
	}

	public void OnClick()
	{
		GameLevelController.Instance.playerIsActive = true;
		// The stacked ifs act as one combined condition.
		if (cube.active)
		if (GameLevelController.Instance.touchAllowed)
		if (CubesController.Instance.inDrop <= 0)
		if (CubesController.Instance.animalsOnField > 0)
		{
			DoTouchEffect();
			if (cube.type == CubeType.bomb)
			{
				switch (cube.special)
				{
					// Unlike the radius and star cases, this one does not call KillBomb before
					// handing off.
					case CubeSpecial.colorbomb:
					{
						SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.helper_colorBomb);
						GameLevelController.Instance.movesCounter.MinusMove();
						GameLevelController.Instance.touchAllowed = false;
						CubesController.Instance.DoColorBomb(cube.indexOnField);
					}
					break;
					case CubeSpecial.radiusbomb:
					{
						SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.helper_radiusBomb);
						GameLevelController.Instance.movesCounter.MinusMove();
						GameLevelController.Instance.touchAllowed = false;
						KillBomb();
						CubesController.Instance.DoRadiusBomb(cube.indexOnField);
					}
					break;
					case CubeSpecial.starbomb:
					{
						SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.helper_starBomb);
						GameLevelController.Instance.movesCounter.MinusMove();
						GameLevelController.Instance.touchAllowed = false;
						KillBomb();
						CubesController.Instance.DoStarBomb(cube.indexOnField);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Coroutines need an active object, so the animation runs only in that case; the field is
	/// emptied either way.
	/// </summary>
	public void KillBomb(bool animated = true)
	{
		if ((gameObject.activeInHierarchy) && (animated == true))
		{
			StartCoroutine(KillBombAnim());
		}
		else
		{
			NGUITools.SetActive(gameObject, false);
		}
		CubesController.Instance.SetCubeEmpty(cube.indexOnField);
	}

	public void UpdateCubeDepth()
	{
		cube.depth						= CubesController.Instance.GetCubeDepth(cube);
		cube.cubeManager.sprite.depth	= -cube.depth;
	}

	private void DoTouchEffect()
	{
		Hashtable args = new Hashtable();
		args.Add("amount", originalSize * 0.2f);
		args.Add("islocal", true);
		args.Add("time", 0.2f);
		iTween.ShakeScale(gameObject, args);
	}

	/// <summary>
	/// A star bomb reuses the ExplodeColorBomb frames and keeps this object active, because
	/// ShowFrags hides it when done.
	/// </summary>
	private System.Collections.IEnumerator KillBombAnim()
	{
		bool allowDisableCube				= true;
		cube.cubeManager.animationsOfCube.framesPerSecond	= 15;
		cube.cubeManager.animationsOfCube.enabled = false;
		if (cube.special == CubeSpecial.colorbomb)
		{
			NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, true);
			cube.cubeManager.animationsOfCubeSprite.color	= IdToColor(cube.color);
			cube.cubeManager.animationsOfCube.namePrefix	= "ExplodeColorBomb";
			cube.cubeManager.animationsOfCube.loop			= false;
			cube.cubeManager.animationsOfCube.enabled		= true;
		}
		if (cube.special == CubeSpecial.radiusbomb)
		{
			NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, true);
			cube.cubeManager.animationsOfCube.namePrefix	= "ExplodeRadiusBomb";
			cube.cubeManager.animationsOfCube.loop			= false;
			cube.cubeManager.animationsOfCube.enabled		= true;
		}
		if (cube.special == CubeSpecial.starbomb)
		{
			NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, true);
			cube.cubeManager.animationsOfCube.namePrefix	= "ExplodeColorBomb";
			cube.cubeManager.animationsOfCube.loop			= false;
			cube.cubeManager.animationsOfCube.enabled		= true;
			StartCoroutine(ShowFrags(cube.cubeManager.fragSprite, cube.cubeManager.transform.localPosition));
			allowDisableCube			= false;
		}
		NGUITools.SetActive(cube.cubeManager.sprite.gameObject, false);
		// Waits for the explosion frames only if an effect was enabled above.
		if (cube.cubeManager.animationsOfCube.enabled)
		{
			do
			{
				yield return new WaitForEndOfFrame();
			}
			while (cube.cubeManager.animationsOfCube.isPlaying);
		}
		cube.cubeManager.animationsOfCube.enabled	= false;
		NGUITools.SetActive(cube.cubeManager.animationsOfCube.gameObject, false);
		if (allowDisableCube) NGUITools.SetActive(gameObject, false);
	}

	/// <summary>
	/// Spawns four fragment copies rotated 0, 90, 180 and 270 degrees. They fly up, left, down and
	/// right at 500 × dialogsMulty per second for up to 0.8s, then all are destroyed and this
	/// object is hidden.
	/// </summary>
	private System.Collections.IEnumerator ShowFrags(GameObject fragSprite, Vector3 localPosition)
	{
		GameObject[] frags			= new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject newFrag		= Instantiate(fragSprite);
			newFrag.transform.parent		= CubesController.Instance.ccm.transform;
			newFrag.transform.localPosition	= localPosition + new Vector3(0f, 0f, -2f);
			newFrag.transform.localEulerAngles	= new Vector3(0f, 0f, 90 * i);
			newFrag.GetComponent<UISprite>().MakePixelPerfect();
			frags[i]	= newFrag;
		}

		float speed					= 500f;
		bool frag2					= true;
		bool frag4					= true;
		float startTime				= Time.time;
		while (startTime + 0.8f > Time.time)
		{
			frags[0].transform.localPosition	+= new Vector3(0f, speed * Time.deltaTime, 0f) * GameController.Instance.dialogsMulty;
			frags[1].transform.localPosition	+= new Vector3(-speed * Time.deltaTime, 0f, 0f) * GameController.Instance.dialogsMulty;
			if (frags[1].transform.localPosition.y > -100f * GameController.Instance.dialogsMulty)
			{
				NGUITools.SetActive(frags[1].gameObject, false);
				frag2				= false;
			}
			frags[2].transform.localPosition	+= new Vector3(0f, -speed * Time.deltaTime, 0f) * GameController.Instance.dialogsMulty;
			frags[3].transform.localPosition	+= new Vector3(speed * Time.deltaTime, 0f, 0f) * GameController.Instance.dialogsMulty;
			if (frags[3].transform.localPosition.y > 100f * GameController.Instance.dialogsMulty)
			{
				NGUITools.SetActive(frags[3].gameObject, false);
				frag4				= false;
			}
			if ((!frag2) && (!frag4)) break;
			yield return new WaitForEndOfFrame();
		}
		for (int i = 0; i < 4; i++)
		{
			Destroy(frags[i]);
		}
        NGUITools.SetActive(this.gameObject, false);
    }

	/// <summary>
	/// Colors 1 to 4 give bomb_red, bomb_green, bomb_blue and bomb_yellow; any other color logs an
	/// error and returns "bomb_".
	/// </summary>
	private string GetSpriteName()
	{
		if (cube.special == CubeSpecial.colorbomb)
		{
			string result						= "bomb_";
			switch (cube.color)
			{
				case 1:result					+= "red";break;
				case 2:result					+= "green";break;
				case 3:result					+= "blue";break;
				case 4:result					+= "yellow";break;
				default:Debug.LogError("[GetSpriteName] Error. Bomb color not recognized");break;
			}
			return result;
		}
		else if (cube.special == CubeSpecial.radiusbomb)
		{
			return "bomb_radius";
		}
		else if (cube.special == CubeSpecial.starbomb)
		{
			return "bomb_star";
		}
		else
		{
			Debug.LogError("[GetSpriteName] Error. Cannot find sprite for bomb type [" + cube.special + "]");
			return string.Empty;
		}
	}

	/// <summary>
	/// Tint for the color-bomb explosion, using the same 1 to 4 ids; unknown ids log an error and
	/// give white.
	/// </summary>
	private Color IdToColor(int id)
	{
		Color result			= Color.white;
		switch (id)
		{
			case 1:result		= new Color(1f, 0.6f, 0.6f);break;
			case 2:result		= new Color(0.6f, 1f, 0.6f);break;
			case 3:result		= new Color(0.5f, 0.6f, 1f);break;
			case 4:result		= Color.yellow;break;
			default:Debug.LogError("[IdToColor] Error. Bomb color not recognized");break;
		}
		return result;
	}
}

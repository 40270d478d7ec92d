/*
 * Drives one animal piece on the board: its sprite animation (idle, run, sleep, rush, parachute)
 * and its tweened moves. Stun puts it to sleep until a timer runs out or unstunNow is set. JumpTo
 * lifts it to a random empty top field and slides it into place. StartParachute drops it below the
 * field, after which GoToGirl runs it to a slot beside the girl, where MoveGirlFinished counts it
 * and may end the level. The steps share counters on CubesController (animalsOnField,
 * animalsInRun, inDrop) and flags on GameLevelController and the hunter, changing them as each
 * move starts and ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimalManager : MonoBehaviour
{
	public	Cube					cube;
	/// <summary>
	/// Polled every frame by WaitForUnstun; setting it true ends the sleep early, and the coroutine
	/// sets it back to false.
	/// </summary>
	public bool unstunNow;
	public bool isStunned;
	/// <summary>
	/// Set true when JumpToAnimated picks a new field, and cleared when the jump settles or
	/// DropFinished runs.
	/// </summary>
	public bool isTourched;
	/// <summary>
	/// StartParachute sets this on the cube that CubesController reports at this animal's field.
	/// </summary>
	public bool isFree;

    /// <summary>
    /// Scale captured in Start; ShowDroppedEffect builds its squash from it.
    /// </summary>
    Vector3 originalSize;
    private float lastTimeAnimated;
    private float animateMinDelta;
	private bool allowIdleAnim = true;

    /// <summary>
    /// Shows the first idle frame ("&lt;animal&gt;_idle0001") sized pixel-perfect, then starts the
    /// looping idle animation at 15 fps under the prefix "&lt;animal&gt;_idle".
    /// </summary>
    void Start()
    {
		unstunNow		= false;
		cube.cubeManager.sprite.depth 			= cube.depth;
		cube.cubeManager.sprite.spriteName 		= cube.animalName.ToString() + "_" + AnimalSituation.idle.ToString() + "0001";
		cube.cubeManager.sprite.MakePixelPerfect();
        
		cube.cubeManager.sAnimation				= cube.cubeManager.sprite.GetComponent<UISpriteAnimation>();
		cube.cubeManager.sAnimation.framesPerSecond = 15;
		cube.cubeManager.sAnimation.loop 		= true;
		cube.cubeManager.sAnimation.namePrefix 	= cube.animalName.ToString() + "_" + AnimalSituation.idle.ToString();
		cube.cubeManager.sAnimation.Reset();
		cube.cubeManager.sAnimation.enabled		= true;

        // Stored after the sprite is set up, so the drop squash returns to this scale.
        originalSize = transform.localScale;
    }

	/// <summary>
	/// Marks parachute mode and starts the fall, then removes the animal from field bookkeeping. It
	/// leaves the on-field count, joins the running count, frees its field slot (-1 in
	/// cubesOnField) and turns off its column's pointer. StartCoroutine runs ParachuteAnimal up to
	/// its first yield before these counters change, so the reparenting to cubesPanel has already
	/// happened.
	/// </summary>
	public void StartParachute()
	{
		GameLevelController.Instance.parachuteMode = true;
		StartCoroutine(ParachuteAnimal());
		CubesController.Instance.animalsOnField--;
		CubesController.Instance.animalsInRun++;
		CubesController.Instance.GetCubeByField(cube.indexOnField).animalManager.isFree = true;
		CubesController.Instance.cubesOnField[cube.indexOnField] = -1;
		CubesController.Instance.ccm.DisablePointer(CubesController.Instance.GetColunmFromIndex(cube.indexOnField));
	}

    /// <summary>
    /// Two tweens play at once. ScaleFrom starts at 90% height and returns to originalSize in 0.5s.
    /// MoveFrom starts one vertical spacing higher and falls back to the current position in 0.3s,
    /// then calls DropFinished by name.
    /// </summary>
    public void ShowDroppedEffect()
    {
		Hashtable args 					= new Hashtable();
		Vector3 tempScale				= originalSize;
		tempScale.y *= 0.9f;
		args.Add("scale", tempScale);
		args.Add("islocal", true);
		args.Add("time", 0.5f);
		iTween.ScaleFrom(gameObject, args);
		args							= new Hashtable();
        Vector3 tempPos					= gameObject.transform.localPosition;
		int cubeSize 					= GameController.Instance.cubeSize;
		// Spacing is cubesVSpace percent of cubeSize; for example, cubesVSpace 10 and cubeSize 100
		// start the fall 10 units above.
		float pixelSize					= CubesController.Instance.ccm.cubesVSpace * cubeSize / 100;
		tempPos.y                      += pixelSize;
		args.Add("position", tempPos);
		args.Add("islocal", true);
		args.Add("time", 0.3f);
		args.Add("oncompletetarget", gameObject);
		args.Add("oncomplete", "DropFinished");
		iTween.MoveFrom(gameObject, args);
	}

	/// <summary>
	/// Runs as the iTween completion of the drop; each finished drop lowers inDrop, which
	/// JumpToAnimated and BombManager.OnClick wait on.
	/// </summary>
	private void DropFinished()
	{
		CubesController.Instance.inDrop--;
		isTourched		= false;
	}

	/// <summary>
	/// Adds the per-animal score, starts the hunter's cry and moves the animal under cubesPanel.
	/// Setting transform.parent keeps the world position, so the local position read next is
	/// already in panel space. z -1 and depth 1000 draw it above the field before the run starts.
	/// </summary>
	public void GoToGirl(bool withParachute = false)
	{
        GameLevelController.Instance.capsule.currentScore += Config.score_perAnimal;
        StartCoroutine(GameLevelController.Instance.hunter.Cry());
        gameObject.transform.parent		= CubesController.Instance.ccm.cubesPanel.transform;
        Vector3 tempPos                 = gameObject.transform.localPosition;
        tempPos.z						= -1f;
        gameObject.transform.localPosition	= tempPos;
		allowIdleAnim = false;
		cube.cubeManager.sprite.depth	= 1000;
		StartCoroutine(PauseAndMoveGirl(withParachute));
	}

	/// <summary>
	/// After 0.05s, switches to the looping run animation and tweens linearly to the slot from
	/// GetPosNearGirl. Duration is 0.004 × distance to the girl (not to the slot) ÷ dialogsMulty;
	/// at distance 500 and dialogsMulty 1 that is 2s.
	/// </summary>
	private System.Collections.IEnumerator PauseAndMoveGirl(bool withParachute = false)
	{
		yield return new WaitForSeconds(0.05f);
		cube.cubeManager.sAnimation.framesPerSecond	= 15;
		cube.cubeManager.sAnimation.namePrefix 		= cube.animalName.ToString() + "_" + AnimalSituation.run.ToString();
		cube.cubeManager.sAnimation.loop 			= true;
		cube.cubeManager.sAnimation.Reset();
		float time							= 0.004f * (GameLevelController.Instance.girl.gameObject.transform.localPosition - transform.localPosition).magnitude / GameController.Instance.dialogsMulty;
        // GetPosNearGirl increments the saved count, so it must be called exactly once per animal.
        Vector3 toPos = GetPosNearGirl();
        toPos.z -= 20f;
        Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", toPos);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", time);
		iTweenSettings.Add("easetype", iTween.EaseType.linear);
		iTweenSettings.Add("oncompletetarget", gameObject);
		iTweenSettings.Add("oncomplete", "MoveGirlFinished");
		// Forwarded to MoveGirlFinished so a parachute arrival can clear parachuteMode.
		iTweenSettings.Add("oncompleteparams", withParachute);
		iTween.MoveTo(gameObject, iTweenSettings);
	}

    /// <summary>
    /// Increments girl.animalsSaved first, then picks a slot from the new count. The 1st animal
    /// goes on the girl, the 2nd and 3rd go 0.8 cubeSize to the left and right and a third of
    /// cubeSize up, and the 4th and 5th go 1.3 cubeSize out and half of cubeSize up. From the 6th
    /// on, they stack on the girl again. With cubeSize 60, the 2nd lands at girl + (-48, 20).
    /// </summary>
    public Vector3 GetPosNearGirl()
    {
        GameLevelController.Instance.girl.animalsSaved++;
        float defaultPixelSize = GameController.Instance.cubeSize;
        switch (GameLevelController.Instance.girl.animalsSaved)
        {
            case 1:
                return GameLevelController.Instance.girl.gameObject.transform.localPosition;
            case 2:
                return GameLevelController.Instance.girl.gameObject.transform.localPosition + new Vector3(-defaultPixelSize * 0.8f, defaultPixelSize / 3, 0);
            case 3:
                return GameLevelController.Instance.girl.gameObject.transform.localPosition + new Vector3(+defaultPixelSize * 0.8f, defaultPixelSize / 3, 0);
            case 4:
                return GameLevelController.Instance.girl.gameObject.transform.localPosition + new Vector3(-defaultPixelSize * 1.3f, defaultPixelSize / 2, 0);
            case 5:
                return GameLevelController.Instance.girl.gameObject.transform.localPosition + new Vector3(+defaultPixelSize * 1.3f, defaultPixelSize / 2, 0);
            default:
                return GameLevelController.Instance.girl.gameObject.transform.localPosition;
        }
    }

    /// <summary>
    /// Arrival: plays the save sound, shows the girl happy, returns to idle and leaves the running
    /// count. The level finishes only when no animals remain on the field or in a run.
    /// </summary>
    private void MoveGirlFinished(bool withParachute)
    {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_saveAnimal);
        StartCoroutine(GameLevelController.Instance.girl.ShowHappy());
        cube.cubeManager.sAnimation.namePrefix = cube.animalName.ToString() + "_" + AnimalSituation.idle.ToString();
        cube.cubeManager.sAnimation.loop = true;
        cube.cubeManager.sAnimation.Reset();
        cube.cubeManager.sAnimation.enabled = true;
        allowIdleAnim = true;
        CubesController.Instance.animalsInRun--;
        if (CubesController.Instance.animalsOnField == 0 && CubesController.Instance.animalsInRun == 0)
        {
            // The yield in PauseAndFinish delays FinishLevel until this method has returned, so
            // the parachuteMode reset and tutorial click below happen first.
            StartCoroutine(PauseAndFinish());
        }


        if (withParachute)
        {
            GameLevelController.Instance.parachuteMode = false;
        }

        if (GameLevelController.Instance.tutorialMode && GameLevelController.Instance.tutorialCircle != null)
        {
            GameLevelController.Instance.tutorialCircle.OnClick();
        }
    }

	private System.Collections.IEnumerator PauseAndFinish()
	{
		yield return new WaitForSeconds(0.01f);
		GameController.Instance.levelFinishedStatus		= string.Empty;
		GameLevelController.Instance.FinishLevel(true);
	}

	/// <summary>
	/// Switches to the looping zzz animation and starts a Config.sleep_duration timer that restores
	/// idle.
	/// </summary>
	public void Stun()
	{
		allowIdleAnim = false;
		isStunned = true;
		cube.cubeManager.sAnimation.namePrefix = cube.animalName.ToString() + "_" + AnimalSituation.zzz.ToString();
		cube.cubeManager.sAnimation.loop		= true;
		cube.cubeManager.sAnimation.Reset();
		cube.cubeManager.sAnimation.enabled = true;
		StartCoroutine(WaitForUnstun(Config.sleep_duration));
	}

	/// <summary>
	/// Locks hunter clicks and marks the hunter busy; both endings of JumpToAnimatedFinish undo
	/// this.
	/// </summary>
	public void JumpTo()
	{
		GameLevelController.Instance.hunter.allowClick	= false;
		GameLevelController.Instance.hunter.inAction	= true;
		StartCoroutine(JumpToAnimated());
	}

	/// <summary>
	/// Plays the rush animation, moves the animal's field entry to a random empty top field, and
	/// starts repositioning the free cubes. It then tweens the sprite straight up by 300 ×
	/// dialogsMulty over 0.7s and hands the new cube to JumpToAnimatedFinish.
	/// </summary>
	private System.Collections.IEnumerator JumpToAnimated()
	{
		cube.cubeManager.sAnimation.namePrefix	= cube.animalName.ToString() + "_" + AnimalSituation.rush.ToString();
		cube.cubeManager.sAnimation.loop 		= true;
		cube.cubeManager.sAnimation.Reset();

		// Find cube
		Cube newCube							= null;
		if (CubesController.Instance.inDrop > 0)
		{
			float time	= 1f;
			// Waits frame by frame for pending drops, but gives up after about one second even if
			// inDrop is still above zero.
			while (CubesController.Instance.inDrop > 0)
			{
				yield return new WaitForEndOfFrame();
				time	-= Time.deltaTime;
				if (time <= 0f) break;
			}
			isTourched							= true;
			int newField						= CubesController.Instance.GetRandomEmptyOnTop();
			// Only the field data moves here; the sprite stays put until the tweens below carry it
			// over.
			CubesController.Instance.MoveTo(cube.indexOnField, newField);
			newCube								= CubesController.Instance.GetCubeByField(newField);
			GameLevelController.Instance.touchAllowed = false;
			StartCoroutine(CubesController.Instance.RepositionFreeCubes(false, false, 0.1f));
		}
		else
		{
			isTourched							= true;
			int newField						= CubesController.Instance.GetRandomEmptyOnTop();
			CubesController.Instance.MoveTo(cube.indexOnField, newField);
			newCube								= CubesController.Instance.GetCubeByField(newField);
			GameLevelController.Instance.touchAllowed = false;
			StartCoroutine(CubesController.Instance.RepositionFreeCubes(false, false, 0.1f));

			// With no drops pending, this short pause happens after the field move instead of
			// before it.
			yield return new WaitForSeconds(0.2f);
		}

		// Calculate target
		Vector3 upTarget						= transform.localPosition;
		float multy								= GameController.Instance.dialogsMulty;
		// For example, dialogsMulty 1.5 gives a rise of 450 units.
		upTarget.y								+= 300 * multy;

		// Run up
		Hashtable iTweenSettings				= new Hashtable();
		iTweenSettings.Add("position", 			upTarget);
		iTweenSettings.Add("islocal", 			true);
		iTweenSettings.Add("time", 				0.7f);
		iTweenSettings.Add("easetype", 			iTween.EaseType.linear);
		iTweenSettings.Add("oncompletetarget", 	gameObject);
		iTweenSettings.Add("oncomplete", 	"JumpToAnimatedFinish");
		iTweenSettings.Add("oncompleteparams", 	newCube);
		iTween.MoveTo(gameObject, iTweenSettings);
	}

	/// <summary>
	/// If the target field is visible, the landing is animated. Otherwise the animal snaps to its
	/// field, returns to idle, repositions the cubes and releases the hunter in one step.
	/// </summary>
	private void JumpToAnimatedFinish(Cube newCube)
	{
		if (CubesController.Instance.IsPositionVisible(newCube.indexOnField))
		{
			StartCoroutine(JumpToAnimatedFinishAnim(newCube));
		}
		else
		{
			Vector3 target							= CubesController.Instance.GetCubePosition(newCube.indexOnField, CubeType.animal);
			transform.localPosition					= target;
			lastTimeAnimated						= Time.time;
			cube.cubeManager.sAnimation.namePrefix	= cube.animalName.ToString() + "_" + AnimalSituation.idle.ToString();
			cube.cubeManager.sAnimation.loop 		= true;
			cube.cubeManager.sAnimation.Reset();
			isTourched								= false;
			GameLevelController.Instance.touchAllowed = false;
			StartCoroutine(CubesController.Instance.RepositionFreeCubes(false, false, 0.1f));
			GameLevelController.Instance.hunter.allowClick	= true;
			GameLevelController.Instance.hunter.inAction	= false;
		}
	}

	/// <summary>
	/// Snaps x to the target column, then moves at a constant rate so it arrives in 0.5s. For
	/// example, starting 400 units above the target gives yDelta -800 per second.
	/// </summary>
	private System.Collections.IEnumerator JumpToAnimatedFinishAnim(Cube newCube)
	{
		// Calculate end
		Vector3					finalTarget		= CubesController.Instance.GetCubePosition(newCube.indexOnField, CubeType.animal);
		Vector3					currentPosition	= transform.localPosition;
		currentPosition.x						= finalTarget.x;
		transform.localPosition					= currentPosition;
		lastTimeAnimated						= Time.time;

		float timePassed						= 0f;
		float xDelta							= finalTarget.x - transform.localPosition.x;
		float yDelta							= finalTarget.y - transform.localPosition.y;
		float time								= 0.5f;
		xDelta									= xDelta / time;
		yDelta									= yDelta / time;
		do
		{
			timePassed							+= Time.deltaTime;
			// If repositioning has moved the target, the velocity is recomputed so it still
			// arrives by the 0.5s mark.
			if (CubesController.Instance.GetCubePosition(newCube.indexOnField, CubeType.animal) != finalTarget)
			{
				// In the last 0.02s the loop stops instead of dividing by a tiny remainder; the
				// snap below covers the gap.
				if (time - timePassed < 0.02f) break;
				finalTarget						= CubesController.Instance.GetCubePosition(newCube.indexOnField, CubeType.animal);
				xDelta							= finalTarget.x - transform.localPosition.x;
				yDelta							= finalTarget.y - transform.localPosition.y;
				xDelta							= xDelta / (time - timePassed);
				yDelta							= yDelta / (time - timePassed);
			}
			Vector3 newPosition					= transform.localPosition;
			newPosition.x						+= xDelta * Time.deltaTime;
			newPosition.y						+= yDelta * Time.deltaTime;
			transform.localPosition				= newPosition;
			yield return new WaitForEndOfFrame();
		}
		while (timePassed < time);

		lastTimeAnimated						= Time.time;
		cube.cubeManager.sAnimation.namePrefix	= cube.animalName.ToString() + "_" + AnimalSituation.idle.ToString();
		cube.cubeManager.sAnimation.Reset();
		// The final snap removes any per-frame rounding left by the loop.
		transform.localPosition					= CubesController.Instance.GetCubePosition(newCube.indexOnField, CubeType.animal);
		isTourched								= false;
		GameLevelController.Instance.touchAllowed = false;
		StartCoroutine(CubesController.Instance.RepositionFreeCubes(false, false, 0.1f));
		GameLevelController.Instance.hunter.allowClick	= true;
		GameLevelController.Instance.hunter.inAction	= false;
	}

	/// <summary>
	/// The do-while yields at least one frame even when time is 0. It ends on timeout or unstunNow,
	/// then restores idle and asks CubesController to recheck animals on the ground.
	/// </summary>
	private System.Collections.IEnumerator WaitForUnstun(float time)
	{
		float startTime							= Time.time;
		do
		{
			yield return new WaitForEndOfFrame();
		}
		while ((!unstunNow) && (Time.time - startTime < time));
		unstunNow								= false;
		lastTimeAnimated						= Time.time;
		cube.cubeManager.sAnimation.namePrefix	= cube.animalName.ToString() + "_" + AnimalSituation.idle.ToString();
		cube.cubeManager.sAnimation.Reset();
		allowIdleAnim = true;
        isStunned = false;
		CubesController.Instance.CheckAnimalsOnGround();
	}

	/// <summary>
	/// Plays the parachute frames once, raises depth and reparents to cubesPanel. It then falls at
	/// 380 × multy × pixelSize units per second until y reaches 2 × cubeSize.
	/// </summary>
	private System.Collections.IEnumerator ParachuteAnimal()
	{
		allowIdleAnim = false;
		cube.cubeManager.sprite.depth	= 1000;
		cube.cubeManager.sAnimation.namePrefix	= cube.animalName.ToString() + "_" + AnimalSituation.parachute.ToString();
		cube.cubeManager.sAnimation.loop 		= false;
		cube.cubeManager.sAnimation.Reset();
		cube.cubeManager.sAnimation.enabled		= true;

		gameObject.transform.parent		= CubesController.Instance.ccm.cubesPanel.transform;
		Vector3							target	= transform.localPosition;
		target.y								= GameController.Instance.cubeSize * 2f;
		float speed								= 380f;

		do
		{
			Vector3	position					= transform.localPosition;
			position.y							-= Time.deltaTime * speed * GameController.Instance.multy * GameController.Instance.pixelSize;
			transform.localPosition				= position;
			if (GameLevelController.Instance.tutorialMode && GameLevelController.Instance.tutorialCircle != null) 
			{
				GameLevelController.Instance.tutorialCircle.transform.localPosition = position + new Vector3(0, 0, -5);
			}
			yield return new WaitForEndOfFrame();
			// Below 4 × cubeSize, speed drops by 3.5 each frame, down to a floor of 40.
			if (transform.localPosition.y < target.y + GameController.Instance.cubeSize * 2)
			{
				speed						-= 3.5f;
				if (speed < 40f) speed = 40f;
			}
		}
		while (transform.localPosition.y > target.y);

		Vector3								newPosition	= transform.localPosition;
		// Settles lower than the stop height; with cubeSize 80 the fall stops under 160 and the
		// animal is placed at 104.
		newPosition.y							= GameController.Instance.cubeSize * 1.3f;
		transform.localPosition					= newPosition;

		if (GameLevelController.Instance.tutorialMode && GameLevelController.Instance.tutorialCircle != null) 
		{
			GameLevelController.Instance.tutorialCircle.OnClick();
		}

        GoToGirl(true);
	}
}

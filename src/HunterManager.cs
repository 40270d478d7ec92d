/*
 * Drives the poacher character on a level: it plays its sprite animations and, after a weighted
 * random roll, runs one of several obstacle actions against the cube field. Each action is a
 * coroutine with the same steps. It waits for the current animation to end, moves the character a
 * little off basePosition, and plays an action animation while counting frames to time its side
 * effects. It then restores basePosition and the idle animation. Projectile actions hand the
 * flight to a separate Move coroutine, whose arrival handler applies the effect. The allowClick
 * and inAction flags are read by other code and by DoHunterAction to tell whether an action is
 * running. The actions rely on Init having set basePosition and the weights.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System;
using Prime31;
using System.Collections.Generic;

public class HunterManager : MonoBehaviour {
	
	#region Public
	
	/// <summary>
	/// The character's one animator. Every action waits on its isPlaying before taking over, so
	/// only one action animation plays at a time.
	/// </summary>
	public UISpriteAnimation sAnimation;
	/// <summary>
	/// Projectile sprites start inactive here and are switched on only while a throw is in flight.
	/// Their arrival handlers switch them off again.
	/// </summary>
	public UISprite dartSprite;
	public UISprite snowBallSprite;
	public UISpriteAnimation tourchSprite;
	public UISprite netSprite1;
	public UISprite netSprite2;
	public UISprite netSprite3;
	public BigSnowballManager bigSnowball;
	public UISprite granadeSprite;
	
	/// <summary>
	/// allowClick is false while an action or cry is running. DoHunterAction waits on it, and so
	/// does the idle animation roll in Update.
	/// </summary>
	[HideInInspector]
	public bool allowClick = false;
	/// <summary>
	/// inAction is true from the start of an action until its effect has landed. For projectile
	/// actions that can be after the thrower's animation has already returned to idle.
	/// </summary>
	[HideInInspector]
	public bool inAction = false;
	/// <summary>
	/// BoomerangAnimate sets this to Time.time. Because it is public, other code can move it
	/// forward to make the stun last longer.
	/// </summary>
	[HideInInspector]
	public float boomerangStartAnimation = 0;
	
	#endregion
	
	#region Private
	
	/// <summary>
	/// lastTimeAnimated is reset whenever any animation starts. Update plays an idle flourish only
	/// after animateMinDelta seconds have passed since then.
	/// </summary>
	float lastTimeAnimated;
	float animateMinDelta;
	/// <summary>
	/// The resting local position computed in Init. Every action shifts the character by a fraction
	/// of the animator's scale and then snaps back here.
	/// </summary>
	Vector3 basePosition;
	
	/// <summary>
	/// Weights for the random action pick, read from Init's settings array. A weight of 0 removes
	/// that action from the roll.
	/// </summary>
	int dartProbability;
	int torchProbability;
	int netProbability;
	int snowballProbability;
	int stomp1Probability;
	int stomp3Probability;
	int granadeProbability;
	int jumpProbability;
	int bigSnowballProbability;
	int multyProbability;
	
	/// <summary>
	/// Update builds the animation name as "hunter_" plus this value. Nothing in this class changes
	/// it, so the flourish is always hunter_idle.
	/// </summary>
	string nextAnimName = "idle";
	
	/// <summary>
	/// True only while BoomerangAnimate runs. BigSnowball checks it and does nothing while it is
	/// set.
	/// </summary>
	bool inBoomerang = false;
	
	#endregion
	
	#region Start/Init
	
	/// <summary>
	/// Start sets lastTimeAnimated back by exactly animateMinDelta, so the idle delay counts as
	/// already used up. It also registers this instance with the level controller.
	/// </summary>
	void Start () 
	{
		animateMinDelta = 2f;
		lastTimeAnimated = Time.time - animateMinDelta;
		
		GameLevelController.Instance.hunter = this;
	}
	
	/// <summary>
	/// Expects at least nine settings, in the order dart, torch, net, snowball, one-stomp,
	/// three-stomp, grenade, jump, big snowball. multyProbability is added to from every element of
	/// the array, including any past index 8.
	/// </summary>
	public void Init(int[] settings)
	{
		dartProbability = settings[0];
		torchProbability = settings[1];
		netProbability = settings[2];
		snowballProbability = settings[3];
		stomp1Probability = settings[4];
		stomp3Probability = settings[5];
		granadeProbability = settings[6];
		jumpProbability = settings[7];
		bigSnowballProbability = settings[8];
		
		for(int i = 0; i < settings.Length; i++)
		{
			multyProbability += settings[i];	
		}
		
		// Places the character halfway between the field's negative edge and the screen's edge.
		// For example, with a screen 10 world units across and fieldHeight 6, x = -3 - (5 - 3)/2 =
		// -4, which sits midway between -3 and -5. The screen width is used here because the code
		// treats it as the world height.
		float screenHeightInWorld = Screen.width * GameController.Instance.pixelSize;
		float x = -GameLevelController.Instance.fieldHeight/2 - (screenHeightInWorld/2 - GameLevelController.Instance.fieldHeight/2)/2;
		
		float cs = GameController.Instance.cubeSize;
		Vector3 newPosition = gameObject.transform.localPosition;
		newPosition.x = x;
		newPosition.y = cs;
		gameObject.transform.localPosition = newPosition;
		
		// basePosition must be captured after the move so that each action's restore returns to
		// this spot. allowClick becomes true only now, which keeps actions off until the character
		// is placed.
		basePosition = gameObject.transform.localPosition;
		
		allowClick = true;
	}
	
	#endregion
	
	#region Common methods
	
	/// <summary>
	/// Player-triggered row fill with no poacher animation and no delay. It also marks the player
	/// as active.
	/// </summary>
	public void DoClick()
	{
		GameLevelController.Instance.playerIsActive = true;
		
		StartCoroutine(CubesController.Instance.FillRow(0f));
	}
	
	/// <summary>
	/// DoClickNewRow is the same fill as DoClick, but passes a 0.02 delay to FillRow and leaves
	/// playerIsActive untouched.
	/// </summary>
	public void DoClickNewRow()
	{		
		StartCoroutine(CubesController.Instance.FillRow(0.02f));
	}
	
	/// <summary>
	/// Starts the big snowball push, the row fill with a 0.2 delay, and the girl's sad reaction
	/// together as parallel coroutines, after flagging the new row as icy. BigSnowball itself
	/// returns without acting during a boomerang stun, but the fill still happens.
	/// </summary>
	public void DoIcyRow()
	{
		GameLevelController.Instance.icyRowsSkipped = 0;
		GameLevelController.Instance.icyRow = true;
		
		StartCoroutine(BigSnowball());

		StartCoroutine(CubesController.Instance.FillRow(0.2f));
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	/// <summary>
	/// The flags are set before the coroutine starts, so they hold from this frame rather than only
	/// once NewRow has waited for the current animation.
	/// </summary>
	public void DoNewRow()
	{
		allowClick = false;
		inAction = true;
		
		StartCoroutine(NewRow());
	}
	
	/// <summary>
	/// pause is passed on to FillRow. The row is added only after the one-leg stomp animation
	/// finishes, so the cubes appear on the stomp's last frame.
	/// </summary>
	public IEnumerator NewRow(float pause = 0f)
	{
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.obstacles_stompOnce);
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.39F;
		tempPos.y -= sAnimation.transform.localScale.y*0.1F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.loop = false;
		sAnimation.namePrefix = "hunter_one_leg_stomp";
		sAnimation.Reset();
		sAnimation.enabled = true;
		
		do {
			yield return new WaitForEndOfFrame();	
		} while(sAnimation.isPlaying == true);
		
		StartCoroutine(CubesController.Instance.FillRow(pause));
		
		transform.localPosition = basePosition;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		allowClick = true;
		inAction = false;
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	/// <summary>
	/// Public entry point for the boomerang stun; all the work is in BoomerangAnimate.
	/// </summary>
	public void Boomerang()
	{
		StartCoroutine(BoomerangAnimate());
	}
	
	/// <summary>
	/// Does nothing unless boomerangAllowed is true. The sad animation repeats 3 times, or 7 times
	/// when no animals remain on the field. In that case touch input is also turned off, and this
	/// method never turns it back on.
	/// </summary>
	public IEnumerator Cry()
	{
		if(GameLevelController.Instance.boomerangAllowed == false) yield break;
		
		allowClick = false;
		
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		lastTimeAnimated = Time.time;
		sAnimation.namePrefix = "hunter_sad";		
		
		// Each pass resets and replays the non-looping sad animation and waits for it to finish.
		// The total cry length is therefore the number of passes times one clip.
		int cnt = 3;
		if(CubesController.Instance.animalsOnField == 0)
		{
			GameLevelController.Instance.touchAllowed = false;
			cnt = 7;
		}
		
		for(int i = 0; i < cnt; i++)
		{
			sAnimation.Reset();
			sAnimation.enabled = true;
			
			do {
				yield return new WaitForEndOfFrame();	
			} while(sAnimation.isPlaying == true);
		}
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		allowClick = true;		
	}
	
	/// <summary>
	/// Runs a looping stunned animation until Config.poacher_sleep_duration seconds have passed
	/// since boomerangStartAnimation. It then unpauses the level and allows the boomerang again.
	/// This coroutine does not wait for the current animation first, because it replaces it at
	/// once.
	/// </summary>
	IEnumerator BoomerangAnimate()
	{		
		
		allowClick = false;
		inAction = true;	
		inBoomerang = true;
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.1F;
		tempPos.y -= sAnimation.transform.localScale.y*0.07F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.namePrefix = "hunter_hit_by_boomerang";		
		sAnimation.Reset();
		sAnimation.enabled = true;
		sAnimation.loop = true;
		
		boomerangStartAnimation = Time.time;
		
		// The end time is read again every frame, so any change to boomerangStartAnimation while
		// the loop runs changes when the stun ends.
		do {
			yield return new WaitForEndOfFrame();	
		} while(boomerangStartAnimation + Config.poacher_sleep_duration > Time.time);
		
		transform.localPosition = basePosition;
		
		sAnimation.loop = false;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		allowClick = true;
		inAction = false;
		
		inBoomerang = false;
		
		GameLevelController.Instance.paused = false;
		
		GameLevelController.Instance.boomerangAllowed = true;
	}
	
	/// <summary>
	/// DoBlowingDart checks for a dart target up front and returns without animating when
	/// GetRandomAnimalForDart reports none (a negative value).
	/// </summary>
	public void DoBlowingDart()
	{
		int onField = CubesController.Instance.GetRandomAnimalForDart(true);		
		if(onField < 0) return;
		
		StartCoroutine(BlowingDart(onField));
	}
	
	
	/// <summary>
	/// Frame 15 of the blow animation plays the sound and frame 21 releases the dart. The
	/// animalField argument is replaced by a fresh pick at release, because animals may have moved
	/// or gone during the wait and the wind-up.
	/// </summary>
	IEnumerator BlowingDart(int animalField)
	{
		allowClick = false;
		inAction = true;
		
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		allowClick = false;
		inAction = true;
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.29F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.namePrefix = "hunter_blow_dart";		
		sAnimation.Reset();
		sAnimation.enabled = true;
		
		int counter = 0;
		do {
			yield return new WaitForEndOfFrame();
			
			counter++;
			
			if(counter == 15)
			{
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.obstacles_dart);
			}
			
			if(counter == 21)
			{
				animalField = CubesController.Instance.GetRandomAnimalForDart(true);
				// No target at release: the flags are restored and the loop is left at once.
				// Position and idle animation are still restored below without waiting for the
				// blow animation to end.
				if(animalField < 0)
				{
					allowClick = true;
					inAction = false;
					break;
				}
				
				dartSprite.gameObject.SetActiveSafeSelf(true);				
				
				tempPos = dartSprite.transform.localPosition;
				tempPos.x = sAnimation.transform.localPosition.x + sAnimation.transform.localScale.x*0.46F;
				tempPos.y = sAnimation.transform.localPosition.y + sAnimation.transform.localScale.y*0.8F;
				
				dartSprite.transform.localPosition = tempPos;
				dartSprite.MakePixelPerfect();
				
				var animalCube = CubesController.Instance.GetCubeByField(animalField);
				
				Vector3 targetPosition = new Vector3(0f,0f,0f);
				
				if(animalCube != null && animalCube.go != null)
				{
					targetPosition = animalCube.go.transform.position;
				
					// Both x values are shifted by |dart x|, so a dart left of the origin gets x =
					// 0. The acos of the normalised dot product then gives an unsigned angle from
					// 0 to 180 degrees between the two vectors. The sprite's z rotation is that
					// angle minus 160.
					float xA = Mathf.Abs(dartSprite.transform.position.x);
		        	float x = dartSprite.transform.position.x + xA;
		        	float xT = targetPosition.x + xA;
		        	
		        	float y = dartSprite.transform.position.y;
		        	float yT = targetPosition.y;
		        	
		        	float angle = (x*xT + y*yT)/(Mathf.Sqrt(x*x+y*y)*Mathf.Sqrt(xT*xT+yT*yT));
		        	angle = Mathf.Acos(angle);
		        	angle *= Mathf.Rad2Deg;
		        
					Vector3 angleV = new Vector3(0f,0f,angle-160);
				
					dartSprite.transform.rotation = Quaternion.Euler(angleV);
			
					// Flight time grows with distance at 0.4 seconds per world unit. For example,
					// a target 5 units away takes 2 seconds.
					float time = 0.4f*(targetPosition - dartSprite.transform.position).magnitude;
					
					StartCoroutine(MoveDart(targetPosition, animalCube, animalField, time));
				}
				else
				{
					allowClick = true;
					inAction = false;
					dartSprite.gameObject.SetActiveSafeSelf(false);
				}
			}
		} while(sAnimation.isPlaying == true);
		
		transform.localPosition = basePosition;
		
		sAnimation.loop = false;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	/// <summary>
	/// Moves the dart in a straight line at the speed that covers the distance in time seconds. If
	/// the target cube moves, the dart re-aims and resets its speed so that it still arrives when
	/// time is used up. targetFieldId is not read; the effect goes to the cube's indexOnField at
	/// arrival.
	/// </summary>
	IEnumerator MoveDart(Vector3 targetPosition, Cube targetCube, int targetFieldId, float time)
	{
		var timePassed = 0f;
		
		var xDelta = targetPosition.x - dartSprite.gameObject.transform.position.x;
		var yDelta = targetPosition.y - dartSprite.gameObject.transform.position.y;
		
		xDelta /= time;
		yDelta /= time;	
		
		do {
			timePassed += Time.deltaTime;
			
			if(targetCube.go.transform.position != targetPosition)
			{
				// When less than 0.02 seconds remain, the dart stops chasing and ends the flight
				// where it is. This keeps the speed from being divided by a remaining time near
				// zero.
				if(time - timePassed < 0.02f)
				{
					break;
				}
				
				float xA = Mathf.Abs(dartSprite.transform.position.x);
	        	float x = dartSprite.transform.position.x + xA;
	        	float xT = targetCube.go.transform.position.x + xA;
	        	
	        	float y = dartSprite.transform.position.y;
	        	float yT = targetCube.go.transform.position.y;
	        	
	        	float angle = (x*xT + y*yT)/(Mathf.Sqrt(x*x+y*y)*Mathf.Sqrt(xT*xT+yT*yT));
	        	angle = Mathf.Acos(angle);
	        	angle *= Mathf.Rad2Deg;
				
				// While chasing, the rotation uses an offset of 90 degrees, while the first aim in
				// BlowingDart uses 160.
				Vector3 angleV = new Vector3(0f,0f,angle-90);
				
				dartSprite.transform.rotation = Quaternion.Euler(angleV);
				
				targetPosition = targetCube.go.transform.position;
				
				xDelta = targetPosition.x - dartSprite.gameObject.transform.position.x;
				yDelta = targetPosition.y - dartSprite.gameObject.transform.position.y;
				
				xDelta /= time - timePassed;
				yDelta /= time - timePassed;	
			}
			
			Vector3 newPosition = dartSprite.gameObject.transform.position;

			newPosition.x = newPosition.x + xDelta*Time.deltaTime;
			newPosition.y = newPosition.y + yDelta*Time.deltaTime;
			
			dartSprite.gameObject.transform.position = newPosition;
			
			yield return new WaitForEndOfFrame();	
		} while(timePassed < time);
		
		DartMovingFinished(targetCube.indexOnField);
	}
	
	/// <summary>
	/// Ends the dart action: the flags are restored, the sprite is hidden, and the animal now on
	/// that field is stunned if the cube has an animal manager.
	/// </summary>
	void DartMovingFinished(int animalField)
	{
		allowClick = true;
		inAction = false;
		
		dartSprite.gameObject.SetActiveSafeSelf(false);
		
		if(CubesController.Instance.GetCubeByField(animalField).animalManager != null)
		{
			CubesController.Instance.GetCubeByField(animalField).animalManager.Stun();
		}
	}
	
	/// <summary>
	/// DoSnowball targets a field under an animal and returns without animating when none is found.
	/// </summary>
	public void DoSnowball()
	{
		int onField = CubesController.Instance.GetRandomUnderAnimal(true);		
		if(onField < 0) return;
		
		StartCoroutine(Snowball(onField));
	}
	
	/// <summary>
	/// The target cube is fixed before the wait for the current animation. The snowball leaves on
	/// frame 11 of the throw, and the throw sound starts together with the animation.
	/// </summary>
	IEnumerator Snowball(int onField)
	{
		allowClick = false;
		inAction = true;
		
		Cube cube = CubesController.Instance.GetCubeByField(onField);
		
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.08F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.namePrefix = "hunter_sthrowing";		
		sAnimation.Reset();
		sAnimation.enabled = true;
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.obstacles_throwSnow);
		
		int counter = 0;
		do {
			yield return new WaitForEndOfFrame();	
			
			counter++;
			
			if(counter == 11)
			{
				snowBallSprite.gameObject.SetActiveSafeSelf(true);				
				
				tempPos = snowBallSprite.transform.localPosition;
				tempPos.x = sAnimation.transform.localPosition.x + sAnimation.transform.localScale.x*0.10F;
				tempPos.y = sAnimation.transform.localPosition.y + sAnimation.transform.localScale.y*0.7F;
				
				snowBallSprite.transform.localPosition = tempPos;
				snowBallSprite.MakePixelPerfect();
				
				Vector3 targetPosition = new Vector3(0f,0f,0f);
				
				if(cube != null && cube.go != null)
				{
					targetPosition = cube.go.transform.position;
					// The target takes the sprite's own z, so the flight time, 0.4 seconds per
					// world unit, depends on the x and y distance only.
					targetPosition.z = snowBallSprite.transform.position.z;
			
					float time = 0.4f*(targetPosition - snowBallSprite.transform.position).magnitude;
			
					StartCoroutine(MoveSnowball(targetPosition, cube, onField, time));
				}
				else
				{
					snowBallSprite.gameObject.SetActiveSafeSelf(false);
					
					allowClick = true;
					inAction = false;
				}
			}
		} while(sAnimation.isPlaying == true);
		
		transform.localPosition = basePosition;
		
		sAnimation.loop = false;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	/// <summary>
	/// Unlike the dart, the snowball flies a fixed straight line to the position taken at launch
	/// and does not follow the cube if it moves. targetFieldId is not read.
	/// </summary>
	IEnumerator MoveSnowball(Vector3 targetPosition, Cube targetCube, int targetFieldId, float time)
	{
		var timePassed = 0f;
		
		var xDelta = targetPosition.x - snowBallSprite.gameObject.transform.position.x;
		var yDelta = targetPosition.y - snowBallSprite.gameObject.transform.position.y;
		
		xDelta /= time;
		yDelta /= time;	
		
		do {
			timePassed += Time.deltaTime;
			
			Vector3 newPosition = snowBallSprite.gameObject.transform.position;
			
			newPosition.x = newPosition.x + xDelta*Time.deltaTime;
			newPosition.y = newPosition.y + yDelta*Time.deltaTime;
			
			snowBallSprite.gameObject.transform.position = newPosition;
			
			yield return new WaitForEndOfFrame();	
		} while(timePassed < time);
		
		SnowballMovingFinished(targetCube.indexOnField);
	}
	
	/// <summary>
	/// Freezes the hit cube only if it is an active colour cube with a box manager and no special.
	/// Otherwise it looks further on for the first cube that passes the same test.
	/// </summary>
	void SnowballMovingFinished(int onField)
	{
		allowClick = true;
		inAction = false;
		
		snowBallSprite.gameObject.SetActiveSafeSelf(false);
		
		var currentCube = CubesController.Instance.GetCubeByField(onField);
		
		if(currentCube.boxManager != null && currentCube.type == CubeType.color && currentCube.special == CubeSpecial.none && currentCube.active)
		{
			StartCoroutine(CubesController.Instance.GetCubeByField(onField).boxManager.Froze());
		}
		else
		{
			// The search starts 12 fields further on and then advances one row (fieldWidthCubes)
			// at a time. It stops at the first qualifying cube. If it reaches the end of
			// cubesOnField without a match, nothing is frozen.
			onField += 12;
			
			if(onField < CubesController.Instance.cubesOnField.Count)
			{
				for(; onField < CubesController.Instance.cubesOnField.Count; onField+=CubesController.Instance.fieldWidthCubes)
				{
					var nextCube = CubesController.Instance.GetCubeByField(onField);
					if(nextCube.boxManager != null && nextCube.type == CubeType.color && nextCube.special == CubeSpecial.none && nextCube.active)
					{
						StartCoroutine(CubesController.Instance.GetCubeByField(onField).boxManager.Froze());
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// DoTourch uses the same animal-target pick as the dart and returns without animating when
	/// there is no target.
	/// </summary>
	public void DoTourch()
	{
		var cubeField = CubesController.Instance.GetRandomAnimalForDart(true);
		if(cubeField < 0) return;
		
		StartCoroutine(Tourch(cubeField));
	}
	
	/// <summary>
	/// Same throw timing as Snowball, with frame 11 as the release. The torch, however, plays its
	/// own spinning animation at z = -10 and flies faster, at 0.35 seconds per world unit.
	/// </summary>
	IEnumerator Tourch(int animalField)
	{
		allowClick = false;
		inAction = true;
		
		Cube cube = CubesController.Instance.GetCubeByField(animalField);
		
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.08F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.namePrefix = "hunter_sthrowing";		
		sAnimation.Reset();
		sAnimation.enabled = true;
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.obstacles_throwTorch);
		
		int counter = 0;
		do {
			yield return new WaitForEndOfFrame();	
			
			counter++;
			
			if(counter == 11)
			{
				tourchSprite.gameObject.SetActiveSafeSelf(true);
				tourchSprite.namePrefix = "tourch_spinning";
				tourchSprite.Reset();
				tourchSprite.enabled = true;
				
				tempPos = tourchSprite.transform.localPosition;
				tempPos.x = sAnimation.transform.localPosition.x + sAnimation.transform.localScale.x*0.10F;
				tempPos.y = sAnimation.transform.localPosition.y + sAnimation.transform.localScale.y*0.7F;
				tempPos.z = -10;
				
				tourchSprite.transform.localPosition = tempPos;
				
				Vector3 targetPosition = new Vector3(0f,0f,0f);
				
				if(cube != null && cube.go != null)
				{
					targetPosition = cube.go.transform.position;
					targetPosition.z = tourchSprite.transform.position.z;
			
					float time = 0.35f*(targetPosition - tourchSprite.transform.position).magnitude;
			
					StartCoroutine(MoveTourch(targetPosition, cube, animalField, time));
				}
				else
				{
					tourchSprite.gameObject.SetActiveSafeSelf(false);
					
					allowClick = true;
					inAction = false;
				}
			}
		} while(sAnimation.isPlaying == true);
		
		transform.localPosition = basePosition;
		
		sAnimation.loop = false;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	/// <summary>
	/// Chases a moving target cube the same way MoveDart does, including the 0.02 second cut-off,
	/// but it does not rotate the sprite.
	/// </summary>
	IEnumerator MoveTourch(Vector3 targetPosition, Cube targetCube, int targetFieldId, float time)
	{
		var timePassed = 0f;
		
		var xDelta = targetPosition.x - tourchSprite.gameObject.transform.position.x;
		var yDelta = targetPosition.y - tourchSprite.gameObject.transform.position.y;
		
		xDelta /= time;
		yDelta /= time;	
		
		do {
			timePassed += Time.deltaTime;
			
			if(targetCube.go.transform.position != targetPosition)
			{
				if(time - timePassed < 0.02f)
				{
					break;
				}
				
				targetPosition = targetCube.go.transform.position;
				
				xDelta = targetPosition.x - tourchSprite.gameObject.transform.position.x;
				yDelta = targetPosition.y - tourchSprite.gameObject.transform.position.y;
				
				xDelta /= time - timePassed;
				yDelta /= time - timePassed;	
			}
			
			Vector3 newPosition = tourchSprite.gameObject.transform.position;

			newPosition.x = newPosition.x + xDelta*Time.deltaTime;
			newPosition.y = newPosition.y + yDelta*Time.deltaTime;
			
			tourchSprite.gameObject.transform.position = newPosition;
			
			yield return new WaitForEndOfFrame();	
		} while(timePassed < time);
		
		TourchMovingFinished(targetCube.indexOnField);
	}
	
	/// <summary>
	/// On a hit on a captured animal, the animal is marked as torched and made to jump. This method
	/// then leaves allowClick false and inAction true. Only the two branches that log an error
	/// restore them here.
	/// </summary>
	void TourchMovingFinished(int animalField)
	{
		tourchSprite.gameObject.SetActiveSafeSelf(false);
		tourchSprite.enabled = false;
		
		if(CubesController.Instance.GetCubeByField(animalField).animalManager != null)
		{
			if(!CubesController.Instance.GetCubeByField(animalField).animalManager.isFree)
			{
				CubesController.Instance.GetCubeByField(animalField).animalManager.isTourched = true;
				CubesController.Instance.GetCubeByField(animalField).animalManager.JumpTo();
			}
			else
			{
				UnityEngine.Debug.LogError("[HunterManager] [TourchMovingFinished] Sorry. Animal is free now...");	
				allowClick = true;
				inAction = false;
			}
		}
		else
		{
			UnityEngine.Debug.LogError("[HunterManager] [TourchMovingFinished] No animal manager at field [" + animalField + "]");	
			allowClick = true;
			inAction = false;
		}
	}
	
	/// <summary>
	/// Runs only from DoHunterAction's jump branch, which has already taken touchAllowed. After the
	/// stomp animation ends, 36 new cubes are added and the field's positions are corrected. Touch
	/// is then given back.
	/// </summary>
	IEnumerator DoubleStomp()
	{
		allowClick = false;
		inAction = true;
		
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.08F;
		tempPos.y -= sAnimation.transform.localScale.y*0.08F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.namePrefix = "hunter_double_stomp";		
		sAnimation.Reset();
		sAnimation.enabled = true;
		
		do {
			yield return new WaitForEndOfFrame();	
		} while(sAnimation.isPlaying == true);
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.obstacles_jump);
		
		transform.localPosition = basePosition;
		
		for(int i = 0; i < 36; i++)
		{
			CubesController.Instance.AddNewCube(false, true);	
		}
		
		sAnimation.loop = false;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		GameLevelController.Instance.touchAllowed = true;
		
		CubesController.Instance.ccm.CorrectPositionAnimated(0);
		
		allowClick = true;
		inAction = false;
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	/// <summary>
	/// Public entry point for the three-stomp action. Unlike the branch in DoHunterAction, it does
	/// not check touchAllowed first.
	/// </summary>
	public void DoColumn3Blocks()
	{
		StartCoroutine(Column3Blocks());
	}
	
	/// <summary>
	/// The column with an animal is chosen when the animation starts, and the level is paused for
	/// the whole animation. Frame counts decide the timing: at 14 it waits until touch is free and
	/// then takes it; at 15, 17 and 19 it repositions the free cubes in that column. Frame 19 also
	/// repositions all free cubes. Touch is not handed back in this method.
	/// </summary>
	IEnumerator Column3Blocks()
	{
		allowClick = false;
		inAction = true;
		
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.01F;
		tempPos.y -= sAnimation.transform.localScale.y*0.07F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.namePrefix = "hunter_stomp_3times";		
		sAnimation.Reset();
		sAnimation.enabled = true;
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.obstacles_stomp3Times);
		
		int column = CubesController.Instance.GetRandomColumnWithAnimal();
		
		GameLevelController.Instance.paused = true;
		
		int counter = 0;
		// The frame checks run before each yield. While the wait at count 14 lasts, counter stays
		// at 14, so the later steps are pushed back by the length of the wait. If the animation
		// ends before count 14, none of the column work runs.
		do {
			if(counter == 14)
			{
				while(!GameLevelController.Instance.touchAllowed)
				{
					yield return new WaitForEndOfFrame();	
				}
				
				GameLevelController.Instance.touchAllowed = false;
			}
			
			if(counter == 15)
			{
				CubesController.Instance.RepositionFreeCubesColumn(column);				
			}
			if(counter == 17)
			{
				CubesController.Instance.RepositionFreeCubesColumn(column);
			}
			if(counter == 19)
			{
				CubesController.Instance.RepositionFreeCubesColumn(column);
				
				StartCoroutine(CubesController.Instance.RepositionFreeCubes());
			}
			
			yield return new WaitForEndOfFrame();	
			
			counter++;
		} while(sAnimation.isPlaying == true);
		
		GameLevelController.Instance.paused = false;
		
		transform.localPosition = basePosition;
		
		sAnimation.loop = false;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		allowClick = true;
		inAction = false;
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	public void DoNet()
	{
		StartCoroutine(Net());
	}
	
	/// <summary>
	/// Three net targets are drawn before the wait for the current animation. Each draw may return
	/// -1, and then that cube stays null. The three nets leave together on frame 11.
	/// </summary>
	IEnumerator Net()
	{
		allowClick = false;
		inAction = true;
		
		Cube cube1 = null;
		Cube cube2 = null;
		Cube cube3 = null;
		
		int randomField = CubesController.Instance.GetRandomFieldForNet(true);
		if(randomField > -1)
		{
			cube1 = CubesController.Instance.GetCubeByField(randomField);
		}
		
		randomField = CubesController.Instance.GetRandomFieldForNet(true);
		if(randomField > -1)
		{
			cube2 = CubesController.Instance.GetCubeByField(randomField);
		}
		
		randomField = CubesController.Instance.GetRandomFieldForNet(true);
		if(randomField > -1)
		{
			cube3 = CubesController.Instance.GetCubeByField(randomField);
		}
		
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.05F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.loop = false;
		sAnimation.namePrefix = "hunter_throwing_net";		
		sAnimation.Reset();
		sAnimation.enabled = true;
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.obstacles_net);
		
		int counter = 0;
		do {
			yield return new WaitForEndOfFrame();	
			
			counter++;
			if(counter == 11)
			{
				netSprite1.gameObject.SetActiveSafeSelf(true);				
				netSprite2.gameObject.SetActiveSafeSelf(true);				
				netSprite3.gameObject.SetActiveSafeSelf(true);				
				
				tempPos = netSprite1.transform.localPosition;
				tempPos.x = sAnimation.transform.localPosition.x + sAnimation.transform.localScale.x*0.16F;
				tempPos.y = sAnimation.transform.localPosition.y + sAnimation.transform.localScale.y*0.18F;
				tempPos.z = -10;
				
				netSprite1.transform.localPosition = tempPos;
				netSprite1.MakePixelPerfect();
				
				netSprite2.transform.localPosition = tempPos;
				netSprite2.MakePixelPerfect();
				
				netSprite3.transform.localPosition = tempPos;
				netSprite3.MakePixelPerfect();
				
				Vector3 targetPosition1 = new Vector3(0f,0f,0f);
				Vector3 targetPosition2 = new Vector3(0f,0f,0f);
				Vector3 targetPosition3 = new Vector3(0f,0f,0f);
				
				// The launch depends on cube1 being found. All three nets start at one point and
				// share the rotation aimed at cube1. Each gets its own flight time of 0.4 seconds
				// per world unit of its own distance.
				if(cube1 != null && cube1.go != null)
				{
					targetPosition1 = cube1.go.transform.position;
					targetPosition1.z = netSprite1.transform.position.z;
					
					targetPosition2 = cube2.go.transform.position;
					targetPosition2.z = netSprite2.transform.position.z;
					
					targetPosition3 = cube3.go.transform.position;
					targetPosition3.z = netSprite3.transform.position.z;
					
					float xA = Mathf.Abs(netSprite1.transform.position.x);
		        	float x = netSprite1.transform.position.x + xA;
		        	float xT = targetPosition1.x + xA;
		        	
		        	float y = netSprite1.transform.position.y;
		        	float yT = targetPosition1.y;
		        	
		        	float angle = (x*xT + y*yT)/(Mathf.Sqrt(x*x+y*y)*Mathf.Sqrt(xT*xT+yT*yT));
		        	angle = Mathf.Acos(angle);
		        	angle *= Mathf.Rad2Deg;
		        
					Vector3 angleV = new Vector3(0f,0f,angle-160);
				
					netSprite1.transform.rotation = Quaternion.Euler(angleV);
					netSprite2.transform.rotation = Quaternion.Euler(angleV);
					netSprite3.transform.rotation = Quaternion.Euler(angleV);
					
					float time1 = 0.4f*(targetPosition1 - netSprite1.transform.position).magnitude;
					float time2 = 0.4f*(targetPosition2 - netSprite2.transform.position).magnitude;
					float time3 = 0.4f*(targetPosition3 - netSprite3.transform.position).magnitude;
			
					StartCoroutine(MoveNet(targetPosition1, cube1, netSprite1, time1));
					StartCoroutine(MoveNet(targetPosition2, cube2, netSprite2, time2));
					StartCoroutine(MoveNet(targetPosition3, cube3, netSprite3, time3));
					
					CubesController.Instance.netsOnScreen = true;
				}
				else
				{
					netSprite1.gameObject.SetActiveSafeSelf(false);
					netSprite2.gameObject.SetActiveSafeSelf(false);
					netSprite3.gameObject.SetActiveSafeSelf(false);
					
					allowClick = true;
					inAction = false;
				}
			}
		} while(sAnimation.isPlaying == true);
		
		transform.localPosition = basePosition;
		
		sAnimation.loop = false;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	/// <summary>
	/// Flies one net toward its cube, following the cube if it moves, as MoveTourch does. Three of
	/// these run at once, one per sprite.
	/// </summary>
	IEnumerator MoveNet(Vector3 targetPosition, Cube targetCube, UISprite netSprite, float time)
	{
		var timePassed = 0f;
		
		var xDelta = targetPosition.x - netSprite.gameObject.transform.position.x;
		var yDelta = targetPosition.y - netSprite.gameObject.transform.position.y;
		
		xDelta /= time;
		yDelta /= time;	
		
		do {
			timePassed += Time.deltaTime;
			
			if(targetCube.go.transform.position != targetPosition)
			{
				if(time - timePassed < 0.02f)
				{
					break;
				}
				
				targetPosition = targetCube.go.transform.position;
				
				xDelta = targetPosition.x - netSprite.gameObject.transform.position.x;
				yDelta = targetPosition.y - netSprite.gameObject.transform.position.y;
				
				xDelta /= time - timePassed;
				yDelta /= time - timePassed;	
			}
			
			Vector3 newPosition = netSprite.gameObject.transform.position;

			newPosition.x = newPosition.x + xDelta*Time.deltaTime;
			newPosition.y = newPosition.y + yDelta*Time.deltaTime;
			
			netSprite.gameObject.transform.position = newPosition;
			
			yield return new WaitForEndOfFrame();	
		} while(timePassed < time);
		
		NetMovingFinished(netSprite, targetCube.indexOnField);
	}
	
	/// <summary>
	/// Runs once per landed net, so the flags are restored as soon as the first of the three nets
	/// arrives. The net goes on the nearest cube with a box manager, searching outward from the
	/// landing field one radius at a time.
	/// </summary>
	void NetMovingFinished(UISprite netSprite, int field)
	{
		allowClick = true;
		inAction = false;
		
		netSprite.gameObject.SetActiveSafeSelf(false);
		
		BoxManager targetBoxManager = null;
		
		int maxRadius = 100;
		int minRadius = 0;
		
		// The search is kept within 3 rows above and 3 rows below the landing field. The upper
		// limit is capped at the first field of the last full row.
		int min = field - 3*CubesController.Instance.fieldWidthCubes;
		if(min < 0) min = 0;
		
		int max = field + 3*CubesController.Instance.fieldWidthCubes;
		int allRows = (int)Mathf.Floor(CubesController.Instance.cubesOnField.Count / CubesController.Instance.fieldWidthCubes);
		int maxByRow = (allRows - 1) * CubesController.Instance.fieldWidthCubes;
		if(max > maxByRow) max = maxByRow;
		
		// Only radii 0 to 5 are tried. maxRadius starts at 100 and loses one per step, so it never
		// stops the loop before radius reaches 6.
		for(int radius = 0; radius < 6 && maxRadius > 0; radius++, maxRadius--)
		{
			int near = GetFieldNear(field, radius, min, max);
			if(CubesController.Instance.GetCubeByField(near).boxManager != null)
			{
				targetBoxManager = CubesController.Instance.GetCubeByField(near).boxManager;
				
				targetBoxManager.AddNet();
				
				break;
			}
		}
		
		CubesController.Instance.UpdateSpecialsOnScreen();
	}
	
	/// <summary>
	/// Radius 0 returns the field itself. Otherwise it returns a random colour cube with no special
	/// from the rows around the field, or -1 when there is none. The sideways reach is clipped at
	/// the row edges. For example, with fieldWidthCubes 6, field 14 is row 2, column 2; at radius
	/// 3, leftRadius is clipped to 2 and rightRadius to 3.
	/// </summary>
	int GetFieldNear(int field, int radius, int min, int max)
	{
		if(radius == 0)
		{
			return field;
		}
		
		List<int> nears = new List<int>();
		
		// Row is field / fieldWidthCubes, the row index, and column is the
		// position within that row.
		int row = (int)Mathf.Floor(field/CubesController.Instance.fieldWidthCubes);
		int column = field - row*CubesController.Instance.fieldWidthCubes;
		
		int leftRadius = radius;
		if(column - leftRadius < 0) leftRadius = column;
		
		int rightRadius = radius;
		if(column + rightRadius > CubesController.Instance.fieldWidthCubes - 1) rightRadius = CubesController.Instance.fieldWidthCubes - 1 - column;
		
		// start and end are the first and last fields of the box (radius rows above and below,
		// clipped columns), each also clamped to the min and max range the caller set.
		int start = field - radius*CubesController.Instance.fieldWidthCubes - leftRadius;
		if(start < min) start = min;
		
		int end = field + radius*CubesController.Instance.fieldWidthCubes + rightRadius;
		if(end > max) end = max;
		
		int index = start;
		
		int width = leftRadius+rightRadius;
		int count = 0;
		int percolumn = 0;
		
		// index is advanced before each check. After width steps along a row, the scan jumps to
		// the same starting column one row further down (start + percolumn * fieldWidthCubes).
		while(index < end)
		{
			count++;
			index++;
			
			if(count >= width)
			{
				count = 0;
				percolumn++;
				
				index = start + percolumn*CubesController.Instance.fieldWidthCubes;
			}
			
			if(CubesController.Instance.GetCubeByField(index).type == CubeType.color && CubesController.Instance.GetCubeByField(index).special == CubeSpecial.none)
			{
				nears.Add(index);
			}
		}
		
		if(nears.Count > 0)
		{
			return nears[UnityEngine.Random.Range(0,nears.Count)];
		}
		
		return -1;
	}
	
	/// <summary>
	/// Does nothing during a boomerang stun. Otherwise it pauses the level and starts the big
	/// snowball's own Run coroutine, both for the length of the push animation. This coroutine does
	/// not restore allowClick or inAction afterwards.
	/// </summary>
	public IEnumerator BigSnowball()
	{
		if(inBoomerang) yield break;
		
		allowClick = false;
		inAction = true;
		
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.2F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.namePrefix = "hunter_pushing_snowball";		
		sAnimation.Reset();
		sAnimation.enabled = true;
		
		StartCoroutine(bigSnowball.Run());
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.obstacles_rollSnow);
		
		GameLevelController.Instance.paused = true;
		
		do {
			yield return new WaitForEndOfFrame();	
		} while(sAnimation.isPlaying == true);
		
		GameLevelController.Instance.paused = false;
		
		transform.localPosition = basePosition;
		
		sAnimation.loop = false;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	
	/// <summary>
	/// Public entry point for the grenade throw.
	/// </summary>
	public void DoGranade()
	{
		StartCoroutine(Granade());
	}
	
	/// <summary>
	/// Uses the same throw animation as Snowball, releasing on frame 11. The flight and the effect
	/// are handed to the GranadeManager on the grenade sprite. This coroutine does not restore
	/// allowClick or inAction.
	/// </summary>
	IEnumerator Granade()
	{
		allowClick = false;
		inAction = true;
		
		while(sAnimation.isPlaying) {
			yield return new WaitForEndOfFrame();	
		}
		
		Vector3 tempPos = transform.localPosition;
		tempPos.x += sAnimation.transform.localScale.x*0.08F;
		transform.localPosition = tempPos;
		
		lastTimeAnimated = Time.time;
		sAnimation.namePrefix = "hunter_sthrowing";		
		sAnimation.Reset();
		sAnimation.enabled = true;
		
		int counter = 0;
		do {
			yield return new WaitForEndOfFrame();	
			
			counter++;
			
			if(counter == 11)
			{
				granadeSprite.gameObject.SetActiveSafeSelf(true);				
				
				tempPos = granadeSprite.transform.localPosition;
				// The release point is measured from the character's own local position, not from
				// the animator's as in the other throws.
				tempPos.x = transform.localPosition.x + sAnimation.transform.localScale.x*0.10F;
				tempPos.y = transform.localPosition.y + sAnimation.transform.localScale.y*0.7F;
				
				granadeSprite.transform.localPosition = tempPos;
				granadeSprite.MakePixelPerfect();
				
				GranadeManager granadeManager = granadeSprite.transform.gameObject.GetComponent<GranadeManager>();
				
				int cubeField = CubesController.Instance.GetCubeForGranade();
				
				Vector3 targetPosition = CubesController.Instance.GetCubePosition(cubeField);
				// The target takes the sprite's local z, so the grenade stays in its own depth
				// layer.
				targetPosition.z = granadeSprite.transform.localPosition.z;
				
				granadeManager.DoGranade(cubeField, targetPosition);
			}
		} while(sAnimation.isPlaying == true);
		
		transform.localPosition = basePosition;
		
		sAnimation.loop = false;
		
		sAnimation.namePrefix = "hunter_idle";
		sAnimation.Reset();
		
		StartCoroutine(GameLevelController.Instance.girl.ShowSad());
	}
	
	/// <summary>
	/// Returns a launch velocity for a ballistic arc with the given elevation angle in degrees.
	/// Before the physics, the offset is scaled by screenHeight/320 times 200. With angle 45,
	/// horizontal distance 2 and height 0.5, distance becomes 2.5 and speed is sqrt(2.5 × 9.81) ≈
	/// 4.95 under default gravity. The z part of the result is always 0.
	/// </summary>
	Vector3 BallisticVel(Vector3 start, Vector3 target, float angle) 
	{
    	Vector3 dir = target - start;
        
		float scale = GameController.Instance.screenHeight/320f;
        
        dir /= scale*200;
        
        // Taking the absolute value of y means a target below the start is treated the same as one
        // the same distance above it.
        dir.y = Mathf.Abs(dir.y);
        
        float h = dir.y;  // get height difference
        dir.y = 0;  // retain only the horizontal difference
        float distance = dir.magnitude ;
         
        float a = angle * Mathf.Deg2Rad;  // Convert angle to radians
        dir.y = distance * Mathf.Tan(a);  // set dir to the elevation angle
        distance += h / Mathf.Tan(a);  // correct for small height differences
        
        // calculate the velocity magnitude
        float vel = Mathf.Sqrt(distance * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        
        Vector3 vel3 = vel * dir.normalized;
        vel3.z = 0;
        
        return vel3;
	}
	
	#endregion
	
	#region Update
	
	void Update () 
	{
		// Idle flourishes play only while no dialog or pause is active, at least one animal is on
		// the field, and no action holds allowClick.
		if(GameLevelController.Instance.pausedByDialog == false && GameLevelController.Instance.paused == false && CubesController.Instance.animalsOnField > 0 && allowClick == true)
		{
			if(Time.time - lastTimeAnimated > animateMinDelta) {				
				if(sAnimation.isPlaying == false) {
					// The roll gives 1 to 249, so each eligible frame has a 1 in 249 chance of
					// starting the flourish.
					int randValue = UnityEngine.Random.Range(1,250);
					if(randValue == 50)
					{
						lastTimeAnimated = Time.time;
						sAnimation.loop = false;
						sAnimation.namePrefix = "hunter_" + nextAnimName;
						sAnimation.Reset();					
					}
				}
			}
		}
	}
	
	#endregion
	
	#region Do hunter action
	
	/// <summary>
	/// Called once per turn. It ends at once when no moves are left. Otherwise a roll from 1 to 99
	/// must be below the level's poacherActivity; for example, with activity 30 the hunter acts on
	/// 29 of 99 rolls.
	/// </summary>
	public IEnumerator DoHunterAction()
	{
		if(GameLevelController.Instance.movesLeft < 1) yield break;
		
		var rvalue = UnityEngine.Random.Range (1,100);
		
		if(rvalue < GameController.Instance.levels[GameLevelController.Instance.levelId].poacherActivity)
		{
			// If a drop or another action is still running, it waits at most 10 frames for them to
			// clear. Otherwise it gives up on this turn without acting.
			if(CubesController.Instance.inDrop > 0 || inAction || allowClick == false)
			{
				int cnt = 10;
				do {
					yield return new WaitForEndOfFrame();	
					cnt--;
					if(cnt <= 0) yield break;
				} while(CubesController.Instance.inDrop > 0 || inAction || allowClick == false);
			}
			
			if(GameLevelController.Instance.pausedByDialog == false && GameLevelController.Instance.paused == false && CubesController.Instance.animalsOnField > 0)
			{
				int foundField = -1;
				// Unity's int Random.Range excludes the upper bound, so rnd runs
				// 1..multyProbability. Each weight below adds to sum in a fixed order, and the
				// first bucket with rnd <= sum wins. Example: weights dart 2, snowball 3 give dart
				// for rnd 1-2 and snowball for 3-5. Changing the order of the blocks changes which
				// action each rnd value maps to.
				int rnd = UnityEngine.Random.Range(1,multyProbability + 1);
				
				int sum = 0;
			
				if(dartProbability > 0)
				{
					sum += dartProbability;
					
					if(rnd <= sum)
					{
						// If the chosen action has no valid target, the coroutine still ends here,
						// so this turn passes with no action at all.
						foundField = CubesController.Instance.GetRandomAnimalForDart(true);
						if(foundField > -1) StartCoroutine(BlowingDart(foundField));
						
						yield break;
					}
				}
				
				if(snowballProbability > 0)
				{
					sum += snowballProbability;
					
					if(rnd <= sum)
					{
						int onField = CubesController.Instance.GetRandomUnderAnimal(true);		
						if(onField > -1) StartCoroutine(Snowball(onField));
						
						yield break;
					}
				}
				
				if(torchProbability > 0)
				{
					sum += torchProbability;
					
					if(rnd <= sum)
					{
						foundField = CubesController.Instance.GetRandomAnimalForDart(true);
						if(foundField > -1) StartCoroutine(Tourch(foundField));
						
						yield break;
					}
				}
				
				if(jumpProbability > 0)
				{
					sum += jumpProbability;
					
					if(rnd <= sum)
					{
						// The jump branch takes touchAllowed before starting DoubleStomp, which
						// gives it back at the end. If touch is already taken, the turn passes
						// with no action.
						if(GameLevelController.Instance.touchAllowed)
						{
							GameLevelController.Instance.touchAllowed = false;
							StartCoroutine(DoubleStomp());
						}
						
						yield break;
					}
				}
				
				if(stomp1Probability > 0)
				{
					sum += stomp1Probability;
					
					if(rnd <= sum)
					{
						// Sets the flags right away, before NewRow waits for the current
						// animation, just as DoNewRow does.
						allowClick = false;
		
						inAction = true;
						
						StartCoroutine(NewRow());
						
						yield break;
					}
				}
				
				if(stomp3Probability > 0)
				{
					sum += stomp3Probability;
					
					if(rnd <= sum)
					{
						if(GameLevelController.Instance.touchAllowed)
						{
							StartCoroutine(Column3Blocks());
						}
						
						yield break;
					}
				}
			
				if(netProbability > 0)
				{
					sum += netProbability;
					
					if(rnd <= sum)
					{
						StartCoroutine(Net());
						
						yield break;
					}
				}
				
				if(bigSnowballProbability > 0)
				{
					sum += bigSnowballProbability;
					
					if(rnd <= sum)
					{
						StartCoroutine(BigSnowball());
						
						yield break;
					}
				}
				
				// If rnd is larger than the sum of all nine weights, which can happen when
				// settings has more than nine elements, no branch matches and the turn passes with
				// no action.
				if(granadeProbability > 0)
				{
					sum += granadeProbability;
					
					if(rnd <= sum)
					{
						StartCoroutine(Granade());
						
						yield break;
					}
				}
			}
		}
	}
	#endregion
	
}

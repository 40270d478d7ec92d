/*
 * Animates a smoke puff: after Init it cycles through four scale steps (y to 85%, then x to 85%,
 * then y to 85%, then back to base), each lasting a random 0.4 to 0.6 s, until
 * Config.smoke_duration has passed, then destroys its GameObject. The base scale is read two
 * frames after Start, and ShowAnimation waits for it. The inAnimation flag is shared: the loop
 * sets it before starting a step coroutine, and that step clears it when finished.
 */
using UnityEngine;
using System.Collections;

public class BoxSmokeAnimator : MonoBehaviour {
	public UISprite sprite;
	private Vector3 baseSize;
	private float finishTime;
	private bool inAnimation;
	private bool baseSizeInited;

	void Start () {
		sprite.MakePixelPerfect();
		baseSize = Vector3.zero;
		StartCoroutine(GetBaseSize());
	}

	public void Init() {
		// The deadline is set even when the object is inactive; an inactive GameObject cannot
		// start coroutines, so Init must follow activation.
		finishTime = Time.time + Config.smoke_duration;
		if(!gameObject.activeInHierarchy) {
			Debug.LogWarning("[BoxSmokeAnimator] [Init] ERROR. You must activate GO before call [Init]");
			return;
		}
		StartCoroutine(ShowAnimation());
	}

	private IEnumerator GetBaseSize() {
		// The base scale is read only after two frames have passed.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		baseSize = transform.localScale;
		baseSizeInited = true;
	}

	private IEnumerator ShowAnimation() {
		while(!baseSizeInited) {
			yield return new WaitForEndOfFrame();
		}
		// Each step sets inAnimation, starts its coroutine and waits until the step clears the
		// flag or the deadline passes; the checks placed right after starting steps 2 to 4 leave
		// the cycle early, and Destroy then ends any step still running.
		do {
			inAnimation = true;
			StartCoroutine (Animation01 ());
			while(inAnimation) {
				if(finishTime <= Time.time) {
					break;
				}
				yield return new WaitForEndOfFrame();
			}
			inAnimation = true;
			StartCoroutine (Animation02 ());
			if(finishTime <= Time.time) {
				break;
			}
			while(inAnimation) {
				if(finishTime <= Time.time) {
					break;
				}
				yield return new WaitForEndOfFrame();
			}
			inAnimation = true;
			StartCoroutine (Animation03 ());
			if(finishTime <= Time.time) {
				break;
			}
			while(inAnimation) {
				if(finishTime <= Time.time) {
					break;
				}
				yield return new WaitForEndOfFrame();
			}
			inAnimation = true;
			StartCoroutine (Animation04 ());
			if(finishTime <= Time.time) {
				break;
			}
			while(inAnimation) {
				if(finishTime <= Time.time) {
					break;
				}
				yield return new WaitForEndOfFrame();
			}
		} while (finishTime >= Time.time);
		Destroy(gameObject);
	}

	/// <summary>
	/// Lerps from the current scale toward base with y at 85%, where t = 1 - remaining/duration.
	/// Example: duration 0.5 and 0.4 remaining gives t 0.2.
	/// </summary>
	private IEnumerator Animation01 () {
		Vector3 startScale = transform.localScale;
		Vector3 targetScale = baseSize;
		targetScale.y *= 0.85f;
		float time = Random.Range(0.4f, 0.6f);
		float currentTime = time;
		do {
			transform.localScale = Vector3.Lerp(startScale, targetScale, 1-(currentTime/time));
			yield return new WaitForEndOfFrame();
			currentTime -= Time.deltaTime;
		}while(currentTime > 0);
		inAnimation = false;
	}

	/// <summary>
	/// Same timing as Animation01, toward base with x at 85% and y back at base.
	/// </summary>
	private IEnumerator Animation02 () {
		Vector3 startScale = transform.localScale;
		Vector3 targetScale = baseSize;
		targetScale.x *= 0.85f;
		float time = Random.Range(0.4f, 0.6f);
		float currentTime = time;
		do {
			transform.localScale = Vector3.Lerp(startScale, targetScale, 1-(currentTime/time));
			yield return new WaitForEndOfFrame();
			currentTime -= Time.deltaTime;
		}while(currentTime > 0);
		inAnimation = false;
	}

	/// <summary>
	/// Same as Animation01, squashing y again from the x-squashed scale.
	/// </summary>
	private IEnumerator Animation03 () {
		Vector3 startScale = transform.localScale;
		Vector3 targetScale = baseSize;
		targetScale.y *= 0.85f;
		float time = Random.Range(0.4f, 0.6f);
		float currentTime = time;
		do {
			transform.localScale = Vector3.Lerp(startScale, targetScale, 1-(currentTime/time));
			yield return new WaitForEndOfFrame();
			currentTime -= Time.deltaTime;
		}while(currentTime > 0);
		inAnimation = false;
	}

	/// <summary>
	/// Eases back to the exact base scale and closes the cycle.
	/// </summary>
	private IEnumerator Animation04 () {
		Vector3 startScale = transform.localScale;
		Vector3 targetScale = baseSize;
		float time = Random.Range(0.4f, 0.6f);
		float currentTime = time;
		do {
			transform.localScale = Vector3.Lerp(startScale, targetScale, 1-(currentTime/time));
			yield return new WaitForEndOfFrame();
			currentTime -= Time.deltaTime;
		}while(currentTime > 0);
		inAnimation = false;
	}
	
	/// <summary>
	/// An iTween version of the same cycle: each step scales to 90% on one axis over 0.5 to 0.8 s,
	/// and through oncomplete calls the next by name, with Animation4 calling Animation1.
	/// </summary>
	private void Animation1() {
		Vector3 scale = baseSize;
		scale.y = scale.y * 0.9f;
		Hashtable args = new Hashtable();
		args.Add("scale", scale);
		args.Add("islocal", true);
		args.Add("time", Random.Range(0.5f, 0.8f));
		args.Add("oncompletetarget", gameObject);
		args.Add("oncomplete", "Animation2");
		iTween.ScaleTo (gameObject, args);
	}
	
	private void Animation2() {
		Vector3 scale = baseSize;
		scale.x = scale.x * 0.9f;
		Hashtable args = new Hashtable();
		args.Add("scale", scale);
		args.Add("islocal", true);
		args.Add("time", Random.Range(0.5f, 0.8f));
		args.Add("oncompletetarget", gameObject);
		args.Add("oncomplete", "Animation3");
		iTween.ScaleTo (gameObject, args);
	}
	
	private void Animation3() {
		Vector3 scale = baseSize;
		scale.y = scale.y * 0.9f;
		Hashtable args = new Hashtable();
		args.Add("scale", scale);
		args.Add("islocal", true);
		args.Add("time", Random.Range(0.5f, 0.8f));
		args.Add("oncompletetarget", gameObject);
		args.Add("oncomplete", "Animation4");
		iTween.ScaleTo (gameObject, args);
	}
	
	private void Animation4() {
		Vector3 scale = baseSize;
		Hashtable args = new Hashtable();
		args.Add("scale", scale);
		args.Add("islocal", true);
		args.Add("time", Random.Range(0.5f, 0.8f));
		args.Add("oncompletetarget", gameObject);
		args.Add("oncomplete", "Animation1");
		iTween.ScaleTo (gameObject, args);
	}	
}

/*
 * Floats a score label up by 1.5 cube sizes while fading it, then destroys it when the move ends.
 */
using UnityEngine;
using System.Collections;

public class FlyScoreManager : MonoBehaviour {
	
	public UILabel	label;
	
	private float 	alpha = 1f;
	
	// Use this for initialization
	void Start () {

		Vector3 to = new Vector3 (transform.localPosition.x , transform.localPosition.y + GameController.Instance.cubeSize * 1.5f, transform.localPosition.z);

		// The duration is 0.008 s per unit moved, so a cubeSize of 50 gives 75 units and 0.6 s.
		float t = Mathf.Abs(transform.localPosition.y - to.y) * 0.008f;

		label.MakePixelPerfect ();

		Hashtable parameters = new Hashtable ();  
		
		parameters.Add ("position", to); 
		parameters.Add ("islocal", true); 
		parameters.Add ("time", t);
		parameters.Add ("easetype", iTween.EaseType.linear);
		
		parameters.Add ("oncompletetarget", gameObject);  
		parameters.Add ("oncomplete", "MoveFinished");
		parameters.Add ("onupdatetarget", gameObject);  
		parameters.Add ("onupdate", "UpdateAlpha");
		
		iTween.MoveTo (gameObject, parameters);  
		
	}
	
	private void UpdateAlpha() {
		
		// This runs on each tween update, so alpha falls by 0.3 per second and only reaches 0 on
		// moves longer than about 3.3 s.
		alpha -= 0.3f * Time.deltaTime;
		label.alpha = alpha;
		
	}
	
	private void MoveFinished() {
		
		Destroy (gameObject);
		
	}
}

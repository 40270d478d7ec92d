/*
 * Pops the object in with an elastic scale from 0.1 to 1 once StartAnim is called. From then on,
 * Update rotates it at 80 degrees per second around z and slowly breathes its scale.
 */
using UnityEngine;
using System.Collections;

public class BackStarRotate : MonoBehaviour 
{
	bool		allowRotate 		= false;
	/// <summary>
	/// Starts negative, so subtracting it grows the scale by 0.05 per second on all three axes. It
	/// flips when the scale's magnitude leaves the 1.5–1.9 band; full scale (1,1,1) has a magnitude
	/// of about 1.73, inside the band.
	/// </summary>
	float		direction 			= -0.05f;
	
	public void StartAnim()
	{
		// Placement through DialogsController comes before the scale reset, so the pop-in starts
		// from the dialog's screen position.
		DialogsController.Instance.InitDialogToScreen(gameObject);
		transform.localScale 		= new Vector3(0.1f, 0.1f, 1f);
		allowRotate 				= true;
		
		Hashtable hash = new Hashtable();
		hash.Add("scale", Vector3.one);
		hash.Add("islocal", true);
		hash.Add("time", 0.7f);
		hash.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.ScaleTo(gameObject, hash);
	}

	void Update () 
	{
		if (allowRotate)
		{
		    transform.Rotate(0, 0,	-80f 	* Time.deltaTime);
		    transform.localScale -= Vector3.one * direction * Time.deltaTime;
		    
		    Vector3 scale = transform.localScale;
		    
		    if (scale.magnitude < 1.5f)
		    {
		    	direction *= -1f; 
		    }
		    
		    if (transform.localScale.magnitude > 1.9f)
		    {
		    	direction *= -1f;
		    }
		}
	}
}

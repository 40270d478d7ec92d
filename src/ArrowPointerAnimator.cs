/*
 * Bobs the arrow sprite vertically between its own starting local position and a top offset of 5 ×
 * dialogsMulty. If the arrow starts away from the origin, this object is first moved to
 * objBasePosition at the end of the first frame, and animation begins only after that. Otherwise
 * it starts at once.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ArrowPointerAnimator : MonoBehaviour
{
    public UISprite arrow;
    bool allowAnimation = false;
    /// <summary>
    /// Read after MakePixelPerfect, so the bounce floor is the arrow's pixel-snapped position.
    /// </summary>
    Vector3 arrowBasePosition;
	[HideInInspector]
	public Vector3 objBasePosition = Vector3.zero;

    float animationSpeed	= 10f;
    float animationDistance = 5f;
    float currentDirection 	= 1f;
	
	
	void Start () 
	{
		arrow.MakePixelPerfect();
		arrowBasePosition = arrow.transform.localPosition;
		
		if (arrowBasePosition != Vector3.zero)
		{
			StartCoroutine(InitPosition());
		}
		else
		{
			allowAnimation = true;
		}
	}
	
	IEnumerator InitPosition()
	{
		// Deferring the move means a value assigned to objBasePosition later in the same frame is
		// still the one used.
		yield return new WaitForEndOfFrame();
		transform.localPosition = objBasePosition;
		allowAnimation = true;
	}
	
	void Update () 
	{
		if (allowAnimation)
		{
			Vector3 pos = arrow.transform.localPosition;
			
			// The top is re-read every frame, so a change to dialogsMulty moves the ceiling
			// immediately.
			if (pos.y > arrowBasePosition.y + animationDistance * GameController.Instance.dialogsMulty)
			{
				currentDirection *= -1f;
				pos.y = arrowBasePosition.y + animationDistance * GameController.Instance.dialogsMulty;
			}
			
			// Either bound clamps the position back inside the range and reverses the direction,
			// so overshoot never builds up.
			if (pos.y < arrowBasePosition.y)
			{
				currentDirection *= -1f;
				pos.y = arrowBasePosition.y;
			}
			
			pos.y = pos.y + Time.deltaTime * animationSpeed * GameController.Instance.dialogsMulty * currentDirection;
			arrow.transform.localPosition = pos;
		}
	}
}

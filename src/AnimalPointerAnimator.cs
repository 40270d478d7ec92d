/*
 * Bobs this object's local position up and down between the position captured in Start and a top
 * that is 5 × GameController.Instance.dialogsMulty above it. The speed is scaled by the same
 * multiplier.
 */
using UnityEngine;

public class AnimalPointerAnimator : MonoBehaviour
{
    float 	animationSpeed 		= 10f;
    float	animationDistance 	= 5f;
    float	currentDirection 	= 1f;

    Vector3 basePosition = Vector3.zero;
	
	void Start () 
	{
		if (basePosition == Vector3.zero)
		{
			basePosition = transform.localPosition;
		}
	
	}
	
	void Update () 
	{
		// Zero also means "not captured", so an object that starts exactly at the origin never
		// moves.
		if (basePosition != Vector3.zero)
		{
			Vector3 pos = transform.localPosition;
			
			if (pos.y > basePosition.y + animationDistance * GameController.Instance.dialogsMulty)
			{
				currentDirection *= -1f;
				pos.y = basePosition.y + animationDistance * GameController.Instance.dialogsMulty;
			}
			
			if (pos.y < basePosition.y)
			{
				currentDirection *= -1f;
				pos.y = basePosition.y;
			}
			
			// Example: with speed 10, multiplier 1 and 60 fps, each step is about 0.17 units, so
			// one climb to the top takes about half a second.
			pos.y = pos.y + Time.deltaTime * animationSpeed * GameController.Instance.dialogsMulty * currentDirection;
			transform.localPosition = pos;
		}
	}
}

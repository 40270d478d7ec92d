/*
 * Spins its object 650 degrees per second around z.
 */
using UnityEngine;

public class BoomerangRotationManager : MonoBehaviour 
{
	void Update () 
	{
		transform.Rotate(new Vector3(0f, 0f, 650 * Time.deltaTime));
	}
}

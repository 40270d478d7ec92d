// Replacement for the outside Console script (global namespace): the on-screen debug console that the debug
// button shows and hides through enabled. Nothing is drawn; showing and hiding are logged.
using UnityEngine;

public class Console : MonoBehaviour
{
	void OnEnable()
	{
		Debug.Log("[Console] shown");
	}

	void OnDisable()
	{
		Debug.Log("[Console] hidden");
	}
}

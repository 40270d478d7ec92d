// Replacement for the outside extension method SetActiveSafeSelf (global namespace; its declaring class is not
// known): sets a GameObject active or inactive when it exists.
using UnityEngine;

public static class GameObjectSafeExtensions
{
	public static void SetActiveSafeSelf(this GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}
}

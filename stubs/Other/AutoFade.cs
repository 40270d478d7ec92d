// Replacement for the outside AutoFade script (global namespace): LoadLevel fades the screen out for fadeOutTime,
// loads the level and fades back in for fadeInTime. Nothing is drawn: a helper object that survives the load
// waits out the fade times in a coroutine and then removes itself.
using System.Collections;
using UnityEngine;

public class AutoFade : MonoBehaviour
{
	public static void LoadLevel(string level, float fadeOutTime, float fadeInTime, Color color)
	{
		GameObject go = new GameObject("AutoFade");
		DontDestroyOnLoad(go);
		AutoFade fade = go.AddComponent<AutoFade>();
		fade.StartCoroutine(fade.Fade(level, fadeOutTime, fadeInTime));
	}

	private IEnumerator Fade(string level, float fadeOutTime, float fadeInTime)
	{
		yield return new WaitForSeconds(fadeOutTime);
		Application.LoadLevel(level);
		yield return new WaitForSeconds(fadeInTime);
		Destroy(gameObject);
	}
}

using UnityEngine;

/// <summary>
/// Progress capsule of the first loader. currentScore runs from 0 to 100 and the fill sprite
/// follows it as it changes; the loading label says what is being loaded.
/// </summary>
public class LoaderCapsuleManager : MonoBehaviour {
	
	public UISprite activeSprite;
	public UILabel loading;
	
	public int currentScore;
	
	private int shownScore = -1;
	
	void Update() {
		if (shownScore != currentScore) {
			shownScore = currentScore;
			activeSprite.fillAmount = currentScore / 100f;
		}
	}
	
	/// <summary>
	/// Empties the capsule for the next loading stage.
	/// </summary>
	public void Reset() {
		currentScore = 0;
	}
}

/*
 * Holds one level's best score and star count for the player.
 */
using UnityEngine;

public class HighScore {
	public int score = 0;
	public int stars = 0;
	public HighScore() {
	}
}

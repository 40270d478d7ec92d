/*
 * Spins its object in steps and flips the sprite's center fill on each step, which gives a
 * stepped, blinking animation.
 */
using UnityEngine;

public class RotateManager : MonoBehaviour
{
    public UISprite sprite;
    float lastTime = 0;
    float step = 0.2f;
	
	// Update is called once per frame
	void Update ()
	{
	    // This acts at most once per 0.2 s step. The angle uses the current frame's deltaTime, so
	    // each step's size depends on frame length: 1500 × 0.016 = 24 degrees at 60 fps.
	    if (Time.time - this.lastTime >= this.step)
	    {
	        this.transform.Rotate(Vector3.back * Time.deltaTime * 1500);
	        this.sprite.fillCenter = !this.sprite.fillCenter;
	        this.lastTime = Time.time;
	    }
	    
	}
}

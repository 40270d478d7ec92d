/*
 * Rolls a snowball from beside the hunter toward the girl and beyond, spinning and shrinking, then
 * hides it and releases the hunter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BigSnowballManager : MonoBehaviour 
{
	public	UISpriteAnimation				sAnimation;

	void Start () 
	{
	}
	
	public IEnumerator Run()
	{
        Transform hunter = GameLevelController.Instance.hunter.transform;
        Transform girl = GameLevelController.Instance.girl.transform;
        // Speed and offsets scale with screen height relative to 320.
        float multy = GameController.Instance.screenHeight / 320f;
        float speed = 180f * multy;
        NGUITools.SetActive(this.gameObject, true);
		GetComponent<UISprite>().MakePixelPerfect();
        Vector3 tempPos = hunter.localPosition;
        tempPos.x += 20 * multy;
        tempPos.y += 15 * multy;
        tempPos.z = transform.localPosition.z;
        transform.localPosition = tempPos;
        float distance = girl.localPosition.x - hunter.localPosition.x;
        // Stops 1.5 hunter-to-girl distances past the hunter; with the hunter at 0 and the girl at
        // 200, it stops at 300.
        float finishX = hunter.localPosition.x + distance + distance / 100 * 50; 
		do
        {
            tempPos = transform.localPosition;
            tempPos.x += Time.deltaTime * speed;
            float delta = 0.5f * Time.deltaTime;
            tempPos.y -= transform.localScale.y * delta / 2;
            transform.localPosition = tempPos;
            transform.Rotate(new Vector3(0, 0, -290 * Time.deltaTime));
			// Shrinks by half of frame time each frame, and sinks in proportion to the current
			// scale.
			transform.localScale *= (1 - delta);
			yield return new WaitForEndOfFrame();
        }
        while (transform.localPosition.x < finishX);
		NGUITools.SetActive(this.gameObject, false);
        GameLevelController.Instance.hunter.allowClick = true;
        GameLevelController.Instance.hunter.inAction = false;
    }
}

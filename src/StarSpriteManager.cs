/*
 * On start, moves its sprite in a straight line to a fixed local point near half the screen height
 * and destroys the object when iTween reports the move finished. The duration is proportional to
 * distance, so every star travels at the same speed.
 */
using UnityEngine;
using System.Collections;

public class StarSpriteManager : MonoBehaviour {

    void Start()
    {
        float to = GameController.Instance.screenHeight/2 - 20*GameController.Instance.dialogsMulty;
        float distance = Mathf.Abs(this.transform.localPosition.y - to);
        float speed = 0.001f;
        // Each unit of distance takes 0.001 s, so a star 500 units away takes 0.5 s.
        float time = distance*speed;

        this.GetComponent<UISprite>().MakePixelPerfect();

        Hashtable iTweenSettings = new Hashtable();
        iTweenSettings.Add("position", new Vector3(40*GameController.Instance.dialogsMulty, to, -90));
        iTweenSettings.Add("islocal", true);
        iTweenSettings.Add("time", time);
        iTweenSettings.Add("easetype", iTween.EaseType.linear);
        // iTween calls MoveFinished on this object by name, so renaming that method stops the
        // destroy.
        iTweenSettings.Add("oncompletetarget", gameObject);
        iTweenSettings.Add("oncomplete", "MoveFinished");
        iTween.MoveTo(this.gameObject, iTweenSettings);
    }
    
    void MoveFinished()
    {
        Destroy(this.gameObject);
    }
}

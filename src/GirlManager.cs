/*
 * Drives the girl character's sprite animations: random idle flourishes, timed sad and happy
 * states, and a boomerang throw at the hunter. Start registers this object as
 * GameLevelController.girl. Init places it beside the field using fieldHeight, and StartLevel
 * calls it after computing that value. The throw chains a coroutine with two iTween callbacks. The
 * coroutine blocks further throws and hunter clicks, plays the throw and launches the boomerang.
 * BoomerangFinished hits the hunter and flies the boomerang off-screen, and BoomerangFinished2
 * hides it. inAnimation stops the random idle animation from taking over during the throw.
 */
using UnityEngine;
using System.Collections;

public class GirlManager : MonoBehaviour
{
    public UISpriteAnimation sAnimation;
    public UISprite boomerang;

    [HideInInspector]
    public int animalsSaved;

    float lastTimeAnimated;
    float animateMinDelta;
    /// <summary>
    /// Position set by Init; the throw moves the girl and then puts her back here.
    /// </summary>
    Vector3 basePosition;

    bool inAnimation = false;
    /// <summary>
    /// Only ever "idle" in this class, so random animations always play "girl_idle".
    /// </summary>
    string nextAnimName = "idle";

    void Start()
    {
        inAnimation = false;
        animateMinDelta = 2.0f;
        // Back-dates the last animation so random idle animations may start right away.
        this.lastTimeAnimated = Time.time - animateMinDelta;
        GameLevelController.Instance.girl = this;
    }
    
    public void Init()
    {
        float whiteArea = Screen.width * GameController.Instance.pixelSize;
        // Places the girl halfway between the field edge (fieldHeight/2) and half the screen width
        // in world units. With whiteArea 2000 and fieldHeight 1310, x = 655 + (1000 - 655)/2 =
        // 827.5.
        float newWhiteBorderSize = GameLevelController.Instance.fieldHeight / 2 + ((whiteArea / 2) - GameLevelController.Instance.fieldHeight / 2) / 2;
        float s = GameController.Instance.cubeSize;

        
        Vector3 pos = this.gameObject.transform.localPosition;
        pos.x = newWhiteBorderSize;
        pos.y = s;

        this.gameObject.transform.localPosition = pos;
        basePosition = this.gameObject.transform.localPosition;
    }

    public IEnumerator ShowSad()
    {
        lastTimeAnimated = Time.time;
        sAnimation.namePrefix = "girl_sad_front";
        sAnimation.loop = true;
        sAnimation.Reset(0);
        float startTime = Time.time;

        do
        {
            yield return new WaitForEndOfFrame();
        } while ((Time.time - startTime) < 1.9f);
        sAnimation.loop = false;
        sAnimation.namePrefix = "girl_idle";
        sAnimation.Reset(0);
    }

    /// <summary>
    /// Unlike ShowSad, this loops with no timer, so the girl stays sad until another animation
    /// replaces it.
    /// </summary>
    public void SetSad()
    {
        sAnimation.namePrefix = "girl_sad_front";
        sAnimation.loop = true;
        sAnimation.Reset(0);
    }

    public IEnumerator ShowHappy()
    {
        lastTimeAnimated = Time.time;

        sAnimation.namePrefix = "girl_happy";
        sAnimation.Reset(0);

        do
        {
            yield return new WaitForEndOfFrame();
        } while (sAnimation.isPlaying);

        sAnimation.namePrefix = "girl_idle";
        sAnimation.Reset(0);
    }

    public IEnumerator Boomerang()
    {
        GameLevelController.Instance.boomerangAllowed = false;
        GameLevelController.Instance.hunter.allowClick = false;
        // Waits for any running animation to finish so the throw starts from a clean frame.
        while (sAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        inAnimation = true;
        Vector3 tempPos = transform.localPosition;
        // Moves the girl by fractions of her sprite scale to line up the throwing frames; she is
        // put back at basePosition afterwards.
        tempPos.x += sAnimation.transform.localScale.x * 0.14f;
        tempPos.y -= sAnimation.transform.localScale.y * 0.02f;
        transform.localPosition = tempPos;

        lastTimeAnimated = Time.time;
        sAnimation.namePrefix = "girl_throwing";
        sAnimation.Reset(0);
        sAnimation.enabled = true;

        bool started = false;
        do
        {
            yield return new WaitForEndOfFrame();

            // Launches the boomerang once, when the throw animation passes frame 6.
            if (!started && (sAnimation.mIndex > 6))
            {
                SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.helper_boomerang, true);
                started = true;
                NGUITools.SetActive(boomerang.gameObject, true);

                boomerang.MakePixelPerfect();

                tempPos = boomerang.transform.localPosition;
                tempPos.x = GameLevelController.Instance.girl.gameObject.transform.localPosition.x + sAnimation.transform.localScale.x * 0.1f;
                tempPos.y = GameLevelController.Instance.girl.gameObject.transform.localPosition.y + sAnimation.transform.localScale.y * 0.7f;
                boomerang.transform.localPosition = tempPos;




                tempPos.x = GameLevelController.Instance.hunter.gameObject.transform.localPosition.x + GameLevelController.Instance.hunter.sAnimation.transform.localScale.x * 0.1f;
                tempPos.y = GameLevelController.Instance.hunter.gameObject.transform.localPosition.y + GameLevelController.Instance.hunter.sAnimation.transform.localScale.y * 0.7f;

                Vector3 newPos = tempPos;

                // Duration is proportional to distance, scaled by the screen factors, so the
                // flight speed is the same across resolutions. A distance of 1000 units with multy
                // × pixelSize = 1 takes 1 second.
                float time = 0.001f * (boomerang.transform.localPosition - newPos).magnitude / (GameController.Instance.multy * GameController.Instance.pixelSize);

                Hashtable args = new Hashtable();
                args.Add("position", newPos);
                args.Add("islocal", true);
                args.Add("time", time);
                args.Add("easetype", iTween.EaseType.linear);
                args.Add("oncompletetarget", gameObject);
                args.Add("oncomplete", "BoomerangFinished");
                iTween.MoveTo(boomerang.gameObject, args);
            }
        } while (sAnimation.isPlaying);

        transform.localPosition = basePosition;
        sAnimation.namePrefix = "girl_idle";
        sAnimation.Reset(0);

		inAnimation = false;
    }

    void BoomerangFinished()
    {
        GameLevelController.Instance.hunter.Boomerang();

        Hashtable args = new Hashtable();
        // Sends the boomerang up and to the left by (-200, 140) × multy × 3 over 0.6 s;
        // BoomerangFinished2 then hides it.
        args.Add("position", boomerang.gameObject.transform.localPosition + new Vector3(-200, 140, 0) * GameController.Instance.multy * 3);
        args.Add("islocal", true);
        args.Add("time", 0.6f);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("oncompletetarget", gameObject);
        args.Add("oncomplete", "BoomerangFinished2");
        iTween.MoveTo(boomerang.gameObject, args);

        SoundEffectsController.Instance.StopEffect(soundEffectsTypes.helper_boomerang);
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.helper_boomerangHit);
    }

    void BoomerangFinished2()
    {
        NGUITools.SetActive(boomerang.gameObject, false);
    }

    void Update()
    {
        if (!inAnimation)
        {
            // At least 2 seconds must pass since the last animation and none may be playing.
            // Random.Range(1, 150) returns 1 to 149, so each frame has about a 1-in-149 chance.
            if ((Time.time - lastTimeAnimated > animateMinDelta) && !sAnimation.isPlaying && (UnityEngine.Random.Range(1, 150) == 50))
            {
                this.lastTimeAnimated = Time.time;
                sAnimation.namePrefix = "girl_" + this.nextAnimName;
                sAnimation.Reset(0);
                sAnimation.enabled = true;
            }
        }

        // Stops the whirling boomerang sound while any dialog is open and the boomerang is
        // visible.
        if ((DialogsController.Instance.OpenedDialogs > 0) && boomerang.gameObject.activeInHierarchy)
        {
            SoundEffectsController.Instance.StopEffect(soundEffectsTypes.helper_boomerang);
        }
    }
}

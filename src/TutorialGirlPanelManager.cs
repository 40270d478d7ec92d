/*
 * Tutorial character panel. It places itself on screen through the dialogs controller, shrinks its
 * text in phone mode and shows localized text by key. While the mouse hint is on, it swaps the
 * hint sprite between tap-on and tap-off images every 0.7 s.
 */
using UnityEngine;

public class TutorialGirlPanelManager : MonoBehaviour
{
    public UILocalize description;
    public UISprite mouseSprite;
    public string mode;

    private bool needMouse;
    private bool currentStatus;
    private float mouseLastTimeSwitch;
    private float mouseDeltaTimeSwitch = 0.7f;
    
    // Use this for initialization
    private void Start()
    {
        DialogsController.Instance.InitDialogToScreen(this.gameObject);

        if (mode == "phone") {
            // The text scale drops to 70% on each Start in phone mode.
            description.transform.localScale = description.transform.localScale * 0.7f;
        }
    }

    public void SetText(string key)
    {
        this.description.key = key;
        this.description.Localize();
    }

    public void SetMouse(bool status)
    {
        if (status)
        {
            needMouse = true;
            // Turning the hint on shows the sprite at once. Update swaps images whenever more than
            // 0.7 s have passed since the last swap, which can already happen on the next frame.
            mouseSprite.enabled = true;
        }
        else
        {
            needMouse = false;
            mouseSprite.enabled = false;
        }
    }

    private void Update()
    {
        if (needMouse && (mouseLastTimeSwitch + mouseDeltaTimeSwitch < Time.time)) {
            mouseSprite.enabled = true;
            this.mouseLastTimeSwitch = Time.time;
            // currentStatus records which image is showing. Starting from false, the first swap
            // shows tap_anim_on.
            if (currentStatus) {
                currentStatus = false;
                mouseSprite.spriteName = "tap_anim_off";
                mouseSprite.MakePixelPerfect();
            }
            else {
                currentStatus = true;
                mouseSprite.spriteName = "tap_anim_on";
                mouseSprite.MakePixelPerfect();
            }
        }
    }
}

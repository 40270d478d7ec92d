/*
 * Forwards a clicked field id from the tutorial 11 colliders to the tutorial panel's
 * Tutorial11FieldAction.
 */
using UnityEngine;

public class Tutorial11Manager : MonoBehaviour
{
    public TutorialPanelManager tutorialManager;

    public void FieldClicked(int field)
    {
        this.tutorialManager.Tutorial11FieldAction(field);
    }
}

/*
 * Forwards a clicked field id from the tutorial 41 colliders to the tutorial panel's
 * Tutorial41FieldAction.
 */
using UnityEngine;

public class Tutorial41Manager : MonoBehaviour
{
    public TutorialPanelManager tutorialManager;

    public void FieldClicked(int field)
    {
		this.tutorialManager.Tutorial41FieldAction(field);
    }
}

/*
 * In-game tutorial box that reports its target field and action step to the tutorial panel as a
 * "box" click.
 */
using UnityEngine;

public class TutorialIngameBoxesManager : MonoBehaviour
{
    public TutorialPanelManager panelManager;
	
	[HideInInspector]
	public int targetField;
	[HideInInspector]
	public string actionStep;

    void OnClick ()
    {
        this.panelManager.BoxClicked(this.targetField, this.actionStep, "box");
    }
}

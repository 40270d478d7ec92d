/*
 * Clickable tutorial box that reports its targetField and actionStep to the pre-level tutorial
 * panel as a "box" click. It can also turn its two box renderers on and off together.
 */
using UnityEngine;

public class TutorialBoxesManager : MonoBehaviour
{
	public PreLevelTutorialPanelManager panelManager;
	public Renderer box1;
	public Renderer box2;
	
	[HideInInspector]
	public int targetField;
	[HideInInspector]
	public string actionStep;
	
    void OnClick()
    {
        this.panelManager.BoxClicked(this.targetField, this.actionStep, "box");
    }
	
	public void EnableBoxRenderers()
    {
        this.box1.enabled = true;
        this.box2.enabled = true;
    }
	
	public void DisableBoxRenderers()
    {
        this.box1.enabled = false;
        this.box2.enabled = false;
    }
}

/*
 * Clickable circle that reports its target field, action step and target type to the tutorial
 * panel. Unlike the box targets, its type is not fixed to "box".
 */
using UnityEngine;

public class TutorialCircleManager : MonoBehaviour {

	public TutorialPanelManager panelManager;
	
	[HideInInspector]
	public int targetField;
	[HideInInspector]
	public string actionStep;
	[HideInInspector]
	public string targetType;
	
	public void OnClick () {
		this.panelManager.BoxClicked(this.targetField, this.actionStep, this.targetType);
	}
}

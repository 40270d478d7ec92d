/*
 * Passes actionName to the assigned dialog's DoAction on click.
 */
using UnityEngine;

public class DialogActionButtonManager : MonoBehaviour
{			
	public DialogsParent dialog;
	public string actionName;
	
	void OnClick()
	{
		dialog.DoAction(actionName);			
	}
}

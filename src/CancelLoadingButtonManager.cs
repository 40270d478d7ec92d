/*
 * Clears the loader's additionalInfo text and hides the loading overlay through DialogsController.
 */
using UnityEngine;

public class CancelLoadingButtonManager : MonoBehaviour 
{
	public LoaderManager lm;
	
	void OnClick()
	{
		lm.additionalInfo = string.Empty;
		DialogsController.Instance.HideLoading();
	}
}

/*
 * Closes its dialog immediately and opens the select-friends dialog with forGift set to giftId.
 * giftId is hidden from the inspector, so code must assign it before a click.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChooseGiftButtonManager : MonoBehaviour
{
	public GameObject dialog;
	
	
	[HideInInspector]
	public string giftId;
	
	void OnClick()
	{
		Debug.Log("[ChooseGiftButtonManager] [OnClick]");
		
		DialogsController.Instance.CloseImmediately(dialog);
		
		SelectFriendsDialog sDialog = DialogsController.Instance.GetSelectFriendsDialog();
		sDialog.forGift = giftId;
		DialogsController.Instance.Show(sDialog.gameObject, false);
	}
}

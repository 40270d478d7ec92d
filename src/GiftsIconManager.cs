/*
 * Shows a gift count badge on an icon and keeps it current. Start registers this component as
 * GameController's giftsIcon, then a coroutine waits three frames, places the label and reads the
 * count from GiftsController's gift list. Update re-reads that list every 5 seconds and, every 50
 * seconds, asks FacebookController for gifts when the user has a Facebook ID. A click opens the
 * gifts dialog on tab 1 for Facebook users and the Facebook login dialog for everyone else.
 */
using UnityEngine;
using System.Collections;

public class GiftsIconManager : MonoBehaviour 
{
	public UILabel num;
	
	private float lastCounterUpdate;
	private float lastGiftsUpdate;
	/// <summary>
	/// Seconds between re-reads of GiftsController's list, which cost no network call.
	/// </summary>
	private float counterUpdateDelta = 5f;
	/// <summary>
	/// Seconds between calls to FacebookController.GetActualGifts.
	/// </summary>
	private float giftsUpdateDelta = 50f;
	
	public void SetCount(int count)
	{
		// Zero or negative counts hide the label instead of showing "0".
		if(count < 1)
		{
			NGUITools.SetActive(num.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(num.gameObject, true);
			num.text = count.ToString();
		}
	}
	
	private void Start () 
	{
		GameController.Instance.giftsIcon = this;
		StartCoroutine(InitDelay());
		
		lastCounterUpdate = Time.time;
		lastGiftsUpdate = Time.time;
	}
	
	private IEnumerator InitDelay()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// The offset is scaled by dialogsMulty and z is then reset to -1, so depth does not scale;
		// with a multiplier of 2 the label lands at (32, -26, -1).
		var offsetDown = new Vector3(16, -13, -1) * GameController.Instance.dialogsMulty;
		offsetDown.z = -1;
		this.num.transform.localPosition = offsetDown;
		
		InitCounter();
	}
	
	private void InitCounter()
	{
		// A gift list that is still null counts as zero, which hides the badge.
		if(GiftsController.Instance.gifts != null)
		{
			SetCount(GiftsController.Instance.gifts.Count);
		}
		else
		{
			SetCount(0);
		}
	}
	
	private void OnClick()
	{
		Debug.Log("UserController.Instance.isFB = " + UserController.Instance.isFB);
		
		if(UserController.Instance.isFB)
		{
			GiftsDialog dialog = DialogsController.Instance.GetGiftsDialog();
			dialog.tabMode = 1;
			DialogsController.Instance.Show(dialog.gameObject, false);
		}
		else
		{
			FBloginDialog dialog = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
			DialogsController.Instance.Show(dialog.gameObject, false);
		}
	}
	
	void Update()
	{
		// Fires once more than counterUpdateDelta seconds have passed; with a last update at 10 it
		// first fires at any time past 15.
		if(Time.time - counterUpdateDelta > lastCounterUpdate)
		{
			lastCounterUpdate = Time.time;
			InitCounter();
		}
		
		if(Time.time - giftsUpdateDelta > lastGiftsUpdate)
		{
			lastGiftsUpdate = Time.time;
			if(!string.IsNullOrEmpty(UserController.Instance.fbID))
			{
				FacebookController.Instance.GetActualGifts();
			}
		}
	}
}

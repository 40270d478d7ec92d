/*
 * Buys the extra_moves booster with cash. A click deducts the cash price locally, hooks
 * BuyMovesSuccess to ServerController.OnBusterBought, requests the purchase, and shows a loading
 * icon with the collider off. When the event fires, the level is unpaused, moves are added and the
 * prompt dialog closes. With too little cash it opens the buy-extra dialog with buyType "cash"
 * instead. Init restores the idle look, and Reset drops a pending subscription.
 */
using UnityEngine;

public class BuyMovesPromptButton : MonoBehaviour 
{
	public GameObject 	dialog;
	public GameObject 	title;
	public UILabel 		price;
	public GameObject 	cashIcon;
	public GameObject 	loadingIcon;
	
	/// <summary>
	/// Keeps the exact delegate instance so the same one can later be removed from the event.
	/// </summary>
	EventHandler		callback;
	
	Boosters 			boosterName = Boosters.extra_moves;
	
	public void Init()
	{
		NGUITools.SetActive(loadingIcon, false);
		NGUITools.SetActive(title, true);
		NGUITools.SetActive(price.gameObject, true);
		price.text 		= GameController.Instance.boosters[boosterName.ToString()].cashPrice.ToString();
    	NGUITools.SetActive(cashIcon, true);
    	gameObject.GetComponent<BoxCollider>().enabled = true;
	}
	
	public void Reset()
	{
		if (callback != null)
		{
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
	}
	
	void OnClick()
	{
		Debug.Log("[buyMovesPromptButton] [OnClick] DialogsController.Instance.OpenedDialogs = " + DialogsController.Instance.OpenedDialogs);
		if (DialogsController.Instance.OpenedDialogs > 0) {return;}
		
		if (GameController.Instance.boosters[boosterName.ToString()].cashPrice <= 
			UserController.Instance.Cash)
		{
			// Cash is taken before the server answers.
			UserController.Instance.Cash -= GameController.Instance.boosters[boosterName.ToString()].cashPrice;
			callback = new EventHandler(BuyMovesSuccess);
			ServerController.Instance.OnBusterBought += callback;
			ServerController.Instance.BuyBooster(boosterName.ToString());
			
			NGUITools.SetActive(loadingIcon, true);
			NGUITools.SetActive(title, false);
			NGUITools.SetActive(price.gameObject, false);
			NGUITools.SetActive(cashIcon, false);
			// The collider stays off until Init runs, so a second purchase cannot start while one
			// is pending.
			gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		else
		{
			BuyExtraDialog bDialog = DialogsController.Instance.GetBuyExtraDialog();
			bDialog.buyType = "cash";
			DialogsController.Instance.Show(bDialog.gameObject, false);
		}
	}
	
	public void BuyMovesSuccess()
	{
		GameLevelController.Instance.paused 	= false;
		GameLevelController.Instance.movesLeft	+= Config.extra_moves + 1;
		GameLevelController.Instance.movesCounter.MinusMove();
		
		// Unsubscribing here keeps a later OnBusterBought from running this handler again.
		if (callback	!= null)
		{
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
		
		DialogsController.Instance.CloseImmediately(dialog);
	}
	
}

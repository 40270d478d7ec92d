/*
 * In-game offer for extra moves. On Start it shows the number of moves from Config and the cash
 * price of the extra-moves booster, scales itself to the screen once and plays a short shake. A
 * click opens the buy-booster dialog for that booster; Init brings back the price, cash icon and
 * collider and hides the loading icon.
 */
using System.Collections;
using UnityEngine;

public class MovesPromptManager : MonoBehaviour {
	
	public UILabel count;
	public UILabel price;
	
	public GameObject cashIcon;
	public GameObject loadingIcon;
	
	private float lastTimeAnimation;
	
	private EventHandler callback;
	private Boosters boosterName = Boosters.extra_moves_ingame;
	
	private float animationTimeOut = 3f;
	private bool sizeInited = false;

	public void Init() {
		NGUITools.SetActive(loadingIcon, false);
		NGUITools.SetActive(price.gameObject, true);
		NGUITools.SetActive(cashIcon, true);
		
		gameObject.GetComponent<BoxCollider>().enabled = true;
	}
	
	void Start () {
		count.text = "+" + Config.extra_moves.ToString();
		price.text = GameController.Instance.boosters[boosterName.ToString()].cashPrice.ToString();
		
		lastTimeAnimation = Time.time;
		
		if (!sizeInited) {
			sizeInited = true;
			DialogsController.Instance.InitDialogToScreen(gameObject);
		}
		
		Shake();
	}
	
	void Shake () {
		Hashtable args = new Hashtable();
		// The shake strength is 20% of the current scale, over half a second.
		args.Add("amount", transform.localScale * 0.2f);
		args.Add("islocal", true);
		args.Add("time", 0.5f);
	
		iTween.ShakeScale(gameObject, args);
	}
	
	void OnClick () {
		BuyBoosterDialog extraDialog = DialogsController.Instance.GetDialog("BuyBoosterDialog") as BuyBoosterDialog;
		extraDialog.boosterName = boosterName;
		extraDialog.boosterIconManager = null;
		DialogsController.Instance.Show(extraDialog.gameObject, false);
		return;
	}
}

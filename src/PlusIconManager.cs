/*
 * Plus icon that opens a purchase dialog for its type: "lives" uses the buy-lives dialog and any
 * other type the general buy-extra dialog, with the type passed on in both cases.
 */
using UnityEngine;

public class PlusIconManager : MonoBehaviour {
	
	public string type;
	
	void OnClick() {
		if (type == "lives") {
			BuyExtraDialog extraDialog = DialogsController.Instance.GetBuyExtraLivesDialog();
			extraDialog.buyType = type;
			DialogsController.Instance.Show(extraDialog.gameObject, false);
			return;
		} else {
			BuyExtraDialog extraDialog = DialogsController.Instance.GetBuyExtraDialog();
			extraDialog.buyType = type;
			DialogsController.Instance.Show(extraDialog.gameObject, false);
			return;
		}
	}
}

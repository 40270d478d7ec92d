/*
 * Tells the player there are not enough coins. While dialogClickAllowed is true, "buy" closes this
 * dialog and opens the shared BuyExtraDialog set to the coins type, and "cancel" just closes it.
 * Other values log a warning.
 */
using UnityEngine;

public class NeedCoinsDialog : DialogsParent
{
	
	public override void DialogOpened()
	{
		base.DialogOpened();
	}

	
	public override void DoAction(string actionType = "")
    {
        if(!dialogClickAllowed)
		{
			Debug.Log("[Dialog] click NOT allowed"); return;
		}
        if (actionType == "buy")
        {
            DialogsController.Instance.Close(gameObject);

            // Calling BuyExtraDialog
            BuyExtraDialog dialog = DialogsController.Instance.GetBuyExtraDialog();
            dialog.buyType = "coins";
            DialogsController.Instance.Show(dialog.gameObject, true);
        }
        else if (actionType == "cancel")
        {
            DialogsController.Instance.Close(gameObject);
        }
        else
        {
            Debug.LogWarning("[NeedCoinsDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);
        }
    }
}

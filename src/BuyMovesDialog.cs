/*
 * Offers extra moves during a level and pauses the level while open. A purchase uses a free
 * addmoves booster when the player holds one and the gift is unused this level. Otherwise it
 * charges the extra_moves booster's cash price and waits for the server's OnBusterBought event,
 * and with too little cash it opens BuyExtraDialog for cash. The callback field links these steps:
 * it is set when a cash purchase is sent and cleared on success or reset. The finish action ends
 * the level instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyMovesDialog : DialogsParent
{
    public BoxCollider movesButtonCollider;
    public GameObject movesButtonTitle;
    public UILabel price;
    public UISprite cashIcon;
    public GameObject movesIcon;
    public UISprite loadingIcon;
    public UILocalize description;

    /// <summary>
    /// Non-null while a cash purchase has been sent and its OnBusterBought reply is still awaited.
    /// </summary>
    private EventHandler callback;
    private string boosterName = "extra_moves";

    /// <summary>
    /// Restores the button parts and collider that ShowLoadingIcon may have hidden or disabled,
    /// then shows either the gift icon without a price or the cash icon with the price.
    /// </summary>
    public override void InitDialog()
    {
        base.InitDialog();

        this.loadingIcon.enabled = false;
        NGUITools.SetActive(movesButtonTitle, true);
        NGUITools.SetActive(price.gameObject, true);
        price.text = GameController.Instance.boosters[boosterName].cashPrice.ToString();
        NGUITools.SetActive(cashIcon.gameObject, true);
        NGUITools.SetActive(movesIcon, true);
        movesButtonCollider.enabled = true;

        if(GameController.Instance.boosters["addmoves"].userCount > 0 && !GameLevelController.Instance.addMovesGiftUsed)
        {
            cashIcon.spriteName = "gift_icon";
            cashIcon.MakePixelPerfect();
            NGUITools.SetActive(price.gameObject, false);
        }
        else
        {
            cashIcon.spriteName = "icon_cash_background";
            cashIcon.MakePixelPerfect();
            NGUITools.SetActive(price.gameObject, true);
        }

        description.values = new string[]{Config.extra_moves.ToString()};
        description.Localize();
    }

    public override void DialogOpened()
    {
        base.DialogOpened();
        GameLevelController.Instance.PauseByDialog(this, true);
    }

    public override void DoAction(string actionType = "")
    {
        if(!dialogClickAllowed)
        {
            Debug.Log("[Dialog] click NOT allowed");
            return;
        }

        // A purchase blocks clicks for 0.5 s through AllowClick, except where PurchaseMoves
        // re-enables them at once.
        if(actionType == "purchase")
        {
            dialogClickAllowed = false;
            PurchaseMoves();
            StartCoroutine(AllowClick());
        }
        else if(actionType == "finish")
        {
            // paused is set after this dialog's pause is released, so the level stays paused while
            // FinishLevel(true) runs.
            GameLevelController.Instance.PauseByDialog(this, false);
            DialogsController.Instance.CloseImmediately(gameObject);
            GameLevelController.Instance.paused = true;
            GameLevelController.Instance.FinishLevel(true);
        }
        else
        {
            Debug.LogWarning("[BuyMovesDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);
        }
    }

    private IEnumerator AllowClick()
    {
        yield return new WaitForSeconds(0.5f);
        dialogClickAllowed = true;
    }

    private void PurchaseMoves()
    {
        if(GameController.Instance.boosters["addmoves"].userCount > 0 && !GameLevelController.Instance.addMovesGiftUsed)
        {
            GameLevelController.Instance.PauseByDialog(this, false);
            GameLevelController.Instance.addMovesGiftUsed = true;
            ServerController.Instance.UseBooster("addmoves");
            GameController.Instance.boosters["addmoves"].userCount--;
            BuyMovesSuccess();
        }
        else
        {
            // A pending callback lets a repeat press through even when cash is now below the
            // price, since the price was already taken.
            if(callback != null || GameController.Instance.boosters[boosterName].cashPrice <= UserController.Instance.Cash)
            {
                GameLevelController.Instance.PauseByDialog(this, false);
                // Cash is taken locally before the server confirms; BuyMovesSuccess runs on
                // OnBusterBought. A press while that reply is still awaited (the button is back
                // after the timeout) only waits for it again.
                if(callback == null)
                {
                    UserController.Instance.Cash -= GameController.Instance.boosters[boosterName].cashPrice;

                    callback = new EventHandler(BuyMovesSuccess);
                    ServerController.Instance.OnBusterBought += callback;
                    ServerController.Instance.BuyBooster(boosterName);
                }

                // The button is disabled, and ShowLoadingIcon swaps in the spinner after 2 s.
                StartCoroutine(ShowLoadingIcon());
                movesButtonCollider.enabled = false;
            }
            else
            {
                // Not enough cash: clicks are allowed again at once and a BuyExtraDialog set to
                // cash is shown; buyType is set before Show because its InitDialog picks the setup
                // from it.
                dialogClickAllowed = true;
                GameLevelController.Instance.PauseByDialog(this, false);
                BuyExtraDialog buyExtraDialog = DialogsController.Instance.GetBuyExtraDialog();
                buyExtraDialog.buyType = "cash";
                DialogsController.Instance.Show(buyExtraDialog.gameObject, true);
            }
        }
    }

    /// <summary>
    /// Called directly for the gift and through OnBusterBought for cash. With extra_moves at 5,
    /// movesLeft first rises by 6 before movesCounter.MinusMove is called. The handler is then
    /// removed so later OnBusterBought events do not add moves again.
    /// </summary>
    public void BuyMovesSuccess()
    {
        GameLevelController.Instance.PauseByDialog(this, false);
        GameLevelController.Instance.paused = false;

        GameLevelController.Instance.movesLeft += Config.extra_moves + 1;
        GameLevelController.Instance.movesCounter.MinusMove();

        if(callback != null)
        {
            ServerController.Instance.OnBusterBought -= callback;
            callback = null;
        }

        DialogsController.Instance.CloseImmediately(gameObject);
    }

    /// <summary>
    /// After 2 s, if the dialog is still active, the button contents give way to a spinner; after
    /// 20 s more the button is restored and, unless a ConnectionProblemDialog is open, a timeout
    /// message is shown. The callback stays subscribed, so a late reply still adds moves.
    /// </summary>
    private IEnumerator ShowLoadingIcon()
    {
        yield return new WaitForSeconds(2);

        if(gameObject.activeInHierarchy)
        {
            NGUITools.SetActive(movesButtonTitle, false);
            NGUITools.SetActive(price.gameObject, false);
            NGUITools.SetActive(cashIcon.gameObject, false);
            NGUITools.SetActive(movesIcon, false);
            this.loadingIcon.enabled = true;

            yield return new WaitForSeconds(20);

            if(gameObject.activeInHierarchy)
            {
                NGUITools.SetActive(movesButtonTitle, true);
                NGUITools.SetActive(price.gameObject, true);
                NGUITools.SetActive(cashIcon.gameObject, true);
                NGUITools.SetActive(movesIcon, true);
                this.loadingIcon.enabled = false;
                movesButtonCollider.enabled = true;

                if(!DialogsController.Instance.IsDialogOpened("ConnectionProblemDialog(Clone)"))
                {
                    Debug.LogError("[BuyBoosterDialog] [ShowLoadingIcon] buy booster timeout...");
                    SimpleMessageDialog simpleMessage = DialogsController.Instance.GetSimpleMessageDialog();
                    simpleMessage.title = "Dialogs.System.TitleConnectionProblem";
                    simpleMessage.message = "Dialogs.Payment.MessageFromStore";
                    simpleMessage.messageDetails = "Time-out!";
                    DialogsController.Instance.Show(simpleMessage.gameObject, true);
                }
            }
        }
    }

    /// <summary>
    /// Unsubscribes any pending purchase so a reply that arrives after the dialog closes no longer
    /// runs BuyMovesSuccess.
    /// </summary>
    protected override void ResetDialog()
    {
        if(callback != null)
        {
            ServerController.Instance.OnBusterBought -= callback;
            callback = null;
        }
    }
}

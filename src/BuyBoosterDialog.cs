/*
 * Dialog shown during a level to buy a booster with in-game cash. It keeps the level paused while
 * it is open. With enough cash it deducts the price, subscribes BuySuccess to the server's
 * purchase event, sends the request and starts a timeout coroutine. Without enough cash it hands
 * the booster details to BuyExtraDialog and closes itself. BuySuccess and ResetDialog both detach
 * the stored handler, so a dialog that closes by either route leaves no subscription behind.
 */
using UnityEngine;

public class BuyBoosterDialog : DialogsParent
{
    public UISprite boosterSprite;
    public UILabel priceText;
    public UILabel buyTitle;
    public UISprite loadingIcon;

    [HideInInspector]
    public Boosters boosterName;
    [HideInInspector]
    public BoosterIngameIconManager boosterIconManager;

    /// <summary>
    /// Holds the subscribed delegate so that the same instance can be removed later; the null check
    /// afterwards makes the removal happen at most once.
    /// </summary>
    private EventHandler callback;

    public override void InitDialog()
    {
        base.InitDialog();

        // The sprite name is built from the enum name, except the in-level extra-moves booster,
        // which uses its own icon.
        boosterSprite.spriteName = "icon_" + boosterName.ToString();
        if (boosterName == Boosters.extra_moves_ingame)
            boosterSprite.spriteName = "icon_addmoves";

        boosterSprite.MakePixelPerfect();

        // The price is looked up by the enum's name string, so the boosters table must contain a
        // key for every value shown here.
        priceText.text = GameController.Instance.boosters[boosterName.ToString()].cashPrice.ToString();
        this.buyTitle.enabled = true;
        this.loadingIcon.enabled = false;
        GameLevelController.Instance.paused = true;
    }

    public override void DialogOpened()
    {
        base.DialogOpened();
        GameLevelController.Instance.PauseByDialog(this, true);
    }

    public override void DoAction(string actionType = "")
    {
        // Clicks are turned off once a purchase has been sent, so repeated taps cannot charge
        // twice.
        if (!this.dialogClickAllowed) return;

        if (actionType == "purchase")
        {
            PurchaseBooster();
        }
        else if (actionType == "cancel")
        {
            GameLevelController.Instance.PauseByDialog(this, false);
            ResumeLevel();
        }
        else
        {
            Debug.LogWarning("[BuyBoosterDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);
        }
    }

    private void ResumeLevel()
    {
        GameLevelController.Instance.PauseByDialog(this, false);
        DialogsController.Instance.Close(gameObject);
    }

    private void PurchaseBooster()
    {
        // Have enough cash
        if (GameController.Instance.boosters[this.boosterName.ToString()].cashPrice <= UserController.Instance.Cash)
        {
            GameLevelController.Instance.PauseByDialog(this, false);

            // Cash is taken locally before the server replies; the dialog then waits for
            // OnBusterBought to call BuySuccess.
            UserController.Instance.Cash -= GameController.Instance.boosters[this.boosterName.ToString()].cashPrice;
            callback = new EventHandler(BuySuccess);
            ServerController.Instance.OnBusterBought += callback;
            ServerController.Instance.BuyBooster(this.boosterName.ToString());
            this.dialogClickAllowed = false;

            StartCoroutine(ShowLoadingIcon());

            return;
        }

        // No available cash, show popup to purchase it
        GameLevelController.Instance.PauseByDialog(this, false);
        // The cast result is used without a null check, so GetDialog must return a BuyExtraDialog
        // under this name.
        BuyExtraDialog buyExtraDialog = DialogsController.Instance.GetDialog("BuyExtraDialog") as BuyExtraDialog;
        buyExtraDialog.buyType = "cash";
        buyExtraDialog.boosterName = this.boosterName;
        buyExtraDialog.boosterIconManager = this.boosterIconManager;
        DialogsController.Instance.Show(buyExtraDialog.gameObject, true);
        DialogsController.Instance.Close(gameObject);
        return;
    }

    public void BuySuccess()
    {
        GameLevelController.Instance.PauseByDialog(this, false);

        if (callback != null)
        {
            ServerController.Instance.OnBusterBought -= callback;
            callback = null;
        }

        GameLevelController.Instance.paused = false;
        // When an icon manager is set, that booster's own action runs; without one, only the
        // extra-moves booster has an effect here.
        if (this.boosterIconManager != null)
            this.boosterIconManager.DoAction();
        else if (this.boosterName == Boosters.extra_moves_ingame)
        {
            GameLevelController.Instance.movesLeft += Config.extra_moves + 1;
            GameLevelController.Instance.movesCounter.MinusMove();
        }
        DialogsController.Instance.Close(gameObject);
    }

    /// <summary>
    /// After 2 seconds with no reply, the title gives way to a spinner; after 20 more seconds (22
    /// in all) the dialog closes and a connection-problem message appears, unless one is already
    /// open. The activeInHierarchy checks stop these steps once the dialog has already been closed,
    /// for example by BuySuccess.
    /// </summary>
    private System.Collections.IEnumerator ShowLoadingIcon()
    {
        yield return new WaitForSeconds(2);

        if (gameObject.activeInHierarchy)
        {
            this.buyTitle.enabled = false;
            this.loadingIcon.enabled = true;

            yield return new WaitForSeconds(20);

            if (gameObject.activeInHierarchy)
            {
                DialogsController.Instance.Close(gameObject);

                if (!DialogsController.Instance.IsDialogOpened("ConnectionProblemDialog(Clone)"))
                {
                    Debug.LogError("[BuyBoosterDialog] [ShowLoadingIcon] buy booster timeout...");
                    SimpleMessageDialog connectionProblemDialog = DialogsController.Instance.GetSimpleMessageDialog();
                    connectionProblemDialog.title = "Dialogs.System.TitleConnectionProblem";
                    connectionProblemDialog.message = "Dialogs.Payment.MessageFromStore";
                    connectionProblemDialog.messageDetails = "Time-out!";
                    DialogsController.Instance.Show(connectionProblemDialog.gameObject, true);
                }
            }
        }
    }

    /// <summary>
    /// Runs cleanup so that a dialog closed before the server replies neither leaves the level
    /// paused nor keeps the event subscription.
    /// </summary>
    protected override void ResetDialog()
    {
        GameLevelController.Instance.PauseByDialog(this, false);
        GameLevelController.Instance.paused = false;

        if (callback != null)
        {
            ServerController.Instance.OnBusterBought -= callback;
            callback = null;
        }
    }
}

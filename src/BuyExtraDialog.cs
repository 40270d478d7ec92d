/*
 * Shows a purchase popup for coins, cash or lives, picked by the buyType string set before
 * InitDialog. InitDialog fills extraBoxes from the matching dictionary on GameController, placing
 * each Extra by its id, and localizes the title. Buy turns the highest checked checkbox into a
 * product number kept in buyId, looks up its store SKU and starts the store purchase. It then
 * closes the popup and shows a loader. In the level scene the popup pauses the level while open
 * and, on Buy, hands the chosen booster to GameLevelController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyExtraDialog : DialogsParent
{
    public UILocalize title;
    public UILocalize description;
    public BuyExtraButtonManager button;
    public string buyType; //"coins" || "cash" || lives
    public UICheckbox[] checkBoxes;
    public ExtraBoxManager[] extraBoxes;
    /// <summary>
    /// Set by the opener and cleared in ResetDialog; Buy copies it to GameLevelController in the
    /// level scene.
    /// </summary>
    [HideInInspector]
    public Boosters boosterName;
    [HideInInspector]
    public BoosterIngameIconManager boosterIconManager;

    /// <summary>
    /// Product number chosen by Buy, e.g. 16 for cash16; GetProductSKU and SuccessPurchaseCallback
    /// build the dictionary key from it.
    /// </summary>
    private int buyId;
    /// <summary>
    /// True once Buy is pressed; ResetDialog uses it to decide whether closing a lives popup loads
    /// the PromoNoLives scene.
    /// </summary>
    private bool isBuyer = false;

    private EventHandler OnPurchaseSuccessful;

    /// <summary>
    /// Runs one setup per buyType; an unknown buyType leaves the boxes untouched and localizes
    /// whatever key the title already has.
    /// </summary>
    public override void InitDialog()
    {
        base.InitDialog();
		
		// Cleared each time the popup is set up, so a purchase from an earlier showing does not
		// suppress PromoNoLives.
		isBuyer = false;
		
        if(buyType == "coins")
            InitCoins();

        if(buyType == "cash")
            InitCash();

        if(buyType == "lives")
            InitLives();

        // Localized last because each Init method sets title.key first.
        title.Localize();
    }

    public override void DialogOpened()
    {
        base.DialogOpened();

        if(GameController.Instance.sceneName == "level")
            StartCoroutine(this.PauseInMoment());
    }

    /// <summary>
    /// Only ever started with the default status, so it always pauses.
    /// </summary>
    private IEnumerator PauseInMoment(bool status = true)
    {
        yield return new WaitForEndOfFrame();//чтобы не сработало два OnPressBackKey в level сцене

        GameLevelController.Instance.PauseByDialog(this, status);
    }

    /// <summary>
    /// In the level scene, closing re-pauses the level while another dialog is still open.
    /// Elsewhere, a lives popup closed without pressing Buy while dialogs remain open loads
    /// PromoNoLives. boosterName is then cleared so the next showing starts without a booster.
    /// </summary>
    protected override void ResetDialog()
    {
        if(GameController.Instance.sceneName == "level")
        {
            if(DialogsController.Instance.OpenedDialogs > 0) //если открыт второй диалог из попапа покупки...
                GameLevelController.Instance.PauseByDialog(this, true);
        }
        else if(buyType == "lives" && !isBuyer && DialogsController.Instance.OpenedDialogs > 0)
        {
            Application.LoadLevel("PromoNoLives");
        }

        boosterName = Boosters.none;
    }

    /// <summary>
    /// Coin packs with ids 2 to 14 go to box id - 2, e.g. id 5 lands in box 3; coins15 then goes
    /// into box 4.
    /// </summary>
    private void InitCoins()
    {
        title.key = "Dialogs.BuyExtra.TitleCoins";

        if(GameController.Instance.extraCoins == null)
        {
            Debug.LogError("[BuyExtraDialog] [InitCash] Error. Coins not inited!");
            return;
        }

        foreach(KeyValuePair<string, Extra> entry in GameController.Instance.extraCoins)
        {
            // Ids below 2 or above 14, such as 15, are skipped here.
            if(entry.Value.id - 2 < 0 || entry.Value.id > 14)
                continue;

            int boxIndex = entry.Value.id - 2;
            // An in-range id beyond the array stops the whole setup, including the coins15 step
            // below.
            if(boxIndex >= extraBoxes.Length)
            {
                Debug.LogError("[BuyExtraDialog] [InitCash] Error. Incorrect ID value. ID = [" + boxIndex + "] || this.extraBoxes.Length = " + extraBoxes.Length);
                return;
            }

            extraBoxes[boxIndex].type = buyType;
            extraBoxes[boxIndex].Extra = entry.Value;
            extraBoxes[boxIndex].dialog = this;
        }

        if(!GameController.Instance.extraCoins.ContainsKey("coins15"))
        {
            Debug.LogError("[BuyExtraDialog] [InitCash] Error. GameController.Instance.extraCoins does not contain [coins15] key");
            return;
        }

        // Written after the loop, so coins15 replaces whatever an id-6 pack put in box 4.
        extraBoxes[4].type = buyType;
        extraBoxes[4].Extra = GameController.Instance.extraCoins["coins15"];
        extraBoxes[4].dialog = this;
    }

    /// <summary>
    /// Same scheme as InitCoins with offset 7: cash ids 7 to 14 go to box id - 7, e.g. id 9 lands
    /// in box 2, and cash16 takes box 4 afterwards.
    /// </summary>
    private void InitCash()
    {
        title.key = "Dialogs.BuyExtra.TitleCash";

        if(GameController.Instance.extraCash == null)
        {
            Debug.LogError("[BuyExtraDialog] [InitCash] Error. Cash not inited!");
            return;
        }

        foreach(KeyValuePair<string, Extra> entry in GameController.Instance.extraCash)
        {
            if(entry.Value.id - 7 < 0 ||entry.Value.id > 14)
                continue;

            int boxIndex = entry.Value.id - 7;
            if(boxIndex >= extraBoxes.Length)
            {
                Debug.LogError("[BuyExtraDialog] [InitCash] Error. Incorrect ID value. ID = [" + boxIndex + "] || this.extraBoxes.Length = " + extraBoxes.Length);
                return;
            }

            extraBoxes[boxIndex].type = buyType;
            extraBoxes[boxIndex].Extra = entry.Value;
            extraBoxes[boxIndex].dialog = this;
        }

        if(!GameController.Instance.extraCash.ContainsKey("cash16"))
        {
            Debug.LogError("[BuyExtraDialog] [InitCash] Error. GameController.Instance.extraCash does not contain [cash16] key");
            return;
        }

        extraBoxes[4].type = buyType;
        extraBoxes[4].Extra = GameController.Instance.extraCash["cash16"];
        extraBoxes[4].dialog = this;
    }

    /// <summary>
    /// Lives packs go to box and checkbox id - 11, e.g. lives12 to index 1, so ids must start at 11
    /// and fit both arrays; extraLives is not checked for null. With unlimited lives time left
    /// every box and checkbox is hidden, the description is shown and the buy button is
    /// deactivated.
    /// </summary>
    private void InitLives()
    {
        title.key = "Dialogs.BuyExtra.TitleLives";

        foreach(KeyValuePair<string, Extra> entry in GameController.Instance.extraLives)
        {
            if(UserController.Instance.unlimTimeLeft > 0)
            {
                NGUITools.SetActive(extraBoxes[entry.Value.id - 11].gameObject, false);
                NGUITools.SetActive(checkBoxes[entry.Value.id - 11].gameObject, false);
            }
            else
            {
                NGUITools.SetActive(extraBoxes[entry.Value.id - 11].gameObject, true);
                NGUITools.SetActive(checkBoxes[entry.Value.id - 11].gameObject, true);
                
                extraBoxes[entry.Value.id - 11].type = "lives";
                extraBoxes[entry.Value.id - 11].Extra = entry.Value;
                extraBoxes[entry.Value.id - 11].dialog = this;
                
                // Checkbox i buys the product in box 3 - i (see Buy), so hiding a checkbox
                // disables the box at the opposite end: with full lives checkbox 0 and box 3 go,
                // and with maxLives of 8 or more checkbox 1 and box 2 go.
                if(entry.Value.id - 11 == 0 && UserController.Instance.maxLives == UserController.Instance.lives)
                {
                    NGUITools.SetActive(checkBoxes[entry.Value.id - 11].gameObject, false);
                    extraBoxes[3 - (entry.Value.id - 11)].Disable();
                }

                if(entry.Value.id - 11 == 1 && UserController.Instance.maxLives >= 8)
                {
                    NGUITools.SetActive(checkBoxes[entry.Value.id - 11].gameObject, false);
                    extraBoxes[3 - (entry.Value.id - 11)].Disable();
                }
            }
        }

        if(UserController.Instance.unlimTimeLeft > 0)
        {
            description.key = "Dialogs.BuyExtra.UnlimitedLivesAlready";
            NGUITools.SetActive(description.gameObject, true);
            button.Active = false;
        }
        else
        {
            button.Active = true;
            NGUITools.SetActive(description.gameObject, false);
        }
    }

    /// <summary>
    /// Ignored while dialogClickAllowed is false. isBuyer is set before the checkbox check, so even
    /// a Buy that finds no selection counts as a buyer for ResetDialog.
    /// </summary>
    public void Buy()
    {
        if(!dialogClickAllowed)
            return;

		isBuyer = true;
        if(GameController.Instance.sceneName == "level")
            GameLevelController.Instance.isBuyer = true;

        // The highest checked checkbox wins; checkedNumber is its index plus one, and 0 means none is
        // checked.
        int checkedNumber = 0;
        for(int i = 0; i < checkBoxes.Length; i++)
        {
            if(checkBoxes[i].isChecked)
                checkedNumber = i + 1;
        }

        if(checkedNumber < 1)
        {
            Debug.LogError("[BuyExtraDialog] Buy Error. Cannot find selected box.");
            return;
        }

        buyId = checkedNumber;
        // These first mappings are overwritten below for coins and cash; only the lives result, 15
        // - checkedNumber, survives.
        if(buyType == "coins")
            buyId = 6 - buyId;

        if(buyType == "cash")
            buyId = 11 - buyId;

        // For lives, checkbox 1 gives 15 - 1 = 14, i.e. lives14 in box 3, and checkbox 4 gives
        // lives11 in box 0.
        if(buyType == "lives")
            buyId = 15 - buyId;

        if(buyType == "coins")
        {
            // Coins: checkbox 1 gives coins6, checkbox 5 gives coins2; checkedNumber 0 would give 7, which
            // becomes coins15.
            buyId = 7 - checkedNumber;

            // Any result above 5 becomes 15: checkedNumber 1 gives 7 - 1 = 6, so buyId is 15;
            // checkedNumber 2 gives coins5 and checkedNumber 5 gives coins2.
            if(buyId > 5)
                buyId = 15;
        }

        if(buyType == "cash")
        {
            // Checkbox 1 gives 12 - 1 = 11, above 10, so cash16 in box 4; checkbox 2 gives cash10
            // and checkbox 5 gives cash7 in box 0.
            buyId = 12 - checkedNumber;
            
            if(buyId > 10)
                buyId = 16;
        }

        // The level is released from this dialog's pause but paused is then set directly, so it
        // stays paused while the store purchase runs; the booster and its icon are passed on to
        // the level controller.
        if(GameController.Instance.sceneName == "level")
        {
            GameLevelController.Instance.PauseByDialog(this, false);
            GameLevelController.Instance.paused = true;
            GameLevelController.Instance.boosterPurchasining = this.boosterName;
            GameLevelController.Instance.boosterPurchasiningIcon = this.boosterIconManager;
        }

        // GetProductSKU needs the final buyId, so it runs after the mapping above.
        string sku = GetProductSKU();

        Debug.Log("[BuyExtraDialog] [Buy] sku = " + sku);

        StoreController.Instance.PurchaseProduct(sku, 1);
		
        // The popup closes and a loader with empty text is shown right after the purchase request,
        // without waiting for its result.
        DialogsController.Instance.Close(gameObject);
        DialogsController.Instance.ShowLoader(string.Empty);
    }

    /// <summary>
    /// Reports the purchase to the server using buyId from the latest Buy, so Buy must have run
    /// first; in the level scene it then releases this dialog's pause.
    /// </summary>
    private void SuccessPurchaseCallback()
    {
        if(buyType == "coins")
            ServerController.Instance.BuyExtraCoins(buyId);

        if(buyType == "cash")
            ServerController.Instance.BuyExtraCash(buyId);

        if(buyType == "lives")
            ServerController.Instance.BuyExtraLives(buyId);

        if(GameController.Instance.sceneName == "level")
            GameLevelController.Instance.PauseByDialog(this, false);

        DialogsController.Instance.Close(gameObject);
    }

    /// <summary>
    /// Builds the key from buyType's prefix and buyId, e.g. "cash" and 16 give "cash16"; a missing
    /// key makes the dictionary lookup throw KeyNotFoundException, and an unknown buyType returns
    /// an empty string.
    /// </summary>
    private string GetProductSKU()
    {
        if(buyType == "coins")
            return GameController.Instance.extraCoins["coins" + buyId.ToString()].IdForStore;

        if(buyType == "cash")
            return GameController.Instance.extraCash["cash" + buyId.ToString()].IdForStore;

        if(buyType == "lives")
            return GameController.Instance.extraLives["lives" + buyId.ToString()].IdForStore;

        return string.Empty;
    }
}

/*
 * Runs a two-tab gifts dialog. The send tab fills a fixed set of slots from boosters flagged as
 * giftable, and the received tab lists incoming gifts as lines in a scrolling grid. InitDialog
 * chooses the tab from tabMode, and each tab hides the other tab's widgets. The received list is
 * rebuilt by the ShowGiftsLines coroutine only when the existing lines no longer match
 * GiftsController's gifts. Removing a line destroys it and then runs FixList to re-lay out the
 * grid and scroll bar. InitSpecialElements scales the scroll bar and the clip area by the dialog
 * scale factor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class GiftsDialog : DialogsParent
{

    public UILocalize title;
    public TabManager giftsTab;
    public TabManager receivedTab;

    //Gifts to send
    public UILocalize[] boostersTitles;
    public GameObject[] baseBoostersHolders;
    public GameObject[] boostersBackgrounds;
    public UISprite[] giftSprites;
    public ChooseGiftButtonManager[] sendGiftButtons;
    public GameObject topScrollBarButton;
    public GameObject bottomScrollBarButton;


    //Received gifts
    public GameObject scrollBar;
    public GameObject giftsListArea;
    public UIGrid grid;
    public GiftLineManager defGiftLine;
    public GameObject noGiftsDescription;
    public GameObject noGiftsAskButton;

    [HideInInspector]
    public int tabMode = 1; //1 - send gifts, 2 - received gifts
    [HideInInspector]
    public bool clickAllowed;
    [HideInInspector]
    public List<GiftLineManager> initedGifts = null;

    /// <summary>
    /// Ensures the grid cell size is scaled only once, so reopening the tab does not multiply it
    /// again.
    /// </summary>
    private bool gridInited = false;
    /// <summary>
    /// Becomes true when ShowGiftsLines finishes. It is cleared when the gifts changed, which
    /// causes a rebuild on the next visit.
    /// </summary>
    private bool giftsLinesInited = false;

    public override void InitDialog()
    {
        base.InitDialog();
        // Any tabMode other than 1 or 2 initializes neither tab.
        if (tabMode == 1)
            InitSendGifts();

        if (tabMode == 2)
            InitReceivedGifts();
    }


    public override void DoAction(string actionType = "")
    {
        // Closes this dialog immediately and opens friend selection in invite mode. Any other
        // action is ignored.
        if (actionType == "askfriends")
        {
            DialogsController.Instance.CloseImmediately(gameObject);
            SelectFriendsDialog dial = DialogsController.Instance.GetSelectFriendsDialog();
            dial.forGift = "invite";
            DialogsController.Instance.Show(dial.gameObject);
        }
    }

    public void RemoveLine(GameObject line)
    {
        StartCoroutine(RemoveLineC(line));
    }

    public IEnumerator RemoveLineC(GameObject line)
    {
        // Destroy takes effect at the end of the frame, so the wait lets the grid stop seeing the
        // line before FixList repositions it.
        Destroy(line);
        yield return new WaitForSeconds(0.2f);

        StartCoroutine(FixList());
        yield break;

    }


    private IEnumerator FixList()
    {
        // Adds a temporary copy of the template line named FixList and repositions the grid. After
        // 0.1 s it removes the copy and repositions again. It then moves the scroll value down by
        // 0.05 and back up 0.1 s later.
        GameObject newGameObject = Instantiate(defGiftLine.gameObject);
        newGameObject.transform.parent = grid.transform;
        newGameObject.name = "FixList";
        newGameObject.transform.localScale = Vector3.one;
        NGUITools.SetActive(newGameObject, true);
        grid.repositionNow = true;
        yield return new WaitForSeconds(0.1f);
        Destroy(newGameObject);
        UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();
        grid.repositionNow = true;
        bar.scrollValue -= 0.05f;
        yield return new WaitForSeconds(0.1f);
        bar.scrollValue += 0.05f;
    }



    void InitSendGifts()
    {
        if (scrollBar.activeInHierarchy)
            NGUITools.SetActive(scrollBar, false);

        if (topScrollBarButton.activeInHierarchy)
            NGUITools.SetActive(topScrollBarButton, false);

        if (bottomScrollBarButton.activeInHierarchy)
            NGUITools.SetActive(bottomScrollBarButton, false);

        if (giftsListArea.activeInHierarchy)
            NGUITools.SetActive(giftsListArea, false);

        if (noGiftsDescription.activeInHierarchy)
            NGUITools.SetActive(noGiftsDescription, false);

        if (noGiftsAskButton.activeInHierarchy)
            NGUITools.SetActive(noGiftsAskButton, false);

        // Sized to the number of slots. It is filled with giftable booster keys in the
        // dictionary's enumeration order and stops once every slot has one.
        string[] boostersCanBeGift = new string[boostersTitles.Length];
        int count = 0;
        foreach (KeyValuePair<string, Booster> valPair in GameController.Instance.boosters)
        {
            if (valPair.Value.canBeGift)
            {
                boostersCanBeGift[count] = valPair.Key;
                count++;
                if (count >= boostersCanBeGift.Length)
                    break;
            }
               
        }

        // Expects the five slot arrays to be at least as long as boostersTitles. Every slot is
        // made visible, but a slot with no giftable booster keeps its previous title, sprite and
        // giftId. For example, with three slots and two giftable boosters, slot 2 keeps whatever
        // it showed before.
        for (int i = 0; i < boostersTitles.Length; i++)
        {
            if (!boostersTitles[i].gameObject.activeInHierarchy)
                NGUITools.SetActive(boostersTitles[i].gameObject, true);

            if (!baseBoostersHolders[i].activeInHierarchy)
                NGUITools.SetActive(baseBoostersHolders[i], true);

            if (!boostersBackgrounds[i].activeInHierarchy)
                NGUITools.SetActive(boostersBackgrounds[i], true);

            if (!giftSprites[i].gameObject.activeInHierarchy)
                NGUITools.SetActive(giftSprites[i].gameObject, true);

            if (!sendGiftButtons[i].gameObject.activeInHierarchy)
                NGUITools.SetActive(sendGiftButtons[i].gameObject, true);

            if (!string.IsNullOrEmpty(boostersCanBeGift[i]))
            {
                // The localization key uses the booster's name field, while the button and sprite
                // use the dictionary key.
                boostersTitles[i].key = "Dialog.Gifts." + GameController.Instance.boosters[boostersCanBeGift[i]].name;
                sendGiftButtons[i].giftId = boostersCanBeGift[i];

                // Keys containing "extra" are used as the sprite name directly. Any other key gets
                // an "icon_" prefix, so a key "bomb" becomes "icon_bomb".
                if(boostersCanBeGift[i].Contains("extra"))
                    giftSprites[i].spriteName = boostersCanBeGift[i];
                else
                    giftSprites[i].spriteName = "icon_"+boostersCanBeGift[i];

                giftSprites[i].MakePixelPerfect();
            }
              
        }

        giftsTab.SetActive();
        receivedTab.SetUnActive();
        
    }



    void InitReceivedGifts()
    {
        for (int i = 0; i < boostersTitles.Length; i++)
        {
            if (boostersTitles[i].gameObject.activeInHierarchy)
                NGUITools.SetActive(boostersTitles[i].gameObject, false);

            if (baseBoostersHolders[i].activeInHierarchy)
                NGUITools.SetActive(baseBoostersHolders[i], false);

            if (boostersBackgrounds[i].activeInHierarchy)
                NGUITools.SetActive(boostersBackgrounds[i], false);

            if (giftSprites[i].gameObject.activeInHierarchy)
                NGUITools.SetActive(giftSprites[i].gameObject, false);

            if (sendGiftButtons[i].gameObject.activeInHierarchy)
                NGUITools.SetActive(sendGiftButtons[i].gameObject, false);
        }

        if (noGiftsDescription.activeInHierarchy)
            NGUITools.SetActive(noGiftsDescription, false);

        if (noGiftsAskButton.activeInHierarchy)
            NGUITools.SetActive(noGiftsAskButton, false);

        // InitScrollBar runs only when the bar was hidden, that is, on entering this tab.
        if (!scrollBar.activeInHierarchy)
        {
            NGUITools.SetActive(scrollBar, true);
            StartCoroutine(InitScrollBar());
        }

        if (!topScrollBarButton.activeInHierarchy)
            NGUITools.SetActive(topScrollBarButton, true);

        if (!bottomScrollBarButton.activeInHierarchy)
            NGUITools.SetActive(bottomScrollBarButton, true);

        if (!giftsListArea.activeInHierarchy)
            NGUITools.SetActive(giftsListArea, true);

        giftsTab.SetUnActive();
        receivedTab.SetActive();

        // When the lines no longer match the current gifts, every old line is destroyed and the
        // flag is cleared so ShowGiftsLines builds a fresh set. Otherwise the existing lines are
        // kept.
        if (GiftsDifferencesExists())
        {
            if (initedGifts != null && initedGifts.Count > 0)
            {
                for (int i = 0; i < initedGifts.Count; i++)
                {
                    // Unity's overloaded null comparison skips line objects that were already
                    // destroyed.
                    if (initedGifts[i].gameObject != null)
                        Destroy(initedGifts[i].gameObject);
                }
            }
            giftsLinesInited = false;

        }



        if (!giftsLinesInited)
            StartCoroutine(ShowGiftsLines());


        // With no gifts, the description and ask button appear and the scroll arrows are hidden.
        if (GiftsController.Instance.gifts == null || GiftsController.Instance.gifts.Count == 0)
        {
            NGUITools.SetActive(noGiftsDescription, true);
            NGUITools.SetActive(noGiftsAskButton, true);
            NGUITools.SetActive(topScrollBarButton, false);
            NGUITools.SetActive(bottomScrollBarButton, false);
        }

        // The arrows are also hidden for one to four gifts. When gifts is null, only the block
        // above applies.
        if (GiftsController.Instance.gifts != null && GiftsController.Instance.gifts.Count < 5)
        {
            NGUITools.SetActive(topScrollBarButton, false);
            NGUITools.SetActive(bottomScrollBarButton, false);
        }

    }

    private IEnumerator ShowGiftsLines()
    {
        // The scroll bar panel starts invisible. After the lines are built it fades in over five
        // frames with alpha 0.2, 0.4, 0.6, 0.8, then 1.0.
        UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();
        UIPanel barPanel = scrollBar.GetComponent<UIPanel>();
        barPanel.alpha = 0;

        if (!gridInited)
        {
            gridInited = true;
            // Scales the cell size by dialogsMulty, for example a height of 100 with a factor of
            // 1.5 becomes 150.
            grid.cellWidth *= GameController.Instance.dialogsMulty;
            grid.cellHeight *= GameController.Instance.dialogsMulty;
            
        }

        // Waiting a frame lets any lines destroyed by InitReceivedGifts disappear before new ones
        // are added under the grid.
        yield return new WaitForEndOfFrame();
        initedGifts = new List<GiftLineManager>();
        int counter = 0;
        if (GiftsController.Instance.gifts != null)
        {
            foreach (Gift gift in GiftsController.Instance.gifts)
            {
                GameObject newGameObject = Instantiate(defGiftLine.gameObject);
                newGameObject.transform.parent = grid.transform;
                newGameObject.transform.localScale = Vector3.one;
                // This is only a starting position, because the grid repositions every child
                // afterwards.
                newGameObject.transform.localPosition = new Vector3(0, 100, 0);
                NGUITools.SetActive(newGameObject, true);
                UIDragPanelContents newDragContents = newGameObject.GetComponent<UIDragPanelContents>();
                newDragContents.draggablePanel = giftsListArea.GetComponent<UIDraggablePanel>();
                GiftLineManager newGiftLine = newGameObject.GetComponent<GiftLineManager>();
                // num is the gift's index in GiftsController's list.
                newGiftLine.num = counter;
                newGiftLine.gift = gift;
                newGiftLine.dialog = this;
                newGiftLine.Init();
                initedGifts.Add(newGiftLine);
                counter++;
            }
        }

        grid.repositionNow = true;
     
        // The grid is repositioned and the scroll value reset three times: now, after the fade,
        // and three frames later. Line clicks are enabled only after the second pass.
        bar.scrollValue = 0.001f;
        for (int i = 1; i <= 5; i++)
        {
            barPanel.alpha = i / 5.0f;
            yield return new WaitForEndOfFrame();
           
        }

        scrollBar.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);

        yield return new WaitForEndOfFrame();
        grid.repositionNow = true;
        bar.scrollValue = 0.01f;

        // Nothing in this class sets clickAllowed back to false.
        clickAllowed = true;

        giftsLinesInited = true;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        grid.repositionNow = true;

        bar.scrollValue = 0.01f;

    }

    /// <summary>
    /// Fades the scroll bar panel in over ten frames in 0.1 steps, then tells its children to snap
    /// to pixel-perfect size.
    /// </summary>
    IEnumerator InitScrollBarAlpha()
    {
        
        UIPanel barPanel = scrollBar.GetComponent<UIPanel>();
        for (int i = 1; i <= 10; i++)
        {
            barPanel.alpha = i / 10.0f;
            yield return new WaitForEndOfFrame();
        }

        scrollBar.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);

    }

    /// <summary>
    /// Returns true when the lines must be rebuilt. A missing or empty line list always counts as a
    /// difference, so an empty received tab is rebuilt on each visit.
    /// </summary>
    bool GiftsDifferencesExists()
    {
        if (initedGifts == null)
            return true;
        if(initedGifts.Count == 0)
            return true;

        // A different number of lines and gifts, either way, is a difference.
        if (initedGifts.Count != GiftsController.Instance.gifts.Count)
            return true;

        for (int i = 0; i < initedGifts.Count; i++)
        {
            // Compares position by position using the sender id concatenated with the gift name.
            // The same gifts in a different order therefore count as a difference.
            if (initedGifts[i].gift.fromFBID + initedGifts[i].gift.name != GiftsController.Instance.gifts[i].fromFBID + GiftsController.Instance.gifts[i].name)
                return true;
        }

        return false;

    }

    /// <summary>
    /// Waits one frame after the bar is activated before setting its value.
    /// </summary>
    IEnumerator InitScrollBar()
    {
        yield return new WaitForEndOfFrame();
        UIScrollBar scrollBarComponent = scrollBar.GetComponent<UIScrollBar>();
        scrollBarComponent.scrollValue = 0.001f;

    }


    /// <summary>
    /// Multiplies the scroll bar background's height and the list panel's clip size by
    /// dialogsMulty. In NGUI the z and w components of clipRange are the width and height. For
    /// example, a 400×300 clip with a factor of 1.2 becomes 480×360.
    /// </summary>
    protected override void InitSpecialElements()
    {
        float mult = GameController.Instance.dialogsMulty;
        //scrollBar Size
        UIScrollBar scrollBarComponent = scrollBar.GetComponent<UIScrollBar>();

        Vector3 barSize = scrollBarComponent.background.transform.localScale;
        barSize.y *= mult;
        scrollBarComponent.background.transform.localScale = barSize;

        //Panel Size
        UIPanel giftsListAreaComponent = giftsListArea.GetComponent<UIPanel>();
        Vector4 panelSize = giftsListAreaComponent.clipRange;
        panelSize.w *= mult;
        panelSize.z *= mult;
        giftsListAreaComponent.clipRange = panelSize;


    }


  
}

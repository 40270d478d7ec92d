/*
 * Shows the daily return bonus for the current streak day, taken from the comma-separated
 * Config.dailyBonus_returnDays, plus a friend bonus for each installed friend. InitDialog marks
 * the current day, fills the day values and friend avatars and disables the OK button.
 * DialogOpened starts AnimateBonus, which counts the bonuses up on the labels, flies a coin icon
 * to the corner and grants the total coins through ServerController, adding one cash on day 5.
 * Only when the animation ends are the OK button and clicks enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyBonusDialog : DialogsParent
{
    public UILabel returnBonusVal;
    public UILabel friendsBonusVal;
    public UILabel totalBonusCoins;
    public UILabel totalBonusCash;
    public UISprite[] daysBackgrounds;
    public UILabel[] daysTitles;
    public UILabel[] daysNums;
    public UILabel[] daysValues;
    public UISprite okButtonBackground;
    public UILabel okButtonText;
    public BoxCollider okButtonCollider;

    public GameObject bonusCoinIcon;
    public GameObject bonusCashIcon;
    public UIPanel animateCoin;

    public UILocalize friendsBonusMore;
    public GameObject[] friendsBoxes;
    public FriendAvatarManager[] friendsAvatars;

    /// <summary>
    /// Sum of the day bonus and friend bonus built by AnimateBonus and passed to AddCoins.
    /// </summary>
    private int totalBonus;
    /// <summary>
    /// Seconds each counter label takes to count up to its value.
    /// </summary>
    private float countersTime = 1f;

    public override void InitDialog()
    {
        base.InitDialog();

        int day = GameController.Instance.dailyBonus.consecutive;
        Debug.Log("[DailyBonusDialog] [InitDialog] day = " + day);

        // Day N highlights background N - 1, e.g. day 3 highlights index 2; a day outside the
        // array highlights none.
        for(int i = 0; i < daysBackgrounds.Length; i++)
        {
            if(i + 1 == day)
            {
                daysBackgrounds[i].spriteName = "daily_bonus_day";
                daysBackgrounds[i].MakePixelPerfect();
                Debug.Log("[DailyBonusDialog] [InitDialog] this.daysBackgrounds[" + i + "] set as current");
            }
        }

        // Needs at least daysValues.Length comma-separated entries, or days[i] goes out of range.
        string[] days = Config.dailyBonus_returnDays.Split(',');
        for(int i = 0; i < daysValues.Length; i++)
        {
            daysValues[i].text = days[i];
            daysValues[i].MakePixelPerfect();
        }

        // Half-faded and without a collider until AnimateBonus finishes.
        okButtonBackground.alpha = 0.5f;
        okButtonText.alpha = 0.5f;
        this.okButtonCollider.enabled = false;

        bool fbBonuses = false;
        if(GameController.Instance.friends != null && GameController.Instance.friends.Count > 0)
        {
            Debug.Log("[DailyBonusDialog] [InitDialog] GameController.Instance.friends.Count = " + GameController.Instance.friends.Count);

            List<Friend> installedFriends = new List<Friend>();
            foreach(KeyValuePair<string, Friend> friend in GameController.Instance.friends)
            {
                // The player's own entry, matched by fbID, is left out.
                if(friend.Value.installed == true && friend.Value.fid != UserController.Instance.fbID)
                    installedFriends.Add(friend.Value);
            }

            Debug.Log("[DailyBonusDialog] [InitDialog] installedFriends.Count = " + installedFriends.Count);

            if(installedFriends.Count > 0)
            {
                fbBonuses = true;

                // Shuffling decides which installed friends get the three avatar slots.
                installedFriends = Common.ShuffleList(installedFriends);

                // The bonus scales with every installed friend, not just the three shown: 4
                // friends at a friendBonus of 10 give 40.
                GameController.Instance.dailyBonus.fr_bonus = installedFriends.Count * Config.dailyBonus_friendBonus;
                InitFriendsAvatars(installedFriends);
            }
        }

        if(!fbBonuses)
        {
            NGUITools.SetActive(friendsBonusMore.gameObject, false);
            NGUITools.SetActive(friendsBoxes[0].gameObject, false);
            NGUITools.SetActive(friendsBoxes[1].gameObject, false);
            NGUITools.SetActive(friendsBoxes[2].gameObject, false);
        }

        // The cash reward only appears on day 5, matching AnimateCash in AnimateBonus.
        if(day != 5)
        {
            NGUITools.SetActive(bonusCashIcon.gameObject, false);
            NGUITools.SetActive(totalBonusCash.gameObject, false);
        }
    }

    public override void DialogOpened()
    {
        base.DialogOpened();

        StartCoroutine(AnimateBonus());
    }

    /// <summary>
    /// Closes on any action; it can only be clicked once AnimateBonus enables the collider.
    /// </summary>
    public override void DoAction(string actionType = "")
    {
        DialogsController.Instance.Close(gameObject);
    }

    /// <summary>
    /// Fills up to three avatar slots in order and hides unused slots 1 and 2; slot 0 is always
    /// filled because it is only called with friends present. More than three friends show a "more"
    /// label with the rest, e.g. 5 friends give 2.
    /// </summary>
    private void InitFriendsAvatars(List<Friend> friends)
    {
        if(friends.Count > 0)
        {
            friendsAvatars[0].friendData = friends[0];
            friendsAvatars[0].Init();
        }

        if(friends.Count > 1)
        {
            friendsAvatars[1].friendData = friends[1];
            friendsAvatars[1].Init();
        }
        else
            NGUITools.SetActive(friendsBoxes[1].gameObject, false);

        if(friends.Count > 2)
        {
            friendsAvatars[2].friendData = friends[2];
            friendsAvatars[2].Init();
        }
        else
            NGUITools.SetActive(friendsBoxes[2].gameObject, false);

        if(friends.Count > 3)
        {
            string[] val = {(friends.Count - 3).ToString()};
            friendsBonusMore.key = "Dialogs.DailyBonus.more";
            friendsBonusMore.values = val;
        }
        else
            NGUITools.SetActive(friendsBonusMore.gameObject, false);
    }

    private IEnumerator AnimateBonus()
    {
        string[] bonuses = Config.dailyBonus_returnDays.Split(',');
        // The streak is clamped to 1..5 and written back, so day 7 uses bonuses[4] and counts as
        // day 5 here.
        if(GameController.Instance.dailyBonus.consecutive < 1)
            GameController.Instance.dailyBonus.consecutive = 1;

        if(GameController.Instance.dailyBonus.consecutive > 5)
            GameController.Instance.dailyBonus.consecutive = 5;

        int dayBonus = int.Parse(bonuses[GameController.Instance.dailyBonus.consecutive - 1]);

        totalBonus += dayBonus;

        yield return new WaitForSeconds(0.5f);

        StartCoroutine(AnimateCounter(returnBonusVal, dayBonus));

        // Waiting 1.5 times the counter time lets each count finish before the next starts.
        yield return new WaitForSeconds(countersTime * 1.5f);

        if(GameController.Instance.dailyBonus.fr_bonus > 0)
        {
            totalBonus += GameController.Instance.dailyBonus.fr_bonus;

            // Starts the running total from dayBonus so totalBonusCoins shows the sum of both
            // bonuses.
            StartCoroutine(AnimateCounter(friendsBonusVal, GameController.Instance.dailyBonus.fr_bonus, dayBonus));

            yield return new WaitForSeconds(countersTime * 1.5f);
        }

        AnimateCoin();

        if(GameController.Instance.dailyBonus.consecutive == 5)
        {
            yield return new WaitForSeconds(0.5f);

            AnimateCash();
        }

        yield return new WaitForSeconds(1f);

        okButtonBackground.alpha = 1;
        okButtonText.alpha = 1;
        this.okButtonCollider.enabled = true;
        dialogClickAllowed = true;
    }

    private void AnimateCoin()
    {
        animateCoin.enabled = true;

        // The target is near the top-left corner in local units: with a width of 800, a height of
        // 600 and dialogsMulty 1 it is (-370, 270).
        float x = GameController.Instance.screenWidth / 2 * -1 + 30*GameController.Instance.dialogsMulty;
        float y = GameController.Instance.screenHeight / 2 - 30*GameController.Instance.dialogsMulty;
        Vector3 move = new Vector3(x, y, animateCoin.transform.localPosition.z);

        Hashtable args = new Hashtable();
        args.Add("position", move);
        args.Add("islocal", true);
        args.Add("time", 0.4f);
        args.Add("easetype", iTween.EaseType.linear);
        // iTween calls CoinIconMoveFinish on this object with the coin, which destroys it. The
        // coins are granted right away, not when the flight ends.
        args.Add("oncompletetarget", this.gameObject);
        args.Add("oncomplete", "CoinIconMoveFinish");
        args.Add("oncompleteparams", animateCoin.gameObject);
        iTween.MoveTo(animateCoin.gameObject, args);

        ServerController.Instance.AddCoins(totalBonus);
    }

    private void AnimateCash()
    {
        // A clone of bonusCashIcon is flown instead of the original, placed 3 units lower on local
        // z and aimed 120 units in from the left edge; it is destroyed on arrival and one cash is
        // granted.
        GameObject cashIcon = Instantiate(bonusCashIcon);
        cashIcon.transform.parent = transform;
        cashIcon.transform.localPosition = bonusCashIcon.transform.localPosition;
        cashIcon.transform.localPosition -= new Vector3(0, 0, 3);
        cashIcon.transform.localScale = bonusCashIcon.transform.localScale;

        float x = GameController.Instance.screenWidth / 2 * -1 + 120*GameController.Instance.dialogsMulty;
        float y = GameController.Instance.screenHeight / 2 - 30*GameController.Instance.dialogsMulty;
        Vector3 move = new Vector3(x, y, cashIcon.transform.localPosition.z);

        Hashtable args = new Hashtable();
        args.Add("position", move);
        args.Add("islocal", true);
        args.Add("time", 0.4f);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("oncompletetarget", this.gameObject);
        args.Add("oncomplete", "CashIconMoveFinish");
        args.Add("oncompleteparams", cashIcon);
        iTween.MoveTo(cashIcon, args);

        ServerController.Instance.AddCash(1);
    }

    private void CoinIconMoveFinish(GameObject go)
    {
        Destroy(go);
    }

    private void CashIconMoveFinish(GameObject go)
    {
        Destroy(go);
    }

    /// <summary>
    /// Adds value / countersTime per second, so the label reaches value in about countersTime
    /// seconds: value 100 and countersTime 1 at 50 frames per second add 2 a frame. totalBonusCoins
    /// shows current plus previous, and after the loop both labels are set exactly. A value of 0
    /// runs the loop once and ends.
    /// </summary>
    private IEnumerator AnimateCounter(UILabel label, int value, int previous = 0)
    {
        float current = 0;

        do
        {
            current += value / countersTime * Time.deltaTime;
            label.text = Mathf.RoundToInt(current).ToString();
            totalBonusCoins.text = Mathf.RoundToInt(current + previous).ToString();
            yield return new WaitForEndOfFrame();
        }
        while(current < value);

        label.text = value.ToString();
        totalBonusCoins.text = Mathf.RoundToInt(value + previous).ToString();
    }

    protected override void InitSpecialElements()
    {
    }
}

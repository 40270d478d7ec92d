/*
 * Shows that the player has passed a friend and animates the two avatars swapping places along
 * opposite arcs. InitDialog needs friend set beforehand: it sizes the avatars from the dialog
 * multiplier, puts the friend's first name into the description and starts InitAvatars.
 * InitAvatars asks for both avatar textures through callbacks that apply the image and then
 * unregister themselves, and it starts the swap tweens. "share" sends a friend-passed call through
 * FacebookController and closes the dialog, and any other action just closes it.
 */
using UnityEngine;
using System.Collections;

public class PassFriendDialog : DialogsParent
{

    public UILocalize description;
    public UITexture playerAvatar;
    public UITexture friendAvatar;

    /// <summary>
    /// Must be assigned by the opener before InitDialog, which reads friend.firstName.
    /// </summary>
    [HideInInspector]
    public Friend friend;

    private Vector3 avatarSize;
    private EventHandlerFriend friendAvatarCallback;
    private EventHandlerFriend playerAvatarCallback;
    private Vector3 playerPositionBase;
    private Vector3 friendPositionBase;

    public override void InitDialog()
    {
        base.InitDialog();

        // Base size is 48 by 48 units. Every component is multiplied, so with dialogsMulty 1.5
        // this becomes (72, 72, 1.5).
        avatarSize = new Vector3(48, 48, 1);
        avatarSize *= GameController.Instance.dialogsMulty;
        // The friend's first name is supplied as the value for the localized description text.
        description.values = new string[] { friend.firstName };
        description.Localize();

        StartCoroutine(InitAvatars());
    }

    IEnumerator InitAvatars()
    {
        // Waits two frames before any avatar is shown, scaled or moved.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        NGUITools.SetActive(playerAvatar.gameObject, true);
        playerAvatar.transform.localScale = avatarSize;
        NGUITools.SetActive(friendAvatar.gameObject, true);
        friendAvatar.transform.localScale = avatarSize;

        // Stored in a field so the same delegate can later be passed to RemoveListener.
        friendAvatarCallback = OnFriendInitialized;

        if (friend != null)
        {
            friend.GetFriendsTexture(friendAvatarCallback);
            friend.Refresh();
        }

        // The player's own avatar loads only when a Facebook ID is set and that ID is a key in the
        // friends map.
        if (!string.IsNullOrEmpty(UserController.Instance.fbID))
        {
            if (GameController.Instance.friends.ContainsKey(UserController.Instance.fbID))
            {
                Friend you = GameController.Instance.friends[UserController.Instance.fbID];
                playerAvatarCallback = OnPlayerInitialized;
                you.GetFriendsTexture(playerAvatarCallback);
                you.Refresh();
            }
        }

        // Positions are taken from the avatars' parents, which are what get moved; the avatars
        // themselves are only scaled.
        playerPositionBase = playerAvatar.transform.parent.localPosition;
        friendPositionBase = friendAvatar.transform.parent.localPosition;            
        
        // Each avatar starts at the other's base position so the tweens carry it back to its own.
        playerAvatar.transform.parent.localPosition = friendPositionBase;            
        friendAvatar.transform.parent.localPosition = playerPositionBase;

        Vector3[] playerPath = new Vector3[5];
        Vector3[] friendPath = new Vector3[5];

        // Example: with the player at x -100 and the friend at x 100, xDelta is 200 and the
        // player's path runs through x 100, 50, 0, -50, -100. Its y rises by 25, 50 and 25 times
        // the multiplier above the player's y. The friend's path mirrors this below.
        float xDelta = friendPositionBase.x - playerPositionBase.x;

        playerPath[0] = friendPositionBase;
        playerPath[1] = new Vector3(playerPositionBase.x + xDelta * 0.75f, playerPositionBase.y + 25 * GameController.Instance.dialogsMulty, playerPositionBase.z);
        playerPath[2] = new Vector3(playerPositionBase.x + xDelta * 0.5f, playerPositionBase.y + 50 * GameController.Instance.dialogsMulty, playerPositionBase.z);
        playerPath[3] = new Vector3(playerPositionBase.x + xDelta * 0.25f, playerPositionBase.y + 25 * GameController.Instance.dialogsMulty, playerPositionBase.z);
        playerPath[4] = playerPositionBase;

        friendPath[0] = playerPositionBase;
        friendPath[1] = new Vector3(playerPositionBase.x + xDelta * 0.25f, playerPositionBase.y - 25 * GameController.Instance.dialogsMulty, playerPositionBase.z);
        friendPath[2] = new Vector3(playerPositionBase.x + xDelta * 0.5f, playerPositionBase.y - 50 * GameController.Instance.dialogsMulty, playerPositionBase.z);
        friendPath[3] = new Vector3(playerPositionBase.x + xDelta * 0.75f, playerPositionBase.y - 25 * GameController.Instance.dialogsMulty, playerPositionBase.z);
        friendPath[4] = friendPositionBase;
               
        Hashtable settings = new Hashtable();
        settings.Add("path", playerPath);
        // The path is not joined from the current position, since each parent already sits on
        // path[0]. Points are local coordinates, and the move lasts 1.3 seconds after a 1.3 second
        // delay at constant speed.
        settings.Add("movetopath", false);
        settings.Add("islocal", true);
        settings.Add("time", 1.3f);
        settings.Add("delay", 1.3f);
        settings.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(playerAvatar.transform.parent.gameObject, settings);
        
        // Only the path changes, so both avatars move with identical timing.
        settings["path"] = friendPath;
        iTween.MoveTo(friendAvatar.transform.parent.gameObject, settings);
	}


    void OnFriendInitialized(Friend fr)
    {
        // The texture is applied only if the avatar component still exists. The material is
        // cleared so the texture is drawn with the unlit transparent shader.
        if(friendAvatar) {
            friendAvatar.material = null;
            friendAvatar.mainTexture = fr.GetFriendsTexture(PicSize.Normal);
            friendAvatar.shader = Shader.Find("Unlit/Transparent Colored");
        }
        if ( friendAvatarCallback != null ) {
            friend.RemoveListener(friendAvatarCallback);
        }
    }

    void OnPlayerInitialized(Friend fr)
    {
        if(playerAvatar) {
            playerAvatar.material = null;
            playerAvatar.mainTexture = fr.GetFriendsTexture(PicSize.Normal);
            playerAvatar.shader = Shader.Find("Unlit/Transparent Colored");
        }
        if ( playerAvatarCallback != null ) {
            // The player's Friend entry is looked up again by Facebook ID to detach the stored
            // callback.
            GameController.Instance.friends[UserController.Instance.fbID].RemoveListener(playerAvatarCallback);
        }
    }


    public override void DialogOpened()
    {
        base.DialogOpened();

        // Clicks are enabled only once the dialog has finished opening.
        dialogClickAllowed = true;
    }


    IEnumerator PauseInMoment(bool status = true)
    {
        // Defers the pause change until the end of the current frame.
        yield return new WaitForEndOfFrame();
        GameLevelController.Instance.PauseByDialog(this, status);
    }

    protected override void ResetDialog()
    {
        // Resetting stops the current music and loads MapScene.
        GameController.Instance.currentMusic.Stop();
        GameController.Instance.LoadLevel("MapScene", 0.1f, true);
    }

    public override void DoAction(string actionType = "")
    {
        Debug.Log("[DoAction] actionType = " + actionType + " | this.dialogClickAllowed = " + dialogClickAllowed);
        // Logs and ignores actions while clicks are disabled.
        if (!dialogClickAllowed)
        {
            Debug.Log("[Dialog] click NOT allowed");
            return;
        }

        if (actionType == "share")
        {
            // Reports the passed friend's ID and the finished level, then closes through
            // ShareDone.
            FacebookController.Instance.DoFriendPassedCall(friend.fid, GameController.Instance.levelFinished);
            ShareDone();
        }
        else
        {
            Debug.Log("[DoAction] do close");
            DialogsController.Instance.Close(gameObject);
        }
    }

    void ShareDone()
    {
        DialogsController.Instance.Close(gameObject);
    }
}

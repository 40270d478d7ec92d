/*
 * Wraps the Prime31 Android Facebook plugin in a lazily created singleton that lives across
 * scenes; it logs the user in, fills user and friend data in UserController and GameController,
 * and sends game requests, shares and game posts. Initialize subscribes to the plugin's
 * session-opened and login-failed events and then calls FBLogin. A valid session leads to
 * OnFacebookUserAuthenticated, which fetches the user's id and name if needed, stores the derived
 * password and access token, and raises OnUserAuthenticated. GetFBFriends rebuilds the shared
 * friends dictionary and then chains the invitable-friends and gift requests. All network results
 * arrive in callbacks, not return values.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class FacebookController : MonoBehaviour
{
    /// <summary>
    /// Signature of onShareDone, which is raised when a request or share flow ends, whether it
    /// succeeded or failed.
    /// </summary>
    public delegate void OnShareDoneDelegate();

    /// <summary>
    /// Raised once the session is valid and fbID, fbPASS and fbToken are set. Handlers get no
    /// sender or arguments.
    /// </summary>
    public event EventHandler OnUserAuthenticated;
    /// <summary>
    /// Raised with no arguments, so listeners learn only that the flow ended.
    /// </summary>
    public event OnShareDoneDelegate onShareDone;

    /// <summary>
    /// Backing field for Instance. OnDestroy sets it back to null, so the next Instance access
    /// builds a new object.
    /// </summary>
    private static FacebookController instance;

    /// <summary>
    /// Creates the controller on first access, so callers never have to place it in a scene.
    /// </summary>
    public static FacebookController Instance
    {
        get
        {
            // The first access creates the GameObject and component. Any later access returns the
            // same component until it is destroyed.
            if (instance == null)
            {
                // Create and setup FacebookController instance
                GameObject fb = new GameObject();
                // Unity runs Awake inside AddComponent, so DontDestroyOnLoad applies before the
                // name and parent are set.
                instance = fb.AddComponent<FacebookController>();
                fb.name = "FacebookController";
                
                // Find 'Controllers' GameObject in scene
                GameObject controllersGo = GameObject.Find("Controllers");
                // Without a 'Controllers' object the new GameObject stays at the scene root.
                if (controllersGo != null)
                {
                    // Set 'Controllers' as fb go's parent 
					fb.transform.parent = controllersGo.transform;
                }
            }
            // After the first access this is the stored component, so repeated calls never create
            // a second one.
            return instance;
        }
    }

    /// <summary>
    /// Stays empty until Initialize runs. SendGiftToUser and InviteUser copy it into "app_id".
    /// </summary>
    public string FBAPPID = string.Empty;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Call this once at startup. Each call adds another subscription to both plugin events.
    /// </summary>
    public void Initialize()
    {
        FBAPPID = "YOUR_FACEBOOK_APP_ID";

        // The plugin must be initialized before the event hookups and the login below use it.
        FacebookAndroid.init(true);

        // The handlers are attached before login starts, so the session-opened or failure callback
        // finds its handler.
        FacebookManager.sessionOpenedEvent += OnFacebookUserAuthenticated;
        FacebookManager.loginFailedEvent += FBloginFailedEvent;

        // With no valid session this opens the login UI. With a valid session it goes straight to
        // OnFacebookUserAuthenticated.
        FacebookController.Instance.FBLogin();
    }

    public void PostFriendPassed(string levelId, string friendID)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["link"] = "https://apps.facebook.com/safariescape/";
        data["picture"] = "https://og-host.example/fb_graph3/images/generic-viral.png";
        data["to"] = friendID;
        data["name"] = "Safari Escape";
        data["caption"] = "You've Been Passed";
        data["description"] = "Catch up - I just passed you in level " + levelId;
        data["actions"] = "{\"name\":\"Catch Me!\",\"link\":\"https://apps.facebook.com/safariescape/\"}";

       	// friendID may hold several ids separated by commas: "111,222" becomes two recipients, and
       	// one id with no comma becomes a one-element list.
       	List<string> recipients = new List<string>( friendID.Split(new char[] {','}) );
        FacebookGameRequestContent myContent = new FacebookGameRequestContent();
        myContent.requestActionType = FacebookGameRequestActionType.Send;
        myContent.recipients = recipients;
        myContent.title = "You've Been Passed";
        myContent.message = "Catch up - I just passed you in level " + levelId;
        myContent.data = "{}";
        // Frictionless requests let the plugin skip the confirmation step for recipients the user
        // already sent requests to.
        myContent.frictionlessRequestsEnabled = true;
        myContent.objectId = string.Empty;
        FacebookAndroid.showGameRequestDialog(myContent);

    }

    /// <summary>
    /// Facebooks app gift request
    /// </summary>
    /// <param name="fbUserId"></param>
    public void SendGiftToUser(string fbUserId, string gift, int qnt=1)
    {
        // Stays empty and becomes the request's objectId below.
        string objType = string.Empty;

        // Maps item names to the gift keys written into the request data. Any other value passes
        // through unchanged.
        if (gift == "addmoves")
        {
            gift = "moves";
        }

        if (gift == "extra_lives_14")
        {
            gift = "life";
        }

        Dictionary<string, string> data = new Dictionary<string, string>();
        data["app_id"] = FBAPPID;
        data["redirect_url"] = "https://apps.facebook.com/safariescape/";
        data["to"] = fbUserId;
        data["title"] = "Send Gift to Friend!";
        data["message"] = "Save the Baby Animals! Play Safari Escape!";
        // The dictionary gets "data" only for a non-empty gift. The dialog content below always
        // carries the gift JSON.
        if (!string.IsNullOrEmpty(gift))
        {
            data["data"] = "{\"data\": {\"gift\": \"" + gift + "\", \"qty\": " + qnt + "} }";
        }        
        string dialogMessage = "Save the Baby Animals! Play Safari Escape!";

        // The comma split works as in PostFriendPassed, so one call can address several users.
        List<string> recipients = new List<string>(fbUserId.Split(new char[] { ',' }));
        FacebookGameRequestContent myContent = new FacebookGameRequestContent();
        myContent.requestActionType = FacebookGameRequestActionType.Send;
        myContent.recipients = recipients;
        myContent.title = "Send Gift to Friend!";
        myContent.message = dialogMessage;
        // Example: gift "addmoves" with qnt 3 gives {"data": {"gift": "moves", "qty": 3} }. qnt is
        // not quoted, so it stays a JSON number.
        myContent.data = "{\"data\": {\"gift\": \"" + gift + "\", \"qty\": " + qnt + "} }";
        myContent.frictionlessRequestsEnabled = true;
        myContent.objectId = objType;
        FacebookAndroid.showGameRequestDialog(myContent);

    }

    /// <summary>
    /// Logs the plugin error, then ends the share flow the same way a completed dialog does.
    /// </summary>
    private void OnFacebookCustomRequestFailed(P31Error error)
    {
        Debug.Log("FacebookController - OnFacebookCustomRequestFailed msg = " + error.message);
        if (onShareDone != null)
        {
            onShareDone();
        }
    }

    /// <summary>
    /// Logs the returned url. Listeners of onShareDone get the same signal as on failure.
    /// </summary>
    private void OnDialogCompletedWithUrlEvent(string url)
    {
        Debug.Log("FacebookController - OnDialogCompletedWithUrlEvent msg = " + url);
        if (onShareDone != null)
        {
            onShareDone();
        }
    }

    /// <summary>
    /// Facebooks app share request
    /// </summary>
    /// <param name="fbUserId"></param>
    /// <param name="location">Inviting from 0 - game controller | 1 - end of the game | 2 - posted speach | 3 - result level </param>
    public void InviteUser(string fbUserId, int location = 0)
    {
        // The inviter value in "data" is the current user's fbID, concatenated without quotes.
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["app_id"] = FBAPPID;
        data["redirect_url"] = "https://apps.facebook.com/safariescape/";
        data["to"] = fbUserId;
        data["title"] = "Invite your Friend!";
        data["message"] = "Save the Baby Animals! Play Safari Escape!";
        data["data"] = "{\"data\": {\"inviter\": " + UserController.Instance.fbID + "} }";

        FacebookShareContent myShareContent = new FacebookShareContent()
        {
            contentURL = "https://apps.facebook.com/safariescape/",
            quote = "Hi! Join me in the game"
        };
        // Opens the share dialog with only a link and a quote. No recipient is set on the share
        // content.
        FacebookAndroid.showFacebookShareDialog(myShareContent);
    }

    /// <summary>
    /// Reads the user's pending app requests. UpdateGifts receives the raw response dictionary.
    /// </summary>
    public void GetActualGifts()
    {
        // The token is placed in the query string, so this needs fbToken, which
        // OnFacebookUserAuthenticated sets.
        Facebook.instance.graphRequest("me/apprequests" + "?access_token=" + UserController.Instance.fbToken, HTTPVerb.GET, (error, obj) => {
			if(error != null){
				Debug.LogError("[FacebookController] [GetActualGifts] Request error. Message = " + error);
				return;
			}
			if(obj == null){
				Debug.LogWarning("[FacebookController] [GetActualGifts] Answer object is NULL");
				return;
			}
            Dictionary<string, object> dict = obj as Dictionary<string, object>;
            GiftsController.Instance.UpdateGifts(dict);
            // This flag is set only after a successful, non-null response. An error or a null
            // answer returns before it.
            GameController.Instance.controllerInited = true;
		});
    }

    /// <summary>
    /// Remove request from FB
    /// </summary>
    /// <param name="request_id"></param>
    public void DeleteAppRequest(string request_id)
    {
        // Graph takes the token and a "delete" method value as POST fields, so one POST removes
        // the request with the given id.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["access_token"] = UserController.Instance.fbToken;
        dict["method"] = "delete";
        Facebook.instance.graphRequest("/" + request_id, HTTPVerb.POST, dict, (error, obj) =>
        {
            if (error != null)
            {
                Debug.LogError("[FacebookController] [DeleteAppRequest] Request error. Message = " + error);
                return;
            }
            if (obj == null)
            {
                Debug.LogWarning("[FacebookController] [DeleteAppRequest] Answer object is NULL");
                return;
            }
        });
    }

    /// <summary>
    /// Do we like the page
    /// </summary>
    public void CheckPageLiked()
    {
        // Asks whether the user's likes include the configured page.
        Facebook.instance.graphRequest("/me/likes/" + Config.FACEBOOK_PAGE_ID, HTTPVerb.GET, (error, obj) =>
        {
            if (error != null)
            {
                Debug.LogError("[FacebookController] [CheckPageLiked] Request error. Message = " + error);
                return;
            }
            if (obj == null)
            {
                Debug.LogWarning("[FacebookController] [CheckPageLiked] Answer object is NULL");
                return;
            }
            Dictionary<string, object> dict = obj as Dictionary<string, object>;
            if (!dict.ContainsKey("data"))
            {
                Debug.LogWarning("[FacebookController] [CheckPageLiked] answer does NOT have 'data' key");
                return;
            }

            IList dataList = dict["data"] as IList;
            // A non-empty list means the like exists, so "liked" becomes 1. An empty list leaves
            // the stored value as it was, because nothing here writes 0.
            if (dataList.Count > 0)
            {
                PlayerPrefs.SetInt("liked", 1);
            }
        
        });
    }

    /// <summary>
    /// Gets Friends in game
    /// </summary>
    public void GetFBFriends()
    {
        // Loads friends who have the game. The callback replaces GameController.Instance.friends,
        // so earlier entries, including invitable ones, are dropped.
        Facebook.instance.graphRequest("/v2.0/me/friends?fields=id,name,picture", HTTPVerb.GET, (error, obj) =>
        {
            if (error != null)
            {
                Debug.LogError("[FacebookController] [GetFBFriends] Request error. Message = " + error);
                return;
            }
            if (obj == null)
            {
                Debug.LogWarning("[FacebookController] [GetFBFriends] Answer object is NULL");
                return;
            }
            Dictionary<string, object> dict = obj as Dictionary<string, object>;
            // The response must contain "data", and each entry must have id, name and
            // picture.data.url; the code reads these keys without checking them.
            IList dataList = dict["data"] as IList;
            // The new dictionary is built before the invitable friends are added, which is why
            // GetInvitableFriends runs only from the end of this callback.
            GameController.Instance.friends = new Dictionary<string, Friend>();
            for (int i = 0; i < dataList.Count; i++)
            {
                Dictionary<string, object> friendObj = dataList[i] as Dictionary<string, object>;
                string id = friendObj["id"].ToString();
                string name = friendObj["name"].ToString();
                Friend friend = new Friend(id, name);
                // installed = true marks players of the game. GetFriendForInvite in Friend looks
                // only at entries where this is false.
                friend.installed = true;
                Dictionary<string, object> pictureObj = friendObj["picture"] as Dictionary<string, object>;
                Dictionary<string, object> pictureData = pictureObj["data"] as Dictionary<string, object>;
                friend.avatarUrl = pictureData["url"].ToString();
                // Dictionary.Add needs a new key, so each id may appear once in the response.
                GameController.Instance.friends.Add(id, friend);
            }

            // The current user is added as a Friend with me = true, so friend lists and rankings
            // can include the player.
            Friend friendMe = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
            friendMe.installed = true;
            friendMe.me = true;
            GameController.Instance.friends.Add(UserController.Instance.fbID, friendMe);

            // ParseFriendsData runs while the dictionary holds only installed friends and the
            // user.
            GameController.Instance.ParseFriendsData();
            // The next two requests are asynchronous, so their callbacks can arrive in either
            // order.
            FacebookController.Instance.GetInvitableFriends();
            FacebookController.Instance.GetActualGifts();
        });
    }

    /// <summary>
    /// Gets the invitable friends.
    /// </summary>
    private void GetInvitableFriends()
    {
        // Loads friends who can be invited. It is private and runs only after GetFBFriends has
        // reset the dictionary.
        Facebook.instance.graphRequest("/v2.0/me/invitable_friends?fields=id,name,picture", HTTPVerb.GET, (error, obj) =>
        {
            if (error != null)
            {
                Debug.LogError("[FacebookController] [GetInvitableFriends] Request error. Message = " + error);
                return;
            }
            if (obj == null)
            {
                Debug.LogWarning("[FacebookController] [GetInvitableFriends] Answer object is NULL");
                return;
            }
            Dictionary<string, object> dict = obj as Dictionary<string, object>;
            IList dataList = dict["data"] as IList;

            for (int i = 0; i < dataList.Count; i++)
            {
                Dictionary<string, object> friendObj = dataList[i] as Dictionary<string, object>;
                string id = friendObj["id"].ToString();
                string name = friendObj["name"].ToString();
                Friend friend = new Friend(id, name);
                // installed = false separates these entries from game players in the shared
                // dictionary.
                friend.installed = false;
                Dictionary<string, object> pictureObj = friendObj["picture"] as Dictionary<string, object>;
                Dictionary<string, object> pictureData = pictureObj["data"] as Dictionary<string, object>;
                friend.avatarUrl = pictureData["url"].ToString();
                // Add throws on a key already present, so an invitable id must not match one
                // already added.
                GameController.Instance.friends.Add(id, friend);
            }

        });
    }
    
    /// <summary>
    /// Facbooks the user authenticated.
    /// </summary>
    private void OnFacebookUserAuthenticated()
    {
        // If the session is invalid, control goes back to FBLogin. If it is valid, this method
        // either loads the profile or finishes setup.
        if (FacebookAndroid.isSessionValid())
        {
            // Get user's ID & name if necessary
            if (string.IsNullOrEmpty(UserController.Instance.fbID) || UserController.Instance.fbNAME == "Guest")
            {
                // Set user's id and name
                Facebook.instance.getMe((error, result) => 
                {
                    if (error != null)
                    {
                        // error getting 'me' data
                        Debug.Log("FacebookController:: Request for user's data is failed! - error: " + error);
                        return;
                    }

                    // 'me' actually returns a FacebookMeResult so we can just cast it
                    if (result == null)
                    {
                        Debug.Log("FacebookController:: 'me' Graph Request failed: result=" + result);
                        return;
                    }
                    // The id comes from decoding the result as FacebookMeResult, and the name
                    // comes straight from result.
                    UserController.Instance.fbID = Json.decodeObject<FacebookMeResult>(result, null).id;
                    UserController.Instance.fbNAME = result.name;
                    // With fbID now filled, the second call takes the else branch and finishes
                    // setup, unless the fetched name is "Guest".
                    OnFacebookUserAuthenticated();
                });
            }
            else
            {
                // If user's fbID & fbNAME is set
                // Set additional stuff
                List<object> permissions = FacebookAndroid.getSessionPermissions();
                // Checks whether "publish_actions" is among the granted permission strings.
                bool can_post = false;
                foreach (object permission in permissions)
                {
                    if ((string)permission == "publish_actions")
                    {
                        can_post = true;
                    }
                }
                if (!can_post)
                {
                    string[] post_perms = new string[] { "publish_actions" };
                    // Asks for the missing permission through another login call. Setup below goes
                    // on without waiting for the answer.
                    FacebookAndroid.loginWithReadPermissions(post_perms);
                }

                // fbPASS is the Md5Sum of fbID followed by the game secret, e.g. the string "123"
                // + gameSecret for fbID "123".
                UserController.Instance.fbPASS = Common.Md5Sum(UserController.Instance.fbID + ServerController.Instance.gameSecret);
                // Later Graph calls and the Do*Call forms send this token.
                UserController.Instance.fbToken = FacebookAndroid.getAccessToken();
                // Saves the fact that Facebook login happened, so it is kept between sessions.
                PlayerPrefs.SetInt("isFB", 1);
                
                // Finish set up user data > Call event 'OnUserAuthenticated'
                if (OnUserAuthenticated != null)
                {
                    // Raised only on the branch where id and name are already known. The
                    // profile-fetch branch reaches it through the recursive call.
                    OnUserAuthenticated();
                }
            }
        }
        else
        {
            // if session is NOT valid > Execute facebook login
            FacebookController.Instance.FBLogin();
        }
    }

    /// <summary>
    /// Called when loging in failed.
    /// </summary>
    /// <param name="error">Error.</param>
    private void FBloginFailedEvent(P31Error error)
    {
        // Logs the failure and closes the loading overlay so the UI does not stay blocked.
        Debug.LogWarning("[FacebookController] [FBloginFailedEvent] message = " + error.message);
        DialogsController.Instance.HideLoading();

        // If current scene is start scene > Open Gametype dialog
        if (GameController.Instance.sceneName == "start")
        {
            // On the start scene the game-type dialog opens instead, so the user can go on without
            // Facebook.
            GametypeDialog gmd = DialogsController.Instance.GetDialog("GametypeDialog") as GametypeDialog;
            DialogsController.Instance.Show(gmd.gameObject, false);
        }
    }

    /// <summary>
    /// FB login.
    /// </summary>
    public void FBLogin()
    {
            // FBLogin and OnFacebookUserAuthenticated call each other: a valid session goes
            // forward, an invalid one starts login.
            if (!FacebookAndroid.isSessionValid())
            {
                // The result arrives later through the plugin's sessionOpenedEvent or
                // loginFailedEvent.
                FacebookAndroid.loginWithReadPermissions(new [] { "public_profile", "email", "user_friends" });
            }
            else
            {
                // With a session already open, setup runs at once, without a new login.
                OnFacebookUserAuthenticated();
            }
    }

    /// <summary>
    /// Posts a level result to the Graph action endpoint. Unlike the other Do*Call methods, it does
    /// not first check fbID.
    /// </summary>
    public void DoResultsGraphCall(int levelId, int score, int stars)
    {
        Debug.Log("[DoResultsGraphCall] score = " + score + " | stars = " + stars);

        // The level object url ends with levelId, e.g. levelId 7 gives ".../og_lander/level/7".
        string needed_levelUrl = "https://www.og-host.example/fb_graph3/index.php/og_lander/level/" + levelId;
        
        // The form below carries the same level, stars and score values.
        Dictionary<string, object> needed_levelUrlAndStars = new Dictionary<string, object>();
        needed_levelUrlAndStars["level"] = needed_levelUrl;
        needed_levelUrlAndStars["stars"] = stars;
        needed_levelUrlAndStars["score"] = score;

        // The form sends the access token with the level url, stars and score.
        WWWForm postVars = new WWWForm();
        postVars.AddField("access_token", UserController.Instance.fbToken);
        postVars.AddField("level", needed_levelUrl);
        postVars.AddField("stars", stars);
        postVars.AddField("score", score);
        string requestUrl = "https://graph.facebook.com/me/safariescape:complete";
        // The coroutine runs on this MonoBehaviour, so stopping or destroying the controller ends
        // the pending request.
        StartCoroutine(DoRequestByWWW(requestUrl, postVars));
        
        Debug.Log("[DoResultsGraphCall] end");
    }

    /// <summary>
    /// 2.) UnLock zone
    /// </summary>
    /// <param name="zoneId"></param>
    public void DoUnlockZoneCall(int zoneId)
    {
        Debug.Log("[DoUnlockZoneCall] zoneId = " + zoneId);

        // Returns quietly when no Facebook id is set, so nothing is posted for a user who is not
        // logged in.
        if (string.IsNullOrEmpty(UserController.Instance.fbID))
        {
            return;
        }

        WWWForm postVars = new WWWForm();
        // This service takes the token under "token", not "access_token" as in DoResultsGraphCall.
        postVars.AddField("token", UserController.Instance.fbToken);
        postVars.AddField("zone_id", zoneId);
        string requestUrl = "https://og-host.example/service_og_post.php/unlock_zone";
        StartCoroutine(DoRequestByWWW(requestUrl, postVars));

        Debug.Log("[DoUnlockZoneCall] end");
    }

    /// <summary>
    /// 3.) Surpassed Friend
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="levelId"></param>
    public void DoFriendPassedCall(string userId, int levelId)
    {
        Debug.Log("[DoFriendPassedCall] userId = " + userId + " | levelId = " + levelId);

        // Same fbID guard as DoUnlockZoneCall. userId names the friend who was passed.
        if (string.IsNullOrEmpty(UserController.Instance.fbID))
        {
            return;
        }

        WWWForm postVars = new WWWForm();
        postVars.AddField("token", UserController.Instance.fbToken);
        postVars.AddField("user_id", userId);
        postVars.AddField("level_id", levelId);
        string requestUrl = "https://og-host.example/service_og_post.php/surpass_profile";
        StartCoroutine(DoRequestByWWW(requestUrl, postVars));

        Debug.Log("[DoFriendPassedCall] end");
    }

    /// <summary>
    /// 4.) Highscore
    /// </summary>
    /// <param name="score"></param>
    public void DoHighscoreCall(int score)
    {
        Debug.Log("[DoHighscoreCall] score = " + score);

        // Same fbID guard. The posted user_id is the player's own fbID.
        if (string.IsNullOrEmpty(UserController.Instance.fbID))
        {
            return;
        }

        WWWForm postVars = new WWWForm();
        postVars.AddField("token", UserController.Instance.fbToken);
        postVars.AddField("user_id", UserController.Instance.fbID);
        postVars.AddField("score", score);
        string requestUrl = "https://og-host.example/service_og_post.php/post_highscore";
        StartCoroutine(DoRequestByWWW(requestUrl, postVars));

        Debug.Log("[DoHighscoreCall] end");
    }
    
    /// <summary>
    /// 1.) Completed Level
    /// </summary>
    /// <param name="score">Score.</param>
    /// <param name="stars">Stars.</param>
    public void DoCompleteLevelCall(int levelId, int score, int stars)
    {
        Debug.Log("[DoCompleteLevelCall] levelId = " + levelId + " | score = " + score + " | stars = " + stars);

        // Same fbID guard. levelId, score and stars are sent as form fields.
        if (string.IsNullOrEmpty(UserController.Instance.fbID))
        {
            return;
        }

        WWWForm postVars = new WWWForm();
        postVars.AddField("token", UserController.Instance.fbToken);
        postVars.AddField("level_id", levelId);
        postVars.AddField("score", score);
        postVars.AddField("stars", stars);
        string requestUrl = "https://og-host.example/service_og_post.php/complete_level";
        StartCoroutine(DoRequestByWWW(requestUrl, postVars));

        Debug.Log("[DoCompleteLevelCall] end");

    }

    /// <summary>
    /// Posts the form to the url
    /// </summary>
    /// <param name="url"></param>
    /// <param name="postData"></param>
    private IEnumerator DoRequestByWWW(string url, WWWForm postData)
    {
        // Waits until the request finishes. The response and any error are never read, so callers
        // get no result.
        WWW request = new WWW(url, postData);
        yield return request;
    }

    // ----------------------------------------

    private void Awake()
    {
        // Mark as don't destroy
        DontDestroyOnLoad(transform.gameObject);
    }

    /// <summary>
    /// Unsubscribes both plugin events so a destroyed controller is no longer called.
    /// </summary>
    private void OnDestroy()
    {
        FacebookManager.sessionOpenedEvent -= OnFacebookUserAuthenticated;        
        FacebookManager.loginFailedEvent -= FBloginFailedEvent;
        // Clears the static reference only when it points to this object, so destroying a second
        // copy leaves the live singleton in place.
        if (instance == this)
        {
            // Clear singleton instance if it is this object
            instance = null;
        }
    }
}

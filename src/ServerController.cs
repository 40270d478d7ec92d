/*
 * Talks to the game's backend over two channels: JSON requests to a REST API sent through
 * WWWSingleton, used for login, account merge and purchase verification, and AMF calls sent
 * through a RemoteManager to a gateway URL that the login reply supplies. Startup is a chain:
 * InitFBUser or InitMobileUser sends a REST init, its callback parses the reply and sets
 * serverAMFURL, then InitGameFB or InitGameMobile calls InitService.initGame, and InitGameDelay
 * loads the result into the other controllers and picks the first scene. Every later AMF call
 * depends on serverAMFURL, which stays empty until an init callback fills it. Each AMF request has
 * one success handler that writes into UserController or GameController, and all of them share
 * onRemoteFail. A ten-second watchdog in Update covers the REST init step only.
 */
using Amf;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-persistent controller. Normally reached through Instance, which creates it together with
/// its RemoteManager.
/// </summary>
public class ServerController : MonoBehaviour
{
    /// <summary>
    /// Null until Instance is first read, and set back to null when this object is destroyed, so
    /// the next read builds a fresh controller.
    /// </summary>
    private static ServerController instance = null;

    /// <summary>
    /// Lazily builds the controller. It creates a GameObject, attaches this component and a
    /// RemoteManager, names the object and parents it under Common.GetControllerHolder(), then runs
    /// Initialize so the endpoint fields are set before any request method can run.
    /// </summary>
    public static ServerController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gameObject = new GameObject();

                instance = gameObject.AddComponent<ServerController>();
                gameObject.name = "ServerController";
                gameObject.transform.parent = Common.GetControllerHolder();
                // _remoteManager is assigned only here. Every AMF method reads it, so the
                // component must be obtained through Instance and not added to a scene by hand.
                instance._remoteManager = gameObject.AddComponent<RemoteManager>();
                // Lets callers check whether a controller exists without reading Instance, since
                // reading Instance would create one.
                isAlive = true;
                instance.Initialize();

            }
            return instance;
        }
    }

    /// <summary>
    /// Transport for every AMF call. Its url is rewritten before each call so it always points at
    /// the current serverAMFURL.
    /// </summary>
    private RemoteManager _remoteManager;
    /// <summary>
    /// Static flag; OnDestroy sets it back to false.
    /// </summary>
    public static bool isAlive = false;

    /// <summary>
    /// Base for every REST request. Each request appends a path naming the action, and
    /// CheckInternetConnection requests this base as is.
    /// </summary>
    private string serverAPIURL;
    /// <summary>
    /// Suffix appended to GET request URLs. The Android POST sends the same setting as a form field
    /// instead.
    /// </summary>
    private string serverAPIFORMAT;
    /// <summary>
    /// Empty until InitFBUserCallback or InitMobileUserCallback copies the gameServer field into
    /// it, upgraded to https.
    /// </summary>
    public string serverAMFURL;
    [HideInInspector]
    public string serverRecourcesURL;
    /// <summary>
    /// Appended to the ids before hashing. The REST hash is Md5Sum(id + token + gameSecret) for
    /// Facebook users and Md5Sum(deviceID + gameSecret) for device users, and the mobile AMF
    /// password uses the same scheme.
    /// </summary>
    public string gameSecret;



    /// <summary>
    /// Raised after a getLives response and by OnLivesInitedFake. Handler exceptions are caught and
    /// logged, but a throwing handler stops the later handlers in the invocation list.
    /// </summary>
    public event EventHandler OnLivesRefresh;

    /// <summary>
    /// Raised after both useItem and buyItem responses, because both share
    /// onRemoteUseBoosterResponse.
    /// </summary>
    public event EventHandler OnBusterBought;
    /// <summary>
    /// Raised by VerifyPaymentIOSCallback, which handles replies to both the iOS and the Android
    /// verification requests.
    /// </summary>
    public event EventHandlerWWWString OnPurchaseVerified;


    /// <summary>
    /// Resets all endpoint fields. Calling it after login would wipe the AMF URL learned from the
    /// init reply, and AMF calls would then go to an empty URL until the next init.
    /// </summary>
    public void Initialize()
    {
        serverAPIURL = "https://www.game-api.example/api/game/";
        serverAPIFORMAT = "/format/json";
        serverAMFURL = string.Empty;
        serverRecourcesURL = string.Empty;
        gameSecret = "GAME_SECRET_PLACEHOLDER";
    }

    /// <summary>
    /// Seconds left before Update shows the connection-problem dialog. Set to 10 when a REST init
    /// starts.
    /// </summary>
    private float timeOutCounter;

    /// <summary>
    /// Arms the watchdog. The init callbacks, the init catch blocks and the watchdog itself clear
    /// it, so at most one dialog comes from one init attempt.
    /// </summary>
    private bool doTimeoutCheck;
    /// <summary>
    /// Facebook login step. Builds a GET URL of the form base +
    /// init/uid/&lt;id&gt;/token/&lt;token&gt;/hash/&lt;md5 of id+token+secret&gt; + format suffix.
    /// The reply goes to InitFBUserCallback, which continues with InitGameFB.
    /// </summary>
    public void InitFBUser()
    {
        // The timer is armed before the request, so a request that never gets a reply still
        // produces the dialog after about ten seconds of frames.
        timeOutCounter = 10.0f;
        doTimeoutCheck = true;
        string id = UserController.Instance.fbID;
        string token = UserController.Instance.fbToken;

        string URL = serverAPIURL;
        // The hash joins the three strings with no separator, so the server must hash the same
        // concatenation in the same order.
        URL = URL + "init/uid/" + id + "/token/" + token + "/hash/" +
                    Common.Md5Sum(id + token + ServerController.Instance.gameSecret);
        URL = URL + serverAPIFORMAT;
        // The catch only sees exceptions thrown while the request is being started. Failures
        // reported later never reach it, and in that case the watchdog handles them.
        try
        {
            WWWSingleton.Instance.RunRequestGetString(URL, new EventHandlerWWWString(InitFBUserCallback));
        }
        catch (Exception exc)
        {
            // Disarmed here so Update does not show a second copy of the dialog that this block is
            // about to show.
            doTimeoutCheck = false;
            UnityEngine.Debug.LogError("[ServerController] [InitFBUser] Exception! Message = " + exc.Message);
            // Hides the loading indicator before showing the dialog, so the dialog is not left
            // behind it.
            DialogsController.Instance.HideLoading();
            ConnectionProblemDialog d = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
            d.title = "Dialogs.System.TitleConnectionProblem";
            d.message = "Dialogs.System.DescriptionConnectionProblem";
            DialogsController.Instance.Show(d.gameObject);
        }
    }

    /// <summary>
    /// Device login step. The URL holds only the device id and Md5Sum(deviceID + gameSecret). The
    /// reply goes to InitMobileUserCallback, which stores the server's userId as mobileID and then
    /// calls InitGameMobile.
    /// </summary>
    public void InitMobileUser()
    {
        timeOutCounter = 10.0f;
        doTimeoutCheck = true;
        string id = UserController.Instance.deviceID;

        string URL = serverAPIURL;
        URL = URL + "initMobi/device_id/" + id + "/hash/" + Common.Md5Sum(id + ServerController.Instance.gameSecret);
        URL = URL + serverAPIFORMAT;

        try
        {
            WWWSingleton.Instance.RunRequestGetString(URL, new EventHandlerWWWString(InitMobileUserCallback));
        }
        catch (Exception exc)
        {
            doTimeoutCheck = false;
            UnityEngine.Debug.LogError("[ServerController] [InitMobileUser] Exception! Message = " + exc.Message);
            DialogsController.Instance.HideLoading();
            ConnectionProblemDialog d = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
            d.title = "Dialogs.System.TitleConnectionProblem";
            d.message = "Dialogs.System.DescriptionConnectionProblem";
            DialogsController.Instance.Show(d.gameObject);
        }
    }

    /// <summary>
    /// Links the device account to the Facebook account. The hash covers only the Facebook id,
    /// token and secret, and device_id is appended after the hash segment. No watchdog is armed,
    /// and exceptions are only logged, with no dialog.
    /// </summary>
    public void MergeMobileToFBUser()
    {
        string id = UserController.Instance.fbID;
        string token = UserController.Instance.fbToken;
        string deviceid = UserController.Instance.deviceID;

        string URL = serverAPIURL;
        URL = URL + "mobileFbMerge/uid/" + id + "/token/" + token + "/hash/" + Common.Md5Sum(id + token + ServerController.Instance.gameSecret) + "/device_id/" + deviceid;
        URL = URL + serverAPIFORMAT;

        // The logged form leaves out the token and the hash and shows only the uid and device_id.
        UnityEngine.Debug.LogError("[ServerController] [MergeMobileToFBUser] request = " + serverAPIURL + "mobileFbMerge/uid/" + id + "/device_id/" + deviceid);
        try
        {
            WWWSingleton.Instance.RunRequestGetString(URL, new EventHandlerWWWString(MergeMobileToFBCallback));
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.LogError("[ServerController] [MergeMobileToFBUser] Exception! Message = " + exc.Message);
        }
    }

    //---------------------------------------------------------

    public void InitGameFB()
    {
        // The first-load progress bar exists only during the initial loading screen, so every
        // update to it is guarded. 50 marks the AMF init being sent, 80 the reply arriving and 100
        // the data being loaded.
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 50;
        }

        // Credentials go in a global AMF header named data, not in the call arguments.
        // setAMFHeader builds the same fbId/password shape.
        Amf3Object header = new Amf3Object();
        Amf3Array args = new Amf3Array();
        header["fbId"] = UserController.Instance.fbID;
        header["password"] = UserController.Instance.fbPASS;
        AMFRequest.addGlobalHeader("data", false, header);
        // The argument list has two slots: an empty list as a placeholder body and the language
        // code "en".
        args.DenseArray.Add(new Amf3Array().DenseArray);
        args.DenseArray.Add("en");

        // The success handler continues the startup chain, and onRemoteFail shows the connection
        // dialog.
        AMFRequest request = new AMFRequest("InitService", "initGame", args);
        request.successHandler += onRemoteInitGameResponse;
        request.failHandler += onRemoteFail;

        // Set on every call because serverAMFURL only becomes known after the REST init reply.
        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// Same as InitGameFB, except that the header carries mobileId and a password derived from it.
    /// </summary>
    public void InitGameMobile()
    {
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 50;
        }

        Amf3Object header = new Amf3Object();
        Amf3Array args = new Amf3Array();
        // mobilePASS is Md5Sum(mobileID + gameSecret). mobileID must already hold the userId from
        // InitMobileUserCallback, or the password is built from whatever value was there before.
        UserController.Instance.mobilePASS = Common.Md5Sum(UserController.Instance.mobileID + ServerController.Instance.gameSecret);
        header["mobileId"] = UserController.Instance.mobileID;
        header["password"] = UserController.Instance.mobilePASS;
        AMFRequest.addGlobalHeader("data", false, header);
        args.DenseArray.Add(new Amf3Array().DenseArray);
        args.DenseArray.Add("en");

        AMFRequest request = new AMFRequest("InitService", "initGame", args);
        request.successHandler += onRemoteInitGameResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }



    /// <summary>
    /// Fetches the profile. onUpdateProfileResponse passes userData to UpdateExtra and lives to
    /// InitLives.
    /// </summary>
    public void UpdateProfile()
    {
        Amf3Array args = new Amf3Array();

        //no body
        args.DenseArray.Add(new Amf3Array().DenseArray);

        AMFRequest request = new AMFRequest("InitService", "getProfile", args);
        request.successHandler += onUpdateProfileResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }




    /// <summary>
    /// Sends the seven values positionally in this order, with treasures defaulting to 0.
    /// Reordering the Add calls changes which value lands in each slot. The reply's coins and cash
    /// replace the client's totals.
    /// </summary>
    public void SaveLevelResults(int levelNo, int score, int stars, bool isLevelCleared, int coinsDiff, int cashDiff, int treasures = 0)
    {
        Amf3Array args = new Amf3Array();

        args.DenseArray.Add(levelNo);
        args.DenseArray.Add(score);
        args.DenseArray.Add(stars);
        args.DenseArray.Add(isLevelCleared);
        args.DenseArray.Add(coinsDiff);
        args.DenseArray.Add(cashDiff);
        args.DenseArray.Add(treasures);  //session treasures

        AMFRequest request = new AMFRequest("UserService", "saveUserData", args);
        request.successHandler += onRemoteSaveLevelResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// The reply carries flat lives fields, which onRemoteGetLivesResponse repacks for InitLives
    /// before raising OnLivesRefresh.
    /// </summary>
    public void RefreshLives()
    {
        Amf3Array args = new Amf3Array();
        //no body
        args.DenseArray.Add(new Amf3Array().DenseArray);

        AMFRequest request = new AMFRequest("LivesService", "getLives", args);
        request.successHandler += onRemoteGetLivesResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// addLife and removeLife share onRemoteChangeLivesResponse, which expects the new lives state
    /// nested under a lives key.
    /// </summary>
    public void AddLive()
    {
        Amf3Array args = new Amf3Array();
        //no body
        args.DenseArray.Add(new Amf3Array().DenseArray);

        AMFRequest request = new AMFRequest("LivesService", "addLife", args);
        request.successHandler += onRemoteChangeLivesResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }


    /// <summary>
    /// Also called by InitGameDelay when a new player is sent straight into level 1.
    /// </summary>
    public void RemoveLive()
    {
        Amf3Array args = new Amf3Array();
        //no body
        args.DenseArray.Add(new Amf3Array().DenseArray);

        AMFRequest request = new AMFRequest("LivesService", "removeLife", args);
        request.successHandler += onRemoteChangeLivesResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// Sends the gift label and then the sender id. The success handler only sets
    /// GiftsController.getGiftResponce to true.
    /// </summary>
    public void GetGift(string label, string fromFriend)
    {
        Amf3Array args = new Amf3Array();
        args.DenseArray.Add(label);
        args.DenseArray.Add(fromFriend);

        AMFRequest request = new AMFRequest("GiftsService", "acceptGift", args);
        request.successHandler += onRemoteGetGiftResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// The reply is the booster list itself, possibly wrapped, and onRemoteRefreshItemsResponse
    /// unwraps it before BoostersInit.
    /// </summary>
    public void RefreshItems()
    {
        Amf3Array args = new Amf3Array();

        //no arguments
        args.DenseArray.Add(new Amf3Array().DenseArray);

        AMFRequest request = new AMFRequest("ItemsService", "loadBoosters", args);
        request.successHandler += onRemoteRefreshItemsResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// Consumes one booster by name. The reply only triggers OnBusterBought; the booster counts are
    /// not updated from it here.
    /// </summary>
    public void UseBooster(string name)
    {
        Amf3Array args = new Amf3Array();

        args.DenseArray.Add(name);

        AMFRequest request = new AMFRequest("ItemsService", "useItem", args);
        request.successHandler += onRemoteUseBoosterResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// Buys a booster by name and uses the same success handler as UseBooster, so subscribers
    /// cannot tell a purchase from a use.
    /// </summary>
    public void BuyBooster(string name)
    {
        Amf3Array args = new Amf3Array();
        args.DenseArray.Add(name);

        AMFRequest request = new AMFRequest("ItemsService", "buyItem", args);
        request.successHandler += onRemoteUseBoosterResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// The reply's userData is passed to UserController.FillData, the same routine used at startup.
    /// </summary>
    public void BuyValue()
    {
        Amf3Array args = new Amf3Array();

        args.DenseArray.Add(new Amf3Array().DenseArray);

        AMFRequest request = new AMFRequest("UserService", "buyValue", args);
        request.successHandler += onRemoteBuyValueResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// The reply is the updated areas list, which is unwrapped and handed to
    /// UserController.UpdateAreas.
    /// </summary>
    public void UnlockZone(int areaId)
    {
        Amf3Array args = new Amf3Array();
        args.DenseArray.Add(areaId);

        AMFRequest request = new AMFRequest("UserService", "unlockArea", args);
        request.successHandler += onRemoteUnlockZoneResponse;
        request.failHandler += onRemoteFail;


        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// The server applies the change, and the reply's coins value replaces UserController.Coins
    /// instead of the client adding value locally.
    /// </summary>
    public void AddCoins(int value)
    {
        Amf3Array args = new Amf3Array();

        args.DenseArray.Add(value);

        AMFRequest request = new AMFRequest("StoreService", "addCoins", args);
        request.successHandler += onRemoteAddCoinsResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// Same pattern as AddCoins, applied to cash.
    /// </summary>
    public void AddCash(int value)
    {
        Amf3Array args = new Amf3Array();

        args.DenseArray.Add(value);

        AMFRequest request = new AMFRequest("StoreService", "addCash", args);
        request.successHandler += onRemoteAddCashResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// extraId names a store package. The reply's coins total replaces the local value.
    /// </summary>
    public void BuyExtraCoins(int extraId)
    {
        Amf3Array args = new Amf3Array();
        args.DenseArray.Add(extraId);

        AMFRequest request = new AMFRequest("StoreService", "buyExtraCoins", args);
        request.successHandler += onRemoteBuyExtraCoinsResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// Same pattern as BuyExtraCoins, applied to cash.
    /// </summary>
    public void BuyExtraCash(int extraId)
    {
        Amf3Array args = new Amf3Array();
        args.DenseArray.Add(extraId);

        AMFRequest request = new AMFRequest("StoreService", "buyExtraCash", args);
        request.successHandler += onRemoteBuyExtraCashResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }

    /// <summary>
    /// Maps a lives package id to a LivesService call: 1 refills lives, 2 adds a life slot and
    /// refills, 3 grants unlimited lives for 86400 s (24 × 3600) and 4 for 604800 s (7 × 86400).
    /// Every case uses onRemoteChangeLivesResponse.
    /// </summary>
    public void BuyExtraLives(int extraId)
    {
        Amf3Array args = new Amf3Array();
        AMFRequest request = null;

        //5 lives
        if (extraId == 1)
        {
            //no body
            request = new AMFRequest("LivesService", "refillLives", args);
            // Cases 1 and 2 send the empty placeholder body; cases 3 and 4 send the duration as
            // their only argument.
            args.DenseArray.Add(new Amf3Array().DenseArray);
        }

        //5-th life slot
        if (extraId == 2)
        {
            //no body
            request = new AMFRequest("LivesService", "addSlotAndRefill", args);
            args.DenseArray.Add(new Amf3Array().DenseArray);
        }

        //1 day unlimited
        if (extraId == 3)
        {
            //time in seconds
            args.DenseArray.Add(86400);
            request = new AMFRequest("LivesService", "addUnlimited", args);
        }

        //1 week unlimited
        if (extraId == 4)
        {
            //time in seconds
            args.DenseArray.Add(604800);
            request = new AMFRequest("LivesService", "addUnlimited", args);
        }

        // The handlers are attached once, after whichever branch built the request.
        request.successHandler += onRemoteChangeLivesResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);
    }


    /// <summary>
    /// Chooses the Facebook route when fbID is non-empty and the device route otherwise. Each route
    /// has its own hash, and the receipt goes in as the last path segment before the format suffix.
    /// </summary>
    public void SendVerifyPaymentRequest(string receipt)
    {
        string id = UserController.Instance.fbID;
        string token = UserController.Instance.fbToken;
        string deviceid = UserController.Instance.deviceID;

        string URL = serverAPIURL;
        if (!string.IsNullOrEmpty(id))
        {
            URL = URL + "verifyPayments/uid/" + id + "/token/" + token + "/hash/" +
                   Common.Md5Sum(id + token + ServerController.Instance.gameSecret) + "/receipt/" + receipt;
        }
        else
        {
            URL = URL + "verifyMobilePayments/device_id/" + deviceid + "/hash/" +
                   Common.Md5Sum(deviceid + ServerController.Instance.gameSecret) + "/receipt/" + receipt;
        }
        URL = URL + serverAPIFORMAT;
        try
        {
            WWWSingleton.Instance.RunRequestGetString(URL, new EventHandlerWWWString(VerifyPaymentIOSCallback));
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.LogError("[ServerController] [SendVerifyPaymentRequest] Exception! Message = " + exc.Message);
        }
    }

    /// <summary>
    /// Android variant. It POSTs a form instead of putting the data in the path, with the same
    /// Facebook-or-device choice and the same hashes. The order id, package id, original purchase
    /// JSON and signature travel as form fields.
    /// </summary>
    public void SendVerifyAndroidPaymentRequest(string orderId, string packageId, string originalJson, string signature)
    {
        string id = UserController.Instance.fbID;
        string token = UserController.Instance.fbToken;
        string deviceid = UserController.Instance.deviceID;

        string URL = serverAPIURL;
        WWWForm form = new WWWForm();

        if (!string.IsNullOrEmpty(id))
        {
            URL = URL + "verifyAndroidPayments";
            form.AddField("uid", id);
            form.AddField("token", token);
            form.AddField("hash", Common.Md5Sum(id + token + ServerController.Instance.gameSecret));
            form.AddField("order_id", orderId);
            form.AddField("package_id", packageId);
            form.AddField("json_sig", originalJson);
            form.AddField("signature", signature);
        }
        else
        {
            URL = URL + "verifyAndroidMobilePayments";
            UnityEngine.Debug.Log("request " + URL);
            form.AddField("device_id", deviceid);
            form.AddField("hash", Common.Md5Sum(deviceid + ServerController.Instance.gameSecret));
            form.AddField("order_id", orderId);
            form.AddField("package_id", packageId);
            form.AddField("json_sig", originalJson);
            form.AddField("signature", signature);

            UnityEngine.Debug.Log("device_id " + deviceid);
            UnityEngine.Debug.Log("order_id " + orderId + " | package_id " + packageId);
            UnityEngine.Debug.Log("json_sig " + originalJson + " | signature " + signature);
        }
        // The POST has no path suffix, so the JSON format is requested through this field instead.
        form.AddField("format", "json");

        try
        {
            // Shares VerifyPaymentIOSCallback with the iOS route, so OnPurchaseVerified fires for
            // both platforms.
            WWWSingleton.Instance.RunRequestPostString(URL, form, new EventHandlerWWWString(VerifyPaymentIOSCallback));
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.LogError("[ServerController] [SendVerifyAndroidPaymentRequest] Exception! Message = " + exc.Message);
        }
    }

    /// <summary>
    /// The reply replaces friendsRawData, and then FacebookController.GetFBFriends runs.
    /// </summary>
    public void RefreshFriends()
    {
        Amf3Array args = new Amf3Array();
        //no body
        args.DenseArray.Add(new Amf3Array().DenseArray);

        AMFRequest request = new AMFRequest("FriendsService", "loadFriends", args);
        request.successHandler += onRemoteGetFriendsResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.url = serverAMFURL;
        _remoteManager.Call(request);

    }

    /// <summary>
    /// Registers the same data header that InitGameFB builds, with a caller-supplied id and
    /// password under the fbId key.
    /// </summary>
    private void setAMFHeader(string id, string pass)
    {
        Amf3Object header = new Amf3Object();
        header["fbId"] = id;
        header["password"] = pass;
        AMFRequest.addGlobalHeader("data", false, header);
    }

    /// <summary>
    /// Parses the init reply. Each section is checked for presence and JSON type, applied if it is
    /// valid, and otherwise logged as a warning and skipped. InitGameFB is called whatever was
    /// found.
    /// </summary>
    private void InitFBUserCallback(string data)
    {
        // Disarmed first, so a slow reply that still arrives stops the watchdog even if parsing
        // below throws.
        doTimeoutCheck = false;
        bool isFieldsCorrect = false;

        JSONObject serverResult = new JSONObject(data);
        if (serverResult.HasField("userData") && serverResult["userData"].type == JSONObject.Type.OBJECT)
        {
            JSONObject userDataObject = serverResult["userData"];
            if (userDataObject.HasField("userId") && userDataObject["userId"].type == JSONObject.Type.STRING)
            {
                isFieldsCorrect = true;
            }
            else
            {
                UnityEngine.Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [userId] not found or TYPE is incorrect");
            }
        }

        // The dailyBonus object and the paymentPackages array are passed to GameController
        // unchanged.
        if (serverResult.HasField("dailyBonus") && serverResult["dailyBonus"].type == JSONObject.Type.OBJECT)
        {
            GameController.Instance.DailyBonusInit(serverResult["dailyBonus"]);
        }
        else
        {
            UnityEngine.Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [dailyBonus] not found or TYPE is incorrect");
        }
        if (serverResult.HasField("paymentPackages") && serverResult["paymentPackages"].type == JSONObject.Type.ARRAY)
        {
            GameController.Instance.PaymentPackagesInit(serverResult["paymentPackages"]);
        }
        else
        {
            UnityEngine.Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [paymentPackages] not found or TYPE is incorrect");
        }

        if (serverResult.HasField("gameServer") && serverResult["gameServer"].type == JSONObject.Type.STRING)
        {
            string serverAddress = serverResult["gameServer"].str;
            // Forces https: a gameServer value ending in gateway.php gives an https AMF URL, and
            // the resources URL is the same address with gateway.php replaced by resources. If the
            // field is missing, serverAMFURL keeps its old value, which is empty after Initialize.
            serverAMFURL = serverAddress.Replace("http:", "https:");

            serverRecourcesURL = serverAMFURL.Replace("gateway.php", "resources");
        }
        else
        {
            UnityEngine.Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [gameServer] not found or TYPE is incorrect");
        }

        // Continues the chain even when fields were missing. The AMF call then uses whatever
        // serverAMFURL holds.
        InitGameFB();
    }



    /// <summary>
    /// Device counterpart of InitFBUserCallback. It also stores the server's userId as mobileID and
    /// reads livesXpromoUrl into Config.
    /// </summary>
    private void InitMobileUserCallback(string data)
    {
        doTimeoutCheck = false;

        JSONObject serverResult = new JSONObject(data);
        if (serverResult.HasField("userData") && serverResult["userData"].type == JSONObject.Type.OBJECT)
        {
            JSONObject userDataObject = serverResult["userData"];
            if (userDataObject.HasField("userId") && userDataObject["userId"].type == JSONObject.Type.STRING)
            {
                // Must happen before InitGameMobile, which derives the AMF password from mobileID.
                UserController.Instance.mobileID = userDataObject["userId"].str;
            }
            else
            {
                UnityEngine.Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [userId] not found or TYPE is incorrect");
            }
        }
        if (serverResult.HasField("dailyBonus") && serverResult["dailyBonus"].type == JSONObject.Type.OBJECT)
        {
            GameController.Instance.DailyBonusInit(serverResult["dailyBonus"]);
        }
        else
        {
            UnityEngine.Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [dailyBonus] not found or TYPE is incorrect");
        }
        if (serverResult.HasField("paymentPackages") && serverResult["paymentPackages"].type == JSONObject.Type.ARRAY)
        {
            GameController.Instance.PaymentPackagesInit(serverResult["paymentPackages"]);
        }
        else
        {
            UnityEngine.Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [paymentPackages] not found or TYPE is incorrect");
        }
        if (serverResult.HasField("gameServer") && serverResult["gameServer"].type == JSONObject.Type.STRING)
        {
            string serverAddress = serverResult["gameServer"].str;
            serverAMFURL = serverAddress.Replace("http:", "https:");
            serverRecourcesURL = serverAMFURL.Replace("gateway.php", "resources");
        }
        else
        {
            UnityEngine.Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [gameServer] not found or TYPE is incorrect");
        }

        if (serverResult.HasField("livesXpromoUrl") && serverResult["livesXpromoUrl"].type == JSONObject.Type.STRING)
        {
            Config.livesXpromoUrl = serverResult["livesXpromoUrl"].str;
        }
        else
        {
            UnityEngine.Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [livesXpromoUrl] not found or TYPE is incorrect");
        }

        InitGameMobile();
    }

    /// <summary>
    /// A merge counts as successful only when userData is the boolean true. Success clears
    /// mobileID, the level status and controllerInited, destroys the object named Controllers and
    /// reloads the Start scene, so startup runs again under the merged account.
    /// </summary>
    private void MergeMobileToFBCallback(string data)
    {
        JSONObject serverResult = new JSONObject(data);
        if (serverResult.HasField("userData") && (serverResult["userData"].type == JSONObject.Type.BOOL) && serverResult["userData"].b == true)
        {
            UserController.Instance.mobileID = string.Empty;
            GameController.Instance.levelFinishedStatus = String.Empty;
            GameController.Instance.controllerInited = false;
            GameObject controllers = GameObject.Find("Controllers");
            if (controllers != null)
            {
                Destroy(controllers);
            }
            Application.LoadLevel("Start");
        }
        else
        {
            UnityEngine.Debug.LogWarning("[ServerController] [MergeMobileToFBCallback] userData not present in answer or has error");
        }

    }

    /// <summary>
    /// Moves the progress bar to 80 and hands the reply to a coroutine, so the setup below can wait
    /// between steps instead of running in a single frame.
    /// </summary>
    private void onRemoteInitGameResponse(object data)
    {
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 80;
        }
        StartCoroutine(InitGameDelay(data));
    }

    /// <summary>
    /// Resolves each named section of the initGame reply and loads them in a fixed order: Config
    /// first, then areas, levels and boosters into GameController, then user data and lives into
    /// UserController. The store product request and, for Facebook users, the friend fetch follow.
    /// The short waits spread this work over several frames.
    /// </summary>
    private IEnumerator InitGameDelay(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        Amf3Object userData = (Amf3Object)Amf.Resolver.Resolve(result, new string[] { "userData" });

        Amf3Array config = (Amf3Array)Amf.Resolver.Resolve(result, new string[] { "config" });
        Amf3Array lives = (Amf3Array)Amf.Resolver.Resolve(result, new string[] { "lives" });
        Amf3Array areas = (Amf3Array)Amf.Resolver.Resolve(result, new string[] { "areas" });
        Amf3Array levels = (Amf3Array)Amf.Resolver.Resolve(result, new string[] { "levels" });
        Amf3Array boosters = (Amf3Array)Amf.Resolver.Resolve(result, new string[] { "boosters" });
        Amf3Array locale = (Amf3Array)Amf.Resolver.Resolve(result, new string[] { "locale" });
        // friendsRawData is set here but only used after the later GetFBFriends call.
        GameController.Instance.friendsRawData = (Amf3Array)Amf.Resolver.Resolve(result, new string[] { "friends" });

        Config.Init(config);
        yield return new WaitForSeconds(0.05f);
        GameController.Instance.LocationsInit(areas);
        GameController.Instance.LevelsInit(levels);
        GameController.Instance.BoostersInit(boosters);
        UserController.Instance.FillData(userData);
        UserController.Instance.InitLives(lives);


        yield return new WaitForSeconds(0.05f);
        StoreController.Instance.RequestProductList();
        yield return new WaitForSeconds(0.05f);
        if (UserController.Instance.isFB)
        {
            FacebookController.Instance.GetFBFriends();
        }
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 100;
        }
        yield return new WaitForSeconds(0.2f);
        // Device users are marked ready at once. For Facebook users, if nothing has set
        // controllerInited during the waits, it is forced true after five more seconds.
        if (!UserController.Instance.isFB)
        {
            GameController.Instance.controllerInited = true;
        }

        if (!GameController.Instance.controllerInited)
        {
            yield return new WaitForSeconds(5f);
            GameController.Instance.controllerInited = true;
        }

        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 100;
        }

        // A player with maxLevel below 2 skips the map. The dialog background is made opaque, the
        // first loading screen is hidden, level 1 is chosen, the attempt is counted, a life is
        // removed on the server and LevelScene loads. The yield break skips the map logic below.
        if (UserController.Instance.maxLevel < 2)
        {
            UISprite mySprite = DialogsController.Instance.dialogs.dialogsBackground.GetComponent<UISprite>();
            mySprite.alpha = 1.0f;
            NGUITools.SetActive(DialogsController.Instance.dialogs.dialogsBackground, true);

            // Each wait lets the opaque background render before the loader is hidden and the
            // scene change begins.
            yield return new WaitForEndOfFrame();

            DialogsController.Instance.HideFirstLoading();

            yield return new WaitForEndOfFrame();

            GameController.Instance.startLevel = 1;
            UserController.Instance.currentLevel = 1;
            UserController.Instance.attemptsPerSession++;
                    
            ServerController.Instance.RemoveLive();

            GameController.Instance.LoadLevel("LevelScene", 0.1f);
            yield break;
        }


        // Players above level 20 first download map backgrounds. The ready flag is reset to 0 and
        // CheckBackgroundDownload is subscribed before GetBackgroundIfNeeded starts, so progress
        // events and the final map load both go through that method. Levels 2 to 20 load the map
        // at once.
        if (UserController.Instance.maxLevel > 20)
        {
            PlayerPrefs.SetInt("map_backgrounds_ready_09_2014", 0);
            GameController.Instance.backgroundUpdate += CheckBackgroundDownload;
            GameController.Instance.GetBackgroundIfNeeded();
            if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
            {
                GameController.Instance.firstLoader.loadingCapsule.currentScore = 100;
            }

        }
        else
        {
            //static background
            StartCoroutine(LoadMapInDelay(0));
        }
    }

    /// <summary>
    /// Runs on each GameController.backgroundUpdate. It turns the full progress bar into a download
    /// bar, adds 8 per update capped at 100 (96 becomes 100, not 104) and, once the ready flag
    /// reads 1, loads the map after 0.3 s. Without a first loader it returns before any of this, so
    /// no map load starts from here.
    /// </summary>
    private void CheckBackgroundDownload()
    {
        if (GameController.Instance.firstLoader == null || GameController.Instance.firstLoader.loadingCapsule == null)
        {
            return;
        }

        // The bar is at 100 from InitGameDelay when the first update arrives. If the backgrounds
        // are not ready yet, it is reset and relabelled Downloading....
        if (GameController.Instance.firstLoader.loadingCapsule.currentScore == 100)
        {
            if (!PlayerPrefs.HasKey("map_backgrounds_ready_09_2014") || PlayerPrefs.GetInt("map_backgrounds_ready_09_2014") == 0)
            {
                GameController.Instance.firstLoader.loadingCapsule.Reset();
                GameController.Instance.firstLoader.loadingCapsule.loading.text = "Downloading...";
            }
        }

        GameController.Instance.firstLoader.loadingCapsule.currentScore += 8;
        if (GameController.Instance.firstLoader.loadingCapsule.currentScore > 100)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 100;
        }
        if (PlayerPrefs.HasKey("map_backgrounds_ready_09_2014") && PlayerPrefs.GetInt("map_backgrounds_ready_09_2014") == 1)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 100;
            StartCoroutine(LoadMapInDelay(0.3f));
        }
    }

    /// <summary>
    /// If PlayerPrefs holds a saved level above 0, that level loads directly and the map is
    /// skipped. Otherwise the key is written as 0 and saved, and after the optional delay the
    /// loader is hidden and MapScene loads with levelFinishedStatus set to firstload.
    /// </summary>
    private IEnumerator LoadMapInDelay(float delay = 0)
    {
        if (PlayerPrefs.HasKey("levelSaved") && PlayerPrefs.GetInt("levelSaved") > 0)
        {
            GameController.Instance.startLevel = PlayerPrefs.GetInt("levelSaved");
            GameController.Instance.LoadLevel("LevelScene", 0.1f);
            yield break;
        }
        else
        {
            PlayerPrefs.SetInt("levelSaved", 0);
            PlayerPrefs.Save();
        }

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        DialogsController.Instance.HideFirstLoading();

        // Waits one frame so the loader is hidden before the scene change starts.
        yield return new WaitForEndOfFrame();

        GameController.Instance.levelFinishedStatus = "firstload";

        GameController.Instance.LoadLevel("MapScene", 0.1f);
    }

    /// <summary>
    /// Resolve returns object, so the reply's coins and cash must be boxed ints or the casts throw.
    /// </summary>
    private void onRemoteSaveLevelResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        UserController.Instance.Coins = (int)Amf.Resolver.Resolve(result, new string[] { "coins" });
        UserController.Instance.Cash = (int)Amf.Resolver.Resolve(result, new string[] { "cash" });
    }

    /// <summary>
    /// The getLives reply has flat fields. They are copied into a new keyed Amf3Array with the same
    /// five keys, so InitLives receives the same shape as the nested lives data other replies send,
    /// and OnLivesRefresh is raised afterwards.
    /// </summary>
    private void onRemoteGetLivesResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        int lives = (int)Amf.Resolver.Resolve(result, new string[] { "lives" });
        int lifeSlots = (int)Amf.Resolver.Resolve(result, new string[] { "lifeSlots" });
        int lifeTimeDelta = (int)Amf.Resolver.Resolve(result, new string[] { "lifeTimeDelta" });
        int lifeTimeLeft = (int)Amf.Resolver.Resolve(result, new string[] { "lifeTimeLeft" });
        int freeLives = (int)Amf.Resolver.Resolve(result, new string[] { "freeLives" });
        Amf3Array livesData = new Amf3Array();
        livesData.Add("lives", lives);
        livesData.Add("lifeSlots", lifeSlots);
        livesData.Add("lifeTimeDelta", lifeTimeDelta);
        livesData.Add("lifeTimeLeft", lifeTimeLeft);
        livesData.Add("freeLives", freeLives);

        UserController.Instance.InitLives(livesData);
        if (OnLivesRefresh != null)
        {
            try
            {
                OnLivesRefresh();
            }
            catch (Exception exc)
            {
                UnityEngine.Debug.LogWarning("OnLivesRefresh Exception: " + exc.Message);
            }
        }
    }

    /// <summary>
    /// Raises OnLivesRefresh without asking the server, for callers that changed lives locally.
    /// </summary>
    public void OnLivesInitedFake()
    {
        if (OnLivesRefresh != null)
        {
            try
            {
                OnLivesRefresh();
            }
            catch (Exception exc)
            {
                UnityEngine.Debug.LogWarning("OnLivesRefresh Exception: " + exc.Message);
            }
        }
    }

    /// <summary>
    /// The change replies nest the new lives state under lives, and it goes straight to InitLives.
    /// No OnLivesRefresh is raised on this path.
    /// </summary>
    private void onRemoteChangeLivesResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        Amf3Array lives = (Amf3Array)Amf.Resolver.Resolve(result, new string[] { "lives" });
        UserController.Instance.InitLives(lives);

    }

    private void onRemoteGetGiftResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        GiftsController.Instance.getGiftResponce = true;
    }

    /// <summary>
    /// Peels nested Amf3Wrapper layers until it reaches the value inside. The result must then be
    /// an Amf3Array, or the cast throws.
    /// </summary>
    private void onRemoteRefreshItemsResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        while (result is Amf.Amf3Wrapper)
        {
            result = ((Amf.Amf3Wrapper)result).Content;
        }
        Amf3Array boosters = (Amf3Array)result;
        GameController.Instance.BoostersInit(boosters);
    }

    /// <summary>
    /// Only notifies subscribers; nothing from the reply is applied here.
    /// </summary>
    private void onRemoteUseBoosterResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        if (OnBusterBought != null)
        {
            try
            {
                OnBusterBought();
            }
            catch (Exception exc)
            {
                UnityEngine.Debug.LogWarning("OnBusterBought Exception: " + exc.Message);
            }
        }
    }

    /// <summary>
    /// Same unwrap pattern. The resulting area list replaces the player's areas through
    /// UpdateAreas.
    /// </summary>
    private void onRemoteUnlockZoneResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        while (result is Amf.Amf3Wrapper)
        {
            result = ((Amf.Amf3Wrapper)result).Content;
        }
        Amf3Array areas = (Amf3Array)result;
        UserController.Instance.UpdateAreas(areas);
    }


    /// <summary>
    /// The unwrapped reply must be an array whose keyed part holds coins as an int.
    /// </summary>
    private void onRemoteAddCoinsResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        while (result is Amf.Amf3Wrapper)
        {
            result = ((Amf.Amf3Wrapper)result).Content;
        }
        Amf3Array content = (Amf3Array)result;
        UserController.Instance.Coins = (int)content.AssociativeArray["coins"];
    }

    /// <summary>
    /// Same as onRemoteAddCoinsResponse, but reads cash.
    /// </summary>
    private void onRemoteAddCashResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        while (result is Amf.Amf3Wrapper)
        {
            result = ((Amf.Amf3Wrapper)result).Content;
        }
        Amf3Array content = (Amf3Array)result;
        UserController.Instance.Cash = (int)content.AssociativeArray["cash"];
    }

    /// <summary>
    /// The store reply carries the new coins total after the package is applied.
    /// </summary>
    private void onRemoteBuyExtraCoinsResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        while (result is Amf.Amf3Wrapper)
        {
            result = ((Amf.Amf3Wrapper)result).Content;
        }
        Amf3Array content = (Amf3Array)result;
        UserController.Instance.Coins = (int)content.AssociativeArray["coins"];
    }

    /// <summary>
    /// The store reply carries the new cash total after the package is applied.
    /// </summary>
    private void onRemoteBuyExtraCashResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        while (result is Amf.Amf3Wrapper)
        {
            result = ((Amf.Amf3Wrapper)result).Content;
        }
        Amf3Array content = (Amf3Array)result;
        UserController.Instance.Cash = (int)content.AssociativeArray["cash"];
    }

    /// <summary>
    /// Handles replies to both payment verification routes. It parses the JSON, warns when result
    /// is missing or not an array, then passes verifyResult to any OnPurchaseVerified subscribers.
    /// </summary>
    private void VerifyPaymentIOSCallback(string data)
    {
        string verifyResult = "1";
        JSONObject serverResult = new JSONObject(data);

        if (!serverResult.HasField("result") || serverResult["result"].type != JSONObject.Type.ARRAY)
        {
            UnityEngine.Debug.LogWarning("[ServerController] [VerifyPaymentIOSCallback] Field [result] not found or TYPE is incorrect");
        }
        if (OnPurchaseVerified != null)
        {
            OnPurchaseVerified(verifyResult);
        }
    }

    /// <summary>
    /// The reply's userData goes through FillData, the same full fill used at startup.
    /// </summary>
    private void onRemoteBuyValueResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        Amf3Object userData = (Amf3Object)Amf.Resolver.Resolve(result, new string[] { "userData" });
        UserController.Instance.FillData(userData);
    }

    /// <summary>
    /// Stores the unwrapped friends list as raw data, then asks FacebookController to fetch
    /// friends.
    /// </summary>
    private void onRemoteGetFriendsResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        while (result is Amf.Amf3Wrapper)
        {
            result = ((Amf.Amf3Wrapper)result).Content;
        }
        Amf3Array friends = (Amf3Array)result;
        GameController.Instance.friendsRawData = friends;
        FacebookController.Instance.GetFBFriends();
    }

    /// <summary>
    /// Uses UpdateExtra, not FillData, so this path refreshes the profile fields that routine
    /// covers rather than the full startup fill.
    /// </summary>
    private void onUpdateProfileResponse(object data)
    {
        object result = ((AMFResponse)data).body.Content;
        Amf3Object userData = (Amf3Object)Amf.Resolver.Resolve(result, new string[] { "userData" });
        Amf3Array lives = (Amf3Array)Amf.Resolver.Resolve(result, new string[] { "lives" });

        UserController.Instance.UpdateExtra(userData);
        UserController.Instance.InitLives(lives);
    }

    /// <summary>
    /// Failure handler for every AMF request in this class. It logs the payload, hides the loading
    /// indicator and shows the connection-problem dialog with its localisation keys. The watchdog
    /// flag is left as it is.
    /// </summary>
    private void onRemoteFail(object data)
    {
        UnityEngine.Debug.LogError("[onRemoteFail] data = " + data);

        DialogsController.Instance.HideLoading();
        ConnectionProblemDialog d = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
        d.title = "Dialogs.System.TitleConnectionProblem";
        d.message = "Dialogs.System.DescriptionConnectionProblem";
        DialogsController.Instance.Show(d.gameObject);

    }


    /// <summary>
    /// Coroutine; it must be started with StartCoroutine. Any reply from the API base counts as
    /// connectivity: no error, or an error mentioning 404 or FileNotFoundException, since the
    /// server answered. Otherwise it retries once after 0.5 s with the same test and sets
    /// internetConnected to false only if both attempts fail.
    /// </summary>
    public IEnumerator CheckInternetConnection()
    {
        UnityEngine.Debug.Log("[CheckInternetConnection]");

        string html = string.Empty;
        WWW cn = new WWW(serverAPIURL);

        yield return cn;

        UnityEngine.Debug.LogWarning("cn = " + cn.error);
        if (cn.error == null || cn.error.IndexOf("404") >= 0 || cn.error.IndexOf("FileNotFoundException") >= 0)
        {
            GameController.Instance.internetConnected = true;
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            cn = new WWW(serverAPIURL);
            yield return cn;

            UnityEngine.Debug.LogWarning("cn 2 = " + cn.error);
            if (cn.error == null || cn.error.IndexOf("404") >= 0 || cn.error.IndexOf("FileNotFoundException") >= 0)
            {
                GameController.Instance.internetConnected = true;
            }
            else
            {
                GameController.Instance.internetConnected = false;
            }
        }
    }


    /// <summary>
    /// Keeps this object, and the RemoteManager on the same GameObject, alive across scene loads,
    /// so the endpoints and the event subscriptions persist.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    /// <summary>
    /// Counts the init watchdog down by frame time. On reaching zero it disarms first, so the
    /// dialog is shown only once per armed period.
    /// </summary>
    void Update()
    {
        if (doTimeoutCheck && timeOutCounter > 0)
        {
            timeOutCounter -= Time.deltaTime;
            if (timeOutCounter <= 0.0f)
            {
                doTimeoutCheck = false;
                ConnectionProblemDialog d = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
                d.title = "Dialogs.System.TitleConnectionProblem";
                d.message = "Dialogs.System.DescriptionConnectionProblem";
                DialogsController.Instance.Show(d.gameObject);
            }
        }
    }

    /// <summary>
    /// Clears the static reference only when this is the registered instance, so destroying another
    /// copy does not drop the live one. isAlive is set to false in either case.
    /// </summary>
    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
        isAlive = false;
    }
}

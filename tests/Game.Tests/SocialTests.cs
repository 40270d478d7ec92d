using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using GameServerStub;
using Prime31;
using UnityEngine;
using Xunit;

// The Facebook jobs through the program as it runs (the scene tables from start/, the stand-in server
// in-process, the frame loop), by the taps a player types, with the test identity and its friends in the
// Facebook stand-in's settings file (Prime31/facebook.json): Sam and Alex play the game, Robin and Kim
// can be invited, Sam sent a life and Alex moves.
public class SocialTests : ProgramRun
{
	const string Me = "100000000000010", Sam = "100000000000001", Alex = "100000000000002";

	public SocialTests()
	{
		server.Start();
	}

	/// <summary>
	/// A player the server knows, made by the game's own init call ("init/uid/ID" for a Facebook player,
	/// "initMobi/device_id/ID" for a guest), past maxLevel - 1 levels with that score on each.
	/// </summary>
	PlayerState ServerPlayer(string init, string id, int maxLevel, int score)
	{
		using (var http = new HttpClient())
			http.GetStringAsync(server.Origin + "/api/game/" + init + "/" + id + "/token/t/hash/h/format/json").Wait();
		PlayerState player = server.FindPlayer(id);
		player.MaxLevel = player.CurrentLevel = maxLevel;
		for (int level = 1; level < maxLevel; level++) player.Best[level] = new[] { score, 2 };
		return player;
	}

	PlayerState FacebookPlayer(string fbId, int maxLevel, int score)
	{
		return ServerPlayer("init/uid", fbId, maxLevel, score);
	}

	/// <summary>The stand-in's settings file changed by edit, for this run.</summary>
	void FacebookSettings(Action<JsonObject> edit)
	{
		JsonObject settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Prime31", "facebook.json"))).AsObject();
		edit(settings);
		string file = Path.Combine(data, "facebook.json");
		Directory.CreateDirectory(data);
		File.WriteAllText(file, settings.ToJsonString());
		Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FILE", file);
	}

	// The map with its icons placed and no dialog open (the controllers are only looked at while alive).
	static bool OnMap()
	{
		return GameController.isAlive && GameController.Instance.sceneName == "map" && Shown("Levelicon")
			&& GameObject.Find("DialogsController") != null && DialogsController.Instance.OpenedDialogs == 0;
	}

	// Waits until the named object is shown and every open dialog takes taps, then taps it.
	static void Tap(string name, int index = 1)
	{
		Assert.True(Host.RunUntil(() => Host.Objects.Count(go => go.name == name && go.activeInHierarchy) >= index
			&& UnityEngine.Object.FindObjectsOfType<DialogsParent>().All(d => d.dialogClickAllowed || !d.gameObject.activeInHierarchy), 10f), name + " not shown");
		Assert.True(Session.Tap(name, index));
	}

	// A run from the start up to the sign-in choice.
	void Start()
	{
		Session.Start(server.Origin, data);
		Assert.True(Host.RunUntil(() => Opened("GametypeDialog"), 10f));
	}

	// A run signed in from the sign-in choice, up to the map.
	void SignInToMap()
	{
		Start();
		Tap("FacebookButton");
		Assert.True(Host.RunUntil(OnMap, 30f));
	}

	[Fact]
	public void SignInFromTheChoiceStartsTheGameAsTheFacebookPlayer()
	{
		Start();
		Tap("FacebookButton");

		// A new player: the game starts level 1 at once, on the player the server made for the Facebook id.
		Assert.True(Host.RunUntil(() => InLevel(1), 30f));
		Assert.True(UserController.Instance.isFB);
		Assert.Equal(Me, UserController.Instance.fbID);
		Assert.Equal("Test Player", UserController.Instance.fbNAME);
		Assert.Equal(1, PlayerPrefs.GetInt("isFB"));
		Assert.Equal(4, server.FindPlayer(Me).Lives);   // level 1's life, taken through the Facebook header
		Assert.Null(server.FindPlayer(SystemInfo.deviceUniqueIdentifier));
	}

	[Fact]
	public void AGuestSigningInLaterIsMergedAndTheGameRestartsAsThatUser()
	{
		PlayerState guest = ServerPlayer("initMobi/device_id", SystemInfo.deviceUniqueIdentifier, 3, 1200);
		guest.Coins = 700;
		Start();
		Tap("GuestButton");
		Assert.True(Host.RunUntil(OnMap, 30f));
		Assert.Equal(guest.UserId, UserController.Instance.mobileID);

		var loaded = new List<string>();
		Action<string> onLoad = loaded.Add;
		Host.SceneLoaded += onLoad;
		try
		{
			Tap("FacebookButton");       // the map's: the sign-in dialog
			Tap("FacebookButton", 2);    // the dialog's
			Assert.True(Host.RunUntil(() => loaded.Contains("MapScene") && OnMap(), 30f));
		}
		finally
		{
			Host.SceneLoaded -= onLoad;
		}

		Assert.Equal("Start", loaded[0]);
		Assert.True(UserController.Instance.isFB);
		Assert.Equal("", UserController.Instance.mobileID);
		Assert.Null(server.FindPlayer(SystemInfo.deviceUniqueIdentifier));
		PlayerState player = server.FindPlayer(Me);
		Assert.Same(guest, player);
		Assert.Equal(3, UserController.Instance.maxLevel);
		Assert.Equal(700, UserController.Instance.Coins);
	}

	[Fact]
	public void TheNextStartLogsInWithoutAsking()
	{
		FacebookPlayer(Me, 3, 1500);
		SignInToMap();
		Host.Quit();

		Session.Start(server.Origin, data);
		bool asked = false;
		Assert.True(Host.RunUntil(() => (asked |= Opened("GametypeDialog")) || OnMap(), 30f));
		Assert.False(asked);
		Assert.True(UserController.Instance.isFB);
		Assert.Equal(3, UserController.Instance.maxLevel);
	}

	[Fact]
	public void WithNoIdentityTheLoginFailsBackToTheSignInChoice()
	{
		FacebookSettings(settings => settings.Remove("id"));
		Start();
		Tap("FacebookButton");

		Assert.False(Opened("GametypeDialog"));
		Assert.True(Host.RunUntil(() => Opened("GametypeDialog") && Shown("GuestButton"), 5f));
		Assert.False(UserController.Instance.isFB);
		Assert.False(PlayerPrefs.HasKey("isFB"));
		Tap("GuestButton");
		Assert.True(Host.RunUntil(() => InLevel(1), 30f));
	}

	[Fact]
	public void FriendsShowOnTheMapsLevelIconsAndInTheLevelDialogsTopPlayers()
	{
		FacebookPlayer(Me, 3, 1500);
		FacebookPlayer(Sam, 6, 1800);
		FacebookPlayer(Alex, 3, 900);
		SignInToMap();

		// Each friend stands on the last level passed (Sam beyond the player's icons), the player on the current level.
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<LeveliconFriendManager>().Length == 3, 5f));
		var markers = UnityEngine.Object.FindObjectsOfType<LeveliconFriendManager>().ToDictionary(m => m.friendData.fid);
		Assert.Equal(2, markers[Alex].transform.parent.GetComponent<LevelIconManager>().levelID);
		Assert.Equal(3, markers[Me].transform.parent.GetComponent<LevelIconManager>().levelID);
		Assert.True(markers[Sam].friendAlone);
		Assert.Equal(new[] { "FriendIconButton", "FriendIconButton 2" }, Session.Tappable().Where(n => n.StartsWith("Friend")));

		// Level 1's top players by score, then friends to invite.
		Tap("Levelicon");
		Assert.True(Host.RunUntil(() => Opened("LevelDialog"), 5f));
		Player[] lines = UnityEngine.Object.FindObjectsOfType<LevelDialog>()[0].playersLines;
		Assert.Equal(new[] { Sam, Me, Alex }, lines.Take(3).Select(line => line.friend.friend.fid));
		Assert.Equal(new[] { 1800, 1500, 900 }, lines.Take(3).Select(line => line.friend.points));
		Assert.Equal(new[] { "invitable-000001", "invitable-000002" }, lines.Skip(3).Select(line => line.friend.friend.fid).OrderBy(id => id));
		Assert.All(lines.Skip(3), line => Assert.Equal("INVITE", line.score.text));

		Tap("PlayerButton1");   // Sam: a life
		FacebookGameRequestContent life = Assert.Single(FacebookStandIn.GameRequests);
		Assert.Equal(new[] { Sam }, life.recipients);
		Assert.Contains("\"life\"", life.data);
		Host.Run(3f);           // the rows take taps again
		Tap("PlayerButton4");   // an invite: the share dialog
		Assert.Single(FacebookStandIn.Shares);
	}

	[Fact]
	public void AFriendPassedOnALevelIsShownAfterIt()
	{
		FacebookPlayer(Me, 7, 1500);
		FacebookPlayer(Alex, 7, 900);
		SignInToMap();
		Tap("Levelicon", 7);
		Tap("PlayButton");
		Assert.True(Host.RunUntil(() => InLevel(7), 20f));

		// Level 7's fixed colours: the column under each animal is one group.
		foreach (string cube in new[] { "Cube_99", "Cube_106" })
		{
			Assert.True(Host.RunUntil(() => GameLevelController.Instance.touchAllowed && CubesController.Instance.inDrop <= 0, 5f));
			Tap(cube);
		}

		Assert.True(Host.RunUntil(() => Opened("PassFriendDialog"), 20f));
		Assert.Equal(Alex, UnityEngine.Object.FindObjectsOfType<PassFriendDialog>()[0].friend.fid);
		Assert.Equal(8, server.FindPlayer(Me).MaxLevel);
		Tap("ShareButton");
		Assert.True(Host.RunUntil(() => GameController.Instance.sceneName == "map", 20f));
	}

	[Fact]
	public void TheGiftsDialogSendsAGiftAndAnInviteToTheChosenFriends()
	{
		FacebookSettings(settings => settings.Remove("appRequests"));
		FacebookPlayer(Me, 3, 1500);
		SignInToMap();

		// A life (the third giftable item after moves and the boomerang) to the installed friends, Alex unchosen.
		Tap("GiftsButton");
		Tap("SendGiftButton3");
		Tap("FriendCheckBox", 2);
		Tap("SendButton");
		FacebookGameRequestContent gift = Assert.Single(FacebookStandIn.GameRequests);
		Assert.Equal(new[] { Sam }, gift.recipients);
		Assert.Equal("{\"data\": {\"gift\": \"life\", \"qty\": 1} }", gift.data);

		// No gift received: the dialog asks to invite the friends who do not play.
		Tap("GiftsButton");
		Tap("ReceivedTab");
		Tap("AskFriendsButton");
		Tap("SendButton");
		FacebookGameRequestContent invite = FacebookStandIn.GameRequests[1];
		Assert.Equal(new[] { "invitable-000001", "invitable-000002" }, invite.recipients);
		Assert.Contains("\"invite\"", invite.data);
	}

	[Fact]
	public void ReceivedGiftsAreListedAndAcceptingOneGivesItAndDeletesTheRequest()
	{
		PlayerState me = FacebookPlayer(Me, 3, 1500);
		me.Lives = 3;
		me.RegenStart = now;
		int moves = me.Boosters["addmoves"];
		SignInToMap();

		Tap("GiftsButton");
		Tap("ReceivedTab");
		GiftsDialog dialog = UnityEngine.Object.FindObjectsOfType<GiftsDialog>()[0];
		Assert.True(Host.RunUntil(() => dialog.clickAllowed, 5f));
		Assert.Equal(new[] { "From Sam", "From Alex" }, UnityEngine.Object.FindObjectsOfType<GiftLineManager>().Select(line => line.title.text));

		Tap("GiftLineButton");      // Sam's life
		Assert.True(Host.RunUntil(() => GiftsController.Instance.gifts.Count == 1 && UserController.Instance.lives == 4, 5f));
		Assert.Equal(4, me.Lives);
		Tap("GiftLineButton", 2);   // Alex's moves
		Assert.True(Host.RunUntil(() => GiftsController.Instance.gifts.Count == 0, 5f));
		Assert.Equal(moves + 1, me.Boosters["addmoves"]);
		Tap("CloseButton");
		Assert.True(Host.RunUntil(OnMap, 2f));

		// The requests are gone from Facebook.
		FacebookController.Instance.GetActualGifts();
		Host.Run(0.5f);
		Assert.Empty(GiftsController.Instance.gifts);
	}

	[Fact]
	public void AGiftFromSomeoneNotAFriendIsListedUnderTheirName()
	{
		FacebookSettings(settings => settings["appRequests"].AsArray().Add(JsonNode.Parse(
			"{ \"id\": \"500000000000003_100000000000010\", \"from\": { \"id\": \"100000000000009\", \"name\": \"Pat\" }, \"data\": \"{\\\"data\\\": {\\\"gift\\\": \\\"life\\\"} }\" }")));
		FacebookPlayer(Me, 3, 1500);
		SignInToMap();

		Tap("GiftsButton");
		Tap("ReceivedTab");
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<GiftsDialog>()[0].clickAllowed, 5f));
		Assert.Equal(new[] { "From Sam", "From Alex", "From Pat" }, UnityEngine.Object.FindObjectsOfType<GiftLineManager>().Select(line => line.title.text));
	}

	// A search started while the friends' rows are still being built lists each friend once.
	[Fact]
	public void ASearchStartedWhileTheFriendsListIsBuiltListsEachFriendOnce()
	{
		FacebookPlayer(Me, 3, 1500);
		SignInToMap();
		Tap("GiftsButton");
		Tap("SendGiftButton3");
		Assert.True(Session.Tap("SearchButton"));
		Host.Run(1f);
		Assert.Equal(2, Host.Objects.Count(go => go.name == "FriendCheckBox" && go.activeInHierarchy));
	}

	// A gift that the refresh brings after the received list was first shown is listed when it is shown again.
	[Fact]
	public void TheReceivedListShownAgainHoldsAGiftThatCameSince()
	{
		FacebookSettings(settings => settings["appRequests"].AsArray().RemoveAt(1));
		FacebookPlayer(Me, 3, 1500);
		SignInToMap();
		Tap("GiftsButton");
		Tap("ReceivedTab");
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<GiftLineManager>().Length == 1, 5f));
		Tap("CloseButton");
		Assert.True(Host.RunUntil(OnMap, 2f));

		FacebookSettings(settings => { });
		Assert.True(Host.RunUntil(() => GiftsController.Instance.gifts.Count == 2, 60f));
		Tap("GiftsButton");
		Tap("ReceivedTab");
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<GiftsDialog>()[0].clickAllowed, 5f));
		Assert.Equal(new[] { "From Sam", "From Alex" }, UnityEngine.Object.FindObjectsOfType<GiftLineManager>().Select(line => line.title.text));
	}

	[Fact]
	public void LikeOpensTheGamesPage()
	{
		FacebookPlayer(Me, 3, 1500);
		SignInToMap();
		Tap("SettingsButton");
		Tap("LikeButton");
		Assert.Equal(new[] { "https://www.facebook.com/100000000000000" }, Host.OpenedUrls);
	}

	[Fact]
	public void LogOutLeadsBackToTheSignInChoice()
	{
		FacebookPlayer(Me, 3, 1500);
		SignInToMap();
		Tap("DebugLogoutButton");
		Host.Quit();

		Start();
		Assert.False(UserController.Instance.isFB);
		Assert.Contains("GuestButton", Session.Tappable());
	}
}

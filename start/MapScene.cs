// The "MapScene" scene: the draggable map (MapInit) with its backgrounds container and the level icons'
// container, the top panel's counters and buttons, the music, the story, the debug buttons, and the
// prefabs the map instantiates (the level-icon pack of ten, the friend marker). The map and pre-level
// tutorial panels are in every scene's dialogs panel (Scenes.GameScene).
using UnityEngine;

public static class MapScene
{
	public static void Build()
	{
		Table t = Scenes.GameScene("MapScene",
			DialogPrefabs.ConnectionProblemDialog(),
			DialogPrefabs.DailyBonusDialog(),
			DialogPrefabs.LevelDialog("LevelDialog"),
			DialogPrefabs.LevelDialog("LevelDialogPhone"),
			DialogPrefabs.NeedCoinsDialog(),
			DialogPrefabs.BuyExtraDialog("BuyExtraDialog"),
			DialogPrefabs.BuyExtraDialog("BuyExtraLivesDialog"),
			DialogPrefabs.FBloginDialog(),
			DialogPrefabs.GiftsDialog(),
			DialogPrefabs.SettingsDialogNew(),
			DialogPrefabs.SimpleMessageDialog(),
			DialogPrefabs.SelectFriendsDialog());

		t.Add("Map", "UI Root", typeof(MapInit), typeof(UIDraggablePanel), typeof(UIPanel));
		t.Add("MapBackgrounds", "Map", typeof(BoxCollider));
		t.Add("LevelPlaceholders", "Map");
		MapInit map = t.Get<MapInit>("Map");
		map.mapBackgroundsContainer = t["MapBackgrounds"];
		map.levelPlaceholdersContainer = t["LevelPlaceholders"].transform;
		map.placeholdersPack_pf = LevelIconPack();
		map.leveliconFriendPrefab = LevelIconFriend();

		t.Add("TopPanel", "UI Root");
		t.Add("CoinsButton", "TopPanel", typeof(CoinsButtonManager), typeof(BoxCollider));
		t.Add("CashButton", "TopPanel", typeof(CashButtonManager), typeof(BoxCollider));
		t.Add("LivesButton", "TopPanel", typeof(LivesManager), typeof(BoxCollider));
		// The lives count and, while lives are unlimited, their time left: one label its localization writes.
		LivesManager lives = t.Get<LivesManager>("LivesButton");
		lives.counter = t.Add("LivesCounter", "LivesButton", typeof(UILabel), typeof(UILocalize)).GetComponent<UILabel>();
		lives.counterLocalize = lives.counter.GetComponent<UILocalize>();
		t.Add("GiftsButton", "TopPanel", typeof(GiftsIconManager), typeof(BoxCollider));
		t.Add("FacebookButton", "TopPanel", typeof(FacebookButtonManager), typeof(BoxCollider));
		t.Add("SettingsButton", "TopPanel", typeof(SettingsButtonManager), typeof(BoxCollider));
		t.Get<Loader>("MapScene").topPanel = t["TopPanel"];
		CloseSettingsDialogButtonManager close = t.Add("CloseSettingsButton", "UI Root", typeof(CloseSettingsDialogButtonManager), typeof(UISprite), typeof(BoxCollider)).GetComponent<CloseSettingsDialogButtonManager>();
		close.button = close.GetComponent<UISprite>();
		close.collider = close.GetComponent<BoxCollider>();
		t.Add("Music", "UI Root", typeof(MusicManager));
		Story(t);

		// The debug buttons: the on-screen console (on the map's Loader object, hidden) and the Facebook logout.
		t["MapScene"].AddComponent<Console>().enabled = false;
		t.Add("DebugConsoleButton", "UI Root", typeof(DebugConsoleButton), typeof(BoxCollider));
		t.Add("DebugLogoutButton", "UI Root", typeof(DebugFBlogoutButton), typeof(BoxCollider));
	}

	/// <summary>
	/// The story icon and the story (hidden until the icon shows it): its three pictures (a tap on them
	/// moves on), the text, the arrows and the close button.
	/// </summary>
	static void Story(Table t)
	{
		t.Add("Story", "UI Root", typeof(StoryManager), typeof(BoxCollider));
		StoryManager story = t.Get<StoryManager>("Story");
		story.background1 = t.Add("StoryPicture1", "Story", typeof(UITexture)).GetComponent<UITexture>();
		story.background2 = t.Add("StoryPicture2", "Story", typeof(UITexture)).GetComponent<UITexture>();
		story.background3 = t.Add("StoryPicture3", "Story", typeof(UITexture)).GetComponent<UITexture>();
		story.description = t.Add("StoryText", "Story", typeof(UILabel), typeof(UILocalize)).GetComponent<UILabel>();
		story.leftButton = StoryArrow(t, "StoryLeftArrow", story, -1);
		story.rightButton = StoryArrow(t, "StoryRightArrow", story, 1);
		t.Add("CloseStoryButton", "Story", typeof(CloseStoryButtonManager), typeof(BoxCollider)).GetComponent<CloseStoryButtonManager>().storyManager = story;
		t["Story"].SetActive(false);
		t.Add("StoryIcon", "TopPanel", typeof(StoryIconManager), typeof(BoxCollider)).GetComponent<StoryIconManager>().story = story;
	}

	static GameObject StoryArrow(Table t, string name, StoryManager story, int direction)
	{
		StorySlideButton arrow = t.Add(name, "Story", typeof(StorySlideButton), typeof(BoxCollider)).GetComponent<StorySlideButton>();
		arrow.sm = story;
		arrow.direction = direction;
		return arrow.gameObject;
	}

	/// <summary>
	/// Ten level icons ("Levelicon", the name LevelIconManager's screen fitting skips), each with its
	/// collider; MapInit moves them out of the pack onto the map, so each one's tr is its own transform.
	/// </summary>
	static GameObject LevelIconPack()
	{
		return Scenes.Prefab("LevelIconPack", () =>
		{
			Table t = new Table("LevelIconPack", true, typeof(PlaceholdersPackManager));
			var icons = new LevelIconManager[10];
			for (int i = 0; i < icons.Length; i++)
			{
				icons[i] = Host.Create("Levelicon", t.Root, typeof(LevelIconManager), typeof(BoxCollider)).GetComponent<LevelIconManager>();
				icons[i].tr = icons[i].transform;
				icons[i].leveliconFriendPrefab = LevelIconFriend();
			}
			t.Root.GetComponent<PlaceholdersPackManager>().levels = icons;
			return t.Root;
		});
	}

	static GameObject LevelIconFriend()
	{
		return Scenes.Prefab("LeveliconFriend", () =>
		{
			Table t = new Table("LeveliconFriend", true, typeof(LeveliconFriendManager));
			t.Root.GetComponent<LeveliconFriendManager>().button = t.Add("FriendIconButton", null, typeof(FriendIconButtonManager), typeof(BoxCollider)).GetComponent<FriendIconButtonManager>();
			return t.Root;
		});
	}
}

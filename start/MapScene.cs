// The "MapScene" scene: the draggable map (MapInit) with its backgrounds container and the level icons'
// container, the top panel's counters and buttons, the music, and the prefabs the map instantiates (the
// level-icon pack of ten, the friend marker). The map and pre-level tutorial panels are in every scene's
// dialogs panel (Scenes.GameScene).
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
		t.Add("GiftsButton", "TopPanel", typeof(GiftsIconManager), typeof(BoxCollider));
		t.Add("FacebookButton", "TopPanel", typeof(FacebookButtonManager), typeof(BoxCollider));
		t.Add("SettingsButton", "TopPanel", typeof(SettingsButtonManager), typeof(BoxCollider));
		t.Get<Loader>("MapScene").topPanel = t["TopPanel"];
		CloseSettingsDialogButtonManager close = t.Add("CloseSettingsButton", "UI Root", typeof(CloseSettingsDialogButtonManager), typeof(UISprite), typeof(BoxCollider)).GetComponent<CloseSettingsDialogButtonManager>();
		close.button = close.GetComponent<UISprite>();
		close.collider = close.GetComponent<BoxCollider>();
		t.Add("Music", "UI Root", typeof(MusicManager));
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

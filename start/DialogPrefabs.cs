// The dialog prefabs DialogsController instantiates (notes/scenes.md §4), each named after its class,
// with the buttons a player taps (their action names and their "dialog" reference to the prefab's own
// root) and the parts the code indexes or reads; the stand-in's fill makes the rest.
using UnityEngine;

/// <summary>
/// Builds the dialog prefabs in code. Each public method passes a prefab name and a builder to
/// Scenes.Prefab. The builder makes a Table whose root carries the dialog's class, adds the buttons
/// and parts, wires them to the dialog's fields and to each other, and returns t.Root. Buttons that
/// only send an action name are made with t.Action, and close buttons with t.Close. Buttons with a
/// manager of their own are made with t.Add and given a back-reference (dialog, levelDialog,
/// giftsDialog, player or man). The private helpers repeat wiring that several dialogs share.
/// Template lines are built, then deactivated.
/// </summary>
public static class DialogPrefabs
{
	public static GameObject GametypeDialog()
	{
		return Scenes.Prefab("GametypeDialog", () =>
		{
			Table t = new Table("GametypeDialog", false, typeof(GametypeDialog));
			// Both buttons share one manager class; the type string, "facebook" or "guest", tells
			// them apart.
			ChooseType(t, "FacebookButton", "facebook");
			ChooseType(t, "GuestButton", "guest");
			return t.Root;
		});
	}

	static void ChooseType(Table t, string name, string type)
	{
		// FBloginDialog uses this helper too, so its Facebook button is wired exactly like
		// GametypeDialog's and points at its own root.
		ChooseGameTypeButtonManager button = t.Add(name, null, typeof(ChooseGameTypeButtonManager), typeof(BoxCollider)).GetComponent<ChooseGameTypeButtonManager>();
		button.dialog = t.Root;
		button.type = type;
	}

	public static GameObject ConnectionProblemDialog()
	{
		return Scenes.Prefab("ConnectionProblemDialog", () =>
		{
			Table t = new Table("ConnectionProblemDialog", false, typeof(ConnectionProblemDialog));
			t.Action("RetryButton", null, "retry");
			return t.Root;
		});
	}

	public static GameObject SimpleMessageDialog()
	{
		return Scenes.Prefab("SimpleMessageDialog", () =>
		{
			Table t = new Table("SimpleMessageDialog", false, typeof(SimpleMessageDialog));
			t.Action("OkButton", null, "ok");
			return t.Root;
		});
	}

	public static GameObject FBloginDialog()
	{
		return Scenes.Prefab("FBloginDialog", () =>
		{
			Table t = new Table("FBloginDialog", false, typeof(FBloginDialog));
			ChooseType(t, "FacebookButton", "facebook");
			t.Close("CloseButton", null);
			return t.Root;
		});
	}

	public static GameObject DailyBonusDialog()
	{
		return Scenes.Prefab("DailyBonusDialog", () =>
		{
			Table t = new Table("DailyBonusDialog", false, typeof(DailyBonusDialog));
			DailyBonusDialog d = t.Root.GetComponent<DailyBonusDialog>();
			// The counts fix the layout: five days and three friend boxes. Each array takes Many's
			// parts in order.
			d.daysBackgrounds = t.Many<UISprite>("Day", null, 5);
			d.daysTitles = t.Many<UILabel>("DayTitle", null, 5);
			d.daysNums = t.Many<UILabel>("DayNum", null, 5);
			d.daysValues = t.Many<UILabel>("DayValue", null, 5);
			d.friendsAvatars = t.Many<FriendAvatarManager>("FriendBox", null, 3);
			d.friendsBoxes = new GameObject[3];
			// friendsBoxes holds the GameObjects of the same three avatars, so index i of either
			// array names the same box.
			for (int i = 0; i < 3; i++) d.friendsBoxes[i] = d.friendsAvatars[i].gameObject;
			GameObject ok = t.Action("OkButton", null, "ok");
			// The OK button gets a UISprite here so the dialog can reach its background. Its
			// collider is read from the object t.Action returned.
			d.okButtonBackground = ok.AddComponent<UISprite>();
			d.okButtonCollider = ok.GetComponent<BoxCollider>();
			return t.Root;
		});
	}

	/// <summary>LevelDialog, or LevelDialogPhone for small screens (DialogsController.GetLevelDialog).</summary>
	public static GameObject LevelDialog(string name)
	{
		return Scenes.Prefab(name, () =>
		{
			// The name passed in names the prefab, while the component is always LevelDialog, so
			// both variants share one class and one wiring.
			Table t = new Table(name, false, typeof(LevelDialog));
			LevelDialog d = t.Root.GetComponent<LevelDialog>();
			// Each booster icon gets its Boosters value, and Booster links it back to this dialog.
			d.addMovesBooster = Booster(t, "AddMovesBooster", Boosters.addmoves);
			d.bombBooster = Booster(t, "BombBooster", Boosters.radiusbomb);
			d.colorBombBooster = Booster(t, "ColorBombBooster", Boosters.colorbomb);
			d.starBombBooster = Booster(t, "StarBombBooster", Boosters.starbomb);
			d.playButton = t.Add("PlayButton", null, typeof(PlayLevelButtonManager), typeof(BoxCollider)).GetComponent<PlayLevelButtonManager>();
			d.playButton.levelDialog = d;
			d.arrowBoxBooster = t.Add("ArrowBoxBooster", null, typeof(ArrowPointerAnimator));
			// FBLoginButton and InviteAllButton share InviteAllInLevelManager, and both are given
			// d below.
			d.FBLoginButton = t.Add("FBLoginButton", null, typeof(InviteAllInLevelManager), typeof(BoxCollider));
			d.InviteAllButton = t.Add("InviteAllButton", null, typeof(InviteAllInLevelManager), typeof(BoxCollider));
			d.FBLoginButton.GetComponent<InviteAllInLevelManager>().levelDialog = d;
			d.InviteAllButton.GetComponent<InviteAllInLevelManager>().levelDialog = d;
			// The top players' rows, each with its invite / send-life button.
			d.playersLines = t.Many<Player>("PlayerLine", null, 5, typeof(Player));
			// Row i's button goes under the part named "PlayerLine" + (i + 1), so the names count
			// from 1 while the array counts from 0. For example, row 0 is PlayerLine1 and its
			// button is PlayerButton1. The row and its button refer to each other.
			for (int i = 0; i < d.playersLines.Length; i++)
			{
				d.playersLines[i].dialog = d;
				d.playersLines[i].button = t.Add("PlayerButton" + (i + 1), "PlayerLine" + (i + 1), typeof(PlayerLineButtonManager), typeof(BoxCollider)).GetComponent<PlayerLineButtonManager>();
				d.playersLines[i].button.player = d.playersLines[i];
			}
			t.Close("CloseButton", null);
			return t.Root;
		});
	}

	static BoosterIconManager Booster(Table t, string name, Boosters type)
	{
		BoosterIconManager booster = t.Add(name, null, typeof(BoosterIconManager), typeof(BoxCollider)).GetComponent<BoosterIconManager>();
		// Reads LevelDialog from t.Root, so this helper only works in a table built with
		// typeof(LevelDialog).
		booster.levelDialog = t.Root.GetComponent<LevelDialog>();
		booster.boosterType = type;
		booster.boosterCollider = booster.GetComponent<BoxCollider>();
		return booster;
	}

	public static GameObject NeedCoinsDialog()
	{
		return Scenes.Prefab("NeedCoinsDialog", () =>
		{
			Table t = new Table("NeedCoinsDialog", false, typeof(NeedCoinsDialog));
			t.Action("BuyButton", null, "buy");
			t.Action("CancelButton", null, "cancel");
			return t.Root;
		});
	}

	/// <summary>BuyExtraDialog (coins, cash) or BuyExtraLivesDialog: the same class, five offers and their checkboxes.</summary>
	public static GameObject BuyExtraDialog(string name)
	{
		return Scenes.Prefab(name, () =>
		{
			Table t = new Table(name, false, typeof(BuyExtraDialog));
			BuyExtraDialog d = t.Root.GetComponent<BuyExtraDialog>();
			// Offer i and checkbox i belong together. Both arrays are made with the same count,
			// five, so their indexes line up.
			d.extraBoxes = t.Many<ExtraBoxManager>("ExtraBox", null, 5, typeof(ExtraBoxManager), typeof(BoxCollider));
			d.checkBoxes = t.Many<UICheckbox>("CheckBox", null, 5, typeof(UICheckbox), typeof(BoxCollider));
			d.button = t.Add("BuyButton", null, typeof(BuyExtraButtonManager), typeof(BoxCollider)).GetComponent<BuyExtraButtonManager>();
			d.button.dialog = d;
			t.Close("CloseButton", null);
			return t.Root;
		});
	}

	public static GameObject GiftsDialog()
	{
		return Scenes.Prefab("GiftsDialog", () =>
		{
			Table t = new Table("GiftsDialog", false, typeof(GiftsDialog));
			GiftsDialog d = t.Root.GetComponent<GiftsDialog>();
			// The two tabs differ only in the mode stored in tabName, 1 or 2. Both point back to
			// this dialog through Tab.
			d.giftsTab = Tab(t, "GiftsTab", 1);
			d.receivedTab = Tab(t, "ReceivedTab", 2);
			// n sets how many gift kinds are built. The five arrays below all use it, so index i
			// names the same gift in each.
			const int n = 3;
			d.boostersTitles = t.Many<UILocalize>("GiftTitle", null, n);
			d.baseBoostersHolders = Objects(t.Many<Transform>("GiftHolder", null, n));
			d.boostersBackgrounds = Objects(t.Many<Transform>("GiftBackground", null, n));
			d.giftSprites = t.Many<UISprite>("GiftSprite", null, n);
			d.sendGiftButtons = t.Many<ChooseGiftButtonManager>("SendGiftButton", null, n, typeof(ChooseGiftButtonManager), typeof(BoxCollider));
			foreach (ChooseGiftButtonManager button in d.sendGiftButtons) button.dialog = t.Root;
			d.scrollBar = t.Add("ScrollBar", null, typeof(UIScrollBar), typeof(UIPanel));
			d.giftsListArea = t.Add("GiftsList", null, typeof(UIPanel));
			// Grid is created under GiftsList, the list area assigned on the line above.
			d.grid = t.Add("Grid", "GiftsList", typeof(UIGrid)).GetComponent<UIGrid>();
			// The received gift's line (a hidden template the dialog clones) with its accept / send-back button.
			d.defGiftLine = t.Add("GiftLine", null, typeof(GiftLineManager), typeof(UIDragPanelContents)).GetComponent<GiftLineManager>();
			// The template's button is linked to its line through man.
			t.Add("GiftLineButton", "GiftLine", typeof(GiftLineButtonManager), typeof(BoxCollider)).GetComponent<GiftLineButtonManager>().man = d.defGiftLine;
			// Deactivated only after its button has been added under it, so the whole template
			// starts hidden.
			t["GiftLine"].SetActive(false);
			d.noGiftsAskButton = t.Action("AskFriendsButton", null, "askfriends");
			t.Close("CloseButton", null);
			return t.Root;
		});
	}

	static TabManager Tab(Table t, string name, int mode)
	{
		TabManager tab = t.Add(name, null, typeof(TabManager), typeof(BoxCollider)).GetComponent<TabManager>();
		// Like Booster, this needs the root to carry the dialog's class, here GiftsDialog.
		tab.giftsDialog = t.Root.GetComponent<GiftsDialog>();
		tab.tabName = mode;
		return tab;
	}

	static GameObject[] Objects(Transform[] list)
	{
		// Keeps Many's order, so a Transform at index i becomes the GameObject at index i.
		var objects = new GameObject[list.Length];
		for (int i = 0; i < list.Length; i++) objects[i] = list[i].gameObject;
		return objects;
	}

	public static GameObject SelectFriendsDialog()
	{
		return Scenes.Prefab("SelectFriendsDialog", () =>
		{
			Table t = new Table("SelectFriendsDialog", false, typeof(SelectFriendsDialog));
			SelectFriendsDialog d = t.Root.GetComponent<SelectFriendsDialog>();
			d.scrollBar = t.Add("ScrollBar", null, typeof(UIScrollBar), typeof(UIPanel));
			d.friendsListArea = t.Add("FriendsList", null, typeof(UIPanel));
			d.grid = t.Add("Grid", "FriendsList", typeof(UIGrid)).GetComponent<UIGrid>();
			// A friend's box (a template the dialog clones) with the checkbox that chooses the friend.
			d.defFriendBox = t.Add("FriendBox", null, typeof(FriendBoxManager)).GetComponent<FriendBoxManager>();
			// The checkbox sits under FriendBox and is stored on the template itself, not on the
			// dialog.
			d.defFriendBox.checkbox = t.Add("FriendCheckBox", "FriendBox", typeof(UICheckbox), typeof(BoxCollider)).GetComponent<UICheckbox>();
			t["FriendBox"].SetActive(false);
			d.selectAllCheckbox = t.Add("SelectAllCheckBox", null, typeof(UICheckbox), typeof(BoxCollider)).GetComponent<UICheckbox>();
			// These action names are capitalized, unlike most other dialogs' ("ok", "buy"), and
			// are passed on as written.
			t.Action("SendButton", null, "Send");
			t.Action("SearchButton", null, "StartSearch");
			t.Close("CloseButton", null);
			return t.Root;
		});
	}

	/// <summary>Language flags (by GameController.languages' names), sound and music switches and the links; its
	/// close button is the scene's CloseSettingsButton.</summary>
	public static GameObject SettingsDialogNew()
	{
		return Scenes.Prefab("SettingsDialogNew", () =>
		{
			Table t = new Table("SettingsDialogNew", false, typeof(SettingsDialogNew));
			// Flag i gets languages[i], and the array's length, eleven, sets how many flags Many
			// makes. Reordering the array reorders the flags.
			string[] languages = { "English", "German", "French", "Portuguese", "Italian", "Greek", "Spanish", "Turkish", "Swedish", "Dutch", "Norwegian" };
			FlagManager[] flags = t.Many<FlagManager>("Flag", null, languages.Length, typeof(FlagManager), typeof(BoxCollider));
			for (int i = 0; i < flags.Length; i++)
			{
				flags[i].language = languages[i];
				// Each title goes under "Flag" + (i + 1), the part of flag i, so FlagTitle1
				// belongs to Flag1.
				flags[i].title = t.Add("FlagTitle" + (i + 1), "Flag" + (i + 1), typeof(UILabel), typeof(UILocalize)).GetComponent<UILocalize>();
			}
			t.Root.GetComponent<SettingsDialogNew>().flags = flags;
			// Both switches use one manager, told apart by type, "sound" or "music".
			t.Add("SoundButton", null, typeof(SoundAndMusicButtonsManager), typeof(BoxCollider)).GetComponent<SoundAndMusicButtonsManager>().type = "sound";
			t.Add("MusicButton", null, typeof(SoundAndMusicButtonsManager), typeof(BoxCollider)).GetComponent<SoundAndMusicButtonsManager>().type = "music";
			t.Add("ContactUsButton", null, typeof(ContactUsButtonManager), typeof(BoxCollider));
			t.Add("PrivacyButton", null, typeof(PrivacyButtonManager), typeof(BoxCollider));
			t.Add("RateButton", null, typeof(RateButtonManager), typeof(BoxCollider));
			t.Add("LikeButton", null, typeof(LikeButtonManager), typeof(BoxCollider));
			t.Add("MoreGamesButton", null, typeof(MoreGamesButtonManager), typeof(BoxCollider));
			return t.Root;
		});
	}

	public static GameObject PauseDialog()
	{
		return Scenes.Prefab("PauseDialog", () =>
		{
			Table t = new Table("PauseDialog", false, typeof(PauseDialog));
			// The pause dialog offers resume only; ExitDialog below adds "exit" beside it.
			t.Action("ResumeButton", null, "resume");
			return t.Root;
		});
	}

	public static GameObject ExitDialog()
	{
		return Scenes.Prefab("ExitDialog", () =>
		{
			Table t = new Table("ExitDialog", false, typeof(ExitDialog));
			t.Action("ExitButton", null, "exit");
			t.Action("ResumeButton", null, "resume");
			return t.Root;
		});
	}

	public static GameObject BuyBoosterDialog()
	{
		return Scenes.Prefab("BuyBoosterDialog", () =>
		{
			Table t = new Table("BuyBoosterDialog", false, typeof(BuyBoosterDialog));
			// The buy action here is named "purchase", as in BuyMovesDialog, while NeedCoinsDialog
			// uses "buy".
			t.Action("BuyButton", null, "purchase");
			t.Action("CancelButton", null, "cancel");
			return t.Root;
		});
	}

	public static GameObject BuyMovesDialog()
	{
		return Scenes.Prefab("BuyMovesDialog", () =>
		{
			Table t = new Table("BuyMovesDialog", false, typeof(BuyMovesDialog));
			// The buy button's collider is kept on the dialog, the same pattern DailyBonusDialog
			// uses for its OK button.
			t.Root.GetComponent<BuyMovesDialog>().movesButtonCollider = t.Action("BuyButton", null, "purchase").GetComponent<BoxCollider>();
			t.Action("FinishButton", null, "finish");
			return t.Root;
		});
	}

	public static GameObject PassFriendDialog()
	{
		return Scenes.Prefab("PassFriendDialog", () =>
		{
			Table t = new Table("PassFriendDialog", false, typeof(PassFriendDialog));
			t.Action("ShareButton", null, "share");
			// This close button sends the action "close" through t.Action instead of being made
			// with t.Close.
			t.Action("CloseButton", null, "close");
			return t.Root;
		});
	}
}

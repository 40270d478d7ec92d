// The host's scene tables: what Unity's scene files held. Each scene or prefab is a few rows (object
// name, parent, components) and the wiring the engine stand-in cannot guess; the stand-in's fill gives
// every other public reference a blank placeholder (or the scene's object of that type).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	// Prefabs are assets: made by the first scene that needs them, kept until the engine resets.
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	static Scenes()
	{
		Host.Resetting += prefabs.Clear;
	}

	public static GameObject Prefab(string name, Func<GameObject> make)
	{
		GameObject prefab;
		if (!prefabs.TryGetValue(name, out prefab)) prefabs[name] = prefab = make();
		return prefab;
	}

	public static void Register()
	{
		Host.RegisterScene("Start", StartScene.Build);
		Host.RegisterScene("Loading", () => Host.Create("Loading", null, typeof(LoadingManager)));
		Host.RegisterScene("MapScene", MapScene.Build);
		Host.RegisterScene("LevelScene", LevelScene.Build);
		Host.RegisterScene("Promo", PromoScene);
		Host.RegisterScene("PromoNoLives", PromoScene);
	}

	// Nothing in src returns from the promo scenes: only their Loader, with the dialogs parts its Start and
	// the loading's end call on (DialogsController).
	static void PromoScene()
	{
		GameScene("PromoScene");
	}

	/// <summary>
	/// What every game scene holds: the UI root with the scene's Loader (named loaderName; the root's
	/// "MakePixelPerfect" reaches it), the dialogs root with the dialogs panel (its dim, the hidden map and
	/// pre-level tutorial panels, the finish screens) and the loading overlay (the root is kept through
	/// the next load, then destroyed by LoadingManager), and DialogsController outside that root.
	/// </summary>
	public static Table GameScene(string loaderName, params GameObject[] dialogs)
	{
		Table t = new Table();
		t.Add("UI Root", null, typeof(UIRoot));
		t.Add(loaderName, "UI Root", typeof(Loader));
		t.Add("Dialogs Root", null);
		t.Add("DialogsPanel", "Dialogs Root", typeof(Dialogs));
		t.Add("DialogsBackground", "DialogsPanel", typeof(UISprite));
		t.Add("LoadingOverlay", "Dialogs Root", typeof(LoaderManager), typeof(UIPanel));
		t.Add("DialogsController", null, typeof(DialogsController));

		Dialogs d = t.Get<Dialogs>("DialogsPanel");
		d.root = t["Dialogs Root"];
		d.dialogsBackground = t["DialogsBackground"];
		d.loader = t["LoadingOverlay"];
		d.dialogsWindows = dialogs;
		d.prelevelTutorialMap = PreLevelTutorial(t, "MapTutorial");
		d.prelevelTutorial = PreLevelTutorial(t, "PrelevelTutorial");
		d.finishSuccess = Prefab("FinishSuccess", () => new Table("FinishSuccess", true, typeof(FinishSuccessManager)).Root).GetComponent<FinishSuccessManager>();
		d.finishLose = Prefab("FinishLose", () => new Table("FinishLose", true, typeof(GameOverManager)).Root).GetComponent<GameOverManager>();
		t.Get<DialogsController>("DialogsController").dialogs = d;
		return t;
	}

	/// <summary>
	/// A tutorial overlay under the dialogs panel, hidden until a tutorial starts: its tap box, pointing
	/// hand and helper panels.
	/// </summary>
	static PreLevelTutorialPanelManager PreLevelTutorial(Table t, string name)
	{
		GameObject go = t.Add(name, "DialogsPanel", typeof(PreLevelTutorialPanelManager), typeof(BoxCollider));
		PreLevelTutorialPanelManager panel = go.GetComponent<PreLevelTutorialPanelManager>();
		panel.background = t.Add(name + "Background", name, typeof(UISprite)).GetComponent<UISprite>();
		panel.tutorial1Boxes = t.Add(name + "Boxes", name, typeof(TutorialBoxesManager), typeof(BoxCollider)).GetComponent<TutorialBoxesManager>();
		panel.tutorial1Boxes.panelManager = panel;
		panel.arrowBoxBooster = t.Add(name + "Arrow", name, typeof(ArrowPointerAnimator)).transform;
		panel.girlPanelTablet = GirlPanel(t, name + "GirlTablet", name, "tablet");
		panel.girlPanelPhone = GirlPanel(t, name + "GirlPhone", name, "phone");
		go.SetActive(false);
		return panel;
	}

	public static TutorialGirlPanelManager GirlPanel(Table t, string name, string parent, string mode)
	{
		TutorialGirlPanelManager girl = t.Add(name, parent, typeof(TutorialGirlPanelManager)).GetComponent<TutorialGirlPanelManager>();
		girl.mode = mode;
		return girl;
	}
}

/// <summary>
/// The rows of one scene, or of one prefab (its root is the first row). Parents are named by their
/// row; names are looked up within the table, so prefabs may reuse names.
/// </summary>
public sealed class Table
{
	readonly Dictionary<string, GameObject> rows = new Dictionary<string, GameObject>();

	/// <summary>The prefab's root; null for a scene.</summary>
	public readonly GameObject Root;

	public Table()
	{
	}

	/// <summary>A prefab, inactive like the dialogs the code shows and hides, unless active is set.</summary>
	public Table(string name, bool active, params Type[] components)
	{
		Root = Host.Prefab(name, components);
		Root.SetActive(active);
		rows[name] = Root;
	}

	public GameObject this[string name] { get { return rows[name]; } }

	public T Get<T>(string name) where T : Component { return rows[name].GetComponent<T>(); }

	/// <summary>A row; a null parent is the prefab's root (a scene's top level).</summary>
	public GameObject Add(string name, string parent, params Type[] components)
	{
		GameObject go = Host.Create(name, parent == null ? Root : rows[parent], components);
		rows[name] = go;
		return go;
	}

	/// <summary>count rows name1..nameN under parent, each with a T; for the arrays the code indexes.</summary>
	public T[] Many<T>(string name, string parent, int count, params Type[] more) where T : Component
	{
		var list = new T[count];
		for (int i = 0; i < count; i++)
		{
			GameObject go = Add(name + (i + 1), parent, more);
			list[i] = go.GetComponent<T>() ?? go.AddComponent<T>();
		}
		return list;
	}

	/// <summary>A prefab button that hands actionName to the prefab's dialog.</summary>
	public GameObject Action(string name, string parent, string actionName)
	{
		GameObject go = Add(name, parent, typeof(DialogActionButtonManager), typeof(BoxCollider));
		DialogActionButtonManager button = go.GetComponent<DialogActionButtonManager>();
		button.dialog = Root.GetComponent<DialogsParent>();
		button.actionName = actionName;
		return go;
	}

	/// <summary>A prefab button that closes the prefab's dialog.</summary>
	public GameObject Close(string name, string parent)
	{
		GameObject go = Add(name, parent, typeof(CloseDialogButtonManager), typeof(BoxCollider));
		go.GetComponent<CloseDialogButtonManager>().dialog = Root;
		return go;
	}
}

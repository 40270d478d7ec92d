// The "LevelScene" scene: the cubes and level controllers, the moving cube field with its animal
// pointer, the girl, the hunter, the score capsule, the moves counter with its prompt, the in-game
// boosters and buttons, the tutorial panel, and the prefabs the level instantiates (cube, animal, smoke;
// the finish screens are in every scene's dialogs panel, Scenes.GameScene).
using UnityEngine;

public static class LevelScene
{
	public static void Build()
	{
		Table t = Scenes.GameScene("LevelScene",
			DialogPrefabs.ConnectionProblemDialog(),
			DialogPrefabs.PauseDialog(),
			DialogPrefabs.ExitDialog(),
			DialogPrefabs.BuyBoosterDialog(),
			DialogPrefabs.BuyMovesDialog(),
			DialogPrefabs.BuyExtraDialog("BuyExtraDialog"),
			DialogPrefabs.PassFriendDialog(),
			DialogPrefabs.SimpleMessageDialog());

		t.Add("CubesController", null, typeof(CubesController));
		t.Add("GameLevelController", null, typeof(GameLevelController));
		// NGUI's root scales its pixels down to a screen 2 world units high; the hunter's throws fly
		// for a time by the world distance.
		t["UI Root"].transform.localScale = Vector3.one * (2f / t.Get<UIRoot>("UI Root").manualHeight);

		t.Add("CubesPanel", "UI Root");
		t.Add("Cubes", "CubesPanel", typeof(CubesContainerManager));
		t.Add("AnimalPointer", "CubesPanel", typeof(UISprite));
		CubesContainerManager field = t.Get<CubesContainerManager>("Cubes");
		field.cubesPanel = t["CubesPanel"];
		field.animalPointer = t["AnimalPointer"];
		field.cubeObject = Cube();
		field.animalObject = Animal();
		field.boxSmoke = BoxSmoke();
		t.Get<CubesController>("CubesController").ccm = field;

		t.Add("Girl", "UI Root", typeof(GirlManager));
		t.Add("Hunter", "UI Root", typeof(HunterManager));
		// The girl's and the hunter's animations play each clip once (the code waits for them to end).
		t.Get<GirlManager>("Girl").sAnimation = Animation(t, "GirlAnimation", "Girl");
		t.Get<HunterManager>("Hunter").sAnimation = Animation(t, "HunterAnimation", "Hunter");
		t.Add("BigSnowball", "Hunter", typeof(BigSnowballManager), typeof(UISprite));
		t.Add("Granade", "Hunter", typeof(UISprite), typeof(GranadeManager));
		HunterManager hunter = t.Get<HunterManager>("Hunter");
		hunter.bigSnowball = t.Get<BigSnowballManager>("BigSnowball");
		hunter.granadeSprite = t.Get<UISprite>("Granade");
		t.Add("Capsule", "UI Root", typeof(CapsuleManager));
		CapsuleManager capsule = t.Get<CapsuleManager>("Capsule");
		capsule.star1go = t.Add("Star1", "Capsule", typeof(UISprite));
		capsule.star2go = t.Add("Star2", "Capsule", typeof(UISprite));
		capsule.star3go = t.Add("Star3", "Capsule", typeof(UISprite));
		t.Add("MovesCounter", "UI Root", typeof(MovesCounterManager));
		t.Add("MovesPrompt", "MovesCounter", typeof(MovesPromptManager), typeof(BoxCollider));
		t.Add("Music", "UI Root", typeof(MusicManager));

		t.Add("TopPanel", "UI Root");
		t.Add("PauseButton", "TopPanel", typeof(PauseButtonManager), typeof(BoxCollider));
		t.Add("EndLevelButton", "TopPanel", typeof(EndLevelButtonManager), typeof(BoxCollider));
		t.Add("CoinsButton", "TopPanel", typeof(CoinsButtonManager), typeof(BoxCollider));
		t.Add("CashButton", "TopPanel", typeof(CashButtonManager), typeof(BoxCollider));
		t.Get<Loader>("LevelScene").topPanel = t["TopPanel"];
		Booster(t, "AntiIceBooster", Boosters.antiice);
		Booster(t, "ScissorsBooster", Boosters.scissors);
		Booster(t, "BoomerangBooster", Boosters.boomerang);
		Booster(t, "ParachuteBooster", Boosters.parachute);

		// Shown by GameLevelController.Tutorials on tutorial levels: the circle and the boxes the player taps.
		GameObject tutorials = t.Add("Tutorials", "UI Root", typeof(TutorialPanelManager), typeof(BoxCollider));
		TutorialPanelManager panel = tutorials.GetComponent<TutorialPanelManager>();
		panel.tutorialCircle = t.Add("TutorialCircle", "Tutorials", typeof(TutorialCircleManager), typeof(BoxCollider)).GetComponent<TutorialCircleManager>();
		panel.tutorial1Boxes = t.Add("TutorialBoxes", "Tutorials", typeof(TutorialIngameBoxesManager), typeof(BoxCollider)).GetComponent<TutorialIngameBoxesManager>();
		panel.tutorialCircle.gameObject.SetActive(false);
		panel.tutorial1Boxes.gameObject.SetActive(false);
		// Tutorial 11's field: a tap on its marked group (level 11's tutorial colours from field 52).
		panel.tutorial11Manager = t.Add("Tutorial11", "Tutorials", typeof(Tutorial11Manager)).GetComponent<Tutorial11Manager>();
		panel.tutorial11Manager.tutorialManager = panel;
		Tutorial11ColliderManager field11 = t.Add("Tutorial11Field", "Tutorial11", typeof(Tutorial11ColliderManager), typeof(BoxCollider)).GetComponent<Tutorial11ColliderManager>();
		field11.manager11 = panel.tutorial11Manager;
		field11.fieldId = 52;
		panel.girlPanelTablet = Scenes.GirlPanel(t, "TutorialGirlTablet", "Tutorials", "tablet");
		panel.girlPanelPhone = Scenes.GirlPanel(t, "TutorialGirlPhone", "Tutorials", "phone");
		tutorials.SetActive(false);
	}

	static UISpriteAnimation Animation(Table t, string name, string parent)
	{
		UISpriteAnimation animation = t.Add(name, parent, typeof(UISprite), typeof(UISpriteAnimation)).GetComponent<UISpriteAnimation>();
		animation.loop = false;
		return animation;
	}

	static void Booster(Table t, string name, Boosters type)
	{
		BoosterIngameIconManager booster = t.Add(name, "TopPanel", typeof(BoosterIngameIconManager), typeof(BoxCollider)).GetComponent<BoosterIngameIconManager>();
		booster.boosterName = type;
		booster.infoManager = t.Add(name + "Count", name, typeof(CountInformerManager)).GetComponent<CountInformerManager>();
		booster.infoManager.booster = booster;
	}

	/// <summary>A colour cube: CubeManager on a collider, its sprite (cloned for ice), its animation and the bomb fragment.</summary>
	static GameObject Cube()
	{
		return Scenes.Prefab("Cube", () =>
		{
			Table t = new Table("Cube", true, typeof(CubeManager), typeof(BoxCollider));
			CubeManager cube = t.Root.GetComponent<CubeManager>();
			cube.sprite = t.Add("Sprite", null, typeof(UISprite)).GetComponent<UISprite>();
			cube.fragSprite = t.Add("Frag", null, typeof(UISprite));
			return t.Root;
		});
	}

	/// <summary>An animal: CubeManager whose sprite also carries the idle animation.</summary>
	static GameObject Animal()
	{
		return Scenes.Prefab("Animal", () =>
		{
			Table t = new Table("Animal", true, typeof(CubeManager), typeof(BoxCollider));
			t.Root.GetComponent<CubeManager>().sprite = t.Add("Sprite", null, typeof(UISprite), typeof(UISpriteAnimation)).GetComponent<UISprite>();
			return t.Root;
		});
	}

	static GameObject BoxSmoke()
	{
		return Scenes.Prefab("BoxSmoke", () => new Table("BoxSmoke", true, typeof(BoxSmokeAnimator)).Root);
	}
}

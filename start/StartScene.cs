// The "Start" scene (build index 0): the persistent Controllers holder, the first loader with its
// progress capsule, and the dialogs that can open before the game is loaded.
using UnityEngine;

public static class StartScene
{
	public static void Build()
	{
		Table t = Scenes.GameScene("StartScene",
			DialogPrefabs.GametypeDialog(),
			DialogPrefabs.ConnectionProblemDialog(),
			DialogPrefabs.SimpleMessageDialog());
		t.Add("Controllers", null, typeof(ControllersHolder));
		t.Add("FirstLoader", "UI Root", typeof(FirstLoaderManager));
		t.Add("LoadingCapsule", "FirstLoader", typeof(LoaderCapsuleManager));
		t.Get<Dialogs>("DialogsPanel").firstLoader = t["FirstLoader"];
	}
}

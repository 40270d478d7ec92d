// Stand-in for the Unity engine (UnityEngine): the host API (scenes, frame loop, reset), lifecycle calls and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine { internal Coroutine() { } }
	public sealed class WaitForEndOfFrame { }
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Host
	{
		public static float FrameStep = 1f / 30f;
		public static event Action<string> SceneLoaded;
		public static event Action Resetting;
		public static List<string> OpenedUrls { get; } = new List<string>();

		// Engine state.
		internal static readonly List<GameObject> objects = new List<GameObject>();   // scene objects and prefabs, creation order
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();   // awoken ones, in Awake order
		static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<string, bool>> pendingLoads = new List<KeyValuePair<string, bool>>();
		static readonly List<Action> posts = new List<Action>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static List<GameObject> building;   // objects created by the scene build in progress
		static int frame;
		static bool inFrame, endOfFramePass;
		internal static double time, unscaledTime;
		internal static float deltaTime = FrameStep, timeScale = 1f;
		internal static int loadedLevel;

		// ---- scenes ----

		public static void RegisterScene(string name, Action build)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0) scenes.Add(new KeyValuePair<string, Action>(name, build));
			else scenes[index] = new KeyValuePair<string, Action>(name, build);
		}

		public static void LoadScene(string name) { Load(name, false); }

		internal static void QueueLoad(string name, bool additive) { pendingLoads.Add(new KeyValuePair<string, bool>(name, additive)); }

		static void Load(string name, bool additive)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (go.transform.parent == null && !go.prefabRoot && !go.destroyed && !Kept(go)) DestroyObject(go);
				loadedLevel = index;
			}
			Build(scenes[index].Value);
			SceneLoaded?.Invoke(name);
		}

		static bool Kept(GameObject go)
		{
			return go.keepOnLoad || go.transform.children.Any(c => Kept(c.gameObject));
		}

		static void Build(Action build)
		{
			building = new List<GameObject>();
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			try { Fill(building); }
			catch (Exception e) { Debug.LogException(e); }
			building = null;
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb) RefreshComponent(mb);
		}

		public static GameObject Create(string name, GameObject parent, params Type[] components)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.Attach(parent.transform);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		public static GameObject Prefab(string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.prefabRoot = true;
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		public static IEnumerable<GameObject> Objects { get { return objects.Where(go => !go.IsPrefab).ToArray(); } }

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			building?.Add(go);
		}

		internal static bool IsProjectType(Type t) { return t.Assembly != typeof(Host).Assembly; }

		// After a build: null public serialized reference fields of project components get the scene's
		// (or the prefab's) object of that type, else a blank placeholder.
		static void Fill(List<GameObject> created)
		{
			var queue = new Queue<Component>(created.SelectMany(go => go.components).Where(c => IsProjectType(c.GetType())));
			while (queue.Count > 0)
			{
				Component c = queue.Dequeue();
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(HideInInspector), true) || f.GetValue(c) != null) continue;
					object value = Placeholder(c, f, created, queue);
					if (value != null) f.SetValue(c, value);
				}
			}
		}

		static object Placeholder(Component c, FieldInfo f, List<GameObject> created, Queue<Component> queue)
		{
			Type t = f.FieldType;
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t == typeof(GameObject)) return Child(c, f.Name);
			if (t == typeof(Transform)) return Child(c, f.Name).transform;
			if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(256, 256) { name = f.Name };
			if (t == typeof(AudioClip)) return new AudioClip { name = f.Name };
			if (t == typeof(Material)) return new Material(null) { name = f.Name };
			if (t == typeof(Shader)) return Shader.Find(f.Name);
			if (t == typeof(TextAsset)) return new TextAsset("") { name = f.Name };
			if (!t.IsSubclassOf(typeof(Component)) || t.IsAbstract || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
			if (IsProjectType(t))
			{
				IEnumerable<GameObject> scope = c.gameObject.IsPrefab
					? Subtree(c.transform.Root.gameObject)
					: created.Where(go => !go.IsPrefab && !go.destroyed);
				foreach (GameObject go in scope.ToArray())
					foreach (Component other in go.components)
						if (t.IsInstanceOfType(other)) return other;
			}
			Component added = Child(c, f.Name).AddComponent(t);
			if (IsProjectType(t)) queue.Enqueue(added);
			return added;
		}

		static GameObject Child(Component c, string name)
		{
			var go = new GameObject(name);
			go.transform.Attach(c.transform);
			return go;
		}

		internal static List<GameObject> Subtree(GameObject root)
		{
			var list = new List<GameObject>();
			void Add(GameObject go)
			{
				list.Add(go);
				foreach (Transform child in go.transform.children) Add(child.gameObject);
			}
			Add(root);
			return list;
		}

		// ---- frames ----

		public static void Step()
		{
			inFrame = true;
			var loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (var load in loads) Load(load.Key, load.Value);

			Action[] actions;
			lock (posts)
			{
				actions = posts.ToArray();
				posts.Clear();
			}
			foreach (Action a in actions)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}

			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour mb in unstarted.ToArray())
				{
					if (mb.startDone || mb.destroyed || !mb.enabledSelf || !mb.owner.Live) continue;
					mb.startDone = true;
					unstarted.Remove(mb);
					any = true;
					Lifecycle(mb, "Start");
				}
			}
			unstarted.RemoveAll(mb => mb.destroyed);

			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.startDone && !mb.destroyed && mb.enabledSelf && mb.owner.Live) Lifecycle(mb, "Update");
			behaviours.RemoveAll(mb => mb.destroyed);

			foreach (Routine r in routines.ToArray())
			{
				if (r.done || r.wait is WaitForEndOfFrame || frame < r.frame) continue;
				bool ready = r.wait is WaitForSeconds ? time + 1e-5 >= r.until : r.wait is WWW www ? www.isDone : true;
				if (ready) Advance(r);
			}

			endOfFramePass = true;
			foreach (Routine r in routines.ToArray())
				if (!r.done && r.wait is WaitForEndOfFrame && r.frame <= frame) Advance(r);
			endOfFramePass = false;
			routines.RemoveAll(r => r.done);

			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}

			WWW.WaitAll();
			inFrame = false;

			// Time advances by the fixed FrameStep per Step rather than by measured time as in
			// Unity, and the next frame's deltaTime is FrameStep scaled by timeScale.
			unscaledTime += FrameStep;
			deltaTime = FrameStep * timeScale;
			time += deltaTime;
			frame++;
		}

		public static void Run(float seconds)
		{
			for (int i = Frames(seconds); i > 0; i--) Step();
		}

		public static bool RunUntil(Func<bool> cond, float maxSeconds)
		{
			for (int i = Frames(maxSeconds); i > 0; i--)
			{
				if (cond()) return true;
				Step();
			}
			return cond();
		}

		static int Frames(float seconds) { return (int)Math.Ceiling(seconds / FrameStep - 1e-4); }

		public static void Post(Action a) { lock (posts) posts.Add(a); }

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.enabledSelf && mb.owner.Live) Lifecycle(mb, "OnApplicationPause", paused);
		}

		public static void Quit() { PlayerPrefs.Save(); }

		public static void Reset()
		{
			// Objects are marked destroyed without OnDisable or OnDestroy calls, unlike a Unity
			// scene unload, which calls them.
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			unstarted.Clear();
			routines.Clear();
			pendingDestroy.Clear();
			pendingLoads.Clear();
			lock (posts) posts.Clear();
			WWW.Abandon();
			building = null;
			frame = 0;
			time = unscaledTime = 0;
			timeScale = 1f;
			deltaTime = FrameStep;
			loadedLevel = 0;
			Random.Reseed();
			scenes.Clear();
			PlayerPrefs.Drop();
			Resources.Clear();
			Screen.Clear();
			OpenedUrls.Clear();
			Application.logCallback = null;
			Resetting?.Invoke();
		}

		// ---- lifecycle ----

		// Brings a tree's components to its active state: Awake/OnEnable when live, OnDisable when not.
		internal static void Refresh(GameObject root)
		{
			if (building != null) return;
			foreach (GameObject go in Subtree(root))
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb) RefreshComponent(mb);
		}

		internal static void RefreshComponent(MonoBehaviour mb)
		{
			if (building != null || mb.destroyed) return;
			if (mb.owner.Live && !mb.awakeDone)
			{
				mb.awakeDone = true;
				behaviours.Add(mb);
				unstarted.Add(mb);
				Lifecycle(mb, "Awake");
			}
			if (mb.owner.Live && mb.awakeDone && mb.enabledSelf && !mb.onEnableDone && !mb.destroyed)
			{
				mb.onEnableDone = true;
				Lifecycle(mb, "OnEnable");
			}
			if ((!mb.owner.Live || !mb.enabledSelf) && mb.onEnableDone)
			{
				mb.onEnableDone = false;
				Lifecycle(mb, "OnDisable");
			}
			if (!mb.owner.Live) StopRoutines(mb);
		}

		internal static void QueueDestroy(Object o) { if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o); }

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject go) DestroyObject(go);
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb) Dispose(new[] { mb });
				c.owner.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			if (go.dying) return;
			List<GameObject> tree = Subtree(go);
			foreach (GameObject g in tree) g.dying = true;
			go.transform.Attach(null);
			Dispose(tree.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray());
			foreach (GameObject g in tree)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
				objects.Remove(g);
			}
		}

		// OnDisable for the enabled ones, then OnDestroy for the awakeDone ones.
		static void Dispose(MonoBehaviour[] list)
		{
			foreach (MonoBehaviour mb in list)
			{
				StopRoutines(mb);
				if (!mb.onEnableDone) continue;
				mb.onEnableDone = false;
				Lifecycle(mb, "OnDisable");
			}
			foreach (MonoBehaviour mb in list)
			{
				StopRoutines(mb);
				if (mb.awakeDone && !mb.destroyed) Lifecycle(mb, "OnDestroy");
				mb.destroyed = true;
			}
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		// The most derived method of that name (any access) taking no or one parameter.
		static MethodInfo Find(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
				found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? candidates.FirstOrDefault();
			}
			return methods[key] = found;
		}

		static void Lifecycle(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = Find(mb.GetType(), name, arg != null);
			if (m != null) Call(mb, m, arg);
		}

		static void Call(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
				// Any called method that returns an IEnumerator is started as a coroutine,
				// including Awake, Update and SendMessage targets, while Unity runs Start as a
				// coroutine but does not run Update as one.
				if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator e) StartRoutine(mb, e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// SendMessage on one object: every MonoBehaviour with a method of that name gets it.
		internal static bool Deliver(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				MethodInfo m = Find(mb.GetType(), name, value != null);
				if (m == null) continue;
				received = true;
				Call(mb, m, value);
			}
			return received;
		}

		// ---- coroutines ----

		sealed class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public object wait;
			public int frame;
			public double until;
			public bool done;
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator body)
		{
			if (!mb.owner.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = mb, body = body };
			routines.Add(r);
			Advance(r);
			return new Coroutine();
		}

		static void Advance(Routine r)
		{
			if (r.owner.destroyed || !r.owner.owner.Live)
			{
				r.done = true;
				return;
			}
			try
			{
				if (!r.body.MoveNext())
				{
					r.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				r.done = true;
				return;
			}
			r.wait = r.body.Current;
			// Code run between frames counts as the end of the last frame: its yields resume in the next Step.
			r.frame = r.wait is WaitForEndOfFrame ? (endOfFramePass ? frame + 1 : frame) : (inFrame ? frame + 1 : frame);
			if (r.wait is WaitForSeconds w) r.until = time + w.seconds;
		}

		static void StopRoutines(MonoBehaviour mb)
		{
			foreach (Routine r in routines) if (ReferenceEquals(r.owner, mb)) r.done = true;
		}

		// ---- log ----

		internal static void Log(LogType type, string message, string stackTrace)
		{
			string label = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : type == LogType.Exception ? "Exception" : "Error";
			System.Console.Out.WriteLine("[" + label + "] " + message);
			Application.logCallback?.Invoke(message, stackTrace, type);
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): Object, GameObject, messages by name and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objectName; }
		internal virtual void SetName(string value) { objectName = value; }

		// A destroyed object compares equal to null, as in Unity.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		/// <summary>
		/// Equals compares references only, so a destroyed object's Equals(null) is false here even
		/// though == and the bool conversion treat it as null; Unity's Equals applies the same
		/// destroyed-equals-null test as its == operator.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) Host.QueueDestroy(obj); }
		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null && go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else if (go != null) go.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Clone(original);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in Host.objects.ToArray())
			{
				if (!go.Live) continue;
				if (go is T g) found.Add(g);
				foreach (Component c in go.components) if (c is T t) found.Add(t);
			}
			return found.ToArray();
		}

		// Instantiate (of a GameObject or a component): a deep copy of the GameObject tree with its
		// components; references into the original tree are remapped to the copy.
		static Object Clone(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			Transform rt = root.transform, st = source.transform;
			rt.localPosition = st.position;
			rt.localRotation = st.rotation;
			rt.localScale = st.localScale;
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			Host.Refresh(root);
			return original is Component ? map[original] : root;
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var g = new GameObject(s.name);
			g.self = s.self;
			g.tagName = s.tagName;
			map[s] = g;
			Transform gt = g.transform, st = s.transform;
			map[st] = gt;
			gt.localPosition = st.localPosition;
			gt.localRotation = st.localRotation;
			gt.localScale = st.localScale;
			if (parent != null) gt.Attach(parent);
			foreach (Component c in s.components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in st.children.ToArray()) CopyTree(child.gameObject, gt, map, pairs);
			return g;
		}

		// Project types: the public fields Unity serializes; stand-in types: all their state.
		static void CopyFields(Component a, Component b, Dictionary<Object, Object> map)
		{
			for (Type t = a.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool project = Host.IsProjectType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// For project types only public fields are copied, so a private field marked
					// SerializeField keeps its constructor value in the clone, unlike Unity, which
					// copies it; fields of other class types, such as a Serializable data class,
					// fail Serialized and also keep the new component's value, where Unity
					// deep-copies them.
					if (project ? !f.IsPublic || f.IsDefined(typeof(NonSerializedAttribute)) || !Serialized(f.FieldType) : typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					f.SetValue(b, CopyValue(f.GetValue(a), map));
				}
			}
			if (a is Behaviour ab) ((Behaviour)b).enabledSelf = ab.enabledSelf;
		}

		static bool Serialized(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array a && a.Rank == 1)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(CopyValue(e, map));
				return copy;
			}
			return v;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		readonly Transform ownTransform;
		internal bool self = true;
		internal bool keepOnLoad, dying;
		internal bool prefabRoot;
		internal string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
			Host.Register(this);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = ownTransform; t != null; t = t.parentTransform)
					if (!t.gameObject.self) return false;
				return !destroyed;
			}
		}

		// In a scene (not a prefab asset), not destroyed and active in hierarchy: gets lifecycle calls.
		internal bool Live
		{
			get
			{
				if (destroyed) return false;
				for (Transform t = ownTransform; ; t = t.parentTransform)
				{
					if (!t.gameObject.self) return false;
					if (t.parentTransform == null) return !t.gameObject.prefabRoot;
				}
			}
		}

		internal bool IsPrefab { get { return ownTransform.Root.gameObject.prefabRoot; } }

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			Host.Refresh(this);
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb) Host.RefreshComponent(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type) return c;
			return null;
		}

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		// The object itself and its active descendants, depth first.
		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found)
		{
			foreach (Component c in go.components) if (c is T t) found.Add(t);
			foreach (Transform child in go.ownTransform.children)
				if (child.gameObject.self) Collect(child.gameObject, found);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = activeInHierarchy && Host.Deliver(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = activeInHierarchy && Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object value)
		{
			bool received = Host.Deliver(go, methodName, value);
			foreach (Transform child in go.ownTransform.children.ToArray())
				if (child.gameObject.activeInHierarchy) received |= Broadcast(child.gameObject, methodName, value);
			return received;
		}

		/// <summary>
		/// Names are compared whole here, so a lookup by a name containing '/' gives null unless
		/// some object literally has that name, unlike Unity, which treats such a name as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
				if (go.name == name && go.Live) return go;
			return null;
		}

		/// <summary>
		/// A tag that was never defined gives an empty array in this stub, unlike Unity, which
		/// throws a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Host.objects.Where(go => go.tagName == tag && go.Live).ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute { }
}

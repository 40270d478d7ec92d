// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour, Transform and the small built-in components.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }
		internal override string GetName() { return owner != null ? owner.name : base.GetName(); }
		internal override void SetName(string value) { if (owner != null) owner.name = value; else base.SetName(value); }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledSelf = true;

		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				if (enabledSelf == value) return;
				enabledSelf = value;
				if (this is MonoBehaviour mb) Host.RefreshComponent(mb);
			}
		}

		public bool isActiveAndEnabled { get { return enabledSelf && owner != null && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		// Lifecycle state kept by the engine.
		internal bool awakeDone, onEnableDone, startDone;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartRoutine(this, routine); }
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 pos;
		Quaternion rot = Quaternion.identity;
		Vector3 scale = Vector3.one;

		public Vector3 localPosition { get { return pos; } set { pos = value; } }
		public Quaternion localRotation { get { return rot; } set { rot = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }
		/// <summary>
		/// localEulerAngles can only be set in this stub, while Unity's can also be read.
		/// </summary>
		public Vector3 localEulerAngles { set { rot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentTransform == null ? pos : parentTransform.TransformPoint(pos); }
			set { pos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? rot : parentTransform.rotation * rot; }
			set { rot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>
		/// lossyScale is internal here, while Unity exposes it as a public read-only property.
		/// </summary>
		internal Vector3 lossyScale { get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); } }

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = rot * Vector3.Scale(scale, p) + pos;
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = (parentTransform == null ? p : parentTransform.InverseTransformPoint(p)) - pos;
			return Divide(Quaternion.Inverse(rot) * local, scale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		internal Transform Root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }

		// Setting the parent keeps the world position, rotation and scale, and updates the active state.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (ReferenceEquals(value, parentTransform)) return;
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				Attach(value);
				position = wp;
				rotation = wr;
				localScale = value == null ? ws : Divide(ws, value.lossyScale);
				Host.Refresh(gameObject);
			}
		}

		// Plain link change, local values kept.
		internal void Attach(Transform newParent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public void Rotate(Vector3 eulerAngles) { rot = rot * Quaternion.Euler(eulerAngles); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class AudioListener : Behaviour { }

	// Plays nothing; a clip counts as playing for its length (always when looping).
	public class AudioSource : Behaviour
	{
		bool playing;
		double playedAt;

		public float volume { get; set; } = 1f;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get { return playing && clip != null && (loop || Host.unscaledTime - playedAt < clip.length); } }

		public void Play() { playing = true; playedAt = Host.unscaledTime; }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; }
	}
}

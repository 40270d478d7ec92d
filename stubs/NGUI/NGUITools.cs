// Replacement for NGUI's NGUITools helpers (global namespace): SetActive, MakePixelPerfect over a hierarchy,
// AddChild and AddWidget.
using UnityEngine;

public static class NGUITools
{
	// true: activates the object and, when all of its children are inactive, activates them the same way.
	// false: deactivates the object only (its subtree is hidden through it).
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
			return;
		if (state)
			Activate(go.transform);
		else
			go.SetActive(false);
	}

	private static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		int count = t.childCount;
		for (int i = 0; i < count; i++)
		{
			if (t.GetChild(i).gameObject.activeSelf)
				return;
		}
		for (int i = 0; i < count; i++)
			Activate(t.GetChild(i));
	}

	// MakePixelPerfect on every widget of the transform and its descendants.
	public static void MakePixelPerfect(Transform t)
	{
		if (t == null)
			return;
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null)
			w.MakePixelPerfect();
		for (int i = 0; i < t.childCount; i++)
			MakePixelPerfect(t.GetChild(i));
	}

	// A copy of the prefab as a child of parent, at local position zero, no rotation, scale one.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		return go;
	}

	// A new child of go carrying a new widget of type T.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		GameObject child = new GameObject(typeof(T).Name);
		if (go != null)
		{
			Transform t = child.transform;
			t.parent = go.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		return child.AddComponent<T>();
	}
}

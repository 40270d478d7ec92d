// Replacement for the small NGUI components (global namespace): UICheckbox (checked state, toggled by a click),
// UIFont (dynamic font size and pixel size), UIRoot (manual height, by default the screen height;
// its pixel-perfect pass on start),
// UIDraggablePanel (MoveRelative) and UIDragPanelContents (its panel).
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	private bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set { mChecked = value; }
	}

	void OnClick()
	{
		isChecked = !isChecked;
	}
}

public class UIFont : MonoBehaviour
{
	private int mDynamicFontSize = 16;
	private float mPixelSize = 1f;

	public int dynamicFontSize
	{
		get { return mDynamicFontSize; }
		set { mDynamicFontSize = value; }
	}

	public float pixelSize
	{
		get { return mPixelSize; }
		set { mPixelSize = value; }
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = Screen.height;

	// The pixel-perfect pass when the root starts: everything under it gets "MakePixelPerfect".
	void Start()
	{
		gameObject.BroadcastMessage("MakePixelPerfect", SendMessageOptions.DontRequireReceiver);
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	// Moves the panel's content by the offset; the clip area of its UIPanel moves back so it stays in place
	// on screen.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 clip = panel.clipRange;
			clip.x -= relative.x;
			clip.y -= relative.y;
			panel.clipRange = clip;
		}
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

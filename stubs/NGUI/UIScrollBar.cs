// Replacement for NGUI's UIScrollBar (global namespace): a scroll value kept in 0..1 that fires onChange when
// it changes, and its background sprite.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	public OnScrollBarChange onChange;

	private float mValue;
	private UISprite mBG;

	public float scrollValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue)
				return;
			mValue = v;
			if (onChange != null)
				onChange(this);
		}
	}

	// The background sprite: the first sprite on a child, or a new child "Background" when there is none.
	public UISprite background
	{
		get
		{
			if (mBG == null)
			{
				for (int i = 0; i < transform.childCount && mBG == null; i++)
					mBG = transform.GetChild(i).GetComponent<UISprite>();
				if (mBG == null)
				{
					GameObject go = new GameObject("Background");
					go.transform.parent = transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
					mBG = go.AddComponent<UISprite>();
				}
			}
			return mBG;
		}
	}
}

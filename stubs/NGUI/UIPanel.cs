// Replacement for NGUI's UIPanel (global namespace): a panel holding its alpha and clip range
// (x, y = centre, z, w = size).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	private float mAlpha = 1f;
	private Vector4 mClipRange;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}

// Replacement for NGUI's TweenAlpha (global namespace): fades the alpha of the widget (or else the panel) on
// its GameObject from its current value to a target over a duration, on Update from Time.deltaTime.
using UnityEngine;

public class TweenAlpha : MonoBehaviour
{
	private float mAlpha = 1f;
	private float mFrom;
	private float mTo = 1f;
	private float mDuration = 1f;
	private float mTime;
	private bool mRunning;

	public float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
				return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			if (p != null)
				return p.alpha;
			return mAlpha;
		}
		set
		{
			mAlpha = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				w.alpha = value;
				return;
			}
			UIPanel p = GetComponent<UIPanel>();
			if (p != null)
				p.alpha = value;
		}
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tw = go.GetComponent<TweenAlpha>();
		if (tw == null)
			tw = go.AddComponent<TweenAlpha>();
		tw.mFrom = tw.alpha;
		tw.mTo = alpha;
		tw.mDuration = duration;
		tw.mTime = 0f;
		tw.mRunning = true;
		tw.enabled = true;
		if (duration <= 0f)
		{
			tw.alpha = alpha;
			tw.mRunning = false;
		}
		return tw;
	}

	void Update()
	{
		if (!mRunning)
			return;
		mTime += Time.deltaTime;
		float t = Mathf.Clamp01(mTime / mDuration);
		alpha = mFrom + (mTo - mFrom) * t;
		if (t >= 1f)
			mRunning = false;
	}
}

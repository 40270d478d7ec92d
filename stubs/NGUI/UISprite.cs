// Replacement for NGUI's UISprite (global namespace): a widget showing a named sprite of an atlas, with fill
// amount and centre; notAllowPixelPerfect (a project addition) keeps MakePixelPerfect from touching it.
using UnityEngine;

public class UISprite : UIWidget
{
	public bool notAllowPixelPerfect;

	private string mSpriteName = "";
	private float mFillAmount = 1f;
	private bool mFillCenter = true;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public bool fillCenter
	{
		get { return mFillCenter; }
		set { mFillCenter = value; }
	}

	public override void MakePixelPerfect()
	{
		if (notAllowPixelPerfect)
			return;
		base.MakePixelPerfect();
	}
}

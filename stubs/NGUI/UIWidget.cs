// Replacement for NGUI's UIWidget (global namespace): a widget's colour, alpha, depth, pivot, material and
// texture, and MakePixelPerfect, which snaps its position to whole pixels.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { Center, Left }

	private Color mColor = Color.white;
	private int mDepth;
	private Pivot mPivot = Pivot.Center;
	protected Material mMat;
	protected Texture mTex;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public virtual Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	// The material's texture when there is a material, else the texture given to the widget.
	public virtual Texture mainTexture
	{
		get { return mMat != null ? mMat.mainTexture : mTex; }
		set
		{
			mTex = value;
			if (mMat != null)
				mMat.mainTexture = value;
		}
	}

	// Snaps the widget to whole pixels (its size comes from art this stand-in does not have).
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}
}

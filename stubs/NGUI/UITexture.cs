// Replacement for NGUI's UITexture (global namespace): a widget drawing one texture. With no material given it
// makes its own from its shader (default "Unlit/Texture") holding its texture; MakePixelPerfect also sizes it
// to the texture's pixels.
using UnityEngine;

public class UITexture : UIWidget
{
	private Shader mShader;
	private bool mOwnMaterial;

	public Shader shader
	{
		get { return mShader; }
		set
		{
			mShader = value;
			// A material made here is remade with the new shader when next asked for.
			if (mOwnMaterial)
			{
				mMat = null;
				mOwnMaterial = false;
			}
		}
	}

	public override Material material
	{
		get
		{
			if (mMat == null)
			{
				mMat = new Material(mShader != null ? mShader : Shader.Find("Unlit/Texture"));
				mMat.mainTexture = mTex;
				mOwnMaterial = true;
			}
			return mMat;
		}
		set
		{
			mMat = value;
			mOwnMaterial = false;
		}
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null)
			transform.localScale = new Vector3(tex.width, tex.height, 1f);
	}
}

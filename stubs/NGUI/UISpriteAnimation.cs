// Replacement for NGUI's UISpriteAnimation (global namespace): plays the frames "<namePrefix>0001",
// "<namePrefix>0002", ... on its UISprite at framesPerSecond from Time.deltaTime; without looping it stops on
// its last frame and isPlaying turns false. With no atlas to count a prefix's sprites, every animation has
// FrameCount frames. Reset(int) (start at a frame) and reading mIndex are project additions.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	// Frames per animation. Above 20 because callers wait for frame 7 (GirlManager) and count 20 game frames
	// during one animation (HunterManager's stomp).
	private const int FrameCount = 24;

	public int mIndex;

	private int mFPS = 30;
	private string mPrefix = "";
	private bool mLoop = true;
	private bool mActive = true;
	private float mDelta;
	private UISprite mSprite;

	public int framesPerSecond
	{
		get { return mFPS; }
		set { mFPS = value; }
	}

	public string namePrefix
	{
		get { return mPrefix; }
		set { mPrefix = value ?? ""; }
	}

	public bool loop
	{
		get { return mLoop; }
		set { mLoop = value; }
	}

	public bool isPlaying
	{
		get { return mActive; }
	}

	public void Reset()
	{
		Reset(0);
	}

	public void Reset(int index)
	{
		mActive = true;
		mDelta = 0f;
		mIndex = Mathf.Clamp(index, 0, FrameCount - 1);
		ShowFrame();
	}

	void Update()
	{
		if (!mActive || mFPS <= 0)
			return;
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (mIndex + 1 < FrameCount)
				mIndex++;
			else if (mLoop)
				mIndex = 0;
			else
			{
				mActive = false;
				break;
			}
		}
		ShowFrame();
	}

	private void ShowFrame()
	{
		if (mSprite == null)
			mSprite = GetComponent<UISprite>();
		if (mSprite != null)
			mSprite.spriteName = mPrefix + (mIndex + 1).ToString("0000");
	}
}

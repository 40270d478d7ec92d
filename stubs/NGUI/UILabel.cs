// Replacement for NGUI's UILabel (global namespace): a widget holding its text and line width.
public class UILabel : UIWidget
{
	private string mText = "";
	private int mLineWidth;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int lineWidth
	{
		get { return mLineWidth; }
		set { mLineWidth = value; }
	}
}

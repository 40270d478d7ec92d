// Replacement for NGUI's Localization (global namespace): the current language and the text for a key. No
// text tables come with this build, so every key answers itself.
using UnityEngine;

public class Localization
{
	private static Localization mInstance;

	static Localization()
	{
		Host.Resetting += () => mInstance = null;
	}

	public static Localization instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new Localization();
			return mInstance;
		}
	}

	private string mLanguage = "English";

	public string currentLanguage
	{
		get { return mLanguage; }
		set { mLanguage = value; }
	}

	// The text for key in the current language; the key itself when there is none.
	public string Get(string key)
	{
		return key ?? "";
	}
}

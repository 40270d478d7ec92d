// Replacement for NGUI's UILocalize (global namespace) with the project's additions (values, postFixKey,
// postFixValue, locEnabled): writes its UILabel's text as Localization's text for key, formatted with values,
// followed by the text for postFixKey and then postFixValue. Localizes on Start and on later OnEnables when it
// has a key; never while locEnabled is false.
using System;
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key = "";
	public string[] values = new string[0];
	public string postFixKey = "";
	public string postFixValue = "";
	public bool locEnabled = true;

	private bool mStarted;

	void OnEnable()
	{
		if (mStarted && !string.IsNullOrEmpty(key))
			Localize();
	}

	void Start()
	{
		mStarted = true;
		if (!string.IsNullOrEmpty(key))
			Localize();
	}

	public void Localize()
	{
		if (!locEnabled)
			return;
		UILabel label = GetComponent<UILabel>();
		if (label == null)
			return;

		Localization loc = Localization.instance;
		string text = loc.Get(key);
		if (values != null && values.Length > 0)
		{
			try
			{
				text = string.Format(text, values);
			}
			catch (FormatException)
			{
			}
		}
		if (!string.IsNullOrEmpty(postFixKey))
			text += loc.Get(postFixKey);
		if (!string.IsNullOrEmpty(postFixValue))
			text += postFixValue;
		label.text = text;
	}
}

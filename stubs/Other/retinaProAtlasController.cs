// Replacement for the outside retinaProAtlasController script (global namespace): the name of the device (art)
// set chosen from the screen size. The short side picks the set: 4:3 screens are "iPad" (short side below 1536)
// or "iPad@2x"; 3:2 screens with a short side up to 640 are "iPhone@2x"; other screens are Android sets by the
// short side: below 720 "android640", below 1080 "android800", below 1200 "android1080", else "android1200".
// currentDeviceName is that match; realDeviceName is the set whose art is used, where "android1080" uses the
// "android1200" art (the code has no "android1080" art, FirstLoaderManager.cs).
using UnityEngine;

public static class retinaProAtlasController
{
	public static string currentDeviceName
	{
		get
		{
			int shortSide = Mathf.Min(Screen.width, Screen.height);
			int longSide = Mathf.Max(Screen.width, Screen.height);
			float aspect = shortSide > 0 ? (float)longSide / shortSide : 1f;
			if (aspect < 1.4f)
				return shortSide < 1536 ? "iPad" : "iPad@2x";
			if (aspect < 1.6f && shortSide <= 640)
				return "iPhone@2x";
			if (shortSide < 720)
				return "android640";
			if (shortSide < 1080)
				return "android800";
			if (shortSide < 1200)
				return "android1080";
			return "android1200";
		}
	}

	public static string realDeviceName
	{
		get
		{
			string name = currentDeviceName;
			return name == "android1080" ? "android1200" : name;
		}
	}
}

using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Helpers shared by the controllers and dialogs.
/// </summary>
public static class Common
{
	/// <summary>
	/// The scene's "Controllers" object, which keeps itself across scene loads; the singleton
	/// controllers are created under it. Null when the scene has none.
	/// </summary>
	public static Transform GetControllerHolder() {
		GameObject holder = GameObject.Find("Controllers");
		if (holder == null) {
			return null;
		}
		return holder.transform;
	}
	
	/// <summary>
	/// Lowercase hex MD5 of the UTF-8 text, as the server builds its hashes.
	/// </summary>
	public static string Md5Sum(string strToEncrypt) {
		byte[] hashBytes;
		using (MD5 md5 = MD5.Create()) {
			hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(strToEncrypt));
		}
		
		StringBuilder hashString = new StringBuilder();
		for (int i = 0; i < hashBytes.Length; i++) {
			hashString.Append(hashBytes[i].ToString("x2"));
		}
		return hashString.ToString();
	}
	
	/// <summary>
	/// Returns a new list with the same elements in random order; the list passed in is left as it
	/// is.
	/// </summary>
	public static List<T> ShuffleList<T>(List<T> list) {
		List<T> shuffled = new List<T>(list);
		for (int i = shuffled.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			T item = shuffled[i];
			shuffled[i] = shuffled[j];
			shuffled[j] = item;
		}
		return shuffled;
	}
	
	/// <summary>
	/// Cuts the text to maxLength characters and appends postfix when it was longer, e.g.
	/// ("Alexander", 4, "..") gives "Alex..".
	/// </summary>
	public static string StringMaxLength(string str, int maxLength, string postfix) {
		if (str.Length <= maxLength) {
			return str;
		}
		return str.Substring(0, maxLength) + postfix;
	}
}

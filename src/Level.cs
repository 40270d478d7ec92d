/*
 * Data record for one level's settings, the user's progress on it and the friends shown there,
 * with helpers that turn server values into star thresholds and poacher settings.
 */
using System.Collections.Generic;

using Amf;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

/*********
 Level Class
**********/
public class Level : MyNullable
{
	public int id;
	public int locationId;
	
	public string name;
	public string description;
	
	public bool isOpen;
	
	public int userStars;
	public int userTopScore;
	public int userCurrentScore;
	
	public int gemsNo;
	public int moves;
	public int animals;
	
	public int maxScore;
	public int[] stars;
	
	public int poacherActivity;
	public int[] poacherSettings;
	
	public int iceRate;
	public float barRate;
	public float minRate;
	public float rateStep;
	public int rateInterval;
	
	public string layout;
	public string layoutTutor;
	
	public Friend levelKing;
	public List<Friend> friendsOnLevel;
	
	public Level()
	{
	}
	
	public int[] ParseStarsSettings(Amf3Array stars)
	{
		int[] arr = new int[3];
		// В данный момент в массиве 3 уровня. Всегда.
		int i = 0;
		// Copies DenseArray entries in order into the three slots; if there are fewer than three,
		// the remaining slots stay 0.
		foreach (int star in stars.DenseArray)
		{
			arr[i] = star;
			++i;
		}
		
		return arr;
	}
	
	public int[] ParsePoacherSettings(string settings)
	{
		int[] arr = new int[9];
		// Each character is one decimal digit: "305" gives 3, 0, 5, and the remaining six slots
		// stay 0. A non-digit character makes int.Parse throw.
		for (int i = 0, count = settings.Length; i < count; ++i)
		{
			arr[i] = int.Parse (settings[i].ToString());
		}
		
		return arr;
	}
}

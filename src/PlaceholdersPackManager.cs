/*
 * Holds the prefab's level icons; CreatePackLevels reads them by index 0 to 9 when it places a
 * pack.
 */
using UnityEngine;

public class PlaceholdersPackManager : MonoBehaviour {
    public LevelIconManager[] levels;
}

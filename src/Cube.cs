/*
 * Plain data record for one grid cell: its index, kind, colour and depth, plus links to its
 * GameObject and the manager components that drive it.
 */
using UnityEngine;

public class Cube {

    //clean field
    public bool active = false;
    public int indexOnField = 0;
    public int originalId = 0;
    public int depth = 0;
    public CubeType type = CubeType.empty;
    public CubeSpecial special = CubeSpecial.none;
    public AnimalName animalName = AnimalName.none;
    public int color = 0;

    public bool isSpecialBox = false;

    //links
    public GameObject go = null;
    public CubeManager cubeManager;
    public BoxManager boxManager;
    public AnimalManager animalManager;
    public BombManager bombManager;
}

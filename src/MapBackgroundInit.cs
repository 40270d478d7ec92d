/*
 * Lays out the scrolling level map. Background textures are sized to the screen height, level
 * icons and zone locks are rescaled and shifted to match, every unlocked LevelIconManager is
 * started, and the view scrolls to the current level. Start creates the icon map and runs Init.
 * Init waits for a nonzero screenHeight, then, only once, calls InitPositionsToScreen and starts
 * InitLevelIcons. InitLevelIcons waits for levels, maps icons by levelID, starts them a few at a
 * time across frames, scrolls, and sets mapSceneLoaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapBackgroundInit : MonoBehaviour 
{
	public GameObject[] backgroundSprite;
	public GameObject backgroundTiledSprite;
	
	[HideInInspector]
	public GameObject[] levelIcons;
	[HideInInspector]
	public Dictionary<int, LevelIconManager> iconsManagers;
	[HideInInspector]
	public bool mapSceneLoaded;
	
	private float guiResolutionY;
	private float guiResolutionX;
	
	private bool inited;
	
	private void Start()
	{
		iconsManagers = new Dictionary<int, LevelIconManager>();
		
		guiResolutionX = 480f;
		guiResolutionY = 320f;
		
		StartCoroutine(Init());
	}
	
	private IEnumerator Init()
	{
		do
		{
			yield return new WaitForEndOfFrame();
		} while(GameController.Instance.screenHeight == 0);
		
		if(!inited)
		{
			inited = true;
			
			InitPositionsToScreen();
			StartCoroutine(InitLevelIcons());
		}
	}
	
	private void InitPositionsToScreen()
	{
		Debug.Log("[MapBackgroundInit] [InitPositionsToScreen]");
		
		string device = retinaProAtlasController.realDeviceName;
		Debug.Log("device = " + device);
		
		float multy = 1f;
		// On "iPad", textures are loaded from the "iPad@2x" folder instead.
		if(device == "iPad")
		{
			device = "iPad@2x";
			multy = 0.5f;
		}
		if (Screen.width == 1920)
		{
			multy = 1.2f;
		}
		
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.clipRange = new Vector4(0f, 0f, (float)GameController.Instance.screenWidth, 0f);
		
		int textureSizeX = 0, textureSizeY = 0;
		int xSize = 0, ySize = 0;
		
		// Each texture i is loaded by its 1-based number and scaled so its height is 1.01 ×
		// screenHeight, keeping its aspect ratio. A 1024×768 texture on a 640-high screen gets
		// multy of about 0.8417 and becomes 861×646.
		for(int i = 0; i < backgroundSprite.Length; i++)
		{
			int count = i + 1;
			
			UITexture bg = backgroundSprite[i].GetComponent<UITexture>();
			
			bg.depth = i;
			bg.pivot = UIWidget.Pivot.Left;
			bg.material = Resources.Load("map_backgrounds/materials/MapBackgroundMaterial" + count.ToString()) as Material;
			bg.mainTexture = Resources.Load("map_backgrounds/" + device + "/map_background_" + count.ToString()) as Texture;
			
			xSize = bg.mainTexture.width;
			ySize = bg.mainTexture.height;
			
			multy = GameController.Instance.screenHeight * 1.01f / ySize;
			
			xSize = (int)(xSize * multy);
			ySize = (int)(ySize * multy);
			
			bg.transform.localScale = new Vector3(xSize, ySize, 1);
			
			// Only the first texture's scaled size is kept; every texture is placed by that width,
			// and the icon multipliers use it too.
			if(textureSizeX == 0)
			{
				textureSizeX = xSize;
				textureSizeY = ySize;
			}
			
			// Each texture starts a pixel before the one before it ends, so neighbours overlap by a
			// pixel, which hides the seams.
			int positionX = - GameController.Instance.screenWidth/2 + (textureSizeX - 1) * i - 1; // we just make 'seems' between sprites
			
			// With screenWidth 960 and textureSizeX 861, texture 0 sits at x -481 and texture 1 at
			// 379; z equals the index.
			backgroundSprite[i].transform.localPosition = new Vector3(positionX, 0f, i);
		}
		
		
		Debug.Log("[MapBackgroundInit] [InitPositionsToScreen] textureSizeX = " + textureSizeX);
		// Icon multipliers compare the scaled first texture with a 1024×768 layout; 861×646 gives
		// about 0.841 on both axes.
		float xMulty = textureSizeX/1024f;
		float yMulty = textureSizeY/768f;
		float xSizeT = 513f;
		Debug.Log("[MapBackgroundInit] [InitPositionsToScreen] GameController.Instance.pixelSize = " + GameController.Instance.pixelSize +
			" || GameController.Instance.atlasPixelSize = " + GameController.Instance.atlasPixelSize);
		// xNewSize comes from the screen width in pixelSize units; when it equals xSizeT (for
		// example, Screen.width 1024 with pixelSize 1 gives 513), 0.46 of the texture width is
		// used instead. The checks below adjust it for wide ratios and specific screens.
		float xNewSize = (float)(Screen.width) * GameController.Instance.pixelSize * 0.5f + 1f;
		if(xSizeT == xNewSize)
		{
			xNewSize = textureSizeX * 0.46f;
		}
		if((float)GameController.Instance.screenWidth / (float)GameController.Instance.screenHeight > 1.71f)
		{
			Debug.Log("[MapBackgroundInit] [InitPositionsToScreen] FIX RATIO! ratio = " + ((float)GameController.Instance.screenWidth / (float)GameController.Instance.screenHeight) );
			xNewSize *= 1.055f;
		}
		
		if(GameController.Instance.screenWidth == 854f && GameController.Instance.screenHeight == 480)
		{
			xNewSize += 220f;
		}
		if(retinaProAtlasController.currentDeviceName == "android1080")
		{
			xNewSize += 85f;
		}
		// Screen heights of 768 or 1536 reset both multipliers to 1 and xNewSize to xSizeT, so the
		// shift is zero and icons keep their authored positions.
		if(GameController.Instance.screenHeight == 768 || GameController.Instance.screenHeight == 1536)
		{
			xMulty = yMulty = 1f;
			xNewSize = xSizeT;
		}
		
		Debug.Log("GameController.Instance.screenWidth = " + GameController.Instance.screenWidth + " || GameController.Instance.screenHeight = " + GameController.Instance.screenHeight);
		Debug.Log("xSize = " + xSizeT + " || xNewSize = " + xNewSize + " || xMulty = " + xMulty + " || yMulty = " + yMulty);
		
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform child in children)
		{
			// Only icons and zone locks move. With xMulty 0.84, xNewSize 600 and pixelSize 1, x =
			// 100 becomes round(84 − 87 × 0.84) = 11.
			if(child.transform.gameObject.name == "Levelicon" || child.transform.gameObject.name == "ZoneLock")
			{
				Vector3 position = child.transform.localPosition;
				position.x = Mathf.Round(position.x * xMulty - Mathf.Abs(xSizeT - xNewSize) * xMulty / (GameController.Instance.pixelSize));
				position.y = Mathf.Round(position.y * yMulty);
				child.transform.localPosition = position;
				
				NGUITools.MakePixelPerfect(child);
			}
		}
		
		// The tiled backdrop scales by the same vertical factor as the icons.
		backgroundTiledSprite.transform.localScale *= yMulty;
	}
	
	public IEnumerator InitLevelIcons()
	{
		Debug.Log("[MapBackgroundInit] [InitLevelIcons]");
		
		while(GameController.Instance.levels == null || GameController.Instance.levels.Count == 0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Tag lookup is used only when no icons were assigned in the inspector.
		if(levelIcons.Length == 0) levelIcons = GameObject.FindGameObjectsWithTag("LevelIcon");
		Debug.Log("[MapBackgroundInit] [InitLevelIcons] icons = " + levelIcons.Length);
		
		// The map is built once; Dictionary.Add throws on a second icon with the same levelID.
		if(iconsManagers.Count == 0)
		{
			iconsManagers = new Dictionary<int, LevelIconManager>();
			
			for(int i = 0; i < levelIcons.Length; i++)
			{
				LevelIconManager iconManager = levelIcons[i].GetComponent<LevelIconManager>();
	            this.iconsManagers.Add(iconManager.levelID, iconManager);
			}
		}
		
		int counter = 0;
		
		// Assumes icons are numbered 1 to levelIcons.Length; a missing number is logged and
		// skipped.
		for(int i = 0; i < levelIcons.Length; i++)
		{
			LevelIconManager man = null;
			if(this.iconsManagers.ContainsKey(i + 1))
			{
				man = this.iconsManagers[i + 1];
			}
			else
			{
				Debug.LogError("[MapBackgroundInit] [InitLevelIcons] Error. this.iconsManagers do not contains KEY ["+(i + 1)+"]");
				continue;
			}
			if(man.levelID <= UserController.Instance.maxLevel)
			{
				man.StartNow();
				
				// The first frame pause comes right after the 21st StartNow, then one comes after
				// every 20 more, which spreads setup over several frames.
				if(counter > 19)
				{
					yield return new WaitForEndOfFrame();
					counter = 0;
				}
				counter++;
			}
			else
			{
				// Icons above maxLevel are hidden without StartNow being called.
				NGUITools.SetActive(man.gameObject, false);
			}
		}
		
		RepositionBackgroundTocurrentLevelIcon( UserController.Instance.currentLevel);
		
		// The flag is set only after every icon has started and the scroll is applied.
		mapSceneLoaded = true;
	}
	
	private void RepositionBackgroundTocurrentLevelIcon(int id)
	{
		Debug.Log("[MapBackgroundInit] [RepositionBackgroundTocurrentLevelIcon] id = " +id);
		// The id is clamped into 1..108 before the lookup.
		if (id < 1) id = 1;
		if (id > 108) id = 108;
		
		Vector3 pB = GameController.Instance.mapBackground.transform.localPosition;
		LevelIconManager icon = GameController.Instance.GetLevelIcon(id);
		if(icon == null)
		{
			return;
		}
		Vector3 pI = icon.transform.localPosition;
		// The move works out to pI.x − |pB.x|; with an icon at 700 and the background at −200, the
		// panel moves by −500. Icons at x ≤ 0 never trigger a move.
		float posX = pI.x + GameController.Instance.screenWidth / 2f - Mathf.Abs(pB.x);
		
		if (posX != GameController.Instance.screenWidth / 2f && pI.x > 0)
		{
			float XpositionToMove = posX - GameController.Instance.screenWidth / 2f;
			UIDraggablePanel scrollView = this.gameObject.GetComponent<UIDraggablePanel>();
			scrollView.MoveRelative(new Vector3(-XpositionToMove, 0, 0));
		}
    }
}

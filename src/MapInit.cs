/*
 * Builds a horizontally scrolling level map from a strip of background tiles and one icon per
 * unlocked level, with icon positions read from a levels JSON resource. Start launches Init, which
 * starts CreateMap and InitPlaceholders together. CreateMap sets the tile size that
 * InitPlaceholders scales positions by. It then waits until InitPlaceholders has chosen the
 * current level's icon, centres the map on that icon and loads tiles outward from it, one per
 * frame, from Resources or from files in persistent storage. After every tile has been tried,
 * Update hides tiles far from view whenever the map moves.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class MapInit : MonoBehaviour
{
    /// <summary>
    /// Parent of the tile widgets; its BoxCollider is resized to cover the whole strip.
    /// </summary>
    public GameObject mapBackgroundsContainer;
    /// <summary>
    /// Parent of the level icons and friend icons; InitPlaceholders shifts it once by _mapXDelta,
    /// scaled to the tile size.
    /// </summary>
    public Transform levelPlaceholdersContainer;
    public Transform topRightAnchor;

    /// <summary>
    /// Prefab whose PlaceholdersPackManager supplies the icons for one area of up to ten levels.
    /// </summary>
    public GameObject placeholdersPack_pf;

    public GameObject leveliconFriendPrefab;
    
	/// <summary>
	/// Icons keyed by level number, starting at 1.
	/// </summary>
	[HideInInspector]
    public Dictionary<int, LevelIconManager> iconsManagers;
    /// <summary>
    /// Full strip width from CreateMap: 16 full tiles, minus one unit per seam, plus the shortened
    /// last tile.
    /// </summary>
    [HideInInspector]
    public float mapWidth;
    /// <summary>
    /// X of the first tile's centre, chosen so the whole strip is centred on the container's
    /// origin.
    /// </summary>
    [HideInInspector]
    public float mapPositionCorrector;
	
	/// <summary>
	/// Set once the tiles on the first loading side are placed, before the other side loads.
	/// </summary>
	[HideInInspector]
	public bool mapSceneLoaded;

    // map backgrounds params
	[HideInInspector]
	public float map_tex_width;
	/// <summary>
	/// Height of one tile after the same scaling as map_tex_width; also used as the collider's
	/// height.
	/// </summary>
	[HideInInspector]
	public float map_tex_height;
	/// <summary>
	/// Set when CreateMap finishes; Update does no culling before then.
	/// </summary>
	[HideInInspector]
	public bool mapInited;
	/// <summary>
	/// Sum of the widths of the placed tiles, each less its overlap.
	/// </summary>
	[HideInInspector]
	public float mapWidthReal; // real visible width of map
	
	/// <summary>
	/// Tiles numbered from 1 up to _background_parts_inresources load from Resources; higher
	/// numbers load from persistent storage.
	/// </summary>
	private int _background_parts_quantity = 17; // COMMENT UPDATE_MAP
	private int _background_parts_inresources = 3;
    /// <summary>
    /// Horizontal offset, in units of a 1344-wide tile, added to the placeholder container and
    /// taken back out when the map is centred.
    /// </summary>
    private float _mapXDelta = -1610f;
    /// <summary>
    /// Fraction of a full tile width that the last tile adds to mapWidth.
    /// </summary>
    private float _last_pic_multy = 0.728f; //COMMENT UPDATE_MAP


    private Transform _tr;
    /// <summary>
    /// Icon the map centres on; CreateMap waits until this is set.
    /// </summary>
    private LevelIconManager _current_level_placeholder;
	/// <summary>
	/// Icon with the highest level number placed so far.
	/// </summary>
	private LevelIconManager _max_level_placeholder;
    private float _placeHoldersMulty;
    private int _currentLevelNum;

    private BoxCollider _mapCollider;

    private Dictionary<int, UITexture> _map_backgrounds;
    private List<Transform> _map_backgrounds_tr;
    

    private float _mapMulty;
    /// <summary>
    /// _mapMulty times ten million, rounded, so CreatePackLevels can compare it exactly with fixed
    /// values.
    /// </summary>
    private int _mapMultyInt;
    
	/// <summary>
	/// Running total of the widths of tiles whose texture did not load.
	/// </summary>
	private float mapNotLoadedWidth;

    /// <summary>
    /// Last seen local position; culling in Update runs again only when the position changes.
    /// </summary>
    private Vector3 _oldMapPosition;

    void Start()
    {
        _tr = transform;
        
		// Registers this instance on the GameController singleton before any coroutine runs.
		GameController.Instance.mapBackground = this;
        // Must exist before CreatePackLevels fills it.
        iconsManagers = new Dictionary<int, LevelIconManager>();
        StartCoroutine(Init());
    }

    // Update is called once per frame
    void Update()
    {
        if (mapInited) {
            // A tile stays enabled only while its x, scaled by the map's scale, lies within 1.5
            // tile widths on either side of the negated map x. For example, with tile width 1000
            // and map x -5000, tiles whose scaled x lies strictly between 3500 and 6500 stay
            // visible.
            if (_oldMapPosition != _tr.localPosition) {
                _oldMapPosition = this.gameObject.transform.localPosition;
            
                foreach (var item in _map_backgrounds)
                {
                    if (item.Value.transform.localPosition.x * _tr.localScale.x >= 1.5f * map_tex_width - _tr.localPosition.x ||
                    item.Value.transform.localPosition.x * _tr.localScale.x <= -1.5f * map_tex_width - _tr.localPosition.x){
                        if (item.Value.enabled){
                            item.Value.enabled = false;
                        }
                    } else {
                        if (!item.Value.enabled){
                            item.Value.enabled = true;
                        }
                    }
                }    
            }
        }
    }
    
    IEnumerator Init(){
        yield return new WaitForEndOfFrame();
        // Created here, before CreateMap and AddMapBackground use them.
        _map_backgrounds = new Dictionary<int, UITexture>();
        _map_backgrounds_tr = new List<Transform>();
        _mapCollider = mapBackgroundsContainer.gameObject.GetComponent<BoxCollider>();

        // init map backgrounds, and after prepared _levels_container - levelPlaceholders
        StartCoroutine(CreateMap());
        // CreateMap must start first: StartCoroutine runs it up to its first yield, which sets
        // map_tex_width, and InitPlaceholders divides by that width and logs an error if it is
        // zero.
        StartCoroutine(InitPlaceholders());
    }

    // create placeholders
    IEnumerator InitPlaceholders(){
        if (map_tex_width == 0) {
            Debug.LogError("[InitPlaceholders] Error. this.map_tex_width = 0! Call Backrounds init first!");
        }

        // COMMENT UPDATE_MAP
        // pretty magic
        float baseMapWidth = 1344f;

        // Scales JSON positions made for a 1344-wide tile to the real tile width; a 2016-wide tile
        // gives 1.5.
        _placeHoldersMulty = map_tex_width / baseMapWidth;
        _mapMulty = _placeHoldersMulty;
        _mapMultyInt = Mathf.RoundToInt(_mapMulty * 10000000f);
        
        levelPlaceholdersContainer.localPosition += new Vector3(_mapXDelta * _placeHoldersMulty, 0, -1f);
                                                                                    // _mapXDelta - it is precise placeholders correction - if you will increase, placeholders will be to the right
        TextAsset levelsAsset = Resources.Load("levels") as TextAsset;
        JSONObject levelsJSON = new JSONObject(levelsAsset.text);
        
        _currentLevelNum = UserController.Instance.currentLevel;
        
		// On the first map load the map centres on the highest unlocked level rather than the
		// current one, and the flag is cleared so later loads use the current level.
		if (GameController.Instance.mapFirstLoad){ // creating all levels
			_currentLevelNum = UserController.Instance.maxLevel;
			GameController.Instance.mapFirstLoad = false;
		}
		
        // The area number is the level divided by 10, rounded up: level 23 gives 3, level 20 gives
        // 2, and level 0 gives 0, which creates no packs.
        int currentAreaNum = _currentLevelNum / 10;
        if (currentAreaNum * 10 != _currentLevelNum){
            currentAreaNum++;
        }
        
        int workAreaNum = currentAreaNum; // creating current and forward packs, before we will create the other packs
        int createdCounter = 0;
        // Builds the current area and every lower area, one per frame.
        while (workAreaNum > 0){
            CreatePackLevels(workAreaNum, levelsJSON);

            // If the first pack lacks the current level, for example current level 25 with
            // maxLevel 23, the highest placed icon stands in so that CreateMap can go on.
            if (createdCounter == 0 && _current_level_placeholder == null){
                _current_level_placeholder = _max_level_placeholder;
            }

            yield return new WaitForEndOfFrame();
            createdCounter++;
            workAreaNum--;
        }
        
        int maxLevelNum = UserController.Instance.maxLevel;
        int maxAreaNum = maxLevelNum / 10;
		
        
        if (maxAreaNum * 10 != maxLevelNum){
            maxAreaNum++;
        }
        
        // Areas above the current one, up to the last unlocked area, are built after the lower
        // ones.
        if (currentAreaNum < maxAreaNum){
            workAreaNum = currentAreaNum + 1;
            // creating previous packs
            while (workAreaNum <= maxAreaNum){
                CreatePackLevels(workAreaNum, levelsJSON);
                
                yield return new WaitForEndOfFrame();
                workAreaNum++;
            }
        }

		// When isFB is set, after one second, each locked level gets one standalone friend icon
		// for the first friend on it whose maxLevel equals that level number plus one.
		if (UserController.Instance.isFB){
			yield return new WaitForSeconds(1f);
			for (int a = UserController.Instance.maxLevel + 1; a < levelsJSON["levels"].list.Count; a++){
				Level level = GameController.Instance.GetLevel(a);
				
				if (level != null && level.friendsOnLevel != null && level.friendsOnLevel.Count > 0){
					string fid = string.Empty;
					foreach (var item in level.friendsOnLevel){
						if (GameController.Instance.friends.ContainsKey(item.fid) && GameController.Instance.friends[item.fid].maxLevel == a + 1){
							fid = item.fid;
							break;
						}
					}
					if (!string.IsNullOrEmpty(fid)){
						GameObject go = Instantiate(this.leveliconFriendPrefab);
						go.transform.parent = levelPlaceholdersContainer;
		                go.transform.localScale = Vector3.one;
						
						LeveliconFriendManager fm = go.GetComponent <LeveliconFriendManager>();
						fm.friendData = GameController.Instance.friends[fid];
						fm.friendAlone = true;
						
		                // Uses the same JSON entry and _mapMulty scaling as CreatePackLevels, but
		                // without the device-specific halving.
		                JSONObject level_json = levelsJSON["levels"].list[a - 1];
		                Vector3 newLevelPos = new Vector3(level_json["x"].n, level_json["y"].n, 0) * _mapMulty;
		                newLevelPos.z =-1;
		                go.transform.localPosition = newLevelPos;
					}
				}
			}
		}
        
        yield break;
    }

    /// <summary>
    /// Places icons for levels workAreaNum*10-9 through workAreaNum*10, cut off at maxLevel, so
    /// area 3 with maxLevel 23 gives levels 21 to 23. packManager.levels needs at least as many
    /// entries as the levels placed.
    /// </summary>
    private void CreatePackLevels(int workAreaNum, JSONObject levelsJSON){
        // workAreaNum*10-9 is first package level <or> workAreaNum*10 is last package level
        int lvl = workAreaNum*10-9;
        int lvlMax = workAreaNum*10;

        if (lvlMax > UserController.Instance.maxLevel){
            lvlMax = UserController.Instance.maxLevel;
        }

        GameObject placeholderPack = NGUITools.AddChild(this.levelPlaceholdersContainer.gameObject,  this.placeholdersPack_pf);
        placeholderPack.transform.localPosition = new Vector3(Screen.height * 2, 0, 0); // prepare outside of view before start coroutine animation
        PlaceholdersPackManager packManager = placeholderPack.GetComponent<PlaceholdersPackManager>();

        int localLevelNum = 0; // local levels number [0..9]
        for (int i = lvl; i <= lvlMax; i++){
            LevelIconManager icon = packManager.levels[localLevelNum];
            // The JSON list index is the level number minus one.
            JSONObject level_json = levelsJSON["levels"].list[i - 1];
            Vector3 newLevelPos = new Vector3(level_json["x"].n, level_json["y"].n, 0) * _mapMulty;
			
			if (_mapMultyInt == 9002976 && GameController.Instance.atlasPixelSize != 0.75f){ // fix for ipad retina for map fake @2x
				newLevelPos *= 0.5f; // ??? strange bug. Why there is mulriplyer 2.008f? do not know, but found it empirically!
			}
			if (_mapMultyInt == 9151786 && GameController.Instance.atlasPixelSize == 0.71f){ // fix for ipad iphone4 for map fake @2x
				newLevelPos *= 0.5f; // ??? strange bug. Why there is mulriplyer 1.830f? do not know, but found it empirically!
			}
			
			// Independent of the two checks above; a match halves the position again.
			if (retinaProAtlasController.realDeviceName == "iPad" || retinaProAtlasController.realDeviceName == "iPad@2x"){
				newLevelPos *= 0.5f;
			}
			
            newLevelPos.z =-1;
            
            // Reparenting before Destroy(placeholderPack) keeps the icon alive after its pack is
            // destroyed.
            icon.tr.parent = levelPlaceholdersContainer;
            icon.tr.localPosition = newLevelPos;

            iconsManagers[i] = icon;
            icon.levelID = i;
            icon.locationID = workAreaNum;
            icon.StartNow();
            NGUITools.SetActive(icon.gameObject, true);

            if (i == _currentLevelNum){
                _current_level_placeholder = icon;
            }

            if (_max_level_placeholder == null){
                _max_level_placeholder = icon;
            } else if (_max_level_placeholder.levelID < icon.levelID){
                _max_level_placeholder = icon;
            }

            localLevelNum++;
        }

        Destroy(placeholderPack);
    }

    // setting map backgrounds textures after correct placing of placeholders. COMMENT UPDATE_MAP
    IEnumerator CreateMap(){
		string suffix = retinaProAtlasController.realDeviceName;
		
        Texture2D[] assetPics = new Texture2D[_background_parts_inresources];
        for (int i = 1; i <= _background_parts_inresources; i++){
            // Loads map01 to map03 from Resources, under a folder named after the device.
            assetPics[i - 1] = (Texture2D)Resources.Load("map_backgrounds/" + suffix + "/map0" + i.ToString(), typeof(Texture2D));
        }
        
        // Tile size is the first Resources tile's pixel size times pixelSize, times 1.5 when
        // pixelSize is 0.5, then enlarged to 1.2 times the screen height if it is shorter. For
        // example, height 600 on a screen 768 high gives the factor 768/600*1.2 = 1.536 and a
        // height of 921.6.
        map_tex_width = assetPics[0].width * GameController.Instance.pixelSize;
        map_tex_height = assetPics[0].height * GameController.Instance.pixelSize;
		if (GameController.Instance.pixelSize == 0.5f) {
			map_tex_width *= 1.5f;
			map_tex_height *= 1.5f;
		}
		
		if (map_tex_height < GameController.Instance.screenHeight){
			float multy = GameController.Instance.screenHeight / map_tex_height;
			multy *= 1.2f;
			
			
			map_tex_width *= multy;
			map_tex_height *= multy;
		}
		
        // With tile width 1000: 16*1000 - 16 + 728 = 16712.
        mapWidth = (this._background_parts_quantity - 1) * map_tex_width 
            - (this._background_parts_quantity - 1) + map_tex_width * _last_pic_multy; // COMMENT UPDATE_MAP
        
        _mapCollider.size = new Vector3(mapWidth, map_tex_height, 0);
        _mapCollider.center = new Vector3(0, 0, 0);
		
        // With that width: -8356 + 500 = -7856.
        mapPositionCorrector =  0f - mapWidth * 0.5f + (map_tex_width) * 0.5f;
		
		
		// Waits for InitPlaceholders to choose the current icon.
		while (_current_level_placeholder == null){
			yield return new WaitForEndOfFrame();
		}

        Vector3 placeHolderPosition = _current_level_placeholder.tr.localPosition;
		
        // seek our level placeholder number
        int selectedBackgroundNum = -1;
        // Finds the zero-based tile whose half-open x range holds the placeholder's x plus the
        // container shift; if none matches, it logs an error and falls back to the first tile.
        for (int i = 0; i < _background_parts_quantity; i++){//COMMENT UPDATE_MAP
            float placeH = placeHolderPosition.x + _mapXDelta * _placeHoldersMulty;
            float left = map_tex_width * i - map_tex_width * 0.5f + mapPositionCorrector;
            float right = map_tex_width * i + map_tex_width * 0.5f + mapPositionCorrector;
            if (placeH >= left && placeH < right){
                selectedBackgroundNum = i;
            }
        }
        
        if (selectedBackgroundNum == -1){
            Debug.LogError("Cannot find background for current level placeholder [" + _current_level_placeholder.levelID + "]");
            selectedBackgroundNum = 0;
        }

        // From here tile numbers start at 1. The first _background_parts_inresources tiles come
        // from Resources and the rest from persistent data.
        selectedBackgroundNum++;

        // preload backgrounds by this number
        
		Texture2D asset = null;
        if (selectedBackgroundNum <= _background_parts_inresources) {
            asset = assetPics[selectedBackgroundNum - 1];
        } else {
            asset = GetMapBackground(selectedBackgroundNum);
        }
        AddMapBackground(asset, selectedBackgroundNum);

        Vector3 center_point = new Vector3(0, 0, 0);
        center_point.x = -placeHolderPosition.x;
        center_point.y = -placeHolderPosition.y;
        
        center_point.x = center_point.x - _mapXDelta * _placeHoldersMulty;
        
        
        // Moves the map so that the placeholder, container shift included, sits at the origin.
        _tr.localPosition = center_point;


        // Centre of the selected tile, less one unit for each seam before it.
        float currentBackgroundPosition = (selectedBackgroundNum - 1) * map_tex_width + mapPositionCorrector;
        if (selectedBackgroundNum > 1){
            currentBackgroundPosition -= (selectedBackgroundNum - 2);
        }
        
        // Neighbours on the placeholder's side of that centre load first: with a placeholder left
        // of centre on tile 5, tiles 4, 3, 2 and 1 load, then 6 to 17.
        int direction = 1;
        if (placeHolderPosition.x + _mapXDelta * _placeHoldersMulty < currentBackgroundPosition){
            direction = -1;
        }

        yield return new WaitForEndOfFrame();

        int currentBackgroundNum = selectedBackgroundNum;//COMMENT UPDATE_MAP
        while (currentBackgroundNum > 0 && currentBackgroundNum <= _background_parts_quantity){
            currentBackgroundNum += direction;
            if (currentBackgroundNum < 1 || currentBackgroundNum > _background_parts_quantity){
                break;
            }
            if (currentBackgroundNum <= _background_parts_inresources) {
                asset = assetPics[currentBackgroundNum - 1];
            } else {
                asset = GetMapBackground(currentBackgroundNum);
            }
            AddMapBackground(asset, currentBackgroundNum);

            yield return new WaitForEndOfFrame();
        }
        
        mapSceneLoaded = true;
        
        direction *= -1;
        currentBackgroundNum = selectedBackgroundNum;
        while (currentBackgroundNum > 0 && currentBackgroundNum <= _background_parts_quantity){ //COMMENT UPDATE_MAP
            currentBackgroundNum += direction;
            if (currentBackgroundNum < 1 || currentBackgroundNum > _background_parts_quantity){
                break;
            }
            if (currentBackgroundNum <= _background_parts_inresources) {
                asset = assetPics[currentBackgroundNum - 1];
            } else {
                asset = GetMapBackground(currentBackgroundNum);
            }
            AddMapBackground(asset, currentBackgroundNum);
            yield return new WaitForEndOfFrame();
        }
        
        mapInited = true;
    }

    /// <summary>
    /// Places tile num at its strip position, scaled like map_tex_width. A null asset places
    /// nothing and adds the expected width to mapNotLoadedWidth. _map_backgrounds.Add throws if num
    /// was already placed.
    /// </summary>
    private void AddMapBackground(Texture2D asset, int num){
        float width = 0;
        float height = 0;
        if (asset != null){
            width = asset.width * GameController.Instance.pixelSize;
            height = asset.height * GameController.Instance.pixelSize;
			if (GameController.Instance.pixelSize == 0.5f) {
				width *= 1.5f;
				height *= 1.5f;
			}
			if (height < GameController.Instance.screenHeight){
				float multy = GameController.Instance.screenHeight / height;
				multy *= 1.2f;
				
				
				width *= multy;
				height *= multy;
			}
        }

        // COMMENT UPDATE_MAP
        if (asset == null && num == _background_parts_quantity){
            width *= _last_pic_multy;
            
            if (width == 0){ // texture is not loaded
                mapNotLoadedWidth += map_tex_width * _last_pic_multy;
            }
        } else {
            if (width == 0){ // texture is not loaded
                mapNotLoadedWidth += map_tex_width;
            }
        }
		
		if (height != 0){
			// Each tile after the first shifts left by 3 scaled units per tile number, so
			// neighbouring tiles overlap.
			float overlap = 3f * _mapMulty;
			Vector3 position = new Vector3(0, 0, 0);
			position.x = (num - 1) * map_tex_width + mapPositionCorrector;
			
			// The last tile's left edge lines up with where a full tile's left edge would be.
			if (num == _background_parts_quantity){// COMMENT UPDATE_MAP
				position.x = position.x - map_tex_width*0.5f + width*0.5f; 
			}
			
			if (num > 1){
				position.x = position.x - num*overlap;
			}
	
			// Rounds x to the nearest half unit through one decimal digit: 123.46 gives 1235,
			// whole part 123 and digit 5, so 123.5, while 123.82 gives 124. sh_posX/10 is integer
			// division. For negative x the remainder is negative, so neither branch applies and x
			// is cut toward zero: -123.46 gives -123.
			int sh_posX = Mathf.RoundToInt(position.x*10);
			int remnant = Mathf.RoundToInt(sh_posX/10);
			
			int shPart = sh_posX%10;
			
			position.x = remnant;
			if (shPart >= 3 && shPart <= 7){
				position.x = position.x + 0.5f;
			} else if (shPart > 7){
				position.x = position.x + 1;
			}
	
			// Using the tile number as z gives each tile its own depth.
			position.z = num;
	
			UITexture tex = NGUITools.AddWidget <UITexture>(mapBackgroundsContainer);
			// Each tile gets its own material.
			tex.material = new Material(Shader.Find("Unlit/Texture"));
			tex.material.mainTexture = asset;
			
	        tex.transform.localScale = new Vector3(width, height, 0);
	        tex.transform.localPosition = position;

            tex.gameObject.name = "Background" + num.ToString();

            _map_backgrounds.Add(num, tex);
            _map_backgrounds_tr.Add(tex.transform);
	
			mapWidthReal += width - overlap;			
		}
    }
    
	/// <summary>
	/// Reads tile pic_id from a JPEG under persistentDataPath, in a fixed folder and then a
	/// device-name folder, named map0N below 10 and mapN from 10 on. Returns null when the file is
	/// missing or empty.
	/// </summary>
	Texture2D GetMapBackground(int pic_id)
	{
		string suffix = retinaProAtlasController.realDeviceName;
		
        string persistentPath = Application.persistentDataPath;
        string pathTofile = Path.Combine(persistentPath, "map_09_2014");
		pathTofile = Path.Combine(pathTofile, suffix);
        if (pic_id < 10) {
            pathTofile = Path.Combine(pathTofile, "map0" + pic_id + ".jpg");
        } else {
            pathTofile = Path.Combine(pathTofile, "map" + pic_id + ".jpg");
        }
        Texture2D tex = null;

        if (!File.Exists(pathTofile)) {
            Debug.LogWarning("[MapInit] [GetMapBackground] Warning. Cannot load map background from persistent data by link [" + pathTofile + "]");
        } else {
            byte[] bytes = File.ReadAllBytes(pathTofile);
            if (bytes.Length > 0){
                tex = new Texture2D(256, 256, TextureFormat.DXT1, false);
                tex.filterMode = FilterMode.Bilinear;
                // LoadImage resizes the 256x256 texture to the decoded image's dimensions.
                tex.LoadImage(bytes);
                tex.Apply();
            } else {
                Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot read file [pathTofile] " + pathTofile);
            }
        }
		
		return tex;
	}
}

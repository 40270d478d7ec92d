/*
 * Drives one level icon on the map. MapBackgroundInit calls StartNow. If the icon's location
 * exists, the collider is enabled and scaled, and the Init coroutine waits until the screen height
 * is known and GameController is initialised. Init then rescales the child layout once, hides
 * icons for missing or locked levels, and calls InitData. InitData fills in the number, the stars
 * or the no-star look, and a friend avatar. A click opens the level dialog in "prelevel" mode for
 * this level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelIconManager : MonoBehaviour
{
	public int locationID;
	public int levelID;
	
	public UILabel num;
	public UISprite starSprite;
	public UISprite iconSprite;
	public UISprite iconSpriteTopper;
	public UISpriteAnimation iconSpriteMax;
	public GameObject leveliconFriendPrefab;
	
	public Transform tr;
	
	private int guiResolution;
	
	private bool inited;
	
	public void StartNow()
	{
		// Reference height the child offsets were laid out for; InitPositionsToScreen scales them
		// by screenHeight / 320.
		guiResolution = 320;
		
		if(GameController.Instance.GetLocation(locationID) != null)
		{
			var col = gameObject.GetComponent<BoxCollider>();
			col.enabled = true;
			// The collider size grows with dialogsMulty, so the clickable area matches the scaled
			// sprites.
			col.size *= GameController.Instance.dialogsMulty;
			StartCoroutine(Init());
		}
		else
		{
			NGUITools.SetActive(gameObject, false);
			gameObject.GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	private IEnumerator Init()
	{
		// Layout needs screenHeight, and the level checks below need GameController's data, so
		// neither may run earlier.
		while(GameController.Instance.screenHeight == 0 || !GameController.Instance.controllerInited)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// The inited flag keeps a second StartNow from scaling the children a second time;
		// InitData still runs on every call.
		if(!inited)
		{
			inited = true;
			
			InitPositionsToScreen();
			
			// Levels that are missing or above the user's maxLevel lose both collider and
			// visibility, so they can't be clicked.
			if(GameController.Instance.GetLevel(levelID) == null || levelID > UserController.Instance.maxLevel)
			{
				Debug.Log("disable collider and sprite for level " + levelID);
				gameObject.GetComponent<BoxCollider>().enabled = false;
				NGUITools.SetActive(gameObject, false);
			}
		}
		
		InitData();
		
		yield return new WaitForEndOfFrame();
	}
	
	private void InitData()
	{
		Level level = GameController.Instance.GetLevel(levelID);
		
		num.text = levelID.ToString();
		
		// Levels with stars show a star sprite above the number; 1 star uses "level_1_star" and 3
		// stars give "level_3_stars".
		if(level != null && level.isOpen && level.userStars > 0)
		{
			NGUITools.SetActive(starSprite.gameObject, true);
			starSprite.gameObject.transform.localPosition = new Vector3(0, 15 * GameController.Instance.dialogsMulty, 0);
			if(level.userStars == 1)
			{
				 starSprite.spriteName = "level_1_star";
			}
			else
			{
				starSprite.spriteName = "level_" + level.userStars.ToString() + "_stars";
			}
			starSprite.enabled = true;
			starSprite.MakePixelPerfect();
			// The 0.7 shrink comes after MakePixelPerfect, so it is not replaced by the sprite's
			// native size.
			starSprite.transform.localScale *= 0.7f;
			
			num.gameObject.transform.localPosition = new Vector3(0, 5 * GameController.Instance.dialogsMulty, -1);
			
			NGUITools.SetActive(iconSpriteTopper.gameObject, false);
			NGUITools.SetActive(iconSpriteMax.gameObject, false);
		}
		else
		{
			// Levels without stars, including missing or closed ones, get a larger number, an
			// enlarged topper, the max animation and a collider shifted up. These changes are
			// applied relative to the current scale and position.
			NGUITools.SetActive(starSprite.gameObject, false);
			
			num.gameObject.transform.localScale *= 1.3f;
			num.gameObject.transform.localPosition = new Vector3(0, 24 * GameController.Instance.dialogsMulty, -1);
			
			iconSpriteTopper.transform.localScale *= 1.4f;
			iconSpriteTopper.transform.localPosition = new Vector3(0, 22 * GameController.Instance.dialogsMulty, 0);
			// Depth 1001 draws the topper above widgets with lower depth.
			iconSpriteTopper.depth = 1001;
			
			NGUITools.SetActive(iconSpriteMax.gameObject, true);		
			var max = iconSpriteMax.transform.parent.transform;
			
			max.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			max.localPosition += new Vector3(-1.1f, -3, 0) * GameController.Instance.dialogsMulty;
			
			gameObject.GetComponent<BoxCollider>().center += new Vector3(0, 10, 0) * GameController.Instance.dialogsMulty;
			
			transform.localPosition -= new Vector3(0, 0, 3);
		}
		
		
		// Looks for the first listed friend whose maxLevel is levelID + 1 and who is in
		// GameController's friends; for level 7 that is a friend with maxLevel 8.
		Friend friend = null;
		
		// A missing level still gets the no-star look above, but no avatar.
		if(level == null)
		{
			Debug.LogError("[LevelIconManager] [init Data] ERROR! GameController.Instance.GetLevel(this.levelID) is NULL");
			
			return;
		}
		
		if(level.friendsOnLevel != null)
		{
			foreach(Friend f in level.friendsOnLevel)
			{
				if(GameController.Instance.friends.ContainsKey(f.fid) && GameController.Instance.friends[f.fid].maxLevel == levelID + 1)
				{
					friend = GameController.Instance.friends[f.fid];
					break;
				}
			}
		}
		
		// On the player's current level, a Facebook user's own avatar takes priority over any
		// found friend. It sits 15 units times dialogsMulty below the number and gets the player's
		// Friend entry only if the friends map holds the player's fbID.
		if(UserController.Instance.isFB && UserController.Instance.currentLevel == levelID)
		{
			GameObject go = Instantiate(leveliconFriendPrefab);
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(0f, -15 * GameController.Instance.dialogsMulty, -1);
			LeveliconFriendManager manager = go.GetComponent<LeveliconFriendManager>();
			
			if(GameController.Instance.friends != null && GameController.Instance.friends.ContainsKey(UserController.Instance.fbID))
			{
				friend = GameController.Instance.friends[UserController.Instance.fbID];
				manager.friendData = friend;
			}
		}
		else if(friend != null)
		{
			// A friend's avatar keeps the prefab's own local position.
			GameObject go = Instantiate(leveliconFriendPrefab);
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;
			
			LeveliconFriendManager manager = go.GetComponent<LeveliconFriendManager>();
			manager.friendData = friend;
		}
	}
	
	private void InitPositionsToScreen()
	{
		// For example, a screenHeight of 640 gives multy 2, and a child at (10, -7) moves to (20,
		// -14).
		float multy = GameController.Instance.screenHeight / (float)this.guiResolution;
		
		Vector3 empty = new Vector3(0, 0, 0);
		
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(var child in children)
		{
			// GetComponentsInChildren also returns the object's own Transform; anything named
			// "Levelicon" is skipped here, because MapBackgroundInit positions those.
			if(child.gameObject.name != "Levelicon")
			{
				// Children at the origin would not move under scaling, so they also skip
				// MakePixelPerfect.
				if(child.transform.localPosition.magnitude == empty.magnitude) continue;
				
				Vector3 position = child.transform.localPosition;
				position.x = Mathf.Round(position.x * multy);
				position.y = Mathf.Round(position.y * multy);
				child.transform.localPosition = position;
				
				NGUITools.MakePixelPerfect(child);
			}
		}
	}
	
	private void OnClick()
	{
		LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
		dialog.levelID = levelID;
		dialog.mode = "prelevel";
		dialog.levelIcon = this;
		
		DialogsController.Instance.Show(dialog.gameObject, false);
	}
}

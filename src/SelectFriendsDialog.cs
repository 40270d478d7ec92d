/*
 * Builds a scrollable, checkable list of friends for a gift or invite and sends the checked ids in
 * one call. InitDialog filters the shared friends dictionary into friendstoShow. The ShowFriends
 * coroutine then copies the hidden template row once per id, one frame at a time, and fades the
 * scroll bar in. While search mode is on, Update polls the touch keyboard each frame. Every text
 * change rebuilds friendstoShow through UpdateFriendsList, clears the rows and starts a new
 * ShowFriends run. friendsBoxes holds the live rows that Send, select-all and cleanup act on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectFriendsDialog : DialogsParent
{	
	public UILocalize title;
	public UILocalize description;

	public UILabel searchText;
	public UILocalize searchTextTitle;
	/// <summary>
	/// Blinking caret added to the search label; it switches between "|" and empty every
	/// searchPostfixChangeDelta seconds while searching.
	/// </summary>
	string searchPostfix = string.Empty;
	private float searchPostfixChangeDelta = 0.5f;
	
	public GameObject scrollBar;
	public GameObject friendsListArea;
	public UIGrid grid;

	public UICheckbox selectAllCheckbox;
	
	public FriendBoxManager defFriendBox;
	
	public GameObject topArrow;
	public GameObject bottomArrow;
    
    [HideInInspector]
	public string forGift;
    [HideInInspector]
    public bool autoselectAll;
	
	/// <summary>
	/// Guards the one-time scaling of the grid cells, so reopening the dialog doesn't multiply them
	/// again.
	/// </summary>
	private bool gridInited;
	
	private List<FriendBoxManager> friendsBoxes = new List<FriendBoxManager>();
	
	private bool searchMode;
	private string originalSearchText;
	private float searchLastTimePostfixChange;
	private TouchScreenKeyboard keyboard;
	
	/// <summary>
	/// Ids for the current list. It is replaced by a new list on each filter or search, which is
	/// how a running ShowFriends finds out it is stale.
	/// </summary>
	private List<string> friendstoShow;
	
	/// <summary>
	/// Cap on rows: longer lists are shuffled and cut to this many.
	/// </summary>
	private int maxFriends = 50;

	// Use this for initialization
	public override void InitDialog () 
	{	
		base.InitDialog();
		
		InitFriendsToShow();
		
		searchText.text = string.Empty;

        // Set before ShowFriends so the first build ends with every row checked; ShowFriends
        // clears it afterward.
        autoselectAll = true;
		
		Debug.Log("OVERRIDEN [" + this.gameObject.name + "] [InitDialog]");
		
		// With no friends no coroutine runs, so the grid and arrows are left as they are.
		if(GameController.Instance.friends != null && GameController.Instance.friends.Count > 0)
		{
			if(friendsBoxes != null && friendsBoxes.Count > 0)
			{
				CleanFriendsList();
			}
			StartCoroutine(ShowFriends());
		}
	}
	
	public override void DoAction(string actionType = "")
	{
		Debug.Log("[SelectFriendsDialog] [DoAction] " + actionType);
		
		// Collects the fid of every checked row. If none is checked, it shows a message built from
		// localization keys instead of sending.
		if(actionType == "Send")
		{
			if(friendsBoxes == null || friendsBoxes.Count == 0)
			{
				Debug.LogWarning("[SelectFriendsDialog] [DoAction] this.initedFriends NOT inited or COUNT = 0");
				return;
			}
			
			List<string> ids = new List<string>();
			foreach(var item in friendsBoxes)
			{
				if(item.checkbox.isChecked)
				{
					ids.Add(item.friendData.fid);
				}
			}
			
			if(ids.Count > 0)
			{
				SendToFriends(ids);
			}
			else
			{
				SimpleMessageDialog mes = DialogsController.Instance.GetSimpleMessageDialog();
				mes.title = "Dialogs.SelectFriends.ChooseFriendTitle";
				mes.message = "Dialogs.SelectFriends.ChooseFriendMessage";
				DialogsController.Instance.Show(mes.gameObject, false);
			}
		}
		
		// Toggles search; select-all is unchecked because the set of rows is about to change.
		if(actionType == "StartSearch")
		{
			selectAllCheckbox.isChecked = false;
			if(searchMode == false)
			{
				searchMode = true;
				EnableSearchMode();
			}
			else
			{
				searchMode = false;
				DisableSearchMode();
			}
		}
	}
	
	private void SendToFriends(List<string> ids)
	{
		// All ids go in one comma-joined string, e.g. ids a and b give "a,b", along with the gift
		// name and a count of 1.
		FacebookController.Instance.SendGiftToUser(String.Join(",", ids.ToArray()), forGift, 1);
				
		DialogsController.Instance.Close(this.gameObject);
	}
	
	private IEnumerator ShowFriends()
	{
		Debug.Log("[SelectFriendsDialog] [ShowFriends] this.friendstoShow.Count = " + friendstoShow.Count);
		
		UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();
		UIPanel barPanel = scrollBar.GetComponent<UIPanel>();
		barPanel.alpha = 0;
		NGUITools.SetActive(defFriendBox.gameObject, false);
		
		if(gridInited == false)
		{
			gridInited = true;
			
			// e.g. a cellWidth of 100 with dialogsMulty 1.5 becomes 150.
			grid.cellWidth = grid.cellWidth * GameController.Instance.dialogsMulty;
			grid.cellHeight = grid.cellHeight * GameController.Instance.dialogsMulty;
		}
		
		Debug.Log("[SelectFriendsDialog] [ShowFriends] this.friendstoShow.Count = " + friendstoShow.Count + " || this.maxFriends = " + maxFriends);
		// e.g. 80 ids are shuffled and cut to 50 by RandomizeFriendsList.
		if(friendstoShow.Count > maxFriends)
		{
			RandomizeFriendsList();
		}
		
		// A newer run (a search changed the list meanwhile) has taken over the rows; this one stops.
		List<string> ids = friendstoShow;
		yield return new WaitForEndOfFrame();
		if(ids != friendstoShow) yield break;
		
		friendsBoxes = new List<FriendBoxManager>();
		int counter = 0;
		for(int i = 0; i < friendstoShow.Count; i++)
		{
			// Ids missing from the dictionary and the player's own id are skipped, so there can be
			// fewer rows than ids.
			if(GameController.Instance.friends.ContainsKey(friendstoShow[i]) == false)
			{
				Debug.LogWarning("[SelectFriendsDialog] [ShowFriends] Key Error! entry.Key '" + friendstoShow[i] + "' not found in GameController.Instance.friends");
				continue;
			}
				
			if(friendstoShow[i] == UserController.Instance.fbID)
			{
				continue;
			}
			else
			{
				// Each row is a copy of the hidden template, parented to the grid at unit scale
				// and at the origin so the grid's reposition can place it.
				GameObject go = GameObject.Instantiate(defFriendBox.gameObject);
				go.transform.parent = grid.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				
				FriendBoxManager man = go.GetComponent<FriendBoxManager>();
				man.friendData = GameController.Instance.friends[friendstoShow[i]];
				
				man.Init();
				friendsBoxes.Add(man);
				
				NGUITools.SetActive(go, true);
				
				counter++;
				// counter reaches 1 and is reset to 0 inside this branch, so the grid is
				// repositioned and a frame passes after each added row. The id check then stops
				// this run if a search has replaced the list.
				if(counter < 6)
				{
					grid.repositionNow = true;
					// Nudging the scroll value just above zero keeps the list at its top while
					// rows are added.
					bar.scrollValue = 0.001f;
					
					yield return new WaitForEndOfFrame();
					if(ids != friendstoShow) yield break;
					counter = 0;
				}
			}
		}
		
		Debug.Log("[SelectFriendsDialog] [ShowFriends] after [foreach]");
		
		grid.repositionNow = true;
		bar.scrollValue = 0.001f;
			
		yield return new WaitForEndOfFrame();
		
		// Fades the scroll bar in over five frames: alpha 0.2, 0.4, 0.6, 0.8, 1.0.
		for(int i = 1; i <= 5; i++)
		{
			barPanel.alpha = i / 5f;
			yield return new WaitForEndOfFrame();
		}

        if (autoselectAll)
        {
            selectAllCheckbox.isChecked = true;
            OnSelectAll();
            autoselectAll = false;
        }

		// The arrows follow the id count, not the row count: 10 ids hide them and 11 show them.
		if(friendstoShow.Count < 11)
		{
			NGUITools.SetActive(topArrow, false);
			NGUITools.SetActive(bottomArrow, false);
		}
		else
		{
			NGUITools.SetActive(topArrow, true);
			NGUITools.SetActive(bottomArrow, true);
		}
	}
	
	private void InitFriendsToShow()
	{
		friendstoShow = new List<string>();
		
		// Gift sends list friends who have it installed. An empty gift name or "invite" lists
		// friends who don't.
		bool installedOnly = true;
		if(String.IsNullOrEmpty(forGift) || forGift == "invite")
		{
			installedOnly = false;
		}
		
		foreach(var item in GameController.Instance.friends.Keys)
		{
			if(installedOnly == false)
			{
				if(GameController.Instance.friends[item].installed == false)
				{
					friendstoShow.Add(item);
				}
			}
			else
			{
				if(GameController.Instance.friends[item].installed == true)
				{
					friendstoShow.Add(item);
				}
			}
		}
		
		// Drops the player's own id if the dictionary holds it.
		friendstoShow.Remove(UserController.Instance.fbID);
	}
	
	private void UpdateFriendsList(string searchText)
	{
		// An empty query restores the unfiltered list.
		if(String.IsNullOrEmpty(searchText) == true)
		{
			InitFriendsToShow();
			CleanFriendsList();
			StartCoroutine(ShowFriends());
		}
		else
		{
			bool installedOnly = true;
			if(String.IsNullOrEmpty(forGift) || forGift == "invite")
			{
				installedOnly = false;
			}
			
			friendstoShow = new List<string>();
			foreach(KeyValuePair<string, Friend> entry in GameController.Instance.friends)
			{
				Debug.Log("[SelectFriendsDialog] [UpdateFriendsList] name = " + entry.Value.name);
				bool pass = false;
				
				if(entry.Key == UserController.Instance.fbID)
				{
					continue;
				}
				
				// Matching is a case-insensitive prefix test on name, first name or last name. For
				// example, "ma" matches a name that starts with "Ma" but not one that only
				// contains "ma" further on.
				if(entry.Value.name != null && entry.Value.name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) == 0)
				{
					pass = true;
				}
				
				if(entry.Value.firstName != null && entry.Value.firstName.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) == 0)
				{
					pass = true;
				}
				
				if(entry.Value.lastName != null && entry.Value.lastName.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) == 0)
				{
					pass = true;
				}
				
				// Next comes the same installed rule as in InitFriendsToShow: with installedOnly a
				// friend who hasn't installed it is dropped, otherwise one who has is dropped.
				if(pass == true)
				{
					if(installedOnly == true)
					{
						if(entry.Value.installed == false)
						{
							pass = false;
						}
					}
				}
				
				if(pass == true && installedOnly == false)
				{
					if(entry.Value.installed == true)
					{
						pass = false;
					}
				}
				
				if(pass == true)
				{
					friendstoShow.Add(entry.Key);
				}
			}
			
			CleanFriendsList();
			StartCoroutine(ShowFriends());
		}
	}
	
	private void CleanFriendsList()
	{
		Debug.Log("[SelectFriendsDialog] [CleanFriendsList] this.friendsBoxes.Count = " + friendsBoxes.Count);
		
		for(int i = 0; i < friendsBoxes.Count; i++)
		{
			// Destroyed immediately, so the grid's next reposition no longer counts the old rows.
			GameObject.DestroyImmediate(friendsBoxes[i].gameObject);
		}
		
		// A second sweep removes rows under the grid that friendsBoxes doesn't track, such as rows
		// left by a run that was replaced.
		FriendBoxManager[] arr = grid.transform.gameObject.GetComponentsInChildren<FriendBoxManager>();
		foreach(var item in arr)
		{
			GameObject.DestroyImmediate(item.gameObject);
		}
		
		friendsBoxes = new List<FriendBoxManager>();
	}
	
	protected override void InitSpecialElements()
	{
		float multy = GameController.Instance.dialogsMulty;
		
		UIScrollBar bar = scrollBar.GetComponent<UIScrollBar>();
		Vector3 bgSize = bar.background.transform.localScale;
		bgSize.y = bgSize.y * multy;
		bar.background.transform.localScale = bgSize;
		
		UIPanel panel = friendsListArea.GetComponent<UIPanel>();
		Vector4 bounds = panel.clipRange;
		// All four clip range values, both center and size, are scaled by dialogsMulty.
		bounds = bounds * multy;
		panel.clipRange = bounds;
	}
	
	private void OnSelectAll()
	{
        if (selectAllCheckbox.isChecked)
        {
            SelectAll(true);
        }
        else
        {
            SelectAll(false);
        }
	}
	
	private void SelectAll(bool action)
	{
		if(friendsBoxes == null || friendsBoxes.Count == 0)
		{
			return;
		}
		
		for(int i = 0; i < friendsBoxes.Count; i++)
		{
			// Sets each row's checkbox directly; an empty list does nothing.
			friendsBoxes[i].checkbox.isChecked = action;
		}
	}
	
	private void EnableSearchMode()
	{
		searchText.text = string.Empty;
		// Opens the on-screen keyboard with empty text; Update polls it.
		keyboard = TouchScreenKeyboard.Open(string.Empty);
	}
	
	private void DisableSearchMode()
	{
		// Localize puts the search label's localized title back.
		searchTextTitle.Localize();
		keyboard = null;
		searchMode = false;
	}
	
	void Update()
	{
		if(searchMode == true)
		{
			// Every 0.5 s the caret flips, so the label shows the query with and without "|".
			if(searchLastTimePostfixChange + this.searchPostfixChangeDelta < Time.time)
			{
				searchLastTimePostfixChange = Time.time;
				if(String.IsNullOrEmpty(searchPostfix))
				{
					searchPostfix = "|";
				}
				else
				{
					searchPostfix = string.Empty;
				}
				searchText.text = originalSearchText + searchPostfix;
			}
			
			if(keyboard != null)
			{
				// Each text change re-filters at once, so every keystroke rebuilds the rows.
				if(originalSearchText != keyboard.text)
				{
					originalSearchText = keyboard.text;
					searchText.text = originalSearchText + searchPostfix;
					
					UpdateFriendsList(originalSearchText);
				}
				
				if(keyboard.wasCanceled == true)
				{
					DisableSearchMode();
				}
				
				// Done keeps the query in the label without the caret and stops polling, so the
				// filtered list stays. Cancel restores the title instead.
				if(keyboard.done == true)
				{
					searchText.text = originalSearchText;
					searchMode = false;
				}
			}
		}
	}
	
	private void RandomizeFriendsList()
	{
		Debug.Log("[SelectFriendsDialog] [RandomizeFriendsList]");
		
		// Swaps each position with a random position anywhere in the list, then keeps the first
		// maxFriends.
		for(int i = 0; i < friendstoShow.Count; i++)
		{
			string temp = friendstoShow[i];
			
			int randomIndex = UnityEngine.Random.Range(0, friendstoShow.Count);
			friendstoShow[i] = friendstoShow[randomIndex];
			friendstoShow[randomIndex] = temp;
		}
		
		int maxLength = friendstoShow.Count;
		// Called only with more than maxFriends ids, so this removes count minus maxFriends ids
		// from the tail.
		if(maxLength >= maxFriends)
		{
			friendstoShow.RemoveRange(maxFriends, maxLength - maxFriends);
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendScore : MyNullable
{

    public int score;
    public Friend friend;

    public FriendScore()
    {
        
    }
}

[System.Serializable]
public class FriendPoints
{
    public int number;
    public int points;
    public bool me;
    public Friend friend;

    public FriendPoints(Friend friend, int number, int points, bool me = false)
    {
        this.number = number;
        this.points = points;
        this.me = me;
        this.friend = friend;
    }
}

/// <summary>
/// fid is the key into GameController.Instance.friends. Several members index that map by fid and
/// throw unless this friend is stored under it.
/// </summary>
public class Friend : MyNullable
{
    public string id;
    public string fid;
    public string name;
    public string firstName;
    public string lastName;
    public int maxLevel;
    public int stars;
    public string avatarUrl;
    public Texture2D avatar;
    public bool installed;
    public bool me;
    public int overallScore;
    public Dictionary<int, int> score;
    public Texture2D picture_;
    public Texture2D picture;
    public Texture2D pictureSmall;
    public Texture2D pictureNormal;
    private string nameURL;
    private string pictureURL;
    private string pictureSmallURL;
    private string pictureNormalURL;
    private bool isGetPicture;
    private bool isGetPictureSmall;
    private bool isGetPictureNormal;
    /// <summary>
    /// Write-only: assigning a string parses it into score and the per-level friend lists.
    /// </summary>
    public string highScores
    {
        set { ParseHighScores(value); }
    }

    public Friend(string fid, string full_name)
    {
        // Set properties
        this.fid = fid;
        this.name = full_name;

        // Split 'full_name' > 'firstName' "space"  'lastName'
        string[] spaced_name = name.Split(new char[] { ' ' });
        if (spaced_name.Length > 1)
        {
            this.firstName = spaced_name[0];
            this.lastName = spaced_name[1];
        }
        else
        {
            this.firstName = name;
        }

        // Set pictureUrls
        pictureURL = "https://graph.facebook.com/" + fid + "/picture";
        pictureSmallURL = pictureURL + "?type=small";
        pictureNormalURL = pictureURL;

        // Reset flags
        isGetPicture = false;
        isGetPictureSmall = false;
        isGetPictureNormal = false;
    }

    /// <summary>
    /// Determined wether or not the user's normal avatar is successfully loaded
    /// </summary>
    public bool initialized
    {
        get
        {
            return this.isGetPictureNormal;
        }
    }

    private event EventHandlerFriend OnInit;

    /// <summary>
    /// Returns Friend object for invite
    /// </summary>
    /// <param name="excludeList">List of id's we should exclude from search</param>
    /// <returns>Found friend</returns>
    public static Friend GetFriendForInvite(List<string> excludeList)
    {
        // Return null if GameController.Instance.friends is NULL
        if (GameController.Instance.friends == null)
        {
            return null;
        }

        // Create a list of friend ids
        List<string> friendIds = new List<string>();
        
        // Searching in 'GameController.Instance.friends'
        foreach (KeyValuePair<string, Friend> pair in GameController.Instance.friends)
        {
            // Exclude all keys what are in the passed excludeList
            if (!excludeList.Contains(pair.Key) && !pair.Value.installed)
            {
                // Add key to list of friend ids
                friendIds.Add(pair.Key);
            }
        }

        // If friend id count > 0
        if (friendIds.Count > 0)
        {
            int i = -1;
            int cnt = 100;
            do
            {
                cnt--;

                // Find random id in the list of ids
                i = UnityEngine.Random.Range(0, friendIds.Count);
                if(i > friendIds.Count-1){
                    continue;
                }

                // Get id by index
                string id = friendIds[i];
    
                // Skip if the 'GameController.Instance.friends' do not contain this id
                if (!GameController.Instance.friends.ContainsKey(id))
                {
                    continue;
                }

                // Skip if 'GameController.Instance.friends[id]' is NULL
                if (GameController.Instance.friends[id] == null)
                {
                    continue;
                }
                
                // Return 'Friend' obj. found
                return GameController.Instance.friends[id];
            }while(cnt > 0);
        }

        // Return NULL if variants not found
        return null;
    }

    /// <summary>
    /// Sets the picture.
    /// </summary>
    /// <param name="texture">Texture.</param>
    private void SetPicture(Texture2D texture)
    {
        this.SetPictureU(PicSize.Square, texture);
    }

    /// <summary>
    /// Sets the picture size of 50.
    /// </summary>
    /// <param name="texture">Texture.</param>
    private void SetPictureSmall(Texture2D texture)
    {
        this.SetPictureU(PicSize.Small, texture);
    }

    /// <summary>
    /// Sets the picture size of 100.
    /// </summary>
    /// <param name="texture">Texture.</param>
    private void SetPictureNormal(Texture2D texture)
    {
        this.SetPictureU(PicSize.Normal, texture);
    }

    /// <summary>
    /// Sets the picture size of 200.
    /// </summary>
    /// <param name="texture">Texture.</param>
    private void SetPictureLarge(Texture2D texture)
    {
        this.SetPictureU(PicSize.Large, texture);
    }

    /// <summary>
    /// Texture loading result handler
    /// </summary>
    /// <param name="size">Size of facebook picture</param>
    /// <param name="texture">Texture object</param>
    private void SetPictureU(PicSize size, Texture2D texture)
    {
        // Return if texture == NULL
        if (texture == null)
        {
            return;
        }

        // Return if texture has wrong size (w = 8, h = 8 => It is circle snippet)
        if (texture.width == 8 && texture.height == 8)
        {
            return;
        }

        // If size == square > Set 'picture' & Set falg
        if (size == PicSize.Square)
        {
            this.picture = texture;
            this.isGetPicture = true;
        }
        else if (size == PicSize.Small) // If size == small > Set 'pictureSmall' & Set falg
        {
            this.pictureSmall = texture;
            this.isGetPictureSmall = true;
        }
        else if (size == PicSize.Normal) // If size == normal > Set 'pictureNormal' & Set falg
        {
            this.pictureNormal = texture;

            // If the geame controller set needed friend set needed texture to 'avatar'
            GameController.Instance.friends[this.fid].avatar = texture;

            // Set flag
            this.isGetPictureNormal = true;
        }

        // After avatar is successfully set call the 'OnInit' handler
        if (this.initialized && OnInit != null)
        {
            try
            {
                this.OnInit(this);
            }
            catch (Exception e)
            {
                Debug.LogError("[Friend] [SetPictureU] OnInit handler error: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Subscribe for init.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void GetFriendsTexture(EventHandlerFriend callback)
    {
        // If the avatar is already loaded, the callback runs synchronously. Otherwise it stays
        // subscribed until RemoveListener, so it runs on every later OnInit.
        if (GameController.Instance.friends[this.fid].avatar != null)
        {
            callback(this);
        }
        else
        {
            this.OnInit += callback;
        }
    }

    /// <summary>
    /// Remove callback from OnInit event
    /// </summary>
    /// <param name="callback"></param>
    public void RemoveListener(EventHandlerFriend callback)
    {
        OnInit -= callback;
    }

    /// <summary>
    /// Normal and any other size return the map entry's avatar, which throws if it has not loaded
    /// yet. Clamp stops the edges from repeating when the texture is sampled past its bounds.
    /// </summary>
    public Texture2D GetFriendsTexture(PicSize size = PicSize.Normal)
    {
        switch (size)
        {
            case PicSize.Square:
                return this.picture;
            case PicSize.Small:
                return this.pictureSmall;
            default:
                GameController.Instance.friends[this.fid].avatar.wrapMode = TextureWrapMode.Clamp;
                return GameController.Instance.friends[this.fid].avatar;
        }
    }

    /// <summary>
    /// Refresh own over request.
    /// </summary>
    public void Refresh()
    {
        if (!this.isGetPicture)
        {
        }
        if (!this.isGetPictureSmall)
        {
        }
        if (!this.isGetPictureNormal)
        {
            if(GameController.Instance.friends.ContainsKey(this.fid) && GameController.Instance.friends[this.fid].avatar == null)
            {
                try
                {
                    if (!string.IsNullOrEmpty(avatarUrl))
                    {
                        // The URL taken from the friends response is preferred over the one built
                        // from fid.
                        pictureNormalURL = avatarUrl;
                    }

                    WWWSingleton.Instance.RunRequestGetTexture(pictureNormalURL, new EventHandlerWWWTexture (SetPictureNormal));
                }
                catch (Exception e)
                {
                    // Only an exception thrown while starting the request is handled here.
                    isGetPictureNormal = false;
                    Debug.Log(e.Message);
                }
            }
            else
            {
                isGetPictureNormal = true;
                // After avatar is successfully set call the 'OnInit' handler
                if (initialized && OnInit != null)
                {
                    try
                    {
                        this.OnInit(this);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[Friend] [Refresh] OnInit handler error: " + e.Message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parses data in string
    /// </summary>
    /// <param name="scores">Scores.</param>
    private void ParseHighScores(string scores)
    {
        if (string.IsNullOrEmpty(scores))
        {
            return;
        }

        string[] scoresParts = scores.Split(new char[]{','});
        if (scoresParts.Length == 0)
        {
            Debug.LogError("[Friend] [ParseHighScores] scores data error. Scores = [" + scores+"]");
            return;
        }

        this.score = new Dictionary<int, int>();
        int lvlPos = 1;
        for (int i = 0; i < scoresParts.Length; i++)
        {
            if (string.IsNullOrEmpty(scoresParts[i]))
            {
                continue;
            }

            string[] scorePart = scoresParts[i].Split(new char[]{'-'});

            if (scorePart.Length < 2)
            {
                Debug.LogError("[Friend] [ParseHighScores] scores data error. Part["+i+"] = [" + scoresParts[i]+"]");
                lvlPos++;
                continue;
            }

            int tmpScore = int.Parse(scorePart[0]);
            if (!score.ContainsKey(lvlPos))
            {
                score.Add(lvlPos, tmpScore);
            }

            // Returning here keeps the first level's score and skips the rest of the string.
            if (GameController.Instance.levels == null)
            {
                Debug.LogError("[Friend] [ParseHighScores] GameController.Instance.levels is NULL"); 
                return;
            }

                
            if (GameController.Instance.levels.ContainsKey(lvlPos))
            {
                if(GameController.Instance.levels[lvlPos].friendsOnLevel == null){
                    GameController.Instance.levels[lvlPos].friendsOnLevel = new List<Friend>();
                }
                // Adds the map's entry for fid, so this friend must already be stored there.
                GameController.Instance.levels[lvlPos].friendsOnLevel.Add(GameController.Instance.friends[fid]);

            }
            else
            {
                Debug.LogError("[Friend] [ParseHighScores] Level [" + lvlPos + "] not found"); 
            }

            lvlPos++;
        }
    }
}

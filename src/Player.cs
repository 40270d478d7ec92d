/*
 * Drives one row of a level dialog's friend list. Init fills in the rank, the name and an INVITE
 * or life button from the assigned FriendPoints, asks the friend for an avatar texture through a
 * callback, and starts the animation clock. Update then counts the score up and grows the avatar
 * with sine easing until both finish. DoAction sends an invite or a life to that friend and blocks
 * clicks on the dialog for three seconds. ResetLine returns the row to its default avatar and
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
	public LevelDialog dialog;
	
	public Material defMaterial;
	public Texture defTexture;
	
	[HideInInspector]
	public PicSize PictureSize = PicSize.Normal;
	
	public UILabel number;
	public UILabel nameText;
	public UILabel score;
	
	public UITexture avatar;
	
	public PlayerLineButtonManager button;
	
	[HideInInspector]
	public FriendPoints friend;
	[HideInInspector]
	public bool inviteIt;
	
	/// <summary>
	/// Update does nothing until Init sets this flag.
	/// </summary>
	private bool initialized = false;
	private bool animationEnded = false;
	
	/// <summary>
	/// Created once and reused. It is removed through friend.friend, so friend has to stay assigned
	/// while this is non-null.
	/// </summary>
	private EventHandlerFriend avatarCallback;
	
	// Параметры анимации
	private float startTime = -1;
	/// <summary>
	/// Seconds for the score count-up; the avatar grow uses pictureShowTime instead.
	/// </summary>
	private float showTime = 1.2f;
	private float pictureShowTime = 0.8f;
	
	/// <summary>
	/// Base avatar scale, multiplied by the dialog scale, and also by phoneAvatarFix on phone
	/// layouts.
	/// </summary>
	private Vector3 avatarSize = new Vector3(28f, 28f, 0f);
	private float phoneAvatarFix = 0.92f;
	
	private string shorterName = string.Empty;
	
	private bool friendDataExists = false;
	
	private int shorterNameLength = 0;
	
	private void Start()
	{
		// The avatar stays hidden, showing the default texture, until InitDefAvatar re-enables it.
		avatar.transform.localScale = avatarSize * GameController.Instance.dialogsMulty;
		
		if (this.dialog.isForPhone)
		{
			avatar.transform.localScale *= phoneAvatarFix;
		}
		
		avatar.enabled = false;
		avatar.material.mainTexture = defTexture;
		
		StartCoroutine(InitDefAvatar());
	}
	
	private IEnumerator InitDefAvatar()
	{
		yield return new WaitForEndOfFrame();
		// Требуется два фрейма после EndOfFrame для того, чтобы домен текстуры не перепутался с доменом друга.
		yield return new WaitForEndOfFrame();
		
		avatar.enabled = true;
	}
	
	public void Init()
	{
		if (friend != null && friend.friend != null)
		{
			this.friendDataExists = true;
		}
		else
		{
			this.friendDataExists = false;
		}
		
		if (!gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(gameObject, true);
		}

		this.initialized = true;
		this.animationEnded = false;
		startTime = Time.time;

		bool inviteMode = false; 
		
		if (number)
		{
			if (friend != null)
			{
				if (friend.number > 0)
				{
					// The rank is shown only when it is positive; 0 or below leaves the label
					// empty.
					number.text = string.Concat (friend.number, string.Empty);
				}
				else
				{
					number.text = string.Empty;
				}
			}
			else
			{
				number.text = string.Empty;
			}
		}
		
		if (score)
		{
			// The INVITE label needs both inviteIt and a friend record; Update never overwrites
			// it, because it skips invite rows.
			if (inviteIt && this.friendDataExists)
			{
				score.text = "INVITE";
				score.color = Color.yellow;
				this.button.SetType("invite");
			}
			else
			{
				score.text = string.Empty;
			}
		}
		
		if (nameText && this.friendDataExists && !string.IsNullOrEmpty(friend.friend.firstName))
		{
			// First names are cut to 11 characters by Common.StringMaxLength.
			nameText.text = Common.StringMaxLength(friend.friend.firstName, 11, string.Empty);
		}
		else if (nameText)
		{
			nameText.text = string.Empty;
		}
		
		if (friend != null)
		{
			if (friend.friend != null)
			{
				// The life button is set for other installed friends on non-invite rows; this
				// method sets no button for the player's own row.
				inviteMode = (!friend.friend.me && friend.friend.installed && !inviteIt); 									
				
				if (!string.IsNullOrEmpty(friend.friend.fid))
				{
					if (avatarCallback == null)
					{
						avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
					}
					
					// Registers the callback with the friend, which passes that Friend to
					// OnPlayerInitialized; the friend's data is then refreshed.
					friend.friend.GetFriendsTexture(avatarCallback);
					friend.friend.Refresh();
				}
				
				if (inviteMode)
				{
					this.button.SetType("life");
				}
			}
		}
		else
		{
			// When there is no friend at all, the avatar material is cleared.
			avatar.material = null;
		}
	}
	
	public void ResetLine()
	{
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		if (shader == null)
		{
			Debug.LogError("[Player] [Reset] Shader not found");
			avatar.enabled = false;
		}
		Material newMaterial = new Material (shader);
		newMaterial.name = "DefAvatar";
		
		avatar.material = newMaterial;
		avatar.material.mainTexture = defTexture;
		
		// Detaches the pending avatar callback so it no longer reaches this row.
		if (avatarCallback != null)
		{
			this.friend.friend.RemoveListener(avatarCallback);
		}
		avatarCallback = null;
		
		button.SetType("none");
	}
	
	public void DoAction(string type)
	{
		// playerClickable belongs to the dialog, so one click locks every row using that dialog
		// for 3 seconds.
		if (dialog.playerClickable)
		{
			if (type == "invite")
			{
				FacebookController.Instance.InviteUser(friend.friend.fid, 0);
			}
			else if (type == "life")
			{
				FacebookController.Instance.SendGiftToUser(friend.friend.fid, "life", 1);
			}
			
			dialog.playerClickable = false;
			StartCoroutine(EnablePlayerClickable());
		}
	}
	
	private IEnumerator EnablePlayerClickable()
	{
		yield return new WaitForSeconds(3f);
		dialog.playerClickable = true;
	}
	
	private void OnPlayerInitialized(Friend fr)
	{
		if (!gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(gameObject, true);
		}
		
		// If the row is still inactive, a parent is disabled; the avatar is left alone and the
		// callback stays registered.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		
		if (avatar)
		{
			StartCoroutine(InitAvatar(fr));
		}
		
		if (avatarCallback != null)
		{
			this.friend.friend.RemoveListener(avatarCallback);
		}
	}
	
	private IEnumerator InitAvatar(Friend fr)
	{
		yield return new WaitForSeconds(0.1f);
		
		avatar.enabled = true;
		
		Shader newShader = Shader.Find("Unlit/Transparent Colored");
		if (newShader == null)
		{
			Debug.LogError("[Player] [InitAvatar] Shader not found");
			avatar.enabled = false;
		}
		Material newMaterial = new Material (newShader);
		// Each avatar gets its own material named after the friend's id, so rows do not share one
		// texture.
		newMaterial.name = "ForAvatar" + fr.fid;
		
		avatar.material = newMaterial;
		avatar.material.mainTexture = fr.GetFriendsTexture(this.PictureSize);
	}
	
	private void Update()
	{
		if (!initialized)
		{
			return;
		}
		
		if (!animationEnded)
		{
			// Sine easing: at 0.6 s, value = sin(0.5 * 90°) ≈ 0.71, so 1000 points show as 707,
			// and pValue = sin(0.75 * 90°) ≈ 0.92.
			float value = Mathf.Sin(Mathf.Clamp01((Time.time - startTime) / showTime) * 90f * Mathf.Deg2Rad);
			float pValue = Mathf.Sin(Mathf.Clamp01((Time.time - startTime) / pictureShowTime) * 90f * Mathf.Deg2Rad);
			
			if (startTime > 0)
			{
				if (score && !inviteIt && friend != null)
				{
					int currentScore = Mathf.RoundToInt(value * friend.points);
					score.text = currentScore.ToString();
					score.color = Color.white;
				}
				
				if (avatar)
				{
					// A floor of 0.01 keeps the avatar scale from reaching zero at the start.
					if (pValue < 0.01f)
					{
						pValue = 0.01f;
					}
					float fix = GameController.Instance.multy / GameController.Instance.dialogsResolution * GameController.Instance.pixelSize;
					avatar.transform.localScale = avatarSize * fix * pValue;
					if (this.dialog.isForPhone)
					{
						avatar.transform.localScale *= phoneAvatarFix;
					}
				}	
					
				// Both curves clamp at 1, so the animation ends once the slower 1.2 s score curve
				// has finished.
				if (value == 1 && pValue == 1)
				{
					animationEnded = true;
				}
			}
		}
	}
	
	private void OnDestroy()
	{
	}
}

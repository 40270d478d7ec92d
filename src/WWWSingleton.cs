/*
 * Hosts WWW downloads on one MonoBehaviour that survives scene loads. Each public RunRequest
 * method starts a coroutine that waits for its request, then passes the texture, bytes or text to
 * the callback when there is no error. Instance creates the host on first use under
 * Common.GetControllerHolder(). Awake keeps the first instance and destroys duplicates. A failed
 * texture request is only logged; the other kinds hide the loading indicator and show the
 * connection-problem dialog. A failed request never calls its callback.
 */
using UnityEngine;
using System.Collections;

public class WWWSingleton : MonoBehaviour
{
	private static WWWSingleton instance;
	
	public static WWWSingleton Instance
	{
		get 
		{
	        // AddComponent runs Awake at once, so Awake sets instance and calls DontDestroyOnLoad
	        // while the object is still a root, before it is renamed and parented.
	        if( instance == null )
			{// if the Singleton does not yet have an instance
				GameObject go = new GameObject();
				instance = go.AddComponent<WWWSingleton>();
				go.name = "WWWCoroutineSingleton";
				go.transform.parent = Common.GetControllerHolder();
			}
			return instance;
		}
	}
	
	public void Initialize()
	{}

	void Awake()
	{
		if( instance == null )
		{// if the Singleton does not yet have an instance
			instance = this;
		}
			
		// A duplicate destroys its whole GameObject, together with any other components on it.
		if( instance != this )
		{// if there is already an instance and it is not this one
			Destroy( this.gameObject );
		}
		else
		{
			DontDestroyOnLoad(this.gameObject);
		}
	}
		
	void Start()
	{
	}
	
	void OnApplicationPause(bool pause) 
	{
		// Any pause or resume sets the screen to never sleep, whatever the pause flag says.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	public void RunRequestGetTexture(string url, EventHandlerWWWTexture callback)
	{
		StartCoroutine(RunRequestCoroutineGetTexture(url, callback));
	}
	
	private IEnumerator RunRequestCoroutineGetTexture(string url, EventHandlerWWWTexture callback)
	{
		WWW www = new WWW(url);
		// Yielding the WWW suspends the coroutine until the download finishes or fails.
		yield return www;
		
		// Success means a null or empty error; with a null callback, the downloaded result is
		// simply dropped.
		if(string.IsNullOrEmpty(www.error))
		{
			if(callback != null)
			{
				callback(www.texture);
			}
		}
		else
		{
			// Unlike the other request kinds, texture failures show no dialog, so the user sees
			// nothing.
			Debug.LogError("[WWWSingleton] [RunRequestCoroutineGetTexture] Download by url = " + url + " ERROR. Message = " + www.error);
		}
	}
	
	public void RunRequestGetBytes(string url, EventHandlerWWWBytes callback)
	{
		StartCoroutine(RunRequestCoroutineGetBytes(url, callback));
	}
	
	/// <summary>
	/// On failure the connection-problem dialog is shown, as for strings; the callback does not run.
	/// </summary>
	private IEnumerator RunRequestCoroutineGetBytes(string url, EventHandlerWWWBytes callback)
	{
		WWW www = new WWW(url);
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			if(callback != null)
			{
				callback(www.bytes);
			}
		}
		else
		{
			DialogsController.Instance.HideLoading();
			ConnectionProblemDialog dialog = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
			dialog.title = "Dialogs.System.TitleConnectionProblem";
			dialog.message = "Dialogs.System.DescriptionConnectionProblem";
			DialogsController.Instance.Show(dialog.gameObject, false);
		}
	}
	
	public void RunRequestGetString(string url, EventHandlerWWWString callback)
	{
		StartCoroutine(RunRequestCoroutineGetString(url, callback));
	}
	
	/// <summary>
	/// Same flow as the byte request, but delivers the response as text.
	/// </summary>
	private IEnumerator RunRequestCoroutineGetString(string url, EventHandlerWWWString callback)
	{
		WWW www = new WWW(url);
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			if(callback != null)
			{
				callback(www.text);
			}
		}
		else
		{
			DialogsController.Instance.HideLoading();
			ConnectionProblemDialog dialog = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
			dialog.title = "Dialogs.System.TitleConnectionProblem";
			dialog.message = "Dialogs.System.DescriptionConnectionProblem";
			DialogsController.Instance.Show(dialog.gameObject, false);
		}
	}
	
	public void RunRequestPostString(string url, WWWForm data, EventHandlerWWWString callback)
	{
		StartCoroutine(RunRequestCoroutinePostString(url, data, callback));
	}
	
	private IEnumerator RunRequestCoroutinePostString(string url, WWWForm data, EventHandlerWWWString callback)
	{
		// Passing a WWWForm makes this a POST of the form's fields rather than a GET.
		WWW www = new WWW(url, data);
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			if(callback != null)
			{
				callback(www.text);
			}
		}
		else
		{
			DialogsController.Instance.HideLoading();
			ConnectionProblemDialog dialog = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
			dialog.title = "Dialogs.System.TitleConnectionProblem";
			dialog.message = "Dialogs.System.DescriptionConnectionProblem";
			DialogsController.Instance.Show(dialog.gameObject, false);
		}
	}
}

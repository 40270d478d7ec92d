/*
 * On a "facebook" click, shows the loader, sets isFB, subscribes the game controller and
 * initialises Facebook. Any other type sets isFB false and starts the game directly. The assigned
 * dialog is closed in both cases.
 */
using System;
using UnityEngine;

public class ChooseGameTypeButtonManager : MonoBehaviour
{			
	public GameObject dialog;
	public string type;
	
	void Awake()
	{
		if (dialog == null)
		Debug.LogError("ChooseGameTypeButtonManager NOT inited");
	}
	
	void OnClick()
	{
		if (type == "facebook")
		{
		    DialogsController.Instance.ShowLoader(string.Empty);
		    UserController.Instance.isFB = true;
		    
			GameController.Instance.Subscribe();
			FacebookController.Instance.Initialize();
		}
		else
		{
			UserController.Instance.isFB = false;
			        
		    GameController.Instance.InitGame();
		}
		
		DialogsController.Instance.Close(dialog);
	}
	
}

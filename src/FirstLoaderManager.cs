/*
 * Sets the first loading screen's background texture and size for the device name in
 * retinaProAtlasController.realDeviceName, and places the loading capsule. When GameController is
 * already initialized the object is just deactivated. Otherwise it registers itself as
 * firstLoader, marks the map's first load and clears notifications before starting the background
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class FirstLoaderManager : MonoBehaviour {
	
	public UITexture 		background;
	public LoaderCapsuleManager loadingCapsule;
	
	public Texture 	iPad;
	public Texture 	iPad3;
	public Texture 	iPhone45;
	public Texture 	android1200;
	public Texture 	android800;
	public Texture 	android640;

	// Use this for initialization
	void Start () {
		
		if (GameController.Instance.controllerInited) {
			NGUITools.SetActive (gameObject, false);
			return;
		}
		
		GameController.Instance.firstLoader = this;
		GameController.Instance.mapFirstLoad = true;
		
		GameController.Instance.UnSetNotifications();
		
		// Init background
		StartCoroutine (InitBackground());
		
	}
	
	private IEnumerator InitBackground() {

		SetBackground ();
		yield return new WaitForEndOfFrame(); 

			// After waiting for the end of the frame, the capsule goes 40% of screenHeight up from
			// the center at z -20, and the background is then set a second time.
			Vector3 pos = new Vector3 (0, GameController.Instance.screenHeight * 0.4f, -20f);
			
			loadingCapsule.transform.localPosition = pos;

		SetBackground ();
	
	}

	private void SetBackground () {

		float realScale = -1;

		switch (retinaProAtlasController.realDeviceName) {

			case "iPhone@2x":

				background.mainTexture = iPhone45;
				// Scaled to fill Screen.height times pixelSize with the aspect kept: a 1136 tall
				// texture, a screen height of 1136 and a pixelSize of 0.5 give scale 2 and a
				// height of 568.
				float scale = background.mainTexture.height / (Screen.height * GameController.Instance.pixelSize);
				background.transform.localScale = new Vector3 (background.mainTexture.width / scale, background.mainTexture.height / scale , 1f);
			break;

			case "iPad":

				background.mainTexture = iPad;
				// The iPad textures are stretched to the full screen without keeping their aspect.
				background.transform.localScale = new Vector3 (Screen.width * GameController.Instance.pixelSize, Screen.height * GameController.Instance.pixelSize, 1);		
			break;

			case "iPad@2x":
				
				background.mainTexture = iPad3;
				background.transform.localScale = new Vector3 (Screen.width * GameController.Instance.pixelSize, Screen.height * GameController.Instance.pixelSize, 1);		
			break;

			case "android640":

				background.mainTexture = android640;
				// Android textures fit screenHeight with the aspect kept, and the casts avoid
				// integer division: an 800 tall texture on a 600 screenHeight gives 0.75.
				realScale = (float) GameController.Instance.screenHeight / (float)background.mainTexture.height;
				background.transform.localScale = new Vector3 (background.mainTexture.width * realScale, background.mainTexture.height * realScale, 1);
			break;

			case "android800":

				background.mainTexture = android800;
				realScale =  (float) GameController.Instance.screenHeight / (float)background.mainTexture.height;
				background.transform.localScale = new Vector3 (background.mainTexture.width * realScale, background.mainTexture.height * realScale, 1);

			break;

			case "android1200":
							
				background.mainTexture = android1200;
				realScale = (float) GameController.Instance.screenHeight / (float)background.mainTexture.height;
				background.transform.localScale = new Vector3 (background.mainTexture.width * realScale, background.mainTexture.height * realScale, 1);
			break;
							
			default:
				background.mainTexture = iPad;
				background.transform.localScale = new Vector3 (Screen.width * GameController.Instance.pixelSize, Screen.height * GameController.Instance.pixelSize, 1);

				// The warning prints currentDeviceName, not the realDeviceName that the switch
				// tested.
				Debug.LogWarning ("[FirstLoaderManager] [Start] WARNING! Device not recognized! Name is [" + retinaProAtlasController.currentDeviceName + "]");
					
			break;
					
		}

	}
	
}

/*
 * Loading overlay that persists across scene loads: a semi-transparent backdrop, a clock with a
 * rotating pointer and loading text, and an optional cancel button. Setting additionalInfo
 * re-evaluates the cancel button: null or empty hides it, "withcancel" shows it at once, and
 * "withcanceltimeout" shows it after 10 seconds if the loader is still active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoaderManager : MonoBehaviour {
	public UISprite pointer;
	public UISprite clock;
	public GameObject cancelButton;
	
	public UISprite backtone;
	public UILabel loadingText;
	
	// Нужно для loader of something ...
	private string _additionalInfo;
	private Vector3 cancelButtonPosition;
	public string additionalInfo {
		set {
			_additionalInfo = value;
			RefreshSettings();
			return;
		}
	}
	
	void Awake () {	
		DontDestroyOnLoad(transform.gameObject);
		
		backtone.notAllowPixelPerfect = true;
		backtone.alpha = 0.4f;
		
		backtone.enabled = false;
		
		cancelButtonPosition = cancelButton.transform.localPosition;
		RefreshSettings();
	}
	
	private int lastCube = 0;
	private float lastTime = 0f;
	private float timeDelta = 0.2f;
	
	public void Start() {
		loadingText.MakePixelPerfect();
		
		StartCoroutine(InitBackground());
	}
	
	private IEnumerator InitBackground() {
		yield return new WaitForEndOfFrame();
		
		backtone.enabled = true;
		// The backdrop is sized to twice the screen in each direction, and the same size is
		// applied again a frame later.
		backtone.transform.localScale = new Vector3(GameController.Instance.screenWidth * 2, GameController.Instance.screenHeight * 2, 1f);
		
		yield return new WaitForEndOfFrame();
		
		backtone.transform.localScale = new Vector3(GameController.Instance.screenWidth * 2, GameController.Instance.screenHeight * 2, 1f);
	}
	
	public void HideClock() {
		pointer.enabled = false;
		clock.enabled = false;
		loadingText.enabled = false;
	}
	
	public void ShowClock() {
		pointer.enabled = true;
		clock.enabled = true;
		loadingText.enabled = true;
	}
	
	private void RefreshSettings() {
		// По умолчанию кнопку отмены не показываем
		if (string.IsNullOrEmpty(_additionalInfo)) {
			NGUITools.SetActive(cancelButton, false);
		}
		
		// A value other than the three handled here leaves the button as it was.
		if (_additionalInfo == "withcancel") {
			NGUITools.SetActive(cancelButton, true);
			// Scales the position the button had in the scene, so every show puts it in the same place.
			cancelButton.transform.localPosition = cancelButtonPosition * GameController.Instance.dialogsMulty;
		}
		if (_additionalInfo == "withcanceltimeout") {
			StartCoroutine(EnableCancelButtonTimeout(10f));
		}
	}
	
	private IEnumerator EnableCancelButtonTimeout(float time) {
		yield return new WaitForSeconds(time);
		// Keeps the button from appearing if the loader was disabled during the wait.
		if (this.isActiveAndEnabled) {
			NGUITools.SetActive(cancelButton, true);
			cancelButton.transform.localPosition = cancelButtonPosition * GameController.Instance.dialogsMulty;
		}
	}
	
	void Update () {
		// The pointer turns clockwise at 230 degrees per second, independent of frame rate.
		pointer.transform.Rotate(new Vector3(0, 0, -230) * Time.deltaTime);
	}
}

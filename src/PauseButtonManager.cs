using UnityEngine;

public class PauseButtonManager : MonoBehaviour {
	
	public UISprite sprite;
	
	void OnClick() {
		// Проверка на то, что если на игре другие диалоги - никакой паузы вызывать не надо 
		if (!GameLevelController.Instance.pausedByDialog && DialogsController.Instance.OpenedDialogs < 1 && GameLevelController.Instance.inited && CubesController.Instance.animalsOnField > 0) {
			PauseDialog pauseDialog = DialogsController.Instance.GetDialog("PauseDialog") as PauseDialog;
			DialogsController.Instance.Show(pauseDialog.gameObject, false);
		}
		return;
	}
}

/*
 * Opens the settings dialog on click, but only when no dialog is open.
 */
using UnityEngine;

public class SettingsButtonManager : MonoBehaviour {
    void OnClick()
    {
        if (DialogsController.Instance.OpenedDialogs > 0)
        {
            return;   
        }
        SettingsDialogNew settings = DialogsController.Instance.GetSettingsDialog();
        DialogsController.Instance.Show(settings.gameObject, false);
    }
}

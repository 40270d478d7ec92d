/*
 * Shows a connection problem whose title and message keys must be set before InitDialog. Any
 * allowed click saves the level state when in a level, resets the controller flags, destroys the
 * Controllers object if found and reloads the Start scene.
 */
using UnityEngine;

public class ConnectionProblemDialog : DialogsParent
{
    public UILocalize titleLoc;
    public UILocalize descriptionLoc;

    [HideInInspector]
    public string title;
    [HideInInspector]
    public string message;

    public override void InitDialog()
    {
        base.InitDialog();
        titleLoc.key = title;
        descriptionLoc.key = message;
    }

    public override void DialogOpened()
    {
        base.DialogOpened();

        //для правильного опускания...
        Vector3 v = gameObject.transform.localPosition;
        v.z = -90;
        gameObject.transform.localPosition = v;
    }

    public override void DoAction(string actionType = "")
    {
        if(!dialogClickAllowed)
        {
            Debug.Log("[Dialog] click NOT allowed");
            return;
        }

        if(GameController.Instance.sceneName == "level")
            GameLevelController.Instance.SaveState();

        GameController.Instance.levelFinishedStatus = string.Empty;
        GameController.Instance.controllerInited = false;

        // Looked up by name; when no object named Controllers exists, the Start scene still loads.
        GameObject go = GameObject.Find("Controllers");
        if(go != null)
            Destroy(go);

        Application.LoadLevel("Start");

        DialogsController.Instance.Close(gameObject);
    }
}

/*
 * Gathers scene references for the dialog system, such as dialog windows, click-blocking
 * backgrounds, anchors, loaders, tutorial panels and finish screens, and hands itself to
 * DialogsController in Start.
 */
using UnityEngine;

public class Dialogs : MonoBehaviour
{
    public GameObject[] dialogsWindows;
    public GameObject dialogsBackground;

    public GameObject root;
    public AudioListener audioListener;

    //Anchors
    public GameObject anchorLeftBottom;
    public GameObject anchorLeft;
    public GameObject anchorTop;

    //для блокировки кликов во время диалогов
    public GameObject background;
    public GameObject backgroundPanel;

    public GameObject firstLoader;
    public GameObject loader;

    public PreLevelTutorialPanelManager prelevelTutorial;
    public PreLevelTutorialPanelManager prelevelTutorialMap;

    public FinishSuccessManager finishSuccess;
    public GameOverManager finishLose;

    /// <summary>
    /// DialogsController.Instance must be available when Start runs.
    /// </summary>
    void Start()
    {
        DialogsController.Instance.RegisterDialogs(this);
    }
}

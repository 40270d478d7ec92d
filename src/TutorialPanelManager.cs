using UnityEngine;
using System.Collections;

public class TutorialPanelManager : MonoBehaviour
{
    public HunterManager         hunter;
    public Transform             arrowBox;
    public Transform             arrowBoxBooster;
    public UISprite              background;
    public TutorialGirlPanelManager girlPanelTablet;
    public TutorialGirlPanelManager girlPanelPhone;
    private  TutorialGirlPanelManager girlPanel;

    private string               mode;

    public TutorialCircleManager      tutorialCircle;

    public TutorialIngameBoxesManager tutorial1Boxes;
    public TutorialIngameBoxesManager tutorial2Boxes;
    public Tutorial11Manager          tutorial11Manager;
    public Tutorial41Manager          tutorial41Manager;
    public TutorialIngameBoxesManager tutorial21Boxes;
    public TutorialIngameBoxesManager tutorial21IceTetrisBoxes;

    private Vector3 tutorialCircleSize;
    private Vector3 tutorial1BoxesSize;
    private Vector3 tutorial2BoxesSize;
    private Vector3 tutorial21BoxesSize;
    private Vector3 tutorial21IceTetrisBoxesSize;

    private string OnClickAction;

    private void Start ()
    {
        transform.localPosition = new Vector3 (0, 0, -100);
        if (Screen.height < 720 && Screen.height != 768)
        {
            girlPanel = girlPanelPhone;
            NGUITools.SetActive (girlPanelTablet.gameObject, false);
            mode = "phone";
        } 
        else
        {
            girlPanel = girlPanelTablet;
            NGUITools.SetActive (girlPanelPhone.gameObject, false);
            mode = "tablet";
        }
    }

    private IEnumerator Init ()
    {
        yield return new WaitForEndOfFrame ();
        NGUITools.SetActive (tutorial1Boxes.gameObject, true);
        tutorial1Boxes.transform.localScale = Vector3.one;
    }       

    private void OnClick()
    {
        switch (this.OnClickAction)
        {
            case "none":
                Debug.Log ("please wait...");
                break;
            // Exit action
            case "close":
                Time.timeScale = 1;
                GameLevelController.Instance.pausedByTutorial = false;
                Destroy (gameObject);
                break;
            // Tutorial1
            case "Tutorial1Step2":
                Tutorial1Step2 ();
                break;
            case "Tutorial1Step3Help":
                Tutorial1Step3Help ();
                break;
            // Tutorial2
            case "Tutorial2Step1Help":
                Tutorial2Step1Help ();
                break;
            // Tutorial3
            case "Tutorial3Step1Action":
                Tutorial3Step1Action ();
                break;
            // Tutorial4
            case "Tutorial4Step1Help":
                Tutorial4Step1Help ();
                break;
            // Tutorial5
            case "Tutorial5Step1Help":
                Tutorial5Step1Help ();
                break;
            // Tutorial8
            case "Tutorial8Step1Help":
                Tutorial8Step1Help ();
                break;
            // Tutorial10
            case "Tutorial10Step1Help":
                Tutorial10Step1Help ();
                break;
            // Tutorial11
            case "Tutorial11Step1Help":
                Tutorial11Step1Help ();
                break;
            // Tutorial18
            case "Tutorial18Step1Help":
                Tutorial18Step1Help ();
                break;
            // Tutorial21
            case "Tutorial21Step2":
                Tutorial21Step2();
                break;
            case "Tutorial21Step2Help":
                Tutorial21Step2Help();
                break;
            // Tutorial26
            case "Tutorial26Step1Help":
                Tutorial26Step1Help ();
                break;
            // Tutorial31
            case "Tutorial31Step1Action":
                StartCoroutine (Tutorial31Step1Action ());
                break;
            // Tutorial34
            case "Tutorial34Step1Help":
                Tutorial34Step1Help ();
                break;
            case "Tutorial34Step1Action":
                Tutorial34Step1Action ();
                break;
            case "Tutorial34Step2Action":
                Tutorial34Step2Action ();
                break;
            // Tutorial41
            case "Tutorial41Step1Help":
                Tutorial41Step1Help();
                break;
            // Tutorial42
            case "Tutorial42Step1Action":
                Tutorial42Step1Action ();
                break;
            // Tutorial46
            case "Tutorial46Step1Help":
                Tutorial46Step1Help();
                break;
            // Tutorial51
            case "Tutorial51Step1Action":
                Tutorial51Step1Action ();
                break;
            // Tutorial61
            case "Tutorial61Step1Action":
                Tutorial61Step1Action ();
                break;
            // Tutorial71
            case "Tutorial71Step1Action":
                Tutorial71Step1Action ();
                break;
            // Tutorial81
            case "Tutorial81Step1Action":
                Tutorial81Step1Action ();
                break;
            // Tutorial91
            case "Tutorial91Step1Action":
                Tutorial91Step1Action ();
                break;
            // Tutorial101
            case "Tutorial101Step1Action":
                Tutorial101Step1Action ();
                break;
            default:
                Debug.LogWarning ("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = " + this.OnClickAction);
                break;
        }
    }

    public void BoxClicked(int targetField, string actionName, string targetType = "box")
    {
        if(targetField != -1 && targetType == "box")
        {
            StartCoroutine(DoBoxClickPause(targetField));
        }

        if(targetField != -1 && targetType == "bomb" && CubesController.Instance.GetCubeByField(targetField).bombManager != null)
        {
            StartCoroutine(DoBombClickPause(targetField));
        }

        switch (actionName)
        {
            case "close":
                Time.timeScale = 1;
                GameLevelController.Instance.pausedByTutorial = false;
                Destroy (gameObject);
                break;
            case "Tutorial1Step2":
                Tutorial1Step2 ();
                break;
            case "Tutorial1Step3":
                Tutorial1Step3 ();
                break;
            case "Tutorial2Step2":
                Tutorial2Step2 ();
                break;
            case "Tutorial3Step1Action":
                Tutorial3Step1Action ();
                break;
            case "Tutorial4Step1Action":
                Tutorial4Step1Action ();
                break;
            case "Tutorial5Step1Action":
                Tutorial5Step1Action ();
                break;
            case "Tutorial8Step1Action":
                Tutorial8Step1Action ();
                break;
            case "Tutorial10Step1Action":
                Tutorial10Step1Action ();
                break;
            case "Tutorial10Step2Action":
                Tutorial10Step2Action ();
                break;
            case "Tutorial10Step3Action":
                Tutorial10Step3Action ();
                break;
            case "Tutorial11Step1Help":
                Tutorial11Step1Help ();
                break;
            case "Tutorial18Step1Action":
                Tutorial18Step1Action ();
                break;
            case "Tutorial21Step2":
                Tutorial21Step2();
                break;
            case "Tutorial21Step3":
                Tutorial21Step3();
                break;
            case "Tutorial26Step1Action":
                Tutorial26Step1Action ();
                break;
            case "Tutorial31Step1Action":
                StartCoroutine (Tutorial31Step1Action ());
                break;
            case "Tutorial34Step1Action":
                Tutorial34Step1Action ();
                break;
            case "Tutorial34Step2Action":
                Tutorial34Step2Action ();
                break;
            case "Tutorial41Step2":
                StartCoroutine (Tutorial41Step2 ());
                break;
            case "Tutorial42Step1Action":
                Tutorial42Step1Action ();
                break;
            case "Tutorial46Step1Action":
                Tutorial46Step1Action ();
                break;
            case "Tutorial51Step1Action":
                Tutorial51Step1Action ();
                break;
            case "Tutorial61Step1Action":
                Tutorial61Step1Action ();
                break;
            case "Tutorial71Step1Action":
                Tutorial71Step1Action ();
                break;
            case "Tutorial81Step1Action":
                Tutorial81Step1Action ();
                break;
            case "Tutorial91Step1Action":
                Tutorial91Step1Action ();
                break;
            case "Tutorial101Step1Action":
                Tutorial101Step1Action ();
                break;
            default:
                Debug.LogWarning ("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
                break;
        }
    }

    private IEnumerator DoBoxClickPause(int targetField)
    {
        yield return new WaitForSeconds(0.15f);
        CubesController.Instance.CheckBoxTouch(targetField);
    }

    private IEnumerator DoBombClickPause(int targetField)
    {
        yield return new WaitForSeconds(0.15f);
        CubesController.Instance.GetCubeByField(targetField).bombManager.OnClick();
    }

    public IEnumerator StartTutorial1()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial1Step2";
        Vector3 position = CubesController.Instance.GetCubePosition (16, CubeType.color);
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3 (0.92f, 0.72f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial1Step2";
        girlPanel.transform.localPosition = new Vector3 (-(GameController.Instance.screenWidth / 2) + 170 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight * 0.8f, -10f);
        if (mode == "phone") 
        {
            girlPanel.transform.localPosition = new Vector3 (-(GameController.Instance.screenWidth / 2) + 170 * GameController.Instance.dialogsMulty, 
                GameController.Instance.screenHeight * 0.35f, -10f);
        }
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T1.Step1");
    }

    private void Tutorial1Step2()
    {
        OnClickAction = "Tutorial1Step3Help";                           
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        int targetField = 54;
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorial1Boxes.transform.localPosition = position;
        tutorial1Boxes.transform.localScale = new Vector3 (0.58f, 0.52f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorial1Boxes.gameObject, true);
        tutorial1Boxes.targetField = targetField;
        tutorial1Boxes.actionStep = "Tutorial1Step3";                                   
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.8f, -10f);
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T1.Step2");
    }

    private void Tutorial1Step3Help()
    {
        iTween oldTween = tutorial1Boxes.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorial1Boxes.transform.localScale = tutorial1BoxesSize;
        }
        tutorial1BoxesSize = tutorial1Boxes.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorial1Boxes.transform.localScale);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorial1Boxes.gameObject, ht);
    }

    private void Tutorial1Step3()
    {
        OnClickAction = "close";    
        NGUITools.SetActive (tutorial1Boxes.gameObject, false);
        tutorialCircle.transform.localPosition = new Vector3 (-(GameController.Instance.screenWidth / 2) + 40 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight / 2 + 90 * GameController.Instance.dialogsMulty, -10);
        tutorialCircle.transform.localScale = new Vector3 (1.3f, 1.2f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "close";                                   
        girlPanel.transform.localPosition = new Vector3 (-(GameController.Instance.screenWidth / 2) + 250 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight * 0.8f, -10f);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T1.Step3");
    }

    public IEnumerator StartTutorial2()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial2Step1Help";      
        int targetField = 54;
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorial2Boxes.transform.localPosition = position;
        tutorial2Boxes.transform.localScale = new Vector3 (0.55f, 0.5f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorial2Boxes.gameObject, true);
        tutorial2Boxes.targetField = targetField;
        tutorial2Boxes.actionStep = "Tutorial2Step2";                                   
        girlPanel.transform.localPosition = new Vector3 (-(GameController.Instance.screenWidth / 2) + 170 *GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight * 0.8f, -10f);
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T2.Step1");
    }

    private void Tutorial2Step1Help()
    {
        iTween oldTween = tutorial2Boxes.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorial2Boxes.transform.localScale = tutorial2BoxesSize;
        }
        tutorial2BoxesSize = tutorial2Boxes.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorial2Boxes.transform.localScale * 0.5f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorial2Boxes.gameObject, ht);
    }

    private void Tutorial2Step2()
    {
        OnClickAction = "close";    
        NGUITools.SetActive (tutorial2Boxes.gameObject, false);
        tutorialCircle.transform.localPosition = new Vector3 (40 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight - 13 * GameController.Instance.dialogsMulty, -10f);
        tutorialCircle.transform.localScale = new Vector3 (3.3f, 0.6f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "close";                                   
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.8f, -10f);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T2.Step2");
    }

    public IEnumerator StartTutorial3()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial3Step1Action";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial3Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T3.Step1");
    }

    private void Tutorial3Step1Action()
    {
        hunter.DoClickNewRow ();
        GameLevelController.Instance.pausedByTutorial = false;
        Destroy (gameObject);
    }

    public IEnumerator StartTutorial4()
    {
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial4Step1Help";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.32f, 2.42f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial4Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        position.y = position.y + 120 * GameController.Instance.dialogsMulty;
        arrowBox.localPosition = position;
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T4.Step1");
    }

    private void Tutorial4Step1Help()
    {
        iTween oldTween = tutorialCircle.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorialCircle.transform.localScale = tutorialCircleSize;
        }
        tutorialCircleSize = tutorialCircle.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorialCircle.transform.localScale * 0.5f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorialCircle.gameObject, ht);
    }

    private void Tutorial4Step1Action()
    {
        hunter.DoClickNewRow ();
        GameLevelController.Instance.pausedByTutorial = false;
        Destroy (gameObject);
    }

    public IEnumerator StartTutorial5()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial5Step1Help";
        int targetField = CubesController.Instance.GetBombOnField (CubeSpecial.colorbomb);
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3 (0.75f, 0.75f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial5Step1Action";
        tutorialCircle.targetField = targetField;
        tutorialCircle.targetType = "bomb";
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        Vector3 girlPos = new Vector3 (0, position.y, -10);
        if (position.x < 0)
        {
            girlPos.x = position.x + 140 * GameController.Instance.dialogsMulty;
        }
        else
        {
            girlPos.x = position.x - 140 * GameController.Instance.dialogsMulty;
        }
        if (position.y > GameController.Instance.screenHeight * 0.5f)
        {
            girlPos.y = position.y - 80 * GameController.Instance.dialogsMulty;
        }      
        else
        {
            girlPos.y = position.y + 80 * GameController.Instance.dialogsMulty;
        }
       
        if (girlPos.x > GameController.Instance.screenWidth * 0.2f)
        {
            girlPos.x = GameController.Instance.screenWidth * 0.2f;
        }
        if (girlPos.x < - GameController.Instance.screenWidth * 0.2f)
        {
            girlPos.x = - GameController.Instance.screenWidth * 0.2f;
        }
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T5.Step1");
    }

    private void Tutorial5Step1Help()
    {
        iTween oldTween = tutorialCircle.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorialCircle.transform.localScale = tutorialCircleSize;
        }
        tutorialCircleSize = tutorialCircle.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorialCircle.transform.localScale * 1f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorialCircle.gameObject, ht);
    }

    private void Tutorial5Step1Action()
    {
        background.enabled = false;
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        NGUITools.SetActive (girlPanel.gameObject, false);
        StartCoroutine (Tutorial5Step1ActionContinue ());
        Time.timeScale = 0.7f;                               
    }

    private IEnumerator Tutorial5Step1ActionContinue()
    {
        yield return new WaitForSeconds (1.2f);
        Time.timeScale = 1;
        GameLevelController.Instance.pausedByTutorial = false;
        Destroy (gameObject);
    }

    public IEnumerator StartTutorial8()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial8Step1Help";
        int targetField = CubesController.Instance.GetBombOnField (CubeSpecial.starbomb);
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3 (0.75f, 0.75f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial8Step1Action";
        tutorialCircle.targetField = targetField;
        tutorialCircle.targetType = "bomb";
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        Vector3 girlPos = new Vector3 (0, position.y, -10);
        if (position.x < 0)
        {
            girlPos.x = position.x + 140 * GameController.Instance.dialogsMulty;
        }
        else
        {
            girlPos.x = position.x - 140 * GameController.Instance.dialogsMulty;
        }
        if (position.y > GameController.Instance.screenHeight * 0.5f)
        {
            girlPos.y = position.y - 80 * GameController.Instance.dialogsMulty;
        }      
        else
        {
            girlPos.y = position.y + 80 * GameController.Instance.dialogsMulty;
        }
       
        if (girlPos.x > GameController.Instance.screenWidth * 0.2f)
        {
            girlPos.x = GameController.Instance.screenWidth * 0.2f;
        }
        if (girlPos.x < - GameController.Instance.screenWidth * 0.2f)
        {
            girlPos.x = - GameController.Instance.screenWidth * 0.2f;
        }
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T8.Step1");
    }

    private void Tutorial8Step1Help()
    {
        iTween oldTween = tutorialCircle.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorialCircle.transform.localScale = tutorialCircleSize;
        }
        tutorialCircleSize = tutorialCircle.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorialCircle.transform.localScale * 1f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorialCircle.gameObject, ht);
    }

    private void Tutorial8Step1Action()
    {
        background.enabled = false;
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        NGUITools.SetActive (girlPanel.gameObject, false);
        StartCoroutine (Tutorial8Step1ActionContinue ());
        Time.timeScale = 0.6f;                               
    }

    private IEnumerator Tutorial8Step1ActionContinue()
    {
        yield return new WaitForSeconds (1f);
        Time.timeScale = 1;
        GameLevelController.Instance.pausedByTutorial = false;
        Destroy (gameObject);
    }

    public IEnumerator StartTutorial10()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial10Step1Help";
        int targetField = CubesController.Instance.GetBombOnField (CubeSpecial.starbomb);
        Vector3 position = new Vector3 (GameController.Instance.screenWidth / 2 - 32 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight - 176 * GameController.Instance.dialogsMulty, -10);
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3 (0.95f, 0.95f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial10Step1Action";
        tutorialCircle.targetField = -1;
        tutorialCircle.targetType = string.Empty;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        arrowBoxBooster.transform.localPosition = position - new Vector3 (40 * GameController.Instance.dialogsMulty, 0f, 0f);
        Vector3 girlPos = new Vector3 (position.x - 170 * GameController.Instance.dialogsMulty, position.y + 20 * GameController.Instance.dialogsMulty, -10);
        if (mode == "phone")
        {
            girlPos -= new Vector3 (50 * GameController.Instance.dialogsMulty, 0, 0);
        }
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T10.Step1");
    }

    private void Tutorial10Step1Help()
    {
        iTween oldTween = tutorialCircle.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorialCircle.transform.localScale = tutorialCircleSize;
        }
        tutorialCircleSize = tutorialCircle.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorialCircle.transform.localScale * 1f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorialCircle.gameObject, ht);
    }

    private void Tutorial10Step1Action()
    {
        OnClickAction = "none";
        iTween oldTween = tutorialCircle.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorialCircle.transform.localScale = tutorialCircleSize;
        }
        GameLevelController.Instance.tutorialMode = true;
        GameLevelController.Instance.tutorialCircle = tutorialCircle;
        tutorialCircle.transform.localScale = new Vector3 (0.95f, 1.55f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial10Step2Action";
        tutorialCircle.targetField = -1;
        tutorialCircle.targetType = string.Empty;
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T10.Step2");
        Vector3 girlPos = girlPanel.transform.localPosition;
        if (mode == "phone")
        {
            girlPos += new Vector3 (85 * GameController.Instance.dialogsMulty, 0, 0);
        }
        girlPanel.transform.localPosition = girlPos;
        int fieldNumber = CubesController.Instance.GetIndexOfOneAnimal ();
        if (fieldNumber != -1)
        {
            SoundEffectsController.Instance.PlayEffect (soundEffectsTypes.helper_parachute);
            CubesController.Instance.GetCubeByField (fieldNumber).animalManager.StartParachute ();
            GameLevelController.Instance.parachuteMode = true;                                   
        }
        else
        {
            Debug.LogError ("[TutorialPanelManager] [Tutorial10Step1Action] Cannot find Animal - GetIndexOfOneAnimal ERROR");
        }                                      
    }

    private void Tutorial10Step2Action()
    {
        tutorialCircle.actionStep = "Tutorial10Step3Action";
        background.enabled = false;
        girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
        tutorialCircle.transform.localPosition = new Vector3 (0, -2000, -10);
    }

    private void Tutorial10Step3Action()
    {
        OnClickAction = "close";
        background.enabled = true;
        GameLevelController.Instance.tutorialMode = false;
        GameLevelController.Instance.tutorialCircle = null;
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight / 2, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T10.Step3");
    }

    public IEnumerator StartTutorial11()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial11Step1Help";                           
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        int targetField = 52;
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);
        position.x += GameController.Instance.cubeSize / 2;
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorial1Boxes.transform.localPosition = position;
        tutorial1Boxes.transform.localScale = new Vector3 (2.25f, 0.52f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorial1Boxes.gameObject, true);
        tutorial1Boxes.targetField = -1;
        tutorial1Boxes.actionStep = "Tutorial11Step1Help";
        position.z = -11;
        tutorial11Manager.transform.localPosition = position;
        tutorial11Manager.transform.localScale = new Vector3 (0.5f, 0.52f, 1f) * GameController.Instance.dialogsMulty;
        Vector3 girlPos = new Vector3 (0, GameController.Instance.screenHeight - 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T11.Step1");
    }

    private void Tutorial11Step1Help()
    {
        iTween oldTween = tutorial1Boxes.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorial1Boxes.transform.localScale = tutorial1BoxesSize;
        }
        tutorial1BoxesSize = tutorial1Boxes.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorial1Boxes.transform.localScale * 0.3f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorial1Boxes.gameObject, ht);
    }

    public void Tutorial11FieldAction(int field)
    {
        if (field != -1)
        {
            CubesController.Instance.CheckBoxTouch (field);
        }
            
        GameLevelController.Instance.pausedByTutorial = false;
        Destroy (gameObject); 
    }

    public IEnumerator StartTutorial14()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        OnClickAction = "none";
        background.enabled = false;
        yield return new WaitForSeconds (2.3f);

        OnClickAction = "close";
        background.enabled = true;
        tutorialCircle.transform.localPosition = new Vector3 (-(GameController.Instance.screenWidth / 2) + 40 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight / 2 + 90 * GameController.Instance.dialogsMulty, -10);
        tutorialCircle.transform.localScale = new Vector3 (1.3f, 1.2f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "close";
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (-(GameController.Instance.screenWidth / 2) + 200 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight * 0.8f, -10f);
        if (mode == "phone") 
        {
            girlPanel.transform.localPosition = new Vector3 (-(GameController.Instance.screenWidth / 2) + 240 * GameController.Instance.dialogsMulty, 
                GameController.Instance.screenHeight * 0.8f, -10f);
        }
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T14.Step1");
    }

    public IEnumerator StartTutorial18()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial18Step1Help";   
        int targetField = CubesController.Instance.GetBombOnField (CubeSpecial.radiusbomb);
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);  
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3 (0.75f, 0.75f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial18Step1Action";
        tutorialCircle.targetField = targetField;
        tutorialCircle.targetType = "bomb";
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        Vector3 girlPos = new Vector3 (0, position.y, -10);
        if (position.x < 0)
        {
            girlPos.x = position.x + 140 * GameController.Instance.dialogsMulty;
        }
        else
        {
            girlPos.x = position.x - 140 * GameController.Instance.dialogsMulty;
        }
        if (position.y > GameController.Instance.screenHeight * 0.5f)
        {
            girlPos.y = position.y - 80 * GameController.Instance.dialogsMulty;
        }      
        else
        {
            girlPos.y = position.y + 80 * GameController.Instance.dialogsMulty;
        }

        if (girlPos.x > GameController.Instance.screenWidth * 0.2f)
        {
            girlPos.x = GameController.Instance.screenWidth * 0.2f;
        }
        if (girlPos.x < - GameController.Instance.screenWidth * 0.2f)
        {
            girlPos.x = - GameController.Instance.screenWidth * 0.2f;
        }
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T18.Step1");
    }

    private void Tutorial18Step1Help()
    {
        iTween oldTween = tutorialCircle.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorialCircle.transform.localScale = tutorialCircleSize;
        }
        tutorialCircleSize = tutorialCircle.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorialCircle.transform.localScale * 1f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorialCircle.gameObject, ht);
    }

    private void Tutorial18Step1Action()
    {
        background.enabled = false;
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        NGUITools.SetActive (girlPanel.gameObject, false);
        StartCoroutine (Tutorial18Step1ActionContinue ());
        Time.timeScale = 0.6f;                               
    }

    private IEnumerator Tutorial18Step1ActionContinue()
    {
        yield return new WaitForSeconds (1f);
        Time.timeScale = 1;
        GameLevelController.Instance.pausedByTutorial = false;
        Destroy (gameObject);
    }

    public IEnumerator StartTutorial21()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        arrowBoxBooster.localPosition = new Vector3 (0, -2000, 0);
        OnClickAction = "Tutorial21Step2";                           
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        int targetField = 41;
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);
        position.x += GameController.Instance.cubeSize / 2;
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorial21Boxes.transform.localPosition = position;      
        float multy = GameController.Instance.cubeSize / 27f;
        Debug.Log ("GameController.Instance.cubeSize = " + GameController.Instance.cubeSize + " || GameController.Instance.dialogsMulty = " + GameController.Instance.dialogsMulty
        + " || m = " + multy
        );
        tutorial21Boxes.transform.localScale = new Vector3 (0.52f, 0.52f, 1f) * multy;
        NGUITools.SetActive (tutorial21Boxes.gameObject, true);
        tutorial21Boxes.targetField = -1;
        tutorial21Boxes.actionStep = "Tutorial21Step2";
        Vector3 girlPos = new Vector3 (0, GameController.Instance.screenHeight - 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T21.Step1");
    }

    private void Tutorial21Step2()
    {
        OnClickAction = "Tutorial21Step2Help";                           
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        NGUITools.SetActive (tutorial21Boxes.gameObject, false);

        int targetField = 41;
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorial21IceTetrisBoxes.transform.localPosition = position;
        tutorial21IceTetrisBoxes.transform.localScale = new Vector3 (0.58f, 0.52f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorial21IceTetrisBoxes.gameObject, true);
        tutorial21IceTetrisBoxes.targetField = targetField;
        tutorial21IceTetrisBoxes.actionStep = "Tutorial21Step3";  

        arrowBoxBooster.localPosition = position + new Vector3 (35 * GameController.Instance.dialogsMulty, 55 * GameController.Instance.dialogsMulty, 0);
        arrowBoxBooster.Rotate (new Vector3 (0, 0, -135));
        NGUITools.SetActive (arrowBoxBooster.gameObject, true);

        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.8f, -10);
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T21.Step2");
    }

    private void Tutorial21Step2Help()
    {
        iTween oldTween = tutorial21IceTetrisBoxes.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorial21IceTetrisBoxes.transform.localScale = tutorial21IceTetrisBoxesSize;
        }
        tutorial21IceTetrisBoxesSize = tutorial21IceTetrisBoxes.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorial21IceTetrisBoxes.transform.localScale * 0.3f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorial21IceTetrisBoxes.gameObject, ht);
    }

    private void Tutorial21Step3()
    {
        OnClickAction = "none";                                    
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        NGUITools.SetActive (tutorial21Boxes.gameObject, false);
        NGUITools.SetActive (tutorial21IceTetrisBoxes.gameObject, false);

        NGUITools.SetActive (arrowBoxBooster.gameObject, false);

        tutorial1Boxes.transform.localPosition = new Vector3 (0, -1000f, 0);

        girlPanel.transform.localPosition = new Vector3 (0, -1000f, 0);       
        background.enabled = false;

        StartCoroutine (Tutorial21Step3continue ());
    }

    private IEnumerator Tutorial21Step3continue()
    {
        yield return new WaitForSeconds (0.8f);
        OnClickAction = "close";
        background.enabled = true;

        int targetField = 52;
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);
        position.y += CubesController.Instance.ccm.transform.localPosition.y - GameController.Instance.cubeSize/2;
        position.z = -10;
        tutorial1Boxes.transform.localPosition = position;
        tutorial1Boxes.transform.localScale = new Vector3 (0.58f, 0.36f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorial1Boxes.gameObject, true);
        tutorial1Boxes.targetField = targetField;
        tutorial1Boxes.actionStep = "close";                                   
        Vector3 girlPos = new Vector3 (0f, position.y, -10);
        girlPos.x = position.x + 140 * GameController.Instance.dialogsMulty;
        if (mode == "phone")
        {
            girlPos.y = position.y + 100 * GameController.Instance.dialogsMulty;
        }
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T21.Step3");
    }


    public IEnumerator StartTutorial26()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial26Step1Help";
        int targetField = CubesController.Instance.GetBombOnField (CubeSpecial.starbomb);
        Vector3 position = new Vector3 (GameController.Instance.screenWidth / 2 - 32 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight - 93 * GameController.Instance.dialogsMulty, -10);
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3 (0.95f, 0.95f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial26Step1Action";
        tutorialCircle.targetField = -1;
        tutorialCircle.targetType = string.Empty;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        arrowBoxBooster.transform.localPosition = position - new Vector3 (40 * GameController.Instance.dialogsMulty, 0f, 0f);
        Vector3 girlPos = new Vector3 (position.x - 170 * GameController.Instance.dialogsMulty, position.y + 20  * GameController.Instance.dialogsMulty, -10);
        if (mode == "phone")
        {
            girlPos -= new Vector3 (50 * GameController.Instance.dialogsMulty, 0, 0);
        }
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T26.Step1");
    }

    private void Tutorial26Step1Help()
    {
        iTween oldTween = tutorialCircle.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorialCircle.transform.localScale = tutorialCircleSize;
        }
        tutorialCircleSize = tutorialCircle.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorialCircle.transform.localScale * 1f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorialCircle.gameObject, ht);
    }

    private void Tutorial26Step1Action()
    {
        OnClickAction = "none";                                    
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        girlPanel.transform.localPosition = new Vector3 (0, -1000, -10);
        background.enabled = false;
        StartCoroutine (Tutorial26Step1ActionContinue ());            
    }

    private IEnumerator Tutorial26Step1ActionContinue()
    {
        yield return new WaitForSeconds (0.1f);
        CubesController.Instance.RemoveAllIce();         
        CubesController.Instance.iceOnScreen = false;
        yield return new WaitForSeconds (1.4f);
        background.enabled = true;                               
        OnClickAction = "close";        
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight / 2, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T26.Step2");
    }
    public IEnumerator StartTutorial31()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial31Step1Action";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial31Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T31.Step1");
    }

    private IEnumerator Tutorial31Step1Action()
    {
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        girlPanel.transform.localPosition = new Vector3 (0, -1000, -10);
        background.enabled = false;
        yield return new WaitForSeconds (0.2f);
        hunter.DoNewRow ();  
        yield return new WaitForSeconds (0.1f);
        GameLevelController.Instance.pausedByTutorial = false;
        Destroy (gameObject);
    }

    public IEnumerator StartTutorial34()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial34Step1Help";
        int targetField = CubesController.Instance.GetBombOnField (CubeSpecial.starbomb);
        Vector3 position = new Vector3 (GameController.Instance.screenWidth / 2 - 32 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight - 51 * GameController.Instance.dialogsMulty, -10);
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3 (0.95f, 0.95f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial34Step1Action";
        tutorialCircle.targetField = -1;
        tutorialCircle.targetType = string.Empty;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        arrowBoxBooster.transform.localPosition = position - new Vector3 (40 * GameController.Instance.dialogsMulty, 0f, 0f);
        Vector3 girlPos = new Vector3 (position.x - 170 * GameController.Instance.dialogsMulty, position.y - 10 * GameController.Instance.dialogsMulty, -10);
        if (mode == "phone")
        {
            girlPos -= new Vector3 (50 * GameController.Instance.dialogsMulty, 0, 0);
        }
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T34.Step1");
    }

    private void Tutorial34Step1Help()
    {
        iTween oldTween = tutorialCircle.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorialCircle.transform.localScale = tutorialCircleSize;
        }
        tutorialCircleSize = tutorialCircle.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorialCircle.transform.localScale * 1f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorialCircle.gameObject, ht);
    }

    private void Tutorial34Step1Action()
    {
        StartCoroutine (GameLevelController.Instance.girl.Boomerang());
        OnClickAction = "none";                                    
        tutorialCircle.transform.localPosition = new Vector3 (0, -1000, 0);
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        NGUITools.SetActive (girlPanel.gameObject, false);
        background.enabled = false;
        StartCoroutine (Tutorial34WaitForStep2 ());
    }

    private IEnumerator Tutorial34WaitForStep2()
    {
        yield return new WaitForSeconds (3.5f);
        NGUITools.SetActive (girlPanel.gameObject, true);
        background.enabled = true;                               
        OnClickAction = "Tutorial34Step2Action";

        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial34Step2Action";
        tutorialCircle.targetField = -1;
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10); 
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T34.Step2");
        do
        {
            hunter.boomerangStartAnimation = Time.time;
            yield return new WaitForSeconds (0.5f);
        } while(tutorialCircle.actionStep == "Tutorial34Step2Action");                                                                   
    }

    private void Tutorial34Step2Action()
    {
        tutorialCircle.actionStep = "none";        
        GameLevelController.Instance.pausedByTutorial = false;
        Destroy (gameObject);
    }

    public IEnumerator StartTutorial41()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial41Step1Help";
        int targetField = 77;
        Vector3 position = CubesController.Instance.GetCubePosition (targetField, CubeType.color);
        position.y += CubesController.Instance.ccm.transform.localPosition.y;
        position.z = -10;
        tutorial2Boxes.transform.localPosition = position;
        tutorial2Boxes.transform.localScale = new Vector3 (0.55f, 0.5f, 1f) * GameController.Instance.dialogsMulty;
        NGUITools.SetActive (tutorial2Boxes.gameObject, true);
        tutorial2Boxes.targetField = targetField;
        tutorial2Boxes.actionStep = "Tutorial41Step2";
        position.z = -11;
        tutorial41Manager.transform.localPosition = position;
        tutorial41Manager.transform.localScale = new Vector3 (0.55f, 0.5f, 1f) * GameController.Instance.dialogsMulty;
        girlPanel.transform.localPosition = new Vector3 (-(GameController.Instance.screenWidth / 2) + 120 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight * 0.8f, -10f);
        if (mode == "phone")
        {
            girlPanel.transform.localPosition += new Vector3 (90 * GameController.Instance.dialogsMulty, 0, 0);
        }
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T41.Step1");
    }

    private void Tutorial41Step1Help()
    {
        iTween oldTween = tutorial2Boxes.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorial2Boxes.transform.localScale = tutorial2BoxesSize;
        }
        tutorial2BoxesSize = tutorial2Boxes.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorial2Boxes.transform.localScale * 0.5f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorial2Boxes.gameObject, ht);
    }

    public void Tutorial41FieldAction(int field)
    {
    }

    private IEnumerator Tutorial41Step2()
    {
        OnClickAction = "close";                                    
        NGUITools.SetActive (tutorial2Boxes.gameObject, false);       
        background.enabled = false;

        girlPanel.transform.localPosition = new Vector3 (0, -1000, -10);
        tutorial41Manager.transform.localPosition = new Vector3 (0, -1000, 0);
        yield return new WaitForSeconds (0.7f);
        girlPanel.transform.localPosition = new Vector3 (0,GameController.Instance.screenHeight * 0.6f, -10f);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T41.Step2");
    }

    public IEnumerator StartTutorial42()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial42Step1Action";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial42Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T42.Step1");
    }

    private void Tutorial42Step1Action()
    {
        hunter.DoNet ();
        GameLevelController.Instance.pausedByTutorial = false;
        Destroy (gameObject);
    }

    public IEnumerator StartTutorial46()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial46Step1Help";
        int targetField = CubesController.Instance.GetBombOnField (CubeSpecial.starbomb);
        Vector3 position = new Vector3 (GameController.Instance.screenWidth / 2 - 32 * GameController.Instance.dialogsMulty, 
            GameController.Instance.screenHeight - 135 * GameController.Instance.dialogsMulty, -10);
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3 (0.95f, 0.95f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial46Step1Action";
        tutorialCircle.targetField = -1;
        tutorialCircle.targetType = string.Empty;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        arrowBoxBooster.transform.localPosition = position - new Vector3 (40 * GameController.Instance.dialogsMulty, 0f, 0f);
        Vector3 girlPos = new Vector3 (position.x - 170 * GameController.Instance.dialogsMulty, position.y + 20  * GameController.Instance.dialogsMulty, -10);
        if (mode == "phone")
        {
            girlPos -= new Vector3 (50 * GameController.Instance.dialogsMulty, 0, 0);
        }
        girlPanel.transform.localPosition = girlPos;
        girlPanel.SetMouse (false);
        girlPanel.SetText ("Tutorial.T46.Step1");
    }

    private void Tutorial46Step1Help()
    {
        iTween oldTween = tutorialCircle.gameObject.GetComponent<iTween>();
        if (oldTween != null)
        {
            Destroy (oldTween);
            tutorialCircle.transform.localScale = tutorialCircleSize;
        }
        tutorialCircleSize = tutorialCircle.transform.localScale;
        Hashtable ht = new Hashtable();
        ht.Add ("amount", tutorialCircle.transform.localScale * 1f);
        ht.Add ("islocal", true);
        ht.Add("time", 1f);
        iTween.PunchScale(tutorialCircle.gameObject, ht);
    }

    private void Tutorial46Step1Action()
    {
        OnClickAction = "none";                                    
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
        background.enabled = false;
        CubesController.Instance.RemoveAllNets ();
        CubesController.Instance.netsOnScreen = false;
        StartCoroutine (Tutorial46Step2 ());
    }

    private IEnumerator Tutorial46Step2()
    {
        yield return new WaitForSeconds (1f);
        background.enabled = true;                               
        OnClickAction = "close";        
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T46.Step2");
    }

    public IEnumerator StartTutorial51()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial51Step1Action";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial51Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T51.Step1");
    }

    private void Tutorial51Step1Action()
    {
        hunter.DoTourch ();
        OnClickAction = "none";                                    
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
        background.enabled = false;
        StartCoroutine (Tutorial51Step2 ());
    }

    private IEnumerator Tutorial51Step2()
    {
        yield return new WaitForSeconds (2.5f);
        background.enabled = true;                               
        OnClickAction = "close";        
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T51.Step2");
    }    

    public IEnumerator StartTutorial61()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial61Step1Action";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial61Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T61.Step1");
    }

    private void Tutorial61Step1Action()
    {
        hunter.DoIcyRow ();
        OnClickAction = "none";                                    
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
        background.enabled = false;
        StartCoroutine (Tutorial61Step2 ());
    }

    private IEnumerator Tutorial61Step2()
    {
        yield return new WaitForSeconds (2.5f);
        background.enabled = true;                               
        OnClickAction = "close";        
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T61.Step2");
    }  

    public IEnumerator StartTutorial71()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial71Step1Action";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial71Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T71.Step1");
    }

    private void Tutorial71Step1Action()
    {
        hunter.DoColumn3Blocks ();
        OnClickAction = "none";                                    
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
        background.enabled = false;
        StartCoroutine (Tutorial71Step2 ());
    }

    private IEnumerator Tutorial71Step2()
    {
        yield return new WaitForSeconds (1.5f);
        background.enabled = true;                               
        OnClickAction = "close";        
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T71.Step2");
    } 

    public IEnumerator StartTutorial81()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial81Step1Action";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial81Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T81.Step1");
    }

    private void Tutorial81Step1Action()
    {
        hunter.DoBlowingDart ();
        OnClickAction = "none";                                    
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
        background.enabled = false;
        StartCoroutine (Tutorial81Step2 ());
    }

    private IEnumerator Tutorial81Step2()
    {
        yield return new WaitForSeconds (1.8f);
        background.enabled = true;                               
        OnClickAction = "close";        
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T81.Step2");
    } 

    public IEnumerator StartTutorial91()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial91Step1Action";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial91Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T91.Step1");
    }

    private void Tutorial91Step1Action()
    {
        hunter.DoGranade ();
        OnClickAction = "none";                                    
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
        background.enabled = false;
        StartCoroutine (Tutorial91Step2 ());
    }

    private IEnumerator Tutorial91Step2()
    {
        yield return new WaitForSeconds (1.8f);
        background.enabled = true;                               
        OnClickAction = "close";        
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T91.Step2");
        yield return new WaitForSeconds (1f);
        Time.timeScale = 0;
    } 

    public IEnumerator StartTutorial101()
    {
        NGUITools.SetActive (arrowBox.gameObject, false);
        NGUITools.SetActive (arrowBoxBooster.gameObject, false);
        yield return new WaitForSeconds (0.1f);
        OnClickAction = "Tutorial101Step1Action";
        Vector3 position = hunter.transform.localPosition;
        position.z = -10;
        tutorialCircle.transform.localPosition = position + new Vector3 (0, 40, 0) * GameController.Instance.dialogsMulty;
        tutorialCircle.transform.localScale = new Vector3 (1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
        tutorialCircle.actionStep = "Tutorial101Step1Action";
        tutorialCircle.targetField = -1;
        NGUITools.SetActive (tutorialCircle.gameObject, true);
        girlPanel.transform.localPosition = new Vector3 (0, 100 * GameController.Instance.dialogsMulty, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T101.Step1");
    }

    private void Tutorial101Step1Action()
    {
        hunter.DoSnowball ();
        OnClickAction = "none";                                    
        NGUITools.SetActive (tutorialCircle.gameObject, false);
        arrowBoxBooster.transform.localPosition = new Vector3 (0, -2000, 0);
        girlPanel.transform.localPosition = new Vector3 (0, -2000, -10);
        background.enabled = false;
        StartCoroutine (Tutorial101Step2 ());
    }

    private IEnumerator Tutorial101Step2()
    {
        yield return new WaitForSeconds (1.8f);
        background.enabled = true;                               
        OnClickAction = "close";        
        girlPanel.transform.localPosition = new Vector3 (0, GameController.Instance.screenHeight * 0.6f, -10);
        girlPanel.SetMouse (true);
        girlPanel.SetText ("Tutorial.T101.Step2");
    }
}

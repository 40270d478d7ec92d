/*
 * Shows the end-of-level result, then returns to the map scene. InitPosition starts a coroutine
 * that picks the visible girl sprite and the localized title from GameController's
 * levelFinishedStatus ("nomoves", "fail" or "success"). The coroutine then waits until the screen
 * height is known and scales child positions the first time only. DialogOpened fades the sprites
 * in and schedules FinishLevel for four seconds later. The "exit" action marks the level as failed
 * and finishes at once. FinishLevel drops the dialog from DialogsController's open list and fades
 * to MapScene.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelOverDialog : DialogsParent
{
    public TweenAlpha[] spritesAlphas;
    public UILocalize title;
    public UISprite girl;
    public UISprite girlFail;
    public UISprite girlNoStars;
    public GameObject endLevelButton;
    public BuyMovesPromptButton buyMovesButton;
    /// <summary>
    /// Guards the scaling in InitPositionsToScreen so it runs once; scaling again would compound,
    /// e.g. 100 becomes 150 and then 225 with a multiplier of 1.5.
    /// </summary>
    private bool inited = false;

    public override void InitPosition()
    {
    	Debug.Log("[LevelOverDialog] [InitPosition]");
    	StartCoroutine(Init());
    }
    
    private IEnumerator Init() 
    {
        // All three branches hide both buttons; a status matching none of them leaves sprite
        // visibility and the title as they were.
        if (GameController.Instance.levelFinishedStatus == "nomoves") 
        {
        	NGUITools.SetActive(endLevelButton, false);            
        	NGUITools.SetActive(buyMovesButton.gameObject, false);

            NGUITools.SetActive(girlNoStars.gameObject, true);
            NGUITools.SetActive(girlFail.gameObject, false);
            NGUITools.SetActive(girl.gameObject, false);

            title.key = "Dialogs.LevelOver.NotAllAnimals";
            title.Localize();
        }
        
        if (GameController.Instance.levelFinishedStatus == "fail") 
        {
        	NGUITools.SetActive(endLevelButton, false);            
        	NGUITools.SetActive(buyMovesButton.gameObject, false);
        	
            NGUITools.SetActive(girlNoStars.gameObject, true);
            NGUITools.SetActive(girlFail.gameObject, false);
            NGUITools.SetActive(girl.gameObject, false);

            title.key = "Dialogs.LevelOver.NoStars";
            title.Localize();
        }
        
        if (GameController.Instance.levelFinishedStatus == "success") 
        {	
        	NGUITools.SetActive(endLevelButton, false);            
        	NGUITools.SetActive(buyMovesButton.gameObject, false);
        	
            NGUITools.SetActive(girlNoStars.gameObject, false);
            NGUITools.SetActive(girlFail.gameObject, false);
            NGUITools.SetActive(girl.gameObject, true);

            title.key = "Dialogs.LevelOver.Success";
            title.Localize();
        }
        // A screenHeight of 0 is treated as not yet measured, so the coroutine polls once per
        // frame until it changes.
        while (GameController.Instance.screenHeight == 0)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!inited) {
            inited = true;
            InitPositionsToScreen();
        }
        yield return null;
    }
    
    void InitPositionsToScreen () {
    	
        float mult = GameController.Instance.dialogsMulty;
        Vector3 zero = new Vector3(0, 0, 0);
        // The result includes the dialog's own transform as well as its children.
        Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            // Only children at exactly the local origin are skipped. Others have x and y scaled
            // and rounded, e.g. (100, -40) with mult 1.5 becomes (150, -60), while z is kept.
            if (child.transform.localPosition.magnitude != zero.magnitude) 
            {
                Vector3 newPosition = child.transform.localPosition;
            
                newPosition.x = Mathf.Round(newPosition.x*mult);
                newPosition.y = Mathf.Round(newPosition.y*mult);
            
                child.transform.localPosition = newPosition;
                NGUITools.MakePixelPerfect(child.transform);
            }
            
            // Any child named Background is stretched to the screen's pixel size, whether or not
            // it was repositioned.
            if (child.gameObject.name == "Background") {
                child.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
            } 
        }       
    }
    
    public override void DialogOpened () 
    {
    	Debug.Log("[LevelOverDialog] [DialogOpened]");
    	for ( int i = 0; i < spritesAlphas.Length; i++ ) 
    	{
    		// Resets each sprite to transparent so every open replays the 0.4 second fade to full
    		// alpha.
    		spritesAlphas[i].alpha = 0f;
    		TweenAlpha.Begin(spritesAlphas[i].gameObject, 0.4f, 1f);
    	}
    	// Both this timer and the "exit" action end in FinishLevel.
    	StartCoroutine ( CloseAfterSeconds ( 4.0f ));
    }
    
    private IEnumerator CloseAfterSeconds (float seconds) 
    {
    	yield return new WaitForSeconds ( seconds );
    	FinishLevel ();
    }
    
    /// <summary>
    /// Only "exit" is handled; any other value is logged as an error and ignored.
    /// </summary>
    public override void DoAction(string actionType = "")
    {
        if (actionType == "exit") {
            ExitLevel();
        } else {
            Debug.LogError("[LevelOverDialog] [DoAction] Action not allowed. actionType = [" + actionType + "]");
        }
    }

    private void ExitLevel () 
    {
		// Overwrites the finished status with "fail" before leaving.
		GameController.Instance.levelFinishedStatus = "fail";
        FinishLevel();
    }
    
    public void FinishLevel () 
    {
		// The open-dialog entry is removed by object name, then a 0.2 second white fade loads
		// MapScene.
		DialogsController.Instance.openedDialogs.Remove(gameObject.name);
		AutoFade.LoadLevel("MapScene", 0.2f, 0.2f, Color.white);
    }
    
    protected override void ResetDialog () 
    {
        // Only the buy-moves button is reset here.
        buyMovesButton.Reset();
    } 
}

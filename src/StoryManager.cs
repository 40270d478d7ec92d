/*
 * Shows a three-slide story with localized captions. Show picks a source: images bundled under
 * Resources for the device name, or PNGs already saved under the persistent data path. When
 * neither exists, it shows a loader and downloads all three images from the server, saving each to
 * disk, and once all three are saved it calls Show again. ShowSlide loads the slide's texture,
 * scales its background to the screen width, shows it, hides the other two backgrounds a frame
 * later, sets the arrow buttons and localizes the caption. Clicks on this object move forward and
 * finish after slide three; StorySlideButton moves either way through SlideBy.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class StoryManager : MonoBehaviour {

	public UITexture background1;
	public UITexture background2;
	public UITexture background3;
	public UILabel description;
    public GameObject leftButton;
    public GameObject rightButton;

    string device;
    /// <summary>
    /// Holds "Resources" or "PersistentData", as set by isResourcesReady. Any other value,
    /// including null, makes ShowSlide load no texture.
    /// </summary>
    string resource;
    int currentSlide;
    /// <summary>
    /// Each flag is set true by its download callback and false when starting that request throws.
    /// SavePicture calls Show only when all three are true.
    /// </summary>
    bool isPic1Ready;
    bool isPic2Ready;
    bool isPic3Ready;
    /// <summary>
    /// Guards the one-time widening of the caption's line width.
    /// </summary>
    bool textSizeInited = false;

    /// <summary>
    /// Step that OnClick adds to the current slide. The shown code only ever sets it to 1.
    /// </summary>
    int currentDirection = 1;

    /// <summary>
    /// Cache indexed by slide number minus one, so slide 1 uses index 0.
    /// </summary>
    Texture2D[] storyTextures = new Texture2D[3];
    
	/// <summary>
	/// Hides all backgrounds and the caption, so nothing shows until ShowSlide runs.
	/// </summary>
	void Awake ()
    {
		NGUITools.SetActive(this.background1.gameObject, false);
        NGUITools.SetActive(this.background2.gameObject, false);
        NGUITools.SetActive(this.background3.gameObject, false);
        this.description.MakePixelPerfect();
		NGUITools.SetActive(this.description.gameObject, false);
	}

    public void Show()
    {
        // The device name selects the folder both on disk and on the server.
        this.device = retinaProAtlasController.realDeviceName;
        
        if (!this.isResourcesReady())
        {
            // The loader stays up until SavePicture hides it after the third image is saved.
            DialogsController.Instance.ShowLoader("withcanceltimeout");
            this.DownloadStoryImages();
        }
        else
        {
            
            NGUITools.SetActive(this.gameObject, true);
            StartCoroutine(this.StartStory());
        }
    }

    IEnumerator StartStory()
    {
        NGUITools.SetActive(this.leftButton, false);
        NGUITools.SetActive(this.rightButton, false);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        StartCoroutine(this.ShowSlide(1));
    }

    /// <summary>
    /// Clicks are ignored while currentSlide is 0, before any slide is shown. On slide 3 a click
    /// ends the story; otherwise it moves by currentDirection, for example from 1 to 2.
    /// </summary>
    void OnClick()
    {
        if (this.currentSlide > 0) {
            if (this.currentSlide == 3) {
                FinishStory();
                return;
            }
            if (this.currentSlide == 1) {
                this.currentDirection = 1;
            }
            StartCoroutine(this.ShowSlide(this.currentSlide + this.currentDirection));
        }
    }

    /// <summary>
    /// The result must stay within 1–3, because ShowSlide indexes the three-entry texture array
    /// with it. ShowSlide hides the left arrow on slide 1 and the right arrow on slide 3, which
    /// keeps arrow clicks inside that range.
    /// </summary>
    public void SlideBy(int direction)
    {
        StartCoroutine(this.ShowSlide(this.currentSlide + direction));
    }

    /// <summary>
    /// Cached textures and currentSlide are kept, so a later click on this object while hidden
    /// would still act on the last slide.
    /// </summary>
    public void FinishStory()
    {
        NGUITools.SetActive(this.gameObject, false);
        NGUITools.SetActive(this.background1.gameObject, false);
        NGUITools.SetActive(this.background2.gameObject, false);
        NGUITools.SetActive(this.background3.gameObject, false);
    }

    IEnumerator ShowSlide(int num)
    {
        // currentSlide is set before loading, so OnClick sees the new slide even while this
        // coroutine still waits on frames.
        this.currentSlide = num;

        int tNum = num - 1;
        
        if (resource == "Resources") {
            // Bundled textures are loaded again on every visit to the slide.
            this.storyTextures[tNum] = (Resources.Load("story_backgrounds/" + this.device + "/story_0" + num)) as Texture2D;
        }

        if (resource == "PersistentData") {
            string appPath = Application.persistentDataPath;

            string pathToFile = Path.Combine(appPath, "story_backgrounds");
            pathToFile = Path.Combine(pathToFile, this.device);
            pathToFile = Path.Combine(pathToFile, "story_0" + num + ".png");

            byte[] data = System.IO.File.ReadAllBytes(pathToFile);
            // An empty file stops the coroutine before anything on screen changes. A missing file
            // makes ReadAllBytes throw instead.
            if (data.Length == 0) {
                Debug.LogError("[StoryManager] [StartStory] Error. Cannot read file [pathTofile]");
                yield break;
            }

            // Saved-file textures are decoded only on the first visit and cached. LoadImage
            // resizes the 256×256 placeholder to the PNG's own size.
            if (this.storyTextures[tNum] == null) {
                this.storyTextures[tNum] = new Texture2D(256, 256, TextureFormat.RGB565, false);
                this.storyTextures[tNum].filterMode = FilterMode.Bilinear;
                this.storyTextures[tNum].LoadImage(data);
                this.storyTextures[tNum].Apply();
            }
        }
        
        float corrector = -1;
        
		if (this.currentSlide == 1)
        {
            NGUITools.SetActive(this.leftButton, false);
            NGUITools.SetActive(this.rightButton, true);

            this.background1.mainTexture = this.storyTextures[tNum];

            // The scale fits the image to the screen width and keeps its aspect. A 1024×768 image
            // on a 2048-wide screen gives corrector 2 and a scale of 2048×1536.
            corrector = ((float)GameController.Instance.screenWidth) / (float)(this.storyTextures[tNum].width);
            this.background1.transform.localScale = new Vector3(this.storyTextures[tNum].width*corrector, this.storyTextures[tNum].height*corrector, 1);
			NGUITools.SetActive(this.background1.gameObject, true);

            // The new background is switched on before the others are hidden a frame later, so
            // there is no empty frame between slides.
            yield return new WaitForEndOfFrame();

			NGUITools.SetActive(this.background2.gameObject, false);
            NGUITools.SetActive(this.background3.gameObject, false);
		}
		if (this.currentSlide == 2)
        {
            NGUITools.SetActive(this.leftButton, true);
            NGUITools.SetActive(this.rightButton, true);
            
            this.background2.mainTexture = this.storyTextures[tNum];

            corrector = ((float)GameController.Instance.screenWidth) / (float)(this.storyTextures[tNum].width);
            this.background2.transform.localScale = new Vector3(this.storyTextures[tNum].width * corrector, this.storyTextures[tNum].height * corrector, 1);
            NGUITools.SetActive(this.background2.gameObject, true);

            yield return new WaitForEndOfFrame();

			NGUITools.SetActive(this.background1.gameObject, false);
            NGUITools.SetActive(this.background3.gameObject, false);
		}
		if (this.currentSlide == 3)
        {
            NGUITools.SetActive(this.leftButton, true);
            NGUITools.SetActive(this.rightButton, false);

            this.background3.mainTexture = this.storyTextures[tNum];

            corrector = ((float)GameController.Instance.screenWidth) / (float)(this.storyTextures[tNum].width);
            this.background3.transform.localScale = new Vector3(this.storyTextures[tNum].width * corrector, this.storyTextures[tNum].height * corrector, 1);
            NGUITools.SetActive(this.background3.gameObject, true);

            yield return new WaitForEndOfFrame();
            
			NGUITools.SetActive(this.background1.gameObject, false);
            NGUITools.SetActive(this.background2.gameObject, false);
		}

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        // This is done only once, because multiplying on every slide would keep widening the line
        // width.
        if (this.textSizeInited == false)
        {
            this.textSizeInited = true;
            UILabel label = this.description.gameObject.GetComponent<UILabel>();
            if (label != null) {
                // For example, a line width of 300 with dialogsMulty 1.5 becomes 450.
                label.lineWidth = Mathf.RoundToInt(label.lineWidth*GameController.Instance.dialogsMulty);
            }
        }

        NGUITools.SetActive(this.description.gameObject, true);
        UILocalize msg = this.description.gameObject.GetComponent<UILocalize>();
        if (msg != null) {
            // Each slide has its own caption key; slide 2 uses "Dialogs.Story.Title2".
            msg.key = "Dialogs.Story.Title" + num;
            msg.Localize();
        }
        else {
            Debug.LogError("[StoryManager] [ShowSlide] UILocalize not found on GameObject [" + this.description.gameObject.name + "]");
        }
    }

    /// <summary>
    /// Also sets resource; ShowSlide reads it. Resources are checked by slide one, saved files by
    /// all three slides.
    /// </summary>
    private bool isResourcesReady()
    {
        Texture test = Resources.Load("story_backgrounds/" + this.device + "/story_01") as Texture;
        if (test != null) {
            this.resource = "Resources";
            return true;
        }

        string appPath = Application.persistentDataPath;

        string pathToFile = Path.Combine(appPath, "story_backgrounds");
        pathToFile = Path.Combine(pathToFile, this.device);
        pathToFile = Path.Combine(pathToFile, "story_01.png");

        string pathToFolder = Path.GetDirectoryName(pathToFile);
        if (System.IO.File.Exists(pathToFile) && System.IO.File.Exists(Path.Combine(pathToFolder, "story_02.png"))
            && System.IO.File.Exists(Path.Combine(pathToFolder, "story_03.png"))) {
            this.resource = "PersistentData";
            return true;
        }

        // Returning false leaves resource unchanged.
        return false;
    }

    private void DownloadStoryImages()
    {
        // Builds a server folder per device, with the device name URL-escaped, and requests each
        // image separately, each with its own save callback.
        string URL = ServerController.Instance.serverRecourcesURL + "/story/" + WWW.EscapeURL(this.device) + "/";
        try
        {
            // Only exceptions raised while starting a request are caught here.
            WWWSingleton.Instance.RunRequestGetTexture(URL + "story_01.png", this.SavePicture1);
        }
        catch (Exception ex)
        {
            this.isPic1Ready = false;
            Debug.Log("[StoryManager] [DownloadStoryImages] Error. Image 1 not downloaded. Error message: " + ex.Message);
        }

        try
        {
            WWWSingleton.Instance.RunRequestGetTexture(URL + "story_02.png", this.SavePicture2);
        }
        catch (Exception ex)
        {
            this.isPic2Ready = false;
            Debug.Log("[StoryManager] [DownloadStoryImages] Error. Image 2 not downloaded. Error message: " + ex.Message);
        }

        try
        {
            WWWSingleton.Instance.RunRequestGetTexture(URL + "story_03.png", this.SavePicture3);
        }
        catch (Exception ex)
        {
            this.isPic3Ready = false;
            Debug.Log("[StoryManager] [DownloadStoryImages] Error. Image 3 not downloaded. Error message: " + ex.Message);
        }
    }

    private void SavePicture1(Texture2D texture)
    {
        this.isPic1Ready = true;
        this.SavePicture(1, texture);
    }

    private void SavePicture2(Texture2D texture)
    {
        this.isPic2Ready = true;
        this.SavePicture(2, texture);
    }

    private void SavePicture3(Texture2D texture)
    {
        this.isPic3Ready = true;
        this.SavePicture(3, texture);
    }

    /// <summary>
    /// Writes the texture as story_0N.png under persistentDataPath/story_backgrounds/device,
    /// creating both folders as needed. This is the same path that isResourcesReady checks and
    /// ShowSlide reads.
    /// </summary>
    private void SavePicture(int num, Texture2D texture)
    {
        string appPath = Application.persistentDataPath;

        string pathToFolders = Path.Combine(appPath, "story_backgrounds");
        if (!Directory.Exists(pathToFolders))
        {
            Directory.CreateDirectory(pathToFolders);
        }

        pathToFolders = Path.Combine(pathToFolders, this.device);

        if (!Directory.Exists(pathToFolders))
        {
            Directory.CreateDirectory(pathToFolders);
        }

        pathToFolders = Path.Combine(pathToFolders, "story_0" + num + ".png");

        System.IO.File.WriteAllBytes(pathToFolders, texture.EncodeToPNG());

        // Once all three flags are set, Show finds the files on disk and starts the story.
        if (this.isPic1Ready && this.isPic2Ready && this.isPic3Ready) {
            DialogsController.Instance.HideLoading();
            this.Show();
        }
    }
}

using UnityEngine;
using System;
using System.Collections;
using NeverAlone.Mobile;
using NeverAlone.UI;

/// <summary>
/// This MonoBehaviour is attached to the OnboardDialog and helps jump to the next scene.
/// </summary>
public class BELVONIASceneForwarder : MonoBehaviour {

	public string sceneName; // Desired Scene Name To Forward
	public GameObject uiGrid;   // Grid containing progress dots
	public Texture dotTexture;  // Texture of active progress dot

    /// <summary>
    /// Behaviour to request permissions
    /// </summary>
    [SerializeField] private RequestPermissionsBehaviour m_permissionsRequest;

    /// <summary>
    /// Fade component to help with the transition.
    /// </summary>
    [SerializeField] private CanvasGroupFadingBehavior m_fader;

	private string expPath = null;  //path to expansion files if they exist
	private UITexture currentTex;   //texture of current dot
	private int currentDot = 0;     //current dot user is on
	private bool dotAnimating;      //whether the current dot is being animated
	public void ForwardScene() {
		GetObbAndForwardScene();
	}

    #region Instance Methods
    /// <summary>
    /// Load a new scene level (scene) associated with the current behaviour.
    /// </summary>
    private void LoadLevel()
    {
        // For now do async.
        StartCoroutine(LoadLevelRoutine(sceneName));
    }

    /// <summary>
    /// Loads the level scene in an asynchronous manner.
    /// </summary>
    /// <returns>The wait for routine to finish.</returns>
    /// <param name="levelName">Level name.</param>
    private IEnumerator LoadLevelRoutine(string levelName)
    {
        // Get the async opration for the desired level
        AsyncOperation op = Application.LoadLevelAsync(levelName);

        // We want to have manual control over when the scene is loaded
        op.allowSceneActivation = false;

        // Wait for the scene to load
        while(op.progress < 0.9f)
            yield return null;

        // Fade component to help cover the transitions
        this.m_fader.FadeTo(1.0f, () =>
        {
            // Enable scene loading
            op.allowSceneActivation = true;
        });
    }
    #endregion

    #region Monobehaviour Methods
    /// <summary>
    /// MonoBehaviour CallBack.
    /// </summary>
    private void Start()
    {
        if (uiGrid == null)
        {
            uiGrid = GameObject.Find("OBB Loading Grid");
        }
        // The grid stays hidden unless a download is needed. uiGrid must be assigned or findable
        // by the name "OBB Loading Grid", or this throws.
        uiGrid.SetActive(false);
    }
    #endregion

	//downloads Expansion file if it isn't already here
	//after obb is ready loads next scene
	private void GetObbAndForwardScene () {

        // Without a main OBB at this path, the download branch runs; with one, the scene loads at
        // once.
        expPath = GooglePlayDownloader.GetExpansionFilePath(); //get exp folder path
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        if (mainPath != null)
        {
			LoadLevel();
        }
		else{ //if we don't see an obb already
			uiGrid.SetActive(true); //show grid of red dots
			// The fetch starts before the polling routine, which waits for the main OBB path to
			// appear.
			GooglePlayDownloader.FetchOBB(); //gets obb and puts it in folder we can use
			StartCoroutine(DownloadOBBAndLoadLevelRoutine()); //unpacks obb and forwards scene
		}
	}
	
	/// <summary>
	/// Loads the given scene after a delay.
	/// </summary>
	/// <returns>The <see cref="IEnumerator"/> of the routine.</returns>
	/// <param name="delay">Delay in seconds.</param>
	/// <param name="sceneName">Scene name.</param>
	private IEnumerator DelayedLoadLevel(float delay, String sceneName)
	{
		yield return new WaitForSeconds(delay);
		Application.LoadLevel(sceneName);
	}
	
	/// <summary>
	/// Updates the progress display 
	/// </summary>
	/// <param name="_progress">0.0f - 1.0f </param>
	private void UpdateProgress(float _progress) {
		if (_progress >= 100f) {
			StopCoroutine (AnimateDot ());
			return;
		}
		// The dot index is the tenth-step of progress, e.g. 0.35 gives 3. Only one dot advances
		// per call, so a jump from 0.1 to 0.5 catches up over later frames.
		if (_progress >= 0.1f && (int)(_progress * 10) > currentDot) { //determine if we enough has downloaded to fill next dot
			StopCoroutine(AnimateDot());
			currentDot++; //new dot will fill the cell
			for(int i = 0; i< currentDot;i++){ //display already filled dots
				UITexture dot = uiGrid.transform.GetChild(i).GetComponent<UITexture>();
				dot.mainTexture = dotTexture; //set texture
				dot.width = 20;		//displayed as normal circle
				dot.height = 20;
			}
			// Progress below 1.0 gives indices 0 to 9, so the grid needs at least ten children.
			currentTex = uiGrid.transform.GetChild(currentDot).GetComponent<UITexture>();
			currentTex.mainTexture = dotTexture; //show texture (need to show, to start animation
			// Clearing the flag lets the check below start an animation on the new current dot.
			dotAnimating = false;
		} 
		else if(currentTex == null)	{
			currentTex = uiGrid.transform.GetChild(currentDot).GetComponent<UITexture>();
			currentTex.mainTexture = dotTexture;
		}
		if(!dotAnimating){ //animate the most recently displayed dot
			StartCoroutine(AnimateDot());
		}
	}

	/// <summary>
	/// Custom version of Application.LoadLevelAsync that works with the download progress.
	/// </summary>
	/// <returns>The <see cref="IEnumerator"/> of the routine.</returns>
	protected IEnumerator DownloadOBBAndLoadLevelRoutine() {
		Boolean downloadStarted = false;
		string mainPath = null;
		// Poll every 0.1 s until the main OBB exists. This never ends if the file never appears.
		do {
			yield return new WaitForSeconds(0.1f);
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		} while (mainPath == null);

        //move obb to cache so Unity can see it
        if (!downloadStarted) {
			downloadStarted = true;

			string url = "file://" + mainPath;
			// Version 0 is part of the cache key, so the same URL and version reuses the cached
			// copy.
			WWW www = WWW.LoadFromCacheOrDownload(url, 0);
			
			// Wait for update until it's finished
			while (!www.isDone) {
				UpdateProgress(www.progress);
				yield return null;
			}
			
			// A failed unpack is only logged; the level still loads below.
			if (www.error != null)
				Debug.LogError("Failed to finish unpack of OBB!");
		}
		LoadLevel();
	}
	
	/// <summary>
	/// Modulation of a dot to indicate that it is updating
	/// </summary>
	protected IEnumerator AnimateDot(){
		// This flag keeps UpdateProgress from starting another copy while it is set.
		dotAnimating = true;
		float time = 0f;
		while(true){
			// The size swings between 20 and 40. Time.time 1.3 gives a ping-pong of 0.7, so the
			// next frame shows 34.
			float size = Mathf.Lerp(20f,40f,time); //determine mod size
			currentTex.height = (int)size; //set height
			currentTex.width = (int)size; //set width
			time = Mathf.PingPong(Time.time, 1f);//determine next point of timed oscillation
			yield return new WaitForEndOfFrame();
			
		}
	}
}

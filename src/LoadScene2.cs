/*
 * Switches scenes behind a persistent loading animation. A load request plays the "in" clip
 * forward, waits for its length, then loads the level. When the new level arrives, the clip plays
 * backwards to reveal the scene and isLoading is cleared. The animation object comes from a
 * Resources prefab and survives scene loads, and the controller is a lazily added singleton.
 * Static delegates report when the cover starts, when the reveal starts and when everything ends.
 */
using UnityEngine;
using System.Collections;
using System;

public class LoadScene2 : MonoBehaviour {
    public const string loadingAnimationPrefabName = "LoadingGear"; // 一応 animation の field を取り外してチェックするため. 
    public const string loadingAnimationName =  "in"; // この名前の animation を一個必ず持っている... 
    private static LoadScene2 _sharedInstance;

    public delegate void OnLoadSceneAnimationBegin(LoadScene2 sender);
    public delegate void OnLoadSceneAnimationEnd(LoadScene2 sender);
    public delegate void OnLoadSceneCloseAnimationBegin(LoadScene2 sender);
    public static OnLoadSceneAnimationBegin onLoadSceneAnimationBegin;
    public static OnLoadSceneAnimationEnd onLoadSceneAnimationEnd;
    public static OnLoadSceneCloseAnimationBegin onLoadSceneCloseAnimationBegin;
	
    public static LoadScene2 sharedInstance {
		get {
			if(_sharedInstance == null) {
				_sharedInstance = StaticScript.addStaticScript<LoadScene2>();
			}
			return _sharedInstance;
		}
	}
	
    private Animation loadingAnimation = null;
    private AnimationState loadingAnimationState = null;
	private float animationDuration;
    private bool isLoading = false; // in each loaded level this value needs to be false...(at first)
    /// <summary>
    /// True while a load waits for the loading animation; a second request in that time is dropped.
    /// </summary>
    private bool isDelayingLoad = false;
	
    public static void LoadLevel (string name) {
        if (sharedInstance == null) {
            throw new System.Exception("Internal error");
        }
        sharedInstance.loadLevel(name);
    }

    protected void Awake () {
		GameObject loadingAnimationObject = (GameObject)GameObject.Instantiate(Resources.Load(loadingAnimationPrefabName));
		if(loadingAnimationObject == null) {
			throw new System.Exception("Animation prefab not found");
		}
        GameObject.DontDestroyOnLoad(loadingAnimationObject);
		loadingAnimationObject.transform.localPosition = new Vector3(0, 0, -100.0f);
        
		loadingAnimation = loadingAnimationObject.animation;
        loadingAnimationState = loadingAnimation[loadingAnimationName];
		animationDuration = loadingAnimationState.length;
        // Stopped right after its length is cached, so nothing shows until a load or showLoading
        // plays it.
        loadingAnimation.Stop();
    }

    protected void OnLevelWasLoaded () {
        StartCoroutine(_OnLevelWasLoaded());
    }

    public static void ShowLoading () {
        sharedInstance.showLoading();
    }

    public void showLoading () {
        isLoading = true;
        // Jumping to the end shows the fully covered frame at once; a following loadLevel then
        // loads directly, since isLoading is true.
        loadingAnimationState.time = animationDuration;
        loadingAnimation.Play();
    }

 	#region private
    public void loadLevel (string name) {
        if (isDelayingLoad) {
            return;
        }
        if (!isLoading) {
            // For example, with timeScale 0.5 the speed becomes 2.
            loadingAnimationState.speed = 1.0f / Time.timeScale; // Unscale time, on pause
            loadingAnimation.Play();
            if (onLoadSceneAnimationBegin != null) {
                onLoadSceneAnimationBegin(this);
            }
            delayLoadLevel(name, animationDuration);
        }
        else {
            isLoading = true; // to prevent double...
            Application.LoadLevel(name);
        }
    }

    private void delayLoadLevel(string name, float duration) {
        isDelayingLoad = true;
        // WaitForSeconds counts scaled time, so the wait is multiplied by timeScale: a 1-second
        // clip at timeScale 0.5 waits 0.5 scaled seconds, which is one real second.
        StartCoroutine(_delayLoadLevel(name, duration * Time.timeScale));
    }
	
    private IEnumerator _delayLoadLevel (string name, float duration) {
        yield return new WaitForSeconds(duration);
        isDelayingLoad = false;
        isLoading = true; // to prevent double
        Application.LoadLevel(name);
        yield break;
    }

    protected IEnumerator _OnLevelWasLoaded () {
        // On the first level isLoading is false, so only onLoadSceneAnimationEnd fires.
        if (isLoading) { // if statement for initial loading...
            loadingAnimation.Stop();
            loadingAnimationState.time = animationDuration;
            loadingAnimationState.speed = -1.0f; // go backwords fast as much as you can.
            Time.timeScale = 1.0f; // we need animation don't we?

            // Waits half a second with the screen still covered before the reveal plays.
            yield return new WaitForSeconds(0.5f);
            if (onLoadSceneCloseAnimationBegin != null) {
                onLoadSceneCloseAnimationBegin(this);
            }
            loadingAnimation.Play();
            // isLoading stays true until the reveal ends; a loadLevel call in this window skips
            // the cover animation and loads directly.
            yield return new WaitForSeconds(animationDuration);

            isLoading = false;
        } // else, in initial load case....
        if (onLoadSceneAnimationEnd != null) {
            onLoadSceneAnimationEnd(this);
        }
    }
    #endregion
}

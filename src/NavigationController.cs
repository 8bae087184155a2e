/*
 * Keeps a stack of scene names for back navigation on top of LoadScene2. pushScene records the
 * current level before loading the new one, and popScene removes the top name and loads that
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationController : MonoBehaviour {
    private static NavigationController _sharedInstance = null;
    public List<string> sceneNameStack = new List<string>();

    public static NavigationController sharedInstance {
        get {
            if (_sharedInstance == null) {
                _sharedInstance = StaticScript.addStaticScript<NavigationController>();
            }
            return _sharedInstance;
        }
    }

    /// <summary>
    /// Reads the top of the stack; this throws on an empty stack, which popScene checks first.
    /// </summary>
    public string previousScene { get { return sceneNameStack[sceneNameStack.Count - 1]; } }
	
	/// <summary>
	/// Example: in Menu, pushScene("Shop") stacks Menu and loads Shop; popScene then loads Menu and
	/// leaves the stack empty.
	/// </summary>
	public void pushScene(string sceneName){
        sceneNameStack.Add(Application.loadedLevelName);
        goScene(sceneName);
    }

    /// <summary>
    /// Records a name without loading anything, so that a later popScene returns to it.
    /// </summary>
    public void pushSceneName(string sceneName){
        sceneNameStack.Add(sceneName);
    }

    public void popScene(){
        if(sceneNameStack.Count == 0){
            return;
        }

        string previousLevelName = previousScene;
        sceneNameStack.RemoveAt(sceneNameStack.Count - 1);

        LoadScene2.LoadLevel(previousLevelName);
    }

    public void goScene(string sceneName){
        LoadScene2.LoadLevel(sceneName);
    }

    public void reloadScene() {
        LoadScene2.LoadLevel(Application.loadedLevelName);
    }
}

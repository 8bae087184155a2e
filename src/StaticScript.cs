/*
 * Keeps one GameObject that is created on first use and survives scene loads, and adds or returns
 * a single instance of a requested script type on it.
 */
using System;
using UnityEngine;

public class StaticScript : MonoBehaviour
{
	private static GameObject _staticObject;
	protected static GameObject staticObject {
		get {
			if(_staticObject == null) {
				_staticObject = new GameObject("Static Object");
				_staticObject.AddComponent<StaticScript>();
			}
			return _staticObject;
		}
	}
	
	
	protected void Awake()
	{
		_staticObject = gameObject;
		DontDestroyOnLoad(_staticObject);
	}
	
	public static T addStaticScript<T>() where T : MonoBehaviour
	{
		T script = staticObject.GetComponent<T>();
		if(script == null) {
			script = staticObject.AddComponent<T>();
		}
		
		return script;
	}
}

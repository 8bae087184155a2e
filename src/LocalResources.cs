/*
 * Looks up assets by name, first among the objects assigned to the resources array and otherwise
 * through Resources.Load. The most recently awakened instance becomes the shared one. If none
 * exists, an empty one is created, which falls back to Resources.Load for every name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class LocalResources : MonoBehaviour {
	private static LocalResources _sharedInstance;
	public Object[] resources;
    private Dictionary<string, Object> _resources = new Dictionary<string, Object>();
	
	public static LocalResources sharedInstance {
		get {
			if(_sharedInstance == null) {
				_sharedInstance = new GameObject("Local Resources").AddComponent<LocalResources>();
			}
			return _sharedInstance;
		}
	}
	
	private void Awake() {
		_sharedInstance = this;
		if(resources != null) {
	        foreach(Object res in resources) {
	            // Names must be unique, because a repeated name makes Add throw.
	            _resources.Add(res.name, res);
	        }
		}
    }
	
	private void OnDestroy() {
		if(_sharedInstance == this) {
			_sharedInstance = null;
		}
	}

    public Object load(string name) {
		try {
	        // A missing key throws KeyNotFoundException, which sends the lookup to Resources.Load.
	        return _resources[name];
		}
		catch(Exception) {
	        return Resources.Load(name);
		}
    }
}

// Shared helper of the SDK stand-ins (no SDK of its own): logs and records calls, and answers on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SdkStandIn : MonoBehaviour {
	static SdkStandIn instance;
	List<Action> fresh = new List<Action>();
	List<Action> ready = new List<Action>();
	// Product ids asked for and not answered yet; gone with this object when the world is reset.
	public List<string> pendingPurchases = new List<string>();
	
	public static SdkStandIn current {
		get {
			if (instance == null) {
				GameObject go = new GameObject("SdkStandIn");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<SdkStandIn>();
			}
			return instance;
		}
	}
	
	public static void Record(List<string> calls, string sdk, string call) {
		calls.Add(call);
		Debug.Log(sdk + ": " + call);
	}
	
	// Runs the answer on a later frame, never in the frame it was asked.
	public static void Later(Action answer) {
		current.fresh.Add(answer);
	}
	
	void Update() {
		List<Action> due = ready;
		ready = fresh;
		fresh = new List<Action>();
		foreach (Action answer in due) {
			answer();
		}
	}
}

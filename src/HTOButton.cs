/*
 * Gives a UI object a circular or rectangular hit area centred on its transform, built from
 * buttonType and two parameters. The hit area stays registered with the shared gesture recognizer
 * while the component is enabled. A named audio clip plays when a tap lands on it. Registration
 * starts in Start through OnEnable and is undone in OnDisable, except after OnApplicationQuit.
 */
using UnityEngine;
using System;

public class HTOButton : MonoBehaviour {
	public enum HTOType {
		Circle,
		Rectangle,
	}
	
	public HTOType buttonType;
	
	[SerializeField]
	private float param0; /* Circle:radius || Rectangle:width */
	
	[SerializeField]
	private float param1; /* Circle:unknown || Rectangle:height */
	
	[SerializeField]
	private string audioClipName = "button";
	
	private AudioClip audioClip;
	
	public HitTestObject hto;
	protected bool isHTOInGR;
	protected bool isStarted;
	protected bool isQuitting;
	
    public void setParams(HTOType buttonType, float param0, float param1) {
        this.buttonType = buttonType;
        this.param0 = param0;
        this.param1 = param1;
		
		updateHTO();
    }
	
	public void setAudioClipName(string name) {
		if(audioClipName == name) {
			return;
		}
		audioClipName = name;
		updateAudioClip();
	}
	
	protected void Awake() {
		updateHTO();
		updateAudioClip();
	}
	
	/// <summary>
	/// OnEnable does nothing before Start, so Start calls it once to perform the first
	/// registration.
	/// </summary>
	protected virtual void Start() {
		isStarted = true;
		OnEnable();
	}
	
	protected virtual void OnEnable() {
		if(!isStarted) {
			return;
		}
		
		if(hto != null) {
			// The Contains check avoids a second entry when updateHTO has already added this
			// object.
			if(!DefaultUIGestureRecognizer.sharedInstance.hitTestObjects.Contains(hto)) {
				DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(hto);
			}
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITouchTapped;
			isHTOInGR = true;
		}
	}
	
	protected void OnApplicationQuit() {
		isQuitting = true;
	}
	
	protected virtual void OnDisable() {
		// Does nothing once OnApplicationQuit has run.
		if(isQuitting) {
			return;
		}
		
		DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(hto);
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITouchTapped;
		isHTOInGR = false;
	}
	
	public void updateHTO() {
		if(isHTOInGR) {
			DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(hto);
		}
		
		switch(buttonType) {
		case HTOType.Circle:
			hto = new HTO3DCircle(transform, Vector3.zero, param0);
			break;
		case HTOType.Rectangle:
			// The rect is centred on the transform: width 2 and height 1 span x from -1 to 1 and y
			// from -0.5 to 0.5.
			hto = new HTO3DRect(transform, new Rect(-param0 / 2, -param1 / 2, param0, param1));
			break;
		}
		
		if(hto != null) {
			hto.name = name;
		}
		// Registers right away, even before Start, but not while disabled: OnEnable registers it then.
		isHTOInGR = (hto != null) && enabled && gameObject.active;
		if(isHTOInGR) {
			DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(hto);
		}
	}
	
	private void updateAudioClip() {
		// A null or empty name means the button plays no sound.
		if(audioClipName == null || audioClipName == string.Empty) {
			audioClip = null;
		}
		else {
			audioClip = (AudioClip)LocalResources.sharedInstance.load(audioClipName);
		}
	}
	
	private void onUITouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos) {
		// Every registered button receives every tap, so each one compares the target with its own
		// hit object.
		if(targetHTO == hto && audioClip != null) {
    		Utility.playOneShot(audioClip);
		}
	}
	
	protected void OnDrawGizmosSelected() {
		switch(buttonType) {
		case HTOType.Circle:
			Gizmos.DrawWireSphere(transform.position, param0);
			break;
		case HTOType.Rectangle:
			Gizmos.DrawWireCube(transform.position, new Vector3(param0, param1, 0.01f));
			break;
		}
	}
}

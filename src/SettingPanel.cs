/*
 * Music and sound-effect toggle panel: while enabled, it listens for taps on its four buttons,
 * writes the choice to GlobalStatus and redraws the buttons. Hiding it unsubscribes the tap
 * handler and saves GlobalStatus.
 */
using UnityEngine;

public class SettingPanel : MonoBehaviour {
	public HTOButton musicOn,
			musicOff,
			sfxOn,
			sfxOff;
	
	/// <summary>
	/// Tap handling only starts after Start, so the first OnEnable before Start does not subscribe;
	/// Start then does it.
	/// </summary>
	protected bool isStarted = false;
	
	public void Start() {
		isStarted = true;
		OnEnable();
	}
	
	protected void OnEnable () {
		if (!isStarted)
			return;
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
		updateButtons();
	}
	
	protected void OnDisable () {
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;
		// Saving on disable keeps the toggles whenever the panel closes.
		GlobalStatus.Save();
	}
	
	protected void onHTOTapped (HitTestObject hto) {
		switch (hto.name) {
		case "music on":
			GlobalStatus.sharedInstance.setMusicEnabled(true);
			break;
		case "music off":
			GlobalStatus.sharedInstance.setMusicEnabled(false);
			break;
		case "sfx on":
			GlobalStatus.sharedInstance.setSFXEnabled(true);
			// Played after enabling so the confirmation sound can be heard.
			Utility.playOneShot("button");
			break;
		case "sfx off":
			GlobalStatus.sharedInstance.setSFXEnabled(false);
			break;
		default:
			// Unrelated taps return without redrawing the buttons.
			return;
		}
		updateButtons();
	}
	
	protected void updateButtons () {
		bool isMusicEnabled = Utility.isMusicEnabled;
		bool isSFXEnabled = Utility.isSFXEnabled;
		// The option matching the current state is white and cannot be tapped, and the other is
		// gray and tappable; with music on, "music on" is white and disabled.
		musicOn.enabled = !isMusicEnabled;
		musicOn.GetComponent<tk2dSprite>().color = isMusicEnabled ? Color.white : Color.gray;
		musicOff.enabled = isMusicEnabled;
		musicOff.GetComponent<tk2dSprite>().color = !isMusicEnabled ? Color.white : Color.gray;
		sfxOn.enabled = !isSFXEnabled;
		sfxOn.GetComponent<tk2dSprite>().color = isSFXEnabled ? Color.white : Color.gray;
		sfxOff.enabled = isSFXEnabled;
		sfxOff.GetComponent<tk2dSprite>().color = !isSFXEnabled ? Color.white : Color.gray;
	}
}

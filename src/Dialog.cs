/*
 * Shows a modal box with yes, no and optional extra buttons. It listens to the shared UI gesture
 * recognizer for taps and maps the tapped hit-test object to an index: 0 for no, 1 for yes, and 2
 * onward for the extra buttons. Showing scales the object up from 0.3. Hiding disables the buttons
 * and scales the object down, then after half the animation deactivates it and reports the index
 * through onDialogButtonTapped. When closeOnOtherButtonTapped is false, extra buttons report at
 * once instead.
 */
using UnityEngine;
using System.Collections;

public class Dialog : MonoBehaviour{
	public const float animationDuration = 0.5f;
	
	public delegate void OnDialogShow();
	public delegate void OnDialogButtonTapped(Dialog sender, int index);
	public OnDialogShow onDialogShow;
	public OnDialogButtonTapped onDialogButtonTapped;
	
	public bool disableOnStart = true;
	public bool closeOnOtherButtonTapped = true;
	
	public tk2dTextMesh title;
	public tk2dTextMesh message;
	public tk2dTextMesh[] otherMessages;
	
	public HTOButton yesButton;
	public HTOButton noButton;
	public HTOButton[] otherButtons;
	
	protected Vector3 yesBtnPos, yesBtnCenteredPos;
	private int selectedIndex = -1; /* (no)0, (yes)1, (others)index, Default:-1 */ 
	
	public static Dialog create() {
		return ((GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load("Dialog"))).GetComponent<Dialog>();
	}
	
	/// <summary>
	/// Caches the yes button's original position and a copy centred on x = 0; hideNoButton uses the
	/// centred one and showDialog restores the original.
	/// </summary>
	protected void Awake() {
		yesBtnPos = yesButton.transform.localPosition;
		yesBtnCenteredPos = yesBtnPos;
		yesBtnCenteredPos.x = 0.0f;
	}
	
	protected void Start () {
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITapped;
		
		if(disableOnStart) {
			setShowAnimated(false, false);
		}
	}
	
	protected void OnDestroy() {
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITapped;
	}
	
    public void setUIEnable(bool isEnable) {
        yesButton.enabled = isEnable;
        noButton.enabled = isEnable;
		foreach(HTOButton btn in otherButtons) {
			btn.enabled = isEnable;
		}
    }
	
	public void showDialog(string titleStr, string messageStr) {
		yesButton.transform.localPosition = yesBtnPos;
		
		if(titleStr != null) {
			title.text = titleStr;
		    title.Commit();
		}
		
		if(messageStr != null) {
			message.text = TextUtils.WordWrap(messageStr, 40);
		    message.Commit();
		}
		
		setShowAnimated(true, true);
	}
	
	public void hideNoButton() {
		noButton.gameObject.SetActiveRecursively(false);
		yesButton.transform.localPosition = yesBtnCenteredPos;
	}
	
	private void onUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos) {
		// While the dialog closes, the tapped button is kept for delayHide to report.
		if(selectedIndex >= 0 && !yesButton.enabled) {
			return;
		}
		selectedIndex = -1;
		if(targetHTO == yesButton.hto) {
			selectedIndex = 1;
		}
		else if(targetHTO == noButton.hto) {
			selectedIndex = 0;
		}
		else {
			// Extra button i maps to index i + 2, so the first extra button reports 2.
			for(int i=0;i<otherButtons.Length;i++) {
				if(targetHTO == otherButtons[i].hto) {
					selectedIndex = i + 2;
				}
			}
		}
		
		if(selectedIndex >= 0) {
			// Yes and no always close the dialog and report later from delayHide. An extra button
			// closes it only when closeOnOtherButtonTapped is set; otherwise it reports
			// immediately and the dialog stays open.
			if(closeOnOtherButtonTapped || selectedIndex <= 1) {
				setShowAnimated(false, true);
			}
			else if(onDialogButtonTapped != null) {
				onDialogButtonTapped(this, selectedIndex);
			}
		}
	}
	
	private void setShowAnimated(bool isShow, bool animated) {
		if(isShow) {
			yesButton.enabled = true;
			noButton.enabled = true;
			foreach(HTOButton btn in otherButtons) {
				btn.enabled = true;
			}
			gameObject.SetActiveRecursively(true);
			
			// onDialogShow fires only for animated shows, at the start of the scale-in.
			if(animated) {
				iTween.ScaleFrom(gameObject, Vector3.one * 0.3f, animationDuration);
				if(onDialogShow != null) {
					onDialogShow();
				}
			}
		}
		else {
			if(animated) {
				yesButton.enabled = false;
				noButton.enabled = false;
				foreach(HTOButton btn in otherButtons) {
					btn.enabled = false;
				}
				iTween.ScaleTo(gameObject, Vector3.one * 0.02f, animationDuration);
				StartCoroutine(delayHide());
			}
			else {
				gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	IEnumerator delayHide() {
		// Deactivates after half the scale-down time, then resets the scale and stops the tween so
		// the next show starts from full size.
		yield return new WaitForSeconds(animationDuration * 0.5f);
		gameObject.transform.localScale = Vector3.one;
		iTween.Stop(gameObject);
		gameObject.SetActiveRecursively(false);
		if(onDialogButtonTapped != null) {
			onDialogButtonTapped(this, selectedIndex);
		}
		
		// Cleared after reporting so that the guard in onUITapped accepts taps again.
		selectedIndex = -1;
	}
}

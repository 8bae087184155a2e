/*
 * Collects text for one MonoBehaviour at a time and reports to it through SendMessage with
 * onKeyboardValueDidChange and onKeyboardDidStop. In the editor or web player it reads
 * Input.inputString each frame, handling backspace and Enter. On iPhone it opens the native
 * keyboard, mirrors its text and stops when that keyboard closes. A negative lengthMax means no
 * length limit.
 */
using UnityEngine;
using System;

public class KeyboardController : MonoBehaviour {
	private static KeyboardController _sharedInstance;
	
    private MonoBehaviour controllerDelegate;
    private string _text;
    private iPhoneKeyboard iphoneKeyBoard;
	public int lengthMax = -1;
	
	public static KeyboardController sharedInstance {
		get {
			if(_sharedInstance == null) {
				_sharedInstance = StaticScript.addStaticScript<KeyboardController>();
			}
			return _sharedInstance;
		}
	}
    public string text { get { return _text; } }
	public bool isGettingInput {
		get {
			return controllerDelegate != null;
		}
	}

    public void startGettingInput(MonoBehaviour d, string text) {
        // A second start while a delegate is active only logs; it then replaces the delegate and
        // text without sending a stop message.
        if (controllerDelegate != null) {
            Debug.Log ("Keyboard contoller is already getting input");
        }
        _text = text;
        controllerDelegate = d;
        if (controllerDelegate != null && Application.platform == RuntimePlatform.IPhonePlayer) {
            iphoneKeyBoard = iPhoneKeyboard.Open(_text);
        }
    }
	
    public void stopGettingInput() {
        // The stop message goes out before the delegate is cleared, because delegateCallback sends
        // nothing without one.
        delegateCallback("onKeyboardDidStop");
        controllerDelegate = null; 
    }

	// Use this for initialization
	protected void Start () {
		
	}
	
	// Update is called once per frame
	protected void Update () {
		if (controllerDelegate != null) {
			if(Application.isEditor || Application.isWebPlayer) {
				if (Input.inputString.Length > 0) {
					foreach(char c in Input.inputString) {
		            	if (c == "\b"[0]) {
							// Backspace on empty text is ignored.
							if(_text.Length > 0) {
			                	_text = _text.Substring(0, _text.Length - 1);
							}
						}
			            else if(c == "\n"[0]) { /* Enter */
			            	// The text so far is reported before the stop; what follows Enter is dropped.
			            	delegateCallback("onKeyboardValueDidChange");
			            	stopGettingInput();
			            	break;
			            }
						else if(lengthMax < 0 || _text.Length < lengthMax) {
		            		_text += c;
						}
					}
					
		            // Sent once per frame for the whole batch of characters, even if none changed
		            // the text; after Enter the delegate is already cleared, so nothing is sent.
		            delegateCallback("onKeyboardValueDidChange");
				}
			}
		}

		if (controllerDelegate != null && Application.platform == RuntimePlatform.IPhonePlayer) {
            if (!iphoneKeyBoard.active) {
                stopGettingInput();
            }
            else if (!iphoneKeyBoard.text.Equals(_text)) {
				// The native text is cut to lengthMax before it is copied, so the delegate never
				// receives a longer string.
				if(lengthMax >= 0 && iphoneKeyBoard.text.Length > lengthMax) {
					iphoneKeyBoard.text = iphoneKeyBoard.text.Substring(0, lengthMax);
				}
                _text = iphoneKeyBoard.text;
                delegateCallback("onKeyboardValueDidChange");
            }
        }
	}

    private void delegateCallback(String message) {
        if (controllerDelegate != null) {
            controllerDelegate.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
        }
    }
}

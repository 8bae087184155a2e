/*
 * Base class for per-finger gesture recognition. recognize forwards events only while enabled;
 * onRecognize marks the finger dirty, calls the subclass's touchIsRecognized for fingers already
 * recognized, and stops that finger on end or cancel. isRecognized and isDirty are indexed by
 * fingerId up to touchCountMax, and disabling stops every finger.
 */
using UnityEngine;

public abstract class GestureRecognizer
{
	public string name;
	public static int touchCountMax = TouchEventDispacher.touchCountMax;
	
	public delegate void OnRecognizingStopped(GestureRecognizer sender, int fingerId);
	public delegate void OnRecognizingCancelled(GestureRecognizer sender, int fingerId);
	
	public OnRecognizingStopped onRecognizingStopped = null;
	public OnRecognizingCancelled onRecognizingCancelled = null;

	// parameters
	protected bool _isEnabled = true;

	// internal members
	protected bool[] isRecognized = new bool[touchCountMax];
	protected bool[] isDirty = new bool[touchCountMax];
	
	public GestureRecognizer ()
	{
		for(int i = 0; i < touchCountMax; i++)
		{
			isRecognized[i] = false;		
			isDirty[i] = false;
		}
	}
	
	public virtual bool isEnabled {
		get{
			return _isEnabled;
		}
		set{
			if(_isEnabled == value)
				return;
			
			_isEnabled = value;
			
			if(!value)
			{
				stopRecognizing();
			}
		}
	}
		
	public virtual bool recognize(TouchEvent touch)
	{
		if(!_isEnabled)
			return false;

		return onRecognize (touch);
	}
	
	/// <summary>
	/// Returns the state read before any stop, so an ending touch that was recognized still returns
	/// true even though its state is cleared below.
	/// </summary>
	public virtual bool onRecognize(TouchEvent touch)
	{
		isDirty[touch.fingerId] = true;
		
		bool isRecognized = this.isRecognized[touch.fingerId];
		
		if(isRecognized)
		{
			touchIsRecognized(touch);
		}
		
		if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
		{
			stopRecognizing(touch.fingerId);
		}
		
		return isRecognized;
	}

	protected virtual void stopRecognizing(int fingerId)
	{	
		// onRecognizingStopped fires only for recognized fingers, while cancelRecognizing fires
		// its callback regardless.
		if(isRecognized[fingerId] && onRecognizingStopped != null)
		{
			onRecognizingStopped(this, fingerId);
		}
		checkClearRecognition(fingerId);
	}

	public virtual void cancelRecognizing(int fingerId)
	{
		checkClearRecognition(fingerId);
		
		if(onRecognizingCancelled != null)
		{
			onRecognizingCancelled(this, fingerId);
		}
	}
	
	private void checkClearRecognition(int fingerId)
	{
		// The dirty flag limits clearing to fingers that have had an event since the last clear,
		// so stopping all fingers skips clearRecognition for idle ones.
		if(isDirty[fingerId])
		{
			isDirty[fingerId] = false;
			clearRecognition(fingerId);
		}
	}
	
	protected virtual void clearRecognition(int fingerId)
	{
		isRecognized[fingerId] = false;
	}
	
	public virtual void stopRecognizing()
	{
		for(int i = 0; i < touchCountMax; i++)
		{
			stopRecognizing(i);
		}
	}
		
	protected abstract void touchIsRecognized(TouchEvent touch);
}

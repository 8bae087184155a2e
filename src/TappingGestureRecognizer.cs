/*
 * Recognizes taps against a list of hit-test objects. On Began it picks the first object hit and
 * records the start point, then reports presses while the finger stays within threshold. It marks
 * a tap when the touch ends or is cancelled within threshold of the start, after which the base
 * class calls touchIsRecognized to fire the tap callbacks and clears the start point. targetHTO is
 * one field shared by all fingers, so a Began on any finger replaces it.
 */
using System.Collections.Generic;

using UnityEngine;

public class TappingGestureRecognizer : GestureRecognizer
{
	public delegate void OnTouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos);
	public delegate void OnTouchPressing(HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos);
	public delegate void OnHTOTapped(HitTestObject targetHTO);
	
	public OnTouchPressing onTouchPressing = null;
	public OnTouchTapped onTouchTapped = null;
	public OnHTOTapped onHTOTapped = null;
	
	/**
	 * suggested threshold
	 * 
	 * iPhone : 40
	 */
	public const int suggestedThreshold = 40;
	
	// parameters
	private float threshold;
	
	private List<Vector2?> startPositions = new List<Vector2?>(touchCountMax);
	private HitTestObject targetHTO = null;
	
	private List<HitTestObject> _hitTestObjects = new List<HitTestObject>();

	public TappingGestureRecognizer (int threshold)
	{
		this.threshold = threshold;
		for(int i = 0; i < touchCountMax; i++)
		{
			startPositions.Add(null);
		}
	}
	
	public List<HitTestObject> hitTestObjects 
	{
		get{
			return _hitTestObjects;
		}
	}
	
	public void addHitTestObject(HitTestObject hitTestObject)
	{
		if(!hitTestObjects.Contains(hitTestObject))
		{
			// New objects go to the front, so hitTest checks the most recently added first and
			// returns the first hit; duplicates are ignored.
			hitTestObjects.Insert(0, hitTestObject);
		}
	}
	
	public void removeHitTestObject(HitTestObject hitTestObject)
	{
		hitTestObjects.Remove(hitTestObject);
	}
	
	public override bool onRecognize (TouchEvent touch)
	{
		int fingerId = touch.fingerId;
		
		if(touch.phase == TouchPhase.Began)
		{
			targetHTO = hitTest(touch.position);
			
			if(targetHTO != null)
			{
				startPositions[fingerId] = touch.position;
				
				if(onTouchPressing != null)
				{
					onTouchPressing(targetHTO, touch, (Vector2)startPositions[touch.fingerId]);
				}
			}
			else
			{
				startPositions[fingerId] = null;
			}
			
			// Began never recognizes a tap; it only selects a target. A miss clears the start
			// point, so the finger's later phases are ignored.
			return false;
		}
		
		if(startPositions[fingerId] == null)
			return false;
		
		if(touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
		{
			if(Vector2.Distance(touch.position, (Vector2)startPositions[fingerId]) <= threshold)
			{
				if(targetHTO != null && onTouchPressing != null)
				{
					onTouchPressing(targetHTO, touch, (Vector2)startPositions[touch.fingerId]);
				}
			}
		}
		else if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
		{
			// Example with threshold 40: start (100,100) and end (120,110) are about 22.4 apart,
			// so this counts as a tap. Moving beyond 40 mid-touch does not prevent the tap if the
			// end point is back within 40.
			if(Vector2.Distance(touch.position, (Vector2)startPositions[fingerId]) <= threshold)
			{
				if(targetHTO != null)
				{
					isRecognized[touch.fingerId] = true;
				}
			}
		}

		return base.onRecognize(touch);
	}
	
	public HitTestObject hitTest(Vector2 position)
	{
		foreach(HitTestObject hto in hitTestObjects)
		{
			if(hto.hitTest(position))
			{
				return hto;
			}
		}
		
		return null;
	}
	
	protected override void touchIsRecognized (TouchEvent touch)
	{
		if(onTouchTapped != null)
		{
			onTouchTapped(this, targetHTO, touch, (Vector2)startPositions[touch.fingerId]);
		}
		
		if(onHTOTapped != null)
		{
			onHTOTapped(targetHTO);
		}
	}
	
	protected override void clearRecognition (int fingerId)
	{
		startPositions[fingerId] = null;
		
		base.clearRecognition (fingerId);
	}
}

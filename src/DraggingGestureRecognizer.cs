/*
 * Recognizes a drag per finger once the touch moves more than threshold from its accepted start
 * point, then reports each later movement as a vector from the last recorded position and time. A
 * start point is accepted on Began only when checkFromTouchBegin is set, or otherwise on any phase
 * but Ended and Canceled, and only inside startRecognitionHTO when one is given. The base
 * onRecognize then calls touchIsRecognized for recognized fingers and clears the start point on
 * end or cancel.
 */
using System.Collections.Generic;

using UnityEngine;

public class DraggingGestureRecognizer : GestureRecognizer
{
	public OnTouchDragged onTouchDragged = null;
	
	// parameters
	private float threshold;
	public bool checkFromTouchBegin = false;
	public HitTestObject startRecognitionHTO;
	
	private List<Vector2?> startPositions = new List<Vector2?>(touchCountMax);
	
	// internal
	private List<TouchMovementVector> vectors = new List<TouchMovementVector>(touchCountMax);
	
	public DraggingGestureRecognizer (int threshold)
	{
		this.threshold = threshold;

		for(int i = 0; i < touchCountMax; i++)
		{
			startPositions.Add(null);
			vectors.Add(new TouchMovementVector());
		}
	}
	
	public override bool onRecognize (TouchEvent touch)
	{
		int fingerId = touch.fingerId;

		if(!isRecognized[fingerId])
		{
			if(startPositions[fingerId] == null)
			{
				bool check = false;
				
				if(checkFromTouchBegin)
				{
					if(touch.phase == TouchPhase.Began)
					{
						check = true;
					}
				}
				else
				{
					if(touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
					{
						check = true;
					}
				}
				
				if(check)
				{
					if(checkStartCondition(touch))
					{
						startPositions[fingerId] = touch.position;		
					}
				}
			}
			else
			{
				// Example with threshold 40: start (100,100) and touch at (130,130) are about 42.4
				// apart, so the finger becomes recognized on this event and the base call below
				// already reports it.
				if(Vector2.Distance(touch.position, (Vector2)startPositions[fingerId]) > threshold)
				{
					isRecognized[touch.fingerId] = true;
				}
			}
		}
		
		bool recognized = base.onRecognize(touch);

		TouchMovementVector vector = vectors[fingerId];

		// This runs after the base call, so touchIsRecognized has already reported movement from
		// the previous fromPos before fromPos is moved to this position and time. Once end or
		// cancel has cleared the start point, this step is skipped.
		if(startPositions[fingerId] != null && vector.fromPos != touch.position)
		{
			vector.fromPos = touch.position;
			vector.fromTime = Time.time;
		}
		
		return recognized;
	}
	
	protected bool checkStartCondition(TouchEvent touch)
	{
		return startRecognitionHTO == null || startRecognitionHTO.hitTest(touch.position);
	}
	
	protected override void touchIsRecognized (TouchEvent touch)
	{
		TouchMovementVector vector = vectors[touch.fingerId];
		
		if(touch.position != vector.fromPos)
		{
			vector.touch = touch;
			vector.toTime = Time.time;
			
			if(vector.duration <= 0)
			{
				throw new System.Exception("Invalid dragging duration");
			}
			
			callOnTouchDragged(vector);
		}
	}
	
	protected virtual void callOnTouchDragged (TouchMovementVector vector)
	{	
	 	if(onTouchDragged != null)
		{
			onTouchDragged(this, vector);
		}	
	}
	
	protected override void clearRecognition (int fingerId)
	{
		startPositions[fingerId] = null;
		
		base.clearRecognition (fingerId);
	}

	public delegate void OnTouchDragged(GestureRecognizer sender, TouchMovementVector vector);
}

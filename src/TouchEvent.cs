/*
 * A plain holder for one touch: its finger id, screen position and phase.
 */
using UnityEngine;

public class TouchEvent
{
	public int fingerId;
	public Vector2 position;
	public TouchPhase phase;
	
	public TouchEvent(int fingerId, Vector2 position, TouchPhase phase)
	{
		this.fingerId = fingerId;
		this.position = position;
		this.phase = phase;
	}
}

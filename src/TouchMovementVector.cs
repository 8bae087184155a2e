using UnityEngine;

/// <summary>
/// One step of a drag in screen pixels: from fromPos at fromTime to the touch's position at toTime.
/// </summary>
public class TouchMovementVector
{
	public TouchEvent touch;
	public Vector2 fromPos;
	public float fromTime;
	public float toTime;
	
	public Vector2 toPos
	{
		get{
			return touch.position;
		}
	}
	
	public float duration
	{
		get{
			return toTime - fromTime;
		}
	}
}

using UnityEngine;

/// <summary>
/// A drag step in world units, per second for velocity.
/// </summary>
public class TouchMovementVector3D
{
	public Vector3 movement;
	public Vector3 velocity;
	
	public TouchMovementVector3D(TouchMovementVector vector)
	{
		movement = Utility.ScreenToWorldPoint(vector.toPos) - Utility.ScreenToWorldPoint(vector.fromPos);
		velocity = movement / vector.duration;
	}
}

/*
 * Extends the drag recognizer to also raise a 3D drag callback, built from each 2D movement vector
 * after the base 2D callback has run.
 */
using UnityEngine;

public class DraggingGR3D : DraggingGestureRecognizer 
{
	public OnTouchDragged3D onTouchDragged3D = null;
	
	public DraggingGR3D () : base(40)
	{
	}
	
	protected override void callOnTouchDragged (TouchMovementVector vector)
	{
		base.callOnTouchDragged (vector);
		
		TouchMovementVector3D vector3D = new TouchMovementVector3D(vector);
		if(onTouchDragged3D != null)
		{
			onTouchDragged3D(this, vector3D);
		}
	}
	
	public delegate void OnTouchDragged3D(GestureRecognizer sender, TouchMovementVector3D vector);
}

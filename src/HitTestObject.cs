using UnityEngine;

/*
  以2D克做3D的hit test object 架空親玉
*/

public abstract class HitTestObject {
	/// <summary>
	/// Label only; HTOButton fills it with its GameObject name.
	/// </summary>
	public string name = string.Empty;
	/// <summary>
	/// Point is in screen space; each subclass decides how to map it.
	/// </summary>
	public abstract bool hitTest(Vector2 point);
}

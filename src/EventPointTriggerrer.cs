using UnityEngine;

//EventPointTriggerrer control the data stream to trigger different arrow eventPoint
public interface EventPointTriggerrer{
	/// <summary>
	/// Returns the hit-test object the trigger check runs against.
	/// </summary>
	HitTestObject3D getHTO();
	void onTriggerCheckStart();
	void didTriggerPoint(EventPoint eventPoint);
	void onTriggerCheckStop();
}

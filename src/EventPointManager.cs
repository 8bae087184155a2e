using UnityEngine;
using System.Collections.Generic;

public class EventPointManager {
	protected List<EventPoint> eventPoints = new List<EventPoint>();
	
	/*
	 * by default, the manager store the event point instances from
	 * higher priority to lower priority.
	 */
	private EventPoint.EventPointComparer comparer = new EventPoint.EventPointComparer(false);
	
	/*
	 * Add a event point object to the manager, a point would only be
	 * triggered if it's added to the manager, although it might not
	 * be resolved.
	 */
	public void addEventPoint(EventPoint eventPoint) {
		// On a tie BinarySearch may return any equal element's index, so the order among equal
		// priorities is not fixed.
		int index = eventPoints.BinarySearch(eventPoint, comparer);
		if (index >= 0) {
			eventPoints.Insert(index, eventPoint);
		} else {
			eventPoints.Insert(~index, eventPoint);
		}
	}
	
	/*
	 * Remove a event piont from the manager, once the event point is removed
	 * from the manager, it will no longer be triggered.
	 */
	public void removeEventPoint(EventPoint eventPoint) {
		eventPoints.Remove(eventPoint);
	}
	
	/*
	 * Every time we trigger the event, all events are checked with
	 * the hit test method of each event point.
	 * 
	 * If an event is hit by the trigger, it will be resolved in the
	 * resolvement process.
	 * 
	 * @param triggerrer the object that triggers the points
	 * @param hitTestObject
	 */
	public void trigger(EventPointTriggerrer triggerrer, HitTestObject3D hitTestObject) {
		triggerrer.onTriggerCheckStart();
		// A copy is iterated so that points added or removed during resolution do not break the
		// loops.
		List<EventPoint> prioritizedEventPoints = new List<EventPoint>(eventPoints);
		
		// Every hit is marked before any is resolved, so onResolved can see all points hit by this
		// tap.
		foreach(EventPoint eventPoint in prioritizedEventPoints) {
			if(hitTestObject.hitTest(eventPoint.transform.position)) {
				eventPoint.trigger(triggerrer);
			}
		}
		
		foreach(EventPoint eventPoint in prioritizedEventPoints) {
			eventPoint.resolve(prioritizedEventPoints);
		}
		triggerrer.onTriggerCheckStop();
	}
}

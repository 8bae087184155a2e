using UnityEngine;
using System.Collections.Generic;

/*
 * Event point, multiple event points can be resovled in one
 * round of trigger process, so we need prioritized resolvement
 * interface.
 */
public abstract class EventPoint {
	/*
	 * The priority sequence is from high to low, which means points with 
	 * higher priority will be resolved first.
	 */
	public class EventPointComparer : IComparer<EventPoint> {
		/// <summary>
		/// Priorities closer than this are treated as equal.
		/// </summary>
		public const float EventPointComparerThreshold = 0.0001f;
		private bool isAccending;
		
		public EventPointComparer(bool isAccending) {
			this.isAccending = isAccending;
		}
		
		public int Compare(EventPoint ep0, EventPoint ep1) {
			float diff = ep0.priority - ep1.priority;
			if (Mathf.Abs(diff) < EventPointComparerThreshold) {
				return 0;
			}
			if (isAccending) {
				return (diff > 0) ? 1 : -1;
			} else {
				// Descending order puts the higher priority first.
				return (diff < 0) ? 1 : -1;
			}
		}
	}
	

	public string name;
	
	protected object _owner;
	protected Transform _transform;
	protected float	_priority = 0;
	
	private bool	isTriggerred = false;
	protected EventPointTriggerrer _triggerrer;
	
	public EventPoint(object owner, Transform transform, float priority) {
		_owner = owner;
		_transform = transform;
		_priority = priority;
	}
	
	public object owner {
		get {
			return _owner;
		}
	}
	
	public Transform transform {
		get {
			return _transform;
		}
		
		set {
			_transform = value;
		}
	}
	
	public float priority {
		get {
			return _priority;
		}
	}
	
	public EventPointTriggerrer triggerrer {
		get {
			return _triggerrer;
		}
	}
	
	/// <summary>
	/// Only marks the point; the work happens later in resolve so all hits from one tap are known
	/// first.
	/// </summary>
	public virtual void	trigger(EventPointTriggerrer triggerrer) {
		if (triggerrer == null) {
			throw new System.Exception("triggerrer cannot be null");
		}
		this._triggerrer = triggerrer;
		isTriggerred = true;
	}
	
	public virtual void cancelTrigger() {
		_triggerrer = null;
		isTriggerred = false;
	}
	
	/// <summary>
	/// After onResolved the triggerrer is told and the point is cleared, so it runs once per
	/// trigger.
	/// </summary>
	public virtual void resolve(List<EventPoint> prioritizedEventPoints) {
		if (isTriggerred) {
			onResolved(prioritizedEventPoints);
			triggerrer.didTriggerPoint(this);
			cancelTrigger();
		}
	}
	
	public virtual void onResolved(List<EventPoint> prioritizedEventPoints) {
		//nothing is done in the base method;
	}
}

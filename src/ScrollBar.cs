/*
 * Scrolls a content Transform inside a frame rectangle, driven by a drag recognizer or by direct
 * calls. During a drag, scroll moves the content at once. On release, endScrolling hands a
 * velocity to updateSlide, which lets it fade out over half a second. Near a snap point,
 * checkSnapping switches to a snap state that either glides onto the point or eases back to it.
 * setTargetScrollPosAnimated starts an eased move to a chosen point. Update runs the handler for
 * the current scrollState each frame, and the delegate fields report start, movement, snapping and
 * stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollBar : MonoBehaviour {

	public DidScrollBarMove didScrollBarMove;
	public DidScrollBarStopMoving didScrollBarStopMoving;
	public OnScrollStart onScrollStart;
	public OnScrollBarSnappingTo onScrollBarSnappingTo;
	
	public string addGestureRecognizerName = string.Empty;
	
	[SerializeField]
	private Transform _content;
	
	private bool hasInited;
	
	public delegate void DidScrollBarMove(ScrollBar sender);
	public delegate void DidScrollBarStopMoving(ScrollBar sender);
	public delegate void OnScrollBarSnappingTo(ScrollBar sender, int index);
	public delegate void OnScrollStart();
	
	
	/// <summary>
	/// Slide covers both the drag and the coasting after release. Animate eases toward
	/// targetScrollBarPos, and Snap moves onto snappingPoint.
	/// </summary>
	public const int ScrollState_None = 0;
	public const int ScrollState_Animate = 1;
	public const int ScrollState_Slide = 2;
	public const int ScrollState_Snap = 3;
	
	[SerializeField]
	private Rect _frame;
	public Rect frame { get { return _frame; } }
	
	[SerializeField]
	private Vector2 _contentSize;
	public Vector2 contentSize { 
		get { return _contentSize; } 
		// Rebuilds the bounds and, when paging, the snap points. The stored size may be raised to
		// the frame size along the way.
		set { 
			if(_contentSize == value) { return; } 
			_contentSize = value; 
			updateContentPositionBound();
			if(isPaging) {
				updatePagingSnapPoints();
			}
		}
	}
	
	public Transform content { get { return _content; } }
	
	
	[SerializeField]
	private float sensitivity = 1;
	
	/// <summary>
	/// Allowed range of content.localPosition: from the frame origin minus the overflow up to the
	/// frame origin itself.
	/// </summary>
	private Rect contentPositionBound;


	protected int scrollState = ScrollState_None;
	private Vector3 smoothSpeed;
	private Vector3 targetScrollBarPos;
	private float previousSpeed;
	private bool reachMinSpeed;
	
	/// <summary>
	/// Used both as the SmoothDamp time and as the length of the coast after release.
	/// </summary>
	private const float smoothTime = 0.5f;
	public const float animationSpeedMin = 0.4f;
	
	private bool isScrolling;
	private float endScrolTime;
	private Vector3 scrolInitSpeed;
	
	
	/// <summary>
	/// When paging, both thresholds are overwritten with the larger frame side.
	/// </summary>
	public float snapDistantThreshold;
	public float snapSpeedThreshold;
	
	public bool isPaging = false;
	
	public List<Vector3> snapPoints = new List<Vector3>();
	
	private bool isSnapDamping;
	private Vector3 snappingPoint;
	
	/// <summary>
	/// Places the content at the frame origin, which is the upper corner of contentPositionBound.
	/// hasInited stops Awake from running this again with the serialized values.
	/// </summary>
	public void init(Rect frame, Vector2 contentSize, float sensitivity)
	{
		hasInited = true;
		
		_frame = frame;
		_contentSize = contentSize;
		this.sensitivity = sensitivity;
		
		updateContentPositionBound();
		
		if(content == null) {
			_content = new GameObject("content").transform;
			_content.parent = transform;
		}
		
		content.localPosition = new Vector3(frame.x, frame.y, 0);
		targetScrollBarPos = content.localPosition;
		
		if(isPaging) {
			updatePagingSnapPoints();
		}
	}
	
	private void updateContentPositionBound()
	{
		// Content smaller than the frame is treated as frame-sized, so the overflow is never
		// negative. Example: a 320x480 frame at (0,0) with 960x480 content gives an overflow of
		// (640,0), so x is bounded to -640..0 and y is fixed at 0.
		_contentSize.x = Mathf.Max(contentSize.x, _frame.width);
		_contentSize.y = Mathf.Max(contentSize.y, _frame.height);
		
		Vector2 diff = new Vector2(
			_contentSize.x - _frame.width, 
			_contentSize.y - _frame.height
		);
		
		contentPositionBound = new Rect(
			_frame.x - diff.x, 
			_frame.y - diff.y, 
			diff.x, 
			diff.y
		);		
	}
	
	/// <summary>
	/// Adds one point per whole page, as a frame-relative content offset; Floor drops any partial
	/// page. Example: 960x480 content in a 320x480 frame gives (0,0), (-320,0) and (-640,0).
	/// </summary>
	private void updatePagingSnapPoints()
	{
		snapPoints = new List<Vector3>();
		
		int pageCountX = (int) Mathf.Floor(contentSize.x / frame.width);
		int pageCountY = (int) Mathf.Floor(contentSize.y / frame.height);
		
		for(int i = 0; i < pageCountX; ++i) {
			for(int j = 0; j < pageCountY; ++j) {
				snapPoints.Add(new Vector3(-i * frame.width, -j * frame.height, 0));
			}
		}
		
		float threshold = Mathf.Max(frame.width, frame.height);
		
		snapDistantThreshold = threshold;
		snapSpeedThreshold = threshold;
	}
	
	public Vector3 boundScrollBarPos(Vector3 pos)
	{
		pos.x = Mathf.Clamp(pos.x, contentPositionBound.xMin, contentPositionBound.xMax);
		pos.y = Mathf.Clamp(pos.y, contentPositionBound.yMin, contentPositionBound.yMax);
		return pos;
	}
	

	public int getScrollState()
	{
		return scrollState;
	}
	
	void updateScrollBarPos()
	{
		// Compares the world position, so didScrollBarMove fires only on frames where the state
		// handler actually moved the content.
		Vector3 prevPos = content.position;
		switch(scrollState) {

		case ScrollState_Animate:
			updateAnimation();
			break;
			
		case ScrollState_Slide:
			updateSlide();
			break;
			
		case ScrollState_Snap:
			updateSnap();
			break;

		}
		
		if(didScrollBarMove != null && content.position != prevPos) {
			didScrollBarMove(this);
		}
	}
	
	void stopMoving()
	{
		scrollState = ScrollState_None;
		if(didScrollBarStopMoving != null) {
			didScrollBarStopMoving(this);
		}
	}
	
	/// <summary>
	/// Targets and snap points are frame-relative. Adding the frame offset turns them into content
	/// localPosition, and subtracting it turns them back.
	/// </summary>
	public Vector3 toLocalPos(Vector3 pos)
	{
		return pos - new Vector3(_frame.x, _frame.y, 0);
	}
	
	public Vector3 toTransfromPos(Vector3 pos)
	{
		return pos + new Vector3(_frame.x, _frame.y, 0);
	}
	
	public Vector3 localContentPos()
	{
		return content.localPosition - new Vector3(_frame.x, _frame.y, 0);
	}
	
	/// <summary>
	/// pos is frame-relative and is clamped into the bounds. Without animation, or when the content
	/// is already at the target, it jumps there. Only the animated case calls stopMoving and its
	/// callback.
	/// </summary>
	public void setTargetScrollPosAnimated(Vector3 pos, bool animated)
	{
		scrollState = ScrollState_Animate;
		
		pos = toTransfromPos(pos);
		pos.z = 0;
		targetScrollBarPos = boundScrollBarPos(pos);
		
		smoothSpeed = Vector3.zero;

		
		
		bool shouldAnimate = animated && targetScrollBarPos != _content.localPosition;
		if(shouldAnimate) {
			// smoothSpeed was just zeroed, so previousSpeed starts at 0 and reachMinSpeed cannot
			// become true on the first frame.
			previousSpeed = smoothSpeed.magnitude;
			reachMinSpeed = false;
		}
		else {
			if(animated) {
				stopMoving();
			}
			else {
				scrollState = ScrollState_None;
			}
			_content.localPosition = targetScrollBarPos;
		}
	}
	
	void updateAnimation()
	{
		Vector3 nowPos = _content.localPosition;
		

		// Stops once the remaining distance is less than one frame's travel at the minimum speed.
		if(Vector3.Distance(nowPos, targetScrollBarPos) < animationSpeedMin * Time.deltaTime) {
			_content.localPosition = targetScrollBarPos;
			smoothSpeed = Vector3.zero;
			
			stopMoving();
		}
		else {
			// Once the damped speed is both falling and below animationSpeedMin, the content
			// covers the rest of the way at a constant animationSpeedMin along the last direction,
			// instead of tapering off.
			if(!reachMinSpeed) {
				nowPos.x = Mathf.SmoothDamp(nowPos.x, targetScrollBarPos.x, ref smoothSpeed.x, smoothTime);
				nowPos.y = Mathf.SmoothDamp(nowPos.y, targetScrollBarPos.y, ref smoothSpeed.y, smoothTime);				

				float speed = smoothSpeed.magnitude;
				reachMinSpeed = speed < previousSpeed && smoothSpeed.magnitude < animationSpeedMin;
				
				previousSpeed = speed;
			}
			
			if(reachMinSpeed) {
				nowPos = _content.localPosition + smoothSpeed.normalized * animationSpeedMin * Time.deltaTime;
			}
			
			_content.localPosition = nowPos;
		}
	}
	
	/// <summary>
	/// Does nothing while this component is disabled. The first call of a drag fires onScrollStart.
	/// </summary>
	public void scroll(Vector3 movement)
	{
		if(!enabled) { return; }
		
		scrollState = ScrollState_Slide;
		
		if(!isScrolling) {
			isScrolling = true;
			
			if(onScrollStart != null) {
				onScrollStart();
			}
		}
		
		_content.localPosition = boundScrollBarPos(_content.localPosition + movement * sensitivity);
	}
	
	/// <summary>
	/// Acts only during a drag. Records the release velocity and time that updateSlide decays from.
	/// </summary>
	public void endScrolling(Vector3 speed)
	{
		if(!enabled) { return; }
		
		if(scrollState != ScrollState_Slide) { return; }
		
		isScrolling = false;
		smoothSpeed = scrolInitSpeed = speed;
		endScrolTime = Time.time;
	}
	
	/// <summary>
	/// Speed falls linearly to zero over smoothTime. For example, 0.25 s after a 600 units/s
	/// release, t is 0.5, giving 300. Speed is then recomputed from the clamped step, so hitting a
	/// bound zeroes that axis. The next frame's Lerp overwrites it, so the recomputed value only
	/// feeds the snap check and the stop check.
	/// </summary>
	void updateSlide()
	{
		if(isScrolling) {
			return;
		}
		
		float t = (Time.time - endScrolTime) / smoothTime;
		if(t < 1) {
			smoothSpeed.x = Mathf.Lerp(scrolInitSpeed.x, 0, t);
			smoothSpeed.y = Mathf.Lerp(scrolInitSpeed.y, 0, t);
			
			Vector3 prevPos = _content.localPosition;		
			_content.localPosition += smoothSpeed * Time.deltaTime;
			_content.localPosition = boundScrollBarPos(_content.localPosition);
			
			smoothSpeed = (_content.localPosition - prevPos) / Time.deltaTime;
			
			if(!checkSnapping()) {
				if(smoothSpeed.magnitude == 0) {
					stopMoving();
				}
			}
		}
		else {
			stopMoving();
		}
	}

	/// <summary>
	/// Snaps only when speed is at most snapSpeedThreshold and the nearest point is within
	/// snapDistantThreshold. If speed is above half the threshold and the content is moving away
	/// from the point on either axis, it eases back through the animation path. Otherwise it heads
	/// straight for the point at a constant speed, twice the threshold when slow.
	/// </summary>
	bool checkSnapping()
	{
		if(snapPoints == null || snapPoints.Count == 0) { return false; }
	
		
		if(smoothSpeed.magnitude > snapSpeedThreshold) {
			return false;
		}
		
		Vector3 snapPt = findNearestSnapPoint(content.localPosition);
		snappingPoint = toTransfromPos(snapPt);
		
		Vector3 dist = snappingPoint - content.localPosition;
		
		if(dist.magnitude > snapDistantThreshold) {
			return false;
		}
		
		bool isSnappingFast = (smoothSpeed.magnitude > snapSpeedThreshold / 2);
		isSnapDamping = (
			isSnappingFast &&
			(
				(dist.x * smoothSpeed.x < 0) || 
				(dist.y * smoothSpeed.y < 0)
			)
		);
		
		if(isSnapDamping) { // near and overshoot
			setTargetScrollPosAnimated(snapPt, true);
		}
		else {
			if(!isSnappingFast) {
				smoothSpeed = dist.normalized * snapSpeedThreshold * 2;
			}
			else {
				smoothSpeed = dist.normalized * snapSpeedThreshold;
			}	
		}
		
		scrollState = ScrollState_Snap;
		
		if(onScrollBarSnappingTo != null) {
			onScrollBarSnappingTo(this, snapPoints.IndexOf(snapPt));
		}
		
		return true;
	}
	
	/// <summary>
	/// Measures distance in content-local space but returns the frame-relative point. Ties keep the
	/// earlier point, and an empty list yields Vector3.zero.
	/// </summary>
	public Vector3 findNearestSnapPoint(Vector3 tarPoint)
	{
		Vector3 finalPt = Vector3.zero;
		float minDist = -1;
		
		foreach(Vector3 snapPt in snapPoints) {
			float dist = Vector3.Distance(toTransfromPos(snapPt), tarPoint);
			if(minDist < 0 || dist < minDist) {
				finalPt = snapPt;
				minDist = dist; 
			}
		}
		
		return finalPt;
	}
	
	/// <summary>
	/// Returns -1 when the nearest point is beyond snapDistantThreshold, and also when the list is
	/// empty.
	/// </summary>
	public int findNearestSnapPointIndex()
	{
		Vector3 snapPos = findNearestSnapPoint(content.localPosition);
		if(Vector3.Distance(toTransfromPos(snapPos), content.localPosition) > snapDistantThreshold) {
			return -1;
		}
		else{
			return snapPoints.IndexOf(snapPos);
		}
	}
	
	void updateSnap()
	{
		if(isSnapDamping) {
			updateAnimation();
		}
		else {
			// Lands exactly on the point once it is within one frame's step at snapSpeedThreshold.
			if((snappingPoint - content.localPosition).magnitude < snapSpeedThreshold * Time.deltaTime) {
				content.localPosition = snappingPoint;
				smoothSpeed = Vector3.zero;
				
				stopMoving();
			}
			else {
				content.localPosition += smoothSpeed * Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Offsets the frame by this transform's world position only; rotation and scale are not
	/// applied.
	/// </summary>
	public Rect getGlobalFrame()
	{
		return new Rect(
			transform.position.x + _frame.x,
			transform.position.y + _frame.y,
			_frame.width,
			_frame.height
		);
	}
	
	private Vector3 lastVelocity;
	/// <summary>
	/// The recognizer hit-tests against the frame. Drag deltas go to scroll, and the last velocity
	/// goes to endScrolling on release.
	/// </summary>
	public void addGestureRecognizer(string name)
	{
		gr = new DraggingGR3D();
		gr.startRecognitionHTO = new HTO3DRect(transform, frame);
		gr.checkFromTouchBegin = true;
		
		gr.onTouchDragged3D += onTouchDragged3D;
		gr.onRecognizingStopped += onTouchDraggingStopped;
		
		TouchEventDispacher.sharedInstance.addGestureRecognizer(name, gr);
	}
	
	void onTouchDragged3D(GestureRecognizer sender, TouchMovementVector3D vector)
	{
		if(!gameObject.active) {
			return;
		}
		
		scroll(vector.movement);
		lastVelocity = vector.velocity;
		
		if(didScrollBarMove != null) {
			if(vector.movement.magnitude > 0) {
				didScrollBarMove(this);
			}
		}
	}
	
	void onTouchDraggingStopped(GestureRecognizer sender, int fingerId)
	{
		if(!gameObject.active) {
			return;
		}
		
		if(lastVelocity.magnitude == 0) {
			return;
		}
		
		endScrolling(lastVelocity);
		lastVelocity = Vector3.zero;
	}
 	
 	private DraggingGR3D gr;
	protected void OnDrawGizmosSelected()
	{
		Rect frame = getGlobalFrame();
		Vector3 pos = new Vector3(
			frame.x + frame.width / 2,
			frame.y + frame.height / 2,
			transform.position.z
		);
		
		Gizmos.DrawWireCube(pos, new Vector3(frame.width, frame.height, 0.01f));
	}
	
	public void setInputEnabled(bool isEnabled)
	{
		gr.isEnabled = isEnabled;
	}

	/// <summary>
	/// Components set up in the editor are initialised here from their serialized frame and size.
	/// </summary>
	protected void Awake()
	{
		if(!hasInited) {
			init(_frame, _contentSize, sensitivity);
		}
		if(addGestureRecognizerName != string.Empty) {
			addGestureRecognizer(addGestureRecognizerName);
		}
	}

	protected void Update()
	{
		updateScrollBarPos();
	}	
}

using System;

using UnityEngine;
using System.Collections.Generic;

//ScrollBar2 is a scroll bar. It is scaleable via the content transform
public class ScrollBar2 : MonoBehaviour {

	#region animitaion
	
	//callback delegate for events of the ScrollBar2
	public delegate void DidScrollBarMove(ScrollBar2 sender);
	public DidScrollBarMove didScrollBarMove;

	public delegate void DidScrollBarStopMoving(ScrollBar2 sender);
	public DidScrollBarStopMoving didScrollBarStopMoving;
	
	const int ScrollState_None = 0;
	const int ScrollState_Animate = 1;
	const int ScrollState_Slide = 2;
	const int ScrollState_Snap = 3;
	
	const float smoothTime = 0.5f;

	
	/// <summary>
	/// Speed in units per second. It also sets the final snap distance: at 60 fps that is about
	/// 0.0067 units.
	/// </summary>
	public const float animationSpeedMin = 0.4f;// this is used to terminate the animation
	
	private int scrollState = ScrollState_None;
	private Vector3 smoothSpeed;
	private Vector3 targetScrollBarPos;
	private float previousSpeed;
	private bool reachMinSpeed;

	private bool isScrolling = false;
	private float endScrolTime;
	private Vector3 scrolInitSpeed;
	
	public float snapDistantThreshold = 0;
	public float snapSpeedThreshold = 0;
	
	public bool isPaging = false;
	
	[SerializeField]
	private float sensitivity = 1;//control the touch sensitivity
	
	public List<Vector3> snapPoints = new List<Vector3>();
		
	public delegate void OnScrollBarSnappingTo(ScrollBar2 sender,int index);
	public OnScrollBarSnappingTo onScrollBarSnappingTo;

	#endregion
	
	#region instance variables
	private bool hasInited = false;
	
	[SerializeField]
	private Rect _frame;
	/// <summary>
	/// frame.x and frame.y also set the content's resting position and the upper scroll bound.
	/// </summary>
	public Rect frame{
		get{ 
			return _frame;
		}
	}
	
	//the content size. Should be bigger than both frame.width and frame.height, but how is it is not,
	//the content size is automatically reset
	[SerializeField]
	private Vector2 _contentSize;
	public Vector2 contentSize{
		get{ 
			return _contentSize;
		}
		// Setting an equal size skips recomputing the bounds. The stored size may still be
		// enlarged to the frame size.
		set{
			if(_contentSize == value){
				return;
			}
			_contentSize = value;
			updateContentPositionBound();
		}
	}
	
	//the content point to the anchor of the content that needs to be scrolled
	[SerializeField]
	private Transform _content;
	public Transform content{
		get{ return _content; }
	}
	
	public Rect getGlobalFrame(){
		// The returned Rect holds the frame centre in x and y, not its corner. The gizmo draws it
		// as a centre.
		return new Rect(this.transform.position.x + _frame.x + _frame.width/2, this.transform.position.y + _frame.y + _frame.height/2, _frame.width, _frame.height);
	}
	
	private Rect contentPositionBound;//the content location will always be bounded by this rect

	#endregion
	
	#region Main Loop
	protected void Awake(){
		// init may already have been called with explicit values. Those are then kept over the
		// serialized ones.
		if(!hasInited){
			init(_frame, _contentSize ,sensitivity);
		}
	}
	
	protected void Update(){
		updateScrollBarPos();
	}

	protected void OnDrawGizmosSelected(){
		Rect globalFrame = getGlobalFrame();
		Vector3 centerPos = new Vector3(globalFrame.x, globalFrame.y);
		Gizmos.DrawWireCube(centerPos, new Vector3(globalFrame.width, globalFrame.height, 0.01f));
	}
	#endregion
	
	#region Init & Update
	
	//initialize the scroll bar with frame,contentsize and sensitivity.
	//the frame is the touch area of the scroll bar
	//the content size is the actual size. It should be bigger than the frame
	//sensitivity changes the sensitivity of the scroll
	public void init(Rect frame, Vector2 contentSize, float sensitivity){
		hasInited = true;
		
		_frame = frame;
		_contentSize = contentSize;
		this.sensitivity = sensitivity;
		updateContentPositionBound();
		if(_content == null){
			_content = new GameObject("content").transform;
			_content.parent = transform;
		}
		// Content starts at the frame origin, which is the top of the allowed range.
		_content.localPosition = new Vector3(frame.x,frame.y,0);
		targetScrollBarPos = _content.localPosition;
	}
	
	private void updateContentPositionBound(){
		// Growing the content to at least the frame keeps the extra size non-negative, so the
		// bound rect is never inverted.
		_contentSize.x = Mathf.Max(contentSize.x, _frame.width);
		_contentSize.y = Mathf.Max(contentSize.y, _frame.height);

		Vector2 extraSize = new Vector2(_contentSize.x - _frame.width,_contentSize.y - _frame.height);
		// Content moves between frame.x - extra and frame.x. For example, a frame 100 wide at x 0
		// with content 300 wide allows x from -200 to 0.
		contentPositionBound = new Rect(_frame.x - extraSize.x, _frame.y - extraSize.y, extraSize.x, extraSize.y);
	}
	
	public Vector3 boundScrollBarPos(Vector3 pos){
		pos.x = Mathf.Clamp(pos.x, contentPositionBound.xMin, contentPositionBound.xMax);
		pos.y = Mathf.Clamp(pos.y, contentPositionBound.yMin, contentPositionBound.yMax);
		return pos;
	}
	
	//this method updates the content position
	//this method should be called every frame
	private void updateScrollBarPos(){
		
		// World positions are compared so that didScrollBarMove fires only on actual movement.
		Vector3 oldPosition = content.position;
		
		switch (scrollState) {
		case ScrollState_Animate:
			updateAnimation();
			break;
		case ScrollState_Slide:
			updateSlide();
			break;
		case ScrollState_Snap:
			updateSnap();
			break;
		default:
			break;
		}
		
		//if move distance is greater than 0 and there is a registered listener
		//dispatch an event to notify posistion has changed
		if(didScrollBarMove != null && content.position != oldPosition){
			didScrollBarMove(this);
		}
	}
	
	private void stopMoving(){
		scrollState = ScrollState_None;
		if(didScrollBarStopMoving != null){
			didScrollBarStopMoving(this);
		}
	}
	#endregion
	
	#region position Conversion
	//return a local position
	public Vector3 toLocalPos(Vector3 pos){
		return pos - new Vector3(_frame.x,_frame.y,0);
	}

	//return a global position
	public Vector3 toTransfromPos(Vector3 pos){
		return pos + new Vector3(_frame.x,_frame.y,0);
	}
	
	//return the content location relative to the frame
	public Vector3 localContentPos(){
		return content.localPosition - new Vector3(_frame.x,_frame.y,0);
	}
	#endregion
	
	#region Animation
	
	//call this method to let the scroll bar to a certain position
	public void setTargetScrollPosAnimated(Vector3 pos, bool animated){
		scrollState = ScrollState_Animate;
		
		// The target is given relative to the frame and is converted and clamped here.
		pos = toTransfromPos(pos);
		targetScrollBarPos = boundScrollBarPos(pos);
		smoothSpeed = Vector3.zero;
		
		bool reallyAnimate = animated && (targetScrollBarPos != _content.localPosition);
		if(reallyAnimate){
			previousSpeed = smoothSpeed.magnitude;
			reachMinSpeed = false;
		}else{
			// An animated request that is already in place still sends the stop event. An instant
			// jump sends none.
			if(animated){
				stopMoving();
			}else{
				scrollState = ScrollState_None;
			}
			_content.localPosition = targetScrollBarPos;
		}
	}
	
	
	
	//the actual method called to update the scroll position
	private void updateAnimation(){
		
		Vector3 pos = _content.localPosition;
		
		// Once within one frame's minimum step of the target, the content is placed exactly there
		// and stopped.
		if(Vector3.Distance(pos,targetScrollBarPos) < animationSpeedMin * Time.deltaTime){
			_content.localPosition = targetScrollBarPos;
			smoothSpeed = Vector3.zero;
			this.stopMoving();
			return;
		}
		
		// SmoothDamp runs only while decelerating above animationSpeedMin. After that the content
		// crawls at that fixed speed along the last direction so the ease-out never stalls.
		if(!reachMinSpeed){
			pos.x = Mathf.SmoothDamp(pos.x, targetScrollBarPos.x, ref smoothSpeed.x,smoothTime);
			pos.y = Mathf.SmoothDamp(pos.y, targetScrollBarPos.y, ref smoothSpeed.y,smoothTime);
			
			float currentSpeed = smoothSpeed.magnitude;
			
			reachMinSpeed = currentSpeed < previousSpeed && smoothSpeed.magnitude < animationSpeedMin;
			
			previousSpeed = currentSpeed;
		}
		
		if(reachMinSpeed){
			pos =  _content.localPosition + smoothSpeed.normalized * animationSpeedMin * Time.deltaTime;
		}

		
		_content.localPosition = pos;
	}
	#endregion
	
	#region Slide
	//this method is called to scroll the scroll bar
	public void scroll(Vector3 movement){
		scrollState = ScrollState_Slide;
		isScrolling = true;
		// Movement is scaled by sensitivity and clamped at once. updateSlide stays idle until
		// endScrolling.
		_content.localPosition = boundScrollBarPos(_content.localPosition + movement * sensitivity);
	}
	
	public void endScrolling(Vector3 speed){
		isScrolling = false;
		// The speed is in units per second and becomes the start speed of the slide.
		smoothSpeed = scrolInitSpeed = speed;
		endScrolTime = Time.time;
	}
	
	private void updateSlide(){
		
		if(isScrolling){
			return;
		}
		
		// The slide decays linearly over smoothTime (0.5 s). At 0.25 s the speed is half the
		// release speed, and at 0.5 s the slide stops even without snapping.
		float t = (Time.time - endScrolTime) / smoothTime;
		
		//simulate the slide move that the slide will be reduce over smoothtime
		if(t < 1){
			
			smoothSpeed.x = Mathf.Lerp(scrolInitSpeed.x, 0, t);
			smoothSpeed.y = Mathf.Lerp(scrolInitSpeed.y, 0, t);
			
			Vector3 oldPos = _content.localPosition;
			_content.localPosition += smoothSpeed * Time.deltaTime;
			_content.localPosition = boundScrollBarPos( _content.localPosition);
			
			// Speed is recomputed from the clamped step, so an axis held at an edge reads zero for
			// the snap check.
			smoothSpeed = (_content.localPosition - oldPos) / Time.deltaTime;
			
			if(!checkSnapping() && smoothSpeed.magnitude == 0){
				stopMoving();
			}
		}else{
			
			stopMoving();
		}
	}
	

	
	#endregion
	
	#region Snap
	private bool checkSnapping(){
		if(snapPoints == null || snapPoints.Count ==0){
			return false;
		}
		
		// With the default thresholds of 0, snapping needs a full stop exactly on a snap point.
		if(smoothSpeed.magnitude > snapSpeedThreshold){
			return false;
		}
		
		Vector3 nearestPoint = findNearestSnapPoint(content.localPosition);
		
		if(Vector3.Distance(toTransfromPos(nearestPoint),content.localPosition) > snapDistantThreshold){
			return false;
		}
		
		setTargetScrollPosAnimated(nearestPoint,true);
		//already on the point: setTargetScrollPosAnimated has stopped the move
		if(scrollState == ScrollState_Animate){
			// The animation is relabelled as a snap. updateSnap runs the same easing.
			scrollState = ScrollState_Snap;
		}

		if(onScrollBarSnappingTo != null){
			// IndexOf returns the first equal point, so duplicate snap points report the earliest
			// index.
			onScrollBarSnappingTo(this,snapPoints.IndexOf(nearestPoint));
		}
		
		return true;
	}
	
	
	public Vector3 findNearestSnapPoint(Vector3 tarPoint){
		// An empty list returns Vector3.zero.
		Vector3 nearestPoint = Vector3.zero;
		float minDis = -1;
		foreach(Vector3 snapPoint in snapPoints){
			float dis = Vector3.Distance(toTransfromPos(snapPoint),tarPoint);
			if(minDis < 0 || dis < minDis){
				nearestPoint = snapPoint;
				minDis = dis;
			}
		}
		
		return nearestPoint;
	}

	
	public int findNearestSnapPointIndex(){
		
		Vector3 nearestPoint = findNearestSnapPoint(content.localPosition);
		
		// This returns -1 when no point is within snapDistantThreshold or the list is empty.
		if(Vector3.Distance(toTransfromPos(nearestPoint),content.localPosition) > snapDistantThreshold){
			return -1;
		}
		return snapPoints.IndexOf(nearestPoint);
	}
	

	
	private void updateSnap(){
		updateAnimation();
	}
	#endregion
}

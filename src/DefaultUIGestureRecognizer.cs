/// <summary>
/// Lazily creates one shared tap recognizer with threshold 40 and registers it with the touch
/// dispatcher as "DefaultUI" on first access. Stopping it clears the instance, so the next access
/// builds and registers a new one. Only finger 0 taps are passed on.
/// </summary>
public class DefaultUIGestureRecognizer : TappingGestureRecognizer
{
	public DefaultUIGestureRecognizer (int threshold) : base(threshold)
	{
	}
	
	private static DefaultUIGestureRecognizer _sharedInstance = null;
	
	public static DefaultUIGestureRecognizer sharedInstance
	{
		get{
			if(_sharedInstance == null)
			{
				_sharedInstance = new DefaultUIGestureRecognizer(40);
				TouchEventDispacher.sharedInstance.addGestureRecognizer("DefaultUI", _sharedInstance, 0);
			}
			return _sharedInstance;
		}
	}
	
	public override void stopRecognizing ()
	{
		base.stopRecognizing ();
		
		_sharedInstance = null;
	}

	// in here, only take fingerID 0;
	protected override void touchIsRecognized (TouchEvent touch)
	{
		if(touch.fingerId != 0)
			return;

		base.touchIsRecognized (touch);
	}
}

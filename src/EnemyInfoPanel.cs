/*
 * Hidden on Awake, the panel appears and starts listening for taps when display is called; tapping
 * its OK button calls onFinish and destroys the panel's game object.
 */
using UnityEngine;

public class EnemyInfoPanel : MonoBehaviour
{
	public delegate void OnFinish();
	public OnFinish onFinish;
	
	public HTOButton okBtn;
	
	private void Awake()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	public void display()
	{
		gameObject.SetActiveRecursively(true);
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
	}
	
	public void OnDestroy()
	{
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;
	}
	
	private void onHTOTapped(HitTestObject tarHTO)
	{
		if(tarHTO == okBtn.hto)
		{
			onFinish();
			Destroy(gameObject);
		}
	}
}

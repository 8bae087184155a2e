/*
 * Holds static test values and a lazily created shared Tester component added through
 * StaticScript. firstRun only logs when GameDelegate has no shared instance.
 */
using UnityEngine;

public class Tester : MonoBehaviour 
{	
	public static int index = 0;
	public static float dist = 10000f;
	
	public static Tester _sharedInstance = null;
	
	public static void firstRun()
	{
		if(GameDelegate.sharedInstance == null)
		{
			Debug.Log("error");
		}
	}
	
	public static Tester sharedInstance
	{
		get{
			if(_sharedInstance == null)
			{
				_sharedInstance = StaticScript.addStaticScript<Tester>();
			}
			
			return _sharedInstance;	
		}
	}
}

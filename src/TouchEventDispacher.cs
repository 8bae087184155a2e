using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Feeds Input's touches to the registered recognizers each frame, lowest priority number first.
/// The first one that recognizes a touch takes it: later ones do not see it and all others cancel it.
/// </summary>
public class TouchEventDispacher : MonoBehaviour
{
	public const int touchCountMax = 5;
	public const int defaultPriority = 1;
	
	private static TouchEventDispacher _sharedInstance;
	
	public static TouchEventDispacher sharedInstance
	{
		get{
			if(_sharedInstance == null)
			{
				_sharedInstance = StaticScript.addStaticScript<TouchEventDispacher>();
			}
			return _sharedInstance;
		}
	}
	
	private class Entry
	{
		public GestureRecognizer recognizer;
		public int priority;
	}
	
	private List<Entry> entries = new List<Entry>();
	private bool _isDispaching = true;
	
	/// <summary>
	/// Switching off stops and forgets every recognizer, so the next scene starts with fresh ones.
	/// </summary>
	public bool isDispaching
	{
		get{
			return _isDispaching;
		}
		set{
			if(_isDispaching == value)
				return;
			
			_isDispaching = value;
			
			if(!value)
			{
				// The list is emptied first, so a recognizer made during the stop calls stays registered.
				List<Entry> oldEntries = entries;
				entries = new List<Entry>();
				foreach(Entry entry in oldEntries)
				{
					entry.recognizer.stopRecognizing();
				}
			}
		}
	}
	
	public void addGestureRecognizer(string name, GestureRecognizer recognizer)
	{
		addGestureRecognizer(name, recognizer, defaultPriority);
	}
	
	/// <summary>
	/// Goes after every recognizer of the same or a lower priority number.
	/// </summary>
	public void addGestureRecognizer(string name, GestureRecognizer recognizer, int priority)
	{
		recognizer.name = name;
		
		Entry entry = new Entry();
		entry.recognizer = recognizer;
		entry.priority = priority;
		
		int index = entries.FindIndex(delegate(Entry e){ return e.priority > priority; });
		if(index < 0)
		{
			entries.Add(entry);
		}
		else
		{
			entries.Insert(index, entry);
		}
	}
	
	protected void Update()
	{
		if(!_isDispaching)
			return;
		
		foreach(Touch touch in Input.touches)
		{
			if(touch.fingerId < 0 || touch.fingerId >= touchCountMax)
				continue;
			
			dispatch(new TouchEvent(touch.fingerId, touch.position, touch.phase));
			
			// A handler may have begun a scene change.
			if(!_isDispaching)
				return;
		}
	}
	
	protected void dispatch(TouchEvent touchEvent)
	{
		// Handlers may add recognizers or switch dispatching off, so a copy is walked.
		List<Entry> current = new List<Entry>(entries);
		GestureRecognizer winner = null;
		
		foreach(Entry entry in current)
		{
			if(entry.recognizer.recognize(touchEvent))
			{
				winner = entry.recognizer;
				break;
			}
			
			if(!_isDispaching)
				return;
		}
		
		if(winner == null || !_isDispaching)
			return;
		
		foreach(Entry entry in current)
		{
			if(entry.recognizer != winner)
			{
				entry.recognizer.cancelRecognizing(touchEvent.fingerId);
			}
		}
	}
}

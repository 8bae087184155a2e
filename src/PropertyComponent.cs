/*
 * Base component that wraps one property object of an owner and shares a list of sibling
 * components. init stores the owner, the property, the shared list and this component's index in
 * it. clone and replaceComponent pass that context to another instance and then call the onInit
 * hook. release runs on destroy, except while the application is quitting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class PropertyComponent : MonoBehaviour
{
	///////////
	// Data
	///////////
	protected object _owner;
	public object owner {
		get { return _owner; }
	}
	
	protected object _property;
	public object getProperty()
	{
		return _property;
	}
	
	public virtual Type getPropertyType()
	{
		return typeof(System.Object);
	}
	
	protected List<PropertyComponent> _components;
	public List<PropertyComponent> components {
		get { return _components; }
	}
	public int _componentIndex;
	public int componentIndex {
		get { return _componentIndex; }
	}
	
	///////////
	// Event
	///////////
	protected bool isQuitting = false;
	
	protected virtual void Awake()
	{
	}
	
	protected virtual void Start()
	{
	}
	
	protected virtual void Update()
	{
	}
	
	protected virtual void OnApplicationQuit()
	{
		isQuitting = true;
	}
	
	protected void OnDestroy()
	{
		if(isQuitting) { return; }
		release();
	}

	///////////
	// Method
	///////////
	public PropertyComponentLoader loader;
	
	public void init(PropertyComponentLoader loader, object owner, object prop, List<PropertyComponent> components)
	{
		this.loader = loader;
		init(owner, prop, components);
	}
	
	public void init(object owner, object prop, List<PropertyComponent> components)
	{
		_owner = owner;
		_property = prop;
		_components = components;
		// The index is found by searching the list, so this instance must already be in it, or the
		// index is -1.
		_componentIndex = _components.IndexOf(this);
	}
	
	protected void init(PropertyComponentLoader loader, object owner, object prop, List<PropertyComponent> components, int _componentIndex)
	{
		this.loader = loader;
		_owner = owner;
		_property = prop;
		_components = components;
		this._componentIndex = _componentIndex;
	}
	
	public PropertyComponent clone()
	{
		// The clone is not added to the list, so it takes this component's index instead of
		// searching for its own.
		PropertyComponent component = (PropertyComponent) Instantiate(this);
		
		component.name = name;
		component.init(loader, owner, getProperty(), components, componentIndex);
		component.onInit();
		
		return component;	
	}
	
	public virtual void onInit()
	{
	}
	
	public virtual void release()
	{
	}
	
	public PropertyComponent getComponentBy(PropertyComponentPointer pointer)
	{
		return pointer.findComponentBy(this);
	}
	
	/// <summary>
	/// Destroys the whole GameObject of the old entry and puts the new component in that slot with
	/// this owner and the shared list. Its property, loader and componentIndex are not set before
	/// onInit runs.
	/// </summary>
	public void replaceComponent(int index, PropertyComponent component)
	{
		if(_components[index] != null) {
			Destroy(_components[index].gameObject);
		}
		
		_components[index] = component;
		component._owner = _owner;
		component._components = _components;
		component.onInit();
	}
	
	protected void sendEventToComponents(string eventStr, object arg)
	{
		// DontRequireReceiver lets siblings without a matching method ignore the message.
		foreach(PropertyComponent component in components) {
			if(component != this) {
				component.SendMessage(eventStr, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

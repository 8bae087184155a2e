using UnityEngine;
//this is the most generic class that defines one attribute in the game
//every part of the data in game can be represented as a collection of unit attributes
//with this data structure, we can generate unit combination automatically 
//and calculate the effect of the unit combination
public struct GameAttributeTypeEntry{
	/// <summary>
	/// The int index can hold any enum index, such as AttributeIndex.
	/// </summary>
	public int typeIndex;
	public float entry;
}

//responseAttribute collection holds the slow time and duration attribute
public struct SlowAttribute{
	public float factor;//if this factor is 0, the sprite will be paused
	public float duration;
}

using UnityEngine;

//this is the index of the most basic attribute in magic duel
//any other conbination of attribute can be represented by these 3 types of attributes
public enum AttributeIndex {
	/// <summary>
	/// Explicit values keep each index stable if members are reordered.
	/// </summary>
	HP = 0,
	Damage = 1,
	Defense = 2,
}

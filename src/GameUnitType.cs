/*
 * Weapon, Armor and Item are 0 to 2, and None is 3.
 */
using UnityEngine;

public enum GameUnitType{
	Weapon = 0,
	Armor,
	Item,

	None,

}

/*
 * Holds public arrays of skill and item icon sprites, with no behaviour of its own.
 */
using UnityEngine;

public class EquipmentPanel : MonoBehaviour {
	public tk2dSprite[] skillIcons;
	public tk2dSprite[] itemIcons;
}

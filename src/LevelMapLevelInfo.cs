/*
 * Per-button data: nextDirection sets the map icon's sprite and facing.
 */
using UnityEngine;

public class LevelMapLevelInfo : MonoBehaviour {
	public int nextDirection;
}

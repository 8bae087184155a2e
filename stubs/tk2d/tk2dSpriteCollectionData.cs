// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: a sprite collection reduced to its sprite names (no images).
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour {
	public string[] spriteNames;
}

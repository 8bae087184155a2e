/*
 * Carries a tk2d sprite collection that TK2DUtility reads from a loaded resource.
 */
using UnityEngine;

public class TK2DSpriteCollectionDataPointer : MonoBehaviour {
	public tk2dSpriteCollectionData data;
}

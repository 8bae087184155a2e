// Stand-in for 2D Toolkit's tk2dSprite: holds collection, spriteId, color and scale; nothing is drawn.
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
	public tk2dSpriteCollectionData collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	
	// Rebuilds the mesh in tk2d; there is no mesh here.
	public void Build() {
	}
	
	// Like tk2d, an unknown name gives the collection's first sprite (0); a warning tells it.
	public int GetSpriteIdByName(string name) {
		if (collection != null && collection.spriteNames != null) {
			int index = System.Array.IndexOf(collection.spriteNames, name);
			if (index >= 0) {
				return index;
			}
		}
		Debug.LogWarning("tk2dSprite: no sprite named " + name + " in collection " + (collection == null ? "(none)" : collection.name));
		return 0;
	}
}

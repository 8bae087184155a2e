/*
 * Offers context-menu commands that reset each child's local z to 0 or push each child's z by its
 * height above minY. The component destroys itself in Awake, so these commands serve only outside
 * play.
 */
using UnityEngine;

/*
	Grid Layout設定時に
	 各アイテムの子要素をチェックして,
	 ZのDepthをチェックする
*/

public class GridZSorter : MonoBehaviour {
	public float minY;
	public float diffY;
	public float diffZ;
	
	public void Awake () {
		Destroy(this);
	}

	[ContextMenu("Reset")]
	public void reset() {
		foreach(Transform child in transform) {
			Vector3 cLocalPos = child.localPosition;
			cLocalPos.z = 0.0f;
			child.localPosition = cLocalPos;
		}
	}
	
	[ContextMenu("Sort")]
	public void sort() {
		foreach(Transform child in transform) {
			Vector3 childPos = child.position;
			// With minY 0, diffY 1 and diffZ 0.1, a child at y 3 gains 0.3 in z.
			childPos.z += (child.position.y - minY) / diffY * diffZ;
			child.position = childPos;
		}
	}
}

// Stand-in for 2D Toolkit's tk2dTextMesh: keeps text and color; Commit() sets the shown text.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
	public string text = "";
	public Color color = Color.white;
	// What the mesh shows: text as of the last Commit().
	public string committedText = "";
	
	public void Commit() {
		committedText = text;
	}
}

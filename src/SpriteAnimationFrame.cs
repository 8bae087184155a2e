/*
 * One sprite animation frame: time, sprite names and tint, which defaults to opaque white.
 */
using UnityEngine;

public class SpriteAnimationFrame
{
	public float time;
	public string spriteCollectionName;
	public string spriteName;
	public Color color = new Color(1,1,1,1);
}

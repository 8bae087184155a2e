/*
 * For each sprite, starts a looping color animation at 10 fps, red and then yellow for two frames,
 * and then removes this component while the players keep running.
 */
using UnityEngine;
using System.Collections.Generic;

public class StandardAttackWarning : MonoBehaviour {
	public tk2dSprite[] sprites;
	
	private void	Start() {
		float fps = 10f;
		foreach (tk2dSprite spr in sprites) {
			SpriteAnimationPlayer.create(spr, new SpriteAnimationDef() {
				isLoop 		= true,
				frames 		= new List<SpriteAnimationFrame>() {
					new SpriteAnimationFrame() { time = 0/fps, color = new Color(1, 0, 0, 1.0f)},
					new SpriteAnimationFrame() { time = 1/fps, color = new Color(1, 1, 0, 1.0f)},
					new SpriteAnimationFrame() { time = 2/fps, color = new Color(1, 1, 0, 1.0f)}
				}
			});
		}
		Destroy(this);
	}
}

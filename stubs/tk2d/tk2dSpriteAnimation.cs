// Stand-in for 2D Toolkit's tk2dSpriteAnimation, tk2dSpriteAnimationClip and tk2dSpriteAnimationFrame: an animation library as data.
using System;
using UnityEngine;

public class tk2dSpriteAnimation : MonoBehaviour {
	public tk2dSpriteAnimationClip[] clips;
	
	public int GetClipIdByName(string name) {
		for (int i = 0; clips != null && i < clips.Length; i++) {
			if (clips[i].name == name) {
				return i;
			}
		}
		return -1;
	}
}

[Serializable]
public class tk2dSpriteAnimationClip {
	public enum WrapMode { Loop, Once }
	
	public string name;
	public tk2dSpriteAnimationFrame[] frames;
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;
}

[Serializable]
public class tk2dSpriteAnimationFrame {
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

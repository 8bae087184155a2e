// Stand-in for 2D Toolkit's tk2dAnimatedSprite: plays a clip of its library on the frame loop by setting spriteId.
using UnityEngine;

/// <summary>
/// Steps a clip's frames by scaled time times fps, setting spriteId, looping or stopping on a Once
/// clip's last frame.
/// </summary>
public class tk2dAnimatedSprite : tk2dSprite {
	public tk2dSpriteAnimation anim;
	public int clipId;
	
	protected tk2dSpriteAnimationClip playing;
	protected float clipTime;
	
	public void Play(string name) {
		Play(anim.GetClipIdByName(name));
	}
	
	public void Play(int id) {
		clipId = id;
		playing = anim.clips[id];
		clipTime = 0;
		setFrame(0);
	}
	
	protected void Update() {
		if (playing == null || playing.frames == null || playing.frames.Length == 0) {
			return;
		}
		clipTime += Time.deltaTime;
		int frame = (int)(clipTime * playing.fps);
		if (playing.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && frame >= playing.frames.Length) {
			setFrame(playing.frames.Length - 1);
			playing = null;
			return;
		}
		setFrame(frame % playing.frames.Length);
	}
	
	protected void setFrame(int index) {
		if (playing.frames == null || playing.frames.Length == 0) {
			return;
		}
		tk2dSpriteAnimationFrame frame = playing.frames[index];
		if (frame.spriteCollection != null) {
			collection = frame.spriteCollection;
		}
		spriteId = frame.spriteId;
	}
}

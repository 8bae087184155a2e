// Stand-in for Unity's built-in components: Camera, Animation, AudioSource, Renderer, ParticleEmitter, and the TextAsset and AudioClip assets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>An orthographic view over Screen; nothing is drawn.</summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// A new camera in Unity is perspective, but this stub starts it orthographic.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 1;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main {
			get {
				return World.objects.Where(go => go.live && go.tag == "MainCamera")
					.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
		public static Camera mainCamera { get { return main; } }
		public static Camera[] allCameras {
			get { return World.objects.Where(go => go.live).SelectMany(go => go.GetComponents<Camera>()).Where(c => c.enabled).ToArray(); }
		}

		public float aspect { get { return rect.width * Screen.width / (rect.height * Screen.height); } }

		/// <summary>
		/// Always projects as an unrotated orthographic view, ignoring the camera's rotation and
		/// its orthographic flag, unlike Unity.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float vx = (p.x - rect.x * Screen.width) / (rect.width * Screen.width) - 0.5f;
			float vy = (p.y - rect.y * Screen.height) / (rect.height * Screen.height) - 0.5f;
			Vector3 c = transform.position;
			return new Vector3(c.x + vx * 2 * orthographicSize * aspect, c.y + vy * 2 * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float vx = (p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f;
			float vy = (p.y - c.y) / (2 * orthographicSize) + 0.5f;
			return new Vector3(rect.x * Screen.width + vx * rect.width * Screen.width, rect.y * Screen.height + vy * rect.height * Screen.height, p.z - c.z);
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1;
		public float time;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip.length; } }
	}

	/// <summary>Named clips with lengths; playing only advances their time, no pose is animated.</summary>
	public class Animation : Behaviour
	{
		public List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string name)
		{
			clip.name = name;
			states.RemoveAll(s => s.name == name);
			states.Add(new AnimationState { name = name, clip = clip });
		}

		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null) {
				return false;
			}
			foreach (AnimationState s in states) {
				if (s != state && s.layer == state.layer) {
					s.enabled = false;
				}
			}
			if (!state.enabled) {
				state.time = 0;
			}
			state.enabled = true;
			return true;
		}
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } }

		internal override void EngineUpdate()
		{
			foreach (AnimationState s in states) {
				if (!s.enabled) {
					continue;
				}
				s.time += Time.deltaTime * s.speed;
				if (s.wrapMode != WrapMode.Loop && s.time >= s.length) {
					s.enabled = false;
					s.time = 0;
				}
			}
		}

		internal override void OnCloned()
		{
			states = states.Select(s => new AnimationState { name = s.name, clip = s.clip, speed = s.speed, time = s.time, layer = s.layer, enabled = s.enabled, wrapMode = s.wrapMode }).ToList();
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>Knows whether it plays; no sound.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop or Pause, whereas in Unity it turns false once a
		/// non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class Renderer : Component
	{
	}

	/// <summary>Counts what it emits.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public int emitted;
		/// <summary>
		/// Counts one per call, whereas Unity's legacy emitter spawns a random number of particles
		/// between its minimum and maximum emission.
		/// </summary>
		public void Emit() { emitted++; }
	}

	public class TextAsset : Object
	{
		public string text;
	}
}

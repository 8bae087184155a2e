using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Plays clips with their own pitch by adding one AudioSource per call and destroying it once the
/// clip has played through at that pitch.
/// </summary>
public class SFXManager : MonoBehaviour
{
	protected List<float> startTime = new List<float>();
	protected List<float> lengths = new List<float>();
	protected List<AudioSource> sources = new List<AudioSource>();
	
	protected void Awake()
	{
		transform.parent = Camera.mainCamera.transform;
		transform.localPosition = Vector3.zero;
	}
	
	protected void Update()
	{
		int i = 0;
		// Index only advances when nothing is removed, so the three parallel lists stay aligned
		// while shrinking.
		while(i < sources.Count) {
			// Real time is used so clips are still cleaned up while Time.timeScale is zero.
			float t = Time.realtimeSinceStartup - startTime[i];
			if(t > lengths[i]) {
				AudioSource source = sources[i];
				sources.RemoveAt(i);
				startTime.RemoveAt(i);
				lengths.RemoveAt(i);
				
				Destroy(source);
			}
			else {
				++i;
			}
		}
	}

	public void playOneShotWithPitch(AudioClip audioClip, float pitch)
	{
		if(audioClip == null) {
			return;
		}
		
		// A separate source per call is needed because pitch is a property of the source, not of
		// PlayOneShot.
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.pitch = pitch;
		source.clip = audioClip;

		sources.Add(source);		
		// A pitch below 1 plays slower, so the clip lasts its length divided by the pitch.
		lengths.Add(audioClip.length / pitch);
		startTime.Add(Time.realtimeSinceStartup);
		
		source.Play();
	}
	
}

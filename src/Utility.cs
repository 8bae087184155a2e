/*
 * Static helpers for audio, screen-to-world conversion, child removal, counter layout, time text
 * and a storage path. Sound effects are skipped while isSFXEnabled is false. Without a pitch they
 * play through one shared AudioSource on the main camera, and with a pitch through a lazily
 * created SFXManager. Music uses the main camera's own AudioSource, and playMusic and resumeMusic
 * start nothing while isMusicEnabled is false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Utility
{	
	public static bool isSFXEnabled = true;
	protected static AudioSource sfxSource;
	
	public static bool isMusicEnabled = true;
	
	public static Vector3 ScreenToWorldPoint(Vector2 screenPos)
	{
		// A depth of 10 gives the point ten units in front of the camera.
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 10));
	}
	
	public static void removeAllChild(Transform tran)
	{
		List<Transform> children = new List<Transform>();
		foreach( Transform child in tran ) {
			children.Add( child );
		}
		
		children.ForEach( delegate( Transform child ) {
			GameObject.Destroy(child.gameObject);	
		});
	}
	
	public static AudioSource getSfxSource()
	{
		if(sfxSource == null) {
			sfxSource = Camera.main.gameObject.AddComponent<AudioSource>();
		}
		
		return sfxSource;
	}
	
	public static void setSFXEnabled(bool isEnabled)
	{
		isSFXEnabled = isEnabled;
	}
	
	/// <summary>
	/// Only checks that the clip loads and has a length, logging otherwise; the clip is not kept.
	/// </summary>
	public static void loadSFX(string name)
	{
		AudioClip audioClip = (AudioClip) Resources.Load(name);
		if(audioClip == null || audioClip.length <= 0) {
			Debug.Log("cannot load sfx:" + name);
		}
	}
	
	public static void playOneShot(string name)
	{
		AudioClip audioClip = (AudioClip) Resources.Load(name);
		playOneShot(audioClip);
	}
	
	public static void playOneShot(AudioClip audioClip)
	{
		if(!isSFXEnabled) {
			return;
		}
		
		if(audioClip != null) {
			AudioSource source = getSfxSource();
			source.PlayOneShot(audioClip);
		}
	}
	
	protected static SFXManager _sfxManager;
	public static SFXManager sfxManager { 
		get {
			if(_sfxManager == null) {
				GameObject go = new GameObject("SFX Manager");
				_sfxManager = go.AddComponent<SFXManager>();
			}
			return _sfxManager;
		}
	}
	
	public static void playOneShotWithPitch(string name, float pitch)
	{
		AudioClip audioClip = (AudioClip) Resources.Load(name);
		playOneShotWithPitch(audioClip, pitch);
	}
	public static void playOneShotWithPitch(AudioClip audioClip, float pitch)
	{		
		if(!isSFXEnabled) {
			return;
		}
		
		if(audioClip != null) {
			sfxManager.playOneShotWithPitch(audioClip, pitch);
		}
	}
	
	public static void setMusicEnabled(bool isEnabled)
	{
		// Calls with the current value do nothing, so the music is not restarted.
		if(isMusicEnabled == isEnabled) { return; }
		
		isMusicEnabled = isEnabled;
		if(!isMusicEnabled) {
			stopMusic();
		}
		else {
			resumeMusic();
		}
	}
	
	public static void playMusic(string name, bool loop)
	{
		AudioClip audioClip = (AudioClip) Resources.Load(name);
		
		AudioSource source = Camera.main.audio;
		source.clip = audioClip;
		source.loop = loop;
		
		resumeMusic();
	}
	
	public static void stopMusic()
	{
		Camera.main.audio.Stop();
	}
	
	public static void pauseMusic()
	{
		Camera.main.audio.Pause();
	}
	
	public static void resumeMusic()
	{
		if(!isMusicEnabled) { return; }
		
		Camera.main.audio.Play();
	}
	
	/// <summary>
	/// Lines up index objects, spaced like the first two, cloning the first as needed, and shows
	/// only the first index of them. Example: with three objects and index 5, two clones are placed
	/// at initPos + 3*diff and initPos + 4*diff, and all five are shown. Index 1 shows only the
	/// first object. At least two objects are required.
	/// </summary>
	public static void setDiscreteIndex(List<Transform> indexObjects, int index)
	{
		Vector3 initPos = indexObjects[0].position;
		Vector3 diff = indexObjects[1].position - initPos;
		
		for(int i = 2; i < index; ++i) {
			Transform indexObject;
			if(i >= indexObjects.Count) {
				indexObject = (Transform) GameObject.Instantiate(indexObjects[0]);
				indexObject.parent = indexObjects[0].parent;
				indexObjects.Add(indexObject);
			}
			else {
				indexObject = indexObjects[i];
			}
			indexObject.position = initPos + i * diff;
		}
		
		for(int i = 0; i < indexObjects.Count; ++i) {
			indexObjects[i].gameObject.active = (i + 1 <= index);
		}
	}
	
	public static string displayTime(int time)
	{
		// Formats seconds as minutes and seconds, so 125 gives 02:05. Minutes are not capped at
		// 59.
		return string.Format("{0:00}:{1:00}", time / 60, time % 60);
	}
	
	/// <summary>
	/// Returns the persistent data path with a trailing slash on iPhone and Android, and an empty
	/// prefix on other platforms.
	/// </summary>
	public static string DocumentDirectory()
	{
		string loadDir = string.Empty;
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			loadDir = Application.persistentDataPath + "/";
		}
		
		return loadDir;
	}
}

// Stand-in for the iTween plugin: move, scale and shake tweens run on the frame loop (scaled time).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each call adds an iTween component to the target that eases from a start to an end value over
/// "time" seconds of scaled frame time, then destroys itself. Only the amount, y, position,
/// islocal, time and easetype keys are read; other iTween keys such as delay or oncomplete are
/// ignored, and without easetype the motion is linear, where iTween defaults to easeOutExpo.
/// </summary>
public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInQuad, easeOutQuad }
	
	enum Kind { MoveBy, MoveTo, MoveToLocal, ScaleTo, Shake }
	
	static List<iTween> tweens = new List<iTween>();
	
	Kind kind;
	Vector3 from, to;
	float duration, elapsed, eased;
	EaseType easeType;
	bool isPaused, isStopped;
	
	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}
	
	public static void MoveBy(GameObject target, Vector3 amount, float time) {
		MoveBy(target, Hash("amount", amount, "time", time));
	}
	
	public static void MoveBy(GameObject target, Hashtable args) {
		Vector3 amount = args.Contains("amount") ? (Vector3)args["amount"] : Vector3.zero;
		if (args.Contains("y")) amount.y = Convert.ToSingle(args["y"]);
		Launch(target, Kind.MoveBy, Vector3.zero, amount, args);
	}
	
	public static void MoveTo(GameObject target, Hashtable args) {
		bool isLocal = args.Contains("islocal") && (bool)args["islocal"];
		Transform t = target.transform;
		Launch(target, isLocal ? Kind.MoveToLocal : Kind.MoveTo, isLocal ? t.localPosition : t.position, (Vector3)args["position"], args);
	}
	
	public static void ScaleTo(GameObject target, Vector3 scale, float time) {
		Launch(target, Kind.ScaleTo, target.transform.localScale, scale, Hash("time", time));
	}
	
	public static void ScaleFrom(GameObject target, Vector3 scale, float time) {
		Vector3 original = target.transform.localScale;
		target.transform.localScale = scale;
		Launch(target, Kind.ScaleTo, scale, original, Hash("time", time));
	}
	
	// Jitters the position within +-amount, fading out, and puts it back at the end.
	public static void ShakePosition(GameObject target, Vector3 amount, float time) {
		Launch(target, Kind.Shake, target.transform.position, amount, Hash("time", time));
	}
	
	public static void Stop(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.Finish();
		}
	}
	
	public static void Pause() {
		tweens.RemoveAll(delegate(iTween t) { return t == null; });
		foreach (iTween tween in tweens) {
			tween.isPaused = true;
		}
	}
	
	public static void Resume() {
		tweens.RemoveAll(delegate(iTween t) { return t == null; });
		foreach (iTween tween in tweens) {
			tween.isPaused = false;
		}
	}
	
	static void Launch(GameObject target, Kind kind, Vector3 from, Vector3 to, Hashtable args) {
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.from = from;
		tween.to = to;
		tween.duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		tweens.Add(tween);
	}
	
	void Update() {
		if (isPaused || isStopped) {
			return;
		}
		elapsed += Time.deltaTime;
		float p = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
		Apply(p);
		if (p >= 1f) {
			Finish();
		}
	}
	
	void Apply(float p) {
		float e = easeType == EaseType.easeInQuad ? p * p : easeType == EaseType.easeOutQuad ? p * (2f - p) : p;
		Transform t = transform;
		switch (kind) {
		case Kind.MoveBy:
			t.Translate(to * (e - eased));
			break;
		case Kind.MoveTo:
			t.position = Vector3.Lerp(from, to, e);
			break;
		case Kind.MoveToLocal:
			t.localPosition = Vector3.Lerp(from, to, e);
			break;
		case Kind.ScaleTo:
			t.localScale = Vector3.Lerp(from, to, e);
			break;
		case Kind.Shake:
			float fade = 1f - p;
			t.position = p >= 1f ? from : from + new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * fade;
			break;
		}
		eased = e;
	}
	
	void Finish() {
		if (isStopped) {
			return;
		}
		isStopped = true;
		tweens.Remove(this);
		Destroy(this);
	}
	
	void OnDestroy() {
		tweens.Remove(this);
	}
}

// Stand-in for Unity's player loop: frames, Start/Update/OnGUI, coroutines, invokes, deferred destroy and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// Advance does not treat this as a wait, so the coroutine resumes on the next frame, where
	/// Unity resumes it after the next FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal double resumeAt;
		internal Coroutine waitFor;
		internal int lastFrame;
	}

	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<KeyValuePair<Object, double>> destroyLater = new List<KeyValuePair<Object, double>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static readonly List<Exception> errors = new List<Exception>();
		internal static string pendingLevel;
		internal static double time, realtime;
		internal static int frame;

		internal class InvokeEntry
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double at;
			internal float rate;
			internal InvokeEntry(MonoBehaviour owner, string method, float delay, float rate)
			{
				this.owner = owner;
				this.method = method;
				this.at = time + delay;
				this.rate = rate;
			}
		}

		private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			Type type;
			if (!types.TryGetValue(name, out type)) {
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
					type = a.GetType(name) ?? a.GetType("UnityEngine." + name);
					if (type != null) {
						break;
					}
				}
				types[name] = type;
			}
			return type;
		}

		internal static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			foreach (GameObject go in objects.ToArray()) {
				if (!go.live) {
					continue;
				}
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.destroyed && b._enabled && go.live) {
						yield return b;
					}
				}
			}
		}

		/// <summary>Calls a message, logging and recording what it throws, as the player does.</summary>
		internal static void Safe(Action action)
		{
			try {
				action();
			} catch (Exception e) {
				Debug.LogError(e.ToString());
				errors.Add(e);
			}
		}

		private static void RunStarts()
		{
			bool any = true;
			while (any) {
				any = false;
				foreach (MonoBehaviour b in LiveBehaviours()) {
					if (!b.started && b.awoken) {
						b.started = true;
						any = true;
						Safe(() => Messages.Call(b, "Start", null, false));
					}
				}
			}
		}

		/// <summary>
		/// A frame here calls only Start, Update and OnGUI, with OnGUI once; Unity also calls
		/// FixedUpdate and LateUpdate and calls OnGUI several times a frame, once per GUI event.
		/// </summary>
		internal static void Step(float dt)
		{
			frame++;
			realtime += dt;
			Time.deltaTime = dt * Time.timeScale;
			time += Time.deltaTime;
			Input.BeginFrame();
			RunStarts();
			foreach (MonoBehaviour b in LiveBehaviours()) {
				if (b.started && !b.destroyed && b._enabled && b.gameObject.live) {
					Safe(() => Messages.Call(b, "Update", null, false));
				}
			}
			foreach (GameObject go in objects.ToArray()) {
				if (go.live) {
					foreach (Behaviour c in go.components.OfType<Behaviour>().ToArray()) {
						if (!(c is MonoBehaviour) && c._enabled) {
							c.EngineUpdate();
						}
					}
				}
			}
			RunInvokes();
			RunCoroutines();
			foreach (MonoBehaviour b in LiveBehaviours()) {
				if (b.started) {
					Safe(() => Messages.Call(b, "OnGUI", null, false));
				}
			}
			EndOfFrame();
			Input.EndFrame();
		}

		internal static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, double> later in destroyLater.ToArray()) {
				if (time >= later.Value) {
					destroyLater.Remove(later);
					pendingDestroy.Add(later.Key);
				}
			}
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) {
					DestroyNow(o, true);
				}
			}
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray()) {
				if (e.owner == null) {
					invokes.Remove(e);
					continue;
				}
				if (time < e.at || !invokes.Contains(e)) {
					continue;
				}
				if (e.rate < 0) {
					invokes.Remove(e);
				} else {
					e.at += Math.Max(e.rate, 1e-4);
				}
				Safe(() => Messages.Call(e.owner, e.method, null, false));
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		private static void Advance(Coroutine c)
		{
			c.lastFrame = frame;
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception) {
				Finish(c);
				throw;
			}
			if (!more) {
				Finish(c);
				return;
			}
			object y = c.routine.Current;
			c.resumeAt = 0;
			c.waitFor = null;
			if (y is WaitForSeconds) {
				c.resumeAt = time + ((WaitForSeconds)y).seconds;
			} else if (y is Coroutine) {
				c.waitFor = (Coroutine)y;
			}
		}

		private static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.lastFrame == frame) {
					continue;
				}
				if (c.owner == null || !c.owner.gameObject.live) {
					Finish(c);
					continue;
				}
				if (time < c.resumeAt || (c.waitFor != null && !c.waitFor.done)) {
					continue;
				}
				Safe(() => Advance(c));
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				if ((object)c.owner == owner && (methodName == null || c.methodName == methodName)) {
					Finish(c);
				}
			}
		}

		internal static void DestroyNow(Object o, bool callbacks)
		{
			if (ReferenceEquals(o, null) || o.destroyed) {
				return;
			}
			GameObject go = o as GameObject;
			if (go == null) {
				Component c = (Component)o;
				// Destroying a Transform is skipped silently here, where Unity refuses it and logs
				// an error.
				if (c is Transform) {
					return;
				}
				DestroyComponent(c, callbacks);
				c._gameObject.components.Remove(c);
				return;
			}
			if (go.isAsset) {
				return;
			}
			foreach (GameObject each in go.transform.Subtree().ToArray()) {
				foreach (Component c in each.components.ToArray()) {
					DestroyComponent(c, callbacks);
				}
				each.destroyed = true;
				objects.Remove(each);
			}
			if (go.transform._parent != null) {
				go.transform._parent.children.Remove(go.transform);
			}
		}

		private static void DestroyComponent(Component c, bool callbacks)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				StopCoroutines(b, null);
				invokes.RemoveAll(e => (object)e.owner == b);
				if (callbacks) {
					Safe(() => b.CallOnDisable());
					if (b.awoken) {
						Safe(() => Messages.Call(b, "OnDestroy", null, false));
					}
				}
			}
			c.destroyed = true;
		}

		private static void LoadLevelNow(string level)
		{
			foreach (GameObject go in objects.ToArray()) {
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) {
					DestroyNow(go, true);
				}
			}
			Application.loadedLevelName = level;
			if (Host.sceneBuilder != null) {
				Host.sceneBuilder(level);
			}
			foreach (MonoBehaviour b in LiveBehaviours()) {
				Safe(() => Messages.Call(b, "OnLevelWasLoaded", null, false));
			}
		}

		internal static void Clear()
		{
			foreach (GameObject go in objects.ToArray()) {
				foreach (Component c in go.components) {
					c.destroyed = true;
				}
				go.destroyed = true;
			}
			objects.Clear();
			pendingDestroy.Clear();
			destroyLater.Clear();
			coroutines.Clear();
			invokes.Clear();
			errors.Clear();
			pendingLevel = null;
			time = 0;
			realtime = 0;
			frame = 0;
		}
	}

	/// <summary>Deep copy of a GameObject hierarchy for Instantiate, with inner references remapped.</summary>
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent)
		{
			if (original == null) {
				throw new ArgumentException("The thing you want to instantiate is null.");
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			// The parent argument is not used, so the clone always starts at the root, where
			// Unity's Instantiate with a parent puts the clone under that parent.
			GameObject clone = CloneObjects(source, null, map);
			clone.name = source.name + "(Clone)";
			clone.transform.localPosition = source.transform.position;
			clone.transform.localScale = source.transform.lossyScale;
			foreach (KeyValuePair<object, object> pair in map.ToArray()) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields(pair.Key, pair.Value, map);
					((Component)pair.Value).OnCloned();
				}
			}
			foreach (GameObject go in clone.transform.Subtree().ToArray()) {
				if (!go.live) {
					continue;
				}
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
					if (go.live && !b.destroyed) {
						b.Activate();
					}
				}
			}
			return original is GameObject ? (Object)clone : (Object)map[original];
		}

		private static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			go.activeSelf = source.activeSelf;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) {
				go.transform._parent = parent;
				parent.children.Add(go.transform);
			}
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) {
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = go;
				Behaviour b = c as Behaviour;
				if (b != null) {
					((Behaviour)copy)._enabled = b._enabled;
				}
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) {
				CloneObjects(child.gameObject, go.transform, map);
			}
			return go;
		}

		private static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		/// <summary>
		/// The game's components get their public and [SerializeField] fields copied, as Unity
		/// serialises them; the engine's and plugins' own components get all their fields.
		/// </summary>
		private static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			bool all = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsNotSerialized) {
						continue;
					}
					if (!all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) {
						continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		internal static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null) {
				return null;
			}
			object mapped;
			if (value is Object) {
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) {
					list.Add(CopyValue(item, map));
				}
				return list;
			}
			// Any other reference value, such as an instance of a [Serializable] class, is shared
			// with the original here, where Unity's copy gives the clone its own instance.
			return value;
		}
	}
}

// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		private string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null); }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) {
				return;
			}
			if (t > 0) {
				World.destroyLater.Add(new KeyValuePair<Object, double>(obj, World.time + t));
			} else if (!World.pendingDestroy.Contains(obj)) {
				World.pendingDestroy.Add(obj);
			}
		}
		public static void DestroyImmediate(Object obj) { World.DestroyNow(obj, true); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) {
				go.keepOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in World.objects.ToArray()) {
				if (go.destroyed || !go.activeSelf) {
					continue;
				}
				if (type.IsAssignableFrom(typeof(GameObject))) {
					found.Add(go);
				}
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c)) {
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			this.isAsset = isAsset;
			Transform t = new Transform();
			t._gameObject = this;
			components.Add(t);
			if (!isAsset) {
				World.objects.Add(this);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		internal bool live { get { return activeSelf && !isAsset && !destroyed; } }

		/// <summary>Unity 3: this object's own flag; children keep theirs.</summary>
		public bool active {
			get { return activeSelf; }
			set {
				if (activeSelf == value) {
					return;
				}
				activeSelf = value;
				if (isAsset || destroyed) {
					return;
				}
				foreach (Component c in components.ToArray()) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null) {
						continue;
					}
					if (value) {
						b.Activate();
					} else {
						b.Deactivate();
					}
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children.ToArray()) {
				child.gameObject.SetActiveRecursively(state);
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(World.FindType(className)); }
		public Component AddComponent(Type type)
		{
			if (type == null) {
				throw new ArgumentNullException("type");
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && live) {
				b.Activate();
			}
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return GetComponent(World.FindType(type)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			return null;
		}
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().Where(c => !c.destroyed).ToArray(); }
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in transform.Subtree()) {
				if (includeInactive || go.activeSelf) {
					found.AddRange(go.GetComponents<T>());
				}
			}
			return found.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour && !c.destroyed) {
					received |= Messages.Call(c, methodName, value, true);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/")) {
				string[] parts = name.Split(new[] { '/' }, 2);
				bool absolute = parts[0].Length == 0;
				string rootName = absolute ? name.Substring(1).Split('/')[0] : parts[0];
				string rest = absolute ? (name.Substring(1).Contains("/") ? name.Substring(1).Split(new[] { '/' }, 2)[1] : null) : parts[1];
				foreach (GameObject root in World.objects.ToArray()) {
					if (root.destroyed || root.name != rootName || (absolute && root.transform.parent != null)) {
						continue;
					}
					Transform t = rest == null ? root.transform : root.transform.Find(rest);
					if (t != null && t.gameObject.activeSelf) {
						return t.gameObject;
					}
				}
				return null;
			}
			foreach (GameObject go in World.objects.ToArray()) {
				if (!go.destroyed && go.activeSelf && go.name == name) {
					return go;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public AudioSource audio { get { return _gameObject.audio; } }
		public Renderer renderer { get { return _gameObject.renderer; } }
		public ParticleEmitter particleEmitter { get { return _gameObject.particleEmitter; } }

		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }

		/// <summary>Called on a clone after its fields were copied.</summary>
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public virtual bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) {
					return;
				}
				_enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b != null && gameObject.live && b.awoken) {
					if (value) {
						b.CallOnEnable();
					} else {
						b.CallOnDisable();
					}
				}
			}
		}

		/// <summary>Per-frame work of the engine's own components (animation, audio).</summary>
		internal virtual void EngineUpdate() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableCalled;

		internal void Activate()
		{
			if (!awoken) {
				awoken = true;
				Messages.Call(this, "Awake", null, false);
			}
			if (_enabled && gameObject.live && !destroyed) {
				CallOnEnable();
			}
		}

		internal void Deactivate()
		{
			CallOnDisable();
			World.StopCoroutines(this, null);
		}

		internal void CallOnEnable()
		{
			if (!enableCalled) {
				enableCalled = true;
				Messages.Call(this, "OnEnable", null, false);
			}
		}

		internal void CallOnDisable()
		{
			if (enableCalled) {
				enableCalled = false;
				Messages.Call(this, "OnDisable", null, false);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return World.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { World.StopCoroutines(this, methodName); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { World.invokes.Add(new World.InvokeEntry(this, methodName, time, repeatRate)); }
		public void CancelInvoke(string methodName) { World.invokes.RemoveAll(e => e.owner == (object)this && e.method == methodName); }
	}

	public sealed class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return _parent; }
			set {
				// Keeps the world position and scale, as Unity does.
				Vector3 pos = position;
				Vector3 scale = lossyScale;
				if (_parent != null) {
					_parent.children.Remove(this);
				}
				_parent = value;
				if (value != null) {
					value.children.Add(this);
				}
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				position = pos;
			}
		}

		private static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 lossyScale {
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 local = p - position;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		public void Translate(Vector3 translation) { position += translation; }

		/// <summary>Live, as Unity's: walks the child indices, so moving a child away skips the next.</summary>
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++) {
				yield return children[i];
			}
		}

		/// <summary>Child by name or by path of names, inactive ones included.</summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/')) {
				current = current.children.FirstOrDefault(c => !c.destroyed && c.name == part);
				if (current == null) {
					return null;
				}
			}
			return current;
		}

		/// <summary>This object and every descendant, depth first.</summary>
		internal IEnumerable<GameObject> Subtree()
		{
			yield return gameObject;
			foreach (Transform c in children.ToArray()) {
				foreach (GameObject go in c.Subtree()) {
					yield return go;
				}
			}
		}
	}

	/// <summary>Finds and calls messages (Awake, Update, SendMessage...) by name, whatever their access.</summary>
	internal static class Messages
	{
		private static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) {
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= argCount) {
						if (found == null || m.GetParameters().Length > found.GetParameters().Length) {
							found = m;
						}
					}
				}
			}
			cache[key] = found;
			return found;
		}

		/// <summary>Calls the named method if it exists; a coroutine method is started as one.</summary>
		internal static bool Call(Component target, string name, object arg, bool hasArg)
		{
			MethodInfo m = Find(target.GetType(), name, hasArg ? 1 : 0);
			if (m == null) {
				return false;
			}
			object result;
			try {
				result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if (result is IEnumerator && target is MonoBehaviour) {
				((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			}
			return true;
		}
	}
}

// The host's own API (not Unity's): what the Unity player would do around the game — frames, input,
// platform, pause/quit — and a reset of the whole world between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace StandIn
{
	public static class Host
	{
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Builds a level's own objects when it loads, as its scene would.</summary>
		public static Action<string> sceneBuilder;
		public static readonly List<string> log = new List<string>();
		public static bool echo = true;
		/// <summary>Rethrow, after the frame, what a message threw during it.</summary>
		public static bool throwErrors = true;

		internal static void Print(string line)
		{
			log.Add(line);
			if (echo) {
				Console.WriteLine(line);
			}
		}

		public static void Step() { Step(1 / 30f); }
		public static void Step(float dt)
		{
			World.Step(dt);
			if (throwErrors && World.errors.Count > 0) {
				Exception[] errors = World.errors.ToArray();
				World.errors.Clear();
				if (errors.Length == 1) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(errors[0]).Throw();
				}
				throw new AggregateException(errors);
			}
		}

		/// <summary>Runs frames of dt for the given real time.</summary>
		public static void Run(float seconds, float dt = 1 / 30f)
		{
			for (float t = 0; t < seconds - 1e-5f; t += dt) {
				Step(dt);
			}
		}

		/// <summary>Runs frames until the condition holds; false if it never did within the real time given.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 1 / 30f)
		{
			for (float t = 0; t < maxSeconds; t += dt) {
				if (condition()) {
					return true;
				}
				Step(dt);
			}
			return condition();
		}

		/// <summary>The touches of the next frame.</summary>
		public static void SetTouches(params Touch[] touches) { Input.nextTouches = touches; }
		public static void SetMouse(Vector3 position, bool pressed) { Input.nextMouse = position; Input.nextButtons[0] = pressed; }
		public static void SetInputString(string typed) { Input.nextInputString = typed; }
		/// <summary>GUI.Button with this label is pressed in the next frame.</summary>
		public static void ClickGUI(string label) { GUI.nextClicked.Add(label); }
		public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }

		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused, true); }
		public static void Quit() { SendToAll("OnApplicationQuit", null, false); }

		private static void SendToAll(string message, object arg, bool hasArg)
		{
			foreach (GameObject go in World.objects.ToArray()) {
				if (!go.live) {
					continue;
				}
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
					World.Safe(() => Messages.Call(b, message, arg, hasArg));
				}
			}
		}

		/// <summary>
		/// Destroys every object (persistent ones too), clears time, input, loaded resources and the log,
		/// gives a fresh empty persistent data path, and puts the game's and stand-ins' static fields
		/// back as they were before the first reset.
		/// </summary>
		public static void Reset()
		{
			if (statics == null) {
				TakeStatics();
			}
			World.Clear();
			Input.Clear();
			Resources.Clear();
			Time.timeScale = 1;
			Time.deltaTime = 0;
			Screen.width = 640;
			Screen.height = 960;
			Application.platform = RuntimePlatform.IPhonePlayer;
			Application.loadedLevelName = "";
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(Application.persistentDataPath);
			PlayerPrefs.DeleteAll();
			sceneBuilder = null;
			throwErrors = true;
			log.Clear();
			RestoreStatics();
		}

		private class StaticValue
		{
			internal FieldInfo field;
			internal object value;
			internal object[] items;
		}

		private static List<StaticValue> statics;

		private static IEnumerable<Type> ResettableTypes()
		{
			try {
				Assembly.Load("Game");
			} catch (Exception) {
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				if (a.GetName().Name != "Game" && a != typeof(Host).Assembly) {
					continue;
				}
				foreach (Type t in a.GetTypes()) {
					if (!t.ContainsGenericParameters && t.Namespace != "UnityEngine" && t.Namespace != "StandIn") {
						yield return t;
					}
				}
			}
		}

		private static void TakeStatics()
		{
			statics = new List<StaticValue>();
			foreach (Type t in ResettableTypes()) {
				try {
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				} catch (Exception) {
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsLiteral) {
						continue;
					}
					StaticValue v = new StaticValue { field = f, value = f.GetValue(null) };
					if (v.value is IDictionary) {
						List<object> entries = new List<object>();
						foreach (DictionaryEntry e in (IDictionary)v.value) {
							entries.Add(e);
						}
						v.items = entries.ToArray();
					} else if (v.value is IList && !(v.value is Array)) {
						v.items = ((IList)v.value).Cast<object>().ToArray();
					}
					statics.Add(v);
				}
			}
		}

		private static void RestoreStatics()
		{
			foreach (StaticValue v in statics) {
				if (!v.field.IsInitOnly) {
					v.field.SetValue(null, v.value);
				}
				if (v.items == null) {
					continue;
				}
				object current = v.field.GetValue(null);
				if (current is IDictionary) {
					IDictionary d = (IDictionary)current;
					d.Clear();
					foreach (DictionaryEntry e in v.items) {
						d[e.Key] = e.Value;
					}
				} else {
					IList l = (IList)current;
					l.Clear();
					foreach (object item in v.items) {
						l.Add(item);
					}
				}
			}
		}
	}
}

// Stand-in for Unity's runtime services: Time, Input, Screen, Application, Debug, PlayerPrefs, GUI, Gizmos, iPhoneKeyboard and attributes.
using System;
using System.Collections.Generic;
using StandIn;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)World.time; } }
		public static float realtimeSinceStartup { get { return (float)World.realtime; } }
	}

	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
		public Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
			deltaPosition = Vector2.zero;
			deltaTime = 0;
		}
	}

	public static class Input
	{
		internal static Touch[] nextTouches = new Touch[0];
		internal static bool[] nextButtons = new bool[3];
		internal static Vector3 nextMouse;
		internal static string nextInputString = "";
		private static Touch[] _touches = new Touch[0];
		private static bool[] buttons = new bool[3];

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get; private set; } = "";
		public static bool GetMouseButton(int button) { return buttons[button]; }

		/// <summary>What the host set for this frame becomes the input; touches and typed text last one frame.</summary>
		internal static void BeginFrame()
		{
			_touches = nextTouches;
			nextTouches = new Touch[0];
			buttons = (bool[])nextButtons.Clone();
			mousePosition = nextMouse;
			inputString = nextInputString;
			nextInputString = "";
			GUI.clicked.UnionWith(GUI.nextClicked);
			GUI.nextClicked.Clear();
		}

		internal static void EndFrame()
		{
			GUI.clicked.Clear();
		}

		internal static void Clear()
		{
			nextTouches = new Touch[0];
			_touches = new Touch[0];
			nextButtons = new bool[3];
			buttons = new bool[3];
			nextMouse = mousePosition = Vector3.zero;
			nextInputString = inputString = "";
			GUI.clicked.Clear();
			GUI.nextClicked.Clear();
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed size here; Unity reports the real screen's pixels.
		/// </summary>
		public static int width = 640;
		public static int height = 960;
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, WebPlayer }

	public static class Application
	{
		/// <summary>
		/// Fixed here; Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.IPhonePlayer;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor; } }
		public static bool isWebPlayer { get { return platform == RuntimePlatform.WebPlayer; } }
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>Loads at the end of the frame, as Unity does.</summary>
		public static void LoadLevel(string name) { World.pendingLevel = name; }
	}

	public static class Debug
	{
		/// <summary>
		/// Always false here; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Host.Print("Warning: " + message); }
		public static void LogError(object message) { Host.Print("Error: " + message); }
	}

	/// <summary>Kept in memory for the life of the process.</summary>
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void SetInt(string key, int value) { values[key] = value; }
	}

	/// <summary>No drawing: a button is pressed when the host clicked its label for this frame.</summary>
	public static class GUI
	{
		internal static readonly HashSet<string> nextClicked = new HashSet<string>();
		internal static readonly HashSet<string> clicked = new HashSet<string>();
		public static bool Button(Rect position, string text) { return clicked.Contains(text); }
	}

	public static class Gizmos
	{
		/// <summary>
		/// These draw nothing here; Unity draws them in the Scene view.
		/// </summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	/// <summary>The on-screen keyboard; the host types into the open one through its text and closes it with active.</summary>
	public class iPhoneKeyboard
	{
		public static iPhoneKeyboard current { get; private set; }
		public string text;
		public bool active = true;
		public static iPhoneKeyboard Open(string text)
		{
			current = new iPhoneKeyboard();
			current.text = text;
			return current;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;
		public ContextMenu(string name) { menuItem = name; }
	}
}

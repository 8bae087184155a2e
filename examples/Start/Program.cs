// The host's part of a start, as the Unity player would do it: the main camera, StartScene with its
// first scene, then frames until that level is loaded. Each level gets a main camera, as its scene has.
using System;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	public static int Main()
	{
		Host.sceneBuilder = level => makeCamera();
		makeCamera();
		StartScene start = new GameObject("StartScene").AddComponent<StartScene>();
		start.firstScene = "SaveLoadScene";

		for (int frame = 0; frame < 600 && Application.loadedLevelName != start.firstScene; frame++) {
			Host.Step(1 / 30f);
		}
		Console.WriteLine("Level loaded: " + Application.loadedLevelName);
		foreach (string alive in new[] { "GameDelegate", "LoadScene2", "NavigationController", "PurchaseManager", "AdController" }) {
			Console.WriteLine(alive + ": " + (Object.FindObjectOfType(Type.GetType(alive + ", Game")) != null ? "alive" : "missing"));
		}
		return Application.loadedLevelName == start.firstScene ? 0 : 1;
	}

	private static void makeCamera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
	}
}

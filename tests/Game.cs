// The tests' reach into the game: a fresh start through the example's scene, buttons pressed as the host does.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	/// <summary>
	/// Shared by every test; the assembly attribute above turns off parallel runs, so two tests
	/// never write it at once.
	/// </summary>
	public static List<string> Log = new List<string>();
	public static string Data;

	public static GameManager GM { get { return GameManager.Instance; } }

	// A new start of the game, in its own save folder unless one is given (a restart)
	public static void Boot(bool tutorial = false, string lang = "en_US.UTF-8", string data = null)
	{
		// Set before Scene.Boot so the start sees it; the Korean tests depend on this.
		Environment.SetEnvironmentVariable("LANG", lang);
		Data = data ?? Directory.CreateTempSubdirectory("halloween").FullName;
		Log.Clear();
		Engine.Output = Log.Add;
		Scene.Boot(tutorial, Data, 1);
	}

	// A button press (a public method, as the host calls it), then a frame
	public static void Press(string path, string method, params string[] args)
	{
		Scene.Call(path, method, args);
		Engine.Step(1 / 60f);
	}

	public static void Wait(float seconds)
	{
		// One step per 1/60 s, rounded: 2.5 s is 150 steps, 1/60 s is one.
		for(int i = (int)Math.Round(seconds * 60); i > 0; i--)
			Engine.Step(1 / 60f);
	}

	public static T Get<T>(string path)
	{
		return Scene.Find(path).GetComponent<T>();
	}

	public static string Text(string path)
	{
		return Get<UILabel>(path).text;
	}

	public static bool Shown(string path)
	{
		return Scene.Find(path).activeSelf;
	}
}

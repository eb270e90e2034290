using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the facades are process-wide, as in the engine: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, in a folder of its own for the account stand-in's files,
/// with the game's log kept to read.
/// </summary>
public static class Play
{
	public static StringWriter Log;

	public static string Boot(string user = null, Action<string> accounts = null)
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "lufdata"));
		Directory.SetCurrentDirectory(folder);
		if (accounts != null)
			accounts(Path.Combine(folder, "lufdata"));
		typeof(LegoAPI).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Quiet();
		Host.Start(user);
		return folder;
	}

	/// <summary>A new, empty scene with the log kept, for tests that make their own objects.</summary>
	public static void Quiet()
	{
		Engine.Reset();
		typeof(GUIInputButton).GetField("_currentButtonPath", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, string.Empty);
		Log = new StringWriter();
		Console.SetOut(Log);
	}

	public static void Do(params string[] commands)
	{
		foreach (string command in commands)
			Host.Execute(command);
	}

	/// <summary>The log written since the mark, and a new mark.</summary>
	public static string Since(ref int mark)
	{
		string all = Log.ToString(), since = all.Substring(mark);
		mark = all.Length;
		return since;
	}

	public static int Mark { get { return Log.ToString().Length; } }

	public static T Find<T>(string path) where T : Component
	{
		return GameObject.Find(path).GetComponent<T>();
	}

	public static GUIObject Gui(string path)
	{
		return Find<GUIEd_Object>(path)._object;
	}

	public static string Location { get { return Facades<FlowFacade>.Instance.CurrentLocation; } }

	// Steps of a playthrough, as a person would take them.

	public static void ToMainMenu()
	{
		Do("click Start", "wait 3", "click No");
	}

	public static void ToMainCarousel()
	{
		ToMainMenu();
		Do("click playButton", "click Next", "click Next", "wait 3");
	}

	/// <summary>Chooses the type whose areas are named like this one, then the area.</summary>
	public static void ToStage1(string area = "Bar Area 1")
	{
		ToMainCarousel();
		for (int i = 0; !area.StartsWith(Scene.Types[i]); i++)
			Do("click rightCarousel");
		Do("click selectButton", "wait 2", "click " + area + "/Hotspot/Hotspot");
	}

	/// <summary>Picks the design now selected, lowers it onto the area and lands it.</summary>
	public static void PlaceSelected()
	{
		Do("click selectButton", "wait 3", "axis Vertical -1", "press", "wait 1", "release");
	}

	/// <summary>A whole build, from the main carousel to the party question.</summary>
	public static void BuildAt(string area)
	{
		ToStage1(area);
		for (int stage = 1; stage <= 3; stage++)
			Do(stage == 1 ? "wait 0" : "wait 2", "click selectButton", "wait 3", "axis Vertical -1", "press", "wait 1", "release", "click Next");
	}
}

using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: makes the scene, runs the engine's player loop and takes commands typed on standard
/// input until "quit" or its end: click NAME, press, release, axis NAME VALUE, wait SECONDS.
/// "--user NAME" signs that user in at the account stand-in first.
/// </summary>
public static class Host
{
	public const float FRAME = 1f / 30f;

	public static void Main(string[] args)
	{
		string user = null;
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--user")
				user = args[i + 1];
		Start(user);
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			Execute(line);
		}
	}

	public static void Start(string user)
	{
		LUFAPI.user.SignedInUser.name = user;
		Scene.Build();
		Engine.Frame(FRAME);
	}

	public static void Execute(string line)
	{
		string[] words = line.Split(new char[] { ' ' }, 2);
		string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "click":
				Click(argument);
				break;
			case "press":
			case "release":
				Input.SetMouseButton(0, words[0] == "press");
				Engine.Frame(FRAME);
				break;
			case "axis":
				string[] axis = argument.Split(' ');
				Input.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
				break;
			case "wait":
				Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture), FRAME);
				break;
			default:
				Console.WriteLine("Unknown command: " + line);
				break;
		}
	}

	/// <summary>Points at the named GUI or scene object (a name, or a path from a root object) and clicks it.</summary>
	public static void Click(string name)
	{
		GameObject target = Find(name);
		if (target == null)
		{
			Console.WriteLine("Nothing to click is named " + name);
			return;
		}
		GUIEd_Object gui = target.GetComponent<GUIEd_Object>();
		if (gui != null)
		{
			Rect bounds = gui._object.screenBounds;
			Input.mousePosition = new Vector3(bounds.x + bounds.width / 2, Screen.height - (bounds.y + bounds.height / 2), 0);
			Engine.PointAt(null);
		}
		else
		{
			Input.mousePosition = new Vector3(Screen.width - 1, 0, 0);
			Engine.PointAt(target);
		}
		Engine.Frame(FRAME);
		Input.SetMouseButton(0, true);
		Engine.Frame(FRAME);
		Input.SetMouseButton(0, false);
		Engine.Frame(FRAME);
	}

	/// <summary>Of the objects so named, a GUI button that takes input now comes first.</summary>
	static GameObject Find(string name)
	{
		if (name.Contains("/"))
			return GameObject.Find(name);
		GameObject[] named = Engine.Named(name);
		GameObject found = Array.Find(named, go => go.GetComponent<GUIEd_Object>() != null && IsButtonOn(go.GetComponent<GUIEd_Object>()));
		return found ?? Array.Find(named, go => go.activeInHierarchy);
	}

	static bool IsButtonOn(GUIEd_Object gui)
	{
		GUIInputButton button = gui._object.tryGetChild("input") as GUIInputButton;
		return button != null && button.Enabled;
	}
}

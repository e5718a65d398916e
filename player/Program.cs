// Stands in for the Unity player: starts the first scene, Menu, and loads the scene an argument
// names, then runs frames through the stand-in engine as standard input asks, one command a line:
//   click X Y             left press at GUI point X, Y (from the top left), released the next frame
//   rdrag X1 Y1 X2 Y2     right button down at the first point, moved to the second, up
//   key NAME              a KeyCode name for one frame, released the next (NAME+NAME: keys together)
//   hold NAME N           a key held N frames, released the next (NAME+NAME: keys together)
//   wait N                N frames
//   screen                print the last frame's GUI draw list (kind, rect, text) and the 3D labels
// The run ends at Application.Quit or at the end of input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Application.dataPath = FindDataPath();
		// As a Linux player has it; the save files go in its parent folder.
		string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
		Application.persistentDataPath = Path.Combine(home, ".config", "unity3d", "Lantern Cove", "Game");
		Directory.CreateDirectory(Application.persistentDataPath);
		Start(args.Length > 0 ? args[0] : "Menu");
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			try { Run(w); }
			catch (FormatException) { Console.WriteLine("? " + line); }
			catch (IndexOutOfRangeException) { Console.WriteLine("? " + line); }
			catch (ArgumentException) { Console.WriteLine("? " + line); }
		}
		Console.WriteLine("End at frame " + Time.frameCount + " in scene " + Host.scene + (Host.quit ? " (quit)" : string.Empty));
	}

	// The checkout's src/, found from the working folder or the program's own.
	public static string FindDataPath()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return Path.Combine(d.FullName, "src");
		return Path.Combine(Directory.GetCurrentDirectory(), "src");
	}

	// As the Unity player: the first scene is Menu, whose Main reads the install path (the demo) at
	// the end of its first frame; a scene named on the command line is loaded after that.
	public static void Start(string scene)
	{
		Host.sceneBuilder = Scenes.Build;
		Host.Load("Menu");
		Host.Frame();
		if (scene == "Menu") return;
		Application.LoadLevel(scene);
		Frames(2);
	}

	public static void Run(string[] w)
	{
		switch (w[0])
		{
			case "click":
				Input.SetMouse(float.Parse(w[1]), Screen.height - float.Parse(w[2]));
				Input.SetButton(0, true); Frames(1);
				Input.SetButton(0, false); Frames(1);
				break;
			case "rdrag":
				Input.SetMouse(float.Parse(w[1]), Screen.height - float.Parse(w[2]));
				Input.SetButton(1, true); Frames(1);
				Input.SetMouse(float.Parse(w[3]), Screen.height - float.Parse(w[4])); Frames(1);
				Input.SetButton(1, false); Frames(1);
				break;
			case "key":
			case "hold":
				KeyCode[] keys = Array.ConvertAll(w[1].Split('+'), k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true));
				foreach (KeyCode k in keys) Input.SetKey(k, true);
				Frames(w[0] == "hold" ? int.Parse(w[2]) : 1);
				foreach (KeyCode k in keys) Input.SetKey(k, false);
				Frames(1);
				break;
			case "wait":
				Frames(int.Parse(w[1]));
				break;
			case "screen":
				foreach (var d in GUI.drawn) Console.WriteLine(d);
				// The 3D labels, where the camera shows them.
				foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
				{
					Vector3 p = Camera.main.WorldToScreenPoint(t.transform.position);
					if (t.renderer.enabled) Console.WriteLine("TextMesh [" + (int)p.x + " " + (int)(Screen.height - p.y) + "] " + t.text.Replace("\r\n", " / "));
				}
				break;
			default:
				throw new ArgumentException(w[0]);
		}
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n && !Host.quit; i++) Host.Frame();
	}
}

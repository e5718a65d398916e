using System;
using System.IO;
using System.Linq;
using UnityEngine;

// The game keeps its state in statics, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene as player/ does (through Menu), with the saves in a new temporary folder, and
/// drives it with the player's own input commands.
/// </summary>
static class Harness
{
	public static string saves;

	public static void Start(string scene, string dataPath = null)
	{
		// What a new process has.
		Main.demoversion = false;
		Game.maptexture = null;
		Settings._language = 0;
		Settings._soundlevel = 0;
		AudioListener.volume = 1;
		AudioListener.pause = false;
		Cam.campos = Vector3.zero;
		UnityEngine.Random.seed = 1;
		Time.timeScale = 1;
		Host.quit = false;
		Host.exceptions = 0;
		Application.dataPath = dataPath ?? Program.FindDataPath();
		saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = Path.Combine(saves, "Game");
		Directory.CreateDirectory(Application.persistentDataPath);
		Program.Start(scene);
	}

	// An install path whose last folder has the given name and holds the checkout's src/.
	public static string DemoPath(string name)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-install-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Directory.CreateSymbolicLink(Path.Combine(dir, name), Program.FindDataPath());
		return Path.Combine(dir, name);
	}

	// The Game scene (ZTest unless a map is chosen) past its goals message.
	public static void Play(string dataPath = null)
	{
		Start("Game", dataPath);
		Do("wait 1");
		Click("Ok");
	}

	// The GUI point (from the top left) where the camera shows a world point.
	public static string At(Vector3 w)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(w);
		return (int)p.x + " " + (int)(Screen.height - p.y);
	}

	// Lines of player input: click X Y, rdrag X1 Y1 X2 Y2, key NAME, hold NAME N, wait N.
	public static void Do(string commands)
	{
		foreach (string line in commands.Split('\n'))
		{
			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length > 0) Program.Run(w);
		}
	}

	// The first control of the last frame whose text holds the given text.
	public static DrawItem Drawn(string text, string kind = null)
	{
		return GUI.drawn.FirstOrDefault(d => d.text != null && d.text.Contains(text) && (kind == null || d.kind == kind));
	}

	// Clicks the middle of the button showing the text.
	public static void Click(string text)
	{
		DrawItem b = Drawn(text, "Button");
		if (b == null) throw new InvalidOperationException("No button " + text + " in " + string.Join(" | ", GUI.drawn.Select(d => d.text)));
		Do("click " + (b.rect.x + b.rect.width / 2) + " " + (b.rect.y + b.rect.height / 2));
	}
}

/*
 * Drives the menu scene with Harness clicks and keys, and checks the mission-map labels, zooming
 * and the mission dialog, settings, save files and demo mode. Bodies and menu entries are found
 * among the buttons of the last drawn frame. Body buttons are the unlabelled ones in planet order,
 * and menu buttons are matched by the label that closes their size markup. Restart reloads Menu
 * without Harness.Start, so the save folder and the files written into it carry over, which the
 * save and settings tests rely on. Tests that change the static language set it back to 0.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
	static string Label(string planet)
	{
		// Text of the first TextMesh holding the planet name between > and <; First throws when no
		// such label is shown.
		return Object.FindObjectsOfType<TextMesh>().First(t => t.text.Contains(">" + planet + "<")).text;
	}

	// Planet buttons are the empty buttons Main draws in planet order (moons only when zoomed in).
	static void ClickBody(string planet)
	{
		DrawItem b = GUI.drawn.Where(d => d.kind == "Button" && d.text == string.Empty).ElementAt(Array.IndexOf(Main.planetname, planet));
		Harness.Do("click " + (b.rect.x + b.rect.width / 2) + " " + (b.rect.y + b.rect.height / 2));
	}

	// The menu buttons whose label is the given text (the flags have none).
	static void ClickMenu(string label, int nth = 0)
	{
		// nth picks among several buttons with the same label, as for the repeated " " sound
		// buttons; ElementAt throws if there are fewer.
		DrawItem b = GUI.drawn.Where(d => d.kind == "Button" && d.text.EndsWith(">" + label + "</size>")).ElementAt(nth);
		Harness.Do("click " + (b.rect.x + b.rect.width / 2) + " " + (b.rect.y + b.rect.height / 2));
	}

	static int Mission(string name)
	{
		return Array.IndexOf(Main.missionname, name);
	}

	// A new start of the program with the same save folder.
	static void Restart()
	{
		// One frame and three waits let the reloaded menu read its files and draw the labels.
		Host.Load("Menu");
		Host.Frame();
		Harness.Do("wait 3");
	}

	[Fact]
	public void MissionMapListsEachBodysMissions()
	{
		Harness.Start("Menu");
		Harness.Do("wait 3");
		// Orphey's label names its one mission, and Terra's shows a count of 3 followed by
		// Text.get(49).
		Assert.Contains("Landing", Label("Orphey"));
		Assert.Contains("3 " + Text.get(49), Label("Terra"));
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void MapSetOfItsOwnNamesAMoonsOnlyMissionOnItsPlanet()
	{
		// A data folder holding only two maps shows how missions are placed when there are fewer
		// maps than bodies.
		string data = Path.Combine(Path.GetTempPath(), "menu-tests-" + Guid.NewGuid().ToString("N"));
		string maps = Path.Combine(data, "Resources", "Maps");
		Directory.CreateDirectory(maps);
		try
		{
			// Fewer maps than bodies; Eix has none of its own, its moon Eix Alpha one.
			foreach (string name in new[] { "Landing", "Moonbase" })
				File.Copy(Path.Combine(Program.FindDataPath(), "Resources", "Maps", name + ".png"), Path.Combine(maps, name + ".png"));
			Harness.Start("Menu", data);
			Harness.Do("wait 3");
			// Moonbase's mission planet is index 7, yet the name shows in Eix's label, so a moon's
			// mission is listed on its planet.
			Assert.Equal(7, Main.missionplanet[Mission("Moonbase")]);
			Assert.Contains("Moonbase", Label("Eix"));
			Assert.Equal(0, Host.exceptions);
		}
		finally
		{
			// Removes the temporary folder even when an assertion fails.
			Directory.Delete(data, true);
		}
	}

	[Fact]
	public void LabelsShowProgressAndKeyLCyclesLanguage()
	{
		Harness.Start("Menu");
		Settings.language = 0;
		// Passing these four missions changes the labels of the bodies that hold them. Key L then
		// moves the language from 0 to 1, and Eix's label is drawn from table 1.
		Main.missionpassed[Mission("Landing")] = true;
		Main.missionpassed[Mission("Highlands")] = true;
		Main.missionpassed[Mission("Plates")] = true;
		Main.missionpassed[Mission("Ridge")] = true;
		Harness.Do("wait 2");
		Assert.Contains("Landing " + Text.get(4), Label("Orphey"));
		Assert.Contains(Text.get(46) + " 1 " + Text.get(47) + " 3", Label("Terra"));
		Assert.Contains(Text.get(48), Label("Beta omex"));
		Assert.Contains("2 " + Text.get(49), Label("Eix"));
		Harness.Do("key L\nwait 1");
		Assert.Equal(1, Settings.language);
		Assert.Contains("2 " + Text.strings[1][49], Label("Eix"));
		Assert.Equal(0, Host.exceptions);
		// Language is static, so it goes back to 0 for later tests.
		Settings.language = 0;
	}

	[Fact]
	public void BodyWithViewOffsetZoomsAndBackClosesDialogBeforeZoomingOut()
	{
		Harness.Start("Menu");
		Harness.Do("wait 3");
		// The first click on Terra zooms in: orthographic size 0.25, a Back button and visible
		// moon labels. A second click opens the dialog in mode 20. Back first closes the dialog
		// (mode -5), and only a second Back zooms out to size 1.
		ClickBody("Terra");
		Harness.Do("wait 2");
		Assert.NotNull(Harness.Drawn("<< Back", "Button"));
		Assert.Equal(0.25f, Camera.main.orthographicSize);
		Assert.True(Object.FindObjectsOfType<TextMesh>().First(t => t.text.Contains(">Terra moon<")).renderer.enabled);
		ClickBody("Terra");
		Assert.Equal(20, Menu.mode);
		Harness.Click("<< Back");
		Assert.Equal(-5, Menu.mode);
		Assert.NotNull(Harness.Drawn("<< Back", "Button"));
		Harness.Click("<< Back");
		Harness.Do("wait 2");
		Assert.Null(Harness.Drawn("<< Back"));
		Assert.NotNull(Harness.Drawn("Game Settngs", "Button"));
		Assert.Equal(1f, Camera.main.orthographicSize);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void BodyWithOneMissionLoadsGameWithItsMap()
	{
		Harness.Start("Menu");
		Harness.Do("wait 3");
		// Orphey has one mission, so a single click loads Game with Landing.
		ClickBody("Orphey");
		Harness.Do("wait 100");
		Assert.Equal("Game", Host.scene);
		Assert.Equal("Landing", Game.mapname);
		Assert.Equal(0, Host.exceptions);
	}

	[Theory]
	[InlineData("Terra", 3, 0)]
	[InlineData("Terra", 3, 2)]
	[InlineData("Beta omex", 2, 1)]
	public void SelectMissionDialogHasAButtonPerMissionAndLoadsTheChosenOne(string planet, int missions, int chosen)
	{
		Harness.Start("Menu");
		Harness.Do("wait 3");
		// The first click zooms in, and the second opens Select mission with one labelled button
		// per mission of that planet, up to three. Choosing button k sets mode 40 + k, for example
		// mode 42 for the third, before Game loads that map.
		ClickBody(planet);
		Harness.Do("wait 2");
		ClickBody(planet);
		Assert.Equal("Select mission", Menu.message);
		string[] labels = { Menu.but1lab, Menu.but2lab, Menu.but3lab };
		int p = Array.IndexOf(Main.planetname, planet);
		for (int i = 0; i < missions; i++) Assert.Equal(p, Main.missionplanet[Mission(labels[i])]);
		Assert.Equal(missions, GUI.drawn.Count(d => d.kind == "Button" && labels.Take(missions).Any(l => d.text.EndsWith(">" + l + "</size>"))));
		ClickMenu(labels[chosen]);
		Assert.Equal(40 + chosen, Menu.mode);
		Harness.Do("wait 100");
		Assert.Equal("Game", Host.scene);
		Assert.Equal(labels[chosen], Game.mapname);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void PassedMissionIsSavedShownOnNextStartAndReloadScenarioClearsIt()
	{
		Harness.Start("Menu");
		Settings.language = 0;
		// Harness.Start already leaves a missions.sav in the new save folder.
		Assert.True(File.Exists(Path.Combine(Harness.saves, "missions.sav")));
		Main.missionpassed[Mission("Landing")] = true;
		Main.SaveGame();
		Restart();
		Assert.True(Main.missionpassed[Mission("Landing")]);
		Assert.Contains("Landing " + Text.get(4), Label("Orphey"));
		Harness.Click("Game Settngs");
		// Text.get(10) asks with message 52. Answering with Text.get(51) keeps the pass in mode 7,
		// while Text.get(50) leaves no mission passed after the next start.
		Harness.Click(Text.get(10));
		Assert.Equal(Text.get(52), Menu.message);
		Harness.Click(Text.get(51));
		Assert.Equal(7, Menu.mode);
		Assert.True(Main.missionpassed[Mission("Landing")]);
		Harness.Click(Text.get(10));
		Harness.Click(Text.get(50));
		Harness.Do("wait 1");
		Assert.Equal(7, Menu.mode);
		Restart();
		Assert.DoesNotContain(true, Main.missionpassed);
		Assert.DoesNotContain(Text.get(4), Label("Orphey"));
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void MenuSettingsChangeSoundLanguageAndGraphicsAndKeepThemInSettingsFile()
	{
		Harness.Start("Menu");
		Harness.Do("wait 3");
		// A first start has full sound, and the next start plays.
		Assert.Equal(1f, Settings.soundlevel);
		Restart();
		Assert.Equal(1f, AudioListener.volume);
		Assert.False(AudioListener.pause);
		// Starting from sound 0 and quality 3 makes the results traceable. Each " " click adds
		// 0.25, so two give 0.5, and the fourth unlabelled button sets language 3.
		Settings.soundlevel = 0;
		Settings.graphicsquality = 3;
		Harness.Click("Game Settngs");
		ClickMenu(" ");
		ClickMenu(" ");
		Assert.Equal(0.5f, Settings.soundlevel);
		ClickMenu(string.Empty, 3);
		Assert.Equal(3, Settings.language);
		Harness.Click(Text.get(26));
		Harness.Click(Text.get(25) + ": 3");
		Assert.Equal(0, Settings.language);
		Harness.Click(Text.get(30));
		Harness.Click(Text.get(21) + ": 3");
		Harness.Click(Text.get(24) + ": 2");
		Harness.Click(Text.get(44) + ": False");
		Harness.Click(Text.get(45) + ": 2");
		Harness.Click(Text.get(27));
		Assert.Equal(8, Menu.mode);
		// settings.txt is binary and is read in write order: int language, bool, float sound
		// level, int, bool, float, int, bool.
		using (var r = new BinaryReader(new MemoryStream(File.ReadAllBytes(Path.Combine(Harness.saves, "settings.txt")))))
		{
			Assert.Equal(0, r.ReadInt32());
			r.ReadBoolean();
			Assert.Equal(0.5f, r.ReadSingle());
			Assert.Equal(4, r.ReadInt32());
			Assert.True(r.ReadBoolean());
			Assert.Equal(2.2f, r.ReadSingle(), 3);
			Assert.Equal(0, r.ReadInt32());
			Assert.True(r.ReadBoolean());
		}
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void DemoOpensStoreLinkAndLocksDemoFlaggedMission()
	{
		Harness.Start("Menu", Harness.DemoPath("Demo"));
		Harness.Do("wait 3");
		Assert.True(Main.demoversion);
		// Console.Out is swapped so that the OpenURL line printed by the store button can be read;
		// finally restores it even if the click throws.
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try { Harness.Click(Text.get(33)); }
		finally { Console.SetOut(console); }
		Assert.Contains("OpenURL ", output.ToString());
		// The demo-flagged Outpost shows Text.get(35) on Alpha omex, and clicking that body stays
		// in the menu with no planet selected.
		Assert.Contains("Outpost " + Text.get(35), Label("Alpha omex"));
		ClickBody("Alpha omex");
		Harness.Do("wait 100");
		Assert.Equal("Menu", Host.scene);
		Assert.Equal(-1, Main.selectedplanet);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void EscapeExitButtonAndMenuExitQuit()
	{
		// Each quit path starts fresh: Escape, the Text.get(9) button, and Text.get(29) inside
		// settings.
		Harness.Start("Menu");
		Harness.Do("wait 3\nkey Escape");
		Assert.True(Host.quit);
		Harness.Start("Menu");
		Harness.Do("wait 3");
		Harness.Click(Text.get(9));
		Assert.True(Host.quit);
		Harness.Start("Menu");
		Harness.Do("wait 3");
		Harness.Click("Game Settngs");
		Harness.Click(Text.get(29));
		Harness.Do("wait 1");
		Assert.True(Host.quit);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void SettingsWrapAround()
	{
		Harness.Start("Menu");
		// The setters wrap instead of clamping. Language -1 gives the last table and Length gives
		// 0. Sound 1.25 gives 0 and pauses audio, and -0.25 gives 1 and resumes it. Quality runs
		// over 0..5 and shadows over 0..2.
		Settings.language = -1;
		Assert.Equal(Text.strings.Length - 1, Settings.language);
		Settings.language = Text.strings.Length;
		Assert.Equal(0, Settings.language);
		Settings.soundlevel = 1.25f;
		Assert.Equal(0f, Settings.soundlevel);
		Assert.True(AudioListener.pause);
		Settings.soundlevel = -0.25f;
		Assert.Equal(1f, Settings.soundlevel);
		Assert.False(AudioListener.pause);
		Settings.graphicsquality = 6;
		Assert.Equal(0, Settings.graphicsquality);
		Settings.graphicsquality = -1;
		Assert.Equal(5, Settings.graphicsquality);
		Settings.shadows = 3;
		Assert.Equal(0, Settings.shadows);
		Settings.shadows = -1;
		Assert.Equal(2, Settings.shadows);
	}

	[Theory]
	[InlineData(0, false, 0.0f, 0, 0, false)]
	[InlineData(1, false, 0.6f, 0, 0, false)]
	[InlineData(2, true, 1.6f, 0, 0, false)]
	[InlineData(3, true, 1.8f, 1, 0, false)]
	[InlineData(4, true, 2.0f, 2, 2, false)]
	[InlineData(5, true, 2.2f, 2, 8, true)]
	public void QualityPresetSetsTheOptions(int quality, bool bars, float trails, int shadows, int antialiasing, bool anisotropic)
	{
		Harness.Start("Menu");
		// A preset sets all five options. For example, quality 3 turns bars on, with trails 1.8,
		// shadows 1 and no antialiasing.
		Settings.graphicsquality = quality;
		Assert.Equal(bars, Settings.showbars);
		Assert.Equal(trails, Settings.rockettrails);
		Assert.Equal(shadows, Settings.shadows);
		Assert.Equal(antialiasing, Settings.antializing);
		Assert.Equal(anisotropic, Settings.anisotropic);
	}

	[Fact]
	public void TruncatedSettingsFileFallsBackToFirstLaunchDefaults()
	{
		Harness.Start("Menu");
		string file = Path.Combine(Harness.saves, "settings.txt");
		Settings.graphicsquality = 5;
		Settings.Save();
		byte[] full = File.ReadAllBytes(file);
		// The file is cut to its first 13 bytes. On the next start quality falls back to 3, and
		// the file is written again at its full length.
		File.WriteAllBytes(file, full.Take(13).ToArray());
		Restart();
		Assert.Equal(3, Settings.graphicsquality);
		Assert.Equal(full.Length, File.ReadAllBytes(file).Length);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void SavedProgressIsMatchedByMissionName()
	{
		Harness.Start("Menu");
		// The save holds a count and two name and flag pairs. The unknown name is skipped and only
		// Ridge is marked, so passes match by name, not by position.
		using (var w = new BinaryWriter(File.Create(Path.Combine(Harness.saves, "missions.sav"))))
		{
			w.Write(2);
			w.Write("Removed map");
			w.Write(true);
			w.Write("Ridge");
			w.Write(true);
		}
		Restart();
		for (int i = 0; i < Main.missionname.Length; i++) Assert.Equal(Main.missionname[i] == "Ridge", Main.missionpassed[i]);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void UnreadableSaveIsRewritten()
	{
		Harness.Start("Menu");
		string file = Path.Combine(Harness.saves, "missions.sav");
		// Three bytes cannot be read as a save. On restart the file is rewritten, starting with
		// the count of all missions and then the first mission name.
		File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
		Restart();
		using (var r = new BinaryReader(File.OpenRead(file)))
		{
			Assert.Equal(Main.missionname.Length, r.ReadInt32());
			Assert.Equal(Main.missionname[0], r.ReadString());
		}
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void TextFallsBackToEnglishForShorterTableAndEmptyEntry()
	{
		Harness.Start("Menu");
		// Under language 2, entries 46 and 48 come from table 0, one through an empty entry and
		// one past the shorter table's end, while entry 0 comes from table 2.
		Settings.language = 2;
		Assert.Equal(Text.strings[0][48], Text.get(48));
		Assert.Equal(Text.strings[0][46], Text.get(46));
		Assert.Equal(Text.strings[2][0], Text.get(0));
		Assert.NotEqual(Text.strings[0][0], Text.get(0));
		Settings.language = 0;
	}

	[Theory]
	[InlineData("DEMO")]
	[InlineData("Lite")]
	[InlineData("LITE")]
	public void OtherDemoSpellingsMakeTheDemo(string folder)
	{
		// Install folders named DEMO, Lite or LITE also turn demo mode on and show the
		// Text.get(33) button.
		Harness.Start("Menu", Harness.DemoPath(folder));
		Harness.Do("wait 3");
		Assert.True(Main.demoversion);
		Assert.NotNull(Harness.Drawn(Text.get(33), "Button"));
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void DemoForcesNormalQualityOverSavedOneAndRefusesGraphicsSettings()
	{
		// A saved quality of 5 becomes 2 after restart. The graphics button then shows message 32
		// in mode 20 and leaves quality at 2, and Ok returns to mode 9.
		Harness.Start("Menu", Harness.DemoPath("Demo"));
		Settings.graphicsquality = 5;
		Settings.Save();
		Restart();
		Assert.Equal(2, Settings.graphicsquality);
		Harness.Click("Game Settngs");
		Harness.Click(Text.get(26));
		Harness.Click(Text.get(30));
		Harness.Click(Text.get(21));
		Assert.Equal(20, Menu.mode);
		Assert.Equal(Text.get(32), Menu.message);
		Assert.Equal(2, Settings.graphicsquality);
		Harness.Click("Ok");
		Assert.Equal(9, Menu.mode);
		Assert.Equal(0, Host.exceptions);
	}
}

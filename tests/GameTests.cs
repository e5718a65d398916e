/*
 * Plays the game scene end to end as a player would, then checks the static game state. Each test
 * starts a scene through Harness, either with a map chosen as the menu does or with ZTest. It
 * feeds the scene clicks, keys, drags and waits, then asserts on Unit, Side, Navigation, Map, Menu
 * and Time. Most tests end by requiring that Host counted no exceptions. The helpers turn the
 * world position of a unit or a map cell into a "X Y" GUI point to append to a click command.
 * RunUntil steps single frames until a condition holds. Some tests instead call game methods
 * directly, such as Unit.Add, Unit.Damage, Gun.ShootTo and Navigation.Find, to set up a case
 * before letting frames run.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Projects unit i's body transform position through Harness.At, giving a click target on that
	/// unit's body.
	/// </summary>
	static string AtUnit(int i)
	{
		return Harness.At(Unit.bodytf[i].position);
	}

	/// <summary>
	/// World z is the height here: the point is cell (x, y) raised to the map height there, so the
	/// click lands on the ground surface of that cell.
	/// </summary>
	static string AtCell(int x, int y)
	{
		return Harness.At(new Vector3(x, y, Map.GetHeight(x, y)));
	}

	// The Game scene with a map as the menu chooses it, goals message still open.
	static void StartMap(string name)
	{
		Harness.Start("Menu");
		Game.maptexture = (Texture2D)Resources.Load("Maps/" + name);
		Game.mapname = name;
		// The map fields are set before Game loads so that Game reads this texture and name; the
		// two waits let the goals message come up with time still frozen.
		Host.Load("Game");
		Harness.Do("wait 2");
	}

	/// <summary>
	/// Checks done before each one-frame wait and once more at the end, so at most frames waits run
	/// and the result is the last check; if done is already true, no frame runs. Because done runs
	/// every frame, a lambda can also collect side effects, as the wet and sent flags below do.
	/// </summary>
	static bool RunUntil(Func<bool> done, int frames)
	{
		for (int f = 0; f < frames && !done(); f++) Harness.Do("wait 1");
		return done();
	}

	/// <summary>
	/// Living units (hp above zero) of one side among the first Unit.length slots.
	/// </summary>
	static int[] Ids(int side)
	{
		return Enumerable.Range(0, Unit.length).Where(i => Unit.hp[i] > 0 && Unit.side[i] == side).ToArray();
	}

	[Fact]
	public void LevelStartBuildsTheChosenMapAndPausesForTheGoals()
	{
		StartMap("Crater");
		Assert.Equal(32, Map.size);
		// Navigation.map holds closedsector on blocked cells, -1 on free cells and a unit index
		// where a unit stands, which is why the value at (24, 3) can index Unit.type.
		Assert.Equal(Navigation.closedsector, Navigation.map[10, 14]);
		Assert.Equal(-1, Navigation.map[12, 14]);
		Assert.Equal(4, Map.GetTile(12, 14));
		Assert.InRange(Map.GetHeightMap(13, 15), 0.55f, 0.65f);
		Assert.True(Harvester.SpiceLevelAtSector(19, 8) >= 5);
		Assert.Equal(Unit.basetype, Unit.type[Navigation.map[24, 3]]);
		Assert.Equal(5, Side.units[Side.playerside]);
		Assert.Equal(4, Side.units[1]);
		Assert.Equal(800, Side.credits[Side.playerside]);
		Assert.Equal(1000, Game.passtake);
		Assert.Equal(1200, Game.time);
		Assert.InRange(Cam.campos.x, 24, 26);
		// Time is frozen while the goals message is open, and runs at scale 1 in menu mode 0 once
		// Ok closes it.
		Assert.Equal(0, Time.timeScale);
		Assert.NotNull(Harness.Drawn("collect resources: 1000", "Label"));
		Harness.Click("Ok");
		Harness.Do("wait 2");
		Assert.Equal(0, Menu.mode);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void HudTimerTogglesSpeedAndTheCreditsCornerShowsTheGoals()
	{
		Harness.Play();
		Assert.Equal("ZTest", Game.mapname);
		// The > and < around the value match it whole inside the label's rich-text markup, so 800
		// is not found inside a larger number.
		Assert.NotNull(Harness.Drawn(">800<", "Label"));
		Assert.NotNull(Harness.Drawn(">04:5", "Label"));
		// the pass-target bar: 800 of 1000, the extractor gauge: one base
		Assert.Contains(GUI.drawn, d => d.kind == "DrawTexture" && Math.Abs(d.rect.width - 1280 / 6f * 0.686f * 0.8f) < 0.1f);
		Assert.Equal(1, Side.playerextractors);
		// The timer at (100, 50) toggles the time scale between 2.5 and 1.
		Harness.Do("click 100 50");
		Assert.Equal(2.5f, Time.timeScale);
		Harness.Do("click 100 50");
		Assert.Equal(1, Time.timeScale);
		// The credits corner reopens the goals message in mode 20 but, unlike the level start,
		// leaves time running.
		Harness.Do("click 1170 50\nwait 1");
		Assert.Equal(20, Menu.mode);
		Assert.NotNull(Harness.Drawn("collect resources: 1000", "Label"));
		Assert.Equal(1, Time.timeScale);
		Harness.Click("Ok");
		Assert.Equal(0, Menu.mode);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void CameraPansTurnsTiltsAndTheModeButtonsSetIt()
	{
		Harness.Play();
		float x = Cam.campos.x;
		// Ten frames of LeftArrow move campos.x by exactly 3; with RightControl held, the arrow
		// keys turn and tilt camrot instead of panning.
		Harness.Do("hold LeftArrow 10");
		Assert.Equal(x - 3, Cam.campos.x, 2);
		Harness.Do("hold RightControl+LeftArrow 10\nhold RightControl+DownArrow 10");
		Assert.Equal(-30, Cam.camrot.x, 2);
		Assert.Equal(35, Cam.camrot.y, 2);
		// (548, 60) opens menu mode 1, whose buttons then set rotation (-15, 40) and distance 12;
		// (377, 60) sets rotation (0, 20) and distance 14.
		Harness.Do("click 548 60");
		Assert.Equal(1, Menu.mode);
		Harness.Do("click 60 360\nclick 482 660\nclick 799 60");
		Assert.Equal(-15, Cam.camrot.x, 2);
		Assert.Equal(40, Cam.camrot.y, 2);
		Assert.Equal(12, Cam.camdist, 2);
		Harness.Do("click 377 60");
		Assert.Equal(new Vector2(0, 20), Cam.camrot);
		Assert.Equal(14, Cam.camdist);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void ClickTogglesAnOwnUnitAndARightDragSelectsABox()
	{
		Harness.Play();
		// A left click on an own unit toggles it: the first click selects it and sets
		// Sel.selectid, the second clears it.
		Harness.Do("click " + AtUnit(0));
		Assert.True(Unit.sel[0]);
		Assert.Equal(0, Sel.selectid);
		Harness.Do("click " + AtUnit(0));
		Assert.False(Unit.sel[0]);
		// The right drag runs from 20 pixels beyond unit 0 to 20 pixels beyond unit 2 on screen,
		// with screen y turned into GUI y as 720 minus y. The box then holds both units, and
		// exactly 0 and 2 must be selected.
		Vector3 a = Camera.main.WorldToScreenPoint(new Vector3(Unit.x[0], Unit.y[0], Unit.z[0]));
		Vector3 b = Camera.main.WorldToScreenPoint(new Vector3(Unit.x[2], Unit.y[2], Unit.z[2]));
		Harness.Do("rdrag " + (int)(a.x - 20) + " " + (int)(720 - a.y - 20) + " " + (int)(b.x + 20) + " " + (int)(720 - b.y + 20));
		Assert.Equal(new[] { 0, 2 }, Enumerable.Range(0, Unit.length).Where(i => Unit.sel[i]));
		// The left side button at (60, 194) sets selectonce, and the right one at (1220, 194)
		// clears the whole selection.
		Harness.Do("click 60 194");
		Assert.True(Sel.selectonce);
		Harness.Do("click 1220 194");
		Assert.DoesNotContain(true, Unit.sel.Take(Unit.length));
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void MoveOrderTakesALandUnitAroundTheLake()
	{
		StartMap("Lakeshore");
		Harness.Click("Ok");
		// The tank is found by the unit index stored on its cell (10, 4).
		int tank = Navigation.map[10, 4];
		Harness.Do("click " + AtUnit(tank));
		Assert.True(Unit.sel[tank]);
		// Moves the camera so cell (22, 16) is on screen, and waits a frame so the click is
		// projected through the new view.
		Cam.campos = new Vector3(16, 21, Cam.campos.z);
		Harness.Do("wait 1");
		Harness.Do("click " + AtCell(22, 16));
		Assert.Equal(22, Unit.tx[tank]);
		Assert.Equal(16, Unit.ty[tank]);
		bool wet = false;
		// The lambda runs each frame, so wet records whether the tank ever stood on a cell that
		// watermap does not mark closed. The tank must reach (22, 16) within 1200 frames without
		// that happening.
		bool there = RunUntil(() =>
		{
			wet |= Navigation.watermap[Unit.mapx[tank], Unit.mapy[tank]] != Navigation.closedsector;
			return Unit.mapx[tank] == 22 && Unit.mapy[tank] == 16;
		}, 1200);
		Assert.True(there);
		Assert.False(wet);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void HarvesterTakesTheFieldAndUnloadsAtTheBase()
	{
		Harness.Play();
		// No fighting and no time end while the harvester works.
		Side.DeclareForAll(0);
		Game.time = 3600;
		int field = 0;
		// Sums spice over cells x 9..13 and y 9..12 before and after, so any take from that field
		// lowers the sum.
		for (int y = 9; y <= 12; y++) for (int x = 9; x <= 13; x++) field += Harvester.SpiceLevelAtSector(x, y);
		Harness.Do("key F");
		Assert.True(RunUntil(() => Side.creditsextracted[Side.playerside] > 0, 1000));
		int left = 0;
		for (int y = 9; y <= 12; y++) for (int x = 9; x <= 13; x++) left += Harvester.SpiceLevelAtSector(x, y);
		Assert.True(left < field);
		// One unload adds 150 to sandfiltred, the same amount as in the loaded-harvester test.
		Assert.Equal(150, Side.sandfiltred[Side.playerside]);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void HarvesterTakesAFieldOnTheTopRows()
	{
		Harness.Play();
		Side.DeclareForAll(0);
		// Takes the first column from 1 to size - 2 whose cells in rows 1 and 2 are both free,
		// keeping the field off the edge columns.
		int x = Enumerable.Range(1, Map.size - 2).First(c => Navigation.map[c, 1] == -1 && Navigation.map[c, 2] == -1);
		// A tile value of 64 reads as spice level 6, as the band test shows.
		Map.SetTile(x, 1, 64, 0);
		Map.SetTile(x, 2, 64, 0);
		// Adds a type-10 unit on the lower field cell. After 100 frames the two cells must hold
		// less than their full 6 + 6, and the unit must carry some load.
		int h = Unit.Add(x, 2, 0, 10, Side.playerside);
		Harness.Do("wait 100");
		Assert.True(Harvester.SpiceLevelAtSector(x, 1) + Harvester.SpiceLevelAtSector(x, 2) < 12);
		Assert.True(Unit.cap[h] > 0);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void BaseBuildsASmallTankAndCancelPaysBack()
	{
		Harness.Play();
		Harness.Do("click " + AtUnit(1));
		Assert.Equal(1, Sel.selectid);
		int built = Side.globalbuild[Side.playerside];
		// The build costs 200: credits go from 800 to 600 and creditsspent to 200. After 320
		// frames the count goes from 6 to 7, and the new unit is in the last slot with type 0.
		Harness.Do("click 1114 300");
		Assert.Equal(600, Side.credits[Side.playerside]);
		Assert.Equal(200, Side.creditsspent[Side.playerside]);
		Harness.Do("wait 320");
		Assert.Equal(7, Side.units[Side.playerside]);
		Assert.Equal(built + 1, Side.globalbuild[Side.playerside]);
		Assert.Equal(0, Unit.type[Unit.length - 1]);
		// The second order takes 400 (600 to 200). The cancel button returns all of it and takes
		// it back out of creditsspent, so 600 more frames add no unit.
		Harness.Do("click 1220 300");
		Assert.Equal(200, Side.credits[Side.playerside]);
		Harness.Do("click 1114 194");
		Assert.Equal(600, Side.credits[Side.playerside]);
		Assert.Equal(200, Side.creditsspent[Side.playerside]);
		Harness.Do("wait 600");
		Assert.Equal(7, Side.units[Side.playerside]);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void ArmedUnitsShootAnEnemyDead()
	{
		Harness.Play();
		// A type-0 unit on side 5 is placed at (14, 4), in reach of the player's units.
		int enemy = Unit.Add(14, 4, 0, 0, 5);
		var kinds = new bool[4];
		bool dead = RunUntil(() =>
		{
			// Scans the 100 shot slots each frame and records each gun type aimed at the enemy;
			// types 0, 1 and 2 must each show up before it dies.
			for (int s = 0; s < 100; s++) if (Gun.alive[s] && Gun.tid[s] == enemy) kinds[Gun.type[s]] = true;
			return Unit.hp[enemy] <= 0;
		}, 1000);
		Assert.True(dead);
		Assert.True(kinds[0] && kinds[1] && kinds[2]);
		Assert.Equal(1, Side.unitsdead[5]);
		Assert.Equal(0, Side.units[5]);
		// The death frees the enemy's cell back to -1.
		Assert.Equal(-1, Navigation.map[14, 4]);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void AttackWavesSendEnemiesAtThePlayerMoreOverTime()
	{
		StartMap("Landing");
		Harness.Click("Ok");
		// Landing starts with howatack 10 and atacktimedelay 30. Past 500 seconds of level time
		// they read 15 and 20, and past 610 howatack reads 100.
		Assert.Equal(10, Game.howatack);
		Assert.Equal(30, Game.atacktimedelay);
		Harness.Do("key F");
		bool sent = false;
		RunUntil(() =>
		{
			// An attack counts as sent when a living unit of a side below 8, other than the
			// player, targets the cell of a living player unit.
			foreach (int e in Enumerable.Range(0, Unit.length).Where(i => Unit.hp[i] > 0 && Unit.side[i] < 8 && Unit.side[i] != Side.playerside))
				sent |= Ids(Side.playerside).Any(p => Unit.tx[e] == Unit.mapx[p] && Unit.ty[e] == Unit.mapy[p]);
			return Time.timeSinceLevelLoad > 500;
		}, 1000);
		Assert.True(sent);
		Assert.Equal(15, Game.howatack);
		Assert.Equal(20, Game.atacktimedelay);
		RunUntil(() => Time.timeSinceLevelLoad > 610, 1000);
		Assert.Equal(100, Game.howatack);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void PassAtTimeEndIsSavedAndLeadsBackToTheMenu()
	{
		StartMap("Landing");
		Harness.Click("Ok");
		int landing = Array.IndexOf(Main.missionname, "Landing");
		Assert.False(Main.missionpassed[landing]);
		Side.credits[Side.playerside] = 1000;
		// Time 1 ends the level within the 60 frames. With credits at the 1000 target it passes,
		// shows mode 60 with time frozen, and marks and saves Landing.
		Game.time = 1;
		Harness.Do("wait 60");
		Assert.True(Statistics.pass);
		Assert.Equal(60, Menu.mode);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Main.missionpassed[landing]);
		Assert.Contains("Sun System Federation", Statistics.GenerateStatistics());
		// missions.sav holds a count, then name and flag pairs. The non-short-circuit & reads both
		// the string and the bool of every pair, keeping the reader in step.
		using (var r = new BinaryReader(File.OpenRead(Path.Combine(Harness.saves, "missions.sav"))))
		{
			int n = r.ReadInt32();
			bool passed = false;
			for (int i = 0; i < n; i++) if (r.ReadString() == "Landing" & r.ReadBoolean()) passed = true;
			Assert.True(passed);
		}
		Harness.Click(Text.get(42));
		Harness.Do("wait 1");
		Assert.Equal("Menu", Host.scene);
		// The next mission's statistics do not carry the pass.
		Game.maptexture = (Texture2D)Resources.Load("Maps/Crater");
		Game.mapname = "Crater";
		Host.Load("Game");
		// Key S shows mode 60 in the new Crater level, and Crater is not marked passed.
		Harness.Do("wait 1\nkey S");
		Assert.Equal(60, Menu.mode);
		Assert.False(Main.missionpassed[Array.IndexOf(Main.missionname, "Crater")]);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void FinishedCampaignSaysSo()
	{
		StartMap("Landing");
		Harness.Click("Ok");
		// Every mission except Landing is marked passed, so passing Landing completes them all,
		// and the state reads Text.get(14).
		for (int i = 0; i < Main.missionname.Length; i++) Main.missionpassed[i] = Main.missionname[i] != "Landing";
		Side.credits[Side.playerside] = 1000;
		Game.time = 1;
		Harness.Do("wait 60");
		Assert.Equal(Text.get(14), Statistics.state);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void TimeEndWithTooFewCreditsFails()
	{
		// ZTest's 800 credits fall short of its 1000 target when time ends.
		Harness.Play();
		Game.time = 1;
		Harness.Do("wait 60");
		Assert.False(Statistics.pass);
		Assert.Equal(60, Menu.mode);
		Assert.Equal(Text.get(12), Statistics.statecomment);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void NoPlayerUnitsLeftIsDefeat()
	{
		Harness.Play();
		// pass is set to true first, so the result proves the defeat clears it.
		Statistics.pass = true;
		// Holding the credits target does not turn the defeat into a pass.
		Side.credits[Side.playerside] = Game.passtake;
		// A damage of 1 kills each living player unit.
		foreach (int i in Ids(Side.playerside)) Unit.Damage(i, 1);
		Harness.Do("wait 2");
		Assert.False(Statistics.pass);
		Assert.Equal(60, Menu.mode);
		Assert.Equal(Text.get(1), Statistics.state);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void NoEnemyUnitsLeftRunsAtSpeed99()
	{
		Harness.Play();
		Harness.Do("wait 2");
		Assert.Equal(1, Time.timeScale);
		// Kills every living unit on sides 0 to 7 except the player's; one frame later time runs
		// at 99.
		for (int s = 0; s < 8; s++) if (s != Side.playerside) foreach (int i in Ids(s)) Unit.Damage(i, 1);
		Harness.Do("wait 1");
		Assert.Equal(99, Time.timeScale);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void MinimapShowsTheMapNorthUp()
	{
		Harness.Play();
		Harness.Do("wait 130");
		// Looks for a draw at y 720 whose height is minus a sixth of 1280. The loop then requires
		// radar row y to equal map texture row size - 1 - y, the same row flip that Put uses.
		Assert.Contains(GUI.drawn, d => d.kind == "DrawTexture" && d.rect.y == 720 && Math.Abs(d.rect.height + 1280 / 6f) < 0.1f);
		for (int y = 0; y < Map.size; y++)
			for (int x = 0; x < Map.size; x++)
				Assert.True(Game.maptexture.GetPixel(x, Map.size - 1 - y) == Radar.rtex.GetPixel(x, y), "minimap row " + y + " is not map row " + y);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void ShotSoundsKeepTheirIntervalAndClicksAndVolumeSound()
	{
		Harness.Play();
		// The timer click plays the click sound. The second click puts speed back to 1, and the
		// sources present then are recorded as seen.
		Harness.Do("click 100 50");
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip.name == "click" && s.isPlaying);
		Harness.Do("click 100 50");
		var seen = UnityEngine.Object.FindObjectsOfType<AudioSource>().ToList();
		// Over 300 frames, each new AudioSource named "Sound shoot..." is timed under the index of
		// its clip in stsounds. Gaps between sounds of one clip must be at least that clip's
		// soundrep, with 0.001 slack for float error.
		Unit.Add(14, 4, 0, 0, 0);
		var times = new System.Collections.Generic.List<float>[4];
		for (int k = 0; k < 4; k++) times[k] = new System.Collections.Generic.List<float>();
		for (int f = 0; f < 300; f++)
		{
			Harness.Do("wait 1");
			foreach (var s in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => !seen.Contains(s) && s.gameObject.name.StartsWith("Sound shoot")))
			{
				seen.Add(s);
				times[Array.IndexOf(Audio.stsounds, s.clip)].Add(Time.unscaledTime);
			}
		}
		Assert.NotEmpty(times[0]);
		for (int k = 0; k < 4; k++)
			for (int j = 1; j < times[k].Count; j++) Assert.True(times[k][j] - times[k][j - 1] > Audio.soundrep[k] - 0.001f);
		// (731, 60) opens settings mode 7, and (760, 266) steps the sound level in quarters,
		// wrapping from full to 0.
		Harness.Do("click 731 60\nwait 1");
		Assert.Equal(7, Menu.mode);
		// Full sound steps over to 0, which pauses, then up by a quarter.
		Harness.Do("click 760 266");
		Assert.Equal(0, AudioListener.volume);
		Assert.True(AudioListener.pause);
		Harness.Do("click 760 266");
		Assert.Equal(0.25f, Settings.soundlevel);
		Assert.Equal(0.25f, AudioListener.volume);
		Assert.False(AudioListener.pause);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void EffectsRunForSkyTracksShotsAndMarkers()
	{
		Harness.Start("Menu");
		Harness.Do("wait 2");
		GameObject sky = GameObject.Find("Sky");
		// Sky sits at the camera's position and has four particle emitters as children.
		Assert.Equal(Camera.main.transform.position, sky.transform.position);
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<ParticleEmitter>().Count(e => e.transform.parent == sky.transform));
		Harness.Play();
		foreach (string name in new[] { "Truck Particles", "Lazer Particles", "Rocket Particles", "Hit Particles", "Cursor Particles", "Selection rect AB" })
			Assert.NotNull(GameObject.Find(name));
		// Selects unit 0, orders it to cell (9, 8) and adds an enemy, so the trail, shot, hit and
		// cursor effects all run for 300 frames; only the exception count is checked.
		Harness.Do("click " + AtUnit(0) + "\nclick " + AtCell(9, 8));
		Unit.Add(14, 4, 0, 0, 0);
		Harness.Do("wait 300");
		Assert.Equal(0, Host.exceptions);
	}

	/// <summary>
	/// Writes pixel (x, y) counted from the top: Texture2D rows count from the bottom, so y becomes
	/// height - 1 - y.
	/// </summary>
	static void Put(Texture2D t, int x, int y, int r, int g, int b)
	{
		t.SetPixel(x, t.height - 1 - y, new Color32((byte)r, (byte)g, (byte)b, 255));
	}

	[Fact]
	public void PngMapReadsGroundCliffsUnitsAndKeepsOldFormatSand()
	{
		Harness.Start("Game");
		var t = new Texture2D(16, 16);
		// Fills the 16 by 16 map with one ground colour. It then places 3 by 3 blocks: mountains
		// at x 3..5, y 3..5; water at x 9..11, y 3..5; and resources at x 3..5, y 9..11.
		for (int y = 0; y < 16; y++) for (int x = 0; x < 16; x++) Put(t, x, y, 0x0F, 0x00, 0x0F);
		for (int y = 3; y <= 5; y++)
			for (int x = 3; x <= 5; x++)
			{
				Put(t, x, y, 0x7F, 0x40, 0x0F); // mountains
				Put(t, x + 6, y, 0x6F, 0x60, 0x6F); // water
				Put(t, x, y + 6, 0x0F, 0x10, 0x0F); // resources
			}
		Put(t, 6, 4, 0x2F, 0x60, 0x0F); // climb
		Put(t, 8, 10, 0x2F, 0x20, 0x0F); // plates
		Put(t, 12, 12, 0x7F, 0x70, 0x3F); // old-format sand
		Put(t, 8, 13, 0x80, 0x81, 0x00); // type 0, side 6, 45 degrees
		Put(t, 9, 13, 0x03, 0x02, 0x90); // type 3, side 9, 90 degrees
		Game.maptexture = t;
		Host.Load("Game");
		Host.Frame();
		// (2, 4) and (6, 3) next to the mountains are closed, while the block's centre (4, 4) and
		// the climb cell (6, 4) stay open.
		Assert.Equal(Navigation.closedsector, Navigation.map[2, 4]);
		Assert.Equal(Navigation.closedsector, Navigation.map[6, 3]);
		Assert.Equal(-1, Navigation.map[6, 4]);
		Assert.Equal(-1, Navigation.map[4, 4]);
		Assert.InRange(Map.GetHeightMap(4, 4), 0.55f, 0.65f);
		Assert.NotEqual(Navigation.closedsector, Navigation.watermap[10, 4]);
		Assert.Equal(Navigation.closedsector, Navigation.watermap[10, 8]);
		Assert.True(Map.GetHeightMap(10, 4) < 0);
		Assert.InRange(Harvester.SpiceLevelAtSector(4, 10), 5, 6);
		// The upper bits of the tile, GetTile >> 4, read 2 on the plates cell.
		Assert.Equal(2, Map.GetTile(8, 10) >> 4);
		int a = Navigation.map[8, 13];
		int b = Navigation.map[9, 13];
		Assert.Equal(new[] { 0, 6, 3, 9 }, new[] { Unit.type[a], Unit.side[a], Unit.type[b], Unit.side[b] });
		// Rotating up by each body's rotation gives its facing: x is about 0.707 at 45 degrees and
		// 1 at 90 degrees.
		Vector3 fa = Unit.bodytf[a].rotation * Vector3.up;
		Vector3 fb = Unit.bodytf[b].rotation * Vector3.up;
		Assert.Equal(0.707f, fa.x, 2);
		Assert.Equal(1, fb.x, 2);
		// Only the two placed units exist, and the old-format sand pixel reads ground type 253.
		Assert.Equal(2, Unit.length);
		Assert.Equal(253, PngMap.grtype(12, 12));
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void FindWithTheTargetClosedOffStopsNearestOrStays()
	{
		Harness.Start("Game");
		// Closes a 3 by 3 block around (20, 20), so the target itself cannot be reached.
		for (int y = 19; y <= 21; y++) for (int x = 19; x <= 21; x++) Navigation.map[x, y] = Navigation.closedsector;
		Navigation.Find(0, 9, 3, 20, 20, 2500);
		// The path's first entry is the nearest reachable cell, 2 steps from (20, 20) by Manhattan
		// distance, and its last entry lies next to the start (9, 3).
		Assert.Equal(2, Math.Abs(Unit.pathx[0, 0] - 20) + Math.Abs(Unit.pathy[0, 0] - 20));
		int n = Unit.pathlen[0] - 1;
		Assert.True(Math.Abs(Unit.pathx[0, n] - 9) <= 1 && Math.Abs(Unit.pathy[0, n] - 3) <= 1);
		// Then closes every free cell around the start. The path becomes the start cell alone, and
		// unit 0 keeps its cell both now and after 20 running frames.
		for (int y = 2; y <= 4; y++) for (int x = 8; x <= 10; x++) if (Navigation.map[x, y] == -1) Navigation.map[x, y] = Navigation.closedsector;
		Navigation.Find(0, 9, 3, 20, 20, 2500);
		Assert.Equal(1, Unit.pathlen[0]);
		Assert.Equal(new[] { 9, 3 }, new int[] { Unit.pathx[0, 0], Unit.pathy[0, 0] });
		Assert.Equal(0, Navigation.map[9, 3]);
		Harness.Do("wait 1");
		Harness.Click("Ok");
		Harness.Do("wait 20");
		Assert.Equal(new[] { 9, 3 }, new[] { Unit.mapx[0], Unit.mapy[0] });
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void EachTakeLowersTheBandToLevelZero()
	{
		Harness.Start("Game");
		// The tile value 64 reads as level 6. Each take lowers the level by one down to 0, where
		// it stays, and the emptied tile reads 160.
		Map.SetTile(10, 10, 64, 0);
		var levels = new int[8];
		for (int k = 0; k < 8; k++)
		{
			levels[k] = Harvester.SpiceLevelAtSector(10, 10);
			Harvester.GetSpiceAtSector(10, 10);
		}
		Assert.Equal(new[] { 6, 5, 4, 3, 2, 1, 0, 0 }, levels);
		Assert.Equal(160, Map.GetTile(10, 10));
	}

	[Fact]
	public void LoadedHarvesterUnloadsBelowTheBaseFor150()
	{
		Harness.Play();
		// A harvester added at (5, 7) with no load changes nothing in 30 frames. With cap 0.5 it
		// unloads within 30 frames, emptying cap and adding 150 to credits (800 to 950),
		// sandfiltred and creditsextracted.
		int h = Unit.Add(5, 7, 0, 10, Side.playerside);
		Harness.Do("wait 30");
		Assert.Equal(800, Side.credits[Side.playerside]);
		Unit.cap[h] = 0.5f;
		Harness.Do("wait 30");
		Assert.Equal(0, Unit.cap[h]);
		Assert.Equal(950, Side.credits[Side.playerside]);
		Assert.Equal(150, Side.sandfiltred[Side.playerside]);
		Assert.Equal(150, Side.creditsextracted[Side.playerside]);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void ShotDamageFallsOffWithDistanceFromTheBody()
	{
		Harness.Play();
		Vector3 c = Unit.bodytf[1].position;
		float[] hit = new float[3];
		// Fires gun type 3 at unit 1 from 5 units along x, with the aim line shifted 0, 1.5 and 3
		// units in y, and waits 80 frames for each hit. The damage drops from about 0.22 to 0.25,
		// to between 0.05 and 0.15, to none.
		float[] off = { 0, 1.5f, 3 };
		for (int k = 0; k < 3; k++)
		{
			float hp = Unit.hp[1];
			Gun.ShootTo(1, c.x + 5, c.y + off[k], c.z, c.x, c.y + off[k], c.z, 3);
			Harness.Do("wait 80");
			hit[k] = hp - Unit.hp[1];
		}
		Assert.InRange(hit[0], 0.22f, 0.25f);
		Assert.InRange(hit[1], 0.05f, 0.15f);
		Assert.Equal(0, hit[2]);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void UnknownGunTypesAndShotsBeyondTheHundredSlotsAreDropped()
	{
		Harness.Start("Game");
		// Clears the 100 slots first. A type-4 shot takes none, 100 type-0 shots at unit 1 fill
		// them all, and the 101st shot, at unit 2, is dropped, so every tid stays 1.
		Array.Clear(Gun.alive, 0, 100);
		Gun.ShootTo(1, 0, 0, 0, 5, 5, 0, 4);
		Assert.DoesNotContain(true, Gun.alive);
		for (int k = 0; k < 100; k++) Gun.ShootTo(1, 0, 0, 0, 5, 5, 0, 0);
		Gun.ShootTo(2, 0, 0, 0, 5, 5, 0, 0);
		Assert.All(Gun.tid, id => Assert.Equal(1, id));
		// The slots are static, so they are cleared to leave no shots to later tests.
		Array.Clear(Gun.alive, 0, 100);
	}

	[Fact]
	public void AddOnATakenCellOrAReloadMakesNoTwin()
	{
		Harness.Start("Game");
		int length = Unit.length;
		int units = Side.units[Side.playerside];
		// Unit.Add returns -1 on a taken cell: (9, 3) holds unit 0, and (6, 6) lies among the
		// base's cells.
		Assert.Equal(-1, Unit.Add(9, 3, 0, 0, Side.playerside));
		Assert.Equal(-1, Unit.Add(6, 6, 0, 1, Side.playerside));
		// Loading the same map texture again must leave the unit count and the side's count
		// unchanged.
		PngMap.Load(Game.maptexture, false);
		Assert.Equal(length, Unit.length);
		Assert.Equal(units, Side.units[Side.playerside]);
	}

	[Fact]
	public void DamageToZeroKillsOnceAndFreesTheCells()
	{
		Harness.Start("Game");
		// 0.5 leaves unit 1 alive, and 0.6 more kills it. The further hit of 1 must not count a
		// second death, and the cells 4..6 by 4..6 are freed.
		Unit.Damage(1, 0.5f);
		Assert.Equal(6, Side.units[Side.playerside]);
		Unit.Damage(1, 0.6f);
		Unit.Damage(1, 1);
		Assert.Equal(5, Side.units[Side.playerside]);
		Assert.Equal(1, Side.unitsdead[Side.playerside]);
		Assert.Equal(0, Side.playerextractors);
		for (int y = 4; y <= 6; y++) for (int x = 4; x <= 6; x++) Assert.Equal(-1, Navigation.map[x, y]);
		Assert.Equal(0, Host.exceptions);
	}
}

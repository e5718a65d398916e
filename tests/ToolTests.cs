/*
 * Drives the game end to end through Harness: each test starts a scene and sends text commands
 * (clicks at screen points, key presses, frame waits). It then checks static game state such as
 * Menu.mode, Time.timeScale, Map, Side and Unit, along with items Harness recorded as drawn and
 * the files the game wrote. Slot and ClickCell turn editor button numbers and map cells into
 * screen coordinates. Game settings are static, so tests that change them put them back in finally
 * blocks. Temp folders are deleted the same way.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolTests
{
	// Menu.Button's slots: 0-11 along the bottom, 1000 and up along the top.
	static void Slot(int pos)
	{
		// The button size is a fourteenth of the screen width and the margin a ninetieth. On a
		// 1260-wide screen bw is 90 and bm is 14, so slot 5 is clicked at x = 14 + 104 * 5 + 45 =
		// 579, and at y = height - 104 + 45.
		float bw = Screen.width / 14f, bm = Screen.width / 90f;
		// Bottom slots wrap every 12 and stack upward, so 12 is the first button of the second
		// row. Top slots (1000 and up) stay in one row.
		int col = pos >= 1000 ? pos - 1000 : pos % 12;
		float y = pos >= 1000 ? bm : Screen.height - (bm + bw) * (pos / 12 + 1);
		Harness.Do("click " + (int)(bm + (bw + bm) * col + bw / 2) + " " + (int)(y + bw / 2));
	}

	static void ClickCell(int x, int y)
	{
		// The cell's world position at its terrain height is projected to the screen, so the click
		// lands on the surface the player sees.
		Harness.Do("click " + Harness.At(new Vector3(x, y, Map.GetHeight(x, y))));
	}

	// The top menu icon, then Settings, then Map Editor.
	static void OpenEditorFromGameMenu()
	{
		Harness.Do("click 731 60");
		Harness.Click(Text.get(26));
		Harness.Click(Text.get(20));
	}

	static string TempFolder()
	{
		// A GUID name keeps repeated or parallel runs from sharing a folder.
		string d = Path.Combine(Path.GetTempPath(), "tool-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(d);
		return d;
	}

	[Fact]
	public void GameMenuShowsHelpInChosenLanguageAndLeavesMissionForMenu()
	{
		Harness.Play();
		Harness.Do("click 731 60");
		// Opening the game menu pauses the game: mode 7 with time scale 0.
		Assert.Equal(7, Menu.mode);
		Assert.Equal(0, Time.timeScale);
		try
		{
			// The third language flag.
			Harness.Do("click 680 445");
			Assert.Equal(2, Settings.language);
			Harness.Click(Text.get(34));
			Assert.Equal(50, Menu.mode);
			Assert.True(Help.show);
			// With language 2 chosen, the help header is drawn in that language.
			Assert.NotNull(Harness.Drawn(">Spielanleitung<", "Label"));
			Harness.Click(Text.get(41));
			Assert.Equal(7, Menu.mode);
			Assert.False(Help.show);
			Harness.Click(Text.get(29));
			Harness.Click(Text.get(38));
			Harness.Do("wait 1");
			// Leaving the mission loads the Menu scene and restores normal time.
			Assert.Equal("Menu", Host.scene);
			Assert.Equal(1, Time.timeScale);
		}
		finally
		{
			// Settings.language is static and outlives this test, so it is reset even when an
			// assert fails.
			Settings.language = 0;
		}
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void GameMenuRefusesMapEditorInDemo()
	{
		Harness.Play(Harness.DemoPath("Demo"));
		Assert.True(Main.demoversion);
		OpenEditorFromGameMenu();
		Assert.Equal(20, Menu.mode);
		// In the demo the editor entry stays in mode 20 and shows text 31 instead of opening the
		// editor.
		Assert.NotNull(Harness.Drawn(Text.get(31), "Label"));
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void EditorPaintsWaterAndSavesMapBackIntoResources()
	{
		string data = TempFolder();
		try
		{
			string maps = Path.Combine(data, "Resources", "Maps");
			Directory.CreateDirectory(maps);
			// The shipped map images are copied, so the editor's save writes into the copy rather
			// than the real resources.
			foreach (string f in Directory.GetFiles(Path.Combine(Program.FindDataPath(), "Resources", "Maps"), "*.png"))
				File.Copy(f, Path.Combine(maps, Path.GetFileName(f)));
			Harness.Play(data);
			OpenEditorFromGameMenu();
			Assert.Equal(10, Menu.mode);
			Assert.Equal(0, PngMap.grtype(8, 6));
			Slot(1003);
			Slot(5);
			ClickCell(8, 6);
			// After painting, ground type 219 replaces 0 and the height drops below zero.
			Assert.Equal(219, PngMap.grtype(8, 6));
			Assert.True(Map.GetHeightMap(8, 6) < 0);
			// The save icon right of the map.
			Harness.Do("click 1220 194");
			var saved = new Texture2D(2, 2);
			saved.LoadImage(File.ReadAllBytes(Path.Combine(maps, "ZTest.png")));
			// Map row y is stored in texture row Map.size - 1 - y, so both images are read at the
			// same flipped row.
			Assert.Equal(Game.maptexture.GetPixel(8, Map.size - 1 - 6), saved.GetPixel(8, Map.size - 1 - 6));
			Assert.Equal(0, Host.exceptions);
		}
		finally
		{
			Directory.Delete(data, true);
		}
	}

	[Fact]
	public void EditorPlacesUnitOfChosenTypeSideAndFacing()
	{
		Harness.Play();
		Harness.Do("key E");
		Slot(1005);
		Slot(0);
		Slot(3);
		Slot(12);
		ClickCell(8, 6);
		// First throws if no living unit stands on the clicked cell.
		int id = Enumerable.Range(0, Unit.length).First(i => Unit.hp[i] > 0 && Unit.mapx[i] == 8 && Unit.mapy[i] == 6);
		Assert.Equal(2, Unit.type[id]);
		Assert.Equal(1, Unit.side[id]);
		// The low three bits of the pixel's green channel hold the value set by slot 12.
		Assert.Equal(2, ((Color32)Game.maptexture.GetPixel(8, Map.size - 1 - 6)).g & 7);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void EditorSavesUserMapsThatLoadPageDeletesAndLoads()
	{
		Harness.Play();
		int money = Game.startmoney;
		Harness.Do("key E");
		// A painted water cell and 100 more start money go into the saved map.
		Slot(1003);
		Slot(5);
		ClickCell(8, 6);
		Slot(1004);
		Slot(3);
		Harness.Click("+100");
		Harness.Click("Ok");
		Slot(1008);
		Slot(10);
		Harness.Click("Ok");
		Harness.Click(Text.get(20));
		Slot(10);
		Harness.Click("Ok");
		Assert.True(File.Exists(Path.Combine(Harness.saves, "usermap0.png")));
		// Saving twice yields usermap0 and usermap1, because the second save takes the next
		// number.
		Assert.True(File.Exists(Path.Combine(Harness.saves, "usermap1.png")));
		var saved = new Texture2D(2, 2);
		saved.LoadImage(File.ReadAllBytes(Path.Combine(Harness.saves, "usermap1.png")));
		Assert.Equal(Game.maptexture.GetPixel(8, Map.size - 1 - 6), saved.GetPixel(8, Map.size - 1 - 6));
		// Start money is stored in hundreds in data slot 6: a start of 1000 plus 100 reads back as
		// 11.
		Assert.Equal((money + 100) / 100, PngMap.GetData(saved, 6));
		Harness.Click(Text.get(20));
		Slot(9);
		Assert.Equal(19, Menu.mode);
		Harness.Click("usermap0.png");
		Harness.Click("Delete map");
		Harness.Click("Ok");
		Assert.False(File.Exists(Path.Combine(Harness.saves, "usermap0.png")));
		// Deleting removes the file and also its button from the load list.
		Assert.Null(Harness.Drawn("usermap0.png", "Button"));
		Harness.Click("usermap1.png");
		Harness.Click("Load map");
		Harness.Do("wait 2");
		Assert.Equal("Game", Host.scene);
		Assert.Equal("usermap1.png", Game.mapname);
		Harness.Click("Ok");
		// The loaded map saves again.
		Harness.Do("key E");
		Slot(1008);
		Slot(11);
		Harness.Click("Ok");
		// The loaded map is saved under this name.
		saved.LoadImage(File.ReadAllBytes(Path.Combine(Harness.saves, "coustommap.png")));
		Assert.Equal(219, PngMap.grtype(8, 6));
		Assert.Equal(Game.maptexture.GetPixel(8, Map.size - 1 - 6), saved.GetPixel(8, Map.size - 1 - 6));
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void DebugKeysToggleConsoleAndStepSpeed()
	{
		Harness.Play();
		Log.showconsole = false;
		Log.showidmap = false;
		// The wait gives the GUI a frame to draw the debug text area.
		Harness.Do("key D\nkey M\nwait 1");
		Assert.True(Log.showidmap);
		Assert.NotNull(Harness.Drawn("Debug information", "TextArea"));
		Harness.Do("key F\nkey KeypadPlus\nkey KeypadMinus\nwait 1\nkey KeypadMinus");
		Assert.Equal(59, Time.timeScale);
		Harness.Do("key E\nkey KeypadPlus");
		Assert.Equal(10, Menu.mode);
		// In the editor, one plus step up from a paused game gives a time scale of 1/256, and
		// minus returns it to 0.
		Assert.Equal(1f / 256, Time.timeScale);
		Harness.Do("key KeypadMinus");
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void GridKeyInvertsTheTileSheetsGridLines()
	{
		Harness.Play();
		var tiles = (Texture2D)UnityEngine.Object.FindObjectsOfType<Game>()[0].groundmaterial.mainTexture;
		Color before = tiles.GetPixel(1, 1);
		Harness.Do("key G");
		// Pixel (1,1) lies on a grid line and is inverted, while (2,2) does not and stays the
		// same. Inverting twice restores the original.
		Assert.Equal(Color.white - before, tiles.GetPixel(1, 1));
		Assert.Equal(before, tiles.GetPixel(2, 2));
		Harness.Do("key G");
		Assert.Equal(before, tiles.GetPixel(1, 1));
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void EditorValueDialogWritesStartMoneyIntoMapData()
	{
		Harness.Play();
		int money = Game.startmoney;
		Harness.Do("key E");
		Slot(1004);
		Slot(3);
		Assert.Equal(28, Menu.mode);
		Harness.Click("+100");
		Harness.Click("+100");
		Harness.Click("Ok");
		Harness.Do("wait 1");
		Assert.Equal(10, Menu.mode);
		Assert.Equal(money + 200, Game.startmoney);
		Assert.Equal((money + 200) / 100, PngMap.GetData(Game.maptexture, 6));
		Assert.Equal(Game.startmoney, Side.credits[Side.playerside]);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void TileGeneratorMixesThroughMasksAndSavesTheSheet()
	{
		string root = TempFolder();
		try
		{
			string data = Path.Combine(root, "Assets");
			Harness.Start("TileGenerator", data);
			TileGenerator gen = UnityEngine.Object.FindObjectsOfType<TileGenerator>()[0];
			// The first masks are already sliced (black); mask 2 is sliced again for rows 3 and 4.
			gen.texture[4].SetPixels(Enumerable.Repeat(Color.blue, 64 * 64).ToArray());
			gen.texture[5].SetPixels(Enumerable.Repeat(Color.red, 64 * 64).ToArray());
			gen.mask[2].SetPixels(Enumerable.Repeat(Color.white, 6 * 64 * 64).ToArray());
			// The generator needs frames to mix, so the test waits 100 of them. Tile (5,11) then
			// takes texture 4 and tile (0,3) takes texture 5.
			Harness.Do("wait 100");
			Assert.Equal(Color.blue, gen.groundtiles.GetPixel(5 * 64 + 10, 11 * 64 + 10));
			Assert.Equal(Color.red, gen.groundtiles.GetPixel(10, 3 * 64 + 10));
			Harness.Click("Save update");
			// The path is written for Windows, as the script has it.
			string file = data + "\\Ground\\groundtiles.png";
			Assert.True(File.Exists(file));
			var saved = new Texture2D(2, 2);
			saved.LoadImage(File.ReadAllBytes(file));
			Assert.Equal(Color.red, saved.GetPixel(10, 3 * 64 + 10));
			Assert.Equal(0, Host.exceptions);
		}
		finally
		{
			Directory.Delete(root, true);
		}
	}

	[Fact]
	public void TutorialShowsPageAndKeepsTheGamePaused()
	{
		Harness.Start("Tutorial");
		Harness.Do("wait 1");
		float start = Time.timeSinceLevelLoad;
		Harness.Do("wait 5");
		// timeSinceLevelLoad does not advance over five waits, which shows the tutorial keeps the
		// time scale at 0.
		Assert.Equal(start, Time.timeSinceLevelLoad);
		Assert.Equal(50, Menu.mode);
		DrawItem page = Harness.Drawn("blank 1280x720", "DrawTexture");
		Assert.Equal(new Rect(0, 0, Screen.width, Screen.height), page.rect);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void HelpTextSplitsAtTagsWithLineBreaksAndHeaders()
	{
		Harness.Play();
		// BR becomes a CRLF line break, and the CRLF between tags is dropped. The header is drawn
		// at size 60, fontsize=30 at 24, and plain TEXT at 36.
		Help.UnpackText("<HEADER>Title</>\r\n<TEXT fontsize=30>one<BR>two</><TEXT>three</>");
		Help.show = true;
		Harness.Do("wait 1");
		Assert.Equal("<size=60>Title</size>", Harness.Drawn("Title", "Label").text);
		Assert.Equal("<size=24>one\r\ntwo</size>", Harness.Drawn("one", "Label").text);
		Assert.Equal("<size=36>three</size>", Harness.Drawn("three", "Label").text);
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void StatisticsLeaveOutEmptySidesAndScaleBarsToLargest()
	{
		Harness.Play();
		// Statistics are cleared, so only sides 0, 1, 4 and 15 have data. Side 2 must then be left
		// out, and side 15 is named Side XVI.
		Array.Clear(Side.units, 0, Side.maxsides);
		Array.Clear(Side.credits, 0, Side.maxsides);
		Array.Clear(Side.unitsdead, 0, Side.maxsides);
		Array.Clear(Side.creditsextracted, 0, Side.maxsides);
		Side.units[4] = 6;
		Side.credits[4] = 1000;
		Side.units[1] = 3;
		Side.credits[0] = 500;
		Side.units[15] = 1;
		Harness.Do("key S");
		Assert.Equal(60, Menu.mode);
		string text = Statistics.GenerateStatistics();
		Assert.Contains(Side.playername[0], text);
		Assert.Contains(Side.playername[1], text);
		Assert.DoesNotContain(Side.playername[2], text);
		Assert.Contains("Side XVI", text);
		// Side 1's 3 units against the largest count of 6 give a bar of 50, and 500 credits
		// against 1000 give the same.
		Assert.Contains("<PB val=50 ><TEXT val=8 align=center>3</>", text);
		Assert.Contains("<PB val=50><TEXT val=8 align=center>500</>", text);
		Assert.NotNull(Harness.Drawn(Side.playername[4], "Label"));
		Assert.Equal(0, Host.exceptions);
	}

	[Fact]
	public void MapHeightInterpolatesInsideEachTriangleAndIsNaNOutside()
	{
		Harness.Play();
		// The corner heights split the cell along the diagonal from (3,3) to (2,4). In the first
		// triangle h = 1 - 0.25 - 0.25 = 0.5. In the second, h = 2 * (0.75 + 0.75 - 1) = 1.
		Map.SetHeight(2, 3, 1);
		Map.SetHeight(3, 3, 0);
		Map.SetHeight(2, 4, 0);
		Map.SetHeight(3, 4, 2);
		Assert.Equal(0.5f, Map.GetHeight(2.25f, 3.25f), 4);
		Assert.Equal(1f, Map.GetHeight(2.75f, 3.75f), 4);
		// A point past the map edge gives NaN, not an exception.
		Assert.True(float.IsNaN(Map.GetHeight(Map.size + 0.5f, 3)));
	}

	[Fact]
	public void MapBytesRoundTripAndOtherSizeThrows()
	{
		Harness.Play();
		Map.SetTile(5, 5, 7, 2);
		Map.SetHeight(5, 5, 1.5f);
		byte[] saved = Map.AsByteArray();
		Map.SetTile(5, 5, 1, 0);
		Map.SetHeight(5, 5, 0);
		// The tile, its HVR value and the height all come back from the bytes taken before they
		// were overwritten.
		Map.FromByteArray(saved);
		Assert.Equal(7, Map.GetTile(5, 5));
		Assert.Equal(2, Map.GetTileHVR(5, 5));
		Assert.Equal(1.5f, Map.GetHeightMap(5, 5));
		// A well-formed header with a 16 by 16 size that doesn't match the loaded map must be
		// rejected.
		var other = new MemoryStream();
		using (var w = new BinaryWriter(other))
		{
			w.Write("Mission Info");
			w.Write(16);
			w.Write(16);
		}
		Assert.Throws<InvalidDataException>(() => Map.FromByteArray(other.ToArray()));
	}

	[Fact]
	public void MakeReplacesTheEarlierMapsSectors()
	{
		Harness.Play();
		Map.Make(Map.size);
		// Exactly 16 sector meshes remain, so Make removes the earlier map's sectors instead of
		// adding to them.
		Assert.Equal(16, UnityEngine.Object.FindObjectsOfType<MeshFilter>().Count(f => f.gameObject.name.StartsWith("MapSector")));
	}

	[Fact]
	public void SetDataWritesLowNibblesThatGetDataReads()
	{
		Harness.Play();
		Texture2D t = Game.maptexture;
		// The data pixel sits on the top texture row at x equal to the slot.
		t.SetPixel(6, t.height - 1, new Color32(0x35, 0x77, 0x50, 0xC0));
		Menu.SetData(t, 6, 0xA7);
		Assert.Equal(0xA7, PngMap.GetData(t, 6));
		// 0xA7 goes into the low nibbles of red and blue: 0x35 becomes 0x3A and 0x50 becomes 0x57,
		// while green and alpha stay unchanged.
		Assert.Equal(new Color32(0x3A, 0x77, 0x57, 0xC0), (Color32)t.GetPixel(6, t.height - 1));
	}

	[Fact]
	public void SliceCountsTilesFromTheTop()
	{
		Harness.Start("Menu");
		var t = new Texture2D(4, 4);
		t.SetPixel(0, 3, Color.red);
		t.SetPixel(3, 0, Color.blue);
		// Four 2x2 tiles are cut, numbered from the top left. Red at texture (0,3) lands in tile 0
		// at (0,1), and blue at (3,0) lands in tile 3 at (1,0).
		Texture2D[] tiles = Tex.Slice(t, 2, 2, 2, 2);
		Assert.Equal(Color.red, tiles[0].GetPixel(0, 1));
		Assert.Equal(Color.blue, tiles[3].GetPixel(1, 0));
	}
}

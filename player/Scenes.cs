// Stands in for the Unity player's scenes, which are not written: each scene's objects, their
// components and their public fields are made here, with blank art of the sizes the scripts slice.
using UnityEngine;

public static class Scenes
{
	public static void Build(string name)
	{
		if (name == "Menu") Menu();
		else if (name == "Game") Game();
		else if (name == "Tutorial") Tutorial();
		else if (name == "TileGenerator") TileGenerator();
		else throw new System.ArgumentException("No scene " + name);
	}

	static Texture2D Blank(int width, int height)
	{
		return new Texture2D(width, height) { name = "blank " + width + "x" + height };
	}

	static Texture2D[] Blanks(int count, int width, int height)
	{
		var t = new Texture2D[count];
		for (int i = 0; i < count; i++) t[i] = Blank(width, height);
		return t;
	}

	static Material Material() { return new Material { mainTexture = Blank(64, 64) }; }

	static AudioClip Clip(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }

	static GameObject MainCamera(bool orthographic)
	{
		var obj = new GameObject("Main Camera");
		obj.AddComponent<Camera>().orthographic = orthographic;
		return obj;
	}

	// The menu's art: 16 x 24 button tiles of 64 pixels, and the panels.
	static Menu AddMenu(GameObject obj, bool gamemenu)
	{
		var menu = obj.AddComponent<Menu>();
		menu.gamemenu = gamemenu;
		menu.skin = new GUISkin { customStyles = new[] { new GUIStyle { name = "quadbutton" } } };
		menu.buttex = Blank(16 * 64, 24 * 64);
		menu.menurect = menu.vmenurect = menu.menubutton = menu.buttontex = Blank(64, 64);
		menu.leftcorner = menu.rightcorner = menu.graycolumn = menu.bartexture = Blank(64, 64);
		return menu;
	}

	static void AddHelp(GameObject obj)
	{
		var help = obj.AddComponent<Help>();
		help.pubtext = new TextAsset[4];
		for (int i = 0; i < 4; i++) help.pubtext[i] = (TextAsset)Resources.Load("Help/help" + i, typeof(TextAsset));
		help.backimage = help.gradimage = help.pbbegtexture = help.pbmidtexture = help.pbendtexture = Blank(64, 64);
		help.images = new Texture[0];
	}

	static void Menu()
	{
		var cam = MainCamera(true);
		var main = cam.AddComponent<Main>();
		main.planettextures = Blanks(4, 64, 64);
		main.fadescreen = main.titlelabel = main.buttontex = Blank(64, 64);
		main.font = new Font();
		AddMenu(cam, false);
		cam.AddComponent<GuiAudio>().clicksound = Clip("click");
		var sky = new GameObject("Star Sky").AddComponent<StarSky>();
		sky.starmaterial = Material();
		sky.skyparticles = Blank(128, 128);
		sky.scalefactor = 1;
	}

	// Game starts first, so the map is in place before Radar reads it.
	static void Game()
	{
		var obj = new GameObject("Game");
		obj.AddComponent<Game>().groundmaterial = new Material { mainTexture = Blank(1024, 1024) };
		obj.AddComponent<Unit>();
		var gun = obj.AddComponent<Gun>();
		gun.lazermaterial = gun.rocketmaterial = gun.gunmaterial = gun.cannonmaterial = Material();
		gun.hitmaterial = gun.smokematerial = gun.blacksmokematerial = gun.cursormaterial = gun.wcursormaterial = Material();
		obj.AddComponent<Tracks>().trackmaterial = Material();
		obj.AddComponent<Audio>().sounds = new[] { Clip("laser"), Clip("rocket"), Clip("gun"), Clip("cannon") };
		obj.AddComponent<GuiAudio>().clicksound = Clip("click");
		obj.AddComponent<Settings>();
		obj.AddComponent<Cam>();
		new GameObject("Light").AddComponent<Light>();
		new GameObject("Water Quad").AddComponent<MeshRenderer>();

		var cam = MainCamera(false);
		AddMenu(cam, true);
		cam.AddComponent<Map>();
		var sel = cam.AddComponent<Sel>();
		sel.materiala = sel.materialb = sel.materialab = Material();
		sel.selectionrect = Blank(64, 64);
		cam.AddComponent<Radar>();
		cam.AddComponent<Log>();
		AddHelp(cam);
	}

	// Tutorial comes after Menu, so its mode 50 stands.
	static void Tutorial()
	{
		var cam = MainCamera(false);
		AddMenu(cam, true);
		AddHelp(cam);
		cam.AddComponent<Tutorial>().page = Blanks(1, 1280, 720);
	}

	// Ground textures of 64 x 64 mixed through masks of six 64 x 64 tiles into the tile sheet.
	static void TileGenerator()
	{
		MainCamera(true);
		var gen = new GameObject("Tile Generator").AddComponent<TileGenerator>();
		gen.groundtiles = Blank(1024, 1024);
		gen.mask = Blanks(5, 6 * 64, 64);
		gen.texture = Blanks(7, 64, 64);
	}
}

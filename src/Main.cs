/*
 * Builds the planet-selection screen. On start, a coroutine reads every map texture under
 * Resources "Maps/", takes each mission's planet from the map's pixel data, groups missions by
 * planet and restores pass flags through LoadGame. It then creates a sphere and a text label for
 * each planet. Update moves them each frame, either orbiting in the overview (zoomedmode -1) or at
 * fixed spots in a zoomed view, and OnGUI draws the title, menu buttons and invisible click areas
 * over the planets. Choosing a single mission fills Game's statics and sets selectedplanet, which
 * starts a black fade that ends by loading the "Game" scene; the static mission arrays are what
 * SaveGame and LoadGame read and write.
 */
using UnityEngine;
using System.IO;
using System.Reflection;
using System;
using System.Collections;

public class Main : MonoBehaviour {

	//PLANETS
	static public int playercredits = 0;
	
	//BRANCHES
	static public bool[] upgradesopen = new bool[16] { false, true, true ,false ,false ,false ,false ,false ,false ,true ,true, false, false, false, false, false };
	
	/// <summary>
	/// -1 means no planet is chosen; any other value makes OnGUI fade to black and then load the
	/// "Game" scene.
	/// </summary>
	static public int selectedplanet = -1;
	
	/// <summary>
	/// Index into planettextures for each planet: the first eight share texture 0 and the last
	/// three use 1, 2 and 3, so planettextures needs at least four entries.
	/// </summary>
	private int[] planettex = new int[11] {0,0,0,0,0,0,0,0,1,2,3};
	
	public Texture2D[] planettextures;
	/// <summary>
	/// Positions used only in the zoomed view. Every per-planet array here is indexed by planet id
	/// and must hold planetname.Length entries.
	/// </summary>
	private float[] planetx = new float[11] {
		0.069f, 0.499f,
		-0.689f, 0.351f, -0.277f,
		-1, 2,
		0.9f, 0.78f, -0.48f,
		-0.04f
	};
	private float[] planety = new float[11] {
		0.393f, 0f,
		0.122f, -0.828f, 1.116f,
		0.6f, 0.6f,
		-0.1f, 0.11f, 0.12f,
		1.2f
	};
	/// <summary>
	/// Camera position for the zoomed view of each planet. In the overview, a planet with both
	/// viewx and viewy at zero cannot be zoomed into, so clicking it picks a mission directly
	/// (planet 0), while planet 1 (viewx 0.66) opens a zoomed view.
	/// </summary>
	private float[] viewx = new float[11] {
		0,0.66f,
		-0.6f,0,-0.3f,
		0,0,
		0,0,0,
		0
	};
	private float[] viewy = new float[11] {
		0,0,
		0.1f,0,1.1f,
		0,0,
		0,0,0,
		0
	};
	/// <summary>
	/// Spin in degrees per second about the planet's own axis in the overview.
	/// </summary>
	private float[] planetrot = new float[11] {
		20,2,
		15,8,10,
		-5,10,
		15,15,15,
		15
	};
	/// <summary>
	/// Axial tilt in degrees, applied as the Z angle after the orbit step.
	/// </summary>
	private float[] planetang = new float[11] {
		35,-25,
		-30,-5,-27,
		30,36,
		32,32,30,
		30
	};
	/// <summary>
	/// Orbit radius; for moons it is measured from the parent's centre.
	/// </summary>
	private float[] planetorbit = new float[11] {
		0.4f,0.5f,
		0.7f,0.9f,1.15f,
		1.38f,1.55f,
		0.12f,0.16f,0.12f,
		0.18f
	};
	private float[] planetsize = new float[11] {
		0.1f,0.16f,
		0.18f,0.26f,0.24f,
		0.16f,0.08f,
		0.02f,0.025f,0.025f,
		0.02f
	};
	/// <summary>
	/// Orbit speed in degrees per second. The zoomed view spins each planet at 1/speed instead
	/// (planet 0: 1/0.066 ≈ 15.2°/s), so no entry may be zero.
	/// </summary>
	private float[] planetspeed = new float[11] {
		0.066f,0.068f,
		0.064f,0.034f,0.036f,
		0.015f,0.012f,
		5,6,7,
		8
	};
	/// <summary>
	/// Starting orbit angle in degrees, added to the time-driven angle.
	/// </summary>
	private float[] planetstartpos = new float[11] {
		-80,0,
		190,67,256,
		45,225,
		33,33,42,
		40
	};
	/// <summary>
	/// -1 marks a planet that orbits the centre; any other value is the parent's index. Every
	/// parent has a lower index than its moons (7 and 8 → 1, 9 → 2, 10 → 4), so Update's single
	/// ascending pass reads the parent's transform for the current frame.
	/// </summary>
	static public int[] planetparent = new int[11] {
		-1,-1,
		-1,-1,-1,
		-1,-1,
		1,1,2,
		4
	};
	
	//visuals
	static public string[] planetname = new string[11] {
		"Orphey",
		"Eix",
		"Terra",
		"Alpha omex",
		"Beta omex",
		"Mue x",
		"Iva",
		"Eix Alpha",
		"Eix Beta",
		"Terra moon",
		"Craggy"
	};
	static public UnityEngine.Object[] map; //list of all maps

	static public string[] mapname;
	
	/// <summary>
	/// -1 shows the overview; any other value is the index of the planet whose zoomed view is
	/// shown.
	/// </summary>
	private int zoomedmode = -1;
	
	public Texture2D fadescreen;
	public Texture2D titlelabel;
	
	/// <summary>
	/// Overlay alpha. Starting at 2 keeps the screen fully black (alpha clamped to 1) until it
	/// drops below 1, which delays the visible fade-in by about one second.
	/// </summary>
	static private float fade;
	
	/// <summary>
	/// Set per planet from the second pixel of its maps.
	/// </summary>
	static public bool[] underconstruction;
	
	/// <summary>
	/// For each planet, the indices of its missions in map order; filled by the count-then-fill
	/// passes below.
	/// </summary>
	int[][] planetmissionids;
	static public string[] missionname;
	/// <summary>
	/// Planet id of each mission, or 255 when the map has no usable planet id.
	/// </summary>
	static public int[] missionplanet;
	static public bool[] missionpassed;
	static public bool[] missionavindemo;
	
	static public bool demoversion = false;
	GameObject[] obj;
	GameObject[] planettextmesh;
	TextMesh[] textmesh;
	bool load = false;
	
	public Font font;
	
	public Texture2D buttontex;
	
	void Start() {
		this.StartCoroutine( this.Coroutine() );
	}
	
	public IEnumerator Coroutine(){
		fade = 2;
		selectedplanet = -1;
		
		Time.timeScale = 1;
			
	zoomedmode = -1;
	// The loading below runs after the first frame has rendered. Until then load is false, so
	// Update does nothing and OnGUI only draws an opaque black overlay.
	yield return new WaitForEndOfFrame();
	
	// The build counts as a demo when the data path contains any of these substrings; the four
	// checks cover both letter cases.
	string adp = Application.dataPath;
	if(adp.IndexOf("Demo") != -1){
	demoversion = true;
	}
	if(adp.IndexOf("DEMO") != -1){
	demoversion = true;
	}
	if(adp.IndexOf("Lite") != -1){
	demoversion = true;
	}
	if(adp.IndexOf("LITE") != -1){
	demoversion = true;
	}
	

	// Every mission array below is sized by the number of map textures, and mission i is map i.
	UnityEngine.Object[] map = Resources.LoadAll("Maps/",typeof(Texture2D));//folder with all textures of levels
			
	underconstruction = new bool[planetname.Length];
		
	planetmissionids = new int[planetname.Length][];
	missionplanet = new int[map.Length];
	missionpassed = new bool[map.Length];
	missionavindemo = new bool[map.Length];
	missionname = new string[map.Length];

	for(int i = 0; i < map.Length; i++){
		Texture2D tx = (Texture2D)Resources.Load("Maps/"+map[i].name);
		if(tx != null){
			// A planet id that is out of range, or a map name containing "#", becomes 255. That
			// value matches no planet, so the grouping loop skips it and MakePlanetLabel's range
			// check ignores it.
			int pid = PngMap.GetData(tx, 0);//First pixel is planet id in this mission
			
			if(pid >= 0 && pid < underconstruction.Length && map[i].name.IndexOf("#") < 0){
				underconstruction[pid] = false;
				
				if(PngMap.GetData(tx, 1) == 1){
					underconstruction[pid] = true;
				}
			}else{
				pid = 255;
				print("For map " + map[i].name + " planet is not set");
			}
			
			missionname[i] = map[i].name;
			missionplanet[i] = pid;
			
			missionavindemo[i] = false;
			// The same second-pixel value that marks the planet as under construction also sets
			// the mission's demo flag.
			if(PngMap.GetData(tx, 1) == 1){
				missionavindemo[i] = true;
			}
		}
	}
		
	// First count, then fill, so each array is exact. Example: missionplanet {1,0,1} gives planet
	// 1 the array [0,2].
	for(int pid = 0; pid < planetname.Length; pid++){
		int q = 0;
		for(int m = 0; m < missionname.Length; m++){
			if(missionplanet[m] == pid){
				q++;
			}
		}
		
		planetmissionids[pid] = new int[q];
		q = 0;
		for(int m = 0; m < missionname.Length; m++){
			if(missionplanet[m] == pid){
				planetmissionids[pid][q] = m;
				q++;
			}
		}
	}
	
	// Must run after missionname is filled, because LoadGame matches saved names against it.
	LoadGame();
	
	obj = new GameObject[planetname.Length];
	planettextmesh = new GameObject[planetname.Length];
	textmesh = new TextMesh[planetname.Length];

	for(int i = 0; i < planetname.Length; i++){
		obj[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		obj[i].transform.localScale = new Vector3(planetsize[i],planetsize[i],planetsize[i]);
		// Only top-level planets get an initial orbit placement here; moons are placed relative to
		// their parent in Update.
		if(planetparent[i] == -1){
			obj[i].transform.position = new Vector3(planetorbit[i],0,0);
			obj[i].transform.RotateAround(Vector3.zero,Vector3.back,planetstartpos[i]);
		}
		obj[i].renderer.material.SetTexture("_MainTex",planettextures[planettex[i]]);
		obj[i].renderer.material.color = Color.gray;

		
		planettextmesh[i] = new GameObject();
		planettextmesh[i].transform.position = Vector3.zero;
		textmesh[i] = planettextmesh[i].AddComponent<TextMesh>();
		textmesh[i].fontSize = 26;
		textmesh[i].font = font;
		textmesh[i].anchor = TextAnchor.UpperCenter;
		textmesh[i].alignment = TextAlignment.Center;

		planettextmesh[i].renderer.material = font.material;
		
		planettextmesh[i].name = planetname[i] + " Label";
	}
	
	// Enables Update's animation and OnGUI's drawing.
	load = true;
	Settings.Load();
	
	selectedplanet = -1;
		RenderSettings.ambientLight = new Color(0.15f,0.15f,0.15f);
		Camera.main.nearClipPlane = 0;
	}
/// <summary>
/// Returns rich text: the planet name plus a mission summary. Without expandview, missions on its
/// direct moons count too, so the overview label for planet 1 also covers planets 7 and 8. maxl is
/// the mission count, pl the number passed and dm the number with the demo flag set. With no
/// missions, the label is the name alone.
/// </summary>
string MakePlanetLabel(int planetid, bool expandview){
	string label = "<color=#D0D0D0F0>"+planetname[planetid]+"</color>";

	int maxl = 0;
	int pl = 0;
	int dm = 0;
	int one = 0;//the last mission counted, the only one when maxl is 1
	for(int m = 0; m < missionplanet.Length; m++){
		if(missionplanet[m] < planetname.Length){
		// The range check on the line above keeps 255 out of the planetparent lookup.
		if(missionplanet[m] == planetid || (planetparent[missionplanet[m]] == planetid && !expandview)){
			maxl++;
			one = m;
			if(missionpassed[m]){
				pl++;
			}
			if(missionavindemo[m]){
				dm++;
			}
		}
		}
	}
	
	if(maxl == 1){//one mission on a planet
		if(demoversion && dm == maxl){
				label += "\r\n<color=red><size=16>" + missionname[one] + " " + Text.get(35) +"</size></color>";
		}else if(missionpassed[one]){
			label += "\r\n<color=green><size=16>" + missionname[one] + " " + Text.get(4) + "</size></color>";
		}else{
			label += "\r\n<color=#D0D0D0F0><size=16>" + missionname[one] + "</size></color>";
		}
	}else if(maxl > 1){//planet with several missions and satellites
		// With several missions: all flagged in a demo gives red, none passed shows the count, all
		// passed gives green, and a partial result shows orange with pl and maxl.
		if(demoversion && dm == maxl){
				label += "\r\n<color=red><size=16>" + maxl +" " + Text.get(49) + " " + Text.get(35) + "</size></color>";
		}else if(pl == 0){
				label += "\r\n<color=#D0D0D0F0><size=16>" + maxl +" " + Text.get(49) + "</size></color>";
		}else if(pl == maxl){
				label += "\r\n<color=green><size=16>" + Text.get(48) + "</size></color>";
		}else{
				label += "\r\n<color=orange><size=16> " + Text.get(46) + " " + pl + " "+ Text.get(47) +" " + maxl + "</size></color>";
		}
	}
	
	return label;
}

	void Update()
	{
		// Each press of "l" advances Settings.language by one.
		if(Input.GetKeyDown ("l")){
			Settings.language += 1;
		}
		
	if(load){//rotate planets
	if(zoomedmode == -1){//land of Zelara and Stars
	
	Camera.main.transform.position = new Vector3(0,1.6f,0.8f);

	Camera.main.transform.LookAt(-Vector3.up / 4,-Vector3.back);
	Camera.main.orthographicSize = 1f;

	for(int i = 0; i < planetname.Length; i++){
		if(planetparent[i] == -1){
			obj[i].transform.position = Vector3.zero;
			// The rotation is used only to place the planet. It turns about the back axis by
			// time*speed+start, moves along local +x by the orbit radius, and is then replaced by
			// tilt and spin. Example: planet 0 at t=0 sits at radius 0.4 and angle -80°.
			obj[i].transform.rotation = Quaternion.Euler(Vector3.back * (Time.time * planetspeed[i] + planetstartpos[i]));
			
			obj[i].transform.Translate(-Vector3.left * planetorbit[i]);
			obj[i].transform.rotation = Quaternion.Euler(90,0,-planetang[i]);
			obj[i].transform.Rotate(Vector3.up * Time.time * planetrot[i]);
		}else{
			// A moon copies its parent's final tilt and spin, so its orbit plane follows the
			// parent's rotation.
			obj[i].transform.position = obj[planetparent[i]].transform.position;
			obj[i].transform.rotation = obj[planetparent[i]].transform.rotation;
			
			obj[i].transform.Rotate(0, Time.time * planetspeed[i], 0,Space.Self);
			obj[i].transform.Translate(Vector3.left * planetorbit[i]);
		}
		
		planettextmesh[i].transform.position = obj[i].transform.position;
		
		// Hangs the label half a planet size below the centre and turns it to face the camera.
		planettextmesh[i].transform.Translate(Vector3.up * -planetsize[i]/2);
		planettextmesh[i].transform.rotation = Camera.main.transform.rotation;
		
		// Moon labels are hidden in the overview because the parent's label already counts their
		// missions; the zoomed branch turns them back on.
		if(planetparent[i] != -1){
			planettextmesh[i].renderer.enabled = false;
		}
		textmesh[i].characterSize = 0.03f;
		
		textmesh[i].text = MakePlanetLabel(i, false);
	}
	
	}else{//land and sky
		Camera.main.transform.position = new Vector3(viewx[zoomedmode],viewy[zoomedmode],1);
		Camera.main.transform.rotation = Quaternion.Euler(0,180,180);
		Camera.main.orthographicSize = 0.25f;
		
		
	for(int i = 0; i < planetname.Length; i++){
		// Detaches the sphere so the absolute position below applies.
		obj[i].transform.parent = null;
		
		obj[i].transform.position = new Vector3(planetx[i],planety[i],0);
		obj[i].transform.rotation = Quaternion.Euler(0, Time.time * (1.0f/planetspeed[i]), 0);
		
		planettextmesh[i].transform.position = obj[i].transform.position;
		
		planettextmesh[i].transform.Translate(Vector3.up * -planetsize[i]/2);
		planettextmesh[i].transform.rotation = Camera.main.transform.rotation;
		
		planettextmesh[i].renderer.enabled = true;
		
		textmesh[i].characterSize = 0.01f;
		
		textmesh[i].text = MakePlanetLabel(i, true);
	}
	
		}

	}
	
		if(Input.GetKey(KeyCode.Escape)){
			Application.Quit();
			}
		}
	void OnGUI()
	{
	int screenwidth = Screen.width;
	int screenheight = Screen.height;
	
	float screenwidthfix = this.camera.pixelWidth;
	float screenheightfix = this.camera.pixelHeight;
	
	if(load){
		GUI.skin.label.alignment = TextAnchor.UpperCenter;

		// Layout scales with camera width. At 1680 px the title is 1000×125, drawn about 28 px
		// from the top.
		float mod = screenwidthfix / 1.68f;
		
		GUI.DrawTexture(new Rect((screenwidth - mod)/2,mod/36,mod,mod/8),titlelabel);
		
		string ver = " version 0.1." + Assembly.GetExecutingAssembly().GetName().Version.Build.ToString();
		string sl = " SL " + Application.systemLanguage.ToString();
		GUI.Label(new Rect(0,mod/6.4f,screenwidthfix,mod/5),"<b><color=#B0B0B08F><size="+(int)(screenwidthfix * 0.02f)+">"+Text.get(39) + ver + sl+"</size></color></b>");
		
		// Overview buttons are drawn only while no dialog is open (Menu.mode -5). A negative width
		// makes MenuButton anchor the rect to the right edge.
		if(zoomedmode == -1){
		if(Menu.mode == -5){
			if(MenuButton(new Rect(0,screenwidthfix/46f,screenwidthfix/5f,screenwidthfix/14f),screenwidthfix/50f,"Game Settngs")){
				Menu.mode = 7;
			}
			if(demoversion){
		if(MenuButton(new Rect(screenwidthfix,screenwidthfix/46f,-screenwidthfix/12f,screenwidthfix/14f),screenwidthfix/50f,"Exit")){
				Application.Quit();
			}
		
			if(MenuButton(new Rect(screenwidthfix-screenwidthfix/5.16f,screenwidthfix/46f,screenwidthfix/9f,screenwidthfix/14f),screenwidthfix/50f,Text.get(33))){
				OpenLinkToFullVersionInAppStore();
			}
			}else{
		if(MenuButton(new Rect(screenwidthfix,screenwidthfix/46f,-screenwidthfix/5f,screenwidthfix/14f),screenwidthfix/50f,Text.get(9))){
				Application.Quit();
			}
			}
		}
		}else{
			if(zoomedmode != -1){
				if(MenuButton(new Rect(0,screenwidthfix/46f,screenwidthfix/5f,screenwidthfix/14f),screenwidthfix/50f,"<< Back")){
					// Back first closes an open dialog and clears its button codes; a second press
					// returns to the overview.
					if(Menu.mode != -5){//cancel dialogue
						Menu.mode = -5;
						Menu.msgboxbut1 = -1;
						Menu.msgboxbut2 = -1;
						Menu.msgboxbut3 = -1;
					}else{
						zoomedmode = -1;
					}
				}
				}
			}
		
		// A clear background makes the planet buttons invisible click areas.
		GUI.backgroundColor = Color.clear;//hide button graphics
		GUI.skin.button.alignment = TextAnchor.UpperCenter;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		
		if(Menu.mode == -5){//hidden
		for(int i = 0; i < planetname.Length; i++){
		// The overview accepts clicks only on top-level planets; the zoomed view accepts clicks on
		// every planet.
		if(planetparent[i] == -1 || zoomedmode != -1){
			Vector3 np = this.camera.WorldToScreenPoint(obj[i].transform.position);
			
			// Planet diameter in pixels, half size scaled by height/orthoSize, with a floor of 50.
			// Example: planet 3 at 768 px and size 1 gives 99.8; a moon zoomed at 0.25 gives 30.7,
			// which rises to 50.
			float btnsize = planetsize[i]/2.0f * screenheightfix / Camera.main.orthographicSize;
			
			if(btnsize < 50){
				btnsize = 50;
			}
			
			// Screen coordinates count up from the bottom and GUI coordinates from the top, so y
			// is flipped.
			if(GUI.Button(new Rect(np.x-btnsize/2,screenheight-np.y-btnsize/2,btnsize,btnsize),string.Empty)){
				if(zoomedmode == -1 && (viewx[i] != 0 || viewy[i] != 0)){
					zoomedmode = i;
				}else{
					// One mission loads directly, except in a demo when that mission's flag is
					// set.
					if(planetmissionids[i].Length == 1){
						if(!demoversion || !missionavindemo[planetmissionids[i][0]]){
							Game.maptexture = (Texture2D)Resources.Load("Maps/"+missionname[planetmissionids[i][0]]);
							Game.mapname = missionname[planetmissionids[i][0]];
							selectedplanet = i;
						}
					}else if(planetmissionids[i].Length > 1){
						// Opens a dialog with up to three mission buttons, coded 40–42; a planet's
						// missions after the third are not offered.
						Menu.message = ("Select mission");
						Menu.but1lab = missionname[planetmissionids[i][0]];
						Menu.msgboxbut1 = 40;
						Menu.but2lab = missionname[planetmissionids[i][1]];
						Menu.msgboxbut2 = 41;
						if(planetmissionids[i].Length >= 3){
							Menu.but3lab = missionname[planetmissionids[i][2]];
							Menu.msgboxbut3 = 42;
						}
						Menu.mode = 20;
					}
				}
			}
		}
		}
		}
		
	}
	
	// Fades out at 2 alpha per unscaled second, about 0.5 s from 0. The clamp makes fade exactly
	// 1, so the scene load fires.
	if(selectedplanet != -1 && fade < 1){
			fade += Time.unscaledDeltaTime * 2;
			if(fade >= 1){
				fade = 1f;
			}
		GUI.color = new Color(0,0,0,fade);
		GUI.DrawTexture(new Rect(0,0,screenwidthfix,screenheightfix),fadescreen);
		if(fade == 1){		
		Application.LoadLevel("Game");
		}
	}else if(fade > 0){
			// Fades in at 1 alpha per second, and only once loading has finished.
			if(load){
			fade -= Time.unscaledDeltaTime;
			}
		if(fade < 0){
			fade = 0;
		}
		if(fade > 1){
		GUI.color = new Color(0,0,0,1);
		}else{
		GUI.color = new Color(0,0,0,fade);
		}
		GUI.DrawTexture(new Rect(0,0,screenwidthfix,screenheightfix),fadescreen);
	}
	
	}

	//opening link with appstore http://unity3d.com/support/documentation/Manual/iPhone-advanced-script.html

	void OpenLinkToFullVersionInAppStore(){
		Application.OpenURL ("market://details?id=com.example.strategygame");
		}
	
	bool MenuButton(Rect rect, float fontsize, string label){
    if(rect.height < 0){
    rect.height = -rect.height;
    rect.y -= rect.height;
    }
    if(rect.width < 0){
    rect.width = -rect.width;
    rect.x -= rect.width;
    }
	
    GUI.DrawTexture(rect,buttontex);
    GUI.skin.button.wordWrap = true;
    GUI.skin.button.fontSize = (int)fontsize;
    GUI.skin.button.normal.background = null;
    GUI.skin.button.focused.background = null;
    GUI.skin.button.active.background = null;
    GUI.skin.button.alignment = TextAnchor.MiddleCenter;
    return GUI.Button(rect,label);
	}

	/// <summary>
	/// Writes the count, then each mission's length-prefixed name and its pass flag. ToArray still
	/// works after the writer has closed the stream.
	/// </summary>
	static public void SaveGame(){
    byte[] data;
    using (MemoryStream m = new MemoryStream()){
    using (BinaryWriter writer = new BinaryWriter(m)){
    writer.Write(missionname.Length);
    for(int i = 0; i < missionname.Length; i++){
    writer.Write(missionname[i]);
    writer.Write(missionpassed[i]);
    }
    }
    data = m.ToArray();
    } 
    
    Data.Write(data,"missions.sav");
    }
	/// <summary>
	/// Matches saved names to current missions, so reordered maps keep their progress and unknown
	/// names are ignored. A missing file or a read error rewrites the save from the current state,
	/// keeping any entries already applied.
	/// </summary>
	static public void LoadGame(){
    byte[] data = Data.Read("missions.sav");
    if(data == null){
    SaveGame();
    return;
    }
    try{
    using (MemoryStream m = new MemoryStream(data)){
    using (BinaryReader reader = new BinaryReader(m)){
    int leng = reader.ReadInt32();

    for(int a = 0; a < leng; a++){//restore saved missions
    // This local shadows the static field, hence the Main. prefix below.
    string missionname = reader.ReadString();
    bool done = reader.ReadBoolean();
    
    for(int i = 0; i < Main.missionname.Length; i++){
    if(Main.missionname[i] == missionname){
    
    Main.missionpassed[i] = done;
    
    }
    }
    }
    }
    }
    
    }catch(Exception){//if saved game is unreadable
    SaveGame();
    }
	}

	/// <summary>
	/// Clears every pass flag and saves immediately.
	/// </summary>
	static public void ReloadScenario(){for(int i = 0; i < missionpassed.Length; i++){missionpassed[i] = false;}SaveGame();}

}

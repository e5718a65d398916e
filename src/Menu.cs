/*
 * Draws the whole immediate-mode GUI for both the in-game screen and the main menu, and turns
 * clicks on the 3D map into edits of the map texture. A single static integer, mode, selects which
 * branch OnGUI draws on each call. Buttons switch screens by assigning a new mode, and the message
 * box (mode 20) moves on to whatever mode its button fields name. The map editor packs ground,
 * unit, side and rotation values into bit fields of one map pixel's RGBA channels, and packs
 * mission parameters into the low nibbles of one pixel row; after either kind of edit it reloads
 * the map through PngMap. Layout sizes are recomputed from the screen and camera size on every
 * OnGUI call.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// When true, the component acts as the in-game menu: Start opens the mission goals box (mode
    /// -1) and the HUD corners are drawn. When false, it acts as the main menu: Start uses mode -5
    /// and MenuSubButton shifts every row down one slot.
    /// </summary>
    public bool gamemenu;
    /// <summary>
    /// Current screen, shared through this static field; OnGUI runs at most one branch for it per
    /// call. Values used here: -1 and 30 goals box, 0 gameplay, 1 camera, 7 to 9 menus, 10 editor,
    /// 19 file list, 20 message box, 21 to 23 exit actions, 28 and 34 value editor, 40 to 42
    /// mission load, 50 help, 60 end mission.
    /// </summary>
    public static int mode;
    public static class Mode { public const int Gameplay = 0; }
    string selectedmap = string.Empty;
    /// <summary>
    /// Active editor tool: 0 debug and credits, 1 mission parameters, 2 ground, 3 units, 4
    /// buildings, 5 planet units, 6 file save and load. Update paints the clicked pixel only when
    /// this is above 0.
    /// </summary>
    int editmode;
    /// <summary>
    /// Unit rotation, cycled 0 to 7; Update writes it into three pixel bits, and the rotation
    /// button shows icon 288 plus this value.
    /// </summary>
    int editunitrot = 1;
    /// <summary>
    /// Side index, cycled 0 to 9; Update shifts its four low bits into separate bits of the 32-bit
    /// pixel value.
    /// </summary>
    long editside;
    /// <summary>
    /// Selected unit type; 255 is the remove choice, and Update splits the value into two 4-bit
    /// fields.
    /// </summary>
    int editunittype;
    /// <summary>
    /// Unit type page; the types offered are editunitgroup * 16 plus 0 to 15.
    /// </summary>
    int editunitgroup;
    /// <summary>
    /// Ground code chosen in editmode 2; Update spreads its 8 bits over three pixel fields.
    /// </summary>
    int editground;
    /// <summary>
    /// Layout metrics set at the top of OnGUI: screen size, camera pixel size, and the menu scale
    /// sc, which is one sixth of the camera width.
    /// </summary>
    float sw, sh, ph, pw, sc;
    /// <summary>
    /// Quick-button width, height and margin, all taken from the screen width, so the buttons stay
    /// square.
    /// </summary>
    float bw, bh, bm;
    public GUISkin skin;
    /// <summary>
    /// Style for the icon buttons; only the in-game instance fetches it in Awake, and ButtonXY
    /// draws every button with it.
    /// </summary>
    public static GUIStyle quadbutton;
    public Texture2D buttex;
    public Texture2D[] button;
    public Texture2D menurect, vmenurect, menubutton;
    public Texture2D leftcorner, rightcorner, graycolumn, bartexture;
    /// <summary>
    /// Preview of the map picked in the file list; because it is static, all instances share one
    /// preview.
    /// </summary>
    static Texture2D loadingmap;
    bool showfps;
    /// <summary>
    /// Text shown by the message box (mode 20), and the prompt line of the value editor (mode 28).
    /// </summary>
    public static string message;
    /// <summary>
    /// Mode that each message box button switches to; -1 means the button is absent. The box
    /// chooses its one-, two- or three-button layout from which of these are -1.
    /// </summary>
    public static int msgboxbut1 = -1;
    public static int msgboxbut2 = -1;
    public static int msgboxbut3 = -1;
    /// <summary>
    /// Captions for the message box buttons; modes 40 to 42 also read them as map resource names.
    /// </summary>
    public static string but1lab = string.Empty;
    public static string but2lab = string.Empty;
    public static string but3lab = string.Empty;
    public static string sellab = string.Empty;
    /// <summary>
    /// Value editor state: val is the raw value from 0 to 255, valstep is the display multiplier,
    /// and mapparam is the data column that SetData writes to.
    /// </summary>
    int val, valstep, mapparam;
    public Texture2D buttontex;

    void Awake()
    {
        // The sheet is sliced only after Tex.AdjustTransparency has processed it, so the icons
        // come from the processed texture; every Button call picks its icon by index in button.
        buttex = Tex.AdjustTransparency(buttex);
        button = Tex.Slice(buttex, 64, 64, 16, 24);
        if (gamemenu) quadbutton = skin.GetStyle("quadbutton");
    }

    void Start()
    {
        // The in-game instance starts at mode -1, so OnGUI first shows the mission goals box; the
        // main menu instance starts at -5.
        if (gamemenu) {Help.show = false; mode = -1;}
        else mode = -5;
    }

    public static long ColorToLong(Color32 color)
    {
        // Packs r into bits 24 to 31, g into 16 to 23, b into 8 to 15 and a into 0 to 7; for
        // example (1,2,3,4) becomes 0x01020304. LongToColor takes the bytes back out in the same
        // order, and the editor's bit masks in Update work on this layout.
        return (color.r << 24) + (color.g << 16) + (color.b << 8) + color.a;
    }

    public static Color32 LongToColor(long color)
    {
        return new Color32((byte)((color >> 24) & 255), (byte)((color >> 16) & 255), (byte)((color >> 8) & 255), (byte)(color & 255));
    }

    public static void SetData(Texture2D texture, int pos, int val)
    {
        // Reads the pixel at column pos in row width - 1. The pos values used are 0 planet, 1 demo
        // flag, 4 and 5 camera position, 6 start points, 7 pass-take points and 8 mission time.
        Color32 color = texture.GetPixel(pos, texture.width - 1);
        // Stores val across two low nibbles: its high four bits go into red and its low four bits
        // into blue, and the upper nibble of each channel is kept. For val 200 (0xC8), red's low
        // nibble becomes 12 and blue's becomes 8.
        color.r = (byte)((color.r & 240) + (val >> 4));
        color.b = (byte)((color.b & 240) + (val & 15));
        texture.SetPixel(pos, texture.width - 1, color);
        // Apply pushes the changed pixel to the texture on the GPU.
        texture.Apply();
    }

    void Update()
    {
        // Don't process clicks if camera is desabled.
        if (Camera.main.cullingMask == 0) return;
        // Only presses that begin this frame count. Screen y counts up from the bottom, so the
        // checks below ignore presses within 50 pixels of the top edge.
        bool touched = false;
        Vector3 fingerPosition = Vector3.zero;
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                // If several touches begin in the same frame, the last one processed sets the
                // position.
                fingerPosition.x = Input.GetTouch(i).position.x;
                fingerPosition.y = Input.GetTouch(i).position.y;
                fingerPosition.z = Cam.camdist;
                if (fingerPosition.y < Screen.height - 50) touched = true;
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            // A mouse click replaces any touch position taken in the same frame.
            fingerPosition = Input.mousePosition;
            fingerPosition.z = Cam.camdist;
            if (fingerPosition.y < Screen.height - 50) touched = true;
        }
        if (touched)
        {
            Ray ray = Camera.main.ScreenPointToRay(fingerPosition);
            RaycastHit hit;
            // The ray reaches at most 100 units; if it hits nothing, the map is left unchanged.
            if (Physics.Raycast(ray, out hit, 100))
            {
                if (mode == 10)
                {
                    // Paints only in editor mode, with a tool above 0, and while no GUI control
                    // holds the pointer, so a click on an editor button does not also paint the
                    // map under it.
                    if (editmode > 0 && GUIUtility.hotControl == 0)
                    {
                        Texture2D terrain = Game.maptexture;
                        // Rounds the hit point to a pixel and flips y using the texture width. For
                        // example, a hit at (10.6, 3.2) on a 128-pixel map gives x 11 and y 128 -
                        // 3 - 1 = 124.
                        int x = (int)(hit.point.x + 0.5f);
                        int y = terrain.width - (int)(hit.point.y + 0.5f) - 1;
                        Color32 pixel32bit = terrain.GetPixel(x, y);
                        long pixel64bit = ColorToLong(pixel32bit);
                        if (editmode == 2)
                        {
                            long andmask;
                            long ormask;
                            // After the AND keeps the other bits, the ground code is placed:
                            // editground bits 5 to 7 go to pixel bits 28 to 30 (red), bits 2 to 4
                            // to bits 20 to 22 (green), and bits 0 to 1 to bits 13 to 14 (blue).
                            // For 240 the three parts are 7, 4 and 0.
                            andmask = 2408554495;
                            pixel64bit = pixel64bit & andmask;
                            ormask = ((editground >> 5) & 7) << 28;
                            ormask = ormask | (((editground >> 2) & 7) << 20);
                            ormask = ormask | ((editground & 3) << 13);
                            pixel64bit = pixel64bit | ormask;
                            pixel32bit = LongToColor(pixel64bit);
                        }
                        else if (editmode >= 3 && editmode <= 5)
                        {
                            // Removes all units and rebuilds navigation for the map width before
                            // the pixel changes; the map is then reloaded from the texture below.
                            Unit.KillAll();
                            Navigation.Make(terrain.width);
                            // Clear unit type
                            long andmask;
                            long ormask;
                            andmask = 4043305215;
                            pixel64bit = pixel64bit & andmask;
                            // Set unit type
                            int tt = editunittype >> 4;
                            tt = tt & 15;
                            int tb = editunittype & 15;
                            // The high nibble of editunittype goes to pixel bits 8 to 11 (blue)
                            // and the low nibble to bits 24 to 27 (red). For type 200 (0xC8) these
                            // are 12 and 8.
                            ormask = ((long)tt << 8);
                            ormask = ormask | ((long)tb << 24);
                            pixel64bit = pixel64bit | ormask;
                            // Clear unit side and rotation
                            andmask = 2139058175;
                            // Each of editside's four bits lands in its own channel: bit 3 goes to
                            // pixel bit 12, bit 2 to bit 31, bit 1 to bit 23 and bit 0 to bit 15.
                            // Side 5 (binary 0101) therefore sets pixel bits 31 and 15.
                            pixel64bit = pixel64bit & andmask;
                            // Set unit side and rotation
                            ormask = ((editside >> 3) & 1) << 12;
                            ormask = ormask | (((editside >> 2) & 1) << 31);
                            ormask = ormask | (((editside >> 1) & 1) << 23);
                            ormask = ormask | ((editside & 1) << 15);
                            pixel64bit = pixel64bit | ormask;
                            // The three rotation bits then go to pixel bits 16 to 18; rotation 6
                            // becomes binary 110 shifted left by 16.
                            andmask = 4294508543;
                            pixel64bit = pixel64bit & andmask;
                            ormask = (editunitrot & 7L) << 16;
                            pixel64bit = pixel64bit | ormask;
                            pixel32bit = LongToColor(pixel64bit);
                        }
                        // Writes and uploads the edited pixel, then reloads the map from the
                        // texture so the game follows the edit. Pixel edits pass false here, while
                        // parameter edits pass true.
                        terrain.SetPixel(x, y, pixel32bit);
                        terrain.Apply();
                        PngMap.Load(Game.maptexture, false);
                    }
                }
            }
        }
    }

    bool Button(int pos, int icon, bool condition = false, Color color = default(Color))
    {
        // Lays out a 12-column grid from the bottom edge: the column is pos % 12 and the row is
        // pos / 12, counted upward. Positions 1000 and above go in one row at the top, in column
        // pos - 1000. For example, pos 14 is column 2 of the second row: x = bm + 2bw + 2bm and y
        // = sh - 2(bm + bh).
        float posx = bm + bw * (pos % 12) + bm * (pos % 12);
        float posy = sh - (bm + bh) * (pos / 12 + 1);
        if (pos >= 1000)
        {
            posx = bm + bw*(pos - 1000) + bm*(pos - 1000);
            posy = bm;
        }
        return ButtonXY(posx, posy, icon, condition, color);
    }

    bool Button(int pos, int icon, string str, bool condition = false)
    {
        // Same grid as the first overload; this overload adds a caption under the icon.
        float posx = bm + bw * (pos % 12) + bm * (pos % 12);
        float posy = sh - (bm + bh) * (pos / 12 + 1);
        if (pos >= 1000)
        {
            posx = bm + bw*(pos - 1000) + bm*(pos - 1000);
            posy = bm;
        }
        // new Color() equals default(Color), so a highlighted captioned button gets the green
        // tint.
        return ButtonXY(posx, posy, icon, condition, new Color(), str);
    }

    bool ButtonXY(float x, float y, int icon, bool condition = false, Color color = default(Color), string str = null)
    {
        // The button is drawn with only the style and no text, and the icon is drawn over it
        // afterwards; the click result is held until the end of the method.
        bool result = GUI.Button(new Rect(x, y, bw, bh), string.Empty, quadbutton);
        if (str != null)
        {
            // With a caption, backing icon 255 is drawn first, and the caption is labelled twice
            // at the same spot in the lower part of the button, with font size bw / 6.4.
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUI.skin.label.fontSize = (int)(bw / 6.4f);
            GUI.DrawTexture(new Rect(x, y, bw, bh), button[255]);
            for (int j = 0; j < 2; j++) GUI.Label(new Rect(x + bw * 0.025f, y + bh * 0.65f, bw * 0.94f, bh * 0.3f), "<size=" + bw / 6.4f + ">" + str + "</size>");
        }
        if (condition)
        {
            // A highlighted button with no color given is tinted green. GUI.color is reset to
            // white after the icon, so later draws are not tinted.
            if (color == default(Color)) color = Color.green;
            GUI.color = color;
        }
        GUI.DrawTexture(new Rect(x, y, bw, bh), button[icon]);
        GUI.color = Color.white;
        return result;
    }

    bool MenuButton(int pos, string label)
    {
        return MenuSubButton(pos, 0, 1, -1, label);
    }

    bool MenuSubButton(int pos, float startpos, float width, int iconid, string label)
    {
        // Menu rows are 1.5 sc wide, 0.38 sc tall and 0.42 sc apart, centred on the screen.
        // startpos and width are fractions of the row, so one row can hold several buttons. With
        // sc 100, row 1 at startpos 0.75 and width 0.25 starts 112.5 px into the row and is 37.5
        // px wide.
        float menuwidth = sc * 1.5f;
        if (!gamemenu) pos++;
        Vector2 offset;
        offset.x = (sw - menuwidth) / 2;
        offset.y = sh / 2 - sc * 0.42f * 5 / 2;
        Rect rect = new Rect(offset.x + startpos * menuwidth, offset.y + sc * 0.42f * pos, menuwidth * width, sc * 0.38f);
        // An empty label skips the background, so icon-only buttons show just the icon; iconid -1
        // means no icon is drawn over the button.
        if (label != string.Empty) GUI.DrawTexture(rect, menubutton);
        GUI.skin.button.alignment = TextAnchor.MiddleCenter;
        GUI.skin.button.fontSize = (int)(sc / 7.4f);
        bool result = GUI.Button(rect, "<size=" + sc / 7.4f + ">" + label + "</size>");
        if (iconid != -1) GUI.DrawTexture(rect, button[iconid]);
        return result;
    }

    bool MenuButton(Rect rect, float fontsize, string label)
    {
        // A negative height or width means the rect was given from its bottom or right edge, and
        // it is turned into a normal rect. A height of -pw/18 at y pw/2.6 becomes a rect whose
        // bottom edge is at pw/2.6.
        if (rect.height < 0)
        {
            rect.height = -rect.height;
            rect.y -= rect.height;
        }
        if (rect.width < 0)
        {
            rect.width = -rect.width;
            rect.x -= rect.width;
        }
        GUI.DrawTexture(rect, buttontex);
        GUI.skin.button.alignment = TextAnchor.MiddleCenter;
        // The base font size is fixed, but the rich-text size tag in the label sets the size that
        // is shown, from fontsize.
        GUI.skin.button.fontSize = 40;
        GUI.skin.button.padding = new RectOffset(0, 0, 0, 0);
        return GUI.Button(rect, "<size=" + fontsize + ">" + label + "</size>");
    }

    void DrawBackground()
    {
        // Panel behind the vertical menu; the main menu version sits 0.4 sc lower, to match the
        // row shift in MenuSubButton.
        if (gamemenu) GUI.DrawTexture(new Rect((sw - sc * 1.7f) / 2, (sh - sc * 2.4f) / 2, sc * 1.7f, sc * 2.4f), vmenurect);
        else GUI.DrawTexture(new Rect((sw - sc * 1.7f) / 2, (sh - sc * 2.4f) / 2 + sc * 0.4f, sc * 1.7f, sc * 2.34f), vmenurect);
    }

    void OnGUI()
    {
        sw = Screen.width;
        sh = Screen.height;
        // All sizes are recomputed on each OnGUI call, so the layout follows resolution changes.
        bw = sw / 14;
        bh = sw / 14;
        bm = sw / 90;
        // The font size is 3% of the camera width.
        int fontsize = (int)(GetComponent<Camera>().pixelWidth * 0.03f);
        pw = GetComponent<Camera>().pixelWidth;
        ph = GetComponent<Camera>().pixelHeight;
        // sc, one sixth of the camera width, scales the menu, the HUD corners and the dialogs.
        sc = pw / 6;
        // With the default button backgrounds cleared, GUI.Button draws no background, so only the
        // textures drawn around it are seen.
        GUI.skin.button.normal.background = null;
        GUI.skin.button.active.background = null;
        GUI.skin.button.hover.background = null;
        GUI.skin.label.padding = new RectOffset(0, 0, 0, 0);

        // Show frames per second
        if (showfps)
        {
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
            GUI.Label(new Rect(pw - pw * 0.12f, pw * 0.086f, pw / 4, pw / 4), "<size=" + fontsize + ">Fps: " + (int)Log.fps + "</size>");
        }
        // Show speed, time, credits, extractors
        if (mode != 50 && mode != 60 && gamemenu)
        {
            // HUD: the left corner shows speed and time left, and a click toggles time scale
            // between 1 and 2.5. The right corner shows credits and extractors, and a click opens
            // the goals box (mode 30).
            GUI.DrawTexture(new Rect(0, 0, sc, sc / 2), leftcorner);
            if (GUI.Button(new Rect(0, 0, sc, sc / 2), string.Empty))
            {
                if (Time.timeScale == 1) Time.timeScale = 2.5f;
                else Time.timeScale = 1;
            }
            int j = 0;
            // The gray column height is 0.2 * (5 - j) of full: speed 1 gives 0.4, faster speeds
            // give 0.2, speed 99 gives 0, and when paused j stays 0, so the column is full.
            if (Time.timeScale == 1) j = 3;
            if (Time.timeScale > 1) j = 4;
            if (Time.timeScale == 99) j = 5;
            GUI.DrawTexture(new Rect(sc * 0.088f, sc * 0.086f, sc * 0.1f, sc * 0.26f * (0.2f * (5 - j))), graycolumn);
            GUI.skin.label.alignment = TextAnchor.MiddleLeft;
            float lefttime = Game.time - Time.timeSinceLevelLoad;
            // Time left as minutes:seconds; 754 seconds shows as 12:34.
            string time = string.Format("{0:00}:{1:00}", (int)(lefttime / 60), (int)(lefttime % 60));
            GUI.skin.label.fontSize = (int)(sc / 3.6f);
            GUI.Label(new Rect(sc * 0.2f, sc * 0.034f, sc * 0.76f, sc * 0.36f), "<size=" + sc / 3.6f + ">" + time + "</size>");
            GUI.color = new Color(0.6f, 0.8f, 0.3f);
            // The time bar fills by the share of mission time left, lefttime / Game.time.
            float percent = 1f / Game.time * lefttime;
            GUI.DrawTexture(new Rect(sc * 0.092f, sc * 0.366f, sc * 0.686f * percent, sc * 0.058f), bartexture);
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(sw - sc, 0, sc, sc / 2), rightcorner);
            if (GUI.Button(new Rect(sw - sc, 0, sc, sc / 2), string.Empty)) mode = 30;
            int xtr = Side.playerextractors;
            // Visual limit extractors amount.
            if (xtr > 5) xtr = 5;
            // The extractor column shrinks by a fifth per extractor, so five or more leave it
            // empty.
            GUI.DrawTexture(new Rect(sw - sc + sc * 0.812f, sc * 0.086f, sc * 0.1f, sc * 0.26f * (0.2f * (5 - xtr))), graycolumn);
            GUI.skin.label.alignment = TextAnchor.MiddleRight;
            GUI.skin.label.fontSize = (int)(sc / 3.6f);
            GUI.Label(new Rect(sw - sc + sc * 0.006f, sc * 0.034f, sc * 0.76f, sc * 0.36f), "<size=" + sc / 3.6f + ">" + (int)Side.credits[Side.playerside] + "</size>");
            GUI.color = new Color(0.8f, 0.8f, 0.6f);
            // The credits bar shows progress toward the pass-take target and is capped at full.
            percent = 1f / Game.passtake * Side.credits[Side.playerside];
            if (percent > 1) percent = 1;
            GUI.DrawTexture(new Rect(sw - sc + sc * 0.22f, sc * 0.366f, sc * 0.686f * percent, sc * 0.058f), bartexture);
            GUI.color = Color.white;
        }

        // Mission goals message
        if (mode == -1 || mode == 30)
        {
            // Only the opening goals box pauses the game. Both cases set up a one-button box that
            // returns to gameplay, and the gameplay branch's Time.timeScale check then resumes a
            // paused game.
            if (mode == -1) Time.timeScale = 0;
            message = Text.get(17) + Game.passtake + "\r\n" + Text.get(18) + Game.time / 60 + " min";
            mode = 20;
            msgboxbut1 = Mode.Gameplay;
            but1lab = "Ok";
        }

        // In-game controls
        else if (mode == Mode.Gameplay)
        {
            // Open menu by click
            if (ButtonXY((sw - bw) / 2 - bw, bm, 257)) mode = 1;
            if (ButtonXY((sw - bw) / 2 + bw, bm, 256)) mode = 7;
            // Make selected unit build menu
            if (Sel.selected > 0)
            {
                // Unselect All icon
                if (ButtonXY(sw - bm * 1 - bw, bm * 4 + bw, 259)) Sel.UnselectAll();
                // Build buttons appear only when the selected unit's type equals Unit.basetype;
                // each one calls Unit.BuildUnit with a fixed type from 0 to 3.
                if (Sel.selectid >= 0 && Unit.type[Sel.selectid] == Unit.basetype)
                {
                    // Cancel build icon construction
                    if (ButtonXY(sw - bm * 2 - bw * 2, bm * 4 + bw, 258)) Unit.CancelBuildUnit(Sel.selectid);
                    // Small Tank
                    if (ButtonXY(sw - bm * 2 - bw * 2, bm * 5 + bw * 2, 0)) Unit.BuildUnit(Sel.selectid, 0);
                    // Air
                    if (ButtonXY(sw - bm * 2 - bw * 2, bm * 6 + bw * 3, 1)) Unit.BuildUnit(Sel.selectid, 1);
                    // Big Rocket
                    if (ButtonXY(sw - bm * 1 - bw, bm * 5 + bw * 2, 2)) Unit.BuildUnit(Sel.selectid, 2);
                    // Medium Rocket
                    if (ButtonXY(sw - bm * 1 - bw, bm * 6 + bw * 3, 3)) Unit.BuildUnit(Sel.selectid, 3);
                }
            }
            // Select unit once only icon
            if (ButtonXY(bm, bm * 4 + bw, 262, Sel.selectonce)) Sel.selectonce = !Sel.selectonce;
            // Resumes a game paused by the goals box or the menus once gameplay mode is drawn
            // again.
            if (Time.timeScale == 0) Time.timeScale = 1;
        }

        // Camera control
        else if (mode == 1)
        {
            // Camera screen: the edge buttons change camrot.x by 15, grid buttons 4 and 7 change
            // camrot.y by 5, and the top buttons reset the camera or change camdist by 2.
            if (ButtonXY((sw - bw) / 2 - bw, bm, 257, mode == 1)) mode = Mode.Gameplay;
            if (ButtonXY(bm, (sh - bh) / 2, 266)) Cam.camrot.x += 15;
            if (ButtonXY(sw - bm - bw, (sh - bh) / 2, 267)) Cam.camrot.x -= 15;
            if (Button(4, 268)) Cam.camrot.y += 5;
            if (Button(7, 269)) Cam.camrot.y -= 5;
            if (Button(1003, 352)) Cam.SetDefault();
            if (Button(1007, 270)) Cam.camdist -= 2;
            if (Button(1008, 271)) Cam.camdist += 2;
        }

        // Game menu CONTROLS
        else if (mode == 7)
        {
            DrawBackground();
            if (gamemenu)
            {
                // The in-game menu pauses while open; only the resume button restarts time, and it
                // also saves the settings.
                Time.timeScale = 0;
                if (MenuButton(0, Text.get(23)))
                {
                    mode = Mode.Gameplay;
                    Time.timeScale = 1;
                    Settings.Save();
                }
            }
            else if (MenuButton(0, "Select mission"))
            {
                mode = -5;
                Time.timeScale = 1;
                Settings.Save();
            }
            if (MenuSubButton(1, 0, 0.75f, -1, Text.get(26))) mode = 8;
            // The right quarter of row 1 is the sound button. Its icon is 336 plus soundlevel * 4,
            // so level 0.5 shows icon 338, and each click adds 0.25.
            if (MenuSubButton(1, 0.75f, 0.25f, 336 + (int)(Settings.soundlevel * 4), " ")) Settings.soundlevel += 0.25f;
            if (gamemenu)
            {
                if (MenuButton(2, Text.get(34)))
                {
                    mode = 50;
                    Time.timeScale = 0;
                    Help.UnpackText(Help.text[Settings.language].text);
                    Help.show = true;
                }
            }
            else
            {
                // In the main menu this opens a two-button box. The first button goes to mode 23,
                // which reloads the scenario and returns to mode 7; the second returns straight to
                // mode 7.
                if (MenuButton(2, Text.get(10)))
                {
                    message = Text.get(52);
                    mode = 20;
                    but1lab = Text.get(50);
                    msgboxbut1 = 23;
                    but2lab = Text.get(51);
                    msgboxbut2 = 7;
                }
            }
            // Row 3 is split into four flag buttons that set languages 0 to 3.
            if (MenuSubButton(3, 0, 0.25f, 320, string.Empty)) Settings.language = 0;
            if (MenuSubButton(3, 0.25f, 0.25f, 321, string.Empty)) Settings.language = 1;
            if (MenuSubButton(3, 0.5f, 0.25f, 322, string.Empty)) Settings.language = 2;
            if (MenuSubButton(3, 0.75f, 0.25f, 323, string.Empty)) Settings.language = 3;
            if (MenuButton(4, Text.get(29)))
            {
                Settings.Save();
                // In game, exit asks with three choices: quit (mode 22), keep playing, or back to
                // the main menu (mode 21). The main menu goes straight to quitting.
                if (gamemenu)
                {
                    message = Text.get(3);
                    mode = 20;
                    but1lab = Text.get(36);
                    msgboxbut1 = 22;
                    but2lab = Text.get(37);
                    msgboxbut2 = Mode.Gameplay;
                    but3lab = Text.get(38);
                    msgboxbut3 = 21;
                }
                else
                {
                    mode = 22;
                }
            }
        }

        // Game menu SETTINGS
        else if (mode == 8)
        {
            DrawBackground();
            if (MenuButton(0, Text.get(27)))
            {
                mode = 7;
                Settings.Save();
            }
            if (MenuButton(1, Text.get(30))) mode = 9;
            if (MenuButton(2, Text.get(25) + ": " + Settings.language)) Settings.language++;
            if (gamemenu)
            {
                // The map editor is offered only outside the demo, and opening it pauses the game;
                // the demo shows a notice that returns to this screen.
                if (!Main.demoversion)
                {
                    if (MenuButton(3, Text.get(20)))
                    {
                        Time.timeScale = 0;
                        mode = 10;
                    }
                }
                else
                {
                    if (MenuButton(3, Text.get(20)))
                    {
                        message = Text.get(31);
                        mode = 20;
                        but1lab = "Ok";
                        msgboxbut1 = 8;
                    }
                }
                // The label shows the current true or false value of the FPS toggle.
                if (MenuButton(4, Text.get(43) + ": " + showfps)) showfps = !showfps;
            }
        }

        // Game menu GRAPHICS
        else if (mode == 9)
        {
            DrawBackground();
            if (MenuButton(0, Text.get(27)))
            {
                mode = 8;
                Settings.Save();
            }
            // Outside the demo, each button steps its setting; in the demo, any press shows a
            // notice that returns to this screen.
            if (!Main.demoversion)
            {
                if (MenuButton(1, Text.get(21) + ": " + Settings.graphicsquality)) Settings.graphicsquality++;
                if (MenuButton(2, Text.get(24) + ": " + Settings.shadows)) Settings.shadows++;
                if (MenuButton(3, Text.get(44) + ": " + Settings.anisotropic)) Settings.anisotropic = !Settings.anisotropic;
                if (MenuButton(4, Text.get(45) + ": " + Settings.rockettrails)) Settings.rockettrails += 0.2f;
            }
            else
            {
                bool setdemo = false;
                if (MenuButton(1, Text.get(21) + ": " + Settings.graphicsquality)) setdemo = true;
                if (MenuButton(2, Text.get(24) + ": " + Settings.shadows)) setdemo = true;
                if (MenuButton(3, Text.get(44) + ": " + Settings.anisotropic)) setdemo = true;
                if (MenuButton(4, Text.get(45) + ": " + Settings.rockettrails)) setdemo = true;
                if (setdemo)
                {
                    message = Text.get(32);
                    mode = 20;
                    but1lab = "Ok";
                    msgboxbut1 = 9;
                }
            }
        }

        // Map edit menu
        else if (mode == 10)
        {
            // Edit ai plan mod
            if (Button(1002, 312, editmode == 0)) editmode = 0;
            // Edit ground mod
            if (Button(1003, 315, editmode == 2)) editmode = 2;
            // Edit reasource mod
            if (Button(1004, 341, editmode == 1)) editmode = 1;
            // Edit unit
            if (Button(1005, 51, editmode == 3)) {editmode = 3; editunitgroup=0;}
            // Edit building
            if (Button(1006, 52, editmode == 4)) editmode = 4;
            // Edit planet unit
            if (Button(1007, 53, editmode == 5)) {editmode = 5; editunitgroup=14;}
            // Map save menu
            if (Button(1008, 55, editmode == 6)) editmode = 6;
            // Back to play button
            if (Button(1009, 353)) mode = Mode.Gameplay;
            // Save map to file
            if (ButtonXY(sw - bm * 1 - bw, bm * 4 + bw, 55))
            {
                // Writes the current map texture as PNG into the project's Resources/Maps folder
                // under Game.mapname, replacing any file of that name.
                byte[] bytes = Game.maptexture.EncodeToPNG();
                System.IO.File.WriteAllBytes(Application.dataPath + "/Resources/Maps/" + Game.mapname + ".png", bytes);
                Debug.Log("Map saved at:"+Application.dataPath + "/Resources/Maps/" + Game.mapname + ".png");
            }
            if (editmode == 0)
            {
                if (Button(0, 264))
                {
                    // Add credits
                    Time.timeScale = 1;
                    // Both credit buttons set Game.time to 1 and return to gameplay with time
                    // running.
                    Side.credits[Side.playerside] = 25000;
                    Game.time = 1;
                    mode = Mode.Gameplay;
                }
                if (Button(1, 265))
                {
                    // Clear credits
                    Time.timeScale = 1;
                    Side.credits[Side.playerside] = 0;
                    Game.time = 1;
                    mode = Mode.Gameplay;
                }
                if (Button(2, 313, Log.showmarking))
                {
                    Log.showmarking = !Log.showmarking;
                }
                if (Button(3, 314, Log.showfps))
                {
                    Log.showfps = !Log.showfps;
                }
                if (Button(4, 315, Log.showidmap))
                {
                    Log.showidmap = !Log.showidmap;
                }
                if (Button(5, 316, Log.showconsole))
                {
                    Log.showconsole = !Log.showconsole;
                }
                if (Button(6, 309))
                {
                    Statistics.Show();
                }
                if (Button(7, 261))
                {
                    // Deletes the saved settings file and quits, so the next launch starts without
                    // it.
                    System.IO.File.Delete(Data.GetDataPath("settings.txt"));
                    Application.Quit();
                }
            }
            else if (editmode == 1)
            {
                // Edit planet
                if (Button(0, 342))
                {
                    message = "Select planet for this mission:";
                    // Each parameter button opens the value editor (mode 28) with mapparam set to
                    // the column that SetData will write and val loaded from the map; valstep only
                    // scales the value shown.
                    mapparam = 0;
                    valstep = 1;
                    val = PngMap.GetData(Game.maptexture, 0);
                    mode = 28;
                }
                // Edit avalible for demo
                if (Button(1, 343))
                {
                    message = "Mission avalible in demo\r\n 0-avalible 1-not avalible:";
                    mapparam = 1;
                    valstep = 1;
                    val = PngMap.GetData(Game.maptexture, 1);
                    mode = 28;
                }
                // Edit camera pos
                if (Button(2, 344))
                {
                    // Stores the camera position, scaled to 0 to 255 of the map size, in columns 4
                    // and 5: x 64 on a 128-wide map stores 127.
                    SetData(Game.maptexture, 4, (int)(255 * Cam.campos.x / Game.maptexture.width));
                    SetData(Game.maptexture, 5, (int)(255 * Cam.campos.y / Game.maptexture.height));
                    PngMap.Load(Game.maptexture, true);
                }
                // Edit start money
                if (Button(3, 345))
                {
                    message = "Points at start level:";
                    mapparam = 6;
                    valstep = 100;
                    // Points are edited in hundreds: start points of 2500 open as val 25 and show
                    // as 2500 points, and val is what SetData later stores.
                    val = Game.startmoney / valstep;
                    mode = 28;
                }
                // Edit pass take money
                if (Button(4, 346))
                {
                    message = "Mission pass take points:";
                    mapparam = 7;
                    valstep = 100;
                    val = Game.passtake / valstep;
                    mode = 28;
                }
                // Edit max time
                if (Button(5, 347))
                {
                    message = "Time for mission:";
                    mapparam = 8;
                    val = PngMap.GetData(Game.maptexture, 8);
                    valstep = 1;
                    mode = 28;
                }
            }
            else if (editmode == 2)
            {
                // Sand dunes
                if (Button(0, 272, "Sand Dunes", editground == 253)) editground = 253;
                // Mountans
                if (Button(1, 273, "Mountans", editground == 240)) editground = 240;
                // Mountans 2 level
                if (Button(2, 274, "Mountans\r\n2 Level", editground == 200)) editground = 200;
                // Plates
                if (Button(3, 275, "Ground Plates", editground == 72)) editground = 72;
                // Resources
                if (Button(4, 276, "Ground Resources", editground == 4)) editground = 4;
                // Water
                if (Button(5, 277, "Water", editground == 219)) editground = 219;
                // Deep Water
                if (Button(6, 278, "Deep Water", editground == 147)) editground = 147;
                // Climb
                if (Button(7, 279, "Climb", editground == 88)) editground = 88;
            }
            else if (editmode == 3)
            {
                // The first button cycles the side through 0 to 9 and is tinted with that side's
                // color.
                if (Button(0, 311, true, Side.color[editside]))
                {
                    // Swith to next color side
                    editside++;
                    if (editside >= 10) editside = 0;
                }
                // Shows only the types of the current page whose typebody entry is not -1, placed
                // in consecutive slots from 1; the ids are editunitgroup * 16 + i, so page 6
                // starts at 96.
                int pos = 1;
                for (int i = 0; i < 16; i++)
                {
                    if (Unit.typebody[editunitgroup * 16 + i] != -1)
                    {
                        // Select type
                        if (Button(pos++, i + editunitgroup * 16, editunittype == i + editunitgroup * 16)) editunittype = i + editunitgroup * 16;
                    }
                }
                // Slot 12 starts the second row: rotation cycles 0 to 7, followed by removal (255)
                // and the page buttons for groups 0, 1 and 6.
                if (Button(12, 288 + editunitrot))
                {
                    // Switch unit rotation
                    editunitrot++;
                    if (editunitrot >= 8) editunitrot = 0;
                }
                // Remove
                if (Button(13, 261, editunittype == 255)) editunittype = 255;
                if (Button(14, 306, editunitgroup == 0)) editunitgroup = 0;
                if (Button(15, 307, editunitgroup == 1)) editunitgroup = 1;
                if (Button(16, 308, editunitgroup == 6)) editunitgroup = 6;
            }
            else if (editmode == 4)
            {
                if (Button(0, 311, true, Side.color[editside]))
                {
                    // Swith to next color side
                    editside++;
                    if (editside >= 10) editside = 0;
                }
                // Slots 1 to 4 pick types 32 to 35; the other slots pick fixed ids or Unit's named
                // types.
                for (int i = 0; i < 4; i++)
                {
                    // Fabrics and station
                    if (Button(i + 1, i + 32, editunittype == 32 + i)) editunittype = 32 + i;
                }
                // Extractor
                if (Button(5, 160, editunittype == Unit.basetype)) editunittype = Unit.basetype;
                // Resource point
                if (Button(6, 42, editunittype == Unit.exttype)) editunittype = Unit.exttype;
                // Resource box
                if (Button(7, 43, editunittype == Unit.boxtype)) editunittype = Unit.boxtype;
                // Factory army
                if (Button(8, 44, editunittype == 200)) editunittype = 200;
                // Factory air
                if (Button(9, 45, editunittype == 201)) editunittype = 201;
                // Factory veichile
                if (Button(10, 46, editunittype == 202)) editunittype = 202;
                if (Button(12, 288 + editunitrot))
                {
                    // Switch unit rotation
                    editunitrot++;
                    if (editunitrot >= 8) editunitrot = 0;
                }
                // Remove
                if (Button(13, 261, editunittype == 255)) editunittype = 255;
                // Mine
                if (Button(14, 89, editunittype == 168)) editunittype = 168;
                // Meat mine
                if (Button(15, 90, editunittype == 169)) editunittype = 169;
            }
            else if (editmode == 5)
            {
                // Planet units have no side button, so the type list starts at slot 0, and group
                // 14 is the only page.
                int pos = 0;
                for (int i = 0; i < 16; i++)
                {
                    if (Unit.typebody[editunitgroup * 16 + i] != -1)
                    {
                        // Select type
                        if (Button(pos++, i + editunitgroup * 16, editunittype == i + editunitgroup * 16)) editunittype = i + editunitgroup * 16;
                    }
                }
                if (Button(12, 288 + editunitrot))
                {
                    // Switch unit rotation
                    editunitrot++;
                    if (editunitrot >= 8) editunitrot = 0;
                }
                // Remove
                if (Button(13, 261, editunittype == 255)) editunittype = 255;
                if (Button(14, 53, editunitgroup == 14)) editunitgroup = 14;
            }
            else if (editmode == 6)
            {
                // Load from freemap dir
                if (Button(9, 62))
                {
                    mode = 19;
                }
                // Save to freemap dir
                if (Button(10, 55))
                {
                    // SaveInFreeSlot returns the file name it used, which the box shows; OK
                    // returns to the settings menu (mode 8).
                    string name = PngMap.SaveInFreeSlot(Game.maptexture, "usermap.png");
                    message = "Map saved in file:\r\n<size=" + fontsize * 0.8f + ">" + name + "</size>";
                    mode = 20;
                    but1lab = "Ok";
                    msgboxbut1 = 8;
                }
                // Save to Data dir
                if (Button(11, 55))
                {
                    PngMap.SaveAs(Game.maptexture, "coustommap.png");
                    message = "Map saved in file:\r\n<size=" + fontsize * 0.8f + ">" + Data.GetDataPath("coustommap.png") + "</size>";
                    mode = 20;
                    but1lab = "Ok";
                    msgboxbut1 = 8;
                }
            }
        }

        // Files menu LOAD
        else if (mode == 19)
        {
            // Lists the files usermap0.png to usermap49.png that exist, placing them in rows from
            // 1 onward.
            GUI.DrawTexture(new Rect((sw - sc * 1.7f) / 2, (sh - sc * 2.8f) / 2, sc * 1.7f, sc * 2.8f), vmenurect);
            if (MenuButton(0, "<< " + Text.get(27))) mode = 10;
            int pos = 0;
            for (int i = 0; i < 50; i++)
            {
                if (Data.FileExist("usermap" + i + ".png"))
                {
                    if (MenuButton(pos + 1, "usermap" + i + ".png"))
                    {
                        // Picking a file loads it into a new texture, and LoadImage replaces the
                        // 4x4 placeholder size with the image's own size; the preview then appears
                        // with load and delete buttons.
                        loadingmap = new Texture2D(4, 4);
                        selectedmap = "usermap" + i + ".png";
                        byte[] bytes = Data.Read(selectedmap);
                        loadingmap.LoadImage(bytes);
                    }
                    pos++;
                }
            }
            if (loadingmap != null)
            {
                GUI.DrawTexture(new Rect(pw / 12, (sh - pw / 4) / 2, pw / 4, pw / 4), loadingmap);
                if (MenuSubButton(5, -1.2f, 0.5f, -1, "Load map"))
                {
                    Game.mapname = selectedmap;
                    // Loading hands the picked texture and name to Game and starts the Game scene.
                    Game.maptexture = loadingmap;
                    Application.LoadLevel("Game");
                }
                if (MenuSubButton(5, -0.7f, 0.5f, -1, "Delete map"))
                {
                    print("Delete " + Data.GetDataPath(selectedmap));
                    // Deletes the file and shows a box that returns to this list; loadingmap still
                    // holds the old preview.
                    System.IO.File.Delete(Data.GetDataPath(selectedmap));
                    message = "Map file:\r\n<size=" + fontsize * 0.8f + ">" + Data.GetDataPath(selectedmap) + "\r\nis deleted! </size>";
                    mode = 20;
                    but1lab = "Ok";
                    msgboxbut1 = 19;
                }
            }
        }

        // Message box
        else if (mode == 20)
        {
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            GUI.DrawTexture(new Rect(bw * 3, bh * 2, sw - bw * 6, pw / 3.6f), menurect);
            GUI.Label(new Rect(bw * 3.5f, bh * 2.5f, sw - bw * 7, pw / 3.6f), "<size=" + fontsize + ">" + message + "</size>");
            // A one-button box also accepts Escape or Return as the button. Two buttons sit left
            // and right, and three add one in the centre with a smaller font.
            if (msgboxbut2 == -1 && msgboxbut3 == -1)
            {
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Return) || MenuButton(new Rect(pw / 2 - pw / 6 / 2, pw / 2.6f, pw / 6, -pw / 18), pw / 40, but1lab)) mode = msgboxbut1;
            }
            else if (msgboxbut3 == -1)
            {
                if (MenuButton(new Rect(pw / 4, pw / 2.6f, pw / 6, -pw / 18), pw / 40, but1lab)) mode = msgboxbut1;
                if (MenuButton(new Rect(pw - pw / 4 - pw / 6, pw / 2.6f, pw / 6, -pw / 18), pw / 40, but2lab)) mode = msgboxbut2;
            }
            else
            {
                if (MenuButton(new Rect(pw / 4, pw / 2.6f, pw / 6, -pw / 18), pw / 56, but1lab)) mode = msgboxbut1;
                if (MenuButton(new Rect(pw / 2 - pw / 6 / 2, pw / 2.6f, pw / 6, -pw / 18), pw / 56, but2lab)) mode = msgboxbut2;
                if (MenuButton(new Rect(pw - pw / 4 - pw / 6, pw / 2.6f, pw / 6, -pw / 18), pw / 56, but3lab)) mode = msgboxbut3;
            }
            // Leaving the box resets the button targets to -1, so the next box is one-button
            // unless it sets more; the captions are not reset.
            if (mode != 20)
            {
                msgboxbut1 = -1;
                msgboxbut2 = -1;
                msgboxbut3 = -1;
            }
        }

        // Game menu - return to main menu
        else if (mode == 21)
        {
            Time.timeScale = 1;
            Application.LoadLevel("Menu");
        }

        // Game menu - close
        else if (mode == 22)
        {
            Application.Quit();
        }

        // Game menu - restart level
        else if (mode == 23)
        {
            // Reloads the scenario and returns to the controls menu.
            Main.ReloadScenario();
            mode = 7;
        }

        // Edit map menu - value settings
        else if (mode == 28)
        {
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            GUI.DrawTexture(new Rect(bw * 3, bh * 2, sw - bw * 6, pw / 3.6f), menurect);
            string s = string.Empty;
            // Suffix for the shown value: points, minutes, or for the planet parameter its name,
            // shown as a moon of its parent when planetparent is not -1.
            if (mapparam == 6 || mapparam == 7) s = " points";
            if (mapparam == 8) s = " min";
            if (mapparam == 0)
            {
                if (val == 255) s = " mission without planet";
                if (val < Main.planetname.Length)
                {
                    if (Main.planetparent[val] == -1) s = " planet '" + Main.planetname[val] + "'";
                    if (Main.planetparent[val] != -1) s = " moon '" + Main.planetname[val] + "'\r\nof planet '" + Main.planetname[Main.planetparent[val]] + "'";
                }
            }
            // Shows val * valstep, so points appear at full size while val itself stays within 0
            // to 255.
            GUI.Label(new Rect(bw * 3.5f, bh * 2.5f, sw - bw * 7, pw / 3.6f), "<size=" + fontsize + ">" + message + "\r\n" + (val * valstep) + s + "</size>");
            if (MenuButton(new Rect(pw / 4, pw / 2.6f, pw / 6, -pw / 18), pw / 56, "-" + valstep)) val--;
            // Ok goes to mode 34, which stores the value; Cancel returns to the editor without
            // writing anything.
            if (MenuButton(new Rect(pw / 2 - pw / 6 / 2, pw / 3, pw / 6, -pw / 18), pw / 56, "Ok")) mode = 34;
            if (MenuButton(new Rect(pw - pw / 4 - pw / 6, pw / 2.6f, pw / 6, -pw / 18), pw / 56, "+" + valstep)) val++;
            if (MenuButton(new Rect(pw / 4, pw / 3, pw / 6, -pw / 18), pw / 56, "-" + valstep * 10)) val -= 10;
            if (MenuButton(new Rect(pw / 2 - pw / 6 / 2, pw / 2.6f, pw / 6, -pw / 18), pw / 56, "Cancel")) mode = 10;
            if (MenuButton(new Rect(pw - pw / 4 - pw / 6, pw / 3, pw / 6, -pw / 18), pw / 56, "+" + valstep * 10)) val += 10;
            // After the buttons, val is clamped to 0 to 255. For the planet, stepping down from
            // 255 gives 254, which jumps to the last planet, and any value past the planet list
            // becomes 255, meaning no planet. With three planets, 2 + 1 wraps to 255 and 255 - 1
            // wraps to 2.
            val = Mathf.Clamp(val, 0, 255);
            if (mapparam == 0)
            {
                if (val == 254) val = Main.planetname.Length - 1;
                if (val >= Main.planetname.Length) val = 255;
            }
            // The demo flag is kept to 0 or 1.
            if (mapparam == 1 && val > 1) val = 1;
        }

        // Set and save map parameter
        else if (mode == 34)
        {
            // Writes val into column mapparam, reloads the map with true, and goes back to the
            // editor.
            SetData(Game.maptexture, mapparam, val);
            PngMap.Load(Game.maptexture, true);
            mode = 10;
        }

        // Load mission 0
        else if (mode == 40)
        {
            // Loads the map resource named by the first button caption and marks it as having no
            // planet; this branch does not change mode.
            Game.maptexture = (Texture2D)Resources.Load("Maps/" + but1lab);
            Game.mapname = but1lab;
            Main.selectedplanet = 500; // No planet
        }

        // Load mission 1
        else if (mode == 41)
        {
            Game.maptexture = (Texture2D)Resources.Load("Maps/" + but2lab);
            Game.mapname = but2lab;
            Main.selectedplanet = 500; // No planet
        }

        // Load mission 2
        else if (mode == 42)
        {
            Game.maptexture = (Texture2D)Resources.Load("Maps/" + but3lab);
            Game.mapname = but3lab;
            Main.selectedplanet = 500; // No planet
        }

        // Game menu - HELP
        else if (mode == 50)
        {
            // Back to main menu
            if (MenuButton(new Rect(pw / 2 - pw / 6.4f, ph - pw / 40, pw / 3.2f, -pw / 14), pw / 40, Text.get(41)))
            {
                // Closes help and returns to the controls menu.
                mode = 7;
                Help.show = false;
            }
        }

        // Game menu - END MISSION
        else if (mode == 60)
        {
            if (MenuButton(new Rect(pw / 2 - pw / 6.4f, ph - pw / 40, pw / 3.2f, -pw / 14), pw / 40, Text.get(42)))
            {
                // If mission time remains, play resumes; otherwise the main menu scene loads.
                if (Game.time > 0) {mode = Mode.Gameplay; Help.show = false;} else Application.LoadLevel("Menu");
            }
        }

    }
}

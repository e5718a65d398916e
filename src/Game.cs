/*
 * Sets up a level and enforces its rules each frame. Start falls back to a test map when no
 * texture was chosen, and resets units, log marks, side relations and statistics. It then takes
 * the map size from the texture width to build the map and navigation grid before PngMap.Load
 * reads the texture. Update runs only in gameplay mode. It sets the attack schedule from elapsed
 * time and periodically sends random non-player units toward player units. It fast-forwards time
 * once the other sides have no units left, and ends the level when the player loses everything or
 * the clock runs out.
 */
using System;
using UnityEngine;

public class Game : MonoBehaviour
{
    public Material groundmaterial;

    public static int mapsize;
    public static string mapname;
    public static Texture2D maptexture;

    public int tilesintexside = 16;

    public static int planetid = -1;
    public static int passtake = 1000;
    public static int startmoney = 800;

    /// <summary>
    /// Level length in seconds: 1200 by default.
    /// </summary>
    public static float time = 20 * 60;

    public static float atacktime = 0;
    public static float atacktimedelay = 20;
    public static int howatack = 15;

    public static bool play = false;

    // Use this for initialization
    void Start()
    {
        if (maptexture == null)
        {
            mapname = "ZTest";
            maptexture = (Texture2D)Resources.Load("Maps/" + mapname);
        }

        Input.simulateMouseWithTouches = false;

        // delete all units
        Unit.DeleteAll();

        // reset log marks
        Log.UnmarkAll();

        // reset statistics
        Side.ResetSidesStatistics();
        Statistics.pass = false;

        // set start money
        Side.credits[Side.playerside] = startmoney;

        // all become unfriendly with each other
        Side.DeclareForAll(-1);

        // player become friendly with "nature"
        Side.Declare(Side.playerside, 8, 1);


        // set the size
        mapsize = maptexture.width;

        // create game map
        Map.Make(mapsize);

        // set ground material
        Map.SetMaterial(groundmaterial);

        // create navigation map
        Navigation.Make(mapsize);

        // load map
        PngMap.Load(maptexture, true);

        // load game settings
        Settings.Load();
    }

    // Update is called once per frame
    void Update()
    {

        if (Menu.mode != Menu.Mode.Gameplay)
        {
            return;
        }

        // Phases: in the last 600 s of the level, every 25 s with 100 tries; after 960 s, every 50
        // s with 80; after 480 s, every 20 s with 15; before that, every 30 s with 10. With the
        // default length of 1200, the last phase begins at 600 s, so the 960 s branch only applies
        // to levels longer than 1560 s.
        if (Time.timeSinceLevelLoad > Game.time - 600)
        {
            atacktimedelay = 25;
            howatack = 100;
        }
        else
        {
            if (Time.timeSinceLevelLoad > 480 * 2)
            {
                atacktimedelay = 50;
                howatack = 80;
            }
            else
            {
                if (Time.timeSinceLevelLoad > 480 * 1)
                {
                    atacktimedelay = 20;
                    howatack = 15;
                }
                else
                {
                    atacktimedelay = 30;
                    howatack = 10;
                }
            }
        }

        // all unit strike the player
        atacktime += Time.deltaTime;
        if (atacktime > atacktimedelay)
        {
            atacktime = 0;
            // Each try picks a random unit; the pick counts only if it belongs to an AI side and
            // is not of type 10. That unit then samples 10 more random units, and every player
            // unit it hits sets a new target and path, so the last hit wins.
            for (int z = 0; z < howatack; z++)
            {
                // test first different units 
                int i = UnityEngine.Random.Range(0, Unit.length);

                if (Unit.side[i] != Side.playerside && Unit.type[i] != 10)
                {
                    for (int ic = 0; ic < 10; ic++)
                    {
                        // test others
                        int j = UnityEngine.Random.Range(0, Unit.length);
                        if (Unit.side[j] == Side.playerside)
                        {
                            Unit.tx[i] = Unit.mapx[j];
                            Unit.ty[i] = Unit.mapy[j];
                            Navigation.Find(i, Unit.mapx[i], Unit.mapy[i], Unit.tx[i], Unit.ty[i], 2500);
                        }
                    }
                }
            }
        }

        // if all units is destroyed, increase game velocity
        int otherunits = Side.units[0] + Side.units[1] + Side.units[2] + Side.units[3] + Side.units[5] + Side.units[6] + Side.units[7];

        if (otherunits == 0)
        {
            // Runs the rest of the clock at 99x so the level ends quickly.
            Time.timeScale = 99;
        }

        // if player destroyed
        if (Side.units[Side.playerside] == 0)
        {
            Statistics.state = Text.get(1);
            Statistics.pass = false;
            // Setting time to 0 keeps the level-end test true from then on.
            time = 0;
            Statistics.Show();
        }

        // level is won ( kind of draw ;) )
        else if (time - Time.timeSinceLevelLoad < 0)
        {
            // The level counts as passed only if the player holds at least passtake credits (1000
            // by default) when time expires.
            if (Side.credits[Side.playerside] >= passtake)
            {
                Statistics.state = Text.get(11);
                Statistics.statecomment = Text.get(13);
                Statistics.pass = true;
            }
            else
            {
                Statistics.state = Text.get(1);
                Statistics.statecomment = Text.get(12);
                Statistics.pass = false;
            }
            time = 0;
            Statistics.Show();
        }

        // Runs every gameplay frame, whatever the outcome above.
        Side.SaveStatistics();
    }
}

/*
 * Runs harvester units: they find spice tiles on the map, take spice from them, and carry loads
 * back to a base for credits. Spice tiles are codes 64–159 in bands of 16. Reading a tile gives
 * its level, and taking spice moves the tile one band up. FindSources is the per-unit routine. It
 * unloads when the harvester is parked three rows from a base. When the harvester stands at its
 * target, it collects spice and retargets to nearby spice, or heads for the nearest base when full
 * or when no spice is near. Targets go into Unit.tx/ty and are routed with Navigation.Find.
 */
using UnityEngine;


public class Harvester : MonoBehaviour
{
    //*********************************************
    // Get Spice sites
    //*********************************************

    public static int SpiceLevelAtSector(int x, int y)
    {
        int sector = Map.GetTile(x, y);

        // Example: tile 64 gives level 6, tile 80 gives 5, and tile 159 gives 1.
        if ((sector >= 64) && (sector < 160))
        {
            return 6 - (sector - 64) / 16;
        }
        return 0;
    }

    public static void GetSpiceAtSector(int x, int y)
    {
        int sector = Map.GetTile(x, y);

        if ((sector >= 64) && (sector < 160))
        {
            // Adding 16 lowers the level by one; a level-1 tile (144–159) becomes 160–175 and no
            // longer counts as spice.
            Map.SetTileOnly(x, y, sector + 16);
        }
        return;
    }



    //*********************************************
    // Search Spice sites
    //*********************************************

    public static bool SearchResourcesInRange(int i, int range)
    {
        int maxspicelevel = 0;


        int x = Unit.mapx[i];
        int y = Unit.mapy[i];


        int sx = x - range;
        int dx = x + range;
        int sy = y - range;
        int dy = y + range;


        // The search box is kept within 1..size-2, away from the map border.
        if (sx < 1) sx = 1;
        if (dx >= Map.size - 1) dx = Map.size - 2;
        if (sy < 1) sy = 1;
        if (dy >= Map.size - 1) dy = Map.size - 2;

        for (int cy = sy; cy <= dy; cy++)
        {
            for (int cx = sx; cx <= dx; cx++)
            {
                if (cx == 0 && cy == 0) continue;
                if (Navigation.map[cx,cy] == Navigation.freesector)
                {
                    int spicelevel = SpiceLevelAtSector(cx, cy);
                    if (spicelevel > 0)
                    {
                        // For ranges above 3, the first free spice tile found in row order is
                        // taken at once. Smaller ranges keep the highest level found, and the
                        // earliest tile wins ties.
                        if (range > 3)
                        {
                            Unit.tx[i] = cx;
                            Unit.ty[i] = cy;
                            Navigation.Find(i, Unit.mapx[i], Unit.mapy[i], Unit.tx[i], Unit.ty[i], 2500);
                            return true;
                        }
                        else
                        {
                            if (spicelevel > maxspicelevel)
                            {
                                maxspicelevel = spicelevel;
                                Unit.tx[i] = cx;
                                Unit.ty[i] = cy;
                            }
                        }
                    }
                }
            }
        }
        // When nothing is found, tx/ty keep their previous values and no path is requested.
        if (maxspicelevel > 0)
        {
            Navigation.Find(i, Unit.mapx[i], Unit.mapy[i], Unit.tx[i], Unit.ty[i], 2500);
            return true;
        }
        else
        {
            return false;
        }
    }


    //*********************************************
    // Routine of Harvester
    //*********************************************

    public static int TypeOfUnit(int x, int y)
    {
        // Cell values from 0 up to, but not including, closedsector are read as unit indices; any
        // other value yields -1.
        int tid = Navigation.map[x, y];
        if (tid >= 0 && tid < Navigation.closedsector)
        {
            return Unit.type[tid];
        }
        else
        {
            return -1;
        }
    }

    public static void FindSources(int i)
    {

        // Unloads when the cell three rows below the harvester holds a base-type unit and the
        // cargo is non-zero. Any non-zero load pays a flat 150 and then starts a wide search for
        // spice.
        if (Unit.mapy[i] >= 3 && TypeOfUnit(Unit.mapx[i], Unit.mapy[i] - 3) == Unit.basetype && Unit.cap[i] > 0) // build on the field
        {
            Unit.cap[i] = 0;
            Side.credits[Unit.side[i]] += 150;
            Side.sandfiltred[Unit.side[i]] += 150;
            Side.creditsextracted[Unit.side[i]] += 150;

            SearchResourcesInRange(i, 20);
        }

        if (Unit.cap[i] < 1)
        {
            // Collecting and retargeting happen only once the harvester is within 0.3 of its
            // target on both axes.
            if (Mathf.Abs(Unit.tx[i] - Unit.x[i]) < 0.3f && Mathf.Abs(Unit.ty[i] - Unit.y[i]) < 0.3f)
            {


                if (SpiceLevelAtSector(Unit.mapx[i], Unit.mapy[i]) > 0)
                {
                    GetSpiceAtSector(Unit.mapx[i], Unit.mapy[i]);

                    // A take adds 0.025, so a full load of 1 needs 40 takes. The second check
                    // reads the tile after the take, so it adds another 0.025 only when the level
                    // was 5 or 6 before.
                    Unit.cap[i] += 0.025f;  // filtering 

                    if (SpiceLevelAtSector(Unit.mapx[i], Unit.mapy[i]) > 3) // x3 filtering better field
                    {
                        Unit.cap[i] += 0.025f;  // filtering 
                    }

                    // Adjacent tiles are tried first; only if none has spice does the search widen
                    // to range 5.
                    if (!SearchResourcesInRange(i, 1)) // continue collect
                    {
                        SearchResourcesInRange(i, 5); // search sp spice
                    }
                }
                else if (!SearchResourcesInRange(i, 3) && Unit.cap[i] > 0)
                {
                    // Reached when the current tile has no spice, nothing lies within range 3, and
                    // the harvester is carrying something.
                    int j = Unit.FindNearestUnit(i, Unit.basetype);

                    if (j != -1) // base exist
                    {
                        // The drop point is one column right and three rows below the base, so the
                        // unload test at the top of FindSources looks at the base's own row.
                        Unit.tx[i] = Unit.mapx[j] + 1;
                        Unit.ty[i] = Unit.mapy[j] + 3;

                        Navigation.Find(i, Unit.mapx[i], Unit.mapy[i], Unit.tx[i], Unit.ty[i], 5000);
                    }
                }

                // A full load sends the harvester to the base even if a spice target was set just
                // above.
                if (Unit.cap[i] >= 1f)
                {
                    int j = Unit.FindNearestUnit(i, Unit.basetype);

                    if (j != -1) // base exist
                    {
                        Unit.tx[i] = Unit.mapx[j] + 1;
                        Unit.ty[i] = Unit.mapy[j] + 3;

                        Navigation.Find(i, Unit.mapx[i], Unit.mapy[i], Unit.tx[i], Unit.ty[i], 5000);
                    }
                }
            }
        }
    }
}

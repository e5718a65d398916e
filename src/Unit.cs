using UnityEngine;

/// <summary>
/// All units held in parallel arrays by slot (id); length is the number of slots in use and a slot
/// with hp 0 or below is dead and may be reused. Type tables have 256 entries indexed by type.
/// </summary>
public class Unit : MonoBehaviour
{
	static int maxlength = 1000;
	public static int length = 0;

	public static int basetype = 160; // extractor (base), builds units
	public static int exttype = 161;  // resource point
	public static int boxtype = 162;  // resource box

	public static int[] type = new int[maxlength];
	public static int[] side = new int[maxlength];
	public static float[] hp = new float[maxlength]; // 1 full, alive while above 0
	public static float[] x = new float[maxlength];
	public static float[] y = new float[maxlength];
	public static float[] z = new float[maxlength];
	public static int[] mapx = new int[maxlength];
	public static int[] mapy = new int[maxlength];
	public static int[] tx = new int[maxlength];
	public static int[] ty = new int[maxlength];
	public static bool[] sel = new bool[maxlength];
	public static float[] cap = new float[maxlength]; // harvester load 0..1
	public static float[] lst = new float[maxlength]; // laser glow, fades by 1 a second
	public static Transform[] bodytf = new Transform[maxlength];
	// Navigation.Find writes the path from the target back to the first step: next cell at pathlen-1
	public static short[,] pathx = new short[maxlength, 256];
	public static short[,] pathy = new short[maxlength, 256];
	public static int[] pathlen = new int[maxlength];

	// type tables
	public static int[] typesize = new int[256];   // side of the covered square
	public static int[] typehead = new int[256];   // gun type 0..3, 4 = unarmed
	public static int[] typebody = new int[256];   // body model, -1 = no such type
	public static int[] typemoveon = new int[256]; // 0 land, 1..7 also water, over 7 never moves
	static float[] typespeed = new float[256];     // cells per second
	static float[] typerange = new float[256];     // fire range in cells
	static float[] typereload = new float[256];    // seconds between shots

	// the base builds types 0..3
	static float[] buildcost = { 200, 300, 400, 300 };
	static float[] buildtime = { 6, 8, 10, 8 };

	// private per-unit state
	static GameObject[] obj = new GameObject[maxlength];
	static float[] ang = new float[maxlength];   // heading in degrees, clockwise from +y (as Gun.NeedAngle)
	static bool[] mov = new bool[maxlength];     // stepping toward the taken cell nx, ny
	static int[] nx = new int[maxlength];
	static int[] ny = new int[maxlength];
	static float[] wt = new float[maxlength];    // waiting time before a new path search
	static float[] rel = new float[maxlength];   // time left to reload (or to the next scan)
	static float[] ht = new float[maxlength];    // time since the last harvester routine
	static int[] bt = new int[maxlength];        // type being built, -1 none
	static float[] btime = new float[maxlength]; // build time left

	static Unit()
	{
		// Unknown types: no body, 1x1, unarmed, never move. Add ignores them.
		for (int t = 0; t < 256; t++)
			T(t, -1, 1, 4, 8, 0, 0, 0);
		//   type  body size head moveon speed range reload
		T(0, 0, 1, 2, 0, 1.5f, 6, 1.0f);   // Small Tank
		T(1, 1, 1, 0, 1, 3.0f, 6, 0.5f);   // Air
		T(2, 2, 1, 1, 0, 0.8f, 9, 2.5f);   // Big Rocket
		T(3, 3, 1, 1, 0, 1.2f, 7, 1.5f);   // Medium Rocket
		T(10, 10, 1, 4, 0, 1.2f, 0, 0);    // Harvester
		T(16, 16, 1, 3, 0, 1.0f, 6, 1.5f); // Heavy Tank
		T(96, 96, 1, 2, 2, 2.0f, 5, 0.7f); // Hover
		T(224, 224, 1, 0, 8, 0, 7, 0.8f);  // planet turret, never moves
		for (int t = 32; t <= 35; t++)
			T(t, t, 2, 4, 8, 0, 0, 0);     // fabrics and station
		T(basetype, 160, 3, 4, 8, 0, 0, 0);
		T(exttype, 161, 1, 4, 8, 0, 0, 0);
		T(boxtype, 162, 1, 4, 8, 0, 0, 0);
		T(168, 168, 1, 4, 8, 0, 0, 0);     // mine
		T(169, 169, 1, 4, 8, 0, 0, 0);     // meat mine
		for (int t = 200; t <= 202; t++)
			T(t, t, 3, 4, 8, 0, 0, 0);     // army, air and vehicle factories
	}

	static void T(int t, int body, int size, int head, int moveon, float speed, float range, float reload)
	{
		typebody[t] = body;
		typesize[t] = size;
		typehead[t] = head;
		typemoveon[t] = moveon;
		typespeed[t] = speed;
		typerange[t] = range;
		typereload[t] = reload;
	}

	/// <summary>
	/// Places a unit with its corner cell at x, y when Navigation can take its square. Returns the
	/// id, or -1 when nothing was added (unknown type, taken cells, no free slot).
	/// </summary>
	public static int Add(int cx, int cy, float a, int t, int s)
	{
		if (t < 0 || t > 255 || typebody[t] == -1) return -1;
		if (t == exttype || t == boxtype) s = 8; // nature
		if (s < 0 || s >= Side.maxsides) return -1;
		int size = typesize[t];
		if (Navigation.map == null) return -1;
		if (cx < 0 || cy < 0 || cx + size > Navigation.map.GetLength(0) || cy + size > Navigation.map.GetLength(1)) return -1;

		// first dead slot, or a new one
		int id = 0;
		while (id < length && hp[id] > 0) id++;
		if (id >= maxlength) return -1;
		if (!Navigation.TestFill(cx, cy, size, id)) return -1;
		if (id == length) length++;

		type[id] = t;
		side[id] = s;
		hp[id] = 1;
		x[id] = cx;
		y[id] = cy;
		z[id] = Height(id);
		mapx[id] = cx;
		mapy[id] = cy;
		tx[id] = cx;
		ty[id] = cy;
		sel[id] = false;
		cap[id] = 0;
		lst[id] = 0;
		pathlen[id] = 0;
		ang[id] = a;
		mov[id] = false;
		wt[id] = 0;
		rel[id] = 0;
		ht[id] = 0;
		bt[id] = -1;

		obj[id] = new GameObject("Unit " + t);
		bodytf[id] = obj[id].transform;
		Place(id);

		Side.units[s]++;
		if (s == Side.playerside && t == basetype) Side.playerextractors++;
		return id;
	}

	// level start: the old objects went with the old scene
	public static void DeleteAll()
	{
		length = 0;
		Side.playerextractors = 0;
	}

	// the editor removes everything before it reloads the map; not counted as losses
	public static void KillAll()
	{
		for (int i = 0; i < length; i++)
		{
			if (hp[i] <= 0) continue;
			Free(i);
			Side.units[side[i]]--;
			Remove(i);
		}
		length = 0;
		Side.playerextractors = 0;
	}

	public static void Damage(int id, float amount)
	{
		if (id < 0 || id >= length || hp[id] <= 0) return; // dies only once
		hp[id] -= amount;
		if (hp[id] > 0) return;

		Free(id);
		Side.units[side[id]]--;
		Side.unitsdead[side[id]]++;
		if (side[id] == Side.playerside && type[id] == basetype) Side.playerextractors--;
		Gun.ExplodeAt(bodytf[id].position);
		Remove(id);
	}

	public static void BuildUnit(int id, int t)
	{
		if (id < 0 || id >= length || hp[id] <= 0 || type[id] != basetype) return;
		if (t < 0 || t > 3 || bt[id] >= 0) return;
		int s = side[id];
		if (Side.credits[s] < buildcost[t]) return;
		Side.credits[s] -= buildcost[t];
		Side.creditsspent[s] += buildcost[t];
		bt[id] = t;
		btime[id] = buildtime[t];
	}

	public static void CancelBuildUnit(int id)
	{
		if (id < 0 || id >= length || hp[id] <= 0 || bt[id] < 0) return;
		Side.credits[side[id]] += buildcost[bt[id]];
		Side.creditsspent[side[id]] -= buildcost[bt[id]];
		bt[id] = -1;
	}

	public static int FindNearestUnit(int i, int t)
	{
		int best = -1;
		float bestd = float.MaxValue;
		for (int j = 0; j < length; j++)
		{
			if (j == i || hp[j] <= 0 || type[j] != t || side[j] != side[i]) continue;
			float d = (x[j] - x[i]) * (x[j] - x[i]) + (y[j] - y[i]) * (y[j] - y[i]);
			if (d < bestd)
			{
				bestd = d;
				best = j;
			}
		}
		return best;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (dt <= 0) return; // paused

		for (int i = 0; i < length; i++)
		{
			if (hp[i] <= 0) continue;
			int t = type[i];

			if (lst[i] > 0) lst[i] = Mathf.Max(0, lst[i] - dt);
			if (typemoveon[t] <= 7 && typesize[t] == 1) Move(i, dt);
			if (t == 10) Harvest(i, dt);
			if (typehead[t] < 4) Fight(i, dt);
			if (bt[i] >= 0) Build(i, dt);
			Place(i);
		}
	}

	// one step of movement; a frame never goes past the next path cell
	static void Move(int i, float dt)
	{
		if (!mov[i])
		{
			if (pathlen[i] > 0 && !NextIsNear(i))
			{
				// the path was found from the cell left during a step: search again from here
				Navigation.Find(i, mapx[i], mapy[i], tx[i], ty[i], 2500);
				// a path over 256 steps wraps in Find and cannot be followed
				if (pathlen[i] > 0 && !NextIsNear(i)) pathlen[i] = 0;
			}
			if (pathlen[i] > 0)
			{
				int px = pathx[i, pathlen[i] - 1];
				int py = pathy[i, pathlen[i] - 1];
				// Find ends on the start cell when nothing nearer was reachable
				if (px == mapx[i] && py == mapy[i]) pathlen[i]--;
				else if (Navigation.map[px, py] == Navigation.freesector && (typemoveon[type[i]] > 0 || Navigation.watermap[px, py] == Navigation.closedsector))
				{
					Navigation.map[px, py] = i;
					nx[i] = px;
					ny[i] = py;
					mov[i] = true;
					wt[i] = 0;
				}
				else Retry(i, dt, 0.7f); // taken: wait a little, then look for another way
			}
			else if (mapx[i] != tx[i] || mapy[i] != ty[i]) Retry(i, dt, 2); // stopped short: try again now and then
		}

		if (mov[i])
		{
			float dx = nx[i] - x[i];
			float dy = ny[i] - y[i];
			float d = Mathf.Sqrt(dx * dx + dy * dy);
			float step = typespeed[type[i]] * dt;
			if (d > 0.001f) ang[i] = Mathf.Atan2(dx, dy) * Mathf.Rad2Deg;

			if (step >= d)
			{
				// reached: leave the old cell
				x[i] = nx[i];
				y[i] = ny[i];
				if (Navigation.map[mapx[i], mapy[i]] == i) Navigation.map[mapx[i], mapy[i]] = Navigation.freesector;
				mapx[i] = nx[i];
				mapy[i] = ny[i];
				mov[i] = false;
				if (pathlen[i] > 0 && pathx[i, pathlen[i] - 1] == mapx[i] && pathy[i, pathlen[i] - 1] == mapy[i]) pathlen[i]--;
				z[i] = Height(i);
				if (typemoveon[type[i]] == 0) Tracks.Add(x[i], y[i], z[i], ang[i]);
			}
			else
			{
				x[i] += dx / d * step;
				y[i] += dy / d * step;
				z[i] = Height(i);
			}
		}
	}

	static void Retry(int i, float dt, float delay)
	{
		wt[i] += dt;
		if (wt[i] < delay) return;
		wt[i] = 0;
		Navigation.Find(i, mapx[i], mapy[i], tx[i], ty[i], 2500);
	}

	// the next path cell is the unit's own cell or one beside it
	static bool NextIsNear(int i)
	{
		return Mathf.Abs(pathx[i, pathlen[i] - 1] - mapx[i]) <= 1 && Mathf.Abs(pathy[i, pathlen[i] - 1] - mapy[i]) <= 1;
	}

	static void Harvest(int i, float dt)
	{
		if (mov[i] || pathlen[i] > 0) return;
		ht[i] += dt;
		if (ht[i] < 0.4f) return;
		ht[i] = 0;
		// FindSources acts only at its target: an unreachable one would stop it for good
		if (cap[i] < 1 && (mapx[i] != tx[i] || mapy[i] != ty[i]))
		{
			tx[i] = mapx[i];
			ty[i] = mapy[i];
		}
		Harvester.FindSources(i);
	}

	// shoot the nearest enemy in range once reloaded
	static void Fight(int i, float dt)
	{
		rel[i] -= dt;
		if (rel[i] > 0) return;

		float best = typerange[type[i]] * typerange[type[i]];
		int target = -1;
		for (int j = 0; j < length; j++)
		{
			if (j == i || hp[j] <= 0 || !Side.InWarState(side[i], side[j])) continue;
			float sx = 0;
			float sy = 0;
			Gun.NearestPoint(i, j, ref sx, ref sy);
			float d = (sx - x[i]) * (sx - x[i]) + (sy - y[i]) * (sy - y[i]);
			if (d <= best)
			{
				best = d;
				target = j;
			}
		}
		if (target == -1)
		{
			rel[i] = 0.25f; // nobody in range: look again soon
			return;
		}
		ang[i] = Gun.NeedAngle(i, target);
		Gun.Shoot(i, target);
		rel[i] = typereload[type[i]];
	}

	// the finished unit appears on the first free cell of the ring around the base
	static void Build(int i, float dt)
	{
		btime[i] -= dt;
		if (btime[i] > 0) return;

		int t = bt[i];
		int s = typesize[type[i]];
		for (int cy = mapy[i] - 1; cy <= mapy[i] + s; cy++)
			for (int cx = mapx[i] - 1; cx <= mapx[i] + s; cx++)
			{
				if (cx >= mapx[i] && cx < mapx[i] + s && cy >= mapy[i] && cy < mapy[i] + s) continue;
				if (Navigation.map[cx, cy] != Navigation.freesector) continue;
				if (typemoveon[t] == 0 && Navigation.watermap[cx, cy] != Navigation.closedsector) continue;
				if (Add(cx, cy, 180, t, side[i]) >= 0)
				{
					Side.globalbuild[side[i]]++;
					bt[i] = -1;
				}
				return;
			}
		// no free cell: try again next frame
	}

	static float Height(int i)
	{
		float h = Map.GetHeight(x[i], y[i]);
		if (typemoveon[type[i]] == 1) h += 1; // air flies
		return h;
	}

	// the body stands at the centre of the unit's square
	static void Place(int i)
	{
		float c = (typesize[type[i]] - 1) / 2f;
		bodytf[i].position = new Vector3(x[i] + c, y[i] + c, z[i]);
		bodytf[i].rotation = Quaternion.Euler(0, 0, -ang[i]);
	}

	// frees the cells that hold the unit's id
	static void Free(int i)
	{
		int[,] map = Navigation.map;
		if (map == null) return;
		int s = typesize[type[i]];
		for (int cy = mapy[i]; cy < mapy[i] + s; cy++)
			for (int cx = mapx[i]; cx < mapx[i] + s; cx++)
				if (map[cx, cy] == i) map[cx, cy] = Navigation.freesector;
		if (mov[i] && map[nx[i], ny[i]] == i) map[nx[i], ny[i]] = Navigation.freesector;
	}

	static void Remove(int i)
	{
		hp[i] = 0;
		if (obj[i] != null) Object.Destroy(obj[i]);
		sel[i] = false;
		pathlen[i] = 0;
		mov[i] = false;
		bt[i] = -1;
	}
}

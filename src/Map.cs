/*
 * Builds and edits a tiled height terrain as a grid of separate meshes, one per 8-by-8 tile
 * sector, each on its own GameObject with a renderer and a collider. Make allocates the static
 * per-sector vertex, UV and triangle arrays and the meshes. SetTile and SetHeight only write those
 * arrays and mark sectors dirty. OnPreRender, which Unity calls on a camera's components, pushes
 * dirty data into the meshes of visible sectors. All state is static, so one map exists at a time,
 * and AsByteArray and FromByteArray save and load tiles and heights for a map of the same size.
 */
using UnityEngine;
using System.IO;
public class Map:MonoBehaviour
{
    /// <summary>
    /// Heights sit on tile corners, so the array is (size+1) by (size+1); vertex [x,y] is the
    /// corner of tile [x,y] with the smallest x and y.
    /// </summary>
    private static float[,] heightmap;
    private static float tilesize = 1.0f;
    /// <summary>
    /// Tiles per sector side; each sector mesh holds 8*8 tiles with four vertices of their own,
    /// giving 256 vertices and 384 triangle indices.
    /// </summary>
    private static int sectorsize = 8;
    private static short[,] tilemap;//(byte>>4)=image, (byte&15)=rotateflipmirror
    private static Texture2D tex;
	public static Material globalmat;
    static GameObject[,] sector;
    static Mesh[,] mesh;
    /// <summary>
    /// Per-sector arrays indexed [xs,ys], built in Make and copied into the meshes; tile i of a
    /// sector uses vertices i*4 to i*4+3.
    /// </summary>
    static Vector3[,][] v;
    static Vector2[,][] uv;
    static int[,][] t;
    /// <summary>
    /// Atlas cells per texture side; it stays 0 until SetMaterial sets it to 16, and SetTile
    /// returns early while it is 0.
    /// </summary>
    static int tilesintexside=0;
    static int sectors=0;
    public static int size=0;
    /// <summary>
    /// Dirty flags per sector, set by SetTile and SetHeight and cleared in OnPreRender once that
    /// sector is visible and updated.
    /// </summary>
    static bool[,] updateuv;
    static bool[,] updateh;
    public static int uvupdated=0;
    public static int hupdated=0;
    public static int sectorsvisible=0;
    public static int updatemode;
    public static int GetTile(int x, int y)//returns the image of the tile at [x,y]
    {
		if (x<0||x>=size||y<0||y>=size) {return -1;}
        return (tilemap[x,y]>>4);
    }
    public static int GetTileHVR(int x, int y)//returns the rotateflipmirror of the tile at [x,y]
    {
        if (x<0||x>=size||y<0||y>=size) {return -1;}
        return (tilemap[x,y]&15);
    }
    /// <summary>
    /// Gives every existing sector this material and fixes the atlas at 16 by 16 cells, whatever
    /// the texture size. Make's tiles get UVs only if this ran before Make, and the sectors Make
    /// creates get this material only from a call made after it.
    /// </summary>
    public static void SetMaterial(Material material)
    {
        for (int iy=0; iy<sectors;iy++)
        {
            for (int ix=0;ix<sectors;ix++)
            {
                if (mesh[ix,iy]!=null)
                {
                    sector[ix,iy].GetComponent<Renderer>().material=material;
                }
            }
        }
        tilesintexside=16;
        tex=(Texture2D)material.mainTexture;
    }
    /// <summary>
    /// Needs the sectors built by Make, since it does no null check; colliders stay active.
    /// </summary>
    public static void Hide()
    {
        for (int iy=0; iy<sectors;iy++)
        {
            for (int ix=0;ix<sectors;ix++)
            {
                sector[ix,iy].GetComponent<Renderer>().enabled=false;
            }
        }
    }
    public static void SetTexture(Texture2D groundtiles)//sets the texture of the terrain, replacing all tiles. Use this once at the beginning
    {
        for (int iy=0; iy<sectors;iy++)
        {
            for (int ix=0;ix<sectors;ix++)
            {
                if (mesh[ix,iy]!=null)
                {
                    sector[ix,iy].GetComponent<Renderer>().material.mainTexture=groundtiles;
                }
            }
        }
        // Kept so GridInvert can edit the pixels of the texture in use.
        tex=groundtiles;
	}
	/// <summary>
	/// UploadMeshData(true) frees the script-side copy of each mesh, after which its vertices,
	/// normals and UVs can no longer be read or changed from script, which the updates in
	/// OnPreRender do.
	/// </summary>
	public static void UploadMeshs()
	{
		for (int iy=0; iy<sectors;iy++)
		{
			for (int ix=0;ix<sectors;ix++)
			{
				if (mesh[ix,iy]!=null)
				{
					mesh[ix,iy].UploadMeshData(true);
				}
			}
		}
	}
    /// <summary>
    /// Inverts the pixels at offsets 1 and 62 inside every 64-pixel cell in both directions,
    /// drawing an outline just inside each tile; subtracting from white also inverts alpha. The
    /// texture must be readable from script, and Apply uploads all changes once after the loops.
    /// </summary>
    public static void GridInvert(float bright)
    {
		Color a=Color.white;
		for (int y=0;y<tex.height;y++)
		{
			for (int x=0;x<tex.width;x++)
			{
				if ((x%64==1)||(y%64==1)||(x%64==62)||(y%64==62))
				{
					a=tex.GetPixel(x,y);
					a=Color.white-a;
					tex.SetPixel(x,y,a);
					
				}
			}
		}
		Debug.Log("Grid"+a.a);
		tex.Apply();
	}
    /// <summary>
    /// There is no bounds check: x and y must run from 0 to size inclusive.
    /// </summary>
    public static float GetHeightMap(int x, int y)//returns the height of vertex [x,y]
    {
		return heightmap[x, y];
    }
    public static float GetHeight(float hitx, float hity)//determine height of exact location with linear interpolation over tile
    {
        // Coordinates are in vertex units. Make shifts each sector by -0.5, so vertex [x,y] sits
        // at world (x-0.5, y-0.5), and a world point needs 0.5 added before the call.
        int x=(int)hitx;
        int y=(int)hity;
        if (x>=0 && x<size && y>=0 && y<size)
        {
            Vector3 A=new Vector3(x,y,heightmap[x,y]);
            Vector3 C=new Vector3(x+1,y,heightmap[x+1,y]);
            Vector3 B=new Vector3(x,y+1,heightmap[x,y+1]);
            // Each tile is split along the diagonal from [x+1,y] to [x,y+1], as in Make's
            // triangles. When the fractional parts add up to more than 1, the point lies in the
            // upper triangle, whose third corner is [x+1,y+1] instead of [x,y].
            if (hitx-(int)hitx+(hity-(int)hity)>1) {A=new Vector3(x+1,y+1,heightmap[x+1,y+1]);}
            // These are barycentric weights l1, l2 and l3 for A, C and B. For (2.25, 3.5) the
            // fractions add to 0.75, so A=[2,3], det=1, l1=0.25, l2=0.25 and l3=0.5, giving
            // 0.25*h[2,3]+0.25*h[3,3]+0.5*h[2,4].
            float det=(C.y-B.y)*(A.x-B.x)+(B.x-C.x)*(A.y-B.y);
            float l1 = ((C.y - B.y) * (hitx - B.x) + (B.x - C.x) * (hity - B.y)) / det;
            float l2 = ((B.y - A.y) * (hitx - B.x) + (A.x - B.x) * (hity - B.y)) / det;
            float l3 = 1.0f - l1 - l2;
            return l1*A.z+l2*C.z+l3*B.z;
        }
        // Outside the map the result is NaN, which compares false with everything, so callers test
        // it with float.IsNaN.
        return float.NaN;
    }
    public static void SetTileOnly(int x, int y, int tiletype)//only change the tile at [x,y]
    {
        SetTile(x,y,tiletype,GetTileHVR(x,y));
    }
    public static void SetTile(int x, int y, int tiletype, int hvr)//changes the tiletype of [x,y] on the terrain and updates uv array for mesh
    {
        if (x<0 || x>=size || y<0 || y>=size || tilesintexside==0) {return;}
        tilemap[x,y]=(short)((tiletype<<4)+(hvr&15));
        // This is the row-major index inside the sector: tile [10,3] is in sector [1,0] as tile
        // 3*8+2=26, using vertices 104 to 107.
        int tile=y%sectorsize*sectorsize + x%sectorsize;
        float tilesprtex=1.0f/tilesintexside;
        // Every UV corner is pulled inward by 1/64 of a cell, one pixel for the 64-pixel cells
        // GridInvert works with, keeping sampling off the cell border.
        float edge=tilesprtex/64.0f;
        // Cells count row by row from the top of the texture, so V runs down from 1. With 16 cells
        // per side, image 18 is column 2, row 1, giving xoff 0.125 and yoff 0.0625.
        float xoff=tilesprtex*(tiletype%tilesintexside);
        float yoff=tilesprtex*(tiletype/tilesintexside);
        // Corners 0 to 3 are the cell's top-left, top-right, bottom-right and bottom-left. They go
        // to the tile's vertices 0 to 3, which run counter-clockwise from its [x,y] corner, and
        // slot 4 is only swap space.
        Vector2[] uvtiles=new Vector2[5];
        uvtiles [0]=new Vector2(xoff+edge,1-(yoff+edge));
        uvtiles [1]=new Vector2(xoff+tilesprtex-edge,1-(yoff+edge));
        uvtiles [2]=new Vector2(xoff+tilesprtex-edge,1-(yoff+tilesprtex-edge));
        uvtiles [3]=new Vector2(xoff+edge,1-(yoff+tilesprtex-edge));
        // Bit 3 mirrors the cell left to right by swapping corner 0 with 1 and 2 with 3.
        if ((hvr>>3&1)>0)
        {
            uvtiles[4]=uvtiles[0];
            uvtiles[0]=uvtiles[1];
            uvtiles[1]=uvtiles[4];
            uvtiles[4]=uvtiles[2];
            uvtiles[2]=uvtiles[3];
            uvtiles[3]=uvtiles[4];
        }
        // Bit 2 flips it top to bottom by swapping corner 0 with 3 and 1 with 2.
        if ((hvr>>2&1)>0)
        {
            uvtiles[4]=uvtiles[0];
            uvtiles[0]=uvtiles[3];
            uvtiles[3]=uvtiles[4];
            uvtiles[4]=uvtiles[1];
            uvtiles[1]=uvtiles[2];
            uvtiles[2]=uvtiles[4];
        }
        // Bits 0 and 1 give 0 to 3 quarter turns, each moving every corner one vertex onward.
        // Mirror, flip and turn apply in this order, which matters when they are combined.
        for (int i=0;i<(hvr&3);i++)
        {
            uvtiles[4]=uvtiles[3];
            uvtiles[3]=uvtiles[2];
            uvtiles[2]=uvtiles[1];
            uvtiles[1]=uvtiles[0];
            uvtiles[0]=uvtiles[4];
        }
        int xs=x/sectorsize;
        int ys=y/sectorsize;
        uv[xs,ys][tile*4+0]=uvtiles[0];
        uv[xs,ys][tile*4+1]=uvtiles[1];
        uv[xs,ys][tile*4+2]=uvtiles[2];
        uv[xs,ys][tile*4+3]=uvtiles[3];
        updateuv[xs,ys]=true;
    }
    public static void SetHeight(int x, int y, float height)//changes the height of [x,y] on the terrain and updates h array for mesh
    {
		// Heights are on vertices, so x and y may equal size; the last row and column belong to the
		// last sectors only.
		if (x<0||x>size||y<0||y>size) {return;}
		heightmap[x,y]=height;
		// A vertex on a sector border belongs to the neighbouring sectors' meshes too, so each of
		// them is marked: vertex [8,8] marks sectors [1,1], [0,1], [1,0] and [0,0].
		if (x<size&&y<size) {updateh[x/sectorsize,y/sectorsize]=true;}
		if (x%sectorsize==0&&x>0&&y<size) {updateh[x/sectorsize-1,y/sectorsize]=true;}
		if (y%sectorsize==0&&y>0&&x<size) {updateh[x/sectorsize,y/sectorsize-1]=true;}
		if (x%sectorsize==0&&x>0&&y%sectorsize==0&&y>0) {updateh[x/sectorsize-1,y/sectorsize-1]=true;}
    }
    private static void UpdateSectorHeights(int xsector, int ysector)//calculates the vertice coordinates of the mesh from the heightmap
    {
        int xoff=sectorsize*xsector;
        int yoff=sectorsize*ysector;
        // Vertices are local to the sector, with the grid in X and Y and the height in Z; tiles
        // share no vertices.
        for (int sy=0; sy<sectorsize; sy++)
        {
            for (int sx=0; sx<sectorsize; sx++)
            {
                int i=sy*sectorsize + sx;
                v[xsector,ysector][i*4 + 0]=new Vector3(sx * tilesize, sy * tilesize, heightmap[sx+xoff,sy+yoff]);
                v[xsector,ysector][i*4 + 1]=new Vector3((sx+1) * tilesize, sy * tilesize, heightmap[sx+xoff+1,sy+yoff]);
                v[xsector,ysector][i*4 + 2]=new Vector3((sx+1) * tilesize, (sy+1) * tilesize, heightmap[sx+xoff+1,sy+yoff+1]);
                v[xsector,ysector][i*4 + 3]=new Vector3(sx * tilesize, (sy+1) * tilesize, heightmap[sx+xoff,sy+yoff+1]);
            }
        }
    }
    public static void Make(int mapsize)//creates a new flat map with tiletype image 0
    {
        // The sectors of an earlier map are removed with their meshes.
        for (int ys=0;ys<sectors;ys++)
        {
            for (int xs=0;xs<sectors;xs++)
            {
                Destroy(sector[xs,ys]);
                Destroy(mesh[xs,ys]);
            }
        }
        // The loop above used the old sector count. mapsize should be a multiple of sectorsize:
        // for 20, sectors is 2, and tiles 16 to 19 would lie in a third sector that the arrays
        // lack.
        size=mapsize;
        sectors=size/sectorsize;
        heightmap=new float[size+1,size+1];
        tilemap=new short[size,size];
        sector=new GameObject[sectors,sectors];
        mesh=new Mesh[sectors,sectors];
        updateuv = new bool[sectors,sectors];
        updateh = new bool[sectors,sectors];
        v = new Vector3[sectors,sectors][];
        uv = new Vector2[sectors,sectors][];
        t = new int[sectors,sectors][];
        for (int ys=0;ys<sectors;ys++)
        {
            for (int xs=0;xs<sectors;xs++)
            {
                v[xs,ys]=new Vector3[sectorsize*sectorsize*4];
                uv[xs,ys]=new Vector2[sectorsize*sectorsize*4];
                t[xs,ys]=new int[sectorsize*sectorsize*6];
                for (int sy=0; sy<sectorsize; sy++)
                {
                    for (int sx=0; sx<sectorsize; sx++)
                    {
                        int i=sy*sectorsize + sx;
                        // Each tile gets the triangles 0-1-3 and 1-2-3, split along the diagonal
                        // GetHeight follows.
                        t[xs,ys][i*6 + 0] = i*4 + 0;
                        t[xs,ys][i*6 + 1] = i*4 + 1;
                        t[xs,ys][i*6 + 2] = i*4 + 3;
                        t[xs,ys][i*6 + 3] = i*4 + 1;
                        t[xs,ys][i*6 + 4] = i*4 + 2;
                        t[xs,ys][i*6 + 5] = i*4 + 3;
                    }
                }
                // heightmap is still all zero here, so every sector starts flat.
                UpdateSectorHeights(xs,ys);
            }
        }
        for (int y=0;y<size;y++)
        {
            for (int x=0;x<size;x++)
            {
                // This writes UVs for image 0 only if SetMaterial has run; otherwise the UV arrays
                // stay zero.
                SetTile(x,y,0,0);
            }
        }
        for (int ys=0;ys<sectors;ys++)
        {
            for (int xs=0;xs<sectors;xs++)
            {
                // This is always true, since the arrays were just recreated, so every sector gets
                // a new GameObject.
                if (mesh[xs,ys]==null)
                {
                    mesh[xs,ys] = new Mesh();
                    mesh[xs,ys].name="MapMesh ["+xs+","+ys+"]";
                    sector[xs,ys]=new GameObject("MapSector ["+xs+","+ys+"]");
                    sector[xs,ys].AddComponent<MeshRenderer>();
                    sector[xs,ys].AddComponent<MeshFilter>().mesh = mesh[xs,ys];
                    sector[xs,ys].GetComponent<Renderer>().castShadows=false;
                    // The sector is shifted by half a tile so that tile [x,y] is centred on world
                    // (x, y).
                    sector[xs,ys].transform.position=new Vector3(xs*tilesize*sectorsize-0.5f,ys*tilesize*sectorsize-0.5f,0);
                    sector[xs,ys].AddComponent<MeshCollider>();
                }
                mesh[xs,ys].vertices = v[xs,ys];
                mesh[xs,ys].uv = uv[xs,ys];
                mesh[xs,ys].triangles = t[xs,ys];
                mesh[xs,ys].RecalculateNormals();
                // The collider took the mesh while it was empty; set again, it takes the vertices.
                sector[xs,ys].GetComponent<MeshCollider>().sharedMesh=null;
                sector[xs,ys].GetComponent<MeshCollider>().sharedMesh=mesh[xs,ys];
                sector[xs,ys].GetComponent<MeshCollider>().sharedMesh.RecalculateBounds();
                // The UV flags set by SetTile stay set, so the first OnPreRender copies the UVs
                // once more.
                updateh[xs,ys]=false;
                
            }
        }
    }
    /// <summary>
    /// The layout is BinaryWriter's length-prefixed header string, width and height as Int32,
    /// size*size tile shorts row by row, then (size+1)² height bytes.
    /// </summary>
    public static byte[] AsByteArray()
    {
		byte[] data;
        using (MemoryStream fs = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                writer.Write("Mission Info");
                writer.Write(size);
                writer.Write(size);
                for (int y = 0; y < size; y++)
                {
                    for (int x = 0; x < size; x++)
                    {
                        writer.Write(tilemap[x,y]);
                    }
                }
                for (int y = 0; y < size+1; y++)
                {
                    for (int x = 0; x < size+1; x++)
                    {
                        // Heights are stored as (h+4)*32, truncated: 0 gives 128 and 1.5 gives
                        // 176, in steps of 1/32, so only -4 to just under 4 fits a byte.
                        writer.Write((byte)((heightmap[x,y]+4)*32));
                    }
                }
            }
            data=fs.ToArray();
        }
        return data;
    }
    /// <summary>
    /// Loads into a map that Make already built at the same size. The header string is ignored, and
    /// a size mismatch throws before anything changes.
    /// </summary>
    public static void FromByteArray(byte[] data)
    {
        using (MemoryStream fs = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(fs))
            {
                reader.ReadString();
                int width=reader.ReadInt32();
                int height=reader.ReadInt32();
                if (width!=height || tilemap==null || heightmap==null || width!=tilemap.GetLength(0) || width!=tilemap.GetLength(1) || width+1!=heightmap.GetLength(0) || width+1!=heightmap.GetLength(1))
                {
                    throw new InvalidDataException("Map size in data does not match the current map");
                }
                size=height;
                for (int y = 0; y < size; y++)
                {
                    for (int x = 0; x < size; x++)
                    {
                        // This local t holds a stored tile value and hides the triangle field.
                        // Because it goes through SetTile, tiles are only stored after SetMaterial
                        // has run.
                        short t=reader.ReadInt16();
                        SetTile(x,y,t>>4,t&15);
                    }
                }
                for (int y = 0; y < size+1; y++)
                {
                    for (int x = 0; x < size+1; x++)
                    {
                        // This inverts the save formula: byte 176 gives 176/32-4 = 1.5, and
                        // SetHeight marks the sectors for OnPreRender.
                        SetHeight(x,y,(float)reader.ReadByte()/32-4);
                    }
                }
            }
        }
    }
    void OnPreRender()//only need to update once per frame
    {
        // Unity calls OnPreRender only on components of a camera, so this component must sit on
        // the rendering camera; the check waits for Make.
        if (mesh!=null)
        {
			hupdated=0;
			uvupdated=0;
            sectorsvisible=0;
            for (int ys=0; ys<sectors; ys++)
            {
                for (int xs=0; xs<sectors; xs++)
                {
                    // Hidden sectors keep their dirty flags until they are next visible.
                    if (!sector[xs,ys].GetComponent<Renderer>().isVisible) {continue;}
                    sectorsvisible++;
                    if (updateuv[xs,ys])//update texture mapping
                    {
                        mesh[xs,ys].uv=uv[xs,ys];
                        updateuv[xs,ys]=false;
                        uvupdated++;
                    }
                    if (updateh[xs,ys])//update mesh height
                    {
                        UpdateSectorHeights(xs,ys);
                        mesh[xs,ys].vertices=v[xs,ys];
                        mesh[xs,ys].RecalculateNormals();
                        // Tiles share no vertices, so up to four normals sit at one corner
                        // position; the loop below averages the copies within this sector.
                        Vector3[] oldnormals=mesh[xs,ys].normals;
                        Vector3[] newnormals = new Vector3[mesh[xs,ys].normals.Length];
                        Vector3[] vertices=mesh[xs,ys].vertices;
                        // Slot 0 is never written and stays 0, which the final loop ignores; a
                        // corner has at most three other copies, so n stays at most 4.
                        int[] indexsame=new int[10];
                        for (int i=0;i<newnormals.Length;i++)
                        {
                            // newnormals starts all zero, so vertices that already got an average
                            // as a copy are skipped.
                            if (newnormals[i]==Vector3.zero)
                            {
                                Vector3 normalavg=oldnormals[i];
                                int n=1;
                                // This scans all 256 vertices, up to 65,536 comparisons per dirty
                                // sector; copies across a sector border are in other meshes and
                                // keep their own normals.
                                for (int j=0;j<newnormals.Length;j++)
                                {
                                    if (vertices[j]==vertices[i] && j!=i)
                                    {
                                        normalavg +=oldnormals[j];
                                        indexsame[n]=j;
                                        n++;
                                    }
                                }
                                normalavg/=n;
                                newnormals[i]=normalavg;
                                for (int j=0;j<n;j++)
                                {
                                    // Later copies get the same average now; earlier ones were
                                    // handled already.
                                    if (indexsame[j]>i) {newnormals[indexsame[j]]=normalavg;}
                                }
                            }
                        }
                        mesh[xs,ys].normals=newnormals;
                        sector[xs,ys].GetComponent<MeshCollider>().sharedMesh=null;
                        sector[xs,ys].GetComponent<MeshCollider>().sharedMesh = mesh[xs,ys];
                        sector[xs,ys].GetComponent<MeshCollider>().sharedMesh.RecalculateBounds();
                        updateh[xs,ys]=false;
                        hupdated++;
                    }
                }
            }
        }
    }
}

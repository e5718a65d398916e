/*
 * Runs a breadth-first grid search over a shared cell map to plan unit movement. Make builds the
 * grids and SetSector, Test, Fill and TestFill claim cells for units. Find expands the eight
 * neighbours of each cell through Sector, using px and py as the queue and writing each queued
 * cell's parent queue index into map. It then traces those parents into the unit's path arrays and
 * returns every searched cell to free, so map holds only occupancy between calls.
 */
using UnityEngine;

public class Navigation : MonoBehaviour
{
	/// <summary>
	/// Marks a blocked cell; any value other than this or freesector is an occupying unit id, or a
	/// parent queue index while Find runs.
	/// </summary>
	public const int closedsector = 100000;
	public const int freesector = -1;
	public static int pathl;
	/// <summary>
	/// Read index of the search queue; Sector stores it as the parent of each cell it queues.
	/// </summary>
	public static int start;
	/// <summary>
	/// Write index and count of the search queue.
	/// </summary>
	public static int cap;
	public static int w;
	public static int sx;
	public static int sy;
	public static bool finded;
	public static bool nowisnear;
	/// <summary>
	/// Cell state indexed [x,y]: freesector, closedsector, an occupying unit id, or a parent queue
	/// index during a search.
	/// </summary>
	public static int[,] map;
	/// <summary>
	/// Water cells hold freesector here and all others hold closedsector.
	/// </summary>
	public static int[,] watermap;
	/// <summary>
	/// Search queue of cell coordinates shared by Find and Sector, sized for 40000 entries.
	/// </summary>
	public static int[] px = new int[40000];
	public static int[] py = new int[40000];
	/// <summary>
	/// When false, Sector rejects water cells for the current search.
	/// </summary>
	static bool watertest=true;
	
	/// <summary>
	/// Border cells are closed in both grids so the eight-neighbour expansion never reads past the
	/// array edges; interior cells start free on map and non-water on watermap until loading marks
	/// water.
	/// </summary>
	public static void Make(int size)
	{
		map = new int[size, size];
		watermap = new int[size, size];
		for (int y = 0; y < size; y++) 
		{
			for (int x = 0; x < size; x++) 
			{
				if (x==0 || y==0 || x==size-1 || y==size-1)
				{
					map[x,y]=closedsector;
					watermap[x,y]=closedsector;
				}
				else 
				{
					map[x,y]=freesector;
					watermap[x,y]=closedsector;
				}
			}
		}
	}
	
	public static bool SetSector(int x, int y, int id)
	{
	 	if (map[x,y]==freesector) {
			map[x,y]=id;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True only when every cell of the size-by-size square whose corner is (sx,sy) is free.
	/// </summary>
	public static bool Test(int sx, int sy, int size)
	{
		for (int y = sy; y < sy+size; y++) 
			for (int x = sx; x < sx+size; x++) 
				if (map[x,y]!=freesector)
					return false;

		return true;
	}
	
	public static void Fill(int sx, int sy, int size, int id)
	{
		for (int y = sy; y < sy+size; y++) 
			for (int x = sx; x < sx+size; x++) 
				map[x,y]=id;
	}

	public static bool TestFill(int sx, int sy, int size,int id)
	{
		if (Test (sx, sy, size)) 
		{
			Fill (sx, sy, size, id);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The search needs map cleared of stale parent indices, which the cleanup at the end of each
	/// call provides.
	/// </summary>
	public static void Find(int id, int startx, int starty, int endx, int endy, int limit)
	{
		 try 
		{
			if (Unit.hp[id]<=0) return;
			if (Unit.typemoveon[Unit.type[id]]>7) return;
			
			watertest=true;
			if (Unit.typemoveon[Unit.type[id]]==0) 
				watertest=false;
			
			Unit.pathlen[id]=0;
			if (startx==endx && starty==endy) return;
			
			finded=false;
			
			// Frees the start cell so Sector queues it as index 0, giving its neighbours parent 0.
			map[startx,starty]=freesector;
			int nx=0;
			int ny=0;
			start=0;
			cap=0;
			Sector(startx,starty);
			// cap of 0 means the start cell itself was rejected, for example water for a unit
			// barred from it, so the unit keeps its cell with an empty path.
			if (cap==0) {map[startx,starty]=id; return;}
		
			// Stops when the queue is exhausted or limit cells have been queued, which bounds the
			// work done per call.
			while(cap!=start && cap<limit)
			{
				nx = px[start];
				ny = py[start];
				if (nx==endx && ny==endy) 
				{
					finded=true;
					break;
				}
								
				Sector(nx+1,ny);
				Sector(nx-1,ny);
				Sector(nx,ny+1);
				Sector(nx,ny-1);
				Sector(nx-1,ny-1);
				Sector(nx-1,ny+1);
				Sector(nx+1,ny-1);
				Sector(nx+1,ny+1);
				start++;
			}
			
			// If the target was not reached, the queued cell nearest to it by Manhattan distance
			// becomes the destination instead.
			if (!finded)
			{
				int datlen = 10000;
				for (int i=0;i<cap;i++)
				{
					int len = Mathf.Abs(px[i]-endx)+Mathf.Abs(py[i]-endy);
					if (len<datlen) 
					{
						datlen=len;
						nx = px[i];
						ny = py[i];
					}
				}
			}
			
			// Follows parent indices back from the destination, so pathx[id,0] is the destination
			// and the last entry is a cell whose parent is index 0: a neighbour of the start or
			// the start itself.
			int l=0;
			while(true)
			{
				if (l==256) l=0;
				Unit.pathx[id,l]=(short)nx;
				Unit.pathy[id,l]=(short)ny;
				l++;
				int n=map[nx,ny];
				if (n==0) break;
				nx=px[n];
				ny=py[n];
			}
			// Index 0 is the start cell, set back to id afterwards; the others return to free.
			for (int i=1;i<cap;i++)
			{
				map[px[i],py[i]]=freesector;
			}
			map[startx,starty]=id;
			Unit.pathlen[id]=l;
		} catch (System.Exception e) {
			Debug.LogWarning("Typemoveon"+Unit.typemoveon[Unit.type[id]]+" id="+id+" x="+startx+" y="+starty);
						
			Cam.campos=new Vector3(startx,starty,5);
		}
	}

	/// <summary>
	/// Setting map to the read index records the parent and also stops the cell being queued a
	/// second time.
	/// </summary>
	public static void Sector(int x,int y)
	{
		if (map[x,y]==freesector) {
			if (watertest || watermap[x,y]==closedsector) {
				map[x,y]=start;
				px[cap]=x;
				py[cap]=y;
				cap++;
			}
		}
	}
}

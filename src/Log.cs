/*
 * Debug overlay and keyboard shortcuts. Each Update first restores the map tiles it marked
 * earlier. If showmarking is on, it then marks every tile on each living unit's path with tile
 * value 255. Update also measures FPS over quarter-second windows, handles keys for the console,
 * statistics, id map, pause, speed and grid, and tracks touches of finger ids 0 and 1. OnGUI draws
 * an FPS and touch readout, navigation ids over map cells, and a console with camera and map
 * values plus lines collected by Add, each behind a static flag.
 */
using UnityEngine;
public class Log : MonoBehaviour
{


#region Properties
	private static string debug;
	/// <summary>
	/// Number of lines held in debug; Add keeps it at 16 or fewer.
	/// </summary>
	private static int count=0;
	private int frame=0;
	private float fpstime=0;
	public static float fps=0;

#endregion

#region Variables
	public static bool showmarking=false;
	public static bool showfps=false;
	public static bool showidmap=false;
	public static bool showconsole=false;
	
	
	private bool grid=false;
	
	private int fingers=0;
	
	private Vector2 f1pos=Vector2.zero;
	private Vector2 f2pos=Vector2.zero;
	
	private bool f1active=false;
	private bool f2active=false;
	
	public static float fingersdist=0;
	
#endregion

#region Marking


	/// <summary>
	/// Undo list for path marking: the coordinates and original tile value of each marked cell,
	/// with sectorlen entries in use out of 5000.
	/// </summary>
	public static int sectorlen=0;
	public static int[] sectorx=new int[5000];
	public static int[] sectory=new int[5000];
	public static int[] sectort=new int[5000];
	public static void MarkSector(int x, int y)
	{
		// Marking stops without notice when showmarking is off or the list is full.
		if(!showmarking || sectorlen>=sectorx.Length)return;

		sectorx[sectorlen]=x;
		sectory[sectorlen]=y;
		int t=Map.GetTile(x,y);
		// A tile already at 255, such as one shared by two paths, is not committed to the list, so
		// UnmarkAll puts back the original value stored the first time.
		if(t==255)return;
		sectort[sectorlen]=t;
		Map.SetTile(x,y,255,0);

		sectorlen++;
	}
	public static void UnmarkAll()
	{
		for(int i=0;i<sectorlen;i++)
		{
			Map.SetTile(sectorx[i],sectory[i],sectort[i],0);
		}
		sectorlen=0;
	}

#endregion


#region Update
	void Update()
	{
		int i=0;

		// Unmarking runs first even with showmarking off, so switching marking off restores the
		// map on the next frame, and each frame's marks show current paths only.
		UnmarkAll();
		for(i=0;i<Unit.length;i++)
		{
			if(Unit.hp[i]>0 && Unit.pathlen[i]>0)
			{
				for(int j=0;j<Unit.pathlen[i];j++)
				{
					MarkSector(Unit.pathx[i,j],Unit.pathy[i,j]);
				}
			}
		}


	
		frame++;
		if(Time.realtimeSinceStartup-fpstime>0.25f)
		{
			// frame counts frames since the last sample, so fps is frames per elapsed second: 15
			// frames over 0.26 s gives about 57.7.
			fps=1/((Time.realtimeSinceStartup-fpstime) / frame);
			fpstime=Time.realtimeSinceStartup;
			frame=0;

		}
		if(Input.GetKeyDown(KeyCode.D))
		{
			showconsole=!showconsole;
		}

		if(Input.GetKeyDown(KeyCode.S))
		{
			// When Menu.mode equals 60, the same key returns to Gameplay and hides the help page
			// instead of opening statistics.
			if(Menu.mode!=60)	Statistics.Show();
			else {Menu.mode=Menu.Mode.Gameplay;Help.show=false;}

		}
		if(Input.GetKeyDown(KeyCode.M))
		{
 			showidmap=!showidmap;
		}

		if(Input.GetKeyDown(KeyCode.E))
		{
			// E pauses the game and sets the menu mode to 10; F below runs at 60 times speed.
			Time.timeScale=0f;
			Menu.mode=10;
		}
		if(Input.GetKeyDown(KeyCode.F))
		{
			Time.timeScale=60f;

		}


		if(Input.GetKeyDown(KeyCode.G))
		{
			Map.GridInvert(0);

			grid=!grid;
		}

		
		if(Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			// From 0 the first step is 1/256; below 1 the scale doubles, and from 1 up it adds 1,
			// giving 0, 1/256, 1/128 … 1/2, 1, 2, 3.
			if(Time.timeScale==0)Time.timeScale=1f/256;
			else
			{
				if(Time.timeScale<1)	Time.timeScale*=2;
				else			Time.timeScale+=1;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			// Mirrors the plus key: above 1 it subtracts 1, at or below 1 it halves, and at 1/256
			// or less it drops to 0, as in 2, 1, 0.5 … 1/256, 0.
			if(Time.timeScale<=1f/256)Time.timeScale=0;
			else
			{
				if(Time.timeScale<=1)	Time.timeScale/=2;
				else			Time.timeScale-=1;
			}
		}
		

		for(i=0;i<Input.touchCount;i++)
		{
			if(Input.GetTouch(i).phase==TouchPhase.Began)
			{
				// fingers counts touches begun minus touches ended or canceled; only finger ids 0
				// and 1 get stored positions.
				fingers++;
				
				if(Input.GetTouch(i).fingerId==0)
				{
					f1pos=Input.GetTouch(i).position;
					f1active=true;
				}
				if(Input.GetTouch(i).fingerId==1)
				{
					f2pos=Input.GetTouch(i).position;
					f2active=true;
				}
			}
			if(Input.GetTouch(i).phase==TouchPhase.Moved)
			{
				if(Input.GetTouch(i).fingerId==0)
				{
					f1pos=Input.GetTouch(i).position;
				}
				if(Input.GetTouch(i).fingerId==1)
				{
					f2pos=Input.GetTouch(i).position;
				}
			}
			if(Input.GetTouch(i).phase==TouchPhase.Ended)
			{
				fingers--;
				if(Input.GetTouch(i).fingerId==0)
				{
					f1active=false;
				}
				if(Input.GetTouch(i).fingerId==1)
				{
					f2active=false;
				}
				
			}
			if(Input.GetTouch(i).phase==TouchPhase.Canceled)
			{
				fingers--;
				if(Input.GetTouch(i).fingerId==0)
				{
					f1active=false;
				}
				if(Input.GetTouch(i).fingerId==1)
				{
					f2active=false;
				}
			}


			
		}
		// Uses the last stored positions even when a finger is up; OnGUI shows the distance only
		// while both fingers are active.
		fingersdist=Vector2.Distance(f1pos,f2pos);
		
	}
#endregion

#region Various

	public static void Add(string str)
	{
		if(!showconsole)return;
		// Lines end in CRLF; past 16 lines, the oldest is dropped by cutting through the first
		// '\n'.
		debug+=str+"\r\n";
		count++;
		if(count>16)
		{
			
			count--;
			debug=debug.Substring(debug.IndexOf("\n")+1);
		}
	}

	
	void DrawLine(Vector2 start,Vector2 end, int width)
	{
		Vector2 d=end-start;
		// Atan only covers -90 to 90 degrees, so 180 is added for segments pointing left: d=(-3,4)
		// gives -53.13 + 180 = 126.87.
		float a=Mathf.Rad2Deg*Mathf.Atan(d.y/d.x);
		if (d.x<0)a+=180;
		
		// Half the width, used to offset the box so it straddles the line through start.
		int wd=(int)Mathf.Ceil(width/2);
		// Rotates the GUI matrix about start, draws the box along the x axis with the segment's
		// length, then undoes the rotation so later GUI drawing is unaffected.
		GUIUtility.RotateAroundPivot(a,start);
		GUI.Box(new Rect(start.x,start.y-wd,d.magnitude,width),string.Empty);
		GUIUtility.RotateAroundPivot(-a,start);
	}
#endregion

#region OnGUI

	void OnGUI()
	{
		if(showfps)
		{
			float dpi=Screen.dpi;
			// When Screen.dpi reports 0, 60 is used, so ns_width and ns_height, the screen size in
			// inches, stay finite.
			if(dpi==0)dpi=60;
			float ns_width=Screen.width/dpi;
			float ns_height=Screen.height/dpi;
			
			string right="";
			if(GUIUtility.hotControl!=0)right="touch or mouse over gui";
			
			var debugtext="fingerdist=";
			if(f1active && f2active)debugtext+=fingersdist;
				else debugtext+="inactive";

			debugtext+="\r\nf1pos=";
			if(f1active)debugtext+=f1pos;
				else debugtext+="inactive";
			debugtext+="\r\nf2pos=";
			if(f2active)debugtext+=f2pos;
				else debugtext+="inactive";
			debugtext=debugtext+"\r\nfingers="+fingers;

			GUI.skin.label.fontSize=20;
			// i cycles through 0 to Unit.length as frameCount advances.
			GUILayout.Label("DPI="+dpi+" NSW="+ns_width+" NSH="+ns_height+" SYS_MEM="+System.GC.GetTotalMemory(false)+" i="+Time.frameCount%(Unit.length+1)+" gametime="+Time.time+"\r\nVersion: "+System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()+" FPS="+fps+"\r\n"+right+ "\r\n"+ debugtext + "\r\nSel.fingers="+Sel.fingers);
		}
		if(showidmap)
		{
			GUI.depth=10;
			// The screen rectangle is padded by 50 pixels on each side, so labels for cells just
			// off screen still appear.
			Rect screen=new Rect(-50,-50,Screen.width+100,Screen.height+100);
			for(int y=0;y<Map.size;y++)
			{
				for(int x=0;x<Map.size;x++)
				{
					if(Navigation.map[x,y]!=Navigation.freesector || Navigation.watermap[x,y]!=Navigation.freesector)
					{
						// Map x and y are world x and y, and the cell height is world z.
						Vector3 scr_pos=camera.WorldToScreenPoint(new Vector3(x,y,Map.GetHeight(x,y)));
						if(screen.Contains(scr_pos))
						{
							if(Navigation.map[x,y]!=Navigation.freesector)
							{
								int num=Navigation.map[x,y];
								int size=14;
								// The font shrinks as the number grows: 1000 gets 12 and 1234567
								// gets 6.
								if(num>999)size=12;
								if(num>9999)size=10;
								if(num>99999)size=8;
								if(num>999999)size=6;
								string str="<size="+size+">"+num.ToString()+"</size>";
								GUI.color=Color.white;
								GUI.skin.box.alignment=TextAnchor.UpperCenter;
								// GUI y runs downward, so screen y is flipped; the 30-pixel box is
								// centered on the cell.
								GUI.Box(new Rect(scr_pos.x-15,Screen.height-scr_pos.y-15,30,30),str);
							}
							if(Navigation.watermap[x,y]!=Navigation.freesector)
							{
								int num=Navigation.watermap[x,y];
								int size=14;
								if(num>999)size=12;
								if(num>9999)size=10;
								if(num>99999)size=8;
								if(num>999999)size=6;
								string str="<size="+size+">"+num.ToString()+"</size>";
								// Water ids use the same box but sit at the bottom in blue, while
								// land ids sit at the top in white, so one cell can show both.
								GUI.skin.box.alignment=TextAnchor.LowerCenter;
								GUI.color=Color.blue;
								GUI.Box(new Rect(scr_pos.x-15,Screen.height-scr_pos.y-15,30,30),str);
							}
						}
					}
				}
			}
		}

		if(showconsole)
		{
		// The console starts below a 72-pixel top margin and leaves 68 pixels free at the bottom.
		GUILayout.BeginArea(new Rect(0,72,300,Screen.height-140));
		
		GUILayout.TextArea("Platform: "+"ANDROID"+" FPS:"+fps+" ts="+Time.timeScale+"\r\nCamera pos x="+Cam.campos.x+" y="+Cam.campos.y+" z="+Cam.campos.z+"\r\ndist="+Cam.camdist+" angy="+Cam.camrot.y+"\r\n"+"uvupdated="+Map.uvupdated+" hupdated="+Map.hupdated+" sectvis="+Map.sectorsvisible+"\r\nDebug information:\r\n"+debug);
		GUILayout.EndArea();
		}

	}
#endregion
}

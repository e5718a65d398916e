/*
 * Decodes a PNG map image into terrain tiles, corner heights, navigation blocking, water, units
 * and match settings. Load first resets every tile and height, then classifies each pixel with
 * grtype to set tiles, heights and water cells, and places the water quad over the water bounding
 * box. Later passes close steep cells to navigation with cliff tiles, jitter and smooth heights,
 * spawn units from pixel nibbles, and read settings from the top pixel row. The Navigation grids
 * must already be made, since water and cliff cells are written into them.
 */
using UnityEngine;

public class PngMap : MonoBehaviour
{
	/// <summary>
	/// Water bounds and usewater are recomputed on each Load and consumed only to place this quad.
	/// </summary>
	static GameObject waterquad;
	static int waterxmin;
	static int waterxmax;
	static int waterymin;
	static int waterymax;
	static bool usewater;
	
	public static void SaveAs(Texture2D texture, string name)
	{
		Data.Write(texture.EncodeToPNG(), name);
	}
	
	/// <summary>
	/// Inserts a counter before each dot in name and raises it until no file with that name exists,
	/// returning the full path of the written file.
	/// </summary>
	public static string SaveInFreeSlot(Texture2D texture, string name)
	{
		int i=0;
		string s = name.Replace(".",i+".");
			
		while(Data.FileExist(s)) 
		{
			s = name.Replace(".",i+".");
			i++;
		}
		
		Data.Write(texture.EncodeToPNG(), s);
		return Data.GetDataPath(s);
	}
	
	/// <summary>
	/// Packs RGBA into one int with red in the top byte and alpha in the bottom byte.
	/// </summary>
	public static int ColorToInt(Color32 color)
	{
	   return (color.r << 24) + (color.g << 16) + (color.b << 8) + color.a;
	}
	
	/// <summary>
	/// Reads a setting from the top pixel row at column pos: red's low nibble forms the high four
	/// bits and blue's low nibble the low four, giving 0 to 255.
	/// </summary>
	public static int GetData(Texture2D texture, int pos)
	{
		Color32 c = texture.GetPixel(pos,texture.height-1);
		return ((c.r&15)<<4)+(c.b&15);
	}
	
	/// <summary>
	/// Packs red bits 4 to 6 into result bits 5 to 7, green bits 4 to 6 into bits 2 to 4 and blue
	/// bits 5 to 6 into bits 0 to 1; y is flipped because texture rows count from the bottom.
	/// </summary>
	public static int grtype(int x,int y)
	{
		Color32 cl = Game.maptexture.GetPixel(x,Map.size-1-y);
		return ((cl.r>>4&7)<<5)+((cl.g>>4&7)<<2)+(cl.b>>5&3);
	}
	
	public static void Load(Texture2D texture, bool loadsettings)
	{
		try {
			int sizex = texture.width;
			int sizey = texture.height;
			
			usewater=false;
			
			waterxmin=1000;
			waterxmax=-1000;
			waterymin=1000;
			waterymax=-1000;
			
			for (int y = 0; y < sizey; y++) 
			{
				for (int x = 0; x < sizex; x++) 
				{
					Map.SetTile(x,y, 0,Random.Range(0,4));
				}
			}
			
			// Heights live on cell corners, so the grid is one larger than the tile grid in each
			// direction.
			for (int y = 0; y < sizey+1; y++) 
			{
				for (int x = 0; x < sizex+1; x++) 
				{
					Map.SetHeight (x, y, 0);
				}
			}
			
			for (int y = 0; y < sizey; y++) 
			{
				for (int x = 0; x < sizex; x++) 
				{
					int gr=grtype(x,y);

					Color32 c = texture.GetPixel(x,Map.size-1-y);
					// Traced through grtype, the colour (240,240,191) gives 224+28+1=253 and
					// (112,64,31) gives 224+16+0=240; both keep blue's low five bits at 31, so the
					// rewritten pixel still passes this test.
					if ((c.b&31)==31)
						if (gr==0 || gr==253) 
							texture.SetPixel(x,Map.size-1-y, new Color32(240,240,191,0));
						else
						if (gr==240)
							texture.SetPixel(x,Map.size-1-y, new Color32(112,64,31,0));
	
					if (gr==72) 
					{
						Map.SetTile(x,y,32,0);
					}
					if (gr==253) 
					{
						if (grtype(x-1,y)==72)
						{
							Map.SetTile(x,y,34,1);
						}
						if (grtype(x+1,y)==72)
						{
							Map.SetTile(x,y,34,3);
						}
					}
					
					int ad=0;
					// Selects the alternate tile set (+16) on roughly a third of cells, keyed on
					// 2x+y.
					if ((x+y+x)%3==0) ad=16;
					
					if (gr==4) 
					{
						Map.SetTile(x,y,64+ad,Random.Range(0,4));
					}
					
					// Tests are ordered so later matches overwrite earlier ones: corner neighbours
					// first, then edges, then pairs of neighbours.
					if (gr==253) 
					{
						if (grtype(x+1,y+1)==4) Map.SetTile(x,y,68+ad,0);
						if (grtype(x-1,y+1)==4) Map.SetTile(x,y,68+ad,1);
						if (grtype(x-1,y-1)==4) Map.SetTile(x,y,68+ad,2);
						if (grtype(x+1,y-1)==4) Map.SetTile(x,y,68+ad,3);
						
						if (grtype(x,y+1)==4) Map.SetTile(x,y,66+ad,0);
						if (grtype(x-1,y)==4) Map.SetTile(x,y,66+ad,1);
						if (grtype(x+1,y)==4) Map.SetTile(x,y,66+ad,3);
						if (grtype(x,y-1)==4) Map.SetTile(x,y,66+ad,2);
						
						if (grtype(x,y+1)==4 && grtype(x+1,y)==4) Map.SetTile(x,y,65+ad,0);
						if (grtype(x,y+1)==4 && grtype(x-1,y)==4) Map.SetTile(x,y,65+ad,1);
						if (grtype(x,y-1)==4 && grtype(x-1,y)==4) Map.SetTile(x,y,65+ad,2);
						if (grtype(x,y-1)==4 && grtype(x+1,y)==4) Map.SetTile(x,y,65+ad,3);
						
						if (grtype(x-1,y+1)==4 && grtype(x+1,y-1)==4) Map.SetTile(x,y,67+ad,0);
						if (grtype(x-1,y-1)==4 && grtype(x+1,y+1)==4) Map.SetTile(x,y,67+ad,1);
						
						if (grtype(x,y+1)==4 && grtype(x+1,y-1)==4) Map.SetTile(x,y,65+ad,0);
						if (grtype(x,y-1)==4 && grtype(x-1,y+1)==4) Map.SetTile(x,y,65+ad,2);
						if (grtype(x+1,y)==4 && grtype(x-1,y+1)==4) Map.SetTile(x,y,65+ad,0);
						if (grtype(x-1,y)==4 && grtype(x+1,y-1)==4) Map.SetTile(x,y,65+ad,2);
	
					}
					
					// Raises each of the cell's four corners to at least 0.6 without lowering any
					// that are already higher.
					if (gr==240) 
					{
						Map.SetTile(x,y,4,0);
						
						if (Map.GetHeightMap(x,y)<0.6f) Map.SetHeight(x,y,0.6f);
						if (Map.GetHeightMap(x+1,y)<0.6f) Map.SetHeight(x+1,y,0.6f);
						if (Map.GetHeightMap(x,y+1)<0.6f) Map.SetHeight(x,y+1,0.6f);
						if (Map.GetHeightMap(x+1,y+1)<0.6f) Map.SetHeight(x+1,y+1,0.6f);
					}
					if (gr==200) 
					{
						Map.SetTile(x,y,4,0);
						
						Map.SetHeight(x,y,1.2f);
						Map.SetHeight(x+1,y,1.2f);
						Map.SetHeight(x,y+1,1.2f);
						Map.SetHeight(x+1,y+1,1.2f);
					}
					
					if (gr==219) 
					{
						Map.SetHeight(x,y,-0.4f);
						Map.SetHeight(x+1,y,-0.4f);
						Map.SetHeight(x,y+1,-0.4f);
						Map.SetHeight(x+1,y+1,-0.4f);
						
						// Marks the cell as water in watermap only where it is still free on map,
						// so cells already claimed keep their state.
						if (Navigation.map[x,y]==Navigation.freesector) Navigation.watermap[x,y]=Navigation.freesector;
					}
					if (gr==147) 
					{
						Map.SetHeight(x,y,-0.8f);
						Map.SetHeight(x+1,y,-0.8f);
						Map.SetHeight(x,y+1,-0.8f);
						Map.SetHeight(x+1,y+1,-0.8f);
						if (Navigation.map[x,y]==Navigation.freesector) Navigation.watermap[x,y]=Navigation.freesector;
					}
				
					if (gr==219 || gr==147)
					{
						usewater=true;
						if (x<waterxmin) waterxmin=x;
						if (x>waterxmax) waterxmax=x;
						if (y<waterymin) waterymin=y;
						if (y>waterymax) waterymax=y;
						
					}
					
					if (gr==88) 
					{
						Map.SetTile(x,y,4,0);
					}
	
				}
			}
			
			waterquad = GameObject.Find ("Water Quad");
			
			if (waterquad!=null && usewater) 
			{
				// Centres the quad on the water bounding box; for water in x 10 to 29, x is
				// 10+19/2=19 by integer division and coff.x is 21, so the x scale is 2.1.
				waterquad.transform.position = new Vector3(waterxmin+(waterxmax-waterxmin)/2,waterymin+(waterymax-waterymin)/2,-0.18f);
				Vector2 coff=new Vector2(waterxmax-waterxmin+2,waterymax-waterymin+2);
				waterquad.transform.localScale = new Vector3(coff.x/10,1,coff.y/10);
				waterquad.renderer.material.SetTextureScale("_BumpMap",coff/10);
				waterquad.renderer.material.SetTextureScale("_BumpMap2",coff/10);
			}
			
			for (int y = 0; y < sizey; y++) 
			{
				for (int x = 0; x < sizex; x++) 
				{
					float high=-1000, lhigh=1000;
					
					float h1=Map.GetHeightMap(x,y);
					if (h1>high) high=h1;
					if (h1<lhigh) lhigh=h1;
					
					float h2=Map.GetHeightMap(x+1,y);
					if (h2>high) high=h2;
					if (h2<lhigh) lhigh=h2;
					
					float h3=Map.GetHeightMap(x,y+1);
					if (h3>high) high=h3;
					if (h3<lhigh) lhigh=h3;
					
					float h4=Map.GetHeightMap(x+1,y+1);
					if (h4>high) high=h4;
					if (h4<lhigh) lhigh=h4;
					
					// A cell whose corners differ by more than 0.3 and reach above 0.2 becomes a
					// closed cliff unless its ground type is 88.
					if ((high-lhigh)>0.3f && high>0.2f && grtype(x,y)!=88) 
					{
						int i=32;
						Navigation.map[x,y]=Navigation.closedsector;
						// Each later matching pattern overrides i, so for cells matching several
						// patterns the last match wins.
						if (h1==h2 && h3==h4)
						{
							if (h1<h3)
							{
								i=34;
							}
							if (h1>h3) 
							{
								i=32;
							}
						}
						if (h1==h3 && h2==h4)
						{
							if (h1<h2) 
							{
								i=33;
							}
							if (h1>h2) 
							{
								i=35;
							}
						}
						if (h3==h2 && h3==h4)
						{
							if (h1>h4) 
							{
								i=19;
							}
							if (h1<h4) 
							{
								i=49;
							}
						}
						if (h1==h4 && h3==h4)
						{
							if (h2>h3) 
							{
								i=16;
							}
							if (h2<h3) 
							{
								i=50;
							}
						}
						if (h1==h2 && h2==h3)
						{
							if (h1<h4) 
							{
								i=17;
							}
							if (h1>h4) 
							{
								i=51;
							}
						}
						if (h1==h2 && h2==h4)
						{
							if (h2<h3) 
							{
								i=18;
							}
							if (h2>h3) 
							{
								i=48;
							}
						}
						// Adds four tile rows for high cliffs; i=34 becomes 98, which splits into
						// 6 and 2 below.
						if (high>0.8f) 
						{
							i+=64;
						}
						// Splits i into its high nibble and low nibble as the two tile values.
						Map.SetTile(x,y,i>>4,i&15);
					}
				}
			}
			
			for (int y = 0; y < sizey; y++) 
			{
				for (int x = 0; x < sizex; x++) 
				{
					Color32 c = texture.GetPixel(x,sizey-1-y);
					if ((c.b&31)==31)
						Map.SetHeight(x,y,Map.GetHeightMap(x,y)+Random.Range(-0.04f,0.04f));
				}
			}
			
			// Replaces each negative height with the mean of itself and its four neighbours' mean;
			// h=-0.8 with neighbours -0.8,-0.8,0,0 gives (-0.8-0.4)/2=-0.6. Updates happen in
			// place, so already smoothed cells feed later ones.
			for (int y = 1; y < sizey; y++) 
			{
				for (int x = 1; x < sizex; x++) 
				{
					float h=Map.GetHeightMap(x,y);
					
					if (h<0) 
					{
					h+=Map.GetHeightMap(x+1,y)*0.25f;
					h+=Map.GetHeightMap(x-1,y)*0.25f;
					h+=Map.GetHeightMap(x,y+1)*0.25f;
					h+=Map.GetHeightMap(x,y-1)*0.25f;
			        Map.SetHeight(x,y,h/2);
					}
				}
			}
				
			// Starts at y=1 because row 0 maps to the top pixel row, which holds the settings read
			// by GetData.
			for (int y = 1; y < sizey; y++) 
			{
				for (int x = 0; x < sizex; x++) 
				{
					Color32 c = texture.GetPixel(x,sizey-1-y);
					
					int r = c.r&15; //Index
					int b = c.b&15; //Index
					int type = b*16+r;
					// 255 means the pixel holds no unit.
					if (type!=255)
					if (type==Unit.exttype)
					{
						Unit.Add(x,y,0,Unit.exttype,8);
					} else 
					{
						// Builds a four-bit state from blue bit 4 and the top bits of red, green
						// and blue; the low three green bits give the facing in 45-degree steps.
						int state = ((c.b&16)>>1)+((c.r&128)>>5)+((c.g&128)>>6)+((c.b&128)>>7);
						float ang = (c.g&7)*45;
						Unit.Add(x,y,ang,type,state);
					}
				}
			}
			
			if (loadsettings)
			{
				
				// Setting values scale to the map size: a stored 128 on a 64-wide map puts the
				// camera at x 32.125.
				Cam.campos.x = (float)(sizex*GetData(texture,4))/255;
				Cam.campos.y = (float)(sizey*GetData(texture,5))/255;
				
				Game.startmoney=GetData(texture,6)*100;
				Side.credits[Side.playerside]=Game.startmoney;
				
				Game.passtake = GetData(texture,7)*100;
				
				Game.time = GetData(texture,8)*60;
			}
			
			Debug.Log("Map width:"+sizex+" height:"+sizey+" units="+Unit.length);
		} catch(System.Exception e) 
		{
			print ("Png map file decoding error: "+e);
		}
	}
	
	/// <summary>
	/// Logs whether any pixel was rewritten and uploads the texture with Apply.
	/// </summary>
	public static void PrepareTexture(Texture2D texture)
	{
		try {
			bool upd=false;
			int sizex = texture.width;
			int sizey = texture.height;
			for (int y = 0; y < sizey; y++) 
			{
				for (int x = 0; x < sizex; x++) 
				{
					Color32 c = texture.GetPixel (x,sizey-1-y);
					
					int type1 = c.b&31; //Index
					int type2 = c.r&15; //Index
					
					bool update=false;
					
					if (update)
					{
						long v=Menu.ColorToLong(c);
						long mask=0xf0f0ffff;
						v&=mask;
						v|=type1<<8;
						v|=type2<<24;
						c = Menu.LongToColor(v);
						texture.SetPixel(x,sizey-1-y,c);
						upd=true;
					}
				}
			}
			
			texture.Apply();

			if (upd)
				Debug.Log("<color=green>Map updated needs save!</color>");
			else
				Debug.Log("<color=blue>Map in new format!</color>");
		} catch(System.Exception e) 
		{
			Debug.LogError("<color=red>Png map file decoding error: </color>"+e);
		}
	}
}

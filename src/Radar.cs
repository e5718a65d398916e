/*
 * Shows a minimap: a copy of the map texture, flipped to row-up order, drawn in the screen's
 * bottom-right corner and uploaded again every 2.5 seconds so pixel changes made elsewhere appear.
 */
using UnityEngine;

public class Radar : MonoBehaviour
{
	public static Texture2D rtex;
	
	// Use this for initialization
	void Start ()
	{
		rtex = new Texture2D(Map.size,Map.size, TextureFormat.ARGB32, false);
		rtex.filterMode=FilterMode.Point;
		for (int y = 0; y < Map.size; y++) 
		{
			for (int x = 0; x < Map.size; x++) 
			{
				Color c = Game.maptexture.GetPixel (x,Map.size-1-y);
				rtex.SetPixel(x,y, c);
			}
		}
		rtex.Apply();
	}
	
	float timesincelastupdate;
	// Update is called once per frame
	void Update ()
	{
		if (Time.timeSinceLevelLoad-timesincelastupdate>2.5f)
		{
			timesincelastupdate=Time.timeSinceLevelLoad;
			rtex.Apply();
		}
	}
	
	void OnGUI()
	{
		// The negative height draws upward from the bottom edge and flips the image; the minimap
		// is a square one sixth of the camera width.
		float psize = camera.pixelWidth/6;
		GUI.DrawTexture (new Rect(Screen.width-psize,Screen.height,psize, -psize), rtex);
	}
}

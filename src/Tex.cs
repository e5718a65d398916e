/*
 * Provides static texture helpers that work on Unity Texture2D pixels.
 */
using UnityEngine;

public class Tex : MonoBehaviour {

static public Texture2D[]  Slice(Texture2D inputTexture,int width,int height,int xtiles,int ytiles)
{
Texture2D[] outTiles=new Texture2D[xtiles*ytiles];
	for(int ty=0;ty<ytiles;ty++)
	{
		for(int tx=0;tx<xtiles;tx++)
		{
		int ind=ty*xtiles+tx;
		outTiles[ind]=new Texture2D(width,height,TextureFormat.RGBA32,false,false);
		// GetPixels counts rows from the bottom, so the row is flipped to number tiles from the
		// top. In a 2×2 sheet of 64-pixel tiles, tile 0 is read at (0,64).
		outTiles[ind].SetPixels(inputTexture.GetPixels(tx*width,(ytiles-ty-1)*height,width,height));
		outTiles[ind].Apply();
		}// /tx
	} // /ty

return outTiles;
}

static public Texture2D ClearOneQuaterOfTexture(Texture2D inputTexture)
{
	for(int py=0;py<inputTexture.height;py++)
	{
		for(int px=0;px<inputTexture.width;px++)
		{
			// This writes to the flipped row h-1-py, so only the bottom-right quarter keeps its
			// pixels. The other three quarters become transparent black, and the input texture
			// itself is modified.
			if(py<inputTexture.height/2 || px<inputTexture.width/2)
			{
			inputTexture.SetPixel(px,inputTexture.height-1-py,new Color(0,0,0,0));
			}
		}
	}
	inputTexture.Apply();
return inputTexture;
}

static public Texture2D AdjustTransparency(Texture2D texture)
{
Color[] array=texture.GetPixels();
	for(int c=0;c<array.Length;c++)
	{
		// Alpha above 0.1 becomes fully opaque, while fainter pixels keep their original alpha.
		if(array[c].a>0.1f){array[c].a=1f;}	
	}
texture.SetPixels(array);
texture.Apply();
return texture;
}


}

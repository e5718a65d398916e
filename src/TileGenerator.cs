/*
 * Builds blended ground tiles into one atlas texture over several frames, then lets the user save
 * the atlas as a PNG. A coroutine started from Start cuts mask strips with Tex.Slice, blends pairs
 * of source textures through each mask with MixTwoTextures, and writes each 64x64 result into a
 * grid cell of groundtiles. OnGUI draws the atlas on every pass, so each write shows as it
 * happens, and its button saves the current atlas.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class TileGenerator : MonoBehaviour
{
 public Texture2D groundtiles;
 public Texture2D[] mask;
    public Texture2D[] texture;
 
 /// <summary>
 /// Indexed [column, second-mask row]; holds the double-blended tiles from the first loop.
 /// </summary>
 Texture2D[,] outtiles;
 void  Start (){
  StartCoroutine(Coroutine());
    }
 
    public  IEnumerator Coroutine ()
    {
  outtiles = new Texture2D[6,6];
  Texture2D[] unpackmask2 = Tex.Slice(mask[4],64,64,6,1);
  Texture2D[] unpackmask = Tex.Slice(mask[2],64,64,6,1);
  // Each tile from the second mask gets its own atlas row, starting at row 6, so y = (hm+6)*64;
  // for example, hm=1 writes at y=448.
  for(int hm = 0; hm<unpackmask2.Length;hm++){
   for(int i=0;i<unpackmask.Length;i++){
    // A new Color array holds only zero colours, which is transparent black.
    groundtiles.SetPixels(i*64, (hm+6)*64, 64, 64, new Color[64*64]);                          /// CLEARING THAT AREA.
    groundtiles.Apply();
    yield return new WaitForEndOfFrame();                          /// FOR SYNC PURPOSES.
    // Blends twice: texture[3] over texture[4] through the first mask, then that result over
    // texture[4] through the second mask.
    outtiles[i,hm] = MixTwoTextures(MixTwoTextures(texture[3],texture[4],unpackmask[i]),texture[4],unpackmask2[hm]);
                groundtiles.SetPixels(i*64, (hm+6)*64, 64, 64, outtiles[i,hm].GetPixels());
                groundtiles.Apply();                             /// COMMANDS NEED APPLY
    yield return new WaitForEndOfFrame();                           /// AND THIS IS JUST TO SHOW YOU THE EFFECT.
   }
  }
 unpackmask = Tex.Slice(mask[2],64,64,6,1);
                 for(int i=0;i<unpackmask.Length;i++){
                          // Rows 3 and 4 use only the first mask strip: texture[5] over
                          // texture[4], then texture[6] over texture[5].
                          Texture2D tex = MixTwoTextures(texture[5],texture[4],unpackmask[i]);
                          groundtiles.SetPixels(i*64, (3)*64, 64, 64, tex.GetPixels());
                          groundtiles.Apply();
                          yield return new WaitForEndOfFrame();
      tex = MixTwoTextures(texture[6],texture[5],unpackmask[i]);
                          groundtiles.SetPixels(i*64, (4)*64, 64, 64, tex.GetPixels());
                          groundtiles.Apply();
                          yield return new WaitForEndOfFrame();
  }
 
 }
 Texture2D MixTwoTextures(Texture2D tex1,Texture2D tex2, Texture2D mask){ /// THIS IS THE MIXING FUNCTION
  Color[] tex1Pix = tex1.GetPixels(0, 0, tex1.width, tex1.height);
     Color[] tex2Pix = tex2.GetPixels(0, 0, tex2.width, tex2.height);
   Color[] maskPix = mask.GetPixels(0, 0, mask.width, mask.height);
     Color[]  newPix = new Color[tex1.width * tex2.height];
     // For each pixel, a white mask keeps tex1, a black mask keeps tex2, and grey mixes them; a
     // mask value of 0.25 gives 0.25·tex1 + 0.75·tex2. All three textures need the same pixel
     // count, because the arrays share index i.
     for(int i = 0;i < tex1Pix.Length; i++) newPix[i] = tex1Pix[i] * maskPix[i] + tex2Pix[i] * (Color.white - maskPix[i]) ;
     Texture2D newTexture = new Texture2D(tex1.width, tex2.height);
     // Point filtering keeps tile edges sharp when the texture is drawn scaled.
     newTexture.filterMode = FilterMode.Point;
   newTexture.SetPixels(0, 0, tex2.width, tex2.height, newPix);
     newTexture.Apply();
    return newTexture;
 }
 void  Update (){
 
 }
 void  OnGUI (){
  // The button is drawn over the top-left corner of the atlas.
  GUI.DrawTexture(new Rect(0,0,512,512),groundtiles);
  if(GUI.Button(new Rect(0,0,200,50),"Save update")){                        /// THIS WILL SAVE A NEW FILE (THE LAST PART OF GENERATOR)
   byte[] bytes = groundtiles.EncodeToPNG();
                 // Writes into a Ground folder under the data path and replaces any earlier file
                 // with the same name.
                 File.WriteAllBytes(Application.dataPath+"\\Ground\\groundtiles.png", bytes);
    Debug.Log("Saved at:"+Application.dataPath+"\\Ground\\groundtiles.png");
  }
 
 }
}

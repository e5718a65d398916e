/*
 * Shows a tutorial page full screen while keeping game time frozen on every frame.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {
public Texture2D[] page;
private int showedpage;



void Start()
{
Time.timeScale=0;
showedpage=0;
Menu.mode=50;
}

void Update()
{
Time.timeScale=0;
}

void OnGUI()
{
	GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),page[showedpage]);
}
}

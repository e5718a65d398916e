/*
 * Shows a scrollable help page written in a small tag markup, and hides the rest of the scene
 * while it is open. UnpackText cleans up a markup string and splits it into elements that each
 * begin with a tag. OnGUI reads each element's tag name and key=value parameters, then draws text,
 * progress bars, images, spaces, horizontal rows or color changes. Setting show clears the main
 * camera's culling mask, and Update handles finger-0 drag scrolling with fading momentum only
 * while that mask is 0. The static scrollPos and element are shared by these steps, so UnpackText
 * has to run before the page is shown.
 */
using UnityEngine;
public class Help : MonoBehaviour
{
	public static bool _show;
	public TextAsset[] pubtext;
	/// <summary>
	/// Static copy of pubtext, so static code can reach the help assets without an instance.
	/// </summary>
	public static TextAsset[] text;
	public Texture backimage;
	public Texture gradimage;
	public Texture[] images;
	/// <summary>
	/// Scroll offset shared by the drag code in Update and the scroll view in OnGUI; UnpackText
	/// resets it to the top.
	/// </summary>
	private static Vector2 scrollPos=new Vector2(0,0);
	private static string[] element;

	/// <summary>
	/// Touch position and scroll offset captured when finger 0 touches down; the drag is measured
	/// from this pair.
	/// </summary>
	private Vector2 mdownpos;
	private Vector2 scrdownpos;

	/// <summary>
	/// Per-frame scroll velocity that keeps moving the page after the finger lifts.
	/// </summary>
	private Vector2 posvelocity;

	private Vector2 prevmousepos;
	private Vector2 nowmousepos;


	// Use this for initialization
	void Awake ()
	{
		text=new TextAsset[pubtext.Length];
		for(int i=0;i<pubtext.Length;i++)
		{
			text[i]=pubtext[i];
		}

		// Only the flag is reset here, because the show setter is bypassed and the camera mask is
		// left as it is.
		_show=false;
	}
	public static void UnpackText(string str)
	{
		scrollPos=Vector2.zero;
		// Raw newlines become spaces, so only <BR> makes a line break. Example: "<TEXT>Hi\n<BR><SP
		// val=5>" becomes "<TEXT>Hi \r\n<SP val=5>", then "|<TEXT>Hi \r\n|<SP val=5>". The split
		// gives "", "<TEXT>Hi \r\n" and "<SP val=5>", and OnGUI skips the empty element because it
		// holds no tag. A literal | in the text also starts a new element.
		str=str.Replace("\r",string.Empty);
		str=str.Replace("\n"," ");
		str=str.Replace("<BR>","\r\n");
		str=str.Replace("<HEADER>","<TEXT align=center fontsize=12>");
		str=str.Replace("<","|<");
		element=str.Split(new string[]{"|"},System.StringSplitOptions.None);


	}
	public static bool show
	{
		get {return _show;}
		set 
		{
			_show=value;

			// A culling mask of 0 renders no layers, so only the GUI stays visible; -1 turns every
			// layer back on.
			if(show)
			{
				Camera.main.cullingMask=0;
			}
			else
			{
				Camera.main.cullingMask=-1;
			}
		}
	}

	public Texture2D pbbegtexture;
	public Texture2D pbmidtexture;
	public Texture2D pbendtexture;


	void Update()
	{
		// Scrolling runs only while the mask is 0, that is, while the help page is shown.
		if(Camera.main.cullingMask!=0)return;

		int i=0;
		bool movemap=false;
		for(i=0;i<Input.touchCount;i++)
		{
			if(Input.GetTouch(i).phase==TouchPhase.Began)
			{
				// Only finger 0 scrolls, and only while no GUI control, such as the scrollbar,
				// holds the input.
				if(Input.GetTouch(i).fingerId==0 && GUIUtility.hotControl==0)
				{
					mdownpos=Input.GetTouch(i).position;
					scrdownpos=scrollPos;

					prevmousepos=Input.GetTouch(i).position;

				}


			}
			if(Input.GetTouch(i).phase==TouchPhase.Moved || Input.GetTouch(i).phase==TouchPhase.Stationary)
			{
				if(Input.GetTouch(i).fingerId==0  && GUIUtility.hotControl==0)
				{
					nowmousepos=Input.GetTouch(i).position;
					movemap=true;
				}
			}
			
		}
		if(movemap)
		{
			// Velocity is the finger's movement since the last frame, with y limited to ±100 so a
			// sudden jump cannot fling the page far.
			posvelocity=nowmousepos-prevmousepos;

			posvelocity.y=Mathf.Clamp(posvelocity.y,-100,100);



			prevmousepos=nowmousepos;
			// Position follows the total drag from touch-down: scrdownpos (0,200) and a drag from
			// (50,300) to (50,420) give (0,320).
			scrollPos=scrdownpos + (prevmousepos-mdownpos);

		}
		// After release the last velocity keeps scrolling and loses fixedDeltaTime*1.4 of itself
		// each frame; with a fixed step of 0.02, 97.2% remains per frame.
		scrollPos+=posvelocity;
		posvelocity-=posvelocity*Time.fixedDeltaTime*1.4f;

	}

	void OnGUI()
	{
		if(!show) return;



		// Layout scales from the pixel size of this object's camera.
		float nsw=camera.pixelWidth;
		float nsh=camera.pixelHeight;



		GUI.skin.verticalScrollbar.fixedWidth=5;


		GUI.BeginGroup(new Rect(0, 0,nsw,nsh));

		scrollPos=GUILayout.BeginScrollView(scrollPos,false,true,GUILayout.Width(nsw),GUILayout.Height(nsh));



		GUILayout.BeginVertical();


		for(int i=0;i<element.Length;i++)
		{
			int id=0;
			int val=0;
			int r=0;
			int g=0;
			int b=0;
			int subval=0;

			int fontsize=0;

			TextAnchor align=TextAnchor.MiddleLeft;

			string str=element[i];
			// tag is the text after the first '>', which TEXT shows; str is then cut down to what
			// lies between '<' and '>'.
			string tag=str.Substring(str.IndexOf(">")+1);
			if(str.IndexOf("<")==-1 || str.IndexOf(">")==-1)continue;
			
			str=str.Substring(str.IndexOf("<")+1,str.IndexOf(">")-str.IndexOf("<")-1);
			
			// Splitting on spaces and '=' turns "TEXT align=center fontsize=12" into TEXT, align,
			// center, fontsize, 12, so each key is followed by its value and param[0] is the tag
			// name.
			string[] param=str.Split(new string[]{" ","="},System.StringSplitOptions.None);
			
			// Reset for each element; TEXT then applies its own align, which defaults to left,
			// while image labels stay centered.
			GUI.skin.label.alignment=TextAnchor.MiddleCenter;
			
			for(int p=0;p<param.Length;p++)
			{
				if(param[p]=="id") id=int.Parse(param[p+1]);
				if(param[p]=="val") val=int.Parse(param[p+1]);
				if(param[p]=="subval") subval=int.Parse(param[p+1]);
				if(param[p]=="fontsize") fontsize=int.Parse(param[p+1]);
				if(param[p]=="r") r=int.Parse(param[p+1]);
				if(param[p]=="g") g=int.Parse(param[p+1]);
				if(param[p]=="b") b=int.Parse(param[p+1]);
				if(param[p]=="align")
				{
					if(param[p+1]=="left")align=TextAnchor.MiddleLeft;
					if(param[p+1]=="center")align=TextAnchor.MiddleCenter;
					if(param[p+1]=="right")align=TextAnchor.MiddleRight;
				}
			}
			if(param[0]=="TEXT")
			{
				GUI.skin.label.alignment=align;
				if(fontsize==0)fontsize=20;
				// fontsize works as a divisor, so smaller numbers give bigger text. With nsw 1280,
				// nsh 720 and the default 20, the skin size is 76 and the rich-text size 36;
				// HEADER's 12 gives 128 and 60. val, when set, is the label width as a percent of
				// nsw.
				GUI.skin.label.fontSize=(int)(nsw*1.2f/fontsize);

				if(val==0)		GUILayout.Label("<size="+nsh/fontsize+">"+tag+"</size>");
					else		GUILayout.Label("<size="+nsh/fontsize+">"+tag+"</size>",GUILayout.Width(val*nsw/100f));

			}

			if(param[0]=="PB")
			{
				// Zero margin and border let the bar's boxes sit flush; these skin changes stay in
				// place for later boxes.
				GUI.skin.box.margin=new RectOffset(0,0,0,0);
				GUI.skin.box.border=new RectOffset(0,0,0,0);

				GUI.skin.box.normal.background=pbbegtexture;
				// Widths use nsw/160 per percent, caps are nsw/200 wide and the height is
				// 30*nsw/680. With nsw 1600, val 40 and no subval: cap 8, filled 400, cap 8, then
				// 600 empty.
				GUILayout.Box(string.Empty,GUILayout.Width(nsw/200f),GUILayout.Height(30f*nsw/680f));
				GUI.skin.box.normal.background=pbmidtexture;
				GUILayout.Box(string.Empty,GUILayout.Width(val*nsw/160f),GUILayout.Height(30f*nsw/680f));
				GUI.skin.box.normal.background=pbendtexture;
				GUILayout.Box(string.Empty,GUILayout.Width(nsw/200f),GUILayout.Height(30f*nsw/680f));

				if(subval>0)
				{
					GUI.skin.box.normal.background=pbmidtexture;
					// Shortened by one cap width, so that together with its end cap this segment
					// spans exactly subval percent.
					GUILayout.Box(string.Empty,GUILayout.Width(subval*nsw/160f-nsw/200f),GUILayout.Height(30f*nsw/680f));
					GUI.skin.box.normal.background=pbendtexture;
					GUILayout.Box(string.Empty,GUILayout.Width(nsw/200f),GUILayout.Height(30f*nsw/680f));
				}


				GUI.skin.box.normal.background=null;
				// The transparent box fills the rest up to 100 percent, so bars with different
				// values end at the same length.
				GUILayout.Box(string.Empty,GUILayout.Width((100-val-subval)*nsw/160f),GUILayout.Height(30f*nsw/680f));

			}
			
			
			if(param[0]=="IMGT")
			{
				// IMGT stretches to the width minus 30; both image tags scale height by nsw/680,
				// so a 340-pixel-tall image is 680 high at nsw 1360.
				GUILayout.Label(images[id],GUILayout.Width(nsw-30),GUILayout.Height(images[id].height*nsw/680f));
			}
			if(param[0]=="IMG")
			{
				GUILayout.Label(images[id],GUILayout.Width(images[id].width*nsw/680f),GUILayout.Height(images[id].height*nsw/680f));
			}
			if(param[0]=="SP")
			{
				// val counts units of nsw/600: 10 at nsw 1200 gives 20 pixels.
				GUILayout.Space(nsw/600f*val);

			}
			// BH and EH need to pair up, because each one opens or closes a horizontal layout row.
			if(param[0]=="BH")
			{
				GUILayout.BeginHorizontal();

			}
			if(param[0]=="EH")
			{

				GUILayout.EndHorizontal();

			}
			if(param[0]=="COLOR")
			{
				// The tint applies to everything drawn after it, until the next COLOR element.
				GUI.color=new Color32((byte)r,(byte)g,(byte)b,255);
			}
			
		}

		GUILayout.Space(nsh/30f);
		GUILayout.EndVertical();
				
		GUILayout.EndScrollView();

		GUI.EndGroup();

		GUI.DrawTexture(new Rect(0,0,nsw,nsh/20),gradimage);

		// The negative height makes this strip extend upward from the bottom edge.
		GUI.DrawTexture(new Rect(0,nsh,nsw,-nsh/20),gradimage);

	}

}

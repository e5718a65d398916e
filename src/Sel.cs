/*
 * Handles unit selection and move orders from mouse and touch, and draws selection markers.
 * Right-drag or touch gestures build a screen rectangle that replaces the selection on release; a
 * left click or short tap toggles a nearby own unit or, failing that, sends all selected units to
 * the clicked ground through Navigation.Find. Every frame the marker particles are cleared and
 * re-emitted at the corners of selected units, and selected is updated to their count.
 */
using UnityEngine;

public class Sel : MonoBehaviour
{
 	public Material materiala;
	public Material materialb;
	public Material materialab;
	/// <summary>
	/// Particle objects made in Start; A and B markers alternate on the corners of large units and
	/// AB marks single-cell units.
	/// </summary>
	GameObject matobja;
	GameObject matobjb;
	GameObject matobjab;
 
	// GUI drawing variables
	public Texture2D selectionrect;
	
	// Mouse action variables
	public static int selected;
	Rect rect;
	public static bool showRect;
	/// <summary>
	/// Touch mode flag: when set, a single finger drags the rectangle; otherwise two fingers give
	/// its opposite corners. A completed rectangle selection clears it.
	/// </summary>
	public static bool selectonce;
	public static int selectid=-1;
	
	/// <summary>
	/// Count of touches currently down, raised on Began and lowered on Ended or Canceled.
	/// </summary>
	public static int fingers;
	/// <summary>
	/// Where finger 0 went down, compared on release to tell a tap from a drag.
	/// </summary>
	Vector2 f1down=Vector2.zero;
	
	public static void UnselectAll()
	{
		for (int i=0;i<Unit.length;i++)
		{
			Unit.sel[i]=false;
		}
	}
	
	void Start ()
	{
		matobja = Particles.MakeEmitter(materiala, ParticleRenderMode.VertexBillboard, 1f, "Selection rect A");
		matobjb = Particles.MakeEmitter(materialb, ParticleRenderMode.VertexBillboard, 1f, "Selection rect B");
		matobjab = Particles.MakeEmitter(materialab, ParticleRenderMode.VertexBillboard, 1f, "Selection rect AB");
	}
	
	void Update ()
	{
		bool sel=false;
		bool selp=false;
		
		Vector3 startPos=Vector3.zero;
		
		for (int i=0;i<Input.touchCount;i++)
		{
			Touch t = Input.GetTouch(i);
			TouchPhase touchPhase = t.phase;
			
			if (touchPhase==TouchPhase.Began) 
			{
				fingers++;
				if (GUIUtility.hotControl==0)
				{
				if (fingers==1)
				{
					if (t.fingerId==0)
					{
						if (selectonce)
						{
							rect.x = t.position.x;
							// GUI rectangles measure y from the top, so touch and mouse y values
							// are flipped.
							rect.y = Screen.height-t.position.y;
							rect.width = 0;
							rect.height = 0;
						
							showRect=true;
						}
					}
				}
				
				if (fingers==1)
				{
					if (t.fingerId==0)
					{
						if (!selectonce)
						{
							f1down=t.position;
						}
					}
				}
				
				if (fingers==2)
				{
					if (t.fingerId==1)
					{
						if (!selectonce)
							showRect=true;
					}
				}
				}
			}
			
			if (touchPhase==TouchPhase.Moved || touchPhase==TouchPhase.Stationary)
			{
				if (showRect)
				{
					if (fingers==1)
					{
						if (t.fingerId==0)
						{
							if (selectonce)
							{
								rect.width = t.position.x-rect.x;
								rect.height = Screen.height-t.position.y-rect.y;
							}
						}
					}
					
					if (fingers==2 && !selectonce)
					{
						if (t.fingerId==0)
						{
							rect.x = t.position.x;
							rect.y = Screen.height-t.position.y;
						}
						
						if (t.fingerId==1)
						{
							rect.width = t.position.x-rect.x;
							rect.height = Screen.height-t.position.y-rect.y;
						}						
					}
				}
			}
			
			if (touchPhase==TouchPhase.Ended || touchPhase==TouchPhase.Canceled)
			{
				fingers--;
				
				if (fingers==0)
				{
					if (showRect)
					{
						sel=true;
						selectonce=false;
					}
				}
				
				if (fingers==0)
				if (t.fingerId==0)
				{
					// Release of finger 0 counts as a tap only if it moved under 10 pixels from
					// where it went down.
					float dist = Vector2.Distance(f1down, t.position);
					if (dist<10)
					{
						selp=true;
						startPos.x = t.position.x;
						startPos.y = t.position.y;
						startPos.z = 0;
					}
				}
			}
		}
	
		if (Input.GetMouseButtonDown(1) && GUIUtility.hotControl==0)
		{        
			rect.x = Input.mousePosition.x;
			rect.y = Screen.height-Input.mousePosition.y;
			rect.width = 0;
			rect.height = 0;
			
			showRect=true;
		}
		
		if (Input.GetMouseButton(1))
		{
			rect.width = Input.mousePosition.x-rect.x;
			rect.height = Screen.height-Input.mousePosition.y-rect.y;
		}
		
		if (Input.GetMouseButtonUp(1) && showRect)
		{
			sel=true;
		}
	
				if (Input.GetMouseButtonDown(0) && GUIUtility.hotControl==0)
			{
				selp=true;
				startPos=Input.mousePosition;
			}
		
		if (selp)
		{
			bool issel=false;
			for (int i=0;i<Unit.length;i++)
			{
				if (Unit.hp[i]>0) 
				if (Unit.side[i]==Side.playerside)
				{
					// Offsets to the centre of the unit's footprint; a size 3 unit is offset by 1
					// cell.
					float coff = (Unit.typesize[Unit.type[i]] -1)/2f;
					Vector3 pos = camera.WorldToScreenPoint(new Vector3(Unit.x[i]+coff,Unit.y[i]+coff,Unit.z[i]));
					float dz=pos.z;
					pos.z=0;
					// Hit radius shrinks with camera depth: a size 2 unit at depth 20 is hit
					// within 22 pixels.
					if (Vector3.Distance(startPos,pos) < 220*Unit.typesize[Unit.type[i]]/dz) 
					{
						issel=true;
						selectid=i;
						// Every own unit within range is toggled, so a tap on overlapping units
						// can both select and deselect.
						if (Unit.sel[i])
						{
							Unit.sel[i]=false;
							selectid=-1;
						} else Unit.sel[i]=true;
					}
				}
			}
			
			if (!issel)
			{
				Ray ray = Camera.main.ScreenPointToRay (startPos);
				RaycastHit hit;
				if (Physics.Raycast(ray,out hit, 1000))
				{
					for (int i=0;i<Unit.length;i++)
					{
						if (Unit.hp[i]>0) 
						if (Unit.side[i]==Side.playerside) 
						if (Unit.sel[i])
						{
							// Adding 0.5 before truncating rounds positive coordinates to the
							// nearest cell.
							Unit.tx[i]=(int)(hit.point.x+0.5f);
							Unit.ty[i]=(int)(hit.point.y+0.5f);
							
						// Each selected unit searches at most 2500 cells; Find writes the route
						// into the unit's path arrays.
						Navigation.Find(i,Unit.mapx[i],Unit.mapy[i],Unit.tx[i],Unit.ty[i],2500);
						}
					}
					// selected still holds the previous frame's count, as it is updated only at
					// the end of Update.
					if (selected>0)
					Gun.cursorobj.particleEmitter.Emit(new Vector3(hit.point.x,hit.point.y,hit.point.z+0.2f), Vector3.zero, 0.8f, 0.8f, Color.white, 0, 0);
				}
			}
		}
 
		if (sel) 
		{
			showRect=false;
			//Correct negative rects
			Rect nrect=rect;
			if (nrect.width<0)
			{
				nrect.x+=nrect.width;
				nrect.width=-nrect.width;
			}
			if (nrect.height<0)
			{
				nrect.y+=nrect.height;
				nrect.height=-nrect.height;
			}
			int count=0;
			// selectid names a unit only when the box selected exactly one.
			selectid=-1;
			for (int i=0;i<Unit.length;i++)
			{
				Unit.sel[i]=false;
				// The box test uses each unit's origin rather than its footprint centre.
				Vector3 pos = camera.WorldToScreenPoint(new Vector3(Unit.x[i],Unit.y[i],Unit.z[i]));
				pos.y = Screen.height-pos.y;
				if (nrect.Contains(pos))
				if (Unit.hp[i]>0)
				if (Unit.side[i]==Side.playerside)
				{
					count++;
					Unit.sel[i]=true;
					if (count==1) selectid=i; 
					else selectid=-1;
				}
			}
		}
		
		// Markers are rebuilt from scratch each frame, so they follow moving units and vanish on
		// deselection.
		matobja.particleEmitter.ClearParticles();
		matobjb.particleEmitter.ClearParticles();
		matobjab.particleEmitter.ClearParticles();
		Vector3 pv = Vector3.zero;
		int num=0;
		for (int i=0;i<Unit.length;i++)
		{
			if (Unit.hp[i]>0)
			if (Unit.sel[i])
			{	
				num=num+1;
			float coff = Unit.typesize[Unit.type[i]] -1;
			pv=new Vector3(Unit.x[i],Unit.y[i],Unit.z[i]+0.01f);
			
				if (Unit.typesize[Unit.type[i]]==1) 
				{
					// Size 1 units get one marker; larger units get four, one per corner, offset
					// by typesize minus one.
					matobjab.particleEmitter.Emit(pv, Vector3.zero, 0.95f, 0, Color.white);
				} else {
					matobja.particleEmitter.Emit(pv, Vector3.zero, 0.95f, 0, Color.white);
					pv.x+=coff;
					matobjb.particleEmitter.Emit(pv, Vector3.zero, 0.95f, 0, Color.white);
					pv.y+=coff;
					matobja.particleEmitter.Emit(pv, Vector3.zero, 0.95f, 0, Color.white);
					pv.x-=coff;
					matobjb.particleEmitter.Emit(pv, Vector3.zero, 0.95f, 0, Color.white);
				}
			}
		}
		selected=num;
	}
	
	void OnGUI()
	{
		if (showRect && Menu.mode==Menu.Mode.Gameplay)
		{
		GUI.skin.box.normal.background = selectionrect;
		GUI.skin.box.border = new RectOffset(1,1,1,1);
		GUI.Box(rect, string.Empty);
		}		
	}
}

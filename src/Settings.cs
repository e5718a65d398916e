/*
 * Holds the game's options as static properties whose setters clamp or wrap their input and push
 * it into Unity's audio, lighting and quality settings. Load reads a small binary blob through
 * Data.Read, and Save writes it through Data.Write. FirstLaunch applies defaults and saves when
 * the blob is missing or can't be parsed. The graphicsquality setter is a preset: it drives
 * showbars, rockettrails, shadows, antializing and anisotropic in one step. Because of this, later
 * individual writes override the preset.
 */
using UnityEngine;
using System.IO;

public class Settings : MonoBehaviour
{
	static public int 	_language=0;
	static public bool 	tutorialpassed=false;
	static public string[]	qualityname=new string[]{"Fast","Minimal","Normal","Good","Beautiful","Maximal"};
	
	
	static public GameObject light;
	static public float 	_soundlevel;
	static public float	rockettrails=1.6f;
	static public int 		_shadows=0;
	
	static public bool 	_anisotropic=false;
	static public bool showfps=false;
	static private int 		_graphicsquality;
	static public bool 	showbars;						//индикаторы
	static public int 		_antializing=0;
	
	static public int		maxsoundemmiters=20;
	
	//first launch app
	static void FirstLaunch()
	{
		if(Application.systemLanguage.ToString()=="Russian"){Settings.language=1;}
		Settings.graphicsquality=3;
		Settings.soundlevel=1;
		if(Main.demoversion){Settings.graphicsquality=2;}
		Save();
	}
	
	
	//save params
	static public void Save()
	{
		// The field order written here must match the read order in Load exactly, because
		// BinaryWriter writes no field names. For example, Load reads int, bool, float, int, bool,
		// float, int, bool in turn.
		byte[] data=new byte[]{};
		using (MemoryStream byteArray=new MemoryStream()) {
        using (BinaryWriter bw=new BinaryWriter(byteArray)) {
			
		bw.Write(Settings.language);
		bw.Write(Settings.tutorialpassed);
		bw.Write(Settings.soundlevel);
		bw.Write(Settings.graphicsquality);
		bw.Write(Settings.showbars);
		bw.Write(Settings.rockettrails);
		bw.Write(Settings.shadows);
		bw.Write(Settings.anisotropic);
        }// bw
        data=byteArray.ToArray();
		} //using memoryStream
		
		Data.Write(data,"settings.txt");
	}
	
	
	//load params
	static public void Load()
	{
		// A null result sends the code to FirstLaunch for defaults. Any exception while parsing,
		// such as a short or corrupt file, also falls back to FirstLaunch through the catch.
		byte[] data=Data.Read("settings.txt");
		
		if(data==null)
		{FirstLaunch();}
		
		try{
		using (MemoryStream byteArray=new MemoryStream(data)) {
        using (BinaryReader br=new BinaryReader(byteArray)) {
			Settings.language=br.ReadInt32();
			Settings.tutorialpassed=br.ReadBoolean();
			Settings.soundlevel=br.ReadSingle();
			Settings.graphicsquality=br.ReadInt32();
			Settings.showbars=br.ReadBoolean();
			Settings.rockettrails=br.ReadSingle();
			Settings.shadows=br.ReadInt32();
			Settings.anisotropic=br.ReadBoolean();
		}// br
		}// memoryStream
		}catch (System.Exception){FirstLaunch();} //try catch
		
		// The demo build is forced back to quality 2 after any loaded value, so a saved higher
		// preset has no effect there.
		if(Main.demoversion){Settings.graphicsquality=2;}
	}
	
	
	static public int language{
		get{
		return _language;
		}
		set{
			// The index wraps instead of clamping. With two rows in Text.strings, setting -1 gives
			// 1 and setting 2 gives 0, so menus can step past either end.
			if(value<0){value=Text.strings.GetLength(0)-1;}
			if(value>=Text.strings.GetLength(0)){value=0;}
			_language=value;
		}
	}
	
	//0...1
	static public float soundlevel{
		get{
		return _soundlevel;
		}
		set{
			// This also wraps rather than clamps: a value below 0 becomes 1 and a value above 1
			// becomes 0. A value of exactly 0 pauses the listener as well as muting it.
			if(value<0){value=1;}
			if(value>1){value=0;}
			//master sound control
			AudioListener.volume=value;
			
			if(value==0){AudioListener.pause=true;}
			if(value>0){AudioListener.pause=false;}
			_soundlevel=value;
		}
	}
	
	static public int graphicsquality{
		get{
		return _graphicsquality;
		}
		set{
		
		// The preset index wraps over 0..5, so stepping up from 5 gives 0, matching the six
		// entries of qualityname.
		if(value>5){value=0;}
		if(value<0){value=5;}
		
		
		if(value==0)
		{
			showbars=false;
			rockettrails=0.0f;
			// These go through the shadows and anisotropic property setters, so choosing a preset
			// immediately reconfigures the scene light and QualitySettings.
			shadows=0;
			antializing=0;
			anisotropic=false;
		} else
		
		if(value==1)
		{
			showbars=false;
			rockettrails=0.6f;
			shadows=0;
			antializing=0;
			anisotropic=false;
			
		}else 
		
		if(value==2){  //normal
			showbars=true;
			rockettrails=1.6f;
			shadows=0;
			antializing=0;
			anisotropic=false;
			} else
		
		if(value==3)
		{
			showbars=true;
			rockettrails=1.8f;
			shadows=1;
			antializing=0;
			anisotropic=false;
		} else
		
		if(value==4){
			showbars=true;
			rockettrails=2.0f;
			shadows=2;
			antializing=2;
			anisotropic=false;
		} else
		
		if(value==5){
			showbars=true;
			rockettrails=2.2f;
			shadows=2;
			antializing=8;
			anisotropic=true;
		}
		
		_graphicsquality=value;
		}
	}
	
	//0-none
	//1-fast
	//2-best
	static public int shadows{
		get{
		return _shadows;
		}
		set{
		if(value>2){value=0;}
		if(value<0){value=2;}
		
		_shadows=value;
		// The light is looked up lazily by the name "Light" and cached. If the scene has no such
		// object, only _shadows is stored and nothing visible changes.
		if(light==null){light=GameObject.Find("Light");}
		if(light==null){return;}
		
		if(value==2)
		{
			// In the demo build, level 2 changes nothing on the light.
			if(Main.demoversion==false)
			{
			light.light.enabled=true;
			RenderSettings.ambientLight=Color.gray;
			QualitySettings.shadowDistance=25;
			QualitySettings.shadowProjection=ShadowProjection.CloseFit;
			
			light.light.shadows=LightShadows.Hard;
			}
		}else
		
		if(value==1)
		{
			light.light.enabled=true;
			RenderSettings.ambientLight=Color.gray;
			light.light.shadows=LightShadows.None;
		}else
		
		if(value==0)
		{
			// With the sun light off, the ambient light is raised to white so the scene stays lit.
			light.light.enabled=false;
			RenderSettings.ambientLight=Color.white;
			light.light.shadows=LightShadows.None;
		}
		}
	}
	
	static public int antializing{
		get{
		return _antializing;
		}
		set{
			_antializing=value;
		}
	}
	
	static public bool anisotropic{
		get{
		return _anisotropic;
		}
		set{
			_anisotropic=value;
			if(value)
			{QualitySettings.anisotropicFiltering=AnisotropicFiltering.ForceEnable;
			}else
			{QualitySettings.anisotropicFiltering=AnisotropicFiltering.Disable;
			}
		}
	}	
	
	void Start(){}
	void Update(){}
	
}

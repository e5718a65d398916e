/*
 * Produces the end-of-mission statistics screen. Show pauses the game and switches the menu mode.
 * It then folds the mission counters into the Side global totals, and when pass is set it marks
 * the current map's mission as passed and saves. The page is built as Help markup with one block
 * of bars per active side, scaled against shared maxima.
 */
using UnityEngine;

public class Statistics : MonoBehaviour {

static public string state=string.Empty;
static public string statecomment=string.Empty;


	
static public void Show()
{
	if(Game.time!=0)
	{
	state="Statistics";
	statecomment="Mission time: "+(int)(Time.timeSinceLevelLoad)+" sec";
	} 
	

Menu.mode=60;
// A time scale of 0 freezes the game while the statistics page is shown.
Time.timeScale=0;

CalculateStatistics();
Help.UnpackText(GenerateStatistics());
Help.show=true;
}



static public bool pass;

static public void CalculateStatistics()
{
	for(int s=0;s<Side.maxsides;s++)
	{
	// These add to running totals. Each call adds the current mission's figures again.
	Side.globalcredits[s]+=Side.credits[s];
	Side.globaldead[s]+=Side.unitsdead[s];
	}
	

if(Main.missionname!=null)
{

if(pass)
{
	for(int c=0;c<Main.missionname.Length;c++)
	{
	// A mission is matched by map name, and every entry with that name is marked as passed.
	if(Main.missionname[c]==Game.mapname)
	{
	Main.missionpassed[c]=true;
	print("mission win"+Main.missionname[c]);
	}
	}
Main.SaveGame();
}

bool campaignpassed=true;
	for(int c=0;c<Main.missionname.Length;c++)
	{
	if(Main.missionpassed[c]==false)
	{
	// Unpassed missions whose planet id is 100 or more are ignored. The campaign counts as won
	// once every mission below 100 is passed.
	if(Main.missionplanet[c]<100)
	{		
	campaignpassed=false;
	print("<color=red>camp nowin!</color>"+Main.missionname[c]+" pid="+Main.missionplanet[c]);
	}
	}
	}

if(campaignpassed)
{
print("<color=green>camp win!</color>");
state=Text.get(14);
statecomment=Text.get(15);
}

Main.SaveGame();
}




//calc statistic
maxu=1;
maxud=1;
maxc=1;
maxce=1;
	for(int s=0;s<Side.maxsides;s++)
	{
		if(Side.units[s]>maxu){maxu=Side.units[s];}
		if(Side.unitsdead[s]>maxud){maxud=Side.unitsdead[s];}
		if((int)(Side.credits[s])>maxc){maxc=(int)(Side.credits[s]);}
		if((int)(Side.creditsextracted[s])>maxce){maxce=(int)(Side.creditsextracted[s]);}
	}
	if(maxud>maxu){maxu=maxud;}
}

static int maxu;
static int maxud;
static int maxc;
static int maxce;




//generate HELP style text for statistics
static public string GenerateStatistics()
{
string text="<SP val=10><TEXT align=center fontsize=8>"+state+"</>";

text=text+"<TEXT align=center fontsize=16>"+statecomment+"</>";


	for(int s=0;s<Side.maxsides;s++)
	{
		// Only sides that have credits or units get a block.
		if(Side.credits[s]>0 || Side.units[s]>0)
		{
		text=text+"<COLOR r="+(int)(Side.color[s].r*255)+" g="+(int)(Side.color[s].g*255)+" b="+(int)(Side.color[s].b*255)+">";
		text=text+"<BR><TEXT align=center>"+Side.playername[s]+"</><SP val=5>";	//player name
		
			// Each bar is a percentage of the largest value across sides. For example, with maxu
			// 40 and 10 units, the bar value is 25.
			text=text+"<BR><BH><TEXT val=22 align=center fontsize=26>"+Text.get(5)+"</><PB val="+(int)(100f/maxu*Side.units[s])+" ><TEXT val=8 align=center>"+Side.units[s]+"</><EH>";
			
			text=text+"<BR><BH><TEXT val=22 align=center fontsize=26>"+Text.get(6)+"</><PB val="+(int)(100f/maxud*Side.unitsdead[s])+"><TEXT val=8 align=center>"+Side.unitsdead[s]+"</><EH>";
			text=text+"<BR><BH><TEXT val=22 align=center fontsize=26>"+Text.get(7)+"</><PB val="+(int)(100f/maxc*((int)(Side.credits[s])))+"><TEXT val=8 align=center>"+((int)(Side.credits[s]))+"</><EH>";
			text=text+"<BR><BH><TEXT val=22 align=center fontsize=26>"+Text.get(40)+"</><PB val="+(int)(100f/maxce*((int)(Side.creditsextracted[s])))+"><TEXT val=8 align=center>"+((int)(Side.creditsextracted[s]))+"</><EH>";
		text=text+"<SP val=18>";
		}
	}
	
text=text+"<COLOR r=255 g=255 b=255>";
return text;
}

}

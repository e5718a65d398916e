/*
 * Keeps the static per-side tables for up to sixteen sides, indexed 0..15: display colour, name,
 * per-mission counters, cumulative global counters and a diplomacy matrix. Gameplay code writes
 * the per-mission arrays, and ResetSidesStatistics zeroes them between missions. The global arrays
 * are not reset here and keep accumulating. Diplomacy is stored as an integer per ordered pair,
 * where a negative value means war, a positive value means alliance and 0 means neutral.
 */
using UnityEngine;


public class Side : MonoBehaviour {
	
	static public	int             maxsides=16;
	/// <summary>
	/// One colour for each of the sixteen sides.
	/// </summary>
	static public	Color[]         color={new Color(0.2f,0.2f,0.2f),Color.blue,new Color(0.0f,0.8f,0.0f),new Color(0.3f,0.95f,1),Color.red,new Color(0.9f,0.2f,0.8f),Color.white,Color.gray,new Color(0.9f,0.8f,0.7f),new Color(0.3f,0.6f,1),new Color(1,0.5f,0),new Color(1,1,0.3f),new Color(0.5f,0.3f,0.1f),new Color(0.6f,0.3f,1),new Color(0,0.5f,0.5f),new Color(0.6f,0.6f,0.2f)};
	
	/// <summary>
	/// This is an index into the per-side arrays. The default 4 selects "Sun System Federation
	/// Liberation Forces" and red.
	/// </summary>
	static public	int             playerside=4;
	static public	int             playerextractors=0;
	static public 	float[]		credits=new float[Side.maxsides];
	static public	float[]			creditsextracted=new float[Side.maxsides];
	static public	float[]			creditsspent=new float[Side.maxsides];
	static public	int[]			units=new int[Side.maxsides];
	static public	int[]			unitsdead=new int[Side.maxsides];
	static public	int[]			sandfiltred=new int[Side.maxsides];
	
	static private float lastsavingtime;
	static private float savingperiod=10;
	static public 	int[,]		unitstracing;
	
	static public	float[]			globalcredits=new float[Side.maxsides];
	static public	int[]			globalpurecase=new int[Side.maxsides];
	static public	int[]			globalkill=new int[Side.maxsides];
	static public	int[]			globalbuild=new int[Side.maxsides];
	static public	int[]			globaldead=new int[Side.maxsides];
	static public	int[]			globalsandfiltred=new int[Side.maxsides];
	
	/// <summary>
	/// One name for each of the sixteen sides.
	/// </summary>
	static public	string[]          playername={"Space Pirates","Vigel Star System","Regeuse Star System","Cyan Unknown Galactic Forces","Sun System Federation Liberation Forces","Detta Star Systems Dark Fraction","Detta Star Systems White Fraction","Detta Star Systems Grey Fraction","Home World Resistance and Refugees","Galactic Confederation","Side XI","Side XII","Side XIII","Side XIV","Side XV","Side XVI"};
	
	
	static public	int[,]		diplomaty=new int[Side.maxsides,Side.maxsides];     //<0 война   >0 союз   0 нейтралитет
	
	static public void PrepareSaveing()
	{
	lastsavingtime=0;
	// One column is reserved per saving period of mission time. For example, Game.time 600 with a
	// period of 10 gives 60 columns per side. The cast truncates, so 605 also gives 60.
	unitstracing=new int[Side.maxsides,(int)(Game.time/savingperiod)];
	}

	//-----------------------------------
	static public void SaveStatistics()
	{
	if(Time.timeSinceLevelLoad-lastsavingtime>savingperiod)
	{
	lastsavingtime=lastsavingtime+savingperiod;
	}
	}
	
	/// <summary>
	/// Only the per-mission counters are cleared. The global* arrays and diplomaty are left as they
	/// are.
	/// </summary>
	static public void ResetSidesStatistics()
	{
	for(int s=0;s<Side.maxsides;s++)
	{
		Side.credits[s]=0;
		Side.creditsextracted[s]=0;
		Side.creditsspent[s]=0;
		Side.units[s]=0;
		Side.unitsdead[s]=0;
		Side.sandfiltred[s]=0;
	}
	}

	static public void DeclareForAll(int state)
	{
	// Each unordered pair is visited twice, once as (s1,s2) and once as (s2,s1), and a side is
	// never set against itself. Since Declare writes both directions, the repeat stores the same
	// value.
	for(int s1=0;s1<Side.maxsides;s1++)
	{
	for(int s2=0;s2<Side.maxsides;s2++)
	{
		if(s1!=s2)
		{
		Side.Declare(s1,s2,state);
		}
	}
	}
	}
	

	
	static public void Declare(int sideA,int sideB,int state)
	{
	// Both directions are written so the matrix stays symmetric, and lookups work with the sides
	// in either order.
	diplomaty[sideA,sideB]=state;
	diplomaty[sideB,sideA]=state;
	}
	
	static public bool InWarState(int sideA,int sideB)
	{
	if(diplomaty[sideA,sideB]<0){return true;}
	return false;
	}

	static public bool IsUnion(int sideA,int sideB)
	{
	if(diplomaty[sideA,sideB]>-1){return true;}
	return false;
	}
}

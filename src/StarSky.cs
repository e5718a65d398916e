/*
 * Builds a static starfield on a sphere around the camera using particle emitters. A 2×2 sprite
 * sheet is cut into four textures, each on its own emitter under a "Sky" parent object. Stars are
 * emitted once in Start, and Update keeps the parent centred on the main camera and slowly rolls
 * it.
 */
using UnityEngine;

public class StarSky : MonoBehaviour {

public Material starmaterial;
public Texture2D skyparticles;
public float scalefactor;

static private Texture2D[] skyparticle;
static private GameObject[] emitter;
static private GameObject sky;

void Start()
{
sky=new GameObject("Sky");

skyparticle=Tex.Slice(skyparticles,64,64,2,2);
emitter=new GameObject[skyparticle.Length];

	for(int n=0;n<skyparticle.Length;n++)
	{
	emitter[n]=Particles.MakeEmitter(starmaterial,ParticleRenderMode.Billboard,1,"Sky Emitter "+n);
	emitter[n].renderer.material.mainTexture=skyparticle[n];
	emitter[n].gameObject.transform.parent=sky.transform;
	}


// A fixed seed makes the star layout identical on every run. It also resets Unity's shared random
// state for whatever code runs afterwards.
Random.seed=0;
// There are 31 clusters of 19 random-walk steps each. Every step adds one small star to emitter 0,
// one large rotated glow at radius 3.2 to emitter 3, and four companions to emitter 1. That totals
// 589, 589 and 2356 particles.
for(int cs=0;cs<31;cs++)
{
	Vector3 delta=Random.insideUnitSphere.normalized*3*scalefactor;
	Vector3 delta2=Vector3.zero;
	Color col=new Color(Random.Range(0.7f,1),Random.Range(0.8f,1),Random.Range(0.95f,1));
	
	for(int c=0;c<19;c++)
	{
	delta2+=Random.insideUnitSphere.normalized*Random.Range(3f,7f)*scalefactor;
	// The walk position is projected onto a sphere of radius 3×scalefactor, so every star sits at
	// the same distance.
	Vector3 pos=(delta+delta2).normalized*3*scalefactor;		
	
	emitter[0].particleEmitter.Emit(pos,Vector3.zero,Random.Range(0.01f,0.02f)*scalefactor,0,col);
	emitter[3].particleEmitter.Emit((delta+delta2).normalized*3.2f*scalefactor,Vector3.zero,Random.Range(0.6f,1.2f)*scalefactor,0,col*1.2f,Random.Range(0,360),0);
	
		for(int p=0;p<4;p++)
		{
		Vector3 vel=Random.insideUnitSphere.normalized*Random.Range(0.3f,0.7f)*scalefactor;
		emitter[1].particleEmitter.Emit(pos+vel,Vector3.zero,Random.Range(0.01f,0.02f)*scalefactor,0,col);
		}
	}
}



}


void Update()
{
sky.transform.Rotate(Vector3.forward,.007f*Time.deltaTime);
// Following the camera's position but not its rotation keeps the stars from showing parallax, so
// they look infinitely far away.
sky.transform.position=Camera.main.transform.position;
}


}

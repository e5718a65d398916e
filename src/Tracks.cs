/*
 * Emits vehicle track marks from one shared particle emitter that Start creates. Add can only be
 * used after that.
 */
using UnityEngine;

public class Tracks : MonoBehaviour {

static private GameObject trackobj;
public Material trackmaterial;

void Start()
{
trackobj=Particles.MakeEmitter(trackmaterial,ParticleRenderMode.VerticalBillboard,1,"Truck Particles");
Particles.AddAnimation(trackobj,4,1,0);
}

static public void Add(float x,float y,float z,float r)
{
if(r==0){r=0.001f;}
// Each mark is 1.4 in size, lasts 10 seconds, sits 0.1 higher in z, and is rotated by r+45
// degrees.
trackobj.particleEmitter.Emit(new Vector3(x,y,z+0.1f),Vector3.zero,1.4f,10,Color.white,r+45,0);
}

}

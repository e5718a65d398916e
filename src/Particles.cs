/*
 * Builds legacy particle objects that show particles only when code calls Emit on them, and can
 * add sprite-sheet animation to one.
 */
using UnityEngine;

public class Particles : MonoBehaviour
{
	public static GameObject MakeEmitter(Material objmat, ParticleRenderMode prm, float scalefactor, string name)
	{
		GameObject obj = new GameObject();
		obj.name=name;
		ParticleRenderer pr = obj.AddComponent<ParticleRenderer>();
		pr.particleRenderMode = prm;
		pr.lengthScale=scalefactor;
		pr.maxParticleSize=10;
		ParticleEmitter pe = (ParticleEmitter) obj.AddComponent("EllipsoidParticleEmitter");
		// Automatic emission is off, so particles appear only through explicit Emit calls such as
		// the selection markers in Sel.
		pe.emit=false;
		// Particles are placed relative to the object transform.
		pe.useWorldSpace=false;
		obj.renderer.material = objmat;

		return obj;
	}
	
	/// <summary>
	/// The renderer must already exist, so this follows MakeEmitter; colour animation is off so
	/// particles keep their emitted colour.
	/// </summary>
	public static void AddAnimation(GameObject obj, int uvx, int uvy, float grow)
	{
		ParticleRenderer pr=obj.GetComponent<ParticleRenderer>();
		pr.uvAnimationXTile=uvx;
		pr.uvAnimationYTile=uvy;
		ParticleAnimator pa = obj.AddComponent<ParticleAnimator>();
		pa.sizeGrow=grow;
		pa.doesAnimateColor=false;
	}
}

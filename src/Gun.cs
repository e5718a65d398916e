/*
 * Simulates and draws projectiles in a pool of 100 slots held in parallel static arrays. Shoot
 * aims from a unit at the nearest point of its target and plays a sound. ShootTo claims the first
 * free slot and stores the start point, a unit direction and the remaining distance. Each frame,
 * Update clears the four projectile emitters, redraws every live shot, and moves it by its type's
 * speed. When a shot arrives, Update emits hit effects and damages the target, with the damage
 * reduced by the shot's distance from the target's body. Start creates the emitters that Update
 * and ExplodeAt rely on, so it must run first.
 */
using System;
using UnityEngine;

public class Gun : MonoBehaviour
{
    public Material lazermaterial;
    private GameObject lazerobj;
    public Material rocketmaterial;
    private GameObject rocketobj;
    public Material gunmaterial;
    private GameObject gunobj;
    public Material cannonmaterial;
    private GameObject cannonobj;

    public Material hitmaterial;
    public static GameObject hitobj;
    public Material smokematerial;
    public static GameObject smokeobj;
    public Material blacksmokematerial;
    public static GameObject blacksmokeobj;

    public Material cursormaterial;
    public static GameObject cursorobj;

    public Material wcursormaterial;
    public static GameObject wcursorobj;

    /// <summary>
    /// Pool capacity; when every slot is busy, ShootTo drops the new shot.
    /// </summary>
    static int maxlength = 100;
    public static bool[] alive = new bool[maxlength];
    /// <summary>
    /// Gun type 0–3 (laser, rocket, gun, cannon, judging by the emitters used); it indexes
    /// typedamage and typespeed.
    /// </summary>
    public static int[] type = new int[maxlength];
    public static int[] tid = new int[maxlength];
    public static Vector3[] pos = new Vector3[maxlength];
    public static float[] dist = new float[maxlength];
    /// <summary>
    /// Points from the target back toward the start, so movement subtracts it from pos.
    /// </summary>
    public static Vector3[] dir = new Vector3[maxlength];
    /// <summary>
    /// Per-rocket timer for smoke puffs.
    /// </summary>
    public static float[] emt = new float[maxlength];

    public static float[] typedamage = { 0.18f, 0.30f, 0.12f, 0.25f }; // how many dammage
    public static float[] typespeed = { 30, 6, 8, 5 }; // speed

    /// <summary>
    /// flight is the total distance at launch, used to shape the rocket arc; ppos is the rocket's
    /// previously drawn point.
    /// </summary>
    public static float[] flight = new float[maxlength];
    public static Vector3[] ppos = new Vector3[maxlength];

    // Use this for initialization
    void Start()
    {
        lazerobj = Particles.MakeEmitter(lazermaterial, ParticleRenderMode.Stretch, 50, "Lazer Particles");
        rocketobj = Particles.MakeEmitter(rocketmaterial, ParticleRenderMode.Stretch, 1, "Rocket Particles");
        gunobj = Particles.MakeEmitter(gunmaterial, ParticleRenderMode.Stretch, 3, "Gun Particles");
        cannonobj = Particles.MakeEmitter(cannonmaterial, ParticleRenderMode.Billboard, 1f, "Cannon Particles");

        hitobj = Particles.MakeEmitter(hitmaterial, ParticleRenderMode.Billboard, 1, "Hit Particles");
        Particles.AddAnimation(hitobj, 4, 4, 1.2f);
        smokeobj = Particles.MakeEmitter(smokematerial, ParticleRenderMode.Billboard, 1, "Smoke Particles");
        Particles.AddAnimation(smokeobj, 4, 4, 1.4f);
        blacksmokeobj = Particles.MakeEmitter(blacksmokematerial, ParticleRenderMode.Billboard, 1, "BlackSmoke Particles");
        Particles.AddAnimation(blacksmokeobj, 4, 4, 1.2f);

        cursorobj = Particles.MakeEmitter(cursormaterial, ParticleRenderMode.VerticalBillboard, 1, "Cursor Particles");
        Particles.AddAnimation(cursorobj, 4, 4, 1.05f);

        wcursorobj = Particles.MakeEmitter(wcursormaterial, ParticleRenderMode.VerticalBillboard, 1, "Warning Cursor Particles");
        Particles.AddAnimation(wcursorobj, 4, 2, 0);
    }

    // nearest point in square for Lazer shoot
    public static void NearestPoint(int i, int tid, ref float sx, ref float sy)
    {
        // Targets larger than one tile are aimed at the point of their square nearest the shooter:
        // the shooter's x and y are clamped into x..x+size-1 and y..y+size-1. Example: a target at
        // (10,10) of size 3 covers 10..12, so a shooter at (15,8) aims at (12,10).
        float typesize = Unit.typesize[Unit.type[tid]];
        sx = Unit.x[tid];
        sy = Unit.y[tid];

        if (typesize > 1)
        {
            typesize -= 1f;
            sx = Unit.x[i];
            if (sx > Unit.x[tid] + typesize)
            {
                sx = Unit.x[tid] + typesize;
            }
            if (sx < Unit.x[tid])
            {
                sx = Unit.x[tid];
            }
            sy = Unit.y[i];
            if (sy > Unit.y[tid] + typesize)
            {
                sy = Unit.y[tid] + typesize;
            }
            if (sy < Unit.y[tid])
            {
                sy = Unit.y[tid];
            }
        }
    }

    public static float NeedAngle(int i, int tid)
    {
        float sx = 0;
        float sy = 0;

        // Example: an aim point 1 unit along +x from the shooter gives 90 degrees; 1 unit along +y
        // gives 0.
        NearestPoint(i, tid, ref sx, ref sy);

        // Atan2(dx, dy) measures from the +y axis.
        return Mathf.Atan2(sx - Unit.x[i], sy - Unit.y[i]) * Mathf.Rad2Deg;
    }

    // shoot unit to unit
    public static void Shoot(int i, int tid)
    {
        float sx = 0;
        float sy = 0;

        NearestPoint(i, tid, ref sx, ref sy);
        // The shot starts 0.28 above the shooter and ends 0.25 above the target. The shooter
        // type's typehead picks both the gun type and the sound slot.
        ShootTo(tid, Unit.x[i], Unit.y[i], Unit.z[i] + 0.28f, sx, sy, Unit.z[tid] + 0.25f, Unit.typehead[Unit.type[i]]);
        Audio.Play(i, Unit.typehead[Unit.type[i]], 40);
    }

    // shoot to the ground
    public static void ShootTo(int trid, float sx, float sy, float sz, float tx, float ty, float tz, int guntype)
    {
        int i = 0;

        // Linear scan for the first free slot; ending with i equal to maxlength means the pool is
        // full.
        for (i = 0; i < maxlength; i++)
        {
            if (alive[i] == false) break;
        }
        if (i < maxlength)
        {
            // Types without a damage entry are rejected before the slot is marked alive, so the
            // slot stays free.
            if (guntype >= typedamage.Length)
            {
                return;
            }
            type[i] = guntype;
            tid[i] = trid;
            alive[i] = true;
            pos[i] = new Vector3(sx, sy, sz);
            Vector3 c = new Vector3(tx, ty, tz);
            Vector3 n = new Vector3(sx, sy, sz);

            if (type[i] == 1)
            {
                // The jitter goes into n, a copy of the start, not into pos. It therefore only
                // tilts dir and changes dist: the rocket leaves the true muzzle and lands up to
                // 0.5 off the aim point on each axis.
                n.x += UnityEngine.Random.Range(-0.5f, 0.5f);
                n.y += UnityEngine.Random.Range(-0.5f, 0.5f);
            }

            dir[i] = (n - c).normalized;
            dist[i] = Vector3.Distance(c, n);
            flight[i] = dist[i];
            // A rocket's first frame is stretched back along its flight.
            ppos[i] = pos[i] + dir[i];

            if (type[i] == 2)
            {
                // The gun's start offset is applied after dir and dist are fixed, so the whole
                // path shifts by up to 0.1 on each axis.
                pos[i].x += UnityEngine.Random.Range(-0.1f, 0.1f);
                pos[i].y += UnityEngine.Random.Range(-0.1f, 0.1f);
            }
        }
    }


    public static void ExplodeAt(Vector3 pos)
    {
        // Two hit particles: a bright core of size 1.2 and a faint glow of size 4 with a third of
        // the lifetime.
        hitobj.particleEmitter.Emit(pos, Vector3.zero, 1.2f, 0.25f, Color.white, UnityEngine.Random.Range(0f, 360f), 0f);
        hitobj.particleEmitter.Emit(pos, Vector3.zero, 4.0f, 0.25f / 3.0f, new Color(1.0f, 1.0f, 1.0f, 0.025f), UnityEngine.Random.Range(0f, 360f), 0f);
    }


    void Update()
    {
        // The projectile emitters keep no particles between frames; every live shot is re-emitted
        // from its current state.
        lazerobj.particleEmitter.ClearParticles();
        rocketobj.particleEmitter.ClearParticles();
        gunobj.particleEmitter.ClearParticles();
        cannonobj.particleEmitter.ClearParticles();


        // Used below as the lifetime argument of each rocket smoke puff.
        float trails = Settings.rockettrails;
        for (int i = 0; i < maxlength; i++)
        {
            if (alive[i] == true)
            {
                int ct = type[i];

                if (ct == 0)
                {
                    // Laser length is dist/50, capped at 0.05.
                    float ll = dist[i] / 50;
                    if (ll > 0.05f)
                    {
                        ll = 0.05f;
                    }
                    lazerobj.particleEmitter.Emit(pos[i], dir[i], ll, 0, Color.red);
                }
                else if (ct == 1)
                {
                    // The arc height is sin(π·dist/flight)·flight/8: zero at both ends and flight/8 at
                    // mid-flight. For example, flight 16 peaks 2 above the straight line.
                    Vector3 p = pos[i];
                    // parabolic rocket

                    p.z += Mathf.Sin(3.14f / flight[i] * dist[i]) * (flight[i] / 8);
                    // Each rocket particle is stretched along the line from its previous drawn
                    // point, so it follows the arc.
                    rocketobj.particleEmitter.Emit(p, (ppos[i] - p).normalized, 0.7f, 0, Color.white);
                    ppos[i] = p;


                    emt[i] += Time.deltaTime;

                    // One smoke puff is emitted each time the timer passes 0.02 s.
                    if (emt[i] > 0.02f)
                    {
                        emt[i] = 0;
                        smokeobj.particleEmitter.Emit(p, Vector3.zero, 0.54f, trails, Color.white, UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(-50f, 50f));
                    }

                }
                else if (ct == 2)
                {
                    gunobj.particleEmitter.Emit(pos[i], dir[i], 0.1f, 0, Color.white);
                }
                else if (ct == 3)
                {
                    cannonobj.particleEmitter.Emit(pos[i], dir[i], 0.08f, 0f, Color.white);
                }

                if (ct > 3)
                {
                    alive[i] = false;
                }

                // dir is unit length, so distemt equals dtime. A rocket at speed 6 with a 0.02 s
                // frame moves 0.12.
                float dtime = Time.deltaTime * typespeed[ct];

                float distemt = dir[i].sqrMagnitude * dtime;

                // On overshoot the shot stops 0.2 short of the end point, and dist drops below zero
                // so it lands this frame.
                if (distemt > dist[i]) // overshoot
                {
                    pos[i] -= dir[i] * (dist[i] - 0.2f);
                }
                else // normal simulation
                {
                    pos[i] -= dir[i] * dtime;
                }

                dist[i] -= distemt;

                // A remaining distance below 0.02 counts as arrival; the slot is freed and the
                // effects are emitted at pos.
                if (dist[i] < 0.02f)
                {
                    alive[i] = false;
                    // Effect size depends on type: the laser gets a small core with a red glow,
                    // rockets and cannons a large white burst, and the gun the smallest.
                    if (ct == 0)
                    {
                        hitobj.particleEmitter.Emit(pos[i], Vector3.zero, 0.2f, 0.25f, Color.white, UnityEngine.Random.Range(0f, 360f), 0f);
                        hitobj.particleEmitter.Emit(pos[i], Vector3.zero, 1.0f, 0.25f / 3.0f, new Color(1.0f, 0.0f, 0.0f, 0.1f), UnityEngine.Random.Range(0f, 360f), 0f);
                    }
                    else if ((ct == 1) || (ct == 3))
                    {
                        hitobj.particleEmitter.Emit(pos[i], Vector3.zero, 0.8f, 0.25f, Color.white, UnityEngine.Random.Range(0f, 360f), 0f);
                        hitobj.particleEmitter.Emit(pos[i], Vector3.zero, 3.2f, 0.25f / 3.0f, new Color(1.0f, 1.0f, 1.0f, 0.05f), UnityEngine.Random.Range(0f, 360f), 0f);
                    }
                    else if (ct == 2)
                    {
                        hitobj.particleEmitter.Emit(pos[i], Vector3.zero, 0.15f, 0.25f, Color.white, UnityEngine.Random.Range(0f, 360f), 0f);
                        hitobj.particleEmitter.Emit(pos[i], Vector3.zero, 0.8f, 0.25f / 3.0f, new Color(1.0f, 1.0f, 1.0f, 0.08f), UnityEngine.Random.Range(0f, 360f), 0f);
                    }


                    // Only targets with hp above zero take damage.
                    if (Unit.hp[tid[i]] > 0)
                    {
                        // Damage falls off by a tenth of the miss distance. Example: a cannon
                        // (0.25) landing 1.0 from the body deals 0.15; from 2.5 or further it
                        // deals nothing.
                        float distdamage = Vector3.Distance(pos[i], Unit.bodytf[tid[i]].position) / 10;

                        if (typedamage[type[i]] > distdamage)
                        {
                            Unit.Damage(tid[i], typedamage[type[i]] - distdamage);

                            if (ct == 0)
                            {
                                // A laser hit also adds 0.2 to the target's Unit.lst.
                                Unit.lst[tid[i]] += 0.2f;
                            }
                        }
                    }
                }
            }
        }
    }
}

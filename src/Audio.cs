/*
 * Plays one-shot positional sound effects for units, with a minimum repeat interval per sound
 * slot. Awake copies the inspector clip list into static arrays so that the static Play can reach
 * them, which means Awake must run before any call to Play. Play measures the unit's distance to
 * the main camera. If the unit is within 36 and the slot's interval has passed, Play records the
 * time and distance and spawns a temporary AudioSource at the unit's coordinates.
 */
using UnityEngine;

public class Audio : MonoBehaviour
{
    public AudioClip[] sounds;
    public static AudioClip[] stsounds = null;

    // time when sounds shot
    public static float[] soundrep = { 0.2f, 0.3f, 0.2f, 0.4f };

    // when sounds shot
    public static float[] soundw = null;

    // distance when sounds shot
    public static float[] soundld = null;

    public static void SetVolume(float level)
    {
        AudioListener.volume = level;
    }

    public static AudioSource PlayAudioClip(AudioClip clip, Vector3 position, float volume)
    {
        GameObject go = new GameObject("Sound shoot " + clip.name);
        go.transform.position = position;
        AudioSource _audioSource = go.AddComponent<AudioSource>();
        _audioSource.rolloffMode = AudioRolloffMode.Linear;
        _audioSource.maxDistance = 36;
        _audioSource.clip = clip;
        _audioSource.volume = volume;
        _audioSource.loop = false;
        _audioSource.Play();
        // The object's lifetime is the clip length multiplied by the current Time.timeScale.
        Destroy(go, clip.length * Time.timeScale);
        return _audioSource;
    }


    void Awake()
    {
        // soundw and soundld are sized to the clip list, but Play indexes them only with slots 0
        // to 3, so at least four clips must be assigned.
        stsounds = new AudioClip[sounds.Length];
        soundw = new float[sounds.Length];
        soundld = new float[sounds.Length];
        for (int i = 0; i < stsounds.Length; i++)
        {
            stsounds[i] = sounds[i];
        }
    }
    // Update is called once per frame
    void Update()
    {


    }

    public static void Play(int id, int st, float range_)
    {
        // Only slots 0 to 3 are accepted, one for each entry of soundrep; any other slot returns
        // silently.
        if (st < 0 || st > 3)
        {
            return;
        }

        // range of sound
        float range = Vector3.Distance(Unit.bodytf[id].position, Camera.main.transform.position);

        // Example: slot 1 has an interval of 0.3; if it last played at 10.0, a new request plays
        // only once unscaled time passes 10.3. Sources 36 or more away are skipped.
        if (range < 36 && Time.unscaledTime - soundrep[st] > soundw[st])
        {
            soundld[st] = range;
            soundw[st] = Time.unscaledTime;
            PlayAudioClip(stsounds[st], new Vector3(Unit.x[id], Unit.y[id], Unit.z[id]), 1);
        }
    }
}

/*
 * Plays a click sound at the camera position on every frame in which a touch begins or the left
 * mouse button is pressed while an IMGUI control holds hotControl. PlayAudioClip spawns a
 * temporary AudioSource for each click.
 */
using UnityEngine;

public class GuiAudio : MonoBehaviour
{
    public AudioClip clicksound;

    public static AudioSource PlayAudioClip(AudioClip clip, Vector3 position, float volume)
    {
        GameObject go = new GameObject("Sound");
        go.transform.position = position;
        AudioSource _audioSource = go.AddComponent<AudioSource>();
        _audioSource.rolloffMode = AudioRolloffMode.Linear;
        _audioSource.maxDistance = 36;
        _audioSource.clip = clip;
        _audioSource.volume = volume;
        _audioSource.loop = false;
        // timeScale is set to 1 while the clip starts and while its lifetime is computed, so
        // Destroy gets the plain clip length. The old value is restored afterwards.
        float tsc = Time.timeScale;
        Time.timeScale = 1;
        _audioSource.Play();
        Destroy(go, clip.length * Time.timeScale);
        Time.timeScale = tsc;
        return _audioSource;
    }

    // Update is called once per frame
    void Update()
    {
        bool gclick = false;

        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                gclick = true;
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            gclick = true;
        }

        // A non-zero hotControl means a GUI control captured this press, so clicks on empty screen
        // stay silent.
        if (gclick && GUIUtility.hotControl != 0)
        {
            PlayAudioClip(clicksound, Camera.main.transform.position, 0.8f);
        }
    }
}

/*
 * Drives the main camera each frame from keyboard and single-finger touch input, and keeps the
 * camera state in static fields. Arrow keys pan campos across the map relative to the current yaw;
 * holding right Control makes them change yaw and pitch instead. A drag with finger 0 shifts
 * campos by the difference between the world point under the touch start and the one under the
 * current touch. After clamping, Update rebuilds the camera transform from campos, yaw, pitch and
 * distance, then writes the resulting camera position back into campos.
 */
using UnityEngine;

public class Cam : MonoBehaviour
{
    public static Vector3 campos;
    public static Vector2 camrot;

    public static float camdist = 15.0f;
    public static float fov = 50.0f;

    public static void SetDefault()
    {
        camrot.x = 0.0f;
        camrot.y = 20.0f;
        camdist = 14.0f;
    }

    /// <summary>
    /// World point under finger 0 when its touch began, used as the drag anchor.
    /// </summary>
    private Vector3 touchpos;
    /// <summary>
    /// Touches begun minus touches ended or cancelled; dragging applies only while it is non-zero.
    /// </summary>
    private int fingers = 0;


    // Use this for initialization
    void Start()
    {
        Camera.main.fieldOfView = fov;

        SetDefault();
    }

    // Update is called once per frame
    void Update()
    {
        // camera move
        float camspeed = 15;
        // Unscaled delta time keeps the camera speed independent of Time.timeScale, which other
        // code can raise as high as 99.
        float v = camspeed * Time.unscaledDeltaTime;

        // rotations
        if (Input.GetKey(KeyCode.RightControl))
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                // Yaw turns at 10·v (150 degrees per second) and pitch at 5·v (75 degrees per
                // second).
                camrot.x = camrot.x - v * 10;
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                camrot.x = camrot.x + v * 10;
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                camrot.y = camrot.y - v * 5;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                camrot.y = camrot.y + v * 5;
            }
        }
        else
        {
            // golden rotation
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                // Arrows pan along the map relative to the current yaw. At yaw 0, left moves x by -v
                // and leaves y as it is.
                campos.x = campos.x - v * Mathf.Cos(Mathf.Deg2Rad * camrot.x);
                campos.y = campos.y + v * Mathf.Sin(Mathf.Deg2Rad * camrot.x);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                campos.x = campos.x + v * Mathf.Cos(Mathf.Deg2Rad * camrot.x);
                campos.y = campos.y - v * Mathf.Sin(Mathf.Deg2Rad * camrot.x);
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                campos.x = campos.x - v * Mathf.Sin(Mathf.Deg2Rad * camrot.x);
                campos.y = campos.y - v * Mathf.Cos(Mathf.Deg2Rad * camrot.x);
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                campos.x = campos.x + v * Mathf.Sin(Mathf.Deg2Rad * camrot.x);
                campos.y = campos.y + v * Mathf.Cos(Mathf.Deg2Rad * camrot.x);
            }
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                fingers++;

                // The anchor is taken only for finger 0, when no GUI control holds the input and
                // Sel.showRect is false.
                if (Input.GetTouch(i).fingerId == 0 && GUIUtility.hotControl == 0 && !Sel.showRect)
                {
                    Vector3 vec;
                    vec.x = Input.GetTouch(i).position.x;
                    vec.y = Input.GetTouch(i).position.y;
                    vec.z = camdist;
                    touchpos = Camera.main.ScreenToWorldPoint(vec);
                }
            }

            if (Input.GetTouch(i).phase == TouchPhase.Moved || Input.GetTouch(i).phase == TouchPhase.Stationary)
            {
                if (fingers != 0)
                {
                    if (Input.GetTouch(i).fingerId == 0 && GUIUtility.hotControl == 0 && !Sel.showRect)
                    {
                        Vector3 vec;
                        vec.x = Input.GetTouch(i).position.x;
                        vec.y = Input.GetTouch(i).position.y;
                        vec.z = camdist;
                        // Shifting by anchor minus current point keeps the world point under the
                        // finger fixed while dragging.
                        campos += touchpos - Camera.main.ScreenToWorldPoint(vec);
                    }
                }
            }

            if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
            {
                fingers--;
            }
        }

        // Pitch stays within 0–60 degrees, pan within 0..Map.size on both axes, and distance
        // within 1.5–30.
        camrot.y = Mathf.Clamp(camrot.y, 0.0f, 60.0f);
        campos.x = Mathf.Clamp(campos.x, 0, Map.size);
        campos.y = Mathf.Clamp(campos.y, 0, Map.size);
        camdist = Mathf.Clamp(camdist, 1.5f, 30.0f);

        // calc for screenshot
        float distoffset = campos.z / Mathf.Sin(Mathf.Deg2Rad * (90 - camrot.y));

        Camera.main.transform.position = campos;
        Camera.main.transform.rotation = Quaternion.Euler(0, 180, 180 + camrot.x);
        Camera.main.transform.Rotate(Vector3.left, camrot.y, Space.Self);
        // distoffset is campos.z divided by cos(pitch), so the back-translation is shortened by
        // the slant length that campos.z represents. Example: at pitch 60 with campos.z 2,
        // distoffset is 4.
        Camera.main.transform.Translate(Vector3.back * (camdist - distoffset), Space.Self);
        campos = Camera.main.transform.position;


        float orthomodifier = 100f / Camera.main.fieldOfView;
        // Orthographic size equals camdist·fov/100; at fov 50 and camdist 14 it is 7.
        Camera.main.orthographicSize = camdist / orthomodifier;
    }
}

/*
 * Sets the main camera's orthographic size once in Awake from the screen's aspect ratio, so that
 * narrower screens get a larger vertical view. Start and Update do nothing.
 */
using UnityEngine;

public class ResizeCameraSize : MonoBehaviour
{
    void Awake()
    {
        // The first band is open at both ends and the others are (lower, upper]. For example, 16:9
        // (aspect 1.778) gives 5.0 and 4:3 (1.333) gives 6.6. An aspect of 1.8 or more, or of 1.25
        // or less, falls to 5.5.
        if (Camera.main.aspect < 1.8f && Camera.main.aspect > 1.75f)
        {
            Camera.main.orthographicSize = 5.0f;
        }
        else if (Camera.main.aspect <= 1.75f && Camera.main.aspect > 1.65f)
        {
            Camera.main.orthographicSize = 5.4f;
        }
        else if (Camera.main.aspect <= 1.65f && Camera.main.aspect > 1.55f)
        {
            Camera.main.orthographicSize = 5.60f;
        }
        else if (Camera.main.aspect <= 1.55f && Camera.main.aspect > 1.35f)
        {
            Camera.main.orthographicSize = 6.0f;
        }
        else if (Camera.main.aspect <= 1.35f && Camera.main.aspect > 1.25f)
        {
            Camera.main.orthographicSize = 6.60f;
        }
        else
        {
            Camera.main.orthographicSize = 5.5f;
        }

    }

    void Start() { }

    void Update() { }
}

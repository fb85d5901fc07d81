using UnityEngine;

/// <summary>
/// Keeps a running average of the frame rate, smoothed over about one second of frames at the
/// target rate.
/// </summary>
public class Fps : MonoBehaviour
{
    /// <summary>
    /// Target frame rate, set by UIManager to 30 or 60.
    /// </summary>
    public int fps = 60;
    public float currentAverageFps;

    void Update()
    {
        if (Time.unscaledDeltaTime > 0 && fps > 0)
        {
            // Each frame moves the average 1/fps of the way to this frame's rate.
            currentAverageFps += (1f / Time.unscaledDeltaTime - currentAverageFps) / fps;
        }
    }
}

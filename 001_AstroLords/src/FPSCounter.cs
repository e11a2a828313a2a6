/*
 * Frames per second, measured over intervals of updateInterval seconds of real time; Update is
 * called once per frame by its owner.
 */
using UnityEngine;

public class FPSCounter
{
    public float updateInterval = 0.5f;

    private int _frames;
    private float _intervalStart = -1f;

    /// <summary>
    /// The rate over the last finished interval; 0 until one has finished.
    /// </summary>
    public float FPS { get; private set; }

    public void Update()
    {
        float now = Time.realtimeSinceStartup;
        if (_intervalStart < 0f)
        {
            _intervalStart = now;
            _frames = 0;
            return;
        }

        ++_frames;
        float elapsed = now - _intervalStart;
        if (elapsed >= updateInterval && elapsed > 0f)
        {
            FPS = _frames / elapsed;
            _frames = 0;
            _intervalStart = now;
        }
    }
}

/*
 * The game's access to the engine's input. Update (once a frame, from MonoBehaviourInstance) takes
 * the frame's touches, so that touchCount, touches and GetTouch agree within the frame; keys, mouse
 * and axes are read from the engine as they are.
 */
using UnityEngine;

public static class AstroInput
{
    private static Touch[] _touches = new Touch[0];

    public static void Update()
    {
        _touches = Input.touches;
    }

    public static Touch[] touches
    {
        get { return _touches; }
    }

    public static int touchCount
    {
        get { return _touches.Length; }
    }

    public static Touch GetTouch(int index)
    {
        return _touches[index];
    }

    public static Vector3 mousePosition
    {
        get { return Input.mousePosition; }
    }

    public static bool anyKey
    {
        get { return Input.anyKey; }
    }

    public static bool anyKeyDown
    {
        get { return Input.anyKeyDown; }
    }

    public static string inputString
    {
        get { return Input.inputString; }
    }

    public static float GetAxis(string axisName)
    {
        return Input.GetAxis(axisName);
    }

    public static bool GetKey(KeyCode key)
    {
        return Input.GetKey(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return Input.GetKeyDown(key);
    }

    public static bool GetKeyUp(KeyCode key)
    {
        return Input.GetKeyUp(key);
    }

    public static bool GetMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    public static bool GetMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    public static bool GetMouseButtonUp(int button)
    {
        return Input.GetMouseButtonUp(button);
    }
}

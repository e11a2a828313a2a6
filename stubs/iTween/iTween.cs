// Stands in for iTween, the tweening library for Unity: each tween is an iTween component on its target that steps on the engine's frame loop; the path helpers compute at once.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    const float DefaultTime = 1f;

    string kind;
    float duration;
    float elapsed;
    bool stopped;
    Func<float, float> ease;
    Action<float> apply;
    string onComplete;
    GameObject onCompleteTarget;

    /// <summary>Key/value pairs, in order, as one table of tween arguments.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash needs an even number of arguments (key, value, ...).");
            return table;
        }
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    // ---- scale ----

    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        ScaleFrom(target, Hash("scale", scale, "time", time));
    }

    /// <summary>Jumps to the given scale ("scale" or "x"/"y"/"z") and returns to the current one.</summary>
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        if (!CheckTarget(target, "ScaleFrom")) return;
        var t = target.transform;
        Vector3 end = t.localScale;
        Vector3 start = VectorArg(args, "scale", end);
        t.localScale = start;
        Launch(target, "scale", args, Ease(args), p => t.localScale = Lerp(start, end, p));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        if (!CheckTarget(target, "ScaleTo")) return;
        var t = target.transform;
        Vector3 start = t.localScale;
        Vector3 end = VectorArg(args, "scale", start);
        Launch(target, "scale", args, Ease(args), p => t.localScale = Lerp(start, end, p));
    }

    // ---- rotation (world Euler angles: "rotation" or "x"/"y"/"z") ----

    public static void RotateFrom(GameObject target, Hashtable args)
    {
        if (!CheckTarget(target, "RotateFrom")) return;
        var t = target.transform;
        Quaternion end = t.rotation;
        Quaternion start = Quaternion.Euler(VectorArg(args, "rotation", t.eulerAngles));
        t.rotation = start;
        Launch(target, "rotate", args, Ease(args), p => t.rotation = Quaternion.Slerp(start, end, p));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        if (!CheckTarget(target, "RotateTo")) return;
        var t = target.transform;
        Quaternion start = t.rotation;
        Quaternion end = Quaternion.Euler(VectorArg(args, "rotation", t.eulerAngles));
        Launch(target, "rotate", args, Ease(args), p => t.rotation = Quaternion.Slerp(start, end, p));
    }

    // ---- punches and shakes: a fading swing around where the object was ----

    public static void PunchPosition(GameObject target, Hashtable args)
    {
        if (!CheckTarget(target, "PunchPosition")) return;
        var t = target.transform;
        Vector3 rest = t.localPosition;
        Vector3 amount = VectorArg(args, "amount", Vector3.zero);
        Launch(target, "punchposition", args, Linear, p => t.localPosition = rest + amount * Punch(p));
    }

    public static void PunchRotation(GameObject target, Vector3 amount, float time)
    {
        if (!CheckTarget(target, "PunchRotation")) return;
        var t = target.transform;
        Quaternion rest = t.localRotation;
        Launch(target, "punchrotation", Hash("time", time), Linear, p => t.localRotation = rest * Quaternion.Euler(amount * Punch(p)));
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        if (!CheckTarget(target, "PunchScale")) return;
        var t = target.transform;
        Vector3 rest = t.localScale;
        Launch(target, "punchscale", Hash("time", time), Linear, p => t.localScale = rest + amount * Punch(p));
    }

    public static void ShakeScale(GameObject target, Vector3 amount, float time)
    {
        if (!CheckTarget(target, "ShakeScale")) return;
        var t = target.transform;
        Vector3 rest = t.localScale;
        Launch(target, "shakescale", Hash("time", time), Linear, p =>
        {
            var jolt = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            t.localScale = p >= 1f ? rest : rest + Vector3.Scale(amount, jolt) * (1f - p);
        });
    }

    // ---- audio: the volume of the target's AudioSource (the engine stand-in's AudioSource has no pitch) ----

    public static void AudioFrom(GameObject target, float volume, float pitch, float time)
    {
        if (!CheckTarget(target, "AudioFrom")) return;
        var source = target.GetComponent<AudioSource>();
        if (source == null)
        {
            Debug.LogError("iTween.AudioFrom: " + target.name + " has no AudioSource.");
            return;
        }
        // The pitch argument is ignored, whereas iTween tweens the source's pitch along with its
        // volume.
        float end = source.volume;
        source.volume = volume;
        Launch(target, "audio", Hash("time", time), EaseOutExpo, p => source.volume = Mathf.Lerp(volume, end, p));
    }

    public static void AudioTo(GameObject target, float volume, float pitch, float time)
    {
        if (!CheckTarget(target, "AudioTo")) return;
        var source = target.GetComponent<AudioSource>();
        if (source == null)
        {
            Debug.LogError("iTween.AudioTo: " + target.name + " has no AudioSource.");
            return;
        }
        // Pitch is again left as it is.
        float start = source.volume;
        Launch(target, "audio", Hash("time", time), EaseOutExpo, p => source.volume = Mathf.Lerp(start, volume, p));
    }

    // ---- paths: a smooth curve through the nodes' positions, percent from 0 (first node) to 1 (last) ----

    public static Vector3 PointOnPath(Transform[] path, float percent)
    {
        if (path == null || path.Length == 0) return Vector3.zero;
        int n = path.Length;
        if (n == 1) return path[0].position;
        var nodes = new Vector3[n + 2];
        for (int i = 0; i < n; i++)
        {
            nodes[i + 1] = path[i].position;
        }
        nodes[0] = nodes[1] * 2f - nodes[2];
        nodes[n + 1] = nodes[n] * 2f - nodes[n - 1];

        int segments = n - 1;
        float u = Mathf.Clamp01(percent) * segments;
        int s = Math.Min((int)u, segments - 1);
        float f = u - s;
        Vector3 p0 = nodes[s], p1 = nodes[s + 1], p2 = nodes[s + 2], p3 = nodes[s + 3];
        return 0.5f * (2f * p1
                       + (p2 - p0) * f
                       + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (f * f)
                       + (3f * p1 - p0 - 3f * p2 + p3) * (f * f * f));
    }

    public static void PutOnPath(GameObject target, Transform[] path, float percent)
    {
        if (!CheckTarget(target, "PutOnPath")) return;
        if (path == null || path.Length == 0) return;
        target.transform.position = PointOnPath(path, percent);
    }

    /// <summary>Turns the target part of the way toward facing the point: all of it in <paramref name="time"/> seconds at this frame's pace.</summary>
    public static void LookUpdate(GameObject target, Vector3 looktarget, float time)
    {
        if (!CheckTarget(target, "LookUpdate")) return;
        var t = target.transform;
        Vector3 direction = looktarget - t.position;
        if (direction.sqrMagnitude < 1e-12f) return;
        Quaternion look = Quaternion.LookRotation(direction);
        t.rotation = time > 0f ? Quaternion.Slerp(t.rotation, look, Time.deltaTime / time) : look;
    }

    /// <summary>An editor gizmo: nothing is drawn.</summary>
    public static void DrawPath(Transform[] path, Color color)
    {
    }

    // ---- the running tween ----

    static void Launch(GameObject target, string kind, Hashtable args, Func<float, float> ease, Action<float> apply)
    {
        // A new tween of a kind replaces the one of that kind already running on the object.
        foreach (var running in target.GetComponents<iTween>())
        {
            if (running.kind == kind) running.Halt();
        }
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        // Only "time", "oncomplete" and "oncompletetarget" are read here, besides the values each
        // caller takes; iTween's "delay", "looptype", "oncompleteparams", "onstart", "onupdate"
        // and "ignoretimescale" are ignored, so a tween starts at once, plays once and sends its
        // completion message with no argument.
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : DefaultTime;
        tween.ease = ease;
        tween.apply = apply;
        tween.onComplete = args["oncomplete"] as string;
        tween.onCompleteTarget = args.ContainsKey("oncompletetarget") ? args["oncompletetarget"] as GameObject : target;
    }

    void Halt()
    {
        stopped = true;
        Destroy(this);
    }

    void Update()
    {
        if (stopped || apply == null) return;
        elapsed += Time.deltaTime;
        bool done = elapsed >= duration;
        apply(done ? 1f : ease(elapsed / duration));
        if (!done) return;
        Halt();
        if (onComplete != null && onCompleteTarget != null)
        {
            onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
        }
    }

    static bool CheckTarget(GameObject target, string call)
    {
        if (target != null) return true;
        Debug.LogError("iTween." + call + ": the target is null.");
        return false;
    }

    static Vector3 VectorArg(Hashtable args, string key, Vector3 fallback)
    {
        // A Transform given for the key is not read and the fallback is used, whereas iTween takes
        // the matching value from that Transform; an "x", "y" or "z" entry still overrides one
        // axis either way.
        Vector3 v = args[key] is Vector3 ? (Vector3)args[key] : fallback;
        if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float p)
    {
        return a + (b - a) * p;
    }

    /// <summary>
    /// Only "linear" is told apart, by the value's string form; every other ease type iTween offers
    /// eases out exponentially here, and so does a missing one, which matches iTween's default.
    /// </summary>
    static Func<float, float> Ease(Hashtable args)
    {
        object name = args["easetype"];
        if (name == null) return EaseOutExpo;
        if (string.Equals(name.ToString(), "linear", StringComparison.OrdinalIgnoreCase)) return Linear;
        Debug.LogWarning("iTween: ease type " + name + " is not stood in for; easing out instead.");
        return EaseOutExpo;
    }

    static float Linear(float p)
    {
        return p;
    }

    // Fast at first, settling at the end.
    static float EaseOutExpo(float p)
    {
        return 1f - Mathf.Pow(2f, -10f * p);
    }

    // Out to the full amount and back, swinging ever less, at rest when p reaches 1.
    static float Punch(float p)
    {
        return p >= 1f ? 0f : Mathf.Sin(p * Mathf.PI * 6f) * (1f - p);
    }
}

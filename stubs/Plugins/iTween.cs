// Stand-in for iTween 2.0 (tweening): each tween is an iTween component on its target, advanced every frame by Time.deltaTime, its callbacks sent by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInOutQuad, easeOutExpo, easeInOutExpo, easeInCirc, easeInOutCirc }
    public enum LoopType { none, loop }
    public enum NamedValueColor { _Color }

    static readonly List<iTween> live = new List<iTween>();
    static float steppedAt = -1;
    float launchedAt;

    /// <summary>Host: tweens that will end by themselves (not looping) and can run (enabled, on an active object).</summary>
    public static int Running
    {
        get { return live.Count(t => t != null && t.args != null && t.loopType == LoopType.none && t.isActiveAndEnabled); }
    }

    /// <summary>Seconds to wait before the tween (re)starts; read again before each loop.</summary>
    public float delay;

    string kind, method;
    Hashtable args;
    float time, elapsed;
    EaseType easeType;
    LoopType loopType;
    bool running, prepared;
    Vector3 from, to;
    Quaternion startRotation;
    Renderer[] renderers;
    float[] fromAlpha;
    float toAlpha;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static string GenerateID()
    {
        return Guid.NewGuid().ToString("N");
    }

    /// <summary>Gets a GameObject ready for tweens; nothing to prepare here.</summary>
    public static void Init(GameObject target) { }

    /// <summary>Stops the tweens on target, and on its children with includechildren.</summary>
    public static void Stop(GameObject target, bool includechildren)
    {
        foreach (iTween t in live.ToArray())
            if (t != null && (t.gameObject == target || includechildren && t.transform.IsChildOf(target.transform))) { t.args = null; Destroy(t); }
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
    public static void ScaleAdd(GameObject target, Hashtable args) { Launch(target, args, "scale", "add"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "rotate", "add"); }
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "color", "to"); }

    /// <summary>The values given are where the object starts (set at once); it then tweens back to where it was.</summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        bool local = Get(args, "islocal", false);
        Transform tr = target.transform;
        Vector3 back = local ? tr.localPosition : tr.position;
        Vector3 start = Target(args, "position", back);
        if (local) tr.localPosition = start; else tr.position = start;
        Launch(target, Without(args, "position", back), "move", "to");
    }

    public static void RotateFrom(GameObject target, Hashtable args)
    {
        Vector3 back = target.transform.eulerAngles;
        target.transform.eulerAngles = Target(args, "rotation", back);
        Launch(target, Without(args, "rotation", back), "rotate", "to");
    }

    static Hashtable Without(Hashtable args, string key, Vector3 value)
    {
        var copy = new Hashtable(args);
        copy.Remove("x"); copy.Remove("y"); copy.Remove("z");
        copy[key] = value;
        return copy;
    }

    static void Launch(GameObject target, Hashtable args, string kind, string method)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.method = method;
        t.args = args;
        t.time = Get(args, "time", 1f);
        t.delay = Get(args, "delay", 0f);
        t.easeType = Get(args, "easetype", EaseType.easeOutExpo);
        t.loopType = Get(args, "looptype", LoopType.none);
        t.launchedAt = Time.time;
        live.Add(t);
    }

    void OnDestroy()
    {
        live.Remove(this);
    }

    /// <summary>
    /// The first tween to get its frame advances them all, in the order they were launched, so tweens that end in the
    /// same frame send their callbacks in that order (Navigation's outgoing page first, then the incoming one).
    /// </summary>
    void Update()
    {
        if (steppedAt == Time.time) return;
        steppedAt = Time.time;
        foreach (iTween t in live.ToArray())
            if (t != null && t.launchedAt < Time.time && t.isActiveAndEnabled) t.Step();
    }

    void Step()
    {
        if (args == null) return;
        float dt = Time.deltaTime;
        if (!running)
        {
            delay -= dt;
            if (delay > 0) return;
            dt = -delay;
            delay = 0;
            Begin();
        }
        elapsed += dt;
        float p = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        Apply(Ease(p));
        CallBack("onupdate");
        if (p < 1) return;
        CallBack("oncomplete");
        if (loopType == LoopType.none) { Destroy(this); args = null; return; }
        Apply(0);
        running = false;
    }

    /// <summary>Reads the start values, stops an older tween of the same kind and method on the object, and sends onstart.</summary>
    void Begin()
    {
        running = true;
        elapsed = 0;
        if (!prepared) // loops restart from the same values
        {
            prepared = true;
            foreach (iTween other in GetComponentsInChildren<iTween>(true).Where(o => o.gameObject == gameObject))
                if (other != this && other.running && other.kind == kind && other.method == method) { other.args = null; Destroy(other); }
            bool local = Get(args, "islocal", false);
            Transform tr = transform;
            startRotation = tr.rotation;
            switch (kind)
            {
                case "move":
                    from = method == "add" ? tr.position : local ? tr.localPosition : tr.position;
                    to = method == "add" ? Amount() : Target(args, "position", from);
                    break;
                case "scale":
                    from = tr.localScale;
                    to = method == "add" ? from + Amount() : Target(args, "scale", from);
                    break;
                case "rotate":
                    from = tr.eulerAngles;
                    to = method == "add" ? Amount() : Target(args, "rotation", from);
                    if (method == "to") to = from + new Vector3(Turn(from.x, to.x), Turn(from.y, to.y), Turn(from.z, to.z));
                    break;
                case "color":
                    renderers = (Get(args, "includechildren", true) ? GetComponentsInChildren<Renderer>(true) : new[] { GetComponent<Renderer>() })
                        .Where(r => r != null).ToArray();
                    fromAlpha = renderers.Select(r => r.material.color.a).ToArray();
                    toAlpha = Get(args, "amount", 0f); // both FadeTo calls give "amount", which iTween takes before "alpha"
                    break;
            }
        }
        CallBack("onstart");
    }

    /// <summary>The shortest turn, in degrees, from angle a to angle b.</summary>
    static float Turn(float a, float b)
    {
        float d = (b - a) % 360;
        return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
    }

    Vector3 Amount()
    {
        return new Vector3(Get(args, "x", 0f), Get(args, "y", 0f), Get(args, "z", 0f));
    }

    void Apply(float e)
    {
        Transform tr = transform;
        bool local = Get(args, "islocal", false);
        Vector3 now = from + (to - from) * e;
        switch (kind + method)
        {
            case "moveto":
                if (local) tr.localPosition = now; else tr.position = now;
                break;
            case "moveadd":
                tr.position = from + startRotation * to * e;
                break;
            case "scaleto":
            case "scaleadd":
                tr.localScale = now;
                break;
            case "rotateto":
                tr.eulerAngles = now;
                break;
            case "rotateadd":
                tr.rotation = startRotation * Quaternion.Euler(to * e);
                break;
            case "colorto":
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i] == null) continue;
                    Color c = renderers[i].material.color;
                    c.a = fromAlpha[i] + (toAlpha - fromAlpha[i]) * e;
                    renderers[i].material.color = c;
                }
                break;
        }
    }

    /// <summary>Sends the method named by args[name] to args[name + "target"] (default: this object) with args[name + "params"].</summary>
    void CallBack(string name)
    {
        string message = Get<string>(args, name, null);
        if (string.IsNullOrEmpty(message)) return;
        GameObject target = Get<GameObject>(args, name + "target", null) ?? gameObject;
        target.SendMessage(message, args[name + "params"], SendMessageOptions.DontRequireReceiver);
    }

    float Ease(float p)
    {
        switch (easeType)
        {
            case EaseType.linear: return p;
            case EaseType.easeInOutQuad: return p < 0.5f ? 2 * p * p : -1 + (4 - 2 * p) * p;
            case EaseType.easeOutExpo: return p >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * p);
            case EaseType.easeInOutExpo:
                if (p <= 0 || p >= 1) return p;
                return p < 0.5f ? Mathf.Pow(2, 20 * p - 10) / 2 : (2 - Mathf.Pow(2, -20 * p + 10)) / 2;
            case EaseType.easeInCirc: return 1 - Mathf.Sqrt(1 - p * p);
            default: return p < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * p * p)) / 2 : (Mathf.Sqrt(1 - (2 * p - 2) * (2 * p - 2)) + 1) / 2;
        }
    }

    /// <summary>A Vector3 under key, else current with the "x", "y", "z" given replaced.</summary>
    static Vector3 Target(Hashtable args, string key, Vector3 current)
    {
        if (args[key] is Vector3) return (Vector3)args[key];
        return new Vector3(Get(args, "x", current.x), Get(args, "y", current.y), Get(args, "z", current.z));
    }

    static T Get<T>(Hashtable args, string key, T otherwise)
    {
        object v = args[key];
        if (v == null) return otherwise;
        if (v is T) return (T)v;
        return (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }
}

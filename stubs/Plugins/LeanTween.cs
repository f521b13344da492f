// Stand-in for LeanTween 2 (tweening): tweens described by LTDescr, advanced every frame by Time.deltaTime from a hidden LeanTween object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only two ease types exist here, while LeanTween's own LeanTweenType has many more (such as
/// easeInQuad and easeInOutQuad), so code that names any other ease will not compile against this
/// stub.
/// </summary>
public enum LeanTweenType { linear, easeOutQuad }

public class LTDescr
{
    public int id;
    /// <summary>The tweened transform; null once the tween has ended or been cancelled.</summary>
    public Transform trans;
    internal float time, delay, passed;
    internal bool started;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action begin;
    internal Action<float> apply;
    Action onComplete;
    Action<object> onCompleteObject;
    object onCompleteParam;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; return this; }
    public LTDescr setOnCompleteParam(object param) { onCompleteParam = param; return this; }

    internal void Complete()
    {
        if (onComplete != null) onComplete();
        if (onCompleteObject != null) onCompleteObject(onCompleteParam);
    }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween driver;
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    /// <summary>Host: tweens animating now (past their delay, on a live object).</summary>
    public static int Running
    {
        get { return tweens.Count(t => t.started && t.trans != null); }
    }

    /// <summary>
    /// Unlike LeanTween, whose init sets a maximum number of simultaneous tweens (400 when none is
    /// given), this stub sets no cap and only creates the driver object once.
    /// </summary>
    public static void init()
    {
        if (driver == null) driver = new GameObject("~LeanTween").AddComponent<LeanTween>();
    }

    public static void cancel(int id)
    {
        foreach (LTDescr t in tweens.Where(t => t.id == id).ToList())
        {
            t.trans = null;
            tweens.Remove(t);
        }
    }

    public static LTDescr scale(GameObject target, Vector3 to, float time)
    {
        return Add(target, time, tr => tr.localScale, (tr, from, e) => tr.localScale = from + (to - from) * e);
    }

    public static LTDescr scaleY(GameObject target, float to, float time)
    {
        return Add(target, time, tr => tr.localScale.y, (tr, from, e) => { Vector3 s = tr.localScale; s.y = from + (to - from) * e; tr.localScale = s; });
    }

    public static LTDescr moveX(GameObject target, float to, float time)
    {
        return Add(target, time, tr => tr.position.x, (tr, from, e) => { Vector3 p = tr.position; p.x = from + (to - from) * e; tr.position = p; });
    }

    /// <summary>Turns the object by add degrees about the world axis through its own position.</summary>
    public static LTDescr rotateAround(GameObject target, Vector3 axis, float add, float time)
    {
        return Add(target, time, tr => tr.rotation, (tr, from, e) => tr.rotation = Quaternion.AngleAxis(add * e, axis) * from);
    }

    /// <summary>A tween that reads its start value when it begins, then writes the eased step e (0..1) from it each frame.</summary>
    static LTDescr Add<T>(GameObject target, float time, Func<Transform, T> read, Action<Transform, T, float> write)
    {
        init();
        T from = default(T);
        var d = new LTDescr { id = ++lastId, trans = target.transform, time = time };
        d.begin = () => from = read(d.trans);
        d.apply = e => write(d.trans, from, e);
        tweens.Add(d);
        return d;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr t in tweens.ToList())
        {
            if (t.trans == null) { tweens.Remove(t); continue; }
            if (!t.started)
            {
                t.delay -= dt;
                if (t.delay > 0) continue;
                t.started = true;
                t.begin();
            }
            t.passed += dt;
            float p = t.time <= 0 ? 1 : Mathf.Clamp01(t.passed / t.time);
            t.apply(t.ease == LeanTweenType.easeOutQuad ? p * (2 - p) : p);
            if (p < 1) continue;
            t.trans = null;
            tweens.Remove(t);
            t.Complete();
        }
    }
}

// Stand-in for LeanTween 2 (tweening): tweens described by LTDescr, advanced every frame by Time.deltaTime from a hidden LeanTween object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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
        Vector3 from = Vector3.zero;
        LTDescr d = Add(target, time);
        d.begin = () => from = d.trans.localScale;
        d.apply = e => d.trans.localScale = from + (to - from) * e;
        return d;
    }

    public static LTDescr scaleY(GameObject target, float to, float time)
    {
        float from = 0;
        LTDescr d = Add(target, time);
        d.begin = () => from = d.trans.localScale.y;
        d.apply = e => { Vector3 s = d.trans.localScale; s.y = from + (to - from) * e; d.trans.localScale = s; };
        return d;
    }

    public static LTDescr moveX(GameObject target, float to, float time)
    {
        float from = 0;
        LTDescr d = Add(target, time);
        d.begin = () => from = d.trans.position.x;
        d.apply = e => { Vector3 p = d.trans.position; p.x = from + (to - from) * e; d.trans.position = p; };
        return d;
    }

    /// <summary>Turns the object by add degrees about the world axis through its own position.</summary>
    public static LTDescr rotateAround(GameObject target, Vector3 axis, float add, float time)
    {
        Quaternion from = Quaternion.identity;
        LTDescr d = Add(target, time);
        d.begin = () => from = d.trans.rotation;
        d.apply = e => d.trans.rotation = Quaternion.AngleAxis(add * e, axis) * from;
        return d;
    }

    static LTDescr Add(GameObject target, float time)
    {
        init();
        var d = new LTDescr { id = ++lastId, trans = target.transform, time = time };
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

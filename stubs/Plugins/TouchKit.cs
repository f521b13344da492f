// Stand-in for prime31 TouchKit (2015): gesture recognizers fed every frame, from a hidden TouchKit object, with the engine's touches.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Flags]
public enum TKSwipeDirection { Left = 1, Right = 2, Horizontal = Left | Right }

public abstract class TKAbstractGestureRecognizer
{
    internal abstract void Feed(TKTouch[] touches);

    internal static float Distance(Vector2 a, Vector2 b)
    {
        return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }
}

/// <summary>What the recognizers see of a touch.</summary>
internal struct TKTouch
{
    public Vector2 position;
    public TouchPhase phase;
}

/// <summary>A touch that ends within MaxDuration seconds, less than MaxMovement cm from where it began.</summary>
public class TKTapRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKTapRecognizer> gestureRecognizedEvent;
    const float MaxDuration = 0.5f, MaxMovement = 1f;
    Vector2 start;
    float startTime;
    bool tracking;

    public Vector2 startTouchLocation() { return start; }

    internal override void Feed(TKTouch[] touches)
    {
        if (touches.Length == 0) return; // no news this frame (the host only reports changes)
        TKTouch t = touches[0];
        if (t.phase == TouchPhase.Began) { tracking = true; start = t.position; startTime = Time.time; return; }
        if (!tracking) return;
        if (Distance(t.position, start) > MaxMovement * TouchKit.PixelsPerCm) tracking = false;
        else if (t.phase == TouchPhase.Ended)
        {
            tracking = false;
            if (Time.time - startTime <= MaxDuration + 1e-4f && gestureRecognizedEvent != null) gestureRecognizedEvent(this);
        }
        else if (t.phase == TouchPhase.Canceled) tracking = false;
    }
}

/// <summary>One finger lifted within timeToSwipe seconds after moving at least minimumDistance cm along an allowed direction, straying at most allowedVariance cm across it.</summary>
public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKSwipeRecognizer> gestureRecognizedEvent;
    public float timeToSwipe = 0.5f;
    public TKSwipeDirection completedSwipeDirection;
    readonly TKSwipeDirection direction;
    readonly float minimumDistance, allowedVariance;
    Vector2 start;
    float startTime, variance;
    bool tracking;

    public TKSwipeRecognizer(TKSwipeDirection direction, float minimumDistance, float allowedVariance)
    {
        this.direction = direction;
        this.minimumDistance = minimumDistance;
        this.allowedVariance = allowedVariance;
    }

    internal override void Feed(TKTouch[] touches)
    {
        if (touches.Length == 0) return; // no news this frame (the host only reports changes)
        TKTouch t = touches[0];
        if (t.phase == TouchPhase.Began) { tracking = true; start = t.position; startTime = Time.time; variance = 0; return; }
        if (!tracking) return;
        variance = Math.Max(variance, Math.Abs(t.position.y - start.y));
        if (t.phase != TouchPhase.Ended) { if (t.phase == TouchPhase.Canceled) tracking = false; return; }
        tracking = false;
        float dx = t.position.x - start.x;
        TKSwipeDirection swiped = dx < 0 ? TKSwipeDirection.Left : TKSwipeDirection.Right;
        if (Time.time - startTime <= timeToSwipe + 1e-4f && Math.Abs(dx) >= minimumDistance * TouchKit.PixelsPerCm &&
            variance <= allowedVariance * TouchKit.PixelsPerCm && (direction & swiped) != 0)
        {
            completedSwipeDirection = swiped;
            if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
        }
    }
}

/// <summary>Two fingers moving apart or together: the phone the engine plays has one finger (Input gives a single touch), so no pinch is ever made.</summary>
public class TKPinchRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKPinchRecognizer> gestureCompleteEvent { add { } remove { } }
    public float deltaScale;

    internal override void Feed(TKTouch[] touches) { }
}

public class TouchKit : MonoBehaviour
{
    /// <summary>Pixels per centimetre of the phone the engine plays (320 dpi).</summary>
    public const float PixelsPerCm = 320f / 2.54f;

    static TouchKit driver;
    static readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (driver == null) driver = new GameObject("~TouchKit").AddComponent<TouchKit>();
        recognizers.Add(recognizer);
    }

    void Update()
    {
        TKTouch[] touches = Input.touches.Select(t => new TKTouch { position = t.position, phase = t.phase }).ToArray();
        foreach (TKAbstractGestureRecognizer r in recognizers.ToArray()) r.Feed(touches);
    }
}

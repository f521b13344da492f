// Stand-in for the Unity engine: Time on a fixed simulated frame step, and the coroutine yield instructions.
using System.Collections;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 30f;
        internal static float inFixedDeltaTime = -1f;
        internal static float now;
        internal static int frames;

        public static float time => now;
        /// <summary>
        /// Always a fixed step unless one is forced, where Unity measures the real time between
        /// frames.
        /// </summary>
        public static float deltaTime => inFixedDeltaTime >= 0 ? inFixedDeltaTime : FrameStep;
        public static float fixedDeltaTime => 0.02f;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object waitFor;
        internal float resumeAt;
        internal int yieldedFrame;
        internal bool done, yieldedAtEnd;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }
}

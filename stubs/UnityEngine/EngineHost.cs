// Stand-in for the Unity engine: the frame loop, coroutines, deferred Destroy, message dispatch and the host API the Player calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static bool allDirty;
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static float fixedTime;

        // Called at the start of every frame, before Start/Update (the periphery resets per-frame input there).
        public static event Action BeforeUpdate;

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            Time.frames++;
            Time.now += Time.FrameStep;
            try { BeforeUpdate?.Invoke(); }
            catch (Exception e) { LogException(e); }
            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= Time.now + 1e-4f)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.inFixedDeltaTime = Time.fixedDeltaTime;
                try { Broadcast("FixedUpdate"); }
                finally { Time.inFixedDeltaTime = -1f; }
            }
            // No LateUpdate is sent, unlike Unity, which calls LateUpdate on each enabled
            // behaviour after Update every frame.
            Broadcast("Update");
            RunCoroutines(false);
            ProcessDestroys();
            RunCoroutines(true);
            ProcessDestroys();
        }

        public static void ApplicationFocus(bool focus)
        {
            foreach (var mb in Behaviours())
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnApplicationFocus", focus, true);
        }

        // ---- registry ----
        internal static void Register(GameObject go) => all.Add(go);
        internal static void Unregister(GameObject go) => allDirty = true;
        internal static GameObject[] AllGameObjects()
        {
            if (allDirty) { all.RemoveAll(g => g.destroyed); allDirty = false; }
            return all.ToArray();
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in AllGameObjects())
                if (go.activeInHierarchy) list.AddRange(go.components.OfType<MonoBehaviour>());
            return list;
        }

        static void RunStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                var pending = Behaviours().Where(mb => mb.awoken && !mb.started && mb.isActiveAndEnabled).ToList();
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                    if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in Behaviours())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, message);
        }

        // ---- lifecycle messages ----
        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
            StopCoroutines(mb, null);
        }

        // Calls the named method (public or not, the most derived one) if the behaviour has it; false if it has none.
        internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            var m = FindMethod(mb.GetType(), name, withArg);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { LogException(e); }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && (m.GetParameters().Length == 0 || (withArg && m.GetParameters().Length == 1)))
                    .OrderByDescending(m => m.GetParameters().Length).ToList();
                found = candidates.FirstOrDefault();
            }
            return methods[(type, name, withArg)] = found;
        }

        internal static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);

        // ---- destruction at frame end ----
        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.now + delay));

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.due <= Time.now + 1e-4f).ToList();
            destroyQueue.RemoveAll(d => d.due <= Time.now + 1e-4f);
            foreach (var (obj, _) in due)
                try { Object.DestroyImmediate(obj); }
                catch (Exception e) { LogException(e); }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.gameObject is null || !owner.gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && (routine == null || c.routine == routine)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (co.done) return;
            if (!more) { Finish(co); return; }
            co.waitFor = co.routine.Current;
            co.yieldedFrame = Time.frames;
            co.yieldedAtEnd = inEndOfFrame;
            if (co.waitFor is WaitForSeconds w) co.resumeAt = Time.now + w.seconds;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            // a coroutine waiting on this one (yield return StartCoroutine(...)) goes on at once
            foreach (var waiter in coroutines.Where(c => c.waitFor == co).ToList())
                if (!waiter.done) Step(waiter);
        }

        static bool inEndOfFrame;

        static void RunCoroutines(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            try
            {
                foreach (var co in coroutines.ToList())
                {
                    if (co.done) continue;
                    if (co.owner.destroyed || co.owner.gameObject is null || !co.owner.gameObject.activeInHierarchy)
                    {
                        co.done = true;
                        coroutines.Remove(co);
                        continue;
                    }
                    if (Ready(co, endOfFrame)) Step(co);
                }
            }
            finally { inEndOfFrame = false; }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            bool earlierFrame = co.yieldedFrame < Time.frames;
            if (co.waitFor is WaitForEndOfFrame) return endOfFrame && (earlierFrame || !co.yieldedAtEnd);
            if (endOfFrame) return false;
            switch (co.waitFor)
            {
                case WaitForSeconds _: return earlierFrame && Time.now >= co.resumeAt - 1e-4f;
                case Coroutine nested: return earlierFrame && nested.done;
                case WWW www: return earlierFrame && www.isDone;
            }
            return earlierFrame;
        }
    }
}

// Stand-in for the Unity engine: coroutines, yield instructions and Invoke, run by the host loop after Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, nested;
        internal object waitingFor;           // what the last yield returned
        internal float resumeAt;              // WaitForSeconds(Realtime) deadline
        internal int yieldFrame;              // frame of the last yield
        internal List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public static partial class Engine
    {
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(MonoBehaviour owner, string name, float at)> invokes = new List<(MonoBehaviour, string, float)>();

        // Runs the routine at once up to its first yield, as Unity does.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner && match(c)).ToList()) Stop(co);
        }

        // A routine yielded from inside another is part of it and stops with it.
        static void Stop(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (var child in coroutines.Where(c => c.nested && c.waiters.Contains(co)).ToList()) Stop(child);
        }

        // Steps the routine until it waits for something not yet there.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Report(e); more = false; }
                if (co.done) return;   // stopped from inside
                if (!more)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    foreach (var w in co.waiters.ToList()) if (!w.done) Advance(w);
                    return;
                }
                object y = co.routine.Current;
                co.waitingFor = y;
                co.yieldFrame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: co.resumeAt = Time.time + w.seconds; return;
                    case IEnumerator e:
                        var child = new Coroutine { owner = co.owner, routine = e, nested = true };
                        coroutines.Add(child);
                        co.waitingFor = child;
                        child.waiters.Add(co);
                        Advance(child);
                        if (!child.done) return;
                        break;
                    case Coroutine c:
                        if (c.done) break;
                        c.waiters.Add(co);
                        return;
                    default: return;
                }
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingFor)
            {
                case WaitForSeconds _: return Time.frameCount > co.yieldFrame && Time.time >= co.resumeAt;
                case Coroutine _: return false;   // resumed by the child when it ends
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > co.yieldFrame;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && co.owner && co.owner.gameObject.activeInHierarchy && Ready(co)) Advance(co);
        }

        // Invoke fires after its delay (scaled time) even if the object was deactivated meanwhile; destroying it cancels it.
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay) => invokes.Add((owner, name, Time.time + delay));

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
                if (inv.at <= Time.time && invokes.Remove(inv) && inv.owner) Call(inv.owner, inv.name);
        }
    }
}

// Stand-in for the Unity engine: coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressValue;
        public virtual bool isDone => done;
        public virtual float progress => done ? 1f : progressValue;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        internal void Finish() { progressValue = 1f; done = true; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal Coroutine parent;
        internal bool finished;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (routine == null) { co.finished = true; return co; }
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner ? owner.name : "null") + "' is inactive!");
                co.finished = true;
                return co;
            }
            running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.owner); more = false; }
                if (co.finished) return;
                if (!more) { Finish(co); return; }
                object y = co.routine.Current;
                co.wait = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds ws) co.waitUntil = Time.time + ws.seconds;
                else if (y is IEnumerator e && !(y is CustomYieldInstruction))
                {
                    var child = Start(co.owner, e, null);
                    if (child.finished) co.wait = null;
                    else { child.parent = co; co.wait = child; }
                }
                else if (y is Coroutine c) { if (c.finished) co.wait = null; else c.parent = co; }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.finished = true;
            running.Remove(co);
            var p = co.parent;
            if (p != null && !p.finished && p.wait == co) Step(p);
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in running.ToArray())
                if ((object)co.owner == owner && match(co)) { co.finished = true; running.Remove(co); }
        }

        internal static void StopOwner(MonoBehaviour owner) => Stop(owner, c => true);

        static bool Ready(Coroutine co, Phase phase)
        {
            object y = co.wait;
            if (phase == Phase.Update && Time.frameCount <= co.waitFrame && !(y is Coroutine)) return false;
            switch (y)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForSeconds _: return phase == Phase.Update && Time.time + 1e-5f >= co.waitUntil;
                case Coroutine c: return phase == Phase.Update && c.finished;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                case CustomYieldInstruction cy: return phase == Phase.Update && !cy.keepWaiting;
                default: return phase == Phase.Update;
            }
        }

        static void Run(Phase phase)
        {
            foreach (var co in running.ToArray())
            {
                if (co.finished) continue;
                bool ready;
                try { ready = Ready(co, phase); }
                catch (Exception e) { Debug.LogException(e, co.owner); ready = true; }
                if (ready) Step(co);
            }
        }
        internal static void RunUpdate() => Run(Phase.Update);
        internal static void RunFixed() => Run(Phase.Fixed);
        internal static void RunEndOfFrame() => Run(Phase.EndOfFrame);
    }
}

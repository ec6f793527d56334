// Stand-in for the engine's coroutines: Coroutine and the yield instructions. A coroutine runs its
// first step at once; "yield return null" resumes it after the next frame's Update, WaitForSeconds
// after that much game time, WaitForEndOfFrame after LateUpdate, WaitForFixedUpdate after the next
// FixedUpdate; a nested IEnumerator runs inside it and a yielded Coroutine is waited for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind { None, Frame, Seconds, EndOfFrame, FixedUpdate, Coroutine, AsyncOperation }

        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private event Action Finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }
        internal IEnumerator Routine { get; }
        internal bool IsFinished { get; private set; }
        internal WaitKind Waiting { get; private set; }
        internal int WaitFrame { get; private set; }
        internal float WaitUntilTime { get; private set; }
        internal AsyncOperation WaitOperation { get; private set; }

        internal void Step()
        {
            Waiting = WaitKind.None;
            while (!IsFinished)
            {
                if (Owner == null || !Owner.gameObject.activeInHierarchy)
                {
                    Stop();
                    return;
                }
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, Owner);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        Stop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                Wait(current);
                return;
            }
        }

        private void Wait(object instruction)
        {
            switch (instruction)
            {
                case WaitForSeconds seconds:
                    Waiting = WaitKind.Seconds;
                    WaitUntilTime = Time.time + seconds.Seconds;
                    break;
                case WaitForEndOfFrame _:
                    Waiting = WaitKind.EndOfFrame;
                    break;
                case WaitForFixedUpdate _:
                    Waiting = WaitKind.FixedUpdate;
                    break;
                case Coroutine other when !other.IsFinished:
                    Waiting = WaitKind.Coroutine;
                    other.Finished += Resume;
                    break;
                case AsyncOperation operation when !operation.isDone:
                    Waiting = WaitKind.AsyncOperation;
                    WaitOperation = operation;
                    break;
                default:
                    Waiting = WaitKind.Frame;
                    WaitFrame = Time.frameCount;
                    break;
            }
        }

        private void Resume()
        {
            if (!IsFinished && Waiting == WaitKind.Coroutine)
                Step();
        }

        /// <summary>
        /// Whether the instruction this coroutine waits on is over, in the given phase of the frame.
        /// </summary>
        internal bool IsDue(WaitKind phase)
        {
            switch (Waiting)
            {
                case WaitKind.Frame: return phase == WaitKind.Frame && Time.frameCount > WaitFrame;
                case WaitKind.Seconds: return phase == WaitKind.Frame && Time.time >= WaitUntilTime;
                case WaitKind.AsyncOperation: return phase == WaitKind.Frame && WaitOperation.isDone;
                case WaitKind.EndOfFrame: return phase == WaitKind.EndOfFrame;
                case WaitKind.FixedUpdate: return phase == WaitKind.FixedUpdate;
                default: return false;
            }
        }

        internal void Stop()
        {
            if (IsFinished)
                return;
            IsFinished = true;
            Waiting = WaitKind.None;
            Owner?.coroutines.Remove(this);
            var finished = Finished;
            Finished = null;
            finished?.Invoke();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>
    /// Runs as a nested enumerator: it waits a frame at a time while keepWaiting is true.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float waitUntil;

        public WaitForSecondsRealtime(float time)
        {
            waitUntil = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < waitUntil;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    /// <summary>
    /// The old web request type; here only as a yield value, it never waits.
    /// </summary>
    [Obsolete("WWW is obsolete. Use UnityWebRequest instead.")]
    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// The engine's WWW keeps a coroutine waiting until its download is done, since its
        /// keepWaiting is true until then; here keepWaiting is fixed at false.
        /// </summary>
        public override bool keepWaiting => false;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        /// <summary>
        /// The value here is 0 until Complete and then 1, with nothing in between; the engine
        /// reports the fraction done, and it holds a scene load at 0.9 while allowSceneActivation
        /// is false.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>
        /// A handler added after Complete has run is never called in this stub; the engine calls a
        /// handler added to an operation that is already done at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}

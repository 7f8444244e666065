// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForEndOfFrame, WaitForSeconds, AsyncOperation (Unity is not available on this machine).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int tick;
        internal bool done, stopped;
        private Coroutine waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // Whether what it waits for (null, a Coroutine, WWW, AsyncOperation, WaitForSeconds) is over; end of frame apart.
        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame || endOfFrame)
            {
                return wait is WaitForEndOfFrame && endOfFrame;
            }
            return wait is Coroutine ? ((Coroutine)wait).done : wait is WWW ? ((WWW)wait).isDone
                : wait is AsyncOperation ? ((AsyncOperation)wait).isDone : !(wait is WaitForSeconds) || Time.time >= resumeAt;
        }

        internal void Step()
        {
            tick = Host.tick;
            try
            {
                if (!routine.MoveNext())
                {
                    Finish();
                    return;
                }
                wait = routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish();
                return;
            }
            if (wait is IEnumerator)
            {
                wait = owner.StartCoroutine((IEnumerator)wait);
            }
            if (wait is WaitForSeconds)
            {
                resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
            }
            if (wait is Coroutine && !((Coroutine)wait).done)
            {
                ((Coroutine)wait).waiter = this;
            }
        }

        // As in Unity, a coroutine waiting for this one goes on at once.
        private void Finish()
        {
            done = true;
            if (waiter != null && waiter.wait == this && !waiter.stopped && waiter.owner)
            {
                waiter.Step();
            }
        }
    }
}

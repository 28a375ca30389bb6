// Stand-in for Unity's coroutine scheduler and the things a coroutine can wait for: null (next frame),
// WaitForSeconds (scaled time), another Coroutine, an AsyncOperation (scene load) or a WWW request.
// Anything else yielded waits one frame. A coroutine resumes at the earliest in the frame after it
// yielded. Exceptions end the coroutine and are logged. Not done: WaitForEndOfFrame, WaitForFixedUpdate.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal object mWait;
        internal float mResumeTime;
        internal int mYieldFrame;
        internal bool mDone;
    }

    /// <summary>A scene load in progress (Application.LoadLevelAdditiveAsync); done at the end of the frame.</summary>
    public class AsyncOperation
    {
        internal bool mIsDone;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> sRunning = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { mOwner = owner, mRoutine = routine };
            owner.mCoroutines.Add(co);
            sRunning.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.mRoutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (co.mDone)
                return;
            if (!more)
            {
                Finish(co);
                return;
            }
            co.mWait = co.mRoutine.Current;
            co.mYieldFrame = Engine.sFrame;
            if (co.mWait is WaitForSeconds)
                co.mResumeTime = Time.time + ((WaitForSeconds)co.mWait).mSeconds;
        }

        static void Finish(Coroutine co)
        {
            co.mDone = true;
            co.mOwner.mCoroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            if (Engine.sFrame <= co.mYieldFrame)
                return false;
            object wait = co.mWait;
            if (wait is WaitForSeconds)
                return Time.time >= co.mResumeTime;
            if (wait is Coroutine)
                return ((Coroutine)wait).mDone;
            if (wait is AsyncOperation)
                return ((AsyncOperation)wait).mIsDone;
            if (wait is WWW)
                return ((WWW)wait).isDone;
            return true;
        }

        /// <summary>Resumes, in start order, every coroutine whose wait is over.</summary>
        internal static void Step()
        {
            foreach (Coroutine co in sRunning.ToArray())
                if (!co.mDone && Ready(co))
                    Advance(co);
            sRunning.RemoveAll(co => co.mDone);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in owner.mCoroutines)
                co.mDone = true;
            owner.mCoroutines.Clear();
        }

        internal static void Clear()
        {
            sRunning.Clear();
        }
    }
}

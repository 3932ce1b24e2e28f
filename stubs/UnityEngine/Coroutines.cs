// Stand-in for Unity's engine: coroutines and their yield instructions (WaitForSeconds, WaitForEndOfFrame, WWW).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Seconds, EndOfFrame, Child, Www }
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        Coroutine waiter;
        Wait kind;
        int frame;
        float until;
        WWW www;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; this.routine = routine;
        }

        internal void Stop() { done = true; }

        internal void Resume()
        {
            if (done) return;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Engine.Report(e); more = false; }
            if (done) return;
            if (!more)
            {
                done = true;
                Coroutine w = waiter;
                waiter = null;
                if (w != null) w.Resume();
                return;
            }
            object y = routine.Current;
            frame = Time.frameCount;
            kind = Wait.Frame;
            if (y is IEnumerator && owner) y = owner.StartCoroutine((IEnumerator)y);
            if (y is WaitForSeconds) { kind = Wait.Seconds; until = Time.time + ((WaitForSeconds)y).seconds; }
            else if (y is WaitForEndOfFrame) kind = Wait.EndOfFrame;
            else if (y is WWW) { kind = Wait.Www; www = (WWW)y; }
            else if (y is Coroutine && !((Coroutine)y).done) { kind = Wait.Child; ((Coroutine)y).waiter = this; }
        }

        // true when the wait is over in this phase of the frame (endOfFrame: the end-of-frame phase)
        internal bool Ready(bool endOfFrame)
        {
            if (done || endOfFrame != (kind == Wait.EndOfFrame)) return false;
            switch (kind)
            {
                case Wait.EndOfFrame: return true;
                case Wait.Seconds: return Time.frameCount > frame && Time.time >= until;
                case Wait.Www: return Time.frameCount > frame && www.isDone;
                case Wait.Child: return false;
                default: return Time.frameCount > frame;
            }
        }
    }

    // There is no network: a request is done at once, with no error, and its texture is a blank placeholder named by
    // the URL.
    public sealed class WWW : IDisposable
    {
        readonly string url;
        public WWW(string url) { this.url = url; }
        public bool isDone { get { return true; } }
        public string error { get { return null; } }
        public Texture2D texture { get { return new Texture2D { name = url }; } }
        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where disposing a WWW aborts a request
        /// still in progress and frees what it holds.
        /// </summary>
        public void Dispose() { }
    }
}

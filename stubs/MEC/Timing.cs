// Replacement for More Effective Coroutines (MEC): float-yielding coroutines run in segments of the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MEC
{
    /// <summary>
    /// Only three segments exist here, while MEC also offers others such as FixedUpdate.
    /// </summary>
    public enum Segment
    {
        Update,
        LateUpdate,
        SlowUpdate
    }

    public struct CoroutineHandle
    {
        internal int id;
    }

    /// <summary>
    /// A coroutine runs at once until its first yield; the value it yields is the game time at which
    /// it goes on (a past value, 0 or negative infinity: the next frame). Time stands still while
    /// timeScale is 0.
    /// </summary>
    public static class Timing
    {
        public const float SlowUpdateTime = 1f / 7f;

        private class Routine
        {
            public int id;
            public IEnumerator<float> body;
            public Segment segment;
            public string tag;
            public float resumeAt;
            public int frame;
        }

        private static readonly List<Routine> Routines = new List<Routine>();
        private static int _nextId = 1;
        private static float _lastSlowUpdate;

        static Timing()
        {
            Engine.UpdateDone += () => Run(Segment.Update);
            Engine.LateUpdateDone += () =>
            {
                Run(Segment.LateUpdate);
                if (Time.time - _lastSlowUpdate < SlowUpdateTime && Time.time >= _lastSlowUpdate) return;
                _lastSlowUpdate = Time.time;
                Run(Segment.SlowUpdate);
            };
        }

        public static float WaitForOneFrame => float.NegativeInfinity;

        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) => RunCoroutine(coroutine, Segment.Update, null);
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment) => RunCoroutine(coroutine, segment, null);
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag) => RunCoroutine(coroutine, Segment.Update, tag);

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment, string tag)
        {
            if (coroutine == null) return new CoroutineHandle();
            var r = new Routine {id = _nextId++, body = coroutine, segment = segment, tag = tag};
            Routines.Add(r);
            Advance(r);
            return new CoroutineHandle {id = r.id};
        }

        private static void Advance(Routine r)
        {
            r.frame = Time.frameCount;
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }

            if (more) r.resumeAt = r.body.Current;
            else Routines.Remove(r);
        }

        private static void Run(Segment segment)
        {
            foreach (var r in Routines.Where(r => r.segment == segment).ToList())
                if (Routines.Contains(r) && r.frame < Time.frameCount && (r.resumeAt <= Time.time || float.IsNaN(r.resumeAt)))
                    Advance(r);
        }

        public static int KillCoroutines()
        {
            var n = Routines.Count;
            Routines.Clear();
            return n;
        }

        public static int KillCoroutines(string tag)
        {
            return Routines.RemoveAll(r => r.tag == tag);
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            return Routines.RemoveAll(r => r.id == handle.id);
        }
    }

    public static class MECExtensionMethods
    {
        /// Ends the coroutine once the object is destroyed.
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject && coroutine.MoveNext())
                yield return coroutine.Current;
        }
    }
}

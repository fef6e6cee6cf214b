// Small working replacement for More Effective Coroutines (MEC): coroutines of floats that run in
// Update or LateUpdate; a yielded value is the time to resume at.
using System.Collections.Generic;
using UnityEngine;

namespace MEC {
    public static class Timing {
        private static readonly List<(IEnumerator<float> routine, bool late)> Routines = new List<(IEnumerator<float>, bool)>();
        private static readonly Dictionary<IEnumerator<float>, float> ResumeAt = new Dictionary<IEnumerator<float>, float>();

        public static float LocalTime => Time.time;

        public static float WaitForSeconds(float seconds) => LocalTime + seconds;

        /// <summary>The first step runs at once.</summary>
        public static void StartUpdateCoroutine(IEnumerator<float> routine) => Start(routine, false);

        public static void StartLateUpdateCoroutine(IEnumerator<float> routine) => Start(routine, true);

        private static void Start(IEnumerator<float> routine, bool late) {
            Routines.Add((routine, late));
            Step(routine);
        }

        private static void Step(IEnumerator<float> routine) {
            if (routine.MoveNext()) {
                ResumeAt[routine] = routine.Current;
            } else {
                Routines.RemoveAll(r => r.routine == routine);
                ResumeAt.Remove(routine);
            }
        }

        internal static void Run(bool late) {
            foreach (var (routine, isLate) in Routines.ToArray()) {
                if (isLate == late && ResumeAt.TryGetValue(routine, out var at) && at <= LocalTime) {
                    Step(routine);
                }
            }
        }

        internal static void KillAll() {
            Routines.Clear();
            ResumeAt.Clear();
        }
    }
}

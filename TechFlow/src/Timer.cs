/*
 * Counts time in milliseconds by adding the shared Transient.DeltaTimeMS on each Step. On reaching
 * the duration it sets TimedOut and raises Elapsed. A one-shot timer then clamps its elapsed time
 * and deletes itself, while an ongoing one starts again from zero.
 */
using System;
using System.Threading;

namespace Tech.Flow
{
    public class Timer : Service
    {
        protected long _durationMS;
        private readonly bool _onGoing;
        public event Action Elapsed;
        public event Action Suspended;
        public event Action Resumed;
        public bool TimedOut { get; set; }
        public float ElapsedMS { get; set; }

        public float ElapsedSeconds
        {
            get { return ElapsedMS / 1000; }
            set { ElapsedMS = value * 1000; }
        }

        public float DurationSeconds => _durationMS / 1000f;

        public float PercentageComplete
        {
            get
            {
                // A zero duration is always complete.
                float pc = _durationMS > 0 ? (ElapsedSeconds / DurationSeconds) : 1;
                if (pc < 0)
                    return 0;
                if (pc > 1)
                    return 1;
                return pc;
            }
        }

        /// <summary>
        /// Duration is in milliseconds; a duration of zero elapses on the first Step.
        /// </summary>
        public Timer(long duration, bool onGoing = false, string name = "timer") : base(name)
        {
            if (duration < 0)
                throw new ArgumentException("Cannot create a timer with duration of less than 0");

            _durationMS = duration;
            _onGoing = onGoing;
            ElapsedMS = 0;
        }

        public override void Step()
        {
            base.Step();
            ElapsedMS += DeltaTimeMS;
            // Example: a duration of 40 with 16.67 ms steps reaches about 50 on the third Step. A
            // one-shot timer then reports 40, while an ongoing one drops the extra 10 and restarts
            // at 0.
            if (ElapsedMS >= _durationMS)
            {
                TimedOut = true;
                if (_onGoing)
                    ElapsedMS = 0;
                else
                {
                    ElapsedMS = _durationMS; //Incase the step goes over time, we don't want it to report the wrong time
                    Delete();
                }
                // For a one-shot timer, Elapsed fires after Delete, so Deleted subscribers, such
                // as a coroutine waiting in ResumeAfter, are already set running again when
                // Elapsed handlers run.
                Elapsed?.Invoke();
            }
        }

        public void Reset()
        {
            ElapsedMS = 0;
        }

        public void ResetDuration(long timeMS)
        {
            _durationMS = timeMS;
            ElapsedMS = 0;
        }

        /// <summary>
        /// Only the duration changes and elapsed time is kept, so the timer fires deltaTime later,
        /// or earlier for a negative value.
        /// </summary>
        public void AddTime(long deltaTime)
        {
            _durationMS += deltaTime;
        }

        public override string ToString()
        {
            return $"Timer {Name}, - elapsed:{ElapsedMS} duration:{_durationMS}";
        }

        public override void Suspend()
        {
            base.Suspend();
            // Suspended fires even when base.Suspend returned early because the timer was not
            // running.
            Suspended?.Invoke();
        }
        public override void Resume()
        {
            base.Resume();
            Resumed?.Invoke();
        }
    }
}

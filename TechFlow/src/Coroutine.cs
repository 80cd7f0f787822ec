/*
 * Drives an iterator method as a Service: each Step advances it once with MoveNext, and
 * Transient.StepAll calls Step only while the coroutine is Running. The yielded value picks the
 * wait: a Transient until it is deleted, a positive int or long in milliseconds, a positive float
 * in seconds, or an iterator or iterator method run as a child coroutine; null simply continues on
 * the next Step. ResumeAfter suspends the coroutine and hooks the target's Deleted event to
 * DoResume and its Canceled event to Cancel. When the iterator ends, the coroutine deletes itself.
 */
using System;
using System.Collections;
using Log = Tech.General.Log;

namespace Tech.Flow
{
    public class Coroutine : Service
    {
        protected Func<IEnumerator> Method { get; set; }
        public IEnumerator Current { get; set; }
        public string MethodName => Method == null ? null : $"{Method.Method.DeclaringType}.{Method.Method}";
        public delegate void RoutineEventHandler(Coroutine proc);
        public event RoutineEventHandler Resumed;
        public event RoutineEventHandler Suspended;

        /// <summary>
        /// The first Step calls Method to create the iterator; Restart sets this flag again so the
        /// next Step builds a fresh one.
        /// </summary>
        private bool _needsRestart = true; //We have to start coroutines manually so we can choose to not start

        public Coroutine(Func<IEnumerator> method, string name = "", bool startImmediately = true) : base(name)
        {
            Method = method;
            // Step runs inside the constructor, so the method body executes up to its first yield
            // before the constructor returns.
            if(startImmediately)
                Step();
        }

        private string _lastAction;

        public override string ToString()
        {
            string methodDebugName;
            if (!string.IsNullOrEmpty(Name))
                methodDebugName = Name;
            else if (MethodName != null)
                methodDebugName = MethodName;
            else
                methodDebugName = "unknown coroutine";
            methodDebugName += " Running: " + Running;
            methodDebugName += ", Last Action: " + _lastAction;
            return methodDebugName;
        }

        protected internal override void StopService()
        {
            Current = null;
        }

        public void Restart()
        {
            _needsRestart = true;
            State = EServiceState.Running;
        }
        public override void Step()
        {
            if (_needsRestart)
            {
                _lastAction = "(RE)Started";
                Current = Method();
                _needsRestart = false;
            }
            
            // Deleting stops the service, and its StopService clears Current.
            if (!Current.MoveNext())
            {
                _lastAction = "Finished";
                Delete();
                return;
            }

            if (Current.Current is Barrier)
            {
                var b = Current.Current as Barrier;
                // YieldedOn lets an already empty barrier delete itself now; ResumeAfter then sees
                // that it is deleted and does not suspend.
                b.YieldedOn();
                ResumeAfter(b);
            }
            else if(Current.Current is Transient)
                ResumeAfter(Current.Current as Transient);
            else if (Current.Current is int || Current.Current is long)
            {
                // Convert.ToInt32 throws OverflowException for a long outside the int range. Zero
                // or a negative value does not wait, so the next Step continues.
                var duration = Convert.ToInt32(Current.Current);
                if (duration > 0)
                    ResumeAfter(duration);
            }
            else if (Current.Current is float)
            {
                // Seconds become milliseconds: 0.5f waits 500 ms. A double matches none of these
                // cases and ends in the invalid-value exception.
                var duration = Convert.ToSingle(Current.Current);
                if (duration > 0)
                    ResumeAfter((int)(duration * 1000));
            }
            else if (Current.Current is IEnumerable) //Trying to wait on IEnumerable which is a mistake (would result to waiting on the value from "yield return something")
                throw new InvalidOperationException("yield return called with an IEnumerable. Did you mean to use an IEnumerator? From: " + Current + " on " + this);
            else if (Current.Current is Func<IEnumerator>) //If you call something that returns an ienum we wait for it before continuing
                ResumeAfter(NewCoroutine(Current.Current as Func<IEnumerator>));
            else if (Current.Current is IEnumerator) //If it's an IEnumerator you must have called Method() instead of Method (so try to auto resolve the issue!)
                ResumeAfter(NewCoroutine(() => Current.Current as IEnumerator));
            else if (Current.Current != null) //We have yielded to something that is not a transient (and is not null)
                throw new InvalidOperationException("yield return called with an invalid value: " + Current.Current + " of type " + Current.Current.GetType() + ", from: " + Current +" on " + this);
            else
                _lastAction = "Stepped";
        }

        private void ResumeSelf()
        {
            if (Running)
                return;
            
            Resumed?.Invoke(this);
            State = EServiceState.Running;
            _lastAction = "Resumed";
        }

        private void SuspendSelf()
        {
            if (!Running)
                return;
            
            Suspended?.Invoke(this);
            State = EServiceState.Suspended;
        }

        public virtual void ResumeAfter(Transient transient)
        {
            // Only one wait at a time is allowed: DoResume must clear _waitingOn before another
            // ResumeAfter can run.
            if(transient == null || _waitingOn != null)
                throw new ArgumentException("Invalid state to resume after");

            // If the target is already deleted, there is no wait at all, and the coroutine stays
            // Running.
            if (transient.IsDeleted)
                return;
            
            SuspendSelf();
            transient.Deleted += DoResume;
            transient.Canceled += t =>
            {
                Cancel();
            };
            _waitingOn = transient;
        }

        /// <summary>
        /// The timer is a dependant of this coroutine, so deleting the coroutine also deletes the
        /// timer.
        /// </summary>
        public void ResumeAfter(int duration)
        {
            var timer = NewTimer(duration);
            ResumeAfter(timer);
        }

        private void DoResume(Transient transient)
        {
            // This is cleared before resuming so the next yield can start a new wait. A coroutine
            // deleted while it was waiting stays stopped.
            _waitingOn = null;
            if(!IsDeleted)
                ResumeSelf();
        }

        
        
        
        public Transient WaitingOn
        {
            get { return _waitingOn; }
            // Assigning calls ResumeAfter, so assigning null or starting a second wait throws.
            set { ResumeAfter(value); }
        }

        private Transient _waitingOn;
    }
}

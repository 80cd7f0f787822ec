/*
 * Exercises the Tech.Flow frame loop: coroutines, timers, schedules, futures, barriers, sentries,
 * sequencers, services and the RealTime list are created under one owner transient and advanced by
 * calling Transient.StepAll a chosen number of times. DeltaTimeMS is static, so each test instance
 * sets it to 10 and puts the earlier value back on disposal, and deleting the owner removes
 * whatever a test left running. _frame counts the steps taken, so logs record the frame in which
 * each piece of code ran.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tech.Flow;
using Xunit;
using Barrier = Tech.Flow.Barrier;
using Timer = Tech.Flow.Timer;

namespace Tests
{
    /// <summary>
    /// Drives Tech.Flow as a caller's frame loop does, ten milliseconds a frame.
    /// </summary>
    public class TechFlowTests : IDisposable
    {
        /// <summary>
        /// Read before the constructor changes it, so Dispose can restore the value other code
        /// expects.
        /// </summary>
        private readonly float _deltaTime = Transient.DeltaTimeMS;
        private readonly Transient _owner = new Transient("test owner");
        /// <summary>
        /// Zero means code ran during setup, before any Step; the first StepAll call is frame 1.
        /// </summary>
        private int _frame;

        public TechFlowTests()
        {
            Transient.DeltaTimeMS = 10;
        }

        public void Dispose()
        {
            _owner.Delete();
            Transient.DeltaTimeMS = _deltaTime;
        }

        private void Step(int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                // Incremented before StepAll, so anything that runs inside that step logs the new
                // frame number.
                _frame++;
                Transient.StepAll();
            }
        }

        [Fact]
        public void CoroutineWaitsOnEachKindOfYield()
        {
            var log = new List<string>();

            IEnumerator Nested()
            {
                log.Add("nested@" + _frame);
                yield return 20;
                log.Add("nested done@" + _frame);
            }

            IEnumerator Routine()
            {
                log.Add("start@" + _frame);
                yield return 30;
                log.Add("ms@" + _frame);
                yield return 0.05f;
                log.Add("s@" + _frame);
                yield return _owner.NewTimer(20);
                log.Add("timer@" + _frame);
                var future = _owner.NewFuture<int>();
                _owner.NewScheduleOnce(20, () => future.Value = 7);
                yield return future;
                log.Add("future " + future.Value + "@" + _frame);
                yield return _owner.NewBarrier(_owner.NewTimer(10), _owner.NewTimer(40));
                log.Add("barrier@" + _frame);
                yield return Nested();
                log.Add("end@" + _frame);
            }

            // Creating the coroutine runs it up to its first yield at once, which is why start@0
            // comes before any step.
            var routine = _owner.NewCoroutine(Routine);
            Step(40);

            Assert.True(routine.IsDeleted);
            // Each wait of n milliseconds resumes n/10 + 1 frames after it began: 30 ms from frame
            // 0 gives frame 4, 0.05 s gives 10 (int yields are milliseconds, float yields
            // seconds), the 20 ms timer 13 and the future set by a 20 ms schedule 16. The barrier
            // waits for its longer 40 ms timer, reaching 21; the nested routine starts in that
            // same frame, its 20 ms wait ends at 24 and the outer routine resumes one frame later
            // at 25.
            Assert.Equal(new[] { "start@0", "ms@4", "s@10", "timer@13", "future 7@16", "barrier@21", "nested@21", "nested done@24", "end@25" }, log);
        }

        [Fact]
        public void CoroutineErrorPaths()
        {
            IEnumerator YieldsEnumerable()
            {
                yield return new List<int>();
            }

            IEnumerator YieldsString()
            {
                yield return "soon";
            }

            IEnumerator YieldsDeleted()
            {
                yield return Transient.DeletedTransient();
                yield return 0;
                yield return null;
            }

            // Yielding an enumerable that is not an enumerator, or a string, fails inside
            // NewCoroutine itself, because the first yield is reached there.
            Assert.Throws<InvalidOperationException>(() => _owner.NewCoroutine(YieldsEnumerable));
            Assert.Throws<InvalidOperationException>(() => _owner.NewCoroutine(YieldsString));
            // A deleted transient, zero and null all count as waits already over, so the routine
            // is still running here and finishes within three steps.
            var routine = _owner.NewCoroutine(YieldsDeleted);
            Assert.True(routine.Running);
            Step(3);
            Assert.True(routine.IsDeleted);
            var busy = _owner.NewCoroutine(() => Wait(100));
            // A coroutine already waiting on its 100 ms yield refuses a second wait, and clearing
            // its wait by assigning null is refused too.
            Assert.Throws<ArgumentException>(() => busy.ResumeAfter(_owner.NewTimer(10)));
            Assert.Throws<ArgumentException>(() => busy.WaitingOn = null);
        }

        private static IEnumerator Wait(int ms)
        {
            yield return ms;
        }

        [Fact]
        public void TimersAndSchedules()
        {
            var repeats = 0;
            var once = 0;
            // Over six 10 ms steps (60 ms) the 20 ms schedule fires three times and stays alive,
            // while the 0.03 s once schedule fires a single time and deletes itself as timed out.
            var schedule = _owner.NewSchedule(20, () => repeats++);
            var single = _owner.NewScheduleOncef(0.03f, () => once++);
            var timer = _owner.NewTimerf(0.05f);
            Step(3);
            // After three steps 30 of the timer's 50 ms have passed: 30 / 50 = 0.6.
            Assert.Equal(0.6f, timer.PercentageComplete, 3);
            Step(3);

            Assert.Equal(3, repeats);
            Assert.False(schedule.IsDeleted);
            Assert.Equal(1, once);
            Assert.True(single.IsDeleted && single.TimedOut);
            Assert.True(timer.IsDeleted);
            // Elapsed time stops at the 50 ms duration although 60 ms of steps ran.
            Assert.Equal(50, timer.ElapsedMS);
            Assert.Throws<ArgumentException>(() => new Timer(-1));
        }

        [Fact]
        public void FutureHoldsItsValueOnce()
        {
            var future = _owner.NewFuture<string>();
            string seen = null;
            // Setting the value deletes the future, and the Deleted handler can already read that
            // value.
            future.Deleted += t => seen = future.Value;
            Assert.Throws<InvalidOperationException>(() => future.Value);

            future.Value = "done";

            Assert.Equal("done", seen);
            // The future converts implicitly to its value type.
            Assert.Equal("done", (string)future);
            Assert.Throws<InvalidOperationException>(() => future.Value = "again");
        }

        [Fact]
        public void FailableFutureReportsItsError()
        {
            string handled = null;
            var future = new FailableFuture<int, string>(e => handled = e);
            Assert.Throws<InvalidOperationException>(() => future.Error);

            future.Fail("lost");

            Assert.Equal("lost", handled);
            // Failing hands the error to the constructor's handler and deletes the future, marking
            // it failed and not available.
            Assert.True(future.Failed && future.IsDeleted && !future.Available);
            Assert.Equal("lost", future.Error);
            Assert.Throws<InvalidOperationException>(() => new FailableFuture<int, string>(null));
        }

        [Fact]
        public void BarrierDeletesWhenItsBlocksAreGone()
        {
            var first = _owner.NewTransient();
            var second = _owner.NewTransient();
            // A null among the initial blocks is accepted; re-adding a held block or adding an
            // already deleted transient returns false.
            var barrier = _owner.NewBarrier(first, second, null);
            Assert.False(barrier.Add(first));
            Assert.False(barrier.Add(Transient.DeletedTransient()));

            first.Delete();
            // The barrier stays blocked until its last block is gone, then deletes itself.
            Assert.True(barrier.IsBlocked);
            second.Delete();
            Assert.True(barrier.IsDeleted);

            Assert.Throws<InvalidOperationException>(() => barrier.Add(_owner.NewTransient()));
            // A barrier cannot hold another barrier, and a value that is not a transient is
            // refused with an ArgumentException.
            Assert.Throws<ArgumentException>(() => new Barrier(new Barrier(false)));
            Assert.Throws<ArgumentException>(() => new Barrier("not a block", 1));

            var waiting = new Barrier(true);
            var block = _owner.NewTransient();
            waiting.Add(block);
            block.Delete();
            // This barrier, built with true, outlives its deleted block until YieldedOn is called.
            Assert.False(waiting.IsDeleted);
            waiting.YieldedOn();
            Assert.True(waiting.IsDeleted);
        }

        [Fact]
        public void SentryDeletesOnceItsConditionHolds()
        {
            var open = false;
            // SetDependant returns its argument and ties the sentry to the owner; the sentry is
            // deleted on the first step after its condition becomes true.
            var sentry = _owner.SetDependant(new Sentry(() => open));
            Step(2);
            Assert.False(sentry.IsDeleted);
            open = true;
            Step(1);
            Assert.True(sentry.IsDeleted);
        }

        [Fact]
        public void SequencerRunsStepsInTurn()
        {
            var log = new List<string>();
            // The first step runs at creation and returns a 20 ms timer, so the second waits until
            // frame 3; a step returning null lets the next one, here added later through Add, run
            // on the following frame.
            var sequencer = _owner.SetDependant(new Sequencer(
                () => { log.Add("a@" + _frame); return _owner.NewTimer(20); },
                () => { log.Add("b@" + _frame); return null; }));
            sequencer.Add(() => { log.Add("c@" + _frame); return null; });
            Step(6);

            Assert.Equal(new[] { "a@0", "b@3", "c@4" }, log);
            Assert.True(sequencer.IsDeleted);
            // Once every step has run the sequencer deletes itself and refuses further steps.
            Assert.Throws<Exception>(() => sequencer.Add(() => null));

            // A sequencer built without steps does not run steps added later until Start is
            // called.
            var waiting = _owner.SetDependant(new Sequencer());
            waiting.Add(() => { log.Add("d"); return null; });
            Step(2);
            Assert.DoesNotContain("d", log);
            waiting.Start();
            Step(2);
            Assert.Contains("d", log);
        }

        [Fact]
        public void DependantsAreDeletedWithTheirOwner()
        {
            var parent = _owner.NewTransient();
            var child = parent.NewTransient();
            var grandChild = child.NewTimer(100);
            var moved = parent.NewTransient();
            // Moving the dependant to the test owner keeps it out of the parent's deletion.
            parent.TransferDependant(moved, _owner);
            // The recursive listing puts the grandchild before the child.
            Assert.Equal(new Transient[] { grandChild, child }, parent.GetDependantsRecursive());

            parent.Delete();

            Assert.True(child.IsDeleted && grandChild.IsDeleted);
            Assert.False(moved.IsDeleted);
            var late = false;
            // Subscribing to Deleted on a transient already deleted runs the handler at once.
            parent.Deleted += t => late = true;
            Assert.True(late);
            // New dependants of a deleted transient, and transients made to depend on one, come
            // back deleted.
            Assert.True(parent.NewTransient().IsDeleted);
            Assert.True(new Transient().DependsOn(parent).IsDeleted);
        }

        [Fact]
        public void SuspendedServicesAreNotStepped()
        {
            var service = _owner.NewService();
            // The timer is a dependant of the service, so suspending the service stops its elapsed
            // time as well as Tick: one step gives 10 ms and one tick, three suspended steps
            // change neither, and one step after Resume gives 20 ms and two ticks.
            var timer = service.NewTimer(100);
            var ticks = 0;
            service.Tick += () => ticks++;
            Step(1);

            service.Suspend();
            Step(3);
            Assert.Equal(1, ticks);
            Assert.Equal(10, timer.ElapsedMS);

            service.Resume();
            Step(1);
            Assert.Equal(2, ticks);
            Assert.Equal(20, timer.ElapsedMS);

            var owner = _owner.NewService();
            // A timer suspended by a service and then deleted is not brought back when that
            // service resumes.
            timer.Suspend(owner);
            timer.Delete();
            owner.Suspend();
            owner.Resume();
            Assert.False(timer.Running);
        }

        /// <summary>
        /// Counts its updates and can run an action during one, letting a test remove entries from
        /// RealTime while UpdateAll is walking them.
        /// </summary>
        private class Counter : IRealTime
        {
            public int Updates;
            public Action OnUpdate;

            public void Update(float dt)
            {
                Updates++;
                OnUpdate?.Invoke();
            }
        }

        [Fact]
        public void RealTimeUpdatesTheEntryAfterOneThatRemovesItself()
        {
            // RealTime is static, so it is cleared before and after to keep other tests' entries
            // out.
            RealTime.Clear();
            var a = new Counter();
            var b = new Counter();
            a.OnUpdate = () => RealTime.Remove(a);
            RealTime.Add(a);
            RealTime.Add(b);

            // a removes itself during this pass, yet b is still updated in the same pass; on the
            // next pass only b is updated.
            RealTime.UpdateAll(1);

            Assert.Equal(1, a.Updates);
            Assert.Equal(1, b.Updates);
            RealTime.UpdateAll(1);
            Assert.Equal(1, a.Updates);
            Assert.Equal(2, b.Updates);
            RealTime.Clear();
        }
    }
}

/*
 * Runs queued step factories one at a time, calling the next one only after the transient returned
 * by the previous one is null or deleted. With the params constructor it starts at once; the
 * parameterless one waits for Start.
 */
using System;
using System.Collections.Generic;

namespace Tech.Flow
{
    public class Sequencer : Service
    {
        private readonly Queue<Func<Transient>> _steps;
        private Transient _currentStep;
        private bool _isRunning;

        public Sequencer() : base("service")
        {
            _steps = new Queue<Func<Transient>>();
        }

        public Sequencer(params Func<Transient>[] steps) : this()
        {
            foreach (var step in steps)
            {
                _steps.Enqueue(step);
            }

            _isRunning = true;
            Step();
        }

        public void Add(Func<Transient> step)
        {
            if (IsDeleted)
                throw new Exception("Tried adding to the sequence after it had completed it's job: " + step);
            _steps.Enqueue(step);
        }

        public void Start()
        {
            _isRunning = true;
        }

        public override void Step()
        {
            if (!_isRunning)
                return;
            
            base.Step();
            if (!IsNullOrDeleted(_currentStep))
                return;
            
            // The sequencer deletes itself on the first Step that finds the current step finished
            // and the queue empty.
            if (_steps.Count == 0)
            {
                Delete();
                return;
            }

            // A factory that returns null or an already deleted transient lets the following step
            // start on the next Step.
            _currentStep = _steps.Dequeue()();
        }
    }
}

/*
 * Adds a run state to Transient, and Transient.StepAll calls Step only on services whose state is
 * Running. Suspend puts this service and its running service dependants into Suspended and records
 * them, and Resume brings back the recorded ones. Deleting a service stops it through its own
 * Deleted subscription, which calls StopService for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tech.Flow
{
    public class Service : Transient
    {
        protected internal enum EServiceState
        {
            NotStarted,
            Running,
            Suspended,
            Stopped,
        }

        protected internal EServiceState State { get; protected set; }
        public bool Running => State == EServiceState.Running;
        public event Action Tick;

        protected List<Service> _suspendedServices = new List<Service>();

        public Service(string name = "service") : base(name)
        {
            State = EServiceState.Running;
            // Deleting any service stops it, and StopService runs once, since Stop checks the state.
            this.Deleted += Stop;
        }
        
        private void Stop(Transient transient)
        {
            this.Stop();
        }

        internal void Stop()
        {
            // Only a running or suspended service stops, so a deleted service is not resumed.
            if (!Running && State != EServiceState.Suspended)
                return;
            State = EServiceState.Stopped;
            StopService();
        }

        /// <summary>
        /// The owner resumes this service only when the owner itself is resumed from Suspended.
        /// </summary>
        public virtual void Suspend(Service owner) //suspend with reference to an owner, so the owner resumes this service when it resumes
        {
            Suspend();
            owner._suspendedServices.Add(this);
        }

        public virtual void Suspend()
        {
            if(State != EServiceState.Running)
                return;
            State = EServiceState.Suspended;   
            // GetDependantsRecursive lists deeper dependants before their parents, so they are
            // suspended first and all of them land in this service's list. When a parent's own
            // Suspend runs, its children are no longer Running and are skipped.
            foreach (var dependant in GetDependantsRecursive().OfType<Service>())
            {
                if (dependant.Running)
                {
                    dependant.Suspend();
                    _suspendedServices.Add(dependant);
                }
            }
        }
        
        public virtual void Resume()
        {
            if(State != EServiceState.Suspended)
                return;
            
            State = EServiceState.Running;
                   
            foreach (var service in _suspendedServices)
            {
                service.Resume();
            }
            // The list is emptied after resuming so a later Suspend starts a fresh one.
            _suspendedServices.Clear();
        }
        
        public virtual void Step()
        {
            Tick?.Invoke();
        }

        protected internal virtual void StopService(){}
    }
}

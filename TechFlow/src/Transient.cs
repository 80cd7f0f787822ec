/*
 * Base of the flow objects: every instance registers in a static list when created and leaves it
 * when deleted or canceled, and StepAll steps the running services in that list. Delete takes
 * effect once: it deletes the transient's dependants and then raises Deleted. SetDependant builds
 * a tree of dependants, and the New factories create children tied to this transient's lifetime,
 * so deleting a parent deletes everything under it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tech.General;

namespace Tech.Flow
{
	public class Transient
	{
		/// <summary>
		/// The default is 1000/60 ms, one step at 60 steps per second.
		/// </summary>
		public static float DeltaTimeMS = 16.666666f; //Modify this every tick to modify how much time each step accounts for
		public static float DeltaTimeSeconds => DeltaTimeMS / 1000f; 

		public string Name { get; set; }

		private Action<Transient> _deleted;

		public event Action<Transient> Deleted
		{
			add
			{
				// A handler added after deletion runs at once instead of being stored, so a late
				// subscriber never waits on an event that has already fired.
				if (IsDeleted)
				{
					value(this);
				} else
					_deleted += value;
			}
			remove { _deleted -= value; }
		}

		public bool IsDeleted { get; private set; }

		internal bool IsCanceled { get; private set; }
		internal event Action<Transient> Canceled;
		
		static readonly List<Transient> Transients = new List<Transient>();
		private Action<Transient> _removeDependantAction;
		
		public Transient(string name = "transient")
		{
			Name = name;
			Initialise();
		}

		/// <summary>
		/// Resets the per-instance state when a transient subclass is cloned
		/// </summary>
		protected void InitializeClone()
		{
			_deleted = null;
			_dependants = new List<Transient>();
			Initialise();
		}

		private static int _nextId;
		protected int _id;
		private static readonly List<Transient> FixedList = new List<Transient>();
		private void Initialise()
		{
			// The handler is stored once so that SetDependant always adds the same delegate
			// instance.
			_removeDependantAction = RemoveDependantInternal;
			// The lock guards the registry and the id counter together, so each instance gets its
			// own id even across threads.
			lock (Transients)
			{
				Transients.Add(this);
				_id = _nextId++;
			}
		}

		public static Transient DeletedTransient()
		{
			var t = new Transient("Deleted Transient");
			t.Delete();
			return t;
		}

		public override string ToString()
		{
			return $"{Name}({_id})";
		}

		public void Delete()
		{
			if (IsDeleted)
				return;
			
			// This is set before anything else so that reentrant Delete calls from handlers or
			// dependants return at once.
			IsDeleted = true;

			// Dependants are deleted first and Deleted handlers run afterwards, so a coroutine's
			// timer is gone before the coroutine's own subscribers run.
			DeleteDependants();
			_deleted?.Invoke(this);

			try
			{
				lock (Transients)
				{
					Transients.Remove(this);
				}
			}
			catch (Exception e)
			{
				Log.Warning("Issue removing deleted transient: " + this + ", exception: " + e);
			}
		}

		private void DeleteDependants()
		{
			// Each Delete fires the child's Deleted event, which removes it from this list through
			// RemoveDependantInternal, so the loop always looks at index 0; a child that is
			// already deleted is removed directly.
			while (_dependants.Count>0)
			{
				if (_dependants[0].IsDeleted)
					_dependants.RemoveAt(0);
				else
					_dependants[0].Delete();
			}
			_dependants.Clear();
		}

		public static void StepAll()
		{
			lock (Transients)
			{
				// This takes a snapshot, so services created during this pass wait for the next
				// one. A service deleted mid-pass is skipped because Stop leaves it no longer
				// Running.
				FixedList.AddRange(Transients);
			}

			for (var i = 0; i < FixedList.Count; i++)
			{
				var transient = FixedList[i];
				if (transient is Service)
				{
					var service = (Service) transient;
					if (service.Running)
						service.Step();
				}
			}
			
			FixedList.Clear();
		}


		private List<Transient> _dependants = new List<Transient>();

		public Transient DependsOn(Transient dependancy)
		{
			// This is the reverse of SetDependant: the argument becomes the parent, and this
			// transient is returned.
			if (dependancy != null)
				return dependancy.SetDependant(this);
			
			Log.Warning($"[{nameof(Transient)}] Can't set a transient to depend on null.");
			return this;
		}

		public T SetDependant<T>(T dependant) where T : Transient
		{
			// If the parent is already deleted, the new child is deleted at once.
			if (IsDeleted)
			{
				dependant.Delete();
				return dependant;
			}

			
			_dependants.Add(dependant);
			dependant.Deleted += _removeDependantAction;
			return dependant;
		}

		public void TransferDependant<T>(T dependant, Transient newDependancy) where T : Transient
		{
			RemoveDependantInternal(dependant);
			dependant.Deleted -= RemoveDependantInternal;
			newDependancy.SetDependant(dependant);
		}

		private void RemoveDependantInternal(Transient t)
		{
			_dependants.Remove(t);
		}

		public Coroutine NewCoroutine(Func<IEnumerator> ienum, bool startImmediate = true, string name = null)
		{

			// The default name joins this transient's type name and the iterator method's name
			// with an underscore.
			name = name ?? (GetType().Name+"_"+ienum.Method.Name); //The name of the coroutine's method
			// On a deleted parent the coroutine is not started, and SetDependant then deletes it.
			if (this.IsDeleted)
				startImmediate = false;
			
			return this.SetDependant(new Coroutine(ienum, name, startImmediate));
		}

		public void ClearDeletedSubscriptions()
		{
			_deleted = null;
		}
		
		public Transient NewTransient(string name = null)
		{
			return this.SetDependant(new Transient(name ?? this.GetType().Name));
		}

		public Timer NewTimer(int interval, bool ongoing = false, string name = null)
		{
			return this.SetDependant(new Timer(interval, ongoing, name ?? this.GetType().Name));
		}

		public Timer NewTimerf(float interval, bool ongoing = false)
		{
			// Seconds are truncated to whole milliseconds: 1.5f gives 1500, and 0.0009f gives 0.
			return NewTimer((int)(interval * 1000), ongoing);
		}

		public Timer NewSchedule(int interval, Action action)
		{
			// The timer is ongoing, so action runs every interval until the timer is deleted,
			// which happens when this transient is deleted.
			Timer t = NewTimer(interval, true);
			t.Elapsed += action;
			return t;
		}

		public Timer NewSchedulef(float interval, Action action)
		{
			return NewSchedule((int)(interval * 1000), action);
		}

		public Timer NewScheduleOnce(int interval, Action action)
		{
			// The timer is one-shot: action runs once, after the timer has already deleted itself.
			Timer t = NewTimer(interval);
			t.Elapsed += action;
			return t;
		}

		public Timer NewScheduleOncef(float interval, Action action)
		{
			return NewScheduleOnce((int)(interval * 1000), action);
		}

		public Future<T> NewFuture<T>()
		{
			return this.SetDependant(new Future<T>(this.GetType().Name));
		}

		public Barrier NewBarrier(params object[] blocks)
		{
			return this.SetDependant(new Barrier(blocks));
		}

		public Service NewService()
		{
			return this.SetDependant(new Service());
		}


		public static bool IsNullOrDeleted(Transient transient)
		{
			return transient == null || transient.IsDeleted;
		}

		public static bool IsNotNullAndNotDeleted(Transient transient)
		{
			return transient != null && !transient.IsDeleted;
		}

		protected void Cancel()
		{
			// Canceling takes the transient out of the registry, so StepAll no longer steps it,
			// but IsDeleted stays false and Deleted handlers do not run. Canceled reaches
			// Barrier.CheckCancel and coroutines waiting through ResumeAfter.
			IsCanceled = true;
			lock (Transients)
			{
				Transients.Remove(this);
			}
			Canceled?.Invoke(this);
		}

		protected IEnumerable<Transient> GetDependants()
		{
			return _dependants;
		}

		public IEnumerable<Transient> GetDependantsRecursive()
		{
			var all = new List<Transient>();
			// The list is in post-order: each dependant comes after all of its own descendants,
			// which is the order Service.Suspend relies on.
			foreach (var dependant in _dependants)
			{
				all.AddRange(dependant.GetDependantsRecursive());
				all.Add(dependant);
			}
			return all;
		}

		protected IEnumerable<Transient> GetDependantsRecursive(ref List<string> debug)
		{
			var all = new List<Transient>();
			// This also records the ToString of every visited transient, including this one.
			debug.Add(this.ToString());
			foreach (var dependant in _dependants)
			{
				all.AddRange(dependant.GetDependantsRecursive(ref debug));
				all.Add(dependant);
			}
			return all;
		}
	}
}

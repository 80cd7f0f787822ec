/*
 * Groups blocks (transients, or iterator methods and iterators wrapped as coroutines) and deletes
 * itself once the last of them has been deleted, so a coroutine that yields it waits for all of
 * them. Each added block reports back through two events: Deleted runs Remove, and Canceled runs
 * CheckCancel. A barrier built with onlyDeleteOnceYieldedOn stays alive after it empties until
 * YieldedOn is called, which Coroutine.Step does when a barrier is yielded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tech.General;

namespace Tech.Flow
{
    /// <summary>
    /// A collection of transients (full of waiting blocks...)
    /// </summary>
    public class Barrier : Transient
    {
        private readonly List<Transient> _blocks = new List<Transient>();
        public List<Transient> Blocks => _blocks;
        public bool IsBlocked => Blocks.Count != 0;
        
        //We only want to delete once someone has actually yielded on this barrier
        private readonly bool _onlyDeleteOnceYieldedOn;
        private bool _hasBeenYieldedOn = false;
        

        public Barrier(bool onlyDeleteOnceYieldedOn = false) : base("barrier")
        {
            _onlyDeleteOnceYieldedOn = onlyDeleteOnceYieldedOn;
        }

        public Barrier(string name) : base(name)
        {
        }

        public Barrier(params object[] blocks) : base("barrier")
        {
            //We expect blocks to either be transients or a function that returns an ienumerator
            foreach (var block in blocks)
            {
                // Null entries are skipped, and Transient is tested first, so a nested Barrier is
                // added as a plain block. An IEnumerator goes through NewCoroutine, so its
                // coroutine is also a dependant of this barrier and is deleted along with it.
                if (block == null)
                    continue;
                if (block is Transient)
                    Add(block as Transient);
                else if (block is Func<IEnumerator>)
                    Add(block as Func<IEnumerator>);
                else if (block is IEnumerator)
                    Add(NewCoroutine(() => block as IEnumerator));
                
                else
                    throw new ArgumentException("You can only use Transients and IEnumerator methods, not " + block.GetType());
            }

            // If every entry was null or already deleted, there is nothing left to remove, so this
            // barrier deletes only when something calls Delete, YieldedOn or DeleteIfEmpty.
            if (!Blocks.Any())
                Log.Warning("#Barrier#[Barrier] Created a barrier with no blocks in it"); //Adding Hashes to make it easier to find the exact barrier that is problematic
        }

        

        public void AddRange<T>(IEnumerable<T> blocks) where T:Transient
        {
            foreach (var block in blocks)
            {
                Add(block);
            }
        }

        public virtual bool Add(Transient block)
        {
            if(IsDeleted)
                throw new InvalidOperationException("Can't add blocks to a deleted barrier");
            
            if (block == null)
                throw new ArgumentException("Adding invalid block");
            

            // A block that is already deleted is not waited on, and the call returns false.
            if (block.IsDeleted)
                return false;
            
            if (block is Barrier && (block as Barrier).Blocks.Count == 0) //Block is a barrier, but a barrier with no blocks (i.e. a barrier that will never finish)
                throw new ArgumentException("Can't use an empty barrier as a block because the barrier may never delete");

            // A duplicate returns false, so each block subscribes its handlers only once.
            if (Blocks.Contains(block))
                return false;
            
            Blocks.Add(block);
            block.Deleted += Remove;
            block.Canceled += CheckCancel;
            return true;
        }

        public static Barrier DeletedBarrier()
        {
            var barrier = new Barrier(false);
            barrier.Delete();
            return barrier;
        }
        
        public void Add(Func<IEnumerator> ienumerator)
        {
            Add(new Coroutine(ienumerator));
        }

        public bool Any()
        {
            return _blocks.Any();
        }

        public bool NotAny()
        {
            return !_blocks.Any();
        }

        public void Remove(Transient block)
        {
            // Example: with two blocks, the first deletion leaves one and nothing else happens;
            // the second leaves zero and deletes the barrier, unless it is still waiting to be
            // yielded on.
            Blocks.Remove(block);
            if (_onlyDeleteOnceYieldedOn && _hasBeenYieldedOn == false)
                return;
            
            if (Blocks.Count == 0)
                Delete();
        }

        public void DeleteIfEmpty()
        {
            if(_blocks.Count == 0)
                Delete();
        }

        public void YieldedOn()
        {
            _hasBeenYieldedOn = true;
            DeleteIfEmpty();
        }

        public override string ToString()
        {
            return base.ToString() + " no. of blocks: " + _blocks.Count;
        }

        //Barrier cancels when all its blocks cancel
        private void CheckCancel(Transient block)
        {
            // Cancel does not take a block out of Blocks, so this is true only once every block in
            // the list has fired Canceled.
            if (Blocks.All(t => t.IsCanceled))
                Cancel();
        }
    }
}

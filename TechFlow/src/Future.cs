/*
 * Holds one value that arrives later; setting it raises Arrived and deletes the future, so a
 * coroutine that yielded it resumes with the value available.
 */
using System;
using Tech.General;
using Log = Tech.General.Log;

namespace Tech.Flow
{
    public class Future<TVal> : Transient
    {
        public delegate void FutureArrivedEventHandler(Future<TVal> future);
        public delegate void TypedFutureArrivedEventHandler<TVal1>(Future<TVal> future);
        
        [Obsolete("Be Careful! You may want Deleted! Talk to Dana...")]
        public event TypedFutureArrivedEventHandler<TVal> Arrived;

        public TVal Value
        {
            get
            {
                // Reading before a value arrives throws, and so does the implicit conversion
                // below.
                if (Available == false)
                    throw new InvalidOperationException("Future value has not been set yet");
                return StoredValue;
            }
            set
            {
                // Only this setter refuses a second value; SetValue itself does not check
                // Available.
                if(Available == true)
                    throw new InvalidOperationException("Cannot set a future value twice");
                SetValue(value);
            }
        }

        private TVal StoredValue { get; set; }
        
        public bool Available { get; protected set; }

        public Future(string name = "") : base(name)
        {
        }

        public static implicit operator TVal(Future<TVal> future)
        {
            return future.Value;
        }

        public void SetValue(TVal result)
        {
            StoredValue = result;
            Available = true;
            // Arrived runs before Delete, so its handlers see the future as not yet deleted.
            Arrived?.Invoke(this);
            
            Delete();
        }
    }
}

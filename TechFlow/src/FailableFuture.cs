/*
 * A future that can end in failure instead of a value: Fail records the error, deletes the future
 * so anything waiting on it resumes, and then passes the error to the handler.
 */
using System;
using Tech.General;
using Log = Tech.General.Log;

namespace Tech.Flow
{
    public interface IFailable
    {
        bool Failed { get; }
    }
    
    public class FailableFuture<TVal, TError> : Future<TVal>, IFailable
    {
        public bool Failed { get; set; }
        private TError _error;
        public TError Error
        {
            get
            {
                if (Failed == false)
                    throw new InvalidOperationException("Cannot access error if there has been no failure");
                return _error;
            }
        }

        private readonly Action<TError> _handler;

        public FailableFuture(Action<TError> handler, string name = "") : base(name)
        {
            if (handler == null)
                throw new InvalidOperationException("Failable Future Requires a not-null handler");
            _handler = handler;
        }

        public void Fail(TError error)
        {
            Failed = true;
            _error = error;
            // Delete runs before the handler, so Deleted subscribers already see Failed and Error
            // set, while Value is still unavailable.
            Delete();
            _handler(error);
        }        
    }
    
}

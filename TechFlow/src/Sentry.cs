/*
 * A service that deletes itself once its predicate returns true, testing it in the constructor and
 * again on every Step while it is running.
 */
using System;

namespace Tech.Flow
{
    public class Sentry : Service
    {
        private Func<bool> SentryFunc { get; set; }

        public Sentry(Func<bool> sentryFunc ) : base("Sentry")
        {
            SentryFunc = sentryFunc;
            Check();
        }
        
        public override void Step()
        {
            base.Step();
            Check();
        }

        private void Check()
        {
            if (SentryFunc())
                Delete();
        }
    }
}

/*
 * Wraps an activity with the activity that was current before it, so that disposing stops the
 * wrapped activity and makes the earlier one current again.
 */
using System;
using System.Diagnostics;

namespace Shared.Logging.Instrumentation
{
    public class RootActivity : IDisposable
    {
        private bool disposedValue = false;

        public RootActivity(Activity activity, Activity parentActivity)
        {
            Activity = activity;    
            ParentActivity = parentActivity;
        }

        private Activity Activity { get; }
        private Activity ParentActivity { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Later Dispose calls do nothing, so Activity.Current is reset only once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // A null activity is skipped, but Activity.Current is still reset.
                    Activity?.Dispose();
                    // Restore the parent activity as a clean up step.
                    Activity.Current = ParentActivity;
                }

                disposedValue = true;
            }
        }
    }
}

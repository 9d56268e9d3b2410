/*
 * Tracks a cancellable operation with a ManualResetEvent that is signalled while the operation is
 * idle. Start resets the event and Cancel sets it, while Wait blocks until the event is set or the
 * timeout passes. IsRunning polls with a zero timeout, so a new instance reports that it is not
 * running.
 */
using System;
using System.Threading;

namespace PelroLia
{
    public class Operation : IOperation
    {
        public Operation()
        {
            this.Handler = new ManualResetEvent(true);
        }

        public ManualResetEvent Handler { get; }

        public virtual void Cancel()
        {
            this.Handler.Set();
        }

        public virtual void Start()
        {
            this.Handler.Reset();
        }

        public virtual void OnEnd()
        {
        }

        public virtual void Wait()
        {
            this.Wait(Timeout.InfiniteTimeSpan);
        }

        public virtual Boolean Wait(Double ms)
        {
            return this.Wait(TimeSpan.FromMilliseconds(ms));
        }

        public virtual Boolean Wait(TimeSpan time)
        {
            return this.Handler.WaitOne(time);
        }

        public Boolean IsRunning()
        {
            return !this.Wait(TimeSpan.Zero);
        }
    }
}

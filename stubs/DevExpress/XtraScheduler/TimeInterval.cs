// Stand-in for DevExpress.XtraScheduler (DevExpress.XtraScheduler.v18.2.Core): a span of time.
using System;

namespace DevExpress.XtraScheduler
{
    public class TimeInterval
    {
        public TimeInterval(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }

        public DateTime End { get; }
    }
}

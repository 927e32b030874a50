/*
 * Runs background jobs on their own STA threads without the one-at-a-time limit of primary jobs.
 * Around the work it optionally calls preWork, and afterwards postWork with the result, both on
 * the main window's dispatcher. SecondaryJobBase keeps a count of jobs between start and finish.
 * Every SecondaryJob type argument shares that count, because the counter sits in the non-generic
 * base.
 */
using System;
using System.Threading;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Engine.Threading
{
    public sealed class SecondaryJob<TResult> : SecondaryJobBase
    {
        private readonly Func<TResult> work;
        private readonly Action preWork;
        private readonly Action<TResult> postWork;
        
        public SecondaryJob(Func<TResult> work, Action preWork = null, Action<TResult> postWork = null)
        {
            Release.Validate<ArgumentNullException>(work != null);
            this.work = work;
            this.preWork = preWork;
            this.postWork = postWork;
        }

        public void Execute()
        {
            Thread thread = new Thread(new ThreadStart(
                delegate
                {
                    // The job is counted before pre-work runs and released only after postWork has
                    // returned, so Count covers the whole job including its UI steps.
                    IncrementCount();
                    if (preWork != null)
                    {
                        MainWindow.Instance.Dispatcher.Invoke(
                            new Action(
                                delegate
                                {
                                    preWork();
                                }));
                    }
                    TResult result = work();
                    if (postWork != null)
                    {
                        MainWindow.Instance.Dispatcher.Invoke(
                            new Action(
                                delegate
                                {
                                    postWork(result);
                                }));
                    }
                    DecrementCount();
                }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
    }

    public abstract class SecondaryJobBase
    {
        private static readonly object LockObject = new object();

        public static int Count { get; private set; }

        protected static void IncrementCount()
        {
            // Increment and decrement of the shared count are serialized on one static lock, since
            // jobs start and finish on different threads.
            lock (LockObject)
            {
                Count++;
            }
        }

        protected static void DecrementCount()
        {
            lock (LockObject)
            {
                Count--;
            }
        }
    }
}

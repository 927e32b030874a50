/*
 * Runs one long job on a new STA background thread while the main window shows progress, with
 * optional setup before and a result handler after, both on the UI thread. The static
 * PrimaryJobBase.Current marks the job in flight, and a job started while it is set throws on its
 * own worker thread. The order on the worker is fixed: claim Current, then run pre-work on the
 * dispatcher and start progress with the maximum it returns. Next the work runs off the UI thread,
 * then post-work and end of progress run on the dispatcher, and finally Current is released.
 * Execute returns as soon as the thread starts, so results arrive only through postWork.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Engine.Threading
{
    public sealed class PrimaryJob<TResult> : PrimaryJobBase
    {
        private readonly Func<TResult> work;
        private readonly Func<Int32> preWork;
        private readonly Func<Task<Int32>> preWorkAsync;
        private readonly Action<TResult> postWork;

        public PrimaryJob(Func<TResult> work, Func<Int32> preWork = null, Action<TResult> postWork = null)
        {
            Release.Validate<ArgumentNullException>(work != null);
            this.work = work;
            this.preWork = preWork;
            this.postWork = postWork;
        }

        public PrimaryJob(Func<TResult> work, Func<Task<Int32>> preWorkAsync, Action<TResult> postWork = null)
        {
            Release.Validate<ArgumentNullException>(work != null);
            this.work = work;
            this.preWorkAsync = preWorkAsync;
            this.postWork = postWork;
        }

        public void Execute(String processText = "Bitte warten...")
        {
            Thread thread = new Thread(new ThreadStart(
                delegate
                {
                    if (PrimaryJobBase.Current != null)
                    {
                        throw new InvalidOperationException("Multiple primary jobs are not allowed to execute simultaneously.");
                    }
                    PrimaryJobBase.Current = this;
                    Task preTask = MainWindow.Instance.Dispatcher.Invoke(
                        new Func<Task>(
                            async delegate()
                            {
                                Int32 maxValue = 0;
                                if (preWork != null)
                                {
                                    maxValue = preWork();
                                }
                                if (preWorkAsync != null)
                                {
                                    maxValue = await preWorkAsync();
                                }
                                MainWindow.BeginProgress(processText, maxValue);
                            }));
                    // Dispatcher.Invoke hands back the async delegate's task as soon as it first
                    // awaits, so blocking here keeps the work from starting before BeginProgress
                    // has run. With no pre-work the maximum stays 0.
                    preTask.GetAwaiter().GetResult();
                    TResult result = work();
                    MainWindow.Instance.Dispatcher.Invoke(
                        new Action(
                            delegate
                            {
                                if (postWork != null)
                                {
                                    postWork(result);
                                }
                                MainWindow.EndProgress();
                            }));
                    PrimaryJobBase.Current = null;
                }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
    }
}

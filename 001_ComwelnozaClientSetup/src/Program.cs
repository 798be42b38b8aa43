/*
 * Runs setup from the command line: "rest" sends one request and prints the reply, while "install"
 * and "upgrade" run their Steps methods on a BackgroundWorker. Install needs exactly 15 arguments
 * and upgrade exactly 8, and anything else prints usage and returns 2. The main thread waits on an
 * event until the worker completes, then returns 0, or prints the step error and returns 1.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Com._welnoza.ClientSetup
{
    /// <summary>
    /// 控制台入口（主窗口缺失）：
    /// install ip port hostHeader wwwDir fileDir dataDir dataSource sqlLogin sqlPwd adminLogin adminPwd companyName userName mobile
    /// upgrade wwwDir packageDir webVersion dataSource sqlLogin sqlPwd currentDbVersion
    /// rest restUrl endpoint [postData]
    /// </summary>
    public static class Program
    {
        // runs progress/completion callbacks at once on the worker thread, so messages print in order
        class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { d(state); }
        }

        public static int Main(string[] a)
        {
            // The rest check comes first and needs at least three arguments. A fourth is sent as
            // POST data, and any beyond it are ignored.
            if (a.Length > 2 && a[0] == "rest")
            {
                RestClient.Rest_Url = a[1];
                Console.WriteLine(a.Length > 3 ? new RestClient(a[2], HttpVerb.POST, a[3]).MakeRequest() : new RestClient(a[2]).MakeRequest());
                return 0;
            }
            var steps = new Steps();
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            if (a.Length == 15 && a[0] == "install")
                worker.DoWork += (s, e) =>
                {
                    // An empty eleventh argument, adminLogin in the usage text, selects Windows
                    // authentication, and any other value selects SQL login.
                    var type = string.IsNullOrEmpty(a[10]) ? SqlConnectType.Windows : SqlConnectType.SQL;
                    // Steps run in order on the worker thread. An exception stops the remaining
                    // steps and reaches RunWorkerCompleted as e.Error.
                    steps.Step1(worker, a[1], a[2], a[4], a[3], a[5]);
                    steps.Step2(worker, a[4], a[6], a[7], a[8], a[9], type, a[10], a[11]);
                    steps.Step3(worker, a[4], a[7], a[8], a[9]);
                    steps.Step4(worker, a[4], a[7], a[8], a[9], a[12], a[13], a[14]);
                    steps.Step5(worker, a[4], a[7], a[8], a[9]);
                };
            else if (a.Length == 8 && a[0] == "upgrade")
                worker.DoWork += (s, e) =>
                {
                    steps.StepUpgradeWeb(worker, a[1], a[2], a[3]);
                    steps.StepUpgradeDatabase(worker, a[2], a[4], a[5], a[6], a[7]);
                };
            else
            {
                Console.Error.WriteLine("usage: install ip port hostHeader wwwDir fileDir dataDir dataSource sqlLogin sqlPwd adminLogin adminPwd companyName userName mobile\n"
                    + "       upgrade wwwDir packageDir webVersion dataSource sqlLogin sqlPwd currentDbVersion\n       rest restUrl endpoint [postData]");
                return 2;
            }
            var done = new ManualResetEvent(false);
            Exception error = null;
            worker.ProgressChanged += (s, e) => Console.WriteLine(e.UserState);
            worker.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
            // Set before RunWorkerAsync, which captures the current context. Otherwise callbacks
            // would run on pool threads and lines could print out of order.
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            worker.RunWorkerAsync();
            done.WaitOne();
            if (error != null) Console.Error.WriteLine(error);
            return error == null ? 0 : 1;
        }
    }
}

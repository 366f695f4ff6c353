using System;
using System.Threading;

namespace Calvalin.Mbm.MbmFramework
{
    /// <summary>
    /// Thread helpers of the framework.
    /// </summary>
    internal static class Thread
    {
        /// <summary>
        /// Runs the work on a new named background thread; an exception is logged and ends the
        /// thread, not the process.
        /// </summary>
        public static void ExecuteOnNewThread(string name, ThreadStart start)
        {
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                try
                {
                    start();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, "Exception on thread {0}", name);
                }
            });
            thread.Name = name;
            thread.IsBackground = true;
            thread.Start();
        }
    }
}

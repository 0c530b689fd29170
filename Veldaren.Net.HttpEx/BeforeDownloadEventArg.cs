/*
 * Event data holding a URL, a cancel flag, two download tasks and an internal wait handle.
 */
using System;
using System.Threading;

namespace Veldaren.Net.HttpEx
{
    public sealed class BeforeDownloadEventArg : EventArgs
    {
        /// <summary>
        /// Starts unsignaled.
        /// </summary>
        internal AutoResetEvent waiter = new AutoResetEvent(false);
        public string Url = null;
        public bool cancel = false;
        public HttpDownloadResourceTask realTask = null;
        public HttpDownloadResourceTask currentTask = null;
    }

}

/*
 * Per-task state: the thread, socket or web request working on the task, the real and current
 * task, the traced path, and a volatile state field visible across threads.
 */
using System.Net;
using System.Threading;
using System.Collections;
using System.Security.Permissions;

namespace Veldaren.Net.HttpEx
{
	#region ctx
	struct Workers
	{
		public Thread wThread;
		public System.Net.Sockets.Socket wSock;
		public HttpWebRequest wRequest;

		public Workers(bool init)
		{
			this.wRequest = null;
			this.wSock = null;
			this.wThread = null;
		}
	}

	sealed class TaskContext
	{
		public Workers workers;
		public HttpTask realTask;
		public HttpTask currentTask;
		public ArrayList tracePath;
		public volatile ContextState ctxState;
	}
	#endregion
}

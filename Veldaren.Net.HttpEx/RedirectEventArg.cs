using System;
using System.Threading;

namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for RedirectEventArg.
	/// </summary>
	public sealed class RedirectEventArg : EventArgs
	{
		/// <summary>
		/// Starts unsignalled; the worker that raised the event waits on it until the subscribers
		/// have run and the raiser thread sets it.
		/// </summary>
		internal AutoResetEvent waiter = new AutoResetEvent(false);

		public string Url = null;

		/// <summary>
		/// A handler sets this to true to stop following the redirect.
		/// </summary>
		public bool cancel = false;

		public HttpTask realTask = null;

		public HttpTask currentTask = null;
	}
}

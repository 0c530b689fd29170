/*
 * Event data for a find-endpoint result: two task references, error details, a success flag and a
 * traced-path list, all as public fields.
 */
using System;
using System.Collections;

namespace Veldaren.Net.HttpEx
{
	/// <summary>
	/// Summary description for EndPointReachedEventArg.
	/// </summary>
	public sealed class EndPointReachedEventArg : EventArgs
	{
		public HttpFindEndPointTask realTask = null;
		public HttpFindEndPointTask currentTask = null;
		public ErrorInfo errorInfo = null;
		public bool succeed = false;
		public ArrayList tracePath = null;
	}
}

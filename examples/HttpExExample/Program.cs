using System;
using System.Collections;
using System.Threading;
using Veldaren.Net;
using Veldaren.Net.HttpEx;

namespace HttpExExample
{
	/// <summary>
	/// Runs each URL of the command line through DownloadingManager and prints what each event
	/// brings. "post:URL?a=1" posts the query as a form, "find:URL" only looks for the end point.
	/// </summary>
	class Program
	{
		static int pending = 0;

		static AutoResetEvent answered = new AutoResetEvent(false);

		static int Main(string[] args)
		{
			if(args.Length == 0)
			{
				Console.WriteLine("usage: HttpExExample.exe [post:|find:]URL ...");
				return 1;
			}

			DownloadingManager mgr = new DownloadingManager();
			mgr.OnRedirect += new RedirectEventHandler(OnRedirect);
			mgr.OnBeforeDownload += new BeforeDownloadEventHandler(OnBeforeDownload);
			mgr.OnDownloadComplete += new DownloadCompleteEventHandler(OnDownloadComplete);
			mgr.OnEndPointReached += new EndPointReachedEventHandler(OnEndPointReached);
			mgr.StartService();

			foreach(string arg in args)
			{
				HttpEndPoint_X ep = new HttpEndPoint_X();
				HttpTask task = new HttpDownloadResourceTask();
				string url = arg;
				if(url.StartsWith("post:"))
				{
					ep.TaskMethod = HttpTaskMethod.Post;
					url = url.Substring(5);
				}
				else if(url.StartsWith("find:"))
				{
					task = new HttpFindEndPointTask();
					url = url.Substring(5);
				}
				ep.Url = new UriCracker3(url);
				task.EndPoint = ep;
				Interlocked.Increment(ref pending);
				mgr.AddTask(task);
			}

			// Give up on the tasks still unanswered after 30 s.
			while(pending > 0 && answered.WaitOne(30000))
			{}
			mgr.StopService();
			return pending;
		}

		static void OnRedirect(object sender, RedirectEventArg e)
		{
			Console.WriteLine("[redirect] " + e.currentTask.EndPoint.Url.Uri + " -> " + e.Url);
		}

		static void OnBeforeDownload(object sender, BeforeDownloadEventArg e)
		{
			Console.WriteLine("[before download] " + e.Url);
		}

		static void OnDownloadComplete(object sender, DownloadCompleteEventArg e)
		{
			Console.WriteLine("[download complete] succeed=" + e.succeed + " trace: " + Trace(e.tracePath));
			if(e.succeed)
			{
				Console.WriteLine("  content type: " + e.resInfo.contentType + ", length: " + e.resInfo.contenLength);
				Console.WriteLine(e.data);
			}
			else
				Console.WriteLine("  error: " + e.errorInfo.errorType + " " + e.errorInfo.httpCode);
			Done();
		}

		static void OnEndPointReached(object sender, EndPointReachedEventArg e)
		{
			Console.WriteLine("[end point reached] succeed=" + e.succeed + " at " + e.currentTask.EndPoint.Url.Uri + " trace: " + Trace(e.tracePath));
			if(!e.succeed)
				Console.WriteLine("  error: " + e.errorInfo.errorType + " " + e.errorInfo.httpCode);
			Done();
		}

		static string Trace(ArrayList tracePath)
		{
			return string.Join(" -> ", (string[])tracePath.ToArray(typeof(string)));
		}

		static void Done()
		{
			Interlocked.Decrement(ref pending);
			answered.Set();
		}
	}
}

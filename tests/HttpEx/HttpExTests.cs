using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Veldaren.Net;
using Veldaren.Net.HttpEx;
using Xunit;

namespace Veldaren.Tests
{
	/// <summary>
	/// 001 DownloadingManager against an HttpListener on 127.0.0.1 that each test starts.
	/// </summary>
	public class HttpExTests : IDisposable
	{
		private HttpListener listener = new HttpListener();
		private TcpListener tls = null;
		private string root;
		private DownloadingManager mgr = new DownloadingManager();
		private BlockingCollection<EventArgs> events = new BlockingCollection<EventArgs>();
		private string redirectTo = null;
		private ConcurrentQueue<string> hits = new ConcurrentQueue<string>();

		public HttpExTests()
		{
			root = "http://127.0.0.1:" + FreePort() + "/";
			listener.Prefixes.Add(root);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
			mgr.OnRedirect += (s, e) => { if(redirectTo != null) e.Url = redirectTo; events.Add(e); };
			mgr.OnBeforeDownload += (s, e) => events.Add(e);
			mgr.OnDownloadComplete += (s, e) => events.Add(e);
			mgr.OnEndPointReached += (s, e) => events.Add(e);
		}

		public void Dispose()
		{
			mgr.StopService();
			listener.Close();
			if(tls != null) tls.Stop();
			ServicePointManager.ServerCertificateValidationCallback = null;
		}

		private static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		private void Serve()
		{
			while(true)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch { return; }
				ThreadPool.QueueUserWorkItem(Answer, ctx);
			}
		}

		private void Answer(object o)
		{
			HttpListenerContext ctx = (HttpListenerContext)o;
			HttpListenerResponse resp = ctx.Response;
			string path = ctx.Request.Url.AbsolutePath;
			hits.Enqueue(path);
			string body = "<html>" + path + "</html>";
			if(path == "/r1") { resp.StatusCode = 302; resp.RedirectLocation = root + "r2"; }
			else if(path == "/r2") { resp.StatusCode = 301; resp.RedirectLocation = "/page"; }
			else if(path == "/loop") { resp.StatusCode = 302; resp.RedirectLocation = "/loop"; }
			else if(path == "/missing") resp.StatusCode = 404;
			else if(path == "/form") body = ctx.Request.HttpMethod + " " + new StreamReader(ctx.Request.InputStream).ReadToEnd();
			byte[] b = Encoding.ASCII.GetBytes(body);
			resp.ContentType = "text/html";
			resp.ContentLength64 = b.Length;
			resp.OutputStream.Write(b, 0, b.Length);
			resp.Close();
		}

		private static T NewTask<T>(string url, HttpTaskMethod method) where T : HttpTask, new()
		{
			HttpEndPoint_X ep = new HttpEndPoint_X();
			ep.Url = new UriCracker3(url);
			ep.TaskMethod = method;
			T task = new T();
			task.EndPoint = ep;
			return task;
		}

		/// <summary>
		/// A certificate for CN=127.0.0.1 made by openssl, in a PKCS#12 form that Mono reads.
		/// </summary>
		private static X509Certificate2 SelfSignedCert()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			foreach(string args in new string[] {
				"req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=127.0.0.1",
				"pkcs12 -export -inkey key.pem -in cert.pem -out cert.pfx -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1" })
				Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false }).WaitForExit();
			X509Certificate2 cert = new X509Certificate2(Path.Combine(dir, "cert.pfx"), "");
			Directory.Delete(dir, true);
			return cert;
		}

		/// <summary>
		/// Starts a TLS server on 127.0.0.1 and returns its root URL. /dir/r answers a redirect to
		/// the relative "page", a POST gets its method and body back, anything else an empty page.
		/// Requests trust its certificate and no other.
		/// </summary>
		private string StartTls()
		{
			X509Certificate2 cert = SelfSignedCert();
			tls = new TcpListener(IPAddress.Loopback, 0);
			tls.Start();
			new Thread(() =>
			{
				try
				{
					while(true)
					{
						SslStream ssl = new SslStream(new NetworkStream(tls.AcceptSocket(), true));
						ssl.AuthenticateAsServer(cert);
						StreamReader r = new StreamReader(ssl, Encoding.ASCII);
						string[] request = r.ReadLine().Split(' ');
						int length = 0;
						for(string h = r.ReadLine(); h != ""; h = r.ReadLine())
						{
							if(h.StartsWith("Content-Length:")) length = int.Parse(h.Substring(15));
							if(h == "Expect: 100-continue") ssl.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"), 0, 25);
						}
						char[] body = new char[length];
						for(int n = 0; n < length; n += r.Read(body, n, length - n)) {}
						string page = request[0] == "POST" ? "POST " + new string(body) : "";
						string answer = request[1] == "/dir/r" ? "302 Found\r\nLocation: page" : "200 OK";
						byte[] b = Encoding.ASCII.GetBytes("HTTP/1.1 " + answer + "\r\nContent-Length: " + page.Length + "\r\nConnection: close\r\n\r\n" + page);
						ssl.Write(b, 0, b.Length);
						ssl.Close();
					}
				}
				catch {}
			}) { IsBackground = true }.Start();
			ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => c.GetCertHashString() == cert.GetCertHashString();
			return "https://127.0.0.1:" + ((IPEndPoint)tls.LocalEndpoint).Port + "/";
		}

		private int Hits(string path)
		{
			int n = 0;
			foreach(string p in hits)
				if(p == path) n++;
			return n;
		}

		private T Next<T>() where T : EventArgs
		{
			EventArgs e;
			while(events.TryTake(out e, 15000))
				if(e is T) return (T)e;
			throw new TimeoutException(typeof(T).Name + " never came");
		}

		[Fact]
		public void HttpExDownloadFollowsRedirectsAndRaisesEachEvent()
		{
			HttpDownloadResourceTask task = NewTask<HttpDownloadResourceTask>(root + "r1", HttpTaskMethod.Get);
			mgr.StartService();
			mgr.AddTask(task);

			Assert.Equal(root + "r2", Next<RedirectEventArg>().Url);
			Assert.Equal(root + "page", Next<RedirectEventArg>().Url);
			BeforeDownloadEventArg before = Next<BeforeDownloadEventArg>();
			Assert.Equal(root + "page", before.Url);
			Assert.Same(task, before.realTask);
			DownloadCompleteEventArg done = Next<DownloadCompleteEventArg>();
			Assert.True(done.succeed);
			Assert.Equal("<html>/page</html>", done.data);
			Assert.Equal("text/html", done.resInfo.contentType);
			Assert.Equal(18, done.resInfo.contenLength);
			Assert.Equal(new object[] { root + "r1", root + "r2", root + "page" }, done.tracePath.ToArray());
		}

		[Fact]
		public void HttpExEventTaskIsFoundInAHashtableOfAddedTasks()
		{
			HttpDownloadResourceTask task = NewTask<HttpDownloadResourceTask>(root + "page", HttpTaskMethod.Get);
			Hashtable added = new Hashtable();
			added[task] = "page";
			mgr.StartService();
			mgr.AddTask(task);

			DownloadCompleteEventArg done = Next<DownloadCompleteEventArg>();
			Assert.NotSame(task, done.currentTask);
			Assert.Equal("page", added[done.currentTask]);
		}

		[Fact]
		public void HttpExFindsTheEndPointOfARedirectingUrl()
		{
			HttpFindEndPointTask task = NewTask<HttpFindEndPointTask>(root + "r1", HttpTaskMethod.Get);
			mgr.StartService();
			mgr.AddTask(task);

			EndPointReachedEventArg reached = Next<EndPointReachedEventArg>();
			Assert.True(reached.succeed);
			Assert.Same(task, reached.realTask);
			Assert.Equal(root + "page", reached.currentTask.EndPoint.Url.Uri.AbsoluteUri);
			Assert.Equal(3, reached.tracePath.Count);
		}

		[Fact]
		public void HttpExHttpsRedirectFollowsARelativeLocation()
		{
			string https = StartTls();
			mgr.StartService();
			mgr.AddTask(NewTask<HttpFindEndPointTask>(https + "dir/r", HttpTaskMethod.Get));

			EndPointReachedEventArg reached = Next<EndPointReachedEventArg>();
			Assert.True(reached.succeed);
			Assert.Equal(https + "dir/page", reached.currentTask.EndPoint.Url.Uri.AbsoluteUri);
		}

		[Fact]
		public void HttpExHttpsPostsAForm()
		{
			string https = StartTls();
			mgr.StartService();
			mgr.AddTask(NewTask<HttpDownloadResourceTask>(https + "form?a=1&b=two", HttpTaskMethod.Post));

			DownloadCompleteEventArg done = Next<DownloadCompleteEventArg>();
			Assert.True(done.succeed);
			Assert.Equal("POST a=1&b=two", done.data);
		}

		[Fact]
		public void HttpExPostsAForm()
		{
			HttpDownloadResourceTask task = NewTask<HttpDownloadResourceTask>(root + "form?a=1&b=two", HttpTaskMethod.Post);
			mgr.StartService();
			mgr.AddTask(task);

			DownloadCompleteEventArg done = Next<DownloadCompleteEventArg>();
			Assert.True(done.succeed);
			Assert.Equal("POST a=1&b=two", done.data);
		}

		[Fact]
		public void HttpExStoppedServiceKeepsTasksThatRemoveAndClearDrop()
		{
			HttpDownloadResourceTask t1 = NewTask<HttpDownloadResourceTask>(root + "one", HttpTaskMethod.Get);
			HttpDownloadResourceTask t2 = NewTask<HttpDownloadResourceTask>(root + "two", HttpTaskMethod.Get);
			mgr.StartService();
			mgr.StopService();
			mgr.AddTask(t1);
			mgr.AddTask(t2);
			Thread.Sleep(500);
			Assert.Equal(2, mgr.TaskQueueLength);

			mgr.RemoveTask(t1);
			Assert.Equal(1, mgr.TaskQueueLength);
			mgr.StartService();
			DownloadCompleteEventArg done = Next<DownloadCompleteEventArg>();
			Assert.Same(t2, done.realTask);

			mgr.StopService();
			mgr.AddTask(t1);
			mgr.Clear();
			Assert.Equal(0, mgr.TaskQueueLength);
		}

		[Fact]
		public void HttpExClearLetsATaskWaitingForItsEventsGoOn()
		{
			mgr.StartService();
			mgr.AddTask(NewTask<HttpDownloadResourceTask>(root + "r1", HttpTaskMethod.Get));
			DateTime end = DateTime.Now.AddSeconds(15);
			while(Hits("/r1") == 0 && DateTime.Now < end)
				Thread.Sleep(1);

			// Each Clear drops the redirect or before-download event the task's worker waits on.
			while(Hits("/page") < 2 && DateTime.Now < end)
				mgr.Clear();
			Assert.Equal(2, Hits("/page"));
		}

		[Fact]
		public void HttpExRedirectSubscriberChangesWhereTheTaskGoes()
		{
			redirectTo = root + "other";
			mgr.StartService();
			mgr.AddTask(NewTask<HttpDownloadResourceTask>(root + "r1", HttpTaskMethod.Get));

			DownloadCompleteEventArg done = Next<DownloadCompleteEventArg>();
			Assert.Equal("<html>/other</html>", done.data);
			Assert.Equal(new object[] { root + "r1", root + "other" }, done.tracePath.ToArray());
		}

		[Fact]
		public void HttpExTaskThatThrowsFailsWithAnEvent()
		{
			HttpDownloadResourceTask noUrl = NewTask<HttpDownloadResourceTask>(root + "page", HttpTaskMethod.Get);
			noUrl.EndPoint.Url = null;
			mgr.StartService();
			mgr.AddTask(noUrl);
			DownloadCompleteEventArg failed = Next<DownloadCompleteEventArg>();
			Assert.Same(noUrl, failed.realTask);
			Assert.False(failed.succeed);
			Assert.Equal(ErrorType.FailedHttpLevel, failed.errorInfo.errorType);
		}

		[Fact]
		public void HttpExFailuresReportTheirLevel()
		{
			mgr.StartService();
			mgr.AddTask(NewTask<HttpDownloadResourceTask>("http://127.0.0.1:" + FreePort() + "/", HttpTaskMethod.Get));
			DownloadCompleteEventArg refused = Next<DownloadCompleteEventArg>();
			Assert.False(refused.succeed);
			Assert.Equal(ErrorType.FailedTcpLevel, refused.errorInfo.errorType);

			mgr.AddTask(NewTask<HttpFindEndPointTask>(root + "loop", HttpTaskMethod.Get));
			EndPointReachedEventArg loop = Next<EndPointReachedEventArg>();
			Assert.False(loop.succeed);
			Assert.Equal(HttpStatusCode.Conflict, loop.errorInfo.httpCode);
			Assert.Equal(51, loop.tracePath.Count);
		}

		[Fact]
		public void HttpExNotFoundFailsTheTaskWithItsCode()
		{
			mgr.StartService();
			mgr.AddTask(NewTask<HttpDownloadResourceTask>(root + "missing", HttpTaskMethod.Get));
			DownloadCompleteEventArg missing = Next<DownloadCompleteEventArg>();
			Assert.False(missing.succeed);
			Assert.Equal(ErrorType.FailedHttpLevel, missing.errorInfo.errorType);
			Assert.Equal(HttpStatusCode.NotFound, missing.errorInfo.httpCode);

			mgr.AddTask(NewTask<HttpFindEndPointTask>(root + "missing", HttpTaskMethod.Get));
			Assert.Equal(HttpStatusCode.NotFound, Next<EndPointReachedEventArg>().errorInfo.httpCode);
		}
	}
}

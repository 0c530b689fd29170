using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Veldaren.Net.Nntp;
using Veldaren.Net.NewsSpider;
using Xunit;

namespace Veldaren.Tests
{
	/// <summary>
	/// Posts the articles the mining tasks fetch (scripts/inn2-setup.sh), under subjects that hold
	/// one token of this run: text with e-mail addresses to test.spider.text, uuencoded, single
	/// and multipart yEnc attachments to test.spider.bin, and Bulk short articles to
	/// test.spider.misc.
	/// </summary>
	public class MiningFixture : IDisposable
	{
		public const int Bulk = 400;
		public readonly string Token = Guid.NewGuid().ToString("N").Substring(0, 12);
		public readonly byte[] File1, File2, File3, Picture;

		public MiningFixture()
		{
			File1 = Bytes(700, 3);
			File2 = Bytes(600, 7);
			File3 = Bytes(900, 11);
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(5, 3))
			using (MemoryStream ms = new MemoryStream())
			{
				bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
				Picture = ms.ToArray();
			}
			NNTPlib nn = new NNTPlib();
			Assert.True(nn.Connect(new ConnectionDirect("127.0.0.1", 119, 10000), null), nn.EI.ErrorMessage);
			Post(nn, "test.spider.text", "mining " + Token + " first", "Carol <carol." + Token + "@from.example>",
				"Write to alice." + Token + "@mail.example\r\nor to bob." + Token + "@mail.example today.\r\n");
			Post(nn, "test.spider.text", "mining " + Token + " second", "Dave <dave." + Token + "@from.example>",
				"skip-" + Token + " this one\r\n");
			Post(nn, "test.spider.text", "other " + Token + " third", "Eve <eve." + Token + "@from.example>",
				"not for the subject filter\r\n");
			Post(nn, "test.spider.bin", "mining " + Token + " \"u" + Token + ".bin\"", "Bin <bin@test.local>",
				"begin 644 u" + Token + ".bin\r\n" + Uue(File1) + "end\r\n");
			Post(nn, "test.spider.bin", "mining " + Token + " \"y" + Token + ".bin\"", "Bin <bin@test.local>",
				"=ybegin line=128 size=" + File2.Length + " name=y" + Token + ".bin\r\n" + YEnc(File2) + "=yend size=" + File2.Length + "\r\n");
			Post(nn, "test.spider.bin", "mining " + Token + " \"p" + Token + ".bmp\"", "Bin <bin@test.local>",
				"begin 644 p" + Token + ".bmp\r\n" + Uue(Picture) + "end\r\n");
			int[] begins = { 0, 300, 600, 900 };
			for (int p = 1; p <= 3; p++)
			{
				int from = begins[p - 1], count = begins[p] - from;
				byte[] part = new byte[count];
				Array.Copy(File3, from, part, 0, count);
				Post(nn, "test.spider.bin", "mining " + Token + " \"m" + Token + ".bin\" (" + p + "/3)", "Bin <bin@test.local>",
					"=ybegin part=" + p + " total=3 line=128 size=900 name=m" + Token + ".bin\r\n"
					+ "=ypart begin=" + (from + 1) + " end=" + (from + count) + "\r\n"
					+ YEnc(part) + "=yend size=" + count + " part=" + p + "\r\n");
			}
			for (int i = 0; i < Bulk; i++)
				Post(nn, "test.spider.misc", "mining " + Token + " bulk " + i.ToString("0000"), "Bulk <bulk@test.local>", "article " + i + "\r\n");
			nn.Quit();
		}

		/// <summary>
		/// The workers and the pooler are foreground threads that run until StopService, which
		/// also saves the running tasks in the current folder: they are switched off here instead,
		/// so that the host can exit and a later StartService starts them again.
		/// </summary>
		public void Dispose()
		{
			ArrayList sets = (ArrayList)MiningTests.Field(typeof(SpidingManager), "toolsSets");
			foreach (ToolsSet ts in new ArrayList(sets))
				ts.State = ToolsSet.ToolsSetState.Off;
			sets.Clear();
			((Thread)MiningTests.Field(typeof(SpidingManager), "poolKeeper")).Abort();
			typeof(SpidingManager).GetField("isSrvRunning", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}

		static void Post(NNTPlib nn, string group, string subject, string from, string body)
		{
			Assert.True(nn.PostMessage("From: " + from + "\r\nNewsgroups: " + group + "\r\nSubject: " + subject
				+ "\r\nMessage-ID: <" + Guid.NewGuid().ToString("N") + "@mining.test>\r\n\r\n" + body), nn.EI.ErrorMessage);
		}

		static byte[] Bytes(int n, int step)
		{
			byte[] b = new byte[n];
			for (int i = 0; i < n; i++)
				b[i] = (byte)(i * step);
			return b;
		}

		static string Uue(byte[] b)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < b.Length; i += 45)
			{
				int n = Math.Min(45, b.Length - i);
				sb.Append((char)(32 + n));
				for (int j = i; j < i + n; j += 3)
				{
					int v = (b[j] << 16) | ((j + 1 < b.Length ? b[j + 1] : 0) << 8) | (j + 2 < b.Length ? b[j + 2] : 0);
					for (int k = 18; k >= 0; k -= 6)
						sb.Append((char)(((v >> k) & 63) == 0 ? '`' : 32 + ((v >> k) & 63)));
				}
				sb.Append("\r\n");
			}
			return sb.Append("`\r\n").ToString();
		}

		static string YEnc(byte[] b)
		{
			MemoryStream ms = new MemoryStream();
			for (int i = 0; i < b.Length; i++)
			{
				byte e = (byte)(b[i] + 42);
				// NUL, LF, CR, '=' and a leading '.' are escaped
				if (e == 0 || e == 10 || e == 13 || e == 61 || (e == 46 && i % 128 == 0))
				{
					ms.WriteByte(61);
					e = (byte)(e + 64);
				}
				ms.WriteByte(e);
				if (i % 128 == 127 || i == b.Length - 1)
				{
					ms.WriteByte(13);
					ms.WriteByte(10);
				}
			}
			return Encoding.Default.GetString(ms.ToArray());
		}
	}

	/// <summary>
	/// Runs tasks through the Running tasks pane and SpidingManager as the program does: the pane
	/// gets its tree root, a task item built as the task dialog builds it is handed to AddTask, and
	/// the workers fetch from inn2 on 127.0.0.1. Every test works in a fresh current directory.
	/// </summary>
	public class MiningTests : IClassFixture<MiningFixture>, IDisposable
	{
		readonly MiningFixture fx;
		readonly string oldDir = Environment.CurrentDirectory;
		readonly string dir = Path.Combine(Path.GetTempPath(), "mining-" + Guid.NewGuid().ToString("N"));
		readonly Form host = new Form();
		readonly SpidingMControl pane = new SpidingMControl();
		readonly TreeView tree = new TreeView();

		public MiningTests(MiningFixture fx)
		{
			this.fx = fx;
			// A control changed from a thread other than its own throws, as Mono's X11 driver
			// may crash or hang on such a change.
			Control.CheckForIllegalCrossThreadCalls = true;
			Directory.CreateDirectory(dir);
			Environment.CurrentDirectory = dir;
			NewsSpiderControl.registration = new LNSecurity.Registration("4572-30", "all", 15, 50);
			if (IconsHolder.Icons == null)
			{
				IconsHolder.Icons = new ImageList();
				for (int i = 0; i < 24; i++)
					IconsHolder.Icons.Images.Add(new System.Drawing.Bitmap(16, 16));
			}
			host.Controls.Add(pane);
			host.Controls.Add(tree);
			host.Show();
			TreeNode root = new TreeNode();
			tree.Nodes.Add(root);
			((IManagerExplorer)pane).SetRootNode(root);
		}

		public void Dispose()
		{
			foreach (TaskContext ctx in Contexts())
				SpidingManager.RemoveTask(ctx.TaskItem.TaskName);
			((System.Timers.Timer)Field(pane, "logTimmer")).Stop();
			Pump(300);
			host.Dispose();
			Control.CheckForIllegalCrossThreadCalls = false;
			Environment.CurrentDirectory = oldDir;
			try { Directory.Delete(dir, true); } catch { }
		}

		internal static object Field(object o, string name)
		{
			Type t = o is Type ? (Type)o : o.GetType();
			return t.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(o is Type ? null : o);
		}

		static ArrayList Contexts()
		{
			return new ArrayList((ArrayList)Field(typeof(SpidingManager), "taskCtxz"));
		}

		static TaskContext Context(string name)
		{
			foreach (TaskContext ctx in Contexts())
				if (ctx.TaskItem.TaskName == name)
					return ctx;
			return null;
		}

		static void Pump(int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Keeps the UI thread answering the workers until the task has finished and removed
		/// itself, at most 90 seconds.
		/// </summary>
		static void WaitDone(string name)
		{
			DateTime end = DateTime.Now.AddSeconds(90);
			while (SpidingManager.GetTaskState(name) != TaskContext.ContextState.Unknown)
			{
				if (DateTime.Now >= end)
				{
					string states = string.Empty;
					foreach (TaskContext c in Contexts())
						states += " " + c.TaskItem.TaskName + ": " + c.State + (c.IsEmpty ? " empty" : string.Empty) + ", " + c.NumThreads + " workers;";
					Assert.True(false, "task " + name + " did not finish;" + states);
				}
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Pump(300);
		}

		static Filter Text(string text, bool include)
		{
			Filter f = new Filter();
			f.ScreenName = text;
			f.Include = include;
			return f;
		}

		TaskViewItem Task(string kind, MiningTask task, string group)
		{
			ManualGroupsList gl = new ManualGroupsList();
			ServerSettings ss = new ServerSettings();
			ss.ServerName = "127.0.0.1";
			ss.Port = 119;
			gl.ServerSettings = ss;
			gl.GroupsNames.Add(new GroupItem(group, 0, 0, true));
			GroupsListViewItem li = new GroupsListViewItem();
			li.Name = "list " + kind + " " + fx.Token;
			li.Date = DateTime.Now.ToString();
			li.Description = string.Empty;
			li.GList = gl;

			TaskViewItem item = new TaskViewItem();
			item.TaskName = kind + " " + fx.Token;
			item.TaskDate = DateTime.Now.ToString();
			task.DownloadDir = Path.Combine("Downloads", item.TaskName);
			task.SubjectFilter = new Filter[] { Text("mining " + fx.Token, true) };
			task.GroupsItems = new GroupsListViewItem[] { li };
			item.Task = task;
			return item;
		}

		[Fact]
		public void Mining_ContentTask_SavesTheArticlesTheFiltersTake()
		{
			TaskViewItem item = Task("content", new ContentMiningTask(), "test.spider.text");
			item.Task.ContentFilter = new Filter[] { Text("skip-" + fx.Token, false), Text(fx.Token, true) };
			Assert.True(SpidingManager.AddTask(item));
			TaskContext ctx = Context(item.TaskName);
			WaitDone(item.TaskName);

			string outDir = Path.Combine(dir, "Downloads", item.TaskName);
			string[] files = Directory.GetFiles(outDir, "*.txt");
			Assert.Equal(new string[] { Path.Combine(outDir, "mining " + fx.Token + " first.txt") }, files);
			string text = File.ReadAllText(files[0], Encoding.Default);
			Assert.Contains("Subject: mining " + fx.Token + " first\r\n", text);
			Assert.Contains("\r\n\r\nWrite to alice." + fx.Token + "@mail.example\r\n", text);

			// the statistics window: group tree, message log and file log
			TreeNode group = ((TreeView)Field(ctx.Form, "treeGroups")).Nodes[0];
			Assert.Equal("test.spider.text", group.Text);
			Assert.Equal("Done: 2", group.Nodes[0].Text);
			Assert.Equal("Total: 2", group.Nodes[1].Text);
			MiningLogControl log = (MiningLogControl)ctx.Form.FileLogger;
			Assert.True(((ListView)Field(log, "listMessages")).Items.Count >= 2);
			ListView filesLog = (ListView)Field(log, "listFiles");
			Assert.Equal("mining " + fx.Token + " first.txt", filesLog.Items[0].Text);
			Assert.Equal("Ok", filesLog.Items[0].SubItems[5].Text);
		}

		/// <summary>
		/// A content file is named from the subject: characters that Windows refuses in a file
		/// name are replaced.
		/// </summary>
		[Fact]
		public void Mining_SubjectWithQuotesBracketsOrPipe_GivesAValidFileName()
		{
			Assert.Equal("Re_ _a_ _b_ c_d", SpidingManager.GetValidFileName("Re: \"a\" <b> c|d"));
		}

		[Fact]
		public void Mining_LinksOfFramesAndAnchors_AreTakenWholeAndInTheirCase()
		{
			ArrayList links = new UrlsExtractor().FindURLs(
				"<frame src=\"Main.html\" name=\"main\">\r\n<a href=\"http://Host/Path/Page.aspx?Id=AbC\">x</a>", null);
			Assert.Equal(new object[] { "Main.html", "http://Host/Path/Page.aspx?Id=AbC" }, links.ToArray());
		}

		[Fact]
		public void Mining_SubjectMatchingTwoFilters_IsFetchedOnce()
		{
			TaskViewItem item = Task("subjects", new ContentMiningTask(), "test.spider.text");
			item.Task.SubjectFilter = new Filter[] { Text("mining " + fx.Token, true), Text(fx.Token, true) };
			Assert.True(SpidingManager.AddTask(item));
			TaskContext ctx = Context(item.TaskName);
			WaitDone(item.TaskName);

			// first and second match both filters, third only the second
			TreeNode group = ((TreeView)Field(ctx.Form, "treeGroups")).Nodes[0];
			Assert.Equal("Total: 3", group.Nodes[1].Text);
			Assert.Equal(3, Directory.GetFiles(Path.Combine(dir, "Downloads", item.TaskName), "*.txt").Length);
		}

		[Fact]
		public void Mining_ContentTask_OverHundredsOfArticles_WithItsMonitorOpen()
		{
			TaskViewItem item = Task("bulk", new ContentMiningTask(), "test.spider.misc");
			Assert.True(SpidingManager.AddTask(item));
			TaskContext ctx = Context(item.TaskName);
			SpidingManager.ShowTaskInfoByName(item.TaskName);
			Assert.True(ctx.Form.Visible);
			WaitDone(item.TaskName);

			Assert.Equal(MiningFixture.Bulk, Directory.GetFiles(Path.Combine(dir, "Downloads", item.TaskName), "*.txt").Length);
			TreeNode group = ((TreeView)Field(ctx.Form, "treeGroups")).Nodes[0];
			Assert.Equal("Done: " + MiningFixture.Bulk, group.Nodes[0].Text);
			MiningLogControl log = (MiningLogControl)ctx.Form.FileLogger;
			// a row for each article fetched and each file written, besides the group's headers
			int fetched = 0;
			foreach (ListViewItem row in ((ListView)Field(log, "listMessages")).Items)
				if (row.SubItems[5].Text == "Ok") fetched++;
			Assert.Equal(MiningFixture.Bulk, fetched);
			ListView files = (ListView)Field(log, "listFiles");
			Assert.Equal(MiningFixture.Bulk, files.Items.Count);
			foreach (ListViewItem row in files.Items)
				Assert.Equal("Ok", row.SubItems[5].Text);
		}
			[Fact]
		public void Mining_EmailsTask_Unregistered_ShowsTheAddressesAndSavesNone()
		{
			TaskViewItem item = Task("emails", new UrlsMiningTask(), "test.spider.text");
			Assert.True(SpidingManager.AddTask(item));
			TaskContext ctx = Context(item.TaskName);
			WaitDone(item.TaskName);

			ListView shown = (ListView)Field(ctx.Form.preViewControl1, "lEmails");
			string all = string.Empty;
			foreach (ListViewItem row in shown.Items)
				all += row.Text + "; ";
			foreach (string who in new string[] { "alice", "bob", "carol", "dave" })
				Assert.Contains(who + "." + fx.Token + "@", all);
			Assert.DoesNotContain("eve." + fx.Token, all);
			Assert.Contains("Unregistered", shown.Columns[0].Text);
			// the monitor made the program folder current, as in the program
			string outDir = Path.Combine(Environment.CurrentDirectory, "Downloads", item.TaskName);
			Assert.True(Directory.Exists(Path.Combine(outDir, "Temp")));
			Assert.Empty(Directory.GetFiles(outDir, "*", SearchOption.AllDirectories));
			Directory.Delete(outDir, true);
		}

		[Fact]
		public void Mining_EmailsTask_RunAgain_ItsAddressesReplaceTheEarlierFile()
		{
			TaskViewItem item = Task("emails again", new UrlsMiningTask(), "test.spider.text");
			item.Task.DownloadDir = Path.Combine(dir, "addresses");
			string result = Path.Combine(item.Task.DownloadDir, item.TaskName + ".txt");
			string temp = Path.Combine(item.Task.DownloadDir, "Temp", item.TaskName + ".txt");
			Directory.CreateDirectory(Path.GetDirectoryName(temp));
			File.WriteAllText(result, "earlier@run.example\r\n");
			// unregistered, the run appends none, so this run's file is put there as a
			// registered run appends it
			File.WriteAllText(temp, "alice." + fx.Token + "@mail.example\r\n");
			Assert.True(SpidingManager.AddTask(item));
			WaitDone(item.TaskName);

			Assert.Equal("alice." + fx.Token + "@mail.example\r\n", File.ReadAllText(result));
			Assert.False(File.Exists(temp));
		}

		[Fact]
		public void Mining_AttachmentsTask_DecodesUuencodedAndYEncFiles()
		{
			AttachMiningTask task = new AttachMiningTask();
			TaskViewItem item = Task("attachments", task, "test.spider.bin");
			Assert.True(SpidingManager.AddTask(item));
			TaskContext ctx = Context(item.TaskName);
			WaitDone(item.TaskName);

			string outDir = Path.Combine(dir, "Downloads", item.TaskName);
			Assert.Equal(fx.File1, File.ReadAllBytes(Path.Combine(outDir, "u" + fx.Token + ".bin")));
			Assert.Equal(fx.File2, File.ReadAllBytes(Path.Combine(outDir, "y" + fx.Token + ".bin")));
			Assert.Equal(fx.File3, File.ReadAllBytes(Path.Combine(outDir, "m" + fx.Token + ".bin")));
			Assert.Equal(fx.Picture, File.ReadAllBytes(Path.Combine(outDir, "p" + fx.Token + ".bmp")));

			// the last picture is shown in one of the monitor's previews
			System.Drawing.Image shown = ((PictureBox)Field(ctx.Form.preViewControl1, "pictViewer")).Image
				?? ((PictureBox)Field(ctx.Form.preViewControl2, "pictViewer")).Image;
			Assert.NotNull(shown);
			Assert.Equal(new System.Drawing.Size(5, 3), shown.Size);
		}

		ListView Rows()
		{
			return (ListView)Field(pane, "listOfRunningTasks");
		}

		void Click(string handler)
		{
			pane.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pane, new object[] { null, EventArgs.Empty });
		}

		[Fact]
		public void Mining_PauseResumeStopAndRunAgain_FromThePane()
		{
			((NumericUpDown)Field(pane, "sizeOfPooledThreads")).Value = 2;
			Assert.Equal(2, SpidingManager.Pool);
			TaskViewItem item = Task("pause", new ContentMiningTask(), "test.spider.text");
			string outDir = Path.Combine(dir, "Downloads", item.TaskName);
			Assert.True(SpidingManager.AddTask(item));
			Rows().Items[0].Selected = true;
			Click("btnPause_Click");
			Pump(3000);
			Assert.Equal(TaskContext.ContextState.Paused, SpidingManager.GetTaskState(item.TaskName));
			Assert.False(Directory.Exists(outDir) && Directory.GetFiles(outDir, "*.txt").Length > 0);

			Click("btnStop_Click");
			Pump(1000);
			Assert.Equal(TaskContext.ContextState.Stopped, SpidingManager.GetTaskState(item.TaskName));
			// the task's log in the pane's upper part
			ListView notes = (ListView)Field(typeof(LogBook), "logBook").GetType().GetField("listNotes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Field(typeof(LogBook), "logBook"));
			Assert.Equal("Task forced to be paused...", notes.Items[notes.Items.Count - 2].SubItems[1].Text);
			Assert.Equal("Task forced to be stopped...", notes.Items[notes.Items.Count - 1].SubItems[1].Text);

			Click("btnRun_Click");
			WaitDone(item.TaskName);
			Assert.Equal(2, Directory.GetFiles(outDir, "*.txt").Length);
		}

		[Fact]
		public void Mining_RemoveRunningTask_DropsItsRowAndSavesNothing()
		{
			TaskViewItem item = Task("remove", new ContentMiningTask(), "test.spider.text");
			Assert.True(SpidingManager.AddTask(item));
			SpidingManager.RemoveTask(item.TaskName);
			Pump(3000);
			Assert.Equal(TaskContext.ContextState.Unknown, SpidingManager.GetTaskState(item.TaskName));
			Assert.Empty(Rows().Items);
			Assert.Null(Context(item.TaskName));
		}

		[Fact]
		public void Mining_OpenResults_StartsTheDesktopOpenerOnTheFolder()
		{
			string bin = Path.Combine(dir, "bin");
			Directory.CreateDirectory(bin);
			string opened = Path.Combine(dir, "opened");
			File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\nprintf %s \"$1\" > '" + opened + "'\n");
			System.Diagnostics.Process.Start("chmod", "+x '" + Path.Combine(bin, "xdg-open") + "'").WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
			try
			{
				TaskViewItem item = Task("open", new ContentMiningTask(), "test.spider.text");
				item.Task.DownloadDir = Path.Combine(dir, "results");
				Directory.CreateDirectory(item.Task.DownloadDir);
				Assert.True(SpidingManager.AddTask(item));
				SpidingManager.SetTaskState(item.TaskName, TaskContext.ContextState.Stopped);
				Rows().Items[0].Selected = true;
				Click("btnOpenResults_Click");
				for (int i = 0; i < 100 && !File.Exists(opened); i++)
					Pump(50);
				Assert.Equal(item.Task.DownloadDir, File.ReadAllText(opened));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}

		/// <summary>
		/// A group of more than ten articles is split into parts that share its name; a part that
		/// is done, or handed back by a worker, must be told from the others.
		/// </summary>
		[Fact]
		public void Mining_GroupParts_DoneAndHandedBack_EachComesBackOnce()
		{
			TaskViewItem item = Task("parts", new ContentMiningTask(), "test.spider.misc");
			TaskContext ctx;
			GroupItem[] parts = new GroupItem[3];
			string list = null;
			// under the task list's lock no worker takes the task
			lock (Field(typeof(SpidingManager), "syncTasks"))
			{
				Assert.True(SpidingManager.AddTask(item));
				ctx = Context(item.TaskName);
				for (int i = 0; i < parts.Length; i++)
				{
					ServerSettings ss;
					NNTPlib headers;
					Assert.Equal(TaskContext.WPSt.Succeed, ctx.GetWorkingPlan(out ss, out parts[i], out list, out headers));
					if (headers != null) headers.Quit();
				}
				ctx.RemoveName(list, parts[1]);
				ctx.RestituteName(list, parts[2]);
				ctx.RestituteAll();
				ctx.State = TaskContext.ContextState.Stopped;
			}

			ArrayList back = ((GroupsListViewItem)Field(ctx, "gettedList")).GList.GroupsNames;
			Assert.Equal(new object[] { parts[2], parts[0] }, back.ToArray());
		}

		/// <summary>
		/// A task set Running has its group lists refreshed from the Groups pane before any worker
		/// has taken a plan from it.
		/// </summary>
		[Fact]
		public void Mining_GroupListsUpdatedBeforeAnyPlan_AreTakenByTheTask()
		{
			TaskViewItem item = Task("lists", new ContentMiningTask(), "test.spider.text");
			GroupsListViewItem changed = new GroupsListViewItem();
			changed.Name = item.Task.GroupsItems[0].Name;
			changed.GList = new ManualGroupsList();
			changed.GList.ServerSettings = item.Task.GroupsItems[0].GList.ServerSettings;
			changed.GList.GroupsNames.Add(new GroupItem("test.spider.misc", 0, 0, true));
			TaskContext ctx;
			lock (Field(typeof(SpidingManager), "syncTasks"))
			{
				Assert.True(SpidingManager.AddTask(item));
				ctx = Context(item.TaskName);
				ctx.UpdateGroupsLists(changed);
				ctx.State = TaskContext.ContextState.Stopped;
			}

			GroupsList taken = ((GroupsListViewItem)((ArrayList)Field(ctx, "groupsLists"))[0]).GList;
			Assert.Equal("test.spider.misc", ((GroupItem)taken.GroupsNames[0]).GroupName);
		}

		/// <summary>
		/// Keeps the UI thread answering the workers until the task has written 20 files, at most
		/// 90 seconds: the workers are then fetching, well before the task ends.
		/// </summary>
		static void WaitMidRun(string outDir)
		{
			for (int i = 0; i < 1800 && !(Directory.Exists(outDir) && Directory.GetFiles(outDir).Length >= 20); i++)
				Pump(50);
		}

		[Fact]
		public void Mining_TaskLeftRunning_IsBackAndResumesAtTheNextStart()
		{
			// the first start makes the Data folder
			SpidingManager.LoadData();
			TaskViewItem item = Task("resume", new ContentMiningTask(), "test.spider.misc");
			string outDir = Path.Combine(dir, "Downloads", item.TaskName);
			Assert.True(SpidingManager.AddTask(item));
			TaskContext ctx = Context(item.TaskName);
			WaitMidRun(outDir);

			// the program closes with the task running, as TContainer's Closing does it: the
			// workers' fetches are cut, each worker leaves by itself, and the running tasks are saved
			SpidingManager.StopService();
			Assert.Equal(0, ctx.NumThreads);
			Assert.True(Directory.GetFiles(outDir).Length < MiningFixture.Bulk, "the task ended before the close");
			Assert.Equal(TaskContext.ContextState.Running, SpidingManager.GetTaskState(item.TaskName));

			// the next start, in the order TContainer and the pane run it, with new workers
			lock (Field(typeof(SpidingManager), "syncTasks"))
			{
				((ArrayList)Field(typeof(SpidingManager), "taskCtxz")).Clear();
				Rows().Items.Clear();
				TreeNode root = new TreeNode();
				tree.Nodes.Add(root);
				((IManagerExplorer)pane).SetRootNode(root);
				SpidingManager.LoadData();
				SpidingManager.Load2Graphics();
			}
			Assert.Equal(item.TaskName, Rows().Items[0].Text);
			WaitDone(item.TaskName);
			Assert.Equal(MiningFixture.Bulk, Directory.GetFiles(outDir, "*.txt").Length);
		}

		[Fact]
		public void Mining_ClosedWhilePaused_EveryWorkerLeavesByItself()
		{
			TaskViewItem item = Task("paused", new ContentMiningTask(), "test.spider.misc");
			string outDir = Path.Combine(dir, "Downloads", item.TaskName);
			Assert.True(SpidingManager.AddTask(item));
			TaskContext ctx = Context(item.TaskName);
			WaitMidRun(outDir);
			Rows().Items[0].Selected = true;
			Click("btnPause_Click");
			Pump(1000);

			// workers waiting in the pause leave at the close, none is aborted
			SpidingManager.StopService();
			Assert.Equal(0, ctx.NumThreads);
			Assert.Equal(TaskContext.ContextState.Paused, SpidingManager.GetTaskState(item.TaskName));
		}
	}
}

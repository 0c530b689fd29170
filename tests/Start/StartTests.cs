using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ErrorHandlers;
using Veldaren.Net.NewsSpider;
using Xunit;

namespace Veldaren.Tests
{
    // The start of the program as TContainer joins it: the main control in a window, its stored
    // data in a fresh Data folder of the current directory, the help file, the error report, and
    // the running tasks saved at close. Needs an X display (xvfb-run).
    public class StartTests
    {
        static readonly BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static object Call(object target, string name, params object[] args)
        {
            Type t = target as Type ?? target.GetType();
            return t.GetMethod(name, Any).Invoke(target is Type ? null : target, args);
        }

        static object Field(Type t, object target, string name)
        {
            return t.GetField(name, Any).GetValue(target);
        }

        // Runs body in a fresh current directory with no server and no running task in memory.
        static void InTempDir(Action<string> body)
        {
            string old = Environment.CurrentDirectory;
            string dir = Path.Combine(Path.GetTempPath(), "h7start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            ServerMControl.Servers.Clear();
            ((ArrayList)Field(typeof(SpidingManager), null, "taskCtxz")).Clear();
            NewsSpiderControl.registration = new LNSecurity.Registration("4572-30", "all", 15, 50);
            Environment.CurrentDirectory = dir;
            try { body(dir); }
            finally
            {
                Environment.CurrentDirectory = old;
                ServerMControl.Servers.Clear();
                ((ArrayList)Field(typeof(SpidingManager), null, "taskCtxz")).Clear();
                try { Directory.Delete(dir, true); } catch { }
            }
        }

        // Stores one news server the way the servers pane does, then forgets it in memory.
        static void StoreServer()
        {
            // The Data folder exists by then: SpidingManager.LoadData makes it at every start.
            Directory.CreateDirectory("Data");
            ServerMControl smc = new ServerMControl();
            ServerViewItem item = new ServerViewItem();
            item.Settings = new ServerSettings();
            item.Settings.ServerName = "127.0.0.1";
            item.Settings.Port = 119;
            ServerMControl.Servers.Add(item);
            Call(smc, "SaveData");
            ServerMControl.Servers.Clear();
        }

        static Form MainWindow(out NewsSpiderControl nsc)
        {
            Form f = new Form();
            f.ClientSize = new System.Drawing.Size(792, 485);
            nsc = new NewsSpiderControl();
            nsc.Dock = DockStyle.Fill;
            nsc.Parent = f;
            f.Show();
            Application.DoEvents();
            return f;
        }

        [Fact]
        public void Start_WizardOnlyWhileNoServerIsStored()
        {
            InTempDir(dir =>
            {
                ServerMControl empty = new ServerMControl();
                ((IManagerExplorer)empty).SetRootNode(new TreeNode());
                Assert.True(LChecking.IsWizardNeeded());

                StoreServer();
                Assert.True(File.Exists(Path.Combine(dir, "Data", "servers.xlist")));
                ServerMControl stored = new ServerMControl();
                ((IManagerExplorer)stored).SetRootNode(new TreeNode());
                Assert.Single(ServerMControl.Servers);
                Assert.False(LChecking.IsWizardNeeded());
            });
        }

        // With no server stored the wizard opens by itself once the window is there, however long
        // the load before it is shown takes.
        [Fact]
        public void Start_WizardWaitsForTheWindow()
        {
            InTempDir(dir =>
            {
                NewsSpiderControl nsc = new NewsSpiderControl();
                System.Threading.Thread.Sleep(2000);
                bool shown = false;
                Timer t = new Timer();
                t.Interval = 100;
                t.Tick += delegate
                {
                    Form top = Application.OpenForms[Application.OpenForms.Count - 1];
                    if (top is TaskWizardForm) { shown = true; top.Close(); }
                };
                Form f = new Form();
                nsc.Parent = f;
                t.Start();
                f.Show();
                for (int i = 0; i < 100 && !shown; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                t.Stop();
                f.Close();
                f.Dispose();
                Assert.True(shown);
            });
        }

        [Fact]
        public void Start_SixRoots_EachShowsItsPane()
        {
            InTempDir(dir =>
            {
                StoreServer();
                NewsSpiderControl nsc;
                Form f = MainWindow(out nsc);
                try
                {
                    TreeView tree = (TreeView)Field(typeof(NewsSpiderControl), nsc, "treeManagersExplorer");
                    IManagerExplorer[] panes = (IManagerExplorer[])Field(typeof(NewsSpiderControl), nsc, "mgrComponents");
                    Assert.Equal(6, tree.Nodes.Count);
                    Assert.Equal(6, panes.Length);
                    Assert.Equal("127.0.0.1", tree.Nodes[0].Nodes[0].Text);
                    for (int i = 0; i < 6; i++)
                    {
                        tree.SelectedNode = tree.Nodes[i];
                        Application.DoEvents();
                        for (int j = 0; j < 6; j++)
                            Assert.True(((UserControl)panes[j]).Visible == (i == j), "root " + i + " pane " + j);
                    }
                }
                finally { f.Close(); f.Dispose(); }
            });
        }

        static string Chm()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            return Path.GetFullPath(Path.Combine(d, "../../../../TContainer/bin/Debug/net48/NGEhelp.chm"));
        }

        [Fact]
        public void Help_FileHoldsEveryTopicTheCodeNames()
        {
            string src = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Chm()), "../../../../Veldaren.Net.NewsSpider"));
            ProcessStartInfo psi = new ProcessStartInfo("chmls", "list \"" + Chm() + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            Process p = Process.Start(psi);
            string listing = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            int topics = 0;
            foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
                foreach (Match m in Regex.Matches(File.ReadAllText(file, Encoding.Default), "\"NGEhelp\\.chm\"\\s*,\\s*@?\"(/[^\"]+)\""))
                {
                    topics++;
                    Assert.Contains(" " + m.Groups[1].Value + "\n", listing);
                }
            Assert.True(topics >= 9, "topics named: " + topics);
            Assert.Contains(" /index.html\n", listing);
        }

        // An exception on the UI thread goes to the handler TContainer registers, which shows
        // exceptionForm; its report link writes Error.eml beside the program.
        [Fact]
        public void ErrorReport_WritesErrorEmlWithTheException()
        {
            string eml = Path.Combine(Application.StartupPath, "Error.eml");
            File.Delete(eml);
            Exception ex;
            try { throw new InvalidOperationException("h7 engine failure"); }
            catch (Exception e) { ex = e; }

            bool shown = false;
            Timer t = new Timer();
            t.Interval = 300;
            // The report runs outside the tick, so that the timer ticks on in the message box that
            // follows it (no mail program opens the file here); each later tick closes the
            // topmost dialog.
            t.Tick += delegate
            {
                Form top = Application.OpenForms[Application.OpenForms.Count - 1];
                if (top is exceptionForm && !shown)
                {
                    shown = true;
                    Assert.Equal("h7 engine failure", ((TextBox)Field(typeof(exceptionForm), top, "txtMessage")).Text);
                    top.BeginInvoke(new MethodInvoker(delegate { Call(top, "lnkReport_LinkClicked", top, new LinkLabelLinkClickedEventArgs(null)); }));
                }
                else if (shown && top.Modal) top.Close();
            };
            t.Start();
            object handler = Activator.CreateInstance(typeof(exceptionForm).Assembly.GetType("ErrorHandlers.ThreadExceptionHandler"));
            Call(handler, "Application_ThreadException", null, new System.Threading.ThreadExceptionEventArgs(ex));
            t.Stop();

            Assert.True(shown);
            string[] lines = File.ReadAllLines(eml, Encoding.Default);
            File.Delete(eml);
            // The headers start on the first line, after the byte order mark.
            Assert.StartsWith("To: ", lines[0]);
            Assert.Contains("Subject: NGE Error report", lines);
            string body = Encoding.UTF8.GetString(Convert.FromBase64String(lines[lines.Length - 1]));
            Assert.Contains("h7 engine failure", body);
            Assert.Contains("System.InvalidOperationException", body);
            Assert.Contains("ErrorReport_WritesErrorEmlWithTheException", body);
        }

        // TContainer's Closing saves the running tasks; the next start's LoadData and
        // Load2Graphics show them again.
        [Fact]
        public void Close_SavesRunningTasks_NextStartShowsThem()
        {
            InTempDir(dir =>
            {
                StoreServer();
                NewsSpiderControl nsc;
                Form f = MainWindow(out nsc);
                try
                {
                    SpidingManager.LoadData();
                    TaskViewItem item = new TaskViewItem();
                    item.TaskName = "h7 saved task";
                    item.Task = new ContentMiningTask();
                    item.Task.DownloadDir = "Downloads/h7";
                    GroupsListViewItem groups = new GroupsListViewItem();
                    groups.Name = "h7 groups";
                    groups.GList = new ManualGroupsList();
                    groups.GList.GroupsNames.Add("test.spider.text");
                    // A port where nothing listens: the engine's workers may pick the task, but it
                    // stays in the list.
                    groups.GList.ServerSettings = new ServerSettings();
                    groups.GList.ServerSettings.ServerName = "127.0.0.1";
                    groups.GList.ServerSettings.Port = 1;
                    item.Task.GroupsItems = new GroupsListViewItem[] { groups };
                    Assert.True(SpidingManager.AddTask(item));
                    // The engine's pooler marks a task Running from a worker thread, which shows
                    // the task's info form.
                    System.Threading.Thread worker = new System.Threading.Thread(delegate ()
                    {
                        SpidingManager.SetTaskState("h7 saved task", TaskContext.ContextState.Running);
                    });
                    worker.Start();
                    Assert.True(worker.Join(10000), "SetTaskState hangs on a worker thread");
                    Application.DoEvents();
                    TaskContext ctx = (TaskContext)((ArrayList)Field(typeof(SpidingManager), null, "taskCtxz"))[0];
                    Assert.True(ctx.Form.Visible);

                    // Closing runs StopService and then SaveData, which is what brings the tasks
                    // back.
                    SpidingManager.SaveData();
                    Assert.True(File.Exists(Path.Combine(dir, "Data", "rtasks.xlist")));
                }
                finally { f.Close(); f.Dispose(); }

                ((ArrayList)Field(typeof(SpidingManager), null, "taskCtxz")).Clear();
                f = MainWindow(out nsc);
                try
                {
                    SpidingManager.LoadData();
                    SpidingManager.Load2Graphics();
                    ArrayList tasks = (ArrayList)Field(typeof(SpidingManager), null, "taskCtxz");
                    Assert.Single(tasks);
                    ListView list = (ListView)Field(typeof(SpidingManager), null, "listRunningTasks");
                    Assert.Single(list.Items);
                    Assert.Equal("h7 saved task", list.Items[0].Text);
                }
                finally { f.Close(); f.Dispose(); }
            });
        }
    }
}

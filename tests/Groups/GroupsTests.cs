using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Veldaren.Net.NewsSpider;
using Veldaren.Net.Nntp;
using Xunit;

namespace Veldaren.Tests
{
    /// <summary>
    /// Drives the modal dialogs that a handler opens: a Windows Forms timer of the test thread
    /// ticks inside their modal loops and takes one step whenever the step's condition holds.
    /// Forms of other threads (the editor's download prompt) are acted on through BeginInvoke.
    /// </summary>
    internal sealed class Steps : IDisposable
    {
        private readonly Timer timer = new Timer();
        private readonly Queue steps = new Queue();
        private readonly DateTime started = DateTime.Now;
        private bool busy;
        internal readonly ArrayList Messages = new ArrayList();
        internal string Counts;
        internal string Failure;

        internal Steps(params Func<Steps, bool>[] list)
        {
            foreach (Func<Steps, bool> s in list) steps.Enqueue(s);
            timer.Interval = 100;
            timer.Tick += Tick;
            timer.Start();
        }

        private void Tick(object sender, EventArgs e)
        {
            if (busy) return;
            busy = true;
            try
            {
                if (steps.Count > 0 && ((Func<Steps, bool>)steps.Peek())(this)) steps.Dequeue();
                else if (steps.Count > 0 && DateTime.Now - started > TimeSpan.FromSeconds(60))
                {
                    Failure = "steps left: " + steps.Count + ", open:";
                    foreach (Form f in Open()) Failure += " " + f.GetType().Name;
                    steps.Clear();
                    foreach (Form f in Open()) f.BeginInvoke((MethodInvoker)f.Close);
                }
            }
            catch (Exception ex) { Failure = ex.ToString(); steps.Clear(); }
            busy = false;
        }

        internal void Done()
        {
            Assert.True(Failure == null && steps.Count == 0, Failure ?? "steps left: " + steps.Count);
        }

        public void Dispose() { timer.Dispose(); }

        internal static Form[] Open()
        {
            ArrayList res = new ArrayList();
            try { foreach (Form f in Application.OpenForms) if (f.Visible && f.IsHandleCreated) res.Add(f); }
            catch (InvalidOperationException) { }
            return (Form[])res.ToArray(typeof(Form));
        }

        internal static Form Find(string typeName)
        {
            foreach (Form f in Open()) if (f.GetType().Name == typeName) return f;
            return null;
        }

        internal static void Click(Control owner, string button)
        {
            Button b = (Button)GroupsTests.F(owner, button);
            owner.BeginInvoke((MethodInvoker)b.PerformClick);
        }

        // Notes the text of an open message box and answers it.
        internal static Func<Steps, bool> Answer(DialogResult answer)
        {
            return s =>
            {
                Form box = Find("MessageBoxForm");
                if (box == null) return false;
                s.Messages.Add(GroupsTests.F(box, "msgbox_text"));
                box.BeginInvoke((MethodInvoker)delegate { box.DialogResult = answer; });
                return true;
            };
        }

        // Checks one server in the cache's server chooser and accepts it.
        internal static Func<Steps, bool> Choose(int server)
        {
            return s =>
            {
                Form f = Find("ServerChooserForm");
                if (f == null) return false;
                ((CheckedListBox)GroupsTests.F(f, "lstServers")).SetItemChecked(server, true);
                Click(f, "btnOk");
                return true;
            };
        }

        // Presses Finish once the cache dialog's download thread is through, noting the counts
        // the dialog shows: "received/total".
        internal static bool FinishDownload(Steps s)
        {
            Form f = Find("CacheOperatorForm");
            if (f == null || ((Button)GroupsTests.F(f, "btnCancel")).Text != "Finish") return false;
            s.Counts = ((TextBox)GroupsTests.F(f, "txtLastRecieved")).Text + "/" + ((TextBox)GroupsTests.F(f, "txtTotal")).Text;
            Click(f, "btnCancel");
            return true;
        }
    }

    public class GroupsTests : IDisposable
    {
        private const string Server = "127.0.0.1";
        private readonly string oldDir = Environment.CurrentDirectory;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "h9-groups-" + Guid.NewGuid().ToString("N"));
        private readonly Form host = new Form();
        // What the last download dialog showed at its end: "received/total".
        private string shownCounts;

        public GroupsTests()
        {
            // A control changed from a thread other than its own throws.
            Control.CheckForIllegalCrossThreadCalls = true;
            NewsSpiderControl.registration = new LNSecurity.Registration("4572-30", "all", 15, 50);
            Directory.CreateDirectory(Path.Combine(dir, Path.Combine("Data", "Cache")));
            Environment.CurrentDirectory = dir;
            ServerMControl.Servers.Clear();
            AddServer(Server);
            AddServer("localhost");
            NextStart();
            host.Show();
        }

        public void Dispose()
        {
            host.Dispose();
            Control.CheckForIllegalCrossThreadCalls = false;
            Environment.CurrentDirectory = oldDir;
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        internal static object F(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (fi != null) return fi.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        private static void Call(object o, string method)
        {
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        private static void SetStatic(Type t, string name, object value)
        {
            t.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        // Adds a stored server and returns its row in the lists.
        private static int AddServer(string name, int port = 119)
        {
            ServerViewItem it = new ServerViewItem();
            ServerSettings ss = new ServerSettings();
            ss.ServerName = name;
            ss.Port = port;
            it.Settings = ss;
            return ServerMControl.Servers.Add(it);
        }

        // Adds server 127.0.0.2 (the chooser tells its rows apart by name) on a port of its own,
        // served by ListServer on the returned thread, and returns its row.
        private static int AddListServer(out System.Threading.Thread server)
        {
            TcpListener l = new TcpListener(IPAddress.Parse("127.0.0.2"), 0);
            l.Start();
            server = new System.Threading.Thread(() => ListServer(l));
            server.IsBackground = true;
            server.Start();
            return AddServer("127.0.0.2", ((IPEndPoint)l.LocalEndpoint).Port);
        }

        // Adds server 127.0.0.2 on a port on which nothing listens any more, and returns its row.
        private static int AddDownServer()
        {
            TcpListener l = new TcpListener(IPAddress.Parse("127.0.0.2"), 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return AddServer("127.0.0.2", port);
        }

        // What a new process starts with: the stores are read again from the data files.
        private static void NextStart()
        {
            SetStatic(typeof(CacheOperator), "xmlElements", new ArrayList());
            SetStatic(typeof(CacheOperator), "xDoc", new XmlDocument());
            GroupsListsView.groupViewItems = new ArrayList();
            SetStatic(typeof(GroupsListsView), "xmlDoc", null);
        }

        private T Pane<T>(TreeNode root) where T : UserControl, IManagerExplorer, new()
        {
            T pane = new T();
            host.Controls.Add(pane);
            pane.SetRootNode(root);
            return pane;
        }

        private static ListView Rows(object pane, string list)
        {
            return (ListView)F(pane, list);
        }

        private static List<string> Names(ArrayList groups)
        {
            List<string> res = new List<string>();
            if (groups != null) foreach (GroupItem gi in groups) res.Add(gi.GroupName);
            return res;
        }

        private static void Innd(string args)
        {
            Process p = Process.Start(new ProcessStartInfo("su", "news -s /bin/sh -c \"/usr/lib/news/bin/ctlinnd -s " + args + "\"") { UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        // New entry through the pane's button: the chooser, then the LIST download.
        private GroupsListCash NewEntry(TreeNode root)
        {
            GroupsListCash cash = Pane<GroupsListCash>(root);
            using (Steps s = new Steps(
                Steps.Choose(0),
                Steps.FinishDownload))
            {
                Call(cash, "btnNewCache_Click");
                s.Done();
                shownCounts = s.Counts;
            }
            return cash;
        }

        [Fact]
        public void Cache_NewEntry_ChosenServerListIsStored()
        {
            TreeNode root = new TreeNode();
            GroupsListCash cash = NewEntry(root);

            ListView rows = Rows(cash, "lstCashedGroups");
            Assert.Equal(1, rows.Items.Count);
            Assert.Equal(Server, rows.Items[0].Text);
            Assert.Equal(DateTime.Now.ToShortDateString(), rows.Items[0].SubItems[1].Text);
            Assert.Equal(Server, root.Nodes[0].Text);
            Assert.Contains("test.spider.text", Names(CacheOperator.GetGroups(Server, null)));
            int count = CacheOperator.GetGroups(Server, null).Count;
            Assert.Equal(count + "/" + count, shownCounts);
            Assert.Equal(2, Directory.GetFiles(Path.Combine("Data", "Cache")).Length);
        }

        [Fact]
        public void Cache_Update_AddsGroupNewOnServer()
        {
            GroupsListCash cash = NewEntry(new TreeNode());
            int before = CacheOperator.GetGroups(Server, null).Count;
            string name = "test.spider.new" + DateTime.Now.Ticks;
            Innd("newgroup " + name + " y h9");
            try
            {
                Rows(cash, "lstCashedGroups").Items[0].Selected = true;
                using (Steps s = new Steps(Steps.FinishDownload))
                {
                    Call(cash, "btnUpdate_Click");
                    s.Done();
                }
            }
            finally { Innd("rmgroup " + name); }

            List<string> names = Names(CacheOperator.GetGroups(Server, null));
            Assert.Contains(name, names);
            Assert.True(names.Count > before);
            Assert.Contains("test.spider.text", names);
        }

        // A news server on loopback whose LIST sends 30,000 groups at once, faster than a window
        // shows them.
        private static void ListServer(TcpListener l)
        {
            using (TcpClient c = l.AcceptTcpClient())
            {
                l.Stop();
                StreamReader r = new StreamReader(c.GetStream());
                StreamWriter w = new StreamWriter(c.GetStream());
                w.Write("200 ready\r\n"); w.Flush();
                try
                {
                    for (string line; (line = r.ReadLine()) != null; )
                    {
                        if (!line.StartsWith("LIST")) { w.Write("200 ok\r\n"); w.Flush(); continue; }
                        w.Write("215 list follows\r\n");
                        for (int i = 0; i < 30000; i++) w.Write("list.group." + i + " 10 1 y\r\n");
                        w.Write(".\r\n"); w.Flush();
                    }
                }
                catch (IOException) { }
            }
        }

        [Fact]
        public void Cache_StopMidDownload_ClosesAtOnceAndStoresNothing()
        {
            System.Threading.Thread server;
            int row = AddListServer(out server);
            GroupsListCash cash = Pane<GroupsListCash>(new TreeNode());
            DateTime pressed = DateTime.MaxValue;
            TimeSpan closing;
            using (Steps s = new Steps(
                Steps.Choose(row),
                st =>
                {
                    Form f = Steps.Find("CacheOperatorForm");
                    if (f == null || int.Parse("0" + ((TextBox)F(f, "txtLastRecieved")).Text) < 3000) return false;
                    pressed = DateTime.Now;
                    Steps.Click(f, "btnCancel");
                    return true;
                }))
            {
                Call(cash, "btnNewCache_Click");
                closing = DateTime.Now - pressed;
                s.Done();
            }
            Assert.True(server.Join(5000));

            Assert.True(closing < TimeSpan.FromSeconds(2), "closed after " + closing);
            Assert.Equal(0, Rows(cash, "lstCashedGroups").Items.Count);
            Assert.Equal(new[] { Path.Combine(Path.Combine("Data", "Cache"), "CacheIndex.xlist") }, Directory.GetFiles(Path.Combine("Data", "Cache")));
        }

        [Fact]
        public void Cache_CloseBoxMidDownload_EndsTheRunAndStoresNothing()
        {
            System.Threading.Thread server;
            int row = AddListServer(out server);
            GroupsListCash cash = Pane<GroupsListCash>(new TreeNode());
            System.Threading.Thread worker = null;
            using (Steps s = new Steps(
                Steps.Choose(row),
                st =>
                {
                    Form f = Steps.Find("CacheOperatorForm");
                    if (f == null || int.Parse("0" + ((TextBox)F(f, "txtLastRecieved")).Text) < 3000) return false;
                    worker = (System.Threading.Thread)F(f, "workerThread");
                    // What the title-bar close box does.
                    f.BeginInvoke((MethodInvoker)f.Close);
                    return true;
                }))
            {
                Call(cash, "btnNewCache_Click");
                s.Done();
            }
            Assert.True(worker.Join(5000), "the download runs on after the close");
            Assert.True(server.Join(5000), "the connection stays open after the close");

            Assert.Equal(0, Rows(cash, "lstCashedGroups").Items.Count);
            Assert.Equal(new[] { Path.Combine(Path.Combine("Data", "Cache"), "CacheIndex.xlist") }, Directory.GetFiles(Path.Combine("Data", "Cache")));
        }

        [Fact]
        public void Cache_ServerDown_WarnsOverTheDialogAndStoresNothing()
        {
            int row = AddDownServer();
            GroupsListCash cash = Pane<GroupsListCash>(new TreeNode());
            Form dialog = null, owner = null;
            using (Steps s = new Steps(
                Steps.Choose(row),
                st =>
                {
                    // The warning comes before "Finish": a run that reaches "Finish" with no box
                    // on this thread fails the checks below.
                    dialog = Steps.Find("CacheOperatorForm");
                    Form box = Steps.Find("MessageBoxForm");
                    if (box == null) return dialog != null && ((Button)F(dialog, "btnCancel")).Text == "Finish";
                    if (!box.InvokeRequired) owner = box.Owner;
                    return Steps.Answer(DialogResult.OK)(st);
                },
                Steps.FinishDownload))
            {
                Call(cash, "btnNewCache_Click");
                s.Done();
                Assert.Contains("666", (string)Assert.Single(s.Messages));
            }

            Assert.Same(dialog, owner);
            Assert.Equal(0, Rows(cash, "lstCashedGroups").Items.Count);
            Assert.Equal(new[] { Path.Combine(Path.Combine("Data", "Cache"), "CacheIndex.xlist") }, Directory.GetFiles(Path.Combine("Data", "Cache")));
        }

        [Fact]
        public void Cache_Remove_DropsRowNodeAndFile()
        {
            TreeNode root = new TreeNode();
            GroupsListCash cash = NewEntry(root);
            Rows(cash, "lstCashedGroups").Items[0].Selected = true;
            using (Steps s = new Steps(Steps.Answer(DialogResult.Yes)))
            {
                Call(cash, "btnRemove_Click");
                s.Done();
                Assert.Contains("\"" + Server + "\"", (string)s.Messages[0]);
            }

            Assert.Equal(0, Rows(cash, "lstCashedGroups").Items.Count);
            Assert.Equal(0, root.Nodes.Count);
            Assert.Null(CacheOperator.GetGroups(Server, null));
            Assert.Equal(new[] { Path.Combine(Path.Combine("Data", "Cache"), "CacheIndex.xlist") }, Directory.GetFiles(Path.Combine("Data", "Cache")));
        }

        [Fact]
        public void Cache_RemoveBeforeSave_DropsEntryAndFile()
        {
            CacheOperator.AddEntry(Server, new ArrayList(new[] { new GroupItem("test.spider.text", 3, 1, true) }));
            CacheOperator.RemoveEntry(Server);

            Assert.False(CacheOperator.IsContain(Server));
            Assert.Empty(Directory.GetFiles(Path.Combine("Data", "Cache")));
        }

        [Fact]
        public void Cache_KeptOnDisk_BackAtNextStart()
        {
            NewEntry(new TreeNode());
            int count = CacheOperator.GetGroups(Server, null).Count;

            NextStart();
            TreeNode root = new TreeNode();
            GroupsListCash cash = Pane<GroupsListCash>(root);
            Assert.Equal(Server, Rows(cash, "lstCashedGroups").Items[0].Text);
            Assert.Equal(Server, root.Nodes[0].Text);
            Assert.Equal(count, CacheOperator.GetGroups(Server, null).Count);
        }

        // Rows of an advListView come from its entries on the control's update timer; the tests
        // dispose the editor after use, which stops that timer.
        private static bool Shown(advListView lv)
        {
            return lv.Items.Count > 0 && ((ListView)lv).Items.Count == lv.Items.Count;
        }

        private static void Pick(advListView lv, params string[] names)
        {
            foreach (ListViewItem row in ((ListView)lv).Items)
                row.Selected = Array.IndexOf(names, row.Text) >= 0;
        }

        private static List<string> ListNames(int i)
        {
            return Names(((GroupsListViewItem)GroupsListsView.groupViewItems[i]).GList.GroupsNames);
        }

        [Fact]
        public void Lists_Build_DownloadsFiltersSubscribesSaves()
        {
            Pane<GroupsListCash>(new TreeNode());
            TreeNode root = new TreeNode();
            GroupsListsView view = Pane<GroupsListsView>(root);
            GroupsListEditor_New ed = null;
            using (Steps s = new Steps(
                st =>
                {
                    Form f = Steps.Find("GroupsListEdForm_New");
                    if (f == null) return false;
                    ed = (GroupsListEditor_New)F(f, "groupsListEditor1");
                    Steps.Click(f, "btnSave");
                    return true;
                },
                Steps.Answer(DialogResult.OK),
                st => { ((ListView)F(ed, "lServers")).Items[0].Selected = true; return true; },
                Steps.Answer(DialogResult.Yes),
                Steps.FinishDownload,
                st => Shown(ed.lAll),
                st =>
                {
                    ((TextBox)F(ed, "txtListName")).Text = "Spider groups";
                    Steps.Click(ed.ParentForm, "btnSave");
                    return true;
                },
                Steps.Answer(DialogResult.OK),
                st =>
                {
                    ((TextBox)F(ed, "tFilter")).Text = "SPIDER";
                    foreach (lvGroupItem it in ed.lAll.Items) Assert.Contains("spider", it.gi.GroupName);
                    return true;
                },
                st => Shown(ed.lAll),
                st =>
                {
                    ((TabControl)F(ed, "tabControl1")).SelectedIndex = 1;
                    Pick(ed.lAll, "test.spider.text", "test.spider.misc");
                    ((Button)F(ed, "bSubscribe")).PerformClick();
                    Pick(ed.lAll, "test.spider.misc");
                    ((Button)F(ed, "bUnsubscribe")).PerformClick();
                    Steps.Click(ed.ParentForm, "btnSave");
                    return true;
                }))
            {
                Call(view, "btnAdd_Click");
                if (ed != null) ed.ParentForm.Dispose();
                s.Done();
                Assert.Equal("You must specify the name for this groups list!", s.Messages[0]);
                Assert.Equal("Cache of that group is empty, download groups list?", s.Messages[1]);
                Assert.Equal("You must select at least one group", s.Messages[2]);
            }

            Assert.Contains("test.spider.text", Names(CacheOperator.GetGroups(Server, null)));
            Assert.Equal(new[] { "test.spider.text" }, ListNames(0));
            Assert.Equal(Server, ((GroupsListViewItem)GroupsListsView.groupViewItems[0]).GList.ServerSettings.ServerName);
            Assert.Equal("Spider groups", view.listGroups.Items[0].Text);
            Assert.Equal("Spider groups", root.Nodes[0].Text);
            Assert.Contains("NameParam=\"Spider groups\"", File.ReadAllText(Path.Combine("Data", "groups.xlist")));
        }

        [Fact]
        public void Lists_Build_FailedDownloadStoresNoCache()
        {
            int row = AddDownServer();
            Pane<GroupsListCash>(new TreeNode());
            GroupsListsView view = Pane<GroupsListsView>(new TreeNode());
            GroupsListEditor_New ed = null;
            using (Steps s = new Steps(
                st =>
                {
                    Form f = Steps.Find("GroupsListEdForm_New");
                    if (f == null) return false;
                    ed = (GroupsListEditor_New)F(f, "groupsListEditor1");
                    ((ListView)F(ed, "lServers")).Items[row].Selected = true;
                    return true;
                },
                Steps.Answer(DialogResult.Yes),
                Steps.Answer(DialogResult.OK),
                Steps.FinishDownload,
                st =>
                {
                    if (((Label)F(ed, "labLoading")).Visible) return false;
                    Steps.Click(ed.ParentForm, "btnCancel");
                    return true;
                }))
            {
                Call(view, "btnAdd_Click");
                if (ed != null) ed.ParentForm.Dispose();
                s.Done();
            }

            Assert.False(CacheOperator.IsContain("127.0.0.2"));
        }

        // A saved list, through the panel's own AddItem, of groups of a cached server.
        private static void SavedList(GroupsListsView view, string name, params string[] groups)
        {
            if (!CacheOperator.IsContain(Server))
            {
                NNTPlib nn = new NNTPlib();
                Assert.True(nn.Connect(new ConnectionDirect(Server, 119, 10000), null));
                ArrayList all = new ArrayList();
                nn.GroupsList(all, null);
                nn.Quit();
                CacheOperator.AddEntry(Server, all);
            }
            GroupsListViewItem it = new GroupsListViewItem();
            it.Name = name;
            it.Date = DateTime.Now.ToShortDateString();
            it.Description = "saved";
            it.GList = new AutoGroupsList();
            it.GList.ServerSettings = ((ServerViewItem)ServerMControl.Servers[0]).Settings;
            it.GList.GroupsNames = new ArrayList();
            foreach (GroupItem gi in CacheOperator.GetGroups(Server, null))
                if (Array.IndexOf(groups, gi.GroupName) >= 0) it.GList.GroupsNames.Add(gi);
            view.AddItem(it);
        }

        [Fact]
        public void Lists_Edit_RewritesTheList()
        {
            GroupsListsView view = Pane<GroupsListsView>(new TreeNode());
            SavedList(view, "Edited", "test.spider.text");
            view.listGroups.Items[0].Selected = true;
            GroupsListEditor_New ed = null;
            using (Steps s = new Steps(
                st =>
                {
                    Form f = Steps.Find("GroupsListEdForm_New");
                    if (f == null) return false;
                    ed = (GroupsListEditor_New)F(f, "groupsListEditor1");
                    return Shown(ed.lAll) && Shown(ed.lSubscribed);
                },
                st =>
                {
                    ((TextBox)F(ed, "txtDescription")).Text = "two groups";
                    ((TabControl)F(ed, "tabControl1")).SelectedIndex = 1;
                    Pick(ed.lAll, "test.spider.bin");
                    ((Button)F(ed, "bSubscribe")).PerformClick();
                    Steps.Click(ed.ParentForm, "btnSave");
                    return true;
                },
                Steps.Answer(DialogResult.Yes)))
            {
                Call(view, "btnProperties_Click");
                if (ed != null) ed.ParentForm.Dispose();
                s.Done();
            }

            Assert.Equal(new[] { "test.spider.text", "test.spider.bin" }, ListNames(0));
            Assert.Equal("two groups", view.listGroups.Items[0].SubItems[2].Text);
            Assert.Single(GroupsListsView.groupViewItems);
            Assert.Contains("DescriptionParam=\"two groups\"", File.ReadAllText(Path.Combine("Data", "groups.xlist")));
        }

        // Opens the saved list 0 in the editor, takes the steps on its all-groups tab once its views
        // are shown, presses the button the steps name, then takes the steps that follow.
        private static void Edit(GroupsListsView view, Func<GroupsListEditor_New, string> steps, params Func<Steps, bool>[] then)
        {
            view.listGroups.Items[0].Selected = true;
            GroupsListEditor_New ed = null;
            List<Func<Steps, bool>> list = new List<Func<Steps, bool>>();
            list.Add(st =>
            {
                Form f = Steps.Find("GroupsListEdForm_New");
                if (f == null) return false;
                ed = (GroupsListEditor_New)F(f, "groupsListEditor1");
                return Shown(ed.lAll) && Shown(ed.lSubscribed);
            });
            list.Add(st =>
            {
                ((TabControl)F(ed, "tabControl1")).SelectedIndex = 1;
                Steps.Click(ed.ParentForm, steps(ed));
                return true;
            });
            list.AddRange(then);
            using (Steps s = new Steps(list.ToArray()))
            {
                Call(view, "btnProperties_Click");
                if (ed != null) ed.ParentForm.Dispose();
                s.Done();
            }
        }

        [Fact]
        public void Lists_Edit_CancelKeepsTheList()
        {
            GroupsListsView view = Pane<GroupsListsView>(new TreeNode());
            SavedList(view, "Kept", "test.spider.text");
            Edit(view, ed =>
            {
                Pick(ed.lAll, "test.spider.bin");
                ((Button)F(ed, "bSubscribe")).PerformClick();
                Pick(ed.lAll, "test.spider.text");
                ((Button)F(ed, "bUnsubscribe")).PerformClick();
                return "btnCancel";
            });

            Assert.Equal(new[] { "test.spider.text" }, ListNames(0));
        }

        [Fact]
        public void Lists_Edit_SubscribingASubscribedGroupKeepsOneCopy()
        {
            GroupsListsView view = Pane<GroupsListsView>(new TreeNode());
            SavedList(view, "Once", "test.spider.text");
            Edit(view, ed =>
            {
                Pick(ed.lAll, "test.spider.text", "test.spider.bin");
                ((Button)F(ed, "bSubscribe")).PerformClick();
                Pick(ed.lAll, "test.spider.text");
                ((Button)F(ed, "bUnsubscribe")).PerformClick();
                return "btnSave";
            }, Steps.Answer(DialogResult.Yes));

            Assert.Equal(new[] { "test.spider.bin" }, ListNames(0));
        }

        [Fact]
        public void Lists_Edit_GroupNewOnServerStaysThroughTheFilter()
        {
            GroupsListsView view = Pane<GroupsListsView>(new TreeNode());
            SavedList(view, "Fresh", "test.spider.text");
            // The cache was last updated yesterday, so the editor asks the server for new groups.
            foreach (XmlElement entry in (ArrayList)typeof(CacheOperator).GetField("xmlElements", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
                entry["LastUpdated"].InnerText = DateTime.Now.AddDays(-1).ToShortDateString();
            string name = "test.spider.fresh" + DateTime.Now.Ticks;
            List<string> all = null, fresh = null;
            Innd("newgroup " + name + " y h9");
            try
            {
                view.listGroups.Items[0].Selected = true;
                GroupsListEditor_New ed = null;
                using (Steps s = new Steps(
                    st =>
                    {
                        Form f = Steps.Find("GroupsListEdForm_New");
                        if (f == null) return false;
                        ed = (GroupsListEditor_New)F(f, "groupsListEditor1");
                        foreach (lvGroupItem it in ed.lNew.Items) if (it.gi.GroupName == name) return true;
                        return false;
                    },
                    st =>
                    {
                        ((TextBox)F(ed, "tFilter")).Text = "spider.fresh";
                        all = new List<string>(); fresh = new List<string>();
                        foreach (lvGroupItem it in ed.lAll.Items) all.Add(it.gi.GroupName);
                        foreach (lvGroupItem it in ed.lNew.Items) fresh.Add(it.gi.GroupName);
                        Steps.Click(ed.ParentForm, "btnCancel");
                        return true;
                    }))
                {
                    Call(view, "btnProperties_Click");
                    if (ed != null) ed.ParentForm.Dispose();
                    s.Done();
                }
            }
            finally { Innd("rmgroup " + name); }

            Assert.Contains(name, fresh);
            Assert.Contains(name, all);
            Assert.DoesNotContain("test.spider.text", all);
            Assert.Contains(name, Names(CacheOperator.GetGroups(Server, null)));
        }

        [Fact]
        public void Lists_Delete_DropsRowNodeAndElement()
        {
            TreeNode root = new TreeNode();
            GroupsListsView view = Pane<GroupsListsView>(root);
            SavedList(view, "First", "test.spider.text");
            SavedList(view, "Second", "test.spider.bin");
            view.listGroups.Items[0].Selected = true;
            using (Steps s = new Steps(Steps.Answer(DialogResult.Yes)))
            {
                Call(view, "btnRemove_Click");
                s.Done();
            }

            Assert.Equal("Second", view.listGroups.Items[0].Text);
            Assert.Equal(1, view.listGroups.Items.Count);
            Assert.Equal("Second", root.Nodes[0].Text);
            Assert.Equal(1, root.Nodes.Count);
            string xml = File.ReadAllText(Path.Combine("Data", "groups.xlist"));
            Assert.DoesNotContain("\"First\"", xml);
            Assert.Contains("\"Second\"", xml);
        }

        [Fact]
        public void Lists_KeptInDataFile_BackAtNextStart()
        {
            SavedList(Pane<GroupsListsView>(new TreeNode()), "Kept", "test.spider.text", "test.spider.misc");

            NextStart();
            TreeNode root = new TreeNode();
            GroupsListsView view = Pane<GroupsListsView>(root);
            Assert.Equal("Kept", view.listGroups.Items[0].Text);
            Assert.Equal("Kept", root.Nodes[0].Text);
            Assert.Equal(Server, ((GroupsListViewItem)GroupsListsView.groupViewItems[0]).GList.ServerSettings.ServerName);
            Assert.Equal(new[] { "test.spider.text", "test.spider.misc" }, ListNames(0));
        }
    }
}

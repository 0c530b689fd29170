using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Veldaren.Net.NewsSpider;
using Veldaren.VisualRegExp;
using Xunit;

namespace Veldaren.Tests
{
    // The tasks pane as the program joins it: TasksMControl on a tree node, in a shown window, with
    // the groups lists of the groups pane; the dialogs it opens are answered from a timer, as a user
    // would. Needs an X display (run under xvfb-run).
    public class TasksTests : IDisposable
    {
        readonly string oldDir = Environment.CurrentDirectory;
        readonly string dir = Path.Combine(Path.GetTempPath(), "tasks-" + Guid.NewGuid().ToString("N"));
        readonly ArrayList oldLists = new ArrayList(GroupsListsView.groupViewItems);
        readonly ArrayList oldTasks = new ArrayList(TasksMControl.tasksList);
        readonly string uid = Guid.NewGuid().ToString("N").Substring(0, 6);
        Form host;
        TasksMControl pane;
        TreeNode root;

        public TasksTests()
        {
            NewsSpiderControl.registration = new LNSecurity.Registration("4572-30", "all", 15, 50);
            Directory.CreateDirectory(Path.Combine(dir, "Data"));
            Environment.CurrentDirectory = dir;
            GroupsListsView.groupViewItems.Clear();
            GroupsListsView.groupViewItems.Add(List("listA", "test.spider.text"));
            GroupsListsView.groupViewItems.Add(List("listB", "test.spider.bin"));
            Start();
        }

        public void Dispose()
        {
            host.Dispose();
            Environment.CurrentDirectory = oldDir;
            GroupsListsView.groupViewItems.Clear();
            GroupsListsView.groupViewItems.AddRange(oldLists);
            TasksMControl.tasksList.Clear();
            TasksMControl.tasksList.AddRange(oldTasks);
            try { Directory.Delete(dir, true); } catch {}
            // The folders the program makes for "save all messages" beside itself.
            foreach (string d in Directory.GetDirectories(Application.StartupPath, "Downloads"))
                foreach (string t in Directory.GetDirectories(d, "*" + uid))
                    Directory.Delete(t, true);
        }

        static GroupsListViewItem List(string name, string group)
        {
            GroupsListViewItem item = new GroupsListViewItem();
            item.Name = name;
            item.GList = new ManualGroupsList();
            item.GList.GroupsNames.Add(group);
            return item;
        }

        // A program start: a new pane loads the tasks file from the current directory.
        void Start()
        {
            if (host != null) host.Dispose();
            TasksMControl.tasksList.Clear();
            pane = new TasksMControl();
            host = new Form();
            host.Controls.Add(pane);
            TreeView tree = new TreeView();
            root = new TreeNode();
            tree.Nodes.Add(root);
            ((IManagerExplorer)pane).SetRootNode(root);
            host.Show();
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Press(Control owner, string text)
        {
            foreach (Control c in owner.Controls)
            {
                if (c is Button && c.Text.Replace("&", "") == text)
                {
                    ((Button)c).PerformClick();
                    return;
                }
                Press(c, text);
            }
        }

        // The modal windows to answer, in the order they come up: each step waits until a window
        // of its kind is on top. A step may open the next window and wait in it.
        readonly Queue<KeyValuePair<Predicate<Form>, Action<Form>>> steps = new Queue<KeyValuePair<Predicate<Form>, Action<Form>>>();
        readonly List<string> messages = new List<string>();
        Exception failure;

        void When<T>(Action<T> answer) where T : Form
        {
            steps.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(
                delegate(Form f) { return f is T; }, delegate(Form f) { answer((T)f); }));
        }

        void WhenMessage(string button)
        {
            steps.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(
                delegate(Form f) { return f.GetType().Name == "MessageBoxForm"; },
                delegate(Form f) { messages.Add(Text(f)); Press(f, button); }));
        }

        void WhenFolderDialog()
        {
            steps.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(
                delegate(Form f) { return f.GetType().FullName.Contains("Dialog"); },
                delegate(Form f)
                {
                    // The user's own folder, "Personal" on the dialog's desktop.
                    foreach (Control c in f.Controls)
                        if (c is TreeView)
                            foreach (TreeNode n in ((TreeView)c).Nodes[0].Nodes)
                                if (n.Text == "Personal") ((TreeView)c).SelectedNode = n;
                    Press(f, "OK");
                }));
        }

        // Mono's message box draws its text itself and keeps it in a field.
        static string Text(Form box)
        {
            string s = string.Empty;
            foreach (FieldInfo f in box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                if (f.FieldType == typeof(string)) s += f.GetValue(box);
            return s;
        }

        void Answering(Action act)
        {
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += delegate
            {
                if (steps.Count == 0 || Application.OpenForms.Count == 0) return;
                Form top = Application.OpenForms[Application.OpenForms.Count - 1];
                if (!steps.Peek().Key(top)) return;
                // Answered after the tick, so that windows it opens get ticks of their own.
                Action<Form> answer = steps.Dequeue().Value;
                top.BeginInvoke((MethodInvoker)delegate
                {
                    try { answer(top); }
                    catch (Exception e) { failure = e; steps.Clear(); top.Close(); }
                });
            };
            failure = null;
            t.Start();
            try { act(); }
            finally { t.Stop(); }
            if (failure != null) throw new Exception("answer failed", failure);
            Assert.Empty(steps);
        }

        // The regex dialog of 003: one word term, saved on closing.
        void WhenRegex(string word)
        {
            When<VisualRegExpMaker>(delegate(VisualRegExpMaker maker) { Press(maker, "Word"); });
            When<RegExpWordWindow>(delegate(RegExpWordWindow wordWindow)
            {
                Field<TextBox>(wordWindow, "txtWord").Text = word;
                wordWindow.Close();
            });
            WhenMessage("Yes");
            When<VisualRegExpMaker>(delegate(VisualRegExpMaker maker) { maker.Close(); });
            WhenMessage("Yes");
        }

        // A filter tab's buttons work while its page is on top.
        static AdvancedFilterControl OnTop(AdvancedFilterControl ui)
        {
            ((TabControl)ui.Parent.Parent).SelectedTab = (TabPage)ui.Parent;
            return ui;
        }

        static void TextFilter(AdvancedFilterControl ui, string text, bool include)
        {
            Press(OnTop(ui), "Text");
            // The new row opens for typing; the typed label is taken when the edit box loses focus.
            ListView list = Field<ListView>(ui, "lstMain");
            object items = typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
            TextBox box = Field<TextBox>(items, "edit_text_box");
            box.Text = text;
            list.Focus();
            if (!include)
            {
                list.Items[0].Selected = true;
                Press(ui, "Operator");
            }
        }

        TaskViewItem Task(string name)
        {
            foreach (TaskViewItem t in TasksMControl.tasksList)
                if (t.TaskName == name) return t;
            return null;
        }

        void Select(int row)
        {
            ListView list = Field<ListView>(pane, "listOfTasks");
            list.SelectedItems.Clear();
            list.Items[row].Selected = true;
        }

        void Add(string name, int type, Action<TaskPropsControl> more)
        {
            When<TaskPropsForm>(delegate(TaskPropsForm f)
            {
                TaskPropsControl p = f.taskProps;
                p.txtTaskName.Text = name;
                p.cmbTaskType.SelectedIndex = type;
                p.listOfGroups.Items[1].Checked = true;
                if (more != null) more(p);
                Press(f, "Ok");
            });
        }

        [Fact]
        public void Add_TaskOfEachType_WithFiltersAndFolders()
        {
            string attach = "att" + uid, content = "cnt" + uid, mails = "eml" + uid;
            Add(attach, 2, delegate(TaskPropsControl p)
            {
                TextFilter(p.subjectFilterUI, "photos", true);
                TextFilter(p.subjectFilterUI, "spam", false);
                Press(OnTop(p.contentFilterUI), "Regex");
                TextFilter(p.attachmentFilterUI, "jpg", true);
                Press(p, "...");
                p.cSrcSave.Checked = true;
                Press(p, "Folder");
            });
            WhenRegex("price");
            WhenFolderDialog();
            WhenFolderDialog();
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });
            Add(content, 0, delegate(TaskPropsControl p) { TextFilter(p.contentFilterUI, "offer", true); });
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });
            Add(mails, 1, null);
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });

            AttachMiningTask a = (AttachMiningTask)Task(attach).Task;
            Assert.Equal(new string[] { "spam", "photos" }, Array.ConvertAll(a.SubjectFilter, f => f.ScreenName));
            Assert.False(a.SubjectFilter[0].Include);
            Assert.True(a.SubjectFilter[1].Include);
            Assert.Matches(a.ContentFilter[0].ScreenName, "the price is");
            Assert.Contains("price", (string)a.ContentFilter[0].BinObj);
            Assert.Equal("jpg", a.AttachFilter[0].ScreenName);
            Assert.Equal("listB", a.GroupsItems[0].Name);
            // The folder picked in the dialog, then the task's own folder in it.
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Assert.Equal(home + Path.DirectorySeparatorChar + attach, a.DownloadDir);
            Assert.Equal(home, Task(attach).SrcFolder);

            ContentMiningTask c = (ContentMiningTask)Task(content).Task;
            Assert.Equal("offer", c.ContentFilter[0].ScreenName);
            // Content tasks keep every message, by default in Downloads/<task>/SRC by the program.
            Assert.Equal(Path.Combine(Application.StartupPath, "Downloads", content, "SRC"), Task(content).SrcFolder);
            Assert.True(Directory.Exists(Task(content).SrcFolder));
            Assert.Equal(Path.Combine("Downloads", content), c.DownloadDir);

            Assert.IsType<UrlsMiningTask>(Task(mails).Task);
            Assert.Equal(string.Empty, Task(mails).SrcFolder);
            Assert.Equal(3, root.Nodes.Count);
        }

        [Fact]
        public void Add_RefusesNoNameNoListAndNameInUse_ThenCancel()
        {
            Add("Kept" + uid, 1, null);
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });

            When<TaskPropsForm>(delegate(TaskPropsForm f) { Press(f, "Ok"); });
            WhenMessage("OK");
            When<TaskPropsForm>(delegate(TaskPropsForm f) { f.taskProps.txtTaskName.Text = "x" + uid; Press(f, "Ok"); });
            WhenMessage("OK");
            When<TaskPropsForm>(delegate(TaskPropsForm f)
            {
                f.taskProps.txtTaskName.Text = "kEPT" + uid;
                f.taskProps.listOfGroups.Items[0].Checked = true;
                Press(f, "Ok");
            });
            WhenMessage("OK");
            When<TaskPropsForm>(delegate(TaskPropsForm f) { Press(f, "Cancel"); });
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });

            Assert.Equal(3, messages.Count);
            Assert.Contains("name", messages[0]);
            Assert.Contains("list", messages[1]);
            Assert.Contains("already exist", messages[2]);
            Assert.Single(TasksMControl.tasksList);
            Assert.Single(root.Nodes);
        }

        // Mono's finalizer of an undisposed modal window lays out its owner on the finalizer thread
        // and ends the process: each window of the builder is disposed when it closes.
        [Fact]
        public void RegexFilter_NewAndReEdited_LeavesNoWindowToTheFinalizer()
        {
            List<WeakReference> windows = new List<WeakReference>();
            for (int k = 0; k < 3; k++)
            {
                string name = "rgx" + k + uid;
                Add(name, 0, delegate(TaskPropsControl p) { Press(OnTop(p.contentFilterUI), "Regex"); });
                WhenRegex("price");
                Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });

                Select(k);
                When<TaskPropsForm>(delegate(TaskPropsForm f)
                {
                    AdvancedFilterControl ui = OnTop(f.taskProps.contentFilterUI);
                    Field<ListView>(ui, "lstMain").Items[0].Selected = true;
                    ui.GetType().GetMethod("ChangeItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ui, null);
                    Press(f, "Ok");
                });
                When<VisualRegExpMaker>(delegate(VisualRegExpMaker maker)
                {
                    windows.Add(new WeakReference(maker));
                    TreeView tree = Field<TreeView>(maker, "mainTree");
                    tree.SelectedNode = tree.Nodes[0];
                    Press(maker, "Change current");
                });
                When<RegExpWordWindow>(delegate(RegExpWordWindow wordWindow)
                {
                    windows.Add(new WeakReference(wordWindow));
                    Field<TextBox>(wordWindow, "txtWord").Text = "offer";
                    wordWindow.Close();
                });
                WhenMessage("Yes");
                When<VisualRegExpMaker>(delegate(VisualRegExpMaker maker) { maker.Close(); });
                WhenMessage("Yes");
                Answering(delegate { Field<Button>(pane, "btnProperties").PerformClick(); });
                Assert.Matches(Task(name).Task.ContentFilter[0].ScreenName, "an offer");
            }

            for (int i = 0; i < 3; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Application.DoEvents();
            }
            foreach (WeakReference w in windows)
                Assert.True(!w.IsAlive || ((Form)w.Target).IsDisposed, w.Target + " was left undisposed");
            Assert.Equal(3, TasksMControl.tasksList.Count);
        }

        // The term window is laid out for Comic Sans MS 9 pt, a line of 17 px, and puts in the page
        // of the type chosen after it has been scaled to the font it got. The page keeps its designed
        // size, so it is cut off unless that font leaves the window at its designed scale.
        [Fact]
        public void RegexFilter_TermWindow_ShowsTheListPageWhole()
        {
            System.Drawing.Rectangle page = default, management = default, chars = default;
            Add("lst" + uid, 0, delegate(TaskPropsControl p) { Press(OnTop(p.contentFilterUI), "Regex"); });
            When<VisualRegExpMaker>(delegate(VisualRegExpMaker maker) { Press(maker, "Word"); });
            When<RegExpWordWindow>(delegate(RegExpWordWindow wordWindow)
            {
                Field<ComboBox>(wordWindow, "cmbReType").SelectedIndex = 2;
                page = Field<TabPage>(wordWindow, "tabXList").ClientRectangle;
                management = Field<GroupBox>(wordWindow, "groupBox1").Bounds;
                chars = Field<ComboBox>(wordWindow, "cmbChrs").Bounds;
                wordWindow.Close();
            });
            WhenMessage("No");
            When<VisualRegExpMaker>(delegate(VisualRegExpMaker maker) { maker.Close(); });
            WhenMessage("No");
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });
            Assert.True(page.Contains(management) && page.Contains(chars), page + " cuts off " + management + " or " + chars);
        }

        // A text filter's row opened for typing again and left as it was keeps its text.
        [Fact]
        public void TextFilter_ReopenedAndLeftUnchanged_KeepsItsText()
        {
            string name = "txt" + uid;
            Add(name, 0, delegate(TaskPropsControl p) { TextFilter(p.contentFilterUI, "offer", true); });
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });

            Select(0);
            When<TaskPropsForm>(delegate(TaskPropsForm f)
            {
                AdvancedFilterControl ui = OnTop(f.taskProps.contentFilterUI);
                ListView list = Field<ListView>(ui, "lstMain");
                list.Items[0].Selected = true;
                ui.GetType().GetMethod("ChangeItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ui, null);
                list.Focus();
                Press(f, "Ok");
            });
            Answering(delegate { Field<Button>(pane, "btnProperties").PerformClick(); });
            Assert.Equal("offer", Task(name).Task.ContentFilter[0].ScreenName);
        }

        [Fact]
        public void Edit_Remove_AndBackAtNextStart()
        {
            string one = "one" + uid, two = "two" + uid;
            Add(one, 2, delegate(TaskPropsControl p) { TextFilter(p.subjectFilterUI, "pics", false); });
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });
            Add(two, 1, null);
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });

            // Edit: a name in use is refused, then a new name, description and download folder.
            Select(0);
            When<TaskPropsForm>(delegate(TaskPropsForm f)
            {
                Assert.Equal(one, f.taskProps.txtTaskName.Text);
                Assert.Equal(Path.Combine("Downloads", one), f.taskProps.txtDestinationPath.Text);
                Assert.True(f.taskProps.listOfGroups.Items[1].Checked);
                f.taskProps.txtTaskName.Text = two.ToUpper();
                Press(f, "Ok");
            });
            WhenMessage("OK");
            When<TaskPropsForm>(delegate(TaskPropsForm f)
            {
                f.taskProps.txtTaskName.Text = "Renamed" + uid;
                f.taskProps.txtDescription.Text = "first\r\nsecond";
                f.taskProps.txtDestinationPath.Text = Path.Combine(dir, "out") + Path.DirectorySeparatorChar;
                Press(f, "Ok");
            });
            Answering(delegate { Field<Button>(pane, "btnProperties").PerformClick(); });
            Assert.Contains("already exist", messages[0]);

            // Remove the second task.
            Select(1);
            WhenMessage("Yes");
            Answering(delegate { Field<Button>(pane, "btnRemove").PerformClick(); });

            Start();
            Assert.Single(TasksMControl.tasksList);
            TaskViewItem t = (TaskViewItem)TasksMControl.tasksList[0];
            Assert.Equal("Renamed" + uid, t.TaskName);
            Assert.Equal("Renamed" + uid, root.Nodes[0].Text);
            Assert.Equal(Path.Combine(dir, "out", "Renamed" + uid), t.Task.DownloadDir);
            Assert.IsType<AttachMiningTask>(t.Task);
            Assert.False(t.Task.SubjectFilter[0].Include);
            Assert.Equal("listB", t.Task.GroupsItems[0].Name);
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "Data", "tasks.xlist"));
            Assert.Equal("first\r\nsecond", ((XmlElement)doc.DocumentElement.FirstChild).GetAttribute("Description"));
        }

        // A tasks file that does not parse is reported at the start and replaced by an empty store,
        // which takes and keeps new tasks.
        [Fact]
        public void Start_CorruptTasksFile_WarnsAndKeepsNewTasks()
        {
            File.WriteAllText(Path.Combine(dir, "Data", "tasks.xlist"), "<TasksStorage><TaskEntry Name=");
            WhenMessage("OK");
            Answering(Start);
            Assert.Contains("corrupted", messages[0]);

            Add("new" + uid, 1, null);
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });
            Start();
            Assert.Single(TasksMControl.tasksList);
            Assert.Equal("new" + uid, root.Nodes[0].Text);
        }

        [Fact]
        public void Run_FromThePaneAndFromTheDialog_ShowsUnderRunningTasks()
        {
            TreeNode running = new TreeNode();
            ListView runningList = new ListView();
            SpidingManager.SetGuiz(running, runningList);
            string saved = "run" + uid, now = "now" + uid;
            Add(saved, 1, null);
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });

            Select(0);
            Field<Button>(pane, "btnRun").PerformClick();
            When<TaskPropsForm>(delegate(TaskPropsForm f)
            {
                f.taskProps.txtTaskName.Text = now;
                f.taskProps.listOfGroups.Items[0].Checked = true;
                Press(f, "Run");
            });
            Answering(delegate { Field<Button>(pane, "btnAdd").PerformClick(); });

            Assert.Equal(2, running.Nodes.Count);
            Assert.Equal(saved, running.Nodes[0].Text);
            Assert.Equal(now, running.Nodes[1].Text);
            Assert.Equal(now, runningList.Items[1].Text);
            Assert.Equal(2, TasksMControl.tasksList.Count);
            SpidingManager.RemoveTask(saved);
            SpidingManager.RemoveTask(now);
        }

        static TreeNode Root()
        {
            TreeView tree = new TreeView();
            return tree.Nodes.Add(string.Empty);
        }

        // Waits while the groups editor loads its server's groups in the background.
        static void Loaded(GroupsListEditor_New editor)
        {
            for (int i = 0; i < 200 && !Field<TextBox>(editor, "txtListName").Enabled; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        [Fact]
        public void Wizard_ServerGroupsListAndTask_WithBackCancelAndRunNow()
        {
            ArrayList oldServers = new ArrayList(ServerMControl.Servers);
            ServerMControl.Servers.Clear();
            try
            {
                // The server's groups are in the cache already, as the server pane leaves them.
                Directory.CreateDirectory(Path.Combine(dir, "Data", "Cache"));
                CacheOperator.LoadData();
                CacheOperator.AddEntry("127.0.0.1", new ArrayList(new string[] { "test.spider.text", "test.spider.bin" }));
                ((IManagerExplorer)new ServerMControl()).SetRootNode(Root());
                GroupsListsView.groupViewItems.Clear();
                ((IManagerExplorer)new GroupsListsView()).SetRootNode(Root());
                ((IManagerExplorer)new PostsMControl()).SetRootNode(Root());
                TreeNode running = new TreeNode();
                SpidingManager.SetGuiz(running, new ListView());

                TaskWizardForm wizard = new TaskWizardForm();
                wizard.Show();
                Button next = Field<Button>(wizard, "bNext"), back = Field<Button>(wizard, "bBack");
                ServerSettingsControl server = Field<ServerSettingsControl>(wizard, "serverSettingsControl1");
                GroupsListEditor_New groups = Field<GroupsListEditor_New>(wizard, "groupsListEditor_New1");
                TaskPropsControl task = Field<TaskPropsControl>(wizard, "taskPropsControl1");
                server.txtServerName.Text = "127.0.0.1";
                server.chkDownloadCache.Checked = false;
                next.PerformClick();
                Loaded(groups);
                Assert.True(groups.Visible);
                back.PerformClick();
                Assert.True(server.Visible);
                next.PerformClick();
                Loaded(groups);
                Field<TextBox>(groups, "txtListName").Text = "wizlist" + uid;
                Field<ArrayList>(groups, "selectedGroups").Add("test.spider.bin");
                next.PerformClick();
                Assert.True(task.Visible);
                back.PerformClick();
                Assert.True(groups.Visible);
                WhenMessage("Yes");
                Answering(delegate { next.PerformClick(); });
                task.txtTaskName.Text = "wiz" + uid;
                foreach (ListViewItem row in task.listOfGroups.Items)
                    row.Checked = row.Text == "wizlist" + uid;
                WhenMessage("Yes");
                Answering(delegate { next.PerformClick(); });

                Assert.False(wizard.Visible);
                Assert.Single(ServerMControl.Servers);
                Assert.Equal("test.spider.bin", Task("wiz" + uid).Task.GroupsItems[0].GList.GroupsNames[0]);
                Assert.Equal("wiz" + uid, root.Nodes[0].Text);
                Assert.Equal("wiz" + uid, running.Nodes[0].Text);
                SpidingManager.RemoveTask("wiz" + uid);

                // Cancel asks first; No stays in the wizard.
                TaskWizardForm again = new TaskWizardForm();
                again.Show();
                WhenMessage("No");
                WhenMessage("Yes");
                Answering(delegate
                {
                    Field<Button>(again, "bCancel").PerformClick();
                    Assert.True(again.Visible);
                    Field<Button>(again, "bCancel").PerformClick();
                });
                Assert.Equal(EndedBy.Exit, again.Ender);
                Assert.False(again.Visible);
            }
            finally
            {
                ServerMControl.Servers.Clear();
                ServerMControl.Servers.AddRange(oldServers);
            }
        }
    }
}

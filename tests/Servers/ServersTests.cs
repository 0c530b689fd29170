using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Veldaren.Net.NewsSpider;
using Veldaren.Net.Nntp;
using Xunit;

namespace Veldaren.Tests
{
    /// <summary>
    /// The servers pane and the posts pane as NewsSpiderControl joins them (tree roots in order,
    /// SetRootNode loading Data/servers.xlist), in a fresh current directory. Dialogs and message
    /// boxes are answered from a timer, as a user would.
    /// </summary>
    public class ServersTests : IDisposable
    {
        private readonly string oldDir = Environment.CurrentDirectory;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "h8-servers-" + Guid.NewGuid().ToString("N"));
        // Beside the test folder, not in it: Mono's Open dialog keeps the folder it last showed.
        private readonly string listFile;
        private Form host;
        private ServerMControl smc;
        private PostsMControl pmc;
        private TreeNode root;
        private ListView list;
        // Windows that other tests left open before this one started.
        private readonly int othersOpen = Application.OpenForms.Count;

        public ServersTests()
        {
            NewsSpiderControl.registration = new LNSecurity.Registration("4572-30", "all", 15, 50);
            listFile = dir + ".txt";
            Directory.CreateDirectory(Path.Combine(dir, "Data"));
            Environment.CurrentDirectory = dir;
            Start();
        }

        public void Dispose()
        {
            host.Dispose();
            Environment.CurrentDirectory = oldDir;
            Directory.Delete(dir, true);
            File.Delete(listFile);
        }

        // One program start: the server list is static, as the program holds it once.
        private void Start()
        {
            if (host != null)
                host.Dispose();
            ServerMControl.serverViewItems.Clear();
            IconsHolder.Icons = new ImageList();
            host = new Form();
            TreeView tree = new TreeView();
            smc = new ServerMControl();
            pmc = new PostsMControl();
            host.Controls.AddRange(new Control[] { tree, smc, pmc });
            foreach (IManagerExplorer pane in new IManagerExplorer[] { smc, pmc })
            {
                TreeNode node = new TreeNode();
                tree.Nodes.Add(node);
                pane.SetRootNode(node);
            }
            root = tree.Nodes[0];
            list = Field<ListView>(smc, "listServers");
            host.Show();
        }

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static void Click(object o, string button)
        {
            Field<Button>(o, button).PerformClick();
        }

        private static void Press(Control owner, string text)
        {
            foreach (Control c in owner.Controls)
            {
                if (c is Button && c.Text.Replace("&", "").Trim() == text)
                {
                    ((Button)c).PerformClick();
                    return;
                }
                Press(c, text);
            }
        }

        // The text a message box shows, read from its form's string fields.
        private static string Said(Form box)
        {
            string all = box.Text;
            foreach (FieldInfo f in box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                if (f.FieldType == typeof(string))
                    all += "|" + f.GetValue(box);
            return all;
        }

        // Answers the windows that open over the host, one step a window, in order; returns the
        // count of steps done so far through the array's last slot.
        private int[] Answer(params Action<Form>[] steps)
        {
            int[] done = new int[1];
            Form last = null;
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 100;
            t.Tick += delegate
            {
                Form top = Application.OpenForms[Application.OpenForms.Count - 1];
                if (top == host || top == last || !top.Visible)
                    return;
                last = top;
                Action<Form> step = steps[done[0]++];
                if (done[0] == steps.Length)
                    t.Stop();
                // Posted, not called: a window that the step opens runs its own loop, and Mono
                // fires no timer again while its Tick is running.
                top.BeginInvoke((MethodInvoker)delegate { step(top); });
            };
            t.Start();
            return done;
        }

        private void Wait(int[] done, int count)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (done[0] < count || Application.OpenForms.Count > othersOpen + 1)
            {
                if (DateTime.Now > end)
                {
                    string open = "";
                    foreach (Form f in Application.OpenForms)
                        open += " " + f.GetType().Name + (f.Visible ? "" : "(hidden)");
                    Assert.True(false, "answered " + done[0] + " of " + count + "; open:" + open);
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static Action<Form> Fill(string name, string port, string user, string password, string description)
        {
            return delegate (Form f)
            {
                ServerSettingsForm form = (ServerSettingsForm)f;
                form.ServerName = name;
                form.srvSet.txtPortNumber.Text = port;
                form.UseAuth = user != null;
                form.UserName = user ?? "";
                form.Password = password ?? "";
                form.Desciption = description;
                form.DownloadCache = false;
                Press(form, "Save");
            };
        }

        private static Action<Form> Box(string expected, string button, ArrayList seen)
        {
            return delegate (Form f)
            {
                seen.Add(Said(f));
                Assert.Contains(expected, Said(f));
                Press(f, button);
            };
        }

        private string Stored()
        {
            return File.ReadAllText(Path.Combine(dir, "Data/servers.xlist"));
        }

        private string[] Combo()
        {
            ComboBox cmb = Field<ComboBox>(pmc, "cmbServers");
            string[] names = new string[cmb.Items.Count];
            cmb.Items.CopyTo(names, 0);
            return names;
        }

        private void Add(string name, string user, string password)
        {
            int[] done = Answer(Fill(name, "119", user, password, "d " + name));
            Click(smc, "btnAddServer");
            Wait(done, 1);
        }

        private ServerSettings Server(int i)
        {
            return ((ServerViewItem)ServerMControl.Servers[i]).Settings;
        }

        [Fact]
        public void Servers_Add_RefusesBlankNameAndBadPort_WithAndWithoutLogin()
        {
            ArrayList seen = new ArrayList();
            int[] done = Answer(
                Fill(" ", "119", null, null, ""),
                Box("Please define news server address", "OK", seen),
                Fill("127.0.0.1", "abc", null, null, ""),
                Box("Please define correct news server port", "OK", seen),
                Fill("127.0.0.1", "119", null, null, "local"));
            Click(smc, "btnAddServer");
            Wait(done, 5);
            Assert.Equal(2, seen.Count);

            Add("localhost", "reader", "readerpw");

            Assert.Equal(2, list.Items.Count);
            Assert.Equal("localhost", list.Items[1].Text);
            Assert.Equal("d localhost", list.Items[1].SubItems[2].Text);
            Assert.Equal(new string[] { "127.0.0.1", "localhost" }, new string[] { root.Nodes[0].Text, root.Nodes[1].Text });
            Assert.Null(Server(0).UserName);
            Assert.Equal("reader", Server(1).UserName);
            Assert.Equal("readerpw", Server(1).Password);
            Assert.Equal(new string[] { "127.0.0.1", "localhost" }, Combo());
            Assert.Equal(2, Stored().Split(new string[] { "<EntryNode" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void Servers_Properties_EditTheChosenServer()
        {
            Add("127.0.0.1", null, null);
            Add("localhost", null, null);
            string before = Stored();

            list.Items[1].Selected = true;
            int[] done = Answer(delegate (Form f)
            {
                ServerSettingsForm form = (ServerSettingsForm)f;
                Assert.Equal("localhost", form.ServerName);
                Assert.False(form.UseAuth);
                form.ServerName = "localhost2";
                form.UseAuth = true;
                form.UserName = "reader";
                form.Desciption = "edited";
                form.DownloadCache = false;
                Press(form, "Save");
            });
            Click(smc, "btnProperties");
            Wait(done, 1);

            Assert.Equal("edited", list.Items[1].SubItems[2].Text);
            Assert.Equal("localhost2", list.Items[1].Text);
            Assert.Equal("localhost2", root.Nodes[1].Text);
            ((IManagerExplorer)pmc).ExecuteCmd(null, ExCommand.Select);
            Assert.Equal(new string[] { "127.0.0.1", "localhost2" }, Combo());
            Assert.Equal("reader", Server(1).UserName);
            Assert.Null(Server(0).UserName);
            Assert.NotEqual(before, Stored());
        }

        [Fact]
        public void Servers_Remove_DeletesFromListTreeFileAndPostsPane()
        {
            Add("127.0.0.1", null, null);
            Add("localhost", null, null);

            list.Items[0].Selected = true;
            ArrayList seen = new ArrayList();
            int[] done = Answer(Box("127.0.0.1", "Yes", seen));
            Click(smc, "btnRemove");
            Wait(done, 1);

            Assert.Single(list.Items);
            Assert.Single(root.Nodes);
            Assert.Equal("localhost", root.Nodes[0].Text);
            Assert.Equal(new string[] { "localhost" }, Combo());
            Assert.DoesNotContain("DescriptionParam=\"d 127.0.0.1\"", Stored());
            Assert.Contains("DescriptionParam=\"d localhost\"", Stored());
        }

        [Fact]
        public void Servers_KeptInTheDataFile_ComeBackAtNextStart()
        {
            Add("127.0.0.1", null, null);
            Add("localhost", "reader", "readerpw");

            Start();

            Assert.Equal(2, list.Items.Count);
            Assert.Equal(2, root.Nodes.Count);
            Assert.Equal("localhost", list.Items[1].Text);
            Assert.Equal("d localhost", list.Items[1].SubItems[2].Text);
            Assert.Equal(119, Server(1).Port);
            Assert.Equal("readerpw", Server(1).Password);
            Assert.Equal(new string[] { "127.0.0.1", "localhost" }, Combo());
        }

        // Mono's Open dialog starts in the folder it last showed, which may be gone: the user
        // starts from the list's folder.
        private void Open(Form f, string button)
        {
            Field<OpenFileDialog>(f, "openFileDlg").InitialDirectory = Path.GetDirectoryName(listFile);
            Click(f, button);
        }

        // The Open dialog of Mono: the file name goes into its editable combo, then Open.
        private static Action<Form> Pick(string file)
        {
            return delegate (Form f)
            {
                Pick(f, file);
                Press(f, "Open");
            };
        }

        private static void Pick(Control owner, string file)
        {
            foreach (Control c in owner.Controls)
            {
                if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                    c.Text = file;
                Pick(c, file);
            }
        }

        [Fact]
        public void Servers_ImportFromFile_AddsServersAndReplacesSameName()
        {
            Add("localhost", "reader", "readerpw");
            File.WriteAllText(listFile, "news1.test.local\r\n\r\n  news2.test.local:563\r\nLOCALHOST\r\nbad.test.local:x\r\n");

            ArrayList seen = new ArrayList();
            int[] done = Answer(
                delegate (Form f) { Open(f, "btnBrowse"); },
                Pick(listFile),
                delegate (Form f) { Assert.Equal(4, Field<CheckedListBox>(f, "lstServers").CheckedItems.Count); Click(f, "btnImport"); },
                Box("bad.test.local:x", "OK", seen));
            Click(smc, "btnImportServers");
            Wait(done, 4);

            Assert.Equal(3, list.Items.Count);
            Assert.Equal(new string[] { "LOCALHOST", "news1.test.local", "news2.test.local" },
                new string[] { root.Nodes[0].Text, root.Nodes[1].Text, root.Nodes[2].Text });
            Assert.Equal("news2.test.local", list.Items[2].Text);
            Assert.Equal(563, Server(2).Port);
            Assert.Null(Server(0).UserName);
            Assert.Equal("Imported from " + Path.GetFileName(listFile), list.Items[1].SubItems[2].Text);
            Assert.Equal(3, Combo().Length);

            Start();
            Assert.Equal(3, list.Items.Count);
        }

        [Fact]
        public void Servers_DialogImport_PicksOneName()
        {
            File.WriteAllText(listFile, "news1.test.local\r\nnews2.test.local:563\r\n");

            string picked = null;
            Action<Form> choose = null;
            // The list fills when the Open dialog has returned: until then the step waits its turn.
            choose = delegate (Form f)
            {
                ListBox servers = Field<ListBox>(f, "lstServers");
                if (servers.Items.Count < 2)
                {
                    f.BeginInvoke((MethodInvoker)delegate { choose(f); });
                    return;
                }
                servers.SelectedIndex = 1;
                Press(f, "Ok");
            };
            int[] done = Answer(
                delegate (Form f) { Click(((ServerSettingsForm)f).srvSet, "bImport"); },
                delegate (Form f) { Open(f, "btnOpen"); },
                Pick(listFile),
                choose,
                delegate (Form f)
                {
                    picked = ((ServerSettingsForm)f).ServerName;
                    Press(f, "Cancel");
                });
            Click(smc, "btnAddServer");
            Wait(done, 5);

            Assert.Equal("news2.test.local", picked);
            Assert.Empty(list.Items);
        }

        [Fact]
        public void Posts_PostToChosenServer_AsksMissingPassword_ReadBack()
        {
            Add("127.0.0.1", null, null);
            Add("localhost", "reader", null);
            string subject = "h8 posts pane " + Guid.NewGuid().ToString("N");

            Field<ComboBox>(pmc, "cmbServers").SelectedIndex = 1;
            Field<TextBox>(pmc, "txtGroups").Text = "test.spider.misc";
            Field<TextBox>(pmc, "txtFrom").Text = "Posts Pane <posts@test.local>";
            Field<TextBox>(pmc, "txtSubject").Text = subject;
            Field<TextBox>(pmc, "txtMessage").Text = "first line\r\n.dot line\r\nlast line";

            ArrayList seen = new ArrayList();
            int[] done = Answer(
                delegate (Form f)
                {
                    Assert.IsType<PasswordForm>(f);
                    Field<TextBox>(f, "txtPassword").Text = "readerpw";
                    Press(f, "Ok");
                },
                Box("The message has been posted", "OK", seen));
            Click(pmc, "btnPost");
            Wait(done, 2);

            NNTPlib nn = NntpLibTests.Open(null);
            GroupItem gi = nn.ChangeGroup("test.spider.misc");
            Hashtable over = new Hashtable();
            nn.Xovers(gi.FirstKnown + "-" + gi.LastKnown, over);
            int number = -1;
            foreach (DictionaryEntry e in over)
                if (((XoverParams)e.Value).Subject == subject)
                    number = (int)e.Key;
            Assert.True(number > 0, "the post is not in the group");
            ArrayList got = nn.GetMessages(new ArticleParamsMSGNUM("test.spider.misc", new int[] { number }, ArticleParts.BODY), new XoverParams(subject, 1));
            nn.Quit();
            Assert.Contains("first line\r\n.dot line\r\nlast line", ((ArticleItem)got[0]).Content);
        }

        [Fact]
        public void Posts_WrongPassword_IsRefusedAndShown()
        {
            Add("localhost", "reader", "wrong");
            Field<TextBox>(pmc, "txtGroups").Text = "test.spider.misc";
            Field<TextBox>(pmc, "txtFrom").Text = "Posts Pane <posts@test.local>";
            Field<TextBox>(pmc, "txtSubject").Text = "never posted";

            ArrayList seen = new ArrayList();
            int[] done = Answer(Box("Can't connect to localhost", "OK", seen));
            Click(pmc, "btnPost");
            Wait(done, 1);
            Assert.True(Field<Button>(pmc, "btnPost").Enabled);
        }

        // The dialog is laid out for Tahoma 8.25 pt, 14 px a line: with that font its Save keeps
        // the designed 60 x 20, room for Mono to draw the caption.
        [Fact]
        public void Servers_Dialog_KeepsItsDesignedButtonSize()
        {
            using (ServerSettingsForm form = new ServerSettingsForm())
            {
                form.Show();
                Assert.Equal(14, form.Font.Height);
                Assert.Equal(new System.Drawing.Size(60, 20), Field<Button>(form, "btnApply").Size);
            }
        }
    }
}

using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Veldaren.Net.Nntp;
using Xunit;

namespace Veldaren.Tests
{
    /// <summary>
    /// Posts one article to the test server (scripts/inn2-setup.sh) and remembers its number.
    /// </summary>
    public class NntpLibFixture
    {
        public const string Host = "127.0.0.1";
        public const int Port = 119;
        public const string Group = "test.nntp.lib";
        public readonly DateTime Before = DateTime.Now.AddMinutes(-5);
        public readonly string Subject = "nntp lib " + Guid.NewGuid().ToString("N");
        public readonly string MsgId = "<" + Guid.NewGuid().ToString("N") + "@test.local>";
        public readonly int Number;

        public NntpLibFixture()
        {
            NNTPlib nn = NntpLibTests.Open(null);
            Assert.True(nn.PostMessage("From: Tester <tester@test.local>\r\nNewsgroups: " + Group +
                "\r\nSubject: " + Subject + "\r\nMessage-ID: " + MsgId +
                "\r\n\r\nfirst body line \u00fc\r\n..dotted line\r\n..\r\nlast body line"), nn.EI.ErrorMessage);
            Number = nn.ChangeGroup(Group).LastKnown;
            nn.Quit();
        }
    }

    public class NntpLibTests : IClassFixture<NntpLibFixture>
    {
        private readonly NntpLibFixture fx;

        public NntpLibTests(NntpLibFixture fx)
        {
            this.fx = fx;
        }

        internal static NNTPlib Open(AuthParams ap)
        {
            NNTPlib nn = new NNTPlib();
            Assert.True(nn.Connect(new ConnectionDirect(NntpLibFixture.Host, NntpLibFixture.Port, 10000), ap), nn.EI.ErrorMessage);
            return nn;
        }

        /// <summary>
        /// A news server on the given loopback port (0: a free one) for one connection: it reads
        /// the client's first two lines, then greets, sends the reply and closes the connection.
        /// </summary>
        private static int ServeOnce(int port, string reply)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(delegate()
            {
                Socket s = listener.AcceptSocket();
                listener.Stop();
                byte[] b = new byte[1024];
                int lines = 0, n;
                while (lines < 2 && (n = s.Receive(b)) > 0)
                    for (int i = 0; i < n; i++)
                        if (b[i] == '\n') lines++;
                s.Send(Encoding.Default.GetBytes("200 ready\r\n" + reply));
                s.Shutdown(SocketShutdown.Both);
                s.Close();
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static ArticleItem Fetch(NNTPlib nn, ArticleParams ap)
        {
            ArrayList got = nn.GetMessages(ap, new XoverParams("s", 1));
            Assert.NotNull(got);
            Assert.Single(got);
            return (ArticleItem)got[0];
        }

        [Fact]
        public void NntpLib_StatusLines_ErrorsAreServerAndLibraryCodes()
        {
            ErrorProcess ep = new ErrorProcess();
            Assert.True(ep.IsOk((string)null));
            Assert.True(ep.IsOk("340 Ok"));
            Assert.True(ep.IsOk("4711\tsubject\tfrom"));
            Assert.False(ep.IsOk("480 Authentication required"));
            Assert.False(ep.IsOk("999 Connection Lost"));
            Assert.False(ep.IsOk(668));
            ErrorInfo ei = ep.GetErrorInfo("666 Connection Failed");
            Assert.Equal(666, ei.ErrorCode);
            Assert.Equal("Connection Failed", ei.ErrorMessage);
        }

        [Fact]
        public void NntpLib_ConnectDirect_WithAuthInfo()
        {
            NNTPlib nn = Open(new AuthParams("reader", "readerpw"));
            Assert.NotNull(nn.ChangeGroup(NntpLibFixture.Group));
            nn.Quit();

            NNTPlib bad = new NNTPlib();
            Assert.False(bad.Connect(new ConnectionDirect(NntpLibFixture.Host, NntpLibFixture.Port, 10000), new AuthParams("reader", "wrong")));
            Assert.Equal(481, bad.EI.ErrorCode);
            bad.Quit();
        }

        [Fact]
        public void NntpLib_ConnectDirect_NoServer_Fails()
        {
            NNTPlib nn = new NNTPlib();
            Assert.False(nn.Connect(new ConnectionDirect(NntpLibFixture.Host, 1, 5000), null));
            Assert.Equal(666, nn.EI.ErrorCode);
        }

        [Theory]
        [InlineData("127.0.0.1:1080", "", "")]
        [InlineData("127.0.0.1:1081", "socks", "sockspw")]
        public void NntpLib_ConnectSocks5(string proxy, string user, string password)
        {
            NNTPlib nn = new NNTPlib();
            Assert.True(nn.Connect(new ConnectionSocks5(NntpLibFixture.Host, NntpLibFixture.Port, 10000, proxy, user, password), null));
            GroupItem gi = nn.ChangeGroup(NntpLibFixture.Group);
            Assert.NotNull(gi);
            Assert.True(gi.LastKnown >= fx.Number);
            nn.Quit();
        }

        [Fact]
        public void NntpLib_ConnectSocks5_PortBytesFrom0x80()
        {
            int port = ServeOnce(0x8080, "");
            NNTPlib nn = new NNTPlib();
            Assert.True(nn.Connect(new ConnectionSocks5(NntpLibFixture.Host, port, 10000, "127.0.0.1:1080", "", ""), null), nn.EI.ErrorMessage);
            nn.Quit();
        }

        [Fact]
        public void NntpLib_ConnectSocks5_WrongProxyLogin_Fails()
        {
            NNTPlib nn = new NNTPlib();
            Assert.False(nn.Connect(new ConnectionSocks5(NntpLibFixture.Host, NntpLibFixture.Port, 10000, "127.0.0.1:1081", "socks", "wrong"), null));
            Assert.Equal(666, nn.EI.ErrorCode);
        }

        [Fact]
        public void NntpLib_GroupsList()
        {
            NNTPlib nn = Open(null);
            ArrayList seen = new ArrayList();
            ArrayList groups = new ArrayList();
            nn.GroupsList(groups, delegate(object sender, EventArgs e) { seen.Add(sender); });
            nn.Quit();
            Assert.Equal(groups.Count, seen.Count);
            GroupItem ours = null;
            foreach (GroupItem gi in groups)
                if (gi.GroupName == NntpLibFixture.Group) ours = gi;
            Assert.NotNull(ours);
            Assert.True(ours.PostingEnabled);
            Assert.True(ours.LastKnown >= fx.Number);

            // the cache keeps the listed groups through BinaryFormatter
            MemoryStream ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, ours);
            ms.Position = 0;
            Assert.Equal(ours.GroupName, ((GroupItem)new BinaryFormatter().Deserialize(ms)).GroupName);
        }

        [Fact]
        public void NntpLib_NewGroups()
        {
            NNTPlib nn = Open(null);
            ArrayList old = new ArrayList();
            nn.NewGroups(new DateTime(2000, 1, 1), null, old, null);
            ArrayList none = new ArrayList();
            nn.NewGroups(DateTime.Now.AddDays(1), null, none, null);
            nn.Quit();
            Assert.Contains(old.ToArray(), o => ((GroupItem)o).GroupName == NntpLibFixture.Group);
            Assert.Empty(none);
        }

        [Fact]
        public void NntpLib_ChangeGroup_ListsArticleNumbers()
        {
            NNTPlib nn = Open(null);
            GroupItem gi = nn.ChangeGroup(NntpLibFixture.Group);
            Assert.Equal(NntpLibFixture.Group, gi.GroupName);
            Assert.Equal(gi.LastKnown - gi.FirstKnown + 1, gi.items.Count);
            Assert.Contains(fx.Number, gi.items.ToArray());

            Assert.Null(nn.ChangeGroup("test.no.such.group"));
            Assert.Equal(411, nn.EI.ErrorCode);
            nn.Quit();
        }

        [Fact]
        public void NntpLib_Xover_OneAndRange()
        {
            NNTPlib nn = Open(null);
            nn.ChangeGroup(NntpLibFixture.Group);
            OnBeforeGetMessageEventArgs one = nn.Xover(fx.Number.ToString());
            Assert.Equal(fx.Subject, one.Subject);
            Assert.True(one.Size > 0);

            Hashtable range = new Hashtable();
            nn.Xovers("1-" + fx.Number, range);
            nn.Quit();
            Assert.Equal(fx.Subject, ((XoverParams)range[fx.Number]).Subject);
            Assert.Equal(one.Size, ((XoverParams)range[fx.Number]).Size);
        }

        [Theory]
        [InlineData(ArticleParts.HEAD, true, false)]
        [InlineData(ArticleParts.BODY, false, true)]
        [InlineData(ArticleParts.ARTICLE, true, true)]
        [InlineData(ArticleParts.ARTICLE_HEAD, true, true)]
        [InlineData(ArticleParts.ARTICLE_BODY, true, true)]
        public void NntpLib_GetMessages_ByNumberAndById(ArticleParts part, bool head, bool body)
        {
            NNTPlib nn = Open(null);
            nn.ChangeGroup(NntpLibFixture.Group);
            ArticleItem byNum = Fetch(nn, new ArticleParamsMSGNUM(NntpLibFixture.Group, new int[] { fx.Number }, part));
            ArticleItem byId = Fetch(nn, new ArticleParamsMSGID(new string[] { fx.MsgId }, part));
            nn.Quit();
            foreach (ArticleItem ai in new ArticleItem[] { byNum, byId })
            {
                Assert.Equal(fx.MsgId, ai.MsgId);
                Assert.Equal("s", ai.Subject);
                Assert.False(ai.Content.StartsWith("\r\n"));
                Assert.Equal(head, ai.Content.Contains("Subject: " + fx.Subject + "\r\n"));
                Assert.Equal(body, ai.Content.Contains("first body line \u00fc\r\n.dotted line\r\n.\r\nlast body line\r\n"));
            }
            Assert.Equal(byNum.Content, byId.Content);
        }

        [Fact]
        public void NntpLib_GetMessages_BeforeGetCancels()
        {
            NNTPlib nn = Open(null);
            nn.ChangeGroup(NntpLibFixture.Group);
            ArrayList asked = new ArrayList();
            nn.BeforeGet += delegate(object source, OnBeforeGetMessageEventArgs e)
            {
                asked.Add(e.MsgNumId);
                e.Cancel = e.MsgNumId == fx.MsgId;
            };
            ArrayList byId = nn.GetMessages(new ArticleParamsMSGID(new string[] { fx.MsgId }, ArticleParts.ARTICLE), new XoverParams("s", 1));
            ArrayList byNum = nn.GetMessages(new ArticleParamsMSGNUM(NntpLibFixture.Group, new int[] { fx.Number }, ArticleParts.HEAD), new XoverParams("s", 1));
            nn.Quit();
            Assert.Empty(byId);
            Assert.Single(byNum);
            Assert.Equal(new object[] { fx.MsgId, fx.Number.ToString() }, asked.ToArray());
        }

        [Fact]
        public void NntpLib_NewNews()
        {
            NNTPlib nn = Open(null);
            ArrayList since = nn.NewNews(NntpLibFixture.Group, fx.Before);
            ArrayList later = nn.NewNews(NntpLibFixture.Group, DateTime.Now.AddDays(1));
            nn.Quit();
            Assert.Contains(fx.MsgId, since.ToArray());
            Assert.Empty(later);
        }

        [Fact]
        public void NntpLib_NewNews_ServerClosesInTheList_IsConnectionLost()
        {
            int port = ServeOnce(0, "200 reader\r\n230 list follows\r\n" + fx.MsgId + "\r\n");
            NNTPlib nn = new NNTPlib();
            Assert.True(nn.Connect(new ConnectionDirect(NntpLibFixture.Host, port, 10000), null), nn.EI.ErrorMessage);
            Task<ArrayList> news = Task.Run(() => nn.NewNews(NntpLibFixture.Group, fx.Before));
            Assert.True(news.Wait(10000));
            Assert.Null(news.Result);
            Assert.Equal(999, nn.EI.ErrorCode);
            nn.Quit();
        }

        [Fact]
        public void NntpLib_PostMessage_ToNoGroup_Fails()
        {
            NNTPlib nn = Open(null);
            Assert.False(nn.PostMessage("From: Tester <tester@test.local>\r\nNewsgroups: test.no.such.group\r\nSubject: lost\r\n\r\nbody"));
            Assert.True(nn.EI.ErrorCode >= 400 && nn.EI.ErrorCode < 500);
            nn.Quit();
        }

        [Fact]
        public void NntpLib_Quit_ClosesTheConnection()
        {
            NNTPlib nn = Open(null);
            nn.Quit();
            Assert.Null(nn.ChangeGroup(NntpLibFixture.Group));
            Assert.Equal(999, nn.EI.ErrorCode);
        }
    }
}

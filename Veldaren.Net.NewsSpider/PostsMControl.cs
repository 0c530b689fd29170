/*
 * The sixth pane: posts an article to newsgroups on one of the stored news servers. The server
 * combo is filled from the servers pane and reloaded through UpdateServers after every change
 * there. Posting connects, sends POST with the article and quits, on a worker thread; the result
 * comes back to the UI thread as a message box. A server whose settings name a user but hold no
 * password gets it asked for with PasswordForm before each post.
 */
using System;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class PostsMControl : System.Windows.Forms.UserControl, IManagerExplorer
	{
		private const string RootNodeName = "Post a message";

		/// <summary>
		/// The pane last created, for the servers pane to reach after a change.
		/// </summary>
		internal static PostsMControl pmc = null;

		private TreeNode rootNode = null;

		private System.Windows.Forms.Label lblPosts;
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.ComboBox cmbServers;
		private System.Windows.Forms.Label lblGroups;
		private System.Windows.Forms.TextBox txtGroups;
		private System.Windows.Forms.Label lblFrom;
		private System.Windows.Forms.TextBox txtFrom;
		private System.Windows.Forms.Label lblSubject;
		private System.Windows.Forms.TextBox txtSubject;
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.Button btnPost;

		private System.ComponentModel.Container components = null;

		private delegate void PostedProc(string error);

		public PostsMControl()
		{
			InitializeComponent();
			pmc = this;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lblPosts = new System.Windows.Forms.Label();
			this.lblServer = new System.Windows.Forms.Label();
			this.cmbServers = new System.Windows.Forms.ComboBox();
			this.lblGroups = new System.Windows.Forms.Label();
			this.txtGroups = new System.Windows.Forms.TextBox();
			this.lblFrom = new System.Windows.Forms.Label();
			this.txtFrom = new System.Windows.Forms.TextBox();
			this.lblSubject = new System.Windows.Forms.Label();
			this.txtSubject = new System.Windows.Forms.TextBox();
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.btnPost = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblPosts
			// 
			this.lblPosts.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblPosts.ForeColor = System.Drawing.SystemColors.Desktop;
			this.lblPosts.Location = new System.Drawing.Point(4, 4);
			this.lblPosts.Name = "lblPosts";
			this.lblPosts.Size = new System.Drawing.Size(240, 32);
			this.lblPosts.TabIndex = 0;
			this.lblPosts.Text = RootNodeName;
			// 
			// lblServer
			// 
			this.lblServer.Location = new System.Drawing.Point(4, 44);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(76, 16);
			this.lblServer.TabIndex = 1;
			this.lblServer.Text = "News server:";
			// 
			// cmbServers
			// 
			this.cmbServers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbServers.Location = new System.Drawing.Point(84, 40);
			this.cmbServers.Name = "cmbServers";
			this.cmbServers.Size = new System.Drawing.Size(300, 21);
			this.cmbServers.TabIndex = 2;
			// 
			// lblGroups
			// 
			this.lblGroups.Location = new System.Drawing.Point(4, 70);
			this.lblGroups.Name = "lblGroups";
			this.lblGroups.Size = new System.Drawing.Size(76, 16);
			this.lblGroups.TabIndex = 3;
			this.lblGroups.Text = "Newsgroups:";
			// 
			// txtGroups
			// 
			this.txtGroups.Location = new System.Drawing.Point(84, 66);
			this.txtGroups.Name = "txtGroups";
			this.txtGroups.Size = new System.Drawing.Size(300, 21);
			this.txtGroups.TabIndex = 4;
			this.txtGroups.Text = "";
			// 
			// lblFrom
			// 
			this.lblFrom.Location = new System.Drawing.Point(4, 96);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(76, 16);
			this.lblFrom.TabIndex = 5;
			this.lblFrom.Text = "From:";
			// 
			// txtFrom
			// 
			this.txtFrom.Location = new System.Drawing.Point(84, 92);
			this.txtFrom.Name = "txtFrom";
			this.txtFrom.Size = new System.Drawing.Size(300, 21);
			this.txtFrom.TabIndex = 6;
			this.txtFrom.Text = "";
			// 
			// lblSubject
			// 
			this.lblSubject.Location = new System.Drawing.Point(4, 122);
			this.lblSubject.Name = "lblSubject";
			this.lblSubject.Size = new System.Drawing.Size(76, 16);
			this.lblSubject.TabIndex = 7;
			this.lblSubject.Text = "Subject:";
			// 
			// txtSubject
			// 
			this.txtSubject.Location = new System.Drawing.Point(84, 118);
			this.txtSubject.Name = "txtSubject";
			this.txtSubject.Size = new System.Drawing.Size(300, 21);
			this.txtSubject.TabIndex = 8;
			this.txtSubject.Text = "";
			// 
			// txtMessage
			// 
			this.txtMessage.AcceptsReturn = true;
			this.txtMessage.Location = new System.Drawing.Point(4, 146);
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtMessage.Size = new System.Drawing.Size(380, 120);
			this.txtMessage.TabIndex = 9;
			this.txtMessage.Text = "";
			this.txtMessage.WordWrap = false;
			// 
			// btnPost
			// 
			this.btnPost.Location = new System.Drawing.Point(4, 272);
			this.btnPost.Name = "btnPost";
			this.btnPost.Size = new System.Drawing.Size(72, 24);
			this.btnPost.TabIndex = 10;
			this.btnPost.Text = "Post";
			this.btnPost.Click += new System.EventHandler(this.btnPost_Click);
			// 
			// PostsMControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblPosts,
																		  this.lblServer,
																		  this.cmbServers,
																		  this.lblGroups,
																		  this.txtGroups,
																		  this.lblFrom,
																		  this.txtFrom,
																		  this.lblSubject,
																		  this.txtSubject,
																		  this.txtMessage,
																		  this.btnPost});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "PostsMControl";
			this.Size = new System.Drawing.Size(400, 304);
			this.Resize += new System.EventHandler(this.PostsMControl_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		#region IManagerExplorer implementation.
		void IManagerExplorer.SetRootNode(TreeNode treeNode)
		{
			this.rootNode = treeNode;
			this.rootNode.Text = RootNodeName;
			this.rootNode.ImageIndex = 17;
			this.rootNode.SelectedImageIndex = 17;
			// The servers pane comes first in the tree, so its servers are loaded by now.
			this.UpdateServers();
		}

		/// <summary>
		/// Select brings the pane forward with the server names as they stand now (a server renamed
		/// in its properties keeps its place in the list); ShowMenu gives the pane's one command.
		/// </summary>
		object IManagerExplorer.ExecuteCmd(TreeNode treeNode, ExCommand cmd)
		{
			if(cmd == ExCommand.Select)
			{
				this.UpdateServers();
				this.Visible = true;
			}
			else if(cmd == ExCommand.ShowMenu)
			{
				Veldaren.GuiEx.MenuItemEx postItem = new Veldaren.GuiEx.MenuItemEx();
				postItem.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;
				postItem.Text = "Post message";
				postItem.Click += new EventHandler(this.btnPost_Click);
				return new ContextMenu(new MenuItem[] {postItem});
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Refills the server combo from the stored servers, keeping the chosen server when it is
		/// still there.
		/// </summary>
		internal void UpdateServers()
		{
			string chosen = this.cmbServers.Text;
			this.cmbServers.Items.Clear();
			foreach(ServerViewItem item in ServerMControl.Servers)
				this.cmbServers.Items.Add(item.Settings.ServerName);

			int idx = this.cmbServers.Items.IndexOf(chosen);
			if(idx < 0 && this.cmbServers.Items.Count > 0)
				idx = 0;
			this.cmbServers.SelectedIndex = idx;
		}

		/// <summary>
		/// Builds the article as it goes on the wire: the headers, an empty line and the text,
		/// every line ending in CRLF and a leading dot doubled. The final CRLF is left to
		/// PostMessage, which ends the article with it.
		/// </summary>
		internal static string MakeArticle(string groups, string from, string subject, string text)
		{
			StringBuilder article = new StringBuilder();
			article.Append("From: " + from + "\r\n");
			article.Append("Newsgroups: " + groups.Replace(" ", "") + "\r\n");
			article.Append("Subject: " + subject + "\r\n");
			article.Append("\r\n");

			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			for(int i = 0; i < lines.Length; i++)
			{
				if(i > 0)
					article.Append("\r\n");
				if(lines[i].StartsWith("."))
					article.Append(".");
				article.Append(lines[i]);
			}
			return article.ToString();
		}

		/// <summary>
		/// Connects, posts and quits; returns null on success, else the error to show.
		/// </summary>
		internal static string Post(ServerSettings servSets, string article)
		{
			NNTPlib nn = new NNTPlib();
			AuthParams ap = null;
			if(servSets.UserName != null)
				ap = new AuthParams(servSets.UserName, servSets.Password);

			try
			{
				if(!nn.Connect(new ConnectionDirect(servSets.ServerName, servSets.Port, 60000), ap))
					return "Can't connect to " + servSets.ServerName + ": " + nn.EI.ErrorMessage;

				if(!nn.PostMessage(article))
					return "The server refused the message: " + nn.EI.ErrorMessage;

				return null;
			}
			catch(Exception ex)
			{
				return ex.Message;
			}
			finally
			{
				try{ nn.Quit(); }
				catch{}
			}
		}

		private void btnPost_Click(object sender, System.EventArgs e)
		{
			if(this.cmbServers.SelectedIndex < 0)
			{
				MessageBox.Show(this, "Please add a news server first", "Information");
				return;
			}
			if(this.txtGroups.Text.Trim().Length == 0 || this.txtFrom.Text.Trim().Length == 0 || this.txtSubject.Text.Trim().Length == 0)
			{
				MessageBox.Show(this, "Please fill in the newsgroups, the sender and the subject", "Information");
				return;
			}

			ServerSettings stored = ((ServerViewItem)ServerMControl.Servers[this.cmbServers.SelectedIndex]).Settings;
			ServerSettings servSets = new ServerSettings();
			servSets.ServerName = stored.ServerName;
			servSets.Port = stored.Port;
			servSets.UserName = stored.UserName;
			servSets.Password = stored.Password;

			// The password typed here is used for this post only and is not stored.
			if(servSets.UserName != null && (servSets.Password == null || servSets.Password.Length == 0))
			{
				PasswordForm pwdForm = new PasswordForm();
				pwdForm.ShowDialog(this);
				if(!pwdForm.Accepted)
					return;
				servSets.Password = pwdForm.Password;
			}

			string article = MakeArticle(this.txtGroups.Text.Trim(), this.txtFrom.Text.Trim(), this.txtSubject.Text.Trim(), this.txtMessage.Text);

			this.btnPost.Enabled = false;
			new Thread(new ThreadStart(new Poster(this, servSets, article).Run)).Start();
		}

		/// <summary>
		/// Back on the UI thread after a post.
		/// </summary>
		private void Posted(string error)
		{
			this.btnPost.Enabled = true;
			if(error == null)
			{
				MessageBox.Show(this, "The message has been posted", "Post a message");
				this.txtMessage.Text = string.Empty;
			}
			else
				MessageBox.Show(this, error, "Post a message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// One post on a worker thread.
		/// </summary>
		private sealed class Poster
		{
			private PostsMControl pane;
			private ServerSettings servSets;
			private string article;

			internal Poster(PostsMControl pane, ServerSettings servSets, string article)
			{
				this.pane = pane;
				this.servSets = servSets;
				this.article = article;
			}

			internal void Run()
			{
				string error = PostsMControl.Post(this.servSets, this.article);
				this.pane.BeginInvoke(new PostedProc(this.pane.Posted), new object[]{ error });
			}
		}

		private void PostsMControl_Resize(object sender, System.EventArgs e)
		{
			try
			{
				// The message box takes the space between the headers and the Post button.
				this.txtMessage.Width = this.ClientSize.Width - 8;
				this.txtMessage.Height = this.ClientSize.Height - this.txtMessage.Top - 36;
				this.btnPost.Top = this.txtMessage.Bottom + 6;
			}
			catch{}
		}
	}
}

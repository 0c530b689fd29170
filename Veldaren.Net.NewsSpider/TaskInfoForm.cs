/*
 * Shows the state of one running task. The constructor stores the output base folder, builds the
 * controls and then creates a TaskStat bound to this form. Worker code reaches the form through
 * Statister, FileLogger, MsgLogger, ShowPreView, AddMails and the group-stat methods. The
 * group-stat methods marshal onto the UI thread and keep each group's counts as text in tree
 * nodes, parsing that text back on every update. The resize handler enforces a minimum size and
 * shares any extra space between the previews and the log.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class TaskInfoForm : System.Windows.Forms.Form
	{
		private TaskStat taskStat;           //  general statistic
		internal PreViewControl preViewControl1;
		private MiningLogControl miningLogControl1;
		private System.Windows.Forms.Button btnOpenResults;
		public System.Windows.Forms.CheckBox cShowLast;
		internal System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.StatusBarPanel statusBarPanel4;
		private System.Windows.Forms.StatusBarPanel statusBarPanel5;		
		private System.Windows.Forms.StatusBarPanel statusBarPanel6;
		internal PreViewControl preViewControl2;
		internal System.Windows.Forms.ProgressBar pDone;
		private System.Windows.Forms.StatusBarPanel statusBarPanel7;
		private System.Windows.Forms.TreeView treeGroups;
		internal System.Windows.Forms.ProgressBar pSpool;
		private string baseName = string.Empty;		//  base name for output directory

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Which preview control gets the next file: 1 or 2, toggled on each call.
		/// </summary>
		private int cur_preview = 1;
		/// <summary>
		/// Serialises the read-parse-write cycles on the group tree nodes.
		/// </summary>
		private object syncTree = new object();

		public TaskInfoForm(string baseName)
		{
			this.baseName = baseName;
			InitializeComponent();
			// Created only after InitializeComponent, so the form it receives already has its
			// controls.
			taskStat = new TaskStat(this);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TaskInfoForm));
			this.preViewControl1 = new PreViewControl();
			this.miningLogControl1 = new MiningLogControl();
			this.btnOpenResults = new System.Windows.Forms.Button();
			this.cShowLast = new System.Windows.Forms.CheckBox();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel7 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel4 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel5 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel6 = new System.Windows.Forms.StatusBarPanel();
			this.preViewControl2 = new PreViewControl();
			this.pDone = new System.Windows.Forms.ProgressBar();
			this.treeGroups = new System.Windows.Forms.TreeView();
			this.pSpool = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel6)).BeginInit();
			this.SuspendLayout();
			// 
			// preViewControl1
			// 
			this.preViewControl1.AutoScroll = true;
			this.preViewControl1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.preViewControl1.Location = new System.Drawing.Point(484, 0);
			this.preViewControl1.Name = "preViewControl1";
			this.preViewControl1.Size = new System.Drawing.Size(300, 256);
			this.preViewControl1.TabIndex = 1;
			// 
			// miningLogControl1
			// 
			this.miningLogControl1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.miningLogControl1.Location = new System.Drawing.Point(0, 260);
			this.miningLogControl1.Name = "miningLogControl1";
			this.miningLogControl1.Size = new System.Drawing.Size(784, 204);
			this.miningLogControl1.TabIndex = 2;
			// 
			// btnOpenResults
			// 
			this.btnOpenResults.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnOpenResults.Image")));
			this.btnOpenResults.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnOpenResults.Location = new System.Drawing.Point(64, 228);
			this.btnOpenResults.Name = "btnOpenResults";
			this.btnOpenResults.Size = new System.Drawing.Size(120, 23);
			this.btnOpenResults.TabIndex = 3;
			this.btnOpenResults.Text = "     Open task results";
			this.btnOpenResults.Click += new System.EventHandler(this.btnOpenResults_Click);
			// 
			// cShowLast
			// 
			this.cShowLast.Checked = true;
			this.cShowLast.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cShowLast.Location = new System.Drawing.Point(4, 184);
			this.cShowLast.Name = "cShowLast";
			this.cShowLast.Size = new System.Drawing.Size(180, 40);
			this.cShowLast.TabIndex = 4;
			this.cShowLast.Text = "Show last downloaded pictures";
			this.cShowLast.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 464);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						   this.statusBarPanel1,
																						   this.statusBarPanel2,
																						   this.statusBarPanel3,
																						   this.statusBarPanel7,
																						   this.statusBarPanel4,
																						   this.statusBarPanel5,
																						   this.statusBarPanel6});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(786, 22);
			this.statusBar1.TabIndex = 5;
			this.statusBar1.Text = "statusBar";
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.Text = "TaskName:";
			this.statusBarPanel1.Width = 140;
			// 
			// statusBarPanel2
			// 
			this.statusBarPanel2.Text = "Kbps: 0";
			this.statusBarPanel2.Width = 144;
			// 
			// statusBarPanel3
			// 
			this.statusBarPanel3.Text = "Done(%):";
			this.statusBarPanel3.Width = 80;
			// 
			// statusBarPanel7
			// 
			this.statusBarPanel7.Width = 134;
			// 
			// statusBarPanel4
			// 
			this.statusBarPanel4.Text = "Group done:";
			this.statusBarPanel4.Width = 90;
			// 
			// statusBarPanel5
			// 
			this.statusBarPanel5.Text = "Total groups:";
			// 
			// statusBarPanel6
			// 
			this.statusBarPanel6.Text = "Item Done:";
			this.statusBarPanel6.Width = 90;
			// 
			// preViewControl2
			// 
			this.preViewControl2.AutoScroll = true;
			this.preViewControl2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.preViewControl2.Location = new System.Drawing.Point(184, 0);
			this.preViewControl2.Name = "preViewControl2";
			this.preViewControl2.Size = new System.Drawing.Size(300, 256);
			this.preViewControl2.TabIndex = 1;
			// 
			// pDone
			// 
			this.pDone.Location = new System.Drawing.Point(368, 468);
			this.pDone.Name = "pDone";
			this.pDone.Size = new System.Drawing.Size(128, 16);
			this.pDone.TabIndex = 6;
			// 
			// treeGroups
			// 
			this.treeGroups.BackColor = System.Drawing.SystemColors.Control;
			this.treeGroups.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.treeGroups.ImageIndex = -1;
			this.treeGroups.Name = "treeGroups";
			this.treeGroups.SelectedImageIndex = -1;
			this.treeGroups.Size = new System.Drawing.Size(184, 180);
			this.treeGroups.TabIndex = 7;
			// 
			// pSpool
			// 
			this.pSpool.Location = new System.Drawing.Point(190, 468);
			this.pSpool.Name = "pSpool";
			this.pSpool.Size = new System.Drawing.Size(92, 16);
			this.pSpool.TabIndex = 6;
			this.pSpool.Visible = false;
			// 
			// TaskInfoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(786, 486);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.treeGroups,
																		  this.pDone,
																		  this.cShowLast,
																		  this.btnOpenResults,
																		  this.miningLogControl1,
																		  this.preViewControl1,
																		  this.preViewControl2,
																		  this.pSpool,
																		  this.statusBar1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.HelpButton = true;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.help);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TaskInfoForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Newsgroup Task Monitor";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TaskInfoForm_Closing);
			this.SizeChanged += new System.EventHandler(this.TaskInfoForm_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel6)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
		// Help feature
		private void help(object sender, System.Windows.Forms.HelpEventArgs hlpevent) 
		{
			Help.ShowHelp(this, "NGEhelp.chm", "/RunningTasks/taskstatus.html");
			hlpevent.Handled = true;
		}

		//
		// Task info form is always active
		//
		private void TaskInfoForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// Cancelling and hiding keeps the form and its controls alive for the whole task,
				// so it can be shown again later; any exception here is ignored.
				e.Cancel = true;
				this.Visible = false;
			}
			catch {}
		}

		internal PreViewControl.ViewMode Mode
		{
			set
			{
				// Message mode hides the second preview and widens the first to 598 px to cover
				// both slots; other modes leave the layout unchanged.
				if (  value == PreViewControl.ViewMode.Message )
				{
					preViewControl2.Visible = false;
					preViewControl1.Location = new Point(186, 0);
					preViewControl1.setSize(new System.Drawing.Size(598, 256));
					cShowLast.Visible = false;
				}
				preViewControl1.Mode = value;
				preViewControl2.Mode = value;
			}
		}

		//
		//  Measurement: !slow operations - IO, network!
		//
		internal void ShowPreView(string fileName)
		{
			try
			{
				string preFile = Path.Combine(baseName, fileName);
				// Files alternate between the two previews: the first goes to preViewControl1, the
				// second to preViewControl2, the third back to preViewControl1. A failed preview
				// is swallowed so the task keeps running.
				if ( cur_preview == 1)
				{
					preViewControl1.ShowPreView(preFile);
					cur_preview = 2;
				} 
				else 
				{
					preViewControl2.ShowPreView(preFile);
					cur_preview = 1;
				}
			}
			catch{}
			}

		
		// MAILS
		internal void AddMails(string mails, int count)
		{
			// Mail addresses always go to the first preview control, on the thread that made it.
			this.BeginInvoke((MethodInvoker)delegate{ this.preViewControl1.AddMails(mails, count); });
		}

		private void btnOpenResults_Click(object sender, System.EventArgs e)
		{
			try 
			{
				// Starting a folder path opens it in the shell (xdg-open under Mono); failures are
				// ignored.
				if(Environment.OSVersion.Platform==PlatformID.Unix) System.Diagnostics.Process.Start("xdg-open", "\""+baseName+"\"");
				else System.Diagnostics.Process.Start(baseName);
			}
			catch 
			{}
	
		}

		internal IRunTaskStat Statister 
		{
			get
			{
				return this.taskStat;
			}
		}
		
		internal IFilesLog FileLogger 
		{
			get
			{
				return this.miningLogControl1;
			}
		}
	
		internal IMessagesLog MsgLogger 
		{
			get
			{
				// One control serves as both the file log and the message log.
				return this.miningLogControl1;
			}
		} 

		internal void AddGroupStat(string groupName, int msgCount)
		{
			// BeginInvoke queues the update for the UI thread without holding the worker, and it
			// needs the window handle to exist.
			this.BeginInvoke(new groupsStat(this.threadSafeAdd), new object[]{groupName, msgCount});
		}

		private void threadSafeAdd(string groupName, int msgs)
		{
			lock(syncTree)
				{
					// search for group
					foreach(TreeNode tn in this.treeGroups.Nodes)
					{
						// Group names match case-insensitively.
						if (tn.Text.ToLower() == groupName.ToLower())
						{
							// group found
							int cur_msgs = int.Parse(tn.Nodes[1].Text.Split(' ')[1]);
							// Each group node has child 0 "Done: n" and child 1 "Total: n", and
							// the number is the second word. For example, "Total: 40" plus 10
							// becomes "Total: 50".
							cur_msgs += msgs;
							tn.Nodes[1].Text = "Total: " + cur_msgs.ToString();	
							return;	// exit
						}
					} 
					// else group is not found make new one
					int newIndex = 
						this.treeGroups.Nodes.Add(new TreeNode(groupName, 
						new TreeNode[]{new TreeNode("Done: 0"), 
										  new TreeNode("Total: "+msgs.ToString())}));
					// A new group starts at "Done: 0" and is expanded.
					this.treeGroups.Nodes[newIndex].Expand();
				}
			}

		internal void UpdateGroupStat(string groupName, int msgDone)
		{
			this.BeginInvoke(new groupsStat(this.threadSafeUpdate), new object[]{groupName, msgDone});
		}

		/// <summary>
		/// The msgs argument is not read, so each call adds exactly one to Done. An unknown group
		/// is left untouched.
		/// </summary>
		private void threadSafeUpdate(string groupName, int msgs)
		{
			lock(syncTree)
				{
					// search for groups
					foreach(TreeNode tn in this.treeGroups.Nodes)
					{
						if (tn.Text.ToLower() == groupName.ToLower())
						{
							// group found
							int cur_msgsDone = 
								int.Parse(tn.Nodes[0].Text.Split(' ')[1]);
							cur_msgsDone++; 
							tn.Nodes[0].Text = "Done: " + cur_msgsDone.ToString();
							return;	// exit
						}
					} 
				}
		}

		private void TaskInfoForm_SizeChanged(object sender, System.EventArgs e)
		{

			// The minimum size is 794x510. Setting Width raises SizeChanged again, and that later
			// pass checks Height.
			if (this.Width < 794) this.Width = 794;
			else if (this.Height < 510) this.Height = 510;
			else
			{
				int widthPart = this.Width - 794;
				int heightPart = this.Height - 510;

				// The extra space is split between the previews and the log. For a 894x610 window,
				// widthPart = 100, heightPart = 100 and least = 50. The log becomes 254 high and
				// the previews 350x306, with preViewControl1 moved to x 534.
				int least= System.Math.Min(heightPart, widthPart) / 2;	
			
				
				// The log takes the vertical extra the previews don't use and sits 46 px above the
				// bottom edge.
				this.miningLogControl1.Height = 204 + (heightPart - least);
				this.miningLogControl1.Width = this.Width - 10;
				this.miningLogControl1.Location = 
					new Point(this.miningLogControl1.Location.X,
					this.Height - (this.miningLogControl1.Height + 46));
				this.pDone.Location = new Point(this.pDone.Location.X, this.Height - 45);
				this.pSpool.Location = new Point(this.pSpool.Location.X, this.Height - 45);
			
				if (preViewControl1.Mode == PreViewControl.ViewMode.Message)
				
						this.preViewControl1.setSize(
							new Size(this.Width - this.preViewControl1.Location.X - 12,
										256 + least));
				else 
					{
						this.preViewControl1.Location = new Point(484 + least, 0);
						this.preViewControl1.setSize(new System.Drawing.Size(300 + least, 256 + least));
						this.preViewControl2.setSize(new System.Drawing.Size(300 + least, 256 + least));
					}
			
			// Buttons
				this.btnOpenResults.Location = new Point(this.btnOpenResults.Location.X, 
														   this.preViewControl1.Height - 28);
				// The checkbox, the button and the tree follow the preview height.
				this.cShowLast.Location = new Point(this.cShowLast.Location.X, 
					this.preViewControl1.Height - 72);
				this.treeGroups.Size = new Size(this.treeGroups.Size.Width, 
					this.preViewControl1.Height - 76);

			}
		}

	}
}

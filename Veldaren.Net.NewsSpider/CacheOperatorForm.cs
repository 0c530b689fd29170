/*
 * Dialog that fetches a server's group list on a worker thread and shows running counts. The
 * caller calls SetServerSettings and then StartGetting. WorkerProc connects through NNTPlib and
 * requests either the full list or only the groups new since dt, and each group arrives through
 * OnAddGroup into innerStorage. The single button stops or closes the dialog. Afterwards the
 * caller checks Accepted and reads GroupsNames.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class CacheOperatorForm : System.Windows.Forms.Form
	{
		private	System.Windows.Forms.Label lblServerName;
		private	System.Windows.Forms.TextBox txtServerName;
		private	System.Windows.Forms.Label label1;
		private	System.Windows.Forms.Label lblLastRecieved;
		private	System.Windows.Forms.GroupBox groupBox1;
		private	System.Windows.Forms.Button btnCancel;
		private	System.Windows.Forms.TextBox txtLastRecieved;
		private	System.Windows.Forms.TextBox txtTotal;

		private		bool				accepted			= false;
		private		bool				excepted			= false;
		private		int					totalGroups			= 0;
		private		DateTime			dt;
		private		Thread				workerThread		= null;
		private		NNTPlib				nntpAgent			= null;
		private		ServerSettings		servSets			= null;
		private		ArrayList			innerStorage		= new ArrayList();
		
		private 	System.ComponentModel.Container components = null;

		public CacheOperatorForm()
		{
			InitializeComponent();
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblServerName = new System.Windows.Forms.Label();
			this.txtServerName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtTotal = new System.Windows.Forms.TextBox();
			this.lblLastRecieved = new System.Windows.Forms.Label();
			this.txtLastRecieved = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblServerName
			// 
			this.lblServerName.Location = new System.Drawing.Point(4, 8);
			this.lblServerName.Name = "lblServerName";
			this.lblServerName.Size = new System.Drawing.Size(72, 16);
			this.lblServerName.TabIndex = 0;
			this.lblServerName.Text = "News server:";
			// 
			// txtServerName
			// 
			this.txtServerName.Location = new System.Drawing.Point(80, 4);
			this.txtServerName.Name = "txtServerName";
			this.txtServerName.ReadOnly = true;
			this.txtServerName.Size = new System.Drawing.Size(228, 21);
			this.txtServerName.TabIndex = 1;
			this.txtServerName.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 68);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(196, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Total number of groups in the cache:";
			// 
			// txtTotal
			// 
			this.txtTotal.Location = new System.Drawing.Point(232, 64);
			this.txtTotal.Name = "txtTotal";
			this.txtTotal.ReadOnly = true;
			this.txtTotal.Size = new System.Drawing.Size(76, 21);
			this.txtTotal.TabIndex = 3;
			this.txtTotal.Text = "";
			// 
			// lblLastRecieved
			// 
			this.lblLastRecieved.Location = new System.Drawing.Point(4, 44);
			this.lblLastRecieved.Name = "lblLastRecieved";
			this.lblLastRecieved.Size = new System.Drawing.Size(224, 16);
			this.lblLastRecieved.TabIndex = 4;
			this.lblLastRecieved.Text = "Number of groups recieved via last update:";
			// 
			// txtLastRecieved
			// 
			this.txtLastRecieved.Location = new System.Drawing.Point(232, 40);
			this.txtLastRecieved.Name = "txtLastRecieved";
			this.txtLastRecieved.ReadOnly = true;
			this.txtLastRecieved.Size = new System.Drawing.Size(76, 21);
			this.txtLastRecieved.TabIndex = 5;
			this.txtLastRecieved.Text = "";
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(4, 28);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(304, 8);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(232, 92);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(76, 24);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "S&top";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// CacheOperatorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(310, 118);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.txtLastRecieved);
			this.Controls.Add(this.lblLastRecieved);
			this.Controls.Add(this.txtTotal);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtServerName);
			this.Controls.Add(this.lblServerName);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "CacheOperatorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "News groups cache";
			this.TopMost = true;
			this.Closed += new System.EventHandler(this.CacheOperatorForm_Closed);
			this.ResumeLayout(false);

		}
		#endregion


		// set up cache list with server settings and group list in the cache
		internal void SetServerSettings(ServerSettings servSets, int totalGroups)
		{
			// Supplies a fixed early date as dt; WorkerProc only uses dt when totalGroups is above
			// zero.
			SetServerSettings(servSets, totalGroups, new DateTime(1950, 1, 1));
		}

		internal void SetServerSettings(ServerSettings servSets, int totalGroups, DateTime dt)
		{
			this.servSets						= servSets;
			this.txtServerName.Text				= servSets.ServerName;
			this.txtTotal.Text					= totalGroups.ToString();
			this.totalGroups					= totalGroups;
			this.dt								= dt;
		}

		// begin receive news groups
		internal void StartGetting()
		{
			try
			{
				// The worker hands its counts to the window's thread, so the window is made first.
				this.CreateHandle();
				workerThread							= new Thread(new ThreadStart(WorkerProc));
				workerThread.Start();
			}
			catch
			{
			}
		}

		internal ArrayList GroupsNames
		{
			get { return innerStorage; }
		}

		
		private void WorkerProc()
		{
			try
			{
				// attempt to connect to a server
				nntpAgent							= new NNTPlib();
				AuthParams				auth		= null;
				// Credentials are sent only when UserName is non-null; an empty name still creates
				// AuthParams.
				if(null!=servSets.UserName)		auth	= new AuthParams(servSets.UserName, servSets.Password);
				try
				{
					// A false result is turned into an exception, so both kinds of failure show
					// the warning and end the run through the outer catch.
					if(!nntpAgent.Connect(new ConnectionDirect(servSets.ServerName, servSets.Port, 600000d), auth))
						throw new Exception();
				}
				catch(Exception e)
				{
					string text = "Remote server forced this connection to be closed. ("+nntpAgent.EI.ErrorCode+" "+nntpAgent.EI.ErrorMessage+")";
					// Shown on the window's thread, over the dialog that owns it: a box of the worker's own
					// stayed behind the dialog, and a Stop pressed then aborted the worker inside it.
					this.Invoke((MethodInvoker)delegate{ MessageBox.Show(this, text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning); });
					throw e;
				}

				// first time
				try
				{
					// Zero or less means nothing is cached, so the full list is requested;
					// otherwise only groups created since dt.
					if(totalGroups<=0)
						nntpAgent.GroupsList(null, new EventHandler(this.OnAddGroup));
					else
						nntpAgent.NewGroups(dt, null, null, new EventHandler(this.OnAddGroup));
				}
				catch(Exception e)
				{
					throw e;
				}

				// disconnect
				nntpAgent.Quit();
			}
			catch
			{
				excepted								= true;
			}
			// Runs after success and failure alike; btnCancel_Click reads this text to tell a
			// finished run from an early stop.
			this.BeginInvoke((MethodInvoker)delegate{ this.btnCancel.Text = "Finish"; });
		}

		private void OnAddGroup(Object sender, EventArgs evArg)
		{
			try
			{
				// sender carries the GroupItem; a sender of any other type throws and is ignored.
				innerStorage.Add((GroupItem)sender);
				string received = innerStorage.Count.ToString();
				// totalGroups started as the cached count, so txtTotal shows the cache plus new
				// groups, while txtLastRecieved shows only this run's.
				totalGroups++;
				string total = totalGroups.ToString();
				// The boxes are changed on the window's thread, and the worker waits for each change,
				// so the window's queue holds no backlog of counts ahead of a click on Stop.
				this.Invoke((MethodInvoker)delegate
				{
					this.txtLastRecieved.Text				= received;
					this.txtTotal.Text						= total;
				});
			}
			catch
			{
			}
		}

		internal bool Accepted
		{
			get	{ return accepted; }
			set { accepted = value; }
		}


		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// The run is ended before the dialog closes, as the close box ends it.
			CacheOperatorForm_Closed(sender, e);
			// Accepted becomes true only when the run reached "Finish" without an exception;
			// pressing Stop earlier leaves it false.
			if(this.btnCancel.Text=="Finish")	accepted	= !excepted;
			this.Close();
		}

		private void CacheOperatorForm_Closed(object sender, System.EventArgs e)
		{
			// Ends a run still going, for Stop before it closes the dialog and for the title-bar
			// close box, so no worker or connection outlives the dialog; after Stop or Finish there
			// is nothing left to end.
			try
			{
				// Until the worker has made its agent and begun to connect, the agent or its
				// connection is null and Quit throws; the worker is aborted all the same.
				nntpAgent.Quit();
				nntpAgent						= null;
			}
			catch
			{
			}
			try
			{
				// Abort alone: on Mono an Interrupt just before it can end the whole process.
				workerThread.Abort();
			}
			catch
			{
			}
		}
	}
}

/*
 * Hosts the settings panel in a fixed, centred dialog with Save and Cancel buttons, and re-exposes
 * the panel's values by reaching into its internal controls. Save requires a non-blank address and
 * a non-negative port, and shows a message otherwise. On success, and on Cancel, it records the
 * outcome in both the panel's Accepted flag and SuccessorCrutch.IsSucceed before closing. The Help
 * button opens a page of a compiled help file.
 */
namespace Veldaren.Net.NewsSpider
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Veldaren.Net.Nntp;

	/// <summary>
	/// This class represents the news server settings dialog.
	/// </summary>
	internal sealed class ServerSettingsForm : System.Windows.Forms.Form
	{
		internal ServerSettingsControl srvSet;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The default constructor -- required for WinForms.Designed.
		/// </summary>
		public ServerSettingsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			srvSet.Parent = this;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.srvSet = new Veldaren.Net.NewsSpider.ServerSettingsControl();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// srvSet
			// 
			this.srvSet.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.srvSet.Name = "srvSet";
			this.srvSet.Size = new System.Drawing.Size(302, 338);
			this.srvSet.TabIndex = 0;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(232, 312);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(60, 20);
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click_1);
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(168, 312);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(60, 20);
			this.btnApply.TabIndex = 9;
			this.btnApply.Text = "&Save";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click_1);
			// 
			// ServerSettingsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(302, 338);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.btnCancel,
					this.btnApply,
					this.srvSet});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.HelpButton = true;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.help);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ServerSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Server properties";
			this.Load += new System.EventHandler(this.ServerSettingsForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// If ShowHelp throws, for example because the help file is missing, the error is swallowed
		/// and Handled stays false.
		/// </summary>
		private void help(object sender, HelpEventArgs hlpevent)
		{
			try
			{
				Help.ShowHelp(this , "NGEhelp.chm" , "/NewsServersLists/AddNSL.html") ;
				hlpevent.Handled = true ;
			}
			catch{}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			srvSet.Accepted = false ;
			SuccessorCrutch.IsSucceed = false ;
			this.Close();
		}

		/// <summary>
		/// Reads the panel's check box directly; this gives the same value as srvSet.DownloadCache.
		/// </summary>
		internal bool DownloadCache
		{
			get { return this.srvSet.chkDownloadCache.Checked ; }
			set { this.srvSet.chkDownloadCache.Checked = value ; }
		}

		internal bool AllowDownload
		{
			get{ return this.srvSet.chkDownloadCache.Enabled ; }
			set{ this.srvSet.chkDownloadCache.Enabled = value ; }
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			srvSet.Accepted = true ;
			SuccessorCrutch.IsSucceed = true ;
			this.Close();
		}

		private void ServerSettingsForm_Load(object sender, System.EventArgs e)
		{	
			try
			{
			}
			catch{}
		}

		/// <summary>
		/// The checks stop at the first failure. An address of only spaces counts as blank, and
		/// port text "abc" makes srvSet.Port return -1, so the port message appears. Close is
		/// reached only in the else branch, so the dialog stays open until both checks pass.
		/// </summary>
		private void btnApply_Click_1(object sender, System.EventArgs e)
		{
			if( srvSet.ServerName.Trim().Length == 0)
			{
				MessageBox.Show(@"Please define news server address" , "Information") ;
			}
			else if( srvSet.Port < 0 )
			{
				MessageBox.Show(@"Please define correct news server port" , "Information")  ;
			}
			else
			{
				srvSet.Accepted = true ;
				SuccessorCrutch.IsSucceed  = true ;
				this.Close();
			}
		}

		/// <summary>
		/// The button's DialogResult is Cancel, so a modal ShowDialog ends with that result, and
		/// both flags are cleared so Accepted reads false.
		/// </summary>
		private void btnCancel_Click_1(object sender, System.EventArgs e)
		{
			srvSet.Accepted = false ;
			SuccessorCrutch.IsSucceed = false ;
			this.Close();
		}

		internal bool UseAuth
		{
			get{ return this.srvSet.chkUseAuth.Checked ; }
			set{ this.srvSet.chkUseAuth.Checked = value  ; }
		}
		/// <summary>
		/// Forwards to the panel, so the form and the panel always report the same flag.
		/// </summary>
		internal bool Accepted 
		{
			get{ return srvSet.Accepted ; }
			set{ srvSet.Accepted = value ; }
		}

		/// <summary>
		/// Unlike srvSet.Port, nothing is caught here, so text such as "abc" raises FormatException
		/// rather than giving -1.
		/// </summary>
		internal int Port 
		{
			get { return Int32.Parse(srvSet.txtPortNumber.Text ) ;  }
			set { srvSet.txtPortNumber.Text = value.ToString() ;}
		}

		internal string ServerName
		{
			get{ return srvSet.txtServerName.Text ; }
			set{ srvSet.txtServerName.Text = value ; }
		}
		
		internal string UserName 
		{
			get{ return srvSet.txtUserName.Text ; }
			set{ srvSet.txtUserName.Text = value ; }
		}

		internal string Desciption 
		{
			get{ return srvSet.txtDescription.Text ; }
			set{ srvSet.txtDescription.Text = value ; }
		}

		internal string Password 
		{
			get{ return srvSet.txtPassword.Text ; }
			set{ srvSet.txtPassword.Text = value ; }
		}
	}
}

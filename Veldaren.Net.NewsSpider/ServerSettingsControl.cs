/*
 * Holds one news server's address, port, description, optional login and cache choice, and exposes
 * each value as a property backed by its control, so reading a property always returns what is on
 * screen. The login boxes start disabled and follow the authentication check box. The Import
 * button copies a picked server name into the address box. Port turns unparsable text into -1,
 * which the hosting form checks before saving.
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
	internal sealed class ServerSettingsControl : System.Windows.Forms.UserControl
	{
		
		private System.Windows.Forms.GroupBox grpServerSettings;
		private System.Windows.Forms.GroupBox grpAuthencation;
		internal System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label labelPassword;
		internal System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.Label labelUserName;
		internal System.Windows.Forms.TextBox txtPortNumber;
		private System.Windows.Forms.Label labelPortNumber;
		internal System.Windows.Forms.TextBox txtServerName;
		private System.Windows.Forms.Label labelServerName;
		internal System.Windows.Forms.CheckBox chkUseAuth;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.TextBox txtDescription;
		internal System.Windows.Forms.CheckBox chkDownloadCache;
		private System.Windows.Forms.Button bImport;
		
		/// <summary>
		/// Indicates the news server accepted thru toolbar buttons.
		/// </summary>
		private bool accepted = false ;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructs new instance of this class.
		/// </summary>
		public ServerSettingsControl()
		{
			// Required for Windows Form Designer support.
			InitializeComponent();
		}

		/// <summary>
		/// Clean any resources being used.
		/// </summary>
		/// <param name="disposing">Indicates whether to release unmanaged resources and dispose of managed resources.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.grpServerSettings = new System.Windows.Forms.GroupBox();
			this.chkDownloadCache = new System.Windows.Forms.CheckBox();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.grpAuthencation = new System.Windows.Forms.GroupBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.labelUserName = new System.Windows.Forms.Label();
			this.chkUseAuth = new System.Windows.Forms.CheckBox();
			this.txtPortNumber = new System.Windows.Forms.TextBox();
			this.labelPortNumber = new System.Windows.Forms.Label();
			this.txtServerName = new System.Windows.Forms.TextBox();
			this.labelServerName = new System.Windows.Forms.Label();
			this.bImport = new System.Windows.Forms.Button();
			this.grpServerSettings.SuspendLayout();
			this.grpAuthencation.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpServerSettings
			// 
			this.grpServerSettings.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.chkDownloadCache,
					this.txtDescription,
					this.label1,
					this.grpAuthencation,
					this.txtPortNumber,
					this.labelPortNumber,
					this.txtServerName,
					this.labelServerName,
					this.bImport});
			this.grpServerSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpServerSettings.Name = "grpServerSettings";
			this.grpServerSettings.Size = new System.Drawing.Size(302, 338);
			this.grpServerSettings.TabIndex = 1;
			this.grpServerSettings.TabStop = false;
			this.grpServerSettings.Text = "News server settings";
			// 
			// chkDownloadCache
			// 
			this.chkDownloadCache.Checked = true;
			this.chkDownloadCache.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkDownloadCache.Location = new System.Drawing.Point(8, 280);
			this.chkDownloadCache.Name = "chkDownloadCache";
			this.chkDownloadCache.Size = new System.Drawing.Size(284, 24);
			this.chkDownloadCache.TabIndex = 9;
			this.chkDownloadCache.Text = "Download full list of the groups to the local cache";
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(88, 80);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtDescription.Size = new System.Drawing.Size(200, 76);
			this.txtDescription.TabIndex = 5;
			this.txtDescription.Text = "";
			this.txtDescription.WordWrap = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 84);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(68, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "&Description:";
			// 
			// grpAuthencation
			// 
			this.grpAuthencation.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.txtPassword,
					this.labelPassword,
					this.txtUserName,
					this.labelUserName,
					this.chkUseAuth});
			this.grpAuthencation.Location = new System.Drawing.Point(4, 164);
			this.grpAuthencation.Name = "grpAuthencation";
			this.grpAuthencation.Size = new System.Drawing.Size(292, 112);
			this.grpAuthencation.TabIndex = 6;
			this.grpAuthencation.TabStop = false;
			this.grpAuthencation.Text = "Authentication settings";
			// 
			// txtPassword
			// 
			this.txtPassword.Enabled = false;
			this.txtPassword.Location = new System.Drawing.Point(84, 76);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(200, 21);
			this.txtPassword.TabIndex = 4;
			this.txtPassword.Text = "";
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(8, 80);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(64, 20);
			this.labelPassword.TabIndex = 3;
			this.labelPassword.Text = "&Password:";
			// 
			// txtUserName
			// 
			this.txtUserName.Enabled = false;
			this.txtUserName.Location = new System.Drawing.Point(84, 48);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(200, 21);
			this.txtUserName.TabIndex = 2;
			this.txtUserName.Text = "";
			// 
			// labelUserName
			// 
			this.labelUserName.Location = new System.Drawing.Point(8, 52);
			this.labelUserName.Name = "labelUserName";
			this.labelUserName.Size = new System.Drawing.Size(64, 16);
			this.labelUserName.TabIndex = 1;
			this.labelUserName.Text = "&User name:";
			// 
			// chkUseAuth
			// 
			this.chkUseAuth.Location = new System.Drawing.Point(168, 16);
			this.chkUseAuth.Name = "chkUseAuth";
			this.chkUseAuth.Size = new System.Drawing.Size(120, 20);
			this.chkUseAuth.TabIndex = 0;
			this.chkUseAuth.Text = "Use &authentication";
			this.chkUseAuth.CheckedChanged += new System.EventHandler(this.chkUseAuth_CheckedChanged);
			// 
			// txtPortNumber
			// 
			this.txtPortNumber.Location = new System.Drawing.Point(88, 48);
			this.txtPortNumber.Name = "txtPortNumber";
			this.txtPortNumber.Size = new System.Drawing.Size(64, 21);
			this.txtPortNumber.TabIndex = 3;
			this.txtPortNumber.Text = "119";
			// 
			// labelPortNumber
			// 
			this.labelPortNumber.Location = new System.Drawing.Point(12, 48);
			this.labelPortNumber.Name = "labelPortNumber";
			this.labelPortNumber.Size = new System.Drawing.Size(64, 20);
			this.labelPortNumber.TabIndex = 2;
			this.labelPortNumber.Text = "&Port:";
			// 
			// txtServerName
			// 
			this.txtServerName.Location = new System.Drawing.Point(88, 24);
			this.txtServerName.Name = "txtServerName";
			this.txtServerName.Size = new System.Drawing.Size(200, 21);
			this.txtServerName.TabIndex = 1;
			this.txtServerName.Text = "";
			// 
			// labelServerName
			// 
			this.labelServerName.Location = new System.Drawing.Point(12, 24);
			this.labelServerName.Name = "labelServerName";
			this.labelServerName.Size = new System.Drawing.Size(72, 16);
			this.labelServerName.TabIndex = 0;
			this.labelServerName.Text = "&Server name:";
			// 
			// bImport
			// 
			this.bImport.Location = new System.Drawing.Point(4, 312);
			this.bImport.Name = "bImport";
			this.bImport.Size = new System.Drawing.Size(60, 20);
			this.bImport.TabIndex = 7;
			this.bImport.Text = "&Import";
			this.bImport.Click += new System.EventHandler(this.bImport_Click);
			// 
			// ServerSettingsControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.grpServerSettings});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "ServerSettingsControl";
			this.Size = new System.Drawing.Size(302, 338);
			this.Load += new System.EventHandler(this.ServerSettingsForm_Load);
			this.grpServerSettings.ResumeLayout(false);
			this.grpAuthencation.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Setting UseAuth in code also runs this handler whenever the value changes, so loading an
		/// entry with authentication on enables the login boxes too.
		/// </summary>
		private void chkUseAuth_CheckedChanged(object sender, System.EventArgs e)
		{
			bool use = chkUseAuth.Checked ;
			this.txtPassword.Enabled = use;
			this.txtUserName.Enabled = use;
		}

		/// <summary>
		/// Starts true, as set in InitializeComponent.
		/// </summary>
		internal bool DownloadCache
		{
			get { return this.chkDownloadCache.Checked ; }
			set { this.chkDownloadCache.Checked = value ; }
		}

		/// <summary>
		/// Locks or unlocks the check box without changing its checked state, so DownloadCache
		/// still reads the last choice.
		/// </summary>
		internal bool AllowDownload
		{
			get{ return this.chkDownloadCache.Enabled ; }
			set{ this.chkDownloadCache.Enabled = value ; }
		}

		private void ServerSettingsForm_Load(object sender, System.EventArgs e)
		{	
			try
			{
			}
			catch{}
		}

		private void bImport_Click(object sender, System.EventArgs e)
		{
			ImportNewsServers inss = new ImportNewsServers();
			// Only an OK result copies the chosen name; port, login and description stay as they
			// were.
			if( inss.ShowDialog() == DialogResult.OK )
			{
				this.txtServerName.Text = inss.tSelectedServer.Text ;
			}
			inss.Dispose();
		}

		internal bool UseAuth
		{
			get{ return this.chkUseAuth.Checked ; }
			set{ this.chkUseAuth.Checked = value  ; }
		}

		/// <summary>
		/// Not tied to any control; ServerSettingsForm sets it true on a valid save and false on
		/// cancel.
		/// </summary>
		internal bool Accepted 
		{
			get{ return accepted ; }
			set{ accepted = value ; }
		}

		/// <summary>
		/// Any text Int32.Parse rejects, such as empty, "abc" or a value beyond Int32 range, gives
		/// -1, so callers test for a negative value instead of catching. Text "-5" parses to -5,
		/// which the same test also catches.
		/// </summary>
		internal int Port 
		{
			get 
			{ 
				try
				{
					return Int32.Parse(txtPortNumber.Text) ;
				}
				catch
				{
					return -1 ;
				}
			}
			set 
			{ 
				txtPortNumber.Text = value.ToString() ;
			}
		}

		internal string ServerName
		{
			get{ return txtServerName.Text ; }
			set{ txtServerName.Text = value ; }
		}
		
		internal string UserName 
		{
			get{ return txtUserName.Text ; }
			set{ txtUserName.Text = value ; }
		}

		internal string Desciption 
		{
			get{ return txtDescription.Text ; }
			set{ txtDescription.Text = value ; }
		}

		internal string Password 
		{
			get{ return txtPassword.Text ; }
			set{ txtPassword.Text = value ; }
		}
	}
}

/*
 * Imports news servers into the servers pane from a text file the user picks: one server a line,
 * as a name or name:port (119 when no port is given). The servers found are listed checked; Import
 * adds the checked ones through ServerMControl.AddServerRow, which replaces a stored server of the
 * same name.
 */
namespace Veldaren.Net.NewsSpider
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	internal sealed class ImportWizardForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.CheckedListBox lstServers;
		private System.Windows.Forms.Button btnImport;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog openFileDlg;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ImportWizardForm()
		{
			InitializeComponent();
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
			this.lblFile = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.lstServers = new System.Windows.Forms.CheckedListBox();
			this.btnImport = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// lblFile
			// 
			this.lblFile.Location = new System.Drawing.Point(4, 8);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new System.Drawing.Size(80, 16);
			this.lblFile.TabIndex = 0;
			this.lblFile.Text = "Servers list file:";
			// 
			// txtFile
			// 
			this.txtFile.Location = new System.Drawing.Point(88, 4);
			this.txtFile.Name = "txtFile";
			this.txtFile.ReadOnly = true;
			this.txtFile.Size = new System.Drawing.Size(200, 21);
			this.txtFile.TabIndex = 1;
			this.txtFile.Text = "";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(292, 3);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(68, 23);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "&Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// lstServers
			// 
			this.lstServers.CheckOnClick = true;
			this.lstServers.Location = new System.Drawing.Point(4, 32);
			this.lstServers.Name = "lstServers";
			this.lstServers.Size = new System.Drawing.Size(356, 196);
			this.lstServers.TabIndex = 3;
			// 
			// btnImport
			// 
			this.btnImport.Enabled = false;
			this.btnImport.Location = new System.Drawing.Point(232, 236);
			this.btnImport.Name = "btnImport";
			this.btnImport.Size = new System.Drawing.Size(60, 23);
			this.btnImport.TabIndex = 4;
			this.btnImport.Text = "&Import";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(300, 236);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(60, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "&Cancel";
			// 
			// openFileDlg
			// 
			this.openFileDlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			this.openFileDlg.Title = "News servers list";
			// 
			// ImportWizardForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(364, 264);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblFile,
																		  this.txtFile,
																		  this.btnBrowse,
																		  this.lstServers,
																		  this.btnImport,
																		  this.btnCancel});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportWizardForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import news servers";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The server entry one line of the file stands for; a port that is no positive number
		/// makes ServerSettings throw.
		/// </summary>
		internal static ServerViewItem MakeServerItem(string line, string description)
		{
			ServerSettings srvSet = new ServerSettings();
			int colon = line.LastIndexOf(':');
			if( colon > 0 )
			{
				srvSet.ServerName = line.Substring(0, colon).Trim();
				srvSet.Port = Int32.Parse(line.Substring(colon + 1).Trim());
			}
			else
				srvSet.ServerName = line;

			ServerViewItem item = new ServerViewItem();
			item.Settings = srvSet;
			item.Date = DateTime.Now.ToShortDateString();
			item.Description = description;
			return item;
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			if( this.openFileDlg.ShowDialog(this) != DialogResult.OK )
				return;
			try
			{
				this.txtFile.Text = this.openFileDlg.FileName;
				this.lstServers.Items.Clear();
				foreach( string line in ImportNewsServers.ReadServers(this.openFileDlg.FileName) )
					this.lstServers.Items.Add(line, true);
			}
			catch( Exception ex )
			{
				MessageBox.Show(this, ex.Message, "Import news servers");
			}
			this.btnImport.Enabled = this.lstServers.Items.Count > 0;
		}

		/// <summary>
		/// Lines that make no server entry are skipped and named afterwards.
		/// </summary>
		private void btnImport_Click(object sender, System.EventArgs e)
		{
			string description = "Imported from " + System.IO.Path.GetFileName(this.txtFile.Text);
			string skipped = string.Empty;
			foreach( string line in this.lstServers.CheckedItems )
			{
				try
				{
					ServerMControl.AddServerRow( MakeServerItem(line, description) );
				}
				catch
				{
					skipped += "\r\n" + line;
				}
			}
			if( skipped.Length > 0 )
				MessageBox.Show(this, "These lines name no news server:" + skipped, "Import news servers");
			this.Close();
		}
	}
}

/*
 * Picks one news server name from a text file for the server settings dialog. The file holds one
 * server a line (name or name:port, as ImportWizardForm reads it); blank lines are skipped. Picking
 * a line in the list puts its name into tSelectedServer, which the caller reads after an OK result.
 */
namespace Veldaren.Net.NewsSpider
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Windows.Forms;

	internal sealed class ImportNewsServers : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.ListBox lstServers;
		private System.Windows.Forms.Label lblSelected;
		internal System.Windows.Forms.TextBox tSelectedServer;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog openFileDlg;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ImportNewsServers()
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
			this.btnOpen = new System.Windows.Forms.Button();
			this.lstServers = new System.Windows.Forms.ListBox();
			this.lblSelected = new System.Windows.Forms.Label();
			this.tSelectedServer = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// btnOpen
			// 
			this.btnOpen.Location = new System.Drawing.Point(4, 4);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(100, 23);
			this.btnOpen.TabIndex = 0;
			this.btnOpen.Text = "&Open list...";
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// lstServers
			// 
			this.lstServers.Location = new System.Drawing.Point(4, 32);
			this.lstServers.Name = "lstServers";
			this.lstServers.Size = new System.Drawing.Size(276, 160);
			this.lstServers.TabIndex = 1;
			this.lstServers.SelectedIndexChanged += new System.EventHandler(this.lstServers_SelectedIndexChanged);
			this.lstServers.DoubleClick += new System.EventHandler(this.lstServers_DoubleClick);
			// 
			// lblSelected
			// 
			this.lblSelected.Location = new System.Drawing.Point(4, 204);
			this.lblSelected.Name = "lblSelected";
			this.lblSelected.Size = new System.Drawing.Size(48, 16);
			this.lblSelected.TabIndex = 2;
			this.lblSelected.Text = "Server:";
			// 
			// tSelectedServer
			// 
			this.tSelectedServer.Location = new System.Drawing.Point(56, 200);
			this.tSelectedServer.Name = "tSelectedServer";
			this.tSelectedServer.Size = new System.Drawing.Size(224, 21);
			this.tSelectedServer.TabIndex = 3;
			this.tSelectedServer.Text = "";
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(160, 228);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(56, 23);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "Ok";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(224, 228);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(56, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// openFileDlg
			// 
			this.openFileDlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			this.openFileDlg.Title = "News servers list";
			// 
			// ImportNewsServers
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(284, 256);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnOpen,
																		  this.lstServers,
																		  this.lblSelected,
																		  this.tSelectedServer,
																		  this.btnOk,
																		  this.btnCancel});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportNewsServers";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import news server";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The servers a text file names, one a line, trimmed, blank lines left out.
		/// </summary>
		internal static ArrayList ReadServers(string fileName)
		{
			ArrayList names = new ArrayList();
			StreamReader reader = new StreamReader(fileName, System.Text.Encoding.Default);
			try
			{
				string line;
				while( (line = reader.ReadLine()) != null )
				{
					line = line.Trim();
					if( line.Length > 0 )
						names.Add(line);
				}
			}
			finally
			{
				reader.Close();
			}
			return names;
		}

		private void btnOpen_Click(object sender, System.EventArgs e)
		{
			if( this.openFileDlg.ShowDialog(this) != DialogResult.OK )
				return;
			try
			{
				this.lstServers.Items.Clear();
				foreach( string name in ReadServers(this.openFileDlg.FileName) )
					this.lstServers.Items.Add(name);
			}
			catch( Exception ex )
			{
				MessageBox.Show(this, ex.Message, "Import news server");
			}
		}

		private void lstServers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A line may name the port too (name:port); the dialog's address box takes the name.
			string line = (string)this.lstServers.SelectedItem;
			if( line != null )
				this.tSelectedServer.Text = line.LastIndexOf(':') > 0 ? line.Substring(0, line.LastIndexOf(':')).Trim() : line;
		}

		private void lstServers_DoubleClick(object sender, System.EventArgs e)
		{
			if( this.lstServers.SelectedItem != null )
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
	}
}

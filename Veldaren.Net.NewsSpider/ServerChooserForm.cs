/*
 * Lists the stored news servers with check boxes, for the groups cache: after Ok, ServSets holds
 * the settings of the checked servers, or null when none is checked. Accepted stays false unless
 * Ok is pressed.
 */
namespace Veldaren.Net.NewsSpider
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	internal sealed class ServerChooserForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblServers;
		private System.Windows.Forms.CheckedListBox lstServers;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		private bool accepted = false;
		private ServerSettings[] servSets = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ServerChooserForm()
		{
			InitializeComponent();
			foreach( ServerViewItem item in ServerMControl.Servers )
				this.lstServers.Items.Add( item.Settings.ServerName );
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
			this.lblServers = new System.Windows.Forms.Label();
			this.lstServers = new System.Windows.Forms.CheckedListBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblServers
			// 
			this.lblServers.Location = new System.Drawing.Point(4, 4);
			this.lblServers.Name = "lblServers";
			this.lblServers.Size = new System.Drawing.Size(236, 16);
			this.lblServers.TabIndex = 0;
			this.lblServers.Text = "Cache the groups lists of these servers:";
			// 
			// lstServers
			// 
			this.lstServers.CheckOnClick = true;
			this.lstServers.Location = new System.Drawing.Point(4, 24);
			this.lstServers.Name = "lstServers";
			this.lstServers.Size = new System.Drawing.Size(236, 148);
			this.lstServers.TabIndex = 1;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(124, 180);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(56, 23);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "Ok";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(184, 180);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(56, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ServerChooserForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(244, 208);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblServers,
																		  this.lstServers,
																		  this.btnOk,
																		  this.btnCancel});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ServerChooserForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Choose news servers";
			this.ResumeLayout(false);

		}
		#endregion

		internal bool Accepted
		{
			get{ return this.accepted; }
		}

		internal ServerSettings[] ServSets
		{
			get{ return this.servSets; }
		}

		/// <summary>
		/// Checked rows keep the order of the stored servers, so row i is server i.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			ArrayList chosen = new ArrayList();
			foreach( int idx in this.lstServers.CheckedIndices )
				chosen.Add( ( (ServerViewItem)ServerMControl.Servers[idx] ).Settings );

			this.servSets = chosen.Count > 0 ? (ServerSettings[])chosen.ToArray( typeof(ServerSettings) ) : null;
			this.accepted = true;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.accepted = false;
			this.Close();
		}
	}
}

/*
 * Wraps the newsgroup-list editor control in a fixed modal dialog with OK, Cancel and a help
 * button. Every operation is passed to the hosted editor, and the dialog only decides whether to
 * close.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class GroupsListEdForm_New : System.Windows.Forms.Form
	{

		private GroupsListEditor_New groupsListEditor1;

		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GroupsListEdForm_New()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Reads and writes the editor's list view directly, so callers share that view with the
		/// editor.
		/// </summary>
		internal GroupsListsView GroupsView
		{
			set{ groupsListEditor1.groupsLstView=value;}
			get{return this.groupsListEditor1.groupsLstView;}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupsListEditor1 = new Veldaren.Net.NewsSpider.GroupsListEditor_New();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// groupsListEditor1
			// 
			this.groupsListEditor1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.groupsListEditor1.Name = "groupsListEditor1";
			this.groupsListEditor1.Size = new System.Drawing.Size(584, 424);
			this.groupsListEditor1.TabIndex = 0;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(452, 392);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(56, 24);
			this.btnSave.TabIndex = 14;
			this.btnSave.Text = "&Ok";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(516, 392);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(56, 24);
			this.btnCancel.TabIndex = 15;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// GroupsListEdForm_New
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(578, 418);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnSave,
																		  this.btnCancel,
																		  this.groupsListEditor1});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.HelpButton = true;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.help);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GroupsListEdForm_New";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Groups list editor";
			this.ResumeLayout(false);

		}
		#endregion

		private void help(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			Help.ShowHelp(this,"NGEhelp.chm", "/NewsGroupsLists/AddNGL.html");
			// Marking the event handled stops it from being passed on.
			hlpevent.Handled=true;
		}

		internal void ShowBlank()
		{
			this.groupsListEditor1.ShowBlank();
		}

		internal void ShowProperty(GroupsListViewItem gvItem)
		{
			this.groupsListEditor1.ShowProperty(gvItem);
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// The editor's save reports success. On failure the dialog stays open so the user can
			// correct the input.
			if (!this.groupsListEditor1.btnSave())
				return;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// The editor is always told first, then the dialog closes unconditionally.
			this.groupsListEditor1.btnCancel();
			this.Close();
		}
	}
}

/*
 * A user control that keeps an editable one-column list of group names or masks and exposes it as
 * a string array through Groups. Add inserts a blank row at the top and opens in-place label
 * editing, Edit does the same for the first selected row, Remove deletes the selected rows and
 * Clear empties the list. Selection changes turn the Edit and Remove buttons on and off, and the
 * single column is stretched to the list's client width after most changes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class ManGListEditor : System.Windows.Forms.UserControl
	{
		internal System.Windows.Forms.ListView listOfGroups;
		internal System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.ColumnHeader hdrNothing;
		private System.Windows.Forms.Button bClear;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ManGListEditor()
		{
			InitializeComponent();
			// Widens the only column from the designer's 250 pixels to fill the list.
			this.hdrNothing.Width=this.listOfGroups.ClientSize.Width;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listOfGroups = new System.Windows.Forms.ListView();
			this.hdrNothing = new System.Windows.Forms.ColumnHeader();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.bClear = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listOfGroups
			// 
			this.listOfGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.hdrNothing});
			this.listOfGroups.HideSelection = false;
			this.listOfGroups.LabelEdit = true;
			this.listOfGroups.Name = "listOfGroups";
			this.listOfGroups.Size = new System.Drawing.Size(316, 156);
			this.listOfGroups.TabIndex = 0;
			this.listOfGroups.View = System.Windows.Forms.View.Details;
			this.listOfGroups.SelectedIndexChanged += new System.EventHandler(this.listOfGroups_SelectedIndexChanged);
			// 
			// hdrNothing
			// 
			this.hdrNothing.Text = "Group name/ Mask for group name";
			this.hdrNothing.Width = 250;
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(320, 0);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(56, 24);
			this.btnAdd.TabIndex = 1;
			this.btnAdd.Text = "A&dd...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Enabled = false;
			this.btnRemove.Location = new System.Drawing.Point(320, 28);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(56, 24);
			this.btnRemove.TabIndex = 2;
			this.btnRemove.Text = "Re&move";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.Enabled = false;
			this.btnEdit.Location = new System.Drawing.Point(320, 56);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(56, 24);
			this.btnEdit.TabIndex = 3;
			this.btnEdit.Text = "&Edit...";
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// bClear
			// 
			this.bClear.Location = new System.Drawing.Point(320, 84);
			this.bClear.Name = "bClear";
			this.bClear.Size = new System.Drawing.Size(56, 24);
			this.bClear.TabIndex = 3;
			this.bClear.Text = "&Clear...";
			this.bClear.Click += new System.EventHandler(this.bClear_Click);
			// 
			// ManGListEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnEdit,
																		  this.btnRemove,
																		  this.btnAdd,
																		  this.listOfGroups,
																		  this.bClear});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "ManGListEditor";
			this.Size = new System.Drawing.Size(380, 164);
			this.Resize += new System.EventHandler(this.ManGListEditor_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The getter copies item texts in display order; the setter appends to the existing rows
		/// rather than replacing them.
		/// </summary>
		internal string[] Groups
		{
			get
			{
				string[] groups=new string[this.listOfGroups.Items.Count];
				int Index=0;
				foreach(ListViewItem item in this.listOfGroups.Items)
					groups[Index++]=item.Text;
				return groups;
			}
			set
			{
				foreach(string s in value)
					this.listOfGroups.Items.Add(s);
			}
		}
		
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			ListViewItem i=new ListViewItem();
			// Index 0 puts the new blank row at the top, where BeginEdit lets the user type its
			// text.
			this.listOfGroups.Items.Insert(0, i);
			this.hdrNothing.Width=this.listOfGroups.ClientSize.Width;
			i.BeginEdit();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			foreach(ListViewItem i in this.listOfGroups.SelectedItems)
			{
				i.Remove();
				this.hdrNothing.Width=this.listOfGroups.ClientSize.Width;
			}
		}

		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			foreach(ListViewItem i in this.listOfGroups.SelectedItems)
			{
				this.hdrNothing.Width=this.listOfGroups.ClientSize.Width;
				i.BeginEdit();
				// Stops after the first selected item, so only that one enters label editing.
				break;
			}		
		}

		private void listOfGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool hasSelection=this.listOfGroups.SelectedIndices.Count>0;
			// Both buttons start disabled in the designer and are enabled only while at least one
			// row is selected.
			this.btnEdit.Enabled=this.btnRemove.Enabled=hasSelection;
		}

		private void ManGListEditor_Resize(object sender, System.EventArgs e)
		{
			this.listOfGroups.Height=this.Height;
		}

		private void bClear_Click(object sender, System.EventArgs e)
		{
			this.listOfGroups.Items.Clear();		
		}		
	}
}

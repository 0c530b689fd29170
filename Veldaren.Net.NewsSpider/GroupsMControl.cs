/*
 * Hosts the groups-lists panel and a GroupsNodeViewList, both filling this control, and shows one
 * at a time by toggling Visible. SetRootNode passes the same tree node to the lists panel, so that
 * panel's child nodes are the saved lists. On Select, the list row is chosen by node index, which
 * relies on node i matching row i. ShowMenu is passed on to the lists panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;



namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Summary description for GroupsMControl.
	/// </summary>
	internal sealed class GroupsMControl : System.Windows.Forms.UserControl, IManagerExplorer
	{
        #region Fields.
		private System.Windows.Forms.TreeNode rootNode = null;
        #endregion		

        #region UI components.
        internal GroupsListsView groupsLstView;
		private GroupsNodeViewList groupsNodeViewList1;
		private System.ComponentModel.Container components = null;
		#endregion

		public GroupsMControl()
		{
			InitializeComponent();			
			// Both children fill the control; only their Visible flags decide which one shows.
			this.groupsNodeViewList1.Dock = System.Windows.Forms.DockStyle.Fill;			
			this.groupsLstView.Dock = System.Windows.Forms.DockStyle.Fill;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.groupsLstView = new Veldaren.Net.NewsSpider.GroupsListsView();
			this.groupsNodeViewList1 = new Veldaren.Net.NewsSpider.GroupsNodeViewList();
			this.SuspendLayout();
			// 
			// groupsLstView
			// 
			this.groupsLstView.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupsLstView.Location = new System.Drawing.Point(8, 160);
			this.groupsLstView.Name = "groupsLstView";
			this.groupsLstView.Size = new System.Drawing.Size(164, 132);
			this.groupsLstView.TabIndex = 0;
			// 
			// groupsNodeViewList1
			// 
			this.groupsNodeViewList1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.groupsNodeViewList1.Location = new System.Drawing.Point(8, 44);
			this.groupsNodeViewList1.Name = "groupsNodeViewList1";
			this.groupsNodeViewList1.Size = new System.Drawing.Size(160, 104);
			this.groupsNodeViewList1.TabIndex = 1;
			// 
			// GroupsMControl
			// 
			this.Controls.Add(this.groupsNodeViewList1);
			this.Controls.Add(this.groupsLstView);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "GroupsMControl";
			this.Size = new System.Drawing.Size(400, 304);
			this.Load += new System.EventHandler(this.GroupsMControl_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void HideAllControls()
		{
			this.groupsLstView.Visible = false;
			this.groupsNodeViewList1.Visible = false;
		}

		/// <summary>
		/// 0 opens a non-modal blank editor tied to the static panel instance and shows the lists
		/// panel. 1 only shows the lists panel. Any other value leaves both children hidden.
		/// </summary>
		public void ShowChild(int idx)
		{
			HideAllControls();
			switch(idx)
			{
				case 0: // "View properties of selected groups list",
					GroupsListEdForm_New groupsListPropertySheet = new GroupsListEdForm_New();
					groupsListPropertySheet.GroupsView = GroupsListsView.groupsListViewSt;
					groupsListPropertySheet.ShowBlank();
					groupsListPropertySheet.Show();
					this.groupsLstView.Visible = true;
					break;
				case 1: // Show Lists manager.
					this.groupsLstView.Visible = true;
					break;
			}
		}

		#region IManagerExplorer implementation.
		void IManagerExplorer.SetRootNode(TreeNode treeNode)
		{
			rootNode = treeNode;
			((IManagerExplorer)groupsLstView).SetRootNode(treeNode);
		}

		object IManagerExplorer.ExecuteCmd(TreeNode treeNode, ExCommand cmd)
		{
			// The tree's actual selection, which can differ from the node passed in; it decides
			// visibility below.
			TreeNode node = treeNode.TreeView.SelectedNode;
			this.Visible = true;
			object rv = null;

			switch(cmd)
			{
				case ExCommand.Select:
					groupsNodeViewList1.Visible = false;
					bool found = false;
					// Selects the row with the same index as the selected child node; if no child
					// is selected, the list selection is cleared.
					for(int idx = 0; idx < treeNode.Nodes.Count; idx++)
						if (treeNode.Nodes[idx].IsSelected)
						{
							this.groupsLstView.listGroups.SelectedItems.Clear();
							this.groupsLstView.listGroups.Items[idx].Selected = true;
							found = true;
							break;
						}
					if (!found)
						this.groupsLstView.listGroups.SelectedItems.Clear();
					
					// The lists panel is shown for the root itself or one of its direct children,
					// and hidden for deeper nodes.
					if (node == rootNode)
						groupsLstView.Visible = true;
					else if (node.Parent == rootNode)						
						groupsLstView.Visible = true;
					else  
						groupsLstView.Visible = false;
					break;
				case ExCommand.ShowMenu:
					rv = ((IManagerExplorer)this.groupsLstView).ExecuteCmd(treeNode, cmd);
					break;
			}
			return rv;
		}
		#endregion

		private void GroupsMControl_Load(object sender, System.EventArgs e)
		{
			groupsLstView.Dock = DockStyle.Fill;
		}
	}
}

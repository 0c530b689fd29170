/*
 * Keeps saved newsgroup lists in four collections that must stay index-aligned: the static
 * groupViewItems, the rows of listGroups, the child nodes of rootNode, and the child elements of
 * the static xmlDoc. SetRootNode loads the storage file and fills all four in file order. AddItem
 * and the two delete handlers change all four at the same index, then SaveData rewrites the whole
 * file. Context menus come from either the list view or the tree and lead to the same actions. The
 * _LV variants read the list selection, while the _TV variants read the tree selection.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using System.IO;
using System.Xml;
using System.Text;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Summary description for GroupsListsVIew.
	/// </summary>
	internal sealed class GroupsListsView : System.Windows.Forms.UserControl, IManagerExplorer
	{
		// Names and storage.
		private const string RootNodeName = "News groups lists";
		private const string EditorNodeName = "News groups list editor";
		private const string FolderNodeName = "Saved news groups lists";
		/// <summary>
		/// Relative path, so it resolves against the process's current directory, both when reading
		/// and when writing.
		/// </summary>
		private const string StorageFileName = "Data/groups.xlist";

		// Static objects.
		internal static GroupsListsView groupsListViewSt = null;
		/// <summary>
		/// Entry i here matches row i of listGroups, node i under rootNode and child element i of
		/// xmlDoc. Every add or delete must update all four together. Being static, it is shared by
		/// every instance of the panel.
		/// </summary>
		internal static ArrayList groupViewItems = new ArrayList();
		/// <summary>
		/// The whole storage document in memory; it stays null until LoadData runs. SaveData writes
		/// it out as a whole rather than per entry.
		/// </summary>
		private static XmlDocument xmlDoc = null;

		// XML constants.
		enum XmlSpcs
		{
			/// <summary>
			/// Member names are turned into XML element and attribute names through ToString().
			/// Renaming a member changes the file format and stops existing files from loading.
			/// </summary>
			GroupsListsDoc,
			GroupsListNode,
			NameParam,
			DateParam,
			DescriptionParam,
			ObjectParam
		};

		// Controls declarations.
		internal System.Windows.Forms.ListView listGroups;
		private System.Windows.Forms.ColumnHeader hdrGroupName;
		private System.Windows.Forms.ColumnHeader hdrDate;
		private System.Windows.Forms.ColumnHeader hdrDescription;
		private System.Windows.Forms.Label lblPanelInfo;
		private System.Windows.Forms.PictureBox pictNewsGrpLists;
		private System.Windows.Forms.ImageList iconsList;

		/// <summary>
		/// Tree node supplied through SetRootNode; its child nodes are the saved lists, one per
		/// entry of groupViewItems.
		/// </summary>
		private System.Windows.Forms.TreeNode rootNode = null;
		/// <summary>
		/// Built in SetRootNode; MakeMenu gives an empty menu when asked for this node.
		/// </summary>
		private System.Windows.Forms.TreeNode editorNode = null;

        
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnProperties;
		private System.Windows.Forms.LinkLabel lHelp;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Each construction overwrites groupsListViewSt, so the static field points at the newest
		/// instance.
		/// </summary>
		public GroupsListsView()
		{
			InitializeComponent();
			groupsListViewSt = this;			
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(GroupsListsView));
			this.listGroups = new System.Windows.Forms.ListView();
			this.hdrGroupName = new System.Windows.Forms.ColumnHeader();
			this.hdrDate = new System.Windows.Forms.ColumnHeader();
			this.hdrDescription = new System.Windows.Forms.ColumnHeader();
			this.lblPanelInfo = new System.Windows.Forms.Label();
			this.pictNewsGrpLists = new System.Windows.Forms.PictureBox();
			this.iconsList = new System.Windows.Forms.ImageList(this.components);
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnProperties = new System.Windows.Forms.Button();
			this.lHelp = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// listGroups
			// 
			this.listGroups.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.hdrGroupName,
																						 this.hdrDate,
																						 this.hdrDescription});
			this.listGroups.FullRowSelect = true;
			this.listGroups.GridLines = true;
			this.listGroups.HideSelection = false;
			this.listGroups.Location = new System.Drawing.Point(0, 64);
			this.listGroups.MultiSelect = false;
			this.listGroups.Name = "listGroups";
			this.listGroups.Size = new System.Drawing.Size(436, 240);
			this.listGroups.TabIndex = 0;
			this.listGroups.View = System.Windows.Forms.View.Details;
			this.listGroups.DoubleClick += new System.EventHandler(this.listGroups_DoubleClick);
			this.listGroups.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listGroups_MouseUp);
			this.listGroups.SelectedIndexChanged += new System.EventHandler(this.listGroups_SelectedIndexChanged);
			// 
			// hdrGroupName
			// 
			this.hdrGroupName.Text = "Name of the entry";
			this.hdrGroupName.Width = 170;
			// 
			// hdrDate
			// 
			this.hdrDate.Text = "Last updated";
			this.hdrDate.Width = 90;
			// 
			// hdrDescription
			// 
			this.hdrDescription.Text = "Description";
			this.hdrDescription.Width = 170;
			// 
			// lblPanelInfo
			// 
			this.lblPanelInfo.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblPanelInfo.ForeColor = System.Drawing.SystemColors.Desktop;
			this.lblPanelInfo.Location = new System.Drawing.Point(40, 4);
			this.lblPanelInfo.Name = "lblPanelInfo";
			this.lblPanelInfo.Size = new System.Drawing.Size(392, 32);
			this.lblPanelInfo.TabIndex = 2;
			this.lblPanelInfo.Text = "News groups lists manager";
			// 
			// pictNewsGrpLists
			// 
			this.pictNewsGrpLists.Location = new System.Drawing.Point(4, 4);
			this.pictNewsGrpLists.Name = "pictNewsGrpLists";
			this.pictNewsGrpLists.Size = new System.Drawing.Size(32, 32);
			this.pictNewsGrpLists.TabIndex = 3;
			this.pictNewsGrpLists.TabStop = false;
			// 
			// iconsList
			// 
			this.iconsList.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
			this.iconsList.ImageSize = new System.Drawing.Size(32, 32);
			this.iconsList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconsList.ImageStream")));
			this.iconsList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnAdd
			// 
			this.btnAdd.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnAdd.Image")));
			this.btnAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnAdd.Location = new System.Drawing.Point(0, 36);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(68, 24);
			this.btnAdd.TabIndex = 13;
			this.btnAdd.Text = "   Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Enabled = false;
			this.btnRemove.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnRemove.Image")));
			this.btnRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnRemove.Location = new System.Drawing.Point(72, 36);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(68, 24);
			this.btnRemove.TabIndex = 14;
			this.btnRemove.Text = "    Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnProperties
			// 
			this.btnProperties.Enabled = false;
			this.btnProperties.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnProperties.Location = new System.Drawing.Point(144, 36);
			this.btnProperties.Name = "btnProperties";
			this.btnProperties.Size = new System.Drawing.Size(68, 24);
			this.btnProperties.TabIndex = 15;
			this.btnProperties.Text = "    Prop.";
			this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
			// 
			// lHelp
			// 
			this.lHelp.Location = new System.Drawing.Point(424, 40);
			this.lHelp.Name = "lHelp";
			this.lHelp.Size = new System.Drawing.Size(12, 16);
			this.lHelp.TabIndex = 16;
			this.lHelp.TabStop = true;
			this.lHelp.Text = "?";
			this.lHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lHelp_LinkClicked);
			// 
			// GroupsListsView
			// 
			this.Controls.Add(this.lHelp);
			this.Controls.Add(this.btnProperties);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.pictNewsGrpLists);
			this.Controls.Add(this.lblPanelInfo);
			this.Controls.Add(this.listGroups);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "GroupsListsView";
			this.Size = new System.Drawing.Size(448, 312);
			this.Resize += new System.EventHandler(this.GroupsListsView_Resize);
			this.Load += new System.EventHandler(this.GroupsListsView_Load);
			this.ResumeLayout(false);

		}
		internal void ShowIcon()
		{
			// Reads image 11 of the shared IconsHolder.Icons list; this throws if that list holds
			// fewer than twelve images.
			btnProperties.Image = IconsHolder.Icons.Images[11];
		}

		#region IManageExplorer implementation.
		/// <summary>
		/// rootNode is assigned before LoadData runs, because LoadData adds one child node under it
		/// for every stored list.
		/// </summary>
		void IManagerExplorer.SetRootNode(TreeNode treeNode)
		{
			listGroups.SmallImageList = IconsHolder.Icons;
			rootNode = treeNode;
			treeNode.ImageIndex = 2;
			treeNode.SelectedImageIndex = 2;
			treeNode.Text = RootNodeName;
			treeNode.Expand();

			// Load lists from file.
			editorNode = new TreeNode();
			editorNode.Text = EditorNodeName;
			editorNode.ImageIndex = 3;
			editorNode.SelectedImageIndex = 3;
			try
			{
				LoadData();
			}
			catch
			{
				MessageBox.Show("Groups storage file corrupted");
				// Rewrites the storage file from whatever xmlDoc currently holds.
				SaveData();
			}
		}

		/// <summary>
		/// Select makes the hosting parent visible and returns null. ShowMenu returns a ContextMenu
		/// built for the given node. Any other command returns null.
		/// </summary>
		object IManagerExplorer.ExecuteCmd(TreeNode treeNode, ExCommand cmd)
		{
			object rv = null;
			switch(cmd)
			{
				case ExCommand.Select:					
					OnSelectCmd(treeNode);
					break;
				case ExCommand.ShowMenu:
					rv = MakeMenu(treeNode);
					break;				
				default:
					break;
			}
			return rv;
		}
		#endregion

		private void OnSelectCmd(TreeNode treeNode)
		{					
			// Throws if the panel has no parent control.
			this.Parent.Visible = true;
		}

		/// <summary>
		/// Reads the whole file using the system default code page, which is the same encoding
		/// SaveData writes. A missing or empty file yields a fresh document with only a
		/// GroupsListsDoc root. Any later exception is swallowed, so lists loaded before a bad
		/// child element remain, and the rest are skipped.
		/// </summary>
		private void LoadData()
		{
			StreamReader streamReader = null;
			try			
			{
				string read = null;
				
				try
				{					
					// A missing or unreadable file is not an error here; read just stays null.
					streamReader = new StreamReader(StorageFileName, System.Text.Encoding.Default);
					read = streamReader.ReadToEnd();
				}
				catch 
				{
				}
				xmlDoc = new XmlDocument();
				if ((read!=null) && read.Length>0)
				{    
					xmlDoc.LoadXml(read);
				}
				else
				{
					// Starts a new document whose root is the GroupsListsDoc element, ready for
					// AddItem to append to.
					XmlElement rootNode = xmlDoc.CreateElement(XmlSpcs.GroupsListsDoc.ToString());
					xmlDoc.AppendChild(rootNode);
				}

				foreach(XmlElement xmlElement in xmlDoc.DocumentElement.ChildNodes)
				{
					GroupsListViewItem groupsViewItem = new GroupsListViewItem();
					// ObjectParam holds the string that ReSerializator.Serialize produced in
					// AddItem, cast back to a GroupsList.
					groupsViewItem.GList = (GroupsList) ReSerializator.DeSerialize(xmlElement.GetAttribute(XmlSpcs.ObjectParam.ToString()));
					groupsViewItem.Name = xmlElement.GetAttribute(XmlSpcs.NameParam.ToString());
					groupsViewItem.Description = xmlElement.GetAttribute(XmlSpcs.DescriptionParam.ToString());
					groupsViewItem.Date = xmlElement.GetAttribute(XmlSpcs.DateParam.ToString());
					groupViewItems.Add(groupsViewItem);

					// Making ListView item.
					ListViewItem newItem = new ListViewItem();					
					newItem.Text = groupsViewItem.Name;
					newItem.SubItems.Add(groupsViewItem.Date);
					// Line breaks become spaces so the description fits one grid cell; for
					// example, "a\r\nb" shows as "a b". The stored item keeps the original text.
					newItem.SubItems.Add(groupsViewItem.Description.Replace("\r\n", " "));
					newItem.ImageIndex = 5;	
					listGroups.Items.Add(newItem);

					// Making TreeNode.
					TreeNode newNode = new TreeNode();
					newNode.Text = groupsViewItem.Name;
					newNode.ImageIndex = 5;
					newNode.SelectedImageIndex = 5;
					rootNode.Nodes.Add(newNode);
				}
			}
			catch  
			{
			}
			finally
			{
				if (streamReader != null) 
				{ 
					streamReader.Close(); 
					streamReader = null; 
				}
			}
		}

		/// <summary>
		/// Always writes the full document with four-space indentation, replacing the file. Write
		/// failures are swallowed, so the file can fall behind the in-memory state without any
		/// message.
		/// </summary>
		private void SaveData()
		{
			XmlTextWriter xmlTextWriter = null;
			try
			{
				xmlTextWriter = new XmlTextWriter(StorageFileName, System.Text.Encoding.Default);
				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.Indentation = 4;
				xmlDoc.WriteTo(xmlTextWriter);
				xmlTextWriter.Flush();
			}
			catch 
			{
			}
			finally
			{
				if (xmlTextWriter != null) 
				{ 
					xmlTextWriter.Close(); 
					xmlTextWriter = null; 
				}
			}
		}

		private void GroupsListsView_Resize(object sender, System.EventArgs e)
		{
			try {
				this.listGroups.Width = this.Width;
				// The list fills the full width and runs from its fixed Top down to the bottom
				// edge.
				this.listGroups.Height = this.Height - this.listGroups.Top;
				// Keeps the 12-pixel-wide help link flush with the right edge.
				lHelp.Location = new Point(this.Width - 12, lHelp.Location.Y);
			}
			catch {}
		}

		private void GroupsListsView_Load(object sender, System.EventArgs e)
		{
			pictNewsGrpLists.Image = iconsList.Images[0];
		}

		private void listGroups_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try {
				if (e.Button == MouseButtons.Right) 
				{
					// A null node makes MakeMenu wire the list-selection handlers.
					ContextMenu menu = MakeMenu(null);
					menu.Show(this.listGroups, new Point(e.X, e.Y));				
				}
			}
			catch {}
		}

		/// <summary>
		/// Builds four items: add, delete, a separator (the "-" text) and edit. With a tree node,
		/// the root disables delete and edit, and the editor node gets an empty menu. Without a
		/// node, delete and edit are enabled only while a row is selected. The _TV or _LV handlers
		/// are chosen to match where the menu was opened.
		/// </summary>
		private System.Windows.Forms.ContextMenu MakeMenu(System.Windows.Forms.TreeNode treeNode)
		{
			ContextMenu menu = new ContextMenu();

			Veldaren.GuiEx.MenuItemEx newGroupsListItem = new Veldaren.GuiEx.MenuItemEx();
			newGroupsListItem.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;
			newGroupsListItem.Text = "Add new list";
			newGroupsListItem.Icon = (Bitmap)IconsHolder.Icons.Images[5];

			Veldaren.GuiEx.MenuItemEx deleteGroupsListItem = new Veldaren.GuiEx.MenuItemEx();
			deleteGroupsListItem.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;
			deleteGroupsListItem.Text = "Delete";
			deleteGroupsListItem.Icon = (Bitmap)IconsHolder.Icons.Images[10];

			Veldaren.GuiEx.MenuItemEx separatorItem = new Veldaren.GuiEx.MenuItemEx();
			separatorItem.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;
			separatorItem.Text = "-";

			Veldaren.GuiEx.MenuItemEx editGroupsListItem = new Veldaren.GuiEx.MenuItemEx();
			editGroupsListItem.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;
			editGroupsListItem.Text = "Edit list";
			editGroupsListItem.Icon = (Bitmap)IconsHolder.Icons.Images[3];

			// Add sub-menus.
			menu.MenuItems.AddRange(new MenuItem[] {newGroupsListItem, deleteGroupsListItem,
													separatorItem,editGroupsListItem});

			bool ena;

			if (treeNode != null)
			{
				if (treeNode == rootNode)
					editGroupsListItem.Enabled = deleteGroupsListItem.Enabled = false;
				else if (treeNode == editorNode)
					menu.MenuItems.Clear();

				newGroupsListItem.Click += new System.EventHandler(OnAddingGroupsList);
				deleteGroupsListItem.Click += new System.EventHandler(OnDeletingGroupsList_TV);
				editGroupsListItem.Click += new System.EventHandler(this.OnShowPropertiesOfList_TV);
			}
			else
			{
				ena = (listGroups.SelectedIndices.Count > 0);
				deleteGroupsListItem.Enabled = editGroupsListItem.Enabled = ena ;
				newGroupsListItem.Click += new System.EventHandler(OnAddingGroupsList);
				deleteGroupsListItem.Click += new System.EventHandler(OnDeletingGroupsList_LV);
				editGroupsListItem.Click += new System.EventHandler(this.OnShowPropertiesOfList_LV);
			}
			return menu;
		}

		internal void OnAddingGroupsList(object sender, System.EventArgs evArg)
		{		
			// At least one server must exist before a list can be added. Otherwise the tree
			// selection moves to the node just before rootNode, or is cleared if there is none.
			if (ServerMControl.Servers.Count <= 0)
			{
				this.rootNode.TreeView.SelectedNode = rootNode.PrevNode;
				MessageBox.Show("Please define your News server(s) using buttons 'Add server' or 'Import'", 
					"Information");
			}
			else
			{
				// Opens the editor modally in blank mode and hands it this panel through
				// GroupsView.
				GroupsListEdForm_New groupsListPropertySheet = new GroupsListEdForm_New();
				groupsListPropertySheet.GroupsView = this;
				groupsListPropertySheet.ShowBlank();
				groupsListPropertySheet.ShowDialog(this);
			}

		}

		private void OnDeletingGroupsList_TV(object sender, System.EventArgs evArg)
		{
			try
			{
				// The selected tree node's Index is used as the position in all four collections.
				int idx = this.rootNode.TreeView.SelectedNode.Index;
				DialogResult msgRes = MessageBox.Show(this, "Are You sure You want to delete groups list:\n\""
					+ rootNode.Nodes[idx].Text +"\"", "Removing groups list...", MessageBoxButtons.YesNo);

				// Returning here also skips SaveData, so answering No leaves the file untouched.
				if (msgRes != DialogResult.Yes)
					return; 
				
				// Delete node.
				rootNode.Nodes[idx].Remove();

				// Delete record in view items.
				listGroups.Items.RemoveAt(idx);
			
				// Delete corresponding element.
				groupViewItems.RemoveAt(idx);

				// Delete XML element.
				XmlElement xmlElement = (XmlElement)xmlDoc.DocumentElement.ChildNodes[idx];
				xmlDoc.DocumentElement.RemoveChild(xmlElement);
			}
			catch {}
			// Runs even when a removal above threw, and saves whatever state the document reached.
			SaveData();
		}

		private void OnDeletingGroupsList_LV(object sender, System.EventArgs evArg)
		{
			try
			{				
				// With no selection this throws, the catch swallows it, and SaveData rewrites the
				// unchanged document.
				ListViewItem listViewItem = listGroups.SelectedItems[0];
				DialogResult msgRes = MessageBox.Show(this, "Are You sure You want to delete groups list:\n\""
					+ listViewItem.Text +"\"", "Removing groups list...", MessageBoxButtons.YesNo);

				if (msgRes != DialogResult.Yes)
					return; 
				// Captured before Remove, because a ListViewItem's Index becomes -1 once it leaves
				// the list.
				int selIdx = listViewItem.Index;

				// Delete node.
				listViewItem.Remove();
				
				// Delete corresponding element.
				groupViewItems.RemoveAt(selIdx);
				
				rootNode.Nodes[selIdx].Remove();

				// Delete XML Element.
				XmlElement xmlElement = (XmlElement) xmlDoc.DocumentElement.ChildNodes[selIdx];
				xmlDoc.DocumentElement.RemoveChild(xmlElement);
			}
			catch {}
			SaveData();
		}

		/// <summary>
		/// A name match ignores case, so an existing "Tech" is replaced by an incoming "TECH" at
		/// the same position, with the row and node text changed to "TECH". A name that matches
		/// nothing is appended to all four collections. A null Name throws.
		/// </summary>
		internal void AddItem(GroupsListViewItem groupsVItem)
		{			
			// Check for editing purpose.
			int i = 0;
			bool edited = false;
			foreach(GroupsListViewItem groupsLstViewItem in groupViewItems)
			{
				if (groupsLstViewItem.Name.ToUpper() == groupsVItem.Name.ToUpper())
				{
					edited = true;
					break;
				}
				i++;
			}
			// i is the index of the match, because the loop breaks before incrementing it.
			if (edited) // editing item.
			{
				groupViewItems[i] = groupsVItem;

				// Modify ListView.
				ListViewItem lstViewItem = listGroups.Items[i];
				lstViewItem.Text = groupsVItem.Name;
				lstViewItem.SubItems[1].Text = groupsVItem.Date;
				lstViewItem.SubItems[2].Text = groupsVItem.Description.Replace("\r\n", " ");
				
				// Modify Treeview.
				rootNode.Nodes[i].Text = groupsVItem.Name;
				
				// Save.				
				XmlElement xmlElement = (XmlElement)xmlDoc.DocumentElement.ChildNodes[i];
				
				xmlElement.SetAttribute(XmlSpcs.NameParam.ToString(), groupsVItem.Name);
				xmlElement.SetAttribute(XmlSpcs.DateParam.ToString(), groupsVItem.Date);
				xmlElement.SetAttribute(XmlSpcs.DescriptionParam.ToString(), groupsVItem.Description);
				// The whole GroupsList is serialized again into one attribute, replacing the old
				// value.
				xmlElement.SetAttribute(XmlSpcs.ObjectParam.ToString(), ReSerializator.Serialize(groupsVItem.GList));
			}
			else
			{
				// Saving.				
				XmlElement groupEl = xmlDoc.CreateElement(XmlSpcs.GroupsListNode.ToString());
				
				groupEl.SetAttribute(XmlSpcs.NameParam.ToString(), groupsVItem.Name);
				groupEl.SetAttribute(XmlSpcs.DateParam.ToString(), groupsVItem.Date);
				groupEl.SetAttribute(XmlSpcs.DescriptionParam.ToString(), groupsVItem.Description);
				groupEl.SetAttribute(XmlSpcs.ObjectParam.ToString(), ReSerializator.Serialize(groupsVItem.GList));
							
				// Appending last keeps this element at the same index as the entry, row and node
				// added below.
				xmlDoc.DocumentElement.AppendChild(groupEl);

				groupViewItems.Add(groupsVItem);

				// Display new node.
				TreeNode newNode = new TreeNode();
				newNode.Text = groupsVItem.Name;
				newNode.ImageIndex = 5;
				newNode.SelectedImageIndex = 5;
				rootNode.Nodes.Add(newNode);
				rootNode.Expand();

				// Display new list item.
				ListViewItem newItem = new ListViewItem();
				newItem.Text = groupsVItem.Name;
				newItem.ImageIndex = 5;
				newItem.SubItems.Add(groupsVItem.Date);
				newItem.SubItems.Add(groupsVItem.Description.Replace("\r\n", " "));				
				listGroups.Items.Add(newItem);
			}
			// Runs on both paths, so every add or edit rewrites the file.
			SaveData();
		}

		private void OnShowPropertiesOfList_TV(object sender, System.EventArgs evArg)
		{
			// The selected tree node's index picks the entry from groupViewItems.
			int selIdx = this.rootNode.TreeView.SelectedNode.Index;
			GroupsListViewItem groupsLstViewItem = (GroupsListViewItem)groupViewItems[selIdx];
			
			GroupsListEdForm_New groupsListPropertySheet = new GroupsListEdForm_New();
			groupsListPropertySheet.GroupsView = this;
			// Pre-fills the editor with the existing entry before the modal dialog opens.
			groupsListPropertySheet.ShowProperty(groupsLstViewItem);
			groupsListPropertySheet.ShowDialog();		
		}

		private void OnShowPropertiesOfList_LV(object sender, System.EventArgs evArg)
		{
			// Throws when no row is selected; the button and menu item that lead here are disabled
			// in that case.
			int selIdx = listGroups.SelectedIndices[0];
			GroupsListViewItem groupsLstViewItem = (GroupsListViewItem)groupViewItems[selIdx];
			
			GroupsListEdForm_New groupsListPropertySheet = new GroupsListEdForm_New();
			groupsListPropertySheet.GroupsView = this;
			groupsListPropertySheet.ShowProperty(groupsLstViewItem);
			groupsListPropertySheet.ShowDialog();		
		}
		private void listGroups_DoubleClick(object sender, System.EventArgs e)
		{
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			OnAddingGroupsList(null, null);
		}

		private void listGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try{
				// With MultiSelect off, this is true for exactly one selected row and false
				// otherwise.
				btnProperties.Enabled = 
					btnRemove.Enabled = listGroups.SelectedIndices.Count>0;
			}
			catch {}
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			OnDeletingGroupsList_LV(null, null);
		}

		private void btnProperties_Click(object sender, System.EventArgs e)
		{
			OnShowPropertiesOfList_LV(null, null);
		}

		private void lHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The help file path is relative to the current directory.
			Help.ShowHelp(this, "NGEhelp.chm", "/Introduction/NewsGroupsLists.html");		
		}
		
	}

	/// <summary>
	/// One saved list: Name is the key that AddItem matches on, Date is kept as the string stored
	/// in the XML attribute, and Description keeps its line breaks. GList is the object serialized
	/// into ObjectParam.
	/// </summary>
	[Serializable]
		internal sealed class GroupsListViewItem 
	{
		#region GroupsListViewItem properties.
		internal string Date
		{
			set { date = value; }
			get { return date; }
		}

		internal GroupsList GList
		{
			set{ gList = value; }
			get{ return gList; }
		}

		internal string Name
		{
			set{ name = value; }
			get{ return name; }
		}

		internal string Description
		{
			set{ description = value; }
			get{ return description; }
		}
		#endregion

		#region Private members.
		private GroupsList gList = null;
		private string name = null;
		private string description = null;
		private string date = null;
		#endregion
	}	
}

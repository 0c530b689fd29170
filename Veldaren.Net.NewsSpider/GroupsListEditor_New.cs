/*
 * Lets the user pick a news server, name and describe a groups list, and subscribe or unsubscribe
 * that server's groups across three views: all, subscribed and new. Choosing a server or opening
 * an existing list sets or loads selectedGroups, then redraws the views from the groups cache on
 * the editor's thread once its window exists. If the cache has no list, the user is offered a
 * download. After a redraw, a second thread asks the server for groups created since the cache
 * was last updated, at most once per calendar day, and adds each one to the cache and to the all
 * and new views. selectedGroups is what btnSave stores into the new list item, and checkGroup
 * keeps the views' check flags in step with it.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Filled by ShowBlank or ShowProperty and finished by btnSave or btnCancel; groupsLstView must
	/// be assigned before btnSave reaches AddItem.
	/// </summary>
	internal sealed class GroupsListEditor_New : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox pictBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ListView lServers;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TextBox txtListName;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Label lblDescription;

		private System.Windows.Forms.TextBox tFilter;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.Button bSubscribe;
		private System.Windows.Forms.Button bUnsubscribe;
		private System.Windows.Forms.Button bReset;

		private System.Windows.Forms.Panel pEdit;

		internal advListView lAll;
		private System.Windows.Forms.ColumnHeader hdrNothing;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		internal advListView lNew;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		internal advListView lSubscribed;
		private System.Windows.Forms.Label lUpdating;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.Label labLoading;

		/// <summary>
		/// Set true only by a completed save and false by btnCancel.
		/// </summary>
		private bool accepted=false;
		internal GroupsListsView groupsLstView=null;

		/// <summary>
		/// Server whose groups are shown; null until a server is picked or a list is loaded, and
		/// redrawGroups and workProc read it without a null check.
		/// </summary>
		private ServerSettings serverSettings=null;
		private System.ComponentModel.Container m_componentContainer = null;
		/// <summary>
		/// GroupItem objects subscribed in the list being edited; every lookup matches them by
		/// GroupName, not by reference.
		/// </summary>
		private System.Collections.ArrayList selectedGroups=new System.Collections.ArrayList();

		/// <summary>
		/// Maps a server name to its cached ArrayList of GroupItem, read once and reused by every
		/// filter change; a null value makes each redraw offer the download again.
		/// </summary>
		private Hashtable groups=new Hashtable();

		public GroupsListEditor_New()
		{
			InitializeComponent();

			lServers.SmallImageList=IconsHolder.Icons;
			lUpdating.Visible=false;

			lAll.SmallImageList=IconsHolder.Icons;
			lNew.SmallImageList=IconsHolder.Icons;
			lSubscribed.SmallImageList=IconsHolder.Icons;

			// Called with nulls to set the starting state: with an empty name, the group views,
			// filter and buttons begin disabled.
			txtListName_TextChanged(null,null);
			labLoading.Visible=false;
			
		}
		protected override void Dispose( bool disposing )
		{
			if(disposing && m_componentContainer != null)
				m_componentContainer.Dispose();
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GroupsListEditor_New));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.pictBox = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lServers = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.labLoading = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtListName = new System.Windows.Forms.TextBox();
			this.lblName = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.lAll = new Veldaren.Net.NewsSpider.advListView();
			this.hdrNothing = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.lSubscribed = new Veldaren.Net.NewsSpider.advListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.lNew = new Veldaren.Net.NewsSpider.advListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.tFilter = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.bSubscribe = new System.Windows.Forms.Button();
			this.bUnsubscribe = new System.Windows.Forms.Button();
			this.bReset = new System.Windows.Forms.Button();
			this.pEdit = new System.Windows.Forms.Panel();
			this.lUpdating = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.pEdit.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			this.groupBox3.Location = new System.Drawing.Point(8, 384);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(564, 4);
			this.groupBox3.TabIndex = 11;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "groupBox3";
			// 
			// pictBox
			// 
			this.pictBox.Image = ((System.Drawing.Image)(resources.GetObject("pictBox.Image")));
			this.pictBox.Location = new System.Drawing.Point(4, 4);
			this.pictBox.Name = "pictBox";
			this.pictBox.Size = new System.Drawing.Size(32, 32);
			this.pictBox.TabIndex = 1;
			this.pictBox.TabStop = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label1.ForeColor = System.Drawing.SystemColors.Desktop;
			this.label1.Location = new System.Drawing.Point(44, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(280, 28);
			this.label1.TabIndex = 2;
			this.label1.Text = "News groups lists editor";
			// 
			// lServers
			// 
			this.lServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeader1});
			this.lServers.FullRowSelect = true;
			this.lServers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lServers.HideSelection = false;
			this.lServers.Location = new System.Drawing.Point(4, 40);
			this.lServers.MultiSelect = false;
			this.lServers.Name = "lServers";
			this.lServers.Size = new System.Drawing.Size(184, 340);
			this.lServers.TabIndex = 3;
			this.lServers.View = System.Windows.Forms.View.Details;
			this.lServers.SelectedIndexChanged += new System.EventHandler(this.lServers_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "News Servers";
			this.columnHeader1.Width = 160;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.tabPage1,
																					  this.tabPage2,
																					  this.tabPage3,
																					  this.tabPage4});
			this.tabControl1.Location = new System.Drawing.Point(0, 72);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.Padding = new System.Drawing.Point(13, 3);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(380, 300);
			this.tabControl1.TabIndex = 4;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.labLoading,
																				   this.txtDescription,
																				   this.lblDescription,
																				   this.txtListName,
																				   this.lblName});
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(372, 274);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "General Options";
			// 
			// labLoading
			// 
			this.labLoading.Location = new System.Drawing.Point(44, 52);
			this.labLoading.Name = "labLoading";
			this.labLoading.Size = new System.Drawing.Size(316, 16);
			this.labLoading.TabIndex = 8;
			this.labLoading.Text = "Loading... please wait.";
			this.labLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(40, 112);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtDescription.Size = new System.Drawing.Size(324, 132);
			this.txtDescription.TabIndex = 7;
			this.txtDescription.Text = "";
			this.txtDescription.WordWrap = false;
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(24, 80);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(76, 16);
			this.lblDescription.TabIndex = 6;
			this.lblDescription.Text = "Description:";
			this.lblDescription.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtListName
			// 
			this.txtListName.Location = new System.Drawing.Point(40, 48);
			this.txtListName.Name = "txtListName";
			this.txtListName.Size = new System.Drawing.Size(324, 21);
			this.txtListName.TabIndex = 3;
			this.txtListName.Text = "";
			this.txtListName.TextChanged += new System.EventHandler(this.txtListName_TextChanged);
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(8, 24);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(92, 16);
			this.lblName.TabIndex = 2;
			this.lblName.Text = "Name of the list:";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.lAll});
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(372, 274);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "All Groups";
			// 
			// lAll
			// 
			this.lAll.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				   this.hdrNothing,
																				   this.columnHeader4});
			this.lAll.HideSelection = false;
			this.lAll.Location = new System.Drawing.Point(4, 4);
			this.lAll.Name = "lAll";
			this.lAll.Size = new System.Drawing.Size(364, 264);
			this.lAll.TabIndex = 1;
			this.lAll.View = System.Windows.Forms.View.Details;
			this.lAll.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lAll_MouseDown);
			// 
			// hdrNothing
			// 
			this.hdrNothing.Text = "Group Name";
			this.hdrNothing.Width = 260;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Messages";
			this.columnHeader4.Width = 80;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.lSubscribed});
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(372, 274);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Subscribed Groups";
			// 
			// lSubscribed
			// 
			this.lSubscribed.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.columnHeader2,
																						  this.columnHeader5});
			this.lSubscribed.HideSelection = false;
			this.lSubscribed.Location = new System.Drawing.Point(4, 4);
			this.lSubscribed.Name = "lSubscribed";
			this.lSubscribed.Size = new System.Drawing.Size(364, 264);
			this.lSubscribed.TabIndex = 2;
			this.lSubscribed.View = System.Windows.Forms.View.Details;
			this.lSubscribed.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lAll_MouseDown);
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Group Name";
			this.columnHeader2.Width = 260;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Messages";
			this.columnHeader5.Width = 80;
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.lNew});
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(372, 274);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "New Groups";
			// 
			// lNew
			// 
			this.lNew.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				   this.columnHeader3,
																				   this.columnHeader6});
			this.lNew.HideSelection = false;
			this.lNew.Location = new System.Drawing.Point(4, 4);
			this.lNew.Name = "lNew";
			this.lNew.Size = new System.Drawing.Size(364, 264);
			this.lNew.TabIndex = 2;
			this.lNew.View = System.Windows.Forms.View.Details;
			this.lNew.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lAll_MouseDown);
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Group Name";
			this.columnHeader3.Width = 260;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Messages";
			this.columnHeader6.Width = 80;
			// 
			// tFilter
			// 
			this.tFilter.Location = new System.Drawing.Point(0, 52);
			this.tFilter.Name = "tFilter";
			this.tFilter.Size = new System.Drawing.Size(380, 21);
			this.tFilter.TabIndex = 14;
			this.tFilter.Text = "";
			this.tFilter.TextChanged += new System.EventHandler(this.tFilter_TextChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 32);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(372, 12);
			this.label3.TabIndex = 15;
			this.label3.Text = "Display newsgroups which contain:";
			// 
			// bSubscribe
			// 
			this.bSubscribe.Location = new System.Drawing.Point(144, 0);
			this.bSubscribe.Name = "bSubscribe";
			this.bSubscribe.Size = new System.Drawing.Size(76, 24);
			this.bSubscribe.TabIndex = 16;
			this.bSubscribe.Text = "&Subscribe";
			this.bSubscribe.Click += new System.EventHandler(this.bSubscribe_Click);
			// 
			// bUnsubscribe
			// 
			this.bUnsubscribe.Location = new System.Drawing.Point(224, 0);
			this.bUnsubscribe.Name = "bUnsubscribe";
			this.bUnsubscribe.Size = new System.Drawing.Size(76, 24);
			this.bUnsubscribe.TabIndex = 16;
			this.bUnsubscribe.Text = "&Unsubscribe";
			this.bUnsubscribe.Click += new System.EventHandler(this.bUnsubscribe_Click);
			// 
			// bReset
			// 
			this.bReset.Location = new System.Drawing.Point(304, 0);
			this.bReset.Name = "bReset";
			this.bReset.Size = new System.Drawing.Size(76, 24);
			this.bReset.TabIndex = 16;
			this.bReset.Text = "&Reset";
			this.bReset.Click += new System.EventHandler(this.bReset_Click);
			// 
			// pEdit
			// 
			this.pEdit.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.bReset,
																				this.tabControl1,
																				this.tFilter,
																				this.bSubscribe,
																				this.bUnsubscribe,
																				this.label3});
			this.pEdit.Location = new System.Drawing.Point(192, 8);
			this.pEdit.Name = "pEdit";
			this.pEdit.Size = new System.Drawing.Size(380, 376);
			this.pEdit.TabIndex = 17;
			// 
			// lUpdating
			// 
			this.lUpdating.ForeColor = System.Drawing.Color.Brown;
			this.lUpdating.Location = new System.Drawing.Point(28, 396);
			this.lUpdating.Name = "lUpdating";
			this.lUpdating.Size = new System.Drawing.Size(120, 20);
			this.lUpdating.TabIndex = 18;
			this.lUpdating.Text = "...Updating grouplist...";
			// 
			// GroupsListEditor_New
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lUpdating,
																		  this.lServers,
																		  this.label1,
																		  this.pictBox,
																		  this.groupBox3,
																		  this.pEdit});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "GroupsListEditor_New";
			this.Size = new System.Drawing.Size(576, 420);
			this.Resize += new System.EventHandler(this.GroupsListEditor_Resize);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.pEdit.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void GroupsListEditor_Resize(object sender, System.EventArgs e)
		{
			try
			{
			}
			catch{}
		}

		internal bool Accepted
		{
			get
			{
				return accepted;
			}
			set
			{
				accepted=value;
			}
		}
		
		internal void ShowBlank()
		{
			lServers.Items.Clear();

			// Rows are added in the same order as ServerMControl.Servers, which
			// lServers_SelectedIndexChanged relies on when it turns a row index back into
			// settings.
			foreach(ServerViewItem item in ServerMControl.Servers)
				lServers.Items.Add(new ListViewItem(item.Settings.ServerName,1));

			// With exactly one server, it is preselected and the server list is locked; otherwise
			// the edit panel stays disabled until a pick enables it in
			// lServers_SelectedIndexChanged.
			if(lServers.Items.Count==1)
			{
				lServers.Items[0].Selected=true;
				lServers.Enabled=false;
			}
			else pEdit.Enabled=false;
		}

		/// <summary>
		/// serverSettings and selectedGroups are set before forceRedraw because the background
		/// redraw reads both to build and check the views.
		/// </summary>
		internal void ShowProperty(GroupsListViewItem groupsVItem)
		{
			this.txtListName.Text=groupsVItem.Name;
			this.txtDescription.Text=groupsVItem.Description;
			this.lServers.Items.Add(new ListViewItem(groupsVItem.GList.ServerSettings.ServerName,1));
			serverSettings=groupsVItem.GList.ServerSettings;

			// A copy: the list keeps its groups until btnSave stores the edited ones.
			selectedGroups=new ArrayList(groupsVItem.GList.GroupsNames);
			this.forceRedraw();
			lServers.Enabled=false;
		}

		/// <summary>
		/// Clears the views (lNew only when needUpdate), loads this server's groups from cache or by
		/// download, then adds every group whose name contains the filter to lAll, and also to
		/// lSubscribed when it is in selectedGroups. needUpdate also starts the new-groups query.
		/// </summary>
		private void redrawGroups( bool needUpdate)
		{
			if(!groups.ContainsKey(serverSettings.ServerName))
				groups[serverSettings.ServerName]=CacheOperator.GetGroups(serverSettings.ServerName,string.Empty);
			
			ArrayList lis=(ArrayList)groups[serverSettings.ServerName];


			// The new groups stay through filter redraws; only a redraw that asks the server
			// again starts them afresh.
			if(needUpdate)
				lNew.clearItems();
			lSubscribed.clearItems();
			lAll.clearItems();

			if(lis==null)
			{


			lAll.clearItems();
			DialogResult result= MessageBox.Show(
				this,
				"Cache of that group is empty, download groups list?",
				"Warning",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning);

			// Declining leaves all three views empty and skips the new-groups query.
			if(result!=DialogResult.Yes)
				return;
			
			CacheOperatorForm cof=null;
			// If the download dialog throws, the method leaves without touching either cache.
			try
			{
				cof=new CacheOperatorForm();
				cof.SetServerSettings(serverSettings,0);
				cof.StartGetting();
				cof.ShowDialog();
				cof.Dispose();

			}
			catch{return;}

			// A download stopped, closed or failed stores nothing and leaves the views empty, as
			// declining does, so the next redraw offers it again.
			if(!cof.Accepted)
				return;

			// Stored both in the persistent cache and in groups, so later redraws for this server
			// skip the prompt.
			GroupsListCash.glc.addCacheEntry(serverSettings.ServerName, cof.GroupsNames);
			groups[serverSettings.ServerName]=cof.GroupsNames;
			lis=(ArrayList)groups[serverSettings.ServerName];
			}

			if(lis==null)return;


			lvGroupItem lfi=new lvGroupItem(null,true);
			string _filter=tFilter.Text;
			
			for(int i=0; i<lis.Count; i++)
			{
				// The match ignores case, and an empty filter keeps every group because IndexOf of
				// an empty string returns 0; filter "comp" keeps comp.lang.c and drops alt.test.
				if(((GroupItem)lis[i]).GroupName.ToLower().IndexOf(_filter.ToLower())<0)continue;

				lfi.gi=(GroupItem)lis[i];

				bool _checked=false;
				// Linear scan by name for each group, so the cost grows with groups times
				// subscriptions.
				foreach(GroupItem gi in selectedGroups)
					if(gi.GroupName==lfi.gi.GroupName)
						_checked=true;

				if(_checked)
				{
					lfi._checked=true;
					lSubscribed.Items.Add(lfi);
				}
				else lfi._checked=false;
				lAll.Items.Add(lfi);

			}

			// Only forcedRedraw passes true; typing in the filter never queries the server.
			if(needUpdate)
				getNewGroups();

		}

		/// <summary>
		/// Returns false when a check fails and the editor should stay open; returns true after
		/// saving, and also when the user declines to overwrite. Checks run in order: servers
		/// exist, name given, server chosen, at least one group.
		/// </summary>
		internal bool btnSave()
		{
			if(ServerMControl.Servers.Count<=0)
			{
				MessageBox.Show(
					this,
					"You have not any news servers entries prepared, "+
					"\r\nYou can add they at Management Tree node: "+
					"\r\n\"News servers lists\".\r\n",
					"Warning",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return false;
			}
			if(this.txtListName.Text.Length<=0)
			{
				MessageBox.Show(
					this, 
					"You must specify the name for this groups list!",
					"Warning",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return false;
			}
			if(lServers.SelectedItems==null && serverSettings==null)
			{
				MessageBox.Show(
					this, 
					"You must select server from the list!",
					"Warning",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return false;
			}
			if(selectedGroups.Count<=0)
			{
				MessageBox.Show(
					this, 
					"You must select at least one group",
					"Warning",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return false;
			}

			bool isEqual=false;
	
			// Names are compared after ToUpper, so "News" and "NEWS" count as the same list.
			foreach(GroupsListViewItem item in GroupsListsView.groupViewItems)
			{
				if(item.Name.ToUpper()==txtListName.Text.ToUpper())
				{
					isEqual=true;
					break;
				}
			}

			if(isEqual)
			{
				DialogResult result= MessageBox.Show(
					this,
					"The list with the name specified already exist.\nDo You want to rewrite it?",
					"Warning",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning);

				// Declining returns true without saving and leaves accepted unchanged.
				if(result!=DialogResult.Yes)
					return true;
			}

			GroupsListViewItem groupsVItem=new GroupsListViewItem();
			groupsVItem.Date=DateTime.Now.ToShortDateString();
			groupsVItem.Description=this.txtDescription.Text;
			groupsVItem.Name=this.txtListName.Text;
			groupsVItem.GList=new AutoGroupsList();
			groupsVItem.GList.ServerSettings=serverSettings;
			groupsVItem.GList.GroupsNames=selectedGroups;

			groupsLstView.AddItem(groupsVItem);

			this.accepted=true;
			SuccessorCrutch.IsSucceed=true;
			return true;
		}

		/// <summary>
		/// Clearing the name also disables the group controls through txtListName_TextChanged;
		/// selectedGroups is kept.
		/// </summary>
		internal void btnCancel()
		{
			this.txtDescription.Text=string.Empty;
			this.txtListName.Text=string.Empty;
			this.accepted=false;
		}

		/// <summary>
		/// Maps the selected row to the same index in ServerMControl.Servers. Reselecting the
		/// current server returns early so its subscriptions survive, while a different server
		/// starts with an empty selection and a full reload.
		/// </summary>
		private void lServers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(lServers.SelectedItems.Count==0)
			{
				return;
			}

			int I_index;

			try
			{	
				I_index=lServers.SelectedItems[0].Index;
				if(serverSettings!=null && serverSettings.ServerName ==
					((ServerViewItem)ServerMControl.Servers[I_index]).Settings.ServerName)
					return;
				serverSettings=((ServerViewItem)ServerMControl.Servers[I_index]).Settings;
			}
			catch{}

			this.selectedGroups=new ArrayList();
			this.forceRedraw();

			pEdit.Enabled=true;
		}


		private void bReset_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Redraws synchronously from the already cached list without querying the server.
		/// </summary>
		private void tFilter_TextChanged(object sender, System.EventArgs e)
		{
			redrawGroups(false);
		}

		/// <summary>
		/// Unchecking removes the first name match from selectedGroups and clears the flag on the
		/// matching row in each view; rows stay in lSubscribed, only unchecked. Checking adds
		/// lvi.Tag unless a group of that name is already in, sets the flags, and appends an
		/// lSubscribed row only when none matches. Rows are matched by their Text against
		/// GroupName.
		/// </summary>
		private void checkGroup(ListViewItem lvi, bool uncheck)
		{
			if(uncheck)
			{
				try
				{
					foreach(GroupItem gi in selectedGroups)
						if(gi.GroupName==((GroupItem)lvi.Tag).GroupName)
						{
							// Breaking right after Remove stops the foreach before the changed
							// ArrayList's enumerator moves again, which would throw
							// InvalidOperationException.
							selectedGroups.Remove(gi);
							break;
						}
				}
				catch{}

				if(lSubscribed.Items!=null && lSubscribed.Items.Count>0)
					for(int i=0; i<lSubscribed.Items.Count; i++)
					{
						lvGroupItem item=(lvGroupItem)lSubscribed.Items[i];
						if(item.gi.GroupName==lvi.Text)
						{
							item._checked=false;
							lSubscribed.Items[i]=item;
							lSubscribed.updateItem(i);
							break;
						}
					}
			
				for(int i=0; i<lAll.Items.Count; i++)
				{
					lvGroupItem item=(lvGroupItem)lAll.Items[i];
					if(item.gi.GroupName==lvi.Text)
					{
						item._checked=false;
						lAll.Items[i]=item;
						lAll.updateItem(i);
						break;
					}
				}
					
				for(int i=0; i<lNew.Items.Count; i++)
				{
					lvGroupItem item=(lvGroupItem)lNew.Items[i];
					if(item.gi.GroupName==lvi.Text)
					{
						item._checked=false;
						lNew.Items[i]=item;
						lNew.updateItem(i);
						break;
					}
				}

			}
			else 
			{
				bool isSelected=false;
				foreach(GroupItem gi in selectedGroups)
					if(gi.GroupName==((GroupItem)lvi.Tag).GroupName)
						isSelected=true;
				if(!isSelected)
					selectedGroups.Add(lvi.Tag);

				for(int i=0; i<lAll.Items.Count; i++)
				{
					lvGroupItem item=(lvGroupItem)lAll.Items[i];
					if(item.gi.GroupName==lvi.Text)
					{
						item._checked=true;
						lAll.Items[i]=item;
						lAll.updateItem(i);
						break;
					}
				}
					
				for(int i=0; i<lNew.Items.Count; i++)
				{
					lvGroupItem item=(lvGroupItem)lNew.Items[i];
					if(item.gi.GroupName==lvi.Text)
					{
						item._checked=true;
						lNew.Items[i]=item;
						lNew.updateItem(i);
						break;
					}
				}

				bool isIn=false;
				for(int i=0; i<lSubscribed.Items.Count; i++)
				{
					lvGroupItem item=(lvGroupItem)lSubscribed.Items[i];
					if(item.gi.GroupName==lvi.Text)
					{
						item._checked=true;
						
						lSubscribed.Items[i]=item;
						lSubscribed.updateItem(i);
						isIn=true;
						break;
					}
				}
				if(!isIn)
				{
					lvGroupItem newItem=new lvGroupItem((GroupItem)lvi.Tag,true);
					lSubscribed.Items.Add(newItem);
				}

			}
			
		}


		/// <summary>
		/// Shared by all three views: a click on an already selected row toggles it, so a checked
		/// row is unsubscribed and an unchecked one subscribed. A click on an unselected row only
		/// selects it.
		/// </summary>
		private void lAll_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ListView lView=(ListView)sender;
			ListViewItem lvi=lView.GetItemAt(e.X,e.Y);
			if(lvi!=null && lvi.Selected)
			{
				if(lvi.Checked)
					checkGroup(lvi,true);
				else checkGroup(lvi,false);
			}
		}

		private void bSubscribe_Click(object sender, System.EventArgs e)
		{
			ListView lView=null;
			// Tabs 1 to 3 map to the group views; on the general tab, index 0, the button does
			// nothing.
			switch(tabControl1.SelectedIndex)
			{
				case 1: lView=lAll; break;
				case 2:	lView=lSubscribed; break;
				case 3:	lView=lNew; break;
				default: return;
			} 
			if(lView.SelectedItems==null)return;
			foreach(ListViewItem lvi in lView.SelectedItems)
				checkGroup(lvi,false);
		}

		private void bUnsubscribe_Click(object sender, System.EventArgs e)
		{
			ListView lView=null;
			switch(tabControl1.SelectedIndex)
			{
				case 1: lView=lAll; break;
				case 2:	lView=lSubscribed; break;
				case 3:	lView=lNew; break;
				default: return;
			} 
			if(lView.SelectedItems==null)return;
			foreach(ListViewItem lvi in lView.SelectedItems)
				checkGroup(lvi,true);
		}

		/// <summary>
		/// The loading label shows and the name box is locked until the redraw has run;
		/// forcedRedraw restores both when it ends. The redraw fills the views and may open the
		/// download dialogs, so it runs on the editor's own thread once its window exists.
		/// </summary>
		private void forceRedraw()
		{
			labLoading.Visible=true;
			txtListName.Enabled=false;
			if(IsHandleCreated)
				BeginInvoke(new ThreadStart(forcedRedraw));
			else
				HandleCreated+=new EventHandler(redrawOnHandle);
		}

		private void redrawOnHandle(object sender, EventArgs e)
		{
			HandleCreated-=new EventHandler(redrawOnHandle);
			BeginInvoke(new ThreadStart(forcedRedraw));
		}

		private void forcedRedraw()
		{
			redrawGroups(true);
			labLoading.Visible=false;
			this.txtListName.Enabled=true;
		}

		private void getNewGroups()
		{
			new Thread(new ThreadStart(workProc)).Start();
		}
		
		/// <summary>
		/// Reads the last update date for this server from the cache names table. If it is today,
		/// the method returns, so the server is queried at most once per day. With no cache entry,
		/// the date is a fixed past date and the whole list is requested; otherwise only groups
		/// created since that date. Any connection or listing failure ends in the outer catch,
		/// which still hides the updating label.
		/// </summary>
		private void workProc()
		{
			DateTime lastUpdated;
			bool all;

			if(CacheOperator.IsContain(this.serverSettings.ServerName))
			{

				lastUpdated=DateTime.Parse(
					CacheOperator.GetNames()[this.serverSettings.ServerName].ToString());

				all=false;
			}
			else
			{
				lastUpdated=new DateTime(1950,1,1);
				all=true;
			}

			if(DateTime.Now.Date==lastUpdated.Date)
				return;

			// The label is changed on the editor's thread; an editor already closed has none.
			try{ BeginInvoke((MethodInvoker)delegate{ lUpdating.Visible=true; }); }
			catch{}


			NNTPlib nntp;
			try
			{
				nntp=new NNTPlib();

				AuthParams ap=null;
				// Credentials are sent only when a user name is configured.
				if(serverSettings.UserName!=null)
					ap=new AuthParams(serverSettings.UserName,serverSettings.Password);

			
				try{if(!nntp.Connect(new ConnectionDirect(serverSettings.ServerName, serverSettings.Port, 600000), ap)) throw new Exception(); }
				catch(Exception exc){throw exc;}
					
				try
				{
					if(all)
						nntp.GroupsList(null,new EventHandler(OnAddGroup));
					else nntp.NewGroups
							(
								lastUpdated,
								null,
								null,
								new EventHandler(OnAddGroup)
							);
					CacheOperator.UpdateEntry(this.serverSettings.ServerName, new ArrayList());
				}
				catch(Exception exc){throw exc;}
				nntp.Quit();
			}
			catch{}
			
			try{ BeginInvoke((MethodInvoker)delegate{ lUpdating.Visible=false; }); }
			catch{}
		}

		
		/// <summary>
		/// The sender is the received GroupItem; it is added to the cache, then, on the editor's
		/// thread, to the editor's copy of the cached list, which later filter redraws read, and to
		/// lAll and lNew unchecked, whatever the current filter. Any exception is ignored for that
		/// group only.
		/// </summary>
		private void OnAddGroup(object sender, EventArgs evArg){
			try
			{
				CacheOperator.UpdateEntry
							(
								this.serverSettings.ServerName,
								new ArrayList(new GroupItem[]{((GroupItem)sender)})
							);

				GroupItem gi=(GroupItem)sender;
				lvGroupItem lfi=new lvGroupItem(gi,false);
				Invoke((MethodInvoker)delegate
				{
					((ArrayList)groups[this.serverSettings.ServerName]).Add(gi);
					lAll.Items.Add(lfi);
					lNew.Items.Add(lfi);
				});
			}
			catch{}
		}
		
		/// <summary>
		/// A non-empty list name is what enables every group-editing control.
		/// </summary>
		private void txtListName_TextChanged(object sender, System.EventArgs e)
		{
			if(this.txtListName.Text.Length>0)
			{
				lAll.Enabled=true;
				lSubscribed.Enabled=true;
				lNew.Enabled=true;
				tFilter.Enabled=true;
				bReset.Enabled=true;
				bSubscribe.Enabled=true;
				bUnsubscribe.Enabled=true;
			}
			else
			{
				lAll.Enabled=false;
				lSubscribed.Enabled=false;
				lNew.Enabled=false;
				tFilter.Enabled=false;
				bReset.Enabled=false;
				bSubscribe.Enabled=false;
				bUnsubscribe.Enabled=false;
			}
		}

		/// <summary>
		/// Keeps the user on the first tab while the list has no name.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(tabControl1.SelectedIndex>0 && this.txtListName.Text.Length==0)
				tabControl1.SelectedIndex=0;
		}
	}

}

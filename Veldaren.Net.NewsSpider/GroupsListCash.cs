/*
 * Keeps the panel that lists the cached newsgroup lists, one entry per news server, in two places
 * at once: a detail list view and child nodes under a tree root handed in by the host explorer.
 * Both views are filled and changed together, so list item i and rootNode.Nodes[i] always describe
 * the same server, and index-based removal and tree-to-list selection depend on that. Every add,
 * update or remove goes through CacheOperator for storage and is followed by a save. SetRootNode
 * must run before anything else, since loading and every later edit add to or remove from the root
 * node.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;

using Veldaren.Net.Nntp;
using Veldaren.GuiEx;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class GroupsListCash : System.Windows.Forms.UserControl, IManagerExplorer
	{
		/// <summary>
		/// The same text is the panel's header label and the tree root's caption.
		/// </summary>
		private const string ROOT_NODE_NAME = "Cached groups lists";
		
		/// <summary>
		/// Points to the most recently constructed instance; the constructor overwrites it each
		/// time.
		/// </summary>
		internal  static GroupsListCash glc;
		
		private System.Windows.Forms.PictureBox pictNodeBox;
		private System.Windows.Forms.ListView lstCashedGroups;
		private System.Windows.Forms.Label lblStatusText;
		private System.Windows.Forms.ColumnHeader hdrName;
		private System.Windows.Forms.ColumnHeader hdrDate;
		private System.Windows.Forms.ImageList imgList;
		private System.Windows.Forms.Button btnNewCache;
		private System.Windows.Forms.Button btnUpdate;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.LinkLabel lHelp;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Stays null until SetRootNode runs; every method that adds, removes or selects entries
		/// dereferences it.
		/// </summary>
		private System.Windows.Forms.TreeNode rootNode=null;
		
		public GroupsListCash()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			glc=this;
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources =
				new System.Resources.ResourceManager(typeof(GroupsListCash));
			this.pictNodeBox = new System.Windows.Forms.PictureBox();
			this.lstCashedGroups = new System.Windows.Forms.ListView();
			this.hdrName = new System.Windows.Forms.ColumnHeader();
			this.hdrDate = new System.Windows.Forms.ColumnHeader();
			this.lblStatusText = new System.Windows.Forms.Label();
			this.btnNewCache = new System.Windows.Forms.Button();
			this.imgList = new System.Windows.Forms.ImageList(this.components);
			this.btnUpdate = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.lHelp = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// pictNodeBox
			// 
			this.pictNodeBox.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictNodeBox.Image")));
			this.pictNodeBox.Location = new System.Drawing.Point(4, 4);
			this.pictNodeBox.Name = "pictNodeBox";
			this.pictNodeBox.Size = new System.Drawing.Size(32, 32);
			this.pictNodeBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictNodeBox.TabIndex = 1;
			this.pictNodeBox.TabStop = false;
			// 
			// lstCashedGroups
			// 
			this.lstCashedGroups.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstCashedGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.hdrName,
																							  this.hdrDate});
			this.lstCashedGroups.FullRowSelect = true;
			this.lstCashedGroups.GridLines = true;
			this.lstCashedGroups.HideSelection = false;
			this.lstCashedGroups.Location = new System.Drawing.Point(0, 64);
			this.lstCashedGroups.Name = "lstCashedGroups";
			this.lstCashedGroups.Size = new System.Drawing.Size(432, 264);
			this.lstCashedGroups.TabIndex = 2;
			this.lstCashedGroups.View = System.Windows.Forms.View.Details;
			this.lstCashedGroups.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstCashedGroups_MouseUp);
			this.lstCashedGroups.SelectedIndexChanged += new System.EventHandler(this.lstCashedGroups_SelectedIndexChanged);
			// 
			// hdrName
			// 
			this.hdrName.Text = "Name of the cached list";
			this.hdrName.Width = 200;
			// 
			// hdrDate
			// 
			this.hdrDate.Text = "Last updated";
			this.hdrDate.Width = 100;
			// 
			// lblStatusText
			// 
			this.lblStatusText.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblStatusText.ForeColor = System.Drawing.SystemColors.Desktop;
			this.lblStatusText.Location = new System.Drawing.Point(40, 4);
			this.lblStatusText.Name = "lblStatusText";
			this.lblStatusText.Size = new System.Drawing.Size(332, 32);
			this.lblStatusText.TabIndex = 3;
			this.lblStatusText.Text = ROOT_NODE_NAME;
			// 
			// btnNewCache
			// 
			this.btnNewCache.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnNewCache.Image")));
			this.btnNewCache.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnNewCache.ImageIndex = 0;
			this.btnNewCache.ImageList = this.imgList;
			this.btnNewCache.Location = new System.Drawing.Point(0, 38);
			this.btnNewCache.Name = "btnNewCache";
			this.btnNewCache.Size = new System.Drawing.Size(88, 23);
			this.btnNewCache.TabIndex = 4;
			this.btnNewCache.Text = "New entry..";
			this.btnNewCache.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnNewCache.Click += new System.EventHandler(this.btnNewCache_Click);
			// 
			// imgList
			// 
			this.imgList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imgList.ImageSize = new System.Drawing.Size(16, 16);
			this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
			this.imgList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnUpdate
			// 
			this.btnUpdate.Enabled = false;
			this.btnUpdate.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnUpdate.Image")));
			this.btnUpdate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnUpdate.ImageIndex = 1;
			this.btnUpdate.ImageList = this.imgList;
			this.btnUpdate.Location = new System.Drawing.Point(172, 38);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.TabIndex = 5;
			this.btnUpdate.Text = "    Update";
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Enabled = false;
			this.btnRemove.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnRemove.Image")));
			this.btnRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnRemove.Location = new System.Drawing.Point(92, 38);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.TabIndex = 6;
			this.btnRemove.Text = "    Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// lHelp
			// 
			this.lHelp.Location = new System.Drawing.Point(416, 40);
			this.lHelp.Name = "lHelp";
			this.lHelp.Size = new System.Drawing.Size(12, 16);
			this.lHelp.TabIndex = 8;
			this.lHelp.TabStop = true;
			this.lHelp.Text = "?";
			this.lHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lHelp_LinkClicked);
			// 
			// GroupsListCash
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lHelp,
																		  this.btnRemove,
																		  this.btnUpdate,
																		  this.btnNewCache,
																		  this.lblStatusText,
																		  this.lstCashedGroups,
																		  this.pictNodeBox});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "GroupsListCash";
			this.Size = new System.Drawing.Size(436, 332);
			this.Resize += new System.EventHandler(this.GroupsListCash_Resize);
			this.ResumeLayout(false);

		}
		#region IManagerExplorer implementation
		/// <summary>
		/// Returns the context menu for ShowMenu and null for Select or any other command; any
		/// exception is swallowed and also yields null.
		/// </summary>
		object IManagerExplorer.ExecuteCmd(TreeNode treeNode,ExCommand cmd)
		{
			object res=null;
			try
			{
				switch(cmd)
				{
					case ExCommand.Select:
						this.Visible=true;

						// Mirrors the tree selection into the list: if the selected child is
						// Nodes[2], list item 2 becomes the only selected item. This works only
						// while the two collections stay index-aligned.
						bool found=false;
						for(int i=0;i<treeNode.Nodes.Count;++i)
							if(treeNode.Nodes[i].IsSelected)
							{
								this.lstCashedGroups.SelectedItems.Clear();
								this.lstCashedGroups.Items[i].Selected=true;
								found=true;
								break;
							}
						// Selecting the root itself, or any node that is not a direct child,
						// clears the list selection.
						if(!found)
							this.lstCashedGroups.SelectedItems.Clear();
						break;
					case ExCommand.ShowMenu:
						res=MakeMenu(treeNode);
						break;
				}// switch
			}
			catch(Exception){}
			return res;						
		}
		/// <summary>
		/// Registers this panel, takes over the given node as the cache root, then loads the stored
		/// entries under it.
		/// </summary>
		void IManagerExplorer.SetRootNode(TreeNode treeNode)
		{
			try
			{
				DumbCrutch.Cacher=this;

				this.rootNode=treeNode;		
				this.lstCashedGroups.SmallImageList=IconsHolder.Icons;
				treeNode.ImageIndex=19;
				treeNode.SelectedImageIndex=treeNode.ImageIndex;
				treeNode.Text=ROOT_NODE_NAME;
				try
				{
					LoadData();
				}
				catch(Exception)
				{
					MessageBox.Show("Cache storage file corrupted");
					SaveData();
				}
			}
			catch(Exception){}
		}	
		#endregion IManagerExplorer implementation

		#region Events
		private void GroupsListCash_Resize(object sender, System.EventArgs e)
		{
			try
			{
				// The list fills the client area below its fixed top edge, and the help link stays
				// pinned 12 pixels from the right.
				this.lstCashedGroups.Height=this.ClientRectangle.Height-this.lstCashedGroups.Top;
				this.lstCashedGroups.Width=this.ClientRectangle.Width;
				this.lHelp.Location=new Point(this.Width-12,this.lHelp.Location.Y);
			}
			catch(Exception){}
		}


		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
			OnUpdateEntry_LV(null,null);
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			OnRemoveEntry_LV(null,null);
		}

		private void btnNewCache_Click(object sender, System.EventArgs e)
		{
			OnNewEntry(null,null);
		}
		#endregion Events
		/// <summary>
		/// Adds one list item and one matching tree node per stored name, in the same order, which
		/// sets up the index alignment. The second column holds the value stored with the name,
		/// shown as the last-updated date.
		/// </summary>
		private void LoadData()
		{
			CacheOperator.LoadData();
			
			NameValueCollection col=CacheOperator.GetNames();
			foreach(string name in col.Keys)
			{
				ListViewItem it=new ListViewItem();
				it.ImageIndex=20;
				it.Text=name;
				it.SubItems.Add(col[name]);
				
				this.lstCashedGroups.Items.Add(it);

				TreeNode nd=new TreeNode();
				nd.Text=name;
				nd.ImageIndex=nd.SelectedImageIndex=it.ImageIndex;
				rootNode.Nodes.Add(nd);
			}

		}
		private void SaveData()
		{
			CacheOperator.SaveData();
		}

		/// <summary>
		/// A null treeNode means the menu is for the list view. Its Remove and Update items act on
		/// the list selection and are enabled only when something is selected. Otherwise they act
		/// on the tree selection and are disabled on the root node.
		/// </summary>
		private ContextMenu MakeMenu(TreeNode treeNode)
		{
			ContextMenu res=new ContextMenu();

			MenuItemEx mNewEntry=new MenuItemEx();
			mNewEntry.Text="New entry";
			mNewEntry.Icon=(Bitmap)IconsHolder.Icons.Images[20];
			mNewEntry.MenuStyle=IconMenuStyle.OfficeXP;

			MenuItemEx mRemove=new MenuItemEx();
			mRemove.Text="Remove";
			mRemove.Icon=(Bitmap)IconsHolder.Icons.Images[10];
			mRemove.MenuStyle=IconMenuStyle.OfficeXP;

			MenuItemEx mSeparator=new MenuItemEx();
			mSeparator.Text="-";
			mSeparator.MenuStyle=IconMenuStyle.OfficeXP;

			MenuItemEx mUpdate=new MenuItemEx();
			mUpdate.Text="Update cache";
			mUpdate.Icon=(Bitmap)IconsHolder.Icons.Images[21];
			mUpdate.MenuStyle=IconMenuStyle.OfficeXP;

			mNewEntry.Click+=new EventHandler(OnNewEntry);

			if(treeNode==null)
			{
				mRemove.Click+=new EventHandler(OnRemoveEntry_LV);
				mUpdate.Click+=new EventHandler(OnUpdateEntry_LV);

				bool b=lstCashedGroups.SelectedIndices.Count>0;
				mRemove.Enabled=mUpdate.Enabled=b;
			}
			else
			{
				mRemove.Click+=new EventHandler(OnRemoveEntry_TV);
				mUpdate.Click+=new EventHandler(OnUpdateEntry_TV);
				
				bool b=(this.rootNode==treeNode);
				mRemove.Enabled=mUpdate.Enabled=!b;
			}
			res.MenuItems.Add(mNewEntry);
			res.MenuItems.Add(mRemove);
			res.MenuItems.Add(mSeparator);
			res.MenuItems.Add(mUpdate);
			return res;
		}

		/// <summary>
		/// A ServerSettings passed as sender skips the chooser dialog and caches just that server;
		/// any other sender, null included, opens the chooser.
		/// </summary>
		internal void OnNewEntry(object sender, System.EventArgs evArg)
		{
			
			try
			{

				bool showChooser=true;

				ServerSettings[] servSettArr=null;
				try
				{
					if(sender!=null && sender is ServerSettings)
					{
						showChooser=false;
						servSettArr=new ServerSettings[1];
						servSettArr[0]=(ServerSettings)sender;
					}
					else
						showChooser=true;
				}
				catch
				{showChooser=true;}


				ServerChooserForm servChFrm;
				if(showChooser)
				{
					servChFrm=new ServerChooserForm();
					servChFrm.ShowDialog(this);
					// Accepted and ServSets are kept in fields, read after the dialog is gone.
					servChFrm.Dispose();
			
					// Cancelling the chooser, or accepting with no servers, returns before the
					// final save.
					if(!servChFrm.Accepted)
						return;
					if(servChFrm.ServSets==null)
						return;

					servSettArr=servChFrm.ServSets;
				}

				foreach(ServerSettings servSett in servSettArr)
				{
				

					// Each server gets its own download dialog, starting from a known group count
					// of 0. Declined dialogs are skipped, and only accepted ones add an entry
					// dated today.
					CacheOperatorForm cacheOpFrm=new CacheOperatorForm();

					cacheOpFrm.SetServerSettings(servSett,0);
					cacheOpFrm.StartGetting();

					cacheOpFrm.ShowDialog();
					cacheOpFrm.Dispose();
					if(!cacheOpFrm.Accepted)
					{
						continue;
					}

					CacheOperator.AddEntry(servSett.ServerName,cacheOpFrm.GroupsNames);
			
					ListViewItem it=new ListViewItem();
					it.ImageIndex=20;
					it.Text=servSett.ServerName;
					it.SubItems.Add(DateTime.Now.ToShortDateString());
					this.lstCashedGroups.Items.Add(it);

					TreeNode nd=new TreeNode();
					nd.Text=servSett.ServerName;
					nd.SelectedImageIndex=nd.ImageIndex=20;
					rootNode.Nodes.Add(nd);
				}
			}
			catch(Exception){}
			// Reached after the loop or after a swallowed exception, so partial additions are
			// still saved.
			CacheOperator.SaveData();
		}
		internal delegate void safeCacheAdd(string serverName, ArrayList groupNames);
			
		/// <summary>
		/// Marshals the add onto the control's UI thread through Invoke so it can be called from
		/// another thread; failures are swallowed.
		/// </summary>
		internal void addCacheEntry(string serverName, ArrayList groupsNames)
		{
			safeCacheAdd sca=new safeCacheAdd(safeAddCacheEntry);
			try
			{
				Invoke(sca,new object[] {serverName,groupsNames});
			}
			catch(Exception){}
		}
		
		/// <summary>
		/// Does the same as one accepted pass of OnNewEntry, but saves at once.
		/// </summary>
		internal void safeAddCacheEntry(string serverName, ArrayList groupsNames)
		{
			try
			{
				CacheOperator.AddEntry(serverName,groupsNames);

				ListViewItem it=new ListViewItem();
				it.ImageIndex=20;
				it.Text=serverName;
				it.SubItems.Add(DateTime.Now.ToShortDateString());
				this.lstCashedGroups.Items.Add(it);
				
				TreeNode nd=new TreeNode();
				nd.Text=serverName;
				nd.SelectedImageIndex=nd.ImageIndex=20;
				this.rootNode.Nodes.Add(nd);
				CacheOperator.SaveData();
			}
			catch(Exception){}
		}

		private void OnRemoveEntry_TV(object sender, System.EventArgs evArg)
		{
			try
			{
				// Uses the selected node's position among its siblings. With index alignment this
				// equals the list index of the same server.
				int p=this.rootNode.TreeView.SelectedNode.Index;
				this.RemoveEntryByIdx(p);
			}
			catch(Exception){}
		}
		private void OnRemoveEntry_LV(object sender, System.EventArgs evArg)
		{
			try
			{
				// Acts on the first selected item only. With nothing selected the indexer throws
				// and the exception is swallowed.
				int p=this.lstCashedGroups.SelectedIndices[0];
				this.RemoveEntryByIdx(p);
			}
			catch(Exception){}
		}
		private void RemoveEntryByIdx(int idx)
		{
			try
			{
				DialogResult msgRes= MessageBox.Show(this,"Are You sure You want to delete groups cache:\n\""+
					this.rootNode.Nodes[idx].Text+"\"","Removing groups cache...",MessageBoxButtons.YesNoCancel);
			
				// Both No and Cancel abort the removal.
				if(msgRes!=DialogResult.Yes)
					return;
				// Removes the entry from storage by name, then drops the tree node and list item
				// at the same index, keeping the two views aligned.
				CacheOperator.RemoveEntry(this.rootNode.Nodes[idx].Text);

				this.rootNode.Nodes[idx].Remove();
				this.lstCashedGroups.Items.RemoveAt(idx);

				SaveData();
			}
			catch(Exception){}						
		}
		
		private void OnUpdateEntry_TV(object sender, System.EventArgs evArg)
		{
			try
			{
				int p=this.rootNode.TreeView.SelectedNode.Index;
				this.UpdateEntryByIdx(p);				
			}
			catch(Exception){}

		}
		private void OnUpdateEntry_LV(object sender, System.EventArgs evArg)
		{
			try
			{
				int p=this.lstCashedGroups.SelectedIndices[0];
				this.UpdateEntryByIdx(p);
			}
			catch(Exception){}
		}
		private void UpdateEntryByIdx(int idx)
		{
			try
			{
				DateTime dt;
				ListViewItem itm=this.lstCashedGroups.Items[idx];

				string srvName=itm.Text;
				// The date is parsed back from the short-date text written into the list, so it
				// depends on the current culture's format.
				dt=DateTime.Parse(itm.SubItems[1].Text);

				ServerSettings servSett=null;
				// The server is matched by case-insensitive name. Without a match the method
				// returns before the save.
				foreach(ServerViewItem srvItm in ServerMControl.Servers)
					if(srvItm.Settings.ServerName.ToLower()==srvName.ToLower())
					{
						servSett=srvItm.Settings;
						break;
					}
				if(servSett==null)
					return;				

				// Falls back to 0 when the stored group list cannot be read.
				int groupsCashCnt=0;
				try
				{
					groupsCashCnt=CacheOperator.GetGroups(srvName,null).Count;
				}
				catch(Exception){}
				
				CacheOperatorForm cacheOpFrm=new CacheOperatorForm();

				cacheOpFrm.SetServerSettings(servSett,groupsCashCnt,dt);
				cacheOpFrm.StartGetting();

				cacheOpFrm.ShowDialog();
				cacheOpFrm.Dispose();

				// A declined dialog leaves the date and the stored groups unchanged.
				if(!cacheOpFrm.Accepted)
					return;
					
				string ds=DateTime.Now.ToShortDateString();
				this.lstCashedGroups.Items[idx].SubItems[1].Text=ds;
				
				CacheOperator.UpdateEntry(servSett.ServerName,cacheOpFrm.GroupsNames);
			}
			catch(Exception){}

			CacheOperator.SaveData();
			
		}

		private void lstCashedGroups_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// Only the right button opens the menu, placed at the click point in list
				// coordinates.
				if(e.Button==MouseButtons.Right)
					MakeMenu(null)
						.Show(this.lstCashedGroups,new System.Drawing.Point(e.X,e.Y));
			}
			catch(Exception){}
		}

		private void lstCashedGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Remove and Update are enabled only while at least one list item is selected.
				this.btnRemove.Enabled=this.btnUpdate.Enabled=
					this.lstCashedGroups.SelectedIndices.Count>0;
			}
			catch(Exception){}
		}

		private void lHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Help.ShowHelp(this,"NGEhelp.chm","/Introduction/CachedGroupsLists.html");
		}
	}
}

/*
 * Keeps the news server list in three parallel collections: the static serverViewItems, the list
 * view rows and the children of the tree root. All three stay in the same order, so one index
 * addresses the same server in each. SetRootNode must run first, because it stores the root node
 * and loads the XML storage file into all three collections. Add, edit and delete actions can
 * start from the buttons, the list's right-click menu or the tree's menu. Each goes through a
 * settings dialog, changes all three collections at the same index and then rewrites the whole
 * file through SaveData. New or edited servers may also go to the cacher to fetch their group
 * lists, and the posts panel is told to reload its servers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Text;
using System.IO;
using System.Windows.Forms;
//--
using Veldaren.GuiEx;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Менеджер списков контроллеров NNTP-серверов, а также вспомогательный
	/// конроллер формирования списка групп с каждого из них
	/// для выбора и скачивания постингов.
	/// </summary>
	internal sealed class ServerMControl : System.Windows.Forms.UserControl,
		IManagerExplorer
	{
		#region Контролы:

		private System.Windows.Forms.ListView	listServers;
		private System.Windows.Forms.ColumnHeader hdrServerName;
		private System.Windows.Forms.ColumnHeader hdrDateAdded;
		private System.Windows.Forms.ColumnHeader hdrDescription;
		private System.Windows.Forms.PictureBox pictServers;
		private System.Windows.Forms.Label lblServers;
		private System.Windows.Forms.Button btnAddServer;
		private System.Windows.Forms.Button btnImportServers;
		private System.Windows.Forms.Button btnProperties;
		private System.Windows.Forms.Button btnRemove;

		/// <summary>
		/// Static alias of listServers, set by the constructor so that the static AddServerRow can
		/// reach the list rows; it refers to the most recently constructed instance.
		/// </summary>
		private static ListView listView = null;
		#endregion

		#region Переменные:

		/// <summary>
		/// Наименование корневого узла
		/// </summary>
		private const string RootNodeText = "News servers lists";

		/// <summary>
		/// Файл хранения списка серверов
		/// </summary>
		private const string StorageFileName = "Data/servers.xlist";

		/// <summary>
		/// список объектов вида серверов
		/// </summary>
		internal static ArrayList serverViewItems = new ArrayList();

		/// <summary>
		/// Всякие обязательные переменные.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Ссылка на себя =)
		/// </summary>
		internal static ServerMControl smc = null;

		/// <summary>
		/// Корневой узел
		/// </summary>
		private TreeNode rootNode = null;

		private System.Windows.Forms.LinkLabel lHelp;
		#endregion

		/// <summary>
		/// The ToString text of each member is the literal element or attribute name written to and
		/// read from the storage file, so renaming a member changes the file format.
		/// </summary>
		private enum XmlTokenSpcs : int
		{
			DocumentNode,
			EntryNode,
			ServerDataParam,
			DateParam,
			DescriptionParam
		}
		/// <summary>
		/// Publishes this instance and its list through the statics smc and listView, which static
		/// callers such as AddServerRow depend on.
		/// </summary>
		public ServerMControl ()
		{
			InitializeComponent();
			listView = listServers;
			smc = this;
		}

		/// <summary>
		/// Графическая иницилизация
		/// </summary>
		internal void ShowIcons ()
		{
			this.btnImportServers.Image = IconsHolder.Icons.Images[0];
			this.btnProperties.Image = IconsHolder.Icons.Images[11];
		}
		

		/// <summary>
		/// Очистка всех используемых ресурсов
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Код, автоматически создаваемый конструктором компонентов формы

		/// <summary>
		/// Требуемый метод для поддержки конструктора - не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ServerMControl));
			this.listServers = new System.Windows.Forms.ListView();
			this.hdrServerName = new System.Windows.Forms.ColumnHeader();
			this.hdrDateAdded = new System.Windows.Forms.ColumnHeader();
			this.hdrDescription = new System.Windows.Forms.ColumnHeader();
			this.pictServers = new System.Windows.Forms.PictureBox();
			this.lblServers = new System.Windows.Forms.Label();
			this.btnAddServer = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnImportServers = new System.Windows.Forms.Button();
			this.btnProperties = new System.Windows.Forms.Button();
			this.lHelp = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// listServers
			// 
			this.listServers.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrServerName,
            this.hdrDateAdded,
            this.hdrDescription});
			this.listServers.FullRowSelect = true;
			this.listServers.GridLines = true;
			this.listServers.HideSelection = false;
			this.listServers.Location = new System.Drawing.Point(0, 64);
			this.listServers.MultiSelect = false;
			this.listServers.Name = "listServers";
			this.listServers.Size = new System.Drawing.Size(360, 248);
			this.listServers.TabIndex = 0;
			this.listServers.View = System.Windows.Forms.View.Details;
			this.listServers.DoubleClick += new System.EventHandler(this.listServers_DoubleClick);
			this.listServers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listServers_MouseUp);
			this.listServers.SelectedIndexChanged += new System.EventHandler(this.listServers_SelectedIndexChanged);
			// 
			// hdrServerName
			// 
			this.hdrServerName.Text = "News server name";
			this.hdrServerName.Width = 150;
			// 
			// hdrDateAdded
			// 
			this.hdrDateAdded.Text = "Last updated";
			this.hdrDateAdded.Width = 80;
			// 
			// hdrDescription
			// 
			this.hdrDescription.Text = "Description";
			this.hdrDescription.Width = 130;
			// 
			// pictServers
			// 
			this.pictServers.Image = ((System.Drawing.Image)(resources.GetObject("pictServers.Image")));
			this.pictServers.Location = new System.Drawing.Point(4, 4);
			this.pictServers.Name = "pictServers";
			this.pictServers.Size = new System.Drawing.Size(32, 32);
			this.pictServers.TabIndex = 1;
			this.pictServers.TabStop = false;
			// 
			// lblServers
			// 
			this.lblServers.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblServers.ForeColor = System.Drawing.SystemColors.Desktop;
			this.lblServers.Location = new System.Drawing.Point(44, 4);
			this.lblServers.Name = "lblServers";
			this.lblServers.Size = new System.Drawing.Size(312, 28);
			this.lblServers.TabIndex = 2;
			this.lblServers.Text = "News servers list manager";
			// 
			// btnAddServer
			// 
			this.btnAddServer.Image = ((System.Drawing.Image)(resources.GetObject("btnAddServer.Image")));
			this.btnAddServer.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnAddServer.Location = new System.Drawing.Point(0, 36);
			this.btnAddServer.Name = "btnAddServer";
			this.btnAddServer.Size = new System.Drawing.Size(68, 24);
			this.btnAddServer.TabIndex = 3;
			this.btnAddServer.Text = "     Add...";
			this.btnAddServer.Click += new System.EventHandler(this.btnAddServer_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Enabled = false;
			this.btnRemove.Image = ((System.Drawing.Image)(resources.GetObject("btnRemove.Image")));
			this.btnRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnRemove.Location = new System.Drawing.Point(216, 36);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(68, 24);
			this.btnRemove.TabIndex = 4;
			this.btnRemove.Text = "    Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnImportServers
			// 
			this.btnImportServers.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnImportServers.Location = new System.Drawing.Point(72, 36);
			this.btnImportServers.Name = "btnImportServers";
			this.btnImportServers.Size = new System.Drawing.Size(68, 24);
			this.btnImportServers.TabIndex = 5;
			this.btnImportServers.Text = "     Import";
			this.btnImportServers.Click += new System.EventHandler(this.btnImportServers_Click);
			// 
			// btnProperties
			// 
			this.btnProperties.Enabled = false;
			this.btnProperties.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnProperties.Location = new System.Drawing.Point(144, 36);
			this.btnProperties.Name = "btnProperties";
			this.btnProperties.Size = new System.Drawing.Size(68, 24);
			this.btnProperties.TabIndex = 6;
			this.btnProperties.Text = "   Prop.";
			this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
			// 
			// lHelp
			// 
			this.lHelp.Location = new System.Drawing.Point(348, 40);
			this.lHelp.Name = "lHelp";
			this.lHelp.Size = new System.Drawing.Size(12, 16);
			this.lHelp.TabIndex = 7;
			this.lHelp.TabStop = true;
			this.lHelp.Text = "?";
			this.lHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lHelp_LinkClicked);
			// 
			// ServerMControl
			// 
			this.Controls.Add(this.lHelp);
			this.Controls.Add(this.btnProperties);
			this.Controls.Add(this.btnImportServers);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnAddServer);
			this.Controls.Add(this.lblServers);
			this.Controls.Add(this.pictServers);
			this.Controls.Add(this.listServers);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "ServerMControl";
			this.Size = new System.Drawing.Size(372, 316);
			this.Resize += new System.EventHandler(this.ServerMControl_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		#region Экшны IManagerExplorer:

		/// <summary>
		/// Called once by the tree host. The list shares the tree's icon list, so server rows and
		/// server nodes can both use image index 1.
		/// </summary>
		void IManagerExplorer.SetRootNode(TreeNode treeNode)
		{
			this.listServers.SmallImageList = IconsHolder.Icons;
			
			this.rootNode = treeNode;
			// Kept in a static field as well, because AddServerRow is static and adds nodes under
			// this root.
			stRootNode = treeNode;
			this.rootNode.Text = RootNodeText;
			this.rootNode.ImageIndex = 0;
			this.rootNode.SelectedImageIndex = 0;
			this.rootNode.Expand();

			try
			{
				// Must run after the root is stored, because loading adds one child node per
				// server under it.
				this.LoadData();
			}
			catch
			{
				MessageBox.Show ("Servers storage file corrupted");
				// Rewrites the storage file from whatever servers are in memory at this point.
				this.SaveData();
			}
		}

		object IManagerExplorer.ExecuteCmd(TreeNode treeNode, ExCommand cmd)
		{
			object retval = null;

			try
			{
				switch (cmd)
				{
					case ExCommand.Select:
						this.Visible = true;
						
						bool bFound = false;
						// The selected child's index is used directly as a list row index, which
						// relies on the tree and the list staying aligned. When the root itself is
						// selected, no child matches and the list selection is only cleared.
						for (int j = 0; j < treeNode.Nodes.Count; j ++)
							if (treeNode.Nodes[j].IsSelected)
							{
								this.listServers.SelectedItems.Clear();
								this.listServers.Items[j].Selected = true;
								bFound = true;
								break;
							}

						if (bFound == false) 
						{
							this.listServers.SelectedItems.Clear();
						}
					break;
					case ExCommand.ShowMenu:
						retval = this.MakeMenu (treeNode);
					break;
				}
			}
			catch
			{
				// A null treeNode, or a row index the list doesn't have, ends up here and returns
				// null.
				retval = null;
			}

			return retval;
		}
		#endregion

		static TreeNode stRootNode = null;
		/// <summary>
		/// Метод, обеспечивающий добавление/перепись серверов  в контроллер NNTP
		/// </summary>
		internal static void AddServerRow (ServerViewItem srvView)
		{
			// Looks up an existing server by name, ignoring case. p ends as the match index, or as
			// the count when nothing matches. Example: with servers "a" and "B", adding "b"
			// matches at p = 1 and overwrites that entry in place.
			bool bExist = false;

			int p = 0;
			foreach (ServerViewItem vi in serverViewItems)
			{
				if (vi.Settings.ServerName.ToLower () == srvView.Settings.ServerName.ToLower ())
				{
					bExist = true;
					break;
				}
				p ++;
			}

			TreeNode tn = null;
			ListViewItem lvi = null;

			if (bExist)
			{
				// Reuses the same index in the tree, the list and the collection. The description
				// goes into the cell as is, without flattening line breaks.
				tn = stRootNode.Nodes[p];
				lvi = listView.Items[p];
				serverViewItems[p] = srvView;
				lvi.SubItems[1].Text = srvView.Date;
				lvi.SubItems[2].Text = srvView.Description;
			}
			else
			{
				// Appends to all three collections, so the new server gets the same last index in
				// each.
				serverViewItems.Add (srvView);
				tn = new TreeNode();
				lvi = new ListViewItem();
				
				stRootNode.Nodes.Add (tn);
				listView.Items.Add (lvi);
				
				lvi.SubItems.Add (srvView.Date);
				lvi.SubItems.Add (srvView.Description);
			}

			tn.SelectedImageIndex = 1;
			tn.ImageIndex = 1;
			tn.Text = srvView.Settings.ServerName;
			
			lvi.Text = srvView.Settings.ServerName;
			lvi.ImageIndex = 1;

			// Stored at once, and the posts pane reloads its servers, as after any other change.
			smc.SaveData();
			PostsMControl.pmc.UpdateServers();
		}

		#region Методы обработки:

		/// <summary>
		/// Метод построения локального меню для данного контроллера
		/// </summary>
		/// <returns>Собственно изготовленое меню</returns>
		private ContextMenu MakeMenu (TreeNode treeNode)
		{
			// Builds a new menu on every call. Add is always enabled, while the Delete and
			// Properties handlers depend on where the request came from.
			ContextMenu retMenu = new ContextMenu();

			MenuItemEx miAdd		= new MenuItemEx();
			miAdd.Text				= "Add server";
			miAdd.Icon				= (Bitmap) IconsHolder.Icons.Images[1];
			miAdd.MenuStyle			= IconMenuStyle.OfficeXP;
			miAdd.Click				+= new EventHandler(this.OnAddingServer);
			
			MenuItemEx miDelete		= new MenuItemEx();
			miDelete.Text			= "Delete server";
			miDelete.Icon			= (Bitmap) IconsHolder.Icons.Images[10];
			miDelete.MenuStyle		= IconMenuStyle.OfficeXP;
			
			MenuItemEx miSeparator	= new MenuItemEx();
			miSeparator.Text		= "-";
			miSeparator.MenuStyle	= IconMenuStyle.OfficeXP;
			
			MenuItemEx miProp		= new MenuItemEx();
			miProp.Text				= "Properties";
			miProp.Icon				= (Bitmap) IconsHolder.Icons.Images[11];
			miProp.MenuStyle		= IconMenuStyle.OfficeXP;			
			
			retMenu.MenuItems.Add (miAdd);
			retMenu.MenuItems.Add (miDelete);
			retMenu.MenuItems.Add (miSeparator);
			retMenu.MenuItems.Add (miProp);

			// A non-null node means the tree asked. The root node has no server behind it, so
			// Delete and Properties are disabled for it.
			if (treeNode != null)
			{
				if (treeNode == this.rootNode)
					miDelete.Enabled = miProp.Enabled = false;
				
				miDelete.Click	+= new EventHandler(this.OnDeletingServerFromTree);
				miProp.Click	+= new EventHandler(this.OnPropertiesReqFromTree);
			}
			else
			{
				// From the list, Delete and Properties are enabled only when a row is selected.
				bool bFound		= this.listServers.SelectedItems.Count > 0;
				miDelete.Enabled = miProp.Enabled = bFound;

				miDelete.Click	+= new EventHandler(this.OnDeletingServerFromList);
				miProp.Click	+= new EventHandler(this.OnPropertiesReqFromList);
			}
			return retMenu;
		}

		/// <summary>
		/// Call'ится при добавлении нового сервера
		/// </summary>
		internal void OnAddingServer (object sender, EventArgs evArg)
		{
			ServerSettingsForm aF = new ServerSettingsForm();
			// New servers start with downloading of their group cache preselected.
			aF.DownloadCache = true;

			// Shows the dialog again as long as AcceptData throws. For example, a blank server
			// name or a port of 0 makes a ServerSettings setter throw, Accepted is cleared and the
			// form reopens. It returns after the first pass that doesn't throw, including a
			// cancel.
			while (true)
			{
				#region Tray ... Accept ...
				try
				{
					aF.ShowDialog (this);
					this.AcceptData (aF.srvSet);
					return;
				}
				catch
				{
					aF.Accepted = false;
					continue;
				}
				#endregion
			}
		}
		/// <summary>
		/// Метод обрабатывающий принятие формы настройки сервера
		/// </summary>
		/// <param name="setsForm">Форма на закрытие</param>
		internal void AcceptData (ServerSettingsControl setsForm)
		{
			// Does nothing when the dialog was not accepted.
			if (setsForm.Accepted)
			{
				ServerViewItem serverItem = this.MakeServerViewItem (setsForm);
				
				// Поиск групп с совпадающими именами серверов
				int srvIdx = -1;
				// The name match here is case-sensitive. A match overwrites that index, otherwise
				// every collection gets a new last entry.
				for (int i = 0; i < serverViewItems.Count; i ++)
					if (((ServerViewItem)serverViewItems[i]).Settings.ServerName == serverItem.Settings.ServerName)
					{
						srvIdx = i;
						break;
					}

				if (srvIdx < 0) // Если нету одинаковых, то добавляем в GUI
				{
					serverViewItems.Add (serverItem);

					// Формируем запись в листвиве
					ListViewItem lItem	= new ListViewItem();
					lItem.Text			= serverItem.Settings.ServerName;
					lItem.SubItems.Add (serverItem.Date);
					// Line breaks become spaces only in the single-line list cell; the stored
					// description keeps them.
					lItem.SubItems.Add (serverItem.Description.Replace ("\r\n", " "));
					lItem.ImageIndex	= 1;
					this.listServers.Items.Add (lItem);

					// Формируем запись в дереве
					TreeNode _nd = new TreeNode();
					_nd.Text					= serverItem.Settings.ServerName;
					_nd.ImageIndex				= 1;
					_nd.SelectedImageIndex		= 1;
					this.rootNode.Nodes.Add (_nd);
					this.rootNode.Expand();
				}
				else
				{
					serverViewItems[srvIdx] = serverItem;
					this.listServers.Items[srvIdx].SubItems[1].Text = serverItem.Date;
					this.listServers.Items[srvIdx].SubItems[2].Text = serverItem.Description.Replace ("\r\n", " ");
				}

				// Если выбрана закачка для кэша - качаем
				if (setsForm.DownloadCache)
					DumbCrutch.Cacher.OnNewEntry (serverItem.Settings, null);

				// The whole list is saved before the posts panel is told to reload its servers.
				this.SaveData();
				PostsMControl.pmc.UpdateServers();
			}
		}

		/// <summary>
		/// Метод обрабатывающий удаление сервера из списка серверов
		/// из GUI-Control-a
		/// </summary>
		private void OnDeletingServerFromList (object sender, EventArgs evArg)
		{
			try
			{
				if (this.listServers.SelectedIndices.Count > 0)
				{
					// The index of the first selected row also addresses the tree node and the
					// collection entry, because the three are kept aligned.
					int idx = listServers.SelectedIndices[0];
					DialogResult dlsRes = MessageBox.Show (this, "Are You sure You want to " +
						"delete server:\n\"" +
						this.listServers.SelectedItems[0].Text + "\"",
						"Removing server entry...",
						MessageBoxButtons.YesNo);

					if (dlsRes != DialogResult.Yes)
						return;

					// Удаляем все следы присутствия из GUI
					serverViewItems.RemoveAt (idx);
					// The same index is removed from all three collections so that later indexes
					// still line up.
					this.listServers.Items.RemoveAt (idx);
					this.rootNode.Nodes.RemoveAt (idx);

					// Сохраннение
					this.SaveData();

					PostsMControl.pmc.UpdateServers();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Метод обрабатывающий удаление сервера из списка серверов
		/// из Node-Tree-a
		/// </summary>
		private void OnDeletingServerFromTree (object sender, EventArgs evArg)
		{
			try
			{
				// Проверка - не является ли текущий выбранный NODE - rootNode
				TreeNode _nodeTmp = null;
				// Searches only the root's children. If the root or nothing is selected, _nodeTmp
				// stays null, reading its Index throws, and the empty catch returns with nothing
				// changed.
				foreach (TreeNode _nd in this.rootNode.Nodes)
					if (_nd.IsSelected)
					{
						_nodeTmp = _nd;
						break;
					}

				// Запрос удалить или отменить
				int idx			= _nodeTmp.Index;
				DialogResult dlsRes = MessageBox.Show (this, "Are You sure You want to " +
					"delete server:\n\"" + 
					this.rootNode.Nodes[idx].Text + "\"",
					"Removing server entry...", MessageBoxButtons.YesNo);

				if (dlsRes != DialogResult.Yes)
					return;
				
				// Удаляем все следы присутствия из GUI
				serverViewItems.RemoveAt (idx);
				this.listServers.Items.RemoveAt (idx);
				_nodeTmp.Remove();

				// Сохраннение
				this.SaveData();

				PostsMControl.pmc.UpdateServers();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Метод обрабатывает запрос на показ свойств серверов 
		/// из GUI
		/// </summary>
		private void OnPropertiesReqFromList (object sender, EventArgs evArg)
		{
			try
			{
				if (listServers.SelectedIndices.Count > 0)
					this.ShowPropertiesFor (this.listServers.SelectedIndices[0]);

				// SaveData runs even when no row was selected or the dialog was cancelled, and
				// then writes the unchanged list again.
				this.SaveData();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Метод обрабатывает запрос на показ свойств серверов 
		/// из Node Tree
		/// </summary>
		private void OnPropertiesReqFromTree (object sender, EventArgs evArg)
		{
			try
			{
				// The selected tree node's index doubles as the list index. With no node selected,
				// the exception is caught and nothing happens.
				this.ShowPropertiesFor (this.rootNode.TreeView.SelectedNode.Index);
				this.SaveData();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Формирует форму свойств и выводит на экран
		/// </summary>
		/// <param name="idx">Порядковый номер группы в контроллере</param>
		private void ShowPropertiesFor (int idx)
		{			
			// Fills the dialog from the entry at idx and shows it again while applying the result
			// throws, for instance on a blank name or a port below 1.
			ServerSettingsForm aF = new ServerSettingsForm();
			aF.DownloadCache = false;

			while (true)
			{
				#region Tray ... Accept ...
				try
				{
					ServerViewItem serverItem = (ServerViewItem) serverViewItems[idx];
					aF.Desciption	= serverItem.Description;
					aF.ServerName	= serverItem.Settings.ServerName;
					// The cache download option is offered only for servers that CacheOperator
					// does not already hold, and in that case it is preselected.
					aF.AllowDownload = !CacheOperator.IsContain (aF.ServerName);
					if (aF.AllowDownload)
						aF.DownloadCache = true;
					
					aF.Port			= serverItem.Settings.Port;

					// Если задана аутентификация
					if (serverItem.Settings.UserName != null)
					{
						aF.UseAuth	= true;
						aF.UserName	= serverItem.Settings.UserName;
						aF.Password	= serverItem.Settings.Password;
					}

					aF.ShowDialog (this);
					
					// Акцептирование диалога
					if (aF.Accepted)
					{
						// Replaces the entry with a new object built from the dialog, so a renamed
						// server keeps its index in all three collections.
						serverViewItems[idx] = (serverItem = this.MakeServerViewItem (aF.srvSet));
						serverItem.Date = DateTime.Now.ToShortDateString();

						this.listServers.Items[idx].Text = serverItem.Settings.ServerName;
						this.listServers.Items[idx].SubItems[1].Text = serverItem.Date;
						this.listServers.Items[idx].SubItems[2].Text = serverItem.Description.Replace ("\r\n", " ");

						// Only the tree node's text follows a rename; its icon stays as it was.
						this.rootNode.Nodes[idx].Text = serverItem.Settings.ServerName;

						// Если выбрана закачка для кэша - качаем
						if ((aF.AllowDownload) && (aF.DownloadCache))
							DumbCrutch.Cacher.OnNewEntry (serverItem.Settings, null);
						
						this.SaveData();
					}
					return;
				}
				catch
				{
					continue;
				}
				#endregion
			}
		}

		/// <summary>
		/// Формирует объект отображения свойства сервера и запись отображения в списке
		/// </summary>
		/// <param name="propForm">Форма с данными для сервера</param>
		private ServerViewItem MakeServerViewItem (ServerSettingsControl propForm)
		{
			// Date is always set to the current short date, so editing a server also resets its
			// "Last updated" column. The ServerSettings setters throw on a blank name or a port of
			// zero or below, and the callers' dialog loops catch this.
			ServerViewItem retItem = new ServerViewItem();

			// Формирование даты добавления
			retItem.Date		= DateTime.Now.ToShortDateString();
			retItem.Description	= propForm.Desciption;
	
			// Формирование информации о сервере
			ServerSettings srvSet	= new ServerSettings();
			srvSet.Port				= propForm.Port;
			srvSet.ServerName		= propForm.ServerName;

			// Without UseAuth, UserName and Password stay null, which later reads as "no login".
			if (propForm.UseAuth)
			{
				srvSet.UserName		= propForm.UserName;
				srvSet.Password		= propForm.Password;
			}
			retItem.Settings		= srvSet;

			return retItem;
		}

		#endregion

		#region Методы загрузки/сохранения файлов настроек:

		/// <summary>
		/// Метод загрузки данных настроек
		/// </summary>
		private void LoadData ()
		{
			// Reads with the system default code page, the same encoding that SaveData writes
			// with.
			StreamReader reader = null;
			try
			{
				reader = 
					new StreamReader (StorageFileName, System.Text.Encoding.Default);

				string content	= reader.ReadToEnd();
				XmlDocument doc = new XmlDocument();
				doc.LoadXml (content);

				XmlElement root = doc.DocumentElement;

				// Each child of the root becomes one server, whatever its element name.
				// ServerDataParam holds the ServerSettings that ReSerializator turned into a
				// string.
				foreach (XmlElement entry in root.ChildNodes)
				{		
					// An exception in one entry abandons the rest of that entry, and loading
					// continues with the next one.
					try
					{
						ServerViewItem sItem = new ServerViewItem();
						sItem.Date			= entry.GetAttribute (XmlTokenSpcs.DateParam.ToString());
						sItem.Description	= entry.GetAttribute (XmlTokenSpcs.DescriptionParam.ToString());
						sItem.Settings		= 
							(ServerSettings) ReSerializator.DeSerialize 
									(entry.GetAttribute (XmlTokenSpcs.ServerDataParam.ToString()));

						serverViewItems.Add (sItem);

						// Формируем запись в дереве
						TreeNode _nd = new TreeNode();
						_nd.Text					= sItem.Settings.ServerName;
						_nd.ImageIndex				= 1;
						_nd.SelectedImageIndex		= 1;
						this.rootNode.Nodes.Add (_nd);

						// Формируем запись в листвиве
						ListViewItem lItem	= new ListViewItem();
						lItem.ImageIndex	= 1;
						lItem.Text			= sItem.Settings.ServerName;
						lItem.SubItems.Add (sItem.Date);
						lItem.SubItems.Add (sItem.Description.Replace ("\r\n", " "));
						this.listServers.Items.Add (lItem);
					}
					catch{}
				}
			}
			catch
			{
				// With no storage file yet, as at a first start, there is nothing to load; any
				// other failure goes on to SetRootNode, which reports the file corrupted.
				if (File.Exists (StorageFileName))
					throw;
			}
			finally
			{
				// Closes the file in every case, so a failed load never leaves it open.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Метод сохраннения данных настроек
		/// </summary>
		private void SaveData ()
		{
			// Rebuilds the whole file from serverViewItems on every call: a DocumentNode root with
			// one EntryNode per server, in list order. LoadData reads the entries back in that
			// same order. Any error is swallowed.
			XmlTextWriter writer= null;
			try 
			{
				// Пишем данные
				
				writer = 
					new XmlTextWriter (StorageFileName, System.Text.Encoding.Default);

				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement (XmlTokenSpcs.DocumentNode.ToString());
				doc.AppendChild (root);
			

				foreach (ServerViewItem sItem in serverViewItems)
				{
					XmlElement entry = doc.CreateElement (XmlTokenSpcs.EntryNode.ToString());

					entry.SetAttribute (XmlTokenSpcs.DateParam.ToString(), sItem.Date);
					entry.SetAttribute (XmlTokenSpcs.DescriptionParam.ToString(), sItem.Description);
					entry.SetAttribute (XmlTokenSpcs.ServerDataParam.ToString(), 
						ReSerializator.Serialize (sItem.Settings));
					
					doc.DocumentElement.AppendChild (entry);
				}
				
				// Indented output with four spaces per level, which keeps the file readable.
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 4;
				doc.WriteTo (writer);
				writer.Flush();
			}
			catch 
			{
			}
			finally
			{
				// Закрываем потоки
				if (writer != null)
				{
					writer.Close();
					writer = null;
				}
			}
		}
		#endregion

		#region Кэширование и Свойства:
		/// <summary>
		/// Метод, возвращающий список серверов
		/// </summary>
		internal static ArrayList Servers { get { return serverViewItems; } }
		#endregion

		#region Оброботка событий GUI:
		/// <summary>
		/// A right-click on the list opens the list version of the menu at the mouse position.
		/// </summary>
		private void listServers_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Right)
				{
					ContextMenu localMenu = this.MakeMenu (null);
					localMenu.Show (this.listServers, new Point (e.X, e.Y));
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The list fills the full width and all the height below its top. Example: with a height
		/// of 316 and the list top at 64, the list gets a height of 252. The help link stays 12
		/// pixels from the right edge.
		/// </summary>
		private void ServerMControl_Resize(object sender, System.EventArgs e)
		{
			try
			{
				this.listServers.Width = this.Width;
				this.listServers.Height = this.Height - this.listServers.Top;
				this.lHelp.Location = new Point (this.Width - 12, this.lHelp.Location.Y);
			}
			catch
			{
			}
		}

		private void listServers_DoubleClick(object sender, System.EventArgs e)
		{
			try
			{
				if (this.listServers.SelectedIndices.Count > 0)
					this.ShowPropertiesFor (this.listServers.SelectedIndices[0]);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Any error raised while showing the import wizard is swallowed.
		/// </summary>
		private void btnImportServers_Click(object sender, System.EventArgs e)
		{
			try
			{
				ImportWizardForm importW = new ImportWizardForm();
				importW.ShowDialog (this);
			}
			catch
			{
			}
		}

		/// <summary>
		/// The buttons reuse the same handlers as the list menu, passing null arguments.
		/// </summary>
		private void btnAddServer_Click(object sender, System.EventArgs e)
		{
			this.OnAddingServer (null, null);
		}

		private void btnProperties_Click(object sender, System.EventArgs e)
		{
			this.OnPropertiesReqFromList (null, null);
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			this.OnDeletingServerFromList (null, null);
		}

		private void listServers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Properties and Remove are enabled only while a row is selected.
				bool bFound = this.listServers.SelectedIndices.Count > 0;
				
				this.btnProperties.Enabled = 
					this.btnRemove.Enabled = bFound;
			}
			catch
			{
			}
		}

		private void lHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens this panel's topic in the compiled help file.
			Help.ShowHelp (this, @"NGEhelp.chm", @"/Introduction/NewsServersLists.html");
		}
		#endregion
	}
}

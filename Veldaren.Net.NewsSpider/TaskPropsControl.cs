/*
 * Lets the user define or edit a newsgroup mining task and turns the form's state into a
 * TaskViewItem. A caller fills the newsgroup list with AddGroupsList, may load an existing task
 * with LoadTaskItem, then reads TaskItem. TaskItem either builds a new item with PackTaskItem or
 * rewrites the loaded one with EditTaskItem. ChangeTaskType and the type combo's handler keep
 * several things in step: currentTaskType, the combo index, the attachment tab, the performance
 * slider and the message-archive checkbox. They use lastPerf and lastSave to restore values when
 * the type changes back. Checked rows of the list map by row position onto
 * GroupsListsView.groupViewItems, so the list must be filled in that collection's order.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Control to view and edit the properties of a task.
	/// </summary>
	internal sealed class TaskPropsControl : System.Windows.Forms.UserControl
	{
		
		internal System.Windows.Forms.TextBox txtTaskName;
		internal System.Windows.Forms.Label lblTaskType;
		internal System.Windows.Forms.Label lblTaskName;
		internal System.Windows.Forms.ComboBox cmbTaskType;
		internal System.Windows.Forms.CheckBox chkSaveTask;
		internal System.Windows.Forms.TextBox txtDescription;
		internal System.Windows.Forms.TextBox txtDestinationPath;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label lblDownloadDir;
		internal System.Windows.Forms.TabControl tabsRules;
		internal System.Windows.Forms.TabPage pageList;
		internal System.Windows.Forms.TabPage pageRuleSubject;
		internal System.Windows.Forms.TabPage pageRuleForContent;
		internal System.Windows.Forms.TabPage pageRuleForAttach;
		internal System.Windows.Forms.Label lblDescription;
		
		private ColumnHeader hdrNewsGroups;
		internal System.Windows.Forms.ListView listOfGroups;
		internal AdvancedFilterControl subjectFilterUI;
		internal AdvancedFilterControl contentFilterUI;
		internal AdvancedFilterControl attachmentFilterUI;
		internal System.Windows.Forms.Label label1;
		/// <summary>
		/// The slider range is 1 to 3, as set in the designer. LoadTaskItem assigns a stored value
		/// to it, so a stored value outside that range makes the TrackBar throw.
		/// </summary>
		internal System.Windows.Forms.TrackBar tPerf;
		internal System.Windows.Forms.Label label2;
		internal System.Windows.Forms.Label label3;
		internal System.Windows.Forms.GroupBox grpSpiltter;
		internal System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// When checked, messages are archived in the folder named in tSrcFolder. Its handler
		/// creates a default folder the first time the box is checked with an empty path.
		/// </summary>
		internal System.Windows.Forms.CheckBox cSrcSave;
		internal System.Windows.Forms.TextBox tSrcFolder;
		internal System.Windows.Forms.Button bFolder;
		private System.Windows.Forms.CheckBox cSafe;
		
		/// <summary>
		/// Variables
		/// </summary>

		private ClosedBy closer = ClosedBy.Cancel;
		private bool accepted = false;

		/// <summary>
		/// The type the packed task is built as, changed only through ChangeTaskType. It starts as
		/// ContentMining, so the constructor's first switch to AttachMining counts as leaving
		/// content mining.
		/// </summary>
		internal TaskType currentTaskType = TaskType.ContentMining;
		/// <summary>
		/// Null while a new task is being created. LoadTaskItem sets it, and after that TaskItem
		/// edits this same object instead of building a new one.
		/// </summary>
		internal TaskViewItem loadedTask = null;
		/// <summary>
		/// The slider value kept when a content or e-mail type hides the slider, and restored when
		/// the attachment type is chosen again.
		/// </summary>
		int lastPerf=2;
		/// <summary>
		/// The archive checkbox state from before content mining forced it on; it is put back when
		/// leaving content mining.
		/// </summary>
		bool lastSave=false;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public TaskPropsControl()
		{
			InitializeComponent();
			// Switching to attachment mining sets the combo index to 2. That fires the combo
			// handler, which shows the performance controls, and the attachment tab is added.
			ChangeTaskType			(TaskType.AttachMining);
			// Runs the archive handler once by hand so the folder box and button start hidden and
			// empty, matching the unchecked box.
			cSrcSave_CheckedChanged(null,null);
		}

		/// <summary>
		/// Dispose of any resources issued by this class
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) if(components != null) components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTaskName = new System.Windows.Forms.Label();
			this.txtTaskName = new System.Windows.Forms.TextBox();
			this.lblTaskType = new System.Windows.Forms.Label();
			this.cmbTaskType = new System.Windows.Forms.ComboBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.chkSaveTask = new System.Windows.Forms.CheckBox();
			this.tabsRules = new System.Windows.Forms.TabControl();
			this.pageList = new System.Windows.Forms.TabPage();
			this.listOfGroups = new System.Windows.Forms.ListView();
			this.hdrNewsGroups = new System.Windows.Forms.ColumnHeader();
			this.pageRuleSubject = new System.Windows.Forms.TabPage();
			this.subjectFilterUI = new Veldaren.Net.NewsSpider.AdvancedFilterControl();
			this.pageRuleForContent = new System.Windows.Forms.TabPage();
			this.contentFilterUI = new Veldaren.Net.NewsSpider.AdvancedFilterControl();
			this.pageRuleForAttach = new System.Windows.Forms.TabPage();
			this.attachmentFilterUI = new Veldaren.Net.NewsSpider.AdvancedFilterControl();
			this.txtDestinationPath = new System.Windows.Forms.TextBox();
			this.lblDownloadDir = new System.Windows.Forms.Label();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.tPerf = new System.Windows.Forms.TrackBar();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.grpSpiltter = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cSrcSave = new System.Windows.Forms.CheckBox();
			this.tSrcFolder = new System.Windows.Forms.TextBox();
			this.bFolder = new System.Windows.Forms.Button();
			this.cSafe = new System.Windows.Forms.CheckBox();
			this.tabsRules.SuspendLayout();
			this.pageList.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tPerf)).BeginInit();
			this.SuspendLayout();
			// 
			// lblTaskName
			// 
			this.lblTaskName.Location = new System.Drawing.Point(4, 16);
			this.lblTaskName.Name = "lblTaskName";
			this.lblTaskName.Size = new System.Drawing.Size(96, 16);
			this.lblTaskName.TabIndex = 0;
			this.lblTaskName.Text = "Name of the task:";
			// 
			// txtTaskName
			// 
			this.txtTaskName.Location = new System.Drawing.Point(100, 12);
			this.txtTaskName.Name = "txtTaskName";
			this.txtTaskName.Size = new System.Drawing.Size(184, 21);
			this.txtTaskName.TabIndex = 1;
			this.txtTaskName.Text = "";
			// 
			// lblTaskType
			// 
			this.lblTaskType.Location = new System.Drawing.Point(4, 48);
			this.lblTaskType.Name = "lblTaskType";
			this.lblTaskType.Size = new System.Drawing.Size(92, 16);
			this.lblTaskType.TabIndex = 2;
			this.lblTaskType.Text = "Type of the task:";
			// 
			// cmbTaskType
			// 
			this.cmbTaskType.Items.AddRange(new object[] {
															 "Content mining task",
															 "E-mails mining task",
															 "Attachments mining task"});
			this.cmbTaskType.Location = new System.Drawing.Point(100, 44);
			this.cmbTaskType.Name = "cmbTaskType";
			this.cmbTaskType.Size = new System.Drawing.Size(184, 21);
			this.cmbTaskType.TabIndex = 3;
			this.cmbTaskType.Text = "Content mining task";
			this.cmbTaskType.SelectedIndexChanged += new System.EventHandler(this.cmbTaskType_SelectedIndexChanged);
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(4, 84);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(88, 16);
			this.lblDescription.TabIndex = 5;
			this.lblDescription.Text = "Description:";
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(100, 80);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtDescription.Size = new System.Drawing.Size(184, 156);
			this.txtDescription.TabIndex = 6;
			this.txtDescription.Text = "";
			// 
			// chkSaveTask
			// 
			this.chkSaveTask.Checked = true;
			this.chkSaveTask.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSaveTask.Location = new System.Drawing.Point(76, 244);
			this.chkSaveTask.Name = "chkSaveTask";
			this.chkSaveTask.Size = new System.Drawing.Size(212, 20);
			this.chkSaveTask.TabIndex = 8;
			this.chkSaveTask.Text = "Save this task in \"Saved tasks\" folder";
			this.chkSaveTask.CheckedChanged += new System.EventHandler(this.chkSaveTask_CheckedChanged);
			// 
			// tabsRules
			// 
			this.tabsRules.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.pageList,
																					this.pageRuleSubject,
																					this.pageRuleForContent,
																					this.pageRuleForAttach});
			this.tabsRules.HotTrack = true;
			this.tabsRules.Location = new System.Drawing.Point(292, 12);
			this.tabsRules.Name = "tabsRules";
			this.tabsRules.SelectedIndex = 0;
			this.tabsRules.Size = new System.Drawing.Size(272, 252);
			this.tabsRules.TabIndex = 9;
			// 
			// pageList
			// 
			this.pageList.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.listOfGroups});
			this.pageList.Location = new System.Drawing.Point(4, 22);
			this.pageList.Name = "pageList";
			this.pageList.Size = new System.Drawing.Size(264, 226);
			this.pageList.TabIndex = 0;
			this.pageList.Text = "List of newsgroups";
			// 
			// listOfGroups
			// 
			this.listOfGroups.CheckBoxes = true;
			this.listOfGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.hdrNewsGroups});
			this.listOfGroups.Location = new System.Drawing.Point(4, 4);
			this.listOfGroups.Name = "listOfGroups";
			this.listOfGroups.Size = new System.Drawing.Size(256, 216);
			this.listOfGroups.TabIndex = 0;
			this.listOfGroups.View = System.Windows.Forms.View.Details;
			this.listOfGroups.Validating += new System.ComponentModel.CancelEventHandler(this.listGroups_Validating);
			// 
			// hdrNewsGroups
			// 
			this.hdrNewsGroups.Text = "List of the newsgroups";
			this.hdrNewsGroups.Width = 240;
			// 
			// pageRuleSubject
			// 
			this.pageRuleSubject.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.subjectFilterUI});
			this.pageRuleSubject.Location = new System.Drawing.Point(4, 22);
			this.pageRuleSubject.Name = "pageRuleSubject";
			this.pageRuleSubject.Size = new System.Drawing.Size(264, 226);
			this.pageRuleSubject.TabIndex = 1;
			this.pageRuleSubject.Text = "Subject";
			// 
			// subjectFilterUI
			// 
			this.subjectFilterUI.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.subjectFilterUI.Location = new System.Drawing.Point(4, 0);
			this.subjectFilterUI.Name = "subjectFilterUI";
			this.subjectFilterUI.Size = new System.Drawing.Size(292, 244);
			this.subjectFilterUI.TabIndex = 0;
			// 
			// pageRuleForContent
			// 
			this.pageRuleForContent.Controls.AddRange(new System.Windows.Forms.Control[] {
																							 this.contentFilterUI});
			this.pageRuleForContent.Location = new System.Drawing.Point(4, 22);
			this.pageRuleForContent.Name = "pageRuleForContent";
			this.pageRuleForContent.Size = new System.Drawing.Size(264, 226);
			this.pageRuleForContent.TabIndex = 2;
			this.pageRuleForContent.Text = "Content";
			// 
			// contentFilterUI
			// 
			this.contentFilterUI.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.contentFilterUI.Location = new System.Drawing.Point(4, 1);
			this.contentFilterUI.Name = "contentFilterUI";
			this.contentFilterUI.Size = new System.Drawing.Size(376, 188);
			this.contentFilterUI.TabIndex = 1;
			// 
			// pageRuleForAttach
			// 
			this.pageRuleForAttach.Controls.AddRange(new System.Windows.Forms.Control[] {
																							this.attachmentFilterUI});
			this.pageRuleForAttach.Location = new System.Drawing.Point(4, 22);
			this.pageRuleForAttach.Name = "pageRuleForAttach";
			this.pageRuleForAttach.Size = new System.Drawing.Size(264, 226);
			this.pageRuleForAttach.TabIndex = 3;
			this.pageRuleForAttach.Text = "Attachment";
			// 
			// attachmentFilterUI
			// 
			this.attachmentFilterUI.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.attachmentFilterUI.Location = new System.Drawing.Point(4, 1);
			this.attachmentFilterUI.Name = "attachmentFilterUI";
			this.attachmentFilterUI.Size = new System.Drawing.Size(340, 188);
			this.attachmentFilterUI.TabIndex = 1;
			// 
			// txtDestinationPath
			// 
			this.txtDestinationPath.Location = new System.Drawing.Point(112, 452);
			this.txtDestinationPath.Name = "txtDestinationPath";
			this.txtDestinationPath.Size = new System.Drawing.Size(252, 21);
			this.txtDestinationPath.TabIndex = 10;
			this.txtDestinationPath.Text = "Downloads" + Path.DirectorySeparatorChar;
			// 
			// lblDownloadDir
			// 
			this.lblDownloadDir.Location = new System.Drawing.Point(4, 456);
			this.lblDownloadDir.Name = "lblDownloadDir";
			this.lblDownloadDir.Size = new System.Drawing.Size(108, 16);
			this.lblDownloadDir.TabIndex = 11;
			this.lblDownloadDir.Text = "Download directory:";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.btnBrowse.Location = new System.Drawing.Point(368, 452);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(28, 20);
			this.btnBrowse.TabIndex = 12;
			this.btnBrowse.Text = "...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 294);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Performance:";
			// 
			// tPerf
			// 
			this.tPerf.AutoSize = false;
			this.tPerf.Location = new System.Drawing.Point(172, 281);
			this.tPerf.Maximum = 3;
			this.tPerf.Minimum = 1;
			this.tPerf.Name = "tPerf";
			this.tPerf.Size = new System.Drawing.Size(112, 42);
			this.tPerf.TabIndex = 15;
			this.tPerf.Value = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(96, 288);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 28);
			this.label2.TabIndex = 5;
			this.label2.Text = "Fast (less files)";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(284, 288);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(92, 28);
			this.label3.TabIndex = 5;
			this.label3.Text = "Slow (more files)";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// grpSpiltter
			// 
			this.grpSpiltter.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.grpSpiltter.Location = new System.Drawing.Point(4, 272);
			this.grpSpiltter.Name = "grpSpiltter";
			this.grpSpiltter.Size = new System.Drawing.Size(560, 4);
			this.grpSpiltter.TabIndex = 7;
			this.grpSpiltter.TabStop = false;
			this.grpSpiltter.Text = "groupBox1";
			// 
			// groupBox1
			// 
			this.groupBox1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.groupBox1.Location = new System.Drawing.Point(4, 328);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(560, 4);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "groupBox1";
			// 
			// cSrcSave
			// 
			this.cSrcSave.Location = new System.Drawing.Point(8, 336);
			this.cSrcSave.Name = "cSrcSave";
			this.cSrcSave.Size = new System.Drawing.Size(156, 21);
			this.cSrcSave.TabIndex = 16;
			this.cSrcSave.Text = "Save all messages on disk";
			this.cSrcSave.CheckedChanged += new System.EventHandler(this.cSrcSave_CheckedChanged);
			// 
			// tSrcFolder
			// 
			this.tSrcFolder.Enabled = false;
			this.tSrcFolder.Location = new System.Drawing.Point(168, 336);
			this.tSrcFolder.Name = "tSrcFolder";
			this.tSrcFolder.Size = new System.Drawing.Size(296, 21);
			this.tSrcFolder.TabIndex = 17;
			this.tSrcFolder.Text = "";
			// 
			// bFolder
			// 
			this.bFolder.Location = new System.Drawing.Point(472, 336);
			this.bFolder.Name = "bFolder";
			this.bFolder.Size = new System.Drawing.Size(84, 21);
			this.bFolder.TabIndex = 18;
			this.bFolder.Text = "Folder";
			this.bFolder.Click += new System.EventHandler(this.bFolder_Click);
			// 
			// cSafe
			// 
			this.cSafe.Checked = true;
			this.cSafe.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cSafe.Location = new System.Drawing.Point(384, 292);
			this.cSafe.Name = "cSafe";
			this.cSafe.Size = new System.Drawing.Size(180, 20);
			this.cSafe.TabIndex = 19;
			this.cSafe.Text = "Safe Attachments Only";
			// 
			// TaskPropsControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cSafe,
																		  this.bFolder,
																		  this.tSrcFolder,
																		  this.cSrcSave,
																		  this.btnBrowse,
																		  this.lblDownloadDir,
																		  this.txtDestinationPath,
																		  this.tabsRules,
																		  this.chkSaveTask,
																		  this.grpSpiltter,
																		  this.txtDescription,
																		  this.lblDescription,
																		  this.cmbTaskType,
																		  this.lblTaskType,
																		  this.txtTaskName,
																		  this.lblTaskName,
																		  this.label1,
																		  this.label2,
																		  this.label3,
																		  this.tPerf,
																		  this.groupBox1});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "TaskPropsControl";
			this.Size = new System.Drawing.Size(570, 364);
			this.tabsRules.ResumeLayout(false);
			this.pageList.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tPerf)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Property
		
		/// <summary>
		/// Property for closer agent mode. Count by from 0 to 2
		/// </summary>
		internal ClosedBy CloserAgent { get { return closer;} set { closer=value;}}
		
		/// <summary>
		/// Property to check "save" option,as bool
		/// </summary>
		internal bool ShouldSave { get { return chkSaveTask.Checked;}}

		/// <summary>
		/// The download folder typed in or picked in "Download directory". A folder ending in a
		/// separator, as the default Downloads\ does, gets the task name added: task "news" gives
		/// Downloads\news.
		/// </summary>
		internal string DownloadDir
		{
			get
			{
				string dir = txtDestinationPath.Text;
				if (dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
					dir += txtTaskName.Text;
				return dir;
			}
		}

		/// <summary>
		/// Property to access to task item, you wanna to create
		/// contains all data for task creation. If you modifed 
		/// loaded item ,this property return the edited item.
		/// </summary>
		internal TaskViewItem TaskItem
		{
			get
			{
				TaskViewItem oItem = null;
				// A loaded task is rewritten in place; otherwise a new item is built. Either path
				// returns null if building it throws.
				if (loadedTask == null)
					oItem = PackTaskItem();
				else
					oItem = EditTaskItem();
				return oItem;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Method to prepare list of newsgroups
		/// </summary>
		/// <param name="groupsList">List of groups to display</param>
		internal void AddGroupsList(ArrayList groupsList)
		{
			// Clearing drops any gray rows added by LoadTaskItem, so the list must be filled
			// before a task is loaded.
			listOfGroups.Items.Clear();
			foreach (string name in groupsList)
				listOfGroups.Items.Add(name);
			// Refits the single column to the list width after refilling.
			listGroups_Validating(null,null);
		}

		/// <summary>
		/// Property to set ok status again
		/// </summary>
		internal bool Accepted	{ set {accepted = value;} get {return accepted;}}

		/// <summary>
		/// Method to load task item for editing
		/// </summary>
		/// <param name="taskItem">Task to edit</param>
		internal void LoadTaskItem( TaskViewItem taskItem)
		{
			//Load task data and prepare parameters
			loadedTask						 = taskItem;
			txtDescription.Text				 = loadedTask.Description;
			txtTaskName.Text				 = loadedTask.TaskName;
			txtDestinationPath.Text			 = loadedTask.Task.DownloadDir;
			tPerf.Value=loadedTask.Task.Performance;
			cSafe.Checked=loadedTask.Task.SafeOnly;
			// The archive folder is set before ChangeTaskType below. For a content task the forced
			// check then finds a folder already there and creates no default one.
			if (loadedTask.SrcFolder.Length>0)
			{
				tSrcFolder.Text=loadedTask.SrcFolder;
				cSrcSave.Checked=true;
			}
		
			// Filters are handed to the filter controls as stored; the attachment filter is loaded
			// only for attachment tasks.
			contentFilterUI.LoadedFilter=loadedTask.Task.ContentFilter;
			subjectFilterUI.LoadedFilter=loadedTask.Task.SubjectFilter;
			if (loadedTask.Task is AttachMiningTask)
			{
				attachmentFilterUI.LoadedFilter=((AttachMiningTask)loadedTask.Task).AttachFilter;
				// If the combo index changes here, its handler runs too. For content and e-mail
				// tasks it then forces the slider to 3, replacing the value loaded above.
				this.ChangeTaskType(TaskType.AttachMining);
			}
			else if (loadedTask.Task is ContentMiningTask)
				ChangeTaskType(TaskType.ContentMining);
			else if (loadedTask.Task is UrlsMiningTask)
				ChangeTaskType(TaskType.MailsMining);

			//Prepare and filling list of groups, to look for
			//Be careful. If we don't have this group in the outher
			//list, we add it like 'Checked' item, but in gray color.
			bool needAdd=true;
			ListViewItem item=null;
			// Names match case-insensitively, so a stored group "Alt.Test" checks a row
			// "alt.test", and every matching row is checked. A stored group with no row is
			// appended in gray and checked.
			foreach (GroupsListViewItem group in loadedTask.Task.GroupsItems)
			{
				needAdd=true;
				foreach (ListViewItem curItem in listOfGroups.Items)
					if (group.Name.ToLower()==curItem.Text.ToLower())
					{
						curItem.Checked=true;
						needAdd=false;
					}
				if (needAdd)
				{
					item=new ListViewItem();
					item.Text=group.Name;
					item.ForeColor=Color.Gray;
					item.Checked=true;
					listOfGroups.Items.Add(item);
				}
			}
			
			this.tabsRules.SelectedTab=this.pageList;
		}
		#endregion

		#region Controls events
		private void listGroups_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Called on validation and after each refill; keeps the one column as wide as the
			// list's client area.
			hdrNewsGroups.Width=this.listOfGroups.ClientSize.Width;
		}
		
		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			string folder="Donwloads\\";
			try
			{
				// Opens the shell folder picker. If it fails or gives no folder, the exception is
				// swallowed and the path text is left unchanged.
				Shell32.ShellClass shellObj=new Shell32.ShellClass();
				Shell32.Folder2 for2 =
					(Shell32.Folder2)shellObj.BrowseForFolder(0,"Select directory, You wanna use to store data:",16,null);
				folder=for2.Self.Path;
				// The path becomes the chosen folder plus the task name; for example, C:\Data and
				// task "news" give C:\Data\news.
				txtDestinationPath.Text=folder+Path.DirectorySeparatorChar+txtTaskName.Text;
			}
			catch
			{}
		
		}

		private void cmbTaskType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//Correct all performance and safe stuff
			if (this.cmbTaskType.SelectedIndex!=(int)TaskType.AttachMining)
			{
				// Content and e-mail types run at slider value 3, the "Slow (more files)" end,
				// with the slider and the safe-only option hidden. Leaving the attachment type,
				// the current value is kept in lastPerf first.
				if (this.currentTaskType==TaskType.AttachMining)
					lastPerf=this.tPerf.Value;
				this.tPerf.Value=3;
				this.tPerf.Visible=false;
				this.label1.Visible=false;
				this.label2.Visible=false;
				this.label3.Visible=false;
				this.cSafe.Visible=false;
			}
			else
			{
				// For the attachment type, restores the remembered slider value and shows the
				// controls again.
				this.tPerf.Value=lastPerf;
				this.tPerf.Visible=true;
				this.label1.Visible=true;
				this.label2.Visible=true;
				this.label3.Visible=true;
				this.cSafe.Visible=true;			
			}
			// The cast relies on the combo items being in TaskType order: 0 content, 1 e-mails, 2
			// attachments.
			this.ChangeTaskType((TaskType) cmbTaskType.SelectedIndex);
		}

		private void chkSaveTask_CheckedChanged(object sender, System.EventArgs e)
		{
		}
		
		#endregion

		#region TaskViewItem editor
		
		/// <summary>
		/// Method to edit item, which alows to create new item
		/// with the same name as old
		/// </summary>
		internal TaskViewItem EditTaskItem()
		{
			// item is the loaded object itself, so every assignment below changes loadedTask.
			// Fields set before a failure stay changed even though null is returned.
			TaskViewItem item=loadedTask;
			try
			{
				item.Description		=txtDescription.Text;
				item.TaskDate			=System.DateTime.Now.ToShortDateString();
				item.TaskName			=txtTaskName.Text;
				if (cSrcSave.Checked)
					item.SrcFolder=tSrcFolder.Text;
				else
					item.SrcFolder=string.Empty;
				// Group objects are captured before Task is replaced, so groups that were already
				// configured can be reused.
				GroupsListViewItem[]   oColl		=item.Task.GroupsItems;

				switch (currentTaskType)
				{
					case TaskType.AttachMining:
						// A new task object of the current type replaces the old one; only the
						// values set below carry over.
						item.Task			=new AttachMiningTask();
						((AttachMiningTask)item.Task).AttachFilter=this.attachmentFilterUI.LoadedFilter;
						break;
					case TaskType.MailsMining:
						item.Task			=new UrlsMiningTask();
						break;
					case TaskType.ContentMining:
						item.Task			=new ContentMiningTask();
						break;
				}
				item.Task.ContentFilter		=contentFilterUI.LoadedFilter;
				item.Task.SubjectFilter		=subjectFilterUI.LoadedFilter;
				item.Task.DownloadDir		=DownloadDir;
				item.Task.Performance		=tPerf.Value;
				item.Task.SafeOnly			=cSafe.Checked;
				int nGroupsCount=0;
				//Count all checked groups, they are goin' to be a task newsgroups
				foreach (ListViewItem lt in listOfGroups.Items)
					if (lt.Checked)		nGroupsCount++;
				
				//Create folders list
				GroupsListViewItem[]	folders=new GroupsListViewItem[nGroupsCount];
				int nPos		=0;
				// nGroupPos counts every row, checked or not, so it is the row's index into
				// GroupsListsView.groupViewItems.
				int nGroupPos	=0;
				bool bFound;
				GroupsListViewItem groups;
				//Trying to find old groups, to prepare empty folder of all
				//inserted groups, and add it to previous found groups
				foreach (ListViewItem lt in listOfGroups.Items)
				{
					if (lt.Checked)
					{
						// bFound is true when the row's group was found among the old groups.
						bFound=false;
						groups=null;
						//Trying to find groups, to insert it again
						foreach	(GroupsListViewItem oCurr in oColl)
							if (oCurr.Name.ToLower()==lt.Text.ToLower())
							{
								groups=oCurr;
								bFound=true;
								break;
							}
						//if found ok
						if (bFound)
						{
							folders[nPos]=groups;
							nPos++;			
						}
						else //or create new one
						{
							// An unmatched checked row takes the group object at the same row
							// position in GroupsListsView.groupViewItems.
							folders[nPos]=(GroupsListViewItem)GroupsListsView.groupViewItems[nGroupPos];
							nPos++;									
						}
					}
					nGroupPos++;
				}
				// For example, rows a (checked), b and c (checked) give a two-slot array holding
				// the entries for rows 0 and 2.
				item.Task.GroupsItems=folders;
			}
			catch
			{
				// Any exception while editing yields null instead of an item.
				item=null;
			}
			return item;
		}

		/// <summary>
		/// Method to create new tasks
		/// </summary>
		internal TaskViewItem PackTaskItem()
		{
			TaskViewItem item=null;
			try
			{
				item=new TaskViewItem();
				item.TaskDate			=System.DateTime.Now.ToShortDateString();
				item.TaskName			=txtTaskName.Text;
				item.Description		=txtDescription.Text;
				if (cSrcSave.Checked)
					item.SrcFolder=tSrcFolder.Text;
				else
					item.SrcFolder=string.Empty;
				switch (currentTaskType)
				{
					case TaskType.AttachMining:
						item.Task			=new AttachMiningTask();
						((AttachMiningTask)item.Task).AttachFilter=this.attachmentFilterUI.LoadedFilter;
						break;
					case TaskType.MailsMining:
						item.Task			=new UrlsMiningTask();
						break;
					case TaskType.ContentMining:
						item.Task			=new ContentMiningTask();
						break;
				}
				item.Task.ContentFilter		=contentFilterUI.LoadedFilter;
				item.Task.SubjectFilter		=subjectFilterUI.LoadedFilter;
				item.Task.DownloadDir		=DownloadDir;
				item.Task.Performance		=tPerf.Value;
				item.Task.SafeOnly			=cSafe.Checked;
				int nGroupsCount=0;
				//Count all checked groups, they are goin' to be a task newsgroups
				foreach (ListViewItem lt in listOfGroups.Items)
					if (lt.Checked)		nGroupsCount++;
				
				//Create folders list
				GroupsListViewItem[]	folders=new GroupsListViewItem[nGroupsCount];
				int nPos=0;
				int nGroupPos=0;
				//Set all folders
				foreach (ListViewItem lt in listOfGroups.Items)
				{
					if (lt.Checked)
					{
						// Uses the same row-position mapping as EditTaskItem, without reusing old
						// group objects.
						folders[nPos]=(GroupsListViewItem)GroupsListsView.groupViewItems[nGroupPos];
						nPos++;
					}
					nGroupPos++;
				}
				item.Task.GroupsItems=folders;
			}
			catch
			{
				item=null;
			}
			return item;
		}
		#endregion

		#region Task
		/// <summary>
		/// Enum to descrip type of the tasks
		/// </summary>
		internal enum TaskType
		{
			/// <summary>Task is for searching content</summary>
			ContentMining,
			/// <summary>Task is for searching e-mails</summary>
			MailsMining,
			/// <summary>Task is for searching attachments</summary>
			AttachMining
		};

		/// <summary>
		/// Enum to describe closing controle
		/// </summary>
		internal enum ClosedBy
		{
			/// <summary>From "Cancel" button</summary>
			Cancel	=0,
			/// <summary>From "Ok" button</summary>
			Ok		=1,
			/// <summary>From "Run" button</summary>
			Run		=2
		};

		//Method to change task type
		internal void ChangeTaskType(TaskType taskType)
		{
			//When content mining was choosen
			if (currentTaskType!=TaskType.ContentMining && taskType==TaskType.ContentMining)
			{
				// Entering content mining forces message archiving on and remembers the previous
				// choice; leaving it restores that choice. Checking the box fires its handler,
				// which may create the default folder.
				lastSave=this.cSrcSave.Checked;
				this.cSrcSave.Checked=true;
			}
			if (currentTaskType==TaskType.ContentMining && taskType!=TaskType.ContentMining)
				this.cSrcSave.Checked=lastSave;

			currentTaskType=taskType;
			// Setting the index fires the combo handler only when the index changes. The handler
			// calls back here with the same type, so the nested call changes nothing further and
			// the recursion stops.
			cmbTaskType.SelectedIndex=(int)taskType;
			//If we have attachment mining task, we enable UI to configure
			//attachments (e.g. add pageRuleForAttach into pages)
			tabsRules.TabPages.Remove(pageRuleForAttach);
			// The attachment tab was just removed, so re-adding it only for attachment tasks keeps
			// at most one copy, placed last.
			if (currentTaskType==TaskType.AttachMining)
				tabsRules.TabPages.Add(pageRuleForAttach);
			//Switch on first page
			tabsRules.SelectedIndex=0;
		}

		
		#endregion

		private void cSrcSave_CheckedChanged(object sender, System.EventArgs e)
		{
			if (cSrcSave.Checked)
			{
				this.tSrcFolder.Visible=true;
				this.bFolder.Visible=true;
				// A default folder is created only when the box is empty; for example, task "news"
				// gets the startup folder's Downloads\news\SRC, with the parent folder created
				// first.
				if (this.tSrcFolder.Text.Length==0)
				{
					if (!Directory.Exists(Path.Combine(Application.StartupPath,"Downloads",this.txtTaskName.Text)))
						Directory.CreateDirectory(Path.Combine(Application.StartupPath,"Downloads",this.txtTaskName.Text));
					if (!Directory.Exists(Path.Combine(Application.StartupPath,"Downloads",this.txtTaskName.Text,"SRC")))
						Directory.CreateDirectory(Path.Combine(Application.StartupPath,"Downloads",this.txtTaskName.Text,"SRC"));
					this.tSrcFolder.Text=Path.Combine(Application.StartupPath,"Downloads",this.txtTaskName.Text,"SRC");
				}
			}
			else
			{
				this.tSrcFolder.Visible=false;
				this.bFolder.Visible=false;
				// Clearing the text means the next check builds a fresh default from the current
				// task name.
				this.tSrcFolder.Text=string.Empty;
			}
		}

		private void bFolder_Click(object sender, System.EventArgs e)
		{
			try
			{
				string folder=string.Empty;
				// Uses the same shell picker as the download browse. The chosen path is used as
				// is, and failures leave the text unchanged.
				Shell32.ShellClass shellObj=new Shell32.ShellClass();
				Shell32.Folder2 for2 =
					(Shell32.Folder2)shellObj.BrowseForFolder(0,"Select directory, You wanna use to store messages:",16,null);
				folder=for2.Self.Path;
				tSrcFolder.Text=folder;
			}
			catch
			{}
		}
	}
}

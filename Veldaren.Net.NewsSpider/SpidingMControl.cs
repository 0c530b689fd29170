/*
 * Hosts the running-tasks panel: a task list with action buttons, a thread-count spinner and a
 * help link, and it answers tree-view commands through IManagerExplorer. SetRootNode must run
 * first; it stores the tree's root node, hands that node and the list to SpidingManager, then
 * starts its service. Tree context menus, list context menus and buttons all resolve a task name
 * (from the selected tree node or the first selected list item) and pass it to SpidingManager to
 * queue, pause, stop or remove the task. After each selection change, and every three seconds from
 * a timer, the selected task's log is refreshed through UpdateLogView.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Interface Spiding Manager.
	/// </summary>
	internal sealed class SpidingMControl : System.Windows.Forms.UserControl, IManagerExplorer
	{
		/// <summary>
		/// Used both as the header label text and as the text forced onto the tree's root node.
		/// </summary>
		private const string RootNodeName="Running tasks";
		private System.Windows.Forms.ListView listOfRunningTasks;
		private System.Windows.Forms.PictureBox pictBoxRunningTasks;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label lblRunningTasks;
		private System.Windows.Forms.ColumnHeader hdrTaskName;
		private System.Windows.Forms.Label lblNumOfThreads;
		private System.Windows.Forms.NumericUpDown sizeOfPooledThreads;
		private System.Windows.Forms.ColumnHeader hdrDone;
		private System.Windows.Forms.ColumnHeader hdrNumberFilesDone;
		private System.Windows.Forms.ColumnHeader hdrTotalGroups;
		private System.Windows.Forms.ColumnHeader hdrTotalGroupsDone;
		private System.Windows.Forms.ColumnHeader hdrWorkerThreads;
		private System.Windows.Forms.Button btnRun;
		private System.Windows.Forms.Button btnPause;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Panel panelSpidingManager;
		private System.Windows.Forms.Panel panelSpidingLog;
		private LogBook logBook;

		// DECLARATION OF TIMER OBJECT
		private System.Timers.Timer logTimmer=new System.Timers.Timer();



		/// <summary>
		/// Holds the tree node given to SetRootNode and stays null until then; tree-side handlers
		/// compare against it to tell the root apart from task nodes.
		/// </summary>
		private TreeNode rootNode=null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnOpenResults;
		private System.Windows.Forms.Button btnShowInfo;
		private System.Windows.Forms.LinkLabel lHelp;

		/// <summary>
		/// Parameterless so it can be passed to Control.Invoke to run InvokedRefresh on the UI thread.
		/// </summary>
		private delegate void InvokedRefresher();


		public SpidingMControl()
		{
			InitializeComponent();
			sizeOfPooledThreads.ValueChanged+=new EventHandler(OnPoolSizeChanged);
			pictBoxRunningTasks.Image=imageList1.Images[0];

			// Interval is in milliseconds, so the log refreshes every 3 seconds.
			logTimmer.Interval=3000;
			logTimmer.Elapsed+=new ElapsedEventHandler(this.TimedRefresher);
			logTimmer.Start();
		}

		//Timered events for refresing log information..
		private void TimedRefresher(object sender, ElapsedEventArgs evArg)
		{

			// System.Timers.Timer raises Elapsed on a thread-pool thread, so Invoke runs the
			// refresh on the control's UI thread; the timer thread waits until that call returns.
			this.Invoke(
				new InvokedRefresher(InvokedRefresh)	);

	}

		/// <summary>
		/// Specific deleagate for call from
		/// timer thread.This mechanism (delegation flow control) prevents
		/// Illegal changing of components that shared over different threads.
		/// </summary>
		private void InvokedRefresh()
		{
			// Passes true so SpidingManager is told the refresh came from the timer; selection
			// changes pass false.
			UpdateLogView(true);

		}


		/// <summary>
		/// Called when the pooled thread size is changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="evArg"></param>
		private void OnPoolSizeChanged(object sender, EventArgs evArg)
		{
			try
			{
				// The spinner's range is 1 to 30 with a default of 5, so the int cast cannot
				// overflow; any exception from the setter is swallowed and the spinner keeps its
				// new value.
				SpidingManager.Pool=(int)sizeOfPooledThreads.Value;
			}
			catch{}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container and the log timer are disposed only on an explicit Dispose,
			// not from a finalizer.
			if( disposing )
			{
				logTimmer.Dispose();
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SpidingMControl));
			this.listOfRunningTasks = new System.Windows.Forms.ListView();
			this.hdrTaskName = new System.Windows.Forms.ColumnHeader();
			this.hdrDone = new System.Windows.Forms.ColumnHeader();
			this.hdrTotalGroupsDone = new System.Windows.Forms.ColumnHeader();
			this.hdrTotalGroups = new System.Windows.Forms.ColumnHeader();
			this.hdrNumberFilesDone = new System.Windows.Forms.ColumnHeader();
			this.hdrWorkerThreads = new System.Windows.Forms.ColumnHeader();
			this.pictBoxRunningTasks = new System.Windows.Forms.PictureBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.lblRunningTasks = new System.Windows.Forms.Label();
			this.sizeOfPooledThreads = new System.Windows.Forms.NumericUpDown();
			this.lblNumOfThreads = new System.Windows.Forms.Label();
			this.btnPause = new System.Windows.Forms.Button();
			this.btnRun = new System.Windows.Forms.Button();
			this.btnStop = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.panelSpidingManager = new System.Windows.Forms.Panel();
			this.panelSpidingLog = new System.Windows.Forms.Panel();
			this.logBook = new LogBook();
			this.lHelp = new System.Windows.Forms.LinkLabel();
			this.btnShowInfo = new System.Windows.Forms.Button();
			this.btnOpenResults = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.sizeOfPooledThreads)).BeginInit();
			this.panelSpidingManager.SuspendLayout();
			this.SuspendLayout();
			// 
			// listOfRunningTasks
			// 
			this.listOfRunningTasks.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listOfRunningTasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.hdrTaskName,
																								 this.hdrDone,
																								 this.hdrTotalGroupsDone,
																								 this.hdrTotalGroups,
																								 this.hdrNumberFilesDone,
																								 this.hdrWorkerThreads});
			this.listOfRunningTasks.FullRowSelect = true;
			this.listOfRunningTasks.GridLines = true;
			this.listOfRunningTasks.HideSelection = false;
			this.listOfRunningTasks.Location = new System.Drawing.Point(0, 64);
			this.listOfRunningTasks.Name = "listOfRunningTasks";
			this.listOfRunningTasks.Size = new System.Drawing.Size(416, 88);
			this.listOfRunningTasks.TabIndex = 0;
			this.listOfRunningTasks.View = System.Windows.Forms.View.Details;
			this.listOfRunningTasks.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listOfRunningTasks_MouseUp);
			this.listOfRunningTasks.SelectedIndexChanged += new System.EventHandler(this.listOfRunningTasks_SelectedIndexChanged);
			// 
			// hdrTaskName
			// 
			this.hdrTaskName.Text = "Name of the task";
			this.hdrTaskName.Width = 110;
			// 
			// hdrDone
			// 
			this.hdrDone.Text = "Done of groups, %";
			this.hdrDone.Width = 110;
			// 
			// hdrTotalGroupsDone
			// 
			this.hdrTotalGroupsDone.Text = "Total groups done";
			this.hdrTotalGroupsDone.Width = 100;
			// 
			// hdrTotalGroups
			// 
			this.hdrTotalGroups.Text = "Total groups";
			this.hdrTotalGroups.Width = 75;
			// 
			// hdrNumberFilesDone
			// 
			this.hdrNumberFilesDone.Text = "Total items done";
			this.hdrNumberFilesDone.Width = 85;
			// 
			// hdrWorkerThreads
			// 
			this.hdrWorkerThreads.Text = "Active threads";
			this.hdrWorkerThreads.Width = 75;
			// 
			// pictBoxRunningTasks
			// 
			this.pictBoxRunningTasks.Location = new System.Drawing.Point(4, 4);
			this.pictBoxRunningTasks.Name = "pictBoxRunningTasks";
			this.pictBoxRunningTasks.Size = new System.Drawing.Size(32, 32);
			this.pictBoxRunningTasks.TabIndex = 1;
			this.pictBoxRunningTasks.TabStop = false;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lblRunningTasks
			// 
			this.lblRunningTasks.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblRunningTasks.ForeColor = System.Drawing.SystemColors.Desktop;
			this.lblRunningTasks.Location = new System.Drawing.Point(36, 4);
			this.lblRunningTasks.Name = "lblRunningTasks";
			this.lblRunningTasks.Size = new System.Drawing.Size(180, 32);
			this.lblRunningTasks.TabIndex = 2;
			this.lblRunningTasks.Text=RootNodeName;
			// 
			// sizeOfPooledThreads
			// 
			this.sizeOfPooledThreads.Location = new System.Drawing.Point(360, 4);
			this.sizeOfPooledThreads.Maximum = new System.Decimal(new int[] {
																				30,
																				0,
																				0,
																				0});
			this.sizeOfPooledThreads.Minimum = new System.Decimal(new int[] {
																				1,
																				0,
																				0,
																				0});
			this.sizeOfPooledThreads.Name = "sizeOfPooledThreads";
			this.sizeOfPooledThreads.Size = new System.Drawing.Size(44, 21);
			this.sizeOfPooledThreads.TabIndex = 3;
			this.sizeOfPooledThreads.Value = new System.Decimal(new int[] {
																			  5,
																			  0,
																			  0,
																			  0});
			this.sizeOfPooledThreads.ValueChanged += new System.EventHandler(this.sizeOfPooledThreads_ValueChanged);
			// 
			// lblNumOfThreads
			// 
			this.lblNumOfThreads.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblNumOfThreads.Location = new System.Drawing.Point(256, 8);
			this.lblNumOfThreads.Name = "lblNumOfThreads";
			this.lblNumOfThreads.Size = new System.Drawing.Size(104, 16);
			this.lblNumOfThreads.TabIndex = 4;
			this.lblNumOfThreads.Text = "Number of threads:";
			// 
			// btnPause
			// 
			this.btnPause.Enabled = false;
			this.btnPause.Image = ((System.Drawing.Image)(resources.GetObject("btnPause.Image")));
			this.btnPause.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnPause.Location = new System.Drawing.Point(72, 36);
			this.btnPause.Name = "btnPause";
			this.btnPause.Size = new System.Drawing.Size(68, 24);
			this.btnPause.TabIndex = 5;
			this.btnPause.Text = "     Pause";
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// btnRun
			// 
			this.btnRun.Enabled = false;
			this.btnRun.Image = ((System.Drawing.Image)(resources.GetObject("btnRun.Image")));
			this.btnRun.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnRun.Location = new System.Drawing.Point(0, 36);
			this.btnRun.Name = "btnRun";
			this.btnRun.Size = new System.Drawing.Size(68, 24);
			this.btnRun.TabIndex = 6;
			this.btnRun.Text = "   Run";
			this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
			// 
			// btnStop
			// 
			this.btnStop.Enabled = false;
			this.btnStop.Image = ((System.Drawing.Image)(resources.GetObject("btnStop.Image")));
			this.btnStop.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnStop.Location = new System.Drawing.Point(144, 36);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(68, 24);
			this.btnStop.TabIndex = 7;
			this.btnStop.Text = "  Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Enabled = false;
			this.btnRemove.Image = ((System.Drawing.Image)(resources.GetObject("btnRemove.Image")));
			this.btnRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnRemove.Location = new System.Drawing.Point(216, 36);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(68, 24);
			this.btnRemove.TabIndex = 8;
			this.btnRemove.Text = "    Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// panelSpidingManager
			// 
			this.panelSpidingManager.Controls.AddRange(new System.Windows.Forms.Control[] {
																							  this.lHelp,
																							  this.btnShowInfo,
																							  this.btnOpenResults,
																							  this.listOfRunningTasks,
																							  this.btnRun,
																							  this.btnPause,
																							  this.btnStop,
																							  this.btnRemove,
																							  this.lblRunningTasks,
																							  this.pictBoxRunningTasks,
																							  this.lblNumOfThreads,
																							  this.sizeOfPooledThreads});
			this.panelSpidingManager.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelSpidingManager.Name = "panelSpidingManager";
			this.panelSpidingManager.Size = new System.Drawing.Size(540, 296);
			this.panelSpidingManager.TabIndex = 9;
			this.panelSpidingManager.Resize += new System.EventHandler(this.panelSpidingManager_Resize);
			// 
			// lHelp
			// 
			this.lHelp.Location = new System.Drawing.Point(512, 40);
			this.lHelp.Name = "lHelp";
			this.lHelp.Size = new System.Drawing.Size(12, 16);
			this.lHelp.TabIndex = 11;
			this.lHelp.TabStop = true;
			this.lHelp.Text = "?";
			this.lHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lHelp_LinkClicked);
			// 
			// btnShowInfo
			// 
			this.btnShowInfo.Enabled = false;
			this.btnShowInfo.Image = ((System.Drawing.Image)(resources.GetObject("btnShowInfo.Image")));
			this.btnShowInfo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnShowInfo.Location = new System.Drawing.Point(408, 36);
			this.btnShowInfo.Name = "btnShowInfo";
			this.btnShowInfo.Size = new System.Drawing.Size(100, 23);
			this.btnShowInfo.TabIndex = 10;
			this.btnShowInfo.Text = "Show task stat";
			this.btnShowInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnShowInfo.Click += new System.EventHandler(this.btnShowInfo_Click);
			// 
			// btnOpenResults
			// 
			this.btnOpenResults.Enabled = false;
			this.btnOpenResults.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenResults.Image")));
			this.btnOpenResults.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnOpenResults.Location = new System.Drawing.Point(288, 36);
			this.btnOpenResults.Name = "btnOpenResults";
			this.btnOpenResults.Size = new System.Drawing.Size(116, 23);
			this.btnOpenResults.TabIndex = 9;
			this.btnOpenResults.Text = "Open task results";
			this.btnOpenResults.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnOpenResults.Click += new System.EventHandler(this.btnOpenResults_Click);
			// 
			// panelSpidingLog
			// 
			this.panelSpidingLog.Controls.Add(this.logBook);
			this.panelSpidingLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelSpidingLog.Name = "panelSpidingLog";
			this.panelSpidingLog.TabIndex = 10;
			this.panelSpidingLog.Resize += new System.EventHandler(this.panelSpidingLog_Resize);
			// 
			// SpidingMControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelSpidingLog,
																		  this.panelSpidingManager});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "SpidingMControl";
			this.Size = new System.Drawing.Size(540, 296);
			this.Resize += new System.EventHandler(this.SpidingMControl_Resize);
			this.Load += new System.EventHandler(this.SpidingMControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.sizeOfPooledThreads)).EndInit();
			this.panelSpidingManager.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		void IManagerExplorer.SetRootNode(TreeNode treeNode)
		{
			// Any failure in these steps is swallowed, so the service may not be started even
			// though rootNode has been set.
			try
			{
				rootNode=treeNode;
				// The incoming node's text is replaced with RootNodeName whatever it was before.
				rootNode.Text=RootNodeName;

				rootNode.ImageIndex=8;
				rootNode.SelectedImageIndex=8;
				rootNode.Expand();

				// The list takes the same shared icon list that MakeMenu reads its item icons
				// from.
				listOfRunningTasks.SmallImageList=IconsHolder.Icons;

				try
				{
					LoadData();
				}
				catch
				{
					SaveData();
				}

				// The tree node and list are handed over before StartService is called.
				SpidingManager.SetGuiz(treeNode, listOfRunningTasks);
				
				SpidingManager.StartService();
				

			}
			catch{}
		}
	


		/// <summary>
		/// provides controller interface 
		/// </summary>
		/// <param name="treeNode">Current treenode,which represents a target of a command</param>
		/// <param name="cmd">Input command</param>
		/// <returns>data that returns to caller</returns>
		object IManagerExplorer.ExecuteCmd(TreeNode treeNode, ExCommand cmd)
		{
			object result=null;

			try
			{
				// Returns null for Select and for any command not handled here, a ContextMenu for
				// ShowMenu, and null if anything throws.
				switch(cmd)
				{

					case ExCommand.Select:
						this.Visible=true;
						bool selected=false;
						// Relies on the i-th child node matching the i-th list item; selecting the
						// third task node selects Items[2]. If no child is selected, for example
						// the root itself, the list selection is cleared.
						for(int i=0; i<treeNode.Nodes.Count; i++)
						{
							if(treeNode.Nodes[i].IsSelected==true)
							{
								
								listOfRunningTasks.SelectedItems.Clear();
								listOfRunningTasks.Items[i].Selected=true;
								selected=true;
								break;
							}
						}

						if(!selected)
							listOfRunningTasks.SelectedItems.Clear();

						break;


					case ExCommand.ShowMenu:
					
						result=MakeMenu(treeNode);
						break;


				}

			}
			catch
			{
				result=null;
			}

			return result;
		}



		private void SpidingMControl_Resize(object sender, System.EventArgs e)
		{
			try
			{
				panelSpidingManager.Height=7*this.Height/12;
				lHelp.Location=new Point(this.Width-12, lHelp.Location.Y);

			}
			catch{}
		}

		private void listOfRunningTasks_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// Only a right click opens a menu; passing null builds it in list mode.
				if(e.Button==MouseButtons.Right)
				{
					ContextMenu menu=null;

					menu=MakeMenu(null);
					menu.Show(this.listOfRunningTasks, new System.Drawing.Point(e.X, e.Y));
				}
			}
			catch{}
		}

		private ContextMenu MakeMenu(TreeNode treeNode)
		{
			//Main menu
			ContextMenu menu=new ContextMenu();


			//Start items
			Veldaren.GuiEx.MenuItemEx miStart=new Veldaren.GuiEx.MenuItemEx();
			miStart.Text="Run task";
			miStart.MenuStyle=Veldaren.GuiEx.IconMenuStyle.OfficeXP;
			miStart.Icon=(Bitmap)IconsHolder.Icons.Images[(int)IconsHolder.IconsIds.RunningTask];

			//Pause items
			Veldaren.GuiEx.MenuItemEx miPause=new Veldaren.GuiEx.MenuItemEx();
			miPause.Text="Pause task";
			miPause.MenuStyle=Veldaren.GuiEx.IconMenuStyle.OfficeXP;
			miPause.Icon=(Bitmap)IconsHolder.Icons.Images[(int)IconsHolder.IconsIds.PausedTask];


			//Stop items
			Veldaren.GuiEx.MenuItemEx miStop=new Veldaren.GuiEx.MenuItemEx();
			miStop.Text="Stop task";
			miStop.MenuStyle=Veldaren.GuiEx.IconMenuStyle.OfficeXP;
			miStop.Icon=(Bitmap)IconsHolder.Icons.Images[(int)IconsHolder.IconsIds.StoppedTask];

			Veldaren.GuiEx.MenuItemEx miSeparator=new Veldaren.GuiEx.MenuItemEx();
			miSeparator.Text="-";
			miSeparator.MenuStyle=Veldaren.GuiEx.IconMenuStyle.OfficeXP;


			//Remove items
			Veldaren.GuiEx.MenuItemEx miRemoveTask=new Veldaren.GuiEx.MenuItemEx();
			miRemoveTask.Text="Remove task";
			miRemoveTask.MenuStyle=Veldaren.GuiEx.IconMenuStyle.OfficeXP;
			miRemoveTask.Icon=(Bitmap)IconsHolder.Icons.Images[10];

			//If treeNode!=null than right click come from TreeView control
			//else from ListView - click check both including "treeNode==rootnode"
			if(treeNode!=null)
			{
				// The root node is not a task, so it gets a menu with every item disabled.
				bool isValidTreeNode= (treeNode==rootNode) ? false : true;

				miRemoveTask.Enabled=miStop.Enabled=miPause.Enabled=miStart.Enabled=isValidTreeNode;

				miStart.Click+=new EventHandler(OnStartTaskFrom_TV);
				miPause.Click+=new EventHandler(OnPauseTaskFrom_TV);
				miStop.Click+=new EventHandler(OnStopTaskFrom_TV);
				miRemoveTask.Click+=new EventHandler(OnDeleteTaskFrom_TV);

				//Disable uneccery menus
				switch(SpidingManager.GetTaskState(GetTaskNameFrom_TV()))
				{
					// Running or Queued tasks cannot be run again, Paused ones cannot be paused,
					// Stopped ones keep only Run and Remove, and any other state disables
					// everything.
					case TaskContext.ContextState.Running:
					case TaskContext.ContextState.Queued:
						miStart.Enabled=false;
						break;

					case TaskContext.ContextState.Paused:
						miPause.Enabled=false;
						break;

					case TaskContext.ContextState.Stopped:
						miPause.Enabled=false;
						miStop.Enabled=false;
						break;

					default:
						miStart.Enabled=miPause.Enabled=miStop.Enabled=miRemoveTask.Enabled=false;
						break;


				}
			}else
			{

				// In list mode the items are enabled only when at least one row is selected.
				bool isValidListView= (listOfRunningTasks.SelectedIndices.Count>0) ? true : false;

				miRemoveTask.Enabled=miStop.Enabled=miPause.Enabled=miStart.Enabled=isValidListView;

				miStart.Click+=new EventHandler(OnStartTaskFrom_LV);
				miPause.Click+=new EventHandler(OnPauseTaskFrom_LV);
				miStop.Click+=new EventHandler(OnStopTaskFrom_LV);
				miRemoveTask.Click+=new EventHandler(OnDeleteTaskFrom_LV);

				//Disable uneccery menus
				switch(SpidingManager.GetTaskState(GetTaskNameFrom_LV()))
				{
					case TaskContext.ContextState.Running:
					case TaskContext.ContextState.Queued:
						miStart.Enabled=false;
						break;

					case TaskContext.ContextState.Paused:
						miPause.Enabled=false;
						break;

					case TaskContext.ContextState.Stopped:
						miPause.Enabled=false;
						miStop.Enabled=false;
						break;

					default:
						miStart.Enabled=miPause.Enabled=miStop.Enabled=miRemoveTask.Enabled=false;
						break;


				}
			}
			


			// The items are added in a fixed order; the "-" text item is drawn as a separator.
			menu.MenuItems.Add(miStart);
			menu.MenuItems.Add(miPause);
			menu.MenuItems.Add(miStop);
			menu.MenuItems.Add(miSeparator);
			menu.MenuItems.Add(miRemoveTask);

			return menu;
		}



		private string GetTaskNameFrom_LV()
		{
			string taskName="";

			try
			{
				// Only the first selected row is used; with no selection or on an exception the
				// name is empty.
				if(listOfRunningTasks.SelectedItems.Count>0)
				{
					ListViewItem lvItem=listOfRunningTasks.SelectedItems[0];
					taskName=lvItem.Text;
				}
			}
			catch{taskName=string.Empty; }

			return taskName;
		}

		private string GetTaskNameFrom_TV()
		{
			string taskName="";

			try
			{
				TreeNode treeNode=rootNode.TreeView.SelectedNode;
				// Only direct children of the root count as tasks; selecting the root or a deeper
				// node yields an empty name.
				taskName=(treeNode.Parent==rootNode) ? treeNode.Text : string.Empty;
			}
			catch{taskName=string.Empty; }

			return taskName;
		}


		private void OnStartTaskFrom_TV(object sender, EventArgs evArg)
		{
			// Starting a task sets it to Queued rather than Running.
			SpidingManager.SetTaskState(GetTaskNameFrom_TV(), TaskContext.ContextState.Queued);
		}

		private void OnStartTaskFrom_LV(object sender, EventArgs evArg)
		{
			
			SpidingManager.SetTaskState(GetTaskNameFrom_LV(), TaskContext.ContextState.Queued);
		}


		private void OnPauseTaskFrom_TV(object sender, EventArgs evArg)
		{
			SpidingManager.SetTaskState(GetTaskNameFrom_TV(), TaskContext.ContextState.Paused);
		}

		private void OnPauseTaskFrom_LV(object sender, EventArgs evArg)
		{
			SpidingManager.SetTaskState(GetTaskNameFrom_LV(), TaskContext.ContextState.Paused);
		}
		

		private void OnStopTaskFrom_TV(object sender, EventArgs evArg)
		{
			SpidingManager.SetTaskState(GetTaskNameFrom_TV(), TaskContext.ContextState.Stopped);
		}

		private void OnStopTaskFrom_LV(object sender, EventArgs evArg)
		{
			SpidingManager.SetTaskState(GetTaskNameFrom_LV(), TaskContext.ContextState.Stopped);
		}


		private void OnDeleteTaskFrom_TV(object sender, EventArgs evArg)
		{
			string taskName=GetTaskNameFrom_TV();
			// Only Yes removes the task; No and Cancel both leave it in place.
			DialogResult res=System.Windows.Forms.MessageBox.Show(this,
				"Are You sure You want to delete task:\n\""+taskName+"\"",
				"Removing task...",System.Windows.Forms.MessageBoxButtons.YesNoCancel);

			if(res==System.Windows.Forms.DialogResult.Yes)
			{
				SpidingManager.RemoveTask(taskName);				
			}
		}

		private void OnDeleteTaskFrom_LV(object sender, EventArgs evArg)
		{
			
			string taskName=GetTaskNameFrom_LV();
			DialogResult res=System.Windows.Forms.MessageBox.Show(this, 
				"Are You sure You want to delete task:\n\""+taskName+"\"",
				"Removing task...",System.Windows.Forms.MessageBoxButtons.YesNoCancel);
		
			if(res==System.Windows.Forms.DialogResult.Yes)
			{
				SpidingManager.RemoveTask(taskName);				
			}
		}



		private void LoadData()
		{

		}


		private void SaveData()
		{

		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			// The selection handler is rerun so the buttons reflect the task's new state.
			OnDeleteTaskFrom_LV(null, null);
			listOfRunningTasks_SelectedIndexChanged(null, null);
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			OnStopTaskFrom_LV(null, null);
			listOfRunningTasks_SelectedIndexChanged(null, null);
		}

		private void btnPause_Click(object sender, System.EventArgs e)
		{
			OnPauseTaskFrom_LV(null, null);
			listOfRunningTasks_SelectedIndexChanged(null, null);
		}

		private void btnRun_Click(object sender, System.EventArgs e)
		{
			OnStartTaskFrom_LV(null, null);
			listOfRunningTasks_SelectedIndexChanged(null, null);
		}

		private void listOfRunningTasks_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try 
			{
				// Every button is first enabled or disabled by selection alone, then narrowed by
				// the task's state below.
				bool isValidListView= (listOfRunningTasks.SelectedIndices.Count>0) ? true : false;

				this.btnShowInfo.Enabled=btnStop.Enabled=btnRun.Enabled=btnRemove.Enabled=btnPause.Enabled=isValidListView;

				// With nothing selected this indexing throws and the catch below runs; the other
				// buttons were already disabled just above.
				string taskName=listOfRunningTasks.SelectedItems[0].Text;
				TaskContext.ContextState state=SpidingManager.GetTaskState(taskName);


				btnOpenResults.Enabled=isValidListView;

				// A task whose output directory is null cannot have its results opened.
				if(SpidingManager.GetTaskOutputDir(taskName)==null)
					btnOpenResults.Enabled=false;

				switch(state)
				{

					case TaskContext.ContextState.Paused:
						btnPause.Enabled=false;
						break;


					// Disable RUN_TASK_MENU if task have already been RUNNING or queued
					case TaskContext.ContextState.Running: 
					case TaskContext.ContextState.Queued:
						btnRun.Enabled=false;
						break;

					// A stopped task also has Show task stat disabled, leaving Run and Remove.
					case TaskContext.ContextState.Stopped:
						btnPause.Enabled=false;
						btnStop.Enabled=false;
						this.btnShowInfo.Enabled=false;
						break;
				}
			}
			catch
			{
				// Reached on an empty selection or a failed lookup; only open-results needs
				// resetting here.
				btnOpenResults.Enabled=false;
			}

			//Try to show log if, and only if - log exist and readable..

			try
			{
				// False marks this refresh as user-driven, unlike the timer path.
				UpdateLogView(false);
			}
			catch
			{
			}
	}





		private void UpdateLogView(bool timered)
		{
			
			//Try apply changes to Log
			
			try{

				// With no selection this throws and the catch makes the refresh a no-op.
				ListViewItem lvItem=listOfRunningTasks.SelectedItems[0];
				string taskName=lvItem.Text;

				SpidingManager.ShowLogForaTaskNamed(taskName, timered);
			}
			catch
			{
			}


		}








		private void panelSpidingManager_Resize(object sender, System.EventArgs e)
		{
			try
			{
				// Keeps the list as wide as the panel and ending 5 px above its bottom edge.
				listOfRunningTasks.Width=this.panelSpidingManager.ClientSize.Width;

				// Example: a client height of 172 with the list's top at 64 gives a list height of
				// 172 - 64 - 5 = 103.
				listOfRunningTasks.Height=this.panelSpidingManager.ClientSize.Height-listOfRunningTasks.Top-5;
			}
			catch{}
		}

		private void SpidingMControl_Load(object sender, System.EventArgs e)
		{
			
		}

		private void panelSpidingLog_Resize(object sender, System.EventArgs e)
		{
			// The log fills the space above the task list.
			logBook.Size=panelSpidingLog.ClientSize;
		}

		private void btnOpenResults_Click(object sender, System.EventArgs e)
		{
			try
			{
				ListViewItem lvitem=listOfRunningTasks.SelectedItems[0];

				string taskName=lvitem.Text;
				string outputDir=SpidingManager.GetTaskOutputDir(taskName);

				// Process.Start with a folder path opens it in the Windows shell; Mono starts no
				// shell for a folder, so there the desktop's xdg-open gets it. A null directory
				// does nothing.
				if(outputDir!=null)
					if(Environment.OSVersion.Platform==PlatformID.Unix) Process.Start("xdg-open", "\""+outputDir+"\"");
					else Process.Start(outputDir);
			}
			catch
			{}
		}

		private void sizeOfPooledThreads_ValueChanged(object sender, System.EventArgs e)
		{
			// The designer-wired handler forwards to the same pool-size update used by the
			// constructor's subscription.
			OnPoolSizeChanged(null, null);
		}

		private void btnShowInfo_Click(object sender, System.EventArgs e)
		{
			try
			{

				// Info is shown only when a row is selected, using that row's text as the task
				// name.
				if(listOfRunningTasks.SelectedIndices.Count>0)
					SpidingManager.ShowTaskInfoByName(
				listOfRunningTasks.SelectedItems[0].Text);


			}
			catch{}
		}

		private void lHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the running-tasks topic inside the compiled HTML help file.
			System.Windows.Forms.Help.ShowHelp(this, "NGEhelp.chm", @"/Introduction/RunningTasks.html");	
		}
	}
}

/*
 * Runs a three-page wizard that creates a news server entry, a groups list and a task, showing one
 * control at a time on the same form. edState names the page that the next Next press will commit,
 * one step ahead of the page on screen: Groups while server settings show, Task while the groups
 * editor shows, End while task properties show. btnNext_Click first validates and stores the
 * current page, returning early on failure so the state does not move, and then advances.
 * bBack_Click only steps the state back and stores nothing.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Read by callers through Ender; a confirmed Cancel sets Exit, otherwise the initial CloseBox
	/// remains unless it is set from outside.
	/// </summary>
	internal enum EndedBy
	{
		Done,
		Exit,
		CloseBox
	}

	internal enum EditingState
	{
		Before,
		Server,
		Groups,
		Task,
		End
	}

	/// <summary>
	/// TaskWizardForm
	/// </summary>
	internal sealed class TaskWizardForm : System.Windows.Forms.Form
	{
		public TaskWizardForm()
		{
			InitializeComponent();

			serverSettingsControl1.Visible=false;
			groupsListEditor_New1.Visible=false;
			taskPropsControl1.Visible=false;

			// This simulated Next click with null arguments shows the first page: the state starts
			// at Server, which the validating switch ignores, so the click only moves to Groups
			// and reveals server settings.
			this.btnNext_Click(null, null);

		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TaskWizardForm));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.imagesState = new System.Windows.Forms.ImageList(this.components);
			this.serverSettingsControl1 = new Veldaren.Net.NewsSpider.ServerSettingsControl();
			this.groupsListEditor_New1 = new Veldaren.Net.NewsSpider.GroupsListEditor_New();
			this.taskPropsControl1 = new Veldaren.Net.NewsSpider.TaskPropsControl();
			this.bNext = new System.Windows.Forms.Button();
			this.bBack = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imagesState
			// 
			this.imagesState.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imagesState.ImageSize = new System.Drawing.Size(16, 16);
			this.imagesState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesState.ImageStream")));
			this.imagesState.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// serverSettingsControl1
			// 
			this.serverSettingsControl1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.serverSettingsControl1.Location = new System.Drawing.Point(256, 32);
			this.serverSettingsControl1.Name = "serverSettingsControl1";
			this.serverSettingsControl1.Size = new System.Drawing.Size(302, 338);
			this.serverSettingsControl1.TabIndex = 0;
			// 
			// groupsListEditor_New1
			// 
			this.groupsListEditor_New1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.groupsListEditor_New1.Name = "groupsListEditor_New1";
			this.groupsListEditor_New1.Size = new System.Drawing.Size(576, 392);
			this.groupsListEditor_New1.TabIndex = 1;
			// 
			// taskPropsControl1
			// 
			this.taskPropsControl1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.taskPropsControl1.Name = "taskPropsControl1";
			this.taskPropsControl1.Size = new System.Drawing.Size(572, 392);
			this.taskPropsControl1.TabIndex = 2;
			// 
			// bNext
			// 
			this.bNext.Location = new System.Drawing.Point(368, 400);
			this.bNext.Name = "bNext";
			this.bNext.Size = new System.Drawing.Size(68, 23);
			this.bNext.TabIndex = 3;
			this.bNext.Text = "&Next >";
			this.bNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// bBack
			// 
			this.bBack.Location = new System.Drawing.Point(300, 400);
			this.bBack.Name = "bBack";
			this.bBack.Size = new System.Drawing.Size(68, 23);
			this.bBack.TabIndex = 3;
			this.bBack.Text = "< &Back";
			this.bBack.Click += new System.EventHandler(this.bBack_Click);
			// 
			// bCancel
			// 
			this.bCancel.Location = new System.Drawing.Point(492, 400);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(68, 23);
			this.bCancel.TabIndex = 3;
			this.bCancel.Text = "&Cancel";
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(3, 5);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(250, 419);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// TaskWizardForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(574, 426);
			this.Controls.Add(this.bNext);
			this.Controls.Add(this.bBack);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.taskPropsControl1);
			this.Controls.Add(this.groupsListEditor_New1);
			this.Controls.Add(this.serverSettingsControl1);
			this.Controls.Add(this.pictureBox1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HelpButton = true;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.help);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TaskWizardForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Task Wizard";
			this.Load += new System.EventHandler(this.TaskWizardForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.ImageList imageList;

		/// <summary>
		/// F1 or the caption help button opens the Wizard page of the help file; setting Handled
		/// stops the request from going on to parent controls.
		/// </summary>
		private void help(object sender, HelpEventArgs hlpevent)
		{
			Help.ShowHelp(this, "NGEhelp.chm", "/Wizard.html");
			hlpevent.Handled=true;
		}	


		private void TaskWizardForm_Load(object sender, System.EventArgs e)
		{			
		}

		private ImageList imagesState;
		private ServerSettingsControl serverSettingsControl1;
		private GroupsListEditor_New groupsListEditor_New1;
		private TaskPropsControl taskPropsControl1;
		private System.Windows.Forms.Button bNext;
		private System.Windows.Forms.Button bBack;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.PictureBox pictureBox1;

		private bool error=false;
		/// <summary>
		/// Starts at Server only so that the constructor's first Next lands on Groups.
		/// </summary>
		private EditingState edState = EditingState.Server;
		EndedBy ender = EndedBy.CloseBox;

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			switch(edState)
			{
				case EditingState.Groups:					
					// An address made only of spaces counts as empty. Port 0 passes; only negative
					// ports are rejected.
					if(serverSettingsControl1.ServerName.Trim().Length == 0)
					{
						MessageBox.Show("Please define news server address", "Information");
						return;
					}
					if(serverSettingsControl1.Port < 0)
					{
						MessageBox.Show("Please define correct news server port", "Information");
						return;
					}
					serverSettingsControl1.Accepted=true;
					ServerMControl.smc.AcceptData(serverSettingsControl1);
					serverSettingsControl1.DownloadCache = false;
					
					// Hands the groups editor the shared groups list view before it becomes
					// visible.
					groupsListEditor_New1.groupsLstView = GroupsListsView.groupsListViewSt;
					groupsListEditor_New1.ShowBlank();
										
					break;
				case EditingState.Task:
					// A false save keeps the groups page and the Task state.
					if(!groupsListEditor_New1.btnSave()) return;
					ArrayList lists = new ArrayList();
					// Every saved groups list is offered to the task page by name, not only the
					// one just edited.
					foreach(GroupsListViewItem o in GroupsListsView.groupViewItems)  lists.Add(o.Name);
					taskPropsControl1.AddGroupsList(lists);
					break;
				case EditingState.End:
					TaskViewItem ti = taskPropsControl1.TaskItem;
					// A task failing CheckTask keeps the task page; one that passes is accepted
					// and then saved, in that order.
					if(!TasksMControl.tmc.CheckTask(ti, true, -1)) return;
					TasksMControl.tmc.AcceptData(ti);					
					TasksMControl.tmc.SaveData();					
					break;
			}
			// Runs only when the first switch did not return: it advances edState one step and
			// swaps which control is visible.
			switch(edState)
			{
				case EditingState.Server:
					edState=EditingState.Groups;
					serverSettingsControl1.Visible=true;
					pictureBox1.Visible=true;
					this.bBack.Enabled=false;
					break;
				case EditingState.Groups:
					// Even with valid settings, the wizard cannot leave the server page while the
					// server collection is empty.
					if(ServerMControl.Servers.Count <= 0)
					{
						MessageBox.Show("Please define your News server(s)", "Information");
						return;
					}
					edState=EditingState.Task;
					serverSettingsControl1.Visible=false;
					pictureBox1.Visible=false;
					groupsListEditor_New1.Visible=true;
					this.bBack.Enabled=true;
					break;
				case EditingState.Task:
					edState=EditingState.End;
					groupsListEditor_New1.Visible=false;
					taskPropsControl1.Visible=true;
					break;
				case EditingState.End:
					// TaskItem is read again here for its name, after the task was saved.
					if(MessageBox.Show("Do you want to run the task now?", "Information", MessageBoxButtons.YesNo)
						== DialogResult.Yes) { TasksMControl.tmc.RunTaskByName(taskPropsControl1.TaskItem.TaskName); }
					taskPropsControl1.Visible=false;
					this.Close();
					break;
			}
		}

		internal EndedBy Ender
		{
			get
			{
				return ender;
			}
			set
			{
				ender=value;
			}
		}

		/// <summary>
		/// Only a confirmed Yes marks the ending as Exit and closes the form; No leaves the wizard
		/// on its current page.
		/// </summary>
		private void bCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult resp = MessageBox.Show(this, "Are You sure You want to exit task wizard?", "Question", MessageBoxButtons.YesNo);
			if(resp == DialogResult.Yes) 
			{
				ender = EndedBy.Exit;
				this.Close();
			}
		}

		/// <summary>
		/// Moves one page back without storing anything. On the server page edState is Groups,
		/// which has no case here, and Back is disabled there.
		/// </summary>
		private void bBack_Click(object sender, System.EventArgs e)
		{
			switch(edState)
			{
				case EditingState.Task:	
					edState=EditingState.Groups;
					groupsListEditor_New1.Visible=false;
					serverSettingsControl1.Visible=true;
					pictureBox1.Visible=true;
					this.bBack.Enabled=false;
					break;
				case EditingState.End:
					edState=EditingState.Task;
					taskPropsControl1.Visible=false;
					groupsListEditor_New1.Visible=true;
					break;
			}
		}
	}
}

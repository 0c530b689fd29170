/*
 * Hosts the task properties panel in a fixed, centred dialog with Ok, Run and Cancel buttons, and
 * re-exposes the panel's members. The panel is shown tall enough for its "Download directory" row. Ok and Run accept the dialog; Run also asks the caller to queue
 * the task at once. CloserAgent tells which button closed it.
 */
namespace Veldaren.Net.NewsSpider
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// This class represents the task properties dialog.
	/// </summary>
	internal sealed class TaskPropsForm : System.Windows.Forms.Form
	{
		internal TaskPropsControl taskProps;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnRun;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TaskPropsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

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

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.taskProps = new Veldaren.Net.NewsSpider.TaskPropsControl();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnRun = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// taskProps
			// 
			this.taskProps.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.taskProps.Name = "taskProps";
			this.taskProps.Size = new System.Drawing.Size(570, 480);
			this.taskProps.TabIndex = 0;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(376, 484);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(60, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "&Ok";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnRun
			// 
			this.btnRun.Location = new System.Drawing.Point(440, 484);
			this.btnRun.Name = "btnRun";
			this.btnRun.Size = new System.Drawing.Size(60, 23);
			this.btnRun.TabIndex = 2;
			this.btnRun.Text = "&Run";
			this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(504, 484);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(60, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// TaskPropsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(570, 510);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.btnOk,
					this.btnRun,
					this.btnCancel,
					this.taskProps});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.HelpButton = true;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.help);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TaskPropsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Task properties";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Mirror of TaskPropsControl.ClosedBy: the button that closed the dialog.
		/// </summary>
		internal enum ClosedBy
		{
			Cancel	= TaskPropsControl.ClosedBy.Cancel,
			Ok		= TaskPropsControl.ClosedBy.Ok,
			Run		= TaskPropsControl.ClosedBy.Run
		}

		private void help(object sender, HelpEventArgs hlpevent)
		{
			try
			{
				Help.ShowHelp(this , "NGEhelp.chm" , "/Introduction/TasksManager.html") ;
				hlpevent.Handled = true ;
			}
			catch{}
		}

		private void CloseBy(TaskPropsControl.ClosedBy closer, bool accepted)
		{
			taskProps.CloserAgent = closer;
			taskProps.Accepted = accepted;
			this.Close();
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			CloseBy(TaskPropsControl.ClosedBy.Ok, true);
		}

		private void btnRun_Click(object sender, System.EventArgs e)
		{
			CloseBy(TaskPropsControl.ClosedBy.Run, true);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			CloseBy(TaskPropsControl.ClosedBy.Cancel, false);
		}

		internal void AddGroupsList(ArrayList groupsList)
		{
			taskProps.AddGroupsList(groupsList);
		}

		internal void LoadTaskItem(TaskViewItem taskItem)
		{
			taskProps.LoadTaskItem(taskItem);
		}

		internal bool Accepted
		{
			get{ return taskProps.Accepted; }
			set{ taskProps.Accepted = value; }
		}

		internal TaskViewItem TaskItem
		{
			get{ return taskProps.TaskItem; }
		}

		internal ClosedBy CloserAgent
		{
			get{ return (ClosedBy)taskProps.CloserAgent; }
		}

		internal bool ShouldSave
		{
			get{ return taskProps.ShouldSave; }
		}
	}
}

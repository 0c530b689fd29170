/*
 * The log of a running task's downloads in its monitor window: the messages being fetched on the
 * left, the files written from them on the right, one row each, keyed by message number and by
 * file name. Worker threads call the IMessagesLog and IFilesLog members; the rows are changed on
 * the UI thread. A file completed with SelectFile set is selected and shown in the monitor's
 * preview.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class MiningLogControl : System.Windows.Forms.UserControl, IFilesLog, IMessagesLog
	{
		private System.Windows.Forms.ListView listMessages;
		private System.Windows.Forms.ColumnHeader hdrMsgNum;
		private System.Windows.Forms.ColumnHeader hdrSubject;
		private System.Windows.Forms.ColumnHeader hdrReceived;
		private System.Windows.Forms.ColumnHeader hdrMsgSize;
		private System.Windows.Forms.ColumnHeader hdrGroup;
		private System.Windows.Forms.ColumnHeader hdrMsgState;
		private System.Windows.Forms.Splitter splitterLogs;
		private System.Windows.Forms.ListView listFiles;
		private System.Windows.Forms.ColumnHeader hdrFileName;
		private System.Windows.Forms.ColumnHeader hdrPartSize;
		private System.Windows.Forms.ColumnHeader hdrFileSize;
		private System.Windows.Forms.ColumnHeader hdrParts;
		private System.Windows.Forms.ColumnHeader hdrOnDisk;
		private System.Windows.Forms.ColumnHeader hdrFileState;

		private delegate void AddMessageProc(string msgNum, string subject, int bytesRecieved, int estimatedSize, string group);
		private delegate void UpdateStatisticsProc(string msgNum, int bytesRecieved);
		private delegate void SetMessageCompleteProc(string msgNum, MessageCompleted spc);
		private delegate void AddFileProc(string fileName, int partSize, int estimatedSize, int numParts, int partsOnDisk);
		private delegate void SetFileCompleteProc(string fileName, MessageCompleted spc, bool SelectFile);

		public MiningLogControl()
		{
			InitializeComponent();
			pendingTimer.Interval = 200;
			pendingTimer.Tick += new EventHandler(RunPending);
			pendingTimer.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				pendingTimer.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.listMessages = new System.Windows.Forms.ListView();
			this.hdrMsgNum = new System.Windows.Forms.ColumnHeader();
			this.hdrSubject = new System.Windows.Forms.ColumnHeader();
			this.hdrReceived = new System.Windows.Forms.ColumnHeader();
			this.hdrMsgSize = new System.Windows.Forms.ColumnHeader();
			this.hdrGroup = new System.Windows.Forms.ColumnHeader();
			this.hdrMsgState = new System.Windows.Forms.ColumnHeader();
			this.splitterLogs = new System.Windows.Forms.Splitter();
			this.listFiles = new System.Windows.Forms.ListView();
			this.hdrFileName = new System.Windows.Forms.ColumnHeader();
			this.hdrPartSize = new System.Windows.Forms.ColumnHeader();
			this.hdrFileSize = new System.Windows.Forms.ColumnHeader();
			this.hdrParts = new System.Windows.Forms.ColumnHeader();
			this.hdrOnDisk = new System.Windows.Forms.ColumnHeader();
			this.hdrFileState = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listMessages
			// 
			this.listMessages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.hdrMsgNum,
																						   this.hdrSubject,
																						   this.hdrReceived,
																						   this.hdrMsgSize,
																						   this.hdrGroup,
																						   this.hdrMsgState});
			this.listMessages.Dock = System.Windows.Forms.DockStyle.Left;
			this.listMessages.FullRowSelect = true;
			this.listMessages.GridLines = true;
			this.listMessages.HideSelection = false;
			this.listMessages.Name = "listMessages";
			this.listMessages.Size = new System.Drawing.Size(392, 204);
			this.listMessages.TabIndex = 0;
			this.listMessages.View = System.Windows.Forms.View.Details;
			this.hdrMsgNum.Text = "Message";
			this.hdrMsgNum.Width = 60;
			this.hdrSubject.Text = "Subject";
			this.hdrSubject.Width = 120;
			this.hdrReceived.Text = "Received";
			this.hdrReceived.Width = 60;
			this.hdrMsgSize.Text = "Size";
			this.hdrMsgSize.Width = 50;
			this.hdrGroup.Text = "Group";
			this.hdrGroup.Width = 80;
			this.hdrMsgState.Text = "State";
			this.hdrMsgState.Width = 50;
			// 
			// splitterLogs
			// 
			this.splitterLogs.Location = new System.Drawing.Point(392, 0);
			this.splitterLogs.Name = "splitterLogs";
			this.splitterLogs.Size = new System.Drawing.Size(3, 204);
			this.splitterLogs.TabIndex = 1;
			this.splitterLogs.TabStop = false;
			// 
			// listFiles
			// 
			this.listFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.hdrFileName,
																						this.hdrPartSize,
																						this.hdrFileSize,
																						this.hdrParts,
																						this.hdrOnDisk,
																						this.hdrFileState});
			this.listFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listFiles.FullRowSelect = true;
			this.listFiles.GridLines = true;
			this.listFiles.HideSelection = false;
			this.listFiles.Name = "listFiles";
			this.listFiles.TabIndex = 2;
			this.listFiles.View = System.Windows.Forms.View.Details;
			this.hdrFileName.Text = "File";
			this.hdrFileName.Width = 130;
			this.hdrPartSize.Text = "Part size";
			this.hdrPartSize.Width = 60;
			this.hdrFileSize.Text = "Size";
			this.hdrFileSize.Width = 60;
			this.hdrParts.Text = "Parts";
			this.hdrParts.Width = 40;
			this.hdrOnDisk.Text = "On disk";
			this.hdrOnDisk.Width = 50;
			this.hdrFileState.Text = "State";
			this.hdrFileState.Width = 50;
			// 
			// MiningLogControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.listFiles,
																		  this.splitterLogs,
																		  this.listMessages});
			this.Name = "MiningLogControl";
			this.Size = new System.Drawing.Size(784, 204);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The workers' calls waiting for the UI thread, each a delegate and its arguments.
		/// </summary>
		private ArrayList pending = new ArrayList();

		/// <summary>
		/// Runs the workers' calls on the UI thread, five times a second.
		/// </summary>
		private Timer pendingTimer = new Timer();

		/// <summary>
		/// Hands the call to the UI thread without making the worker wait; calls made before the
		/// window exists run in place.
		/// </summary>
		private bool OnUiThread(Delegate proc, params object[] args)
		{
			if (!this.InvokeRequired)
				return false;
			lock (pending)
				pending.Add(new object[]{ proc, args });
			return true;
		}

		/// <summary>
		/// Mono's list lays out all of its rows again for each row added; between BeginUpdate and
		/// EndUpdate it does so once for all the calls waiting, and the window has time to paint.
		/// </summary>
		private void RunPending(object sender, EventArgs e)
		{
			object[] calls;
			lock (pending)
			{
				if (pending.Count == 0)
					return;
				calls = pending.ToArray();
				pending.Clear();
			}
			listMessages.BeginUpdate();
			listFiles.BeginUpdate();
			scrolledTo = new Hashtable();
			try
			{
				foreach (object[] call in calls)
					((Delegate)call[0]).DynamicInvoke((object[])call[1]);
			}
			finally
			{
				listFiles.EndUpdate();
				listMessages.EndUpdate();
				Hashtable rows = scrolledTo;
				scrolledTo = null;
				foreach (ListViewItem item in rows.Values)
					ScrollTo(item);
			}
		}

		/// <summary>
		/// The row each list last scrolled to in a batch of RunPending, shown when the batch ends:
		/// a list does not scroll between BeginUpdate and EndUpdate.
		/// </summary>
		private Hashtable scrolledTo = null;

		/// <summary>
		/// Scrolling a list that is not on screen can throw on Mono; the row is there anyway.
		/// </summary>
		private void ScrollTo(ListViewItem item)
		{
			if (scrolledTo != null)
			{
				scrolledTo[item.ListView] = item;
				return;
			}
			try
			{
				item.EnsureVisible();
			}
			catch{}
		}

		/// <summary>
		/// The rows by message number and by file name, so that an update finds its row at once.
		/// </summary>
		private Hashtable messageRows = new Hashtable();
		private Hashtable fileRows = new Hashtable();

		private static void ShowState(ListViewItem item, MessageCompleted spc)
		{
			item.SubItems[item.SubItems.Count - 1].Text = spc.ToString();
			item.ForeColor = spc == MessageCompleted.Ok ? Color.DarkGreen : Color.Red;
		}

		#region IMessagesLog
		public void AddMessage(string msgNum, string subject, int bytesRecieved, int estimatedSize, string group)
		{
			if (OnUiThread(new AddMessageProc(AddMessage), msgNum, subject, bytesRecieved, estimatedSize, group))
				return;
			ListViewItem item = new ListViewItem(new string[]{ msgNum, subject, bytesRecieved.ToString(), estimatedSize.ToString(), group, string.Empty });
			listMessages.Items.Add(item);
			messageRows[msgNum] = item;
			ScrollTo(item);
		}

		public void UpdateStatistics(string msgNum, int bytesRecieved)
		{
			if (OnUiThread(new UpdateStatisticsProc(UpdateStatistics), msgNum, bytesRecieved))
				return;
			ListViewItem item = (ListViewItem)messageRows[msgNum];
			if (item != null)
				item.SubItems[2].Text = bytesRecieved.ToString();
		}

		public void SetMessageComplete(string msgNum, MessageCompleted spc)
		{
			if (OnUiThread(new SetMessageCompleteProc(SetMessageComplete), msgNum, spc))
				return;
			ListViewItem item = (ListViewItem)messageRows[msgNum];
			if (item != null)
				ShowState(item, spc);
		}
		#endregion

		#region IFilesLog
		/// <summary>
		/// A file seen again, as the next part of a multi-part attachment, keeps its row.
		/// </summary>
		public void AddFile(string fileName, int partSize, int estimatedSize, int numParts, int partsOnDisk)
		{
			if (OnUiThread(new AddFileProc(AddFile), fileName, partSize, estimatedSize, numParts, partsOnDisk))
				return;
			string[] cells = new string[]{ fileName, partSize.ToString(), estimatedSize.ToString(), numParts.ToString(), partsOnDisk.ToString(), string.Empty };
			ListViewItem item = (ListViewItem)fileRows[fileName];
			if (item == null)
			{
				item = new ListViewItem(cells);
				listFiles.Items.Add(item);
				fileRows[fileName] = item;
			}
			else
			{
				for (int i = 1; i < cells.Length; i++)
					item.SubItems[i].Text = cells[i];
				item.ForeColor = listFiles.ForeColor;
			}
			ScrollTo(item);
		}

		public void SetFileComplete(string fileName, MessageCompleted spc, bool SelectFile)
		{
			if (OnUiThread(new SetFileCompleteProc(SetFileComplete), fileName, spc, SelectFile))
				return;
			ListViewItem item = (ListViewItem)fileRows[fileName];
			if (item == null)
				return;
			ShowState(item, spc);
			if (SelectFile && spc == MessageCompleted.Ok)
			{
				listFiles.SelectedItems.Clear();
				item.Selected = true;
				TaskInfoForm form = this.FindForm() as TaskInfoForm;
				if (form != null)
					form.ShowPreView(fileName);
			}
		}
		#endregion
	}
}

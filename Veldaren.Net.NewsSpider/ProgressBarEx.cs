/*
 * Draws a ProgressBar over the last column of one ListView row and keeps it in step with a
 * percentage. Update stores the value from any thread. A 50 ms System.Timers.Timer fires on a pool
 * thread and marshals Refresh onto ctrl's thread with Invoke; Refresh writes the text and bar
 * value when the value changed and moves the bar to follow the row and column widths. Close stops
 * the timer and disposes the bar.
 */
using System;
using System.Windows.Forms;
using System.Timers;
using System.Drawing;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class ProgressBarEx 
	{
		private System.Timers.Timer refreshTimer=null;
		private System.Windows.Forms.Control ctrl = null;
		private ProgressBar progressBar=null;
		private ColumnHeader[] columnHdrs=null;
		private ListViewItem holderItem = null;
		private int leftOffset=0;
		private int subIdx = 0;
		
		private int indValue = 0;
		private int indValue_Last = 0;


		public ProgressBarEx(ColumnHeader[] columnHdrs,ListViewItem holderItem,int leftOffset,Control ctrl )
		{
			if(columnHdrs == null || columnHdrs.Length <= 0)
				throw new ArgumentException();
			
			this.ctrl = ctrl;
			// The text and the bar go in the last column; index 0 means the item's own text.
			this.subIdx=columnHdrs.Length-1;
			this.columnHdrs = columnHdrs;
			this.holderItem = holderItem;
			this.leftOffset = leftOffset;

			progressBar = new ProgressBar();
			progressBar.Visible = false;
			progressBar.Name="progressBar";

			//
			// 这一句必须放在后面，因为控件的Name是要求唯一的
			//
			holderItem.ListView.Controls.Add(this.progressBar);

			refreshTimer = new System.Timers.Timer();
			refreshTimer.Interval = 50;
			refreshTimer.Elapsed += new ElapsedEventHandler(RefreshEvent);
			refreshTimer.Start();
		}

		public ProgressBarEx(ColumnHeader[] columnHdrs,ListViewItem holderItem, Control ctrl) : this(columnHdrs,holderItem,0,ctrl)
		{
		}

		public void Close()
		{
			// The bar is closed on the thread that made it; a worker hands the call over.
			if(ctrl.InvokeRequired)
			{
				ctrl.BeginInvoke(new RefreshHandler(Close));
				return;
			}
			try
			{
				refreshTimer.Stop();
				progressBar.Hide();
				progressBar.Dispose();
			}
			catch{}
		}
		private void RefreshEvent(object sender, ElapsedEventArgs evArg)
		{
			// Invoke blocks the timer thread until Refresh has run on ctrl's thread.
			ctrl.Invoke(new RefreshHandler(Refresh));
		}
		public void Refresh()
		{
			try
			{
				if(indValue != indValue_Last )
				{
					// The int is shown with two decimals, so 42 gives "42.00%".
					string sText = string.Format("{0:##0.00}%",indValue);
					if(subIdx == 0)
						holderItem.Text = sText;
					else
						holderItem.SubItems[subIdx].Text = sText;

					progressBar.Value=indValue;
				}
				UpdateLocation();
				 
			}
			catch{}
			// This is recorded even when the writes above throw, so a rejected value is not
			// retried until it changes.
			indValue_Last = indValue;
		}

		private void UpdateLocation()
		{
			try
			{
				int W = 0;
				int H= 0;
				int X = 0;
				int Y = 0;

				// The bar is 8 pixels high and spans the column less leftOffset. X adds the widths
				// of earlier columns to the row's left edge, so columns of 100 and 50 with offset
				// 4 put the bar at 154 plus the row's left.
				W =columnHdrs[subIdx].Width - leftOffset;
				H = 8;

				if(W <= 0)
				{
					progressBar.Visible = false;
					return;
				}
 


				int lvW = holderItem.ListView.ClientSize.Width;
				int lvH = holderItem.ListView.ClientSize.Height;


				for(int i =0;i<subIdx;i++)
					X+=columnHdrs[i].Width;

				X+=leftOffset + holderItem.Bounds.Left;
				Y = holderItem.Bounds.Top + 4;

				// The bar is hidden when the row has scrolled below the visible area or the column
				// starts to the right of it.
				if( Y > holderItem.ListView.ClientRectangle.Height)
				{
					progressBar.Visible = false;
					return;
				}

				if(X > holderItem.ListView.ClientRectangle.Width)
				{
					progressBar.Visible=false;
					return;
				}


				progressBar.Visible = true;
				progressBar.Size = new Size(W,H);
				progressBar.Location = new Point(X,Y);
			}
			catch{}
		}

		public void Update(int indValue)
		{
			// Only values above 100 are clamped; progressBar.Value rejects a negative value inside
			// the try in Refresh.
			indValue = indValue > 100 ? 100 : indValue;
			this.indValue = indValue;
		}

		private delegate void RefreshHandler();
	}
}

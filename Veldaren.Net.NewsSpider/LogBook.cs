/*
 * The log view in the upper part of the Running tasks pane. It lists the notes of the task
 * selected there, one row a note with its time and text, in the note's colour. ShowLog reaches the
 * one view through a static field, so it must be called on the UI thread.
 */
using System;
using System.Windows.Forms;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class LogBook : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListView listNotes;
		private System.Windows.Forms.ColumnHeader hdrTime;
		private System.Windows.Forms.ColumnHeader hdrText;

		/// <summary>
		/// The view ShowLog fills: the last one created.
		/// </summary>
		private static LogBook logBook = null;


		public LogBook()
		{
			InitializeComponent();
			LogBook.logBook = this;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.listNotes = new System.Windows.Forms.ListView();
			this.hdrTime = new System.Windows.Forms.ColumnHeader();
			this.hdrText = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listNotes
			// 
			this.listNotes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.hdrTime,
																						this.hdrText});
			this.listNotes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listNotes.FullRowSelect = true;
			this.listNotes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listNotes.Name = "listNotes";
			this.listNotes.TabIndex = 0;
			this.listNotes.View = System.Windows.Forms.View.Details;
			// 
			// hdrTime
			// 
			this.hdrTime.Text = "Time";
			this.hdrTime.Width = 120;
			// 
			// hdrText
			// 
			this.hdrText.Text = "Task log";
			this.hdrText.Width = 400;
			// 
			// LogBook
			// 
			this.Controls.Add(this.listNotes);
			this.Name = "LogBook";
			this.Size = new System.Drawing.Size(540, 120);
			this.ResumeLayout(false);
		}
		#endregion


		/// <summary>
		/// Replaces what the view shows with the given notes and scrolls to the last one.
		/// </summary>
		internal static void ShowLog( LogNotes logNotes )
		{
			LogBook view = LogBook.logBook;
			if( view == null || logNotes == null )
				return;

			ListView list = view.listNotes;
			list.BeginUpdate();
			list.Items.Clear();
			lock( logNotes.Notes.SyncRoot )
			{
				foreach( Note note in logNotes.Notes )
				{
					ListViewItem item = new ListViewItem( new string[]{ note.TimeStamp.ToString(), note.Text } );
					item.ForeColor = note.NoteColor;
					list.Items.Add( item );
				}
			}
			list.EndUpdate();
			// Scrolling a list that is not on screen can throw on Mono; the rows stay filled.
			try
			{
				if( list.Items.Count > 0 )
					list.EnsureVisible( list.Items.Count - 1 );
			}
			catch{}
		}
	}
}

/*
 * The log of one task: worker threads append notes to it while the task runs, and LogBook reads
 * them on the UI thread. Both sides lock the list itself.
 */
using System;
using System.Collections;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class LogNotes
	{
		private ArrayList notes = new ArrayList();

		internal LogNotes()
		{
		}


		/// <summary>
		/// The notes in the order they were appended; lock it while reading it.
		/// </summary>
		internal ArrayList Notes
		{
			get{ return this.notes; }
		}

		internal void AppendNote( Note note )
		{
			lock( this.notes.SyncRoot )
			{
				this.notes.Add( note );
			}
		}
	}
}

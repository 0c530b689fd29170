/*
 * A ListView whose public Items field hides the base collection and holds lvGroupItem entries.
 * Rows are created lazily from it. A 50 ms timer fires on a worker thread and marshals to the UI
 * thread with Invoke. The UI thread then adds rows until about 200 exist past the top visible row,
 * so a large group list fills in as it scrolls. Row icons 22 and 23 mirror each entry's checked
 * state.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	public class advListView : System.Windows.Forms.ListView
	{
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The new keyword hides ListView.Items. Code that calls this type adds lvGroupItem objects
		/// here, while base.Items holds only the rows created so far.
		/// </summary>
		public new ArrayList Items = new ArrayList();
		/// <summary>
		/// The Elapsed event of System.Timers.Timer runs on a thread-pool thread, which is why
		/// update goes through Invoke.
		/// </summary>
		private System.Timers.Timer listUpdate = new System.Timers.Timer(50);
		public advListView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			listUpdate.AutoReset = true;
			listUpdate.Elapsed += new ElapsedEventHandler(update);
			listUpdate.Start();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The timer is stopped even when disposing is false, so no more ticks reach a
			// destroyed control.
			listUpdate.Stop();
			listUpdate.Dispose();
			if( disposing )
			{
				if (components != null) 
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
		}
		#endregion

		private delegate void ProcPtr();
		private void update(object sender, ElapsedEventArgs e)
		{
			Invoke(new ProcPtr(safeUpdate));

		}
		private void safeUpdate()
		{
			try
			{
			// Rows are added only while the top visible row is within 200 of the end of the
			// created rows. For example, with 1000 entries and the top row at 0, the first tick
			// adds rows 0 to 199. Later ticks add nothing until the top row passes 0 (for instance
			// at 50, where 50 + 200 > 200), which adds rows 200 to 249.
			if(Items.Count > 0 && Items.Count > base.Items.Count)
			{
				if(this.TopItem == null || this.TopItem.Index+200 > base.Items.Count)
				{
					int position = this.TopItem == null?0:this.TopItem.Index;
					for(int x = base.Items.Count; x < Math.Min(Items.Count, position+200); x++)
					{
						lvGroupItem tmp = (lvGroupItem)Items[x];
						ListViewItem item = new ListViewItem(tmp.gi.GroupName);
						// The second column shows LastKnown minus FirstKnown, or 0 when LastKnown
						// is not greater.
						item.SubItems.Add((tmp.gi.LastKnown>tmp.gi.FirstKnown?(tmp.gi.LastKnown - tmp.gi.FirstKnown):0).ToString());
						item.Tag = tmp.gi;
						if(tmp._checked)
						{
							item.ImageIndex = 22;
							item.Checked = true;
						}
						else
						{
							item.ImageIndex = 23;
							item.Checked = false;
						}
						base.Items.Add(item);
					}
				}
			}
			}
			catch(Exception)
			{}
		}
		public void updateItem(int idx)
		{

			// Rows not created yet are skipped. safeUpdate later reads _checked when it builds
			// them, so they still come out right.
			if(
				base.Items.Count > idx
				&&
				Items.Count > idx
				)
			{
				if(((lvGroupItem)Items[idx])._checked)
				{
					base.Items[idx].ImageIndex = 22;
					base.Items[idx].Checked = true;
				}
				else
				{
					base.Items[idx].ImageIndex = 23;
					base.Items[idx].Checked = false;
				}
			}
		}

        public void clearItems()
        {
            // A new list is assigned rather than clearing the old one, and the created rows are
            // cleared, so the next ticks start from zero.
            Items = new ArrayList();
            base.Items.Clear();
        }
	}
}

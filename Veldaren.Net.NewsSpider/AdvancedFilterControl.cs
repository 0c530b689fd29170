/*
 * Edits an ordered list of Filter objects, shown one per row with icon 0 for include and icon 1
 * for exclude. lstFilters and lstMain.Items are kept parallel by index, so every insert or remove
 * touches both at the same position. Text filters are typed straight into the row label. Regex
 * filters are built in the VisualRegExpMaker dialog, and their XML is kept in BinObj. A filter
 * with a null BinObj counts as text, and any other value counts as a regex. Selection decides
 * which buttons are enabled.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Veldaren.Net.NewsSpider
{
	internal sealed class AdvancedFilterControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox grpChange;
		private System.Windows.Forms.ListView lstMain;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnChangeValue;
		private System.Windows.Forms.Button btnChangeOperator;
		private System.Windows.Forms.ColumnHeader columnHeaderNames;
		private System.Windows.Forms.ImageList imgList;
		private System.Windows.Forms.GroupBox grpInsert;
		private System.Windows.Forms.Button btnInsertRegex;
		private System.Windows.Forms.Button btnInsertName;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Row i of lstMain always describes lstFilters[i]. Handlers look up the filter by the
		/// selected row's Index, so this alignment must hold.
		/// </summary>
		private System.Collections.ArrayList lstFilters = new ArrayList();
		
		public AdvancedFilterControl ()
		{
			InitializeComponent ();

			// UseFilter first enables every button, then the handler turns the change and remove
			// buttons back off, leaving only the insert buttons until a row is selected.
			UseFilter = true;
			chkUseFilter_CheckedChanged(null, null);
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}
		
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AdvancedFilterControl));
            this.grpChange = new System.Windows.Forms.GroupBox();
            this.btnChangeOperator = new System.Windows.Forms.Button();
            this.btnChangeValue = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lstMain = new System.Windows.Forms.ListView();
            this.columnHeaderNames = new System.Windows.Forms.ColumnHeader();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.grpInsert = new System.Windows.Forms.GroupBox();
            this.btnInsertRegex = new System.Windows.Forms.Button();
            this.btnInsertName = new System.Windows.Forms.Button();
            this.grpChange.SuspendLayout();
            this.grpInsert.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpChange
            // 
            this.grpChange.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.btnChangeOperator,
                                                                                    this.btnChangeValue});
            this.grpChange.Location = new System.Drawing.Point(188, 104);
            this.grpChange.Name = "grpChange";
            this.grpChange.Size = new System.Drawing.Size(72, 72);
            this.grpChange.TabIndex = 5;
            this.grpChange.TabStop = false;
            this.grpChange.Text = "Change";
            // 
            // btnChangeOperator
            // 
            this.btnChangeOperator.Enabled = false;
            this.btnChangeOperator.Location = new System.Drawing.Point(4, 44);
            this.btnChangeOperator.Name = "btnChangeOperator";
            this.btnChangeOperator.Size = new System.Drawing.Size(64, 24);
            this.btnChangeOperator.TabIndex = 5;
            this.btnChangeOperator.Text = "&Operator";
            this.btnChangeOperator.Click += new System.EventHandler(this.btnChangeOperator_Click);
            // 
            // btnChangeValue
            // 
            this.btnChangeValue.Enabled = false;
            this.btnChangeValue.Location = new System.Drawing.Point(4, 16);
            this.btnChangeValue.Name = "btnChangeValue";
            this.btnChangeValue.Size = new System.Drawing.Size(64, 24);
            this.btnChangeValue.TabIndex = 4;
            this.btnChangeValue.Text = "&Value";
            this.btnChangeValue.Click += new System.EventHandler(this.btnChangeValue_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Enabled = false;
            this.btnRemove.Location = new System.Drawing.Point(188, 204);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(72, 24);
            this.btnRemove.TabIndex = 2;
            this.btnRemove.Text = "&Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lstMain
            // 
            this.lstMain.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                      this.columnHeaderNames});
            this.lstMain.Enabled = false;
            this.lstMain.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.lstMain.FullRowSelect = true;
            this.lstMain.GridLines = true;
            this.lstMain.HideSelection = false;
            this.lstMain.LabelEdit = true;
            this.lstMain.Location = new System.Drawing.Point(4, 4);
            this.lstMain.Name = "lstMain";
            this.lstMain.Size = new System.Drawing.Size(180, 236);
            this.lstMain.SmallImageList = this.imgList;
            this.lstMain.TabIndex = 1;
            this.lstMain.View = System.Windows.Forms.View.Details;
            this.lstMain.DoubleClick += new System.EventHandler(this.lstMain_DoubleClick);
            this.lstMain.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lstMain_AfterLabelEdit);
            this.lstMain.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lstMain_BeforeLabelEdit);
            this.lstMain.SelectedIndexChanged += new System.EventHandler(this.lstMain_SelectedIndexChanged);
            // 
            // columnHeaderNames
            // 
            this.columnHeaderNames.Text = "Filter patterns";
            this.columnHeaderNames.Width = 160;
            // 
            // imgList
            // 
            this.imgList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imgList.ImageSize = new System.Drawing.Size(16, 16);
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // grpInsert
            // 
            this.grpInsert.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.btnInsertRegex,
                                                                                    this.btnInsertName});
            this.grpInsert.Location = new System.Drawing.Point(188, 12);
            this.grpInsert.Name = "grpInsert";
            this.grpInsert.Size = new System.Drawing.Size(72, 72);
            this.grpInsert.TabIndex = 7;
            this.grpInsert.TabStop = false;
            this.grpInsert.Text = "Insert new";
            // 
            // btnInsertRegex
            // 
            this.btnInsertRegex.Location = new System.Drawing.Point(4, 44);
            this.btnInsertRegex.Name = "btnInsertRegex";
            this.btnInsertRegex.Size = new System.Drawing.Size(64, 24);
            this.btnInsertRegex.TabIndex = 1;
            this.btnInsertRegex.Text = "Reg&ex";
            this.btnInsertRegex.Click += new System.EventHandler(this.btnInsertRegex_Click);
            // 
            // btnInsertName
            // 
            this.btnInsertName.Location = new System.Drawing.Point(4, 16);
            this.btnInsertName.Name = "btnInsertName";
            this.btnInsertName.Size = new System.Drawing.Size(64, 24);
            this.btnInsertName.TabIndex = 0;
            this.btnInsertName.Text = "&Text";
            this.btnInsertName.Click += new System.EventHandler(this.btnInsertName_Click);
            // 
            // AdvancedFilterControl
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.grpInsert,
                                                                          this.grpChange,
                                                                          this.btnRemove,
                                                                          this.lstMain});
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.Name = "AdvancedFilterControl";
            this.Size = new System.Drawing.Size(260, 244);
            this.grpChange.ResumeLayout(false);
            this.grpInsert.ResumeLayout(false);
            this.ResumeLayout(false);
        }

		internal bool UseFilter
		{
			get
			{
				// The getter ignores what was set and always returns true.
				return true;
			}
			set
			{
				EnableAllButtons (value);
				if (value)
				{
					btnInsertName.Enabled = true;
					btnInsertRegex.Enabled = true;
				}
			}
		}

		internal Filter[] LoadedFilter
		{
			get 
			{
				// Copies the list into a new array, so resizing the returned array leaves the
				// control's list alone. The Filter objects themselves are shared, not copied.
				Filter[] returnFilter = new Filter[lstFilters.Count];
				int index = 0;
				foreach (Filter ft in lstFilters)
				{
					returnFilter[index++] = ft;
				}
				return returnFilter;
			}
			set 
			{	
				// The setter replaces the whole list. Both collections are cleared before
				// rebuilding so their indexes stay aligned.
				lstMain.Items.Clear ();
				lstFilters.Clear ();

				Filter[] tempFilters = value;
				ListViewItem lItem;
				
				foreach (Filter ft in tempFilters)
				{
					lItem = new ListViewItem ();
					lItem.Text = ft.ScreenName;
					lItem.ImageIndex = ft.Include ? 0 : 1;
					lstFilters.Add (ft);
					lstMain.Items.Add (lItem);
				}
			}
		}

		/// <summary>
		/// Only hdrName is used. It becomes the column header text, and the other two arguments are
		/// ignored.
		/// </summary>
		internal void SetGuiSpecializer (string grpName, string chkName, string hdrName)
		{
			columnHeaderNames.Text = hdrName;
		}

		private void btnInsertRegex_Click(object sender, System.EventArgs e)
		{
			VisualRegExp.VisualRegExpMaker theForm = new VisualRegExp.VisualRegExpMaker ();
			VisualRegExp.IRegExpMgr myInterface = theForm;
			theForm.ShowDialog (this);
			if (myInterface.Accepted)
			{
				Filter ft = new Filter ();
				ft.BinObj = myInterface.XmlData;

				// Control characters are turned into their escape text so the pattern fits on one
				// row. For example, a regex containing a real newline between a and b is shown as
				// the four characters a\nb.
				string tempScreen = myInterface.RegExpData.Replace ("\n", @"\n");
				tempScreen = tempScreen.Replace ("\t", @"\t");
				tempScreen = tempScreen.Replace ("\r", @"\r");

				ft.ScreenName = tempScreen;
				ft.Include = true;
				ListViewItem lItem = new ListViewItem ();
				lItem.ImageIndex = 0;
				lItem.Text = ft.ScreenName;

				// New filters go to the top of both lists at index 0, which keeps them parallel.
				lstFilters.Insert (0, ft);
				lstMain.Items.Insert (0, lItem);
			}
			theForm.Dispose ();
		}

		private void btnInsertName_Click(object sender, System.EventArgs e)
		{
			ListViewItem lItem = new ListViewItem ();
			lItem.ImageIndex = 0;
			// The text filter starts empty. BeginEdit opens the row label for typing, and
			// lstMain_AfterLabelEdit copies the typed text into ScreenName.
			lItem.Text = string.Empty;

			Filter ft = new Filter ();
			ft.Include = true;
			ft.ScreenName = string.Empty;

			lstMain.Items.Insert (0, lItem);
			lstFilters.Insert (0, ft);
			
			lItem.BeginEdit ();

		}

		private void btnChangeOperator_Click(object sender, System.EventArgs e)
		{
			ListView.SelectedListViewItemCollection myColl = lstMain.SelectedItems;

			if ((myColl != null) && (myColl.Count > 0))
			{
				// Only the first selected row is changed. Include is flipped, and the icon is
				// updated to match.
				int Index = myColl [0].Index;
				Filter ft = (Filter) lstFilters [Index];
				ft.Include = !(ft.Include);
				
				myColl [0].ImageIndex = ft.Include ? 0 : 1;
			}
		}

		private void btnChangeValue_Click(object sender, System.EventArgs e)
		{
			ChangeItem ();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if ((lstMain.SelectedItems != null) && (lstMain.SelectedItems.Count > 0))
			{
				ListViewItem lItem = lstMain.SelectedItems [0];
				int index = lItem.Index;
				// The same index is removed from both collections so later rows stay aligned.
				lstMain.Items.RemoveAt (index);
				lstFilters.RemoveAt (index);
			}
		}

		private void lstMain_DoubleClick(object sender, System.EventArgs e)
		{
			ChangeItem ();
		}

		private void ChangeItem ()
		{
			ListView.SelectedListViewItemCollection myColl = lstMain.SelectedItems;

			if ((myColl != null) && (myColl.Count > 0))
			{
				int Index = myColl [0].Index;
				Filter ft = (Filter) lstFilters [Index];
				// A null BinObj marks a text filter, which is edited in place. Any other value is
				// regex XML, which is reopened in the dialog.
				if (ft.BinObj == null)
				{
					ChangeTextItem (ft, myColl [0]);
				}
				else
				{
					ChangeRegexItem (ft, myColl [0]);
				}
			}	
		}

		private void ChangeRegexItem (Filter ft, ListViewItem lItem)
		{
			VisualRegExp.VisualRegExpMaker theForm = new VisualRegExp.VisualRegExpMaker ();
			VisualRegExp.IRegExpMgr myInterface = theForm;

			// The dialog is preloaded with the stored XML. If it is cancelled, the filter and row
			// stay unchanged.
			myInterface.XmlData = (string) ft.BinObj;

			theForm.ShowDialog (this);
			if (myInterface.Accepted)
			{
				ft.BinObj = myInterface.XmlData;

				string tempScreen = myInterface.RegExpData.Replace ("\n", @"\n");
				tempScreen = tempScreen.Replace ("\t", @"\t");
				tempScreen = tempScreen.Replace ("\r", @"\r");
				ft.ScreenName = tempScreen;
				
				lItem.Text = tempScreen;
			}
			theForm.Dispose ();
		}
		
		private void ChangeTextItem (Filter ft, ListViewItem lItem)
		{
			lItem.BeginEdit ();
		}

		private void lstMain_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			// e.Item is the row index, which is also the index into lstFilters. A cancelled or
			// unchanged edit gives a null label and keeps the row's text.
			int Index = e.Item;
			Filter ft = (Filter) lstFilters [Index];
			if (e.Label != null)
				ft.ScreenName = e.Label;
		}

		private void chkUseFilter_CheckedChanged(object sender, System.EventArgs e)
		{
			// useFilter is fixed to true, so this only enables the list, disables every button
			// that needs a selection, and re-enables the two insert buttons.
			bool useFilter = true;

			lstMain.Enabled = useFilter;

			EnableAllButtons (false);
			btnInsertName.Enabled = useFilter;
			btnInsertRegex.Enabled = useFilter;
		}

		private void EnableAllButtons (bool enabled)
		{
			btnInsertName.Enabled = enabled;
			btnInsertRegex.Enabled = enabled;
			btnChangeOperator.Enabled = enabled;
			btnChangeValue.Enabled = enabled;
			btnRemove.Enabled = enabled;
		}

		private void lstMain_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListView.SelectedListViewItemCollection myColl = lstMain.SelectedItems;

			if ((myColl != null) && (myColl.Count > 0))
			{
				// With a row selected, every button is enabled. With none, only the insert buttons
				// stay on, because change and remove need a target.
				EnableAllButtons (true);
			}
			else
			{
				EnableAllButtons (false);
				btnInsertName.Enabled = true;
				btnInsertRegex.Enabled = true;
			}
		}

		private void lstMain_BeforeLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			int index = e.Item;
			// A negative index has no filter, so it is skipped.
			if (index < 0) return;
			Filter ft = (Filter) lstFilters [index];
			// Regex rows cannot be edited as text, because their label is derived from the regex,
			// and editing it would break that link.
			if (ft.BinObj != null)
				e.CancelEdit = true;
		}
	}
}

/*
 * Lets the user build or edit one regular-expression element, which is a word, a character range,
 * a character list or a number, held as a WType. The caller sets RangeOnlyMode, then calls
 * LoadEmptyElement or LoadElement. The type combo then decides which tab page is shown, sets
 * currentExprType and enables or disables the quantifier controls. Closing the form asks whether
 * to save. On Yes with valid input, SaveData replaces wordType with a new element built from the
 * controls and sets accepted, after which the caller reads Word, Data or ScreenName.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Veldaren.VisualRegExp
{
	internal class RegExpWordWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabWords;
		private System.Windows.Forms.GroupBox grpBoxReType;
		private System.Windows.Forms.ComboBox cmbReType;
		private System.Windows.Forms.GroupBox grpAlignment;
		private System.Windows.Forms.ComboBox cmbAlignment;
		private System.Windows.Forms.TabPage tabWord;
		private System.Windows.Forms.TabPage tabXSeq;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cmbQty;
		private System.Windows.Forms.TabPage tabXList;
		private System.Windows.Forms.TabPage tabNumber;
		private System.Windows.Forms.TextBox txtFrom;
		private System.Windows.Forms.TextBox txtTo;
		private System.Windows.Forms.GroupBox grpQty;
		private System.Windows.Forms.TextBox txtWord;
		private System.Windows.Forms.TextBox txtLChr;
		private System.Windows.Forms.TextBox txtFChr;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cmbChrs;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button btnInsert;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.TextBox txtChr;
		private System.Windows.Forms.GroupBox grpUDefNumber;
		private System.Windows.Forms.RadioButton rbtnInteger;
		private System.Windows.Forms.RadioButton rbtnUDefNum;
		private System.Windows.Forms.TextBox txtUDefNum;
		private System.Windows.Forms.RadioButton rbtnFloat;
		private System.Windows.Forms.TextBox txtStatus;

		/// <summary>
		/// Drives both IsNoMistakes and SaveData; it changes only inside
		/// cmbReType_SelectedIndexChanged, so the visible tab and this value stay in step.
		/// </summary>
		private ReType currentExprType = ReType.Word;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		//=======================================================
		private bool accepted = false;
		/// <summary>
		/// Holds the element passed to LoadEmptyElement or LoadElement until SaveData swaps in a
		/// freshly built one; ScreenName, Data and Word all read it.
		/// </summary>
		private WType wordType = null;
		/// <summary>
		/// When true, choosing Word or Number in the type combo is redirected to the range entry;
		/// the list entry is still allowed.
		/// </summary>
		private bool isRangeOnly = false;

		//=======================================================
		#region Constructors
		public RegExpWordWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion
		#region "Hide" methods Designer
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
			this.tabWords = new System.Windows.Forms.TabControl();
			this.tabWord = new System.Windows.Forms.TabPage();
			this.txtWord = new System.Windows.Forms.TextBox();
			this.tabXList = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnInsert = new System.Windows.Forms.Button();
			this.txtChr = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cmbChrs = new System.Windows.Forms.ComboBox();
			this.tabXSeq = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtLChr = new System.Windows.Forms.TextBox();
			this.txtFChr = new System.Windows.Forms.TextBox();
			this.tabNumber = new System.Windows.Forms.TabPage();
			this.grpUDefNumber = new System.Windows.Forms.GroupBox();
			this.rbtnUDefNum = new System.Windows.Forms.RadioButton();
			this.txtUDefNum = new System.Windows.Forms.TextBox();
			this.rbtnFloat = new System.Windows.Forms.RadioButton();
			this.rbtnInteger = new System.Windows.Forms.RadioButton();
			this.cmbReType = new System.Windows.Forms.ComboBox();
			this.grpBoxReType = new System.Windows.Forms.GroupBox();
			this.grpAlignment = new System.Windows.Forms.GroupBox();
			this.cmbAlignment = new System.Windows.Forms.ComboBox();
			this.grpQty = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtTo = new System.Windows.Forms.TextBox();
			this.txtFrom = new System.Windows.Forms.TextBox();
			this.cmbQty = new System.Windows.Forms.ComboBox();
			this.txtStatus = new System.Windows.Forms.TextBox();
			this.tabWords.SuspendLayout();
			this.tabWord.SuspendLayout();
			this.tabXList.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabXSeq.SuspendLayout();
			this.tabNumber.SuspendLayout();
			this.grpUDefNumber.SuspendLayout();
			this.grpBoxReType.SuspendLayout();
			this.grpAlignment.SuspendLayout();
			this.grpQty.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabWords
			// 
			this.tabWords.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabWords.Controls.Add(this.tabWord);
			this.tabWords.Controls.Add(this.tabXList);
			this.tabWords.Controls.Add(this.tabXSeq);
			this.tabWords.Controls.Add(this.tabNumber);
			this.tabWords.Location = new System.Drawing.Point(4, 196);
			this.tabWords.Multiline = true;
			this.tabWords.Name = "tabWords";
			this.tabWords.SelectedIndex = 0;
			this.tabWords.Size = new System.Drawing.Size(284, 112);
			this.tabWords.TabIndex = 0;
			// 
			// tabWord
			// 
			this.tabWord.Controls.Add(this.txtWord);
			this.tabWord.Location = new System.Drawing.Point(4, 4);
			this.tabWord.Name = "tabWord";
			this.tabWord.Size = new System.Drawing.Size(276, 82);
			this.tabWord.TabIndex = 0;
			this.tabWord.Text = "Word";
			// 
			// txtWord
			// 
			this.txtWord.Location = new System.Drawing.Point(8, 12);
			this.txtWord.Name = "txtWord";
			this.txtWord.Size = new System.Drawing.Size(260, 24);
			this.txtWord.TabIndex = 0;
			this.txtWord.Text = "";
			// 
			// tabXList
			// 
			this.tabXList.Controls.Add(this.groupBox1);
			this.tabXList.Controls.Add(this.label5);
			this.tabXList.Controls.Add(this.cmbChrs);
			this.tabXList.Location = new System.Drawing.Point(4, 4);
			this.tabXList.Name = "tabXList";
			this.tabXList.Size = new System.Drawing.Size(276, 82);
			this.tabXList.TabIndex = 1;
			this.tabXList.Text = "X-List";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.btnDelete);
			this.groupBox1.Controls.Add(this.btnInsert);
			this.groupBox1.Controls.Add(this.txtChr);
			this.groupBox1.Location = new System.Drawing.Point(4, 28);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(268, 48);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "List management:";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(12, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(48, 16);
			this.label6.TabIndex = 3;
			this.label6.Text = "Char.:";
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(204, 20);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(60, 24);
			this.btnDelete.TabIndex = 2;
			this.btnDelete.Text = "&Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnInsert
			// 
			this.btnInsert.Location = new System.Drawing.Point(136, 20);
			this.btnInsert.Name = "btnInsert";
			this.btnInsert.Size = new System.Drawing.Size(60, 24);
			this.btnInsert.TabIndex = 1;
			this.btnInsert.Text = "&Insert";
			this.btnInsert.Click += new System.EventHandler(this.btnInsert_Click);
			// 
			// txtChr
			// 
			this.txtChr.Location = new System.Drawing.Point(68, 20);
			this.txtChr.MaxLength = 1;
			this.txtChr.Name = "txtChr";
			this.txtChr.Size = new System.Drawing.Size(60, 24);
			this.txtChr.TabIndex = 0;
			this.txtChr.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(92, 8);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(120, 20);
			this.label5.TabIndex = 1;
			this.label5.Text = "List of characters:";
			// 
			// cmbChrs
			// 
			this.cmbChrs.Location = new System.Drawing.Point(216, 4);
			this.cmbChrs.Name = "cmbChrs";
			this.cmbChrs.Size = new System.Drawing.Size(56, 25);
			this.cmbChrs.Sorted = true;
			this.cmbChrs.TabIndex = 0;
			this.cmbChrs.SelectedIndexChanged += new System.EventHandler(this.cmbChrs_SelectedIndexChanged);
			// 
			// tabXSeq
			// 
			this.tabXSeq.Controls.Add(this.label4);
			this.tabXSeq.Controls.Add(this.label3);
			this.tabXSeq.Controls.Add(this.txtLChr);
			this.tabXSeq.Controls.Add(this.txtFChr);
			this.tabXSeq.Location = new System.Drawing.Point(4, 4);
			this.tabXSeq.Name = "tabXSeq";
			this.tabXSeq.Size = new System.Drawing.Size(276, 82);
			this.tabXSeq.TabIndex = 2;
			this.tabXSeq.Text = "X-Range";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(40, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 20);
			this.label4.TabIndex = 3;
			this.label4.Text = "Last character:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(40, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(104, 20);
			this.label3.TabIndex = 2;
			this.label3.Text = "First character:";
			// 
			// txtLChr
			// 
			this.txtLChr.Location = new System.Drawing.Point(160, 44);
			this.txtLChr.MaxLength = 1;
			this.txtLChr.Name = "txtLChr";
			this.txtLChr.Size = new System.Drawing.Size(40, 24);
			this.txtLChr.TabIndex = 1;
			this.txtLChr.Text = "";
			// 
			// txtFChr
			// 
			this.txtFChr.Location = new System.Drawing.Point(160, 12);
			this.txtFChr.MaxLength = 1;
			this.txtFChr.Name = "txtFChr";
			this.txtFChr.Size = new System.Drawing.Size(40, 24);
			this.txtFChr.TabIndex = 0;
			this.txtFChr.Text = "";
			// 
			// tabNumber
			// 
			this.tabNumber.Controls.Add(this.grpUDefNumber);
			this.tabNumber.Location = new System.Drawing.Point(4, 4);
			this.tabNumber.Name = "tabNumber";
			this.tabNumber.Size = new System.Drawing.Size(276, 82);
			this.tabNumber.TabIndex = 3;
			this.tabNumber.Text = "Number";
			// 
			// grpUDefNumber
			// 
			this.grpUDefNumber.Controls.Add(this.rbtnUDefNum);
			this.grpUDefNumber.Controls.Add(this.txtUDefNum);
			this.grpUDefNumber.Controls.Add(this.rbtnFloat);
			this.grpUDefNumber.Controls.Add(this.rbtnInteger);
			this.grpUDefNumber.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.grpUDefNumber.Location = new System.Drawing.Point(4, 0);
			this.grpUDefNumber.Name = "grpUDefNumber";
			this.grpUDefNumber.Size = new System.Drawing.Size(268, 80);
			this.grpUDefNumber.TabIndex = 1;
			this.grpUDefNumber.TabStop = false;
			this.grpUDefNumber.Text = "Numbers";
			// 
			// rbtnUDefNum
			// 
			this.rbtnUDefNum.Checked = true;
			this.rbtnUDefNum.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbtnUDefNum.Location = new System.Drawing.Point(8, 20);
			this.rbtnUDefNum.Name = "rbtnUDefNum";
			this.rbtnUDefNum.Size = new System.Drawing.Size(112, 16);
			this.rbtnUDefNum.TabIndex = 4;
			this.rbtnUDefNum.TabStop = true;
			this.rbtnUDefNum.Text = "User defined";
			this.rbtnUDefNum.CheckedChanged += new System.EventHandler(this.rbtnUDefNum_CheckedChanged);
			// 
			// txtUDefNum
			// 
			this.txtUDefNum.Location = new System.Drawing.Point(128, 12);
			this.txtUDefNum.Name = "txtUDefNum";
			this.txtUDefNum.Size = new System.Drawing.Size(132, 24);
			this.txtUDefNum.TabIndex = 3;
			this.txtUDefNum.Text = "";
			// 
			// rbtnFloat
			// 
			this.rbtnFloat.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbtnFloat.Location = new System.Drawing.Point(8, 52);
			this.rbtnFloat.Name = "rbtnFloat";
			this.rbtnFloat.Size = new System.Drawing.Size(120, 16);
			this.rbtnFloat.TabIndex = 5;
			this.rbtnFloat.Text = "Any float";
			this.rbtnFloat.CheckedChanged += new System.EventHandler(this.rbtnFloat_CheckedChanged);
			// 
			// rbtnInteger
			// 
			this.rbtnInteger.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbtnInteger.Location = new System.Drawing.Point(132, 52);
			this.rbtnInteger.Name = "rbtnInteger";
			this.rbtnInteger.Size = new System.Drawing.Size(116, 16);
			this.rbtnInteger.TabIndex = 0;
			this.rbtnInteger.Text = "Any integer";
			this.rbtnInteger.CheckedChanged += new System.EventHandler(this.rbtnInteger_CheckedChanged);
			// 
			// cmbReType
			// 
			this.cmbReType.Items.AddRange(new object[] {
														   "Word or sequence of characters",
														   "Exclusive range of characters",
														   "Exclusive list of characters",
														   "Number"});
			this.cmbReType.Location = new System.Drawing.Point(12, 20);
			this.cmbReType.Name = "cmbReType";
			this.cmbReType.Size = new System.Drawing.Size(264, 25);
			this.cmbReType.TabIndex = 1;
			this.cmbReType.Text = "Word or sequence of characters";
			this.cmbReType.SelectedIndexChanged += new System.EventHandler(this.cmbReType_SelectedIndexChanged);
			// 
			// grpBoxReType
			// 
			this.grpBoxReType.Controls.Add(this.cmbReType);
			this.grpBoxReType.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.grpBoxReType.Location = new System.Drawing.Point(4, 4);
			this.grpBoxReType.Name = "grpBoxReType";
			this.grpBoxReType.Size = new System.Drawing.Size(284, 52);
			this.grpBoxReType.TabIndex = 1;
			this.grpBoxReType.TabStop = false;
			this.grpBoxReType.Text = "Expression type";
			// 
			// grpAlignment
			// 
			this.grpAlignment.Controls.Add(this.cmbAlignment);
			this.grpAlignment.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.grpAlignment.Location = new System.Drawing.Point(4, 60);
			this.grpAlignment.Name = "grpAlignment";
			this.grpAlignment.Size = new System.Drawing.Size(284, 52);
			this.grpAlignment.TabIndex = 2;
			this.grpAlignment.TabStop = false;
			this.grpAlignment.Text = "Expression Alignment";
			// 
			// cmbAlignment
			// 
			this.cmbAlignment.Items.AddRange(new object[] {
															  "Non-Aligned",
															  "Left",
															  "Complete",
															  "Right"});
			this.cmbAlignment.Location = new System.Drawing.Point(12, 20);
			this.cmbAlignment.Name = "cmbAlignment";
			this.cmbAlignment.Size = new System.Drawing.Size(264, 25);
			this.cmbAlignment.TabIndex = 0;
			this.cmbAlignment.Text = "Non-Aligned";
			// 
			// grpQty
			// 
			this.grpQty.Controls.Add(this.label2);
			this.grpQty.Controls.Add(this.label1);
			this.grpQty.Controls.Add(this.txtTo);
			this.grpQty.Controls.Add(this.txtFrom);
			this.grpQty.Controls.Add(this.cmbQty);
			this.grpQty.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.grpQty.Location = new System.Drawing.Point(4, 112);
			this.grpQty.Name = "grpQty";
			this.grpQty.Size = new System.Drawing.Size(284, 80);
			this.grpQty.TabIndex = 3;
			this.grpQty.TabStop = false;
			this.grpQty.Text = "Quantifiers";
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label2.Location = new System.Drawing.Point(156, 52);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(52, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "To (M):";
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Location = new System.Drawing.Point(12, 52);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "From (N):";
			// 
			// txtTo
			// 
			this.txtTo.Enabled = false;
			this.txtTo.Location = new System.Drawing.Point(216, 48);
			this.txtTo.Name = "txtTo";
			this.txtTo.Size = new System.Drawing.Size(56, 24);
			this.txtTo.TabIndex = 2;
			this.txtTo.Text = "";
			// 
			// txtFrom
			// 
			this.txtFrom.Enabled = false;
			this.txtFrom.Location = new System.Drawing.Point(88, 48);
			this.txtFrom.Name = "txtFrom";
			this.txtFrom.Size = new System.Drawing.Size(56, 24);
			this.txtFrom.TabIndex = 1;
			this.txtFrom.Text = "";
			// 
			// cmbQty
			// 
			this.cmbQty.Enabled = false;
			this.cmbQty.Items.AddRange(new object[] {
														"Zero or more matches",
														"One or more matches",
														"Zero or one matches",
														"At least N matches",
														"At least N, but no more than M"});
			this.cmbQty.Location = new System.Drawing.Point(12, 20);
			this.cmbQty.Name = "cmbQty";
			this.cmbQty.Size = new System.Drawing.Size(264, 25);
			this.cmbQty.TabIndex = 0;
			this.cmbQty.SelectedIndexChanged += new System.EventHandler(this.cmbQty_SelectedIndexChanged);
			// 
			// txtStatus
			// 
			this.txtStatus.BackColor = System.Drawing.SystemColors.Control;
			this.txtStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtStatus.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.txtStatus.ForeColor = System.Drawing.Color.Red;
			this.txtStatus.Location = new System.Drawing.Point(4, 312);
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.ReadOnly = true;
			this.txtStatus.Size = new System.Drawing.Size(284, 23);
			this.txtStatus.TabIndex = 4;
			this.txtStatus.Text = "";
			// 
			// RegExpWordWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 17);
			this.ClientSize = new System.Drawing.Size(290, 338);
			this.Controls.Add(this.txtStatus);
			this.Controls.Add(this.grpQty);
			this.Controls.Add(this.grpAlignment);
			this.Controls.Add(this.grpBoxReType);
			this.Controls.Add(this.tabWords);
			this.Font = new System.Drawing.Font("Comic Sans MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "RegExpWordWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Insert Expression";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.RegExpWordWindow_Closing);
			this.tabWords.ResumeLayout(false);
			this.tabWord.ResumeLayout(false);
			this.tabXList.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tabXSeq.ResumeLayout(false);
			this.tabNumber.ResumeLayout(false);
			this.grpUDefNumber.ResumeLayout(false);
			this.grpBoxReType.ResumeLayout(false);
			this.grpAlignment.ResumeLayout(false);
			this.grpQty.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region Events Handlers
		//==========================================================
		private void cmbReType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Resetting to index 0 fires cmbQty_SelectedIndexChanged, which clears and disables
			// From/To before the new type sets its own quantifier.
			cmbQty.SelectedIndex = 0;
			switch(cmbReType.SelectedIndex){
				case(0): //Word
					// In range-only mode this assigns index 1, which raises SelectedIndexChanged
					// again and re-enters this handler through the range case.
					if(!isRangeOnly)
					{
						currentExprType = ReType.Word;
						Show_DefWordTab();
						// Word and Number get a fixed OneOrMore in SaveData, so the disabled
						// quantifier combo is shown blank.
						cmbQty.Text = String.Empty;
					}
					else
						cmbReType.SelectedIndex = 1;
					break;
				case(1): //ExclRange
					currentExprType = ReType.xSeqChars;
					Show_DefXRangeTab();
					// Range and list elements start at "One or more matches"; Quant maps index 1
					// to OneOrMore.
					cmbQty.SelectedIndex = 1;
					break;
				case(2): //ExclList
					currentExprType = ReType.xLstChars;
					Show_DefXListTab();
					cmbQty.SelectedIndex = 1;
					break;
				case(3): //Number
					if(!isRangeOnly)
					{
						currentExprType = ReType.Number;
						Show_DefNumberTab();
						cmbQty.Text = String.Empty;
					}
					else
						cmbReType.SelectedIndex = 1;
					break;
			}
		}

		/// <summary>
		/// Set this before LoadEmptyElement so that method can force the range entry.
		/// </summary>
		internal bool RangeOnlyMode
		{
			get{return isRangeOnly;}
			set{isRangeOnly = value;}
		}

		//==========================================================
		internal void LoadEmptyElement(WType wordType)
		{
			// ShowDefScheme removes the pages at index 1 three times, leaving only the Word page.
			// It expects all four pages added in InitializeComponent to still be present.
			this.wordType = wordType;
			ShowDefScheme();
			if(isRangeOnly) // X-Range
				cmbReType.SelectedIndex = 1;
		}
		//==========================================================
		internal void LoadElement(WType wordType)
		{
			this.wordType = wordType;
			ShowElement(wordType);
		}
		//==========================================================
		/// <summary>
		/// Проверяет корректность данных при попытке закрыть окно
		/// </summary>
		private bool IsNoMistakes()
		{
			// Starts false, so any type not handled below reports a mistake. Only the quantifiers
			// at index 3 and 4 need numeric fields; only whether the text parses as an int is
			// checked, e.g. "5" passes while "" or "five" fails.
			bool result = false;
			try{
				switch(currentExprType){
					case(ReType.Word):
						if(txtWord.Text.Length > 0)
							result = true;
						break;
					case(ReType.xLstChars):
						if(cmbChrs.Items.Count <= 0)
							return false;
						if(cmbQty.SelectedIndex==3)
							try{int x = int.Parse(txtFrom.Text);}catch{return false;}
						else if(cmbQty.SelectedIndex==4)
							try{int n = int.Parse(txtFrom.Text); int m = int.Parse(txtTo.Text);}catch{return false;}
						result = true;
						break;
					case(ReType.xSeqChars):
						if(txtFChr.Text.Length <= 0 || txtLChr.Text.Length <= 0)
							return false;
						if(cmbQty.SelectedIndex==3)
							try{int x = int.Parse(txtFrom.Text);}catch{return false;}
						else if(cmbQty.SelectedIndex==4)
							try{int n = int.Parse(txtFrom.Text); int m = int.Parse(txtTo.Text);}catch{return false;}
						result = true;
						break;
					case(ReType.Number):
						// If User defined is checked with empty text, the parse is skipped and
						// result stays false. Text such as "3.14" must parse as a double under the
						// current culture.
						if(!rbtnUDefNum.Checked || txtUDefNum.Text.Length > 0)
							try{double d = double.Parse(txtUDefNum.Text); result =  true;}catch{result = false;}
						// Integer and float choices need no text; the parse above fails on the
						// text the radio handlers cleared, so the result is forced back to true.
						if(!rbtnUDefNum.Checked)
							result = true;
						break;
				}
			}catch{result = false;}
			return result;
		}

		/// <summary>
		/// Describes the last loaded or saved element, not the current state of the controls.
		/// </summary>
		internal string ScreenName
		{
			get
			{
				return GetScreenName(wordType);
			}
		}

		/// <summary>
		/// Output is body + " /: " + quantifier text + "; " + alignment text, e.g. a list of
		/// "a","b" with OneOrMore and Complete gives "a,b /: Matches: one or more; Aligned: whole
		/// word".
		/// </summary>
		string GetScreenName(WType token)
		{
			string result = String.Empty;
			if(token is wWord)
				result = ((wWord) token).sWord;
			else if(token is wNumber)
			{
				wNumber n = (wNumber)token;
				switch(n.NumberType)
				{
					case(ReNumberType.uDef):
						result = n.NumberValue;
						break;
					case(ReNumberType.aInt):
						result = "Any integer number";
						break;
					case(ReNumberType.aFloat):
						result = "Any float point number";
						break;
				}
			}
			else if(token is wXRange)
			{
				wXRange r = (wXRange)token;
				string c1 = String.Empty;
				string c2 = String.Empty;
				// Indexing [0] needs both strings non-empty, which IsNoMistakes checks before a
				// save. The smaller character is printed first, so FirstChar "z" and LastChar "a"
				// show as "a-z".
				char cf = r.FirstChar[0];
				char cl = r.LastChar[0];
				c1 = ((cf<cl)?cf:cl).ToString();
				c2 = ((cf>cl)?cf:cl).ToString();
				result = c1+"-"+c2;
			}
			else if(token is wXList)
			{
				wXList lst = (wXList)token;
				foreach(string s in lst.Strings)
				{
					if(result.Length>0)
						result += ",";
					result += s;
				}
			}
			result += " /: ";
			result += GetScreenQuantif(token) + "; " + GetScreenAligned(token);
			return result;
		}

		/// <summary>
		/// Word and Number always read "one" whatever their Qter holds; only lists and ranges show
		/// the stored quantifier, with N and M for the counted forms.
		/// </summary>
		string GetScreenQuantif(WType token)
		{
			string res = "Matches: ";
			if(token is wWord || token is wNumber)
				res += "one";
			else if(token is wXList || token is wXRange)
			{
				Quantifier q = token.Qter;
				switch(q){
					case(Quantifier.OneOrMore):
						res += "one or more";
						break;
					case(Quantifier.ZeroOrMore):
						res += "zero or more";
						break;
					case(Quantifier.ZeroOrOne):
						res += "zero or one";
						break;
					case(Quantifier.AtLeastN):
						res += "at least " + token.N;
						break;
					case(Quantifier.NotLessN_NotMoreM):
						res += "not less " + token.N + " not more " + token.M;
						break;
				}
			}
			return res;
		}
		string GetScreenAligned(WType token)
		{
			string res = "Aligned: ";
			switch(token.WAlign)
			{
				case(WordAlignment.Begin):
					res += "begin of the word"; break;
				case(WordAlignment.Complete):
					res += "whole word"; break;
				case(WordAlignment.End):
					res += "end of the word"; break;
				case(WordAlignment.NonAligned):
					res += "place doesn't metter"; break;
			}
			return res;
		}

		/// <summary>
		/// Serialized form of wordType as produced by ReSerializator, so it reflects the last load
		/// or save.
		/// </summary>
		internal string Data
		{
			get{
				string result = String.Empty;
				result = ReSerializator.Serialize(wordType);
				return result;
			}
		}

		/// <summary>
		/// Runs on every close. Yes with bad input cancels the close and shows the error in the
		/// status box. No closes without saving, and Cancel keeps the form open.
		/// </summary>
		private void RegExpWordWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DialogResult res = MessageBox.Show(this,"Do You want to save changes?","Question",MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			switch(res){
				case(DialogResult.Yes):
					if(!IsNoMistakes())
					{
						txtStatus.Text = "Error: Not appropriate values";
						e.Cancel = true;
					}
					else
					{
						accepted = true;
						SaveData();
						// A null e means the handler was called directly rather than from the
						// Closing event, so it closes the form itself.
						if(e == null)
							this.Close();
					}
					break;
				case(DialogResult.No):
					accepted = false;
					if(e == null)
						this.Close();
					break;
				case(DialogResult.Cancel):
					if(e != null)
						e.Cancel = true;
					break;
			}
		}

		/// <summary>
		/// Builds a new element instead of changing the loaded one, so the caller's original object
		/// keeps its values. int.Parse here relies on IsNoMistakes having already checked N and M.
		/// </summary>
		void SaveData()
		{
			switch(this.currentExprType)
			{
				case(ReType.Word):
					this.wordType = new wWord();
					this.wordType.Qter = Quantifier.OneOrMore;
					this.wordType.WAlign = WAlignment;
					((wWord)this.wordType).sWord = txtWord.Text;
					break;
				case(ReType.xSeqChars):
					this.wordType = new wXRange();
					this.wordType.WAlign = WAlignment;
					this.wordType.Qter = Quant;
					((wXRange)this.wordType).FirstChar = txtFChr.Text;
					((wXRange)this.wordType).LastChar = txtLChr.Text;
					// N is stored only for the counted quantifiers, and M only for the N-to-M
					// form; the other forms leave them at whatever a new object holds.
					if(this.wordType.Qter ==Quantifier.AtLeastN || this.wordType.Qter == Quantifier.NotLessN_NotMoreM)
					{
						wordType.N = int.Parse(txtFrom.Text);
						if(this.wordType.Qter == Quantifier.NotLessN_NotMoreM)
							wordType.M = int.Parse(txtTo.Text);
					}
					break;
				case(ReType.xLstChars):
					this.wordType = new wXList();
					this.wordType.WAlign = WAlignment;
					this.wordType.Qter = Quant;
					int indx = 0;
					// Copies the items in combo order, which is sorted because cmbChrs.Sorted is
					// true.
					string[] chrs = new string[cmbChrs.Items.Count];
					foreach(string s in this.cmbChrs.Items)
					{
						chrs[indx] = s; indx++;
					}
					((wXList)this.wordType).Strings = chrs;
					if(this.wordType.Qter ==Quantifier.AtLeastN || this.wordType.Qter == Quantifier.NotLessN_NotMoreM)
					{
						wordType.N = int.Parse(this.txtFrom.Text);
						if(this.wordType.Qter == Quantifier.NotLessN_NotMoreM)
							wordType.M = int.Parse(this.txtTo.Text);
					}
					break;
				case(ReType.Number):
					this.wordType = new wNumber();
					this.wordType.Qter = Quantifier.OneOrMore;
					this.wordType.WAlign = WAlignment;
					((wNumber)this.wordType).NumberType=(rbtnUDefNum.Checked)?ReNumberType.uDef:((rbtnInteger.Checked)?ReNumberType.aInt:ReNumberType.aFloat);
					if(((wNumber)this.wordType).NumberType == ReNumberType.uDef)
						((wNumber)this.wordType).NumberValue = txtUDefNum.Text;
					break;

			}
		}

		/// <summary>
		/// Getter maps combo indexes 0 to 4 to quantifiers; a blank combo (-1, as for Word and
		/// Number) falls back to OneOrMore. The setter is the inverse, and changing SelectedIndex
		/// fires cmbQty_SelectedIndexChanged, which may clear From/To.
		/// </summary>
		Quantifier Quant
		{
			get{
				Quantifier result = Quantifier.OneOrMore;
				switch(cmbQty.SelectedIndex){
					case(0):
						result = Quantifier.ZeroOrMore;
						break;
					case(1):
						result = Quantifier.OneOrMore;
						break;
					case(2):
						result = Quantifier.ZeroOrOne;
						break;
					case(3):
						result = Quantifier.AtLeastN;
						break;
					case(4):
						result = Quantifier.NotLessN_NotMoreM;
						break;
				}
				return result;
			}
			set{
				Quantifier q = value;
				switch(q){
					case(Quantifier.ZeroOrMore):
						cmbQty.SelectedIndex = 0;
						break;
					case(Quantifier.OneOrMore):
						cmbQty.SelectedIndex = 1;
						break;
					case(Quantifier.ZeroOrOne):
						cmbQty.SelectedIndex = 2;
						break;
					case(Quantifier.AtLeastN):
						cmbQty.SelectedIndex = 3;
						break;
					case(Quantifier.NotLessN_NotMoreM):
						cmbQty.SelectedIndex = 4;
						break;
				}
			}
		}
		/// <summary>
		/// Indexes 0 to 3 follow the combo items Non-Aligned, Left, Complete and Right; an
		/// unselected combo (-1) reads as NonAligned.
		/// </summary>
		WordAlignment WAlignment
		{
			get{
				WordAlignment result = WordAlignment.NonAligned;
				switch(cmbAlignment.SelectedIndex){
					case(0):
						result = WordAlignment.NonAligned;
						break;
					case(1):
						result = WordAlignment.Begin;
						break;
					case(2):
						result = WordAlignment.Complete;
						break;
					case(3):
						result = WordAlignment.End;
						break;
				}
				return result;
			}
			set{
				WordAlignment w = value;
				switch(w)
				{
					case(WordAlignment.NonAligned):
						cmbAlignment.SelectedIndex = 0;
						break;
					case(WordAlignment.Begin):
						cmbAlignment.SelectedIndex = 1;
						break;
					case(WordAlignment.Complete):
						cmbAlignment.SelectedIndex = 2;
						break;
					case(WordAlignment.End):
						cmbAlignment.SelectedIndex = 3;
						break;
				}
			}
		}
		//==========================================================
		#endregion
		#region For Default screen
		//==========================================================
		private void ShowDefScheme()
		{
			tabWords.TabPages.RemoveAt(1); tabWords.TabPages.RemoveAt(1); tabWords.TabPages.RemoveAt(1);
		}
		//==========================================================
		private void ShowElement(WType wType)
		{
			// Pages are cleared because the type handler re-adds the one page that matches the
			// loaded element.
			tabWords.TabPages.Clear();
			try{
				if(wType is wWord)
				{
					// Selecting a different index first makes the second assignment a real change.
					// That ensures SelectedIndexChanged fires and sets currentExprType and the
					// tab, even if the combo already showed the target entry.
					this.cmbReType.SelectedIndex = 1;
					this.cmbReType.SelectedIndex = 0;
					// Applied after the type switch because that handler overwrites the quantifier
					// selection.
					this.Quant = wType.Qter;
					this.WAlignment = wType.WAlign;
					wWord w = (wWord)wType;
					txtWord.Text = w.sWord;
				}
				else if(wType is wXRange)
				{
					this.cmbReType.SelectedIndex = 0;
					this.cmbReType.SelectedIndex = 1;
					this.Quant = wType.Qter;
					this.WAlignment = wType.WAlign;
					wXRange xr = (wXRange) wType;
					// The N and M texts are written after Quant is set, since the quantifier
					// handler clears them for indexes 0 to 3.
					txtFChr.Text = xr.FirstChar;
					txtLChr.Text = xr.LastChar;
					if(xr.Qter ==Quantifier.AtLeastN || xr.Qter == Quantifier.NotLessN_NotMoreM)
					{
						txtFrom.Text = xr.N.ToString();
						if(xr.Qter == Quantifier.NotLessN_NotMoreM)
							txtTo.Text = xr.M.ToString();
					}
				}
				else if(wType is wXList)
				{
					this.cmbReType.SelectedIndex = 1;
					this.cmbReType.SelectedIndex = 2;
					this.Quant = wType.Qter;
					this.WAlignment = wType.WAlign;
					wXList xl = (wXList) wType;
					foreach(string s in xl.Strings)
						cmbChrs.Items.Add(s);
					if(xl.Qter ==Quantifier.AtLeastN || xl.Qter == Quantifier.NotLessN_NotMoreM)
					{
						txtFrom.Text = xl.N.ToString();
						if(xl.Qter == Quantifier.NotLessN_NotMoreM)
							txtTo.Text = xl.M.ToString();
					}
				}
				else if(wType is wNumber)
				{
					this.cmbReType.SelectedIndex = 1;
					this.cmbReType.SelectedIndex = 3;
					this.Quant = wType.Qter;
					this.WAlignment = wType.WAlign;
					wNumber bnum = (wNumber)wType;
					if(bnum.NumberType == ReNumberType.uDef)
					{
						rbtnUDefNum.Checked = true;
						txtUDefNum.Text = bnum.NumberValue;
					}
					else if(bnum.NumberType == ReNumberType.aInt)
						rbtnInteger.Checked = true;
					else
						rbtnFloat.Checked = true;
				}
				// Brings the enabled state of From/To in line with the loaded quantifier even when
				// setting Quant raised no change event. It keeps loaded texts, because index 3
				// clears only To and index 4 clears nothing.
				this.cmbQty_SelectedIndexChanged(null,null);
			}catch{}
		}
		//==========================================================
		#endregion
		//==========================================================
		internal bool Accepted
		{
			// True only after the user answered Yes and validation passed; Word and Data hold the
			// new element only in that case.
			get{ return accepted;}
		}
		//==========================================================
		#region Set Tab page
		//==========================================================
		private void Show_DefWordTab()
		{
			// Word and Number have a fixed quantifier, so the quantifier combo and the N/M fields
			// are disabled.
			EnableQuant(false);
			tabWords.TabPages.Clear();
			tabWords.TabPages.Add(tabWord);
		}
		//==========================================================
		private void Show_DefXRangeTab()
		{
			EnableQuant(true);
			// The combo stays enabled, but N and M remain off until the user picks index 3 or 4.
			cmbQty.SelectedIndex = 1;
			txtFrom.Enabled = false;
			txtTo.Enabled = false;
			tabWords.TabPages.Clear();
			tabWords.TabPages.Add(tabXSeq);
		}
		//==========================================================
		private void Show_DefXListTab()
		{
			EnableQuant(true);
			cmbQty.SelectedIndex = 1;
			txtFrom.Enabled = false;
			txtTo.Enabled = false;
			tabWords.TabPages.Clear();
			tabWords.TabPages.Add(tabXList);
		}
		//==========================================================
		private void Show_DefNumberTab()
		{
			EnableQuant(false);
			tabWords.TabPages.Clear();
			tabWords.TabPages.Add(tabNumber);
		}
		//==========================================================
		private void EnableQuant(bool really)
		{
			// Switches the combo and both count fields together; callers then disable From/To
			// again as needed.
			cmbQty.Enabled = really;
			txtFrom.Enabled = really;
			txtTo.Enabled = really;
		}
		//==========================================================
		#endregion
		//==========================================================
		internal WType Word
		{
			// Null until an element is loaded.
			get{ return this.wordType;}
		}
		//==========================================================
		#region List Button Handler
		//==========================================================
		private void btnInsert_Click(object sender, System.EventArgs e)
		{
			// Rejects empty input; txtChr holds at most one character, and a duplicate
			// (case-sensitive string compare) is silently skipped.
			if(txtChr.Text == String.Empty)
			{
				MessageBox.Show(this, "I cann't accept an empty string");
				return;
			}
			bool exists = false;
			for(int i=0; i<cmbChrs.Items.Count; i++)
			{
				if((string)cmbChrs.Items[i] == txtChr.Text)
				{
					exists=true;
					break;
				}
			}
			if(!exists)
				cmbChrs.Items.Add(txtChr.Text);
			txtChr.Text = String.Empty;
			cmbChrs.Text = String.Empty;
		}
		//==========================================================
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// Removes the first item equal to txtChr; if there is no match the list is unchanged.
			// Both fields are cleared either way.
			int index = -1;
			for(int i=0; i<cmbChrs.Items.Count; i++)
			{
				if((string)cmbChrs.Items[i] == txtChr.Text)
				{
					index=i;
					break;
				}
			}
			if(index >=0)
				cmbChrs.Items.RemoveAt(index);
			txtChr.Text = String.Empty;
			cmbChrs.Text = String.Empty;
		}
		//==========================================================
		#endregion
		//==========================================================
		private void cmbChrs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Copies the picked item into txtChr so Delete can target it.
			if(cmbChrs.Items.Count > 0)
				txtChr.Text = cmbChrs.Text;
		}

		private void rbtnUDefNum_CheckedChanged(object sender, System.EventArgs e)
		{
			txtUDefNum.Enabled = true;
		}

		/// <summary>
		/// Clearing the text here is what leaves txtUDefNum empty for IsNoMistakes when a generic
		/// number type is chosen.
		/// </summary>
		private void rbtnInteger_CheckedChanged(object sender, System.EventArgs e)
		{
			txtUDefNum.Text = "";
			txtUDefNum.Enabled = false;
		}

		private void rbtnFloat_CheckedChanged(object sender, System.EventArgs e)
		{
			txtUDefNum.Text = "";
			txtUDefNum.Enabled = false;
		}

		/// <summary>
		/// Ignores its arguments, which lets ShowElement call it with nulls. Indexes 0 to 2 need no
		/// count, 3 needs only N, and 4 needs both; -1 leaves the fields as they are.
		/// </summary>
		private void cmbQty_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch(cmbQty.SelectedIndex) {
				case (0):
				case (1):
				case (2):
					txtFrom.Text=String.Empty;
					txtTo.Text=String.Empty;
					txtFrom.Enabled = false;
					txtTo.Enabled = false;
					break;
				case (3):
					txtTo.Text=String.Empty;
					txtFrom.Enabled = true;
					txtTo.Enabled = false;
					break;
				case (4):
					txtFrom.Enabled = true;
					txtTo.Enabled = true;
					break;
				default:
					break;
			}
		}
		//==========================================================
		//==========================================================
	}
}

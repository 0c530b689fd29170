using System;
using System.Windows.Forms;

namespace Veldaren.VisualRegExp
{
	/// <summary>
	/// Advanced settings of the maker, shown modally again and again. The check boxes are taken
	/// over only by OK; Cancel or closing keeps the values the form had.
	/// </summary>
	internal class AdvancedSetsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox chkIgnoreCase;
		private System.Windows.Forms.CheckBox chkSpecialChars;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private bool ignoreCase = false;
		private bool appendSpecialChars = true;

		public AdvancedSetsForm()
		{
			InitializeComponent();
			chkSpecialChars.Checked = appendSpecialChars;
		}

		internal bool IgnoreCase
		{
			get { return ignoreCase; }
			set { ignoreCase = value; chkIgnoreCase.Checked = value; }
		}

		internal bool AppendSpecialChars
		{
			get { return appendSpecialChars; }
			set { appendSpecialChars = value; chkSpecialChars.Checked = value; }
		}

		private void AdvancedSetsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				ignoreCase = chkIgnoreCase.Checked;
				appendSpecialChars = chkSpecialChars.Checked;
			}
			else
			{
				chkIgnoreCase.Checked = ignoreCase;
				chkSpecialChars.Checked = appendSpecialChars;
			}
		}

		#region WinFormsDesigner
		private void InitializeComponent()
		{
			this.chkIgnoreCase = new System.Windows.Forms.CheckBox();
			this.chkSpecialChars = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// chkIgnoreCase
			// 
			this.chkIgnoreCase.Location = new System.Drawing.Point(12, 12);
			this.chkIgnoreCase.Name = "chkIgnoreCase";
			this.chkIgnoreCase.Size = new System.Drawing.Size(260, 20);
			this.chkIgnoreCase.TabIndex = 0;
			this.chkIgnoreCase.Text = "Ignore case";
			// 
			// chkSpecialChars
			// 
			this.chkSpecialChars.Location = new System.Drawing.Point(12, 40);
			this.chkSpecialChars.Name = "chkSpecialChars";
			this.chkSpecialChars.Size = new System.Drawing.Size(260, 20);
			this.chkSpecialChars.TabIndex = 1;
			this.chkSpecialChars.Text = "Lists and ranges also take \\r, \\t and \\n";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(116, 72);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(197, 72);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// AdvancedSetsForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(284, 106);
			this.Controls.Add(this.chkIgnoreCase);
			this.Controls.Add(this.chkSpecialChars);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdvancedSetsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Advanced settings";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AdvancedSetsForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion
	}
}

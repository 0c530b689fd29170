/*
 * Shows a fixed-size, screen-centred dialog with the title, maker name and a link label. The Ok
 * button is both the accept button and a Cancel result, so Enter or a click closes it. Clicking
 * the link opens a visible Internet Explorer window through SHDocVw automation.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SHDocVw;
using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.LinkLabel linkLabel1;
		/// <summary>
		/// components is never assigned in InitializeComponent, so it stays null and the check in
		/// Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AboutForm ()
		{
			InitializeComponent ();
		}
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Every control is fully configured before being added to the form. SuspendLayout and
		/// ResumeLayout(false) defer layout until that is done.
		/// </summary>
		private void InitializeComponent()
		{
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(96, 144);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(88, 24);
            this.button1.TabIndex = 0;
            this.button1.Text = "Ok";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Times New Roman", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(280, 24);
            this.label1.TabIndex = 1;
            this.label1.Text = "Fast Newsgroup Extractor";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.label2.Location = new System.Drawing.Point(40, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(248, 24);
            this.label2.TabIndex = 2;
            this.label2.Text = "              Veldaren software Inc";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // linkLabel1
            // 
            this.linkLabel1.Location = new System.Drawing.Point(8, 96);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(272, 24);
            this.linkLabel1.TabIndex = 3;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "http://www.veldaren.example/";
            // Mono draws a link label's text whole only from its top left corner.
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // AboutForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 178);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.linkLabel1,
                                                                          this.label2,
                                                                          this.label1,
                                                                          this.button1});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AboutForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About..";
            this.ResumeLayout(false);
        }

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Navigate takes its four optional arguments by ref, so this single null object is
			// passed for all of them.
			Object url = null;
			// Each click creates a new InternetExplorer automation object instead of reusing an
			// earlier one.
			SHDocVw.InternetExplorer ie = new InternetExplorer();
			// A window started through automation is hidden at first, so it is shown before
			// navigating.
			ie.Visible = true;
			// The address is a literal here, not read from linkLabel1.Text.
			ie.Navigate("http://www.veldaren.example/", ref url, ref url, ref url, ref url);
		}
	}
}

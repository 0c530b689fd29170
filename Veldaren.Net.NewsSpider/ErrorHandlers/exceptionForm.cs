/*
 * Dialog shown for an exception. Continue closes it, Exit kills the process, and the report link
 * writes a plain-text e-mail file holding the exception details and the product, browser and OS
 * versions, then opens it with the program associated with .eml files.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using IEVersion;

namespace ErrorHandlers
{
	public class exceptionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnContinue;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.LinkLabel lnkReport;

		private Exception				ex							= null;
		private string					productVersion				= String.Empty;
		private System.ComponentModel.Container components = null;
		
		public exceptionForm(Exception ex)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.ex							= ex;
			// Only the message is shown here; the type, source and stack trace go only into the
			// report.
			this.txtMessage.Text			= ex.Message;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.btnContinue = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.lnkReport = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// txtMessage
			// 
			this.txtMessage.BackColor = System.Drawing.SystemColors.Menu;
			this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.Size = new System.Drawing.Size(292, 56);
			this.txtMessage.TabIndex = 0;
			this.txtMessage.Text = "";
			// 
			// btnContinue
			// 
			this.btnContinue.Location = new System.Drawing.Point(0, 60);
			this.btnContinue.Name = "btnContinue";
			this.btnContinue.Size = new System.Drawing.Size(72, 20);
			this.btnContinue.TabIndex = 1;
			this.btnContinue.Text = "Continue";
			this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(76, 60);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(48, 20);
			this.btnExit.TabIndex = 1;
			this.btnExit.Text = "Exit";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// lnkReport
			// 
			this.lnkReport.Location = new System.Drawing.Point(200, 62);
			this.lnkReport.Name = "lnkReport";
			this.lnkReport.Size = new System.Drawing.Size(92, 16);
			this.lnkReport.TabIndex = 2;
			this.lnkReport.TabStop = true;
			this.lnkReport.Text = "Report to support";
			this.lnkReport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkReport_LinkClicked);
			// 
			// exceptionForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 82);
			this.Controls.Add(this.lnkReport);
			this.Controls.Add(this.btnContinue);
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.btnExit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "exceptionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "unhandled exception";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

	
		private void btnExit_Click(object sender, System.EventArgs e)
		{
			// Kill ends the process at once, without closing forms or running pending finally
			// blocks.
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}

		private void btnContinue_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void lnkReport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Get exe full path
				string						fullPath		= System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                // ProductVersion is read from the version resource of the running executable.
                productVersion								= System.Diagnostics.FileVersionInfo.GetVersionInfo(fullPath).ProductVersion;

				// Format body content
				string						strContent		= 
					"Unhandled Exception:\r\n"				+
					"\r\n"									+
					ex.Message								+
					"\r\n"									+
					"\r\nError source: " + ex.Source		+
					"\r\n"									+
					"\r\n"									+
					ex.GetType()							+
					"\r\nStack Trace:\r\n"					+
					ex.StackTrace							;

				this.Cursor									= Cursors.WaitCursor;

				strContent									+=
					"\r\n\r\nProduct version: "				+ productVersion +
					"\r\nIE version: "						+ IEVersionHelper.IEVersion +
					"\r\nOS version: "						+ Environment.OSVersion.Platform + " " + Environment.OSVersion.Version
					;

				// Write into file
				string				fullMessFileName		= Path.Combine(Application.StartupPath, "Error.eml");
				// Written next to the executable and overwritten by every report, in the system's
				// default code page.
				StreamWriter		sw						= new StreamWriter(fullMessFileName, false, System.Text.Encoding.Default);
				// The byte order mark goes on the first header's line: a line of its own would be an
				// empty line, which ends the headers.
				sw.Write(System.Text.Encoding.Default.GetString(new byte[]{239, 187, 191}));
				sw.WriteLine("To: support@veldaren.example");
				sw.WriteLine("Subject: NGE Error report");
				// A fresh GUID gives every report a distinct Message-ID.
				sw.WriteLine("Message-ID: <"+Guid.NewGuid().ToString()+"@IETF.ORG>");
				sw.WriteLine("Date: "+DateTime.Now.ToString());
				sw.WriteLine("MIME-Version: 1.0");
				sw.WriteLine("X-Priority: 3 (Normal)");
				// X-Unsent marks the file as a message still to be sent, so a mail client opens it
				// for editing rather than as received mail.
				sw.WriteLine("X-Unsent: 1");
				sw.WriteLine("Content-Type: text/plain;");
				sw.WriteLine("\tcharset=\"utf-8\"");										
				sw.WriteLine("Content-Transfer-Encoding: base64");
				// The blank line ends the headers; everything after it is the body.
				sw.WriteLine("");
				// The body is strContent's UTF-8 bytes, as the charset above says, base64-encoded to
				// match the transfer-encoding header above.
				sw.WriteLine(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strContent)));
				sw.Close();

				// Start OE with the exceprion context open
				System.Diagnostics.Process.Start(fullMessFileName);
				this.Cursor									= Cursors.Default;
			}
			catch(Exception le)
			{
				// Any failure while building or opening the report is shown in a message box, not
				// rethrown.
				MessageBox.Show("Message:\t"+le.Message+"\r\nSource:\t"+le.Source+"\r\nTrace:\t"+le.StackTrace);
			}
		}
	}
}

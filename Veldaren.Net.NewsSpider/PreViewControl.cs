/*
 * A preview panel that stacks two panels of the same size: a picture view with a size-mode combo
 * and a browse button, and a text view that holds either a list of collected e-mail addresses or a
 * report box. The Mode setter picks which panel and child are visible. ShowPreView loads a file
 * into the active view while holding a lock. W and H hold the picture area that the center and
 * stretch modes use; setSize recomputes them and re-applies the current size mode.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32; 

namespace Veldaren.Net.NewsSpider
{
	internal sealed class PreViewControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Picture shows the picture panel; Text shows the e-mail list and Message shows the report
		/// box, both on the text panel.
		/// </summary>
		internal enum ViewMode
		{Text,Picture,Message}
		#region private const

		/// <summary>
		/// Fallback image shown when a file cannot be loaded as a picture; it is looked up in the
		/// application's startup folder.
		/// </summary>
		private const string ERPICT_FILE_NAME = "NoPictures.jpg";

		#endregion

		#region Components
		private System.Windows.Forms.Button btnPreView;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbDisplayType;
		private System.Windows.Forms.OpenFileDialog openFileDlg;
		private System.Windows.Forms.PictureBox pictViewer;
		private System.Windows.Forms.Panel panelPictView;
		private System.Windows.Forms.Panel panelTextView;
		private System.Windows.Forms.RichTextBox txtReport;
		private System.Windows.Forms.ListView lEmails;
		private System.Windows.Forms.ColumnHeader columnHeader1;

		#endregion

		#region private fields
		/// <summary>
		/// Combo index that ShowPreView restores before each picture load; it is set on every
		/// selection change and starts at 2, the stretch mode.
		/// </summary>
		private int lastStableIdx =2;
		private ViewMode vwMode = ViewMode.Picture;

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Picture area for the center and stretch modes; the defaults equal a 300x256 control less
		/// the margins setSize subtracts (12 and 40).
		/// </summary>
		private int H=216;
		private int W=288;
		/// <summary>
		/// Lock taken by ShowPreView so that loads from different threads do not overlap.
		/// </summary>
		private object syncPreview = new object();
		#endregion

		public PreViewControl()
		{
			InitializeComponent();
			//
			// If the form unregistered we just can't change the report-content
			//
			if (NewsSpiderControl.registration.CanSave==false)
				this.txtReport.SelectionProtected = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PreViewControl));
			this.btnPreView = new System.Windows.Forms.Button();
			this.cmbDisplayType = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
			this.panelPictView = new System.Windows.Forms.Panel();
			this.pictViewer = new System.Windows.Forms.PictureBox();
			this.panelTextView = new System.Windows.Forms.Panel();
			this.lEmails = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.txtReport = new System.Windows.Forms.RichTextBox();
			this.panelPictView.SuspendLayout();
			this.panelTextView.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnPreView
			// 
			this.btnPreView.FlatStyle = FlatStyle.Popup;
			this.btnPreView.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnPreView.Image")));
			this.btnPreView.Location = new System.Drawing.Point(4, 4);
			this.btnPreView.Name = "btnPreView";
			this.btnPreView.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.btnPreView.Size = new System.Drawing.Size(28, 28);
			this.btnPreView.TabIndex = 0;
			this.btnPreView.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			this.btnPreView.Click += new System.EventHandler(this.btnPreView_Click);
			// 
			// cmbDisplayType
			// 
			this.cmbDisplayType.Items.AddRange(new object[] {
																 "Center",
																 "Auto Size",
																 "Stretch"});
			this.cmbDisplayType.Location = new System.Drawing.Point(128, 8);
			this.cmbDisplayType.Name = "cmbDisplayType";
			this.cmbDisplayType.Size = new System.Drawing.Size(168, 21);
			this.cmbDisplayType.TabIndex = 2;
			this.cmbDisplayType.SelectedIndexChanged += new System.EventHandler(this.cmbDisplayType_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(44, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Picture display:";
			// 
			// panelPictView
			// 
			this.panelPictView.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.pictViewer,
																						this.cmbDisplayType,
																						this.label1,
																						this.btnPreView});
			this.panelPictView.Name = "panelPictView";
			this.panelPictView.Size = new System.Drawing.Size(300, 256);
			this.panelPictView.TabIndex = 4;
			// 
			// pictViewer
			// 
			this.pictViewer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictViewer.Location = new System.Drawing.Point(6, 36);
			this.pictViewer.Name = "pictViewer";
			this.pictViewer.Size = new System.Drawing.Size(288, 216);
			this.pictViewer.TabIndex = 2;
			this.pictViewer.TabStop = false;
			// 
			// panelTextView
			// 
			this.panelTextView.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.lEmails,
																						this.txtReport});
			this.panelTextView.Name = "panelTextView";
			this.panelTextView.Size = new System.Drawing.Size(300, 256);
			this.panelTextView.TabIndex = 5;
			// 
			// lEmails
			// 
			this.lEmails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1});
			this.lEmails.FullRowSelect = true;
			this.lEmails.GridLines = true;
			this.lEmails.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lEmails.Name = "lEmails";
			this.lEmails.Size = new System.Drawing.Size(300, 256);
			this.lEmails.TabIndex = 1;
			this.lEmails.View = System.Windows.Forms.View.Details;
			this.columnHeader1.Text = "EMails collected: 0";
			this.columnHeader1.Width = 270;
			// 
			// txtReport
			// 
			this.txtReport.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtReport.Name = "txtReport";
			this.txtReport.Size = new System.Drawing.Size(300, 256);
			this.txtReport.TabIndex = 0;
			this.txtReport.Text = "";
			this.txtReport.Visible = false;
			this.txtReport.SelectionChanged += new System.EventHandler(this.txtReport_SelectionChanged);
			// 
			// 
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelTextView,
																		  this.panelPictView});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "PreViewControl";
			this.Size = new System.Drawing.Size(300, 256);
			this.Load += new System.EventHandler(this.PreViewControl_Load);
			this.SizeChanged += new System.EventHandler(this.PreViewControl_SizeChanged);
			this.panelPictView.ResumeLayout(false);
			this.panelTextView.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#region Events
		/// <summary>
		/// Starts in stretch mode; setting the index also runs the combo handler, which stores 2 as
		/// the stable index and sizes the viewer.
		/// </summary>
		private void PreViewControl_Load(object sender, System.EventArgs e)
		{
			this.cmbDisplayType.SelectedIndex =2;//选择拉伸显示
			this.pictViewer.SizeMode = PictureBoxSizeMode.StretchImage;//拉伸显示
		}

		private void btnPreView_Click(object sender, System.EventArgs e)
		{
			// The result of ShowDialog is not checked, so a cancelled dialog passes on whatever
			// FileName the dialog holds.
			ShowPreView(GetPictureFileName());
		}

		/// <summary>
		/// Center and stretch reset the viewer to W by H, while auto size lets the PictureBox take
		/// the image's size. Errors are swallowed here, and setSize calls this method with null
		/// arguments.
		/// </summary>
		private void cmbDisplayType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.lastStableIdx = this.cmbDisplayType.SelectedIndex;

			try
			{
					switch(this.cmbDisplayType.SelectedIndex)
					{
							//居中显示
						case 0:
									this.pictViewer.SizeMode = PictureBoxSizeMode.CenterImage;
									pictViewer.Width = W;
									pictViewer.Height= H;
									break;

							//自动调节大小
						case 1:
									this.pictViewer.SizeMode = PictureBoxSizeMode.AutoSize;
									break;

							//拉伸显示	
						case 2:
									this.pictViewer.SizeMode = PictureBoxSizeMode.StretchImage;
									pictViewer.Width = W;
									pictViewer.Height= H;
									if(this.pictViewer.Image!=null && this.pictViewer.Image.Height>0 && this.pictViewer.Image.Width>0)
									{
										int imgW	= this.pictViewer.Image.Width;
										int imgH	= this.pictViewer.Image.Height;
										float ratio = 0;
										// Fits the image inside W by H and keeps its aspect, with
										// the side that overflows more setting the scale. For an
										// 800x400 image in 288x216, 800*216 > 400*288, so ratio is
										// 800/288 ≈ 2.78 and the viewer becomes 288x144; the *100
										// factors cancel out.
										if(imgW*this.pictViewer.Height>imgH*this.pictViewer.Width)	ratio = (float)(imgW*100)/(float)(this.pictViewer.Width*100);
										else			ratio = (float)(imgH*100)/(float)(this.pictViewer.Height*100);

										this.pictViewer.Width	= (int)(imgW / ratio);
										this.pictViewer.Height	= (int)(imgH / ratio);
									}
									break;

										//default style
									default:
										pictViewer.Width = W;
										pictViewer.Height= H;
										break;
						}
			}
			catch
			{}
		}
  
		#endregion

		/// <summary>
		/// Puts the CRLF-separated addresses in one row at the top, joined with "; ", and keeps the
		/// newest 100 rows. The header shows count as given, not the row count. Blank mails only
		/// refresh the header; null mails throws inside the try and leaves the header unchanged.
		/// </summary>
		internal void AddMails(string mails,int count)
		{

			try
			{
				if(mails.Trim().Length>0)
				{
					lEmails.Items.Insert(0,new ListViewItem(mails.Replace("\r\n","; ")));
					//
					// Maintain 100 items only,since we can't verify every email addresses 
					// searched out,so some incorrect or junk addresses may be recorded.
					//
					if(lEmails.Items.Count > 100 )
						lEmails.Items.RemoveAt(lEmails.Items.Count - 1);
				}
		
				lEmails.Columns[0].Text = "EMails collected: " + count.ToString();
				// 未经注册的用户邮件内容将不会被保存
				if(NewsSpiderControl.registration.CanSave == false )
					lEmails.Columns[0].Text += " (Unregistered: emails would not be saved to disk)";
			}
			catch{}
		}

		internal ViewMode Mode
		{
			set
			{
				if(value == ViewMode.Text || value == ViewMode.Message)
				{
					this.panelPictView.Visible = false;
					this.panelTextView.Visible = true;
					// Text lists the collected e-mails; Message shows the text of the file
					// previewed last.
					this.lEmails.Visible = value == ViewMode.Text;
					this.txtReport.Visible = value == ViewMode.Message;
				}
				else
				{
					this.panelTextView.Visible = false;
					this.panelPictView.Visible = true;
				}
				
				this.vwMode = value;
			}
			get{return this.vwMode;}
		}

		internal void ShowPreView(string fileName)
		{
			// The lock is released in the finally below, so an exception still frees it.
			System.Threading.Monitor.Enter(syncPreview);	// for better thread-safe
			try
			{
				// Text and Message modes read the whole file into the report box using the
				// system's default code page; any read failure clears the box.
				if(this.vwMode != ViewMode.Picture)
				{
					StreamReader sr = null;
					try
					{

						sr = new StreamReader(fileName,System.Text.Encoding.Default);
						this.txtReport.Text = sr.ReadToEnd();
					}
					catch
					{this.txtReport.Text = String.Empty;}
					finally
					{
						if(sr != null)
						{
							sr.Close();
							sr = null;
						}
					}
				}
				else
				{
					StreamReader  sr = null;
					try
					{
						// This reader is used only to learn the file length for the check below.
						sr = new StreamReader(fileName,System.Text.Encoding.Default);

						try
						{
							this.cmbDisplayType.SelectedIndex = this.lastStableIdx;

							// 判断是不是图片格式文件
							string ext=Path.GetExtension(fileName);
							// A file is refused before decoding only when its extension contains
							// none of these names and it is larger than 100 KB. Smaller files with
							// other extensions still reach the decoder, and a decoder failure
							// lands in the same catch.
							if(ext.IndexOf("bmp")<0 && ext.IndexOf("jpg")<0  
								&& ext.IndexOf("jpeg")<0  && ext.IndexOf("gif")<0 
								&& sr.BaseStream.Length>100*1024
								)
								throw new Exception("not a picture");

							// The old image is detached before it is disposed, so the PictureBox
							// never holds a disposed image.
							Image shown = pictViewer.Image;
							pictViewer.Image = null;
							if(shown != null) shown.Dispose();

							// 加载新文件
							// The image reads its stream for as long as it lives, so it gets a copy
							// of the file in memory rather than sr, which is closed below.
							pictViewer.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(fileName)));

							// The same aspect fit as the stretch case of the combo handler.
							if( this.cmbDisplayType.SelectedIndex == 2)
							{
								pictViewer.Width= W;
								pictViewer.Height = H;
								int imgW	= this.pictViewer.Image.Width;
								int imgH	= this.pictViewer.Image.Height;
								float ratio = 0;
								if(imgW*this.pictViewer.Height>imgH*this.pictViewer.Width)	ratio = (float)(imgW*100)/(float)(this.pictViewer.Width*100);
								else			ratio = (float)(imgH*100)/(float)(this.pictViewer.Height*100);

								this.pictViewer.Width	= (int)(imgW / ratio);
								this.pictViewer.Height	= (int)(imgH / ratio);
							}

							// Enable display type combo
							this.cmbDisplayType.Enabled = true;
						}
						catch
						{
							// Disable display type combo
							this.cmbDisplayType.Enabled = false;
								
							// Set no pictures to pictureBox
							Image shown = pictViewer.Image;
							// If the fallback file is also missing, the exception goes to the
							// outer catch and the viewer keeps whatever image it holds.
							pictViewer.Image = Image.FromFile(Path.Combine(Application.StartupPath, ERPICT_FILE_NAME));
							if(shown != null) shown.Dispose();
						}

					}
					catch{}
					finally
					{
						if(sr != null)
						{
							sr.Close();
							sr = null;
						}
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(syncPreview);
			}
		}

		// 
		// Get the filename of the picture.
		//
		private string GetPictureFileName()
		{
			string fName = string.Empty;

			openFileDlg.ShowDialog(this);
			
			fName = openFileDlg.FileName;

			return fName;
		}

		internal void setSize(Size sz)
		{
			this.panelPictView.Size = sz;
			this.panelTextView.Size = sz;
			this.txtReport.Size		= sz;
			this.Size = sz;
			// A 300x256 control gives the default 288x216. The handler is called directly to refit
			// the current image to the new area.
			W = Width - 12;
			H = Height - 40;
			this.cmbDisplayType_SelectedIndexChanged(null,null);
		}

		private void txtReport_SelectionChanged(object sender, System.EventArgs e)
		{
			//
			// We should prevent user from bothering this font selection
			//
			if(NewsSpiderControl.registration.CanSave == false)
				this.txtReport.Select(0,0);
		}

		private void PreViewControl_SizeChanged(object sender, System.EventArgs e)
		{
			// The list fills the control, and its single column is kept 30 pixels narrower than
			// the control.
			this.lEmails.Size = this.Size;
			this.lEmails.Columns[0].Width =  this.Size.Width - 30;
		}
	}
}

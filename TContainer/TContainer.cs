/*
 * Starts the application: Main routes UI-thread exceptions to a message-box handler and runs the
 * main window. The window's constructor ends the process if another window already has its title
 * or the registration check fails. It then shows the splash form, starts a thread that keeps
 * repainting it, builds the controls and loads the spider data. The shared splash field ties the
 * two threads together, since clearing it after the load stops the repaint loop. Closing the
 * window stops the spider service, saves its data and kills the process.
 */
extern alias NewsSpider;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Veldaren.Net.NewsSpider;
using System.Threading;
using LNSecurity;
using System.Runtime.InteropServices;
using System.Timers;

namespace TContainer
{
    public class TContainer : Form
    {
        private delegate void load2graph();
        private NewsSpiderControl newsSpiderControl1;
        private System.ComponentModel.Container components = null;
        Loading splash;
        /// <summary>
        /// Runs repaintSplash, which ends once splash becomes null.
        /// </summary>
        Thread loadThread = null;
        [DllImport("user32.dll")]
        static extern int SetForegroundWindow(int hWnd);
        [DllImport("user32.dll")]
        static extern int FindWindow(string csName, string wndName);

        public TContainer()
        {
            // With a null class name, FindWindow matches any top-level window whose title is
            // exactly this string. This form's own title is only set later in InitializeComponent,
            // so a positive handle can only come from another window.
            int hWnd = FindWindow(null, "Fast Newsgroup Extractor");
            if (hWnd > 0)
            {
                MessageBox.Show("Fast Newsgroup Extractor already running");
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            NewsSpiderControl.registration = new Registration("4572-30", "all", 15, 50);
            // When the registration says it cannot work, the user may open the registration
            // dialog; the process is killed unless CanWork is true after that dialog closes.
            if (NewsSpiderControl.registration.lis.CanWork == false)
            {
                if (MessageBox.Show("The trial is expired. Do You want to see the registration information?", "error", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    NewsSpiderControl.registration.ShowRegistration();
                    if (NewsSpiderControl.registration.lis.CanWork == false) System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                else
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            // The splash is shown and painted before the slow load, and repaintSplash keeps posting
            // repaints to it from another thread.
            splash = new Loading();
            splash.Show();
            Application.DoEvents();
            loadThread = new Thread(new ThreadStart(repaintSplash));
            loadThread.Start();
            InitializeComponent();
            newsSpiderControl1.Parent = this;
            // A failure while loading the data is ignored so the window still opens, and
            // Load2Graphics runs in either case.
            try
            {
                SpidingManager.LoadData();
            }
            catch { }
            SpidingManager.Load2Graphics();
            splash.Close();
            // Clearing splash ends the repaint loop in repaintSplash.
            splash = null;
            newsSpiderControl1.OnAboutRequest += new AboutRequestedEventHandler(onAbout);
        }
        private void setFore(object sender, ElapsedEventArgs e)
        {
        }

        private void loading()
        {
        }
        private void repaintSplash()
        {
            try
            {
                // Posts a repaint every 50 ms until the constructor sets splash to null; the splash is
                // repainted on its own thread when that thread handles its messages. Any exception
                // also ends the loop.
                while (splash != null)
                {
                    Thread.Sleep(50);
                    splash.BeginInvoke(new MethodInvoker(splash.Refresh));
                }
            }
            catch (Exception) { };
            try
            {
                // loadThread is the thread running this method, so both calls target itself; any
                // exception either one throws is ignored.
                loadThread.Interrupt();
            }
            catch { } ;
            try
            {
                loadThread.Abort();
            }
            catch { }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the spider control to fill the client area and sets the title that the
        /// constructor's FindWindow check looks for; it also wires the Closing and Load handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TContainer));
            this.newsSpiderControl1 = new Veldaren.Net.NewsSpider.NewsSpiderControl();
            this.SuspendLayout();

            this.newsSpiderControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newsSpiderControl1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.newsSpiderControl1.Name = "newsSpiderControl1";
            this.newsSpiderControl1.Size = new System.Drawing.Size(792, 485);
            this.newsSpiderControl1.TabIndex = 0;

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(792, 485);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.newsSpiderControl1});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.Name = "TContainer";
            this.Text = "Fast Newsgroup Extractor";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TContainer_Closing);
            this.Load += new System.EventHandler(this.TContainer_Load);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);

        }

        [STAThread]
        static void Main()
        {
            // The NewsSpider:: prefix resolves the type through the extern alias declared at the
            // top of this file.
            NewsSpider::ErrorHandlers.ThreadExceptionHandler teh = new NewsSpider::ErrorHandlers.ThreadExceptionHandler();
            // Subscribing before Application.Run sends UI-thread exceptions to the message-box
            // handler instead of the standard Windows Forms error dialog.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(teh.Application_ThreadException);
            Application.Run(new TContainer());
        }

        private void TContainer_Load(object sender, System.EventArgs e)
        {

        }

        private void TContainer_Closing(object sender, CancelEventArgs e)
        {
            // The service is stopped before its data is saved, and killing the process then ends
            // any threads that are still running.
            Veldaren.Net.NewsSpider.SpidingManager.StopService();
            Veldaren.Net.NewsSpider.SpidingManager.SaveData();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private void onAbout(object sender, AboutRequestedEventArgs evArg)
        {
            // Opens modally whenever the spider control raises OnAboutRequest, the event
            // subscribed at the end of the constructor.
            AboutForm dlg = new AboutForm();
            dlg.ShowDialog();
        }
    }
}

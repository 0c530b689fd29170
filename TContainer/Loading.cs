/*
 * Splash form that TContainer shows while the main window loads its data; TContainer keeps it
 * repainted from a second thread and closes it once loading ends.
 */
using Veldaren.Net.NewsSpider;
using System;
using System.Windows.Forms;

namespace TContainer
{
    public partial class Loading : Form
    {
        private PictureBox pictureBox1;
        private Label label1;

        private System.ComponentModel.Container components = null;

        public Loading()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the spider data first, so the form stays up for the whole load, and only then
        /// hides and closes it.
        /// </summary>
        private void lload()
        {
            SpidingManager.LoadData();
            Hide();
            Close();
        }
        protected override void Dispose(bool disposing)
        {
            // components stays null unless designer components were created, so the check avoids a
            // null call; base.Dispose runs in both cases.
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void Loading_Closed(object sender, EventArgs e) { }
        private void Loading_Load(object sender, EventArgs e) { }
    }
}

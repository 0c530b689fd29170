/*
 * Shows any unhandled Windows Forms UI-thread exception in a message box; the event handler passes
 * it to a one-argument overload, which adds an empty title.
 */
using System;
using System.Windows.Forms;

namespace ErrorHandlers
{
    public class ThreadExceptionHandler
    {
        public void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ShowErrorDialog(e.Exception);
        }

        private void ShowErrorDialog(Exception e)
        {
            ShowErrorDialog(e, "");
        }

        private void ShowErrorDialog(Exception e, string title)
        {
            // With the empty title, the box shows "Error: ", a blank line, then the exception's
            // full text including its stack trace.
            System.Windows.Forms.MessageBox.Show("Error: " + title + "\n\n" + e.ToString());
        }
    }
}

/*
 * Shows an exceptionForm dialog for an exception raised on the UI thread, matching the
 * Application.ThreadException handler signature.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Veldaren.Net.NewsSpider;

namespace ErrorHandlers
{
	public class ThreadExceptionHandler
	{
		public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			try
			{
				ShowThreadExceptionDialog(e.Exception);
			}
			catch(Exception exc)
			{
                // Reached only when showing the dialog itself fails. The message box describes
                // that second exception, not the original one, and finally exits the application
                // even if the message box also throws.
                try
                {
					string errorMsg = "Unhandled Exception:\r\n\r\n" + exc.Message + "\r\n\r\nError source: " + exc.Source +"\r\n\r\n"+exc.GetType()+ "\r\nStack Trace:\r\n"+exc.StackTrace;
                    MessageBox.Show(errorMsg, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                finally
                {
					Application.Exit();
                }
			}		
		}


        public void ShowThreadExceptionDialog(Exception ex)
        {
			exceptionForm eF = new exceptionForm(ex);
			eF.ShowDialog();
			return;			
        }
	}
}

// Stand-in for the SHDocVw COM interop (Internet Explorer automation): Navigate hands the
// address to the machine's browser (xdg-open) where there is one.
using System.Diagnostics;

namespace SHDocVw
{
    public class InternetExplorer
    {
        public bool Visible;

        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            if (!Visible) return;
            try
            {
                Process.Start(new ProcessStartInfo("xdg-open", URL) { UseShellExecute = false });
            }
            catch
            {
                // No browser on this machine.
            }
        }
    }
}

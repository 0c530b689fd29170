// Stand-in for LNSecurity, the outside licensing library the program calls: a plain trial that
// stays in force. CanWork is true for the trial days given to the constructor, counted from the
// first start on this machine, and false after; nothing is ever registered, so CanSave is false
// and ShowRegistration refuses every key.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace LNSecurity
{
    public class Registration
    {
        public readonly License lis;
        private readonly string product;
        private readonly int trialDays;

        public Registration(string productId, string edition, int trialDays, int maxRuns)
        {
            product = productId;
            this.trialDays = trialDays;
            lis = new License(TrialDaysLeft() > 0);
        }

        /// <summary>Nothing is registered here, so nothing may be saved.</summary>
        public bool CanSave
        {
            get { return false; }
        }

        private string TrialFile
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LNSecurity"), product + ".trial");
            }
        }

        /// <summary>
        /// Days left of the trial. The first start writes its date; a missing date is the first
        /// start, a date that cannot be read or lies ahead of the clock ends the trial.
        /// </summary>
        private int TrialDaysLeft()
        {
            DateTime first;
            try
            {
                if (!File.Exists(TrialFile))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(TrialFile));
                    File.WriteAllText(TrialFile, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                }
                first = DateTime.Parse(File.ReadAllText(TrialFile).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            catch
            {
                return 0;
            }
            TimeSpan used = DateTime.UtcNow - first;
            if (used < TimeSpan.Zero) return 0;
            return Math.Max(0, trialDays - (int)used.TotalDays);
        }

        /// <summary>Shows the registration information and refuses every key.</summary>
        public void ShowRegistration()
        {
            Form f = new Form();
            f.Text = "Registration";
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.ClientSize = new Size(360, 130);
            Label info = new Label();
            info.SetBounds(10, 10, 340, 40);
            info.Text = "This copy is not registered. Trial days left: " + TrialDaysLeft() + ".";
            TextBox key = new TextBox();
            key.SetBounds(10, 55, 340, 20);
            Button ok = new Button();
            ok.SetBounds(190, 95, 75, 23);
            ok.Text = "Register";
            ok.Click += delegate { MessageBox.Show(f, "The key is not valid.", "Registration"); };
            Button close = new Button();
            close.SetBounds(275, 95, 75, 23);
            close.Text = "Close";
            close.DialogResult = DialogResult.Cancel;
            f.Controls.AddRange(new Control[] { info, key, ok, close });
            f.CancelButton = close;
            f.ShowDialog();
            f.Dispose();
        }
    }

    public class License
    {
        public readonly bool CanWork;

        public License(bool canWork)
        {
            CanWork = canWork;
        }
    }
}

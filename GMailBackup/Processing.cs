using System;
using System.Drawing;
using System.Windows.Forms;

namespace GMailBackup
{
    /// <summary>The "please wait" window shown while the users are checked; Close stops the check.</summary>
    public class Processing : Form
    {
        public delegate void CloseProcessing(bool p_boolCloseProcessing);
        public event CloseProcessing OnCloseButtonClick;

        public Processing()
        {
            Text = Common.ConfigurationManager.PRODUCTNAME;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // With no control box, the Close button below is the only way to leave the window
            // while the check runs.
            ControlBox = false;
            ClientSize = new Size(320, 110);
            Button btnClose = new Button { Text = "Close", Location = new Point(235, 75), Size = new Size(75, 25) };
            btnClose.Click += (s, e) =>
            {
                // Subscribers hear of the stop before the window closes. The handler is only ever
                // called with true.
                if (OnCloseButtonClick != null)
                    OnCloseButtonClick(true);
                Close();
            };
            Controls.Add(new Label { Text = "Processing, please wait...", Location = new Point(15, 15), AutoSize = true });
            Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(15, 42), Size = new Size(295, 18) });
            Controls.Add(btnClose);
        }

        /// <summary>
        /// OathUserProfile disposes this window from within its own dialog loop; Mono then ends the loop but leaves the
        /// main window disabled, so while the loop runs the window is closed and left to be disposed later.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Modal is true only while ShowDialog is running. Once it has returned, a later
            // Dispose reaches the base class and the window is released.
            if (Modal)
                Close();
            else
                base.Dispose(disposing);
        }
    }
}

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GMailBackup.Dialog
{
    /// <summary>The backup's first step: how the users to back up are given.</summary>
    public class MultipleOptions : Form
    {
        public delegate void OptionSelected(string p_strOption);
        public event OptionSelected OnOptionSelected;

        private readonly RadioButton[] m_rbOptions;
        private readonly Button btnNext = new Button { Text = "Next", Location = new Point(170, 150), Size = new Size(75, 25) };
        private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(255, 150), Size = new Size(75, 25) };

        public MultipleOptions()
        {
            Text = Common.ConfigurationManager.PRODUCTNAME;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(345, 190);
            string[] strOptions = { "Import By OAuth", "Import From CSV", "Import from Server", "Single User Backup" };
            // Buttons are stacked 30 pixels apart from y = 20, and the first starts checked, so
            // one button is always checked for First at Next.
            m_rbOptions = strOptions.Select((s, i) => new RadioButton { Text = s, Location = new Point(30, 20 + i * 30), AutoSize = true, Checked = i == 0 }).ToArray();
            Controls.AddRange(m_rbOptions);
            Controls.Add(btnNext);
            Controls.Add(btnCancel);
            CancelButton = btnCancel;
            btnNext.Click += new EventHandler(btnNext_Click);
        }

        /// <summary>
        /// The main window disposes this dialog from the option's handler, while its dialog loop still runs, and then shows
        /// the next dialog; Mono ends every dialog loop of the thread once the running one's form is disposed, so while
        /// the loop runs the dialog is closed and left to be disposed later.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Modal is true only while ShowDialog runs; outside it the normal dispose runs.
            if (Modal)
                Close();
            else
                base.Dispose(disposing);
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // The option's display text is what subscribers get, so changing a label changes the
            // value they match on. Next does not close the dialog itself.
            if (OnOptionSelected != null)
                OnOptionSelected(m_rbOptions.First(rb => rb.Checked).Text);
        }
    }
}

using System;
using System.Windows.Forms;

namespace GMailBackup
{
    /// <summary>The service-account backup's settings that the admin gave: project, service account, .p12 key, user list and date range.</summary>
    public class AdminData
    {
        public string csvFilepath;
        public string from;
        public string to;
        public string p12FileBytes;
        public string p12key;
        public string ProjectName;
        public string serviceEmailID;
    }

    /// <summary>What a backup thread of the progress grid works on.</summary>
    public class ThreadData
    {
        public string ReaderKey;
        public string CurrentUserName;
    }
}

namespace GMailBackup.Dialog
{
    /// <summary>One throttle time slot.</summary>
    public class ThrottleDates
    {
        public DateTime StartDate;
        public DateTime EndDate;
    }
}

namespace UIGadgets
{
    /// <summary>A small "please wait" window.</summary>
    public class LoadingView : Form
    {
        public LoadingView()
        {
            Text = "Loading...";
            // A fixed tool window cannot be resized and has no minimize or maximize buttons.
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new System.Drawing.Size(240, 80);
            // Docking fill with centred alignment keeps the text in the middle whatever the window
            // size.
            Controls.Add(new Label { Text = "Please wait...", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
        }
    }
}

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// Carries no data. Handlers learn which link was clicked only from which event fired.
    /// </summary>
    public class LinkEventArgs : EventArgs
    {
    }

    /// <summary>The welcome page: a link that starts the backup and a link to the help.</summary>
    public class WelCome : UserControl
    {
        public delegate void SendEventHandler(object sender, LinkEventArgs e);
        public event SendEventHandler SendProductLinkEvent;
        public event SendEventHandler SendHelpLinkEvent;

        private readonly LinkLabel m_lnkFirst = new LinkLabel { Location = new System.Drawing.Point(40, 40), AutoSize = true };
        private readonly Label m_lblFirst = new Label { Location = new System.Drawing.Point(40, 65), AutoSize = true };
        private readonly LinkLabel m_lnkSecond = new LinkLabel { Text = "Help", Location = new System.Drawing.Point(40, 105), AutoSize = true };

        public WelCome()
        {
            // Handlers receive the WelCome control as sender, not the LinkLabel that was clicked.
            m_lnkFirst.LinkClicked += (s, e) => { if (SendProductLinkEvent != null) SendProductLinkEvent(this, new LinkEventArgs()); };
            m_lnkSecond.LinkClicked += (s, e) => { if (SendHelpLinkEvent != null) SendHelpLinkEvent(this, new LinkEventArgs()); };
            Controls.AddRange(new Control[] { m_lnkFirst, m_lblFirst, m_lnkSecond });
        }

        /// <summary>
        /// FirstLink sets the clickable link's text. FirstLinkText sets the plain label below it.
        /// </summary>
        public string FirstLink { get { return m_lnkFirst.Text; } set { m_lnkFirst.Text = value; } }
        public string FirstLinkText { get { return m_lblFirst.Text; } set { m_lblFirst.Text = value; } }
        public string SecondLinkText { get { return m_lnkSecond.Text; } set { m_lnkSecond.Text = value; } }
    }
}

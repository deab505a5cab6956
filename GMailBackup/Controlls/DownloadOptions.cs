using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataSourceCommon;

namespace GMailBackup.Controlls
{
    /// <summary>
    /// The backup's options: what to download, the output format and folder, the date range, delete after download
    /// and the labels to include. Start hands them to the main window, which starts the backup.
    /// </summary>
    public class DownloadOptions : UserControl
    {
        public AdminData m_Admindata = null;
        public bool m_IsOAthSelect = false;

        private readonly CheckBox chkEmails = new CheckBox { Text = "Emails", Checked = true, Location = new Point(30, 45), AutoSize = true };
        private readonly CheckBox chkContacts = new CheckBox { Text = "Contacts", Location = new Point(130, 45), AutoSize = true };
        private readonly CheckBox chkCalendar = new CheckBox { Text = "Calendar", Location = new Point(230, 45), AutoSize = true };
        private readonly CheckBox chkDocuments = new CheckBox { Text = "Documents", Location = new Point(330, 45), AutoSize = true };
        private readonly RadioButton[] m_rbFormats;
        private readonly TextBox txtDestination = new TextBox { Location = new Point(30, 160), Size = new Size(380, 20) };
        private readonly Button btnBrowse = new Button { Text = "Browse", Location = new Point(420, 158), Size = new Size(75, 23) };
        private readonly CheckBox chkDateFilter = new CheckBox { Text = "Only mails from", Location = new Point(30, 200), AutoSize = true };
        private readonly DateTimePicker dtFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(160, 198), Size = new Size(110, 20), Enabled = false };
        private readonly DateTimePicker dtTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(300, 198), Size = new Size(110, 20), Enabled = false };
        private readonly CheckBox chkDelete = new CheckBox { Text = "Delete mails from the server after download", Location = new Point(30, 235), AutoSize = true };
        private readonly CheckBox chkIncludeFolders = new CheckBox { Text = "Only these labels (comma separated, or a CSV file)", Location = new Point(30, 270), AutoSize = true };
        private readonly TextBox txtFolders = new TextBox { Location = new Point(30, 295), Size = new Size(380, 20), Enabled = false };
        private readonly Button btnFolderCSV = new Button { Text = "CSV...", Location = new Point(420, 293), Size = new Size(75, 23), Enabled = false };
        private readonly Button btnStart = new Button { Text = "Start", Location = new Point(420, 340), Size = new Size(75, 25) };
        private bool m_bFolderCSV = false;

        public DownloadOptions()
        {
            BackColor = Color.White;
            Controls.Add(new Label { Text = "Download", Location = new Point(20, 20), AutoSize = true, Font = new Font("Verdana", 9F, FontStyle.Bold) });
            Controls.Add(new Label { Text = "Save as", Location = new Point(20, 80), AutoSize = true, Font = new Font("Verdana", 9F, FontStyle.Bold) });
            Controls.Add(new Label { Text = "Destination folder", Location = new Point(20, 137), AutoSize = true, Font = new Font("Verdana", 9F, FontStyle.Bold) });
            Controls.Add(new Label { Text = "to", Location = new Point(280, 201), AutoSize = true });
            OUTPUT_MAILSTORE_TYPE[] objFormats = { OUTPUT_MAILSTORE_TYPE.EML, OUTPUT_MAILSTORE_TYPE.MSG, OUTPUT_MAILSTORE_TYPE.MBOX, OUTPUT_MAILSTORE_TYPE.PST };
            string[] strFormats = { "EML", "MSG", "MBOX", "PST" };
            // The first button, EML, starts checked, and clicking can't clear every radio button
            // on one container, so First in btnStart_Click always finds one. Tag carries the
            // format.
            m_rbFormats = objFormats.Select((f, i) => new RadioButton { Text = strFormats[i], Tag = f, Checked = i == 0, Location = new Point(30 + i * 100, 105), AutoSize = true }).ToArray();
            Controls.AddRange(m_rbFormats);
            Controls.AddRange(new Control[] { chkEmails, chkContacts, chkCalendar, chkDocuments, txtDestination, btnBrowse, chkDateFilter, dtFrom, dtTo,
                                              chkDelete, chkIncludeFolders, txtFolders, btnFolderCSV, btnStart });
            chkDateFilter.CheckedChanged += (s, e) => dtFrom.Enabled = dtTo.Enabled = chkDateFilter.Checked;
            chkIncludeFolders.CheckedChanged += (s, e) => txtFolders.Enabled = btnFolderCSV.Enabled = chkIncludeFolders.Checked;
            // Any edit means the labels no longer come only from the CSV.
            txtFolders.TextChanged += (s, e) => m_bFolderCSV = false;
            btnBrowse.Click += (s, e) =>
            {
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        txtDestination.Text = dlg.SelectedPath;
            };
            btnFolderCSV.Click += new EventHandler(btnFolderCSV_Click);
            btnStart.Click += new EventHandler(btnStart_Click);
        }

        private void btnFolderCSV_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv|All files|*.*" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // Every line is split at commas, trimmed, and empty parts dropped: lines "Inbox,
                // Sent" and "Work" give "Inbox,Sent,Work".
                txtFolders.Text = string.Join(",", File.ReadAllLines(dlg.FileName).SelectMany(l => l.Split(',')).Select(f => f.Trim()).Where(f => f.Length > 0));
                // Set after the text, because assigning Text raises TextChanged, which clears the
                // flag.
                m_bFolderCSV = true;
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // The control must sit on FrmMain; any other parent form throws InvalidCastException
            // here, before any check.
            FrmMain objMain = (FrmMain)ParentForm;
            if (!(chkEmails.Checked || chkContacts.Checked || chkCalendar.Checked || chkDocuments.Checked))
            {
                GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "Please select at least one item to download.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                return;
            }
            // False for an empty path too.
            if (!Directory.Exists(txtDestination.Text))
            {
                GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "Directory doesn't exist.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Exclamation);
                return;
            }
            // Dates only, with the time of day dropped; equal dates allow a one-day range.
            if (chkDateFilter.Checked && dtFrom.Value.Date > dtTo.Value.Date)
            {
                GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "'From date' should be less than or equal to 'To date'.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Information);
                return;
            }
            objMain.Emails = chkEmails.Checked;
            objMain.Contacts = chkContacts.Checked;
            objMain.Calendar = chkCalendar.Checked;
            objMain.Documents = chkDocuments.Checked;
            objMain.EMLFormat = (OUTPUT_MAILSTORE_TYPE)m_rbFormats.First(rb => rb.Checked).Tag;
            objMain.DestinationFolder = txtDestination.Text;
            // DateTime.MinValue for both bounds means no date filter.
            objMain.m_dtDownLoadStartDateTime = chkDateFilter.Checked ? dtFrom.Value.Date : DateTime.MinValue;
            objMain.m_dtDownLoadEndDatetime = chkDateFilter.Checked ? dtTo.Value.Date : DateTime.MinValue;
            objMain.m_bDeleteAfterDownLoad = chkDelete.Checked;
            objMain.m_bIncludeFolders = chkIncludeFolders.Checked;
            // Labels are trimmed and upper-cased, and empties dropped: " inbox ,Sent," gives INBOX
            // and SENT. Null when the option is off; checked with blank text gives an empty list.
            objMain.m_IncludeFoldrList = chkIncludeFolders.Checked ? new ArrayList(txtFolders.Text.Split(',').Select(f => f.Trim().ToUpper()).Where(f => f.Length > 0).ToArray()) : null;
            // True only while the list is exactly what the CSV gave.
            objMain.Folder_CSV = chkIncludeFolders.Checked && m_bFolderCSV;
            // Called last, after every option above is set on the main window.
            objMain.LoadMultiUserProgressDetails();
        }
    }
}

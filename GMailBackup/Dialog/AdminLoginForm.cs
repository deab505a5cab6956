using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace GMailBackup.Dialog
{
    /// <summary>
    /// The admin's settings of a domain backup: admin ID, the project and service account with its .p12 key,
    /// the CSV of users and the date range.
    /// </summary>
    public class AdminLoginForm : Form
    {
        /// <summary>
        /// Raised only when the date range box is checked, with both values cut to their date part.
        /// </summary>
        public delegate void GetDateFilter(DateTime p_From, DateTime p_TO);
        /// <summary>
        /// p_p12Key carries the key password and f_p12FileBytes the key file as hex; both are null
        /// when no key file path is given, and p_Add is always true from this form.
        /// </summary>
        public delegate void GetAdminData(string p_AdminUserID, string p_ProjName, string p_SerEmail, string p_p12Key, string f_p12FileBytes, string p_CSVfilePath, bool p_Add);
        public event GetDateFilter eveGetDateFilter;
        public event GetAdminData eveGetAdminData;

        /// <summary>
        /// Set only after every check in btnOk_Click passes, just before the events are raised.
        /// </summary>
        public bool m_IsValidUser = false;
        private readonly TextBox txtAdmin = new TextBox();
        private readonly TextBox txtProject = new TextBox();
        private readonly TextBox txtServiceEmail = new TextBox();
        private readonly TextBox txtP12File = new TextBox();
        private readonly TextBox txtP12Password = new TextBox { UseSystemPasswordChar = true };
        private readonly TextBox txtCSVFile = new TextBox();
        private readonly CheckBox chkDateFilter = new CheckBox { Text = "Date range", AutoSize = true };
        private readonly DateTimePicker dtFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Enabled = false };
        private readonly DateTimePicker dtTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Enabled = false };
        private readonly Button btnOk = new Button { Text = "OK", Size = new Size(75, 25) };
        private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 25) };

        public AdminLoginForm()
        {
            Text = Common.ConfigurationManager.PRODUCTNAME;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(470, 300);
            AddRow(0, "Admin email ID", txtAdmin, null);
            AddRow(1, "Project name", txtProject, null);
            AddRow(2, "Service account email", txtServiceEmail, null);
            AddRow(3, "P12 key file", txtP12File, "Key files (*.p12)|*.p12|All files|*.*");
            AddRow(4, "P12 key password", txtP12Password, null);
            AddRow(5, "Users CSV file", txtCSVFile, "CSV files (*.csv)|*.csv|All files|*.*");
            chkDateFilter.Location = new Point(15, 200);
            dtFrom.Location = new Point(160, 198);
            dtFrom.Size = new Size(120, 20);
            dtTo.Location = new Point(300, 198);
            dtTo.Size = new Size(120, 20);
            chkDateFilter.CheckedChanged += (s, e) => dtFrom.Enabled = dtTo.Enabled = chkDateFilter.Checked;
            btnOk.Location = new Point(290, 255);
            btnCancel.Location = new Point(375, 255);
            Controls.AddRange(new Control[] { chkDateFilter, dtFrom, dtTo, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            btnOk.Click += new EventHandler(btnOk_Click);
        }

        private void AddRow(int p_iRow, string p_strLabel, TextBox p_txtBox, string p_strBrowseFilter)
        {
            // Rows are 30 pixels apart from y = 15, so row 5 sits at 165 and the date row at 200
            // stays clear of it.
            int iTop = 15 + p_iRow * 30;
            Controls.Add(new Label { Text = p_strLabel, Location = new Point(15, iTop + 3), AutoSize = true });
            p_txtBox.Location = new Point(160, iTop);
            // Rows with a browse button get a text box 35 pixels narrower, so it ends at 415 and
            // leaves room for the button at 420; both widths end at x = 450.
            p_txtBox.Size = new Size(p_strBrowseFilter == null ? 290 : 255, 20);
            Controls.Add(p_txtBox);
            if (p_strBrowseFilter != null)
            {
                Button btnBrowse = new Button { Text = "...", Location = new Point(420, iTop - 1), Size = new Size(30, 22) };
                btnBrowse.Click += (s, e) =>
                {
                    // The lambda captures this row's text box and filter, so each browse button
                    // fills only its own row.
                    using (OpenFileDialog dlg = new OpenFileDialog { Filter = p_strBrowseFilter })
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                            p_txtBox.Text = dlg.FileName;
                };
                Controls.Add(btnBrowse);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string strP12FileBytes = null;
            // The CSV file is required; the key file is optional.
            if (!File.Exists(txtCSVFile.Text))
            {
                GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "Please browse the CSV file.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                return;
            }
            // Only the date parts are compared, so equal days pass and the time of day is ignored.
            if (chkDateFilter.Checked && dtFrom.Value.Date > dtTo.Value.Date)
            {
                GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "'From date' should be less than or equal to 'To date'.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                return;
            }
            if (txtP12File.Text.Length > 0)
            {
                try
                {
                    byte[] p12Bytes = File.ReadAllBytes(txtP12File.Text);
                    // Opening the key with the password rejects a wrong password or a bad file
                    // here, before anything is raised; only the raw bytes are kept.
                    new X509Certificate2(p12Bytes, txtP12Password.Text, X509KeyStorageFlags.Exportable).Dispose();
                    // Two uppercase hex digits per byte with the dashes removed, e.g. bytes 0x0A,
                    // 0xFF give "0AFF", twice the file length.
                    strP12FileBytes = BitConverter.ToString(p12Bytes).Replace("-", "");
                }
                catch (Exception ex) when (ex is CryptographicException || ex is IOException)
                {
                    GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "The P12 key file could not be opened with this password.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Warning);
                    return;
                }
            }
            m_IsValidUser = true;
            // The date filter is raised before the admin data.
            if (chkDateFilter.Checked && eveGetDateFilter != null)
                eveGetDateFilter(dtFrom.Value.Date, dtTo.Value.Date);
            if (eveGetAdminData != null)
                eveGetAdminData(txtAdmin.Text.Trim(), txtProject.Text.Trim(), txtServiceEmail.Text.Trim(), txtP12File.Text.Length > 0 ? txtP12Password.Text : null,
                                strP12FileBytes, txtCSVFile.Text, true);
            // Setting DialogResult closes the modal dialog; every failed check above returns first
            // and keeps it open.
            DialogResult = DialogResult.OK;
        }
    }
}

using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GMailBackup.Dialog
{
    /// <summary>The accounts of a Gmail backup: one account with its password, or a CSV of accounts and passwords.</summary>
    public class SinleUserCredentials : Form
    {
        public delegate void GetUserNameAndPassWord(string p_strUserName, string p_strUserPassword);
        public delegate void CSVFound(string p_csvpath);
        public delegate void GetUserImportRadioButtonFileName(RadioButton p_RadionButtonImportUser);
        public event GetUserNameAndPassWord OnGetUserNameAndPassWord;
        public event CSVFound OnCSVFound;
        public event GetUserImportRadioButtonFileName OnGetImportRadioButton;

        /// <summary>
        /// Single mode is checked by default, matching the CSV controls starting disabled.
        /// </summary>
        private readonly RadioButton rbSingle = new RadioButton { Text = "Single User Backup", Checked = true, Location = new Point(15, 15), AutoSize = true };
        private readonly RadioButton rbCSV = new RadioButton { Text = "Import From CSV", Location = new Point(15, 105), AutoSize = true };
        private readonly TextBox txtUserName = new TextBox { Location = new Point(120, 42), Size = new Size(240, 20) };
        private readonly TextBox txtPassword = new TextBox { Location = new Point(120, 72), Size = new Size(240, 20), UseSystemPasswordChar = true };
        private readonly TextBox txtCSVFile = new TextBox { Location = new Point(120, 132), Size = new Size(205, 20), Enabled = false };
        private readonly Button btnBrowse = new Button { Text = "...", Location = new Point(330, 131), Size = new Size(30, 22), Enabled = false };
        private readonly Button btnOk = new Button { Text = "OK", Location = new Point(200, 175), Size = new Size(75, 25) };
        private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(285, 175), Size = new Size(75, 25) };

        public SinleUserCredentials()
        {
            Text = Common.ConfigurationManager.PRODUCTNAME;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(380, 215);
            Controls.Add(new Label { Text = "Email ID", Location = new Point(35, 45), AutoSize = true });
            Controls.Add(new Label { Text = "Password", Location = new Point(35, 75), AutoSize = true });
            Controls.Add(new Label { Text = "CSV file", Location = new Point(35, 135), AutoSize = true });
            Controls.AddRange(new Control[] { rbSingle, rbCSV, txtUserName, txtPassword, txtCSVFile, btnBrowse, btnOk, btnCancel });
            // Toggling either radio button also raises this handler on rbCSV, so this one handler
            // covers both directions.
            rbCSV.CheckedChanged += (s, e) =>
            {
                txtCSVFile.Enabled = btnBrowse.Enabled = rbCSV.Checked;
                txtUserName.Enabled = txtPassword.Enabled = !rbCSV.Checked;
            };
            btnBrowse.Click += (s, e) =>
            {
                using (OpenFileDialog dlg = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv|All files|*.*" })
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        txtCSVFile.Text = dlg.FileName;
            };
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            btnOk.Click += new EventHandler(btnOk_Click);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // In CSV mode only the file's existence is checked; in single mode the trimmed email
            // and the untrimmed password must both be non-empty.
            if (rbCSV.Checked ? !File.Exists(txtCSVFile.Text) : (txtUserName.Text.Trim().Length == 0 || txtPassword.Text.Length == 0))
            {
                GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, rbCSV.Checked ? "Please browse the CSV file." : "Please enter the email ID and password.",
                                                 GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                return;
            }
            // The chosen radio button is raised before the data events.
            if (OnGetImportRadioButton != null)
                OnGetImportRadioButton(rbCSV.Checked ? rbCSV : rbSingle);
            if (rbCSV.Checked)
            {
                if (OnCSVFound != null)
                    OnCSVFound(txtCSVFile.Text);
            }
            else if (OnGetUserNameAndPassWord != null)
                OnGetUserNameAndPassWord(txtUserName.Text.Trim(), txtPassword.Text);
            // Reached only with valid input, so the dialog closes only then.
            DialogResult = DialogResult.OK;
        }
    }
}

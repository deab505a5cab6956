using System;
using System.Drawing;
using System.Windows.Forms;

namespace GMailBackup.Dialog
{
    /// <summary>The credentials of the one account a "Single User Backup" backs up.</summary>
    public class AdminCredentials : Form
    {
        public delegate void GetCSVFileName(string p_strCSVFilePath);
        public delegate void GetUserImportRadioButtonFileName(RadioButton p_ImportRadioButton);
        public delegate void GetUserNameAndPassWord(string p_strUserName, string p_strUserPassword);
        public delegate void GetOauthDetails(string p_ConsumerKey, string p_ConsumerSecret, string p_domain, string p_UserID, string p_Password);
        public delegate void GetOAuthStatus(bool p_IsOAuth);
        public event GetCSVFileName OnGetCSVPath;
        public event GetUserImportRadioButtonFileName OnGetImportRadioButton;
        public event GetUserNameAndPassWord OnGetUserNameAndPassWord;
        public event GetOauthDetails OnGetOauthDetails;
        public event GetOAuthStatus OnGetOAuthStatus;

        public bool m_IsValidUser = false;
        private readonly RadioButton m_rbOption;
        private readonly TextBox txtUserName = new TextBox { Location = new Point(110, 20), Size = new Size(220, 20) };
        private readonly TextBox txtPassword = new TextBox { Location = new Point(110, 50), Size = new Size(220, 20), UseSystemPasswordChar = true };
        private readonly Button btnOk = new Button { Text = "OK", Location = new Point(170, 90), Size = new Size(75, 25) };
        /// <summary>
        /// Its DialogResult lets Cancel close the dialog without running the OK validation.
        /// </summary>
        private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(255, 90), Size = new Size(75, 25) };

        public AdminCredentials(string p_strOption)
        {
            // This button is never added to Controls. It exists only to be handed to
            // OnGetImportRadioButton subscribers, already checked.
            m_rbOption = new RadioButton { Text = p_strOption, Checked = true };
            Text = p_strOption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(345, 130);
            Controls.Add(new Label { Text = "Email ID", Location = new Point(20, 23), AutoSize = true });
            Controls.Add(new Label { Text = "Password", Location = new Point(20, 53), AutoSize = true });
            Controls.AddRange(new Control[] { txtUserName, txtPassword, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            btnOk.Click += new EventHandler(btnOk_Click);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string strUser = txtUserName.Text.Trim();
            // IndexOf('@') <= 0 rejects both a missing '@' (-1) and a leading one (0), and
            // EndsWith rejects a trailing one. So "a@b" passes while "@b" and "a@" fail. The user
            // name is trimmed but the password is not.
            if (strUser.IndexOf('@') <= 0 || strUser.EndsWith("@") || txtPassword.Text.Length == 0)
            {
                GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "Please enter a valid email ID and password.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                return;
            }
            m_IsValidUser = true;
            // Subscribers are notified in a fixed order: the checked option button, then OAuth
            // off, then the credentials. This happens only after validation passes.
            if (OnGetImportRadioButton != null)
                OnGetImportRadioButton(m_rbOption);
            if (OnGetOAuthStatus != null)
                OnGetOAuthStatus(false);
            if (OnGetUserNameAndPassWord != null)
                OnGetUserNameAndPassWord(strUser, txtPassword.Text);
            // Setting DialogResult closes the modal dialog. On a failed check the dialog stays
            // open.
            DialogResult = DialogResult.OK;
        }
    }
}

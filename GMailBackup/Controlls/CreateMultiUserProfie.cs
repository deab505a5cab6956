using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GMailBackup.Controlls
{
    /// <summary>The accounts of a password backup: one account, or those of a CSV of "user,password" lines, each with a check box.</summary>
    public class CreateMultiUserProfie : UserControl
    {
        public delegate void UdateDictionary(ListDictionary p_objListDictionary);
        public delegate void EntriesFound(bool p_entriesFound, bool p_suggestAnotherTool);
        public event UdateDictionary OnUpdateDictionary;
        public event EntriesFound OnEntriesFound;

        private readonly ListDictionary m_objUserPasswords = new ListDictionary();
        private readonly DataGridView sysDataGridView = new DataGridView
        {
            Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = Color.White, SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        private readonly Button btnNext = new Button { Text = "Next", Dock = DockStyle.Right, Width = 80 };

        public CreateMultiUserProfie(string p_strDomain, string p_strAdminUser, string p_strAdminPassword, bool p_bIsSingleUser)
        {
            // Column 0 is the check box and column 1 the user; btnNext_Click reads them by index.
            sysDataGridView.Columns.Add(new DataGridViewCheckBoxColumn { Name = "checkbox", HeaderText = "", Width = 30, AutoSizeMode = DataGridViewAutoSizeColumnMode.None });
            sysDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Username", HeaderText = "UserName", ReadOnly = true });
            Panel panelBottom = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            panelBottom.Controls.Add(btnNext);
            Label lblHeader = new Label { Text = "Select the users to back up", Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Verdana", 9F, FontStyle.Bold) };
            // Docking lays out the last added controls first, so the header and bottom panel take
            // their strips and the grid, added first, fills what remains.
            Controls.Add(sysDataGridView);
            Controls.Add(panelBottom);
            Controls.Add(lblHeader);
            btnNext.Click += new EventHandler(btnNext_Click);
        }

        public CreateMultiUserProfie(string p_strDomain, string p_strAdminUser, string p_strAdminPassword, bool p_bIsSingleUser, string p_strConsumerKey, string p_strConsumerSecret)
            : this(p_strDomain, p_strAdminUser, p_strAdminPassword, p_bIsSingleUser)
        {
        }

        public void ClearGridRows()
        {
            sysDataGridView.Rows.Clear();
            m_objUserPasswords.Clear();
        }

        /// <summary>
        /// Passes true as invalid, so a rejected account gives (false, true) when no other account
        /// is held.
        /// </summary>
        public void GetSingleUser(string p_strUserName, string p_strPassword)
        {
            AddUser(p_strUserName, p_strPassword);
            RaiseEntriesFound(true);
        }

        /// <summary>Reads the accounts of a CSV file: one "user,password" a line.</summary>
        public void GetAllUserFromCSVFile(string p_strCSVFilePath)
        {
            bool bInvalidFound = false;
            if (File.Exists(p_strCSVFilePath))
            {
                foreach (string strLine in File.ReadAllLines(p_strCSVFilePath))
                {
                    string[] strFields = strLine.Split(',');
                    // Only the first two fields count. Blank lines are skipped without marking the
                    // file invalid; any other rejected line marks it.
                    if (strFields.Length < 2 || !AddUser(strFields[0].Trim(), strFields[1].Trim()))
                        bInvalidFound |= strLine.Trim().Length > 0;
                }
            }
            RaiseEntriesFound(bInvalidFound);
        }

        /// <summary>The domain's users can't be listed with the admin's password: no user is found.</summary>
        public void GetAllUsersFromServer()
        {
            RaiseEntriesFound(false);
        }

        /// <summary>A password backup has no service account: no user is found.</summary>
        public void GetFromOath()
        {
            RaiseEntriesFound(false);
        }

        private bool AddUser(string p_strUserName, string p_strPassword)
        {
            int iAt = p_strUserName.IndexOf('@');
            // Needs an '@' (the first one found) that is neither first nor last, and a non-empty
            // password. ListDictionary compares keys case-sensitively, so only an exact repeat
            // counts as a duplicate.
            if (iAt <= 0 || iAt == p_strUserName.Length - 1 || p_strPassword.Length == 0 || m_objUserPasswords.Contains(p_strUserName))
                return false;
            m_objUserPasswords.Add(p_strUserName, p_strPassword);
            sysDataGridView.Rows.Add(true, p_strUserName);
            return true;
        }

        /// <summary>
        /// Example: a file holding only "bob,pw" (no '@') gives (false, true), and a missing file
        /// gives (false, false). Accounts added earlier still count, as nothing clears them here.
        /// </summary>
        private void RaiseEntriesFound(bool p_bInvalidFound)
        {
            if (OnEntriesFound != null)
                OnEntriesFound(m_objUserPasswords.Count > 0, m_objUserPasswords.Count == 0 && p_bInvalidFound);
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            ListDictionary objSelected = new ListDictionary();
            // Commits any pending check box edit first; otherwise the box clicked last may still
            // be in edit and be read with its old value.
            sysDataGridView.EndEdit();
            foreach (DataGridViewRow row in sysDataGridView.Rows)
            {
                // Only a boxed true counts.
                if (true.Equals(row.Cells[0].Value))
                    objSelected.Add(row.Cells[1].Value, m_objUserPasswords[row.Cells[1].Value]);
            }
            if (objSelected.Count == 0)
            {
                GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "Please select at least one user.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                return;
            }
            if (OnUpdateDictionary != null)
                OnUpdateDictionary(objSelected);
        }
    }
}

#region Using Directives

using GMailBackup.Common;
using GMailBackup.Properties;

using Google.Apis.Admin.Directory.directory_v1;
using Google.Apis.Admin.Directory.directory_v1.Data;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Util.Store;

using Logger;

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using Google.Apis.Http;
using Google.Apis.Requests;

#endregion

namespace GMailBackup.Controlls
{
    /// <summary>
    /// Lists domain users read from a CSV file, keeping only entries the Admin Directory API
    /// confirms. Each row has a checkbox, and a header checkbox selects or clears all rows. Next
    /// raises OnUpdateList with the checked user names.
    /// </summary>
    public class OathUserProfile : UserControl
    {
        #region Constructor

        public OathUserProfile(AdminData p_AdminData, string p_Domain, string p_User, string p_Passwd, string p_Consmerkey, string p_ConsumerSecrtkey)
        {
            InitializeComponent();

            m_strDomainName = p_Domain;
            m_strUserName = p_User;
            m_strPassWord = p_Passwd;

            m_strConsKey = p_Consmerkey;
            m_strConsecretKey = p_ConsumerSecrtkey;

            m_AdminData = p_AdminData;
        }

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        public OathUserProfile(string p_Domain, string p_User, string p_Passwd, string p_Consmerkey, string p_ConsumerSecrtkey)
        {
            InitializeComponent();

            m_strDomainName = p_Domain;
            m_strUserName = p_User;
            m_strPassWord = p_Passwd;

            m_strConsKey = p_Consmerkey;
            m_strConsecretKey = p_ConsumerSecrtkey;
        }

        /// <summary>
        /// Constructor(for csv based download)
        /// </summary>
        public OathUserProfile(AdminData p_AdminData)
        {
            InitializeComponent();
            m_AdminData = p_AdminData;
        }

        #endregion Constructor

        #region Event

        public event EntriesFound OnEntriesFound;

        public event UpdateList OnUpdateList;

        public delegate void CloseProcessing();

        public delegate void EntriesFound(bool p_EntriesFound, bool p_isSuggestOtherTool);

        public delegate void UpdateList(ArrayList p_usrLst, AdminData p_Admindata);

        #endregion Event

        #region Method

        /// <summary>
        /// Get administrator domain users from csv file.
        /// </summary>
        public void GetFromOath()
        {
            try
            {
                m_objProcessing = new Processing();
                // The close button only sets the stop flag. The worker checks it before reading
                // each line, so a lookup already in progress finishes first.
                m_objProcessing.OnCloseButtonClick += new Processing.CloseProcessing(m_objProcessing_OnCloseButtonClick);
                m_objFetchUsersWorkerThread = new BackgroundWorker();
                m_objFetchUsersWorkerThread.DoWork += new DoWorkEventHandler(aduserFromCSV);
                m_objFetchUsersWorkerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_objFetchUsersWorkerThread_RunWorkerCompleted);
                m_objFetchUsersWorkerThread.RunWorkerAsync();
                // ShowDialog blocks until the Processing dialog is disposed by Close, so the
                // worker must be started before this call. The dialog owns the only cancel path,
                // through its close button.
                m_objProcessing.ShowDialog(this);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "OathUserProfile", ex);
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread and reaches the grid only through Invoke. A line
        /// that fails the address pattern or the directory lookup is dropped. A failing line is
        /// logged and the loop moves on to the next line.
        /// </summary>
        private void aduserFromCSV(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Rebuilds the columns Chk (bool) and User (string). The handlers below index rows
                // by these names.
                CreateUserNamePassDataTable(ref m_objGlobalUserNamePassHolder);

                if (File.Exists(m_AdminData.csvFilepath))
                {
                    // This returns null if authorization fails. Every lookup then returns false
                    // and the table stays empty.
                    m_objDirectoryService = CreateDirectoryService(m_strAdminID);

                    StreamReader streamReader = new StreamReader(m_AdminData.csvFilepath);
                    while (!streamReader.EndOfStream)
                    {
                        string userName = null;

                        try
                        {
                            if (!m_boolStopFetchingUsers)
                            {
                                userName = streamReader.ReadLine();

                                if (userName.Contains(","))
                                {
                                    userName = userName.Substring(0, userName.IndexOf(","));
                                }

                                // The 250 ms match timeout throws RegexMatchTimeoutException on a
                                // slow match. The per-line catch logs it and skips the line.
                                bool emailCheck = Regex.IsMatch(userName, @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                                                                  RegexOptions.IgnoreCase, new TimeSpan(0, 0, 0, 0, 250));
                                if (emailCheck)
                                    if (AuthenticateIsValidUserID(userName))
                                    {
                                        // Users are added already checked, which matches the
                                        // header checkbox starting out Checked.
                                        m_objGlobalUserNamePassHolder.Rows.Add(true, userName);
                                    }
                            }
                            else
                            {
                                if (sysDataGridView.InvokeRequired)
                                {
                                    sysDataGridView.Invoke(new UpdateDataGrid(AddUserToGridView), new object[] { m_objGlobalUserNamePassHolder });
                                }
                                break;
                            }
                        }
                        catch (Exception Ex)
                        {
                            m_objExceptionLogger.LogError("OathUserProfile", "aduserFromCSV", Ex);
                        }

                    }
                    streamReader.Close();

                    // ToTable copies the sorted view, so ascending user order becomes the actual
                    // row order. The click handler relies on this, because it uses the grid's
                    // RowIndex directly as the table row index.
                    m_objGlobalUserNamePassHolder.DefaultView.Sort = "User ASC";
                    m_objGlobalUserNamePassHolder = m_objGlobalUserNamePassHolder.DefaultView.ToTable();
                }

                if (sysDataGridView.InvokeRequired)
                {
                    // Invoke is synchronous, so the grid is filled before DoWork returns and
                    // RunWorkerCompleted fires.
                    sysDataGridView.Invoke(new UpdateDataGrid(AddUserToGridView), new object[] { m_objGlobalUserNamePassHolder });
                }
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "aduserFromCSV", Ex);
            }
        }

        /// <summary>
        /// Returns true only when the directory returns a user whose PrimaryEmail equals the given
        /// ID under exact, case-sensitive comparison. A mismatch returns false quietly. Only a
        /// thrown exception marks the file as having invalid users.
        /// </summary>
        private bool AuthenticateIsValidUserID(string p_strUserID)
        {
            bool flag = false;
            Google.Apis.Admin.Directory.directory_v1.Data.User user = null;
            try
            {
                if (m_objDirectoryService != null)
                {
                    ClientServiceRequest<Google.Apis.Admin.Directory.directory_v1.Data.User> getrequest =
                       m_objDirectoryService.Users.Get(p_strUserID);
                    user = getrequest.Execute();
                    if (user != null && user.PrimaryEmail.Equals(p_strUserID))
                    {
                        flag = true;
                    }
                }
            }
            catch (Exception)
            {
                m_IsInvalidUsersPresent = true;
            }
            return flag;
        }

        /// <summary>
        /// Requests read-only user scope. Tokens are cached per admin ID under
        /// StartupPath\GoogleApiAuth\DomainUser\&lt;admin&gt;, and the true argument makes that a
        /// full path. Later runs reuse the cached token without asking for consent again.
        /// </summary>
        private DirectoryService CreateDirectoryService(string p_strAdminID)
        {
            UserCredential credential = null;
            DirectoryService servicedirectoryservice = null;
            try
            {
                string[] scopes = new string[] { DirectoryService.Scope.AdminDirectoryUserReadonly };
                var clientsecret = new ClientSecrets
                {
                    ClientId = Constants.ClientID,
                    ClientSecret = Constants.ClientSecret
                };

                string storeFolder = Path.Combine(Application.StartupPath, "GoogleApiAuth", "DomainUser", p_strAdminID);
                FileDataStore store = new FileDataStore(storeFolder, true);

                // .Result blocks the worker thread until authorization completes.
                credential = GoogleWebAuthorizationBroker.AuthorizeAsync(clientsecret,
                    scopes, p_strAdminID, CancellationToken.None, store).Result;
                BaseClientService.Initializer initializer = new BaseClientService.Initializer();
                initializer.HttpClientInitializer = credential;
                initializer.ApplicationName = "";
                servicedirectoryservice = new DirectoryService(initializer);

                if (servicedirectoryservice != null)
                    m_objExceptionLogger.LogInformation(p_strAdminID + "=> Directory Service is created.");
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "CreateDirectoryService", ex);
            }
            return servicedirectoryservice;
        }

        private void m_objProcessing_OnCloseButtonClick(bool p_boolCloseProcessing)
        {
            try
            {
                m_boolStopFetchingUsers = p_boolCloseProcessing;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "m_objProcessing_OnCloseButtonClick", ex);
            }
        }

        private void CheckBoxHeader_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The cell click handler clears this flag while it unchecks the header itself.
                // That keeps a single unchecked row from clearing every row through this handler.
                if (m_bExplicitlyChecked)
                {
                    if (CheckBoxHeader.Checked)
                    {
                        CheckboxColoumn_Checked(true);
                    }
                    if (!CheckBoxHeader.Checked)
                    {
                        CheckboxColoumn_Checked(false);
                    }
                    sysDataGridView.Refresh();
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "CheckBoxHeader_CheckedChanged", ex);
            }
        }

        private void searchUserFromOath(object sender, DoWorkEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                try
                {
                    m_objExceptionLogger.LogError("OathUserProfile", "searchUserFromOath", ex);
                }
                catch (Exception ex1)
                {
                    m_objExceptionLogger.LogError("OathUserProfile", "searchUserFromOath", ex1);
                }
            }
        }

        public void ClearGridRows()
        {
            try
            {
                if (sysDataGridView != null)
                    sysDataGridView.Rows.Clear();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "ClearGridRows", ex);
            }
        }

        private void Close()
        {
            try
            {
                m_objProcessing.Dispose();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "Close", ex);
            }
        }

        /// <summary>
        /// Closes the dialog on its own thread. If any lookup threw, it warns once and resets the
        /// flag for the next run.
        /// </summary>
        private void m_objFetchUsersWorkerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (m_objProcessing.InvokeRequired)
                {
                    m_objProcessing.Invoke(new CloseProcessing(Close));
                }
                else
                {
                    Close();
                }

                if (m_IsInvalidUsersPresent)
                {
                    GalneVan.Tools.SysUtil.ShowAlert("", ConfigurationManager.PRODUCTNAME,
                            "CSV file contains some invalid user ID's.We have skip that entries.",
                                null, null, GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Warning);
                    m_IsInvalidUsersPresent = false;
                }

                // Cleared so the next GetFromOath starts with a new dialog.
                m_objProcessing = null;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "m_objFetchUsersWorkerThread_RunWorkerCompleted", ex);
            }
        }

        private void CheckboxColoumn_Checked(bool p_check)
        {
            try
            {
                // Writes to the DataTable and not the grid cells. The grid is a virtual view over
                // this table, so the caller's Refresh redraws the new values.
                for (int i = 0, len = m_objGlobalUserNamePassHolder.Rows.Count; i < len; i++)
                {
                    m_objGlobalUserNamePassHolder.Rows[i]["Chk"] = p_check;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "CheckboxColoumn_Checked", ex);
            }
        }

        private void CreateUserNamePassDataTable(ref DataTable p_objUserNamePassHolder)
        {
            m_objExceptionLogger.LogError("OathUserProfile", "CreateUserNamePassDataTable", "===========Log1==============");
            try
            {
                if (p_objUserNamePassHolder == null)
                    p_objUserNamePassHolder = new DataTable();

                m_objExceptionLogger.LogError("OathUserProfile", "CreateUserNamePassDataTable", "===========Log2==============");

                p_objUserNamePassHolder.Columns.Clear();

                DataColumn chk = new DataColumn("Chk", typeof(bool));
                chk.Caption = "chk";
                p_objUserNamePassHolder.Columns.Add(chk);

                DataColumn User = new DataColumn("User", typeof(string));
                User.Caption = "UserName";
                p_objUserNamePassHolder.Columns.Add(User);

                m_objExceptionLogger.LogError("OathUserProfile", "CreateUserNamePassDataTable", "===========Log3==============");
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "CreateUserNamePassDataTable", ex);
            }
        }

        /// <summary>
        /// Must run on the UI thread. An empty table raises OnEntriesFound(false, true), and a
        /// non-empty one raises OnEntriesFound(true, false).
        /// </summary>
        public void AddUserToGridView(DataTable p_DataTableCollection)
        {
            try
            {
                if (m_boolStopFetchingUsers)
                {
                    return;
                }

                try
                {
                    if (m_objProcessing.InvokeRequired)
                    {
                        // BeginInvoke queues the close and does not wait for it. This avoids
                        // blocking while the dialog's thread may itself be waiting.
                        m_objProcessing.BeginInvoke(new CloseProcessing(Close));
                    }
                    else
                    {
                        Close();
                    }
                }
                catch (Exception ex)
                {
                    m_objExceptionLogger.LogError("OathUserProfile", "AddUserToGridView", ex);
                }

                m_objGlobalUserNamePassHolder = p_DataTableCollection;
                sysDataGridView.Rows.Clear();

                sysDataGridView.Rows.Clear();
                sysDataGridView.DataSource = null;
                if (m_objGlobalUserNamePassHolder.Rows.Count >= 1)
                {

                    sysDataGridView.SetVirtualDataSource(m_objGlobalUserNamePassHolder);

                    if (OnEntriesFound != null)
                    {
                        OnEntriesFound(true, false);
                    }
                }
                else
                {
                    if (m_objProcessing.InvokeRequired)
                    {
                        m_objProcessing.Invoke(new CloseProcessing(Close));
                    }
                    if (OnEntriesFound != null)
                    {
                        OnEntriesFound(false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "AddUserToGridView", ex);
            }
        }

        #endregion Method

        #region Event Handler

        private void btnNext_Click(object sender, EventArgs e)
        {
            ProcessOnNextButtonClick();
        }

        /// <summary>
        /// Process on Next button click.
        /// </summary>
        public void ProcessOnNextButtonClick()
        {
            ArrayList lstUsers = new ArrayList();
            try
            {
                foreach (DataGridViewRow row in sysDataGridView.Rows)
                {
                    // The cast relies on column 0 holding the bool Chk value.
                    if ((bool)row.Cells[0].Value)
                    {
                        try
                        {
                            lstUsers.Add(row.Cells[1].Value.ToString());
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }

                // With nothing checked, the user is prompted and OnUpdateList is not raised.
                if (lstUsers.Count == 0)
                {
                    GalneVan.Tools.SysUtil.ShowAlert(Constants.PRODUCTNAME,
                        "Please select at least one domain user.",
                        GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                    return;
                }

                if (OnUpdateList != null)
                {
                    OnUpdateList(lstUsers, m_AdminData);
                }
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "ProcessOnNextButtonClick", Ex);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Toggles Chk for the clicked row, then brings the header checkbox into line with the
        /// table. For example, with 3 rows of which 1 is unchecked, checking that row makes
        /// Select("Chk = false") return 0 rows, so the header becomes checked. That triggers
        /// select-all, which leaves every row checked.
        /// </summary>
        private void sysDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataRow[] dr = null;

            try
            {
                m_bExplicitlyChecked = true;
                if (e.ColumnIndex == 0 && (e.RowIndex) >= 0)
                {
                    if ((bool)sysDataGridView[e.ColumnIndex, e.RowIndex].Value)
                    {
                        m_objGlobalUserNamePassHolder.Rows[e.RowIndex]["Chk"] = false;
                        dr = m_objGlobalUserNamePassHolder.Select("Chk = true");
                        if (dr != null)
                        {
                            if (dr.Length == 0 || dr.Length < sysDataGridView.Rows.Count)
                            {
                                if (CheckBoxHeader.Checked)
                                {
                                    // The flag is cleared around this assignment so that
                                    // unchecking the header does not clear every other row.
                                    m_bExplicitlyChecked = false;
                                    CheckBoxHeader.Checked = false;
                                    m_bExplicitlyChecked = true;
                                }
                            }
                        }

                    }
                    else
                    {
                        m_objGlobalUserNamePassHolder.Rows[e.RowIndex]["Chk"] = true;
                        dr = m_objGlobalUserNamePassHolder.Select("Chk = false");
                        if (dr != null)
                        {
                            if (dr.Length == 0 || dr.Length < sysDataGridView.Rows.Count)
                            {
                                if (dr.Length == sysDataGridView.Rows.Count || dr.Length == 0)
                                {
                                    CheckBoxHeader.Checked = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "sysDataGridView_CellContentClick", Ex);
            }
            finally
            {
                dr = null;
            }
        }

        /// <summary>
        /// A click on the checkbox glyph itself returns here, because CellContentClick already
        /// handles it. Any other click in the checkbox cell is forwarded, so the whole cell toggles
        /// without a double toggle. Clicks in other columns pass through and change nothing.
        /// </summary>
        private void sysDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                Rectangle cellRect = sysDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                Rectangle contentRect = sysDataGridView[e.ColumnIndex, e.RowIndex].ContentBounds;
                contentRect.Offset(cellRect.Location);
                // MousePosition is in screen coordinates. It is converted to grid coordinates to
                // match the content rectangle, which has been offset by the cell's location.
                if (contentRect.Contains(sysDataGridView.PointToClient(Control.MousePosition)))
                {
                    return;
                }
            }
            sysDataGridView_CellContentClick(sender, e);
        }

        private void OathUserProfile_Load(object sender, EventArgs e)
        {
        }

        #endregion Event Handler

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.sysDataGridView = new GalneVan.Tools.SysDataGridView.SysDataGridView();
            this.checkbox = new DevComponents.DotNetBar.Controls.DataGridViewCheckBoxXColumn();
            this.Username = new DataGridViewTextBoxColumn();
            this.CheckBoxHeader = new CheckBox();
            this.panelBottom = new Panel();
            this.btnNext = new Button();
            this.panelHeader = new Panel();
            this.label2 = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.sysDataGridView)).BeginInit();
            this.sysDataGridView.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.sysDataGridView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panelBottom, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panelHeader, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 5.447471F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 94.55253F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 29F));
            this.tableLayoutPanel1.Size = new Size(767, 555);
            this.tableLayoutPanel1.TabIndex = 0;
            //
            // sysDataGridView
            //
            this.sysDataGridView.AllowUserToAddRows = false;
            this.sysDataGridView.AllowUserToDeleteRows = false;
            this.sysDataGridView.AllowUserToResizeRows = false;
            this.sysDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.sysDataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.sysDataGridView.BackgroundColor = Color.White;
            this.sysDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = Color.AliceBlue;
            dataGridViewCellStyle1.Font = new Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.sysDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.sysDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sysDataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.checkbox,
            this.Username});
            this.sysDataGridView.Controls.Add(this.CheckBoxHeader);
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.Window;
            dataGridViewCellStyle2.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.sysDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.sysDataGridView.Dock = DockStyle.Fill;
            this.sysDataGridView.EditMode = DataGridViewEditMode.EditOnKeystroke;
            this.sysDataGridView.EnableHeadersVisualStyles = false;
            this.sysDataGridView.GridColor = Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(218)))), ((int)(((byte)(255)))));
            this.sysDataGridView.Location = new Point(0, 28);
            this.sysDataGridView.Margin = new Padding(0);
            this.sysDataGridView.Name = "sysDataGridView";
            this.sysDataGridView.PagingSize = 0;
            this.sysDataGridView.ReadOnly = true;
            this.sysDataGridView.RowHeadersVisible = false;
            this.sysDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.sysDataGridView.Size = new Size(767, 497);
            this.sysDataGridView.TabIndex = 13;
            this.sysDataGridView.VirtualMode = true;
            this.sysDataGridView.CellClick += new DataGridViewCellEventHandler(this.sysDataGridView_CellClick);
            this.sysDataGridView.CellContentClick += new DataGridViewCellEventHandler(this.sysDataGridView_CellContentClick);
            //
            // checkbox
            //
            this.checkbox.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.checkbox.Checked = true;
            this.checkbox.CheckState = CheckState.Indeterminate;
            this.checkbox.CheckValue = "N";
            this.checkbox.HeaderText = "";
            this.checkbox.Name = "checkbox";
            this.checkbox.ReadOnly = true;
            this.checkbox.Resizable = DataGridViewTriState.True;
            this.checkbox.SortMode = DataGridViewColumnSortMode.Automatic;
            this.checkbox.Width = 19;
            //
            // Username
            //
            this.Username.HeaderText = "UserName";
            this.Username.Name = "Username";
            this.Username.ReadOnly = true;
            //
            // CheckBoxHeader
            //
            this.CheckBoxHeader.BackColor = Color.Transparent;
            this.CheckBoxHeader.Checked = true;
            this.CheckBoxHeader.CheckState = CheckState.Checked;
            this.CheckBoxHeader.Location = new Point(5, 2);
            this.CheckBoxHeader.Margin = new Padding(0);
            this.CheckBoxHeader.Name = "CheckBoxHeader";
            this.CheckBoxHeader.Size = new Size(18, 18);
            this.CheckBoxHeader.TabIndex = 2;
            this.CheckBoxHeader.UseVisualStyleBackColor = false;
            this.CheckBoxHeader.CheckedChanged += new EventHandler(this.CheckBoxHeader_CheckedChanged);
            //
            // panelBottom
            //
            this.panelBottom.BackgroundImage = Resources.back3;
            this.panelBottom.Controls.Add(this.btnNext);
            this.panelBottom.Dock = DockStyle.Fill;
            this.panelBottom.Location = new Point(0, 525);
            this.panelBottom.Margin = new Padding(0);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new Size(767, 30);
            this.panelBottom.TabIndex = 3;
            //
            // btnNext
            //
            this.btnNext.Anchor = AnchorStyles.Right;
            this.btnNext.AutoEllipsis = true;
            this.btnNext.BackColor = Color.Transparent;
            this.btnNext.Font = new Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnNext.ForeColor = Color.MidnightBlue;
            this.btnNext.ImageAlign = ContentAlignment.MiddleRight;
            this.btnNext.Location = new Point(681, 1);
            this.btnNext.Margin = new Padding(0);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(84, 27);
            this.btnNext.TabIndex = 0;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            //
            // panelHeader
            //
            this.panelHeader.BackgroundImage = Resources.sectionheader;
            this.panelHeader.Controls.Add(this.label2);
            this.panelHeader.Dock = DockStyle.Fill;
            this.panelHeader.Location = new Point(0, 0);
            this.panelHeader.Margin = new Padding(0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new Size(767, 28);
            this.panelHeader.TabIndex = 1;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.BackColor = Color.Transparent;
            this.label2.Font = new Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = Color.White;
            this.label2.Location = new Point(4, 6);
            this.label2.Name = "label2";
            this.label2.Size = new Size(163, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "List of user to download";
            //
            // OathUserProfile
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "OathUserProfile";
            this.Size = new Size(767, 555);
            this.Load += new EventHandler(this.OathUserProfile_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)(this.sysDataGridView)).EndInit();
            this.sysDataGridView.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Designer

        #region Variables

        private Processing m_objProcessing = null;

        private BackgroundWorker m_objFetchUsersWorkerThread = null;

        private bool m_boolStopFetchingUsers = false;

        private ExceptionLogger m_objExceptionLogger = new ExceptionLogger("OathUserProfile");

        private delegate void UpdateDataGrid(DataTable p_DataTableCollection);

        public DirectoryService m_objDirectoryService = null;

        public string m_strAdminID = "";

        public bool m_IsInvalidUsersPresent = false;

        private DataTable m_objGlobalUserNamePassHolder = null;

        private string m_strDomainName = "";

        private string m_strUserName = "";

        private string m_strPassWord = "";

        private string m_strConsKey = "";

        private string m_strConsecretKey = "";

        private bool m_bExplicitlyChecked = true;

        private AdminData m_AdminData = null;

        private IContainer components = null;

        private TableLayoutPanel tableLayoutPanel1;

        private Panel panelHeader;

        private Label label2;

        private Panel panelBottom;

        private Button btnNext;

        private GalneVan.Tools.SysDataGridView.SysDataGridView sysDataGridView;

        private CheckBox CheckBoxHeader;

        private Rectangle Rect;

        private DevComponents.DotNetBar.Controls.DataGridViewCheckBoxXColumn checkbox;

        private DataGridViewTextBoxColumn Username;

        #endregion Variables
    }
}

/*
 * Collects a Google domain name, an admin user name and a user-list CSV path, then authorizes that
 * admin with Google before passing the values on. Clicking Add checks the fields in a fixed order,
 * builds "user@domain" and calls AutheticateAdminUserForBackUp. That method runs the OAuth browser
 * flow, or reuses a token cached under the application folder, and then refreshes the token. Only
 * when the refresh succeeds is eveGetAdminData raised with the three text values and the dialog
 * closed. The Browse button only fills the CSV path box; nothing reads the file here.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PrinoVex.Gadgets;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using GMailBackup.Common;
using GMailBackup.DataService;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Calendar.v3;
using Google.Apis.Drive.v2;
using ConfigurationManagerr = GMailBackup.Common.ConfigurationManager;

namespace GMailBackup.Dialog
{
    public class AdminCredentials_New : Form
    {
        #region Variables

        # region Private Variables

        private string CLASS_NAME;

        private Logger.ExceptionLogger m_objExceptionLogger;

        /// <summary>
        /// Per-user folder that holds cached OAuth tokens; it is rebuilt on every authentication
        /// call from the part of the user name before the last '@'.
        /// </summary>
        private string m_TokenResponsePath;

        /// <summary>
        /// Credential from the most recent authorization; it is replaced on each call and is not
        /// cleared when authorization fails.
        /// </summary>
        private UserCredential _userCredentials;

        #endregion Private Variables

        #region Controls

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel headerpanel;
        private Label lblHeading;
        private Panel panel1;
        private Panel panel3;
        private Button btn_Cancle;
        private Button btn_Add;
        private Panel panel2;
        private Label lblAdminDomainNmae;
        private Label label2;
        private Label lblAdminUserName;
        private Label lblDomainNameCriteria;
        private Label lblDomainName;
        private Button btn_userCSV;
        public TextBox txtBoxDomainName;
        public TextBox txtBoxAdminUserName;
        public TextBox txtBoxCSVPath;

        #endregion Controls

        #endregion Variables

        #region Constructor

        public AdminCredentials_New()
        {
            this.CLASS_NAME = "AdminCredentials_New";
            m_objExceptionLogger = null;
            m_TokenResponsePath = null;
            _userCredentials = null;
            components = null;
            InitializeComponent();
        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// Raised once per successful Add, after authentication passes and just before the dialog
        /// closes; if nothing is subscribed the dialog still closes.
        /// </summary>
        public event GetAdminData eveGetAdminData;

        #region Events handler

        /// <summary>
        /// This method is used to show the open file dialog for 
        /// selecting CSV file from system
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Event argument</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "btn")]
        private void btn_userCSV_Click(object sender, EventArgs e)
        {
           
            try
            {
                // With a single filter entry, the dialog can only offer .csv files;
                // RestoreDirectory puts the process's current directory back after the dialog
                // closes.
                OpenFileDialog ofd = new OpenFileDialog
                {

                    Filter = "CSV files (*.csv)|*.csv",
                    FilterIndex = 2,
                    RestoreDirectory = true
                };

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Only the chosen path is stored; the file is neither opened nor checked
                        // here, so the CSV is read later by whoever handles the event.
                        txtBoxCSVPath.Text = ofd.FileName;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
               
            }
        }

        private void btn_Add_Click(object sender, EventArgs e)
        {
            // The character check runs first, but an empty string contains none of the rejected
            // characters and does not start or end with '-', so empty input passes it and is
            // caught by the next branch instead.
            if (!InavlidCharactersIndomainNameCheck(txtBoxDomainName.Text))
            {
                Util.ShowAlert(Constants.CAPTION, Constants.PRODUCTNAME, "Domain name contain invalid characters.Please enter valid domain name.", Choice.OK, IconType.Error);
                txtBoxDomainName.Text = "";
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }

            else if (txtBoxDomainName.Text == "")
            {
                Util.ShowAlert(Constants.CAPTION, Constants.PRODUCTNAME, "Please enter domain name.", Choice.OK, IconType.Error);
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
            else if (txtBoxAdminUserName.Text == "")
            {
                Util.ShowAlert(Constants.CAPTION, Constants.PRODUCTNAME, "Please enter proper details.", Choice.OK, IconType.Information);
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
            else if (string.IsNullOrEmpty(txtBoxCSVPath.Text))
            {
                // The CSV path is required, but only checked for being non-empty; a typed path
                // that doesn't exist still reaches authentication.
                Util.ShowAlert(Constants.CAPTION, ConfigurationManagerr.PRODUCTNAME, "Please browse the CSV file.", Choice.OK, IconType.Error);
            }
            
            else
            {
                string m_strAdminUserName = txtBoxAdminUserName.Text;
                string m_strDomainName = txtBoxDomainName.Text;
                string m_strCSVPath = txtBoxCSVPath.Text;

                if (AutheticateAdminUserForBackUp(m_strAdminUserName + "@" + m_strDomainName))
                {
                    if (eveGetAdminData != null)
                        eveGetAdminData(txtBoxAdminUserName.Text, txtBoxDomainName.Text, txtBoxCSVPath.Text, true);

                    Close();
                }
                else
                {
                    Util.ShowAlert(Constants.CAPTION, Constants.PRODUCTNAME, "Authentication failed. Please check the details and try again.", Choice.OK, IconType.Error);
                }
            }
        }

        /// <summary>
        /// This method is used to authenticate Admin user for Backup 
        /// </summary>
        /// <param name="Username"> Admin User Name </param>
        /// <returns></returns>


        public bool AutheticateAdminUserForBackUp(string Username)
        {
            bool
               m_Return = false;
            // Used only as the method label passed to the exception logger.
            string CURRENT_METHOD_NAME = "AutheticateSigleUserForBackUp (String)";
    

            try
            {
                string[] scopes = new[] {
                    GmailService.Scope.MailGoogleCom, 
                    GmailService.Scope.GmailCompose,
                    CalendarService.Scope.Calendar,
                    "https://www.google.com/m8/feeds",
                    DriveService.Scope.Drive,
                    "https://spreadsheets.google.com/feeds"
};

                var _clientSecrets = new ClientSecrets
                {
                    ClientId = GMailBackup.Common.Constants.ClientID,
                    ClientSecret = GMailBackup.Common.Constants.ClientSecret
                };

                m_TokenResponsePath = System.Windows.Forms.Application.StartupPath + "\\GoogleApiAuth\\" + Username.Substring(0, Username.LastIndexOf('@'));

                // The expected file name matches the key FileDataStore writes for this user, so
                // the browser prompt appears only when no token has been cached for this exact
                // address yet.
                if (!System.IO.File.Exists(m_TokenResponsePath + "\\" + "Google.Apis.Auth.OAuth2.Responses.TokenResponse-" + Username))
                  Util.ShowAlert(Constants.PRODUCTNAME, "You will be redirected to web browser for authentication. Please log in to Gmail account and click on 'Accept' button to proceed.", Choice.OK);

                // The second argument marks the folder as a full path, so tokens go under the
                // application folder instead of a folder under the user's application data.
                var dataStore = new Google.Apis.Util.Store.FileDataStore(m_TokenResponsePath, true);
                // Blocks until authorization ends; when a cached token exists it is loaded from
                // the store, otherwise the system browser opens for consent and the new token is
                // saved to the same folder.
                _userCredentials = GoogleWebAuthorizationBroker.AuthorizeAsync(_clientSecrets, scopes, Username, CancellationToken.None, dataStore).Result;

                var datastore = _userCredentials.Flow.DataStore;

                if (_userCredentials != null)
                {
                    // Forcing a refresh checks that the stored refresh token is still accepted by
                    // Google; only a true result makes the method return true.
                    if (_userCredentials.RefreshTokenAsync(CancellationToken.None).Result)
                    {
                        m_Return = true;
                    }
                }
                return m_Return;
            }
            catch (Exception exeption)
            {
                //This error is raising when User Deny Access.
                if (exeption.InnerException != null && exeption.InnerException.Message == "Error:\"access_denied\", Description:\"\", Uri:\"\"")
                    Util.ShowAlert(Constants.PRODUCTNAME, "You have decline the access for your Gmail account. Please allow access to the application in order to proceed for the backup.", Choice.OK);

                if (this.m_objExceptionLogger != null)
                    this.m_objExceptionLogger.LogError(this.CLASS_NAME, CURRENT_METHOD_NAME, exeption);
                // Any failure, including denied consent, a bad user name or a network error, ends
                // here and reports false, which the Add handler shows as an authentication
                // failure.
                return m_Return = false;
            }
        }

        /// <summary>
        /// This method is used to check invalid charaters in domain name
        /// </summary>
        /// <param name="EntryValue"> Entry Value </param>
        /// <returns></returns>
        private bool InavlidCharactersIndomainNameCheck(string EntryValue)
        {
            // Returns true when the value is acceptable, despite the name. Examples: "example.com"
            // gives true, "my_corp.com" gives false because of '_', and "-corp.com" gives false
            // because of the leading hyphen. A null value throws inside the try and also gives
            // false.
            try
            {
                if (EntryValue.Contains(" ") || EntryValue.Contains("<") || EntryValue.Contains(">") ||
                   EntryValue.Contains("@") || EntryValue.Contains("#") || EntryValue.Contains("$") ||
                   EntryValue.Contains("%") || EntryValue.Contains("&") || EntryValue.Contains("*") ||
                   EntryValue.Contains("(") || EntryValue.Contains(")") || EntryValue.Contains("_") ||
                   EntryValue.Contains("^") || EntryValue.Contains("/") || EntryValue.Contains("\\") ||
                   EntryValue.Contains("`") || EntryValue.Contains("~") || EntryValue.Contains(",") ||
                   EntryValue.Contains("[") || EntryValue.Contains("]") || EntryValue.Contains("{") ||
                   EntryValue.Contains("}") || EntryValue.Contains("+") || EntryValue.Contains("=") ||
                   EntryValue.Contains("!") || EntryValue.Contains("\"") || EntryValue.Contains("?") ||
                   EntryValue.Contains("£") || EntryValue.Contains("ç") || EntryValue.Contains("°") ||
                   EntryValue.Contains("§") || EntryValue.Contains(":") || EntryValue.Contains(";") )
                {
                    return false;
                }
                // Hyphens are allowed inside the name but not at either end.
                if (EntryValue.StartsWith("-"))
                {
                    return false;
                }
                if (EntryValue.EndsWith(("-")))
                {
                    return false;
                }

                return true;
            }
            catch (Exception exception)
            {
                if (this.m_objExceptionLogger != null)
                    this.m_objExceptionLogger.LogError(this.CLASS_NAME, "InavlidCharactersIndomainNameCheck", exception);
                return false;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "btn")]
        private void btn_Cancle_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

        #endregion Events handler

        #region Delegate

        /// <summary>
        /// Signature of eveGetAdminData: admin user name without domain, domain name, CSV path, and
        /// a flag that this dialog always sets to true.
        /// </summary>
        public delegate void GetAdminData(string p_strAdminUserName, string p_strDomainName,
            string p_strCSVPath, bool p_bAdd);
        #endregion

        #endregion Events       

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the stored credential and the token
            // files are left alone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a single-column table with three rows: a 30-pixel header, a middle row taking the
        /// remaining height for the input fields, and a 50-pixel button strip. The layout is
        /// suspended while controls are added and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AdminCredentials_New));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.headerpanel = new Panel();
            this.lblHeading = new Label();
            this.panel1 = new Panel();
            this.panel3 = new Panel();
            this.btn_Cancle = new Button();
            this.btn_Add = new Button();
            this.panel2 = new Panel();
            this.lblAdminDomainNmae = new Label();
            this.lblAdminUserName = new Label();
            this.label2 = new Label();
            this.txtBoxDomainName = new TextBox();
            this.txtBoxAdminUserName = new TextBox();
            this.lblDomainNameCriteria = new Label();
            this.lblDomainName = new Label();
            this.txtBoxCSVPath = new TextBox();
            this.btn_userCSV = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.headerpanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panel3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.headerpanel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            this.tableLayoutPanel1.Size = new Size(732, 212);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // headerpanel
            // 
            this.headerpanel.BackgroundImage = GMailBackup.Properties.Resources.back3;
            this.headerpanel.Controls.Add(this.lblHeading);
            this.headerpanel.Dock = DockStyle.Fill;
            this.headerpanel.Location = new Point(0, 0);
            this.headerpanel.Margin = new Padding(0);
            this.headerpanel.Name = "headerpanel";
            this.headerpanel.Size = new Size(732, 30);
            this.headerpanel.TabIndex = 65;
            // 
            // lblHeading
            // 
            this.lblHeading.AutoSize = true;
            this.lblHeading.BackColor = Color.Transparent;
            this.lblHeading.Font = new Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblHeading.ForeColor = Color.White;
            this.lblHeading.Location = new Point(3, 9);
            this.lblHeading.Name = "lblHeading";
            this.lblHeading.Size = new Size(135, 13);
            this.lblHeading.TabIndex = 0;
            this.lblHeading.Text = "Provide Credentials";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(3, 33);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(726, 126);
            this.panel1.TabIndex = 66;
            // 
            // panel3
            // 
            this.panel3.BackgroundImage = GMailBackup.Properties.Resources.back3;
            this.panel3.BackgroundImageLayout = ImageLayout.Stretch;
            this.panel3.Controls.Add(this.btn_Cancle);
            this.panel3.Controls.Add(this.btn_Add);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(0, 162);
            this.panel3.Margin = new Padding(0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(732, 50);
            this.panel3.TabIndex = 67;
            // 
            // btn_Cancle
            // 
            this.btn_Cancle.Font = new Font("Calibri", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btn_Cancle.ForeColor = Color.MidnightBlue;
            this.btn_Cancle.Location = new Point(358, 11);
            this.btn_Cancle.Margin = new Padding(0);
            this.btn_Cancle.Name = "btn_Cancle";
            this.btn_Cancle.Size = new Size(75, 31);
            this.btn_Cancle.TabIndex = 12;
            this.btn_Cancle.Text = "Cancel";
            this.btn_Cancle.UseVisualStyleBackColor = true;
            this.btn_Cancle.Click += new EventHandler(this.btn_Cancle_Click);
            // 
            // btn_Add
            // 
            this.btn_Add.Font = new Font("Calibri", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btn_Add.ForeColor = Color.MidnightBlue;
            this.btn_Add.Location = new Point(264, 11);
            this.btn_Add.Margin = new Padding(0);
            this.btn_Add.Name = "btn_Add";
            this.btn_Add.Size = new Size(75, 31);
            this.btn_Add.TabIndex = 11;
            this.btn_Add.Text = "Add";
            this.btn_Add.UseVisualStyleBackColor = true;
            this.btn_Add.Click += new EventHandler(this.btn_Add_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.Transparent;
            this.panel2.BackgroundImage = GMailBackup.Properties.Resources.back1;
            this.panel2.Controls.Add(this.btn_userCSV);
            this.panel2.Controls.Add(this.txtBoxCSVPath);
            this.panel2.Controls.Add(this.lblDomainName);
            this.panel2.Controls.Add(this.lblDomainNameCriteria);
            this.panel2.Controls.Add(this.txtBoxAdminUserName);
            this.panel2.Controls.Add(this.txtBoxDomainName);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.lblAdminUserName);
            this.panel2.Controls.Add(this.lblAdminDomainNmae);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.ForeColor = SystemColors.Control;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(726, 126);
            this.panel2.TabIndex = 0;
            // 
            // lblAdminDomainNmae
            // 
            this.lblAdminDomainNmae.AutoSize = true;
            this.lblAdminDomainNmae.Font = new Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAdminDomainNmae.ForeColor = Color.MidnightBlue;
            this.lblAdminDomainNmae.Location = new Point(30, 20);
            this.lblAdminDomainNmae.Name = "lblAdminDomainNmae";
            this.lblAdminDomainNmae.Size = new Size(105, 13);
            this.lblAdminDomainNmae.TabIndex = 0;
            this.lblAdminDomainNmae.Text = "Domain Name :";
            // 
            // lblAdminUserName
            // 
            this.lblAdminUserName.AutoSize = true;
            this.lblAdminUserName.Font = new Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAdminUserName.ForeColor = Color.MidnightBlue;
            this.lblAdminUserName.Location = new Point(30, 53);
            this.lblAdminUserName.Name = "lblAdminUserName";
            this.lblAdminUserName.Size = new Size(131, 13);
            this.lblAdminUserName.TabIndex = 1;
            this.lblAdminUserName.Text = "Admin User Name :";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = Color.MidnightBlue;
            this.label2.Location = new Point(30, 86);
            this.label2.Name = "label2";
            this.label2.Size = new Size(144, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Select User List CSV :";
            // 
            // txtBoxDomainName
            // 
            this.txtBoxDomainName.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtBoxDomainName.Location = new Point(201, 17);
            this.txtBoxDomainName.Name = "txtBoxDomainName";
            this.txtBoxDomainName.Size = new Size(241, 21);
            this.txtBoxDomainName.TabIndex = 3;
            this.txtBoxDomainName.TextChanged += new EventHandler(this.textBox1_TextChanged);
            // 
            // txtBoxAdminUserName
            // 
            this.txtBoxAdminUserName.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtBoxAdminUserName.Location = new Point(201, 50);
            this.txtBoxAdminUserName.Name = "txtBoxAdminUserName";
            this.txtBoxAdminUserName.Size = new Size(241, 21);
            this.txtBoxAdminUserName.TabIndex = 4;
            // 
            // lblDomainNameCriteria
            // 
            this.lblDomainNameCriteria.AutoSize = true;
            this.lblDomainNameCriteria.Font = new Font("Verdana", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.lblDomainNameCriteria.ForeColor = Color.Blue;
            this.lblDomainNameCriteria.Location = new Point(463, 20);
            this.lblDomainNameCriteria.Name = "lblDomainNameCriteria";
            this.lblDomainNameCriteria.Size = new Size(171, 13);
            this.lblDomainNameCriteria.TabIndex = 74;
            this.lblDomainNameCriteria.Text = "eg : someone@domainname";
            // 
            // lblDomainName
            // 
            this.lblDomainName.AutoSize = true;
            this.lblDomainName.BackColor = Color.Transparent;
            this.lblDomainName.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblDomainName.ForeColor = Color.MidnightBlue;
            this.lblDomainName.Location = new Point(463, 53);
            this.lblDomainName.Name = "lblDomainName";
            this.lblDomainName.Size = new Size(129, 13);
            this.lblDomainName.TabIndex = 75;
            this.lblDomainName.Text = "@ googledomain.com";
            // 
            // txtBoxCSVPath
            // 
            this.txtBoxCSVPath.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtBoxCSVPath.Location = new Point(201, 83);
            this.txtBoxCSVPath.Name = "txtBoxCSVPath";
            this.txtBoxCSVPath.Size = new Size(241, 21);
            this.txtBoxCSVPath.TabIndex = 76;
            // 
            // btn_userCSV
            // 
            this.btn_userCSV.Font = new Font("Calibri", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btn_userCSV.ForeColor = Color.MidnightBlue;
            this.btn_userCSV.Location = new Point(466, 81);
            this.btn_userCSV.Margin = new Padding(0);
            this.btn_userCSV.Name = "btn_userCSV";
            this.btn_userCSV.Size = new Size(75, 25);
            this.btn_userCSV.TabIndex = 77;
            this.btn_userCSV.Text = "Browse";
            this.btn_userCSV.UseVisualStyleBackColor = true;
            this.btn_userCSV.Click += new EventHandler(this.btn_userCSV_Click);
            // 
            // AdminCredentials_New
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(732, 212);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "AdminCredentials_New";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Admin Credentials";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.headerpanel.ResumeLayout(false);
            this.headerpanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Designer
    }
}

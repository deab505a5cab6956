#region Using directives
//importing various references
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Linq;
using System.IO;
using System.Data;
using PrinoVex.UIFramework;

//importing local references
using GMailBackup.Controlls;
using GMailBackup.Dialog;
#endregion

namespace GMailBackup
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Signature of m_objMultiUserBackUp_OnAllUsersCompleted, so that handler can build a
        /// delegate to itself and call Invoke when it is raised off the UI thread.
        /// </summary>
        public delegate void OnUpdateBackUpButton(int p_intTotalUsersInProcess, DataTable p_DataTableObj);
        /// <summary>
        /// Signature of m_objMultiUserProfile_OnNoEntriesFound, used the same way to move the
        /// "Incorrect credentials" branch onto the UI thread.
        /// </summary>
        public delegate void OnUpdateBackup(bool p_entriesFound, bool p_suggestAnotherToo);
        /// <summary>
        /// Used as the form's Name in InitializeComponent and as the source name passed with every
        /// LogError call in this class.
        /// </summary>
        public const string CLASS_NAME = "FrmMain";
        /// <summary>
        /// Set only by the constructor from the license type. It picks the title suffix in
        /// LaunchApplication, decides in FrmMain_Load whether the Buy button stays visible, and is
        /// passed to the progress control.
        /// </summary>
        public bool m_bIsDemoVersion = false;
        /// <summary>
        /// Null until LaunchApplication creates it. The splash screen runs before that, so
        /// doSplash's catch block runs while this is still null.
        /// </summary>
        Logger.ExceptionLogger m_objExceptionLogger = null;
        /// <summary>
        /// Emails, Contacts, Calendar, Documents and Revisions are read only by
        /// LoadMultiUserProgressDetails. They are passed as Emails, Contacts, Documents, Calendar,
        /// Revisions, so Documents comes before Calendar there, unlike the order declared here.
        /// </summary>
        public bool Emails = false;
        public bool Contacts = false;
        public bool Calendar = false;
        public bool Documents = false;
        public bool Revisions = false;
        public bool bMove = false;
        public bool bCheckFilter = false;
        /// <summary>
        /// Output store format passed as the sixth argument of ClsGMailDownLoadOptions; it stays
        /// NONE unless set before LoadMultiUserProgressDetails runs.
        /// </summary>
        public DataSourceCommon.OUTPUT_MAILSTORE_TYPE EMLFormat = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.NONE;

        /// <summary>
        /// Copied onto the progress control by LoadMultiUserProgressDetails, after the backup has
        /// already been started.
        /// </summary>
        public bool Folder_CSV = false;
        public bool f_isMultiUSer = false;
        /// <summary>
        /// Target folder passed to the download options; an empty string is passed through
        /// unchanged.
        /// </summary>
        public string DestinationFolder = string.Empty;
        /// <summary>
        /// The welcome control now in the panel. Each call to initWelcomeCntrl replaces it with a
        /// new instance.
        /// </summary>
        WelCome m_objWelcomeCntrl = null;
        /// <summary>
        /// Written by several credential-dialog events. It is read when the option is "Import From
        /// CSV" and is also copied into AdminData for OAuth.
        /// </summary>
        string m_strCSVFilePath = string.Empty;
        /// <summary>
        /// Supplied by the admin login form's eveGetAdminData event and copied onto the OAuth
        /// profile control before it fetches users.
        /// </summary>
        public string m_strAdminUserID = string.Empty;
        /// <summary>
        /// Start of the date filter given to the download options. LoadMultiUserProgressDetails
        /// resets it to MinValue after every run, whether the run succeeded or failed.
        /// </summary>
        public DateTime m_dtDownLoadStartDateTime = DateTime.MinValue;
        /// <summary>
        /// End of the date filter. It starts at MinValue but is reset to MaxValue after every run,
        /// so a later run without a new range gets MinValue..MaxValue.
        /// </summary>
        public DateTime m_dtDownLoadEndDatetime = DateTime.MinValue;
        /// <summary>
        /// Passed unchanged to the download options as the delete-after-download setting.
        /// </summary>
        public bool m_bDeleteAfterDownLoad = false;
        /// <summary>
        /// With m_IncludeFoldrList, this is passed to the download options to limit which folders
        /// are included.
        /// </summary>
        public bool m_bIncludeFolders = false;
        /// <summary>
        /// Reread from the RUN_OLDER_CODE setting each time a backup entry point runs. An empty
        /// value becomes "Multi User BackUp". m_objBackUpType_OnAdvaceTypeRecoverClick can also
        /// write it.
        /// </summary>
        string m_strSelectedDownLoadMode = string.Empty;
        /// <summary>
        /// Filled by both credential dialogs only when the reported value is non-empty, so an empty
        /// reply keeps the earlier user name.
        /// </summary>
        public string m_strUserNameForSingleUser = string.Empty;
        /// <summary>
        /// Same rule as the user name: only a non-empty reported password replaces the stored one.
        /// </summary>
        public string m_strUserPasswordSingleUser = string.Empty;
        /// <summary>
        /// User list from CreateMultiUserProfie.OnUpdateDictionary. LoadMultiUserProgressDetails
        /// uses it for every option except "Import By OAuth".
        /// </summary>
        ListDictionary m_objMultiUserListDictionary = null;
        public Common.BACKUP_TYPE m_objBackUpType = Common.BACKUP_TYPE.NONE;
        /// <summary>
        /// Throttle table reported by the preferences dialog. It stays null until that dialog
        /// raises OnThrottleInfo, and null is passed on as is.
        /// </summary>
        DataTable m_DTthrottleValue = null;
        public bool m_isPSt = false;
        /// <summary>
        /// One instance, created in LaunchApplication and shown again on each Preferences click, so
        /// its OnThrottleInfo subscription is made only once.
        /// </summary>
        GMailBackup.Dialog.ThrottleValue f_objThrottleValue = null;
        /// <summary>
        /// Profile control for the non-OAuth import paths. Its OnEntriesFound handler places it
        /// into the panel once users are found.
        /// </summary>
        CreateMultiUserProfie m_objMultiUserProfile = null;
        /// <summary>
        /// Filled by AdminCredentials.OnGetOauthDetails. m_Domain and m_UserID are also overwritten
        /// by the admin login form's four-argument data event.
        /// </summary>
        string m_ConsumerKey=string.Empty, m_ConsumerSecretKey=string.Empty, m_Domain=string.Empty, m_UserID=string.Empty, m_Password=string.Empty;
        /// <summary>
        /// User list from OathUserProfile.OnUpdateList. It goes to the OAuth constructor of
        /// MutiUserBackUpControlProgress.
        /// </summary>
        ArrayList m_oauthUserList = null;
        public ArrayList m_IncludeFoldrList = null;
        /// <summary>
        /// OAuth profile control. Its OnEntriesFound handler adds it to the panel when entries
        /// exist.
        /// </summary>
        OathUserProfile m_OauthUserObj = null;
        /// <summary>
        /// Modal option picker opened by the Backup button and menu item. Its OnOptionSelected
        /// handler hides and disposes it.
        /// </summary>
        MultipleOptions m_MultiOptObj = null;
        /// <summary>
        /// Text of the chosen import option, compared against literal strings. Comparisons differ
        /// in case rules: "Import By OAuth" and "Import from Server" are exact, while "Import From
        /// CSV" and "Single User Backup" are compared ignoring case in some places and exactly in
        /// others.
        /// </summary>
        public string m_OptionSelected = string.Empty;
        /// <summary>
        /// Starts true and is overwritten by AdminCredentials.OnGetOAuthStatus. It must also be
        /// true for DownloadOptions to be put into OAuth mode.
        /// </summary>
        bool m_bOAuthStatus = true;
        /// <summary>
        /// Service-account details from the admin login form's seven-argument event. They are
        /// copied into AdminData on the OAuth path.
        /// </summary>
        string m_ProjectName=null, m_ServiceEmailID=null, m_p12Key = null, m_p12KeyFileBytes = null ;
        /// <summary>
        /// Date filter from the admin login form. MinValue means "not set", and in that case
        /// AdminData.from or AdminData.to is left unassigned.
        /// </summary>
        DateTime m_FromDate = DateTime.MinValue, m_ToDate = DateTime.MinValue;
        /// <summary>
        /// Written by the login form's data event during its dialog. After ShowDialog returns,
        /// LoadMultiUserCntrlProfile overwrites it with the dialog's m_IsValidUser, and that
        /// decides whether to continue.
        /// </summary>
        bool m_bAdd = false;
        /// <summary>
        /// Admin data reported with the OAuth user list. It is handed to DownloadOptions and to the
        /// progress control.
        /// </summary>
        AdminData m_ADminData = null;
        #region constructors
        /// <summary>
        /// The license type is compared after ToUpper, so "demo" and "DEMO" both match. Example:
        /// ("Demo","100") shows the splash and launches; ("FULL","101") shows the activation alert
        /// first; ("FULL","102") closes without building any controls.
        /// </summary>
        public FrmMain(string p_LicType, string p_actCode)
        {    
            // Cleared here; only LaunchApplication assigns a working logger.
            m_objExceptionLogger = null;
        
            if (p_LicType.ToUpper() == "DEMO")
            {
                m_bIsDemoVersion = true;

                // Demo mode accepts both action codes and shows no activation message.
                if (p_actCode == "100" || p_actCode == "101")
                {
                    DisplaySplashScreen();
                    LaunchApplication();
                }
                else
                {
                    this.Close();
                }

            }
            else if (p_LicType.ToUpper() == "FULL")
            {
                m_bIsDemoVersion = false;

                // Code "101" means a license was just activated, so the success alert comes before
                // the splash.
                if (p_actCode == "101")
                {
                    GalneVan.Tools.SysUtil.ShowAlert(Common.ConfigurationManager.PRODUCTNAME, "License activated successfully.");
                    DisplaySplashScreen();
                    LaunchApplication();
                }
                else if (p_actCode == "100")
                {
                    DisplaySplashScreen();
                    LaunchApplication();
                }
                else
                    this.Close();
            }
            else
            {
                // Any license type other than DEMO or FULL ends here: an alert, then Close, and
                // InitializeComponent is never reached.
                GalneVan.Tools.SysUtil.ShowAlert("", Common.ConfigurationManager.PRODUCTNAME, "Error occurs while license validation.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                this.Close();
                return;
            }
           
        }
        #endregion
        /// <summary>
        /// Runs while the options dialog is up. The dialog is hidden and disposed before the
        /// credential dialogs open, so they are not shown over it.
        /// </summary>
        void m_MultiOptObj_OnOptionSelected(string p_OptionSelected)
        {
            m_MultiOptObj.Hide();
            m_MultiOptObj.Dispose();
            m_OptionSelected = p_OptionSelected;
            // Continues the backup flow with m_OptionSelected already set, which the next method
            // needs to pick its dialog and import path.
            LoadMultiUserCntrlProfile();
        }
        /// <summary>
        /// Read by WinForms when the window handle is created, so these extended styles apply from
        /// the first paint.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // Start from the base parameters so the normal border and style flags stay in
                // place, and only OR in the extra bits.
                CreateParams cp = base.CreateParams;

                cp.ExStyle |= 0x02000000;   // Turn on WS_EX_COMPOSITED

                cp.ExStyle |= 0x00080000; // WS_EX_LAYERED 

                return cp;
            }
        }
        /// <summary>
        /// Kept as a separate step so the constructor shows the splash before LaunchApplication
        /// does its slower setup.
        /// </summary>
        private void DisplaySplashScreen()
        {
            doSplash();
        }
        /// <summary>
        /// Order matters: the logger and throttle dialog are created first, log4net is configured,
        /// DLLs are registered, the title is set, then InitializeComponent builds the controls that
        /// SetImages edits.
        /// </summary>
        private void LaunchApplication()
        {
            m_objExceptionLogger = new Logger.ExceptionLogger(CLASS_NAME);
            f_objThrottleValue = new ThrottleValue();
            // Loads log4net settings from the application's configuration file before anything
            // logs through it.
            log4net.Config.XmlConfigurator.Configure();
            //Throttling Information 
            f_objThrottleValue.OnThrottleInfo += new ThrottleValue.dThrottleInfo(f_objThrottleValue_OnThrottleInfo);

            //registering Redemption.dll and ChilkatDotNet2.dll during Form creation
            try
            {
                // Each DLL is registered in its own try, so a failure with one does not skip the
                // others. Registar_Dlls also catches its own errors.
                GMailBackup.FrmMain.Registar_Dlls(Path.Combine(Application.StartupPath, "Redemption.dll"));
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "LaunchApplication", e);
            }
            try
            {
                GMailBackup.FrmMain.Registar_Dlls(Path.Combine(Application.StartupPath, "ChilkatDotNet2.dll"));
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "LaunchApplication", e);
            }
            try
            {
                GMailBackup.FrmMain.Registar_Dlls(Path.Combine(Application.StartupPath, "ChilkatMail_v7_9.dll"));
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "LaunchApplication", e);
            }
            if(!m_bIsDemoVersion)
            {
            // Builds the title with no space before "v". Example: name "App" and version "1.2"
            // give "Appv1.2 - Full Version".
            this.Text = Common.ConfigurationManager.PRODUCTNAME + "v" + GMailBackup.Common.ConfigurationManager.PRODUCTVERSION_EXTERNAL+ " - Full Version";
            }
            else
            {
                this.Text = Common.ConfigurationManager.PRODUCTNAME + "v" + GMailBackup.Common.ConfigurationManager.PRODUCTVERSION_EXTERNAL + " - Demo Version";
            }
            // The designer code shown sets no Text on the form, so the title set above is kept.
            InitializeComponent();
            this.DoubleBuffered = true;
            // Must follow InitializeComponent, because it sets properties on picHeader and
            // panelforUserControl, which exist only after it.
            SetImages();

        }

        /// <summary>
        /// Keeps the last non-null table reported by the preferences dialog; a null report leaves
        /// the earlier table in place.
        /// </summary>
        void f_objThrottleValue_OnThrottleInfo(DataTable p_dtTrottleVal)
        {
            try
            {
                if (p_dtTrottleVal != null)
                    m_DTthrottleValue = p_dtTrottleVal;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "f_objThrottleValue_OnThrottleInfo", ex);
            }
        }

        /// <summary>
        /// Picks the header image from the backup type in ObjectHolder. Both branches set the same
        /// panel background and the same layout values; only the header picture differs.
        /// </summary>
        private void SetImages()
        {
            try
            {
                // MULTI_USER gets the multi-user header; every other value, including NONE, falls
                // to the single-user header.
                if (Common.ObjectHolder.m_objBackUpTypeHolder == Common.BACKUP_TYPE.MULTI_USER)
                {
                    picHeader.BackColor = System.Drawing.Color.Transparent;
                    picHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                    picHeader.Dock = System.Windows.Forms.DockStyle.Fill;
                    picHeader.ErrorImage = null;
                    picHeader.Image = global::GMailBackup.Properties.Resources.header_google_apps_backup;
                    panelforUserControl.BackgroundImage = GMailBackup.Properties.Resources.google_apps_backup_new;
                    picHeader.InitialImage = null;
                    picHeader.Location = new System.Drawing.Point(2, 34);
                    picHeader.Margin = new System.Windows.Forms.Padding(0);
                    picHeader.Name = "picHeader";
                    // picHeader is docked Fill, so WinForms layout sets its bounds and these
                    // Location and Size values are replaced at layout time.
                    picHeader.Size = new System.Drawing.Size(1016, 87);
                    picHeader.TabIndex = 8;
                    picHeader.TabStop = false;
                }
                else
                {
                    picHeader.BackColor = System.Drawing.Color.Transparent;
                    picHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                    picHeader.Dock = System.Windows.Forms.DockStyle.Fill;
                    picHeader.ErrorImage = null;
                    picHeader.Image = global::GMailBackup.Properties.Resources.Header_Image_For_SingleUser_BackUP;
                    panelforUserControl.BackgroundImage = GMailBackup.Properties.Resources.google_apps_backup_new;
                    picHeader.InitialImage = null;
                    picHeader.Location = new System.Drawing.Point(2, 34);
                    picHeader.Margin = new System.Windows.Forms.Padding(0);
                    picHeader.Name = "picHeader";
                    picHeader.Size = new System.Drawing.Size(1016, 87);
                    picHeader.TabIndex = 8;
                    picHeader.TabStop = false;
                    picHeader.TabStop = false;
                    
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "SetImages", ex);
            }
        }



        #region EventHandles

        public void LoginFailedHandler()
        {
        }
        #endregion

        #region LicenseGeneration&Verification
        /// <summary>
        /// Runs regsvr32 silently on one file and blocks until it exits. Any exception is caught
        /// and discarded, and the exit code is never read, so callers cannot tell whether
        /// registration worked.
        /// </summary>
        public static void Registar_Dlls(string filePath)
        {
            string strArguments = string.Empty;
            Process objProc = null;
            try
            {
                // Quoting the path lets it contain spaces. Example: a file at C:\App Dir\x.dll
                // gives the argument /s "C:\App Dir\x.dll".
                strArguments = "/s \"" + filePath + "\"";
                objProc = new Process();
                objProc.StartInfo.FileName = "regsvr32.exe";
                objProc.StartInfo.Arguments = strArguments;
                // UseShellExecute must be false for CreateNoWindow and output redirection to take
                // effect.
                objProc.StartInfo.UseShellExecute = false;
                objProc.StartInfo.CreateNoWindow = true;
                objProc.StartInfo.RedirectStandardOutput = true;
                objProc.Start();
                // Blocks the calling thread, which is the UI thread during startup, until regsvr32
                // ends.
                objProc.WaitForExit();

                // Frees the process handle; it does not stop anything, because the process has
                // already exited.
                objProc.Close();
            }
            catch (Exception)
            {
            }
            finally
            {
                strArguments = null;
            }
        }

        #endregion

        /// <summary>
        /// Shows the splash without a modal loop, paints it once, then blocks the thread for three
        /// seconds. The exception is rethrown after logging, so a splash failure aborts the
        /// constructor.
        /// </summary>
        private void doSplash()
        {
            try
            {
                Splash fsplash = new Splash();
                fsplash.Show();
                fsplash.Opacity = 1.0;
                // Forces an immediate paint, because no messages are pumped during the Sleep that
                // follows.
                fsplash.Update();
                // 3000 ms, during which the UI thread does nothing else.
                Thread.Sleep(3000);
                fsplash.Close();
                fsplash.Dispose();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "doSplash", ex);
                throw;
            }
        }
        #region PacakgingForm
        /// <summary>
        /// Only full versions hide the Buy button and its separator; demo versions keep the visible
        /// state set by the designer.
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            if (!m_bIsDemoVersion)
            {
                toolStripButtonBuy.Visible = false;
                toolStripSeparator7.Visible = false;
            }
        }
        /// <summary>
        /// Leaves the content panel empty. Controls.Clear removes child controls without disposing
        /// them.
        /// </summary>
        public void LoadControllProfile()
        {
            try
            {
                panelforUserControl.Controls.Clear();
                // Repaints right away so the removed controls do not stay on screen.
                panelforUserControl.Refresh();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadControllProfile", ex);
            }
        }
        void ViewHomePage()
        {
            initWelcomeCntrl();
        }

        public void networkChanged()
        {
        }
        /// <summary>
        /// Leaves toolStripBtn_Backup as it is, while EnableMenuItems does turn it on.
        /// </summary>
        public  void DisableMenuItems()
        {
            toolStripButton_Home.Enabled = false;
            toolStripBtn_CreateProfile.Enabled = false;
            toolStripBtn_History.Enabled = false;
            profileToolStripMenuItem1.Enabled = false;
            backupToolStripMenuItem.Enabled = false;
            historyToolStripMenuItem.Enabled = false;
        }
        public void EnableMenuItems()
        {
            toolStripButton_Home.Enabled = true;
            toolStripBtn_CreateProfile.Enabled = true;
            toolStripBtn_Backup.Enabled = true;
            toolStripBtn_History.Enabled = true;
            profileToolStripMenuItem1.Enabled = true;
            backupToolStripMenuItem.Enabled = true;
            historyToolStripMenuItem.Enabled = true;
        }
        /// <summary>
        /// Starts a multi-user backup: it disables the backup controls, builds the options, swaps
        /// the progress control into the panel and starts it. Completion comes back through
        /// OnAllUsersCompleted, which turns the controls on again.
        /// </summary>
        public void LoadMultiUserProgressDetails()
        {
            string strMaxLimit = Common.ConfigurationManager.FILE_SIZE_LIMIT;
            string strTempFolder = string.Empty;
            MutiUserBackUpControlProgress objControlProgress = null;
            try
            {
                toolStripBtn_Backup.Enabled = false;
                backupToolStripMenuItem.Enabled = false;
                // A missing FILE_SIZE_LIMIT setting becomes the string "1".
                if (string.IsNullOrEmpty(strMaxLimit))
                {
                    strMaxLimit = Convert.ToString(1);
                }
                strTempFolder = Common.Constants.Temp_FOLDER_PATH;
                // Creates the temp folder if needed, because its path is passed to the download
                // options as the temp folder.
                if (!Directory.Exists(strTempFolder))
                {
                    Directory.CreateDirectory(strTempFolder);
                }

                int throttle = Common.ObjectHolder.ThrottlePercent;


                // The argument order must match ClsGMailDownLoadOptions' constructor; the content
                // flags are passed Emails, Contacts, Documents, Calendar, Revisions.
                DataSourceCommon.ClsGMailDownLoadOptions objListOption = new DataSourceCommon.ClsGMailDownLoadOptions(
                                                                                Emails, Contacts, Documents, Calendar, Revisions, EMLFormat,
                                                                                DestinationFolder, m_dtDownLoadStartDateTime, m_dtDownLoadEndDatetime,
                                                                                m_bDeleteAfterDownLoad, strMaxLimit, strTempFolder, m_DTthrottleValue, m_bIncludeFolders, m_IncludeFoldrList);

               
                
                // Exact, case-sensitive match; any other text leaves IsOauthCredential unchanged.
                if (m_OptionSelected == "Import By OAuth")
                {
                    objListOption.IsOauthCredential = true;
                }
               
                // The OAuth constructor takes the OAuth user list and stored key and domain
                // details; every other option uses the dictionary from CreateMultiUserProfie.
                if ( m_OptionSelected.Equals("Import By OAuth"))
                {
                    objControlProgress = new MutiUserBackUpControlProgress(objListOption, m_oauthUserList, m_ConsumerKey, m_ConsumerSecretKey, m_Domain, m_UserID, m_Password,m_bIsDemoVersion);
                }
                else
                {
                    objControlProgress = new MutiUserBackUpControlProgress(objListOption,
                                                                         m_objMultiUserListDictionary,m_bIsDemoVersion);
                }

                // Clears the panel before adding the progress control so it is the only child,
                // docked to fill.
                panelforUserControl.Controls.Clear();
                // Subscribed before the start call, so a run that finishes at once still reaches
                // the completion handler.
                objControlProgress.OnAllUsersCompleted += new MutiUserBackUpControlProgress.dAllUsersCompleted(
                                                           m_objMultiUserBackUp_OnAllUsersCompleted);
                objControlProgress.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Add(objControlProgress);
                // Admin data is assigned before StartMultiUserBackUpBackUp, so the run can read
                // it.
                objControlProgress.m_AdminData = m_ADminData;
                objControlProgress.StartMultiUserBackUpBackUp();
                // Set after the start call returns, so the control receives Folder_CSV only after
                // the backup has begun.
                objControlProgress.Folder_CSV = this.Folder_CSV;
            }
            catch (Exception ex)
            {

                // On any failure the user is told and the backup button, backup menu item and
                // Preferences item are enabled again.
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadMultiUserProgressDetails", ex);
                GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "Error occurs while downloading.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                toolStripBtn_Backup.Enabled = true;
                preferencesToolStripMenuItem.Enabled = true;
                backupToolStripMenuItem.Enabled = true;

            }
            finally
            {
                // Runs on both success and failure; see the notes on the date fields for the
                // values left behind.
                m_dtDownLoadStartDateTime = DateTime.MinValue;
                m_dtDownLoadEndDatetime = DateTime.MaxValue;
            }
        }
        /// <summary>
        /// May be raised from a worker thread. In that case it re-invokes itself on the UI thread
        /// and does nothing more on the calling thread.
        /// </summary>
        public void m_objMultiUserBackUp_OnAllUsersCompleted(int p_intThreadCount, DataTable p_DataTableObj)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    OnUpdateBackUpButton up = new OnUpdateBackUpButton(m_objMultiUserBackUp_OnAllUsersCompleted);
                    // Invoke blocks until the UI-thread call, including any report dialog it
                    // opens, has returned.
                    this.Invoke(up, p_intThreadCount,p_DataTableObj);
                }
                else
                {
                    // The alert appears before the controls are re-enabled, so they stay disabled
                    // until the user dismisses it.
                    GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "Downloading completed successfully.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Tick);
                    toolStripBtn_Backup.Enabled = true;
                    preferencesToolStripMenuItem.Enabled = true;
                    backupToolStripMenuItem.Enabled = true;
                    try
                    {
                        // The folder is found next to the executing assembly, not in the current
                        // working directory.
                        string strAppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        string strTORTEZADir = Path.Combine(strAppDir, "TORTEZATemp");
                        // Recursive delete. A failure here is logged in its own catch, so the
                        // export report below is still shown.
                        if (Directory.Exists(strTORTEZADir))
                            Directory.Delete(strTORTEZADir, true);
                    }
                    catch (Exception ex)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, "m_objMultiUserBackUp_OnAllUsersCompleted", ex);
                    }

                    // The report opens only for a non-null table with rows. Example: 3 rows opens
                    // ExportReport; 0 rows or null shows nothing further.
                    if (p_DataTableObj != null && p_DataTableObj.Rows.Count > 0)
                    {
                        ExportReport objExportReport = new ExportReport(p_DataTableObj);
                        objExportReport.ShowDialog();
                    }

                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objMultiUserBackUp_OnAllUsersCompleted", ex);

                toolStripBtn_Backup.Enabled = true;
                preferencesToolStripMenuItem.Enabled = true;
                backupToolStripMenuItem.Enabled = true;
            }
        }
        /// <summary>
        /// Asks for credentials, then starts fetching users. Multi-user mode uses AdminCredentials
        /// and one of several import paths; other modes use SinleUserCredentials. Results arrive
        /// through the profile controls' events, which load the next screen.
        /// </summary>
        public void LoadMultiUserControllProfile()
        {
            try
            {
                if (Common.ObjectHolder.m_objBackUpTypeHolder == Common.BACKUP_TYPE.MULTI_USER)
                {
                    AdminCredentials m_objAdminCredentials = new AdminCredentials(m_OptionSelected);
                    RegisterEventsForAdminCredentials(ref m_objAdminCredentials);
                    // Modal. The option, CSV path, user name, password and OAuth details are
                    // written to fields by events while the dialog is open.
                    m_objAdminCredentials.ShowDialog();
                    // On Cancel the toolbar is reset: Backup stays usable, while Profile, History
                    // and Home are disabled.
                    if (DialogResult.Cancel == m_objAdminCredentials.DialogResult)
                    {
                        toolStripBtn_CreateProfile.Enabled = false;
                        toolStripBtn_Backup.Enabled = true;
                        toolStripBtn_History.Enabled = false;
                        profileToolStripMenuItem1.Enabled = false;
                        backupToolStripMenuItem.Enabled = true;
                        historyToolStripMenuItem.Enabled = false;
                        toolStripButton_Home.Enabled = false;
                        return;
                    }
                    string strDomainName = string.Empty;
                    string strAdminUserName = string.Empty;
                    string strAdminPassword = string.Empty;
                    // Exact match. For "Import From CSV" or single-user options the three strings
                    // stay empty, and the admin id built below becomes just "@".
                    if (m_OptionSelected.Equals("Import By OAuth") || m_OptionSelected.Equals("Import from Server"))
                    {
                        // Each admin value is read from appSettings and passed through Decrypt
                        // before use.
                        strDomainName = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["DomainName"], true);
                        strAdminUserName = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminUserName"], true);
                        strAdminPassword = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminPass"], true);
                    }

                    if (m_OptionSelected.Equals("Import By OAuth"))
                    {
                        m_OauthUserObj = new OathUserProfile(strDomainName, strAdminUserName + "@" + strDomainName, strAdminPassword, m_ConsumerKey, m_ConsumerSecretKey);
                        m_OauthUserObj.ClearGridRows();
                        m_OauthUserObj.OnUpdateList += new OathUserProfile.UpdateList(UpdateOathList);
                        m_OauthUserObj.OnEntriesFound += new OathUserProfile.EntriesFound(m_OauthUserObj_OnEntriesFound);
                        // Results come back asynchronously through OnUpdateList and
                        // OnEntriesFound, which were subscribed just above.
                        m_OauthUserObj.GetFromOath();
                    }
                    else
                    {
                        m_objMultiUserProfile = new CreateMultiUserProfie(strDomainName, strAdminUserName + "@" + strDomainName, strAdminPassword, false, m_ConsumerKey, m_ConsumerSecretKey);
                        m_objMultiUserProfile.ClearGridRows();
                        m_objMultiUserProfile.OnUpdateDictionary += new CreateMultiUserProfie.UdateDictionary(m_objMultiUserProfile_OnUpdateDictionary);
                        m_objMultiUserProfile.OnEntriesFound += new CreateMultiUserProfie.EntriesFound(m_objMultiUserProfile_OnNoEntriesFound);
                        // Case-insensitive here. A user name and a password must both be non-empty
                        // before a single user is fetched; otherwise no fetch is started.
                        if(m_OptionSelected.Equals("Single User Backup",StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!string.IsNullOrEmpty(m_strUserNameForSingleUser) && !string.IsNullOrEmpty(m_strUserPasswordSingleUser))
                                m_objMultiUserProfile.GetSingleUser(m_strUserNameForSingleUser, m_strUserPasswordSingleUser);
                        }
                        else if(m_OptionSelected.Equals("Import By OAuth"))
                        {
                            m_objMultiUserProfile.GetFromOath();
                        }
                        else if (!m_OptionSelected.Equals("Import From CSV", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_objMultiUserProfile.GetAllUsersFromServer();
                        }
                        else
                        {
                            m_objMultiUserProfile.GetAllUserFromCSVFile(m_strCSVFilePath);
                        }

                    }
                }
                else
                {
                    // Single-user mode: the profile control is created with true as the fourth
                    // argument and without the consumer key pair.
                    SinleUserCredentials m_objSingleUserCredentials = new SinleUserCredentials();
                    RegisterEventsForSingleUserCredentials(ref m_objSingleUserCredentials);
                    m_objSingleUserCredentials.ShowDialog();
                    if (DialogResult.Cancel == m_objSingleUserCredentials.DialogResult)
                    {
                        toolStripBtn_CreateProfile.Enabled = false;
                        toolStripBtn_Backup.Enabled = true;
                        toolStripBtn_History.Enabled = false;
                        profileToolStripMenuItem1.Enabled = false;
                        backupToolStripMenuItem.Enabled = true;
                        historyToolStripMenuItem.Enabled = false;
                        toolStripButton_Home.Enabled = false;
                        return;
                    }
                    string strDomainName = string.Empty;
                    string strAdminUserName = string.Empty;
                    string strAdminPassword = string.Empty;
                    if (m_OptionSelected.Equals("Import By OAuth") || m_OptionSelected.Equals("Import from Server"))
                    {
                        strDomainName = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["DomainName"], true);
                        strAdminUserName = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminUserName"], true);
                        strAdminPassword = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminPass"], true);
                    }

                    m_objMultiUserProfile = new CreateMultiUserProfie(strDomainName, strAdminUserName + "@" + strDomainName, strAdminPassword, true);
                    m_objMultiUserProfile.ClearGridRows();
                    m_objMultiUserProfile.OnUpdateDictionary += new CreateMultiUserProfie.UdateDictionary(m_objMultiUserProfile_OnUpdateDictionary);
                    m_objMultiUserProfile.OnEntriesFound += new CreateMultiUserProfie.EntriesFound(m_objMultiUserProfile_OnNoEntriesFound);
                    // Exact match here, unlike the case-insensitive CSV test in the multi-user
                    // path.
                    if (m_OptionSelected.Equals("Import From CSV"))
                    {
                        m_objMultiUserProfile.GetAllUserFromCSVFile(m_strCSVFilePath);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(m_strUserNameForSingleUser) && !string.IsNullOrEmpty(m_strUserPasswordSingleUser))
                            m_objMultiUserProfile.GetSingleUser(m_strUserNameForSingleUser, m_strUserPasswordSingleUser);
                    }
                    Common.BACKUP_TYPE m_objBU_TYPE = Common.ObjectHolder.m_objBackUpTypeHolder;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadMultiUserControllProfile", ex);
            }

        }
        /// <summary>
        /// Like LoadMultiUserControllProfile, but validity comes from the dialog's m_IsValidUser
        /// rather than DialogResult. Options other than single user go through AdminLoginForm, and
        /// the OAuth path builds AdminData from fields that form reports.
        /// </summary>
        public void LoadMultiUserCntrlProfile()
        {
            try
            {
                if (Common.ObjectHolder.m_objBackUpTypeHolder == Common.BACKUP_TYPE.MULTI_USER)
                {
                    // Exact match of the option text; any other text, CSV included, takes the
                    // admin login form path.
                    if (m_OptionSelected == "Single User Backup")
                    {
                        AdminCredentials m_objAdminCredentials = new AdminCredentials(m_OptionSelected);
                        RegisterEventsForAdminCredentials(ref m_objAdminCredentials);
                        m_objAdminCredentials.ShowDialog();
                        // m_bAdd follows the dialog's own validity flag; closing the dialog any
                        // other way leaves it false.
                        if (m_objAdminCredentials.m_IsValidUser)
                            m_bAdd = true;
                        else
                            m_bAdd = false;
                    }
                    else
                    {
                        AdminLoginForm m_objAdminLoginForm = new AdminLoginForm();
                        // Removing a handler before adding it means each handler is attached once.
                        // On this new instance the removals have no effect.
                        m_objAdminLoginForm.eveGetDateFilter -= new AdminLoginForm.GetDateFilter(f_AdminLoginForm_eveGetDateFilter);
                        m_objAdminLoginForm.eveGetDateFilter += new AdminLoginForm.GetDateFilter(f_AdminLoginForm_eveGetDateFilter);
                        m_objAdminLoginForm.eveGetAdminData -= new AdminLoginForm.GetAdminData(f_AdminLoginForm_eveGetAdminData);
                        m_objAdminLoginForm.eveGetAdminData += new AdminLoginForm.GetAdminData(f_AdminLoginForm_eveGetAdminData);
                        m_objAdminLoginForm.ShowDialog();

                         // Overwrites any m_bAdd value written by the login form's data event
                         // while the dialog was open.
                         if (m_objAdminLoginForm.m_IsValidUser)
                            m_bAdd = true;
                        else
                            m_bAdd = false;
                    }

                    // The same toolbar reset as a cancelled dialog: Backup enabled, Profile,
                    // History and Home disabled.
                    if (!m_bAdd)
                    {
                        toolStripBtn_CreateProfile.Enabled = false;
                        toolStripBtn_Backup.Enabled = true;
                        toolStripBtn_History.Enabled = false;
                        profileToolStripMenuItem1.Enabled = false;
                        backupToolStripMenuItem.Enabled = true;
                        historyToolStripMenuItem.Enabled = false;
                        toolStripButton_Home.Enabled = false;
                        return;
                    }
                    
                    string strDomainName = string.Empty;
                    string strAdminUserName = string.Empty;
                    string strAdminPassword = string.Empty;
                    if (m_OptionSelected.Equals("Import By OAuth") || m_OptionSelected.Equals("Import from Server"))
                    {
                        strDomainName = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["DomainName"], true);
                        strAdminUserName = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminUserName"], true);
                        strAdminPassword = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminPass"], true);
                    }
                    
                    if(m_OptionSelected.Equals("Import By OAuth"))
                    {
                        // Collects the service-account details and filters that the login form
                        // reported into one object for the OAuth profile control.
                        AdminData adminData = new AdminData();
                        adminData.csvFilepath = m_strCSVFilePath;
                        // Dates are turned into text with ToString in the current culture, and
                        // only when they were set.
                        if(m_FromDate != DateTime.MinValue)
                            adminData.from = m_FromDate.ToString();
                        adminData.p12FileBytes = m_p12KeyFileBytes;
                        adminData.p12key = m_p12Key;
                        adminData.ProjectName = m_ProjectName;
                        adminData.serviceEmailID = m_ServiceEmailID;
                        if (m_ToDate != DateTime.MinValue)
                            adminData.to = m_ToDate.ToString();

                        
                        // Domain and user come from the login form, through m_Domain and m_UserID.
                        // The password is the one decrypted from appSettings above.
                        m_OauthUserObj = new OathUserProfile(adminData, m_Domain, m_UserID + "@" + m_Domain, strAdminPassword, m_ConsumerKey, m_ConsumerSecretKey);
                        // Set before GetFromOath so the fetch can use the admin id.
                        m_OauthUserObj.m_strAdminID = m_strAdminUserID;
                        
                        m_OauthUserObj.ClearGridRows();
                        m_OauthUserObj.OnUpdateList += new OathUserProfile.UpdateList(UpdateOathList);
                        m_OauthUserObj.OnEntriesFound += new OathUserProfile.EntriesFound(m_OauthUserObj_OnEntriesFound);
                        m_OauthUserObj.GetFromOath();
                    }
                    else
                    {
                        m_objMultiUserProfile = new CreateMultiUserProfie(strDomainName, strAdminUserName + "@" + strDomainName, strAdminPassword, false, m_ConsumerKey, m_ConsumerSecretKey);
                        m_objMultiUserProfile.ClearGridRows();
                        m_objMultiUserProfile.OnUpdateDictionary += new CreateMultiUserProfie.UdateDictionary(m_objMultiUserProfile_OnUpdateDictionary);
                        m_objMultiUserProfile.OnEntriesFound += new CreateMultiUserProfie.EntriesFound(m_objMultiUserProfile_OnNoEntriesFound);
                        if(m_OptionSelected.Equals("Single User Backup",StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Only the user name is checked on this path, so a single user can be
                            // fetched with an empty password.
                            if (!string.IsNullOrEmpty(m_strUserNameForSingleUser))
                                m_objMultiUserProfile.GetSingleUser(m_strUserNameForSingleUser, m_strUserPasswordSingleUser);
                        }
                        else if(m_OptionSelected.Equals("Import By OAuth"))
                        {
                            m_objMultiUserProfile.GetFromOath();
                        }
                        else if (!m_OptionSelected.Equals("Import From CSV", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_objMultiUserProfile.GetAllUsersFromServer();
                        }
                        else
                        {
                            m_objMultiUserProfile.GetAllUserFromCSVFile(m_strCSVFilePath);
                        }

                    }
                }
                else
                {
                    // The single-user branch matches the one in LoadMultiUserControllProfile:
                    // Cancel resets the toolbar; otherwise it does a CSV import or a single-user
                    // fetch.
                    SinleUserCredentials m_objSingleUserCredentials = new SinleUserCredentials();
                    RegisterEventsForSingleUserCredentials(ref m_objSingleUserCredentials);
                    m_objSingleUserCredentials.ShowDialog();
                    if (DialogResult.Cancel == m_objSingleUserCredentials.DialogResult)
                    {
                        toolStripBtn_CreateProfile.Enabled = false;
                        toolStripBtn_Backup.Enabled = true;
                        toolStripBtn_History.Enabled = false;
                        profileToolStripMenuItem1.Enabled = false;
                        backupToolStripMenuItem.Enabled = true;
                        historyToolStripMenuItem.Enabled = false;
                        toolStripButton_Home.Enabled = false;
                        return;
                    }
                    string strDomainName = string.Empty;
                    string strAdminUserName = string.Empty;
                    string strAdminPassword = string.Empty;
                    if (m_OptionSelected.Equals("Import By OAuth") || m_OptionSelected.Equals("Import from Server"))
                    {
                        strDomainName = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["DomainName"], true);
                        strAdminUserName = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminUserName"], true);
                        strAdminPassword = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminPass"], true);
                    }
                   
                    m_objMultiUserProfile = new CreateMultiUserProfie(strDomainName, strAdminUserName + "@" + strDomainName, strAdminPassword, true);
                    m_objMultiUserProfile.ClearGridRows();
                    m_objMultiUserProfile.OnUpdateDictionary += new CreateMultiUserProfie.UdateDictionary(m_objMultiUserProfile_OnUpdateDictionary);
                    m_objMultiUserProfile.OnEntriesFound += new CreateMultiUserProfie.EntriesFound(m_objMultiUserProfile_OnNoEntriesFound);
                    if (m_OptionSelected.Equals("Import From CSV"))
                    {
                        m_objMultiUserProfile.GetAllUserFromCSVFile(m_strCSVFilePath);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(m_strUserNameForSingleUser) && !string.IsNullOrEmpty(m_strUserPasswordSingleUser))
                            m_objMultiUserProfile.GetSingleUser(m_strUserNameForSingleUser, m_strUserPasswordSingleUser);
                    }
                    Common.BACKUP_TYPE m_objBU_TYPE = Common.ObjectHolder.m_objBackUpTypeHolder;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadMultiUserControllProfile", ex);
            }

        }

        /// <summary>
        /// Four-parameter overload. Which overload is attached is decided by the signature of the
        /// AdminLoginForm.GetAdminData delegate when the handler is subscribed.
        /// </summary>
        void f_AdminLoginForm_eveGetAdminData(string p_strAdminUserName, string p_strDomainName, string p_strCSVPath, bool p_bAdd)
        {
            m_strCSVFilePath = p_strCSVPath;
            m_bAdd = p_bAdd;
            m_Domain =  p_strDomainName;
            m_UserID = p_strAdminUserName;
        }
        /// <summary>
        /// Stores the range as given; MinValue in either field later means that bound is left out
        /// of AdminData.
        /// </summary>
        void f_AdminLoginForm_eveGetDateFilter(DateTime p_From, DateTime p_TO)
        {
            m_FromDate = p_From;
            m_ToDate = p_TO;
        }
        /// <summary>
        /// Stores the service-account fields, CSV path and add flag. The add flag is replaced
        /// afterwards by the dialog's m_IsValidUser.
        /// </summary>
        void f_AdminLoginForm_eveGetAdminData(string p_AdminUserID, string p_ProjName, string p_SerEmail, string p_p12Key, string f_p12FileBytes, string p_CSVfilePath, bool p_Add)
        {
            try
            {
                m_strAdminUserID = p_AdminUserID;
                m_ProjectName = p_ProjName;
                m_ServiceEmailID = p_SerEmail;
                m_p12Key = p_p12Key;
                m_p12KeyFileBytes = f_p12FileBytes;
                m_strCSVFilePath = p_CSVfilePath;
                m_bAdd = p_Add;
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// With entries, the OAuth profile control fills the panel. Without entries, the failure is
        /// logged and one alert is chosen by the flag and the backup type. This handler does not
        /// check InvokeRequired before touching controls.
        /// </summary>
        void m_OauthUserObj_OnEntriesFound(bool p_EntriesFound, bool p_isSuggestOtherTool)
        {
            if (p_EntriesFound)
            {
                m_OauthUserObj.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Clear();
                panelforUserControl.Controls.Add(m_OauthUserObj);
            }
            else
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_OauthUserObj_OnEntriesFound", "No entries found");
                if (p_isSuggestOtherTool)
                {
                    // In multi-user mode the suggest-other-tool case shows nothing; only other
                    // modes get the alert.
                    if (Common.ObjectHolder.m_objBackUpTypeHolder == Common.BACKUP_TYPE.MULTI_USER)
                    {
                    }
                    else
                    {
                        GalneVan.Tools.SysUtil.ShowAlert("", Common.Constants.PRODUCTNAME, "To migrate GApps users use PrinoVex Google Apps Backup", "PrinoVex Google Apps Backup", "http://www.vendor.example/google-apps-email-backup.html", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                    }
                }
                else
                {
                    // The result is not used; the toolbar state does not change on this path.
                    DialogResult result=GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "Incorrect credentials.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Tick);
                }
            }
        }
        /// <summary>
        /// Handles the outcome of a non-OAuth user fetch. Entries found puts the profile control in
        /// the panel; otherwise the user gets a suggestion or a credentials error.
        /// </summary>
        void m_objMultiUserProfile_OnNoEntriesFound(bool p_entriesFound,bool p_suggestAnotherTool)
        {
            if (p_entriesFound)
            {
                m_objMultiUserProfile.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Clear();
                panelforUserControl.Controls.Add(m_objMultiUserProfile);
            }
            else
            {
                if (p_suggestAnotherTool)
                {
                    // The message depends on the mode: multi-user mode points to the
                    // personal-account product, and other modes point to the apps product.
                    if (Common.ObjectHolder.m_objBackUpTypeHolder == Common.BACKUP_TYPE.MULTI_USER)
                    {
                        GalneVan.Tools.SysUtil.ShowAlert("", Common.Constants.PRODUCTNAME, "Some user accounts are invalid or personal gmail account.To migrate personal gmail account you can use our product PrinoVex Gmail Backup.", "PrinoVex Gmail Backup" , "http://www.vendor.example/gmail-backup.html", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                        
                    }
                    else
                    {
                        GalneVan.Tools.SysUtil.ShowAlert("", Common.Constants.PRODUCTNAME, "To migrate GApps users use PrinoVex Google Apps Backup", "PrinoVex Google Apps Backup", "http://www.vendor.example/google-apps-email-backup.html", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Info);
                    }
                }
                else
                {
                    // Only this branch marshals to the UI thread; it re-invokes itself with the
                    // same two flags.
                    if (InvokeRequired)
                    {
                      OnUpdateBackup up = new OnUpdateBackup(m_objMultiUserProfile_OnNoEntriesFound);
                      this.Invoke(up, p_entriesFound,p_suggestAnotherTool);
                    }
                    else
                    {
                        // Backup stays disabled while the alert is open and is enabled again only
                        // when the alert returns OK.
                        toolStripBtn_Backup.Enabled = false;
                        backupToolStripMenuItem.Enabled = false;
                        DialogResult result=GalneVan.Tools.SysUtil.ShowAlert(Common.Constants.PRODUCTNAME, "Incorrect credentials.", GalneVan.Tools.Choice.OK, GalneVan.Tools.IconType.Tick);
                        if (result.Equals(DialogResult.OK))
                        {
                            toolStripBtn_Backup.Enabled = true;
                            backupToolStripMenuItem.Enabled = true;
                        }
                    }
                }
            }
        }


        private void m_objSingleUserCredentials_OnCSVFound(string p_csvpath)
        {
        }

        /// <summary>
        /// Attaches the three single-user dialog events to this form's handlers, so values typed in
        /// the dialog reach this form's fields before ShowDialog returns.
        /// </summary>
        private void RegisterEventsForSingleUserCredentials(ref SinleUserCredentials p_objSingleUserCredentials)
        {
            try
            {
                p_objSingleUserCredentials.OnGetUserNameAndPassWord += new SinleUserCredentials.GetUserNameAndPassWord(p_objSingleUserCredentials_OnGetUserNameAndPassWord);
                p_objSingleUserCredentials.OnCSVFound += new SinleUserCredentials.CSVFound(p_objSingleUserCredentials_OnCSVFound);
                p_objSingleUserCredentials.OnGetImportRadioButton += new SinleUserCredentials.GetUserImportRadioButtonFileName(p_objSingleUserCredentials_OnGetImportRadioButton);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "RegisterEventsForSingleUserCredentials", ex);
            }
        }

        /// <summary>
        /// Stores the radio button's text as the option, so the labels must match the literals
        /// compared elsewhere, for example "Import From CSV".
        /// </summary>
        private void p_objSingleUserCredentials_OnGetImportRadioButton(RadioButton p_RadionButtonImportUser)
        {
            try
            {
                m_OptionSelected = p_RadionButtonImportUser.Text;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetImportRadioButton", ex);
            }
        }

        private void p_objSingleUserCredentials_OnCSVFound(string p_csvpath)
        {
            try
            {
                m_strCSVFilePath = p_csvpath;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "p_objSingleUserCredentials_OnCSVFound", ex);
            }
        }

        /// <summary>
        /// Only non-empty values overwrite the stored credentials, so an empty reply keeps earlier
        /// values.
        /// </summary>
        private void p_objSingleUserCredentials_OnGetUserNameAndPassWord(string p_strUserName,
                                                                                string p_strUserPassword)
        {
            try
            {
                if (!string.IsNullOrEmpty(p_strUserName))
                    m_strUserNameForSingleUser = p_strUserName;
                if (!string.IsNullOrEmpty(p_strUserPassword))
                    m_strUserPasswordSingleUser = p_strUserPassword;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetUserNameAndPassWord", ex);
            }
        }

        /// <summary>
        /// Attaches five AdminCredentials events: CSV path, chosen option, user credentials, OAuth
        /// details and OAuth status.
        /// </summary>
        private void RegisterEventsForAdminCredentials(ref AdminCredentials m_objAdminCredentials)
        {
            try
            {
                m_objAdminCredentials.OnGetCSVPath += new AdminCredentials.GetCSVFileName(
                                                            m_objAdminCredentials_OnGetCSVPath);
                m_objAdminCredentials.OnGetImportRadioButton += new AdminCredentials.GetUserImportRadioButtonFileName(
                                                            m_objAdminCredentials_OnGetImportRadioButton);
                m_objAdminCredentials.OnGetUserNameAndPassWord += new AdminCredentials.GetUserNameAndPassWord(
                                                            m_objAdminCredentials_OnGetUserNameAndPassWord);

                m_objAdminCredentials.OnGetOauthDetails += new AdminCredentials.GetOauthDetails(
                                                            m_objAdminCredentials_OnGetOauthDetails);
                m_objAdminCredentials.OnGetOAuthStatus += new AdminCredentials.GetOAuthStatus(AdminCredentials_OnGetOAuthStatus);
                                                           
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "RegisterEventsForAdminCredentials", ex);
            }
        }

        void AdminCredentials_OnGetOAuthStatus(bool p_IsOAuth)
        {
            try
            {
                m_bOAuthStatus = p_IsOAuth;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "AdminCredentials_OnGetOAuthStatus", ex);
            }
        }

        /// <summary>
        /// Stores all five values exactly as given, empty strings included, with no check.
        /// </summary>
        private void m_objAdminCredentials_OnGetOauthDetails(string p_ConsumerKey, string p_ConsumerSecret, string p_domain, string p_UserID, string p_Password)
        {
            m_ConsumerKey = p_ConsumerKey;
            m_ConsumerSecretKey = p_ConsumerSecret;
            m_Domain = p_domain;
            m_UserID = p_UserID;
            m_Password = p_Password;
        }

        private void m_objAdminCredentials_OnGetUserNameAndPassWord(string p_strUserName,
                                                                                string p_strUserPassword)
        {
            try
            {
                if (!string.IsNullOrEmpty(p_strUserName))
                    m_strUserNameForSingleUser = p_strUserName;
                if (!string.IsNullOrEmpty(p_strUserPassword))
                    m_strUserPasswordSingleUser = p_strUserPassword;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetUserNameAndPassWord", ex);
            }
        }

        private void m_objAdminCredentials_OnGetImportRadioButton(RadioButton p_ImportRadioButton)
        {
            try
            {
                // The option comes from the radio button's Text, so changing a label changes which
                // import path is taken.
                m_OptionSelected = p_ImportRadioButton.Text;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetImportRadioButton", ex);
            }
        }

        private void m_objAdminCredentials_OnGetCSVPath(string p_strCSVFilePath)
        {
            try
            {
                m_strCSVFilePath = p_strCSVFilePath;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetCSVPath", ex);
            }

        }

        /// <summary>
        /// Attached to the History menu item. It disables both History controls and enables
        /// Profile, Backup and Home.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            toolStripBtn_CreateProfile.Enabled = true;
            toolStripBtn_Backup.Enabled = true;
            toolStripBtn_History.Enabled = false;
            profileToolStripMenuItem1.Enabled = true;
            backupToolStripMenuItem.Enabled = true;
            historyToolStripMenuItem.Enabled = false;
            toolStripButton_Home.Enabled = true;
            toolStripBtn_History.Enabled = false;
        }

        /// <summary>
        /// Clears the content panel and adds nothing to it.
        /// </summary>
        private void createToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LoadControllProfile();
        }

        private void viewToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Enables every other navigation control and disables Profile itself.
        /// </summary>
        private void toolStripBtn_CreateProfile_Click(object sender, EventArgs e)
        {
            toolStripBtn_Backup.Enabled = true;
            toolStripBtn_History.Enabled = true;
            profileToolStripMenuItem1.Enabled = true;
            backupToolStripMenuItem.Enabled = true;
            historyToolStripMenuItem.Enabled = true;
            toolStripButton_Home.Enabled = true;
            toolStripBtn_CreateProfile.Enabled = false;
        }

        /// <summary>
        /// Asks for confirmation; No cancels the close. Yes deletes three work folders next to the
        /// executable, then ends the process and any other processes with the same name.
        /// </summary>
        private void FrmMain_FormClosingEx(object sender, FormClosingEventArgs e)
        {
            
            string strAppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string strTempDir = strAppDir + "\\" + "TempFolder";
            string strTORTEZADir = strAppDir + "\\" + "TORTEZATemp";
            string strCDTPLDAT = strAppDir + "\\" + "CDTPLDAT";
            // The close goes ahead only on Yes; a No answer sets e.Cancel.
            if (GalneVan.Tools.SysUtil.ShowAlert(Common.ConfigurationManager.PRODUCTNAME,
                                                "Are you sure you want to close this application?",
                                                GalneVan.Tools.Choice.YesNo, GalneVan.Tools.IconType.Tick) == 
                                                System.Windows.Forms.DialogResult.No)
            {
                e.Cancel = true;
            }
            else
            {
                try
                {
                    string AppName = Assembly.GetExecutingAssembly().GetName().ToString();
                    Process RepProc = Process.GetCurrentProcess();
                    AppName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                    Application.ExitThread();
                    if (Directory.Exists(strTempDir))
                    {
                        Directory.Delete(strTempDir, true);
                    }
                    if (Directory.Exists(strTORTEZADir))
                    {
                        Directory.Delete(strTORTEZADir, true);
                    }
                    if (Directory.Exists(strCDTPLDAT))
                    {
                        Directory.Delete(strCDTPLDAT, true);
                    }
                    RepProc.Kill();
                    RepProc.WaitForExit();
                    //Shutting down all active Processes of this Program
                    GalneVan.Tools.SysUtil.FindAndKillProcess(AppName);
                    Dispose();
                }
                catch (Exception ex)
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, "FrmMain_FormClosing", ex);

                }
            }
        }
        public void logException(string methodName, Exception ex)
        {
        }

        /// <summary>
        /// Wired to FormClosing in InitializeComponent. On Yes it deletes four work folders next to
        /// the executable before killing the process; on any other answer the close is cancelled.
        /// </summary>
        void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {

            string strAppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string strTempDir = Path.Combine(strAppDir, "TempFolder");
            string strTORTEZADir = Path.Combine(strAppDir, "TORTEZATemp");
            string strCDTPLDAT = Path.Combine(strAppDir, "CDTPLDAT");
            string strTemp = Path.Combine(strAppDir, "Temp");
            if (GalneVan.Tools.SysUtil.ShowAlert(Common.ConfigurationManager.PRODUCTNAME,
                                               "Are you sure you want to close this application?",
                                               GalneVan.Tools.Choice.YesNo, GalneVan.Tools.IconType.Question) ==
                                               System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    string AppName = Assembly.GetExecutingAssembly().GetName().ToString();
                    Process RepProc = Process.GetCurrentProcess();
                    AppName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                    Application.ExitThread();
                    // Each folder is deleted only if it exists; the deletes are recursive and run
                    // before the process is killed.
                    if (Directory.Exists(strTempDir))
                    {
                        Directory.Delete(strTempDir, true);
                    }
                    if (Directory.Exists(strTORTEZADir))
                    {
                        Directory.Delete(strTORTEZADir, true);
                    }
                    if (Directory.Exists(strTemp))
                    {
                        Directory.Delete(strTemp, true);
                    }
                    if (Directory.Exists(strCDTPLDAT))
                    {
                        Directory.Delete(strCDTPLDAT, true);
                    }
                    RepProc.Kill();
                    RepProc.WaitForExit();
                    AppName = Assembly.GetExecutingAssembly().GetName().Name;
                    //Shutting down all active Processes of this Program
                    GalneVan.Tools.SysUtil.FindAndKillProcess(AppName);
                    Dispose();
                }
                catch (Exception ex)
                {
                    // An error in any step, such as a locked file in a folder, is logged and stops
                    // the remaining steps.
                    m_objExceptionLogger.LogError(CLASS_NAME, "FrmMain_FormClosing", ex);
                }
            }
            else
            {
                // Any answer other than Yes keeps the form open.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Exit menu item: after confirmation it ends the message loop and kills this process
        /// without deleting the work folders that FrmMain_FormClosing removes.
        /// </summary>
        private void exitToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (GalneVan.Tools.SysUtil.ShowAlert(Common.ConfigurationManager.PRODUCTNAME,
                                               "Are you sure you want to close this application?",
                                               GalneVan.Tools.Choice.YesNo, GalneVan.Tools.IconType.Question) ==
                                               System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            DateTime CloseTime = DateTime.Now;

            string AppName = Assembly.GetExecutingAssembly().GetName().ToString();
            Process RepProc = Process.GetCurrentProcess();
            AppName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            Application.ExitThread();
                RepProc.Kill();
                RepProc.WaitForExit();
            AppName = Assembly.GetExecutingAssembly().GetName().Name;
            //Shutting down all active Processes of this Program
            GalneVan.Tools.SysUtil.FindAndKillProcess(AppName);
        }

        /// <summary>
        /// Toolbar Exit: same steps as the Exit menu item, including skipping the folder cleanup.
        /// </summary>
        private void toolStripBtn_Exit_Click(object sender, EventArgs e)
        {
            if (GalneVan.Tools.SysUtil.ShowAlert(Common.ConfigurationManager.PRODUCTNAME,
                                               "Are you sure you want to close this application?",
                                               GalneVan.Tools.Choice.YesNo, GalneVan.Tools.IconType.Question) ==
                                               System.Windows.Forms.DialogResult.No)
            {
                return;
            }
            
            DateTime CloseTime = DateTime.Now;

            string AppName = Assembly.GetExecutingAssembly().GetName().ToString();
            Process RepProc = Process.GetCurrentProcess();
            AppName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            Application.ExitThread();
                RepProc.Kill();   //Killing this Current Proccess
                RepProc.WaitForExit();
            AppName = Assembly.GetExecutingAssembly().GetName().Name;
            GalneVan.Tools.SysUtil.FindAndKillProcess(AppName);

        }

        /// <summary>
        /// Welcome-page "Start Backup" link. It reads the mode from RUN_OLDER_CODE, using "Multi
        /// User BackUp" when that is empty. Exact matches pick an action; any other value resets
        /// the toolbar.
        /// </summary>
        private void welCome1_SendProductLinkEvent(object sender, LinkEventArgs e)
        {
            try
            {
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = false;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                toolStripButton_Home.Enabled = true;
                m_strSelectedDownLoadMode = Common.ConfigurationManager.RUN_OLDER_CODE;
                if (string.IsNullOrEmpty(m_strSelectedDownLoadMode))
                {
                    m_strSelectedDownLoadMode = "Multi User BackUp";
                }
                // Case-sensitive here. Single-user mode only clears the panel, and multi-user mode
                // opens the credential flow directly without the option picker.
                if (m_strSelectedDownLoadMode.Equals("Single User BackUp"))
                {
                    LoadControllProfile();
                }
                else if (m_strSelectedDownLoadMode.Equals("Multi User BackUp"))
                {
                    LoadMultiUserControllProfile();
                }
                else
                {
                    toolStripBtn_CreateProfile.Enabled = false;
                    toolStripBtn_Backup.Enabled = true;
                    toolStripBtn_History.Enabled = false;
                    profileToolStripMenuItem1.Enabled = false;
                    backupToolStripMenuItem.Enabled = true;
                    historyToolStripMenuItem.Enabled = false;
                    toolStripButton_Home.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "toolStripBtn_Backup_Click", ex);
            }
        }

        /// <summary>
        /// Opens the help file next to the executable. Example: extension "pdf" opens StartupPath +
        /// \Help.pdf. Any other extension passes the bare folder path to Process.Start.
        /// </summary>
        private void helpLink_clicked(object sender, LinkEventArgs e)
        {
            try
            {
                string path = Application.StartupPath.ToString();
                if (Common.ConfigurationManager.HELPEXTENSION == "pdf")
                {
                    path += @"\Help.pdf";
                }
                else if (Common.ConfigurationManager.HELPEXTENSION == "chm")
                {
                    path += @"\Help.chm";
                }
                // Opening a document path relies on the shell's file association for that
                // extension.
                Process.Start(path);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "helpLink_clicked", ex);
            }
        }

        /// <summary>
        /// Decrypts the BackupType setting. "MultiUser", ignoring case, shows one About form; any
        /// other non-empty value shows the other; an empty value shows nothing.
        /// </summary>
        private void aboutUsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            string str = string.Empty;
            string strMethodName = "aboutUsToolStripMenuItem1_Click";
            try
            {
                str = PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["BackupType"], true);
                if (!string.IsNullOrEmpty(str))
                {
                    if (str.Equals("MultiUser", StringComparison.CurrentCultureIgnoreCase))
                    {
                        GalneVan.Tools.SysUtil.ShowAboutUs(Common.ConfigurationManager.PRODUCTNAME, Common.ConfigurationManager.PRODUCTVERSION_INTERNAL, "http://www.vendor.example/google-apps-email-backup.html", 2015);
                   }
                    else
                    {
                        GalneVan.Tools.SysUtil.ShowAboutUs("PrinoVex", Common.ConfigurationManager.PRODUCTNAME, Common.ConfigurationManager.PRODUCTVERSION_INTERNAL, "http://www.vendor.example/gmail-backup.html");
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, strMethodName, ex);
            }
        }
        /// <summary>
        /// Opens the support page; the link is the same one used by the toolbar Support button.
        /// </summary>
        private void supportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GalneVan.Tools.SysUtil.Open("http://messenger.providesupport.com/messenger/support-desk.html");
        }

        private void toolStripBtn_Support_Click(object sender, EventArgs e)
        {
            GalneVan.Tools.SysUtil.Open("http://messenger.providesupport.com/messenger/support-desk.html");
        }


        /// <summary>
        /// Toolbar Backup. Mode "Single User BackUp" goes to LoadMultiUserControllProfile, which
        /// itself branches on the backup type in ObjectHolder. "Multi User BackUp" opens the option
        /// picker, whose event goes on to LoadMultiUserCntrlProfile. Both tests ignore case.
        /// </summary>
        private void toolStripBtn_Backup_Click(object sender, EventArgs e)
        {
            try
            {
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                toolStripButton_Home.Enabled = true;
                m_strSelectedDownLoadMode = Common.ConfigurationManager.RUN_OLDER_CODE;
                if (string.IsNullOrEmpty(m_strSelectedDownLoadMode))
                {
                    m_strSelectedDownLoadMode = "Multi User BackUp";
                }
                if (m_strSelectedDownLoadMode.Equals("Single User BackUp", StringComparison.CurrentCultureIgnoreCase))
                {
                    LoadMultiUserControllProfile();
                }
                else if (m_strSelectedDownLoadMode.Equals("Multi User BackUp", StringComparison.CurrentCultureIgnoreCase))
                {
                    m_MultiOptObj = new MultipleOptions();
                    m_MultiOptObj.OnOptionSelected += new MultipleOptions.OptionSelected(m_MultiOptObj_OnOptionSelected);
                    // Modal. The rest of the flow runs from the OnOptionSelected handler, not
                    // after this call returns.
                    m_MultiOptObj.ShowDialog();
                    
                }
                else
                {
                    toolStripBtn_CreateProfile.Enabled = false;
                    toolStripBtn_Backup.Enabled = true;
                    toolStripBtn_History.Enabled = false;
                    profileToolStripMenuItem1.Enabled = false;
                    backupToolStripMenuItem.Enabled = true;
                    historyToolStripMenuItem.Enabled = false;
                    toolStripButton_Home.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "toolStripBtn_Backup_Click", ex);
            }
        }

        /// <summary>
        /// Same dispatch as the welcome link, but Backup stays enabled and the mode tests are
        /// case-sensitive.
        /// </summary>
        public void AfterBackUpClick()
        {
            try
            {
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                toolStripButton_Home.Enabled = true;
                m_strSelectedDownLoadMode = Common.ConfigurationManager.RUN_OLDER_CODE;
                if (string.IsNullOrEmpty(m_strSelectedDownLoadMode))
                {
                    m_strSelectedDownLoadMode = "Multi User BackUp";
                }
                if (m_strSelectedDownLoadMode.Equals("Single User BackUp"))
                {
                    LoadControllProfile();
                }
                else if (m_strSelectedDownLoadMode.Equals("Multi User BackUp"))
                {
                    LoadMultiUserControllProfile();
                }
                else
                {
                    toolStripBtn_CreateProfile.Enabled = false;
                    toolStripBtn_Backup.Enabled = true;
                    toolStripBtn_History.Enabled = false;
                    profileToolStripMenuItem1.Enabled = false;
                    backupToolStripMenuItem.Enabled = true;
                    historyToolStripMenuItem.Enabled = false;
                    toolStripButton_Home.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "AfterBackUpClick", ex);
            }
        }

        /// <summary>
        /// Stores the users reported by the profile control, then swaps the panel to the download
        /// options screen.
        /// </summary>
        private void m_objMultiUserProfile_OnUpdateDictionary(ListDictionary p_objListDictionary)
        {
            try
            {
                m_objMultiUserListDictionary = p_objListDictionary;
                LoadDownLoadOptionsUserControl();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objMultiUserProfile_OnUpdateDictionary", ex);
            }
        }
        /// <summary>
        /// Stores the OAuth user list and admin data before the options screen is built, so the
        /// screen receives the current admin data.
        /// </summary>
        private void UpdateOathList(ArrayList p_UsrList, AdminData p_AdminData)
        {
            try
            {
                m_oauthUserList = p_UsrList;
                m_ADminData = p_AdminData;
                LoadDownLoadOptionsUserControl();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "UpdateOathList", ex);
            }
        }

        /// <summary>
        /// Replaces the panel content with a new DownloadOptions control. OAuth mode is set only
        /// when the option is exactly "Import By OAuth" and the OAuth status is true. Example:
        /// "Import By OAuth" with status false gives m_IsOAthSelect false.
        /// </summary>
        private void LoadDownLoadOptionsUserControl()
        {
            try
            {
                
                panelforUserControl.Controls.Clear();
                DownloadOptions optionsBackUp = new DownloadOptions();
                optionsBackUp.m_Admindata=m_ADminData;
                optionsBackUp.Dock = DockStyle.Fill;
                if (m_OptionSelected.Equals("Import By OAuth") && m_bOAuthStatus)
                {
                    optionsBackUp.m_IsOAthSelect = true;
                }
                else
                {
                    optionsBackUp.m_IsOAthSelect = false;
                }
                panelforUserControl.Controls.Add(optionsBackUp);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadDownLoadOptionsUserControl", ex);
            }
        }

        /// <summary>
        /// Shows the backup-type picker. A Cancel result clears the mode to empty, even if the
        /// radio-button event had already set it.
        /// </summary>
        private void GetBackUpType()
        {
            try
            {
                BackUpTypeOption objBackUpType = new BackUpTypeOption();
                objBackUpType.OnAdvaceTypeRecoverClick += new BackUpTypeOption.OnAdvanceTypeOptionBtnClick(m_objBackUpType_OnAdvaceTypeRecoverClick);
                objBackUpType.ShowDialog();
                if (DialogResult.Cancel == objBackUpType.DialogResult)
                {
                    m_strSelectedDownLoadMode = "";
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetBackUpType", ex);
            }
        }

        /// <summary>
        /// Only the two exact labels change the mode; any other text leaves the previous mode.
        /// </summary>
        private void m_objBackUpType_OnAdvaceTypeRecoverClick(RadioButton rb)
        {
            try
            {

                string s = rb.Text.ToString();

                switch (s)
                {
                    case "Single User BackUp":
                        m_strSelectedDownLoadMode = rb.Text.ToString();
                        break;
                    case "Multi User BackUp":
                        m_strSelectedDownLoadMode = rb.Text.ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objBackUpType_OnAdvaceTypeRecoverClick", ex);
            }  

        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Same state change as the History menu item: both History controls disabled, navigation
        /// controls enabled.
        /// </summary>
        private void toolStripBtn_History_Click(object sender, EventArgs e)
        {
            try
            {
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = false;
                profileToolStripMenuItem1.Enabled = true;
                backupToolStripMenuItem.Enabled = true;
                historyToolStripMenuItem.Enabled = false;
                toolStripButton_Home.Enabled = true;
                toolStripBtn_History.Enabled = false;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "toolStripBtn_History_Click", ex);
            }
        }
        /// <summary>
        /// Enables the navigation controls, then replaces the panel content with a new welcome
        /// control. Its two links go to welcome1_SendProductLinkEvent and helpLink_clicked.
        /// </summary>
        private void initWelcomeCntrl()
        {
            try
            {
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                backupToolStripMenuItem.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                panelforUserControl.Controls.Clear();
                m_objWelcomeCntrl = new WelCome();
                m_objWelcomeCntrl.FirstLink = "Start Backup";
                m_objWelcomeCntrl.FirstLinkText = "Starts the backup process";
                m_objWelcomeCntrl.SecondLinkText = "Read about Prinovex Gmail backup tool and its usage";
                // Handlers are attached to the new instance each time, so earlier welcome controls
                // keep their own subscriptions.
                m_objWelcomeCntrl.SendProductLinkEvent += new WelCome.SendEventHandler(welCome1_SendProductLinkEvent);
                m_objWelcomeCntrl.SendHelpLinkEvent += new WelCome.SendEventHandler(helpLink_clicked);
                m_objWelcomeCntrl.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Add(m_objWelcomeCntrl);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "initWelcomeCntrl", ex);
            }



        }

        /// <summary>
        /// Home is disabled after the welcome page loads, so it cannot reload a page that is
        /// already shown.
        /// </summary>
        private void toolStripButton_Home_Click(object sender, EventArgs e)
        {
            initWelcomeCntrl();
            toolStripButton_Home.Enabled = false;
        }

        /// <summary>
        /// Backup menu item: same dispatch as the toolbar button, but the mode tests are
        /// case-sensitive and the Backup controls are not enabled before dispatch.
        /// </summary>
        private void backupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                toolStripButton_Home.Enabled = true;
                m_strSelectedDownLoadMode = Common.ConfigurationManager.RUN_OLDER_CODE;
                if (string.IsNullOrEmpty(m_strSelectedDownLoadMode))
                {
                    m_strSelectedDownLoadMode = "Multi User BackUp";
                }
                if (m_strSelectedDownLoadMode.Equals("Single User BackUp"))
                {
                    LoadMultiUserControllProfile();
                }
                else if (m_strSelectedDownLoadMode.Equals("Multi User BackUp"))
                {
                    m_MultiOptObj = new MultipleOptions();
                    m_MultiOptObj.OnOptionSelected += new MultipleOptions.OptionSelected(m_MultiOptObj_OnOptionSelected);
                    m_MultiOptObj.ShowDialog();
                }
                else
                {
                    toolStripBtn_CreateProfile.Enabled = false;
                    toolStripBtn_Backup.Enabled = true;
                    toolStripBtn_History.Enabled = false;
                    profileToolStripMenuItem1.Enabled = false;
                    backupToolStripMenuItem.Enabled = true;
                    historyToolStripMenuItem.Enabled = false;
                    toolStripButton_Home.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "backupToolStripMenuItem_Click", ex);
            }
        }

        /// <summary>
        /// Opens the purchase link that matches the backup type in ObjectHolder: MULTI_USER gets
        /// BUYLINK, and every other type gets the single-user link.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            Common.BACKUP_TYPE m_objSelected = Common.ObjectHolder.m_objBackUpTypeHolder;
            if (m_objSelected == Common.BACKUP_TYPE.MULTI_USER)
            {
                GalneVan.Tools.SysUtil.Open(Common.ConfigurationManager.BUYLINK);
            }
            else
                GalneVan.Tools.SysUtil.Open(Common.ConfigurationManager.BUYLINK_FOR_SINGLEUSER);
        }

        /// <summary>
        /// Opens the online help documentation in the default handler; a failure is logged.
        /// </summary>
        private void helpContentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                GalneVan.Tools.SysUtil.Open(@"http://docs.vendor.example/google-apps-backup/");
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "helpContentsToolStripMenuItem_Click", ex);
            }
        }

        /// <summary>
        /// Handler for btnStart, which the designer leaves hidden with zero size. It runs the same
        /// dispatch as the welcome link.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                toolStripButton_Home.Enabled = true;
                m_strSelectedDownLoadMode = Common.ConfigurationManager.RUN_OLDER_CODE;
                if (string.IsNullOrEmpty(m_strSelectedDownLoadMode))
                {
                    m_strSelectedDownLoadMode = "Multi User BackUp";
                }
                if (m_strSelectedDownLoadMode.Equals("Single User BackUp"))
                {
                    LoadControllProfile();
                }
                else if (m_strSelectedDownLoadMode.Equals("Multi User BackUp"))
                {
                    LoadMultiUserControllProfile();
                }
                else
                {
                    toolStripBtn_CreateProfile.Enabled = false;
                    toolStripBtn_Backup.Enabled = true;
                    toolStripBtn_History.Enabled = false;
                    profileToolStripMenuItem1.Enabled = false;
                    backupToolStripMenuItem.Enabled = true;
                    historyToolStripMenuItem.Enabled = false;
                    toolStripButton_Home.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "btnStart_Click", ex);
            }
        }

        /// <summary>
        /// Reuses the throttle dialog created in LaunchApplication. The chosen values come back
        /// through OnThrottleInfo, not through the dialog result.
        /// </summary>
        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            f_objThrottleValue.ShowDialog();

        }


        private void profileToolStripMenuItem1_Click(object sender, EventArgs e)
        {

        }

        private void picHeader_Click(object sender, EventArgs e)
        {

        }

        #endregion


    }
}

/*
 * Shows and drives a multi-user mailbox backup as a WinForms user control, with one grid row per
 * user holding per-kind item counts, a status text and a Pause/Resume action cell. A constructor
 * copies the download options and takes either a user-to-password ListDictionary (list mode) or a
 * list of user keys plus consumer key, secret and domain (OAuth mode). StartMultiUserBackUpBackUp
 * fills the grid and starts one worker thread. In list mode BackupProcess creates one downloader
 * per user and runs them in turn, waiting on m_CompletedEvent, which the success and login-failure
 * handlers set; in OAuth mode a single downloader keyed by the domain migrates all users.
 * Downloader events reach the UI through marshalled handlers, and m_HTReaderIdNObj maps each
 * reader key to its downloader for pause, resume and skipped-mail reporting.
 */
using System;
using GMailBackup.Common;


using System.Configuration;


using Logger;
using System.Collections.Specialized;



using TORTEZA.Reader;
using DataSourceCommon;
using GMailBackup;
using GoogleMailDownloaderDataSource;
using GoogleMailDownloaderDataSource.Events;
using System.IO;

using System.Collections;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GalneVan.Tools;
using TORTEZA.SysMessagingItems;
using DataSource;
using UIGadgets;
using TORTEZA.MailExaminerCommon;



namespace GMailBackup.Controlls
{
    /// <summary>
    /// Grid columns are used by index throughout: 0 user name, 1 email count, 2 calendar count, 3
    /// contact count, 4 document count, 5 status text and 6 the action link cell. The status text
    /// is also a state marker. Handlers compare it with Pending, In Progress, Wrong Credentials and
    /// Downloading Completed(Click Here...), so renaming a status string means changing every
    /// comparison that reads it, including the click handlers.
    /// </summary>
    public class MutiUserBackUpControlProgress:UserControl
    {
        /// <summary>
        /// Loading window that closeLoading closes when it is not null; it is created together with
        /// the control.
        /// </summary>
        LoadingView f_loadingView = new LoadingView();

        #region Variables
        /// <summary>
        /// Created only by the constructors that take download options. The parameterless
        /// constructor leaves it null, so every catch block that logs depends on one of those
        /// constructors having run.
        /// </summary>
        Logger.ExceptionLogger m_objExceptionLogger = null;
        
        /// <summary>
        /// Content-kind flags, copied from the options object by each options-taking constructor
        /// and exposed through the IS* properties. Downloaders never read these fields; they
        /// receive m_objDownLoadOptionHolder itself, so changing a property after construction
        /// changes only what this control holds.
        /// </summary>
        bool m_boolISEmail = false,  
            m_boolISContact = false,  
            m_boolISDocument = false,  
            m_boolISCalender = false,  
            m_boolISRevision = false,  
            m_boolISPause = false;

        /// <summary>
        /// Output store format. The only value tested here is EML, which makes the success handler
        /// delete every Calender and Contacts folder under a finished user's store path.
        /// </summary>
        DataSourceCommon.OUTPUT_MAILSTORE_TYPE m_strEMLFormat = 0;
        
        /// <summary>
        /// List-mode input mapping user name to password. Its key order fixes both the grid row
        /// order (intializeGridView) and the backup order (BackupProcess), which is what lets row i
        /// stand for user i.
        /// </summary>
        ListDictionary m_objListDictionary = null;
        string m_objUserNameStrings = null;
        /// <summary>
        /// Copy of the base destination folder, made just before each downloader is created.
        /// CreateFactoryObject passes it to ClsSourceCredentials next to m_DestinationFolderPath.
        /// </summary>
        private string m_DestinationFolder = string.Empty;
        /// <summary>
        /// Base destination folder, taken once from the options at construction. BackupProcess
        /// later overwrites the options' DESTINATION_FOLDER_WITH_USER with base plus user name, so
        /// this field is the only copy of the base. writeToFile also puts MailSkipError.csv here.
        /// </summary>
        string m_DestinationFolderPath = string.Empty;
        /// <summary>
        /// Current account for CreateFactoryObject. BackupProcess sets this and the password per
        /// user before creating that user's downloader; in OAuth mode both keep the user ID and
        /// password given to the constructor.
        /// </summary>
        string m_strUserName = string.Empty;
        string m_strUserPassword = string.Empty;
        String m_TempFolderPath = string.Empty;
        /// <summary>
        /// Skipped-mail list of the downloader most recently visited by iterateSkipMails; it is
        /// overwritten for each one.
        /// </summary>
        ArrayList m_InvalidMailSkipList = null;
        /// <summary>
        /// Throttle table and percentage, copied from the options at construction and exposed
        /// through ThrottleValue and ThrottlePercent.
        /// </summary>
        DataTable m_ThrottleValue = null;
        int m_ThrottlePercent = 0;
        /// <summary>
        /// Row index that the login-failure handler resets to Pending with zero counts in OAuth
        /// mode, then advances. It starts at 1 and is never reset, so repeated failures walk down
        /// the grid one row at a time.
        /// </summary>
        int index = 1;
        /// <summary>
        /// Shared with every credentials object and every list-mode downloader (through its
        /// m_doneEvent); this control itself never waits on it or sets it.
        /// </summary>
        ManualResetEvent m_doneEvent = new ManualResetEvent(false);
        /// <summary>
        /// Serialises the grid counter updates in m_objIGmailDownloadDs_OnEntryFound and
        /// m_objIGmailDownloadDs_OnEntryFoundCon.
        /// </summary>
        object lockObj = new object();
        GoogleMailDownloaderDataSource.GMailDownloaderDataSource m_objIGmailDownloadDs = null;

        /// <summary>
        /// Credentials built by the latest CreateFactoryObject call. Each caller attaches them to
        /// m_objFileParam right after that call, so the two steps must stay in that order.
        /// </summary>
        DataSourceCommon.ClsSourceCredentials m_objSorceCredentials = null;
        /// <summary>
        /// Parameters handed to a downloader. BackupProcess allocates a new one for every user;
        /// oauthBackupProcess allocates one for the whole run.
        /// </summary>
        DataSourceCommon.ClsGetFileParam m_objFileParam = null;
        /// <summary>
        /// Options object shared by all downloaders. BackupProcess rewrites its
        /// DESTINATION_FOLDER_WITH_USER before each user, and IsOauthCredential selects between the
        /// OAuth and list paths in most handlers, so it must not be null once a backup starts.
        /// </summary>
        DataSourceCommon.ClsGMailDownLoadOptions m_objDownLoadOptionHolder = null;
        /// <summary>
        /// Position of the next user key in BackupProcess. Being static, it is shared by all
        /// instances of the control. GetUserForBackup resets it to 0 before a list-mode run, and
        /// BackupProcess advances it once per user.
        /// </summary>
        static int m_intListValeMaintainer = 0;

        /// <summary>
        /// Downloader for each reader key: the user name in list mode, the domain in OAuth mode.
        /// Pause, resume, skipped-mail reporting and the login-failure handler all look downloaders
        /// up here. Writes from worker threads go through m_LockObj, and Hashtable.Add throws
        /// ArgumentException when a key is already present.
        /// </summary>
        Hashtable m_HTReaderIdNObj = new Hashtable();
        /// <summary>
        /// m_UserCount starts at the number of users and drops by one on each first success and
        /// each matched login failure. List-mode completion needs it at 0 or below after the loop;
        /// OAuth completion fires when it reaches 0. m_PauseCount and m_ResumeCount count per-row
        /// clicks, so the bulk button text can flip once all outstanding users are paused or
        /// resumed.
        /// </summary>
        int m_PauseCount = 0, m_ResumeCount = 0, m_UserCount = 0;
        /// <summary>
        /// OAuth consumer key, secret and domain, passed into every ClsSourceCredentials. The
        /// domain is also the reader key in OAuth mode. List-mode constructors leave all three
        /// empty.
        /// </summary>
        private string m_ConsumerKey = string.Empty;
        private string m_ConsumerSecretKey = string.Empty;
        private string m_Domain = string.Empty;
        /// <summary>
        /// OAuth-mode user keys; they fill the grid and are passed whole to MigrateOauthUsers.
        /// </summary>
        private ArrayList m_UserKeys = null;
        /// <summary>
        /// Accumulates each DataTable reported through eventOnFileNameChanged; it is passed to
        /// OnAllUsersCompleted subscribers at the end.
        /// </summary>
        private DataTable m_DataTableObj = new DataTable();
        /// <summary>
        /// Optional admin settings. When set before a downloader is created, CreateFactoryObject
        /// copies its CSV path, from/to values, project name, service account ID and key file data
        /// onto the factory.
        /// </summary>
        public AdminData m_AdminData = null;
        /// <summary>
        /// Demo flag, handed to each list-mode downloader and to MigrateOauthUsers.
        /// </summary>
        private bool m_bISDemoVersion = false;
        public bool Folder_CSV = false;
        /// <summary>
        /// List-mode gate between users. BackupProcess resets it before starting a user and waits
        /// on it afterwards; the success and login-failure handlers set it in list mode, which
        /// releases the loop to the next user.
        /// </summary>
        private ManualResetEvent m_CompletedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set by the completion handler after OnAllUsersCompleted returns; nothing in this control
        /// waits on it.
        /// </summary>
        private ManualResetEvent m_exportStatusEvent = new ManualResetEvent(false);
        /// <summary>
        /// Held while a downloader is written back into m_HTReaderIdNObj from a worker thread.
        /// </summary>
        private object m_LockObj = new object();
        #endregion

        #region Events
        /// <summary>
        /// Raised with a thread count and the merged m_DataTableObj when the backup ends; the
        /// callers here always pass 0 as the count. Without a subscriber, the completion handler
        /// also skips its status message, button and sorting updates.
        /// </summary>
        public event dAllUsersCompleted OnAllUsersCompleted;
        #endregion

        #region Properties
        public bool ISEMAIL
        {
            get { return m_boolISEmail; }
            set { m_boolISEmail = value; }
        }


        public DataTable ThrottleValue
        {
            get { return m_ThrottleValue; }
            set { m_ThrottleValue = value; }
        }

        public int ThrottlePercent
        {
            get { return m_ThrottlePercent; }
            set { m_ThrottlePercent = value; }
        }


        public bool ISCONTACT
        {
            get { return m_boolISContact; }
            set { m_boolISContact = value; }
        }
        public bool ISDOCUMENT
        {
            get { return m_boolISDocument; }
            set { m_boolISDocument = value; }
        }
        public bool ISCALENDER
        {
            get { return m_boolISCalender; }
            set { m_boolISCalender = value; }
        }
        /// <summary>
        /// Read on every user's success, so changing it during a run changes whether Calender and
        /// Contacts folders are deleted for users that finish afterwards.
        /// </summary>
        public DataSourceCommon.OUTPUT_MAILSTORE_TYPE EMLFORMAT
        {
            get { return m_strEMLFormat; }
            set { m_strEMLFormat = value; }
        }
        public string DESTINATION_FOLDER_PATH
        {
            get { return m_DestinationFolderPath; }
            set { m_DestinationFolderPath = value; }
        }
        public bool ISRIVISION
        {
            get { return m_boolISRevision; }
            set { m_boolISRevision = value; }
        }

        /// <summary>
        /// GetUserForBackup, intializeGridView and BackupProcess all read this field, so a
        /// replacement must happen before StartMultiUserBackUpBackUp. A null dictionary in list
        /// mode makes GetUserForBackup throw and log.
        /// </summary>
        public ListDictionary USERS_LIST_DICTIONARY
        {
            get { return m_objListDictionary; }
            set { m_objListDictionary = value; }
        }

        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Designer-only constructor. It builds the UI but leaves the options, user lists and
        /// logger null, so starting a backup needs one of the other constructors.
        /// </summary>
        public MutiUserBackUpControlProgress()
        {
            InitializeComponent();
        }
        /// <summary>
        /// List-mode constructor: keeps the user-to-password map and copies the option values. An
        /// exception from a null options object is logged, and the control is left half
        /// initialised.
        /// </summary>
        public MutiUserBackUpControlProgress(DataSourceCommon.ClsGMailDownLoadOptions p_objDownLoadOptionHolder, ListDictionary p_objUserListDictionary)
        {
            try
            {
                InitializeComponent();
                m_objExceptionLogger = new ExceptionLogger("MutiUserBackUpControlProgress");
                m_boolISEmail = p_objDownLoadOptionHolder.ISEMAIL;
                m_boolISCalender = p_objDownLoadOptionHolder.ISCALENDER;
                m_boolISContact = p_objDownLoadOptionHolder.ISCONTACT;
                m_boolISDocument = p_objDownLoadOptionHolder.ISDOCUMENT;
                m_boolISRevision = p_objDownLoadOptionHolder.ISRIVISIONS;
                m_strEMLFormat = p_objDownLoadOptionHolder.EMLFORMAT;

                m_objListDictionary = p_objUserListDictionary;

                m_objDownLoadOptionHolder = p_objDownLoadOptionHolder;
                m_DestinationFolderPath = p_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER;
                m_TempFolderPath = p_objDownLoadOptionHolder.TempFolderPath;
                this.m_ThrottlePercent = p_objDownLoadOptionHolder.ThrottlePercent;
                this.m_ThrottleValue = p_objDownLoadOptionHolder.ThrottleValue;

            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("AVLOG--->" + e.Message + e.StackTrace + "\n");
            }
            finally
            {

            }
        }

        /// <summary>
        /// this constructor for demo version
        /// </summary>
        /// <param name="p_objDownLoadOptionHolder"></param>
        /// <param name="p_objUserListDictionary"></param>
        /// <param name="p_bISDemoVersion"></param>
        public MutiUserBackUpControlProgress(DataSourceCommon.ClsGMailDownLoadOptions p_objDownLoadOptionHolder, ListDictionary p_objUserListDictionary, bool p_bISDemoVersion)
        {
            // Same as the two-argument constructor, plus the demo flag that is later passed to
            // each downloader.
            try
            {
                InitializeComponent();
                m_objExceptionLogger = new ExceptionLogger("MutiUserBackUpControlProgress");
                m_boolISEmail = p_objDownLoadOptionHolder.ISEMAIL;
                m_boolISCalender = p_objDownLoadOptionHolder.ISCALENDER;
                m_boolISContact = p_objDownLoadOptionHolder.ISCONTACT;
                m_boolISDocument = p_objDownLoadOptionHolder.ISDOCUMENT;
                m_boolISRevision = p_objDownLoadOptionHolder.ISRIVISIONS;
                m_strEMLFormat = p_objDownLoadOptionHolder.EMLFORMAT;

                m_objListDictionary = p_objUserListDictionary;

                m_objDownLoadOptionHolder = p_objDownLoadOptionHolder;
                m_DestinationFolderPath = p_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER;
                m_TempFolderPath = p_objDownLoadOptionHolder.TempFolderPath;
                this.m_ThrottlePercent = p_objDownLoadOptionHolder.ThrottlePercent;
                this.m_ThrottleValue = p_objDownLoadOptionHolder.ThrottleValue;
                this.m_bISDemoVersion = p_bISDemoVersion;

            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("AVLOG--->" + e.Message + e.StackTrace + "\n");
            }
            finally
            {

            }
        }

        /// <summary>
        /// OAuth constructor: keeps the user key list and the consumer key, secret, domain, user ID
        /// and password instead of a user map. m_objListDictionary stays null, so the options must
        /// have IsOauthCredential set; otherwise GetUserForBackup takes the list path and fails.
        /// </summary>
        public MutiUserBackUpControlProgress(DataSourceCommon.ClsGMailDownLoadOptions p_objDownLoadOptionHolder, ArrayList p_objUserList, string p_ConsumerKey, string p_ConsumerSecretKey, string p_Domain, string p_UserID, string p_Password)
        {
            try
            {
                InitializeComponent();
                m_objExceptionLogger = new ExceptionLogger("MutiUserBackUpControlProgress");
                m_boolISEmail = p_objDownLoadOptionHolder.ISEMAIL;
                m_boolISCalender = p_objDownLoadOptionHolder.ISCALENDER;
                m_boolISContact = p_objDownLoadOptionHolder.ISCONTACT;
                m_boolISDocument = p_objDownLoadOptionHolder.ISDOCUMENT;
                m_boolISRevision = p_objDownLoadOptionHolder.ISRIVISIONS;
                m_strEMLFormat = p_objDownLoadOptionHolder.EMLFORMAT;
                m_UserKeys = p_objUserList;
                m_objDownLoadOptionHolder = p_objDownLoadOptionHolder;
                m_DestinationFolderPath = p_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER;
                m_TempFolderPath = p_objDownLoadOptionHolder.TempFolderPath;
                this.m_ThrottlePercent = p_objDownLoadOptionHolder.ThrottlePercent;
                this.m_ThrottleValue = p_objDownLoadOptionHolder.ThrottleValue;
                this.m_ConsumerKey = p_ConsumerKey;
                this.m_ConsumerSecretKey = p_ConsumerSecretKey;
                this.m_Domain = p_Domain;
                // The admin ID and password go into the same fields that list mode fills per user,
                // which is how CreateFactoryObject receives them.
                this.m_strUserName = p_UserID;
                this.m_strUserPassword = p_Password;
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("AVLOG--->" + e.Message + e.StackTrace + "\n");
            }
            finally
            {

            }
        }

        /// <summary>
        /// this constructor for demo version
        /// </summary>
        /// <param name="p_objDownLoadOptionHolder"></param>
        /// <param name="p_objUserList"></param>
        /// <param name="p_ConsumerKey"></param>
        /// <param name="p_ConsumerSecretKey"></param>
        /// <param name="p_Domain"></param>
        /// <param name="p_UserID"></param>
        /// <param name="p_Password"></param>
        /// <param name="p_bISDemoVersion"></param>
        public MutiUserBackUpControlProgress(DataSourceCommon.ClsGMailDownLoadOptions p_objDownLoadOptionHolder, ArrayList p_objUserList, string p_ConsumerKey, string p_ConsumerSecretKey, string p_Domain, string p_UserID, string p_Password, bool p_bISDemoVersion)
        {
            // Same as the OAuth constructor, plus the demo flag.
            try
            {
                InitializeComponent();
                m_objExceptionLogger = new ExceptionLogger("MutiUserBackUpControlProgress");
                m_boolISEmail = p_objDownLoadOptionHolder.ISEMAIL;
                m_boolISCalender = p_objDownLoadOptionHolder.ISCALENDER;
                m_boolISContact = p_objDownLoadOptionHolder.ISCONTACT;
                m_boolISDocument = p_objDownLoadOptionHolder.ISDOCUMENT;
                m_boolISRevision = p_objDownLoadOptionHolder.ISRIVISIONS;
                m_strEMLFormat = p_objDownLoadOptionHolder.EMLFORMAT;
                m_UserKeys = p_objUserList;
                m_objDownLoadOptionHolder = p_objDownLoadOptionHolder;
                m_DestinationFolderPath = p_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER;
                m_TempFolderPath = p_objDownLoadOptionHolder.TempFolderPath;
                this.m_ThrottlePercent = p_objDownLoadOptionHolder.ThrottlePercent;
                this.m_ThrottleValue = p_objDownLoadOptionHolder.ThrottleValue;
                this.m_ConsumerKey = p_ConsumerKey;
                this.m_ConsumerSecretKey = p_ConsumerSecretKey;
                this.m_Domain = p_Domain;
                this.m_strUserName = p_UserID;
                this.m_strUserPassword = p_Password;
                this.m_bISDemoVersion = p_bISDemoVersion;
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("AVLOG--->" + e.Message + e.StackTrace + "\n");
            }
            finally
            {

            }
        }

        /// <summary>
        /// Disposes the designer components container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region User Methods

        /// <summary>
        /// Entry point. Column sorting is switched off first because workers and handlers address
        /// rows by index (addInDataGrid) and rely on the grid following the user list's order.
        /// EnableGridViewSorting turns sorting back on once all users are done. Any exception
        /// during setup is logged here.
        /// </summary>
        public void StartMultiUserBackUpBackUp()
        {
            try
            {
                foreach (DataGridViewColumn dataGridViewColumn in this.sysUserNameGridView.Columns)
                {
                    dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
                GetUserForBackup();
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "StartMultiUserBackUpBackUp", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        /// <summary>
        /// Marshals a status string onto the UI thread for objIGmailDownloadDs_OnStatus.
        /// </summary>
        delegate void ErrorStatus(string p_strErrorMess);
        /// <summary>
        /// Runs on the UI thread: it clears and refills the grid directly, then starts one
        /// background thread, oauthBackupProcess or BackupProcess, according to IsOauthCredential.
        /// It returns as soon as that thread starts; completion is reported later through
        /// OnAllUsersCompleted.
        /// </summary>
        internal void GetUserForBackup()
        {
            string l_strUserName = string.Empty;

            ArrayList l_Key = new ArrayList();

            try
            {

                if (m_objDownLoadOptionHolder.IsOauthCredential)
                {
                    // Throws NullReferenceException when no user key list was given; the catch
                    // logs it and no worker starts.
                    m_UserCount = m_UserKeys.Count;

                    if (sysUserNameGridView.Rows.Count > 0)
                    {
                        sysUserNameGridView.Rows.Clear();
                    }

                    // Lets the cleared grid repaint before the new rows are added.
                    Application.DoEvents();
                    intializeOauthGridView();
                    // oauthBackupProcess runs on a thread of its own, so the UI stays responsive
                    // while MigrateOauthUsers works.
                    ThreadStart l_Starter = delegate { oauthBackupProcess(); };
                    Thread l_Thread = new Thread(l_Starter);
                    l_Thread.Start();
                }
                else
                {
                    // The static key index must restart at 0, or BackupProcess would read keys
                    // past the end on a second list-mode run.
                    m_intListValeMaintainer = 0;

                    string[] l_arrUsers = new string[m_objListDictionary.Count];
                    m_objListDictionary.Keys.CopyTo(l_arrUsers, 0);

                    // Reading the first entry makes an empty dictionary throw
                    // IndexOutOfRangeException, and a null first password throw
                    // NullReferenceException. The catch logs it, so no rows are added and no
                    // worker starts.
                    string l_strKey = l_arrUsers[0];
                    string l_strValue = m_objListDictionary[l_strKey].ToString();

                    if (sysUserNameGridView.Rows.Count > 0)
                    {
                        sysUserNameGridView.Rows.Clear();
                    }
                    Application.DoEvents();

                    int l_ISize = m_objListDictionary.Count;

                    // Outstanding-user count that the success and login-failure handlers decrease;
                    // BackupProcess reports completion only if it has reached 0 or less.
                    m_UserCount = l_ISize;
                    ManualResetEvent[] l_doneEvents = new ManualResetEvent[l_ISize];

                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource[] l_arrGMailDownloader = new GoogleMailDownloaderDataSource.GMailDownloaderDataSource[l_ISize];
                    // Rows must exist before the worker starts, because the worker's first step
                    // for each user resets row i through addInDataGrid.
                    intializeGridView();
                    Thread l_objTheraed = new Thread(new ThreadStart(BackupProcess));
                    l_objTheraed.Start();

                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "GetUserForBackup", "--->" + ee.Message + ee.StackTrace + "\n");
            }
            finally
            {

            }
        }

        /// <summary>
        /// OAuth path, running on a worker thread. It resets every row to Pending with zero counts,
        /// builds one downloader for the whole domain and hands it all the user keys. Completion is
        /// detected by the success handler when m_UserCount reaches 0, not here.
        /// </summary>
        private void oauthBackupProcess()
        {

            int p_IUserCount = 0;
            int l_ISize = m_UserKeys.Count;
            for (int i = 0; i < l_ISize; i++)
            {
                addInDataGrid(true, i);
            }
             // m_DestinationFolder must be set before CreateFactoryObject, which reads it into the
             // credentials.
             m_objFileParam = new DataSourceCommon.ClsGetFileParam();
               m_DestinationFolder = m_DestinationFolderPath;

               GoogleMailDownloaderDataSource.GMailDownloaderDataSource l_objDataSourceReader = CreateFactoryObject();

                // Keyed by the domain, which is why OAuth pause and resume pass m_Domain as the
                // reader key. Hashtable.Add throws if the domain is already present.
                m_HTReaderIdNObj.Add(m_Domain, l_objDataSourceReader);

                m_objDownLoadOptionHolder.IsOauthCredential = true;
                // Uses the credentials that CreateFactoryObject has just built for this
                // downloader.
                m_objFileParam.m_objSourceCredentials = m_objSorceCredentials;
                m_objFileParam.m_objGMailDownLoadOptions = m_objDownLoadOptionHolder;

                // Per-user progress, success and login failure come back through the handlers
                // subscribed in CreateFactoryObject.
                l_objDataSourceReader.MigrateOauthUsers(m_objFileParam, m_UserKeys, m_bISDemoVersion);
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "OauthBackupProcess", m_UserCount + "");
        }

        private void BackupProcess()
        {
            try
            {
                this.m_objExceptionLogger.LogInformation("backupstart");
                int p_IUserCount = 0;
                  string[] l_strKeys = new string[m_objListDictionary.Count];
                m_objListDictionary.Keys.CopyTo(l_strKeys, 0);


                int l_ISize = m_objListDictionary.Count;
                for (int i = 0; i < l_ISize; i++)
                {
                    // Reset before each user, so a Set left over from the previous user cannot let
                    // the WaitOne below return at once.
                    m_CompletedEvent.Reset();
                    m_objFileParam = new DataSourceCommon.ClsGetFileParam();
                    // The key is read through the static index, not i. Both start at 0 and advance
                    // once per pass, so they agree while nothing else touches that field.
                    m_strUserName = l_strKeys[m_intListValeMaintainer];
                    addInDataGrid(true, i);

                    // Convert.ToString turns a null password into an empty string instead of
                    // throwing.
                    m_strUserPassword = Convert.ToString(m_objListDictionary[l_strKeys[m_intListValeMaintainer]]);
                    m_DestinationFolder = m_DestinationFolderPath;

                    // Must come after the user name and password above, because it reads them into
                    // the new credentials.
                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource l_objDataSourceReader = CreateFactoryObject();

                    // Registered under the user name, so pause, resume and skipped-mail reporting
                    // can find the downloader from the grid row.
                    m_HTReaderIdNObj.Add(m_strUserName, l_objDataSourceReader);

                    m_objFileParam.m_objSourceCredentials = m_objSorceCredentials;
                    m_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER = Path.Combine(m_DestinationFolder, m_strUserName);
                    m_objFileParam.m_objGMailDownLoadOptions = m_objDownLoadOptionHolder;

                    m_objFileParam.m_getOnlyFirstLevel = true;
                    // Advanced once per user, after that user's key and password have been read.
                    m_intListValeMaintainer++;
                    l_objDataSourceReader.m_doneEvent = this.m_doneEvent;
                    l_objDataSourceReader.m_bISDemoVersion = this.m_bISDemoVersion;
                    // Called directly on this thread. Whatever it returns, the next line holds the
                    // loop until a handler sets m_CompletedEvent, so a user that raises neither
                    // success nor login failure keeps the loop waiting.
                    l_objDataSourceReader.ThreadPoolCallback(m_objFileParam);
                    m_CompletedEvent.WaitOne();

                }//For

                // Example with three users where one login fails: 3 - 1 (failure) - 1 - 1 (two
                // successes) = 0, so completion is raised. iterateSkipMails runs first, so
                // MailSkipError.csv is written before subscribers are told.
                if (!(m_UserCount > 0))
                {
                    iterateSkipMails();
                    m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "BackupProcess", m_UserCount + "");
                    // Called on this worker thread. The handler marshals its button and grid work
                    // with Invoke and raises the event on this thread.
                    m_objIGmailDownloadDs_OnAllUsersCompleted(p_IUserCount);
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "BackupProcess", "--->" + ee.Message + ee.StackTrace + "\n");
            }
            finally
            {

            }
        }

        /// <summary>
        /// To Write Log File
        /// </summary>
        internal void writeToFile(string UserName, string DocumentName, string reason)
        {
            // Appends one row of UserName, Document Name and Reason to MailSkipError.csv in the
            // base destination folder, writing the header line first when the file does not exist
            // yet. A failure is logged and the row is dropped.
            try
            {
                System.IO.TextWriter tw = null;
                String l_strSkipFilePath = null;

                l_strSkipFilePath = Path.Combine(m_DestinationFolderPath, "MailSkipError.csv");

                if (File.Exists(l_strSkipFilePath) == false)
                {
                    tw = new StreamWriter(l_strSkipFilePath);
                    tw.WriteLine("UserName,Document Name,Reason");
                }
                else
                {
                    // The append overload keeps existing rows; the overload above creates the
                    // file.
                    tw = new StreamWriter(l_strSkipFilePath, true);
                }

                tw.WriteLine(UserName + "," + DocumentName + "," + reason);
                tw.Flush();
                // Closing after each row releases the file, so the next call can open it again.
                tw.Close();
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "writeToFile", (e));
            }

        }

        /// <summary>
        /// have to find the skip documents
        /// </summary>
        private void iterateSkipMails()
        {
            // Walks every registered downloader. For each one that has a reader object, it writes
            // its skipped mails under the table key, which is the user name in list mode and the
            // domain in OAuth mode. An exception stops the walk for the remaining downloaders.
            try
            {
                GoogleMailDownloaderDataSource.GMailDownloaderDataSource l_objSourceReader = null;
                foreach (DictionaryEntry de in m_HTReaderIdNObj)
                {
                    l_objSourceReader = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)de.Value;
                    if (l_objSourceReader.m_Reader2Obj != null)
                    {
                       m_InvalidMailSkipList = l_objSourceReader.m_Reader2Obj.GetSkippedMailList();

                        if (m_InvalidMailSkipList != null)
                            DumpArrayList(de.Key.ToString(), m_InvalidMailSkipList);
                    }

                }
                
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "iterateSkipMails", "--->" + e.Message + e.StackTrace + "\n");
            }
        }

        private void DumpArrayList(string p_strUserName, ArrayList p_SkipMailList)
        {
            // Each element is cast to Mail. The subject is written when present; otherwise the
            // mail's folder path is written. A failed cast ends the loop, and the log entry
            // includes the list size.
            try
            {
                for (int iElement = 0; iElement < p_SkipMailList.Count; iElement++)
                {
                    Mail l_objMail = (Mail)p_SkipMailList[iElement];
                    if (!string.IsNullOrEmpty(l_objMail.Subject))
                        writeToFile(p_strUserName, l_objMail.Subject, "Due to some error mail is skipped");
                    else writeToFile(p_strUserName, l_objMail.m_strFolderPath, "Due to some error mail is skipped");
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "DumpArrayList", "--->" + e.Message + e.StackTrace + "\n"+ p_SkipMailList.Count);
            }
        }
        #region private methods
        public delegate void updateGrid(bool p_IsProcessStarted, int p_RowIndex);
        /// <summary>
        /// Synchronous Invoke: the calling worker waits until the row has been reset, so the
        /// downloader for that user starts only after its row shows Pending.
        /// </summary>
        private void addInDataGrid(bool p_isProcessStarted, int p_Index)
        {
            if (this.sysUserNameGridView.InvokeRequired)
            {
                this.sysUserNameGridView.Invoke(new updateGrid(UpdateData), new object[] { p_isProcessStarted, p_Index });
            }
            else
            {
                UpdateData(p_isProcessStarted, p_Index);
            }
        }

        /// <summary>
        /// Acts only when p_isProcessStarted is true: status Pending, counts 0, and action text
        /// Pause on row 0 only; other rows get Pause when their first entry arrives. The counts
        /// must be numeric strings because the entry handler parses them with Convert.ToInt32. A
        /// bad index is logged.
        /// </summary>
        private void UpdateData(bool p_isProcessStarted, int p_Index)
        {
            try
            {
                if (p_isProcessStarted)
                {
                    this.sysUserNameGridView.Rows[p_Index].Cells[5].Value = "Pending";
                    if (p_Index == 0)
                        this.sysUserNameGridView.Rows[p_Index].Cells[6].Value = "Pause";
                    this.sysUserNameGridView.Rows[p_Index].Cells[4].Value = "0";
                    this.sysUserNameGridView.Rows[p_Index].Cells[3].Value = "0";
                    this.sysUserNameGridView.Rows[p_Index].Cells[2].Value = "0";
                    this.sysUserNameGridView.Rows[p_Index].Cells[1].Value = "0";

                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "UpdateData", "AVLOG--->" + e.Message + e.StackTrace + "\n");
            }
        }

        /// <summary>
        /// Adds one row per dictionary key, in the same enumeration order BackupProcess uses when
        /// it copies the keys, with the user name in column 0 and Pending as status. A failing row
        /// is logged and skipped, and the others are still added.
        /// </summary>
        private void intializeGridView()
        {
            int l_intIndex;
            try
            {
                if (m_objListDictionary != null)
                {
                    foreach (string UserName in m_objListDictionary.Keys)
                    {
                        try
                        {
                            l_intIndex = sysUserNameGridView.Rows.Add(UserName);
                            sysUserNameGridView.Rows[l_intIndex].Cells[5].Value = "Pending";//For the defaul status while grid view is intialization pending 
                        }
                        catch (Exception e)
                        {
                            m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "intializeGridView", "--->" + e.Message + e.StackTrace + "\n");
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "intializeGridView", "--->" + e1.Message + e1.StackTrace + "\n");
            }
        }

        private void intializeOauthGridView()
        {
            int l_intIndex;
            try
            {
                // Same as intializeGridView, but over m_UserKeys. Each element is cast to string,
                // so a non-string entry stops the loop through the outer catch. Errors are logged
                // under the intializeGridView name.
                ArrayList l_arrList = m_UserKeys;

                if (l_arrList != null)
                {
                    foreach (string UserName in l_arrList)
                    {
                        try
                        {
                            l_intIndex = sysUserNameGridView.Rows.Add(UserName);
                            sysUserNameGridView.Rows[l_intIndex].Cells[5].Value = "Pending";//For the defaul status while grid view is intialization pending 
                        }
                        catch (Exception e)
                        {
                            m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "intializeGridView", "--->" + e.Message + e.StackTrace + "\n");
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "intializeGridView", "--->" + e1.Message + e1.StackTrace + "\n");
            }
        }

        /// <summary>
        /// Builds credentials from the current user, password, folders and OAuth fields, applies
        /// m_AdminData to the factory when set, creates the downloader and subscribes this
        /// control's handlers. Because it reads shared fields, callers must set m_strUserName,
        /// m_strUserPassword and m_DestinationFolder first. On any exception it logs and returns
        /// null.
        /// </summary>
        private GoogleMailDownloaderDataSource.GMailDownloaderDataSource CreateFactoryObject()
        {
            GoogleMailDownloaderDataSource.GMailDownloaderDataSource l_objDataSourceReader = null;
            GoogleMailDownloaderDataSource.GMailDownloaderDataSourceFactory l_objGMailDownloaderFactory = null;

            try
            {

                m_objSorceCredentials = new DataSourceCommon.ClsSourceCredentials(m_DestinationFolderPath, m_strUserName, m_strUserPassword, 0, true, true, m_DestinationFolder, m_doneEvent, m_ConsumerKey, m_ConsumerSecretKey, m_Domain);

                l_objGMailDownloaderFactory = new GoogleMailDownloaderDataSource.GMailDownloaderDataSourceFactory();

                if (m_AdminData != null)
                {
                    l_objGMailDownloaderFactory.m_CSVfileapth = m_AdminData.csvFilepath;
                    l_objGMailDownloaderFactory.m_From = m_AdminData.from;
                    l_objGMailDownloaderFactory.m_p12FileBytes = m_AdminData.p12FileBytes;
                    l_objGMailDownloaderFactory.m_p12Key = m_AdminData.p12key;
                    l_objGMailDownloaderFactory.m_projname = m_AdminData.ProjectName;
                    l_objGMailDownloaderFactory.m_SerEmailID = m_AdminData.serviceEmailID;
                    l_objGMailDownloaderFactory.m_To = m_AdminData.to;
                }
                // The factory is used through IDataSourceFactory. The result is cast back to the
                // concrete downloader, which throws InvalidCastException if another type comes
                // back.
                l_objDataSourceReader = (GMailDownloaderDataSource)((IDataSourceFactory)l_objGMailDownloaderFactory).CreateInstance("", m_objSorceCredentials);

                // These handlers fire on downloader threads. The entry, success, network-failure
                // and status handlers marshal to the UI thread themselves; the drive-full,
                // login-failed and file-name handlers touch the grid or table from whichever
                // thread raises them.
                l_objDataSourceReader.OnEntryFound += new GoogleMailDownloaderDataSource.OnEntryFoundEventHandler(m_objIGmailDownloadDs_OnEntryFound);
                l_objDataSourceReader.OnDownloadSuccess += new OnUserDownloadingCompltion(m_objIGmailDownloadDs_OnDownloadSuccess);
                l_objDataSourceReader.OnAllUsersCompleted += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.dAllUsersCompleted(m_objIGmailDownloadDs_OnAllUsersCompleted);
                l_objDataSourceReader.OnNetworkFail += new GMailDownloaderDataSource.NetworkFailure(f_objIGmailDownloadDs_OnNetworkFail);
                l_objDataSourceReader.OnLoginFailed += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnInvalidLogin(f_objIGmailDownloadDs_OnLoginFailed);
                l_objDataSourceReader.OnStatus += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.Status(objIGmailDownloadDs_OnStatus);
                l_objDataSourceReader.eventOnFileNameChanged += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnFileNameChanged(f_objIGmailDownloadDs_eventOnFileNameChanged);
                l_objDataSourceReader.eventOnDriveFull += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnDriveFull(f_objIGmailDownloadDs_eventOnDriveFull);

            }
            catch (System.Exception e2)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "CreateFactoryObject", "AVLOG--->" + e2.Message + e2.StackTrace + "\n");
            }
            finally
            {

            }
            return l_objDataSourceReader;
        }

        /// <summary>
        /// On a full drive, the row for that user whose action reads Pause is flipped to Resume,
        /// and PauseThread is started on a new thread. The reader key is the user name in list mode
        /// and empty in OAuth mode. The wait cursor set here is cleared by PauseThread once it
        /// finds the downloader.
        /// </summary>
        private void f_objIGmailDownloadDs_eventOnDriveFull(string p_strUserName)
        {
            ThreadData objThreadData = null;
            try
            {
                foreach (DataGridViewRow dr in sysUserNameGridView.Rows)
                {
                    if (dr.Cells[0].Value.Equals(p_strUserName) && dr.Cells[6].Value.ToString() == "Pause")
                    {
                        dr.Cells[6].Value = "Resume";

                        if (m_objDownLoadOptionHolder.IsOauthCredential)
                        {
                            objThreadData = new ThreadData();
                            objThreadData.ReaderKey = "";
                            objThreadData.CurrentUserName = p_strUserName;
                            Thread t = new Thread(new ParameterizedThreadStart(PauseThread));
                            t.Start(objThreadData);
                        }

                        else
                        {
                            objThreadData = new ThreadData();
                            objThreadData.ReaderKey = p_strUserName;
                            objThreadData.CurrentUserName = p_strUserName;
                            Thread t = new Thread(new ParameterizedThreadStart(PauseThread));
                            t.Start(objThreadData);
                        }
                        sysUserNameGridView.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    }
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "f_objIGmailDownloadDs_eventOnFileNameChanged", "--->" + e.Message + e.StackTrace + "\n");
            }
        }

        private void f_objIGmailDownloadDs_eventOnFileNameChanged(DataTable p_DataTableObj)
        {
            try
            {
                // Merge with preserveChanges false adds the new rows into m_DataTableObj; where
                // primary keys match, the incoming values replace the current ones.
                m_DataTableObj.Merge(p_DataTableObj, false);
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "f_objIGmailDownloadDs_eventOnFileNameChanged", "--->" + e.Message + e.StackTrace + "\n");
            }
        }

        /// <summary>
        /// Sets the label directly, so it must be called on the UI thread.
        /// </summary>
        private void UpdateErrorMessage(string p_ErrorMess)
        {
            try
            {
                lblErrorMsg.Text = p_ErrorMess;
            }
            catch (System.Exception ex)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "UpdateErrorMessage", "--->" + ex.Message + ex.StackTrace + "\n");
            }
        }

        /// <summary>
        /// From a worker thread it re-enters itself through synchronous Invoke, so the caller
        /// waits. On the UI thread it sets the label and sleeps one second, blocking the UI and any
        /// waiting caller, so consecutive messages each stay visible for at least a second.
        /// </summary>
        private void objIGmailDownloadDs_OnStatus(string p_StatusVal)
        {
            try
            {
                if (lblErrorMsg.InvokeRequired)
                {
                    ErrorStatus e = new ErrorStatus(objIGmailDownloadDs_OnStatus);
                    this.Invoke(e, new Object[] { p_StatusVal });
                }
                else
                {
                    lblErrorMsg.Text = p_StatusVal;
                    System.Threading.Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "objIGmailDownloadDs_OnStatus", "--->" + e.Message + e.StackTrace + "\n");
            }
        }

        /// <summary>
        /// Signature of OnAllUsersCompleted: a thread count and the merged table.
        /// </summary>
        public delegate void dAllUsersCompleted(int p_intThreadCount, DataTable p_dataTableObj);
        /// <summary>
        /// Marks the user's row Failed, with Check IMAP Setting in OAuth mode or Wrong Credentials
        /// in list mode, and decrements m_UserCount once per matched row. The finally block always
        /// runs. In list mode it sets m_CompletedEvent, so BackupProcess moves on even when no row
        /// matched; in OAuth mode it sets the domain downloader's own m_CompletedEvent and stores
        /// the downloader back under m_LockObj.
        /// </summary>
        private void f_objIGmailDownloadDs_OnLoginFailed(string p_strUserName)
        {
            try
            {
                foreach (DataGridViewRow dr in sysUserNameGridView.Rows)
                {
                    if (dr.Cells[0].Value.ToString().Equals(p_strUserName))
                    {
                        if (m_objDownLoadOptionHolder.IsOauthCredential)
                            dr.Cells[5].Value = "Check IMAP Setting";//Login Failed
                        else
                            dr.Cells[5].Value = "Wrong Credentials";//Login Failed
                        dr.Cells[6].Value = "Failed";

                        if(m_objDownLoadOptionHolder.IsOauthCredential)
                            {
                            // OAuth mode only: also resets the row at index to Pending with zero
                            // counts, then advances index by one.
                            addInDataGrid(true, index);
                            index++;
                            }
                        m_UserCount--;
                        m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "f_objIGmailDownloadDs_OnLoginFailed", "--->" + m_UserCount + "\n");
                        
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "f_objIGmailDownloadDs_OnLoginFailed", "--->" + e.Message + e.StackTrace + "\n");
            }
            finally
            {
                if (m_objDownLoadOptionHolder.IsOauthCredential)
                {
                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource l_objSourceReader = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)this.m_HTReaderIdNObj[m_Domain];
                    l_objSourceReader.m_CompletedEvent.Set();
                    try
                    {
                        Monitor.Enter(this.m_LockObj);
                        this.m_HTReaderIdNObj[m_Domain] = l_objSourceReader;
                    }
                    finally
                    {
                        Monitor.Exit(this.m_LockObj);
                    }
                }

                else
                    m_CompletedEvent.Set();

            }
        }

        delegate void pauseBackup(string p_userName);
        /// <summary>
        /// Logs the failure, then marks the user's row Resume through pauseBackupProcess on the UI
        /// thread. The Invoke is synchronous, so the raising thread waits; the downloader itself is
        /// not paused here.
        /// </summary>
        private void f_objIGmailDownloadDs_OnNetworkFail(string p_userName,string p_ErrorMess)
        {
            try
            {
                m_objExceptionLogger.LogInformation(p_userName + "errormessage" + p_ErrorMess);
                if (sysUserNameGridView.InvokeRequired)
                {
                    m_objExceptionLogger.LogInformation(p_userName + "InvokeRequired" + p_ErrorMess);
                    sysUserNameGridView.Invoke(new pauseBackup(pauseBackupProcess), new object[] { p_userName });
                    
                }
                else
                {
                    m_objExceptionLogger.LogInformation(p_userName + "errormessage no InvokeRequired" + p_ErrorMess);
                    pauseBackupProcess(p_userName);
                }
                
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnAllUsersCompleted", "--->" + e.Message + e.StackTrace + "\n");
            }
        }

        public delegate void CloseLoading();
        /// <summary>
        /// Does nothing without a subscriber. Otherwise it shows the final status, disables the
        /// bulk button, raises OnAllUsersCompleted on the calling thread, sets m_exportStatusEvent
        /// and turns sorting back on. The button and grid calls use Invoke, so they work both from
        /// the list-mode worker and from the UI thread that OAuth completion comes from.
        /// </summary>
        private void m_objIGmailDownloadDs_OnAllUsersCompleted(int p_intThreadCount)
        {
            try
            {
                if (OnAllUsersCompleted != null)
                {
                    objIGmailDownloadDs_OnStatus("Downloading completed successfully.");
                    btnPauseResume.Invoke(new DisablePauseBtn(disablePause));
                    OnAllUsersCompleted(p_intThreadCount, m_DataTableObj);
                    this.m_exportStatusEvent.Set();
                    sysUserNameGridView.Invoke(new EnableSorting(EnableGridViewSorting));
                }

            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnAllUsersCompleted", "--->" + e.Message + e.StackTrace + "\n");
            }
        }
        public delegate void DisablePauseBtn();
        public delegate void EnableSorting();
        /// <summary>
        /// Restores the automatic sorting that StartMultiUserBackUpBackUp turned off; exceptions
        /// are ignored.
        /// </summary>
        private void EnableGridViewSorting()
        {
            try
            {
                foreach (DataGridViewColumn dataGridViewColumn in this.sysUserNameGridView.Columns)
                {
                    dataGridViewColumn.SortMode = DataGridViewColumnSortMode.Automatic;
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Changes only Enabled; the designer creates the button with Visible false.
        /// </summary>
        private void disablePause()
        {
            try
            {
                btnPauseResume.Enabled = false;
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "disablePause", "--->" + e.Message + e.StackTrace + "\n");
            }
        }
        /// <summary>
        /// Marks the first matching row Wrong Credentials. Unlike the login-failed handler, it
        /// neither decrements m_UserCount nor sets any completion event.
        /// </summary>
        private void m_objIGmailDownloadDs_OnLoginFailure(string p_strUserName, string p_strPassWord)
        {
            try
            {

                foreach (DataGridViewRow dr in sysUserNameGridView.Rows)
                {
                    if (dr.Cells[0].Value.ToString().Equals(p_strUserName))
                    {
                        dr.Cells[5].Value = "Wrong Credentials";
                        break;
                    }
                }

            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnLoginFailure", "--->" + e.Message + e.StackTrace + "\n");
            }

        }
        delegate void OnUpdateDataGridValues(OnEntryFoundEventArgs ee);
        /// <summary>
        /// Writes the absolute ENTRY_COUNT into the column for the entry's download type, whereas
        /// the entry-found handler adds one per event. Other download types are ignored. A user
        /// name with no row leaves dr null, so the switch throws and the error is logged.
        /// </summary>
        private void OnUpdateDataGridView(OnEntryFoundEventArgs ee)
        {
            try
            {
                DataGridViewRow dr = null;
                foreach (DataGridViewRow d in sysUserNameGridView.Rows)
                {

                    if (d.Cells[0].Value.ToString().Equals(ee.ENTRY_BELONG_USER_NAME))
                    {
                        dr = d;
                        break;
                    }
                }

                foreach (DataGridViewRow d in sysUserNameGridView.Rows)
                {

                    if (d.Cells[0].Value.ToString().Equals(ee.ENTRY_BELONG_USER_NAME))
                    {
                        dr = d;
                        break;
                    }
                }
                
                    switch (ee.DOWNLOAD_TYPE)
                    {
                        case DOWNLOAD_TYPE.EMAIL:
                            dr.Cells[1].Value = Convert.ToString(ee.ENTRY_COUNT);
                            break;
                        case DOWNLOAD_TYPE.CALENDER:
                            dr.Cells[2].Value = Convert.ToString(ee.ENTRY_COUNT);//Calendar Count
                            break;
                        case DOWNLOAD_TYPE.CONTACT:
                            dr.Cells[3].Value = Convert.ToString(ee.ENTRY_COUNT);
                            break;
                        case DOWNLOAD_TYPE.DOCUMENT:
                            dr.Cells[4].Value = Convert.ToString(ee.ENTRY_COUNT);
                            break;
                    }
                
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "OnUpdateDataGridView", "--->" + e.Message + e.StackTrace + "\n");
            }
        }

        delegate void OnRequired(object sender, OnEntryFoundEventArgs ee);
        /// <summary>
        /// From a worker thread it posts itself with BeginInvoke, so the downloader does not wait
        /// for the grid. On the UI thread, the first entry for a user turns Pending into In
        /// Progress and sets the action to Pause. The column for the entry's type is then raised by
        /// one whatever ENTRY_COUNT holds: an email cell reading 41 becomes 42.
        /// </summary>
        private void m_objIGmailDownloadDs_OnEntryFound(object sender, OnEntryFoundEventArgs ee)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    OnRequired d = new OnRequired(m_objIGmailDownloadDs_OnEntryFound);
                    BeginInvoke(d, new object[] { sender, ee });
                }
                else
                {
                    // Held on the UI thread; m_objIGmailDownloadDs_OnEntryFoundCon takes the same
                    // lock for the same cells.
                    lock (lockObj)
                    {
                        DataGridViewRow dr = null;
                        foreach (DataGridViewRow d in sysUserNameGridView.Rows)
                        {

                            if (d.Cells[0].Value.ToString().Equals(ee.ENTRY_BELONG_USER_NAME))
                            {
                                dr = d;
                                // Value.Equals compares the text, so only a row still showing
                                // exactly Pending switches; Wrong Credentials and completed rows
                                // keep their status.
                                if (dr.Cells[5].Value.Equals("Pending"))
                                {
                                    dr.Cells[5].Value = "In Progress";
                                    dr.Cells[6].Value = "Pause";
                                }
                                string l_str = ee.ENTRY_COUNT.ToString("#,##0");

                                switch (ee.DOWNLOAD_TYPE)
                                {
                                    case DOWNLOAD_TYPE.EMAIL:

                                        if (dr != null)
                                        {
                                            // Counts are stored without thousands separators so
                                            // this parse works on the next event. A non-numeric
                                            // cell throws FormatException, which is logged, and
                                            // that entry is not counted.
                                            int l_Count = Convert.ToInt32(dr.Cells[1].Value.ToString());
                                            l_Count++;
                                            dr.Cells[1].Value = l_Count.ToString();
                                        }
                                        else if (d != null)
                                        {
                                            int l_Count = Convert.ToInt32(d.Cells[1].Value.ToString());
                                            l_Count++;
                                            d.Cells[1].Value = l_Count.ToString();
                                        }
                                        break;
                                    case DOWNLOAD_TYPE.CALENDER:
                                        if (dr != null)
                                        {
                                            int l_Count = Convert.ToInt32(dr.Cells[2].Value.ToString());
                                            l_Count++;
                                            dr.Cells[2].Value = l_Count.ToString();
                                        }
                                        else if (d != null)
                                        {
                                            int l_Count = Convert.ToInt32(d.Cells[2].Value.ToString());//Calendar Count
                                            l_Count++;//Calendar Count
                                            d.Cells[2].Value = l_Count.ToString();//Calendar Count
                                        }
                                        break;
                                    case DOWNLOAD_TYPE.CONTACT:
                                        if (dr != null)
                                        {
                                            int l_Count = Convert.ToInt32(dr.Cells[3].Value.ToString());
                                            l_Count++;
                                            dr.Cells[3].Value = l_Count.ToString();
                                        }
                                        else if (d != null)
                                        {
                                            int l_Count = Convert.ToInt32(d.Cells[3].Value.ToString());
                                            l_Count++;
                                            d.Cells[3].Value = l_Count.ToString();
                                        }
                                        break;
                                    case DOWNLOAD_TYPE.DOCUMENT:
                                        if (dr != null)
                                        {
                                            int l_Count = Convert.ToInt32(dr.Cells[4].Value.ToString());
                                            l_Count++;
                                            dr.Cells[4].Value = l_Count.ToString();
                                        }
                                        else if (d != null)
                                        {
                                            int l_Count = Convert.ToInt32(d.Cells[4].Value.ToString());
                                            l_Count++;
                                            d.Cells[4].Value = l_Count.ToString();
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }//try
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnEntryFound", "--->" + e.Message + e.StackTrace + "\n");
            }
            // Runs after both the posting pass and the UI-thread pass, giving the grid a chance to
            // repaint between bursts of entries.
            Application.DoEvents();
        }

        /// <summary>
        /// Same per-entry counting as m_objIGmailDownloadDs_OnEntryFound, but without marshalling
        /// or DoEvents. It must be called on the UI thread, and because it has only an empty
        /// finally, exceptions reach its caller.
        /// </summary>
        private void m_objIGmailDownloadDs_OnEntryFoundCon(object sender, OnEntryFoundEventArgs ee)
        {
            try
            {
                lock (lockObj)
                {
                    DataGridViewRow dr = null;
                    foreach (DataGridViewRow d in sysUserNameGridView.Rows)
                    {

                        if (d.Cells[0].Value.ToString().Equals(ee.ENTRY_BELONG_USER_NAME))
                        {
                            dr = d;
                            if (dr.Cells[5].Value.Equals("Pending"))
                            {
                                dr.Cells[5].Value = "In Progress";
                                dr.Cells[6].Value = "Pause";
                            }
                            string l_str = ee.ENTRY_COUNT.ToString("#,##0");

                            switch (ee.DOWNLOAD_TYPE)
                            {
                                case DOWNLOAD_TYPE.EMAIL:

                                    if (dr != null)
                                    {
                                        int l_Count = Convert.ToInt32(dr.Cells[1].Value.ToString());
                                        l_Count++;
                                        dr.Cells[1].Value = l_Count.ToString();
                                    }
                                    else if (d != null)
                                    {
                                        int l_Count = Convert.ToInt32(d.Cells[1].Value.ToString());
                                        l_Count++;
                                        d.Cells[1].Value = l_Count.ToString();
                                    }
                                    break;
                                case DOWNLOAD_TYPE.CALENDER:
                                    if (dr != null)
                                    {
                                        int l_Count = Convert.ToInt32(dr.Cells[2].Value.ToString());
                                        l_Count++;
                                        dr.Cells[2].Value = l_Count.ToString();
                                    }
                                    else if (d != null)
                                    {
                                        int l_Count = Convert.ToInt32(d.Cells[2].Value.ToString());
                                        l_Count++;//Calendar Count
                                        d.Cells[2].Value = l_Count.ToString();//Calendar Count
                                    }
                                    break;
                                case DOWNLOAD_TYPE.CONTACT:
                                    if (dr != null)
                                    {
                                        int l_Count = Convert.ToInt32(dr.Cells[3].Value.ToString());
                                        l_Count++;
                                        dr.Cells[3].Value = l_Count.ToString();
                                    }
                                    else if (d != null)
                                    {
                                        int l_Count = Convert.ToInt32(d.Cells[3].Value.ToString());
                                        l_Count++;
                                        d.Cells[3].Value = l_Count.ToString();
                                    }
                                    break;
                                case DOWNLOAD_TYPE.DOCUMENT:
                                    if (dr != null)
                                    {
                                        int l_Count = Convert.ToInt32(dr.Cells[4].Value.ToString());
                                        l_Count++;
                                        dr.Cells[4].Value = l_Count.ToString();
                                    }
                                    else if (d != null)
                                    {
                                        int l_Count = Convert.ToInt32(d.Cells[4].Value.ToString());
                                        l_Count++;
                                        d.Cells[4].Value = l_Count.ToString();
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            finally
            {
            }
        }

        /// <summary>
        /// Function triggered for each successful download process
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        private void m_objIGmailDownloadDs_OnDownloadSuccess(object sender, OnUserCompletionEventArgs ee)
        {
            // A worker-thread call is forwarded with synchronous Invoke and then returns. This
            // early return sits outside the try, so the finally below runs once, in the UI-thread
            // call.
            if (sysUserNameGridView.InvokeRequired)
            {
                sysUserNameGridView.Invoke(new OnUserDownloadingCompltion(m_objIGmailDownloadDs_OnDownloadSuccess), new object[] { sender, ee });
                return;
            }
            // For the first success of a user, the status becomes the click-to-open text and the
            // destination path goes into the status cell's Tag. The action link cell is swapped
            // for a read-only text cell reading Complete, which the content-click handler ignores
            // because of its cell-type check.
            try
            {
                foreach (DataGridViewRow dr in sysUserNameGridView.Rows)
                {
                    if (dr.Cells[0].Value.ToString().Equals(ee.ENTRY_BELONG_USER_NAME))
                    {
                        // Keeps a user from being counted twice: a repeated success event, or one
                        // for a row already marked Wrong Credentials, changes nothing and leaves
                        // m_UserCount alone.
                        if (!dr.Cells[5].Value.Equals("Wrong Credentials") && !dr.Cells[5].Value.Equals("Downloading Completed(Click Here...)"))
                        {
                            dr.Cells[5].Value = "Downloading Completed(Click Here...)";
                            if (!m_objDownLoadOptionHolder.IsOauthCredential)
                            {
                                dr.Cells[5].Tag = ee.ENTRY_DESTINATION_STORE_PATH;

                            }
                            else
                            {

                                dr.Cells[5].Tag = ee.ENTRY_DESTINATION_STORE_PATH;

                            }

                            if (Type.GetType("Mono.Runtime") != null) dr.Cells.RemoveAt(6); // Mono's cell setter inserts and keeps the old link cell beside, where the mouse's leave of it fails
                            dr.Cells[6] = new DataGridViewTextBoxCell();
                            dr.Cells[6].Value = "Complete";
                            dr.Cells[6].ReadOnly = true;
                            try
                            {
                                // EML output only: every Calender and Contacts directory under the
                                // user's store path is deleted. If the path does not exist,
                                // GetDirectories throws and the error is logged. A failure on the
                                // Calender folders is ignored, so the Contacts folders are still
                                // tried.
                                if (m_strEMLFormat == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EML)
                                {
                                    string l_strPath = string.Empty;
                                    try
                                    {
                                        if (!m_objDownLoadOptionHolder.IsOauthCredential)
                                            l_strPath = ee.ENTRY_DESTINATION_STORE_PATH;
                                        else l_strPath = Convert.ToString(ee.ENTRY_DESTINATION_STORE_PATH);

                                        string[] l_strDir = Directory.GetDirectories(l_strPath, "Calender", SearchOption.AllDirectories);
                                        try
                                        {
                                            deletefiles(l_strDir);
                                        }
                                        catch (Exception e1)
                                        {

                                        }
                                        l_strDir = null;
                                        l_strDir = Directory.GetDirectories(l_strPath, "Contacts", SearchOption.AllDirectories);
                                        deletefiles(l_strDir);

                                    }
                                    catch (Exception e1)
                                    {
                                        m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnDownloadSuccess", "--->" + e1.Message + e1.StackTrace + "\n");

                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnDownloadSuccess", "--->" + e.Message + e.StackTrace + "\n");
                            }
                            // OAuth completion is raised here when the count reaches 0; with two
                            // users, the count goes 2, then 1, then 0 on the second success. In
                            // list mode the count is read only by BackupProcess after its loop.
                            m_UserCount--;
                            if (m_UserCount <= 0 && m_objDownLoadOptionHolder.IsOauthCredential)
                            {
                                 m_objIGmailDownloadDs_OnAllUsersCompleted(0);
                            }
                            m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnDownloadSuccess", "--->" + m_UserCount + "\n");
                            break;
                        }
                    }
                }
            }

            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnDownloadSuccess", "--->" + e.Message + e.StackTrace + "\n");
            }
            finally
            {
                // In list mode m_CompletedEvent is set even when no row matched or the duplicate
                // check skipped the row, so BackupProcess never stays blocked on a user that
                // reported success. OAuth mode has no per-user gate.
                if (m_objDownLoadOptionHolder.IsOauthCredential)
                    {
                    }
                else
                m_CompletedEvent.Set();
            }
        }

        /// <summary>
        /// Clears file attributes such as read-only so File.Delete can remove each file, then
        /// deletes the directory tree. If that delete fails, the failure is logged and the delete
        /// is tried once more. A path that is already gone, such as a nested Calender folder
        /// removed with its parent, is skipped. Exceptions from Directory.GetFiles reach the
        /// caller.
        /// </summary>
        private void deletefiles(string[] p_dirnames)
        {
            foreach (string l_path in p_dirnames)
            {
                if (Directory.Exists(l_path))
                {
                    string[] l_strFiles = Directory.GetFiles(l_path, "*.*", SearchOption.AllDirectories);
                    try
                    {
                        foreach (string p_fileName in l_strFiles)
                        {
                            try
                            {
                                File.SetAttributes(p_fileName, FileAttributes.Normal);
                                File.Delete(p_fileName);
                            }
                            catch (Exception e1)
                            {
                                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "deletefiles", "--->" + e1.Message + e1.StackTrace + "\n");

                            }
                        }

                        Directory.Delete(l_path, true);

                    }
                    catch (Exception e)
                    {
                        m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "deletefiles", "--->" + e.Message + e.StackTrace + "\n");

                    }


                    if (Directory.Exists(l_path))
                        Directory.Delete(l_path, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Shows the calendar count column in OAuth mode. Exceptions, such as a null options object
        /// from the designer constructor, are swallowed.
        /// </summary>
        private void MutiUserBackUpControlProgress_Load(object sender, EventArgs e)
        {
            try
            {
                if (m_objDownLoadOptionHolder.IsOauthCredential)
                {
                    sysUserNameGridView.Columns[2].Visible = true;
                }
            }
            catch (Exception )
            {

            }
        }
        #region Button Click


        /// <summary>
        /// Opens the link's LinkData string with the shell; a failure is logged.
        /// </summary>
        private void m_objLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(e.Link.LinkData as string);
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objLinkLabel_LinkClicked", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        /// <summary>
        /// Handles clicks in the Status column. The first click on a completed row swaps the text
        /// for the path kept in the Tag and turns the cell into a link cell. Then, for any status
        /// other than In Progress, Pending or Wrong Credentials, the cell text is treated as a
        /// folder: it is opened if it exists, otherwise an alert is shown. A row reading Check IMAP
        /// Setting therefore produces the alert.
        /// </summary>
        private void sysUserNameGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                DataGridViewColumn dataGridViewColumn = sysUserNameGridView.Columns[e.ColumnIndex];
                if (dataGridViewColumn.HeaderText.Equals("Status"))
                {
                    DataGridViewRow dr = sysUserNameGridView.Rows[e.RowIndex];
                    if (dr.Cells[e.ColumnIndex].Value.ToString().Equals("Downloading Completed(Click Here...)"))
                    {
                        dr.Cells[e.ColumnIndex].Value = dr.Cells[e.ColumnIndex].Tag;
                        DataGridViewLinkCell cell = new DataGridViewLinkCell();
                        cell.Value = dr.Cells[e.ColumnIndex].Value.ToString();
                        cell.LinkColor = Color.AliceBlue;
                        if (Type.GetType("Mono.Runtime") != null) dr.Cells.RemoveAt(e.ColumnIndex); // Mono's cell setter inserts; the old cell went into the Action column
                        sysUserNameGridView[e.ColumnIndex, dr.Index] = cell;
                    }
                    // Column 5 is the Status column, so this reads either the path just put there
                    // or the current status text.
                    string l_strPath = dr.Cells[5].Value.ToString();
                    if (!l_strPath.Equals("In Progress") && !l_strPath.Equals("Pending") && !l_strPath.Equals("Wrong Credentials"))
                    {
                        if (Directory.Exists(l_strPath))
                            SysUtil.Open(l_strPath);
                        else SysUtil.ShowAlert(Constants.PRODUCTNAME, "Directory doesn't exist.", Choice.OK, IconType.Exclamation);

                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "sysUserNameGridView_CellMouseClick", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        /// <summary>
        /// Bulk toggle driven by its own text. Pause All queues PauseThread on the thread pool for
        /// each row whose action reads Pause and whose user name is a key in m_HTReaderIdNObj, then
        /// shows Resume; Resume All does the reverse with ResumeThread. In OAuth mode the table is
        /// keyed by the domain, so only a row whose name equals that key matches. Each branch also
        /// clears the other per-row counter.
        /// </summary>
        private void btnPauseResume_Click(object sender, EventArgs e)
        {

            try
            {
                if (btnPauseResume.Text == "Pause All")
                {
                    btnPauseResume.Text = "Resume All";
                    foreach (DataGridViewRow dr in sysUserNameGridView.Rows)
                    {

                        string l_strUserName = dr.Cells[0].Value.ToString();
                        if (m_HTReaderIdNObj.ContainsKey(l_strUserName))
                        {
                            GMailDownloaderDataSource _objGMailDownloaderDataSource = (GMailDownloaderDataSource)m_HTReaderIdNObj[l_strUserName];
                            if (dr.Cells[6].Value == "Pause")
                            {
                                ThreadData l_objThreadData = new ThreadData();
                                l_objThreadData.ReaderKey = l_strUserName;
                                l_objThreadData.CurrentUserName = l_strUserName;
                                ThreadPool.QueueUserWorkItem(PauseThread, l_objThreadData);
                                dr.Cells[6].Value = "Resume";
                            }
                        }
                    }
                    m_ResumeCount = 0;
                }
                else if (btnPauseResume.Text == "Resume All")
                {
                    btnPauseResume.Text = "Pause All";

                    foreach (DataGridViewRow dr in sysUserNameGridView.Rows)
                    {

                        string l_strUserName = dr.Cells[0].Value.ToString();

                        if (m_HTReaderIdNObj.ContainsKey(l_strUserName))
                        {
                            GMailDownloaderDataSource _objGMailDownloaderDataSource = (GMailDownloaderDataSource)m_HTReaderIdNObj[l_strUserName];
                            if (dr.Cells[6].Value.ToString() == "Resume")
                            {
                                ThreadData l_objThreadData = new ThreadData();
                                l_objThreadData.ReaderKey = l_strUserName;
                                l_objThreadData.CurrentUserName = l_strUserName;
                                ThreadPool.QueueUserWorkItem(ResumeThread, l_objThreadData);
                                dr.Cells[6].Value = "Pause";
                            }
                        }
                    }
                    m_PauseCount = 0;
                }

            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "btnPauseResume_Click", "--->" + ee.Message + ee.StackTrace + "\n");
            }

        }
        #endregion Button Click

        /// <summary>
        /// UI-thread part of a network failure: the first row of that user whose action reads Pause
        /// shows Resume instead. The link cell only supplies the text; the row keeps its existing
        /// cell.
        /// </summary>
        private void pauseBackupProcess(string p_userName)
        {
            try
            {
                m_objExceptionLogger.LogInformation("pauseBackupProcess  " + p_userName);
                foreach (DataGridViewRow dr in sysUserNameGridView.Rows)
                {
                    if (dr.Cells[0].Value.Equals(p_userName) && dr.Cells[6].Value.ToString() == "Pause")
                    {
                        m_objExceptionLogger.LogInformation("pauseBackupProcess  1");
                        DataGridViewLinkCell cell = new DataGridViewLinkCell();
                        cell.UseColumnTextForLinkValue = cell.DataGridView != null; // a detached cell shows its own value; Mono fails to read it otherwise
                        m_objExceptionLogger.LogInformation("pauseBackupProcess  2");
                        cell.Value = "Resume";
                        dr.Cells[6].Value = cell.Value.ToString();
                        m_objExceptionLogger.LogInformation("pauseBackupProcess  3");
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "pauseBackupProcess", "--->" + e.Message + e.StackTrace + "\n");
            }
        }
        /// <summary>
        /// Per-row Pause and Resume in the action column; completed rows hold a text cell and are
        /// ignored. Pause starts PauseThread and shows Resume; Resume shows Pause and starts
        /// ResumeThread. The reader key is the domain in OAuth mode and the user name in list mode,
        /// where a user without a downloader gets only the text change.
        /// </summary>
        private void sysUserNameGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            ThreadData objThreadData = null;
            try
            {
                objThreadData = new ThreadData();
                if (e.RowIndex >= 0 && ((DataGridView)sender).Columns[e.ColumnIndex].GetType() == typeof(DataGridViewLinkColumn))
                {
                    if (((DataGridView)sender).Rows[e.RowIndex].Cells[6].GetType() != typeof(DataGridViewTextBoxCell))
                    {
                        if (((DataGridView)sender).Rows[e.RowIndex].Cells[6].Value.ToString() == "Pause")
                        {

                            ((DataGridView)sender).ReadOnly = false;
                            DataGridViewLinkCell cell = new DataGridViewLinkCell();
                            cell.UseColumnTextForLinkValue = cell.DataGridView != null; // a detached cell shows its own value; Mono fails to read it otherwise
                            cell.Value = "Resume";
                            string l_strUserName = ((DataGridView)sender).Rows[e.RowIndex].Cells[0].Value.ToString();


                            if (m_objDownLoadOptionHolder.IsOauthCredential)
                            {
                                objThreadData.ReaderKey = m_Domain;
                                objThreadData.CurrentUserName = l_strUserName;
                                Thread t = new Thread(new ParameterizedThreadStart(PauseThread));
                                t.Start(objThreadData);
                            }
                            else
                            {
                                if (m_HTReaderIdNObj.ContainsKey(l_strUserName))
                                {
                                    objThreadData.ReaderKey = l_strUserName;
                                    objThreadData.CurrentUserName = l_strUserName;
                                    Thread t = new Thread(new ParameterizedThreadStart(PauseThread));
                                    t.Start(objThreadData);
                                }
                            }
                            sysUserNameGridView.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                            ((DataGridView)sender).CurrentCell.Value = cell.Value.ToString();
                            // When every outstanding user has been paused one by one, the bulk
                            // button switches to Resume All; with m_UserCount 3, the third pause
                            // makes 3 == 3 and resets the counter. Because m_UserCount falls as
                            // users finish, fewer clicks may be needed later in a run.
                            m_PauseCount++;
                            if (m_ResumeCount != 0)
                                m_ResumeCount--;
                            if (m_PauseCount == m_UserCount)
                            {
                                m_PauseCount = 0;
                                btnPauseResume.Text = "Resume All";
                            }
                            ((DataGridView)sender).ReadOnly = true;
                        }

                        else if (((DataGridView)sender).Rows[e.RowIndex].Cells[6].Value.ToString() == "Resume")
                        {
                            string l_strUserName = ((DataGridView)sender).Rows[e.RowIndex].Cells[0].Value.ToString();

                            ((DataGridView)sender).Rows[e.RowIndex].Cells[6].Value = "Pause";

                            if (m_objDownLoadOptionHolder.IsOauthCredential)
                            {
                                objThreadData.ReaderKey = m_Domain;
                                objThreadData.CurrentUserName = l_strUserName;
                                Thread t = new Thread(new ParameterizedThreadStart(ResumeThread));
                                t.Start(objThreadData);
                            }

                            else
                            {
                                if (m_HTReaderIdNObj.ContainsKey(l_strUserName))
                                {
                                    objThreadData.ReaderKey = l_strUserName;
                                    objThreadData.CurrentUserName = l_strUserName;
                                    Thread t = new Thread(new ParameterizedThreadStart(ResumeThread));
                                    t.Start(objThreadData);
                                }
                            }
                            // Mirror of the pause counting: once resumes reach m_UserCount, the
                            // bulk button returns to Pause All.
                            m_ResumeCount++;
                            if (m_PauseCount != 0)
                                m_PauseCount--;
                            if (m_ResumeCount == m_UserCount)
                            {
                                m_ResumeCount = 0;
                                btnPauseResume.Text = "Pause All";
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "sysUserNameGridView_CellContentClick", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        /// <summary>
        /// Runs on a separate or pool thread and looks the downloader up by reader key. Unless it
        /// is already paused, it sets m_bPause, stops the downloader's reader and serialises the
        /// reader state to m_StrSerializePath, which ResumeThread later reads back. In OAuth mode
        /// the stop is limited to the current user through ClsStopProcessParams. The wait cursor is
        /// reset only when the key is found.
        /// </summary>
        private void PauseThread(object p_ThreadObject)
        {

            string m_strCurrentUserName = string.Empty;
            string m_strReaderID = string.Empty;
            try
            {
                m_strCurrentUserName = ((ThreadData)p_ThreadObject).CurrentUserName;
                m_strReaderID = ((ThreadData)p_ThreadObject).ReaderKey;

                objIGmailDownloadDs_OnStatus("Downloading stopped forcefully.");
                if (m_HTReaderIdNObj.ContainsKey(m_strReaderID))
                {
                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource l_objGmailReader = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)m_HTReaderIdNObj[m_strReaderID];

                    if (!l_objGmailReader.m_bPause && !m_objDownLoadOptionHolder.IsOauthCredential)
                    {

                        l_objGmailReader.m_bPause = true;
                        if (l_objGmailReader.m_Reader2Obj != null)
                        {
                            ((IReader)l_objGmailReader.m_Reader2Obj).StopProcess();
                            ((IReader)l_objGmailReader.m_Reader2Obj).Serialize(l_objGmailReader.m_StrSerializePath);
                        }
                    }
                    else if (!l_objGmailReader.m_bPause && m_objDownLoadOptionHolder.IsOauthCredential)
                    {
                        l_objGmailReader.m_bPause = true;
                        if(l_objGmailReader.m_Reader2Obj!=null)
                        {
                            ClsStopProcessParams l_objStopProcessParams = new ClsStopProcessParams();
                            l_objStopProcessParams.UserName = m_strCurrentUserName;
                            l_objGmailReader.m_Reader2Obj.StopProcess(l_objStopProcessParams);
                            ((IReader)l_objGmailReader.m_Reader2Obj).Serialize(l_objGmailReader.m_StrSerializePath);

                        }
                    }

                    sysUserNameGridView.Cursor = System.Windows.Forms.Cursors.Default;
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "PauseThread", "--->" + ee.Message + ee.StackTrace + "\n");
            }

            finally
            {

            }
        }
        public delegate void ONPauseClick(string p_strUserName, bool p_ISResume);
        /// <summary>
        /// Turns the grid's wait cursor off when p_ISResume is true and on otherwise, once per row
        /// matching the user.
        /// </summary>
        private void AddResumeButton(string p_strUserName, bool p_ISResume)
        {
            try
            {
                foreach (DataGridViewRow dr in sysUserNameGridView.Rows)
                {
                    if (dr.Cells[0].Value.ToString().Equals(p_strUserName))
                    {
                        if (p_ISResume)
                        {
                            sysUserNameGridView.UseWaitCursor = false;
                        }
                        else
                        {
                            sysUserNameGridView.UseWaitCursor = true;
                        }
                        
                    }
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "AddResumeButton", e);
            }
        }
        /// <summary>
        /// Counterpart of PauseThread, on a separate or pool thread. It clears m_bPause, stores the
        /// downloader back under m_LockObj, resets the reader, deserialises the state PauseThread
        /// saved and resumes. Once Resume returns, a nonzero error code is stored on the
        /// downloader. Codes outside 0 to 3 show the reader's message, mark the user paused and
        /// return early, skipping progressUpdate.
        /// </summary>
        private void ResumeThread(object p_ThreadObject)
        {
            string strErrorMessage = string.Empty;
            string m_strCurrentUserName = string.Empty;
            string m_strReaderID = string.Empty;
            try
            {
               
                m_strCurrentUserName = ((ThreadData)p_ThreadObject).CurrentUserName;
                m_strReaderID = ((ThreadData)p_ThreadObject).ReaderKey;

                int l_iErrorCode = 0;
                if (m_HTReaderIdNObj.ContainsKey(m_strReaderID))
                {
                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource l_objGmailReader = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)m_HTReaderIdNObj[m_strReaderID];
                    l_objGmailReader.m_bPause = false;

                    // The OAuth branch runs only while users remain outstanding; with m_UserCount
                    // at 0, neither branch runs and only progressUpdate is called.
                    if (m_UserCount > 0 && m_objDownLoadOptionHolder.IsOauthCredential)
                    {

                        // Setting the row back to Pending lets the next entry event switch it to
                        // In Progress again.
                        ChangeUserStatus(m_strCurrentUserName);

                        ClsStopProcessParams l_objStopProcessParams = new ClsStopProcessParams();
                        l_objStopProcessParams.UserName = m_strCurrentUserName;
                        try
                        {
                            Monitor.Enter(this.m_LockObj);
                            this.m_HTReaderIdNObj[m_strReaderID] = l_objGmailReader;
                        }
                        finally
                        {
                            Monitor.Exit(this.m_LockObj);
                        }
                        objIGmailDownloadDs_OnStatus("Downloading Started...");
                        // Reset, DeSerialize and Resume run in this order, mirroring PauseThread's
                        // stop-then-Serialize, for the user named in the stop parameters.
                        l_objGmailReader.m_Reader2Obj.Reset(l_objStopProcessParams);
                        ((IReader)l_objGmailReader.m_Reader2Obj).DeSerialize(l_objGmailReader.m_StrSerializePath);
                        l_objGmailReader.m_Reader2Obj.Resume();
                        l_iErrorCode = l_objGmailReader.m_Reader2Obj.GetLastErrorCode(out strErrorMessage);
                        if (l_iErrorCode != 0)
                        {
                            l_objGmailReader.m_iErrorCode = l_iErrorCode;

                            if (l_iErrorCode == (int)INFO_STATUS.MAILER_DAEMON)
                            {
                                l_objGmailReader.m_bIsCompleteUser = false;
                                l_objGmailReader.m_bPause = true;
                            }

                            if (l_iErrorCode != 1 && l_iErrorCode != 3 && l_iErrorCode != 0 && l_iErrorCode != 2)
                            {
                                objIGmailDownloadDs_OnStatus(strErrorMessage);
                                m_objExceptionLogger.LogInformation("MutiUserBackUpControlProgress=>ResumeThread--->" + l_iErrorCode + "\n");
                                l_objGmailReader.m_bIsCompleteUser = false;
                                l_objGmailReader.m_bPause = true;
                                if (l_iErrorCode == 1 || l_iErrorCode == 3)
                                {
                                    f_objIGmailDownloadDs_OnNetworkFail(l_objGmailReader.m_UserName, "network failure");
                                    ((IReader)l_objGmailReader.m_Reader2Obj).Serialize(l_objGmailReader.m_StrSerializePath);
                                }
                                if (l_iErrorCode == (int)INFO_STATUS.LOGIN_FAILED) // LOGIN FAILED
                                {
                                    l_objGmailReader.m_bIsCompleteUser = true;
                                }

                                try
                                {
                                    Monitor.Enter(this.m_LockObj);
                                    this.m_HTReaderIdNObj[m_strReaderID] = l_objGmailReader;
                                }
                                finally
                                {
                                    Monitor.Exit(this.m_LockObj);
                                }

                                return;
                            }
                            else if (l_iErrorCode == 2)
                            {
                                // This code marks the user complete and unpaused.
                                l_objGmailReader.m_bIsCompleteUser = true;
                                l_objGmailReader.m_bPause = false;
                            }

                        }


                    }


                    else if (!m_objDownLoadOptionHolder.IsOauthCredential)
                    {
                        try
                        {
                            Monitor.Enter(this.m_LockObj);
                            this.m_HTReaderIdNObj[m_strReaderID] = l_objGmailReader;
                        }
                        finally
                        {
                            Monitor.Exit(this.m_LockObj);
                        }
                        objIGmailDownloadDs_OnStatus("Downloading Started...");

                        // Skipped when the downloader already holds code 2 or has no reader
                        // object; ResumeOthers below is called in both cases.
                        if (l_objGmailReader.m_iErrorCode != 2 && l_objGmailReader.m_Reader2Obj != null)
                        {
                            ((IReader)l_objGmailReader.m_Reader2Obj).Reset();
                            ((IReader)l_objGmailReader.m_Reader2Obj).DeSerialize(l_objGmailReader.m_StrSerializePath);
                            l_objGmailReader.m_Reader2Obj.Resume();
                            l_iErrorCode = l_objGmailReader.m_Reader2Obj.GetLastErrorCode(out strErrorMessage);
                            l_objGmailReader.m_iErrorCode = l_iErrorCode;
                            if (l_iErrorCode == (int)INFO_STATUS.MAILER_DAEMON)
                            {
                                if (!l_objGmailReader.m_bStopExplicitly)
                                {
                                    l_objGmailReader.m_bIsCompleteUser = false;
                                    l_objGmailReader.m_bPause = true;
                                }

                            }
                            // Code 5 while the downloader was stopped explicitly is not treated as
                            // an error, and neither are codes 0 to 3.
                            if (l_iErrorCode != 1 && l_iErrorCode != 3 && l_iErrorCode != 0 && l_iErrorCode != 2 && !(l_iErrorCode == 5 && l_objGmailReader.m_bStopExplicitly))
                            {
                                objIGmailDownloadDs_OnStatus(strErrorMessage);
                                l_objGmailReader.m_bIsCompleteUser = false;
                                l_objGmailReader.m_bPause = true;
                                if (l_iErrorCode == 1 || l_iErrorCode == 3)
                                {
                                    f_objIGmailDownloadDs_OnNetworkFail(m_strCurrentUserName, "network failure");
                                    ((IReader)l_objGmailReader.m_Reader2Obj).Serialize(l_objGmailReader.m_StrSerializePath);
                                }
                                if (l_iErrorCode == (int)INFO_STATUS.LOGIN_FAILED) // LOGIN FAILED
                                {
                                   
                                    l_objGmailReader.m_bIsCompleteUser = true;
                                }

                                if (l_iErrorCode == (int)INFO_STATUS.MAILER_DAEMON)
                                {
                                    if(!l_objGmailReader.m_bStopExplicitly)
                                    {
                                        l_objGmailReader.m_bIsCompleteUser = false;
                                        l_objGmailReader.m_bPause = true;
                                    }

                                }

                                m_objExceptionLogger.LogInformation("MutiUserBackUpControlProgress=>ResumeThread--->" + l_iErrorCode + "\n");
                                try
                                {
                                    Monitor.Enter(this.m_LockObj);
                                    this.m_HTReaderIdNObj[m_strReaderID] = l_objGmailReader;
                                }
                                finally
                                {
                                    Monitor.Exit(this.m_LockObj);
                                }
                                return;
                            }
                        }
                  
                       // Reached only when the reader step above did not return early.
                       l_objGmailReader.ResumeOthers();
                    }

                    // Reports progress for the downloader's own user and destination folder after
                    // either branch, and also when neither branch applied.
                    l_objGmailReader.progressUpdate(l_objGmailReader.m_UserName, l_objGmailReader.m_strDestinationFolderPathWithUser);
                }
                
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "ResumeThread", "--->" + ee.Message + ee.StackTrace + "\n");
            }
            finally
            {
            }

        }

        /// <summary>
        /// Sets the first row of that user back to Pending.
        /// </summary>
        private void ChangeUserStatus(String CurrentUserName)
        {
            try
            {
                DataGridViewRow dr = null;
                foreach (DataGridViewRow d in sysUserNameGridView.Rows)
                {
                    if (d.Cells[0].Value.ToString().Equals(CurrentUserName))
                    {
                        dr = d;
                        dr.Cells[5].Value = "Pending";
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "ChangeUserStatus", "--->" + e.Message + e.StackTrace + "\n");
            }
        }

        /// <summary>
        /// Closes the loading view when it exists.
        /// </summary>
        private void closeLoading()
        {
            if (f_loadingView != null)
            {
                f_loadingView.Close();
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer container, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private System.Windows.Forms.Panel panelDataGrid;
        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Label labelHeaderControlName;
        private System.Windows.Forms.Button btnPauseResume;
        /// <summary>
        /// Grid whose column order, fixed in InitializeComponent, is the index scheme that all
        /// handlers rely on.
        /// </summary>
        private GalneVan.Tools.SysDataGridView.SysDataGridView sysUserNameGridView;
        private System.Windows.Forms.Label lblErrorMsg;
        private System.Windows.Forms.DataGridViewTextBoxColumn UserName;
        private System.Windows.Forms.DataGridViewTextBoxColumn EmailCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn CalenderCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn ContactCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn DocumentCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn Status;
        /// <summary>
        /// Action column. The content-click handler acts only on this column type, and only while
        /// the row still holds a link cell.
        /// </summary>
        private System.Windows.Forms.DataGridViewLinkColumn action;

        /// <summary>
        /// Designer layout: a three-row table with the header, the read-only full-row-select grid,
        /// and a bottom bar holding the status label and the hidden Pause All button. It wires the
        /// two grid click handlers, the button click and the Load handler. Adding or reordering
        /// columns here shifts the indexes used everywhere else.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.panelDataGrid = new System.Windows.Forms.Panel();
            this.sysUserNameGridView = new GalneVan.Tools.SysDataGridView.SysDataGridView();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.labelHeaderControlName = new System.Windows.Forms.Label();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.lblErrorMsg = new System.Windows.Forms.Label();
            this.btnPauseResume = new System.Windows.Forms.Button();
            this.UserName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EmailCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CalenderCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ContactCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DocumentCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.action = new System.Windows.Forms.DataGridViewLinkColumn();
            this.tableLayoutPanelMain.SuspendLayout();
            this.panelDataGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sysUserNameGridView)).BeginInit();
            this.panelHeader.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.panelDataGrid, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.panelHeader, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.panelBottom, 0, 2);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.222063F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 93.77794F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(692, 522);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // panelDataGrid
            // 
            this.panelDataGrid.Controls.Add(this.sysUserNameGridView);
            this.panelDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDataGrid.Location = new System.Drawing.Point(0, 30);
            this.panelDataGrid.Margin = new System.Windows.Forms.Padding(0);
            this.panelDataGrid.Name = "panelDataGrid";
            this.panelDataGrid.Size = new System.Drawing.Size(692, 459);
            this.panelDataGrid.TabIndex = 0;
            // 
            // sysUserNameGridView
            // 
            this.sysUserNameGridView.AllowUserToAddRows = false;
            this.sysUserNameGridView.AllowUserToDeleteRows = false;
            this.sysUserNameGridView.AllowUserToResizeColumns = false;
            this.sysUserNameGridView.AllowUserToResizeRows = false;
            this.sysUserNameGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.sysUserNameGridView.BackgroundColor = System.Drawing.Color.White;
            this.sysUserNameGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.AliceBlue;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.sysUserNameGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.sysUserNameGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sysUserNameGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.UserName,
            this.EmailCount,
            this.CalenderCount,
            this.ContactCount,
            this.DocumentCount,
            this.Status,
            this.action});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.sysUserNameGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.sysUserNameGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sysUserNameGridView.EnableHeadersVisualStyles = false;
            this.sysUserNameGridView.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(218)))), ((int)(((byte)(255)))));
            this.sysUserNameGridView.Location = new System.Drawing.Point(0, 0);
            this.sysUserNameGridView.Margin = new System.Windows.Forms.Padding(0);
            this.sysUserNameGridView.Name = "sysUserNameGridView";
            this.sysUserNameGridView.PagingSize = 0;
            this.sysUserNameGridView.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.sysUserNameGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.sysUserNameGridView.RowHeadersVisible = false;
            this.sysUserNameGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sysUserNameGridView.Size = new System.Drawing.Size(692, 459);
            this.sysUserNameGridView.TabIndex = 14;
            this.sysUserNameGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.sysUserNameGridView_CellContentClick);
            this.sysUserNameGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.sysUserNameGridView_CellMouseClick);
            // 
            // panelHeader
            // 
            this.panelHeader.BackgroundImage = global::GMailBackup.Properties.Resources.back3;
            this.panelHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelHeader.Controls.Add(this.labelHeaderControlName);
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Margin = new System.Windows.Forms.Padding(0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(692, 30);
            this.panelHeader.TabIndex = 1;
            // 
            // labelHeaderControlName
            // 
            this.labelHeaderControlName.AutoSize = true;
            this.labelHeaderControlName.BackColor = System.Drawing.Color.Transparent;
            this.labelHeaderControlName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeaderControlName.ForeColor = System.Drawing.Color.White;
            this.labelHeaderControlName.Location = new System.Drawing.Point(3, 7);
            this.labelHeaderControlName.Margin = new System.Windows.Forms.Padding(0);
            this.labelHeaderControlName.Name = "labelHeaderControlName";
            this.labelHeaderControlName.Size = new System.Drawing.Size(116, 13);
            this.labelHeaderControlName.TabIndex = 0;
            this.labelHeaderControlName.Text = "Backup Progress";
            // 
            // panelBottom
            // 
            this.panelBottom.BackgroundImage = global::GMailBackup.Properties.Resources.back3;
            this.panelBottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelBottom.Controls.Add(this.lblErrorMsg);
            this.panelBottom.Controls.Add(this.btnPauseResume);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 489);
            this.panelBottom.Margin = new System.Windows.Forms.Padding(0);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(692, 33);
            this.panelBottom.TabIndex = 2;
            // 
            // lblErrorMsg
            // 
            this.lblErrorMsg.AutoSize = true;
            this.lblErrorMsg.BackColor = System.Drawing.Color.Transparent;
            this.lblErrorMsg.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblErrorMsg.ForeColor = System.Drawing.Color.White;
            this.lblErrorMsg.Location = new System.Drawing.Point(8, 10);
            this.lblErrorMsg.Name = "lblErrorMsg";
            this.lblErrorMsg.Size = new System.Drawing.Size(0, 16);
            this.lblErrorMsg.TabIndex = 2;
            // 
            // btnPauseResume
            // 
            this.btnPauseResume.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPauseResume.BackColor = System.Drawing.Color.Transparent;
            this.btnPauseResume.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnPauseResume.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPauseResume.ForeColor = System.Drawing.Color.MidnightBlue;
            this.btnPauseResume.Location = new System.Drawing.Point(600, 2);
            this.btnPauseResume.Margin = new System.Windows.Forms.Padding(0);
            this.btnPauseResume.Name = "btnPauseResume";
            this.btnPauseResume.Size = new System.Drawing.Size(89, 28);
            this.btnPauseResume.TabIndex = 1;
            this.btnPauseResume.Tag = "Click next to start downloading";
            this.btnPauseResume.Text = "Pause All";
            this.btnPauseResume.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPauseResume.UseVisualStyleBackColor = false;
            this.btnPauseResume.Visible = false;
            this.btnPauseResume.Click += new System.EventHandler(this.btnPauseResume_Click);
            // 
            // UserName
            // 
            this.UserName.HeaderText = "User Name ";
            this.UserName.Name = "UserName";
            this.UserName.ReadOnly = true;
            // 
            // EmailCount
            // 
            this.EmailCount.HeaderText = "Email Count";
            this.EmailCount.Name = "EmailCount";
            this.EmailCount.ReadOnly = true;
            this.EmailCount.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // CalenderCount
            // 
            this.CalenderCount.HeaderText = "Calendar Count";
            this.CalenderCount.Name = "CalenderCount";
            this.CalenderCount.ReadOnly = true;
            this.CalenderCount.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // ContactCount
            // 
            this.ContactCount.HeaderText = "Contact Count";
            this.ContactCount.Name = "ContactCount";
            this.ContactCount.ReadOnly = true;
            this.ContactCount.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // DocumentCount
            // 
            this.DocumentCount.HeaderText = "Document Count";
            this.DocumentCount.Name = "DocumentCount";
            this.DocumentCount.ReadOnly = true;
            this.DocumentCount.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Status
            // 
            this.Status.HeaderText = "Status";
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            // 
            // action
            // 
            this.action.HeaderText = "Action";
            this.action.Name = "action";
            this.action.ReadOnly = true;
            this.action.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.action.Text = "";
            // 
            // MutiUserBackUpControlProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MutiUserBackUpControlProgress";
            this.Size = new System.Drawing.Size(692, 522);
            this.Load += new System.EventHandler(this.MutiUserBackUpControlProgress_Load);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.panelDataGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sysUserNameGridView)).EndInit();
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
    #endregion

}

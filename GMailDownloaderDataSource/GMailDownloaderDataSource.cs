/*
 * Holds the connection settings, state and events for one mail-download data source, as one part
 * of a partial class. Either constructor copies the user name, password, port, SSL flag,
 * header-and-body flag and destination path into fields, creates an exception logger, calls
 * LoadTheReaderDLLFromXML and logs its result, then creates a FileWriterManager. The
 * credentials-object constructor also configures log4net, builds a two-column path table, caches
 * invalid file-name characters, takes a done event and subscribes to the writer's
 * file-name-changed event. Most other fields start empty, null or zero until set by other methods
 * of the class.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.IO;
using TORTEZA.ReaderManager;
using Logger;
using TORTEZA.Reader;
using DataSource;
using System.Threading;
using System.Net.Mail;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.Writer;
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Reader;
using System.Timers;
using TORTEZA.SysMessagingItems;
using Chilkat;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Calendar.v3;
using Google.Contacts;
using TORTEZA.Writer.SysWriterCommon;


namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, DataSource.IDataSource
    {

        #region CONSTANTS
        private const string CLASS_NAME = "GMailDownloaderDataSource";
        #endregion

        #region VARIABLES

        /// <summary>
        /// Static, so every instance of this class in the process reads and writes the same stop
        /// flag.
        /// </summary>
        private static Boolean m_stopDownLoading = false;

        /// <summary>
        /// Created in both constructors before LoadTheReaderDLLFromXML runs, so the load result can
        /// be written to the log.
        /// </summary>
        private ExceptionLogger m_objExceptionLogger = null;
        /// <summary>
        /// Created after the reader load in both constructors; the credentials-object constructor
        /// then attaches its file-name-changed handler, which needs this object to exist first.
        /// </summary>
        private FileWriterManager m_objFileWriteManager = null;
        public string m_UserName = String.Empty;
        public string m_StrSerializePath = String.Empty;
        public string m_strDestinationFolderPathWithUser = string.Empty;

        private string m_Password = String.Empty;
        private string m_ErrorMessage = String.Empty;
        private string m_DestiPath = "";
        private int m_PortNumber;
        private int totalParts = 0;
        private string newPath = null;
        private string newFileName = null;
        private string FolderName = null;
        private string m_downloadStartTimeFactor = null;
        public string m_projname = null;
        public string m_SerEmailID = null;
        public string m_p12Key = null;
        public string m_p12FileBytes = null;
        private int PercentageFolder = 0;
        private int PercentageWhole = 0;
        private string m_strActiveDir = null;
        private string m_CalendarEntryID = null;
        public string m_CSVfileapth = null;
        public string m_From = null;
        public string m_To = null;
        private string m_strDownloadFolder = null;
        public bool m_bStopExplicitly = false;
        public bool m_bPause = false;
        public bool m_bIsCompleteUser = false;
        private int intYear = 0;
        private bool m_sslBool;
        private bool m_HeaderAndBody;
        private bool m_isPST = false;
        private string Message = null;
        public int m_iErrorCode = 0;
        private bool m_bMaintainRevisions = false;
        private int m_objiCalCount = 0;
        int m_iUserindex = 0;
        private int subfolderCount = 0;
        private int m_objiDocCount = 0;
        private int m_objiContactCount = 0;
        private int m_CalCount;

        private ClsGMailDownLoadOptions m_objClassDownLoadOptions = null;
        private ClsSourceCredentials m_objClassSourceCredentials = null;

        
        private Hashtable m_HTUserNameNReaderObj = new Hashtable();
        private System.Collections.ArrayList m_ArrCalenderEntry = new System.Collections.ArrayList();
        private System.Collections.ArrayList m_ArrContactEntry = new System.Collections.ArrayList();
        private System.Collections.ArrayList m_ArrDocumentEntry = new System.Collections.ArrayList();
        ArrayList m_userList = null;
        private char[] m_objInvalidCharArray;
        public ManualResetEvent m_doneEvent;
        /// <summary>
        /// Constructed unsignaled (false), so any thread waiting on it blocks until it is set.
        /// </summary>
        public ManualResetEvent m_CompletedEvent = new ManualResetEvent(false);
        private ManualResetEvent m_DriveManReset = null;
        public Hashtable m_objReaderDLLList = new Hashtable();
        /// <summary>
        /// Gets its two string columns only in the credentials-object constructor; with the other
        /// constructor it has no columns.
        /// </summary>
        private DataTable m_DataTableObj = new DataTable();
        private object lockobj = new object();
        /// <summary>
        /// Public and static, so one count is shared by all instances rather than kept per object.
        /// </summary>
        public static int m_intCurrentThreadCount;
        private UserCredential m_UserCredentials;
        private Imap imapClient = null;
        public bool m_bISDemoVersion = false;
        private Folder m_CalendarFolder = null;
        public Dictionary<string, string> m_UserIDList = new Dictionary<string, string>();
        List<string> m_DocumentIDList = new List<string>();
        List<string> m_CalendarIDList = new List<string>();
        List<string> m_ContactIDList = new List<string>();
        /*  it is used to make sure whether the mails are downloaded or not*/
        private ManualResetEvent m_objMailsDownloaded = null;
        private DriveService m_ObjDriveService = null;
        private CalendarService m_objCalendarService = null;
        private RequestSettings m_requestSetting = null;
        private ContactsRequest m_contactsRequest = null;
        private bool m_ISNetworkNotAvailable = false;
        /// <summary>
        /// A System.Timers.Timer is created with each instance but stays disabled until it is
        /// started or enabled; neither constructor does so.
        /// </summary>
        private System.Timers.Timer m_timer = new System.Timers.Timer();
        private bool m_ISTimerElapsed = false;
        public string m_FolderType = null;
        private string m_strUserName;
        private string m_strUserPassword;
        private string m_strDomain;
        private string m_strDestPath;
        private DataSourceCommon.OUTPUT_MAILSTORE_TYPE m_enumOutputFormat
            = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MICROSFT_OUTLOOK;
        private string sDestinationFolder;
        private string sDownloadPath;
        private string m_strTempFolder;

        private int iMailsCount = 0;
        private DataTable m_throtlevalue = null;
        private int m_throtlepercent = 0;
        private char[] m_InvalidCharecterArray;

        private ClsSourceCredentials m_objSourceCredentials = null;
        private Hashtable m_HTfolderItems = new Hashtable();
        public ReaderManager m_ReaderMangObj = new ReaderManager();
        public ICloudReader m_Reader2Obj = null;
        private int m_count = 0;
        private string m_fromDate = null;
        private string m_ToDate = null;
        private Emails m_objEmail = null;

        #region Events
        public event OnEmlWriteEventHandler OnWriteEmail;
        public event OnEmlWriteFolderEventHandler OnWriteFolder;
        public event OnWiteFileTypeEventHandler OnWriteFileType;
        /// <summary>
        /// Login Failed Event
        /// </summary>
        public event OnLoginFailure OnLoginFail;
        public event OnInvalidLogin OnLoginFailed;
        public event NetworkFailure OnNetworkFail;
        public event Status OnStatus;
        public event OnEmailsEventCreated OnEmailsEvent;
        public event OnFileNameChanged eventOnFileNameChanged;
        public event OnDriveFull eventOnDriveFull;

        public event dAllUsersCompleted OnAllUsersCompleted;
        #endregion

        object m_lockobject = new object();

        private int m_demoCount = 0;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public GMailDownloaderDataSource(string userName, string password, int port, bool ssl, bool HAB, string activeDir)
        {
            m_UserName = userName;
            m_Password = password;
            m_PortNumber = port;
            m_sslBool = ssl;
            m_HeaderAndBody = HAB;
            m_DestiPath = activeDir;
            m_objExceptionLogger = new ExceptionLogger(CLASS_NAME);
            // The boolean result is only logged; the object is built either way. Both outcomes are
            // sent through LogError, so a success message also appears in the error log.
            if (!LoadTheReaderDLLFromXML())
                m_objExceptionLogger.LogError(CLASS_NAME, CLASS_NAME, "--->Unable To Load The DLL\n");
            else
                m_objExceptionLogger.LogError(CLASS_NAME, CLASS_NAME, "--->Success To Load The DLL\n");
            m_objFileWriteManager = new FileWriterManager();
        }
        /// <summary>
        /// Reads every connection setting from one credentials object, and also sets up the fields
        /// that the other constructor leaves at their defaults.
        /// </summary>
        public GMailDownloaderDataSource(ClsSourceCredentials p_objSourceCredentials)
        {
            // Called with no arguments, this reads the log4net settings from the application's
            // configuration file; it runs first so logging is set up before anything below logs.
            log4net.Config.XmlConfigurator.Configure();
            String METHOD_NAME = CLASS_NAME;
            // The table pairs an original file path with a changed file path, one row per pair,
            // both stored as strings.
            m_DataTableObj.Columns.Add("Original File Path", typeof(string));
            m_DataTableObj.Columns.Add("Changed File Path", typeof(string));
            // Set up before LoadTheReaderDLLFromXML so its success or failure can be logged.
            m_objExceptionLogger = new ExceptionLogger(CLASS_NAME);
            m_UserName = p_objSourceCredentials.STR_USER_NAME;
            m_Password = p_objSourceCredentials.STR_USER_PASSWORD;
            m_PortNumber = p_objSourceCredentials.INT_PORT;
            m_sslBool = p_objSourceCredentials.BOOL_SSL;
            m_HeaderAndBody = p_objSourceCredentials.BOOL_HAB;
            m_DestiPath = p_objSourceCredentials.STR_DESTPATH;
            // The same event object the caller put in the credentials is kept, not a copy, so
            // setting it here is visible to whoever holds it.
            m_doneEvent = (p_objSourceCredentials.DONE_EVENT);
            // Holds the characters the platform forbids in file names, for checking or cleaning
            // names before files are written.
            m_objInvalidCharArray = Path.GetInvalidFileNameChars();
            if (!LoadTheReaderDLLFromXML())
                m_objExceptionLogger.LogError(CLASS_NAME, METHOD_NAME, "--->Unable To Load The DLL\n");
            else
                m_objExceptionLogger.LogError(CLASS_NAME, METHOD_NAME, "--->Success To Load The DLL\n");
            m_objFileWriteManager = new FileWriterManager();
            // Must follow the creation on the line above, since subscribing to a null manager
            // would throw; from then on the writer's file-name changes reach
            // m_objFileWriteManager_eFileNameChanged.
            m_objFileWriteManager.eFileNameChanged += new FileWriterManager.FileNameChanged(m_objFileWriteManager_eFileNameChanged);
        }


        #endregion
    }
}

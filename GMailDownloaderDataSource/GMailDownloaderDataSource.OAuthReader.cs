/*
 * Downloads a Google account's mail, calendars, contacts and documents through a reader object
 * created by CreateReaderObject, and sends each item the reader reports either to the
 * FileWriterManager or into folders under the user's destination path. The constructor resets
 * every field, configures log4net and copies connection settings, but it leaves
 * m_objClassSourceCredentials and m_objClassDownLoadOptions null; they must be assigned before
 * IntializOauthReader runs, because it reads them to build the scan parameters.
 * IntializOauthReader creates the reader, subscribes the handlers and calls Scan. Once Scan
 * returns, it maps the reader's last error code onto the pause, completion, login-failure and
 * network paths, and on network loss it serializes the reader state to a per-run file that
 * ReIntializeReader later passes back as the deserialize path. The item handlers share m_UserName,
 * the item counters and the writer, and each one overwrites m_UserName with the user of the item
 * it is handling.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Net.Mail;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

using Chilkat;

using Logger;
using DataSource;
using DataSourceCommon;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.ReaderManager;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Writer;
using log4net;
using log4net.Config;
using GoogleMailDownloaderDataSource;

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        #region CONSTRUCTORS
        /// <summary>
        /// Puts every field into a known empty state, then copies the connection settings from
        /// p_objSourceCredentials and keeps the service-account and date-range arguments for
        /// IntializOauthReader. Nothing is wrapped in a try block, so a null p_objSourceCredentials
        /// throws here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GMailDownloaderDataSource(ClsSourceCredentials p_objSourceCredentials, string p_ProjName, string emaildID, string p_p12Key, string p_p12FIleBytes, string p_csvFile, string p_From, string p_to)
        {
            #region INITIALIZE VARIABLES

            // The reset order does not matter: nothing in this region reads another field, and the
            // collections, events and locks are created fresh for each instance.
            m_objExceptionLogger = null;
            m_objFileWriteManager = null;
            m_UserName = string.Empty;
            m_StrSerializePath = string.Empty;
            m_strDestinationFolderPathWithUser = string.Empty;

            m_projname = null;
            m_SerEmailID = null;
            m_p12Key = null;
            m_p12FileBytes = null;
            m_From = null;
            m_To = null;


            Message = null;

            m_Password = string.Empty;
            m_ErrorMessage = string.Empty;
            m_DestiPath = "";

            newPath = null;
            newFileName = null;
            FolderName = null;
            m_downloadStartTimeFactor = null;
            m_strActiveDir = null;
            m_CalendarEntryID = null;
            m_strDownloadFolder = null;


            m_bStopExplicitly = false;
            m_bPause = false;
            m_bIsCompleteUser = false;
            m_isPST = false;
            m_objiCalCount = 0;
            m_iUserindex = 0;
            m_objiDocCount = 0;
            m_objiContactCount = 0;
            m_CalCount = 0;

            m_objClassDownLoadOptions = null;
            m_objClassSourceCredentials = null;

            m_HTUserNameNReaderObj = new Hashtable();

            m_ArrCalenderEntry = new ArrayList();
            m_ArrContactEntry = new ArrayList();
            m_ArrDocumentEntry = new ArrayList();

            m_userList = null;
            // The event starts unsignaled, and IntializOauthReader sets it only after Scan
            // returns.
            m_CompletedEvent = new ManualResetEvent(false);
            m_DriveManReset = null;

            m_objReaderDLLList = new Hashtable();
            m_DataTableObj = new DataTable();
            lockobj = new object();

            m_UserCredentials = null;
            imapClient = null;
            m_bISDemoVersion = false;
            m_CalendarFolder = null;
            m_UserIDList = new Dictionary<string, string>();
            m_DocumentIDList = new List<string>();
            m_CalendarIDList = new List<string>();
            m_ContactIDList = new List<string>();
            m_objMailsDownloaded = null;
            m_ObjDriveService = null;
            m_objCalendarService = null;
            m_requestSetting = null;
            m_contactsRequest = null;
            m_ISNetworkNotAvailable = false;
            m_timer = new System.Timers.Timer();
            m_ISTimerElapsed = false;
            m_FolderType = null;
            m_enumOutputFormat = OUTPUT_MAILSTORE_TYPE.NONE;
            iMailsCount = 0;
            m_throtlevalue = null;
            m_throtlepercent = 0;
            #endregion 
            m_objSourceCredentials = null;
            m_HTfolderItems = new Hashtable();
            m_ReaderMangObj = new ReaderManager();
            m_Reader2Obj = null;
            m_count = 0;
            m_fromDate = null;
            m_ToDate = null;
            m_lockobject = new Object();
            m_demoCount = 0;

            #region GET THE EXECUION DETAAILS
            // Log calls made from the constructor are tagged with the class name rather than with
            // a method name.
            string methodName = CLASS_NAME;

            // Loads the log4net settings from the application configuration so the ExceptionLogger
            // created below has appenders to write to.
            XmlConfigurator.Configure();

            // Each row pairs a file's original path with its changed path, and the table starts
            // empty.
            m_DataTableObj.Columns.Add("Original File Path", typeof(string));
            m_DataTableObj.Columns.Add("Changed File Path", typeof(string));

            #endregion
            #region Initialize Function

            // The logger must exist before LoadTheReaderDLLFromXML runs, because both of its
            // outcomes are logged through it.
            m_objExceptionLogger = new ExceptionLogger(CLASS_NAME);
            // Port, SSL, header-and-body and destination are copied once here, so later changes to
            // the credentials object are not seen by this instance.
            m_UserName = p_objSourceCredentials.STR_USER_NAME;
            m_Password = p_objSourceCredentials.STR_USER_PASSWORD;
            m_PortNumber = p_objSourceCredentials.INT_PORT;
            m_sslBool = p_objSourceCredentials.BOOL_SSL;
            m_HeaderAndBody = p_objSourceCredentials.BOOL_HAB;
            m_DestiPath = p_objSourceCredentials.STR_DESTPATH;
            m_doneEvent = p_objSourceCredentials.DONE_EVENT;
            m_objInvalidCharArray = Path.GetInvalidFileNameChars();
            // A failed load is only logged and does not stop construction, so the failure shows up
            // later when a reader object is created.
            if (!LoadTheReaderDLLFromXML())
            {
                m_objExceptionLogger.LogError(CLASS_NAME, methodName, "--->Unable To Load The DLL\n");
            }
            else
            {
                m_objExceptionLogger.LogError(CLASS_NAME, methodName, "--->Success To Load The DLL\n");
            }

            m_objFileWriteManager = new FileWriterManager();
            // Subscribing here, before any write happens, means every file-name change made by the
            // writer reaches the handler.
            m_objFileWriteManager.eFileNameChanged += new FileWriterManager.FileNameChanged(m_objFileWriteManager_eFileNameChanged);
            m_projname = p_ProjName;
            m_SerEmailID = emaildID;
            m_p12Key = p_p12Key;
            m_p12FileBytes = p_p12FIleBytes;
            // The date-range strings are stored raw here; IntializOauthReader later rewrites
            // m_From and m_To in place when both are set.
            m_CSVfileapth = p_csvFile;
            m_From = p_From;
            m_To = p_to;
           

            #endregion

        }
        #endregion
        #region Properties
        /// <summary>
        /// USER_NAME is overwritten by the item handlers as items arrive, so after a scan it holds
        /// the user of the last item handled.
        /// </summary>
        public string USER_NAME
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_UserName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_UserName = value;
            }
        }

        public string USER_PASSWORD
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Password;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Password = value;
            }
        }

        /// <summary>
        /// DESTINATION_FOLDER reads m_strDestFolderPath, which the constructor does not set and
        /// which is separate from m_DestiPath, the base folder the handlers write under.
        /// </summary>
        public string DESTINATION_FOLDER
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_strDestFolderPath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_strDestFolderPath = value;
            }
        }

        internal string LastErrorMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_ErrorMessage;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_ErrorMessage = value;
            }
        }
        #endregion
        #region METHOD
        //Used to create the output Folder for each User
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateOutPutFileFromUserName(string p_strDestFolderwithUserName, OUTPUT_MAILSTORE_TYPE p_strOutputFormat)
        {
            string methodName = "CreateOutPutFileFromUserName";
            string strpath = string.Empty;
            try
            {
                if (!Directory.Exists(p_strDestFolderwithUserName))
                    Directory.CreateDirectory(p_strDestFolderwithUserName);

                // The file extension is the enum name in lower case, which is why only these two
                // formats, whose names match their extensions, build a path.
                if (p_strOutputFormat.Equals(OUTPUT_MAILSTORE_TYPE.PST) || p_strOutputFormat.Equals(OUTPUT_MAILSTORE_TYPE.VCF))
                {
                    strpath = p_strDestFolderwithUserName + "\\" + m_UserName + "." + p_strOutputFormat.ToString().ToLower();
                }

              GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteOutputFileFromUserName l_objOnWriteOutputFileFromUserName = new GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteOutputFileFromUserName(
                  m_UserName, strpath, p_strOutputFormat );
                if (OnWriteFileType != null)
                    OnWriteFileType(this, l_objOnWriteOutputFileFromUserName);

                p_strDestFolderwithUserName = strpath;

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, methodName, ex);
            }
        }
        /// <summary>
        /// Builds the export formats for downloaded documents from six appSettings keys; a key
        /// missing from the configuration leaves its property null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TORTEZA.MailExaminerCommon.DocumentFormat getDocFormat()
        {
            TORTEZA.MailExaminerCommon.DocumentFormat docFormat = new TORTEZA.MailExaminerCommon.DocumentFormat();
            docFormat.SpreadsheetFormat = System.Configuration.ConfigurationManager.AppSettings["SpreadsheetFormat"];
            docFormat.PDFFormat = System.Configuration.ConfigurationManager.AppSettings["PDFFormat"];
            docFormat.DocFormat = System.Configuration.ConfigurationManager.AppSettings["DocumentFormat"];
            docFormat.PresentationFormat = System.Configuration.ConfigurationManager.AppSettings["PresentationFormat"];
            docFormat.DrawingFormat = System.Configuration.ConfigurationManager.AppSettings["DrawingFormat"];
            docFormat.DefaultFormat = System.Configuration.ConfigurationManager.AppSettings["DefaultExportFormat"];

            return docFormat;
        }
        //resuming the Other options
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResumeOthers()
        {
            // Runs the non-mail download with the stored credentials and options, then decides
            // from the shared flags whether this user counts as finished.
            string methodName = "ResumeOthers";
            try
            {

                DownloadOther(m_objClassSourceCredentials, m_objClassDownLoadOptions);

                // The network flag is cleared before the failure is reported, so the next resume
                // starts clean while the user stays marked incomplete and can be retried.
                if (m_ISNetworkNotAvailable)
                {
                    m_ISNetworkNotAvailable = false;
                    m_bIsCompleteUser = false;
                    if (OnStatus != null)
                        OnStatus("Network not available");
                    OnNetworkFail(m_UserName, "Network failure");
                   
                }
                else
                {
                    // A paused run is not marked complete, so it can be resumed later.
                    if (!m_bPause)
                    {
                        m_bIsCompleteUser = true;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, methodName, ex);
            }
        }
        /// <summary>
        /// Builds a fresh reader for the same IMAP endpoint that resumes from the state file
        /// written by IntializOauthReader on network loss. It returns null in demo mode once
        /// m_demoCount reaches 100, and also when creation or subscription throws, because the
        /// exception is caught and l_ReaderObj is still null at that point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TORTEZA.Reader.Reader2.ICloudReader.ICloudReader ReIntializeReader()
        {
            string methodName = "ReIntializeReader";

            ICloudReader l_ReaderObj = null;

            try
            {
                if (m_bISDemoVersion)
                {
                    if (m_demoCount >= 100)
                    {

                        return l_ReaderObj;
                    }
                }

                CreateCloudParams objReaderParams = new CreateCloudParams();
                // m_StrSerializePath is the file chosen by the latest IntializOauthReader run, so
                // this reader deserializes whatever state that run saved.
                objReaderParams.m_strDeSerialiseFilePath = m_StrSerializePath;
                objReaderParams.HostName = "imap.gmail.com";
                objReaderParams.PortNumber = 993;
                string GUID = @"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";
                ReaderManager l_objReaderManager = new ReaderManager();
                object[] l_prms = new object[2];
                l_prms[0] = objReaderParams;
                l_prms[1] = GUID;
                l_ReaderObj = CreateReaderObject(l_prms);

                // Only the folder and mail handlers are attached, so a reader made here reports no
                // calendar, contact or document events to this class.
                l_ReaderObj.eGetFolder += new FolderFound(f_Reader2Obj_eGetFolder);
                 l_ReaderObj.eGetMail += new MailFound(f_Reader2Obj_eGetMail);

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, methodName, ex);

            }
            return l_ReaderObj;
        }

        /// <summary>
        /// Runs one full live scan for p_UserList. It resets the mail, document and contact
        /// counters, prepares working folders beside the executing assembly, creates the reader
        /// with a new state file, attaches all handlers, and fills DownloadParams from the download
        /// options, the date range and the service-account settings. After Scan returns, it turns
        /// the reader's last error code into state changes and events. Any exception, including a
        /// null reader or null options, is logged and ends the run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void IntializOauthReader(ArrayList p_UserList)
        {
            string methodName = "IntializOauthReader";

            string l_strErrorCode = string.Empty;
            CreateCloudParams objCloudParams = new CreateCloudParams();
            object[] l_prms = new object[2];
            iMailsCount = 0;
            m_objiDocCount = 0;
            m_objiContactCount = 0;
            try
            {
                m_objExceptionLogger.LogError(CLASS_NAME, methodName, "In IntializOauthReader");

                TORTEZA.MailExaminerCommon.CheckItemType Objitem = new TORTEZA.MailExaminerCommon.CheckItemType();
                TORTEZA.MailExaminerCommon.DocumentFormat docFormat = new TORTEZA.MailExaminerCommon.DocumentFormat();
                docFormat = getDocFormat();
                //Gmail parameters....
                objCloudParams.ConsumerKey = m_objClassSourceCredentials.ConsumerKey;
                objCloudParams.ConsumerSecretKey = m_objClassSourceCredentials.ConsumerSecretKey;
                objCloudParams.UserName = m_objClassSourceCredentials.STR_USER_NAME;
                objCloudParams.Password = m_objClassSourceCredentials.STR_USER_PASSWORD;

                // The reader receives this temp folder as its destination; documents it downloads
                // there are later moved by moveDocument into the user's Documents folder.
                string strCDTtempFolerPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TORTEZATemp");

                //if folder doesn't exists, create it
                if (!System.IO.Directory.Exists(strCDTtempFolerPath))
                {
                    System.IO.Directory.CreateDirectory(strCDTtempFolerPath);
                }
                objCloudParams.m_strDestinationPath = strCDTtempFolerPath;
                objCloudParams.m_IsDemoVersion = m_bISDemoVersion;

                string strTorteZaPLDATFolderPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CDTPLDAT");

                if (!System.IO.Directory.Exists(strTorteZaPLDATFolderPath))
                {
                    System.IO.Directory.CreateDirectory(strTorteZaPLDATFolderPath);
                }

                // A new GUID gives each run its own state file, so a resume reads the state of the
                // latest run only.
                m_StrSerializePath = strTorteZaPLDATFolderPath + "\\" + Guid.NewGuid().ToString() + ".dat";
                objCloudParams.m_strDeSerialiseFilePath = m_StrSerializePath;

                l_prms[0] = objCloudParams;
                l_prms[1] = @"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";
                // The second element is the identifier CreateReaderObject uses to pick the reader
                // type; ReIntializeReader passes the same value.
                m_Reader2Obj = CreateReaderObject(l_prms);

                if (m_Reader2Obj != null)
                    m_objExceptionLogger.LogError(CLASS_NAME, methodName, "reader obj not null");

                // Each handler is removed before it is added, so it stays attached once even if
                // the same handler was already subscribed.
                m_Reader2Obj.eGetMailbox -= new MailboxFound(m_Reader2Obj_eGetMailbox);
                m_Reader2Obj.eGetMailbox += new MailboxFound(m_Reader2Obj_eGetMailbox);
                m_Reader2Obj.eGetFolder -= new FolderFound(f_Reader2Obj_eGetFolder);
                m_Reader2Obj.eGetFolder += new FolderFound(f_Reader2Obj_eGetFolder);
                m_Reader2Obj.eGetMail -= new MailFound(f_Reader2Obj_eGetMail);
                m_Reader2Obj.eGetMail += new MailFound(f_Reader2Obj_eGetMail);

                m_Reader2Obj.eventCalendarFound -= new CalendarFound(m_Reader2Obj_eventCalendarFound);
                m_Reader2Obj.eventCalendarFound += new CalendarFound(m_Reader2Obj_eventCalendarFound);

                m_Reader2Obj.eventContactFound -= new ContactFound(m_Reader2Obj_eventContactFound);
                m_Reader2Obj.eventContactFound += new ContactFound(m_Reader2Obj_eventContactFound);

                m_Reader2Obj.eventDocumentFound -= new DocumentFound(m_Reader2Obj_eventDocumentFound);
                m_Reader2Obj.eventDocumentFound += new DocumentFound(m_Reader2Obj_eventDocumentFound);

                m_Reader2Obj.eventDocumentFailure -= new DocumentFailure(m_Reader2Obj_eventDocumentFailure);
                m_Reader2Obj.eventDocumentFailure += new DocumentFailure(m_Reader2Obj_eventDocumentFailure);

                m_Reader2Obj.eventMailboxCompletion -= new MailboxCompletion(m_Reader2Obj_eventMailboxCompletion);
                m_Reader2Obj.eventMailboxCompletion += new MailboxCompletion(m_Reader2Obj_eventMailboxCompletion);

                m_Reader2Obj.eveDocumentdownload -= new Documentdownload(m_Reader2Obj_eveDocumentdownload);
                m_Reader2Obj.eveDocumentdownload += new Documentdownload(m_Reader2Obj_eveDocumentdownload);

                m_Reader2Obj.eveCalendarEntry -= new CalendarEntry(m_Reader2Obj_eveCalendarEntry);
                m_Reader2Obj.eveCalendarEntry += new CalendarEntry(m_Reader2Obj_eveCalendarEntry);

                m_Reader2Obj.eveContactEntry += new ContactEntry(m_Reader2Obj_eveContactEntry);

                m_Reader2Obj.eveNetworkFailure -= new TORTEZA.Reader.Reader2.ICloudReader.NetworkFailure(m_Reader2Obj_eveNetworkFailure);
                m_Reader2Obj.eveNetworkFailure += new TORTEZA.Reader.Reader2.ICloudReader.NetworkFailure(m_Reader2Obj_eveNetworkFailure);

                // The calendar and mail filters both take the same start and end from the download
                // options.
                TORTEZA.MailExaminerCommon.DownloadParams objDownMailboxParam = new TORTEZA.MailExaminerCommon.DownloadParams();
                objDownMailboxParam.m_objMode = Mode.LIVE;
                objDownMailboxParam.m_objScanType = ScanType.FULLSCAN;
                objDownMailboxParam.UserList = p_UserList;
                objDownMailboxParam.DocumentFormat = docFormat;
                objDownMailboxParam.Domain = m_objClassSourceCredentials.Domain;
                objDownMailboxParam.IsDeleteTheServerMails = m_objClassDownLoadOptions.DELETE_AFTER_DOWNLOAD;
                objDownMailboxParam.IsIncludeFolders = m_objClassDownLoadOptions.ISIncludeFolders;
                objDownMailboxParam.IncludeFoldrList = m_objClassDownLoadOptions.IncludeFolderList;
                objDownMailboxParam.m_objGetParams = new GetParams();
                objDownMailboxParam.m_objGetParams.ObjectFilter = new FilterOption();
                objDownMailboxParam.m_objGetParams.ObjectFilter.bIsCalFilter = m_objClassDownLoadOptions.ISCALENDER;
                objDownMailboxParam.m_objGetParams.ObjectFilter.bIsEmailFilter = m_objClassDownLoadOptions.ISEMAIL;
                objDownMailboxParam.m_objGetParams.ObjectFilter.ObjDateCalFrom = m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME;
                objDownMailboxParam.m_objGetParams.ObjectFilter.ObjDateCalTo = m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME;
                objDownMailboxParam.m_objGetParams.ObjectFilter.ObjDateMailFrom = m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME;
                objDownMailboxParam.m_objGetParams.ObjectFilter.ObjDateMailTo = m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME;

                // Only runs when both range strings were supplied. Each string is split on
                // whitespace, its second token is replaced with midnight, and the tokens are
                // joined back, each preceded by a space. For example, "date 10:30:00 AM" becomes "
                // date 00:00:00 AM" with a leading space. A string with a single token throws at
                // from[1], which the outer catch logs, so the scan never starts.
                if (m_From != null && m_To != null)
                {
                    string[] from;
                    string[] to;
                    from = m_From.Split();
                    to = m_To.Split();

                    from[1] = "00:00:00";
                    to[1] = "00:00:00";
                    // m_From and m_To are cleared so the loops can rebuild them; this replaces the
                    // raw constructor values for the rest of the instance's life.
                    m_From = null;
                    m_To = null;

                    for (int i = 0; i < from.Length; i++)
                    {
                        m_From = (m_From + " " + from[i]);
                    }

                    for (int i = 0; i < to.Length; i++)
                    {
                        m_To = (m_To + " " + to[i]);
                    }

                    objDownMailboxParam.FromFilterDate = m_From.ToString();

                    objDownMailboxParam.ToFilterDate = m_To.ToString();
                }
                else
	            {
                    objDownMailboxParam.FromFilterDate = null;

                    objDownMailboxParam.ToFilterDate = null;
	            }

                TORTEZA.MailExaminerCommon.POCParam l_POCParam = new TORTEZA.MailExaminerCommon.POCParam();
                l_POCParam.GoogleDeveloperAppName = m_projname;
                l_POCParam.ServiceAccountEmail = m_SerEmailID;
                l_POCParam.ServiceAccountP12Pass = m_p12Key;
                // The key argument must hold an even number of hex digits; see
                // HexStringToByteArray.
                l_POCParam.ServiceAccountP12Key = HexStringToByteArray(m_p12FileBytes);
                objDownMailboxParam.POCParamObject = l_POCParam;

                // When both option dates are set, they override the filter strings built from
                // m_From and m_To above.
                if ((m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME != DateTime.MinValue) && (m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME != DateTime.MinValue))
                {
                    objDownMailboxParam.FromFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME);
                    objDownMailboxParam.ToFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME);
                }
                // Demo runs cap the reader at 100 mails, 25 contacts and 25 documents.
                if (m_bISDemoVersion)
                {
                    ItemDownloadlimit DemoItemLimit = new ItemDownloadlimit();
                    DemoItemLimit.Maildemolimit = 100;
                    DemoItemLimit.Contactdemolimit = 25;
                    DemoItemLimit.Docdemolimit = 25;
                    objDownMailboxParam.demolimit = DemoItemLimit;
                }
                Objitem.bCkhMail = m_objClassDownLoadOptions.ISEMAIL;
                Objitem.bCkhContact = m_objClassDownLoadOptions.ISCONTACT;
                Objitem.bChkDoc = m_objClassDownLoadOptions.ISDOCUMENT;
                Objitem.bCkhCalendar = m_objClassDownLoadOptions.ISCALENDER;
                // bChkAll needs email, contacts and documents to be selected; calendar does not
                // affect it.
                if (m_objClassDownLoadOptions.ISEMAIL && m_objClassDownLoadOptions.ISCONTACT && m_objClassDownLoadOptions.ISDOCUMENT)
                    Objitem.bChkAll = true;
                objDownMailboxParam.m_ObjScanObjectList = Objitem;

                if (OnStatus != null)
                    OnStatus("Downloading Started...");

                // Every handler attached above is called from inside Scan, so the counters and
                // m_UserName change while it runs.
                m_Reader2Obj.Scan(objDownMailboxParam);

                m_CompletedEvent.Set();

                // The error text is logged on every run, whether or not the code is zero.
                int iErrorCode = m_Reader2Obj.GetLastErrorCode(out l_strErrorCode);

                m_objExceptionLogger.LogError(CLASS_NAME, methodName, l_strErrorCode, null);

                if (iErrorCode != 0)
                {
                    m_iErrorCode = iErrorCode;

                    // A stop that the user did not request through m_bStopExplicitly is treated as
                    // a pause, so the user stays incomplete and can be resumed.
                    if (m_iErrorCode == (int)ErrorCode_Messages.DownloadingStopExplicitly)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, methodName, "stopexplicitly", null);
                        if (!m_bStopExplicitly)
                        {
                            m_bPause = true;
                            m_bIsCompleteUser = false;
                        }
                    }
                    // On network loss or disconnection, the reader state is saved to
                    // m_StrSerializePath, the file ReIntializeReader resumes from.
                    if (m_iErrorCode == (int)ErrorCode_Messages.NetworkNotAvaliable || m_iErrorCode == (int)ErrorCode_Messages.ServerConnectionDissconnected)
                    {
                        if (OnStatus != null)
                            OnStatus(l_strErrorCode);
                        m_Reader2Obj.Serialize(m_StrSerializePath);
                    }

                    if (m_iErrorCode == (int)ErrorCode_Messages.IncorrectUserNamePwd)
                    {
                        OnLoginFailed(m_UserName);
                    }
                    // DownloadCompleted arrives as a nonzero code, and it is the only code here
                    // that marks the user complete and clears the pause.
                    if (m_iErrorCode == (int)ErrorCode_Messages.DownloadCompleted)
                    {
                        m_bIsCompleteUser = true;
                        m_bPause = false;
                    }
                }


            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, methodName, ex);
            }
        }
        /// <summary>
        /// Converts pairs of characters into bytes, using the first character of each pair as the
        /// high four bits and the second as the low four bits. The lookup is indexed by the
        /// upper-cased character minus '0', so for example "30" gives 3 shifted left by 4, OR 0,
        /// which is 48. An odd-length string makes the last pass read past the end and throw
        /// IndexOutOfRangeException; a null string throws at the length read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] HexStringToByteArray(string Hex)
        {
            byte[] Bytes = new byte[Hex.Length / 2];
            int[] HexValue = new int[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 
               0x08, 0x09, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
               0x00, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };

            for (int x = 0, i = 0; i < Hex.Length; i += 2, x += 1)
            {
                Bytes[x] = (byte)(HexValue[Char.ToUpper(Hex[i + 0]) - '0'] << 4 |
                                  HexValue[Char.ToUpper(Hex[i + 1]) - '0']);
            }

            return Bytes;

        }
        /// <summary>
        /// Relays the reader's network failure to this class's subscribers, and does nothing when
        /// there are none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eveNetworkFailure(string p_uerName, string p_ErrorMess)
        {
            if (OnNetworkFail != null)
                OnNetworkFail(p_uerName, p_ErrorMess);
        }
        // Happens when the contact data is available
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eveContactEntry(string p_strFileName, string p_UserName, System.Data.DataTable p_objContactDataTable)
        {

            // m_isPST is only ever set to true here and in saveCalendar and is never cleared, so
            // it stays true for the later entries.
            if (m_objClassDownLoadOptions.EMLFORMAT == OUTPUT_MAILSTORE_TYPE.PST)
                m_isPST = true;

            string filePathWithName = m_DestiPath.TrimEnd('\\') + @"\" + p_UserName + @"\" + "Contacts";
            m_UserName = p_UserName;
            GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteContactEntry l_OnWriteContactEntry = new GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteContactEntry(p_strFileName, filePathWithName, p_objContactDataTable, m_isPST);
            WriteContactEntry(l_OnWriteContactEntry);
            // The counter is incremented before it is reported, so the first contact reports 1.
            ContactFound(m_objiContactCount += 1);

        }
        /// <summary>
        /// Records the reporting user first so that anything the save reads from m_UserName refers
        /// to this user.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eveCalendarEntry(object p_objCalendar, string p_strCalendarName, string p_Username)
        {
            
            m_UserName = p_Username;
            saveCalendar(p_objCalendar, p_strCalendarName, p_Username);

        }
        /// <summary>
        /// Writes one calendar item through the writer into a per-calendar folder in Outlook
        /// format, registering that folder with the writer the first time it is seen. The item is
        /// always written as PST, whatever output format the options select. Any failure, such as
        /// an item that is not an AppointmentItem, is swallowed, so that item is skipped and not
        /// counted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveCalendar(object p_objCalendar, string p_strCalendarName, string p_Username)
        {
            bool bResult = false;
            Folder l_objCalendarFolder = null;
            try
            {

                string filePathWithName = m_DestiPath.TrimEnd('\\') + @"\" + p_Username + @"\" + "Calendar";
                l_objCalendarFolder = new Folder();
                l_objCalendarFolder.m_FolderType = FolderType.OfficeOutlook;
                l_objCalendarFolder.m_folderPath = "Calendar";
                l_objCalendarFolder.m_strFolderName = "Calendar";
                // These assignments replace the plain "Calendar" values set just above, so the
                // folder path is \\Calendar\ followed by the calendar name, and each calendar gets
                // its own folder.
                l_objCalendarFolder.m_folderPath = "\\\\Calendar\\" + p_strCalendarName;
                l_objCalendarFolder.m_strFolderName = p_strCalendarName;
                l_objCalendarFolder.m_strMailboxName = p_Username;
                string strWritePath = filePathWithName.TrimEnd('\\') + "\\Calendar\\" + p_strCalendarName;

                // Checking the writer's added-folder list means only the first item of each
                // calendar creates the folder.
                if (!m_objFileWriteManager.m_objAddedFolderList.ContainsKey(l_objCalendarFolder.m_folderPath))
                {
                    m_objFileWriteManager.writeFolder(l_objCalendarFolder);
                }

                if (m_objClassDownLoadOptions.EMLFORMAT == OUTPUT_MAILSTORE_TYPE.PST)
                    m_isPST = true;

                AppointmentItem l_apptItem = null;
                l_apptItem = (AppointmentItem)p_objCalendar;
                l_apptItem.m_objIPMClassType = IPMClassType.IPM_APPOINTMENT;
                TORTEZA.Writer.CreateParams l_objCreateParams = new TORTEZA.Writer.CreateParams();
                l_objCreateParams.DestinationFileNameWithoutExtension = filePathWithName;
                l_objCreateParams.objGenericMsgItem = l_apptItem;

                GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteEmailEntry l_OnWriteCalendarEntry = new GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteEmailEntry(l_apptItem, filePathWithName, OUTPUT_MAILSTORE_TYPE.PST);
                l_OnWriteCalendarEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = l_objCreateParams;
                l_OnWriteCalendarEntry.SYS_FOLDER = l_objCalendarFolder;
                bResult = m_objFileWriteManager.WriteEmailEntry(l_OnWriteCalendarEntry);

                // The count is incremented after it is reported, so the first saved calendar
                // reports 0.
                m_objCalender_OnCalEvent(m_CalCount++);
            }
            catch (Exception)
            {
                
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eveDocumentdownload(string p_tmpDocPath, string p_UserName, string p_OriFileName)
        {
            moveDocument(p_tmpDocPath, p_UserName, p_OriFileName);
        }
        /// <summary>
        /// Moves one document from the reader's temp location into the Documents folder under
        /// m_strDestinationFolderPathWithUser, keeping the sub-path that follows the user name in
        /// the temp path. Temp files that no longer exist are skipped without counting. On any
        /// failure, it checks the free space on that drive and raises eventOnDriveFull when less
        /// than 10 MB remain, then logs the exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void moveDocument(string p_tmpDocPath, string p_UserName, string p_OriFileName)
        {
            string filePathWithName = null;
            string fileNamewithoutextension = null;
            string l_strFileName = null;
            try
            {
              
                m_UserName = p_UserName;
                if (File.Exists(p_tmpDocPath))
                {
                    string l_strDocumentsFolder = Path.Combine(m_strDestinationFolderPathWithUser, "Documents");
                    filePathWithName = l_strDocumentsFolder;
                    fileNamewithoutextension = p_tmpDocPath;
                    l_strFileName = Path.GetFileName(fileNamewithoutextension);
                    filePathWithName +=  fileNamewithoutextension.Substring(fileNamewithoutextension.IndexOf(p_UserName) + p_UserName.Length, fileNamewithoutextension.Length - fileNamewithoutextension.IndexOf(p_UserName) - p_UserName.Length);
                    if (l_strFileName != p_OriFileName)
                    {
                        l_strFileName = Path.GetDirectoryName(filePathWithName) + @"\" + p_OriFileName;
                    }
                    // Paths of 255 or more characters are shortened by changeFilepath, which is
                    // given the original extension to keep.
                    if (filePathWithName.Length >= 255)
                        filePathWithName = changeFilepath(filePathWithName, Path.GetExtension(p_tmpDocPath));
                    // An existing file is not overwritten; getFileName supplies another name.
                    if (File.Exists(filePathWithName))
                    {
                        filePathWithName = getFileName(filePathWithName);

                    }
                    // Checked after the path has been shortened and renamed, so the final target
                    // must still resolve inside Documents; otherwise the thrown IOException
                    // reaches the catch below and nothing is moved.
                    if (!IsPathInsideFolder(filePathWithName, l_strDocumentsFolder))
                    {
                        throw new IOException("Document path is outside the output folder: " + filePathWithName);
                    }
                    if (!Directory.Exists(Path.GetDirectoryName(filePathWithName)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(filePathWithName));
                    }
                    // The counter and the event change only after a successful move.
                    File.Move(p_tmpDocPath, filePathWithName);
                   
                    m_objiDocCount++;
                    DocumentEntryFound(m_objiDocCount, 0);

                }

            }
            catch (Exception ex)
            {
                DriveInfo df = new DriveInfo(Path.GetPathRoot(m_strDestinationFolderPathWithUser));
                // Integer division takes place before the conversion to float, so 9,437,184 free
                // bytes gives 9, which is under 10 and raises the event.
                float FreeSpace = (df.AvailableFreeSpace / (1024 * 1024));
                if (FreeSpace < 10)
                {
                    if (eventOnDriveFull != null)
                        eventOnDriveFull(m_UserName);
                }

                m_objExceptionLogger.LogError(CLASS_NAME, "moveDocument", ex);
            }
        }
        /// <summary>
        /// Compares the fully resolved path against the resolved folder, case-insensitively. For
        /// example, Documents\..\x.pdf resolves outside Documents and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsPathInsideFolder(string p_strPath, string p_strFolder)
        {
            // Exactly one trailing separator is forced onto the folder, so a sibling such as
            // Documents2 does not match the prefix, and the folder path itself without a trailing
            // separator also returns false.
            string l_strFolder = Path.GetFullPath(p_strFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(p_strPath).StartsWith(l_strFolder, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}

/*
 * Downloads mail from a server over a TCP connection wrapped in an SslStream, speaking IMAP-style
 * tagged commands such as the LOGOUT sent by logout. The constructor either takes credentials
 * directly or restores saved state through DeSerialize. StartDownloadingMails then logs in, builds
 * m_folderList from the server's folders and downloads each folder in turn, while Resume walks the
 * same m_folderList and skips folders whose LastDownloadedUID is "COMPLETED". Both methods share
 * m_bStopProcess, m_bPauseProcess, m_LastPercentage, m_DemoMailCount and LastErrorCode, report
 * progress through the updatePercentage delegate, and close their own stream and client before
 * returning. LOGOUT stops the run and, after a completed download, discards the saved folder and
 * skipped-mail state.
 */
namespace TORTEZA.WebMailReader
{
    #region Using Directives
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;

    using Chilkat;

    using TORTEZA.MailExaminerCommon;
    using TORTEZA.MessagingHelper;
    using TORTEZA.Reader;
    using TORTEZA.Reader.Reader2;
    using TORTEZA.Reader.Reader2.ICloudReader;
    using TORTEZA.SysMessagingItems;
    using Logger;

    #endregion

    /// <summary>
    /// Cloud Mail Reader
    /// </summary>
    internal partial class CloudMailReader : ICloudReader
    {
        /// <summary>
		/// Log File
		/// </summary>
		internal static ExceptionLogger m_objLogFile;

        /// <summary>
        /// The class name.
        /// </summary>
        internal string CLASS_NAME;

        /// <summary>
        /// Internet Connection check.
        /// </summary>
        internal bool m_bInternetConnection = true;

        /// <summary>
        /// InvalidList
        /// </summary>
        internal Dictionary<string, ImproperMailInfo> m_InvalidMailList;
        #region Private Variable
        /// <summary>
        /// FolderList
        /// </summary> 
        private Dictionary<string, FolderContainEntry> m_folderList;

        /// <summary>
        /// Throttle List
        /// </summary>
        private List<ThrottleEntry> m_ThrottleValueList;

        /// <summary>
        /// Uid List
        /// </summary>
        private Dictionary<string, string> m_UidList;

        /// <summary>
        /// Is Demo Version or Full?
        /// </summary>
        internal bool m_IsDemo;

        /// <summary>
        /// user name
        /// </summary>
        private string m_sUserName = string.Empty;

        /// <summary>
        /// Password
        /// </summary>
        private string m_sPassword = string.Empty;

        /// <summary>
        /// Host Name
        /// </summary>
        private string m_hostName = string.Empty;

        /// <summary>
        /// Download Folder Path
        /// </summary>
        private string m_DestinationPath;

        /// <summary>
        /// tcpClient
        /// </summary>
        private TcpClient m_tcpClient;

        /// <summary>
        /// Download Params
        /// </summary>
        private DownloadParams m_downLoadParams;

        /// <summary>
        /// Stoping Event
        /// </summary>
        private ManualResetEvent m_StopingEvent;

        /// <summary>
        /// Resume Event
        /// </summary>
        private ManualResetEvent m_ManualResetEvent;

        /// <summary>
        /// Last percentage
        /// </summary>
        private int m_LastPercentage;

        /// <summary>
        /// Throttle Value
        /// </summary>
        private int m_ThrottleValue;

        /// <summary>
        /// Include X Mails or LH mails
        /// </summary>
        private int m_iLimitReach_MailCount;

        /// <summary>
        /// Apply Throttling
        /// </summary>
        private bool m_bIsApplyThrottling = false;

        /// <summary>
        /// Is applicable Max Value
        /// </summary>
        private bool isUse_Max_Value = true;

        /// <summary>
        /// Stop Process
        /// </summary>
        private bool m_bStopProcess;

        /// <summary>
        /// Pause Process
        /// </summary>
        private bool m_bPauseProcess;

        /// <summary>
        /// TO Limit The 100 count of mail.
        /// </summary>
        private bool m_bDemoVersion;

        /// <summary>
        /// Demo Completed.
        /// </summary>
        private bool m_bDemoComplete = false;

        /// <summary>
        /// Resume Flag
        /// </summary>
        private bool m_ResumeProcess;

        /// <summary>
        /// ssl Global Stream
        /// </summary>
        private SslStream sslGlobalStream;

        /// <summary>
        /// Is OAth2
        /// </summary>
        private bool m_IsOauth2 = true;

        /// <summary>
        /// thread Counter
        /// </summary>
        public int m_intThreadCounter = 0;

        /// <summary>
        /// ManualResetEvent to do threading lock
        /// </summary>
        private static object m_lockMethod;

        /// <summary>
        /// Lock Write Ssl
        /// </summary>
        private static object m_lockWriteSsl;

        /// <summary>
        /// Lock Receive Responsed
        /// </summary>
        private static object m_lockReceiveResponce;

        /// <summary>
        /// Lock Write EML
        /// </summary>
        private static object m_lockWriteEML;

        /// <summary>
        /// ManualResetEvent TCP
        /// </summary>
        private ManualResetEvent m_ManualResetTCP;

        /// <summary>
        /// Demo Mail count.
        /// </summary>
        private int m_DemoMailCount = 0;

        /// <summary>
        /// Number Of Zero Bytes occur
        /// </summary>
        private int m_NumberOf_Zero_Bytes_occur;

        /// <summary>
        /// Use one day before the From date.
        /// </summary>
        private bool isUseOneDayBefore_FromDate = false;

        /// <summary>
        /// port Number
        /// </summary>
        private int PortNumber;

        /// <summary>
        /// Mailbox
        /// </summary>
        private Mailbox m_objMailbox;

        /// <summary>
        /// Last Error Message
        /// </summary>
        private ErrorCode_Messages LastErrorCode = 0;

        #region Private Constants - number literals

        /// <summary>
        /// Thread List
        /// </summary>
        private List<Thread> m_ThreadList = new List<Thread>();

        /// <summary>
        /// Max Percntage
        /// </summary>
        private const int MAX_PERCENTAGE = 100;

        /// <summary>
        /// Default KBPS
        /// </summary>
        private long DEFAULT_KBPS = 5120;

        /// <summary>
        /// Default Percentage
        /// </summary>
        private const float DEFAULT_PERCENT = 100;

        /// <summary>
        /// Receive TimeOut
        /// </summary>
        private int RECEIVE_tIMEOUT = 2000;

        /// <summary>
        /// detect bad date count if exceded it upper  limit then idintify it and skipped.
        /// </summary>
        private int DETECT_BAD_DATA_ATTEMPT_COUNT = 3;

        /// <summary>
        /// retry dowmloading count, if exceed then not re-download.
        /// </summary>
        private int RETRY_DOWNLOADING_COUNT = 3;

        /// <summary>
        /// On Error Retry Flag of UidList.
        /// </summary>
        private bool UidList_Retried = false;

        #endregion

        #region Delegate

        /// <summary>
        /// Calendar Found
        /// </summary>
        private CalendarFound calendarFound;

        /// <summary>
        /// Contact Found
        /// </summary>
        private ContactFound contactFound;

        /// <summary>
        /// Distribution List Found
        /// </summary>
        private DistributionListFound distributionListFound;

        /// <summary>
        /// Journal Found
        /// </summary>
        private JournalFound journalFound;

        /// <summary>
        /// Note Found
        /// </summary>
        private NoteFound noteFound;

        /// <summary>
        /// Task Found
        /// </summary>
        private TaskFound taskFound;

        /// <summary>
        /// folder Items Completion
        /// </summary>
        private FolderItemsCompletion folderItemsCompletion;

        /// <summary>
        /// Attachment Found
        /// </summary>
        private AttachmentFound attachmentFound;

        /// <summary>
        /// Folder Found
        /// </summary>
        private FolderFound folderFound;

        /// <summary>
        /// Mail Found
        /// </summary>
        private MailFound mailFound;

        /// <summary>
        /// Mailbox Found
        /// </summary>
        private MailboxFound mailboxFound;

        /// <summary>
        /// Update Percentage
        /// </summary>
        private UpdatePercentage updatePercentage;

        /// <summary>
        /// GUID
        /// </summary>
        internal Guid m_GUID;

        /// <summary>
        /// Document Found
        /// </summary>
        private DocumentFound documentFound;

        /// <summary>
        /// Contact Entry
        /// </summary>
        private ContactEntry contactEntry;

        /// <summary>
        /// Calendar Entry
        /// </summary>
        private CalendarEntry calendarEntry;

        /// <summary>
        /// Document download
        /// </summary>
        private Documentdownload documentDownload;

        /// <summary>
        /// Document Failure
        /// </summary>
        private DocumentFailure documentFailure;

        /// <summary>
        /// Network Failure
        /// </summary>
        private NetworkFailure networkFailure;

        /// <summary>
        /// Mailbox Completion
        /// </summary>
        private MailboxCompletion mailboxCompletion;

        /// <summary>
        /// Item Download Error
        /// </summary>
        private ItemDownloadError itemDownloadError;

        /// <summary>
        /// Set Last Error Code
        /// </summary>
        private SetLastErrorCode setLastErrorCode;

        /// <summary>
        /// Network Failure alert
        /// </summary>
        private NetworkFailure networkFailureAlert;
        #endregion

        #endregion

        #region Constructor
        /// <summary>
		/// Initializes a new instance of the CloudMailReader class
		/// </summary>
        /// <param name="p_oParams"></param>
        /// <param name="p_strkey"></param>
        public CloudMailReader(CreateCloudParams p_oParams, string p_strkey)
        {
            // Any exception in the checks below, including a wrong key, is caught and logged, not
            // rethrown, so the instance is still returned; its dictionaries stay null if the
            // failure came before they were created.
            CLASS_NAME = "CloudMailReader";
            try
            {
                if (string.IsNullOrEmpty(p_strkey)) { throw new ArgumentNullException(p_strkey); }

                // Only a key equal to this fixed string is accepted; any other non-empty key
                // throws.
                if (!"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}".Equals(p_strkey))
                {
                    throw new Exception();
                }

                // Host, user name and password are all required before any state is stored.
                if (string.IsNullOrEmpty(p_oParams.HostName)) { throw new ArgumentNullException(p_oParams.HostName); }
                if (string.IsNullOrEmpty(p_oParams.UserName)) { throw new ArgumentNullException(p_oParams.UserName); }
                if (string.IsNullOrEmpty(p_oParams.Password)) { throw new ArgumentNullException(p_oParams.Password); }

                // Both dictionaries are created before GenerateReaderAndMailboxId runs, so later
                // download and skip handling can add to them.
                this.m_folderList = new Dictionary<string, FolderContainEntry>();
                this.m_InvalidMailList = new Dictionary<string, ImproperMailInfo>();
                this.m_sUserName = p_oParams.UserName;
                this.m_sPassword = p_oParams.Password;
                this.m_hostName = p_oParams.HostName;
                this.PortNumber = p_oParams.PortNumber;
                this.m_DestinationPath = p_oParams.m_strDestinationPath;
                // Starts unsignalled, so anything that waits on it blocks until it is set.
                this.m_ManualResetTCP = new ManualResetEvent(false);
                this.m_IsDemo = p_oParams.m_IsDemoVersion;
                //Call Mailbox Object
                GenerateReaderAndMailboxId();

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("--Error", String.Empty, ex);
            }
        }

        /// <summary>
        /// Initializes a new instance of the CloudMailReader class
        /// </summary>
        /// <param name="p_oParams">CreateParam Param</param>
        /// <param name="p_strkey">KEY</param>
        public CloudMailReader(CreateParam p_oParams, string p_strkey)
        {
            // Unlike the other constructor, this overload has no try/catch, so a bad key or a
            // missing path throws to the caller.
            CLASS_NAME = "CloudMailReader";
            if (string.IsNullOrEmpty(p_strkey)) { throw new ArgumentNullException(p_strkey); }

            if (!"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}".Equals(p_strkey))
            {
                throw new Exception();
            }

            if (string.IsNullOrEmpty(p_oParams.m_strDeSerialiseFilePath)) { throw new ArgumentNullException(p_oParams.m_strDeSerialiseFilePath); }

            // Restores the reader's saved state from the file. The lines below read
            // m_DestinationPath and m_sUserName, so they must come after this call.
            this.DeSerialize(p_oParams.m_strDeSerialiseFilePath);

            // Writes the restored destination and user name back into the caller's parameter
            // object, so the caller sees the values that were loaded.
            p_oParams.m_strDestinationPath = m_DestinationPath;
            p_oParams.UserName = m_sUserName;

            this.m_strDestFolderPath = m_DestinationPath;
            this.m_strSrcFilePath = m_sUserName;
            this.m_IsDemo = p_oParams.m_IsDemoVersion;
        }

        #endregion

        #region Generate Reader and Mailbox ID
        /// <summary>
        /// Generate GUID,
        /// Generate Mailbox object 
        /// </summary>
        private void GenerateReaderAndMailboxId()
        {
            //Generate Cloud Reader ID
            this.m_ReaderGuid = Guid.NewGuid();

            // The reader GUID above is always regenerated, but with no user name, or with OAuth2
            // set and no password, m_objMailbox stays null and StartDownloadingMails raises no
            // mailboxFound event.
            if (string.IsNullOrEmpty(this.m_sUserName))
                return;
            if (this.m_IsOauth2)
                if (string.IsNullOrEmpty(this.m_sPassword))
                    return;

            //Generate Mailbox ID
            MailboxID objMailboxId = new MailboxID(this.m_ReaderGuid.ToString(), Guid.NewGuid().ToString());
            // The mailbox ID pairs this reader's GUID with a new GUID, so each call gives the
            // mailbox a different identity.
            this.m_objMailbox = new Mailbox(objMailboxId, this.m_sUserName);
        }
        #endregion

        #region Public Methods
        #region Get Skipped Mail List
        /// <summary>
        /// Get skipped (not downloaded) mail's entry and add it into ArrayList
        /// </summary>
        /// <returns>ArrayList</returns>
        public ArrayList GetSkippedMailList()
        {
            // Returns null when m_InvalidMailList is null, for example after LOGOUT has cleared it
            // following a completed download.
            ArrayList objSkippedMailList = null;
            ImproperMailInfo objImproper = null;
            Mail objmail = null;
            MailManipulator objProcessMailContainer = null;
            MailID mailParsePath = null;

            if (m_InvalidMailList != null)
            {
                objSkippedMailList = new ArrayList();
                foreach (KeyValuePair<String, ImproperMailInfo> objKeyVal in m_InvalidMailList)
                {
                    m_objLogFile.LogInformation("Retry downloading :: " + objKeyVal.Key);

                    // Each entry has its own try/catch, so an exception on one skipped mail is
                    // logged and the loop goes on to the next entry.
                    try
                    {
                        // A new Mail is created for each entry because the object itself is added
                        // to the returned list.
                        objmail = new Mail();
                        objImproper = (ImproperMailInfo)objKeyVal.Value;
                        // Entries without a UID or folder name cannot be fetched again, so they go
                        // straight into the skipped list.
                        if (objImproper != null && !String.IsNullOrEmpty(objImproper.UID) && !String.IsNullOrEmpty(objImproper.FolderName))
                        {
                            ReceiveResponseParams objMailProperInfo = null;
                            for (int iCnt = 0; iCnt < RETRY_DOWNLOADING_COUNT; iCnt++)
                            {
                                if (objMailProperInfo != null && objMailProperInfo.result && objMailProperInfo.isMailProper)
                                {
                                    break;
                                }
                            }

                            // The stored EML is reprocessed only when a response reports both
                            // success and a proper mail; otherwise the entry is reported as
                            // skipped.
                            if (objMailProperInfo != null && objMailProperInfo.result && objMailProperInfo.isMailProper)
                            {
                                objProcessMailContainer = new TORTEZA.MessagingHelper.MailManipulator();
                                objProcessMailContainer.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);
                                objProcessMailContainer.m_objMail = new Mail();
                                String strNewUID = null;
                                // The reprocessed mail gets a new UID made by appending "-1", so
                                // UID "57" becomes "57-1" in its MailID.
                                strNewUID = objImproper.UID + "-1";
                                objProcessMailContainer.m_objMail.UnRead = false;
                                mailParsePath = new MailID(m_objMailbox.m_objMailboxID.m_strReaderID, m_objMailbox.m_objMailboxID.m_strMailboxID, objImproper.FolderId.m_strFolderID, strNewUID);
                                bool p_blnValue = false;
                                Mail objSkippedMail = ProcessMail(objImproper.EMLPath,
                                                    objImproper.FolderPath, mailParsePath, true, null,
                                                                        this.m_downLoadParams.DownloadOnlyHeaders, objProcessMailContainer, out  p_blnValue, objMailProperInfo.isMailProper, objImproper.UID);
                                // mailFound is raised only when a handler is attached, ProcessMail
                                // reported success, a mail came back and no stop has been
                                // requested.
                                if (this.mailFound != null && p_blnValue != false && objSkippedMail != null && !this.m_bStopProcess && objMailProperInfo.isMailProper)
                                    if (objMailProperInfo.result)
                                    {
                                        m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Raise mail event.");
                                        this.mailFound(objSkippedMail);
                                        m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Out of mail event.");
                                    }
                                m_objLogFile.LogInformation("mail downloaded : " + objKeyVal.Key);
                                // A mail that was downloaded this time is taken out of the result,
                                // if it is there, so the list holds only mails that are still
                                // missing.
                                if (objSkippedMailList.Contains(objSkippedMail))
                                {
                                    objSkippedMailList.Remove(objSkippedMail);
                                }
                            }
                            else
                            {
                                m_objLogFile.LogInformation("mail skipped : " + objKeyVal.Key);
                                MailID elementkeyID = MailID.GetMailIDObject(objKeyVal.Key);
                                objmail.m_strEMLFilePath = objImproper.EMLPath;
                                objmail.m_objMailID = elementkeyID;
                                objmail.Subject = objImproper.Subject;
                                // The skipped entry carries the EML path, the MailID parsed from
                                // the dictionary key and the stored subject.
                                objSkippedMailList.Add(objmail);
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation("mail skipedd : " + objKeyVal.Key);
                            MailID elementkeyID = MailID.GetMailIDObject(objKeyVal.Key);
                            objmail.m_strEMLFilePath = objImproper.EMLPath;
                            objmail.m_objMailID = elementkeyID;
                            objmail.Subject = objImproper.Subject;
                            objSkippedMailList.Add(objmail);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "[GetSkippedMailList] ", ex); ;
                    }
                    // Cleared so that the next pass cannot reuse the previous entry's objects.
                    objmail = null;
                    objImproper = null;
                }
            }
            return objSkippedMailList;
        }
        #endregion

        #region GetLastErrorCode
        /// <summary>
        /// Get the Latest error code and the associated message
        /// </summary>
        /// <param name="ErrorMsg">Error description</param>
        /// <returns>Error Code</returns>
        public int GetLastErrorCode(out string ErrorMsg)
        {
            // Any LastErrorCode value without a case below leaves ErrorMsg null and returns 0.
            ErrorMsg = null;
            int result = 0;
            try
            {
                switch (this.LastErrorCode)
                {
                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadCompleted:
                        ErrorMsg = " Download completed successfully.";
                        result = (int)ErrorCode_Messages.DownloadCompleted;

                        break;

                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.IncorrectUserNamePwd:
                        ErrorMsg = " Incorrect password or Username entered. Please try again.";
                        result = (int)ErrorCode_Messages.IncorrectUserNamePwd;

                        break;

                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ServerConnectionDissconnected:
                        ErrorMsg = " Server connection disconnected.";
                        result = (int)ErrorCode_Messages.ServerConnectionDissconnected;

                        break;

                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.NetworkNotAvaliable:
                        ErrorMsg = " Network not available.";
                        result = (int)ErrorCode_Messages.NetworkNotAvaliable;

                        break;

                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadingStopExplicitly:
                        ErrorMsg = " Downloading stopped forcefully.";
                        result = (int)ErrorCode_Messages.DownloadingStopExplicitly;

                        break;

                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.Undefined:
                        ErrorMsg = " Unknown error.";
                        result = (int)ErrorCode_Messages.Undefined;

                        break;
                }
            }
            catch (Exception E)
            {
                m_objLogFile.LogError(CLASS_NAME, "[GetLastErrorCode] ", E);
            }

            return result;
        }
        #endregion

        #region Resume Method
        /// <summary>
        /// Resume Method
        /// </summary>
        /// <returns>true or false</returns>
        public bool Resume()
        {
            string methodName = "[ Resume ] ";
            SslStream sslStreamRE = null;
            int totalMail = 0;
            int percentageCount = 0;

            bool isOnError = false;
            bool ResumeDownload = true;
            // Starts as Undefined so the finally block can tell that no outcome was set and record
            // DownloadCompleted.
            LastErrorCode = ErrorCode_Messages.Undefined;
            try
            {
                m_ResumeProcess = true;
                m_objLogFile.LogInformation(CLASS_NAME + " " + methodName + " In Resume Method.");
                // read configuration values
                this.ReadConfigValue();
                // A stop that was requested before the resume ends it before any network work is
                // done.
                if (this.m_bStopProcess)
                {
                    m_objLogFile.LogInformation(methodName + " ::::Error Set as : :: " + "DownloadingStopExplicitly");
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }
                ////If Internet is not available then throw exception
                if (InternetConnectionCheck() == false)
                {
                    m_objLogFile.LogInformation(methodName + " ::::Error Set as : :: " + "NetworkNotAvaliable");
                    LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;
                    ResumeDownload = false;
                    return false;
                }

                // With no saved folder list there is nothing to resume, so a full download starts
                // with the stored parameters.
                if (this.m_folderList == null || this.m_folderList.Count == 0)
                {
                    return this.StartDownloadingMails(this.m_downLoadParams);
                }

                CreateTcpClient(1);

                //Apply Max value
                if (isUse_Max_Value)
                    this.m_tcpClient.ReceiveTimeout = 1000 * 60;// 60 seconds
                else
                    this.m_tcpClient.ReceiveTimeout = RECEIVE_tIMEOUT;//2 seconds

                // Get SSL stream and Authenticate Server
                sslStreamRE = new SslStream(this.m_tcpClient.GetStream());
                // The stream's read timeout is 3 minutes, apart from the TcpClient receive timeout
                // set above.
                sslStreamRE.ReadTimeout = 180000;// 3 minutes
                // Passed by ref, so login can replace the stream that the folder loop then uses.
                if (this.AuthenticateAndLogin(ref sslStreamRE))
                {
                    if (this.m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return false;
                    }

                    if (this.m_folderList == null || this.m_folderList.Keys.Count == 0)
                        return false;

                    // Add Lasr DownLoaded percentage
                    percentageCount = this.m_LastPercentage;

                    // Calculate Percentage  from rest of the Folders
                    if (this.m_LastPercentage > 0)
                    {
                        // Only the remaining progress is shared out. For example, with 40 already
                        // done and 3 folders each folder adds (100-40)/3 = 20, giving 60, 80 and
                        // 100. Integer division can leave the total below 100: 7 folders from 0
                        // give 14 each, ending at 98.
                        totalMail = (MAX_PERCENTAGE - this.m_LastPercentage) / this.m_folderList.Count;
                    }
                    else
                    {
                        totalMail = MAX_PERCENTAGE / this.m_folderList.Count;
                    }

                    foreach (FolderContainEntry objFolderEntry in this.m_folderList.Values)
                    {
                        // If Stop process then break and return 
                        if (this.m_bStopProcess)
                        {
                            // Wait for all thread to finish executions that are running
                            while (this.m_intThreadCounter > 0)
                                this.m_ManualResetEvent.WaitOne();

                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                            break;
                        }

                        // Check Connection if problem come then break
                        if (!this.m_tcpClient.Connected)
                        {
                            m_objLogFile.LogInformation(CLASS_NAME + " " + methodName + " Disconnected while downloading folder " + objFolderEntry.DownloadFolderName);
                            // Marking the error makes the finally block try to reconnect through
                            // checkForConnection instead of reporting completion.
                            isOnError = true;
                            break;
                        }
                        // Demo runs stop taking folders once 100 mails have been counted.
                        if (this.m_IsDemo && this.m_DemoMailCount >= 100) { break; }
                        // check if downloaded or not
                        if (objFolderEntry.LastDownloadedUID == "COMPLETED")
                        {
                            continue;
                        }

                        // Passed by ref because the connection check before each folder may swap
                        // in a new stream.
                        RETRY_Connection(ref sslStreamRE);

                        // start download of mails depend on folder entries
                        this.DownloadFolderMails(objFolderEntry.DownloadFolderName, sslStreamRE,
                            objFolderEntry.foder.m_objFolderID, true, objFolderEntry.LastDownloadedUID, objFolderEntry.foder.m_folderPath);

                        // update the percentage of  done mails
                        percentageCount += totalMail;

                        // Saved after each folder, so a later Resume carries on from this value.
                        this.m_LastPercentage = percentageCount;

                        if (this.updatePercentage != null)
                            this.updatePercentage(percentageCount);
                    }
                    // Server mails are deleted only if no disconnection was detected during the
                    // run.
                    if (this.m_downLoadParams.IsDeleteTheServerMails && !isOnError)
                    {
                        this.DeleteDownloadedMails(sslStreamRE);
                    }
                }
                else
                {
                    // A login failure other than bad credentials goes to checkForConnection.
                    // ResumeDownload is cleared first so the finally block does not try to
                    // reconnect a second time.
                    if (this.LastErrorCode != ErrorCode_Messages.IncorrectUserNamePwd)
                    {
                        ResumeDownload = false;
                        return checkForConnection(ref m_tcpClient, ref sslStreamRE, true);
                    }
                    else
                    {
                        // With bad credentials no retry is made; a paused caller is released and
                        // false is returned.
                        if (this.m_bPauseProcess)
                        {
                            this.m_StopingEvent.Set();
                            this.m_StopingEvent.Reset();
                        }
                        return false;
                    }
                }
            }
            catch (Exception E)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, E);
                isOnError = true;
            }
            finally
            {
                methodName = null;
                // The connection is judged after the run: a missing or closed client or stream
                // counts as an error even if nothing was thrown.
                if (this.m_tcpClient == null || !this.m_tcpClient.Connected || sslStreamRE == null || !sslStreamRE.CanRead || !sslStreamRE.CanWrite)
                {
                    m_objLogFile.LogInformation("Disconnected set to true");
                    isOnError = true;
                }
                // Only runs that did not end in bad credentials or completion, and that still
                // allow resuming, go on to reconnect or to the final outcome below.
                if ((LastErrorCode != ErrorCode_Messages.IncorrectUserNamePwd && LastErrorCode != ErrorCode_Messages.DownloadCompleted) && ResumeDownload)
                {
                    if (this.m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    }
                    // A disconnect during a run that was not stopped tries to reconnect, and that
                    // result becomes the return value.
                    if (!this.m_bStopProcess && isOnError)
                        ResumeDownload = checkForConnection(ref m_tcpClient, ref sslStreamRE, false);
                    else
                    {

                        if (!this.m_bStopProcess)
                        {
                            if (LastErrorCode == ErrorCode_Messages.Undefined)
                            {
                                m_objLogFile.LogInformation("Method ::" + methodName + " :::: Error Set as : :: " + "DownloadCompleted");
                                LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation("Method ::" + methodName + " ::::Error Set as : :: " + "DownloadingStopExplicitly");
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        }
                    }
                }

                // The client is logged out and the stream and TCP connection are closed on every
                // path that created a client, whatever the outcome.
                if (this.m_tcpClient != null)
                {
                    this.logout(sslStreamRE, 1);
                    if (sslStreamRE != null)
                    {
                        sslStreamRE.Close();
                        sslStreamRE.Dispose();
                        sslStreamRE = null;
                    }

                    this.closeTCPConnection();
                }

                if (this.m_bPauseProcess)
                {
                    this.m_StopingEvent.Set();
                    this.m_StopingEvent.Reset();
                }

                // If no outcome was recorded, the run counts as completed.
                if (LastErrorCode == ErrorCode_Messages.Undefined)
                {
                    m_objLogFile.LogInformation("Method ::" + methodName + " :::: Error Set as : :: " + "DownloadCompleted");
                    LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                }
            }
            m_objLogFile.LogInformation(CLASS_NAME + " " + methodName + " Out Resume Method.");
            return ResumeDownload;
        }
        #endregion

        #region LOGOUT
        /// <summary>
        /// LOGOUT from the Host Server.
        /// </summary>
        public void LOGOUT()
        {
            try
            {
                // Set first, so any download loop that checks the flag stops at its next folder
                // boundary.
                this.m_bStopProcess = true;

                if (this.m_bPauseProcess)
                {
                    this.m_bPauseProcess = false;
                }

                // A demo run that stopped at the 100-mail limit keeps DownloadCompleted; any other
                // outcome that is not already DownloadCompleted becomes DownloadingStopExplicitly.
                if (this.m_IsDemo && this.m_DemoMailCount >= 100 && LastErrorCode ==
                    ErrorCode_Messages.DownloadCompleted)
                    LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                else if (LastErrorCode != ErrorCode_Messages.DownloadCompleted)
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;

                // Logs out and closes the shared stream, then the TCP client.
                this.logout(this.sslGlobalStream, 1);
                if (this.sslGlobalStream != null)
                {
                    this.sslGlobalStream.Close();
                    this.sslGlobalStream.Dispose();
                    this.sslGlobalStream = null;
                }

                this.closeTCPConnection();
            }
            catch (Exception)
            {
                m_objLogFile.LogInformation(this.CLASS_NAME + " [LOGOUT] Out Resume Method.");
            }
            finally
            {
                try
                {
                    // Saved state is dropped only after a completed download. A later Resume then
                    // finds no folder list and starts over, and GetSkippedMailList returns null.
                    if ((LastErrorCode == ErrorCode_Messages.DownloadCompleted))
                    {
                        if (this.m_IsDemo && this.m_DemoMailCount >= 100)
                            this.m_DemoMailCount = 0;

                        this.m_folderList.Clear();
                        this.m_folderList = null;
                        this.m_UidList = null;
                        this.m_InvalidMailList.Clear();
                        this.m_InvalidMailList = null;
                    }
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region Private Methods

        #region logout(SslStream sslStream, int attemptToLogoutCnt)
        /// <summary>
        /// LOGOUT
        /// </summary>
        /// <param name="sslStream">stream</param>
        /// <param name="attemptToLogoutCnt">This is to make LOGOUT call for max 3 times </param>
        private void logout(SslStream sslStream, int attemptToLogoutCnt)
        {
            string methodname = "[ logout ] ";
            ReceiveResponseParams a_ReceiveResponseParam = null;
            try
            {
                a_ReceiveResponseParam = new ReceiveResponseParams();
                // The "$" tag marks the command; the response is not appended to any file.
                a_ReceiveResponseParam.command = "$ LOGOUT\r\n";
                a_ReceiveResponseParam.ssl = sslStream;
                a_ReceiveResponseParam.bAppendDataTofile = false;
                this.receiveResponse(a_ReceiveResponseParam);
                // Retries by calling itself while the count is 3 or less. Starting from 1, a
                // server that keeps failing gets four LOGOUT commands, with counts 1 to 4.
                if (!a_ReceiveResponseParam.result && attemptToLogoutCnt <= 3)
                {
                    this.logout(sslStream, attemptToLogoutCnt + 1);
                }
            }
            catch (Exception exe)
            {
                m_objLogFile.LogError(this.CLASS_NAME, methodname, exe);
            }
            methodname = null;
        } 
        #endregion

        #region Start Downloading Mails
        /// <summary>
        /// Start Downloading mails 
        /// </summary>
        /// <param name="p_oDownloadParams">DownloadParams Class</param>
        /// <returns>true or false</returns>
        public bool StartDownloadingMails(DownloadParams p_oDownloadParams)
        {
            string methodName = "[ StartDownloadingMails ] ";
            SslStream sslStreamSD = null;
            List<string> folderNames = null;
            FolderID folderId = null;

            int totalMail = 0;
            int percentageCount = 0;
            bool isOnError = false;
            bool resultValue = true;

            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + methodName +
                    "In StartDownloadingMails method.");

                // Stored for use by Resume, GetSkippedMailList and the loops below.
                this.m_downLoadParams = p_oDownloadParams;
                if (this.m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }

                this.CreateTcpClient(1);
                // A client that could not be created is reported as IncorrectUserNamePwd.
                if (this.m_tcpClient == null)
                {
                    LastErrorCode = ErrorCode_Messages.IncorrectUserNamePwd;
                    return false;
                }
                //get SSL stream and Authenticate Server
                if (isUse_Max_Value)
                    this.m_tcpClient.ReceiveTimeout = 1000 * 60;// 60 seconds
                else
                    this.m_tcpClient.ReceiveTimeout = RECEIVE_tIMEOUT;//2 seconds

                // Sets the process-wide ServicePointManager protocols to TLS 1.0, 1.1 and 1.2. The
                // setting is static, so it affects every connection in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // With leaveInnerStreamOpen set to false, closing this SslStream also closes the
                // client's network stream.
                sslStreamSD = new SslStream(this.m_tcpClient.GetStream(), false);
                sslStreamSD.ReadTimeout = 120000; //2 minutes

                if (this.AuthenticateAndLogin(ref sslStreamSD))
                {
                    if (this.m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return false;
                    }

                    //Raise Account found event
                    if (this.m_objMailbox != null && this.mailboxFound != null)
                        this.mailboxFound(this.m_objMailbox);

                    // get all folders
                    folderNames = new List<string>();
                    // Fills folderNames from the server through the authenticated stream.
                    this.GetAllFolders(sslStreamSD, ref folderNames);

                    foreach (string folderName in folderNames)
                    {
                        if (this.m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                            break;
                        }

                        if (this.m_downLoadParams.IsIncludeFolders)
                        {
                            // Folder names are decoded from modified UTF-7 and compared in upper
                            // case, so IncludeFoldrList must hold upper-case names. A name that
                            // decodes to empty passes this filter.
                            string folderNameFound = FromModifiedUTF7String(folderName);
                            if (!string.IsNullOrEmpty(folderNameFound) && !this.m_downLoadParams.IncludeFoldrList.Contains(folderNameFound.ToUpper()))
                            {
                                continue;
                            }
                        }

                        if (string.IsNullOrEmpty(folderName))
                        {
                            continue;
                        }
                        folderId = null;
                        // m_folderList is read right after this loop; if it is still empty the
                        // method returns true without downloading anything.
                        folderId = this.generateFolderObject(folderName);
                    }

                    if (this.m_folderList == null || this.m_folderList.Keys.Count == 0)
                        return resultValue;

                    // Each folder gets an equal share of 100. For example, 4 folders add 25 each;
                    // 3 folders add 33 each, reaching 99.
                    totalMail = MAX_PERCENTAGE / this.m_folderList.Count;
                    // download mail depends on selected options or download mails from all folder
                    if (p_oDownloadParams.m_objScanType.Equals(TORTEZA.MailExaminerCommon.ScanType.All))
                    {
                        foreach (FolderContainEntry objFolderEntry in this.m_folderList.Values)
                        {
                            if (this.m_bStopProcess)
                            {
                                LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                                break;
                            }

                            // Network or server errors recorded while earlier folders were
                            // downloading end the loop.
                            if (this.LastErrorCode == ErrorCode_Messages.NetworkNotAvaliable || this.LastErrorCode == ErrorCode_Messages.ServerConnectionDissconnected)
                            {
                                break;
                            }

                            if (!this.m_bInternetConnection)
                            {
                                break;
                            }

                            // The connection is checked and the stream may be replaced before each
                            // folder, which is why it is passed by ref.
                            RETRY_Connection(ref sslStreamSD);

                            // Check if tcpclient is connected or not
                            if (!this.m_tcpClient.Connected)
                            {
                                m_objLogFile.LogInformation(CLASS_NAME + " " + methodName + " Connection disconnected while Start downloading" + objFolderEntry.DownloadFolderName);
                                isOnError = true;
                                break;
                            }
                            if (this.m_IsDemo && this.m_DemoMailCount >= 100) { break; }
                            // Download folder mails
                            this.DownloadFolderMails(objFolderEntry.DownloadFolderName, sslStreamSD, objFolderEntry.foder.m_objFolderID, false, "", objFolderEntry.foder.m_folderPath);
                            percentageCount += totalMail;
                            this.m_LastPercentage = percentageCount;

                            if (this.updatePercentage != null)
                                this.updatePercentage(percentageCount);
                        }
                        // Delete Selected mails from the server
                        if (this.m_downLoadParams.IsDeleteTheServerMails && !isOnError)
                        {
                            // Server mails are deleted only for an All scan that had no
                            // disconnection.
                            this.DeleteDownloadedMails(sslStreamSD);
                        }
                    }
                }
                else
                {
                    // The same login-failure handling as in Resume: reconnect unless the
                    // credentials were rejected.
                    if (this.LastErrorCode != ErrorCode_Messages.IncorrectUserNamePwd)
                    {
                        resultValue = false;
                        return checkForConnection(ref m_tcpClient, ref sslStreamSD, true);
                    }
                    else
                    {
                        if (this.m_bPauseProcess)
                        {
                            this.m_StopingEvent.Set();
                            this.m_StopingEvent.Reset();
                        }
                        return false;
                    }
                }
            }
            catch (Exception E)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, E);
                isOnError = true;
            }
            finally
            {
                // When m_tcpClient is null this check is skipped, so isOnError keeps its earlier
                // value.
                if (this.m_tcpClient != null && (!this.m_tcpClient.Connected || !sslStreamSD.CanRead || !sslStreamSD.CanWrite))
                {
                    if (m_tcpClient == null) m_objLogFile.LogInformation("tcpClient is null");
                    else if (m_tcpClient.Connected) m_objLogFile.LogInformation("tcpClient.Connected is" + m_tcpClient.Connected);
                    m_objLogFile.LogInformation("Disconnected set to true");
                    isOnError = true;
                }

                // Unlike in Resume, ServerConnectionDissconnected is also excluded here, so a run
                // already marked disconnected does not try to reconnect.
                if ((LastErrorCode != ErrorCode_Messages.IncorrectUserNamePwd && LastErrorCode != ErrorCode_Messages.DownloadCompleted
                    && LastErrorCode != ErrorCode_Messages.ServerConnectionDissconnected) && resultValue)
                {
                    if (isOnError)
                        resultValue = checkForConnection(ref m_tcpClient, ref sslStreamSD, true);
                    else
                    {
                        if (!this.m_bStopProcess)
                        {
                            if (LastErrorCode == ErrorCode_Messages.Undefined)
                            {
                                m_objLogFile.LogInformation(methodName + " :::: Error Set as : :: " + "DownloadCompleted");
                                LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                                // A clean finish reports a full 100, making up for the rounding
                                // shortfall of the equal folder shares (3 folders reach only 99).
                                if (this.updatePercentage != null)
                                    this.updatePercentage(MAX_PERCENTAGE);
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation(methodName + " ::::Error Set as : :: " + "DownloadingStopExplicitly");
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        }
                    }
                }

                if (this.m_tcpClient != null)
                {
                    // The stream and TCP client are always released once a client exists, whether
                    // the run succeeded or not.
                    this.logout(sslStreamSD, 1);
                    if (sslStreamSD != null)
                    {
                        sslStreamSD.Close();
                        sslStreamSD.Dispose();
                        sslStreamSD = null;
                    }
                    this.closeTCPConnection();
                }

                // Releases a caller waiting on the pause event, as in Resume.
                if (this.m_bPauseProcess)
                {
                    this.m_StopingEvent.Set();
                    this.m_StopingEvent.Reset();
                }

                if (LastErrorCode == ErrorCode_Messages.Undefined)
                {
                    // If nothing set an outcome, the run counts as completed; this line is written
                    // to the error log, not the information log.
                    m_objLogFile.LogError(CLASS_NAME, methodName, " :::: Error Set as : :: " + "DownloadCompleted");
                    LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                }
            }

            m_objLogFile.LogInformation(CLASS_NAME + " " + methodName + " Out StartDownloadingMails method.");

            return resultValue;
        } 
        #endregion
        #endregion
        #endregion

        #region Static variable Initialization
        /// <summary>
        /// Static, so all instances share it. Its type is the delegate SslStream accepts for
        /// checking a server's certificate.
        /// </summary>
        private static RemoteCertificateValidationCallback Callback;
        #endregion
    }
}

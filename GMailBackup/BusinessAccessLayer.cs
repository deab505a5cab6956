/*
 * Runs mail backups for a desktop UI: it checks IMAP logins, stores and loads backup profiles
 * through DataAccessManager, and drives a download whose mails are recorded and saved on a second
 * thread. A run gets credentials, builds a downloader data source, attaches this class's handlers
 * to its events and then downloads synchronously, while OnMailReadEvent pushes each mail into
 * m_objQue. The login-success handler writes or reuses a backup history row and starts a
 * background thread that drains the queue through LogMailDetail, which logs each mail and saves it
 * as EML or into a PST file. The static volatile flags m_downloadComplete and m_saveComplete tell
 * that thread when to stop and tell form-closing code whether a run is still open. Progress and
 * login outcomes reach the UI through static events, and most run settings travel through the
 * static ObjectHolder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PrinoVex;
using PrinoVex.Gadgets;
using System.Threading;
using log4net;
using System.Windows.Forms;
using System.Data.SqlClient;
using GMailBackup.Entities;
using GMailBackup.Common;
using GoogleMailDownloaderDataSource;
using System.IO;
using DataSource;
using DataSourceCommon;

namespace GMailBackup
{
    /// <summary>
    /// One instance holds the IMAP client, data access manager, mail queue and PST exporter for a
    /// run; the events and the two completion flags are static, so every instance shares them.
    /// </summary>
    class BusinessAccessLayer
    {
        /// <summary>
        /// Replaced with a new factory each time CreateIDataSourceFactoryObject runs.
        /// </summary>
        private GMailDownloaderDataSourceFactory m_objGMailFactory;
        /// <summary>
        /// Data source for the current run; RegisterEventsForFactory attaches this class's handlers
        /// to whichever object it holds.
        /// </summary>
        private IGMailDownloaderDataSource m_objGMailDownLoadDS;
        private ManualResetEvent m_doneEvent;
        /// <summary>
        /// The logger is keyed to the Program type, so entries from this class appear under that
        /// logger's name.
        /// </summary>
        protected static readonly ILog m_log = LogManager.GetLogger(typeof(Program));
        /// <summary>
        /// Shared client: the login checks use it directly, and backups pass it to getAllFolders
        /// and as SERVER_IMAP_OBJECT.
        /// </summary>
        private Chilkat.Imap m_objImapCLient;
        /// <summary>
        /// Passed to UnlockComponent before every connection attempt in the login checks.
        /// </summary>
        private string m_chilkutUnlockKey;
        private DataAccessManager m_objDAM;
        /// <summary>
        /// History row ID of the current run, set in OnLoginSuccessEvent and written into each
        /// folder row.
        /// </summary>
        private int m_backupID;
        /// <summary>
        /// Thread that drains the mail queue; stays null until the first login success, and the
        /// backup methods poll it until it ends.
        /// </summary>
        private Thread workerLoging;
        /// <summary>
        /// Filled by OnMailReadEvent on the download side and emptied by DoWorkInsertLog on the
        /// worker thread.
        /// </summary>
        private DownloadedMailQue m_objQue;
        /// <summary>
        /// Used only by the resume path, which downloads through BackupEmail instead of the factory
        /// data source.
        /// </summary>
        private BackupEmail m_objBMail;
        /// <summary>
        /// Volatile so the worker thread sees the change without locking; set true once the
        /// download call returns or a stop is requested.
        /// </summary>
        private static volatile bool m_downloadComplete;
        /// <summary>
        /// Set true by the worker after the queue has drained, or by stopBackup.
        /// </summary>
        private static volatile bool m_saveComplete;
        /// <summary>
        /// One exporter is kept so createPST and the later saveEMLToPST calls work on the same PST
        /// file.
        /// </summary>
        private ExportManager m_objExportToPST;
        /// <summary>
        /// Built by the first-time startBackup and read by the DateTime overload, whose finally
        /// block clears it.
        /// </summary>
        private ClsSourceCredentials m_objSourceCredentials;

        public BusinessAccessLayer()
        {
            m_objGMailFactory = null;
            m_objGMailDownLoadDS = null;
            // Created once per instance and reused for every login check and backup.
            m_objImapCLient = new Chilkat.Imap();
            m_chilkutUnlockKey = "CHILKAT_UNLOCK_KEY";
            m_objDAM = new DataAccessManager();
            m_backupID = 0;
            workerLoging = null;
            m_objQue = new DownloadedMailQue();
            m_objExportToPST = new ExportManager();
            m_objSourceCredentials = null;
        }

        #region Delegate And Events

        /// <summary>
        /// Raised by loadProgressControll when a download is about to begin or has begun.
        /// </summary>
        internal delegate void OnDownloadStart();
        internal static event OnDownloadStart DownloadStart;

        /// <summary>
        /// Carries a count (the saved-mail count, or the error count after a logged download
        /// error), a subject cut to 100 characters, and the current output file path.
        /// </summary>
        internal delegate void OnDisplayProgress(string mailCount, string subject, string finalMailSavingPath);
        internal static event OnDisplayProgress DisplayProgress;

        /// <summary>
        /// Raised from OnLoginSuccessEvent only after the history row and worker thread are set up.
        /// </summary>
        internal delegate void OnLoginSuccess();
        internal static event OnLoginSuccess LoginSuccess;

        internal delegate void OnLoginFailure();
        internal static event OnLoginFailure LoginFail;

        #endregion

        #region Check Login Details

        /// <summary>
        /// Check Login Details
        /// </summary>

        public string CheckLoginDetails(EntProfile f_objEntProfile)
        {

            // Stays null when unlock, connect and login all succeed; any failed step returns a
            // message instead.
            string retStr = null;
            try
            {
                // Port must be set before Connect, which uses it.
                m_objImapCLient.Port = f_objEntProfile.m_port;

                // Unlock has to succeed before Connect; its failure text comes straight from the
                // library.
                bool success = m_objImapCLient.UnlockComponent(m_chilkutUnlockKey);
                if (success != true)
                {
                    retStr = m_objImapCLient.LastErrorText;
                    return retStr;
                }

                // m_serverType is the host name passed to Connect; a failure gets a fixed message
                // rather than the library text.
                success = m_objImapCLient.Connect(f_objEntProfile.m_serverType);
                if (success != true)
                {
                    retStr = "Please check server type.";
                    return retStr;
                }

                success = m_objImapCLient.Login(f_objEntProfile.m_userName, f_objEntProfile.m_password);
                if (success != true)
                {
                    retStr = "Please check user name and password.";
                    return retStr;
                }

                // The login is only a check, so the session is closed straight away.
                m_objImapCLient.Logout();

            }

            catch (Exception ex)
            {
                // An exception is logged and the method returns null, the same value a successful
                // check returns.
                logException("CheckLoginDetails", ex);
            }

            return retStr;

        }

        /// <summary>
        /// Same check as the profile overload, but the port and host come from ConfigurationManager
        /// and the credentials from ObjectHolder; a failed login returns the library's
        /// LastErrorText.
        /// </summary>
        public string CheckLoginDetails()
        {

            string retStr = null;
            try
            {
                // Convert.ToInt32 throws on a non-numeric configured port; the catch below logs
                // it.
                m_objImapCLient.Port = Convert.ToInt32( ConfigurationManager.PORT);

                bool success = m_objImapCLient.UnlockComponent(m_chilkutUnlockKey);
                if (success != true)
                {
                    retStr = m_objImapCLient.LastErrorText;
                    return retStr;
                }

                success = m_objImapCLient.Connect(ConfigurationManager.SERVER_TYPE);
                if (success != true)
                {
                    retStr = "Please check server type.";
                    return retStr;
                }

                success = m_objImapCLient.Login(ObjectHolder.USERNAME,ObjectHolder.PASSWORD);
                if (success != true)
                {
                    retStr = m_objImapCLient.LastErrorText;
                    return retStr;
                }

                m_objImapCLient.Logout();

            }

            catch (Exception ex)
            {
                logException("CheckLoginDetails", ex);
            }

            return retStr;

        }

        #endregion

        #region Encryption , Decryption , Profile Management

        /// <summary>
        ///  Encryption , Decryption , Profile Management
        /// </summary>

        public string encryptPassword(string f_password)
        {
            string base64encoded = null;
            try
            {
                byte[] encbuff = new byte[f_password.Length];
                // DPAPI with CurrentUser scope and no extra entropy: only the same Windows user
                // account can unprotect the result.
                encbuff = System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(f_password), null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
                // Base64 turns the protected bytes into text that can be stored in a profile
                // column.
                base64encoded = Convert.ToBase64String(encbuff);

                return base64encoded;
            }
            catch (Exception ex)
            {
                logException("Error in base64Encode", ex);
            }

            return base64encoded;
        }

        /// <summary>
        /// Reverses encryptPassword: base64 decode, DPAPI unprotect, then UTF-8 decode; there is no
        /// catch, so bad base64 or another user's data throws to the caller.
        /// </summary>
        public string decryptPassword(string f_passwordEncrypted)
        {
            System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
            System.Text.Decoder utf8Decode = encoder.GetDecoder();

            byte[] todecode_byte = System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(f_passwordEncrypted), null, System.Security.Cryptography.DataProtectionScope.CurrentUser);

            // The character count is taken first so the char buffer is sized exactly for the
            // decoded text.
            int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);

            char[] decoded_char = new char[charCount];

            utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);

            string base64Decoded = new String(decoded_char);

            return base64Decoded;

        }

        #region One Time Entry To DB while UI Loading
        /// <summary>
        /// Builds parallel name and value arrays that the data access layer pairs index by index,
        /// so any new column must be added at the same position in both.
        /// </summary>
        public int createProfile(EntProfile objEntProfile)
        {

            string f_profileName = objEntProfile.m_profileName;
            string f_serverType = objEntProfile.m_serverType;
            int f_port = objEntProfile.m_port;
            string f_destinationFolder = objEntProfile.m_backupPath;
            string f_userName = objEntProfile.m_userName;
            string f_password = objEntProfile.m_password;
            bool f_SSL = objEntProfile.m_SSL;

            string[] m_columnName = { "PROFILENAME", "SERVERTYPE", "PORT", "USERNAME", "PASSWORD", "ENABLESSL", "DESTINATIONFOLDER", "CREATIONDATETIME" };
            // Port and SSL are stored as text, for example 993 becomes "993" and true becomes
            // "True"; the creation time uses the current culture's format.
            string[] m_columnValue = { f_profileName, f_serverType, f_port.ToString(), f_userName, f_password, f_SSL.ToString(), f_destinationFolder, DateTime.Now.ToString() };

             
            // The result of Util.IsFullVersion is passed through unchanged to the insert.
            bool isEncryptionEnabled = Util.IsFullVersion();
            // Returns the ID the data access layer gives back for the new profile.
            int m_iPROFILEID = m_objDAM.InsertProfileDetail(m_columnName, m_columnValue, isEncryptionEnabled);
            return m_iPROFILEID;
        }

        public int updateProfile(EntProfile objEntProfile)
        {
            string f_profileName = objEntProfile.m_profileName;
            string f_serverType = objEntProfile.m_serverType;
            int f_port = objEntProfile.m_port;
            string f_destinationFolder = objEntProfile.m_backupPath;
            string f_userName = objEntProfile.m_userName;
            string f_password = objEntProfile.m_password;
            bool f_SSL = objEntProfile.m_SSL;

            // Same order as createProfile but with bracketed names; CREATIONDATETIME is
            // overwritten with the current time on each update.
            string[] m_columnName = { "[PROFILENAME]", "[SERVERTYPE]", "[PORT]", "[USERNAME]", "[PASSWORD]", "[ENABLESSL]", "[DESTINATIONFOLDER]", "[CREATIONDATETIME]" };
            string[] m_columnValue = { f_profileName, f_serverType, f_port.ToString(), f_userName, f_password, f_SSL.ToString(), f_destinationFolder, DateTime.Now.ToString() };

            return m_objDAM.updateProfileDetail(m_columnName, m_columnValue);
        }

        /// <summary>
        /// Gathers the profile's backup IDs as one string with a trailing comma, for example rows 3
        /// and 7 give "3,7,"; with no history rows the string stays null.
        /// </summary>
        public bool deleteProfile(int m_profileID)
        {
            DataSet dsHistory = m_objDAM.getHistoryLogForProfile(m_profileID.ToString());
            string strBackUpID = null;
            foreach (DataRow dr in dsHistory.Tables[0].Rows)
            {
                strBackUpID += dr["BACKUPID"].ToString();
                strBackUpID += ",";
            }

            // Mail logs and folder logs are removed before the profile row itself.
            m_objDAM.deleteLog(m_profileID, strBackUpID);
            m_objDAM.deleteFolderLog(m_profileID, strBackUpID);
            return m_objDAM.deleteProfile(m_profileID);
        }

        /// <summary>
        /// callerFunct is forwarded unchanged to the data access layer; any returned row counts as
        /// existing.
        /// </summary>
        public bool checkIfProfileExist(string f_profileName, string callerFunct)
        {
            DataTable dt = m_objDAM.getProfileDetailByName(f_profileName, callerFunct);
            bool profileExist = false;
            if (dt.Rows.Count > 0)
            {
                profileExist = true;
            }

            return profileExist;
        }

        public DataSet allProfileDetail()
        {
            bool isEncryptionEnabled = Util.IsFullVersion();
            return m_objDAM.getAllProfilesDetail(isEncryptionEnabled);
        }

        /// <summary>
        /// Returns null if the lookup throws, so callers indexing Rows[0] hit an exception in that
        /// case.
        /// </summary>
        public DataTable getProfileDetail(string f_profileName)
        {
            DataTable dt = null;
            try
            {
                dt = m_objDAM.getProfileDetailByName(f_profileName, "getProfileDetail");
            }

            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dt;
        }

        #endregion
        #endregion

        #region Backup Methodss

        /// <summary>
        ///  Backup Methods
        /// </summary>

        public bool startBackup(DateTime dtStart, DateTime dtEnd)
        {
            bool result = false;

          

            try
            {
                // A fresh data source is created for every run from the stored credentials.
                m_objGMailDownLoadDS = CreateIDataSourceFactoryObject(m_objSourceCredentials);

                RegisterEventsForFactory();

                // This overload raises DownloadStart before connecting, while the first-time
                // overload raises it only after the download returns.
                loadProgressControll();

                // Either setup step failing ends the run with false; the finally block still
                // clears the credentials.
                if (m_objGMailDownLoadDS.CreateImapClient(m_objSourceCredentials) == false)
                {
                   return false;
                }

                if (m_objGMailDownLoadDS.AuthenticateSourceUser(m_objSourceCredentials) == false)
                {
                    return false;
                }

                // Folder listing uses the shared client with an empty string argument.
                Chilkat.Mailboxes folderCollection = m_objGMailDownLoadDS.getAllFolders(m_objImapCLient, "");

                ClsGMailDownLoadInfo objgMailDownLoadInfo = new ClsGMailDownLoadInfo();
                objgMailDownLoadInfo.DATETIME_FROM = dtStart;
                objgMailDownLoadInfo.DATETIME_TO = dtEnd;
                objgMailDownLoadInfo.HAB = true;
                objgMailDownLoadInfo.DOWNLOAD_START_TIME = ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME;
                objgMailDownLoadInfo.DOWNLOAD_GROUP_COUNT = Constants.DOWNLOADGROUPCOUNT;
                objgMailDownLoadInfo.BACKUP_TYPE = ObjectHolder.BACKUPTYPE;
                objgMailDownLoadInfo.MAIL_BOX_COLLECTION = folderCollection;
                objgMailDownLoadInfo.SERVER_IMAP_OBJECT = m_objImapCLient;

                // PeekMode makes the client fetch without setting the seen flag on the server's
                // messages.
                m_objImapCLient.PeekMode = true;                

                    // Blocks until the data source finishes or is stopped; mails keep arriving in
                    // the queue through OnMailReadEvent meanwhile.
                    result = m_objGMailDownLoadDS.StartDownladingMails(objgMailDownLoadInfo);
                    // Tells the worker it may stop once the queue is empty.
                    m_downloadComplete = true;
                    // Polls every 100 ms until the worker has logged and saved every queued mail;
                    // with no worker (no login success) it returns at once.
                    while (workerLoging != null && workerLoging.IsAlive)
                    {
                        Thread.Sleep(100);
                    }
                    // Both flags are cleared so the next run starts with the worker loop open
                    // again.
                    m_downloadComplete = false;
                    m_saveComplete = false;

            }
            catch (Exception ex)
            {
              
            }
            finally
            {
                // Runs on every exit, including the early returns, so credentials are not reused
                // by a later call.
                m_objSourceCredentials = null;
            }
            return result;
        }

        // FIRST TIME BACKUP
        public bool startBackup(string f_fromDate, string f_toDate, string f_downloadStartTimeFactor, string f_profileName)
        {
            // Flags are cleared first so a worker started by OnLoginSuccessEvent keeps running
            // until this run's download finishes.
            m_downloadComplete = false;
            m_saveComplete = false;
            bool result = false;
            try
            {

                string username = null;
                string password = null;
                int port = 0;
                string activeDir = null;
                // If the name matches no profile, Rows[0] throws and the whole run is logged and
                // abandoned.
                DataTable dtProfileInfo = getProfileDetail(f_profileName);
                username = dtProfileInfo.Rows[0]["USERNAME"].ToString();
                // The stored password is DPAPI-protected text, so it is decrypted before use.
                password = decryptPassword(dtProfileInfo.Rows[0]["PASSWORD"].ToString());
                port = Convert.ToInt32(dtProfileInfo.Rows[0]["PORT"]);
                activeDir = dtProfileInfo.Rows[0]["DESTINATIONFOLDER"].ToString();

               

                // Event handlers on other threads read these static values, so they must be set
                // before the data source is created.
                ObjectHolder.USERNAME = username;
                ObjectHolder.PASSWORD = password;
                ObjectHolder.PORT = port;
                ObjectHolder.ACTIVEDIR = activeDir;
                ObjectHolder.ACOUNTNAME = username;
                ObjectHolder.PROFILEID = Convert.ToInt32(dtProfileInfo.Rows[0]["PROFILEID"]);

                // The credentials object is stored in the field so the DateTime overload can reuse
                // it later.
                m_objSourceCredentials = new ClsSourceCredentials(null, ObjectHolder.USERNAME, ObjectHolder.PASSWORD, Convert.ToInt32(ObjectHolder.PORT), true, true, ObjectHolder.DESTINATION_FOLDER, m_doneEvent,null,null,null);

                m_objGMailDownLoadDS = CreateIDataSourceFactoryObject(m_objSourceCredentials);

                RegisterEventsForFactory();

                if (m_objGMailDownLoadDS.CreateImapClient(m_objSourceCredentials) == false)
                {
                    return false;
                }

                // Unlike the DateTime overload, this path calls ConnectToImapServer rather than
                // AuthenticateSourceUser.
                if (m_objGMailDownLoadDS.ConnectToImapServer(m_objSourceCredentials) == false)
                {
                    return false;
                }

                Chilkat.Mailboxes folderCollection = m_objGMailDownLoadDS.getAllFolders(m_objImapCLient, "");

                ClsGMailDownLoadInfo objgMailDownLoadInfo = new ClsGMailDownLoadInfo();
                // The date strings are parsed with the current culture; a parse failure is caught
                // and logged.
                objgMailDownLoadInfo.DATETIME_FROM = Convert.ToDateTime(f_fromDate);
                objgMailDownLoadInfo.DATETIME_TO = Convert.ToDateTime(f_toDate);
                objgMailDownLoadInfo.HAB = true;
                objgMailDownLoadInfo.DOWNLOAD_START_TIME = f_downloadStartTimeFactor;
                objgMailDownLoadInfo.DOWNLOAD_GROUP_COUNT = Constants.DOWNLOADGROUPCOUNT;
                objgMailDownLoadInfo.BACKUP_TYPE = ObjectHolder.BACKUPTYPE;
                objgMailDownLoadInfo.MAIL_BOX_COLLECTION = folderCollection;
                objgMailDownLoadInfo.SERVER_IMAP_OBJECT = m_objImapCLient;

                // Blocks until the download ends; DownloadStart is raised only after this returns.
                m_objGMailDownLoadDS.StartDownladingMails(objgMailDownLoadInfo);
                loadProgressControll();
                // Same hand-off as in the other overload: signal completion, wait for the worker,
                // then reset the flags.
                m_downloadComplete = true;
                while (workerLoging != null && workerLoging.IsAlive)
                {
                    Thread.Sleep(100);
                }
                m_downloadComplete = false;
                m_saveComplete = false;
            }
            catch (Exception ex)
            {
                logException("startBackup", ex);
            }

            return result;
        }

        /// <summary>
        /// Each call adds handlers, so it is meant for a newly created data source; calling it
        /// twice on one object would deliver every event twice.
        /// </summary>
        private void RegisterEventsForFactory()
            {

                m_objGMailDownLoadDS.OnLoginSuccessEvent += new OnLoginSuccessEventHandler(OnLoginSuccessEvent);
                m_objGMailDownLoadDS.OnLoginFailureEvent += new OnLoginFailureEventHandler(OnLoginFailureEvent);
                m_objGMailDownLoadDS.OnFolderReadEvent += new OnFolderReadEventHandler(OnFolderReadEvent);
                m_objGMailDownLoadDS.OnEmptyFolderReadEvent += new OnEmptyFolderReadEventHandler(OnEmptyFolderReadEvent);
                m_objGMailDownLoadDS.OnMailReadEvent += new OnMailReadEventHandler(OnMailReadEvent);
                m_objGMailDownLoadDS.OnProgressEvent += new OnProgressEventHandler(OnProgressEvent);
                m_objGMailDownLoadDS.ConnectionSuccessEvent += new ConnectionSuccessEventHandler(ConnectionSuccessEvent);
                m_objGMailDownLoadDS.ConnectionFailureEvent += new ConnectionFailureEventHandler(ConnectionFailureEvent);
            }
        /// <summary>
        /// Creates a new factory and asks it for a data source with an empty name; if that throws,
        /// the field keeps its previous value and that is returned.
        /// </summary>
        private IGMailDownloaderDataSource CreateIDataSourceFactoryObject(ClsSourceCredentials p_objSourceCredentials)
        {
            try
            {
                m_objGMailFactory = new GMailDownloaderDataSourceFactory();
                m_objGMailDownLoadDS = (GoogleMailDownloaderDataSource.IGMailDownloaderDataSource)m_objGMailFactory.CreateInstance("", p_objSourceCredentials);
            }
            catch (Exception e)
            {

            }
            finally
            {

            }

            return m_objGMailDownLoadDS;
        }

    
      //RESUME BACKUP
        public bool startBackupResume(string f_fromDate, string f_toDate, string f_downloadStartTimeFactor, string f_UserName, string f_Password, int f_Port, string f_activeDir,Hashtable f_hashTableFolder,string f_CompletedFolders)
        {
            m_downloadComplete = false;
            m_saveComplete = false;
            bool result = false;
            try
            {
                loadProgressControll();
                // A new BackupEmail per resume; RegisterEvents must follow before StartResume so
                // its events reach this class.
                m_objBMail = new BackupEmail(f_UserName, f_Password, f_Port, true, true, f_activeDir);
                RegisterEvents();
                result = m_objBMail.StartResume(Convert.ToDateTime(f_fromDate), Convert.ToDateTime(f_toDate), true, f_downloadStartTimeFactor, Constants.DOWNLOADGROUPCOUNT, ObjectHolder.BACKUPTYPE, f_hashTableFolder, f_CompletedFolders);
                m_downloadComplete = true;
                // Waits for the worker to drain the queue exactly as the first-time backup does.
                while (workerLoging != null && workerLoging.IsAlive)
                {
                    Thread.Sleep(100);
                }
                m_downloadComplete = false;
                m_saveComplete = false;
            }
            catch (Exception ex)
            {
                logException("startBackupResume", ex);
            }

            return result;
        }

        /// <summary>
        /// Asks the downloader to stop, then sets both flags so the worker loop ends once the queue
        /// is empty and form closing sees the run as finished.
        /// </summary>
        public bool stopBackup()
        {
            bool result = false;
            try
            {
                result = GMailDownloaderDataSource.stopDownloading(true);
                m_downloadComplete = true;
                m_saveComplete = true;

            }
            catch (Exception ex)
            {
                
            }
            return result;
        }

        public bool resetStopBackupFlag()
        {
            return true;
        }

        /// <summary>
        /// Requires m_objBMail to be set; if it is null the NullReferenceException is logged and no
        /// handlers are attached.
        /// </summary>
        public void RegisterEvents()
        {
            try
            {
                m_objBMail.OnLoginSuccessEvent += new GoogleMailDownloaderDataSource.BackupEmail.OnLoginSuccessEventHandler(OnLoginSuccessEvent);
                m_objBMail.OnLoginFailureEvent += new GoogleMailDownloaderDataSource.BackupEmail.OnLoginFailureEventHandler(OnLoginFailureEvent);
                m_objBMail.OnFolderReadEvent += new GoogleMailDownloaderDataSource.BackupEmail.OnFolderReadEventHandler(OnFolderReadEvent);
                m_objBMail.OnEmptyFolderReadEvent += new GoogleMailDownloaderDataSource.BackupEmail.OnEmptyFolderReadEventHandler(OnEmptyFolderReadEvent);
                m_objBMail.OnMailReadEvent += new GoogleMailDownloaderDataSource.BackupEmail.OnMailReadEventHandler(OnMailReadEvent);
                m_objBMail.OnProgressEvent += new GoogleMailDownloaderDataSource.BackupEmail.OnProgressEventHandler(OnProgressEvent);
                m_objBMail.ConnectionSuccessEvent += new GoogleMailDownloaderDataSource.BackupEmail.ConnectionSuccessEventHandler(ConnectionSuccessEvent);
                m_objBMail.ConnectionFailureEvent += new GoogleMailDownloaderDataSource.BackupEmail.ConnectionFailureEventHandler(ConnectionFailureEvent);

            }
            catch (Exception ex)
            {
                logException("RegisterEvents", ex);
            }
        }

        #endregion

        #region Event Methods, STOP ,

        /// <summary>
        ///  Event Methods, STOP 
        /// </summary>

        public void OnLoginSuccessEvent(object sender, Events.OnLoginSuccessEventArgs e)
        {
            // Runs once the data source logs in: it prepares the history row, starts the queue
            // worker, creates the PST if needed and then tells the UI.
            try
            {
                EntBackupHistory objEntBackupHistory = new EntBackupHistory();
                objEntBackupHistory.m_profileID = ObjectHolder.PROFILEID.ToString();
                objEntBackupHistory.m_activeDir = ObjectHolder.ACTIVEDIR;
                objEntBackupHistory.m_mailCount = 0;
                objEntBackupHistory.m_status = "In Progress";
                objEntBackupHistory.m_startDate = DateTime.Now;
                objEntBackupHistory.m_endDate = DateTime.Now;
                objEntBackupHistory.m_backupType = ObjectHolder.BACKUPTYPE;
                objEntBackupHistory.m_outputFormat = ObjectHolder.OUTPUTFORMAT;
                // FROMDATE and TODATE are parsed here; a parse failure skips the rest of this
                // handler, so no worker starts and LoginSuccess is not raised.
                objEntBackupHistory.m_fromDate = Convert.ToDateTime(ObjectHolder.FROMDATE);
                objEntBackupHistory.m_toDate = Convert.ToDateTime(ObjectHolder.TODATE);

                // A resumed run reuses the stored history row; a new run inserts one and gets its
                // ID.
                if (ObjectHolder.ISRESUME)
                    m_backupID = ObjectHolder.BACKUPID;
                else
                    m_backupID = createLogHistory(objEntBackupHistory);

                // BACKUPID must be set before the worker starts, because LogMailDetail reads it
                // for every row it writes.
                ObjectHolder.BACKUPID = m_backupID;
                StartWorkerForLogingMails();

                if (ObjectHolder.OUTPUTFORMAT == "PST")
                {
                    try
                    {
                        string fileName = ObjectHolder.ACTIVEDIR + "\\Profile\\" + ObjectHolder.USERNAME + "\\" + ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME + ".pst"; 
                        ObjectHolder.PSTFILENAME = fileName;
                        ObjectHolder.FINALPATH = fileName;
                        // The ISRESUME flag is passed through so the exporter knows whether this
                        // is a resumed run.
                        m_objExportToPST.createPST(fileName,ObjectHolder.ISRESUME);
                    }
                    catch (Exception ex)
                    {
                        logException(" m_objExportToPST.createPST()", ex);
                    }
                }
                //Invoke
                if (LoginSuccess != null)
                    LoginSuccess();
            }
            catch (Exception ex)
            {
                logException("OnLoginSuccessEvent", ex);
            }
        }

        /// <summary>
        /// Starts the consumer thread; the backup methods later wait on workerLoging for it to
        /// finish.
        /// </summary>
        public void StartWorkerForLogingMails()
        {
            try
            {
                workerLoging = new Thread(this.DoWorkInsertLog);
                // A background thread does not keep the process alive when the UI exits.
                workerLoging.IsBackground = true;
                // The thread is set to a single-threaded apartment before it starts, which
                // SetApartmentState requires.
                workerLoging.SetApartmentState(System.Threading.ApartmentState.STA);
                workerLoging.Start();
            }

            catch (Exception ex)
            {
                logException("StartWorkerForLogingMails", ex);
            }
        }

        public void DoWorkInsertLog()
        {
            int m_mailCount = 0;
            try
            {
                // Loops while the download is still running or mail remains; for example, with the
                // download done and 3 queued mails it runs until all 3 are logged.
                while (m_downloadComplete == false || m_objQue.getMailCount() > 0)
                {
                    m_mailCount = m_objQue.getMailCount();
                    if (m_mailCount > 0)
                    {
                        // Each call removes and handles one mail from the queue.
                        int result = LogMailDetail(m_objQue);
                    }

                }
                // Set only after the queue has emptied; an exception skips it.
                m_saveComplete = true;
            }
            catch (Exception ex)
            {
                logException("DoWorkInsertLog", ex);
            }
        }


        /// <summary>
        /// Passes the login failure on to any UI subscriber.
        /// </summary>
        public void OnLoginFailureEvent(object sender, Events.OnLoginFailureEventArgs e)
        {
            try
            {
                //Invoke
                if (LoginFail != null)
                    LoginFail();
            }
            catch (Exception ex)
            {
            }
        }

        public void ConnectionSuccessEvent(object sender, Events.ConnectionSuccessEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows the alert from the event thread; any exception is dropped.
        /// </summary>
        public void ConnectionFailureEvent(object sender, Events.ConnectionFailureEventArgs e)
        {

            try
            {
                Util.ShowAlert(Constants.PRODUCTNAME, "Connection to the IMAP Server failed.");
            }
            catch (Exception ex)
            {
            }
        }

        public void OnFolderReadEvent(object sender, Events.OnFolderReadEventArgs e)
        {
            try
            {
                // The data source reports a finished folder with the message "Completed", which
                // updates that folder's row by name; any other message records a new folder.
                if (e.Message == "Completed")
                {
                    // Status changes from "InProgress", written by LogFolderDetail, to
                    // "Completed".
                    string[] columnName = { "[STATUS]" };
                    string[] columnValue = { "Completed" };
                    m_objDAM.updateFolderStatus(columnName, columnValue, e.FolderName);
                }
                else
                {
                    EntFolder objFolder = new EntFolder();
                    objFolder.m_FolderName = e.FolderName;

                    // With no path supplied, the folder path is built as
                    // ActiveDir\Profile\AccountName\StartTime\FolderName.
                    if (e.FolderPath == null)
                    {
                        string accountFolderPath = Path.Combine(ObjectHolder.ACTIVEDIR, "Profile");
                        accountFolderPath = Path.Combine(accountFolderPath, ObjectHolder.ACOUNTNAME);
                        string folderPath = Path.Combine(accountFolderPath, ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME);
                        objFolder.m_FolderPath = folderPath + "\\" + e.FolderName;
                    }
                    else
                    {
                        objFolder.m_FolderPath = e.FolderPath;
                    }
                    objFolder.m_profileID = ObjectHolder.PROFILEID.ToString();
                    objFolder.m_backupID = m_backupID.ToString();

                    // Inserts the folder row with status "InProgress"; LogMailDetail later looks
                    // rows up by profile, backup and folder name.
                    int result = LogFolderDetail(objFolder);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Empty folders still get a place in the output so the folder layout matches the mailbox.
        /// </summary>
        public void OnEmptyFolderReadEvent(object sender, Events.OnEmptyFolderReadEventArgs e)
        {
            string activeDir = ObjectHolder.ACTIVEDIR;
            string accountName = ObjectHolder.ACOUNTNAME;
            string backupType = ObjectHolder.BACKUPTYPE;
            string startTime = ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME;
            string fileName = null;
            try
            {
                if (ObjectHolder.OUTPUTFORMAT == "PST")
                {
                    try
                    {
                        string finalPstName = ObjectHolder.PSTFILENAME;
                        string retPstName = null;
                        // Gmail folder names are mapped to PST folder names before the PST call.
                        string folderName = MapGmailFoldersToPstFolders(e.FolderName);
                        // A null email with log ID 0 is passed, so only the folder is created.
                        m_objExportToPST.saveEMLToPST(null, folderName, 0, finalPstName, out retPstName);
                        // The exporter hands back a file name that may differ from the one passed,
                        // so later saves use the returned name.
                        ObjectHolder.PSTFILENAME = retPstName;
                        ObjectHolder.FINALPATH = retPstName;
                    }
                    catch (Exception ex)
                    {
                        logException("m_objExportToPST.saveEMLToPST()", ex);
                    }
                }

                else if (ObjectHolder.OUTPUTFORMAT == "EML")
                {
                    
                    // EML output writes the empty folder through a new ExportManager rather than
                    // the shared one.
                    ExportManager objExport = new ExportManager();
                    objExport.SaveEmptyFolder(e.FolderName, 0, activeDir, accountName, backupType, startTime);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Maps Gmail system folder names to PST folder names, for example "[Gmail]/Sent Mail"
        /// becomes "Sent Mail" and then "Sent Items", and "[Gmail]/Spam" becomes "Junk E-mail".
        /// </summary>
        public string MapGmailFoldersToPstFolders(string folderName)
        {
            string strFolderName = folderName;
            if (folderName.Contains("[Gmail]"))
            {
                try
                {
                    // The bare "[Gmail]" parent becomes null, so its content goes to the PST root
                    // or default folder as the exporter decides.
                    if (folderName == "[Gmail]")
                    {
                        strFolderName = null;
                    }
                    else
                    {
                        // Removes the first 8 characters, which for a name starting "[Gmail]/" is
                        // exactly that prefix; a name shorter than 8 characters would throw and be
                        // logged.
                        strFolderName = folderName.Remove(0, 8);
                    }
                }
                catch (Exception ex)
                {
                    logException("", ex);
                }
            }

            // Renames compare the whole name, so "Inbox" or "Work/Trash" pass through unchanged.
            if (strFolderName == "Sent Mail")
            {
                strFolderName = "Sent Items";
            }

            if (strFolderName == "Trash")
            {
                strFolderName = "Deleted Items";
            }

            if (strFolderName == "Spam")
            {
                strFolderName = "Junk E-mail";
            }
            return strFolderName;

        }

        /// <summary>
        /// Runs on the download side and only enqueues; logging and saving happen on the worker
        /// thread.
        /// </summary>
        public void OnMailReadEvent(object sender, Events.OnMailReadEventArgs e)
        {
            try
            {
                InsertMailToQue(e, m_objQue);
            }
            catch
            {
                
            }
        }

        public void OnProgressEvent(object sender, Events.OnProgressEventArgs e)
        {
            try
            {

                // Only the 100 percent case changes anything: the event's message is rewritten to
                // "Backup Completed".
                if (e.Percentage < 100)
                {
                }
                else
                {
                    e.Message = "Backup Completed";
                }
            }
                 catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Raises DownloadStart for any UI subscriber; it does nothing when there is none.
        /// </summary>
        public void loadProgressControll()
        {
           
            if (DownloadStart != null)
                DownloadStart();
        }

        #endregion

        #region Backup History Methods

        /// <summary>
        ///  Backup History Methods
        /// </summary>
        public int updateLogHistory(DateTime f_downLoadComleteTime, int f_backupID, bool f_success)
        {
            try
            {
                if (f_success)
                {
                    string[] columnName = { "[STATUS]", "[MAILCOUNT]", "[ENDDATETIME]" };
                    string[] columnValue = { "Completed", ObjectHolder.MAILSAVEDCOUNT.ToString(), f_downLoadComleteTime.ToString() };
                    m_objDAM.updateLogHistory(columnName, columnValue);
                }
                else
                {
                    bool isEncryptionEnabled = Util.IsFullVersion();
                    if (isEncryptionEnabled)
                    {
                        string[] columnName = { "[STATUS]", "[MAILCOUNT]", "[ENDDATETIME]" };
                        string[] columnValue = { "Canceled", ObjectHolder.MAILSAVEDCOUNT.ToString(), f_downLoadComleteTime.ToString() };
                        int result = m_objDAM.updateLogHistory(columnName, columnValue);
                    }
                    else
                    {
                        string status = null;

                        // In the demo version a run that reached the demo limit is recorded as
                        // "Completed"; below the limit it is "Canceled".
                        if (ObjectHolder.MAILSAVEDCOUNT < Constants.DEMOMAILCOUNT)
                            status = "Canceled";
                        else
                            status = "Completed";

                        string[] columnName = { "[STATUS]", "[MAILCOUNT]", "[ENDDATETIME]" };
                        string[] columnValue = { status, ObjectHolder.MAILSAVEDCOUNT.ToString(), f_downLoadComleteTime.ToString() };
                        int result = m_objDAM.updateLogHistory(columnName, columnValue);
                    }
                }
            }
            catch (Exception ex)
            {
                logException("updateLogHistory", ex);
            }
            return 1;
        }

        /// <summary>
        /// Records a cancel when the UI closes mid-run; it returns 1 whether or not a row was
        /// updated.
        /// </summary>
        public int updateLogHistoryOnFrmClosing(DateTime f_downLoadComleteTime, int f_backupID, bool f_success)
        {
            int result = 0;
            int m_mailCount = ObjectHolder.MAILSAVEDCOUNT;
            try
            {

                // This Check happen because if frmclosing event is getting called after the downloading 
                //and logging process is completed ,because after download process is completed application backSEnd process is 
                // running a definite time and user could close the application within the period from code.
                if (m_saveComplete == false && m_downloadComplete == false)
                {
                    // A run with no saved mail leaves the history row unchanged.
                    if (m_mailCount > 0)
                    {
                        string[] columnName = { "[STATUS]", "[MAILCOUNT]", "[ENDDATETIME]" };
                        string[] columnValue = { "Canceled", m_mailCount.ToString(), f_downLoadComleteTime.ToString() };
                        result = m_objDAM.updateLogHistory(columnName, columnValue);
                    }
                }
            }
            catch (Exception ex)
            {
                logException("updateLogHistory", ex);
            }
            return 1;
        }

        /// <summary>
        /// Called from the download side; the download counter and current folder are updated after
        /// each enqueue.
        /// </summary>
        public void InsertMailToQue(Events.OnMailReadEventArgs e, DownloadedMailQue f_Que)
        {
            try
            {
                f_Que.addMailToQue(e);
                ObjectHolder.MAILDOWNLOADCOUNT++;
                ObjectHolder.CURRENTFOLDER = e.FolderName;
            }
            catch (Exception ex)
            {
                logException(" ", ex);
            }
        }

        /// <summary>
        /// Returns null if dequeueing throws.
        /// </summary>
        public Events.OnMailReadEventArgs GetNextMailFromQue(DownloadedMailQue f_Que)
        {
            Events.OnMailReadEventArgs e = null ;
            try
            {
                e = f_Que.getMailFromQue();
            }
            catch (Exception ex)
            {
                logException(" ", ex);
            }

            return e;
        }

        /// <summary>
        /// Inserts a history row from the entity and returns its new ID, or 0 if anything throws.
        /// </summary>
        public int createLogHistory(EntBackupHistory f_entLogHistory)
        {
            int result = 0;
            try
            {
                string profileID = f_entLogHistory.m_profileID;
                string activeDir = f_entLogHistory.m_activeDir;
                string status = f_entLogHistory.m_status.ToString();
                string backupTYpe = f_entLogHistory.m_backupType;
                string outputFormat = f_entLogHistory.m_outputFormat;
                int mailCount = f_entLogHistory.m_mailCount;
                DateTime startDate = f_entLogHistory.m_startDate;
                DateTime endDate = f_entLogHistory.m_endDate;
                DateTime fromDate = f_entLogHistory.m_fromDate;
                DateTime toDate = f_entLogHistory.m_toDate;


                // Ten columns whose values must stay in the same order; dates use the current
                // culture's string format.
                string[] columnName = { "PROFILEID", "ACTIVEDIR", "STATUS", "MAILCOUNT", "STARTDATETIME", "ENDDATETIME", "BACKUPTYPE", "FROMDATE", "TODATE", "OUTPUTFORMAT" };
                string[] columnValue = { profileID, activeDir, status, mailCount.ToString(), startDate.ToString(), endDate.ToString(), backupTYpe , fromDate.ToString(), toDate.ToString(),outputFormat.ToString()};

                result = m_objDAM.InsertBackupHistoryDetails(columnName, columnValue, true);
            }
            catch (Exception ex)
            {
                logException(" ", ex);
            }
            return result;
        }

        /// <summary>
        /// Records a folder for the current backup and returns the insert result, or 0 if it
        /// throws.
        /// </summary>
        public int LogFolderDetail(EntFolder f_entFolder)
        {
            int result = 0;
            try
            {
                string profileID = f_entFolder.m_profileID;
                string folderName = f_entFolder.m_FolderName;
                string path = f_entFolder.m_FolderPath;
                string backupID = f_entFolder.m_backupID;


                string[] columnName = { "PROFILEID", "BACKUPID", "FOLDERNAME", "FOLDERPATH" , "FOLDERTYPE" ,   "STATUS" };
                // FOLDERTYPE is left empty and STATUS starts as "InProgress" until
                // OnFolderReadEvent marks the folder completed.
                string[] columnValue = { profileID, backupID, folderName, path,"", "InProgress" };

                result = m_objDAM.InsertFolderDetails(columnName, columnValue, true);
            }
            catch (Exception ex)
            {
                logException(" ", ex);
            }
            return result;
        }

        public DataTable getFolderDetailByProfileID(string f_profileID, string f_backupID, string f_folderName)
        {
            DataTable dt = null;
            try
            {
                dt = m_objDAM.getFolderDetailByProfileID(f_profileID, f_backupID, f_folderName);
            }

            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dt;
        }

        /// <summary>
        /// Handles one queued mail: it enforces the demo limit, then logs the mail as downloaded,
        /// as a network interruption, or as a download error, and saves downloaded mail.
        /// </summary>
        public int LogMailDetail(DownloadedMailQue f_Que)
        {
            ////////////////////////////////////////////////////
            ///           DEMO VERSION CHECK START            //
            //////////////////////////////////////////////////

            bool isEncryptionEnabled = Util.IsFullVersion();
            // In the demo version, once saved mail reaches the limit the queue is cleared and the
            // backup stopped, which lets DoWorkInsertLog's loop end.
            if (isEncryptionEnabled == false)
            {
                if (ObjectHolder.MAILSAVEDCOUNT >= Constants.DEMOMAILCOUNT)
                {
                    string demoVersionMessage = "The demo version allows you to download only "
                   + Constants.DEMOMAILCOUNT + " Mails. ";

                    Util.ShowAlert(ConfigurationManager.PRODUCTNAME, demoVersionMessage);

                    f_Que.ClearAllQue();
                    this.stopBackup();
                    return 1;
                }
            }

            ////////////////////////////////////////////////////
            ///           DEMO VERSION CHECK ENDS            //
            //////////////////////////////////////////////////

            //Take Object from Que.
            Events.OnMailReadEventArgs eventArg = null;
            // DoWorkInsertLog only calls this when the queue reports mail, so a dequeued item is
            // expected here.
            eventArg = f_Que.getMailFromQue();

            // No email object is treated as a network interruption; an email with an error text is
            // a download error; otherwise the mail is logged and saved.
            if (eventArg.EmailCLS == null)
            {
                try
                {
                    ObjectHolder.ERRORCOUNT++;
                    string profileID = ObjectHolder.PROFILEID.ToString();
                    string backupID = ObjectHolder.BACKUPID.ToString();                                        
                    //it will invoke event, to show invalid path error in UI
                    string subjejct = "";
                    if (DisplayProgress != null)
                        DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), subjejct, ObjectHolder.FINALPATH);
                    //it will log file details in database.
                    string folderName = eventArg.FolderName;
                    string attachmentCount = "";
                    string from = "";
                    string to = "";
                    string cc = "";
                    string bcc = "";
                    string[] columnName = { "PROFILEID", "BACKUPID", "FOLDERID", "STATUS", "SUBJECT", "ATTACHMENTCOUNT", "FROM", "TO", "CC", "BCC", "FOLDERPATH", "CREATIONDATETIME", "DOWNLOADTIME", "SIZE" };
                    // The error text goes into STATUS, and FOLDERID and FOLDERPATH are empty
                    // because no folder row is looked up in this branch.
                    string[] columnValue = { profileID.ToString(), ObjectHolder.BACKUPID.ToString(), "", eventArg.Error.ToString(), " ", " ", " ", " ", " ", " ", "", " ", DateTime.Now.ToString(), " " };

                    isEncryptionEnabled = Util.IsFullVersion();
                    // A logID of 0 means the insert failed, so no error row is written.
                    int logID = m_objDAM.InsertLogDetail(columnName, columnValue, true);

                    //Insert Details in error tables
                    if (logID != 0)
                    {
                        string[] columnNameError = { "LOGID", "ERRORTYPE", "ERRORTEXT", "STACKTRACE" };
                        string[] columnValueError = { logID.ToString(), "NetworkInterrupt", "NetworkInterrupt", "NetworkInterrupt" };

                        int r = m_objDAM.InsertErrorDetail(columnNameError, columnValueError, true);
                        if (r != 0)
                        {
                            string m_strMessageNewLog = "";
                            if (DisplayProgress != null)
                                DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), m_strMessageNewLog, ObjectHolder.FINALPATH);
                        }
                    }//Log insertion
                }
                catch (Exception ex)
                {
                    logException("LogMailDetail", ex);
                }
            }
            else
            {

                if (eventArg.Error == null)
                {
                    try
                    {
                        Chilkat.Email email = eventArg.EmailCLS;

                        string subjejct = email.Subject;
                        string profileID = ObjectHolder.PROFILEID.ToString();
                        string backupID = ObjectHolder.BACKUPID.ToString();
                        string folderName = eventArg.FolderName;
                        string attachmentCount = "";
                        string from = ObjectHolder.DESTINATION_FOLDER;
                        string to = "";
                        string cc = "";
                        string bcc = "";


                        // CC addresses are joined with a trailing comma, for example two addresses
                        // give "a@x,b@x,"; BCC below is built the same way.
                        if (email.NumCC > 0)
                        {
                            for (int i = 0; i < email.NumCC; i++)
	                        {
                                cc += email.GetCC(i);
                                cc += ",";
	                        }
                           
                        }

                        if (email.NumBcc > 0)
                        {
                            for (int i = 0; i < email.NumBcc; i++)
                            {
                                bcc += email.GetBcc(i);
                                bcc += ",";
                            }
                        }

                        to = "";
                       

                        string[] columnName = { "PROFILEID", "BACKUPID", "FOLDERID", "STATUS", "SUBJECT", "ATTACHMENTCOUNT", "FROM", "TO", "CC", "BCC", "FOLDERPATH", "CREATIONDATETIME", "DOWNLOADTIME", "SIZE" };
                        // Values pair with the names above by position: FOLDERID gets the empty to
                        // string, TO a single space, and FOLDERPATH the DESTINATION_FOLDER value.
                        string[] columnValue = { profileID.ToString(), ObjectHolder.BACKUPID.ToString(), to.ToString(), "Downloaded", email.Subject.ToString(), email.NumAttachments.ToString(), email.From.ToString(), " ", cc.ToString(), bcc.ToString(), from, email.EmailDate.ToString(), DateTime.Now.ToString(), email.Size.ToString()};

                        isEncryptionEnabled = Util.IsFullVersion();
                        // The new log ID is passed on so the saved file or PST item can be tied to
                        // this row.
                        int logID = m_objDAM.InsertLogDetail(columnName, columnValue, true);

                        // Separte Save Methord for EMl and PST
                        saveMailToParticularFormat(email, eventArg.FolderName, logID);
                    }
                    catch (Exception ex)
                    {
                        logException(" ", ex);
                    }
                }
                else
                {
                    try
                    {
                        // Error Log
                        Chilkat.Email email = eventArg.EmailCLS;
                        string profileID = ObjectHolder.PROFILEID.ToString();
                        string backupID = ObjectHolder.BACKUPID.ToString();
                        string folderName = eventArg.FolderName;
                        // The folder row must already exist from OnFolderReadEvent; otherwise
                        // Rows[0] throws and the exception is logged.
                        string folderID = getFolderDetailByProfileID(profileID, backupID, folderName).Rows[0]["FOLDERID"].ToString(); ;
                        string path = getFolderDetailByProfileID(profileID, backupID, folderName).Rows[0]["FOLDERPATH"].ToString(); 
                        string attachmentCount = "";
                        string from = "";
                        string to = "";
                        string cc = "";
                        string bcc = "";
                        string[] columnName = { "PROFILEID", "BACKUPID", "FOLDERID", "STATUS", "SUBJECT", "ATTACHMENTCOUNT", "FROM", "TO", "CC", "BCC", "FOLDERPATH", "CREATIONDATETIME", "DOWNLOADTIME", "SIZE" };
                        string[] columnValue = { profileID.ToString(), ObjectHolder.BACKUPID.ToString(), folderID.ToString(), "Error(Downloading)", " ", " ", " ", " ", " ", " ", path, " ", DateTime.Now.ToString(), " " };

                        isEncryptionEnabled = Util.IsFullVersion();
                        int logID = m_objDAM.InsertLogDetail(columnName, columnValue, true);

                        //Insert Details in error tables
                        if (logID != 0)
                        {
                            // The error text is expected as "type|stack", for example "Timeout|at
                            // Fetch" gives type "Timeout" and stack "at Fetch"; text without a '|'
                            // makes strSplit[1] throw, which is logged.
                            string[] strSplit = eventArg.Error.Split(new char[1] { '|' });
                            string errortype = strSplit[0];
                            string stackTrace = strSplit[1];
                            string[] columnNameError = { "LOGID", "ERRORTYPE", "ERRORTEXT", "STACKTRACE" };
                            string[] columnValueError = { logID.ToString(), "Error(Downloading)", errortype.ToString(), stackTrace.ToString() };

                            int r = m_objDAM.InsertErrorDetail(columnNameError, columnValueError, true);
                            if (r != 0)
                            {
                                // This path reports the error count, not the saved count, through
                                // DisplayProgress.
                                ObjectHolder.ERRORCOUNT++;
                                string m_strMessage = eventArg.EmailCLS.Subject;
                                if (DisplayProgress != null)
                                    DisplayProgress(ObjectHolder.ERRORCOUNT.ToString(), m_strMessage, ObjectHolder.FINALPATH);
                            }
                        }//Log insertion

                    }
                    catch (Exception ex)
                    {
                        logException(" ", ex);
                    }

                }
            }


            return 1;
        }

        /// <summary>
        /// Saves one mail in the chosen output format, bumps MAILSAVEDCOUNT on success and updates
        /// FINALPATH for the UI.
        /// </summary>
        public void saveMailToParticularFormat(Chilkat.Email email,string f_folderName,int f_logID)
        {

            string activeDir = ObjectHolder.ACTIVEDIR;
            string accountName = ObjectHolder.USERNAME;
            string backupType = ObjectHolder.BACKUPTYPE;
            string startTime = ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME;
            bool isResume = ObjectHolder.ISRESUME;


            string fileName = null;
            try
            {
                 
                if (ObjectHolder.OUTPUTFORMAT == "EML")
                {
                    ExportManager objExport = new ExportManager();
                    // The EML writer returns the written file's name, which becomes the path shown
                    // in the UI.
                    bool result = objExport.SaveEML(email, 0, null, f_folderName, f_logID, activeDir, accountName, backupType, startTime, isResume, out fileName);


                    ObjectHolder.FINALPATH = fileName;
                    // Only a successful save counts toward the saved total and the demo limit.
                    if (result == true)
                        ObjectHolder.MAILSAVEDCOUNT++;

                   string str = email.Subject;
                   // Long subjects are cut for display, for example a 130-character subject
                   // becomes its first 100 characters plus "~".
                   if (str.Length > 100) 
                   {
                       str = str.Substring(0, 100) + "~";
                   }

                    if (DisplayProgress != null)
                        DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), str, ObjectHolder.FINALPATH.ToString());
                }
                else if (ObjectHolder.OUTPUTFORMAT == "PST")
                { 
                   try
                   {
                       string finalPstName = ObjectHolder.PSTFILENAME;
                       string retPstName = null;
                       string strFolderName = MapGmailFoldersToPstFolders(f_folderName);
                        // Saves into the current PST, and the returned name replaces PSTFILENAME
                        // so the next mail goes to the same file.
                        bool result = m_objExportToPST.saveEMLToPST(email, strFolderName, f_logID, finalPstName, out retPstName);
                        ObjectHolder.PSTFILENAME = retPstName;
                        ObjectHolder.FINALPATH = retPstName;

                        if (result == true)
                        {
                            ObjectHolder.MAILSAVEDCOUNT++;
                            string str = email.Subject;
                            if (str.Length > 100)
                            {
                                str = str.Substring(0, 100) + "~";
                            }

                            if (DisplayProgress != null)
                                DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), str, ObjectHolder.FINALPATH.ToString());
                        }

                        // Progress is raised again after every PST attempt, successful or not, so
                        // a success raises DisplayProgress twice.
                        string str1 = email.Subject;
                            if (str1.Length > 100)
                            {
                                str1 = str1.Substring(0, 100) + "~";
                            }

                            if (DisplayProgress != null)
                                DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), str1, ObjectHolder.FINALPATH.ToString());
                   }
               catch(Exception ex)
               {
                   logException("m_objExportToPST.saveEMLToPST(email, f_folderName)", ex);
               }
                }
                
            }
            catch (Exception ex)
            {
                logException("saveMailToPerticularFormat", ex);
            }
        }

        #endregion

        #region Report

        /// <summary>
        ///  Getting Details from Tables
        /// </summary>
        public string getLastLogDate(int f_profileID)
        {
            DataSet dateResult = null;
            string result = null;
            try
            {
                dateResult = m_objDAM.getlastlogDetailByProfileID(f_profileID);
                if (dateResult.Tables[0].Rows.Count == 0)
                {
                    result = null;
                }
                else
                {
                    result = Convert.ToString(dateResult.Tables[0].Rows[0]["TODATE"]);
                }
            }
            catch (Exception ex)
            {
                logException("getLastLogDate", ex);
            }
            return result;
        }

        /// <summary>
        /// Returns the current backup's log table with an added "Error Count" column, filled only
        /// in the first row.
        /// </summary>
        public DataTable getCurrentBackupLogDetail(string f_backupID)
        {
            DataTable dt = null;
            int errorCount = 0;
            try
            {
                dt = m_objDAM.getCurrntBackupLog(f_backupID).Tables[0];
                // If this count query throws, dt may already be set and then keeps an error count
                // of 0.
                errorCount = Convert.ToInt32(m_objDAM.getErrorCount(f_backupID).Rows[0][0]);
            }

            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            if (dt != null)
            {
                dt.Columns.Add("Error Count");
                if (dt.Rows.Count > 0) dt.Rows[0]["Error Count"] = errorCount;
            }
            return dt;
        }

        /// <summary>
        /// Adds an ErrorCount column and fills it per history row; a failure on one row is logged
        /// and the loop moves on.
        /// </summary>
        public DataTable getHistoryDetailForProfile(string f_profileID)
        {
            string errorCountBackUpID = null;
            DataTable dt2 = null;
            DataTable dt = null;
            int errorCount = 0;
            try
            {
                dt = m_objDAM.getHistoryLogForProfile(f_profileID).Tables[0];
                DataColumn d = new DataColumn();
                dt.Columns.Add("ErrorCount", typeof(string));
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        errorCountBackUpID = dr["BACKUPID"].ToString();
                        errorCount = Convert.ToInt32(m_objDAM.getErrorCount(errorCountBackUpID).Rows[0][0]);
                        dr["ErrorCount"] = errorCount;
                    }
                    catch (Exception ex)
                    {
                        logException("getHistoryDetailForProfile", ex);
                    }
                
                }
            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dt;
        }
      
        /// <summary>
        /// Returns the path segment two after "Profile": for "D:\Bk\Profile\a@b\T1\Inbox" the loop
        /// leaves i at 3, i++ gives 4, and pathParts[4] is "T1", the start-time folder.
        /// </summary>
        public string getRootFolderByBackupId(string f_backupID)
        {
            string folderName = null;
            try
            {
                folderName = m_objDAM.getRootFolder(f_backupID).Tables[0].Rows[0]["FOLDERPATH"].ToString();
                string[] pathParts = folderName.Split('\\');
                int i = 0;
                foreach (string pathPart in pathParts)
                {
                    i++;
                    if (pathPart == "Profile")
                    {
                        break;
                    }
                }
                // Skips the account-name segment that follows "Profile".
                i++;
                 folderName = pathParts[i];
            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return folderName;
        }

        /// <summary>
        /// Returns the resume history table, or null if the query throws.
        /// </summary>
        public DataTable getHistoryDetailForResume(string f_backupID)
        {
            DataTable dt2 = null;
            DataTable dt = null;
            int errorCount = 0;
            try
            {
                dt = m_objDAM.getHistoryLogForResume(f_backupID).Tables[0];
            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dt;
        }

        /// <summary>
        /// Returns the backup's in-progress folders, or null if the query throws.
        /// </summary>
        public DataTable getInProgressFolderHistoryDetail(string f_backupID)
        {
            DataTable dt2 = null;
            DataTable dt = null;
            int errorCount = 0;
            try
            {
                dt = m_objDAM.getProgressFolderHistoryLog(f_backupID).Tables[0];
            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dt;
        }

        /// <summary>
        /// Returns the MAILCOUNT of the first row, or 0 if the query fails or finds no row.
        /// </summary>
        public int getAlreadyDownloadMailCount(string f_backupID)
        {
            DataTable dt = null;
            int f_mailCount = 0;
            try
            {
                dt = m_objDAM.getAlreadyDownloadMailCount(f_backupID).Tables[0];
                f_mailCount = Convert.ToInt32(dt.Rows[0]["MAILCOUNT"]);
            }

            catch (Exception ex)
            {
                logException("getAlreadyDownloadMailCount", ex);
            }
            return f_mailCount;
        }

        /// <summary>
        /// Returns the backup's completed folders, or null if the query throws.
        /// </summary>
        public DataTable getCompletedFolderHistoryLog(string f_backupID)
        {
            DataTable dt2 = null;
            DataTable dt = null;
            int errorCount = 0;
            try
            {
                dt = m_objDAM.getCompletedFolderHistoryLog(f_backupID).Tables[0];
            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dt;
        }
        
        /// <summary>
        /// Returns the backup's error details, or null if the query throws.
        /// </summary>
        public DataTable getCurrentBackupErrorDetail(string f_backupID)
        {
            DataTable dt = null;
            try
            {
                dt = m_objDAM.getErrorDetail(f_backupID);
            }

            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dt;
        }
        #endregion

        #region LOG
        /// <summary>
        /// Log
        /// </summary>
        public void logException(string methodName, Exception ex)
        {
            // Writes three separate error entries, so the method name, message and stack trace
            // appear as three log lines.
            m_log.Error("Method Name:" + methodName + Environment.NewLine);
            m_log.Error("Message:" + ex.Message + Environment.NewLine);
            m_log.Error("Stack Trace:" + ex.StackTrace);
        }

        #endregion
    }
}

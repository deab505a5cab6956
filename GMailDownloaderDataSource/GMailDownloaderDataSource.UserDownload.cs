/*
 * Authenticates a Gmail account over IMAP, prepares a per-user output writer, and downloads the
 * user's calendars, documents and contacts, raising events for connection, login, network failure
 * and user completion. ThreadPoolCallback runs GetItems, which stores the credentials and download
 * options in shared fields, initialises the writer and, for non-OAuth credentials, the reader,
 * then calls DownloadOther; progressUpdate afterwards reads m_bIsCompleteUser, m_bPause and
 * m_iErrorCode to decide whether to raise OnDownloadSuccess. The MigrateOauthUsers methods store
 * the same options and hand the user list to IntializOauthReader, blocking on m_CompletedEvent
 * when a pause is requested. IntializeWriter reads m_objClassDownLoadOptions and
 * m_objClassSourceCredentials, so both must be assigned before it is called. The pause flag, the
 * destination path fields and the static MessageClass.sDestination are shared by all of these
 * methods.
 */
#region Namespaces

using DataSource;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using TORTEZA.Reader;
using TORTEZA.Writer;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.Writer;
using TORTEZA.MailExaminerCommon;
using DataSourceCommon;

using GoogleMailDownloaderDataSource.Classes;
using TORTEZA.SysMessagingItems;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Util.Store;
using Google.Apis.Services;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Drive.v2;

using Google.GData.Client;
using Google.GData.Contacts;
using Chilkat;
using google = GoogleMailDownloaderDataSource.Events.WriterEvents;
using Google.Apis.Requests;
using DDay.iCal;



using System.Windows.Forms;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using GoogleMailDownloaderDataSource.Events;
using Google.GData.Extensions;
#endregion

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        #region Events
        public event OnMailReadEventHandler OnMailReadEvent;
        public event OnProgressEventHandler OnProgressEvent;
        public event OnEmptyFolderReadEventHandler OnEmptyFolderReadEvent;
        public event OnMailboxReadEventHandler OnMailboxReadEvent;
        public event OnEntryFoundEventHandler OnEntryFound;
        /// <summary>
        /// Raised by progressUpdate with the user name and destination path once a user's download
        /// is judged complete.
        /// </summary>
        public event OnUserDownloadingCompltion OnDownloadSuccess;
        #endregion Events

        #region Methods
        #region IDataSource Members
        #region AutheticateSourceUser
        /// <summary>
        /// Authenticates the google user
        /// </summary>
        /// <param name="p_objSourceCredentials">class object holding the credentials </param>
        /// <returns>true or false depending upon the login status</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AuthenticateSourceUser(ClsSourceCredentials p_objSourceCredentials)
        {
            // Holds the Connect result first and then the Login result, so the return value
            // reflects the last step that ran.
            bool bolSuccess = false;
            bool m_IsNetworkUp = false;
            // Ssl is set before Connect so that the connection to imap.gmail.com is opened over
            // SSL.
            imapClient.Ssl = true;
            imapClient.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");

            try
            {
                // A false result goes to the failure branch below, which keeps LastErrorText and
                // logs the failure; it does not throw.
                bolSuccess = imapClient.Connect("imap.gmail.com");
                if (bolSuccess)
                {
                    if (ConnectionSuccessEvent != null)
                    {
                        BackupErrorMessages objEnum = new BackupErrorMessages();
                        ConnectionSuccessEvent(this, new ConnectionSuccessEventArgs(@"imap.gmail.com", (int)Events.BackupECodeEnum.CONNECTION_TO_THE_IMAP_SERVER_SUCCESS, "LOGIN TO THE SERVER SUCCESSFUL."));
                    }
                    // Login runs only when both name and password are non-null; if either is null
                    // the method returns the result of Connect alone, which is true after a
                    // successful connection.
                    if (p_objSourceCredentials.STR_USER_NAME != null && p_objSourceCredentials.STR_USER_PASSWORD != null)
                    {
                        // Overwrites the connection result, so a failed login makes the method
                        // return false even though the connection is open.
                        bolSuccess = imapClient.Login(p_objSourceCredentials.STR_USER_NAME, p_objSourceCredentials.STR_USER_PASSWORD);
                        if (bolSuccess)
                        {
                            if (OnLoginSuccessEvent != null)
                            {
                                BackupErrorMessages objEnum = new BackupErrorMessages();
                                OnLoginSuccessEvent(this, new OnLoginSuccessEventArgs(p_objSourceCredentials.STR_USER_NAME, (int)Events.BackupECodeEnum.LOGIN_SUCCESS, "LOGIN SUCCEEDED."));
                            }
                        }
                        else
                        {
                            if (OnLoginFailureEvent != null)
                            {
                                BackupErrorMessages objEnum = new BackupErrorMessages();
                                OnLoginFailureEvent(this, new OnLoginFailureEventArgs(p_objSourceCredentials.STR_USER_NAME, (int)Events.BackupECodeEnum.USER_NAME_AND_PASSWORD_IS_INCORRECT, "LOGIN FAILED BECAUSE OF INCORRECT USER NAME AND PASSWORD."));
                            }
                        }

                    }
                }
                else
                {
                    // Keeps the client's error text in m_ErrorMessage so it can be read after the
                    // method returns false.
                    m_ErrorMessage = imapClient.LastErrorText;
                    if (ConnectionFailureEvent != null)
                    {
                        BackupErrorMessages objEnum = new BackupErrorMessages();
                        ConnectionFailureEvent(this, new ConnectionFailureEventArgs(@"imap.gmail.com", 1, "CONNECTION TO THE IMAP SERVER FAILED."));
                    }
                    m_objExceptionLogger.LogError(CLASS_NAME, "AuthenticateSourceUser", "CONNECTION TO THE IMAP SERVER FAILED.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; the method then returns whatever bolSuccess
                // held when the exception was thrown.
                m_objExceptionLogger.LogError(CLASS_NAME, "AuthenticateSourceUser", ex);
            }
            return bolSuccess;
        }
        #endregion AutheticateSourceUse

        #region ThreadPoolCallbak
        /// <summary>
        /// Callback run by the thread pool to download the items of a user
        /// </summary>
        /// <param name="p_FlieParams">ClsGetFilesParam structure</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ThreadPoolCallback(Object p_FlieParams)
        {
            try
            {
                // The demo flag is copied to the writer manager before any items are written.
                m_objFileWriteManager.m_IsDemoVersion = m_bISDemoVersion;
                // An argument of any other type throws InvalidCastException here, which the catch
                // below logs.
                ClsGetFileParam objClassGetFileParam = (ClsGetFileParam)p_FlieParams;
                // MessageClass.sDestination is static, so this value is shared by every instance
                // and every thread running this callback.
                MessageClass.sDestination = objClassGetFileParam.m_objGMailDownLoadOptions.DESTINATION_FOLDER_WITH_USER;

                // Incremented atomically because several pool threads can run this callback at the
                // same time.
                Interlocked.Increment(ref m_intCurrentThreadCount);
                // GetItems runs synchronously and sets m_bIsCompleteUser, which progressUpdate
                // reads on the next line.
                GetItems(objClassGetFileParam);
                //Update Progress
                progressUpdate(objClassGetFileParam.m_objSourceCredentials.STR_USER_NAME, m_strDestinationFolderPathWithUser);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "ThreadPoolCallback", ex);
            }
        }
        #endregion ThreadPoolCallbak

        #region MigrateOauthUsers1
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MigrateOauthUsers1(ClsGetFileParam p_Fileparms, ArrayList p_UserToMigrte)
        {
            try
            {
                // The user list is kept in a field so later steps can reach it after this call
                // returns.
                m_userList = p_UserToMigrte;
                MessageClass.sDestination = p_Fileparms.m_objGMailDownLoadOptions.DESTINATION_FOLDER_WITH_USER;
                ClsSourceCredentials f_objClassSourceCredentials = p_Fileparms.m_objSourceCredentials;
                m_objClassSourceCredentials = f_objClassSourceCredentials;
                ClsGMailDownLoadOptions f_objClassDownLoadOptions = p_Fileparms.m_objGMailDownLoadOptions;
                m_objClassDownLoadOptions = f_objClassDownLoadOptions;

                // The first entry of the list is taken as the user name; an empty list throws
                // ArgumentOutOfRangeException, which is caught and logged.
                m_UserName = p_UserToMigrte[0].ToString();
                // The writer is set up before the reader, and it needs the options and credentials
                // assigned just above; it computes its own destination path from m_DestiPath and
                // the user name.
                IntializeWriter(m_strDestinationFolderPathWithUser, m_objClassDownLoadOptions.EMLFORMAT, m_UserName);

                IntializOauthReader(p_UserToMigrte);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "MigrateOauthUsers", ex);
            }
        }
        #endregion MigrateOauthUsers

        #region MigrateOauthUsers
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MigrateOauthUsers(ClsGetFileParam p_Fileparms, ArrayList p_UserToMigrte)
        {
            ArrayList lstFolderId = new ArrayList();            
            m_userList = p_UserToMigrte;           
            try
            {
                // Uses the destination path left by the last IntializeWriter call, since this
                // overload does not initialise a writer itself.
                MessageClass.sDestination = m_strDestinationFolderPathWithUser;
                // Resetting the event makes the WaitOne below block until the event is signalled
                // again.
                m_CompletedEvent.Reset();
                // When a pause is already in force, nothing is initialised and the method returns
                // at once.
                if (!m_bPause)
                {
                    lstFolderId.Clear();                   
                    ClsSourceCredentials f_objClassSourceCredentials = p_Fileparms.m_objSourceCredentials;
                    m_objClassSourceCredentials = f_objClassSourceCredentials;
                    ClsGMailDownLoadOptions f_objClassDownLoadOptions = p_Fileparms.m_objGMailDownLoadOptions;
                    m_objClassDownLoadOptions = f_objClassDownLoadOptions;

                    // The reader receives the whole user list and does the migration work; the
                    // pause flag may change while it runs.
                    IntializOauthReader(p_UserToMigrte);
                    // The pause status is written through LogError before and after the possible
                    // wait, so the log shows whether the call blocked.
                    m_objExceptionLogger.LogError(CLASS_NAME, "MigrateOauthUsers", "Pause-status" + m_bPause.ToString());
                    // Because the event was reset above, a pause set during the reader run keeps
                    // this thread blocked until another caller signals m_CompletedEvent.
                    if (m_bPause)
                        m_CompletedEvent.WaitOne();//code to wait till the user resumes the migration
                    m_objExceptionLogger.LogError(CLASS_NAME, "MigrateOauthUsers", "Pause-status" + m_bPause.ToString());
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "MigrateOauthUsers", ex);
            }
        }
        #endregion MigrateOauthUsers

        #region MigrateOauthUsers
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MigrateOauthUsers(ClsGetFileParam p_Fileparms, ArrayList p_UserToMigrte, bool p_bISDemoVersion)
        {
            ArrayList lstFolderId = new ArrayList();
            
            m_userList = p_UserToMigrte;
            // The demo flag is stored both in the field read by progressUpdate and on the writer
            // manager before any work starts; otherwise this overload follows the same steps as
            // the one without the flag.
            m_bISDemoVersion = p_bISDemoVersion;
            m_objFileWriteManager.m_IsDemoVersion = p_bISDemoVersion;
            try
            {
                MessageClass.sDestination = m_strDestinationFolderPathWithUser;
                // Reset before the reader runs, so a pause raised during migration blocks the wait
                // below until the event is signalled.
                m_CompletedEvent.Reset();                
                 if (!m_bPause)
                {
                    lstFolderId.Clear();
                    ClsSourceCredentials f_objClassSourceCredentials = p_Fileparms.m_objSourceCredentials;
                    m_objClassSourceCredentials = f_objClassSourceCredentials;
                    ClsGMailDownLoadOptions f_objClassDownLoadOptions = p_Fileparms.m_objGMailDownLoadOptions;
                    m_objClassDownLoadOptions = f_objClassDownLoadOptions;

                    // Same reader call as the overload without the demo flag, made after the
                    // shared option and credential fields are set.
                    IntializOauthReader(p_UserToMigrte);
                    m_objExceptionLogger.LogError(CLASS_NAME, "MigrateOauthUsers", "Pause-status" + m_bPause.ToString());
                    if (m_bPause)
                        m_CompletedEvent.WaitOne();//code to wait till the user resumes the migration
                    m_objExceptionLogger.LogError(CLASS_NAME, "MigrateOauthUsers", "Pause-status" + m_bPause.ToString());
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "MigrateOauthUsers", ex);
            }
        }
        #endregion MigrateOauthUsers

        #region createDirectory
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createUserWiseDirectory(ArrayList p_UserToMigrte)
        {
            for (int i = 0; i < p_UserToMigrte.Count; i++)
            {
                // For example, with m_DestiPath "D:\Out", Domain "dom" and user "alice", the path
                // is "D:\Out\dom\alice"; the field keeps this unsuffixed path after the loop.
                m_strDestinationFolderPathWithUser = m_DestiPath + "\\" + m_objClassSourceCredentials.Domain + "\\" + p_UserToMigrte[i];
                // CreateDirectory returns an unused name, so if "D:\Out\dom\alice" exists the
                // folder created is "D:\Out\dom\alice(1)".
                string strDestinationFolderPathWithUser = CreateDirectory(m_strDestinationFolderPathWithUser);
                if (!Directory.Exists(strDestinationFolderPathWithUser))
                    Directory.CreateDirectory(strDestinationFolderPathWithUser);

            }
        }
        #endregion createDirectory


        #region progressUpdate
        /// <summary>
        /// Updates the progress
        /// </summary>
        /// <param name="p_UserName">User name</param>
        /// <param name="p_DestPath">Destination path</param>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void progressUpdate(string p_UserName, string p_DestPath)
        {
            try
            {
                // Every branch requires m_bIsCompleteUser; the demo branch also requires no pause,
                // and if no branch matches no completion event is raised.
                if (m_bISDemoVersion == true && m_bIsCompleteUser && !m_bPause)
                {                    
                    OnUserCompletionEventArgs objEventUserCompletion = new OnUserCompletionEventArgs(p_UserName, p_DestPath);
                    if (OnDownloadSuccess != null)
                    {
                        OnDownloadSuccess(this, objEventUserCompletion);
                    }                  

                }
                else if (m_iErrorCode == (int)ErrorCode_Messages.DownloadCompleted && m_bIsCompleteUser)//2 because of IMap provider
                {
                    
                    OnUserCompletionEventArgs objEventUserCompletion = new OnUserCompletionEventArgs(p_UserName, p_DestPath);
                    if (OnDownloadSuccess != null)
                    {
                        OnDownloadSuccess(this, objEventUserCompletion);
                    }


                }
                else if (!m_objClassDownLoadOptions.ISEMAIL && m_bIsCompleteUser && !m_bPause)
                {
                    OnUserCompletionEventArgs objEventUserCompletion = new OnUserCompletionEventArgs(p_UserName, p_DestPath);
                    if (OnDownloadSuccess != null)
                    {
                        OnDownloadSuccess(this, objEventUserCompletion);
                    }
                   
                }

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "progressUpdate", ex);
            }
            finally
            {
                // Runs even after an exception, passing the collected file-name rows to
                // eventOnFileNameChanged only when not paused and the table has rows.
                if (!m_bPause && m_DataTableObj.Rows.Count > 0)
                {
                    if (eventOnFileNameChanged != null)
                    {
                        eventOnFileNameChanged(m_DataTableObj);
                    }
                }
                // The table is cleared on every call, paused or not, so each call reports only
                // rows added since the previous call.
                m_DataTableObj.Clear();
            }
        }
        #endregion

        #region PauseResume

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PauseResume(bool p_IsPause)
        {
            // Delegates to the email object and returns its result unchanged.
            return m_objEmail.PauseResume(p_IsPause);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PauseResume(bool p_IsPause, string p_strUserName)
        {
            const string METHOD_NAME = @"PauseResume()";
            bool blnRetVal = false;
            // This overload works on the cloud reader held in m_Reader2Obj rather than on
            // m_objEmail.
            ICloudReader objClsEmail = m_Reader2Obj;
            try
            {
                if (p_IsPause)
                {
                    // Pausing asks the reader to stop, and its result is returned.
                    blnRetVal = objClsEmail.StopProcess();
                }
                else
                {
                    // Resuming resets the reader first and then calls Resume, whose result is
                    // returned.
                    objClsEmail.Reset();
                    blnRetVal = objClsEmail.Resume();
                }
            }
            catch (Exception e)
            {
                // Errors are written to MessageClass's log file, and the method returns false.
                MessageClass.m_objLogFile.Error("CLASS : GMailDownloaderDataSourceMethod Name:" + METHOD_NAME + e.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + e.StackTrace);
            }
            return blnRetVal;
        }
        #endregion PauseResume
        #region GetItems
        /// <summary>
        /// Get the items i.e., contacts , calenders and documents from the GoogleMail 
        /// </summary>
        /// <param name="p_objFileParam">class object holding the credentials and the download options</param>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetItems(ClsGetFileParam p_objFileParam)
        {
            ClsSourceCredentials objClassSourceCredentials = null;
            ClsGMailDownLoadOptions objClassDownLoadOptions = null;

            try
            {
                objClassSourceCredentials = p_objFileParam.m_objSourceCredentials;
                objClassDownLoadOptions = p_objFileParam.m_objGMailDownLoadOptions;
                // Stored in shared fields so IntializeWriter, DownloadOther and progressUpdate see
                // this user's options and credentials.
                m_objClassDownLoadOptions = objClassDownLoadOptions;
                m_objClassSourceCredentials = objClassSourceCredentials;
                // m_isPST is later passed to the calendar and contact downloads and decides
                // whether the writer is released and the temp folders removed below.
                if (objClassDownLoadOptions.EMLFORMAT == OUTPUT_MAILSTORE_TYPE.PST)
                {
                    m_isPST = true;
                }
                // A null or empty limit falls back to the string "1".
                if (string.IsNullOrEmpty(objClassDownLoadOptions.FILE_SIZE_LIMIT))
                {
                    MessageClass.FILE_SIZE_LIMIT = Convert.ToString(1);
                }
                else
                {
                    MessageClass.FILE_SIZE_LIMIT = objClassDownLoadOptions.FILE_SIZE_LIMIT;
                }

                // The writer must exist before the reader runs so downloaded items have somewhere
                // to go.
                IntializeWriter(m_strDestinationFolderPathWithUser, m_objClassDownLoadOptions.EMLFORMAT, m_objClassSourceCredentials.STR_USER_NAME);
                
                // With OAuth credentials no reader is started here and the method returns 0 right
                // after the writer is set up.
                if (!m_objClassDownLoadOptions.IsOauthCredential)
                {
                    
                    IntializeReader();
                    
                    DownloadOther(objClassSourceCredentials, objClassDownLoadOptions);
                    // The flag is cleared before returning so the next call starts without it; the
                    // user is marked incomplete and OnNetworkFail is raised.
                    if (m_ISNetworkNotAvailable)
                    {
                        m_ISNetworkNotAvailable = false;
                        m_bIsCompleteUser = false;
                        if (OnStatus != null)
                            OnStatus(@"Network not available");
                        OnNetworkFail(objClassSourceCredentials.STR_USER_NAME, "Network failure");
                        return 0;
                    }

                    // A user counts as complete only when no pause is in force after
                    // DownloadOther.
                    if (!m_bPause)
                    {
                        m_bIsCompleteUser = true;
                    }
                    if (m_isPST) //in case of validate mailbox and restore
                    {
                        // Release and cleanup are skipped while paused so the PST writer stays
                        // open for a resume.
                        if (!m_bPause)
                        {
                            m_objFileWriteManager.Release(m_isPST);
                            // After this line the field holds null, so later writing on this
                            // instance needs a new manager.
                            m_objFileWriteManager = null;

                            string strTempFolderPath = objClassSourceCredentials.STR_DESTPATH;
                            if (Directory.Exists(strTempFolderPath))
                            {
                                // For example, STR_DESTPATH "D:\Out" and user "alice" give
                                // "D:\Out\alice\Calendars", which is deleted with all its
                                // contents.
                                strTempFolderPath = Path.Combine(objClassSourceCredentials.STR_DESTPATH, objClassSourceCredentials.STR_USER_NAME, "Calendars");
                                if (Directory.Exists(strTempFolderPath))
                                {
                                    Directory.Delete(strTempFolderPath, true);
                                }
                                // The Contacts folder under the same user folder is removed
                                // recursively in the same way.
                                strTempFolderPath = Path.Combine(objClassSourceCredentials.STR_DESTPATH, objClassSourceCredentials.STR_USER_NAME, "Contacts");
                                if (Directory.Exists(strTempFolderPath))
                                {
                                    Directory.Delete(strTempFolderPath, true);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetItems", ex);
            }
            // Always returns 0, on success, failure or exception, so callers cannot use the value
            // as a status.
            return (0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadOther(ClsSourceCredentials f_objClassSourceCredentials, ClsGMailDownLoadOptions f_objClassDownLoadOptions)
        {
            try
            {
                // m_bPause is checked again before each stage so a pause set by another thread
                // stops the remaining stages; a stage already running is not interrupted here.
                if (!m_bPause)
                {
                    // Without a connection nothing is downloaded; the pause flag is set, which
                    // also makes GetItems skip its completion and cleanup steps.
                    if (CheckForInternetConnection())
                    {
                        if (!m_bPause)
                        {
                            if (OnStatus != null)
                            {
                                OnStatus(@"Downloading Started...");
                            }
                            // Stages run in a fixed order: calendars, then documents, then
                            // contacts, each only if selected in the options.
                            if (f_objClassDownLoadOptions.ISCALENDER && !m_bPause)
                            {
                                GetAllCalendersEntry(f_objClassSourceCredentials, m_isPST);
                            }
                            if (f_objClassDownLoadOptions.ISDOCUMENT && !m_bPause)
                            {
                                GetAllDocuments(f_objClassSourceCredentials);
                            }
                            if (f_objClassDownLoadOptions.ISCONTACT && !m_bPause)
                            {
                                GetAllContacts(f_objClassSourceCredentials, m_isPST);
                            }
                            if (!m_bPause)
                            {
                                // Set only if no pause arrived during the stages, so a paused run
                                // is left incomplete for progressUpdate.
                                m_bIsCompleteUser = true;
                            }
                        }
                    }
                    else
                    {
                        m_bPause = true;
                        m_bIsCompleteUser = false;
                        // OnNetworkFail receives the user name so the failure can be reported for
                        // that user.
                        OnNetworkFail(f_objClassSourceCredentials.STR_USER_NAME, "Network failure");
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "DownloadOther", ex);
            }
        }

        #endregion
        #endregion

        #region Utility Methods
        #region Create directory
        /// <summary>
        /// Create the directory with the passed folder path
        /// </summary>
        /// <param name="p_DirPath">Folder path to be creted</param>
        /// <returns>Newly updated folder path i.e., if Test is the folder name then Test(1) is returned in case if Test is being presnet earlier</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CreateDirectory(string p_DirPath)
        {
            // The unsuffixed path is returned unchanged when no directory exists there.
            string strFilePathTemp = p_DirPath;
            int i = 1;
            try
            {
                // For example, if "alice" and "alice(1)" both exist the loop stops at "alice(2)";
                // the suffix is always appended to the original path, and nothing is created here.
                while (Directory.Exists(strFilePathTemp))
                {
                    strFilePathTemp = p_DirPath + "(" + i + ")";
                    i++;
                }
            }
            catch (Exception ex)
            {
                // On an exception the last candidate tried is returned.
                m_objExceptionLogger.LogError(CLASS_NAME, "CreateDirectory", ex);
            }
            return strFilePathTemp;
        }
        #endregion create directory

        #region InitializeWriter
        /// <summary>
        /// Initailized the writer object to write the mails
        /// </summary>
        /// <param name="p_strDestPathWithUser"></param>
        /// <param name="p_OUTPUT_MAILSTORE_TYPE"></param>
        /// <param name="p_strUserName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IntializeWriter(string p_strDestPathWithUser, OUTPUT_MAILSTORE_TYPE p_OUTPUT_MAILSTORE_TYPE, string p_strUserName)
        {
            string strFileNameWithPath = string.Empty;
            try
            {
                m_UserName = p_strUserName;
                // Trailing backslashes are trimmed so the path joins below do not produce doubled
                // separators.
                m_DestiPath = m_DestiPath.TrimEnd('\\');

                // The destination is built from m_DestiPath and the user name, not from the
                // p_strDestPathWithUser parameter.
                m_strDestinationFolderPathWithUser = Path.Combine(m_DestiPath, m_UserName);
                if (m_objClassDownLoadOptions.IsOauthCredential)
                    m_strDestinationFolderPathWithUser = Path.Combine(m_DestiPath, m_UserName);
                if (!Directory.Exists(m_strDestinationFolderPathWithUser))
                {
                    Directory.CreateDirectory(m_strDestinationFolderPathWithUser);
                }

                string sTempDir;
                // A Temp folder is kept beside the running assembly's own file.
                sTempDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Temp");
                if (!Directory.Exists(sTempDir))
                    Directory.CreateDirectory(sTempDir);

                sDownloadPath = sDownloadPath + "\\" + m_UserName;

                // Publishes the per-user folder through the static MessageClass field used
                // elsewhere as the destination.
                MessageClass.sDestination = m_strDestinationFolderPathWithUser;

                // Errors while naming and creating the output file are logged here, so the folders
                // made above remain in place.
                try
                {
                    if (!m_objClassDownLoadOptions.IsOauthCredential)
                    {
                        if (!Directory.Exists(m_strDestinationFolderPathWithUser))
                            Directory.CreateDirectory(m_strDestinationFolderPathWithUser);
                        // The file name comes from the lower-cased enum name; with m_DestiPath
                        // "D:\Out" and user "alice", non-OAuth PST gives "D:\Out\alice\alice.pst".
                        if (p_OUTPUT_MAILSTORE_TYPE.Equals(OUTPUT_MAILSTORE_TYPE.PST))
                        {
                            strFileNameWithPath = Path.Combine(m_strDestinationFolderPathWithUser, p_strUserName + "." + p_OUTPUT_MAILSTORE_TYPE.ToString().ToLower());
                        }
                    }
                    // OAuth PST adds the domain folder, for example "D:\Out\alice\dom\alice.pst",
                    // and creates that folder first.
                    if (p_OUTPUT_MAILSTORE_TYPE.Equals(OUTPUT_MAILSTORE_TYPE.PST) && m_objClassDownLoadOptions.IsOauthCredential)
                    {
                        strFileNameWithPath = Path.Combine(m_strDestinationFolderPathWithUser, m_objClassSourceCredentials.Domain, p_strUserName + "." + p_OUTPUT_MAILSTORE_TYPE.ToString().ToLower());
                        Directory.CreateDirectory(Path.GetDirectoryName(strFileNameWithPath));
                    }
                    // OAuth MAILBOX sits under the domain folder directly below m_DestiPath, for
                    // example "D:\Out\dom\alice.mailbox".
                    if (p_OUTPUT_MAILSTORE_TYPE.Equals(OUTPUT_MAILSTORE_TYPE.MAILBOX) && m_objClassDownLoadOptions.IsOauthCredential)
                    {
                        strFileNameWithPath = Path.Combine(m_DestiPath, m_objClassSourceCredentials.Domain, p_strUserName + "." + p_OUTPUT_MAILSTORE_TYPE.ToString().ToLower());
                    }
                    // Non-OAuth MAILBOX is placed in the user folder, for example
                    // "D:\Out\alice\alice.mailbox".
                    if (p_OUTPUT_MAILSTORE_TYPE.Equals(OUTPUT_MAILSTORE_TYPE.MAILBOX) && !m_objClassDownLoadOptions.IsOauthCredential)
                    {
                        strFileNameWithPath = Path.Combine(m_DestiPath, p_strUserName, p_strUserName + "." + p_OUTPUT_MAILSTORE_TYPE.ToString().ToLower());
                    }

                    // MBOX uses the user folder for both OAuth and non-OAuth credentials; formats
                    // not matched above leave the name empty.
                    if (p_OUTPUT_MAILSTORE_TYPE.Equals(OUTPUT_MAILSTORE_TYPE.MBOX))
                        strFileNameWithPath = Path.Combine(m_strDestinationFolderPathWithUser, p_strUserName + "." + p_OUTPUT_MAILSTORE_TYPE.ToString().ToLower());


                    strFileNameWithPath = getFileName(strFileNameWithPath);

                    // OAuth PST always gets a backup file; every other case gets one only when
                    // email, contacts or calendars are selected.
                    if (p_OUTPUT_MAILSTORE_TYPE.Equals(OUTPUT_MAILSTORE_TYPE.PST) && m_objClassDownLoadOptions.IsOauthCredential)
                    {
                        google.OnWriteOutputFileFromUserName objClassOnWriteOutputFileFromUserName = new google.OnWriteOutputFileFromUserName(p_strUserName, strFileNameWithPath, p_OUTPUT_MAILSTORE_TYPE);
                        objClassOnWriteOutputFileFromUserName.DESTINATION_PATH = strFileNameWithPath;
                        m_objFileWriteManager.CreateBackupFile(objClassOnWriteOutputFileFromUserName);
                    }
                    else if ((!p_OUTPUT_MAILSTORE_TYPE.Equals(OUTPUT_MAILSTORE_TYPE.PST) || !m_objClassDownLoadOptions.IsOauthCredential) && (m_objClassDownLoadOptions.ISEMAIL || m_objClassDownLoadOptions.ISCONTACT || m_objClassDownLoadOptions.ISCALENDER))
                    {
                        google.OnWriteOutputFileFromUserName objClassOnWriteOutputFileFromUserName = new google.OnWriteOutputFileFromUserName(m_UserName, strFileNameWithPath, p_OUTPUT_MAILSTORE_TYPE);
                        objClassOnWriteOutputFileFromUserName.DESTINATION_PATH = strFileNameWithPath;
                        m_objFileWriteManager.CreateBackupFile(objClassOnWriteOutputFileFromUserName);
                    }

                    p_strDestPathWithUser = strFileNameWithPath;
                }
                catch (Exception ex)
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, "IntializeWriter", ex);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "IntializeWriter", ex);
            }
        }
        #endregion InitializeWriter

        #region GetWriterObject
        /// <summary>
        /// Creats the writer object based on the mail format passed
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetWriterObject()
        {
            try
            {
                // The extension comes from the enum name, for example ".PST", and is lower-cased
                // when the file path is built.
                string strEMLExt = "." + m_objClassDownLoadOptions.EMLFORMAT.ToString();
                m_strDestinationFolderPathWithUser = Path.Combine(m_DestiPath, m_UserName);
                if (!Directory.Exists(m_strDestinationFolderPathWithUser))
                {
                    Directory.CreateDirectory(m_strDestinationFolderPathWithUser);
                }


                google.OnWriteOutputFileFromUserName objClassCreateOutputWriter;
                string strDestinationFolderPath;

                #region if destination path is mbox, create objClassCreateOutputWriter to write mbox map files
                // MBOX output is given the user folder itself, while every other format gets a
                // single file such as "D:\Out\alice\alice.pst".
                if (m_objClassDownLoadOptions.EMLFORMAT.ToString() == "MBOX")
                {
                    strDestinationFolderPath = m_strDestinationFolderPathWithUser;
                    objClassCreateOutputWriter = new google.OnWriteOutputFileFromUserName(null, strDestinationFolderPath, m_objClassDownLoadOptions.EMLFORMAT);
                }
                #endregion
                else
                {
                    strDestinationFolderPath = m_strDestinationFolderPathWithUser + "\\" + m_UserName + strEMLExt.ToLower();
                    objClassCreateOutputWriter = new google.OnWriteOutputFileFromUserName(null, strDestinationFolderPath, m_objClassDownLoadOptions.EMLFORMAT);
                }

                // The writer request carries no user name, only the destination and format.
                m_objFileWriteManager.CreateBackupFile(objClassCreateOutputWriter);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetWriterObject", ex);
            }
        }
        #endregion GetWriterObject

        #endregion
        #endregion

    }
}

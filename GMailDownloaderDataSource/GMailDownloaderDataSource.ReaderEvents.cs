/***************************************************************************************************

Module Name         :- GMAILDOWNLOADERDATASOURCE
File Name           :- GMAILDOWNLOADERDATASOURCE.CS
Purpose             :- Download GMail Data from Google Server

***************************************************************************************************/

#region USING CLAUSE

using System;
using System.Collections;
using DataSource;
using DataSourceCommon;
using Logger;
using TORTEZA.Reader.Reader2.ICloudReader;
using System.Configuration;
using System.Windows.Forms;
using System.Threading;
using Google.Apis.Util.Store;
using Google.Apis.Drive.v2;
using System.Data;
using System.Globalization;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using System.IO;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using System.Reflection;
#endregion 



namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource
    {
        #region FUNCTIONS

        /// <summary>
        /// This method determines whether the file with the given name i.e.ifFilePath exists or not,
        /// if it exists then it changes the name according to the following rule
        ///  <filename> -> will be filename_1
        /// If filename_1 exists then the filename_2 will be the new file name.like this it goes on
        /// </summary>
        /// <param name="f_File_Desti_Path">File name to be checked</param>
        /// <param name="f_FileExtenstion">extension of the file</param>
        /// <returns>returns changed name according to the rule</returns>
        #region changeFilepath

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string changeFilepath(string f_File_Desti_Path, string f_FileExtenstion)
        {
            // Builds a destination file path that does not exist yet. The base path is cut to its
            // first 250 characters, the extension is appended after a dot, and if that file is
            // already on disk a counter suffix is tried until a free name is found. Any exception
            // is swallowed, and the method returns whatever f_File_Desti_Path held at that moment;
            // if the failure came before either assignment below, that is the unchanged input.
            try
            {
                string ifFilePath = f_File_Desti_Path;
                string sDri = null;
                int Incre = 1;

                // The cut applies to the whole path string, directory included, so a 260-character
                // path keeps its first 250 characters before the extension is added.
                sDri = f_File_Desti_Path.Length > 250 ? f_File_Desti_Path.Substring(0, 250) : f_File_Desti_Path;
                int length = f_FileExtenstion.Length;

                if (f_FileExtenstion != null)
                    sDri = sDri + @"." + f_FileExtenstion;


                // Example: base "C:\out\report" with extension "eml" gives "C:\out\report.eml". If
                // that exists, the loop tries "C:\out\report_1.eml", then "report_2.eml", and so
                // on until one is free.
                if (File.Exists(sDri))
                {
                    string sDrive = Path.GetDirectoryName(sDri);

                    // The stem is taken from the candidate that already has its extension, so the
                    // extension is stripped here and added back after the suffix, giving names of
                    // the form stem_N.ext.
                    string FolderID = Path.GetFileNameWithoutExtension(sDri);

                    string file_path = sDri;

                    // The first pass always builds suffix _1, because the unsuffixed name is known
                    // to exist. After each try Incre is one higher than the number just used.
                    while (File.Exists(file_path))
                    {
                        // Joined with a backslash, so the result uses Windows separators whatever
                        // form the input had.
                        file_path = sDrive + @"\" + FolderID + "_" + Incre + "." + f_FileExtenstion;

                        Incre++;
                    }
                    f_File_Desti_Path = file_path;
                }
                else
                {
                    // No clash: the truncated path with its extension is returned as it is.
                    f_File_Desti_Path = sDri;
                }
            }
            catch (Exception)
            {
            }
            return f_File_Desti_Path;
        }

        #endregion 

        /// <summary>
        /// this method gets called when a mailbox has been processed completely and hands its result over to OnUserComplete
        /// </summary>
        /// <param name="p_MailboxComplParams"></param>
        #region reader2obj_eventMailboxCompletion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eventMailboxCompletion(ClsMailboxCompletion p_MailboxComplParams)
	    {
            // Forwards the reader's per-mailbox completion to OnUserComplete. That method keys its
            // writer lookup on the user name and releases writers only when the code is
            // DownloadCompleted.
            OnUserComplete(p_MailboxComplParams.UserName, p_MailboxComplParams.ErrorCode);
	    }
        #endregion

        #region IntializeReader
        /// <summary>
        /// Runs an OAuth download for the given users. It prepares reader creation parameters from
        /// the consumer key and secret, creates the reader, attaches the item handlers of this
        /// class, builds the download request from the download options, calls Scan, and then acts
        /// on the reader's last error code. The mail, document and contact counters are reset
        /// first, so progress reported by the handlers starts from zero for this run.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void IntializOauthReaderBackup(ArrayList p_UserList)
        {
            string _MethodName = "IntializOauthReader";
            string strErrorMessage = string.Empty;
            CreateCloudParams f_objCreateCloudParams = new CreateCloudParams();
            iMailsCount = 0;
            m_objiDocCount = 0;
            m_objiContactCount = 0;
            try
            {
                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, "In IntializOauthReader");
                #region Checkitem type bool

                TORTEZA.MailExaminerCommon.CheckItemType f_objCheckItemType = new TORTEZA.MailExaminerCommon.CheckItemType();
                TORTEZA.MailExaminerCommon.DocumentFormat f_objDocumentFormat = new TORTEZA.MailExaminerCommon.DocumentFormat();

                // The document export format from getDocFormat goes into the download request, so
                // the reader knows which format to fetch documents in.
                f_objDocumentFormat = getDocFormat();

                #endregion

                #region Intialize Reader
                f_objCreateCloudParams.ConsumerKey = m_objClassSourceCredentials.ConsumerKey;
                f_objCreateCloudParams.ConsumerSecretKey = m_objClassSourceCredentials.ConsumerSecretKey;

                // Scratch folder beside the executing assembly, created on demand and handed to
                // the reader as its destination path.
                string f_TempFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\TORTEZATemp";

                if (!Directory.Exists(f_TempFolderPath))
                {
                    Directory.CreateDirectory(f_TempFolderPath);
                }
                f_objCreateCloudParams.m_strDestinationPath = f_TempFolderPath;

                string f_StrSerializeFolderPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CDTPLDAT");

                if (!Directory.Exists(f_StrSerializeFolderPath))
                {
                    Directory.CreateDirectory(f_StrSerializeFolderPath);
                }
                // A fresh GUID file name under CDTPLDAT gives each run its own state file. The
                // same path is given to the reader as its deserialise path.
                m_StrSerializePath = Path.Combine(f_StrSerializeFolderPath, Guid.NewGuid().ToString() + ".dat");
                f_objCreateCloudParams.m_strDeSerialiseFilePath = m_StrSerializePath;

                string m_IPCguid = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";

                // CreateReaderObject receives a two-element array with the cloud parameters first
                // and the string second. The order must match what CreateReaderObject reads.
                object[] f_objArrayCreateParams = new object[2];
                f_objArrayCreateParams[0] = f_objCreateCloudParams;
                f_objArrayCreateParams[1] = m_IPCguid;

                m_Reader2Obj = CreateReaderObject(f_objArrayCreateParams);
                if (m_Reader2Obj != null)
                    m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, "reader obj not null");

                #region event eGetMailbox

                // Each handler is removed before it is added. If the same reader instance is
                // returned again, the handler is then not attached twice, and items are not
                // written twice.
                m_Reader2Obj.eGetMailbox -= new MailboxFound(m_Reader2Obj_eGetMailbox);
                m_Reader2Obj.eGetMailbox += new MailboxFound(m_Reader2Obj_eGetMailbox);

                #endregion

                m_Reader2Obj.eGetFolder -= new FolderFound(f_Reader2Obj_eGetFolder);
                m_Reader2Obj.eGetFolder += new FolderFound(f_Reader2Obj_eGetFolder);

                #region event eGetMail
                m_Reader2Obj.eGetMail -= new MailFound(f_Reader2Obj_eGetMail);
                m_Reader2Obj.eGetMail += new MailFound(f_Reader2Obj_eGetMail);
                #endregion

                #region Calendar Event

                m_Reader2Obj.eventCalendarFound -= new CalendarFound(m_Reader2Obj_eventCalendarFound);
                m_Reader2Obj.eventCalendarFound += new CalendarFound(m_Reader2Obj_eventCalendarFound);

                #endregion

                #region Contact Event

                m_Reader2Obj.eventContactFound -= new TORTEZA.Reader.Reader2.ContactFound(m_Reader2Obj_eventContactFound);
                m_Reader2Obj.eventContactFound += new TORTEZA.Reader.Reader2.ContactFound(m_Reader2Obj_eventContactFound);

                #endregion

                #region event eGetDocument

                m_Reader2Obj.eventDocumentFound -= new DocumentFound(m_Reader2Obj_eventDocumentFound);
                m_Reader2Obj.eventDocumentFound += new DocumentFound(m_Reader2Obj_eventDocumentFound);

                m_Reader2Obj.eventDocumentFailure -= new DocumentFailure(m_Reader2Obj_eventDocumentFailure);
                m_Reader2Obj.eventDocumentFailure += new DocumentFailure(m_Reader2Obj_eventDocumentFailure);

                #endregion



                TORTEZA.MailExaminerCommon.DownloadParams f_objDNSParams = new TORTEZA.MailExaminerCommon.DownloadParams();
                f_objDNSParams.m_objMode = TORTEZA.MailExaminerCommon.Mode.Download;

                f_objDNSParams.m_objScanType = TORTEZA.MailExaminerCommon.ScanType.Selected;
                f_objDNSParams.UserList = p_UserList;

              
                    f_objDNSParams.DocumentFormat = f_objDocumentFormat;
                    f_objDNSParams.Domain = m_objClassSourceCredentials.Domain;
                    f_objDNSParams.IsDeleteTheServerMails = m_objClassDownLoadOptions.DELETE_AFTER_DOWNLOAD;

                    // The date filter is sent only when both the start and end dates are set. If
                    // either is still DateTime.MinValue, the scan has no date limit.
                    if (m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME != DateTime.MinValue && m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME != DateTime.MinValue)
                    {
                        f_objDNSParams.FromFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME);
                        f_objDNSParams.ToFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME);
                    }
                    // Demo runs cap the reader at 100 mails, 25 contacts and 25 documents through
                    // the ItemDownloadlimit fields.
                    if (m_bISDemoVersion)
                    {
                        TORTEZA.MailExaminerCommon.ItemDownloadlimit f_objItemDownloadlimit = new TORTEZA.MailExaminerCommon.ItemDownloadlimit();
                        f_objItemDownloadlimit.Maildemolimit = 100;
                        f_objItemDownloadlimit.Contactdemolimit = 25;
                        f_objItemDownloadlimit.Docdemolimit = 25;
                        f_objDNSParams.demolimit = f_objItemDownloadlimit;
                    }

                    f_objCheckItemType.bCkhMail = m_objClassDownLoadOptions.ISEMAIL;
                    f_objCheckItemType.bCkhContact = m_objClassDownLoadOptions.ISCONTACT;
                    f_objCheckItemType.bChkDoc = m_objClassDownLoadOptions.ISDOCUMENT;


                   
                        // bChkAll is set only when mail, contacts and documents are all selected.
                        // Any narrower selection relies on the three separate flags.
                        if (m_objClassDownLoadOptions.ISEMAIL && m_objClassDownLoadOptions.ISCONTACT && m_objClassDownLoadOptions.ISDOCUMENT)
                            f_objCheckItemType.bChkAll = true;
                       
                 f_objDNSParams.m_ObjScanObjectList = f_objCheckItemType;
                   
                #endregion

                if (OnStatus != null)
                    OnStatus("Downloading Started...");
                // Scan is called on this thread and the error code is read straight after it, so
                // the branches below act on how this scan ended.
                m_Reader2Obj.Scan(f_objDNSParams);
                m_iErrorCode = m_Reader2Obj.GetLastErrorCode(out strErrorMessage);

                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, strErrorMessage, null);

                #region ErrorCode
                // On a network or disconnection code the download is marked paused and not
                // complete, and CheckInternetConnection waits for the link to return. Its result
                // replaces m_iErrorCode, so the checks that follow see the new code rather than
                // the scan's.
                if (m_iErrorCode == (int)ErrorCode_Messages.NetworkNotAvaliable || m_iErrorCode == (int)ErrorCode_Messages.ServerConnectionDissconnected)
                {
                    if (OnStatus != null)
                        OnStatus(strErrorMessage);
                    string Error = "NetworkNorAvaliable";
                    m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, Error, null);
                    m_bPause = true;
                    m_bIsCompleteUser = false;

                    #region CheckInterenetConnection
                    int iErrorCode = CheckInternetConnection();
                    m_iErrorCode = iErrorCode;
                    // CheckInternetConnection returns 0 when connectivity comes back. For the
                    // listed codes, OnNetworkFail is raised with the code as text.
                    if (iErrorCode == 0 || iErrorCode == 1 || iErrorCode == 3)
                    {
                        if (OnNetworkFail != null)
                        {
                            m_objExceptionLogger.LogInformation("OnNetworkFail");
                            OnNetworkFail(m_UserName, m_iErrorCode.ToString());
                        }
                    }
                    #endregion

                }

                #region ErrorCode 4
                if (m_iErrorCode == (int)ErrorCode_Messages.IncorrectUserNamePwd)
                {
                    OnLoginFailed(m_UserName);
                }
                #endregion

                #region ErrorCode 2
                // This check runs after the network branch. A completion detected while waiting in
                // CheckInternetConnection therefore also reaches OnUserComplete here.
                if (m_iErrorCode == (int)ErrorCode_Messages.DownloadCompleted)
                {
                    OnUserComplete(m_UserName, m_iErrorCode);
                    // OnUserComplete already sets this flag; it is set again after the call.
                    m_bIsCompleteUser = true;
                }
                #endregion
                #endregion

            }
            catch (Exception ex)
            {
                // Any exception, including one raised from a reader or handler call above, is
                // logged and ends the method without a status message.
                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
            }
        }


        #region document found event



        #region m_Reader2Obj_eventDocumentFailure

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_Reader2Obj_eventDocumentFailure(string p_UserName, string p_DocName, string p_Reason)
        {
            // Records a document the reader could not fetch, with user, document name and reason,
            // through writeToFile. If writing that record fails, the failure is only logged.
            try
            {
                writeToFile(p_UserName, p_DocName, p_Reason);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_Reader2Obj_eventDocumentFailure", ex);
            }
        }

        #endregion

        #region Reader2Obj_eventNetWorkFailure

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Reader2Obj_eventNetWorkFailure(string p_UserName, string p_ErrorMsg)
        {
            try
            {
                // Reports a fixed "Network Failure" text for the user instead of the reader's
                // p_ErrorMsg. Any exception is logged.
                OnNetworkFail(p_UserName, "Network Failure");
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "Reader2Obj_eventNetWorkFailure", ex);
            }
        }
        #endregion

        #region OnUserComplete


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnUserComplete(string p_UserName, int p_ErrorCode)
        {
            // Finishes one user. It marks the user complete, resets the mail and contact counters
            // and records the code. When the download completed, it releases that user's PST
            // writer and reports progress. Any other code is reported through OnNetworkFail as a
            // network failure.
            string _MethodName = "OnUserComplete";

            TORTEZA.Writer.IWriter m_objIwriter = null;
            string m_strDestinationFilePath = string.Empty;
            try
            {
                m_bIsCompleteUser = true;
                iMailsCount = 0;
                m_objiContactCount = 0;

                m_iErrorCode = p_ErrorCode;

                #region ErrorCode 2

                if (m_iErrorCode == (int)ErrorCode_Messages.DownloadCompleted)
                {
                    // Only PST output keeps a writer per user open across mails, so only that
                    // format needs an explicit Release when the user is done.
                    if (m_objClassDownLoadOptions.EMLFORMAT == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.PST)
                    {
                        try
                        {
                            // lockobj is the same lock the contact and mailbox handlers take. The
                            // writer therefore cannot be released while one of those handlers is
                            // running.
                            Monitor.Enter(lockobj);

                            // With no entry for the user, m_objIwriter stays null and nothing is
                            // released.
                            if (m_objFileWriteManager.m_UserNWriterObj.ContainsKey(p_UserName))
                                m_objIwriter = (TORTEZA.Writer.IWriter)m_objFileWriteManager.m_UserNWriterObj[p_UserName];
                      
                                if (m_objIwriter != null)
                                {
                                    m_objIwriter.Release();
                                    m_objIwriter = null;
                                    // Storing null under the same key keeps the key but marks the
                                    // writer as gone. A later completion for this user then finds
                                    // null and skips Release.
                                    m_objFileWriteManager.m_UserNWriterObj[p_UserName] = m_objIwriter;
                                }
                            
                        }
                        finally
                        {
                            Monitor.Exit(lockobj);
                        }
                    }
                    // Progress is reported with m_DestiPath after the writer is released, so for
                    // PST the writer has been released before progress is reported.
                    progressUpdate(p_UserName, m_DestiPath);
                    m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, "UserComplete" + p_UserName);
                }
                else
                {
                    if (OnNetworkFail != null)
                        OnNetworkFail(p_UserName, "Network Failure");
                }
                #endregion

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
            }
            finally
            {

            }
        }
        #endregion



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eventDocumentFound(DocumentItem p_objDocItem)
        {
            // Writes one document found by the reader into a Documents folder for its user, and
            // counts it.
            string _MethodName = "m_Reader2Obj_eventDocumentFound";
            try
            {
                bool m_iResult = false;
                string objFinalGuid = p_objDocItem.Doc_ID.m_objFolderID.m_objMailboxId.m_strMailboxID;

                string[] sArray = objFinalGuid.Split(':');
                string value = sArray[(sArray.Length) - 1];
                // The name is also stored in shared state, so later code that reads m_UserName
                // sees the user of the most recent item.
                m_UserName = value;
                // The folder layout is <destination root>\<user>\Documents, created on first use.
                string strDestinationPath = m_strDestinationFolderPathWithUser + "\\" + value + "\\Documents";

                if (!Directory.Exists(strDestinationPath))
                {
                    Directory.CreateDirectory(strDestinationPath);
                }

                m_iResult = m_objFileWriteManager.WriteDocByOauth(p_objDocItem, strDestinationPath);
                // The counter rises only when WriteDocByOauth reports success, so failed documents
                // are not counted. The second argument is a fixed 10.
                if (m_iResult)
                    DocumentEntryFound(++m_objiDocCount, 10);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
            }
            finally
            {
            }
        }
        #endregion

        #region Contact Event
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eventContactFound(ContactItem p_objContact)
        {
            string _MethodName = "m_Reader2Obj_eventContactFound";
            bool bResult = false;
            try
            {
                // The lock is held for the whole handler. This serialises contact writes with the
                // mailbox handler and the PST release, which use the same lock.
                Monitor.Enter(lockobj);
                string objFinalGuid = p_objContact.Contact_ID.m_objFolderID.m_objMailboxId.m_strMailboxID;

                // Same user-name rule as for documents: the last colon-separated part of the
                // mailbox ID.
                string[] sArray = objFinalGuid.Split(':');
                string value = sArray[(sArray.Length) - 1];

                m_UserName = value;
                // Contacts are written under the destination root in the selected output format.
                // The counter rises only on success.
                bResult = m_objFileWriteManager.WriteConatctByoauth(p_objContact, m_objClassDownLoadOptions.EMLFORMAT, m_strDestinationFolderPathWithUser);
                if (bResult)
                            ContactFound(++m_objiContactCount);
            }

            #region catch

            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
            }
            #endregion
            #region ReleaseMutex
            finally
            {
                Monitor.Exit(lockobj);
            }
            #endregion
        }
        #endregion


        #region Period Event
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eventCalendarFound(AppointmentItem p_objAppointment)
        {
          

        }
        #endregion


        #region eGetMailbox
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eGetMailbox(object p_obj)
        {
            try
            {
                // Records each mailbox the reader reports and prepares a writer for it, all under
                // lockobj.
                Monitor.Enter(lockobj);
                if (m_UserIDList != null)
                {
                    // Maps mailbox ID to mailbox name. f_Reader2Obj_eGetMail reads this map in
                    // OAuth mode, so a mailbox must be reported before any of its mails.
                    m_UserIDList.Add(((Mailbox)p_obj).m_objMailboxID.m_strMailboxID, ((Mailbox)p_obj).m_strMailboxName);
                }
               

                Mailbox mailbox = (Mailbox)p_obj;

                // A writer is created for the mailbox name under the destination root in the
                // selected output format. There is no catch here, so an exception passes back to
                // the reader after the lock is released.
                IntializeWriter(m_strDestinationFolderPathWithUser,
                                m_objClassDownLoadOptions.EMLFORMAT,
                                mailbox.m_strMailboxName);
            }
            finally
            {
                Monitor.Exit(lockobj);
            }
        }
        #endregion

       

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int CheckInternetConnection()
        {

         

            // Waits for the network to return by checking at a fixed interval for a bounded number
            // of attempts. The interval and total come from the TimeIntervel and TimeSpan
            // settings, in minutes. Returns the resulting error code.
            try
			{

                DateTime connectionFailtime = DateTime.Now;
                int time_interval = 0;
                int time_span = 0;
                int milisecond = 60000; //1 minute
                if (ConfigurationManager.AppSettings["TimeIntervel"] != null)
                   time_interval = Convert.ToInt32(ConfigurationManager.AppSettings["TimeIntervel"].ToString());

                if (ConfigurationManager.AppSettings["TimeSpan"] != null)
                    time_span = Convert.ToInt32(ConfigurationManager.AppSettings["TimeSpan"].ToString());


                // Example: TimeIntervel 2 and TimeSpan 10 give currentInterval 120000 ms and n 5,
                // so up to five checks two minutes apart. The division is integer division, so
                // TimeSpan 9 with TimeIntervel 2 gives 4.
                int currentInterval = milisecond * time_interval;
                float n = time_span / time_interval;

                for (int i = 0; i < n; i++)
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, "CheckInternetConnection", i.ToString());
                    // The sleep comes before each check, so even a network that returns at once is
                    // noticed only after one full interval.
                    SleepForInterval(currentInterval);
                    // Connection restored: the status is reset and the code becomes 0, which
                    // callers treat as recovered.
                    if (CheckForInternetConnection())
                    {
                        if (OnStatus != null)
                            OnStatus("Downloading Started...");
                        m_iErrorCode = 0;
                
                        break;
                    }

                    // Still offline: the reader's own last code is polled, because the reader may
                    // have finished or been stopped during the wait.
                    m_iErrorCode = m_Reader2Obj.GetLastErrorCode(out m_ErrorMessage);

                    // If the reader reports DownloadCompleted, the pause is lifted and the wait
                    // ends.
                    if (m_iErrorCode == (int)ErrorCode_Messages.DownloadCompleted)
                    {
                        m_bPause = false;
                        break;
                    }

                    if (OnStatus != null)
                        OnStatus(m_ErrorMessage);

                    // An explicit stop ends the wait only for non-OAuth downloads. OAuth downloads
                    // keep waiting through the remaining attempts.
                    if (m_bStopExplicitly && m_iErrorCode == (int)ErrorCode_Messages.DownloadingStopExplicitly && !m_objClassDownLoadOptions.IsOauthCredential)
                    {
                        break;
                    }
                }

			}
			catch (Exception ex)
			{
				m_objExceptionLogger.LogError(CLASS_NAME, "CheckInternetConnection", ex);

                
			}


            // If every attempt fails, the result is the reader's last polled code, not 0.
            return m_iErrorCode;
        } 
        #endregion

        #region ResmuThread
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResumeThread()
        {
            string __MethodName = "ResumeThread()";
            try
            {
                ClsStopProcessParams obj = new ClsStopProcessParams();
                obj.UserName = m_strUserName;
                // Asks the reader to resume a paused download. Errors are only logged.
                m_Reader2Obj.Resume();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, __MethodName, ex);
            }

        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SleepForInterval(int val)
        {
            // Sleeps in 10 ms steps until the total would pass val. For example, val 120000 runs
            // 12000 steps, and val under 10 does not sleep at all.
            int iterVal = 10;
            int sum = iterVal;

            try
            {

                while (true)
                {
                    // sum counts the step about to be taken, so the total sleep is val rounded
                    // down to a multiple of 10 ms; val 25 sleeps 20 ms.
                    if (sum <= val)
                    {
                        System.Threading.Thread.Sleep(iterVal);
                        sum = sum + iterVal;
                    }
                    else
                        break;

                }
            
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "SleppForInterval", ex);
            }
        }




        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void IntializeReader()
        {
            // Runs an IMAP download for the single credential user. It builds the connection
            // settings and the download request and converts the throttle table. Only when email
            // is selected does it create the reader, attach the folder and mail handlers, register
            // the reader by user name, scan, and act on the last error code.
            string _MethodName = "IntializeReader";
            string strErrorMessage = string.Empty;
            bool bResult = false;
            string strUserGuid = string.Empty;
            CreateParam f_objCreateParams = new CreateParam();
            CreateCloudParams f_objCreateCloudParams = new CreateCloudParams();

            string strTempFolderPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TORTEZATemp");
            if (!Directory.Exists(strTempFolderPath))
            {
                Directory.CreateDirectory(strTempFolderPath);
            }
            TORTEZA.MailExaminerCommon.ThrottleOptions[] objThrottleInfoArray = null;

            // Host and port come from the GoogleImapHost and GoogleImapPort settings, with
            // imap.gmail.com and 993 as fallbacks. A port setting that is not a number throws
            // here, before any try block.
            f_objCreateCloudParams.HostName = System.Configuration.ConfigurationManager.AppSettings["GoogleImapHost"] ?? "imap.gmail.com";
            f_objCreateCloudParams.PortNumber = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["GoogleImapPort"] ?? "993");
            f_objCreateCloudParams.m_strDestinationPath = strTempFolderPath;
            f_objCreateCloudParams.UserName = m_objClassSourceCredentials.STR_USER_NAME;
            f_objCreateCloudParams.Password = m_objClassSourceCredentials.STR_USER_PASSWORD;
            f_objCreateCloudParams.m_IsDemoVersion = m_bISDemoVersion;

            #region Checkitem type bool
            TORTEZA.MailExaminerCommon.CheckItemType f_objCheckItemType = new TORTEZA.MailExaminerCommon.CheckItemType();

            
            // Every item type is requested. Unlike the OAuth path, the download option flags do
            // not narrow this.
            f_objCheckItemType.bChkAll = true;
            f_objCheckItemType.bCkhMail = true;

            #endregion
            TORTEZA.MailExaminerCommon.DownloadParams f_objDNSParams = new TORTEZA.MailExaminerCommon.DownloadParams();
            f_objDNSParams.m_objScanType = TORTEZA.MailExaminerCommon.ScanType.Selected;
            f_objDNSParams.m_objMode = TORTEZA.MailExaminerCommon.Mode.Download;
            // The reader uses a single worker thread for this download.
            f_objDNSParams.m_iNumOfThreadsInPool = 1;
            f_objDNSParams.m_ObjScanObjectList = f_objCheckItemType;

            f_objDNSParams.DownloadOnlyHeaders = false;
            f_objDNSParams.IsDeleteTheServerMails = m_objClassDownLoadOptions.DELETE_AFTER_DOWNLOAD;
            f_objDNSParams.IsDownloadAll_MAIL = true;
            f_objDNSParams.IsIncludeFolders = m_objClassDownLoadOptions.ISIncludeFolders;
            f_objDNSParams.IncludeFoldrList = m_objClassDownLoadOptions.IncludeFolderList;


            if (m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME != DateTime.MinValue && m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME != DateTime.MinValue)
            {
                f_objDNSParams.FromFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME);
                f_objDNSParams.ToFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME);
            }

            // Each throttle row becomes one ThrottleOptions entry, read from the From Date, To
            // Date, Internal Bandwidth and Throttle Value columns. The casts require DateTime,
            // Int64 and Single column types.
            if (m_objClassDownLoadOptions.ThrottleValue != null)
            {
                objThrottleInfoArray = new TORTEZA.MailExaminerCommon.ThrottleOptions[m_objClassDownLoadOptions.ThrottleValue.Rows.Count];
                int indx = 0;
                if (m_objClassDownLoadOptions.ThrottleValue.Rows.Count > 0)
                {
                    foreach (DataRow row in m_objClassDownLoadOptions.ThrottleValue.Rows)
                    {
                        try
                        {
                            // A row that fails a cast is logged and skipped without advancing
                            // indx. The next row reuses its slot, so the array ends with one null
                            // entry per skipped row.
                            objThrottleInfoArray[indx] = new TORTEZA.MailExaminerCommon.ThrottleOptions();
                            objThrottleInfoArray[indx].StartTime = (DateTime)row["From Date"];
                            objThrottleInfoArray[indx].EndTime = (DateTime)row["To Date"];
                            objThrottleInfoArray[indx].Throttlingkbps = (Int64)row["Internal Bandwidth"];
                            objThrottleInfoArray[indx].ThrottlingPercentage = (Single)row["Throttle Value"];
                            ++indx;

                        }
                        catch (Exception ex)
                        {
                            m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
                        }
                    }

                    // Time-slot throttling is switched on only when the table has rows. An empty
                    // table leaves an empty array and the flag off.
                    f_objDNSParams.IsUseTimeSloatThrottleList = true;
                    f_objDNSParams.ThrottleValueList = objThrottleInfoArray;
                }
            }

            // Assigns the same array again, or null when no throttle table was given.
            f_objDNSParams.ThrottleValueList = objThrottleInfoArray;

            string m_IPCguid = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";

            object[] f_objArrayCreateParams = new object[2];
            f_objArrayCreateParams[0] = f_objCreateCloudParams;
            f_objArrayCreateParams[1] = m_IPCguid;

            if (m_objClassDownLoadOptions.ISEMAIL)
            {
                try
                {
                    string DLLPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\WebMailReader.dll";
                    string f_StrSerializeFolderPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CDTPLDAT");

                    if (!Directory.Exists(f_StrSerializeFolderPath))
                    {
                        Directory.CreateDirectory(f_StrSerializeFolderPath);
                    }

                    // State file path under CDTPLDAT with a new GUID name. The reader serialises
                    // its state there after a network failure below.
                    m_StrSerializePath = Path.Combine(f_StrSerializeFolderPath, Guid.NewGuid().ToString() + ".dat");

                    m_Reader2Obj = CreateReaderObject(f_objArrayCreateParams);

                   

                    #region event eGetFolder

                    // Only the folder and mail handlers are attached here. Mailbox, contact,
                    // document and calendar events from this reader have no handler.
                    m_Reader2Obj.eGetFolder -= new FolderFound(f_Reader2Obj_eGetFolder);
                    m_Reader2Obj.eGetFolder += new FolderFound(f_Reader2Obj_eGetFolder);

                    #endregion

                    #region event eGetMail

                    m_Reader2Obj.eGetMail -= new MailFound(f_Reader2Obj_eGetMail);
                    m_Reader2Obj.eGetMail += new MailFound(f_Reader2Obj_eGetMail);

                    #endregion

                    Guid mailCloudObjHashGuidKey = m_Reader2Obj.GetReaderGuid();
                    strUserGuid = mailCloudObjHashGuidKey.ToString();

                    #region add user name and obj into hashtable

                    // The reader is registered under the credential user name in
                    // m_HTUserNameNReaderObj.
                    m_HTUserNameNReaderObj.Add(m_objClassSourceCredentials.STR_USER_NAME, m_Reader2Obj);

                    #endregion


                    if (OnStatus != null)
                        OnStatus("Downloading Started...");

                    // Same flow as the OAuth path: Scan runs, then the last error code decides
                    // what happens next.
                    bResult = m_Reader2Obj.Scan(f_objDNSParams);

                    #region ErrorCode
                    m_iErrorCode = m_Reader2Obj.GetLastErrorCode(out strErrorMessage);
                    m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, m_iErrorCode.ToString(), null);
                    if (m_iErrorCode == (int)ErrorCode_Messages.DownloadingStopExplicitly)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, "stopexplicitly", null);
                        // A stop that the reader reports but this object did not request
                        // (m_bStopExplicitly is false) is treated as a pause, and the user stays
                        // incomplete.
                        if (!m_bStopExplicitly)
                        {
                            m_bPause = true;
                            m_bIsCompleteUser = false;
                        }
                    }

                    // On a network error, a disconnection or code 0, the reader's state is saved
                    // to m_StrSerializePath. A failed save is logged and does not skip the login
                    // check below.
                    if (m_iErrorCode == (int)ErrorCode_Messages.NetworkNotAvaliable || m_iErrorCode == (int)ErrorCode_Messages.ServerConnectionDissconnected || m_iErrorCode == 0)

                    {
                        try
                        {
                            if (OnStatus != null)
                                OnStatus(strErrorMessage);
                            m_Reader2Obj.Serialize(m_StrSerializePath);
                        }
                        catch (Exception ex)
                        {
                            m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
                        }
                    }


                    // A wrong user name or password is reported with the credential user name.
                    if (m_iErrorCode == (int)ErrorCode_Messages.IncorrectUserNamePwd)
                    {
                        OnLoginFailed(m_objClassSourceCredentials.STR_USER_NAME);
                    }

                   #endregion

                }
                catch (Exception ex)
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
                }
            }
        }



        #region changeDateTimeFormat

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void changeDateTimeFormat(DateTime p_date)
        {
            string _MethodName = "changeDateTimeFormat";
            string dateTime = string.Empty;
            try
            {
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
            }
        }
        #endregion

        #region event eGetFolder

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void f_Reader2Obj_eGetFolder(object p_FolderObj)
        {
            string _MethodName = "f_Reader2Obj_eGetFolder";

            try
            {
                // Hands each folder to the write manager, which creates it in the output. A failed
                // cast or write is logged.
                m_objFileWriteManager.writeFolder((Folder)p_FolderObj);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
            }
        }
        #endregion

        #region event eGetMail



        #region eventhandler for each format

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void f_Reader2Obj_eGetMail(object p_MessageObj)
        {
            // Converts each mail to the selected output format. Before that it applies the demo
            // cap and, for OAuth, resolves the user name from the mailbox ID.
            string _MethodName = "f_Reader2Obj_eGetMail";

            try
            {
                GenericMessageItem f_message = p_MessageObj as GenericMessageItem;
                // The direct cast throws for any object that is not a Mail; the catch below logs
                // it and the item is dropped.
                Mail p_objMail = (Mail)p_MessageObj;
                // Demo, non-OAuth: once 100 mails have been handled, stop runs on a new thread so
                // this handler returns without waiting for StopProcess. The mail that hit the cap
                // is not written.
                if (m_bISDemoVersion && !m_objClassDownLoadOptions.IsOauthCredential)
                {
                    if (m_demoCount >= 100)
                    {
                        Thread t = new Thread(stop);
                        t.Start();
                        return;
                    }
                }
                if (m_objClassDownLoadOptions.IsOauthCredential)
                {
                    string strMailboxID = p_objMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strMailboxID;
                    // Reads the ID-to-name map filled by m_Reader2Obj_eGetMailbox. An ID missing
                    // from the map throws, and the mail is only logged.
                    m_UserName = m_UserIDList[strMailboxID].ToString();
                }
                // Formats other than EML, MBOX, MSG and PST write nothing, but the count below
                // still rises.
                switch (m_objClassDownLoadOptions.EMLFORMAT)
                {
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EML: ConvertMailToEml(p_objMail); break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MBOX: ConvertMailToMBox(p_objMail); break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MSG: ConvertMailToMSG(p_objMail); break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.PST: ConvertMailToPST(p_objMail); break;
                }
                // Counted after every handled mail, in OAuth mode too, although the cap above is
                // checked only for non-OAuth.
                m_demoCount += 1;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void stop()
        {
            string _MethodName = "stop";
            try
            {
                // The flag is set before StopProcess. When the reader then reports
                // DownloadingStopExplicitly, the scan code treats it as a requested stop rather
                // than a pause.
                m_bStopExplicitly = true;
                m_Reader2Obj.StopProcess();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, _MethodName, ex);
            }
        }

        #endregion


        #endregion

        #region RemoveInvalidChar
        /// <summary>
        /// To eliminate if file contain any invalid character
        /// </summary>
        /// <param name="strString"></param>
        /// <returns></returns>
        /// 

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string RemoveInvalidChar(string strString)
        {
            // Replaces each of the nine characters / \ : * ? " < > | with an underscore; for
            // example "a/b:c?" becomes "a_b_c_". A null input throws inside the try, and null is
            // returned.
            string _MethodName = "RemoveInvalidChar";
            try
            {
                if (strString.Contains("/"))
                {
                    strString = strString.Replace("/", "_");
                }
                if (strString.Contains("\\"))
                {
                    strString = strString.Replace("\\", "_");
                }
                if (strString.Contains(":"))
                {
                    strString = strString.Replace(":", "_");
                }
                if (strString.Contains("*"))
                {

                    strString = strString.Replace("*", "_");
                }
                if (strString.Contains("?"))
                {
                    strString = strString.Replace("?", "_");
                }
                if (strString.Contains("\""))
                {
                    strString = strString.Replace("\"", "_");
                }
                if (strString.Contains("<"))
                {
                    strString = strString.Replace("<", "_");
                }
                if (strString.Contains(">"))
                {
                    strString = strString.Replace(">", "_");
                }
                if (strString.Contains("|"))
                {
                    strString = strString.Replace("|", "_");
                }
                return strString;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region removeInvalidChar


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string removeInvalidChar(string fileName)
        {
            try
            {
                // Uses the platform's list of characters not allowed in file names, which on
                // Windows also covers control characters. It can therefore replace more characters
                // than RemoveInvalidChar.
                char[] invlidChar = Path.GetInvalidFileNameChars();

                // Null or empty names return null, so callers must handle a null file name.
                if (string.IsNullOrEmpty(fileName))
                    return null;

                foreach (char c in invlidChar)
                {
                    fileName = fileName.Replace(c, '_');
                }

                return fileName;
            }
            catch (Exception)
            {

                return null;
            }
        }
        #endregion


        #endregion
    }
}

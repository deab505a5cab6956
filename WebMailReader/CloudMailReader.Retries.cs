using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.IO;
using System.Threading;

using TORTEZA.MessagingHelper;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using TORTEZA.Reader.Reader2;
using Logger;
using TORTEZA.MailExaminerCommon;

namespace TORTEZA.WebMailReader
{
    internal partial class CloudMailReader : ICloudReader
    {
        /// <summary>
        /// An error code of 0 is stored as Gmail_IMAPUploadLimitReached, which makes
        /// RETRY_Connection refuse further reconnects. The raw code is still passed on to
        /// setLastErrorCode.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void f_ObjEmailEngine_eve_CheckForConnection(int p_ErrorCode)
        {
            try
            {
                if (p_ErrorCode == 0) this.LastErrorCode = ErrorCode_Messages.Gmail_IMAPUploadLimitReached;

                if (this.setLastErrorCode != null)
                    this.setLastErrorCode(p_ErrorCode);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckForConnection  :", ex); ;
            }
        }

        /// <summary>
        /// The engine polls this flag to decide whether to hold off between steps.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool f_ObjEmailEngine_eve_CheckPauseStatus()
        {
            return this.m_bPauseProcess;
        }

        /// <summary>
        /// Adds or removes a mail in the invalid list under its lock. An add for a key already
        /// present keeps the first info, and a remove of an absent key does nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void f_ObjEmailEngine_eve_SetInvlidID(string p_MaiId, bool p_isremove, ImproperMailInfo p_info)
        {
            try
            {
                if (p_isremove)
                {
                    if (this.m_InvalidMailList != null)
                        lock (this.m_InvalidMailList)
                        {
                            if (this.m_InvalidMailList.ContainsKey(p_MaiId))
                            {
                                this.m_InvalidMailList.Remove(p_MaiId);
                                p_MaiId = null;
                            }
                        }
                }
                else
                {
                    lock (this.m_InvalidMailList)
                    {
                        if (!(this.m_InvalidMailList.ContainsKey(p_MaiId)))
                        {
                            this.m_InvalidMailList.Add(p_MaiId, p_info);
                            p_MaiId = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_SetInvlidID() :", ex); ;
            }

            p_MaiId = null;
            p_info = null;
        }

        /// <summary>
        /// Returns true only when the demo cap stops intake; otherwise it returns false, including
        /// on a stop request. The count is checked before it is raised, so counts 0 to 99 let 100
        /// mails through. The count also grows outside demo mode.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool f_ObjEmailEngine_eve_GetSysEmail(Mail p_objMail, MailID p_MailID, MailEntry p_MailEntry)
        {
            string l_strMailKeyID = null;
            try
            {
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }

                if (m_IsDemo)
                    if (m_DemoMailCount >= 100)
                    {
                        this.LastErrorCode = ErrorCode_Messages.LicenseExpired;
                        p_objMail = null;
                        return true;
                    }

                if (this.mailFound != null) this.mailFound(p_objMail);

                m_DemoMailCount++;

                l_strMailKeyID = p_MailID.GetUniqueID();
                if (m_folderList.ContainsKey(p_MailID.m_objFolderID.m_strFolderID))
                {
                    if (m_folderList[p_MailID.m_objFolderID.m_strFolderID].MailList == null)
                        m_folderList[p_MailID.m_objFolderID.m_strFolderID].MailList = new Dictionary<string, MailEntry>();

                    // An entry is added only the first time its key is seen. LastDownloadedUID is
                    // updated even for a repeat.
                    if (!m_folderList[p_MailID.m_objFolderID.m_strFolderID].MailList.ContainsKey(l_strMailKeyID))
                    {
                        m_folderList[p_MailID.m_objFolderID.m_strFolderID].MailList.Add(l_strMailKeyID, p_MailEntry);
                    }

                    m_folderList[p_MailID.m_objFolderID.m_strFolderID].LastDownloadedUID = p_MailEntry.Mail_Uid;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_GetSysEmail() :", ex); ;
            }

            p_objMail = null;
            p_MailID = null;
            p_MailEntry = null;
            l_strMailKeyID = null;

            return false;
        }

        /// <summary>
        /// Returns true when the stored flag is anything but Unread. It returns false when the list
        /// is null or the lookup throws, and the error is logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool f_ObjEmailEngine_eve_CheckUidList(string p_Uid)
        {
            bool p_bFlag = false;
            try
            {
                if (m_UidList != null)
                {
                    if (m_UidList[p_Uid].Equals(CloudMailReader.Flags.Unread.ToString()))
                        p_bFlag = false;
                    else
                        p_bFlag = true;
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckUidList() :", ex); ;
            }
            p_Uid = null;
            return p_bFlag;
        }

        /// <summary>
        /// Returns true only when the folder's SkippedUids holds the ID. An unknown folder key
        /// throws, is logged, and gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool f_ObjEmailEngine_eve_CheckSkipMailID(string p_Id, string p_KeyID)
        {
            bool p_bFlag = false;
            try
            {
                if (m_folderList != null && m_folderList[p_KeyID].SkippedUids != null)
                {
                    if (m_folderList[p_KeyID].SkippedUids.Contains(p_Id))
                        p_bFlag = true;
                    else
                        p_bFlag = false;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckSkipMailID() :", ex);
                p_bFlag = false;
            }
            p_Id = null;
            p_KeyID = null;

            return p_bFlag;
        }

        /// <summary>
        /// Errors are logged here so the engine's callback never sees an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void f_ObjEmailEngine_eve_AddUidInvalidList(string folderName, FolderID p_folderId, string EmlFileName, MailID mailid, string uid)
        {
            try
            {
                this.AddUidInvalidList(folderName, p_folderId, EmlFileName, mailid, uid);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_AddUidInvalidList() :", ex);
            }
            folderName = null;
            p_folderId = null;
            EmlFileName = null;
            mailid = null;
            uid = null;
        }

        /// <summary>
        /// Returns true only when the uid was added. A null list or an unknown folder key gives
        /// false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool f_ObjEmailEngine_eve_AddSkipMailID(string p_UID, string p_ID)
        {
            bool p_bFlag = false;
            try
            {
                if (m_folderList != null && m_folderList[p_ID].SkippedUids != null)
                {
                    m_folderList[p_ID].SkippedUids.Add(p_UID);
                    p_bFlag = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "eve_AddInvalidMailID() :", ex);
                p_bFlag = false;
            }
            p_UID = null;
            p_ID = null;

            return p_bFlag;
        }

        /// <summary>
        /// Builds a separate email connection. The socket receive timeout is 60 s under
        /// isUse_Max_Value, and the SSL read timeout is 120 s, shorter than the 180 s used in
        /// RETRY_Connection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool retryTCPConnectionEmail(ref TcpClient p_TCPClient, ref SslStream p_sslStream)
        {
            bool l_bFlage = false;
            try
            {
                // Without network there is no point opening a socket; false tells the caller the
                // retry did not happen.
                if (!InternetConnectionCheck())
                {
                    m_objLogFile.LogInformation(CLASS_NAME + "  --RETRY_Connection-- Network not available.");
                    return false;
                }
                m_objLogFile.LogError(CLASS_NAME, "retryTCPConnectionEmail() :", "-----------Inside RETRY_Connection-----------");
                CreateTCPForEmails(ref p_TCPClient);
                if (this.isUse_Max_Value)
                    p_TCPClient.ReceiveTimeout = 60000;
                else
                    p_TCPClient.ReceiveTimeout = this.RECEIVE_tIMEOUT;

                p_sslStream = new SslStream(p_TCPClient.GetStream());
                p_sslStream.ReadTimeout = 120000;

                if (AuthenticateAndLoginforEmail(ref p_TCPClient, ref p_sslStream))
                    l_bFlage = true;
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "retryTCPConnectionEmail() :", objException); ;
                m_objLogFile.LogError(CLASS_NAME, "retryTCPConnectionEmail() Stacktarce:", objException.StackTrace);
            }
            return l_bFlage;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void readEmailData(object p_ThreadObj)
        {
            string folderName = null;
            SslStream sslStream = null;
            FolderID folderId = null;
            string uid = null;
            ReceiveResponseParams _Params = null;
            string EmlFileName = null;
            string strReadEmailFunName = "readEmail";
            string ResultString = null;
            MailManipulator l_objMailExaminer = null;
            MailID p_objMailID = null;

            try
            {

                try
                {
                    #region "Retrive data from ThreadData"
                    _Params = ((ThreadData)p_ThreadObj)._Params;
                    folderId = ((ThreadData)p_ThreadObj).folderId;
                    folderName = ((ThreadData)p_ThreadObj).folderName;
                    string p_strFolderPath = ((ThreadData)p_ThreadObj).folderPath;
                    uid = ((ThreadData)p_ThreadObj).uid;

                    m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails Current UID IS --->" + uid);
                    #endregion "Retrive data from ThreadData"

                    // Returning here still runs the finally block, which releases the thread
                    // count.
                    if (m_bStopProcess)
                    {
                        m_objLogFile.LogInformation(strReadEmailFunName + " ::::Error Set as : :: DownloadingStopExplicitly");
                        this.LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return;
                    }

                    // A dropped socket is reconnected and the folder selected again before
                    // fetching. The extra check confirms the new stream can actually be read.
                    if (!this.m_tcpClient.Connected)
                    {
                        if (!retryConnection(folderName, ref sslStream))
                            return;
                        else
                        {
                            if (!sslStream.CanRead || !m_tcpClient.Connected) return;
                        }
                    }

                    // A uid given up on after too many retries is never downloaded again in this
                    // session.
                    if (this.m_folderList[folderId.m_strFolderID].SkippedUids.Contains(uid)) return;

                    try
                    {
                        ResultString = null;

                        // The name joins reader ID, folder ID and uid with no separator, for
                        // example "R1" + "F2" + "345" gives "R1F2345.eml".
                        EmlFileName = (Path.Combine(m_DestinationPath, folderId.m_objMailboxId.m_strReaderID + folderId.m_strFolderID + uid)) + ".eml";

                        try
                        {
                            // The fetch below appends to this file, so a leftover file from an
                            // earlier attempt would be joined to the new data. If the first delete
                            // throws, it is tried once more and a second failure is ignored.
                            if (File.Exists(EmlFileName)) File.Delete(EmlFileName);
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                if (File.Exists(EmlFileName)) File.Delete(EmlFileName);
                            }
                            catch (Exception) { }
                        }

                        if (!this.m_downLoadParams.DownloadOnlyHeaders)
                        {
                            #region "Full Mail Download"

                            // Each command gets a new params object, so the result and retry flags
                            // from ThreadData or an earlier command do not carry over.
                            _Params = null;
                            _Params = new ReceiveResponseParams();

                            // The header date check runs only when both filter bounds are set. A
                            // false result, whether from a failed fetch or a date out of range,
                            // skips the mail without recording it as invalid.
                            if (!String.IsNullOrEmpty(m_downLoadParams.FromFilterDate) && !String.IsNullOrEmpty(m_downLoadParams.ToFilterDate))
                            {
                                bool l_blnApplyDateFilter = this.ApplyDateFilterBeforeDownloading(sslStream, uid);
                                if (!l_blnApplyDateFilter)
                                    return;
                            }

                            _Params.command = "$ UID FETCH " + uid + " body[]\r\n";
                            _Params.ssl = sslStream;
                            _Params.bAppendDataTofile = true;
                            _Params.fileName = EmlFileName;
                            ResultString = receiveResponse(_Params);
                            int p_intRetryDownloadingCount = 0;
                            ReceiveResponseParams o_Params = null;
                            // A forced close is followed by one reconnect and refetch at once. A
                            // null result means the reconnect failed, so RetryDownloading is set
                            // to let the loop below try again.
                            if (_Params.isForceFullyCloseConnection)
                            {
                                retryConnection(folderName, ref sslStream);
                                o_Params = retryDownloading(uid, folderName, EmlFileName, ref this.m_tcpClient, ref sslStream);
                                if (o_Params != null) _Params = o_Params;
                                else _Params.RetryDownloading = true;
                            }
                            // Retries only while the socket is down and the last attempt asked for
                            // a retry, at most RETRY_DOWNLOADING_COUNT times. When the limit is
                            // passed and the last result failed, the uid goes into SkippedUids,
                            // and the check above makes later passes skip it.
                            while (!this.m_tcpClient.Connected && _Params.RetryDownloading)
                            {
                                if (!InternetConnectionCheck() || m_bStopProcess) break;
                                if (++p_intRetryDownloadingCount > this.RETRY_DOWNLOADING_COUNT)
                                {
                                    if (!_Params.result)
                                        this.m_folderList[folderId.m_strFolderID].SkippedUids.Add(uid);
                                    break;
                                }
                                o_Params = retryDownloading(uid, folderName, EmlFileName, ref this.m_tcpClient, ref sslStream);
                                if (o_Params != null) _Params = o_Params;
                                else _Params.RetryDownloading = true;
                            }
                            #endregion
                        }
                        else
                        {
                            #region "Headers Only download"

                            _Params = null;
                            _Params = new ReceiveResponseParams();

                            _Params.command = "$ UID FETCH " + uid + " (FLAGS body[header])\r\n";
                            _Params.ssl = sslStream;
                            _Params.bAppendDataTofile = true;

                            _Params.fileName = EmlFileName;
                            ResultString = receiveResponse(_Params);

                            if (!_Params.result)
                            {
                                m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails Downloading for mail id failed.:" + uid);
                                return;
                            }

                            #endregion
                        }

                        #region "Check whether mail is read or unread"
                        String p_StrUID = null;
                        l_objMailExaminer = new TORTEZA.MessagingHelper.MailManipulator();
                        l_objMailExaminer.eGetAttachment += new TORTEZA.MessagingHelper.AttachmentFound1(m_objMailManipulator_eGetAttachment);
                        l_objMailExaminer.m_objMail = new Mail();
                        lock (this.m_UidList)
                        {
                            // A FETCH of body[] or body[header] sets \Seen on the server. For a
                            // mail that was unread before download, this STORE removes \Seen again
                            // so the server state is left as it was.
                            if (this.m_UidList[uid].Equals(CloudMailReader.Flags.Unread.ToString()))
                            {
                                _Params = null;
                                _Params = new ReceiveResponseParams();

                                _Params.command = "$ UID STORE " + uid + " -FLAGS (\\Seen)\r\n";
                                _Params.ssl = sslStream;
                                _Params.bAppendDataTofile = false;

                                _Params.fileName = EmlFileName;
                                ResultString = receiveResponse(_Params);
                            }

                            // Any flag value other than Read counts as unread here. The suffix
                            // goes into the mail ID, for example uid "345" becomes "345-1" when
                            // read and "345-0" when unread.
                            if (this.m_UidList[uid].Equals(CloudMailReader.Flags.Read.ToString()))
                            {
                                p_StrUID = uid + "-1";
                                l_objMailExaminer.m_objMail.UnRead = false;
                            }
                            else
                            {
                                p_StrUID = uid + "-0";
                                l_objMailExaminer.m_objMail.UnRead = true;
                            }
                        }
                        #endregion

                        p_objMailID = new MailID(m_objMailbox.m_objMailboxID.m_strReaderID, m_objMailbox.m_objMailboxID.m_strMailboxID, folderId.m_strFolderID, p_StrUID);
                        Boolean _ProcessSuccess = false;

                        // A missing EML marks the mail improper. ProcessMail still runs so the
                        // improper branch below can record it.
                        if (!string.IsNullOrWhiteSpace(EmlFileName) && !System.IO.File.Exists(EmlFileName))
                        {
                            m_objLogFile.LogInformation("Eml file is not present.");
                            _Params.isMailProper = false;
                        }

                        Mail l_objMail = this.ProcessMail(EmlFileName, p_strFolderPath, p_objMailID, true, null, m_downLoadParams.DownloadOnlyHeaders,
                             l_objMailExaminer, out _ProcessSuccess, _Params.isMailProper, uid);

                        // The mail is raised only when every check passes. Otherwise success is
                        // forced to false, so the mail is not counted as downloaded and
                        // LastDownloadedUID is not moved.
                        if (mailFound != null && _ProcessSuccess != false && null != l_objMail && !m_bStopProcess && _Params.isMailProper && _Params.result)
                        {
                            m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Raise mail event.");
                            lock (this.mailFound)
                            {
                                this.mailFound(l_objMail);
                            }
                            m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Out of mail event.");

                            p_StrUID = p_objMailID.GetUniqueID();
                            // A mail that now succeeds is removed from the invalid list, clearing
                            // an entry left by an earlier failed attempt.
                            if (this.m_InvalidMailList != null)
                                lock (this.m_InvalidMailList)
                                {
                                    if (this.m_InvalidMailList.ContainsKey(p_StrUID))
                                    {
                                        this.m_InvalidMailList.Remove(p_StrUID);
                                        p_StrUID = null;
                                    }
                                }
                        }
                        else
                            _ProcessSuccess = false;

                        // Failed mails are listed only when ProcessMail returned an object. The
                        // first entry for a unique ID is kept and later ones are ignored.
                        if ((!_Params.isMailProper || !_ProcessSuccess) && null != l_objMail)
                        {
                            #region Improper Mail
                            ImproperMailInfo p_objImproperInfo = new ImproperMailInfo();
                            p_StrUID = null;
                            try
                            {
                                p_objImproperInfo.EMLPath = l_objMail.m_strEMLFilePath;
                                p_objImproperInfo.Subject = l_objMail.Subject;
                                p_objImproperInfo.UID = uid;
                                p_objImproperInfo.FolderName = folderName;
                                p_objImproperInfo.FolderId = folderId;
                                p_objImproperInfo.FolderPath = l_objMail.m_strFolderPath;

                                p_StrUID = p_objMailID.GetUniqueID();
                                lock (this.m_InvalidMailList)
                                {
                                    if (!this.m_InvalidMailList.ContainsKey(p_StrUID))
                                    {
                                        m_objLogFile.LogError("Add mail to error list :: " + p_StrUID, "", "From folder :: " + folderName);
                                        this.m_InvalidMailList.Add(p_StrUID, p_objImproperInfo);
                                        p_StrUID = null;
                                    }
                                }
                            }
                            catch (Exception objex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, " [DownloadFolderMails: While adding improper mail to list] ", objex);
                            }

                            #endregion Improper Mail
                        }

                        // LastDownloadedUID moves forward only on success, so a failed uid does
                        // not advance the resume point.
                        if (this.m_folderList.ContainsKey(folderId.m_strFolderID) && _ProcessSuccess)
                        {
                            this.m_folderList[folderId.m_strFolderID].LastDownloadedUID = uid;
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, " [DownloadFolderMails:Downloading mail] ", ex);
                        // Any error during download records the uid as invalid. If the failure
                        // happened before the mail ID was built, adding the entry throws inside
                        // AddUidInvalidList and is only logged.
                        this.AddUidInvalidList(folderName, folderId, EmlFileName, p_objMailID, uid);
                    }
                }
                catch (Exception) { }
            }
            finally
            {
                // This runs on every exit path, including the early returns, so the worker count
                // and the wake-up event stay balanced with the threads started. Skipping it would
                // leave a waiter blocked.
                Interlocked.Decrement(ref m_intThreadCounter);
                m_ManualResetEvent.Set();
            }
        }

        /// <summary>
        /// FolderPath takes the folder name, since no path is known at this point. A duplicate
        /// unique ID keeps the existing entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddUidInvalidList(string folderName, FolderID p_folderId, string EmlFileName, MailID mailid, string uid)
        {
            ImproperMailInfo l_objError = new ImproperMailInfo();
            String p_StrUID = null;
            try
            {
                l_objError.EMLPath = EmlFileName;
                l_objError.UID = uid;
                l_objError.FolderName = folderName;
                l_objError.FolderId = p_folderId;
                l_objError.FolderPath = folderName;
                p_StrUID = mailid.GetUniqueID();
                lock (this.m_InvalidMailList)
                {
                    if (!this.m_InvalidMailList.ContainsKey(p_StrUID))
                    {
                        this.m_InvalidMailList.Add(p_StrUID, l_objError);
                        p_StrUID = null;
                        m_objLogFile.LogInformation("AddUidInvalidListMaiId added to invalid list.");
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "AddUidInvalidList", "adding mail not proper list", ex);
            }
        }

        /// <summary>
        /// Reconnects and logs in again on m_tcpClient. It gives up at once on a stop request, an
        /// upload-limit or IMAP-disabled error, or no network.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool RETRY_Connection(ref SslStream sslStream)
        {
            bool l_bFlage = false;
            try
            {
                if (m_bStopProcess)
                {
                    this.LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }

                if (LastErrorCode == ErrorCode_Messages.Gmail_IMAPUploadLimitReached ||
                    LastErrorCode == ErrorCode_Messages.IMAPNotEnabled) return false;

                if (!m_bInternetConnection)
                    return false;

                m_objLogFile.LogInformation(CLASS_NAME + "  --RETRY_Connection-- In RETRY_Connection method.");
                if (!InternetConnectionCheck())
                {
                    m_objLogFile.LogInformation(CLASS_NAME + "  --RETRY_Connection-- Network not available.");
                    return false;
                }

                // Stop is checked again because the network check may take time and a stop may
                // arrive meanwhile.
                if (m_bStopProcess)
                {
                    this.LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }

                CreateTcpClient(1);
                if (this.isUse_Max_Value)
                    m_tcpClient.ReceiveTimeout = 60000;
                else
                    m_tcpClient.ReceiveTimeout = this.RECEIVE_tIMEOUT;

                sslStream = new SslStream(m_tcpClient.GetStream());
                sslStream.ReadTimeout = 180000;
                if (AuthenticateAndLogin(ref sslStream))
                    l_bFlage = true;

                // Set followed by Reset acts as a pulse. Threads already waiting on
                // m_ManualResetTCP are released, and later waits block until the next successful
                // reconnect.
                if ((l_bFlage) && m_ManualResetTCP != null)
                {
                    m_ManualResetTCP.Set();
                    m_ManualResetTCP.Reset();
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, " [RETRY_Connection] ", objException); ;
            }
            m_objLogFile.LogInformation(CLASS_NAME + "  --RETRY_Connection-- Out RETRY_Connection method.");
            return l_bFlage;
        }

        /// <summary>
        /// A new IMAP session has no mailbox selected, so the folder is selected again before any
        /// UID command. The result of that SELECT is the return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool retryConnection(string folderName, ref SslStream sslStream)
        {
            ReceiveResponseParams _Params = null;

            try
            {
                if (m_bStopProcess)
                {
                    this.LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }
                m_objLogFile.LogInformation(CLASS_NAME + "  --retryConnection-- In retryConnection method.");
                if (RETRY_Connection(ref sslStream))
                {
                    _Params = new ReceiveResponseParams();
                    _Params.command = "$ SELECT " + folderName + "\r\n";
                    _Params.ssl = sslStream;
                    _Params.bAppendDataTofile = false;
                    String ResultString = receiveResponse(_Params);
                    return _Params.result;
                }
                else
                    return false;
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, " [retryConnection] ", objException); ;
            }
            m_objLogFile.LogInformation(CLASS_NAME + "  --retryConnection-- Out retryConnection method.");
            return _Params.result;
        }

        /// <summary>
        /// Keeps the current connection if it can still read and write, otherwise reconnects. It
        /// then selects the folder and fetches the body into the EML file. Null means no attempt
        /// was made; a params object with result false means SELECT or FETCH failed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        ReceiveResponseParams retryDownloading(String uid, String folderName, String EmlFileName, ref TcpClient p_tcpClient, ref SslStream sslStream)
        {
            ReceiveResponseParams _Params = null;
            try
            {
                bool p_blnRetryResult = false;
                if (p_tcpClient.Connected && sslStream != null && sslStream.CanRead && sslStream.CanWrite)
                    p_blnRetryResult = true;
                else
                    p_blnRetryResult = RETRY_Connection(ref sslStream);

                if (p_blnRetryResult)
                {
                    _Params = new ReceiveResponseParams();
                    _Params.command = "$ SELECT " + folderName + "\r\n";
                    _Params.ssl = sslStream;
                    _Params.bAppendDataTofile = false;
                    receiveResponseForEmail(ref p_tcpClient, _Params);
                    if (!_Params.result) return _Params;
                    _Params.command = "$ UID FETCH " + uid + " body[]\r\n";
                    _Params.ssl = sslStream;
                    _Params.bAppendDataTofile = true;
                    _Params.fileName = EmlFileName;
                    receiveResponseForEmail(ref p_tcpClient, _Params);
                    return _Params;
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, " [retryDownloading] ", objException); ;
            }
            return _Params;
        }

        /// <summary>
        /// Fetches only the header and keeps the mail when its local date falls within
        /// FromFilterDate to ToFilterDate, both bounds inclusive. A failed fetch, a parse error or
        /// a missing bound gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool ApplyDateFilterBeforeDownloading(SslStream sslStream, String uid)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " ApplyDateFilterBeforeDownloading In ApplyDateFilterBeforeDownloading method.");
            ReceiveResponseParams _Params = null;
            string ResultString = null;
            Chilkat.Email chilkatMail = null;
            bool bResult = false;
            try
            {
                _Params = null;
                _Params = new ReceiveResponseParams();
                _Params.command = "$ UID FETCH " + uid + " (FLAGS body[header])\r\n";
                _Params.ssl = sslStream;
                _Params.bAppendDataTofile = false;
                ResultString = receiveResponse(_Params);
                if (!_Params.result) return bResult;

                chilkatMail = new Chilkat.Email();
                chilkatMail.SetFromMimeText(ResultString);

                if (!String.IsNullOrEmpty(this.m_downLoadParams.FromFilterDate) && !String.IsNullOrEmpty(this.m_downLoadParams.ToFilterDate))
                {
                    DateTime fromDate = Convert.ToDateTime(this.m_downLoadParams.FromFilterDate);
                    DateTime toDate = Convert.ToDateTime(this.m_downLoadParams.ToFilterDate);

                    // Only the date part of the mail is compared, so any mail on the ToFilterDate
                    // day passes when that bound has no time.
                    if (fromDate <= chilkatMail.LocalDate.Date && chilkatMail.LocalDate.Date <= toDate)
                        bResult = true;
                    else
                    {
                        m_objLogFile.LogInformation(CLASS_NAME + " ApplyDateFilterBeforeDownloading --Filter out by the date filter.");
                        bResult = false;
                    }
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ApplyDateFilterBeforeDownloading] ", objException); ;
            }

            _Params = null;
            ResultString = null;
            if (null != chilkatMail)
            {
                chilkatMail.Dispose();
                chilkatMail = null;
            }
            m_objLogFile.LogInformation(CLASS_NAME + " ApplyDateFilterBeforeDownloading Out ApplyDateFilterBeforeDownloading method.");
            return bResult;
        }

        /// <summary>
        /// Only flags the mail \Deleted; .silent suppresses the untagged FETCH reply. The mail
        /// stays on the server until an EXPUNGE runs. After a forced close it tries up to
        /// RETRY_DOWNLOADING_COUNT reconnects, and stores the flag again only if one succeeds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        String deleteTheMailAfterDownloadComplete(System.Net.Security.SslStream sslStream, String uid)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " deleteTheMail In deleteTheMail method.");
            ReceiveResponseParams _Params = null;
            string ResultString = null;
            String strResult = null;
            try
            {
                _Params = null;
                _Params = new ReceiveResponseParams();

                _Params.command = "$ UID STORE " + uid + " +FLAGS.silent (\\Deleted)\r\n";
                _Params.ssl = sslStream;
                _Params.bAppendDataTofile = false;

                ResultString = receiveResponse(_Params);

                if (_Params.isForceFullyCloseConnection)
                {
                    Boolean Result = false;
                    for (int retry = 0; retry < RETRY_DOWNLOADING_COUNT; retry++)
                    {
                        if (this.RETRY_Connection(ref sslStream))
                        {
                            Result = true;
                            break;
                        }
                    }

                    _Params = new ReceiveResponseParams();
                    _Params.command = "$ UID STORE " + uid + " +FLAGS.silent (\\Deleted)\r\n";
                    _Params.ssl = sslStream;
                    _Params.bAppendDataTofile = false;
                    if (Result)
                    {
                        ResultString = receiveResponse(_Params);
                    }
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "deleteTheMail", objException);
            }
            _Params = null;
            ResultString = null;
            m_objLogFile.LogInformation(CLASS_NAME + " deleteTheMail Out deleteTheMail method.");
            return strResult;
        }

        /// <summary>
        /// Clears \Deleted on the source, copies the mail to Trash, then flags the copy \Deleted
        /// \Seen and expunges Trash. This leaves Trash as the selected mailbox, so the source
        /// folder must be selected again before further UID commands on it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void deleteTheMail(System.Net.Security.SslStream sslStream, String uid)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " deleteTheMail In deleteTheMail method.");
            ReceiveResponseParams _Params = null;
            string ResultString = null;
            String p_strMailUid = null;
            try
            {
                _Params = null;
                _Params = new ReceiveResponseParams();
                _Params.command = "$ UID STORE " + uid + " -FLAGS.silent (\\Deleted)\r\n";
                _Params.ssl = sslStream;
                _Params.bAppendDataTofile = false;

                ResultString = receiveResponse(_Params);

                _Params = null;
                _Params = new ReceiveResponseParams();
                _Params.command = "$ UID COPY " + uid + " \"[Gmail]/Trash\"\r\n";
                _Params.ssl = sslStream;
                _Params.bAppendDataTofile = false;

                ResultString = receiveResponse(_Params);

                // The copy's UID in Trash comes from the COPYUID code of the COPY reply. If it
                // cannot be read, the STORE below is sent with a null UID.
                p_strMailUid = RetriveTheCopiedUID(ResultString);

                _Params = null;
                _Params = new ReceiveResponseParams();

                try
                {
                    _Params.command = "$ SELECT \"[Gmail]/Trash\"\r\n";
                }
                catch (Exception ex)
                {
                    _Params.command = ("$ SELECT \"[Gmail]/Bin\"\r\n");
                }

                _Params.ssl = sslStream;
                _Params.bAppendDataTofile = false;
                receiveResponse(_Params);
                // An empty reply is taken to mean the label does not exist, and plain "Trash" is
                // tried next.
                if (String.IsNullOrEmpty(_Params.DownloadingString))
                {
                    _Params.command = "$ SELECT \"Trash\"\r\n";
                    receiveResponse(_Params);
                }

                if (_Params.result)
                {
                    _Params = null;
                    _Params = new ReceiveResponseParams();
                    _Params.command = "$ UID STORE " + p_strMailUid + " +FLAGS.silent (\\Deleted \\Seen)\r\n";
                    _Params.ssl = sslStream;
                    _Params.bAppendDataTofile = false;

                    ResultString = receiveResponse(_Params);
                }

                _Params = null;
                _Params = new ReceiveResponseParams();
                _Params.command = "$ EXPUNGE\r\n";
                _Params.ssl = sslStream;
                _Params.bAppendDataTofile = false;

                ResultString = receiveResponse(_Params);
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "deleteTheMail", objException);
            }
            _Params = null;
            ResultString = null;
            p_strMailUid = null;
            m_objLogFile.LogInformation(CLASS_NAME + " deleteTheMail Out deleteTheMail method.");
        }

        /// <summary>
        /// Takes the text between the first '[' and the first ']' and returns its last
        /// space-separated word. For example "$ OK [COPYUID 11 42 7] done" gives "7". A missing or
        /// misordered bracket makes Substring throw, and null is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        String RetriveTheCopiedUID(String ResultString)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " RetriveTheCopiedUID In RetriveTheCopiedUID method.");
            String p_strCopiedUID = null;
            String p_strOutput = null;
            int iStart = 0;
            int iEnd = 0;
            String[] splited = null;
            try
            {
                iStart = ResultString.IndexOf("[");
                iEnd = ResultString.IndexOf("]");
                p_strOutput = ResultString.Substring(iStart, iEnd - iStart);

                splited = p_strOutput.Split(' ');

                p_strCopiedUID = splited[splited.Length - 1];
                p_strCopiedUID = p_strCopiedUID.Trim();
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "RetriveTheCopiedUID", objException);
            }
            p_strOutput = null;
            splited = null;
            m_objLogFile.LogInformation(CLASS_NAME + " RetriveTheCopiedUID Out RetriveTheCopiedUID method.");
            return p_strCopiedUID;
        }

        /// <summary>
        /// Maps 1 to 12 onto the month names in CloudMessage. Any other number gives null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        String getMonthValue(Int32 number)
        {
            String value = null;
            try
            {
                switch (number)
                {
                    case 1:
                        value = CloudMessage.January;
                        break;
                    case 2:
                        value = CloudMessage.February;
                        break;
                    case 3:
                        value = CloudMessage.March;
                        break;
                    case 4:
                        value = CloudMessage.April;
                        break;
                    case 5:
                        value = CloudMessage.May;
                        break;
                    case 6:
                        value = CloudMessage.June;
                        break;
                    case 7:
                        value = CloudMessage.July;
                        break;
                    case 8:
                        value = CloudMessage.August;
                        break;
                    case 9:
                        value = CloudMessage.September;
                        break;
                    case 10:
                        value = CloudMessage.October;
                        break;
                    case 11:
                        value = CloudMessage.November;
                        break;
                    case 12:
                        value = CloudMessage.December;
                        break;
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "[ getMonthValue ] ", objException);
            }
            return value;
        }
    }
}

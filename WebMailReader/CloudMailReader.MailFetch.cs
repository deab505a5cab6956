using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;
using System.Collections.Generic;
using System.IO;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using Logger;
using Chilkat;

namespace TORTEZA.WebMailReader
{
    partial class CloudMailReader : ICloudReader
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void iterateMailIDList(Object p_ThreadObj)
        {
            TcpClient p_tcpClient = null;
            string folderName = null;
            SslStream p_SslStream = null;
            FolderID folderId = null;
            ReceiveResponseParams objResParams = null;
            string folderPath = null;
            string destinationPath = null;
            MailManipulator m_objMailManipulator = null;
            MailID mailID = null;
            Dictionary<string, string> mailIDSectionquery = new Dictionary<string, string>();
            bool ResumeDownload = false;

            string Mail_UID = null;
            string mailIDSection = null;
            string UID = null;

            bool isRead = false;
            bool success = false;
            bool bEmpty = false;
            Mail currentMail = null;
            bool IsTracked = false;
            //  synchronizing the duplicat uid list
            Dictionary<string, ImproperMailInfo> sysnchronizedTempList = null;

            try
            {
                folderId = ((ThreadData)p_ThreadObj).folderId;
                folderName = ((ThreadData)p_ThreadObj).folderName;
                folderPath = ((ThreadData)p_ThreadObj).folderPath;
                m_DestinationPath = ((ThreadData)p_ThreadObj).destinationPath;
                m_downLoadParams = ((ThreadData)p_ThreadObj).downLoadParams;
                mailIDSectionquery = ((ThreadData)p_ThreadObj).mailIDDictionary;

                ResumeDownload = ((ThreadData)p_ThreadObj).ResumeDownload;

                if (m_IsDemo)
                    if (!(m_DemoMailCount < 100))
                    {
                        LastErrorCode = ErrorCode_Messages.DemoReach;
                        return;
                    }



                CreateTCPForEmails(ref p_tcpClient);

                if (!p_tcpClient.Connected)
                {
                    retryTCPConnectionEmail(ref p_tcpClient, ref p_SslStream);
                }
                else
                {

                    p_SslStream = new SslStream(p_tcpClient.GetStream());
                    p_SslStream.ReadTimeout = 120000;

                    AuthenticateAndLoginforEmail(ref p_tcpClient, ref p_SslStream);
                }

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.OperationCancelled;
                    return;
                }


                if (!InternetConnectionCheck())
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " iterateMailIDList : :: NetworkNotAvaliable");
                    LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;

                    return;
                }

                if (!p_tcpClient.Connected)
                {
                    if (!retryTCPConnectionEmail(ref p_tcpClient, ref p_SslStream))
                        return;
                    else
                    {
                        if (!p_SslStream.CanRead)
                            return;

                        if (!p_tcpClient.Connected)
                            return;
                    }
                }
                if (p_tcpClient.Connected && p_SslStream.CanRead)
                {
                    objResParams = new ReceiveResponseParams();
                    objResParams.command = "$ SELECT " + folderName + "\r\n";
                    objResParams.ssl = p_SslStream;
                    objResParams.bAppendDataTofile = false;
                    p_SslStream.ReadTimeout = 120000;

                    receiveResponseForEmail(ref p_tcpClient, objResParams);
                    if (objResParams.result == false)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (!InternetConnectionCheck())
                            {
                                m_objLogFile.LogInformation(CLASS_NAME + " iterateMailIDList : :: NetworkNotAvaliable");
                                LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;

                                return;
                            }
                            receiveResponseForEmail(ref p_tcpClient, objResParams);
                            if (objResParams.result == true)
                            {
                                break;
                            }
                        }
                    }


                    foreach (string responderID in mailIDSectionquery.Keys)
                    {
                        try
                        {
                            if (m_IsDemo)
                                if (!(m_DemoMailCount < 100))
                                {
                                    LastErrorCode = ErrorCode_Messages.DemoReach;
                                    break;
                                }

                            m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails Current UID IS --->" + responderID);

                            if (m_bStopProcess)
                            {
                                LastErrorCode = ErrorCode_Messages.OperationCancelled;
                                break;
                            }

                            checkInternet();
                            if (LastErrorCode == ErrorCode_Messages.NetworkNotAvaliable || LastErrorCode == ErrorCode_Messages.Network_Interuption)
                            {
                                break;
                            }

                            if (!m_bInternetConnection)
                            {
                                break;
                            }


                            if (!p_tcpClient.Connected)
                            {
                                if (!retryTCPConnectionEmail(ref p_tcpClient, ref p_SslStream))
                                    continue;
                                else
                                {
                                    if (!p_SslStream.CanRead)
                                        continue;

                                    if (!p_tcpClient.Connected)
                                        continue;
                                }
                            }

                            if (m_folderList != null && m_folderList[folderId.m_strFolderID].SkippedUids != null)
                            {
                                if (m_folderList[folderId.m_strFolderID].SkippedUids.Contains(responderID))
                                {
                                    continue;
                                }
                            }


                            try
                            {
                                Mail_UID = null;
                                mailIDSection = null;
                                UID = null;
                                isRead = false;
                                success = false;
                                bEmpty = false;
                                currentMail = null;
                                destinationPath = null;

                                destinationPath = System.IO.Path.Combine(m_DestinationPath, folderId.m_objMailboxId.m_strReaderID + folderId.m_strFolderID + responderID) + ".eml";

                                try
                                {
                                    if (File.Exists(destinationPath))
                                        File.Delete(destinationPath);
                                }
                                catch (Exception fe)
                                {
                                    try
                                    {
                                        if (File.Exists(destinationPath))
                                            File.Delete(destinationPath);
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (mailIDSectionquery[responderID].Equals(Flags.Unread.ToString()))
                                    isRead = false;
                                else
                                    isRead = true;


                                if (isRead)
                                {
                                    UID = responderID + "-1";
                                }
                                else
                                {
                                    UID = responderID + "-0";
                                }

                                mailID = new MailID(m_objMailbox.m_objMailboxID.m_strReaderID, m_objMailbox.m_objMailboxID.m_strMailboxID, folderId.m_strFolderID, UID);

                                //Actual Mail ID which is uniquely combined with folderid and mail uid.
                                Mail_UID = mailID.GetUniqueID();
                                mailIDSection = mailID.m_objFolderID.m_strFolderID;

                                if (m_folderList != null && m_folderList.ContainsKey(mailIDSection))
                                {
                                    if (m_folderList[mailIDSection].MailList != null)
                                        if (m_folderList[mailIDSection].MailList.ContainsKey(Mail_UID))
                                        {
                                            continue;
                                        }
                                }

                                if (!m_downLoadParams.DownloadOnlyHeaders)
                                {
                                    objResParams = null;
                                    objResParams = new ReceiveResponseParams();

                                    if (!String.IsNullOrEmpty(m_downLoadParams.FromFilterDate) && !String.IsNullOrEmpty(m_downLoadParams.ToFilterDate))
                                    {
                                        IsTracked = ApplyDateFilterBeforeDownloading(p_SslStream, responderID);
                                        if (!IsTracked)
                                        {
                                            continue;
                                        }
                                    }


                                    objResParams.command = "$ UID FETCH " + responderID + " body[]\r\n";
                                    objResParams.ssl = p_SslStream;
                                    objResParams.bAppendDataTofile = true;
                                    objResParams.fileName = destinationPath;

                                    receiveResponseForEmail(ref p_tcpClient, objResParams);

                                    int index = 0;
                                    ReceiveResponseParams objReTryParams = null;

                                    if (objResParams.isForceFullyCloseConnection)
                                    {
                                        retryTCPConnectionEmail(ref p_tcpClient, ref p_SslStream);
                                        objReTryParams = retryDownloading(responderID, folderName, destinationPath, ref p_tcpClient, ref p_SslStream);
                                        if (objReTryParams != null)
                                        {
                                            objResParams = objReTryParams;
                                        }
                                        else
                                            objResParams.RetryDownloading = true;
                                    }

                                    while (!p_tcpClient.Connected && objResParams.RetryDownloading)
                                    {
                                        if (!InternetConnectionCheck())
                                        {
                                            m_objLogFile.LogInformation(CLASS_NAME + " iterateMailIDList : :: NetworkNotAvaliable");
                                            LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;

                                            return;
                                        }
                                        if (LastErrorCode == ErrorCode_Messages.NetConnectionDisconnected) return;

                                        if ((++index) > RETRY_DOWNLOADING_COUNT)
                                        {
                                            if (objResParams.result == false)
                                                if (m_folderList != null && m_folderList[folderId.m_strFolderID].SkippedUids != null)
                                                {
                                                    m_folderList[folderId.m_strFolderID].SkippedUids.Add(responderID);
                                                    break;
                                                }
                                        }
                                        objReTryParams = retryDownloading(responderID, folderName, destinationPath, ref p_tcpClient, ref p_SslStream);
                                        if (objReTryParams != null)
                                        {
                                            objResParams = objReTryParams;
                                        }
                                        else
                                            objResParams.RetryDownloading = true;
                                    }
                                }
                                else
                                {
                                    objResParams = null;
                                    objResParams = new ReceiveResponseParams();
                                    objResParams.command = "$ UID FETCH " + responderID + " (FLAGS body[header])\r\n";
                                    objResParams.ssl = p_SslStream;
                                    objResParams.bAppendDataTofile = true;
                                    objResParams.fileName = destinationPath;



                                    if (!InternetConnectionCheck())
                                    {
                                        LastErrorCode = ErrorCode_Messages.Network_Interuption;
                                        return;
                                    }


                                    receiveResponseForEmail(ref p_tcpClient, objResParams);
                                    if (objResParams.result == false)
                                    {
                                        m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails Downloading for mail id failed.:" + responderID);
                                        continue;
                                    }
                                }




                                m_objMailManipulator = new MailManipulator();
                                m_objMailManipulator.eGetAttachment -= new AttachmentFound1(m_objMailManipulator_eGetAttachment);
                                m_objMailManipulator.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);

                                m_objMailManipulator.m_objMail = new Mail();
                                if (!isRead)
                                {
                                    m_objMailManipulator.m_objMail.UnRead = true;
                                    objResParams = null;
                                    objResParams = new ReceiveResponseParams();
                                    objResParams.command = "$ UID STORE " + responderID + " -FLAGS (\\Seen)\r\n";//Seen
                                    objResParams.ssl = p_SslStream;
                                    objResParams.bAppendDataTofile = false;
                                    objResParams.fileName = destinationPath;

                                    if (!InternetConnectionCheck())
                                    {
                                        m_objLogFile.LogInformation(CLASS_NAME + " iterateMailIDList : :: NetworkNotAvaliable");
                                        LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;

                                        return;
                                    }

                                    receiveResponseForEmail(ref p_tcpClient, objResParams);

                                }
                                else
                                    m_objMailManipulator.m_objMail.UnRead = false;

                                if (!File.Exists(destinationPath))
                                {
                                    objResParams.isMailProper = false;
                                }

                                Mail currentmail = ProcessMail(destinationPath, folderPath, mailID, true,
                                                                                                      null,
                                                                                                      m_downLoadParams.DownloadOnlyHeaders,
                                                                                                      m_objMailManipulator,
                                                                                                      out success);



                                if (mailFound != null && success == true && currentmail != null && objResParams.isMailProper && objResParams.result == true)
                                {
                                    MailEntry entry = new MailEntry();
                                    entry.Mail_Uid = responderID;

                                    if (m_bStopProcess)
                                    {
                                        LastErrorCode = ErrorCode_Messages.OperationCancelled;
                                    }
                                    if (m_IsDemo)
                                        if (!(m_DemoMailCount < 100))
                                        {
                                            LastErrorCode = ErrorCode_Messages.DemoReach;
                                            break;
                                        }

                                    if (mailFound != null)
                                    {
                                        m_DemoMailCount++;
                                        if (m_IsDemo)
                                            if (m_DemoMailCount > 100)
                                            {
                                                LastErrorCode = ErrorCode_Messages.DemoReach;
                                                break;
                                            }

                                        mailFound(currentmail);

                                    }

                                    lock (m_folderList) // the download threads share the folders' mail lists
                                    if (m_folderList.ContainsKey(mailID.m_objFolderID.m_strFolderID))
                                    {
                                        if (m_folderList[mailID.m_objFolderID.m_strFolderID].MailList == null)
                                            m_folderList[mailID.m_objFolderID.m_strFolderID].MailList = new Dictionary<string, MailEntry>();

                                        if (!m_folderList[mailID.m_objFolderID.m_strFolderID].MailList.ContainsKey(mailID.GetUniqueID()))
                                        {
                                            m_folderList[mailID.m_objFolderID.m_strFolderID].MailList.Add(mailID.GetUniqueID(), entry);
                                        }
                                        m_folderList[mailID.m_objFolderID.m_strFolderID].LastDownloadedUID = responderID;
                                    }
                                    sysnchronizedTempList = m_InvalidMailList;
                                    lock (sysnchronizedTempList)
                                    {
                                        if (m_InvalidMailList != null && m_InvalidMailList.ContainsKey(mailID.GetUniqueID()))
                                        {
                                            m_InvalidMailList.Remove(mailID.GetUniqueID());
                                        }
                                    }
                                    sysnchronizedTempList = null;

                                    m_iLimitReach_MailCount = 0;
                                }
                                else
                                {
                                    success = false;
                                }

                                if ((objResParams.isMailProper == false || success == false) && null != currentmail)
                                {
                                    ImproperMailInfo obj = new ImproperMailInfo();
                                    sysnchronizedTempList = null;

                                    try
                                    {
                                        obj.EMLPath = currentmail.m_strEMLFilePath;
                                        obj.Subject = currentmail.Subject;
                                        obj.UID = responderID;
                                        obj.FolderName = folderName;
                                        obj.FolderId = folderId;
                                        obj.FolderPath = currentmail.m_strFolderPath;
                                        obj.Unread = currentmail.UnRead;

                                        Mail_UID = mailID.GetUniqueID();

                                        sysnchronizedTempList = m_InvalidMailList;



                                        lock (sysnchronizedTempList)
                                        {
                                            if (!m_InvalidMailList.ContainsKey(Mail_UID))
                                            {
                                                m_InvalidMailList.Add(Mail_UID, obj);
                                            }
                                        }

                                        sysnchronizedTempList = null;
                                        obj = null;
                                        Mail_UID = null;
                                    }
                                    catch (Exception e)
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, " [iterateMailIDList: While adding improper mail to list] ", e);
                                    }
                                }
                                currentMail = null;
                            }
                            catch (Exception ex1)
                            {
                                m_objLogFile.LogError(CLASS_NAME, " [iterateMailIDList] ", ex1);
                                AddUidInvalidList(folderName, folderId, destinationPath, mailID, responderID);
                            }
                            mailID = null;
                        }
                        catch (Exception EX)
                        {
                            m_objLogFile.LogError(CLASS_NAME, " iterateMailIDList::forach loop :: ", EX);
                        }
                    }
                }
            }
            catch (Exception ex2)
            {
                m_objLogFile.LogError(CLASS_NAME, " iterateMailIDList:::: ", ex2);
            }
            finally
            {
                try
                {
                    logout(p_SslStream, 1);
                    if (p_SslStream != null)
                    {
                        p_SslStream.Close();
                        p_SslStream.Dispose();
                        p_SslStream = null;
                    }
                    CloseTCPForEmail(ref p_tcpClient);
                    objResParams = null;
                    mailIDSectionquery = null;
                    m_objMailManipulator = null;
                    p_ThreadObj = null;
                    mailID = null;
                }
                catch (Exception ex2)
                {
                    m_objLogFile.LogError(CLASS_NAME, " iterateMailIDList::finally:: ", ex2);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CloseTCPForEmail(ref TcpClient p_tcpClient)
        {
            string methodName = "[ CloseTCPForEmail ] ";
            try
            {
                if (p_tcpClient != null && !p_tcpClient.Connected)
                {
                    p_tcpClient.Client.Close();
                }
                if (p_tcpClient != null && p_tcpClient.Connected)
                {
                    p_tcpClient.Client.Disconnect(false);
                    p_tcpClient.Client.Close();
                    p_tcpClient.GetStream().Close();
                    p_tcpClient.Close();
                    p_tcpClient = null;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                p_tcpClient = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Mail ProcessMail(string emlFileName, string folderName, MailID mailid, bool raiseEvent, AttachFilterOptions filterOption, bool DownloadOnlyHeaders, MailManipulator mailProcessing, out bool IsSuccess)
        {
            Mail mail = null;
            IsSuccess = false;
            try
            {
                if (m_bStopProcess)
                {
                    IsSuccess = false;
                    LastErrorCode = ErrorCode_Messages.OperationCancelled;
                    return null;
                }

                if (LastErrorCode == ErrorCode_Messages.NetworkNotAvaliable || LastErrorCode == ErrorCode_Messages.Network_Interuption)
                    return null;

                if (m_bInternetConnection == false)
                    return null;

                mailProcessing.m_objMail.m_objMailID = mailid;
                mailProcessing.m_objMail.m_strEMLFilePath = emlFileName;
                mailProcessing.m_objMail.m_objIPMClassType = IPMClassType.Note;
                mailProcessing.MailHeaderPropertiesMapping(emlFileName, folderName, m_DestinationPath, filterOption);

                mail = mailProcessing.m_objMail;
                mailProcessing.m_objMail = null;
                mail.m_strFolderPath = folderName;
                IsSuccess = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ProcessMail] ", ex);
            }
            mailProcessing = null;
            return mail;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void startIteration(object state)
        {
            try
            {
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.OperationCancelled;
                    return;
                }

                if (!InternetConnectionCheck())
                {
                    LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;
                    return;
                }

                if (m_IsDemo)
                    if (!(m_DemoMailCount < 100))
                    {
                        LastErrorCode = ErrorCode_Messages.DemoReach;
                        return;
                    }

                iterateMailIDList(state);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "startIteration() :", ex);

            }
            finally
            {
                if (m_bStopProcess)
                    LastErrorCode = ErrorCode_Messages.OperationCancelled;

                System.Threading.Interlocked.Decrement(ref m_intThreadCounter);
                m_ManualResetEvent.Set();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void fetchEmail(object p_objThreadData)
        {
            try
            {
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "fetchEmail() :", ex);
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref m_intThreadCounter);
                m_ManualResetEvent.Set();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AuthenticateAndLoginforEmail(ref TcpClient p_tcpClient, ref SslStream p_SslStream)
        {
            String methodName = "AuthenticateAndLoginforEmail";

            int index = 0;
            bool authnticate = false;
            string replyString = null;
            bool returnValue = false;

            ReceiveResponseParams objResParams = null;


            try
            {
                if (!InternetConnectionCheck())
                {
                    LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;
                    return returnValue;
                }

                authnticate = AuthenticateASClient(ref p_SslStream, 1);

                if (!authnticate)
                {
                    index++;
                    if (AuthenticateASClient(ref p_SslStream, 1))
                    {
                        authnticate = true;
                        index = RETRY_DOWNLOADING_COUNT;
                    }
                }

                if (authnticate)
                {
                    objResParams = new ReceiveResponseParams();
                    objResParams.command = "";
                    objResParams.ssl = p_SslStream;
                    objResParams.bAppendDataTofile = false;
                    receiveResponseForEmail(ref p_tcpClient, objResParams);
                    objResParams = null;
                    objResParams = new ReceiveResponseParams();
                    objResParams.command = "$ LOGIN " + m_sUserName + " \"" + (m_sPassword ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"\r\n";
                    objResParams.ssl = p_SslStream;
                    objResParams.bAppendDataTofile = false;
                    replyString = receiveResponseForEmail(ref p_tcpClient, objResParams);
                    returnValue = chkForSuccessfulResponse(replyString);
                    if (!returnValue)
                    {
                        m_objLogFile.LogError(CLASS_NAME, methodName, "XXXXXXXXXXXXXXXXXXXXXX  Login Failed XXXXXXXXXXXXXXXXXXXXXX");
                    }
                }
                else
                {
                    m_objLogFile.LogError(CLASS_NAME, methodName, "XXXXXXXXXXXXXXXXXXXXXX  AuthenticateASClient failed XXXXXXXXXXXXXXXXXXXXXX");
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "AuthenticateAndLoginforEmail", ex);
                m_objLogFile.LogError(CLASS_NAME, "StackTrace :: ", ex.StackTrace);
            }
            return authnticate;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateTCPForEmails(ref TcpClient p_tcpClient)
        {
            string methodName = "[ CreateTCPForEmils ] ";
            try
            {
                if (!InternetConnectionCheck())
                {
                    LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;
                    return;
                }
                CloseTCPForEmail(ref p_tcpClient);
                p_tcpClient = new TcpClient(m_hostName, PortNumber);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                if (InternetConnectionCheck()) LastErrorCode = ErrorCode_Messages.NetConnectionDisconnected;
            }

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string receiveResponseForEmail(ref TcpClient p_tcpClient, ReceiveResponseParams p_responseParams)
        {
            string methodName = "[ receiveResponseForEmail ]";

            try
            {
                Byte[] sentData;
                if (p_responseParams.command != "")
                {
                    if (!InternetConnectionCheck())
                    {
                        LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;
                        return null;
                    }


                    if (p_tcpClient.Connected && p_responseParams.ssl.CanWrite)
                    {
                        sentData = System.Text.Encoding.ASCII.GetBytes(p_responseParams.command);
                        if (p_responseParams.ssl.CanWrite)
                        {
                            p_responseParams.ssl.Write(sentData, 0, sentData.Length);
                        }
                    }
                    else
                    {
                        InternetConnectionCheck();
                        p_responseParams.result = false;
                        return null;
                    }
                }
                p_responseParams.ssl.Flush();

                if (p_responseParams.command != "")
                    p_responseParams.chkforOK_MSG = true;
                else
                    p_responseParams.chkforOK_MSG = false;

                bool readMore = false;

                if (m_IsDemo)
                    if (!(m_DemoMailCount < 100))
                    {
                        LastErrorCode = ErrorCode_Messages.DemoReach;
                        return p_responseParams.DownloadingString;
                    }

                GetDownloadedStringEmail(ref p_tcpClient, p_responseParams, out readMore);



            }
            catch (Exception ex)
            {
                p_responseParams.result = false;
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }

            return p_responseParams.DownloadingString;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetDownloadedStringEmail(ref TcpClient p_tcpClient, ReceiveResponseParams p_param, out bool p_ReadMore)
        {
            string methodName = "[ GetDownloadedStringEmail ] ";
            Byte[] data;
            string downloadingString = null;
            StreamWriter sw = null;
            int bytesReceived = -1;
            int bytes = 0;
            p_ReadMore = false;
            FileInfo objFileInfo = null;

            StringBuilder downloadingStringBuilder = new StringBuilder();
            try
            {
                bytes = 1024 * 1000;
                data = new Byte[bytes];

                while (p_param.ssl.CanRead)
                {
                    downloadingString = null;
                    downloadingString = String.Empty;
                    if (m_IsDemo)
                        if (!(m_DemoMailCount < 100))
                        {
                            LastErrorCode = ErrorCode_Messages.DemoReach;
                            return;
                        }

                    if (p_param.ssl.CanRead)
                    {
                        if (!InternetConnectionCheck())
                        {
                            LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;
                            return;
                        }
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.OperationCancelled;
                            return;
                        }

                        bytesReceived = p_param.ssl.Read(data, 0, bytes);

                    }

                    if (!p_param.chkforOK_MSG)
                    {
                        break;
                    }

                    if (bytesReceived > 0)
                    {
                        downloadingString = System.Text.Encoding.GetEncoding(28591).GetString(data, 0, bytesReceived);
                        downloadingStringBuilder.Append(downloadingString);

                        if (!(downloadingString.EndsWith("\r\n", StringComparison.Ordinal) && IsTaggedOkComplete(downloadingStringBuilder.ToString())))
                        {
                            if (downloadingString.Contains("$ BAD Invalid Arguments") || downloadingString.Contains("$ BAD ") || downloadingString.ToLower().Contains("$ no"))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "GetDownloadedStringEmail() :: replyString ::  ", downloadingString);
                                p_param.result = false;
                                break;
                            }

                            if (downloadingString.Contains("BYE [OVERQUOTA] Account exceeded command or bandwidth limits"))
                            {
                                m_iLimitReach_MailCount++;
                                m_objLogFile.LogError(CLASS_NAME, "GetDownloadedStringEmail() :: replyString ::  ", downloadingString);
                                p_param.isMailProper = false;
                                break;
                            }

                            if (downloadingString.Contains("* BYE System Error") || downloadingString.Contains("NO System Error (Failure)"))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "GetDownloadedStringEmail() :: replyString ::", downloadingString);
                                p_param.isForceFullyCloseConnection = true;
                                p_param.isMailProper = false;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (p_tcpClient.Connected && bytesReceived == 0)
                        {
                            m_NumberOf_Zero_Bytes_occur++;
                            if (!(m_NumberOf_Zero_Bytes_occur < DETECT_BAD_DATA_ATTEMPT_COUNT))
                            {
                                m_NumberOf_Zero_Bytes_occur = 0;
                                m_objLogFile.LogError(CLASS_NAME, methodName + "[Mail Skip because of zero bytes read::] ", "");
                                p_param.isMailProper = false;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }

                    }

                    Array.Clear(data, 0, data.Length);

                }

                if (p_param.bAppendDataTofile && p_param.isMailProper && p_param.result)
                {
                    if (downloadingStringBuilder.ToString().Contains("$ OK Completed"))
                        downloadingStringBuilder = downloadingStringBuilder.Remove(downloadingStringBuilder.ToString().LastIndexOf("$ OK Completed"), "$ OK Completed".Length);

                    if (downloadingStringBuilder.ToString().Contains(")$ OK Success"))
                        downloadingStringBuilder = downloadingStringBuilder.Remove(downloadingStringBuilder.ToString().LastIndexOf(")$ OK Success"), ")$ OK Success".Length);
                    else if (downloadingStringBuilder.ToString().Contains(")\r\n$ OK Success"))
                        downloadingStringBuilder = downloadingStringBuilder.Remove(downloadingStringBuilder.ToString().LastIndexOf(")\r\n$ OK Success"), ")\r\n$ OK Success".Length);
                    else if (downloadingStringBuilder.ToString().Contains(")\r\n$ OK UID FETCH completed"))
                        downloadingStringBuilder = downloadingStringBuilder.Remove(downloadingStringBuilder.ToString().LastIndexOf(")\r\n$ OK UID FETCH completed"), ")\r\n$ OK UID FETCH completed".Length);

                    if (downloadingStringBuilder.ToString().Contains("[THROTTLED]"))
                        downloadingStringBuilder = downloadingStringBuilder.Remove(downloadingStringBuilder.ToString().LastIndexOf("[THROTTLED]"), "[THROTTLED]".Length);

                    if (downloadingStringBuilder.ToString().Contains("$ OK FETCH Completed"))
                        downloadingStringBuilder = downloadingStringBuilder.Remove(downloadingStringBuilder.ToString().LastIndexOf("$ OK FETCH Completed"), "$ OK FETCH Completed".Length);

                    if (downloadingStringBuilder.ToString().Contains("$ OK Fetch completed.\r\n"))
                        downloadingStringBuilder = downloadingStringBuilder.Remove(downloadingStringBuilder.ToString().LastIndexOf("$ OK Fetch completed.\r\n"), "$ OK Fetch completed.\r\n".Length);


                    try
                    {
                        objFileInfo = new FileInfo(p_param.fileName);
                        if (!objFileInfo.Directory.Exists)
                            Directory.CreateDirectory(objFileInfo.Directory.FullName);
                    }
                    catch (Exception dirEx)
                    {
                        m_objLogFile.LogError(CLASS_NAME, methodName + "[while creating the directory at temporary]", dirEx);
                    }

                    sw = new StreamWriter(p_param.fileName, true, System.Text.Encoding.GetEncoding(28591));
                    sw.Write(downloadingStringBuilder.ToString());
                    sw.Flush();
                    sw.BaseStream.Flush();
                    sw.Close();
                    sw.Dispose();
                    objFileInfo = null;

                    sw = null;


                    GC.Collect();
                }
                else
                {
                    p_param.DownloadingString = downloadingStringBuilder.ToString();
                }
            }
            catch (System.IO.IOException ioEx)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName + "__IOException", ioEx);

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                data = null;
                p_param.result = false;
                p_ReadMore = false;
                p_param.RetryDownloading = true;
            }
            finally
            {
                downloadingStringBuilder = null;
                data = null;
                downloadingString = null;
                sw = null;
            }


        }
        private static bool IsTaggedOkComplete(string text)
        {
            int pos = 0;
            int lineEnd;
            while (pos <= text.Length && (lineEnd = text.IndexOf("\r\n", pos, StringComparison.Ordinal)) >= 0)
            {
                string line = text.Substring(pos, lineEnd - pos);
                if (line.StartsWith("$ OK", StringComparison.Ordinal) || line.StartsWith(")$ OK", StringComparison.Ordinal))
                    return true;
                int open = line.LastIndexOf('{');
                long literalLength;
                if (open >= 0 && line.EndsWith("}") && long.TryParse(line.Substring(open + 1, line.Length - open - 2), out literalLength))
                {
                    if (lineEnd + 2 + literalLength > text.Length)
                        return false;
                    pos = (int)(lineEnd + 2 + literalLength);
                }
                else
                    pos = lineEnd + 2;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool f_ObjEmailEngine_eve_CheckPreviousMailDownload(string p_MailID, string p_FoldeID)
        {
            string folderMail_ID = null;
            bool result = false;
            try
            {
                folderMail_ID = p_MailID;

                if (m_folderList[p_FoldeID].MailList != null)
                    if (m_folderList[p_FoldeID].MailList.ContainsKey(folderMail_ID))
                    {
                        result = true;
                    }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckPreviousMailDownload  :", ex);
            }
            p_MailID = null;
            p_FoldeID = null;
            folderMail_ID = null;
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool f_ObjEmailEngine_eve_CheckLogout()
        {
            return m_bStopProcess;
        }
    }
}

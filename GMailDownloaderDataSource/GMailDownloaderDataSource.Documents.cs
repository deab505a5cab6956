using Google.Apis.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using log4net;
using System.Security.Cryptography;
using System.Collections;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Google.Apis;
using Google.Apis.Auth;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Logging;
using Google.Apis.Requests;
using Google.Apis.Upload;
using Google.Apis.Util;
using System.Timers;
using System.Net.Http;
using DataSource;
using DataSourceCommon;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2.ICloudReader;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Services;
using Google.Apis.Calendar.v3;
using TORTEZA.ReaderManager;
using System.Runtime.Remoting.Messaging;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using System.Diagnostics;
using System.Security.Principal;
using System.Net.Sockets;
using MessageClass = GoogleMailDownloaderDataSource.Classes.MessageClass;
using Logger;

namespace GoogleMailDownloaderDataSource
{
    #region
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        //******************************************************************
        // Class: GMailDownloaderDataSource 
        //******************************************************************

        #region private methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getFileName(string p_FilePath)
        {
            int RenameCount = 1;

            string sFilePath = p_FilePath;

            try
            {

                string filename = null;
                string file_ext = null;
                string folderpath = null;
                filename = Path.GetFileNameWithoutExtension(p_FilePath);
                file_ext = Path.GetExtension(p_FilePath);
                folderpath = Path.GetDirectoryName(p_FilePath);
                if (System.IO.File.Exists(sFilePath) == true)
                {

                    string temp_filename = p_FilePath;
                    while (System.IO.File.Exists(@temp_filename) == true)
                    {
                        temp_filename = folderpath + "\\" + filename + "(" + RenameCount + ")" + file_ext;
                        RenameCount++;
                    }

                    sFilePath = temp_filename;
                }
            }

            catch (Exception ex)
            {

            }
            return sFilePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CalendarService createCalendarService(string p_strUserName)
        {
            try
            {
                m_objCalendarService = new CalendarService(new Google.Apis.Services.BaseClientService.Initializer()
                {
                    HttpClientInitializer = m_UserCredentials,
                    ApplicationName = "",

                });

                if (m_objCalendarService != null)
                {
                    m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar Service is created.");
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "createCalendarService", ex.Message);
                m_objExceptionLogger.LogError("Stack Trace", null, ex.StackTrace);
            }
            return m_objCalendarService;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void downloadLargeFiles(string downloadlink, Google.Apis.Drive.v2.Data.File p_FileItem, string f_File_Desti_Path)
        {
            try
            {
                long? fileSize = p_FileItem.FileSize; // Get FileSize from DriveFiles.
                long startByte = 0;
                long endbyte = 10000000; // 10,000,000 bytes

                ArrayList ArrByte = new ArrayList();
                bool chunkdownloadbool = false;
                HttpWebRequest request = null;
                HttpWebResponse response = null;
                Stream stream = null;
                TokenResponse accessTokenObj = null;
                FileStream fileStream = null;
                accessTokenObj = m_UserCredentials.Token;
                fileStream = new FileStream(f_File_Desti_Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                bool IsLastByte = true;

                while (chunkdownloadbool == false)
                {
                    try
                    {

                        if (!CheckForInternetConnection())
                        {
                            m_ISNetworkNotAvailable = true;
                            break;
                        }

                        if (m_bPause == true)
                            break;

                        if (m_ISTimerElapsed)
                        {
                            m_ISTimerElapsed = false;

                            if (!RestartServiceObject())
                                break;

                            accessTokenObj = m_UserCredentials.Token;
                        }
                        request = (HttpWebRequest)HttpWebRequest.Create(new Uri(p_FileItem.DownloadUrl));
                        request.Headers.Add("Authorization", accessTokenObj.TokenType + " " + accessTokenObj.AccessToken);
                        request.AddRange(startByte, endbyte);

                        request.KeepAlive = true;
                        request.ReadWriteTimeout = 2500000;

                        response = (HttpWebResponse)request.GetResponse();
                        if (response.StatusCode == HttpStatusCode.PartialContent)
                        {
                            if (!CheckForInternetConnection())
                            {
                                m_ISNetworkNotAvailable = true;
                                break;
                            }

                            stream = response.GetResponseStream();
                            using (MemoryStream ms = new MemoryStream())
                            {
                                byte[] bytearray = null;
                                stream.CopyTo(ms);
                                bytearray = ms.ToArray();
                                fileStream.Write(bytearray, 0, bytearray.Length);
                                bytearray = null;
                                ms.Close();
                                ms.Dispose();
                            }
                            response.Close();

                            if (IsLastByte == false)
                            {
                                chunkdownloadbool = true;
                                break;
                            }
                            startByte = endbyte + 1;
                            endbyte = startByte + 10000000;
                            if (fileSize <= startByte)
                            {
                                chunkdownloadbool = true;
                            }
                            else if (fileSize <= endbyte)
                            {
                                endbyte = fileSize.Value;
                                IsLastByte = false;
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        DriveInfo ss = new DriveInfo(Path.GetPathRoot(f_File_Desti_Path));
                        float freespace = ss.AvailableFreeSpace / (1048576);
                        if (freespace < 10)
                        {
                            if (eventOnDriveFull != null)
                                eventOnDriveFull(m_UserName);
                        }

                        m_objExceptionLogger.LogError(CLASS_NAME, "downloadLargeFiles", ex);
                        break;
                    }
                }

                fileStream.Close();

                if (chunkdownloadbool == true)
                {
                    fileStream.Close();
                    fileStream = null;
                    m_DocumentIDList.Add(p_FileItem.Id);
                    m_objiDocCount++;
                    DocumentEntryFound(m_objiDocCount, 4.00);
                    m_ArrDocumentEntry.Add(p_FileItem.Id);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "downloadLargeFiles", ex);

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllDocuments(ClsSourceCredentials p_objSourceCredentials)
        {
            try
            {

                m_UserName = p_objSourceCredentials.STR_USER_NAME;
                m_Password = p_objSourceCredentials.STR_USER_PASSWORD;
                m_strDomain = "";
                m_objInvalidCharArray = Path.GetInvalidFileNameChars();

                m_strDownloadFolder = m_strDestinationFolderPathWithUser;

                m_bMaintainRevisions = false;
                m_strDownloadFolder = Path.Combine(m_strDownloadFolder, "Documents");
                if (!Directory.Exists(m_strDownloadFolder))
                    Directory.CreateDirectory(m_strDownloadFolder);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetAllDocuments", ex);
            }
            DownloadDocs(m_strDownloadFolder);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DownloadDocs()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFilePath(string sDownloadFilePath, string strExt)
        {
            string strFilePath = sDownloadFilePath;
            for (int i = 1; i < 1000; i++)
            {
                try
                {

                    if (System.IO.File.Exists(strFilePath))
                    {
                        strFilePath = sDownloadFilePath.Substring(0, sDownloadFilePath.LastIndexOf('.')) + "(" + i + ")." + strExt;
                    }
                    else
                        break;

                }
                catch (Exception ex)
                {
                    MessageClass.m_objLogFile.Error("Documents Class -> DownloadDocs() Error while cheching file exist or not Due to:-  " + ex.Message);
                    MessageClass.m_objLogFile.Error(Environment.NewLine + "Stack Strace :: " + ex.StackTrace);
                }
                continue;
            }

            MessageClass.m_objAppLogFile.Error("DocumentLog:-  GMailDownloaderDataSource-->GetFilePath  Sucessfullu Out.");
            return strFilePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessTheFeedForFindingDocuments()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void writeToFile(string UserName, string DocumentName, string reason, bool isMail)
        {
            try
            {
                TextWriter objTextWriter = null;
                string sErrorFile = null;
                sErrorFile = MessageClass.sDestination;
                sErrorFile = sErrorFile + "\\MailSkipError.csv";
                if (!System.IO.File.Exists(sErrorFile))
                {
                    objTextWriter = new StreamWriter(sErrorFile);
                    objTextWriter.WriteLine("UserName,Document Name,Reason");
                }
                else
                    objTextWriter = new StreamWriter(sErrorFile, true);
                objTextWriter.WriteLine(UserName + "," + DocumentName + "," + reason);
                objTextWriter.Flush();
                objTextWriter.Close();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "writeToFile", ex);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void writeToFile(string UserName, string DocumentName, string reason)
        {
            try
            {
                TextWriter objTextWriter = null;
                string sErrorFile = null;
                sErrorFile = MessageClass.sDestination;
                sErrorFile = sErrorFile + "\\DocumentsError.csv";
                if (!System.IO.File.Exists(sErrorFile))
                {
                    objTextWriter = new StreamWriter(sErrorFile);
                    objTextWriter.WriteLine("UserName,Document Name,Reason");
                }
                else
                    objTextWriter = new StreamWriter(sErrorFile, true);
                objTextWriter.WriteLine(UserName + "," + DocumentName + "," + reason);
                objTextWriter.Flush();
                objTextWriter.Close();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "writeToFile", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllDocuments(ClsSourceCredentials p_objSourceCredentials, ClsGMailDownLoadOptions p_objGMailDownLoadOption)
        {
            bool revisions = p_objGMailDownLoadOption.ISRIVISIONS;
            Documents gmailDoc = new Documents(p_objSourceCredentials, revisions);
            gmailDoc.OnDocEvent += new Documents.OnDocEventCreated(DocumentEntryFound);
            DownloadDocs();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DocumentEntryFound(int iCount, double rate)
        {
            try
            {
                if (OnEntryFound != null)
                {
                    OnEntryFoundEventArgs e = new OnEntryFoundEventArgs(iCount, DataSourceCommon.DOWNLOAD_TYPE.DOCUMENT, m_UserName);
                    OnEntryFound(this, e);
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region public events
        public event FolderItemsCompletion eFolderItemsCompletion;
        public event FileFound eGetFile;
        public event FolderFound eGetFolder;
        public event UpdatePercentage eGetPercentage;
        #endregion

        #region public properties
        public string m_strDestFolderPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_strDestPath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_strDestPath = value;
            }
        }
        #endregion

        #region IDataSource Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IDataSource.CreateImapClient(ClsSourceCredentials p_objClassSourceCredentials)
        {
            bool bSuccess = false;
            try
            {
                if (p_objClassSourceCredentials.INT_PORT.ToString().Equals(""))
                {
                    bSuccess = false;
                }
                else
                {
                    if (imapClient == null)
                        imapClient = new Chilkat.Imap();

                    imapClient.Port = p_objClassSourceCredentials.INT_PORT;
                    imapClient.Ssl = p_objClassSourceCredentials.BOOL_SSL;
                    bSuccess = true;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "CreateImapClient", ex);

            }
            return bSuccess;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConnectToImapServer(ClsSourceCredentials p_objSourceCredentials)
        {
            bool Success = false;
            bool result = false;
            imapClient.Ssl = true;
            imapClient.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");

            try
            {
                Success = imapClient.Connect("imap.gmail.com");
                BackupErrorMessages errmsg = null;
                if (Success == true)
                {

                    if (ConnectionSuccessEvent != null)
                    {
                        errmsg = new BackupErrorMessages();
                        ConnectionSuccessEvent(this, new ConnectionSuccessEventArgs("imap.gmail.com", (int)Events.BackupECodeEnum.CONNECTION_TO_THE_IMAP_SERVER_SUCCESS, "LOGIN TO THE SERVER SUCCESSFUL."));

                    }

                    if (p_objSourceCredentials.STR_USER_NAME != null && p_objSourceCredentials.STR_USER_PASSWORD != null)
                    {

                        Success = imapClient.Login(p_objSourceCredentials.STR_USER_NAME, p_objSourceCredentials.STR_USER_PASSWORD);

                        if (Success != true)
                        {
                            if (OnLoginFailureEvent != null)
                            {
                                errmsg = new BackupErrorMessages();
                                OnLoginFailureEvent(this, new OnLoginFailureEventArgs(p_objSourceCredentials.STR_USER_NAME, (int)Events.BackupECodeEnum.USER_NAME_AND_PASSWORD_IS_INCORRECT, "LOGIN FAILED BECAUSE OF INCORRECT USER NAME AND PASSWORD."));

                            }
                        }
                        else
                        {

                            if (OnLoginSuccessEvent != null)
                            {
                                errmsg = new BackupErrorMessages();
                                OnLoginSuccessEvent(this, new OnLoginSuccessEventArgs(p_objSourceCredentials.STR_USER_NAME, (int)Events.BackupECodeEnum.LOGIN_SUCCESS, "LOGIN SUCCEEDED."));
                            }
                        }

                    }
                }

                else
                {
                    m_ErrorMessage = imapClient.LastErrorText;

                    if (ConnectionFailureEvent != null)
                    {
                        errmsg = new BackupErrorMessages();
                        ConnectionFailureEvent(this, new ConnectionFailureEventArgs("imap.gmail.com", (int)Events.BackupECodeEnum.CONNECTION_TO_THE_IMAP_SERVER_FAILED, "CONNECTION TO THE IMAP SERVER FAILED."));
                    }

                    m_objExceptionLogger.LogError(CLASS_NAME, "ConnectToImapServer", "CONNECTION TO THE IMAP SERVER FAILED.");

                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "ConnectToImapServer", ex);

            }
            return Success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Chilkat.Mailboxes IDataSource.getAllFolders(Chilkat.Imap imap, string FPath)
        {
            Chilkat.Mailboxes chilkatMailboxes = null;
            string refName;
            string searchPattern;

            refName = FPath;

            searchPattern = "*";

            try
            {

                chilkatMailboxes = imap.ListMailboxes(refName, searchPattern);

                if (chilkatMailboxes == null)
                {

                    return null;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "getAllFolders", ex);

            }

            return chilkatMailboxes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StartDownladingMails(ClsGMailDownLoadInfo p_objClsGMailDownloadInfo)
        {
            m_downloadStartTimeFactor = p_objClsGMailDownloadInfo.DOWNLOAD_START_TIME;

            bool success = false;

            m_ErrorMessage = null;
            try
            {
                if (imapClient == null)
                    CreateImapClient(out imapClient);

                if (!ConnectToImapServer(ref imapClient, m_UserName, m_Password))
                {
                    m_ErrorMessage = imapClient.LastErrorText;
                    return false;
                }

                Chilkat.Mailboxes allFolder = getAllFolders(imapClient, newPath);


                if (OnMailboxReadEvent != null)
                {
                    OnMailboxReadEvent(this, new OnMailboxReadEventArgs(allFolder));
                }


                if (OnMailboxReadEvent != null)
                {
                    OnMailboxReadEvent(this, new OnMailboxReadEventArgs(allFolder));
                }


                if (allFolder != null)
                {
                    for (int i = 0; i < allFolder.Count; i++)
                    {
                        try
                        {
                            if (m_stopDownLoading)
                            {
                                m_objExceptionLogger.LogError(CLASS_NAME, "StartDownladingMails", "Download stopped Explicity");
                                return false;
                            }
                            success = imapClient.SelectMailbox(allFolder.GetName(i).ToString());

                            FolderName = allFolder.GetName(i).ToString();
                            if (FolderName == "[Gmail]/All Mail")
                                continue;

                            if (OnFolderReadEvent != null)
                            {
                                OnFolderReadEvent(this, new OnFolderReadEventArgs(m_UserName,"imap.gmail.com", FolderName, newPath, allFolder.Count, subfolderCount, Message, PercentageFolder));
                            }

                            PercentageWhole = (100 * (i + 1)) / allFolder.Count;

                            Chilkat.Mailboxes allSubFolders = getAllFolders(imapClient, FolderName);
                            subfolderCount = allSubFolders.Count;
                            bool b = true;

                            String searchCriteria = "";

                            String FilterString = getFilterString(p_objClsGMailDownloadInfo.DATETIME_FROM, p_objClsGMailDownloadInfo.DATETIME_TO, p_objClsGMailDownloadInfo.BACKUP_TYPE.ToString());
                            searchCriteria = "SENTSINCE " + p_objClsGMailDownloadInfo.DATETIME_FROM.Date.Day + "-" + getMonthByName(p_objClsGMailDownloadInfo.DATETIME_FROM.Date.Month) + "-" + p_objClsGMailDownloadInfo.DATETIME_FROM.Date.Year.ToString() + " " + "AND SENTBEFORE " + p_objClsGMailDownloadInfo.DATETIME_TO.Date.Day + "-" + getMonthByName(p_objClsGMailDownloadInfo.DATETIME_TO.Date.Month) + "-" + p_objClsGMailDownloadInfo.DATETIME_TO.Date.Year.ToString();

                            Chilkat.MessageSet messages = imapClient.Search(FilterString, b);

                            if (messages != null && messages.Count != 0)
                            {
                                if (!p_objClsGMailDownloadInfo.HAB)
                                {
                                    retrieveHeaders(messages, imapClient, FolderName);
                                }
                                else
                                {
                                    retrieveandCreateEmailClObject(messages, imapClient, FolderName, p_objClsGMailDownloadInfo.DOWNLOAD_GROUP_COUNT);
                                }
                            }
                            else
                            {
                                if (OnEmptyFolderReadEvent != null)
                                {
                                    OnEmptyFolderReadEvent(this, new OnEmptyFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, allFolder.Count, subfolderCount, Message, PercentageFolder));
                                }
                            }

                            success = true;

                            if (OnFolderReadEvent != null && !m_stopDownLoading)
                            {
                                OnFolderReadEvent(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, allFolder.Count, subfolderCount, "Completed", PercentageFolder));
                            }
                        }
                        catch (Exception ex)
                        { 
                        m_objExceptionLogger.LogError(CLASS_NAME, "StartDownladingMails", ex);
                        }
                    }
                     if (OnProgressEvent != null)
                        {
                            OnProgressEvent(this, new OnProgressEventArgs(m_UserName, Message, PercentageWhole));
                        }

                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "StartDownladingMails", ex);
            }

            return success;

        }

        #endregion
    }
    #endregion
}

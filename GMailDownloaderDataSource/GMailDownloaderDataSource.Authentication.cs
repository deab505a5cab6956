using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DataSourceCommon;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Calendar.v3;
using Google.Apis.Drive.v2;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using GoogleMailDownloaderDataSource.Events;
using TORTEZA.Reader.Reader2.ICloudReader;

namespace GoogleMailDownloaderDataSource
{
    /// <summary>
    /// The data source's reader loading, sign-in and progress that no other piece holds.
    /// </summary>
    public partial class GMailDownloaderDataSource
    {
        /// <summary>Reads the reader plug-ins named in SYSReaderDLLPaths.xml into m_objReaderDLLList.</summary>
        private bool LoadTheReaderDLLFromXML()
        {
            FileWriterManager objFileWriterManager = new FileWriterManager();
            bool bLoaded = objFileWriterManager.LoadTheReaderDLLFromXML();
            // The list is taken from the manager even when loading fails, so callers must go by
            // the returned flag.
            m_objReaderDLLList = objFileWriterManager.m_objReaderDLLList;
            return bLoaded;
        }

        /// <summary>Creates the reader of this backup: the service-account reader for an OAuth backup, else the IMAP reader.</summary>
        private ICloudReader CreateReaderObject(object[] p_objParams)
        {
            // A null options object, or a backup without OAuth credentials, selects the "IMAP"
            // entry.
            string strReaderName = m_objClassDownLoadOptions != null && m_objClassDownLoadOptions.IsOauthCredential ? "OAuth" : "IMAP";
            // The list entry is read as a path relative to the folder of this assembly, not to the
            // working directory.
            string strDllPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), (string)m_objReaderDLLList[strReaderName]);
            return (ICloudReader)new TORTEZA.ReaderManager.ReaderManager().GetReader(strDllPath, "CloudReaderFactory", p_objParams);
        }

        /// <summary>Reports the count of mails written so far.</summary>
        private void MailFound(int p_iCount, string p_strFolderName)
        {
            // p_strFolderName is not passed on; the event carries only the count and the user
            // name.
            if (OnEntryFound != null)
                OnEntryFound(this, new OnEntryFoundEventArgs(p_iCount, DOWNLOAD_TYPE.EMAIL, m_UserName));
        }

        /// <summary>Signs the user in to the Google API of the given kind (CALENDAR, CONTACTS, DOCUMENTS, MAIL) with the token stored for the user.</summary>
        private bool authenticateUser(string p_strUserName, string p_FolderKind)
        {
            try
            {
                List<string> _Scopes = new List<string>();
                // The kind is matched case-insensitively. An unknown kind adds no scope, and a
                // null kind throws into the catch below, which returns false.
                switch (p_FolderKind.ToUpper())
                {
                    case "CALENDAR":
                        _Scopes.Add(CalendarService.Scope.Calendar);
                        break;
                    case "MAIL":
                        _Scopes.Add(@"https://mail.google.com/");
                        break;
                    case "CONTACTS":
                        _Scopes.Add(@"https://www.google.com/m8/feeds");
                        break;
                    case "DOCUMENTS":
                        _Scopes.Add("https://www.googleapis.com/auth/drive");
                        _Scopes.Add("https://www.googleapis.com/auth/drive.readonly");
                        break;
                }
                string strAuthFolder = Path.Combine(Application.StartupPath, "GoogleApiAuth");
                string strUserFolder = Path.Combine(strAuthFolder, p_strUserName.Substring(0, p_strUserName.LastIndexOf('@')));
                // The broker's sign-in, with its token address from the GoogleTokenUri setting (else Google's own).
                using (FileStream oFileStream = new FileStream(Path.Combine(strAuthFolder, "client_secret.json"), FileMode.Open, FileAccess.Read))
                {
                    AuthorizationCodeFlow.Initializer objInitializer = new AuthorizationCodeFlow.Initializer(GoogleAuthConsts.OidcAuthorizationUrl,
                        System.Configuration.ConfigurationManager.AppSettings["GoogleTokenUri"] ?? GoogleAuthConsts.OidcTokenUrl)
                    {
                        ClientSecrets = GoogleClientSecrets.FromStream(oFileStream).Secrets, Scopes = _Scopes, DataStore = new FileDataStore(strUserFolder, true)
                    };
                    // Result blocks until sign-in ends. With no stored token, the code receiver
                    // opens a browser and waits for the user's consent.
                    m_UserCredentials = new AuthorizationCodeInstalledApp(new AuthorizationCodeFlow(objInitializer), new LocalServerCodeReceiver())
                                        .AuthorizeAsync(p_strUserName, CancellationToken.None).Result;
                }
                // A refresh is forced even for a stored token, so callers start with a fresh
                // access token; a failed refresh returns false.
                return m_UserCredentials != null && m_UserCredentials.RefreshTokenAsync(CancellationToken.None).Result;
            }
            catch (Exception oEx)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "authenticateUser", oEx);
                return false;
            }
        }

        /// <summary>Downloads the user's Drive files into the folder, each file once (the demo 25 at most).</summary>
        internal void DownloadDocs(string p_strDownloadFolder)
        {
            try
            {
                if (!authenticateUser(m_UserName, "DOCUMENTS"))
                    return;
                // The Drive service is built only once and keeps the credential object that was
                // current when it was built.
                if (m_ObjDriveService == null)
                    m_ObjDriveService = new DriveService(new BaseClientService.Initializer { HttpClientInitializer = m_UserCredentials, ApplicationName = Classes.ObjectHolder.ApplicationName });
                FilesResource.ListRequest objRequest = m_ObjDriveService.Files.List();
                do
                {
                    Google.Apis.Drive.v2.Data.FileList objFiles = objRequest.Execute();
                    foreach (Google.Apis.Drive.v2.Data.File objFile in objFiles.Items)
                    {
                        // This is checked per file, so a pause, a network loss or the demo limit
                        // of 25 stops the download mid-page.
                        if (m_bPause || m_ISNetworkNotAvailable || (m_bISDemoVersion && m_objiDocCount >= 25))
                            return;
                        // Files whose Id is already in m_DocumentIDList, or that have no
                        // DownloadUrl, are skipped.
                        if (!m_DocumentIDList.Contains(objFile.Id) && !string.IsNullOrEmpty(objFile.DownloadUrl))
                            downloadLargeFiles(objFile.DownloadUrl, objFile, getFileName(Path.Combine(p_strDownloadFolder, removeInvalidChar(objFile.Title))));
                    }
                    // Paging ends when a response carries no next page token.
                    objRequest.PageToken = objFiles.NextPageToken;
                } while (!string.IsNullOrEmpty(objRequest.PageToken));
            }
            catch (Exception oEx)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "DownloadDocs", oEx);
            }
        }

        /// <summary>A file that the writer wrote under another name goes into the end report (eventOnFileNameChanged).</summary>
        private void m_objFileWriteManager_eFileNameChanged(TORTEZA.Writer.ExportFileInfo p_objExportFileInfo)
        {
            // Rows are added under a lock on the table itself, so other code that touches the
            // table must lock the same object.
            lock (m_DataTableObj)
                m_DataTableObj.Rows.Add(p_objExportFileInfo.OriginalFileName, p_objExportFileInfo.ChangedFileName);
        }

        /// <summary>Renews the user's token, which the services built on the credential then use.</summary>
        private bool RestartServiceObject()
        {
            try
            {
                // Services built on this credential object pick up the renewed token without being
                // rebuilt.
                return m_UserCredentials != null && m_UserCredentials.RefreshTokenAsync(CancellationToken.None).Result;
            }
            catch (Exception oEx)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "RestartServiceObject", oEx);
                return false;
            }
        }
    }
}

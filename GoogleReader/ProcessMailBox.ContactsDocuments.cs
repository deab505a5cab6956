using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v2;
using Google.Apis.Services;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;

namespace PrinoVex.GoogleReader
{
    /// <summary>
    /// What GoogleReader asks of the mailbox reader beside the mail: the calendar, document, contact and network events.
    /// </summary>
    internal partial class ProcessMailBox
    {
        internal delegate void DocumentError();
        internal delegate void FolderItemsCompletion(ClsFolderCompletion p_objFolderCompletion);
        internal delegate void ReadDocument(string p_strTempDocPath, string p_strUserName, string p_strOriginalFileName);
        internal delegate void OnCalendarEntry(object p_objCalendar, string p_strCalendarName, string p_strUserName);
        internal delegate void OnContactEntry(string p_strFileName, string p_strUserName, object p_objContactItem);
        internal delegate void NetworkFailure(string p_strUserName, string p_strMessage);

        internal event DocumentError eveDocumentError = null;
        internal event FolderItemsCompletion eFolderItemsCompletion = null;
        internal event ReadDocument eveReadingDocument = null;
        internal event OnCalendarEntry eveOnCalendarEntry = null;
        internal event OnContactEntry eveOnContactEntry = null;
        internal event NetworkFailure eveNetworkFailure = null;

        internal long m_TotalDownloadsize = 0;

        /// <summary>Reads every user's mailbox.</summary>
        internal bool ReadMailbox(DownloadParams p_objDownloadParams)
        {
            return ReadMails(p_objDownloadParams);
        }

        /// <summary>Reads what the scan asks for beside the mail of one user: the calendars through CalendarManager, the contacts and the documents.</summary>
        private void ReadOthersForUser(ThreadUSerData p_objUserData)
        {
            CheckItemType objItems = p_objUserData.p_objDownloadParams.m_ObjScanObjectList;
            // With no scan list, nothing besides mail is read.
            if (objItems == null)
                return;
            // The stop flag is checked before each kind, so a stop between kinds skips the rest.
            if (objItems.bCkhCalendar && !m_StopProcess)
            {
                // The second argument is true only when a demo limit is set.
                CalendarManager objCalendar = new CalendarManager(p_objUserData, p_objUserData.p_objDownloadParams.demolimit != null);
                // This forwards to this class's event, and does nothing while no one is
                // subscribed.
                objCalendar.eveCalendarEntryFound += (p_objCalendar, p_strCalendarName, p_strUserName) => { if (eveOnCalendarEntry != null) eveOnCalendarEntry(p_objCalendar, p_strCalendarName, p_strUserName); };
                objCalendar.readCalendaras();
            }
            if (objItems.bCkhContact && !m_StopProcess)
                ReadContacts(p_objUserData);
            if (objItems.bChkDoc && !m_StopProcess)
                ReadDocuments(p_objUserData);
        }

        /// <summary>The service account's credential for the user, for one scope.</summary>
        private static ServiceAccountCredential GetUserCredential(ThreadUSerData p_objUserData, string p_strScope)
        {
            POCParam objParam = p_objUserData.p_objDownloadParams.POCParamObject;
            X509Certificate2 objCertificate = new X509Certificate2(objParam.ServiceAccountP12Key, objParam.ServiceAccountP12Pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
            // Setting User makes the service account act as that user. Each credential carries
            // exactly one scope.
            return new ServiceAccountCredential(new ServiceAccountCredential.Initializer(objParam.ServiceAccountEmail, MessageClass.TokenServerUrl)
            {
                User = p_objUserData.UserEmail,
                Scopes = new[] { p_strScope }
            }.FromCertificate(objCertificate));
        }

        /// <summary>The user's folder for the files read before they are written: TORTEZATemp/&lt;reader&gt;/&lt;user&gt; beside this assembly.</summary>
        private static string GetTempFolder(ThreadUSerData p_objUserData, string p_strKind)
        {
            string strFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TORTEZATemp", p_objUserData.ReaderId, p_objUserData.UserEmail, p_strKind);
            Directory.CreateDirectory(strFolder);
            return strFolder;
        }

        /// <summary>Reads the user's contacts from the contacts feed, each as a vCard file handed on as a contact item.</summary>
        private void ReadContacts(ThreadUSerData p_objUserData)
        {
            try
            {
                ServiceAccountCredential objCredential = GetUserCredential(p_objUserData, "https://www.google.com/m8/feeds/");
                // RequestSettings takes a raw access token, so one is fetched up front. It is not
                // renewed while the contacts are read.
                objCredential.RequestAccessTokenAsync(CancellationToken.None).Wait();
                RequestSettings objSettings = new RequestSettings(p_objUserData.p_objDownloadParams.POCParamObject.GoogleDeveloperAppName, objCredential.Token.AccessToken);
                // With AutoPaging on, Entries fetches further pages as the loop reaches them.
                objSettings.AutoPaging = true;
                string strFolder = GetTempFolder(p_objUserData, "Contacts");
                ItemDownloadlimit objLimit = p_objUserData.p_objDownloadParams.demolimit;
                int iCount = 0;
                foreach (Contact objContact in new ContactsRequest(objSettings).GetContacts().Entries)
                {
                    // The limit is checked before writing, so at most Contactdemolimit files are
                    // written. A limit of 0 writes none.
                    if (m_StopProcess || (objLimit != null && iCount >= objLimit.Contactdemolimit))
                        break;
                    // Lines end in CRLF. N holds family;given;additional, with the prefix and
                    // suffix fields left empty.
                    StringBuilder sbCard = new StringBuilder("BEGIN:VCARD\r\nVERSION:3.0\r\n");
                    if (objContact.Name != null)
                        sbCard.Append("FN:" + objContact.Name.FullName + "\r\nN:" + objContact.Name.FamilyName + ";" + objContact.Name.GivenName + ";" + objContact.Name.AdditionalName + ";;\r\n");
                    foreach (EMail objMail in objContact.Emails)
                        sbCard.Append("EMAIL:" + objMail.Address + "\r\n");
                    foreach (PhoneNumber objPhone in objContact.Phonenumbers)
                        sbCard.Append("TEL:" + objPhone.Value + "\r\n");
                    ContactItem objItem = new ContactItem();
                    objItem.Contact_ID = new ContactID(p_objUserData.ReaderId, p_objUserData.UserEmail, "Contacts", objContact.Id);
                    objItem.Subject = objContact.Title;
                    objItem.FirstName = objContact.Name != null ? objContact.Name.GivenName : null;
                    objItem.Email1Address = objContact.PrimaryEmail != null ? objContact.PrimaryEmail.Address : null;
                    // The pre-increment names the files 1.vcf, 2.vcf and so on. A later run
                    // overwrites files with the same numbers.
                    objItem.VCardPath = Path.Combine(strFolder, (++iCount) + ".vcf");
                    File.WriteAllText(objItem.VCardPath, sbCard.Append("END:VCARD\r\n").ToString());
                    if (eveOnContactEntry != null)
                        eveOnContactEntry(objItem.VCardPath, p_objUserData.UserEmail, objItem);
                }
            }
            catch (Exception objExp)
            {
                // A failure ends the remaining contacts of this user only. Calendars already read
                // and documents still to come are not affected.
                m_objLogFile.LogError("ProcessMails", "ReadContacts", objExp);
            }
        }

        /// <summary>Downloads the user's Drive files into the user's temporary folder and hands each on.</summary>
        private void ReadDocuments(ThreadUSerData p_objUserData)
        {
            try
            {
                DriveService objDrive = new DriveService(new BaseClientService.Initializer { HttpClientInitializer = GetUserCredential(p_objUserData, DriveService.Scope.Drive), ApplicationName = p_objUserData.p_objDownloadParams.POCParamObject.GoogleDeveloperAppName });
                // An empty kind makes the user's own folder the target.
                string strFolder = GetTempFolder(p_objUserData, "");
                ItemDownloadlimit objLimit = p_objUserData.p_objDownloadParams.demolimit;
                int iCount = 0;
                FilesResource.ListRequest objRequest = objDrive.Files.List();
                do
                {
                    Google.Apis.Drive.v2.Data.FileList objFiles = objRequest.Execute();
                    foreach (Google.Apis.Drive.v2.Data.File objFile in objFiles.Items)
                    {
                        // Return, not break, because it has to leave the paging loop as well.
                        if (m_StopProcess || (objLimit != null && iCount >= objLimit.Docdemolimit))
                            return;
                        // Files without a download address are skipped and do not count toward the
                        // limit.
                        if (string.IsNullOrEmpty(objFile.DownloadUrl))
                            continue;
                        // Files whose cleaned titles are equal go to the same path, and the later
                        // one replaces the earlier.
                        string strPath = Path.Combine(strFolder, CalendarManager.RemoveInvalidChar(objFile.Title));
                        // The whole file is held in memory, and .Result blocks until it arrives.
                        File.WriteAllBytes(strPath, objDrive.HttpClient.GetByteArrayAsync(objFile.DownloadUrl).Result);
                        iCount++;
                        if (eveReadingDocument != null)
                            eveReadingDocument(strPath, p_objUserData.UserEmail, objFile.Title);
                    }
                    // A null or empty NextPageToken on the last page ends the loop.
                    objRequest.PageToken = objFiles.NextPageToken;
                } while (!string.IsNullOrEmpty(objRequest.PageToken));
            }
            catch (Exception objExp)
            {
                // A failure ends this user's documents. Files already handed on stay where they
                // are.
                m_objLogFile.LogError("ProcessMails", "ReadDocuments", objExp);
            }
        }
    }
}

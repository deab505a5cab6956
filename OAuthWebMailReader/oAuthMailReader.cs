using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader;
using Logger;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace TORTEZA.OAuthWebMailReader
{
    public partial class oAuthMailReader : ICloudReader, IReader2, IReader
    {
        private ExceptionLogger m_LoggerObj;
        private bool m_isDeleteMailFromServer;
        private string m_ConsumerKey;
        private string m_SecretKey;
        private string m_DestPath;
        private string m_Domain;
        private ArrayList m_MailBoxIDList;
        private ArrayList m_UserList;
        private ArrayList m_MailIDDoneList;
        private ArrayList m_FolderIDDoneList;
        private ArrayList m_UserIDDoneList;
        private DocumentFormat m_DOcFormat;
        private CheckItemType m_itemtype;
        private DownloadParams m_DownloadParms;
        private int m_maildDemoCnt = 0;
        private int m_ContDemoCnt = 0;
        private int m_DocDemoCnt = 0;

        private Dictionary<string, List<string>> m_MailBoxIDListObj;
        private Dictionary<string, MailListCollection> m_FolderList;
        private bool m_ISPause;

        private string m_DesrializePath;
        private string m_strDestFolderPath;
        private Guid ReaderGuid;
        string m_SourcePath = "";

        Download m_DowldObj;
        private ErrorCode_Messages LastErrorCode;

        public event CalendarFound eventCalendarFound;
        public event ContactFound eventContactFound;
        public event DistributionListFound eventDistListFound;
        public event JournalFound eventJournalFound;
        public event NoteFound eventNoteFound;
        public event TaskFound eventTaskFound;

        public event FolderItemsCompletion eFolderItemsCompletion;
        public event AttachmentFound eGetAttachment;
        public event FolderFound eGetFolder;
        public event MailFound eGetMail;
        public event MailboxFound eGetMailbox;
        public event UpdatePercentage eGetPercentage;

        #region Contructor
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public oAuthMailReader(CreateCloudParams p_CloudParmsObj, string p_strKey)
        {
            m_LoggerObj = new ExceptionLogger("oAuthMailReader");
            m_ConsumerKey = string.Empty;
            m_SecretKey=string.Empty;
            m_DestPath = string.Empty;
            m_Domain = string.Empty;
            m_MailBoxIDList = new ArrayList();
            m_UserList = new ArrayList();
            m_MailIDDoneList = new ArrayList();
            m_FolderIDDoneList = new ArrayList();
            m_UserIDDoneList = new ArrayList();
            m_MailBoxIDListObj = new Dictionary<string, List<string>>();
            m_FolderList = new Dictionary<string, MailListCollection>();
            
            m_DesrializePath = string.Empty;
            m_strDestFolderPath=string.Empty;
            m_SourcePath = "";

            m_DowldObj = new Download();
            if (p_CloudParmsObj != null)
            {
                if (!"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}".Equals(p_strKey))
                {
                    throw new System.ArgumentException();
                }

                if (string.IsNullOrEmpty(p_CloudParmsObj.ConsumerKey))
                {
                    throw new System.ArgumentNullException();
                }

                if (string.IsNullOrEmpty(p_CloudParmsObj.ConsumerSecretKey))
                {
                    throw new System.ArgumentNullException();
                }

                m_ConsumerKey = p_CloudParmsObj.ConsumerKey;              
                m_SecretKey = p_CloudParmsObj.ConsumerSecretKey;                              
                m_strDestFolderPath = p_CloudParmsObj.m_strDestinationPath;
                m_DesrializePath = p_CloudParmsObj.m_strDeSerialiseFilePath; 
            }
            else
            {
                m_LoggerObj.LogError("oAuthMailReader", "oAuthMailReader - constructor", "Null Parameter");
            }

        }
        #endregion

        #region ICloudReader functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetLastErrorCode(out string ErrorMsg)
        {
            ErrorMsg = null;
            int intLastErrorCode =0;

            try
            {
            LastErrorCode = m_DowldObj.GetLastErrorCode();
            switch (LastErrorCode)
            {
                case ErrorCode_Messages.Exports_Complete:
                    ErrorMsg = " Download completed successfully.";
                    intLastErrorCode = (int)ErrorCode_Messages.Exports_Complete;
                    break;
                case ErrorCode_Messages.Login_Failure:
                    ErrorMsg = " Incorrect password or Username entered. Please try again.";
                    intLastErrorCode = (int)ErrorCode_Messages.Login_Failure;
                    break;
                case ErrorCode_Messages.Connection_Lost:
                    ErrorMsg = " Server connection disconnected.";
                    intLastErrorCode = (int)ErrorCode_Messages.Connection_Lost;
                    break;
                case ErrorCode_Messages.No_Internet:
                    ErrorMsg = " Network not available.";
                    intLastErrorCode = (int)ErrorCode_Messages.No_Internet;
                    break;
                case ErrorCode_Messages.Export_Stop:
                    ErrorMsg = " Downloading stop forcefuly.";
                    intLastErrorCode = (int)ErrorCode_Messages.Export_Stop;
                    break;
                case ErrorCode_Messages.Unknown_Error:
                    ErrorMsg = " Unknown error.";
                    intLastErrorCode = (int)ErrorCode_Messages.Unknown_Error;
                    break;
            }
            }
            catch (Exception ex)
            {

                m_LoggerObj.LogError("oAuthMailReader", "[GetLastErrorCode] ", ex);

            }

            return intLastErrorCode;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Resume()
        {
           
            try
            {
                m_DowldObj.PauseResume(false);

                CredentailsParms cred = new CredentailsParms();
                cred.ConsumerKey = m_ConsumerKey;
                cred.ConsumerSecretKey = m_SecretKey;
                
                cred.DestPath = m_strDestFolderPath;
                cred.DocumentTypeFormat = m_DOcFormat;
                cred.Domain = m_Domain;

                m_DowldObj.OnFolderDownLoad -= new Download.FolderDownLoad(DowldObj_OnFolderDownLoad);
                m_DowldObj.OnFolderDownLoad += new Download.FolderDownLoad(DowldObj_OnFolderDownLoad);
                m_DowldObj.OnMailBoxDownload -= new Download.MailBoxDownload(DowldObj_OnMailBoxDownload);
                m_DowldObj.OnMailBoxDownload += new Download.MailBoxDownload(DowldObj_OnMailBoxDownload);
                m_DowldObj.OnMailDownload -= new Download.MailDownload(DowldObj_OnMailDownload);
                m_DowldObj.OnMailDownload += new Download.MailDownload(DowldObj_OnMailDownload);
                m_DowldObj.OnFolderComplete -= new Download.FolderComplete(DowldObj_OnFolderComplete);
                m_DowldObj.OnFolderComplete += new Download.FolderComplete(DowldObj_OnFolderComplete);
                m_DowldObj.OnDocumentFailure -= new Download.DocumentFailure(DowldObj_OnDocumentFailure);
                m_DowldObj.OnDocumentFailure += new Download.DocumentFailure(DowldObj_OnDocumentFailure);

                m_DowldObj.DownloadItems(cred, m_UserList, m_ReaderGuid.ToString(), m_MailIDDoneList, m_FolderIDDoneList, m_UserIDDoneList,
                    m_itemtype, m_maildDemoCnt, m_ContDemoCnt, m_DocDemoCnt, m_isDeleteMailFromServer, m_DownloadParms);
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "Resume", ex);
                return false;
            }
           
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void DowldObj_OnDocumentFailure(string p_uerName, string p_documentName, string p_reason)
        {
            try
            {
                if (eventDocumentFailure != null)
                {
                    eventDocumentFailure(p_uerName, p_documentName, p_reason);
                }
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "DowldObj_OnDocumentFailure", ex);
            }
        }

        #region GetContact

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ContactItem GetContact(GetParams p_objGetParams, ContactID p_objContactID)
        {
            ContactItem retcontact = new ContactItem();
            string folderPath = string.Empty;
            string VcardPath = getpath(p_objContactID.m_objFolderID.m_strFolderID, p_objContactID.strContactID, out folderPath);

            retcontact.VCardPath = VcardPath;
            retcontact.FoldePath = folderPath;

            return retcontact;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint GetContactList(GetParams p_objGetParams, ContactID[] p_objContactIDs)
        {
            int length = p_objContactIDs.Length;
            uint boundCnt = 0;

            for (int counter = 0; counter < length; counter++)
            {
                ContactItem retcontactItem = new ContactItem();

                string folderPath = string.Empty;
                string VcardPath = string.Empty;
                VcardPath = getpath(p_objContactIDs[counter].m_objFolderID.m_strFolderID, p_objContactIDs[counter].strContactID, out folderPath);
                retcontactItem.VCardPath = VcardPath;
                retcontactItem.FoldePath = folderPath;
                boundCnt++;

                if (eventContactFound != null)
                {
                    eventContactFound(retcontactItem);
                }
            }

            return boundCnt;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string getpath(string f_FolderID, string p_contactID, out string p_FolderPath)
        {
            string retData = string.Empty;
            p_FolderPath = string.Empty;
            if (m_FolderList.ContainsKey(f_FolderID))
            {
                MailListCollection mailListObj = m_FolderList[f_FolderID];
                if (mailListObj.MailList.ContainsKey(p_contactID))
                {
                    p_FolderPath = mailListObj.FolderObj.m_folderPath;
                    retData = mailListObj.MailList[p_contactID];
                }
            }

            return retData;
        }

        #endregion

        #region GetFolderItems

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint GetFolderItems(GetParams p_objGetParams, FolderID p_objFolderIds)
        {
            string reqFolderId = p_objFolderIds.m_strFolderID;
            uint itemCount = 0;
            AttachFilterOptions attchfilterObj = null;
            if (p_objGetParams != null)
            {
                attchfilterObj = p_objGetParams.AttachFilter;
            }


            if (m_FolderList.ContainsKey(reqFolderId))
            {
                MailListCollection mailListObj = m_FolderList[reqFolderId];
                Folder folderObj = mailListObj.FolderObj;

                foreach (string mailId in mailListObj.MailList.Keys)
                {
                    string fileName = mailListObj.MailList[mailId];

                    if (folderObj.m_FolderType == FolderType.Mail)
                    {
                        MailManipulator ret = new MailManipulator();
                        ret.MailHeaderPropertiesMapping(fileName, folderObj.m_folderPath, m_strDestFolderPath, attchfilterObj);
                        if (eGetMail != null)
                        {
                            eGetMail(ret.m_objMail);
                        }
                    }
                    else if (mailListObj.FolderObj.m_FolderType == FolderType.Contact)
                    {
                        ContactItem contactItem = createContactObj(folderObj, mailId, fileName);

                        if (eventContactFound != null)
                        {
                            eventContactFound(contactItem);
                        }
                    }

                    itemCount++;
                }
            }

            return itemCount;
        }
        #endregion

        #region GetMail

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Mail GetMail(GetParams p_objGetParams, MailID p_objMailId)
        {
            string folderID = p_objMailId.m_objFolderID.m_strFolderID;
            string mailId = p_objMailId.m_strMailID;

            AttachFilterOptions attchfilterObj = null;
            if (p_objGetParams != null)
            {
                attchfilterObj = p_objGetParams.AttachFilter;
            }
            
            Mail mailObj = getMailObj(folderID, mailId, attchfilterObj);
            return mailObj;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint GetMailList(GetParams p_objGetParams, MailID[] p_objMailId)
        {
            uint boundCnt = 0;
            int count = p_objMailId.Length;
            for (int counter=0;counter<count;counter++)
            {
                string folderID = p_objMailId[counter].m_objFolderID.m_strFolderID;
                string mailId = p_objMailId[counter].m_strMailID;

                AttachFilterOptions attchfilterObj = null;
                if (p_objGetParams != null)
                {
                    attchfilterObj = p_objGetParams.AttachFilter;
                }
                Mail mailObj = getMailObj(folderID, mailId, attchfilterObj);
               
                if (eGetMail != null)
                {
                    eGetMail(mailObj);
                }

                boundCnt++;
            }

            return boundCnt;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Mail getMailObj(string p_folderID, string p_MailID, AttachFilterOptions p_AttachFilterObj)
        {
            MailManipulator objMailManipulator = new MailManipulator();

            if (m_FolderList.ContainsKey(p_folderID))
            {
                MailListCollection mailListObj = m_FolderList[p_folderID];
                if (mailListObj.MailList.ContainsKey(p_MailID))
                {
                    string fileName = mailListObj.MailList[p_MailID];
                    objMailManipulator.MailHeaderPropertiesMapping(fileName, mailListObj.FolderObj.m_folderPath, m_strDestFolderPath, p_AttachFilterObj);
                }
            }
          
            return objMailManipulator.m_objMail;
        }
        #endregion

        #endregion

        #region IReader functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool DeSerialize(string p_strDeSerialiseFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(p_strDeSerialiseFilePath))
                {
                    throw new System.ArgumentNullException();
                }

                using (Stream strFS = File.Open(p_strDeSerialiseFilePath, FileMode.Open))
                {
                    BinaryFormatter oFmtr = new BinaryFormatter();
                    oFmtr.Binder = new StateFileBinder(GetType().Assembly);

                    m_ReaderGuid = (Guid)oFmtr.Deserialize(strFS);
                    m_strDestFolderPath = (string)oFmtr.Deserialize(strFS);
                    m_MailBoxIDListObj = (Dictionary<string, List<string>>)oFmtr.Deserialize(strFS);
                    m_FolderList = (Dictionary<string, MailListCollection>)oFmtr.Deserialize(strFS);
                    m_MailIDDoneList = (ArrayList)oFmtr.Deserialize(strFS);
                    m_FolderIDDoneList = (ArrayList)oFmtr.Deserialize(strFS);
                    m_UserIDDoneList = (ArrayList)oFmtr.Deserialize(strFS);
                    m_DOcFormat = (DocumentFormat)oFmtr.Deserialize(strFS);
                    m_Domain = (string)oFmtr.Deserialize(strFS);
                    m_ConsumerKey = (string)oFmtr.Deserialize(strFS);
                    m_SecretKey = (string)oFmtr.Deserialize(strFS);               
                    m_itemtype = (CheckItemType)oFmtr.Deserialize(strFS);
                }
                
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "DeSerialize", ex);
                return false;
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint GetAllFolders(MailboxID p_objMailBoxId)
        {
            string MailBoxID = p_objMailBoxId.m_strMailboxID;
            uint count = 0;

            try
            {

                if (m_MailBoxIDListObj.ContainsKey(MailBoxID))
                {
                    List<string> folderList = m_MailBoxIDListObj[MailBoxID];

                    foreach (string folderId in folderList)
                    {
                        try
                        {
                            count += 1;
                            MailListCollection mailListObj = m_FolderList[folderId];
                            Folder folderObj = mailListObj.FolderObj;

                            if (eGetFolder != null)
                            {
                                eGetFolder(folderObj);
                            }
                        }
                        catch (Exception ex)
                        {
                            m_LoggerObj.LogError("oAuthMailReader", "GetAllFolders", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "GetAllFolders", ex);
            }
            return count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint GetAllMailBoxes()
        {
            uint count = 0;
            try
            {                
                foreach (string mailboxId in m_MailBoxIDListObj.Keys)
                {
                    try
                    {
                        string[] sArray = mailboxId.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                        int length = sArray.Length - 1;
                        MailboxID mailBoxObj = new MailboxID(m_ReaderGuid.ToString(), mailboxId);
                        Mailbox mailbox = new Mailbox(mailBoxObj, sArray[length]);

                        if (eGetMailbox != null)
                        {
                            eGetMailbox(mailbox);
                            count += 1;
                        }
                    }
                    catch (Exception ex)
                    {
                        m_LoggerObj.LogError("oAuthMailReader", "GetAllMailBoxes", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "GetAllMailBoxes", ex);
            }
            return count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint GetFolderItems(FolderID p_objFolderIds)
        {
            string reqFolderId = p_objFolderIds.m_strFolderID;
            uint count = 0;

            if (m_FolderList.ContainsKey(reqFolderId))
            {
                MailListCollection mailListObj = m_FolderList[reqFolderId];
                Folder folderObj = mailListObj.FolderObj;

                foreach (string mailId in mailListObj.MailList.Keys)
                {
                    string fileName = mailListObj.MailList[mailId];

                    if (folderObj.m_FolderType == FolderType.Mail)
                    {
                        MailManipulator ret = new MailManipulator();
                        ret.MailHeaderPropertiesMappingUsingChilkat(fileName, folderObj.m_folderPath, m_strDestFolderPath);
                        if (eGetMail != null)
                        {
                            eGetMail(ret.m_objMail);
                        }
                    }
                    else if (mailListObj.FolderObj.m_FolderType == FolderType.Contact)
                    {
                        ContactItem contactItem = createContactObj(folderObj, mailId, fileName);

                        if (eventContactFound != null)
                        {
                            eventContactFound(contactItem);
                        }
                    }

                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// created contact
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ContactItem createContactObj(Folder f_Folder, string f_ItemID, string f_FilePath)
        {
            ContactID contactIdObj = new ContactID(m_ReaderGuid.ToString(), f_Folder.m_objFolderID.m_objMailboxId.m_strMailboxID, f_Folder.m_objFolderID.m_strFolderID, f_ItemID);
            ContactItem contactItemObj = new ContactItem();

            try
            {
                contactItemObj.Contact_ID = contactIdObj;
                contactItemObj.VCardPath = f_FilePath;
                contactItemObj.m_objIPMClassType = IPMClassType.IPM_CONTACTS;
                contactItemObj.FoldePath = f_Folder.m_folderPath;
                contactItemObj.MessageClass = "IPM.Contact";
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "createContactObj", ex);
            }

            return contactItemObj;
        }

        /// <summary>
        /// created mail object with the eml file path.
        /// </summary>
        /// <param name="f_Folder">Folder</param>
        /// <param name="f_ItemID">item Id</param>
        /// <param name="f_FilePath">eml file path</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Mail createMailObj(Folder f_Folder, string f_ItemID, string f_FilePath)
        {
            MailID mailIdObj = new MailID(m_ReaderGuid.ToString(), f_Folder.m_objFolderID.m_objMailboxId.m_strMailboxID, f_Folder.m_objFolderID.m_strFolderID, f_ItemID);           
            Mail mailObj = new Mail();
            try
            {
                mailObj.m_strEMLFilePath = f_FilePath;
                mailObj.m_strFolderPath = f_Folder.m_folderPath;
                mailObj.m_objIPMClassType = IPMClassType.IPM_MAIL;
                mailObj.m_objMailID = mailIdObj;
                mailObj.MessageClass = "IPM.Note";
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "createMailObj", ex);
            }

            return mailObj;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Mail GetMail(MailID p_objMailId)
        {
            string folderID = p_objMailId.m_objFolderID.m_strFolderID;
            string mailId = p_objMailId.m_strMailID;

            MailManipulator objMailManipulator = new MailManipulator();

            try
            {
             if (m_FolderList.ContainsKey(folderID))
            {
                MailListCollection mailListObj = m_FolderList[folderID];
                if (mailListObj.MailList.ContainsKey(mailId))
                {
                    string fileName = mailListObj.MailList[mailId];
                    objMailManipulator.MailHeaderPropertiesMappingUsingChilkat(fileName, mailListObj.FolderObj.m_folderPath, m_strDestFolderPath);
                }
            }
            }
            catch (Exception ex)
            {

                m_LoggerObj.LogError("oAuthMailReader", "GetMail", ex);
            }         

            return objMailManipulator.m_objMail;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint GetMailList(MailID[] p_objMailId)
        {
            int arrLength = p_objMailId.Length;
            uint count = 0;
            MailID objMail = null;
            string mailID = "";
            string folderID = "";

            try
            {
                for (int i = 0; i < arrLength; i++)
                {
                    objMail = p_objMailId[i];
                    mailID = objMail.m_strMailID;
                    folderID = objMail.m_objFolderID.m_strFolderID;

                    if (m_FolderList.ContainsKey(folderID))
                    {
                        MailListCollection mailListObj = m_FolderList[folderID];
                        if (mailListObj.MailList.ContainsKey(mailID))
                        {
                            string fileName = mailListObj.MailList[mailID];
                            Mail outMailObj = createMailObj(mailListObj.FolderObj, mailID, fileName);

                            if (eGetMail != null)
                            {
                                eGetMail(outMailObj);
                                count++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "GetMailList", ex);
            }
            return count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Guid GetReaderGuid() { return m_ReaderGuid; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Scan(ScanParams p_objScanParams)
        {
            bool returnValue = true;
            try
            {
                m_DownloadParms = (DownloadParams)p_objScanParams;
                m_Domain = m_DownloadParms.Domain;
                m_DOcFormat = m_DownloadParms.DocumentFormat;
                m_UserList = m_DownloadParms.UserList;
                m_itemtype = p_objScanParams.m_ObjScanObjectList;

                if (m_DownloadParms.demolimit != null)
                {
                    m_maildDemoCnt = m_DownloadParms.demolimit.Maildemolimit;
                    m_ContDemoCnt = m_DownloadParms.demolimit.Contactdemolimit;
                    m_DocDemoCnt = m_DownloadParms.demolimit.Docdemolimit;
                }

                m_isDeleteMailFromServer = m_DownloadParms.IsDeleteTheServerMails;
                startScanning(m_DOcFormat, m_Domain, m_UserList, m_itemtype, m_DownloadParms);
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "Scan", ex.Message);
                m_LoggerObj.LogError("oAuthMailReader", "Scan", ex.StackTrace);
                m_LoggerObj.LogError("oAuthMailReader", "Scan", ex);

            }
            return returnValue;
        }

        /// <summary>
        /// to start scanning the inbox and download attachemnts according to the filter selected
        /// </summary>
        /// <param name="p_Docformat">file format as per client</param>
        /// <param name="p_Domain">account name</param>
        /// <param name="p_UserList">users list Object</param>
        /// <param name="p_ItemType">download selected items types</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void startScanning(DocumentFormat p_Docformat, string p_Domain, ArrayList p_UserList, CheckItemType p_ItemType, DownloadParams p_downloadParams)
        {
            try
            {
                CredentailsParms cred = new CredentailsParms();
                cred.ConsumerKey = m_ConsumerKey;
                cred.ConsumerSecretKey = m_SecretKey;                
                cred.DestPath = m_strDestFolderPath;
                cred.DocumentTypeFormat = p_Docformat;
                cred.Domain = p_Domain;

                m_DowldObj.OnFolderDownLoad -= new Download.FolderDownLoad(DowldObj_OnFolderDownLoad);
                m_DowldObj.OnFolderDownLoad += new Download.FolderDownLoad(DowldObj_OnFolderDownLoad);
                m_DowldObj.OnMailBoxDownload -= new Download.MailBoxDownload(DowldObj_OnMailBoxDownload);
                m_DowldObj.OnMailBoxDownload += new Download.MailBoxDownload(DowldObj_OnMailBoxDownload);
                m_DowldObj.OnMailDownload -= new Download.MailDownload(DowldObj_OnMailDownload);
                m_DowldObj.OnMailDownload += new Download.MailDownload(DowldObj_OnMailDownload);
                m_DowldObj.OnFolderComplete -= new Download.FolderComplete(DowldObj_OnFolderComplete);
                m_DowldObj.OnFolderComplete += new Download.FolderComplete(DowldObj_OnFolderComplete);
                m_DowldObj.OnDocumentFailure -= new Download.DocumentFailure(DowldObj_OnDocumentFailure);
                m_DowldObj.OnDocumentFailure += new Download.DocumentFailure(DowldObj_OnDocumentFailure);

                m_DowldObj.DownloadItems(cred, p_UserList, m_ReaderGuid.ToString(), m_MailIDDoneList, m_FolderIDDoneList, m_UserIDDoneList,
                    p_ItemType, m_maildDemoCnt, m_ContDemoCnt, m_DocDemoCnt, m_isDeleteMailFromServer, p_downloadParams);
            }
            catch (Exception ex)
            { m_LoggerObj.LogError("oAuthMailReader", "startScanning", ex); }
        }

        /// <summary>
        /// raised when network failure ocured
        /// </summary>
        /// <param name="p_uerName">account name</param>
        /// <param name="p_ErrorMess">network error message</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void DowldObj_OnNetworkFail(string p_uerName, string p_ErrorMess)
        {
            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.ArrayList GetSkippedMailList()
        {
            return null;
        }

        /// <summary>
        /// for folder completion
        /// </summary>
        /// <param name="p_foldercmplte">folder completion details</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DowldObj_OnFolderComplete(ClsFolderCompletion p_foldercmplte)
        {
            try
            {
                if (eFolderItemsCompletion != null)
                {
                    eFolderItemsCompletion(p_foldercmplte);
                }
            }

            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "DowldObj_OnFolderComplete", ex);
            }
        }

        /// <summary>
        /// file name sholud not have invalid charactors
        /// </summary>
        /// <param name="filename">file path</param>
        /// <returns>valid file name</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string RemoveInvalidCharsFromFileName(string filename)
        {
            string sanitisedNamePart = filename;
            try
            {
                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                {
                    sanitisedNamePart = sanitisedNamePart.Replace(c, '_');
                }
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "RemoveInvalidCharsFromFileName", ex);
            }
            return sanitisedNamePart;
        }

        /// <summary>
        /// raised when an item is downloaded; records its file and raises the matching item event
        /// </summary>
        /// <param name="p_MailObj">downloaded item</param>
        /// <param name="p_FolderID">folder id</param>
        /// <param name="p_MailID">mail id</param>
        /// <param name="p_FilePath">downloaded file path</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void DowldObj_OnMailDownload(GenericMessageItem p_MailObj, string p_FolderID, string p_MailID, string p_FilePath)
        {
            string folderPath = string.Empty;

            try
            {
            if (m_FolderList.ContainsKey(p_FolderID))
            {
                MailListCollection mailListObj = m_FolderList[p_FolderID];
                folderPath = mailListObj.FolderObj.m_folderPath;

                string mailboxID = mailListObj.FolderObj.m_objFolderID.m_objMailboxId.m_strMailboxID;
                string[] sArray = mailboxID.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                int length = sArray.Length;
                string domainName = sArray[length - 1];

                if (mailListObj.MailList == null)
                {
                    mailListObj.MailList = new Dictionary<string, string>();
                }
                if (!mailListObj.MailList.ContainsKey(p_MailID))
                {
                    mailListObj.MailList[p_MailID] = p_FilePath;
                }
            }

            switch (p_MailObj.m_objIPMClassType)
            {
                case IPMClassType.IPM_MAIL:
                    if (eGetMail != null)
                    {
                        eGetMail((Mail)p_MailObj);
                    }
                    break;
                case IPMClassType.IPM_CONTACTS:
                    if (eventContactFound != null)
                    {
                        ContactItem contact = (ContactItem)p_MailObj;
                        contact.VCardPath = p_FilePath;
                        contact.FoldePath = folderPath;
                        eventContactFound(contact);
                    }
                    break;
                case IPMClassType.IPM_DOCUMENT:
                    if (eventDocumentFound != null)
                    {
                        DocumentItem doc = (DocumentItem)p_MailObj;
                        doc.FilePath = p_FilePath;
                        eventDocumentFound(doc);
                    }
                    break;
                default:
                    break;
            }
        }
            catch (Exception ex)
            {

                m_LoggerObj.LogError("oAuthMailReader", "DowldObj_OnMailDownload", ex);
            }
        }

        /// <summary>
        /// mailbox download raised when new account is Added
        /// </summary>
        /// <param name="p_mailBoxObj">downloaded mailbox</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void DowldObj_OnMailBoxDownload(Mailbox p_mailBoxObj)
        {
            try
            {
                if (eGetMailbox != null && p_mailBoxObj != null)
                {
                    m_MailBoxIDList.Add(p_mailBoxObj.m_objMailboxID.m_strMailboxID);                    
                    eGetMailbox(p_mailBoxObj);
                }
            }
            catch (Exception ex)
            {

                m_LoggerObj.LogError("oAuthMailReader", "DowldObj_OnMailBoxDownload", ex);
            }
        }

        /// <summary>
        /// when folders are downlaoded
        /// </summary>
        /// <param name="p_FolderObj">downloaded folder</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void DowldObj_OnFolderDownLoad(Folder p_FolderObj)
        {
            try
            {
                if (eGetFolder != null && p_FolderObj != null)
                {
                    MailListCollection retObj = new MailListCollection();
                    retObj.FolderObj = p_FolderObj;

                    m_FolderList.Add(p_FolderObj.m_objFolderID.m_strFolderID, retObj);

                    eGetFolder(p_FolderObj);
                }
            }
            catch (Exception ex)
            {

                m_LoggerObj.LogError("oAuthMailReader", "DowldObj_OnFolderDownLoad", ex);
            }
        }

        /// <summary>
        /// to serialise the current object State
        /// </summary>
        /// <param name="p_strSerialiseFilePath"></param>
        /// <returns>true if Serialize successfully</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Serialize(string p_strSerialiseFilePath)
        {
            Stream stream = null;
            BinaryFormatter formatter = null;
            try
            {
                stream = File.Open(p_strSerialiseFilePath, FileMode.Create);
                formatter = new BinaryFormatter();
                formatter.Serialize(stream, m_ReaderGuid);
                formatter.Serialize(stream, m_strDestFolderPath);
                formatter.Serialize(stream, m_MailBoxIDListObj);
                formatter.Serialize(stream, m_FolderList);
                formatter.Serialize(stream, m_MailIDDoneList);
                formatter.Serialize(stream, m_FolderIDDoneList);
                formatter.Serialize(stream, m_UserIDDoneList);
                formatter.Serialize(stream, m_DOcFormat);
                formatter.Serialize(stream, m_Domain);
                formatter.Serialize(stream, m_ConsumerKey);
                formatter.Serialize(stream, m_SecretKey);                
                formatter.Serialize(stream, m_itemtype);
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "Serialize", ex);
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                stream = null;
                formatter = null;
            }
           
            return true;
        }

        /// <summary>
        /// to stop scanning or Exporting the mails
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool StopProcess()
        {
            try
            {
                m_DowldObj.PauseResume(true);
               
            }
            catch (Exception ex)
            {
                m_LoggerObj.LogError("oAuthMailReader", "StopProcess", ex);
                return false;
            }
            return true;
        }

        public Guid m_ReaderGuid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return ReaderGuid;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                ReaderGuid = value;
            }
        }

        public string DestFolderPath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_strDestFolderPath;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_strDestFolderPath = value;
            }
        }

        public string m_strSrcFilePath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_SourcePath;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_SourcePath = value;
            }
        }
        
        public event DocumentFound eventDocumentFound;
        public event DocumentFailure eventDocumentFailure;

        #endregion

    }
}

/*
 * Downloads Gmail mailboxes for a list of users through a service-account credential that
 * impersonates each user, writes each message as a raw .eml file, and announces mailboxes, folders
 * and mails to subscribers through events. ReadMails walks the users one by one. For each user the
 * labels become a folder tree keyed by the MD5 of the label path, each label's message IDs are
 * paged in, and each message is fetched, decoded and recorded. The run state lives in m_UserLIst
 * and MesgIdList_to_Resume: mailbox, folder and mail entries, folders still incomplete, and the
 * remaining messages of an interrupted folder. Serialize and DeSerialize write and read this state
 * in a fixed order so that Resume can continue after a stop or a lost connection. StopProcess
 * blocks its caller until a reading loop sees the stop flag and signals back, and LastErrorCode
 * holds the outcome that GetLastErrorCode reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Logger;
using System.Web.Script.Serialization;


using System.Security.Cryptography.X509Certificates;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Util.Store;

using System.Security.Cryptography;
using System.Text;
using System.Linq;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MessagingHelper;
using System.IO;
using TORTEZA.SysMessagingItems;
using System.Threading;
using Google.Apis.Services;
using TORTEZA.Reader.Reader2;
using ICloudReader = TORTEZA.Reader.Reader2.ICloudReader;
using System.Net.NetworkInformation;
using Google.Contacts;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;
using System.Runtime.Serialization.Formatters.Binary;


namespace PrinoVex.GoogleReader
{
    internal partial class ProcessMailBox
    {
        /// <summary>
        /// Callbacks raised while reading
        /// </summary>
        internal delegate void MailboxFound(Object Mailbox);
        /// <summary>
        /// Raised once per folder with the Folder built from a label or a path segment;
        /// GetAllFolders replays the stored ones later without any network call.
        /// </summary>
        internal delegate void FolderFound(Object folder);
        /// <summary>
        /// Raised after a message has been written to disk and mapped into a Mail; CallDownloadMail
        /// takes the IDs and EML path from that Mail and disposes the Mail as soon as the handlers
        /// return, so handlers must copy anything they want to keep.
        /// </summary>
        internal delegate void MailDownload(
                  GenericMessageItem p_MailObj,
                  string p_MailID,
                  string p_FolderID,
                  string p_FilePath
          );
        /// <summary>
        /// Raised by DownloadMail when the last retry of a message fetch fails; the POCParam
        /// identifies the message, the user, the reader and the folder.
        /// </summary>
        internal delegate void ItemDownloadError(POCParam f_objPOCParam, string reason);

        /// <summary>
        /// Carries the user address and a numeric error code; GetMailsForUser_ and Resume pass the
        /// current LastErrorCode and skip the call after a stop request, while GetMailsForUser
        /// passes 0.
        /// </summary>
        internal delegate void UserComplete(string p_UserName, int p_ErrorCode);
        /// <summary>
        /// Receives a progress figure in percent built from integer divisions, so the final value
        /// can fall short of 100.
        /// </summary>
        internal delegate void UpdatePercentage(int percentage);

        /// Reader Instant ID
             
        public Guid m_ReaderID;

        /// File Level Valiables
        
        private int ActiveWorkerCount = 0;
        private int ResumeUserThreadCount = 1;
        private int ActiveUserWorkerCount = 0;
        private ManualResetEvent AllWorkerCompletedEvent =
                                     new ManualResetEvent(false);
        private ManualResetEvent AllUserWorkerCompletedEvent =
                                    new ManualResetEvent(false);
        /// <summary>
        /// Created by StopProcess just before it raises the stop flag and waits on it; reading
        /// loops call Set when they notice the flag, which releases that waiting caller. It stays
        /// null until StopProcess runs.
        /// </summary>
        private ManualResetEvent StopPrcoessEvent = null;
        private int PauseReadingCount = 0;
        private int ResumeReadingCount = 0;
        private int UserThreadCount = 0;        
        public TORTEZA.MailExaminerCommon.CreateCloudParams m_CloudParmsObj =
           null;
        /// <summary>
        /// Static, so every instance of this class writes to the same log.
        /// </summary>
        public static ExceptionLogger m_objLogFile = new ExceptionLogger("ProcessMails");
        /// <summary>
        /// Counts CallDownloadMail calls between forced garbage collections.
        /// </summary>
        private int callGCCount=0;

        /// <summary>
        /// Run state keyed by mailbox ID string. Each entry holds the Mailbox; its folders, keyed
        /// by folder ID, each with the mail entries downloaded so far; the unique IDs of folders
        /// not yet fully downloaded; and the label-list and completion flags that Resume inspects.
        /// Serialize writes it to the state file.
        /// </summary>
        private Dictionary<string, MailBoxContainEntry> m_UserLIst = null;
        /// <summary>
        /// Messages still to fetch for folders interrupted mid-download, keyed by the folder's
        /// unique ID, the same string kept in the incomplete-folder list. DwonloadLabelMails adds
        /// or replaces an entry when it is cut short and removes it when the folder finishes.
        /// </summary>
        private Dictionary<string, List<Google.Apis.Gmail.v1.Data.Message>> MesgIdList_to_Resume = null;
        
        /// <summary>
        /// Raised by StopProcess; every reading loop checks it before each unit of work and calls
        /// StopPrcoessEvent.Set when it breaks out. reset clears it.
        /// </summary>
        private bool m_StopProcess = false;
        /// <summary>
        /// Set when a connection check fails during reading; it makes the loops break, routes
        /// interrupted folders into the resume map and turns the final code into
        /// ERR_NETWORK_NOT_AVAILABLE.
        /// </summary>
        private bool m_IsNetConnectionNotAvailable = false;
        /// <summary>
        /// Outcome of the most recent operation, written at many points and turned into text by
        /// GetLastErrorCode.
        /// </summary>
        private TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages LastErrorCode;
        /// <summary>
        /// Text of the last credential-related exception, appended to the invalid-credential
        /// message.
        /// </summary>
        private string exceptionMsg = null;
        /// <summary>
        /// Kept from ReadMails or restored from the state file so that Resume and
        /// ResumeDownloadingUserMails can rebuild services and queries.
        /// </summary>
        private TORTEZA.MailExaminerCommon.DownloadParams m_DownloadParams = null;
        /// <summary>
        /// Last progress figure reported; saved in the state file and used by Resume to size the
        /// per-user share.
        /// </summary>
        private int LastPercentage = 0;

        /// <summary>
        /// Handlers run synchronously on the thread doing the reading, so a slow handler holds up
        /// the download loop.
        /// </summary>
        internal event MailDownload OnMailDownload = null;
        internal event UserComplete OnUserComplete = null;
        internal event ItemDownloadError eventItemDownloadError = null;
        internal event FolderFound eGetFolder = null;
        internal event MailboxFound eGetMailbox = null;
        internal event UpdatePercentage eUpdatePercentage = null;       

        #region bussiness Logic Module


       /// <summary>
       /// StopProcess   : Method to Stop the current process
       /// </summary>
        internal void StopProcess()
        {
            // The event is created before the flag is raised so that any loop seeing m_StopProcess
            // already finds a non-null event to Set. The caller then blocks until a reading loop
            // reaches a stop check and signals; a second call while the flag is still set returns
            // at once.
            if (!m_StopProcess)
            {
                this.StopPrcoessEvent = new ManualResetEvent(false);
                m_StopProcess = true;
                this.StopPrcoessEvent.WaitOne();
            }
        }

        /// <summary>
        /// Clears only the stop flag so the same instance can read again; the network flag, the
        /// error code and the stored state are left as they are.
        /// </summary>
        internal void reset()
        {
            this.m_StopProcess = false;
        }

        /// <summary>
        /// GetLastErrorCode : Method to get the Last Error Code
        /// </summary>
        /// <param name="ErrorMsg"></param>
        /// <returns>Error Code</returns>
        internal int GetLastErrorCode(out String ErrorMsg)
        {
             m_objLogFile.LogDebug("-----In GetLastErrorCode");
            ErrorMsg = null;
            int Err = 0;
            try
            {
                // Maps the stored outcome to a message and its numeric value. A code not listed
                // here leaves ErrorMsg null and returns 0; only the invalid-credential case
                // appends exceptionMsg, and only when it is non-empty.
                switch (LastErrorCode)
                {
                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_NO_ERROR:
                        ErrorMsg = " Download completed successfully.";
                        Err = (int)TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_NO_ERROR;
                        break;
                    case  TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_INVALID_CREDENTIAL:
                        ErrorMsg = " Incorrect credentials entered. Please try again.";
                        if(!string.IsNullOrEmpty(exceptionMsg))
                            ErrorMsg += "/n DETAILS:" +exceptionMsg ;
                        Err = (int)TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_INVALID_CREDENTIAL;
                        break;
                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_SERVER_NOT_CONNECTED:
                        ErrorMsg = " Server connection disconnected.";
                        Err = (int)TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_SERVER_NOT_CONNECTED;
                        break;
                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE:
                        ErrorMsg = " Network not available.";
                        Err = (int)TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                        break;
                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_FORCEFULLY_STOPPED:
                        ErrorMsg = " Downloading stopped forcefully.";
                        Err = (int)TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_FORCEFULLY_STOPPED;
                        break;
                    case TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_UNKNOWN_ERROR:
                        ErrorMsg = " Unknown error.";
                        Err = (int)TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ERR_UNKNOWN_ERROR;
                        break;
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError("ProcessMails", "[GetLastErrorCode] ", e);
            }
             m_objLogFile.LogDebug("-----Out GetLastErrorCode");
            return Err;
        }

        /// <summary>
        /// Method to Retreive the Details of all the folders
        /// </summary>
        /// <param name="p_objMailBoxId"></param>
        /// <returns></returns>
        internal uint GetAllFolders(MailboxID p_objMailBoxId)
        {
            // Replays the folders already recorded for one mailbox through eGetFolder and returns
            // how many were raised.
            m_objLogFile.LogDebug("-----In  GetAllFolders");
            uint Count = 0;
            try
            {
                // An unknown mailbox ID throws KeyNotFoundException here; it is logged and the
                // count reached so far, 0 in that case, is returned.
                foreach (String Key in m_UserLIst[p_objMailBoxId.m_strMailboxID].FolderList.Keys)
                {
                    eGetFolder(m_UserLIst[p_objMailBoxId.m_strMailboxID].FolderList[Key].objFolder);
                    Count++;
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError("ProcessMails", " GetAllFolders ", e);
            }
            m_objLogFile.LogDebug("-----Out  GetAllFolders");
            return Count;
        }

        /// <summary>
        /// Method to Retreive the Details of all the mail boxes of the Cloud Account
        /// </summary>
        /// <returns></returns>
        internal uint GetAllMailbpxes()
        {
            // Replays each stored mailbox through eGetMailbox in dictionary order and returns how
            // many were raised; as in GetAllFolders, an exception ends the loop and the partial
            // count is returned.
            m_objLogFile.LogDebug("-----In  GetAllMailbpxes");
            uint Count = 0;
            try
            {
                foreach (String Key in m_UserLIst.Keys)
                {
                    eGetMailbox(m_UserLIst[Key].mailbox);
                    Count++;
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError("ProcessMails", " GetAllMailbpxes ", e);
            }
             m_objLogFile.LogDebug("-----Out  GetAllMailbpxes");
            return Count;
        }

     
        /// <summary>
        /// Constructor to initialize CloudSession
        /// </summary>
        /// <param name="p_CloudParmsObj">CloudSessionParams Objec</param>
        internal ProcessMailBox(TORTEZA.MailExaminerCommon.CreateCloudParams p_CloudParmsObj)
        {
            m_objLogFile.LogDebug("-----In  ProcessMails");
            // The reader settings are copied and both state dictionaries created only when
            // parameters are given; with null, the dictionaries stay null until DeSerialize fills
            // them.
            if (null != p_CloudParmsObj)
            {
                PauseReadingCount = p_CloudParmsObj.PauseReadingCount;
                ResumeReadingCount = p_CloudParmsObj.ResumeReadingCount;
                UserThreadCount = p_CloudParmsObj.UserThreadCount;
                m_CloudParmsObj = p_CloudParmsObj;

                m_UserLIst = new Dictionary<string, MailBoxContainEntry>();
                MesgIdList_to_Resume = new Dictionary<string, List<Google.Apis.Gmail.v1.Data.Message>>();
            }
             m_objLogFile.LogDebug("-----Out  ProcessMails");
        }

        /// <summary>
        /// Method to Read Mails
        /// </summary> 
        /// <returns>true on Success ( OR ) false on Failure</returns>
        internal bool ReadMails(TORTEZA.MailExaminerCommon.DownloadParams p_objScanParams)
        {
             // Processes the users in p_objScanParams in order on the calling thread, one
             // GetMailsForUser_ call per user, and raises cumulative progress after each. Returns
             // true only when the final code is ERR_NO_ERROR or ERR_UNKNOWN_ERROR, and the latter
             // is rewritten to ERR_NO_ERROR; a stop, a lost connection or an invalid credential
             // gives false.
             m_objLogFile.LogDebug("-----In  ReadMails");
            DownloadParams DownloadParamsObj = null;
            String UserName = "";
            ThreadUSerData thUserData = null;
            int PerUserPercentage = 0;
            int CompletedPercentage = 0;
            bool pReturnValue = false;
            try
            {
                // Stored in the field as well so that Serialize and a later Resume see the same
                // settings.
                m_DownloadParams = DownloadParamsObj = p_objScanParams;

                // Each user gets an equal integer share of 100: with 3 users the share is 33 and
                // the last report is 99, and with more than 100 users the share is 0.
                if (DownloadParamsObj.UserList.Count>0)
                    PerUserPercentage = 100 / DownloadParamsObj.UserList.Count;

                if (null != DownloadParamsObj && null != DownloadParamsObj.UserList
                    && DownloadParamsObj.UserList.Count > 0)
                {
                    for (int iCount = 0; iCount < DownloadParamsObj.UserList.Count; iCount++)
                    {
                        try
                        {
                            // Checked before each user; Set releases the thread blocked in
                            // StopProcess.
                            if (m_StopProcess)
                            {
                                StopPrcoessEvent.Set();
                                break;
                            }

                            // Without a connection the remaining users are not attempted; the flag
                            // makes the finally block report ERR_NETWORK_NOT_AVAILABLE.
                            if (MessageClass.CheckInternetConnection() == false)
                            {
                                LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                                m_IsNetConnectionNotAvailable = true;
                               break;
                            }

                            UserName = DownloadParamsObj.UserList[iCount] as string;
                            
                            // Bundles the reader ID, user address, download settings and this
                            // user's progress share for GetMailsForUser_.
                            thUserData = new ThreadUSerData();
                            thUserData.ReaderId = m_ReaderID.ToString();
                            thUserData.UserEmail = UserName;
                            thUserData.p_objDownloadParams = p_objScanParams;
                            thUserData.PerUserPercentage = PerUserPercentage;
                            
                            // Runs synchronously; it records the mailbox, folders and mails in
                            // m_UserLIst and raises OnUserComplete itself, so nothing is raised
                            // for the user here.
                            GetMailsForUser_(thUserData);
                            
                            // Progress is the running sum of shares, for example 25, 50, 75, 100
                            // with 4 users, and is also kept in LastPercentage for the state file.
                            CompletedPercentage += PerUserPercentage;
                            LastPercentage = CompletedPercentage;
                            if (null != eUpdatePercentage)
                                eUpdatePercentage(CompletedPercentage);
                        }
                        catch (Exception objExp)
                        {
                            m_objLogFile.LogError("ProcessMails", "ReadMails", objExp);
                        }
                    }
                }
              
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", "ReadMails", exp);
            }
            finally
            {
                // The stop branch sets the event again so that StopProcess is released even when
                // the loop ended before reaching its own stop check.
                if (m_StopProcess)
                {
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_FORCEFULLY_STOPPED;
                    StopPrcoessEvent.Set();
                }
                else
                {
                     if (m_IsNetConnectionNotAvailable)
                        {
                         LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                    }
                    // A credential failure leaves ERR_INVALID_CREDENTIAL in place and therefore
                    // makes the method return false.
                    if (ICloudReader.ErrorCode_Messages.ERR_UNKNOWN_ERROR == LastErrorCode
                        || ICloudReader.ErrorCode_Messages.ERR_NO_ERROR == LastErrorCode)
                    {
                        LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NO_ERROR;
                        pReturnValue = true;
                    }
             

                }
                System.GC.Collect();
            }
            return pReturnValue;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_strDeSerialiseFilePath"></param>
        /// <param name="pDestinationPath"></param>
        /// <returns></returns>
        public bool DeSerialize(string p_strDeSerialiseFilePath, out string pDestinationPath,out string UserName)
        {
            // Restores the reader state written by Serialize, reading six values in the exact
            // order they were written: reader GUID, download settings, reader settings, mailbox
            // dictionary, last progress and the JSON text of the resume map. Hands back the
            // destination path and the first user address, and returns true on success or false on
            // a missing file or any read error.
            string m_strMethodName = "DeSerialize";
            //Serialize
            //1.Guid
            //2.DownloadParams
            //3.CreateCloudParams
            //4.Mailbox, FolderEntry, MailEntry Structure
            System.IO.FileStream f_objSerFileStream = null;
            BinaryFormatter serializeObj = null;
            string f_strMessageIdList = null;

            pDestinationPath = null;
            UserName = null;

            try
            {
                m_objLogFile.LogError("ProcessMails", m_strMethodName, "In DeSerialize Method.");

                serializeObj = new BinaryFormatter();
                // Type lookup during deserialization goes through a StateFileBinder created from
                // this class's assembly.
                serializeObj.Binder = new TORTEZA.Reader.StateFileBinder(GetType().Assembly);

                // The missing-file check comes before any field is cleared, so a wrong path leaves
                // the current state untouched.
                if (!System.IO.File.Exists(p_strDeSerialiseFilePath))
                    return false;

                f_objSerFileStream = System.IO.File.Open(p_strDeSerialiseFilePath, System.IO.FileMode.Open);
                // Fields are cleared before reading; if a read fails partway, the values already
                // read stay set and the rest remain null.
                m_DownloadParams = null;
                m_CloudParmsObj = null;
                m_UserLIst = null;
                MesgIdList_to_Resume = null;
                LastPercentage = 0;

                // Each Deserialize call consumes the next object in the stream, so reordering
                // these lines, or the matching writes in Serialize, breaks every later cast.
                m_ReaderID = (Guid)serializeObj.Deserialize(f_objSerFileStream);
                m_DownloadParams = (TORTEZA.MailExaminerCommon.DownloadParams)serializeObj.Deserialize(f_objSerFileStream);
                m_CloudParmsObj = (TORTEZA.MailExaminerCommon.CreateCloudParams)serializeObj.Deserialize(f_objSerFileStream);
                m_UserLIst = (Dictionary<string, MailBoxContainEntry>)serializeObj.Deserialize(f_objSerFileStream);
                LastPercentage = (int)serializeObj.Deserialize(f_objSerFileStream);
                // The resume map was stored as JSON text, so it is read back as a string and
                // rebuilt with JavaScriptSerializer into the same dictionary type.
                f_strMessageIdList = (string)serializeObj.Deserialize(f_objSerFileStream);
                JavaScriptSerializer js = new JavaScriptSerializer();
                MesgIdList_to_Resume = (Dictionary<string, List<Google.Apis.Gmail.v1.Data.Message>>)js.Deserialize(f_strMessageIdList, typeof(Dictionary<string, List<Google.Apis.Gmail.v1.Data.Message>>));

                pDestinationPath = m_CloudParmsObj.m_strDestinationPath;
                // The first entry of the saved user list is returned as the user name; an empty
                // list throws and the method returns false.
                UserName =(string ) m_DownloadParams.UserList[0];

                if (m_UserLIst != null && m_UserLIst.Count > 0 && MesgIdList_to_Resume != null && MesgIdList_to_Resume.Count > 0)
                    m_objLogFile.LogDebug("In DeSerailization: Remaining Folder(Labels)  count: "
                       + m_UserLIst[m_UserLIst.Keys.First()].FolderDownloadIncompletedList.Count
                        + "----Resume folder item count " + MesgIdList_to_Resume[MesgIdList_to_Resume.Keys.First()].Count);


                m_objLogFile.LogDebug("DeSerailization file name : " + p_strDeSerialiseFilePath);


                if (m_UserLIst != null)
                {
                    m_objLogFile.LogInformation("m_UserLIst count" + m_UserLIst.Count);
                }
               

                return true;
            }
            catch (Exception objExp)
            {
                m_objLogFile.LogError("ProcessMails", m_strMethodName, objExp);
                return false;
            }
            finally
            {
                if (f_objSerFileStream != null)
                    f_objSerFileStream.Close();

               m_objLogFile.LogError("ProcessMails", "Serialize", "Out DeSerialize Method.");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_strSerialiseFilePath"></param>
        /// <returns></returns>
        internal bool Serialize(string p_strSerialiseFilePath)
        {
            // Writes the reader state to a new file in the order DeSerialize expects, with the
            // resume map converted to JSON and written last. Returns false for an empty path or
            // any write error; the stream is closed in every case.
            string m_strMethodName = "Serialize";

            //Serialize
            //1.Guid
            //2.DownloadParams
            //3.CreateCloudParams
            //4.Mailbox, FolderEntry, MailEntry Structure
            System.IO.Stream f_objSerFileStream = null;
            BinaryFormatter serializeObj = null;
            try
            {
                m_objLogFile.LogError("ProcessMails", "Serialize", "In Serialize Method.");
                
                serializeObj = new BinaryFormatter();
                if (string.IsNullOrEmpty(p_strSerialiseFilePath))
                {
                    m_objLogFile.LogError("ProcessMails", m_strMethodName, "SerializeFilePath is null.");
                    return false;
                }
                // Any existing state file is deleted first, so a failed write leaves no file or a
                // partial one rather than the earlier state.
                if (System.IO.File.Exists(p_strSerialiseFilePath))
                    System.IO.File.Delete(p_strSerialiseFilePath);

                f_objSerFileStream = System.IO.File.Open(p_strSerialiseFilePath, System.IO.FileMode.Create);

                // Write order matters: the GUID, download settings, reader settings, mailbox
                // dictionary and progress must stay in this sequence for DeSerialize.
                serializeObj.Serialize(f_objSerFileStream, m_ReaderID);
                serializeObj.Serialize(f_objSerFileStream, m_DownloadParams); 
                serializeObj.Serialize(f_objSerFileStream, m_CloudParmsObj);

                serializeObj.Serialize(f_objSerFileStream, m_UserLIst);
                serializeObj.Serialize(f_objSerFileStream, LastPercentage);

                // The resume map goes in as JavaScriptSerializer text, which DeSerialize turns
                // back into the dictionary.
                JavaScriptSerializer js = new JavaScriptSerializer();
                string strMessageIdList = js.Serialize(MesgIdList_to_Resume);
                if (m_UserLIst != null && m_UserLIst.Count > 0 && MesgIdList_to_Resume != null && MesgIdList_to_Resume.Count > 0)
                    m_objLogFile.LogDebug("In Serailization: Remaining Folder(Labels)  count: "
                        + m_UserLIst[m_UserLIst.Keys.First()].FolderDownloadIncompletedList.Count
                        + "----Resume folder item count " + MesgIdList_to_Resume[MesgIdList_to_Resume.Keys.First()].Count);


                m_objLogFile.LogDebug("Serailization file name : " + p_strSerialiseFilePath);


                // Written after the logging so that it stays the sixth object in the stream.
                serializeObj.Serialize(f_objSerFileStream, strMessageIdList);

                return true;
            }
            catch (Exception objExp)
            {
                m_objLogFile.LogError("ProcessMails", m_strMethodName, objExp);
                return false;
            }
            finally
            {
                if (f_objSerFileStream != null)
                    f_objSerFileStream.Close();

                m_objLogFile.LogError("ProcessMails", "Serialize", "Out Serialize Method.");
            }
        }
        #endregion

        #region Resume

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal bool Resume()
        {
              // Continues a run restored by DeSerialize. For each mailbox not yet complete, it
              // first finishes the folder whose remaining messages are in the resume map, then
              // downloads every other folder still listed as incomplete. With no stored mailbox,
              // or a mailbox whose label list was never fetched, it falls back to a full
              // ReadMails. Returns true when the loop ends without an exception, including after a
              // stop or a lost connection; the reason is left in LastErrorCode.
              m_objLogFile.LogDebug("-----In  Resume");
            FolderID tfolderId = null;
            bool IsFolderResume = false;
            bool retResult = false;
            int PerUserPer = 0;
              int CompletedPercentage = 0;
            int PerFolderPer = 0;
            int tUserCompleteCount = 0;
            int iResumeFolderProceed = 0;
            Google.Apis.Gmail.v1.GmailService gmailSerObj = null;
            ResumeParams paramobj = null;
            List<string> incompFolderList = null;
            try
            {
                // Without restored state there is nothing to continue, and false is returned.
                if (m_UserLIst == null)
                {
                    m_objLogFile.LogDebug("----m_UserLIst is null. ");
                    return retResult;
                }

                  // Mailboxes divide the progress; the count is forced to at least 1 so the
                  // divisions below never divide by zero.
                  iResumeFolderProceed = m_UserLIst.Keys.Count;

                if (m_UserLIst.Keys.Count == 0)
                {
                    iResumeFolderProceed = 1;
                }

                // With earlier progress, the per-user share comes from it, otherwise from 100:
                // LastPercentage 60 with 3 mailboxes gives 20 each, and no progress with 2
                // mailboxes gives 50 each.
                if (LastPercentage > 0)
                    PerUserPer = LastPercentage / iResumeFolderProceed;
                else
                    PerUserPer = 100 / iResumeFolderProceed;

                // With no stored mailboxes a full run starts with the saved download settings, and
                // its result is returned.
                if (m_UserLIst.Keys.Count == 0)
                {
                    m_objLogFile.LogDebug("-----User list is empty.");
                    // re-read mail for user list
                    return ReadMails(this.m_DownloadParams);
                }

                // Mailboxes are handled in dictionary order; a stop or a lost connection ends the
                // loop, and the finally block records the outcome.
                foreach (string userMail in m_UserLIst.Keys)
                {
                    if (m_StopProcess)
                    {
                        break;
                    }
                    if (!MessageClass.CheckInternetConnection())
                    {
                        m_IsNetConnectionNotAvailable = true;
                        break;
                    }
                  

                    // Each incomplete folder gets an equal slice of the user share, for example 20
                    // across 4 folders gives 5; with no incomplete folders the whole share is
                    // used.
                    if (m_UserLIst[userMail].FolderDownloadIncompletedList.Count > 0)
                        PerFolderPer = PerUserPer / m_UserLIst[userMail].FolderDownloadIncompletedList.Count;
                    else
                        PerFolderPer = PerUserPer;

                    // Mailboxes already marked complete skip all downloading but still add their
                    // share of progress below.
                    if (!m_UserLIst[userMail].IsMailboxDownloadCompleted)
                    {
                        // No label list means the folder tree was never built, so a full run
                        // replaces this loop and its result is returned at once, leaving later
                        // mailboxes to that run.
                        if (m_UserLIst[userMail].IsLabelListDownloaded == false)
                        {
                            m_objLogFile.LogDebug("-----Folder list is not there for this user so start from begining to download mails ");
                            return ReadMails(m_DownloadParams);
                        }
                        // A Gmail service is built for each mailbox from the saved settings and
                        // shared by all folder downloads below.
                        gmailSerObj = GetGmailServiceObject(m_UserLIst[userMail].mailbox.m_strMailboxName, m_DownloadParams);
                        //resume mail download for incomplete folder
                        if (MesgIdList_to_Resume != null && MesgIdList_to_Resume.Count > 0)
                        {
                            m_objLogFile.LogError("ProcessMails", " REsume folder id :" + MesgIdList_to_Resume.Keys.First(), "");
                            // Only the first key of the resume map is finished here; the folder
                            // loop below leaves alone any folder that still has a resume entry.
                            downloadResumeFodler(gmailSerObj, userMail, MesgIdList_to_Resume.Keys.First());
                        }



                        m_objLogFile.LogDebug("INCOMPLETE COUNT OF " + m_UserLIst[userMail].FolderDownloadIncompletedList.Count);

                        // The incomplete list is copied first because DwonloadLabelMails removes
                        // each finished folder from the live list; stepping through the live list
                        // by index would then skip folders.
                        int tempCountToRead = m_UserLIst[userMail].FolderDownloadIncompletedList.Count;
                        string[] tempIncompleteFolderList = new string[m_UserLIst[userMail].FolderDownloadIncompletedList.Count];
                        m_UserLIst[userMail].FolderDownloadIncompletedList.CopyTo(tempIncompleteFolderList);
                        incompFolderList = tempIncompleteFolderList.ToList();


                        for (int i = 0; i < tempCountToRead; i++)
                        {
                            m_objLogFile.LogError("ProcessMails", " Temp_IncompleteFolderList count:" + incompFolderList.Count, "");
                            string folderPath = incompFolderList[i];


                            if (m_StopProcess)
                            {
                                break;
                            }
                            if (!MessageClass.CheckInternetConnection())
                            {
                                m_IsNetConnectionNotAvailable = true;
                                break;
                            }

                            tfolderId = null;
                            // Each incomplete entry is a unique folder ID string, which
                            // FolderID.GetFolderObject turns back into a FolderID.
                            tfolderId = FolderID.GetFolderObject(folderPath);                           
                            IsFolderResume = false;

                            string folderID = tfolderId.GetUniqueFolderID();//for folder
                            // A folder that still has a resume entry is only logged here and keeps
                            // its saved remainder.
                            if (MesgIdList_to_Resume.ContainsKey(folderID))
                            {
                                m_objLogFile.LogError("ProcessMails", " REsume folder id :" + folderID, "");
                            }
                            else
                            {
                                m_objLogFile.LogError("ProcessMails", " ++++++++++++++++++++Download folder+++++++++++++++++++++++== :" + folderID +
                                    "Folder Name is :: "+ m_UserLIst[userMail].FolderList[tfolderId.m_strFolderID].FolderLabelId, "");
                                // IsFolderResume false makes ResumeDownloadingUserMails fetch the
                                // folder's message list again from the server.
                                paramobj = new ResumeParams();
                                paramobj.p_MailboxId = m_UserLIst[userMail].mailbox.m_objMailboxID.m_strMailboxID;
                                paramobj.label = m_UserLIst[userMail].FolderList[tfolderId.m_strFolderID].FolderLabelId; 

                                paramobj.folderId = tfolderId;
                                paramobj.IsFolderResume = IsFolderResume;
                                paramobj.f_GmailService = gmailSerObj;

                                ResumeDownloadingUserMails(paramobj);
                                // Progress counts only folders finished without a stop or a lost
                                // connection; tUserCompleteCount is not reset between mailboxes.
                                if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                                {
                                    tUserCompleteCount += PerFolderPer;
                                    LastPercentage = tUserCompleteCount;
                                    if (null != eUpdatePercentage)
                                        eUpdatePercentage(tUserCompleteCount);
                                }
                            }
                        }

                        // After the folder loop the outcome for this mailbox is decided; a stop
                        // also releases StopProcess.
                        if (m_StopProcess)
                        {
                            LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_FORCEFULLY_STOPPED;
                            StopPrcoessEvent.Set();
                        }

                        if (m_IsNetConnectionNotAvailable)
                        {
                            LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                        }
                        else
                            LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NO_ERROR;

                        // OnUserComplete is skipped after a stop request.
                        if (!m_StopProcess)
                            if (null != OnUserComplete)
                                OnUserComplete(userMail, Convert.ToInt32(LastErrorCode));

                    }
                    // The per-user share is added for every mailbox reached, complete or not,
                    // unless a stop or a lost connection occurred.
                    if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                    {
                        CompletedPercentage += PerUserPer;
                        LastPercentage = CompletedPercentage;
                        if (null != eUpdatePercentage)
                            eUpdatePercentage(CompletedPercentage);
                    }
                  

                }
                retResult = true;
            }
            catch (Exception e)
            {
                m_objLogFile.LogError("ProcessMails", " Resume", e);

            }
            finally
            {
                // Repeats the outcome mapping so that an exception path still releases StopProcess
                // and reports a lost connection; ERR_UNKNOWN_ERROR becomes ERR_NO_ERROR.
                if (m_StopProcess)
                {
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_FORCEFULLY_STOPPED;
                    StopPrcoessEvent.Set();
                }

                if (m_IsNetConnectionNotAvailable)
                {
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                }
                else
                {
                    if (ICloudReader.ErrorCode_Messages.ERR_UNKNOWN_ERROR == LastErrorCode)
                    {
                        LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NO_ERROR;
                    }

                }
            }
          
            m_objLogFile.LogDebug("-----Out  Resume");
            return retResult;
        }

        /// <summary>
        /// Download the incomplete folder when the reader is suspended 
        /// </summary>
        /// <param name="f_GmailService">Gmail service object</param> 
        /// <param name="user">User mail</param>
        /// <param name="f_folderid">Folder id whose item not completely downloaded</param>
        private void downloadResumeFodler(Google.Apis.Gmail.v1.GmailService f_GmailService,
            string user, string f_folderid)
        {
           // Finishes one interrupted folder: it parses the folder key taken from the resume map
           // and has ResumeDownloadingUserMails download the saved remainder instead of a fresh
           // list. It does nothing after a stop request or without a connection, and only logs an
           // exception.
           m_objLogFile.LogDebug("---IN downloadResumeFodler ");
            ResumeParams paramobj = null;
            bool IsFolderResume = false;
            FolderID tfolderId = null;
            int tPercentage = 0; int tUserCompleteCount = 0;
            try
            {
                if (m_StopProcess)
                    return;
                if (!MessageClass.CheckInternetConnection())
                {
                    m_IsNetConnectionNotAvailable = true;
                    return;
                }



                tfolderId = null;
                tfolderId = FolderID.GetFolderObject(f_folderid);
                // Set to true before the lookup, so the saved list is used; the folder ID passed
                // in is a key of the resume map itself.
                IsFolderResume = true;
                //get unique folder id and check the MesgIdList_to_Resume dictionary contains that folder id                    

                string folderId = tfolderId.GetUniqueFolderID();//for folder
                if (MesgIdList_to_Resume.ContainsKey(folderId))
                {
                    IsFolderResume = true;
                }

                m_objLogFile.LogError("ProcessMails", "---Resume Folder Name  : " +
                   m_UserLIst[user].FolderList[tfolderId.m_strFolderID].FolderLabelId, "");
                // Mailbox ID, label and folder all come from m_UserLIst; a folder missing there
                // throws and is only logged.
                paramobj = new ResumeParams();
                paramobj.p_MailboxId = m_UserLIst[user].mailbox.m_objMailboxID.m_strMailboxID;
                paramobj.label = m_UserLIst[user].FolderList[tfolderId.m_strFolderID].FolderLabelId;
                paramobj.folderId = tfolderId;
                paramobj.IsFolderResume = IsFolderResume;
                paramobj.f_GmailService = f_GmailService;
                ResumeDownloadingUserMails(paramobj);
                if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                {
                    tUserCompleteCount += tPercentage;
                    LastPercentage = tUserCompleteCount;
                    if (null != eUpdatePercentage)
                        eUpdatePercentage(tUserCompleteCount);
                }

            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", " downloadResumeFodler ", exp);
            }
         
            m_objLogFile.LogDebug("---OUT downloadResumeFodler ");
        }
        #endregion

        #region GetMail
        /// <summary>
        /// Downloads Email Message giving Extra information on requirement
        /// </summary>
        /// <param name="p_oDownloadParams"></param>
        /// <param name="MailID"></param>
        /// <returns>Mail</returns>
        internal Mail GetMail(DownloadParams p_oDownloadParams, string MailID)
        {
            #region varibale declaration
            // Fetches one message by ID for the first user in the settings, with a credential and
            // a Gmail service built just for this call. Returns the mapped Mail, or null on any
            // failure; the service is disposed before returning.
            string UserName = "";
            Google.Apis.Gmail.v1.GmailService service = null;
            string MethodName = "GetMail";
            string Messageid = "";
            Mail objMail = null;
            #endregion
            try
            {
                UserName = p_oDownloadParams.UserList[0].ToString();
                // The service-account key is loaded from the P12 bytes and password into the
                // machine key store, with the private key marked exportable.
                X509Certificate2 certificate = new X509Certificate2(p_oDownloadParams.POCParamObject.ServiceAccountP12Key, p_oDownloadParams.POCParamObject.ServiceAccountP12Pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

                // Setting User makes the credential impersonate that mailbox, so the requests run
                // as that user.
                ServiceAccountCredential credential = new ServiceAccountCredential(
                   new ServiceAccountCredential.Initializer(p_oDownloadParams.POCParamObject.ServiceAccountEmail, MessageClass.TokenServerUrl)
                   {
                       User = p_oDownloadParams.UserList[0].ToString(),
                       Scopes = new[] { "https://mail.google.com/" }
                   }.FromCertificate(certificate));

                // The token is requested synchronously by blocking on the task; a false result
                // skips the download and null is returned.
                bool result = credential.RequestAccessTokenAsync(CancellationToken.None).Result;
                if (result)
                {
                    service = new Google.Apis.Gmail.v1.GmailService(new Google.Apis.Services.BaseClientService.Initializer()
                    {
                        ApplicationName = p_oDownloadParams.POCParamObject.GoogleDeveloperAppName,
                        HttpClientInitializer = credential
                    });

                    // Reader and folder IDs for the mail come from the POCParam in the settings,
                    // not from stored state.
                    Messageid = MailID;

                    ThreadMail TH = new ThreadMail();
                    TH.gs = service;
                    TH.userEmail = UserName;
                    TH.MessageID = Messageid;
                    TH.ReaderID = p_oDownloadParams.POCParamObject.ReaderId;
                    TH.FolderID = p_oDownloadParams.POCParamObject.FolderId;
                    TH.p_objDownloadParams = p_oDownloadParams;

                    // Without a connection only the error code is set, and null is returned.
                    if (MessageClass.CheckInternetConnection())
                    {
                        objMail = DownloadMail(TH);
                    }
                    else
                    {
                        LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError("ProcessMails", MethodName, e);
            }
            finally
            {
                // Disposed in finally so that the service is released on every path.
                if (service != null)
                    service.Dispose();
                service = null;
            }
            return objMail;
        }
        #endregion


        #region Get Contact Details

        /// <summary>
        /// Builds a contacts service for a user from the service-account certificate. A credential
        /// or request failure in either inner block sets ERR_INVALID_CREDENTIAL and keeps the
        /// exception text for GetLastErrorCode. Returns the last service created, or null when none
        /// was created.
        /// </summary>
        private ContactsService GetContactsServiceObject(string p_user, TORTEZA.MailExaminerCommon.DownloadParams DownloadParamsObj)
        {
            m_objLogFile.LogDebug("-----In GetContactsServiceObject");
            ContactsService f_GmailService = null;
            byte[] Key = null;
            string p12kAccountEmail = string.Empty;
            RequestSettings rs = null; 
            try
            {
                p12kAccountEmail = DownloadParamsObj.POCParamObject.ServiceAccountEmail;
                Key = DownloadParamsObj.POCParamObject.ServiceAccountP12Key;
               
                // The certificate is loaded before the connection check, so a bad key or password
                // fails even without a connection.
                X509Certificate2 certificate = new X509Certificate2(Key, DownloadParamsObj.POCParamObject.ServiceAccountP12Pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

                if (MessageClass.CheckInternetConnection() == false)
                {
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                    return null;
                }

                ServiceAccountCredential credential = null;                
                try
                {
                    credential = new ServiceAccountCredential(
                    new ServiceAccountCredential.Initializer(p12kAccountEmail)
                    {
                        User = p_user,
                        Scopes = new[] { "https://www.google.com/m8/feeds/" }
                    }.FromCertificate(certificate));
                   
                     // The token is requested synchronously, and its access token feeds both the
                     // request settings and the service.
                     bool result = credential.RequestAccessTokenAsync(CancellationToken.None).Result;
                     rs = new RequestSettings(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName, credential.Token.AccessToken);
                    ContactsRequest cr = new ContactsRequest(rs);
                    ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri(p_user));
                    // Asks for up to 9999 entries in a single feed request.
                    query.NumberToRetrieve = 9999;
                    
                    Feed<Contact> feed = cr.Get<Contact>(query);                   

                    foreach (Contact ce in feed.Entries)
                    {
                        if (ce.Name != null)
                        {
                            Name Name = ce.Name;
                        }


                    }

                    f_GmailService = new ContactsService(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName);

                    f_GmailService.SetAuthenticationToken(credential.Token.AccessToken);
                }
                catch (Exception exp)
                {
                    m_objLogFile.LogError("ProcessMails", " GetContactsServiceObject ", exp);
                    this.LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_INVALID_CREDENTIAL;
                    exceptionMsg = exp.Message;
                }
                try
                {
                    rs = new RequestSettings(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName, credential.Token.AccessToken);
                    rs.AutoPaging = true;
                    rs.UseSSL = true;
                    ContactsRequest cr = new ContactsRequest(rs);
                    Feed<Contact> feed = cr.GetContacts();

                    rs = new RequestSettings(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName);
                    GDataCredentials credentials = new GDataCredentials(credential.TokenServerUrl);
                    rs = new RequestSettings(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName, credentials);
                    ContactsRequest request = new ContactsRequest(rs);
                    // Retrieve all contacts (the default group)
                    Uri feedUri = new Uri("https://www.google.com/m8/feeds/contacts/user@contacts.example/full");

                    Feed<Contact> f = request.GetContacts();

                     f_GmailService = new ContactsService(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName);

                    f_GmailService.SetAuthenticationToken(credential.Token.ToString());
                    
                    AtomEntry e = f_GmailService.Get("https://www.google.com/m8/feeds/contacts/user@contacts.example/full");
                }
                catch (Exception exp)
                {
                    m_objLogFile.LogError("ProcessMails", " GetGmailServiceObject ", exp);
                    this.LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_INVALID_CREDENTIAL;
                    exceptionMsg = exp.Message;
                }
            }
            catch (Exception exp)
            {

            }

            m_objLogFile.LogDebug("-----Out GetContactsServiceObject");
            return f_GmailService;
        }

      

        #endregion


        #region Get Gmail service
        /// <summary>
        /// Create Gmail service object
        /// </summary>
        /// <param name="p_user"></param>
        /// <returns>gmail service</returns>
        private Google.Apis.Gmail.v1.GmailService GetGmailServiceObject(string p_user, TORTEZA.MailExaminerCommon.DownloadParams DownloadParamsObj)
        {
            // Creates a Gmail service that impersonates p_user through the service-account
            // certificate in the settings. Returns null when there is no connection, with
            // ERR_NETWORK_NOT_AVAILABLE, or when the certificate cannot be loaded. Credential or
            // service construction errors set ERR_INVALID_CREDENTIAL and keep the message in
            // exceptionMsg.
            m_objLogFile.LogDebug("-----In GetGmailServiceObject");
            Google.Apis.Gmail.v1.GmailService f_GmailService = null;
            byte[] Key = null;
            string p12kAccountEmail = string.Empty;
            try
            {
                p12kAccountEmail = DownloadParamsObj.POCParamObject.ServiceAccountEmail;
                Key = DownloadParamsObj.POCParamObject.ServiceAccountP12Key;

                X509Certificate2 certificate = new X509Certificate2(Key, DownloadParamsObj.POCParamObject.ServiceAccountP12Pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

                if (MessageClass.CheckInternetConnection() == false)
                {
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;

                    return null;
                }

                ServiceAccountCredential credential = null;
                
                try
                {
                    // The token endpoint comes from MessageClass.TokenServerUrl.
                    credential = new ServiceAccountCredential(
                    new ServiceAccountCredential.Initializer(p12kAccountEmail, MessageClass.TokenServerUrl)
                    {
                        User = p_user,
                        Scopes = new[] { "https://mail.google.com/" }
                    }.FromCertificate(certificate));
                }
                catch (Exception exp)
                {
                    m_objLogFile.LogError("ProcessMails", " GetGmailServiceObject ", exp);
                    this.LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_INVALID_CREDENTIAL;
                    exceptionMsg = exp.Message;
                }
                try
                {
                    f_GmailService = new Google.Apis.Gmail.v1.GmailService(new BaseClientService.Initializer()
                    {
                        ApplicationName = DownloadParamsObj.POCParamObject.GoogleDeveloperAppName,
                        HttpClientInitializer = credential
                    });
                }
                catch (Exception exp)
                {
                    m_objLogFile.LogError("ProcessMails", " GetGmailServiceObject ", exp);
                    this.LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_INVALID_CREDENTIAL;
                    exceptionMsg = exp.Message;
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", " GetGmailServiceObject ", exp);
            }

            m_objLogFile.LogDebug("-----Out GetGmailServiceObject");
            return f_GmailService;
        }
        #endregion

        /// <summary>
        /// Method to retrieve contacts
        /// </summary>
        /// <param name="ObjUser"> ObjUser Param</param>
        private void GetContactsForUser(object ObjUser)
        {
            // Reads the contact feed for one user; the names are read, but nothing is stored or
            // raised.
            m_objLogFile.LogDebug("-----In GetContactsForUser");
            string p12kAccountEmail = string.Empty;
            System.Collections.ArrayList f_objExcludeLabelList = null;
            ThreadUSerData userData = null;
            DownloadParams f_objDownloadParams = null;
            String f_userMailID = "";
            string f_strDocLocation = "";
            ListLabelsResponse listLabelsResponse = null;
            List<Message> listMessageResponse = null;
            Mailbox mailboxObj = null;
            MailBoxContainEntry entry = null;
            ContactsService gmailSerObj = null;
            string mailboxID = null;

            int CompletedCount = 0;
            int IncompletedCount = 0;
            try
            {
                // A pending stop releases StopProcess and returns before any work.
                if (true == m_StopProcess)
                {
                    StopPrcoessEvent.Set();
                    return;
                }
                userData = (ThreadUSerData)ObjUser;
                f_strDocLocation = userData.ReaderId;
                f_objDownloadParams = userData.p_objDownloadParams;
                f_userMailID = userData.UserEmail;
              
                
                gmailSerObj = GetContactsServiceObject(userData.UserEmail, userData.p_objDownloadParams);
                RequestSettings rs = new RequestSettings("<var>" + userData.p_objDownloadParams.POCParamObject.GoogleDeveloperAppName + "</var>");
                ContactsRequest cr = new ContactsRequest(rs);
                Feed<Contact> feed = cr.GetContacts();

                foreach (Contact ce in feed.Entries)
                {
                    if (ce.Name != null)
                    {
                        Name Name = ce.Name;
                    }
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", "GetContactsForUser", exp);
            }
        }

        /// <summary>
        /// Method to retrieve Mails label by label
        /// </summary>
        /// <param name="ObjUser"> ObjUser Param</param>
        private void GetMailsForUser(object ObjUser)
        {
            // Downloads one user's mail label by label, keying folders by the raw label ID instead
            // of building the path tree that GetMailsForUser_ uses. Each message goes to
            // CallDownloadMail and is removed from the label's list on success, so only failures
            // remain in the list. OnUserComplete is raised on every path whenever a handler is
            // attached, with code 0.
            m_objLogFile.LogDebug("-----In GetMailsForUser");
            string p12kAccountEmail = string.Empty;
            System.Collections.ArrayList f_objExcludeLabelList = null;
            ThreadUSerData userData = null;
            DownloadParams f_objDownloadParams = null;
            String f_userMailID = "";
            string f_strDocLocation = "";
            ListLabelsResponse listLabelsResponse = null;
            byte[] Key = null;
            List<Message> listMessageResponse = null;
            string Messageid = "";
            Message message = null;
            Mailbox mailboxObj = null;
            MailBoxContainEntry entry = null;
            FolderEntry folEntry = null;
            try
            {
                // A pending stop releases StopProcess and returns; the finally block still raises
                // OnUserComplete.
                if (true == m_StopProcess)
                {
                    StopPrcoessEvent.Set();
                    return;
                }
                userData = (ThreadUSerData)ObjUser;
                f_strDocLocation = userData.ReaderId;
                f_objDownloadParams = userData.p_objDownloadParams;
                f_userMailID = userData.UserEmail;
                // A new mailbox ID with a fresh GUID is created for each call and added to
                // m_UserLIst.
                mailboxObj = new Mailbox();
                mailboxObj.m_objMailboxID = new MailboxID(f_strDocLocation, Guid.NewGuid().ToString());
                mailboxObj.m_strMailboxName = f_userMailID;
                entry = new MailBoxContainEntry();
                entry.mailbox = mailboxObj;
                if (!m_UserLIst.ContainsKey(mailboxObj.m_objMailboxID.m_strMailboxID))
                    m_UserLIst.Add(mailboxObj.m_objMailboxID.m_strMailboxID, entry);

                if (null != eGetMailbox)
                {
                    eGetMailbox(mailboxObj);
                }

                // Labels that MessageClass.IsExcludeLabel matches against this list are skipped.
                f_objExcludeLabelList = MessageClass.GetExcludeLabelList();
                p12kAccountEmail = f_objDownloadParams.POCParamObject.ServiceAccountEmail;
                Key = f_objDownloadParams.POCParamObject.ServiceAccountP12Key;
                X509Certificate2 certificate = new X509Certificate2(Key, f_objDownloadParams.POCParamObject.ServiceAccountP12Pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
                string fuseremailaccount = f_userMailID;

                if (MessageClass.CheckInternetConnection() == false)
                {
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                    return;
                }
                ServiceAccountCredential credential = null;                
                try
                {
                    credential = new ServiceAccountCredential(
                    new ServiceAccountCredential.Initializer(p12kAccountEmail)
                    {
                        User = fuseremailaccount,
                        Scopes = new[] { "https://mail.google.com/" }
                    }.FromCertificate(certificate));
                }
                catch (Exception exp)
                {
                    m_objLogFile.LogError("ProcessMails", "GetMailsForUser", exp);
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_INVALID_CREDENTIAL;
                    exceptionMsg = exp.Message;
                }
                Google.Apis.Gmail.v1.GmailService gmailSerObj = null;
                try
                {
                    gmailSerObj = new Google.Apis.Gmail.v1.GmailService(new BaseClientService.Initializer()
                    {
                        ApplicationName = f_objDownloadParams.POCParamObject.GoogleDeveloperAppName,
                        HttpClientInitializer = credential
                    });  
                 
                }
                catch (Exception exp)
                {
                    m_objLogFile.LogError("ProcessMails", "GetMailsForUser", exp);
                    this.LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_INVALID_CREDENTIAL;
                    exceptionMsg = exp.Message;
                }
                // All labels come from one list call made as the impersonated user.
                listLabelsResponse = gmailSerObj.Users.Labels.List(fuseremailaccount).Execute();

                if (!MessageClass.CheckInternetConnection())
                {
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                    return;
                }

                foreach (Google.Apis.Gmail.v1.Data.Label label in listLabelsResponse.Labels)
                {
                    try
                    {
                        FolderID folderId = null;

                        if (true == m_StopProcess)
                        {
                            StopPrcoessEvent.Set();
                            break;
                        }
                        // The folder ID here is the label ID itself, under this run's mailbox.
                        folderId = new FolderID(f_strDocLocation, mailboxObj.m_objMailboxID.m_strMailboxID, label.Id);

                        // Folders are recorded in m_UserLIst only while an eGetFolder handler is
                        // attached. A label whose Type reads SYSTEM, in any letter case, is marked
                        // as a system folder.
                        if (eGetFolder != null)
                        {
                            Folder folderobj = new Folder();
                            folderobj.m_folderPath = label.Name;
                            folderobj.m_objFolderID = folderId;
                            folderobj.m_strMailboxName = mailboxObj.m_strMailboxName;
                            folderobj.m_parentFolderID = mailboxObj.m_objMailboxID.m_strMailboxID;
                            if (!string.IsNullOrEmpty(label.Type) && label.Type.ToUpper() == "SYSTEM")
                                folderobj.m_isSystemFolder = true;
                            else
                                folderobj.m_isSystemFolder = false;

                            folEntry = new FolderEntry();
                            folEntry.objFolder = folderobj;
                                if (!m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList.ContainsKey(folEntry.objFolder.m_objFolderID.m_strFolderID))
                                m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList.Add(folEntry.objFolder.m_objFolderID.m_strFolderID, folEntry);

                            eGetFolder(folderobj);
                        }

                        if (!MessageClass.CheckInternetConnection())                       
                        {
                            LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                            break;
                        }

                        m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "-----------------------------------");
                        m_objLogFile.LogError("ProcessMails", "GetMailsForUser", label.Id + " - " + label.Name);
                        m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "LabelListVisibility:: " + label.LabelListVisibility);
                        m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "MessageListVisibility:: " + label.MessageListVisibility);
                        m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "Type:: " + label.Type);
                        m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "-----------------------------------");

                        if (!MessageClass.IsExcludeLabel(label.Id, f_objExcludeLabelList, label.Type))
                        {
                            listMessageResponse = null;
                            listMessageResponse = GetMessageIDList(fuseremailaccount, gmailSerObj, label.Id, f_objDownloadParams);

                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "count::" + listMessageResponse.Count);
                            
                            // Messages are taken by index while successful ones are removed from
                            // the same list.
                            for (int j = 0; j < listMessageResponse.Count; j++)
                            {
                                try
                                {
                                    if (true == m_StopProcess)
                                    {
                                        StopPrcoessEvent.Set();
                                        break;
                                    } 
                                    message = listMessageResponse[j];
                                    Messageid = message.Id;

                                    ThreadMail TH = new ThreadMail();
                                    TH.gs = gmailSerObj;
                                    TH.userEmail = fuseremailaccount;
                                    TH.MessageID = Messageid;
                                    TH.ReaderID = f_strDocLocation;
                                    TH.FolderID = folderId.m_strFolderID;
                                    TH.MailBoxID = mailboxObj.m_objMailboxID.m_strMailboxID;
                                    TH.p_objDownloadParams = f_objDownloadParams;

                                    if (!MessageClass.CheckInternetConnection())                                    
                                    {
                                        LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                                        break;
                                    }
                                    if (true == CallDownloadMail(TH))                                       
                                    {
                                        // Removing the item shifts the rest down, so j is stepped
                                        // back to land on the next one: with [a, b, c] and a
                                        // succeeding at j = 0, the list becomes [b, c], j goes to
                                        // -1 and then to 0, which is b.
                                        listMessageResponse.Remove(listMessageResponse[j]);
                                        j--;
                                    }
                                }
                                catch (Exception exp)
                                {
                                    m_objLogFile.LogError("ProcessMails", "GetMailsForUser", exp);
                                }
                            }
                        }
                        // The mailbox is marked complete after each label that ends without a stop
                        // or a lost connection, not only after the last one.
                        if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                        {
                            m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].IsMailboxDownloadCompleted = true;
                        }
                    }
                    catch (Exception exp)
                    {
                        m_objLogFile.LogError("ProcessMails", "GetMailsForUser", exp);
                    }
                }
                // Disposed only on the normal path; an exception skips this and goes to the catch.
                if (gmailSerObj != null)
                {
                    gmailSerObj.Dispose();
                    gmailSerObj = null;
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError("ProcessMails", "GetMailsForUser", e);
            }
            finally
            {
                userData = null;
                f_objDownloadParams = null;
                if (null != OnUserComplete)
                    OnUserComplete(f_userMailID, 0);

                f_userMailID = null;
                f_strDocLocation = null;
                listLabelsResponse = null;
                listMessageResponse = null;
                Messageid = null;
                message = null;
                System.GC.Collect();
            }

            m_objLogFile.LogDebug("-----Out GetMailsForUser");
        }

        /// <summary>
        /// Method to retrieve the labels of a user and download the mails folder wise
        /// </summary>
        /// <param name="ObjUser"></param>
        private void GetMailsForUser_(object ObjUser)
        {
            // Main per-user path used by ReadMails. It registers a new mailbox, turns each label
            // that is not excluded into a folder tree and marks it incomplete, then downloads each
            // folder's messages through DwonloadLabelMails with per-folder progress. The
            // IsLabelListDownloaded flag and incomplete-folder entries it leaves behind are what
            // Resume relies on.
            m_objLogFile.LogDebug("-----In GetMailsForUser");
            string p12kAccountEmail = string.Empty;
            System.Collections.ArrayList f_objExcludeLabelList = null;
            ThreadUSerData userData = null;
            DownloadParams f_objDownloadParams = null;
            String f_userMailID = "";
            string f_strDocLocation = "";
            ListLabelsResponse listLabelsResponse = null;
            List<Message> listMessageResponse = null;
            Mailbox mailboxObj = null;
            MailBoxContainEntry entry = null;
            Google.Apis.Gmail.v1.GmailService gmailSerObj = null;
            string folderUniqueID = null;
            int perFolderPer = 0;
            int CompletedCount = 0;
            try
            {
                // A pending stop releases StopProcess before any work; OnUserComplete is then
                // skipped in finally.
                if (true == m_StopProcess)
                {
                    StopPrcoessEvent.Set();
                    return;
                }
                userData = (ThreadUSerData)ObjUser;
                f_strDocLocation = userData.ReaderId;
                f_objDownloadParams = userData.p_objDownloadParams;
                f_userMailID = userData.UserEmail;
                // A fresh GUID makes the mailbox key new on every call, so repeated runs for the
                // same address add separate entries.
                mailboxObj = new Mailbox();
                mailboxObj.m_objMailboxID = new MailboxID(f_strDocLocation, Guid.NewGuid().ToString());
                mailboxObj.m_strMailboxName = f_userMailID;
                entry = new MailBoxContainEntry();
                entry.mailbox = mailboxObj;
                if (!m_UserLIst.ContainsKey(mailboxObj.m_objMailboxID.m_strMailboxID))
                    m_UserLIst.Add(mailboxObj.m_objMailboxID.m_strMailboxID, entry);

                if (null != eGetMailbox)
                {
                    eGetMailbox(mailboxObj);
                }

                // The Gmail service is built once per user and shared by the label listing and all
                // folder downloads below.
                gmailSerObj = GetGmailServiceObject(userData.UserEmail, userData.p_objDownloadParams);
                listLabelsResponse = gmailSerObj.Users.Labels.List(userData.UserEmail).Execute();
                // Raised only after the label call succeeds; Resume treats a mailbox without it as
                // never started and restarts the whole run.
                m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].IsLabelListDownloaded = true;

                // First pass only builds the folder tree and the incomplete list; downloading
                // happens in the second pass below.
                foreach (Google.Apis.Gmail.v1.Data.Label label in listLabelsResponse.Labels)
                {
                    FolderID folderId = null;

                    if (true == m_StopProcess)
                    {
                        StopPrcoessEvent.Set();
                        break;
                    }
                    m_objLogFile.LogDebug("*********************" + label.Name.ToString() + "************************");

                    if (!MessageClass.IsExcludeLabel(label.Id, f_objExcludeLabelList, label.Type))
                    {
                        // Label names use '/' for nesting, so generateFolderObject also creates
                        // the parent folders; for example, a label Work/Projects registers both
                        // Work and Work/Projects. Only the folder for the label itself gets a
                        // FolderLabelId, which the download query needs.
                        folderId = generateFolderObject(mailboxObj, label.Name);
                        m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList[folderId.m_strFolderID].FolderLabelId = label.Name.ToString();
                        folderUniqueID = folderId.GetUniqueFolderID();
                        // The unique folder ID is added to the incomplete list once;
                        // DwonloadLabelMails removes it when the folder finishes.
                        if (!m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderDownloadIncompletedList.Contains(folderUniqueID))
                            m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderDownloadIncompletedList.Add(folderUniqueID);
                    }
                }
                listLabelsResponse = null;

                try
                {
                    // The connection check comes after the folder tree is built, so state saved
                    // from this point on can be resumed.
                    if (!MessageClass.CheckInternetConnection())
                    {
                        LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                        m_IsNetConnectionNotAvailable = true;
                        return;
                    }

                    // The user share is split over all registered folders, including parent-only
                    // ones that are skipped below: a share of 50 over 4 folders gives 12 each. The
                    // running figure starts at 0 for each user.
                    if (m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList.Count > 0)
                        perFolderPer = userData.PerUserPercentage / m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList.Count;
                    else
                        perFolderPer = userData.PerUserPercentage;

                    int folderCount = 0;
                    foreach (string folderKey in m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList.Keys)
                    {
                        try
                        {
                            if (true == m_StopProcess)
                            {
                                break;
                            }
                            // Parent folders created only as path segments have no FolderLabelId;
                            // they are skipped and earn no progress.
                            if (string.IsNullOrEmpty(m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList[folderKey].FolderLabelId))
                            {
                                m_objLogFile.LogDebug("The parent label is null");
                                continue;
                            }
                            if (!MessageClass.CheckInternetConnection())
                            {
                                LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                                m_IsNetConnectionNotAvailable = true;
                                break;
                            }

                            // FolderLabelId holds the label name, so the message list is queried
                            // by name, not by label ID.
                            listMessageResponse = GetMessageIDList(userData.UserEmail, gmailSerObj,
                                m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList[folderKey].FolderLabelId, f_objDownloadParams);
                            m_objLogFile.LogDebug("--folder is:::: " + m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList[folderKey].FolderLabelId
                                + " Folder mail count :::: " + listMessageResponse.Count);

                            if (listMessageResponse != null)
                            {
                                DownloadLabelParams paramObj = new DownloadLabelParams();
                                paramObj.result = listMessageResponse;
                                paramObj.gmailSerObj = gmailSerObj;
                                paramObj.LabelId = m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList[folderKey].FolderLabelId;
                                paramObj.userEmail = userData.UserEmail;
                                paramObj.objFolderId = m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList[folderKey].objFolder.m_objFolderID;
                                paramObj.p_objDownloadParams = userData.p_objDownloadParams;
                                paramObj.folderPath = m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].FolderList[folderKey].objFolder.m_folderPath;

                                m_objLogFile.LogDebug(listMessageResponse.Count.ToString() + " emails in " + paramObj.LabelId.ToString());
                                // Downloads the folder's messages and, if interrupted, stores the
                                // ones not reached in the resume map.
                                DwonloadLabelMails(paramObj);
                                m_objLogFile.LogDebug("**************************END  of " + paramObj.LabelId.ToString() + " folder ********************");
                                int tempCount = folderCount++;
                                m_objLogFile.LogDebug(tempCount.ToString() + paramObj.userEmail);
                            }

                            // Progress moves only for folders finished without a stop or a lost
                            // connection.
                            if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                            {
                                CompletedCount += perFolderPer;
                                LastPercentage = CompletedCount;
                                if (null != eUpdatePercentage)
                                    eUpdatePercentage(CompletedCount);
                            }
                        }
                        catch (Exception exp)
                        {
                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser Folder label name is null ", exp);
                        }
                    }
                    // Completion and ERR_NO_ERROR are recorded only when the folder loop ran
                    // without a stop or a lost connection.
                    if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                    {
                        m_UserLIst[mailboxObj.m_objMailboxID.m_strMailboxID].IsMailboxDownloadCompleted = true;
                        LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NO_ERROR;
                    }
                }
                catch (Exception exp)
                {
                    m_objLogFile.LogError("ProcessMails", "GetMailsForUser", exp);
                }
                // Runs after the mail folders and before the service is disposed, with the same
                // user data.
                ReadOthersForUser(userData);

                if (gmailSerObj != null)
                {
                    gmailSerObj.Dispose();
                    gmailSerObj = null;
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError("ProcessMails", "GetMailsForUser", e);
            }
            finally
            {
                // OnUserComplete carries the current LastErrorCode and is skipped after a stop
                // request.
                if (!m_StopProcess)
                    if (null != OnUserComplete)
                        OnUserComplete(f_userMailID, Convert.ToInt32(LastErrorCode));
                System.GC.Collect();
            }

            userData = null;
            f_objDownloadParams = null;
            f_userMailID = null;
            f_strDocLocation = null;
            listLabelsResponse = null;
            listMessageResponse = null;

            m_objLogFile.LogDebug("-----Out GetMailsForUser");
        }




        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_resumeParams"></param>
        private void ResumeDownloadingUserMails(ResumeParams p_resumeParams)
        {
            // Downloads one folder during Resume. With IsFolderResume the message list is the
            // remainder saved in the resume map under the folder's unique ID; otherwise it is
            // fetched again by label. Label, user, folder ID and folder path all come from
            // m_UserLIst, so a mailbox or folder missing there throws and is only logged.
            m_objLogFile.LogDebug("-----In ResumeDownloadingUserMails");
            DownloadLabelParams paramObj = null;
            // google api service
            Google.Apis.Gmail.v1.GmailService gmailSerObj = null;
            List<Message> listMessageResponse = null;
            try
            {

                gmailSerObj = p_resumeParams.f_GmailService;
                if (p_resumeParams.IsFolderResume)
                {
                    listMessageResponse = MesgIdList_to_Resume[p_resumeParams.folderId.GetUniqueFolderID()];
                }
                else
                {
                    // The fresh list uses the saved download settings, so a date range from the
                    // original run applies again.
                    listMessageResponse = GetMessageIDList(m_UserLIst[p_resumeParams.p_MailboxId].mailbox.m_strMailboxName, 
                        gmailSerObj, m_UserLIst[p_resumeParams.p_MailboxId].FolderList[p_resumeParams.folderId.m_strFolderID].FolderLabelId, m_DownloadParams);
                }
                                
                paramObj = new DownloadLabelParams();
                paramObj.gmailSerObj = gmailSerObj;
                paramObj.LabelId = m_UserLIst[p_resumeParams.p_MailboxId].FolderList[p_resumeParams.folderId.m_strFolderID].FolderLabelId;
                paramObj.userEmail = m_UserLIst[p_resumeParams.p_MailboxId].mailbox.m_strMailboxName;
                paramObj.objFolderId = m_UserLIst[p_resumeParams.p_MailboxId].FolderList[p_resumeParams.folderId.m_strFolderID].objFolder.m_objFolderID;
                paramObj.p_objDownloadParams = m_DownloadParams;
                paramObj.result = listMessageResponse;
                paramObj.folderPath = m_UserLIst[p_resumeParams.p_MailboxId].FolderList[p_resumeParams.folderId.m_strFolderID].objFolder.m_folderPath;

                

                // DwonloadLabelMails updates the resume map and the incomplete list for this
                // folder when it finishes or stops.
                DwonloadLabelMails(paramObj);
                
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", " DwonloadLabelMails ", exp);
            }
           
            m_objLogFile.LogDebug("-----Out ResumeDownloadingUserMails"); 
        }



        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_objparam"></param>
        private void DwonloadLabelMails(DownloadLabelParams p_objparam)
        {
            // Fetches one folder's messages in list order, then updates the resume state. If the
            // loop ran without a stop or a lost connection, the folder leaves both the resume map
            // and the incomplete list. Otherwise the messages not yet reached are saved in the
            // resume map under the folder's unique ID for Resume.
            m_objLogFile.LogDebug("-----In GetMailsForUser");
            Message message = null;
            String Messageid = "";
            ThreadMail TH = null;
            string tTemp = null;
            int lastIndex = -1;
            
                List<Message> pMessagesLeft = new List<Message>();
                // Optional cap on downloads taken from the download settings.
                ItemDownloadlimit objLimit = p_objparam.p_objDownloadParams.demolimit;

            try
            {
               
                for (int j = 0; j < p_objparam.result.Count; j++)
                {
                    try
                    {
                      
                        if (true == m_StopProcess)
                        {
                            StopPrcoessEvent.Set();
                            // lastIndex is the position a later Resume starts from; it stays -1
                            // when the loop ends without breaking at a stop or connection check.
                            if (j == 0) lastIndex = 0;
                            else lastIndex = j;
                            break;
                        }
                        // With a cap, downloading stops once all folders of this mailbox together
                        // hold Maildemolimit mail entries; this counts as a normal finish, so the
                        // folder is marked complete.
                        if (objLimit != null && m_UserLIst[p_objparam.objFolderId.m_objMailboxId.m_strMailboxID].FolderList.Values.Sum(f => f.MailList.Count) >= objLimit.Maildemolimit)
                            break;

                        // A lost connection before the download keeps the message at j for the
                        // resume list.
                        if (!MessageClass.CheckInternetConnection())                        
                        {
                            if (j == 0) lastIndex = 0;
                            else lastIndex = j;
                            LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                            m_IsNetConnectionNotAvailable = true;
                            break;
                        }

                        message = p_objparam.result[j];

                        Messageid = message.Id;

                        TH = new ThreadMail();
                        TH.gs = p_objparam.gmailSerObj;
                        TH.userEmail = p_objparam.userEmail;
                        TH.MessageID = Messageid;
                        TH.ReaderID = p_objparam.objFolderId.m_objMailboxId.m_strReaderID;
                        TH.FolderID = p_objparam.objFolderId.m_strFolderID;
                        TH.MailBoxID = p_objparam.objFolderId.m_objMailboxId.m_strMailboxID;
                        TH.p_objDownloadParams = p_objparam.p_objDownloadParams;
                        TH.FolderPath = p_objparam.folderPath;
                        // Messages whose download returns false are not removed from the folder's
                        // list.
                        if (false == CallDownloadMail(TH))
                            pMessagesLeft.Add(p_objparam.result[j]);
                        // This check runs after the download, so the message at j has already been
                        // attempted and is fetched again on resume.
                        if (!MessageClass.CheckInternetConnection())                                                   
                        {
                            if (j == 0) lastIndex = 0;
                            else lastIndex = j;
                            LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                            m_IsNetConnectionNotAvailable = true;
                            break;
                        }
                    }
                    catch (Exception exp)
                    {

                        m_objLogFile.LogError("ProcessMails", " DwonloadLabelMails ", exp);
                    }
                }

                // The folder's unique ID is the key shared by the resume map and the incomplete
                // list.
                string tmpFolderPath = p_objparam.objFolderId.GetUniqueFolderID();

                pMessagesLeft = null;
                // The shared flags decide the branch, not just this loop, so a connection lost
                // earlier in the run also saves this folder for resume.
                if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                {
                    if (MesgIdList_to_Resume.ContainsKey(tmpFolderPath))
                    {
                        MesgIdList_to_Resume.Remove(tmpFolderPath);
                    }
                    tTemp = p_objparam.objFolderId.GetUniqueFolderID();
                    if (m_UserLIst[p_objparam.objFolderId.m_objMailboxId.m_strMailboxID].FolderDownloadIncompletedList.Contains(tTemp))
                    {
                        m_UserLIst[p_objparam.objFolderId.m_objMailboxId.m_strMailboxID].FolderDownloadIncompletedList.Remove(tTemp);
                        m_objLogFile.LogError("ProcessMails", " ________Removed folder name  :" + p_objparam.LabelId + " Folder path is :" + p_objparam.folderPath, "");

                    }
                }
                else
                {
                    if (lastIndex > 0)
                    {
                        if (p_objparam.result.Count == lastIndex)
                        {
                            if (MesgIdList_to_Resume.ContainsKey(tmpFolderPath))
                            {
                                MesgIdList_to_Resume.Remove(tmpFolderPath);
                            }
                            tTemp = p_objparam.objFolderId.GetUniqueFolderID();
                            if (m_UserLIst[p_objparam.objFolderId.m_objMailboxId.m_strMailboxID].FolderDownloadIncompletedList.Contains(tTemp))
                            {
                                m_UserLIst[p_objparam.objFolderId.m_objMailboxId.m_strMailboxID].FolderDownloadIncompletedList.Remove(tTemp);
                                m_objLogFile.LogError("ProcessMails", " ________Removed folder name  :" + p_objparam.LabelId + " Folder path is :" + p_objparam.folderPath, "");

                            }
                            p_objparam.result = null;
                            p_objparam.result = new List<Message>();
                        }
                        else
                        {
                            m_objLogFile.LogError("ProcessMails", " DwonloadFolderMails : Lastindex" + lastIndex, "");


                            // Keeps the messages from lastIndex on: with 10 messages and a stop at
                            // j = 4, indices 4 to 9, six messages, are saved.
                            Message[] tempMesgLst = new Message[p_objparam.result.Count - lastIndex];
                            p_objparam.result.CopyTo(lastIndex, tempMesgLst, 0, p_objparam.result.Count - lastIndex);
                            p_objparam.result = null;
                            p_objparam.result = tempMesgLst.ToList();
                            if (tempMesgLst != null)
                                m_objLogFile.LogError("ProcessMails", " DwonloadFolderMails : array" + tempMesgLst.Length, "");

                        }
                    }
                    else
                    {
                        // With lastIndex 0 or -1 the whole list is saved unchanged, so Resume
                        // starts the folder from its first message.
                        m_objLogFile.LogError("ProcessMails", " DwonloadFolderMails : Lastindex " + lastIndex, "");

                    }
                    // Replaces any earlier remainder for the folder, so the map holds only the
                    // latest position.
                    if (MesgIdList_to_Resume.ContainsKey(tmpFolderPath))
                    {
                        MesgIdList_to_Resume[tmpFolderPath] = p_objparam.result;
                    }
                    else
                        MesgIdList_to_Resume.Add(tmpFolderPath, p_objparam.result);
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", " DwonloadFolderMails ", exp);
            }            
            m_objLogFile.LogDebug("-----Out DwonloadFolderMails");
        }


        /// <summary>
        /// Create MD5 for all folder as it has Unique FolderIDs
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string createMD5Hash(string input)
        {
            // Returns the MD5 of the ASCII bytes of input as 32 uppercase hex characters, two per
            // byte through X2; an exception yields an empty string. The result is the folder key
            // used by generateFolderObject.
            StringBuilder sb = new StringBuilder();
            try
            {
                MD5 md5 = System.Security.Cryptography.MD5.Create();
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
                inputBytes = null;
                hash = null;
            }
            catch (Exception exp)
            {

                m_objLogFile.LogError("ProcessMails", "createMD5Hash", exp);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Method to parse the folder path
        /// </summary>
        /// <param name="FolderPath"></param>
        /// <returns></returns>
        private FolderID generateFolderObject(TORTEZA.SysMessagingItems.Mailbox mailbox, string FolderPath)
        {
            // Registers the folder for a '/'-separated label path and, by recursion, every
            // ancestor, returning the FolderID keyed by the MD5 of the full path. A path already
            // registered returns its existing ID, so shared parents are created once and
            // FolderList.Add never sees a duplicate key.
            int position = 0;
            string MainPath = null;
            TORTEZA.SysMessagingItems.Folder folder = null;
            TORTEZA.SysMessagingItems.FolderID newFolderId = null;
            TORTEZA.SysMessagingItems.FolderID parentFolderId = null;
            string folderName = null;
            FolderEntry entry = null;
            string folderpathNew = null;
            try
            {
                m_objLogFile.LogInformation("ProcessMails generateFolderObject In generateFolderObject method.");
                // An empty path ends the recursion, and the parent of a top-level label is then
                // the mailbox itself.
                if (string.IsNullOrEmpty(FolderPath)) return null;
                folderpathNew = createMD5Hash(FolderPath);
                // Lookup by hash makes the call idempotent for a path already seen in this
                // mailbox.
                if (m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList.ContainsKey(folderpathNew))
                {
                    entry = m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList[folderpathNew];
                    if (entry != null)
                        return entry.objFolder.m_objFolderID;
                }

                // Splits at the last '/': for Work/Projects/Alpha the parent path is Work/Projects
                // and the name is Alpha. A '/' at position 0 counts as no parent.
                if (FolderPath.Contains("/"))
                    position = FolderPath.LastIndexOf("/");
                if (position > 0)
                    MainPath = FolderPath.Substring(0, position);

                if (position > 0)
                    folderName = FolderPath.Substring(position + 1);
                else
                    folderName = FolderPath;

                newFolderId = new TORTEZA.SysMessagingItems.FolderID(
                    mailbox.m_objMailboxID.m_strReaderID, mailbox.m_objMailboxID.m_strMailboxID,
                    folderpathNew, TORTEZA.SysMessagingItems.FolderType.FT_MAIL);
                // The parent is registered first, so eGetFolder sees parents before their
                // children.
                parentFolderId = generateFolderObject(mailbox, MainPath);
                if (parentFolderId == null)
                    folder = new TORTEZA.SysMessagingItems.Folder(newFolderId, mailbox.m_strMailboxName, mailbox.m_objMailboxID.m_strMailboxID, folderName);
                else
                    folder = new TORTEZA.SysMessagingItems.Folder(newFolderId, mailbox.m_strMailboxName, parentFolderId.m_strFolderID, folderName);

                folder.m_FolderType = TORTEZA.SysMessagingItems.FolderType.FT_MAIL;

                if (FolderPath.Contains("/"))
                    position = FolderPath.LastIndexOf("/");

                MainPath = FolderPath;

                if (MainPath.Contains("/"))
                    MainPath = MainPath.Replace("/", "\\");

                // The display path uses backslashes around the mailbox name: mailbox box with
                // Work/Projects/Alpha gives \\box\Work\Projects\Alpha\.
                folder.m_folderPath = "\\\\" + mailbox.m_strMailboxName + "\\" + MainPath + "\\";

                entry = new FolderEntry();
                entry.objFolder = folder;

                // Added only after the parent, so FolderList holds ancestors before descendants.
                m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList.Add(newFolderId.m_strFolderID, entry);
                if (null != eGetFolder)
                {
                    eGetFolder(folder);
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError("ProcessMails", " [ generateFolderObject ] ", e);
            }
            MainPath = null;
            folder = null;
            parentFolderId = null;
            folderName = null;
            entry = null;
            folderpathNew = null;
            m_objLogFile.LogInformation("ProcessMails generateFolderObject Out generateFolderObject method.");
            return newFolderId;
        }

        

        #region Download and save mail(folder wise)

        /// <summary>
        /// 
        /// </summary>
        /// <param name="gmailSerObj"></param>
        /// <param name="userEmail"></param>
        /// <param name="settingObj"></param>
        /// <returns></returns>
        private List<Message> GetMessageIDList(string userEmail,
           Google.Apis.Gmail.v1.GmailService gmailSerObj, string LabelID, TORTEZA.MailExaminerCommon.DownloadParams settingObj)
        {

            // Collects every message of one label, page by page, optionally limited to a date
            // range. Returns null after a stop, without a connection, or when any page request
            // fails, so those paths never return a partial list.
            var emailListResponse = new List<Message>();
            UsersResource.MessagesResource.ListRequest request = null;
            ListMessagesResponse listMessagesResponse = null;
            try
            {
                // Function to get messageid based on selecting date range
                request = gmailSerObj.Users.Messages.List(userEmail);

                string Query = null;
                // Both dates must be set for the range to apply; otherwise only the label filter
                // is used.
                if (!string.IsNullOrEmpty(settingObj.FromFilterDate) && !string.IsNullOrEmpty(settingObj.ToFilterDate))
                {
                    m_objLogFile.LogDebug("Date From : " + settingObj.FromFilterDate + "Date To : " + settingObj.ToFilterDate);
                    DateTime dtFrom = Convert.ToDateTime(settingObj.FromFilterDate);

                    // One day is added to the To date because before: excludes the day it names,
                    // so the To date itself stays in range.
                    DateTime dtTo = Convert.ToDateTime(settingObj.ToFilterDate).AddDays(1);

                    Console.WriteLine("ACTUAL FROM DATE:: " + dtFrom);

                    // Dates use an invariant year/month/day format, and the label is quoted so
                    // names with spaces still match.
                    Query = "after:" + dtFrom.Date.ToString("yyyy/M/dd", CultureInfo.InvariantCulture) +
                        " before:" + dtTo.Date.ToString("yyyy/M/dd", CultureInfo.InvariantCulture) + " label:\"" + LabelID + "\"";
                    request.Q = Query;
                }
                else
                {
                    m_objLogFile.LogDebug("in else part");
                    Query = "label:\"" + LabelID + "\"";
                    request.Q = Query;
                }
                // Follows NextPageToken until it is empty; a page with no messages leaves the
                // token unchanged, and on the first page that ends the loop.
                do
                {
                    try
                    {
                        if (true == m_StopProcess)
                            return null;

                        if (MessageClass.CheckInternetConnection() == false)                        
                        {
                            LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                            return null;
                        }
                        // Each page returns message IDs and thread IDs only; the bodies are
                        // fetched later by DownloadMail.
                        listMessagesResponse = request.Execute();

                        if (listMessagesResponse.Messages != null)
                        {
                            emailListResponse.AddRange(listMessagesResponse.Messages);
                            request.PageToken = listMessagesResponse.NextPageToken;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("An error occurred: " + e.Message);
                        m_objLogFile.LogError("ProcessMails", "GetMessageIDList", e);
                        return null;
                    }
                } while (!String.IsNullOrEmpty(request.PageToken));

            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", "GetMessageIDList", exp);
            }

            request = null;
            listMessagesResponse = null;

            gmailSerObj = null;
            settingObj = null;
            

            return emailListResponse;
        }

        /// <summary>
        /// method to get date 
        /// </summary>
        /// <param name="p_DateTime">dateTime</param>
        /// <returns>DateTime</returns>
        public DateTime GetDate(DateTime p_DateTime)
        {
            // Returns the same calendar date at midnight with Kind left Unspecified; any exception
            // is rethrown.
            DateTime f_dtDateTime = DateTime.MinValue;
            try
            {
                f_dtDateTime = new DateTime(p_DateTime.Year, p_DateTime.Month, p_DateTime.Day, 0, 0, 0, 0);
            }
            catch (Exception e)
            {
                throw e;
            }
            return f_dtDateTime;
        }

        /// <summary>
        /// Method to download a mail and pass it to the subscriber.
        /// </summary>
        /// <param name="objTh">Thread obj</param>
        /// <returns>true/false</returns>
        private bool CallDownloadMail(object objTh)
        {
            // Downloads one message and hands it to OnMailDownload. Returns true only when a Mail
            // was built and a handler is attached; the Mail is disposed right after the handlers
            // return.
            m_objLogFile.LogDebug("-----In CallDownloadMail");
            String mthName = "CallDownloadMail";
            TORTEZA.SysMessagingItems.Mail objMail = null;
            bool Ret = false;
            try
            {
                // A pending stop releases StopProcess and returns false, so callers keep the
                // message for later.
                if (true == m_StopProcess)
                {
                    StopPrcoessEvent.Set();
                    return Ret;
                }
               
                objMail = DownloadMail(objTh);
                int errCode = Convert.ToInt32(this.LastErrorCode);
                if (objMail != null)
                {
                    if (null != OnMailDownload)
                    {
                        Ret = true;
                        OnMailDownload(objMail, objMail.m_objMailID.m_strMailID,
                                objMail.m_objMailID.m_objFolderID.m_strFolderID, objMail.m_strEMLFilePath);
                    }
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", mthName, exp);
            }
            finally
            {
                if (objMail != null)
                {
                    objMail.Dispose();
                    objMail = null;
                }
                // The counter starts at 0 and is reset to 0 and then incremented after each
                // collection. With GCClearCount 10, the first collection happens on the 12th call
                // and then every 11th call.
                if (callGCCount > MessageClass.GCClearCount)
                {
                    System.GC.Collect();
                    callGCCount = 0;
                }
                callGCCount ++;
            }
           
            return Ret;
        }

        /// <summary>
        /// Download Raw Mail from googleAPI
        /// </summary>
        /// <param name="objTh"></param>
        ///  <returns>Mail</returns>
        private TORTEZA.SysMessagingItems.Mail DownloadMail(object objTh)
        {
            // Fetches one message in raw format with retries, writes it as the message ID plus
            // .eml under the destination path, maps its headers into a Mail and records a
            // MailEntry for it in m_UserLIst. Returns null after a stop, without a connection, or
            // when any step fails.
            m_objLogFile.LogDebug("-----In DownloadMail");
            string UserName;
            Google.Apis.Gmail.v1.GmailService g_service;
            string Messageid;

            #region decalare ***

            ThreadMail TH = null;
            byte[] encodedMail = null;
            string sRawMailBody = null;
            MailManipulator MM = null;
            Google.Apis.Gmail.v1.UsersResource.MessagesResource.GetRequest request = null;
            Google.Apis.Gmail.v1.Data.Message MailMessage = null;
            TORTEZA.SysMessagingItems.Mail objMail = null;
            TORTEZA.MailExaminerCommon.DownloadParams DownloadParamsObj = null;
            TORTEZA.MailExaminerCommon.POCParam POCParamObj = null;
            MailEntry mailEntryObj = null;
            string eml_file_path = null;
            #endregion
            int count = 0;
            try
            {
                // A pending stop releases StopProcess and returns null.
                if (true == m_StopProcess)
                {
                    StopPrcoessEvent.Set();
                    return null;
                }
                TH = (ThreadMail)objTh;
                UserName = TH.userEmail;
                g_service = TH.gs;
                Messageid = TH.MessageID;
                DownloadParamsObj = TH.p_objDownloadParams;

                // A per-message copy of the service-account details plus the message, user, reader
                // and folder IDs; it identifies the item in error events and is attached to the
                // Mail as ExtraMailProperties.
                POCParamObj = new TORTEZA.MailExaminerCommon.POCParam();
                POCParamObj.DocID = DownloadParamsObj.POCParamObject.DocID;
                POCParamObj.DocVersionID = DownloadParamsObj.POCParamObject.DocVersionID;
                POCParamObj.ServiceAccountEmail = DownloadParamsObj.POCParamObject.ServiceAccountEmail;
                POCParamObj.ServiceAccountP12Key = DownloadParamsObj.POCParamObject.ServiceAccountP12Key;
                POCParamObj.ServiceAccountP12Pass = DownloadParamsObj.POCParamObject.ServiceAccountP12Pass;
                POCParamObj.GoogleDeveloperAppName = DownloadParamsObj.POCParamObject.GoogleDeveloperAppName;
                POCParamObj.MessageID = Messageid;
                POCParamObj.UserEmailAddress = UserName;
                POCParamObj.ReaderId = TH.ReaderID;
                POCParamObj.FolderId = TH.FolderID;

                // Up to MessageClass.RetryCount immediate attempts. Earlier failures are ignored;
                // the last one raises eventItemDownloadError and is rethrown to the outer catch,
                // which logs it and returns null.
                for (count = 0; count < MessageClass.RetryCount; count++)
                {
                    if (true == m_StopProcess)
                    {
                        StopPrcoessEvent.Set();
                          break;
                    }
                    try
                    {
                        if (MessageClass.CheckInternetConnection() == false)
                        {
                            LastErrorCode = ICloudReader.ErrorCode_Messages.ERR_NETWORK_NOT_AVAILABLE;
                            m_IsNetConnectionNotAvailable = true;
                            break;
                        }
                        request = g_service.Users.Messages.Get(UserName, Messageid);

                        request.Format = Google.Apis.Gmail.v1.UsersResource.MessagesResource.GetRequest.FormatEnum.Raw;
                        MailMessage = request.Execute();
                        break;
                    }
                    catch (Exception e)
                    {
                        if (count == MessageClass.RetryCount - 1)
                        {
                            if (this.eventItemDownloadError != null)
                            {
                                eventItemDownloadError(POCParamObj, e.Message);
                            }
                           throw e;
                        }
                    }
                }
                if (request.Format == Google.Apis.Gmail.v1.UsersResource.MessagesResource.GetRequest.FormatEnum.Raw)
                {
                    // Writing raw data into eml file

                    // Replace urlsafe-bas64 characters with their base64 equivalents

                    // Decode base64 into a byte-array and convert into text for processing
                    sRawMailBody = MailMessage.Raw.Replace('-', '+');
                    // Raw messages come as URL-safe base64; mapping '-' to '+' and '_' to '/'
                    // gives standard base64 for Convert.FromBase64String.
                    sRawMailBody = sRawMailBody.Replace('_', '/');
                    encodedMail = Convert.FromBase64String(sRawMailBody);
                    sRawMailBody = null;
                    // The file name is the message ID, so downloading the same message again
                    // overwrites its file.
                    eml_file_path = Path.Combine(this.m_CloudParmsObj.m_strDestinationPath, Messageid + ".eml");
                    // The destination folder is created on demand before the first write.
                    if (!Directory.Exists(this.m_CloudParmsObj.m_strDestinationPath))
                        Directory.CreateDirectory(this.m_CloudParmsObj.m_strDestinationPath);

                    System.IO.File.WriteAllBytes(eml_file_path, encodedMail);
                    encodedMail = null;

                    // Creating MailID object to set as TORTEZA.SysMessagingItems.Mail's member variable: m_objMailID

                    MailID objMailId = new MailID(TH.ReaderID, TH.MailBoxID, TH.FolderID, Messageid);

                    MM = new MailManipulator();
                    MM.m_objMail.m_objMailID = objMailId;
                    // The attachment filter from the settings is passed on only when present.
                    if (DownloadParamsObj.m_objGetParams != null && DownloadParamsObj.m_objGetParams.AttachFilter != null)
                        MM.MailHeaderPropertiesMapping(eml_file_path, TH.FolderPath, this.m_CloudParmsObj.m_strDestinationPath, DownloadParamsObj.m_objGetParams.AttachFilter);
                    else
                        MM.MailHeaderPropertiesMapping(eml_file_path, TH.FolderPath, this.m_CloudParmsObj.m_strDestinationPath, null);

                    // The EML path stored on the Mail is what OnMailDownload receives as its file
                    // path.
                    MM.m_objMail.m_strEMLFilePath = eml_file_path;
                    MM.m_objMail.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.ICT_GMAIL;
                    MM.m_objMail.EntryID = Messageid;

                    objMail = MM.m_objMail;
                    objMail.ExtraMailProperties = POCParamObj;
                    if(objMailId!=null)
                    {
                        mailEntryObj = new MailEntry();
                        mailEntryObj.MailId = objMailId.GetUniqueID();
                        mailEntryObj.EmailFilePath = eml_file_path;
                        // The entry keyed by the mail's unique ID is what GetAttachment later uses
                        // to find the EML file and what the download cap counts; the mailbox and
                        // folder must already be in m_UserLIst.
                        if (!m_UserLIst[objMailId.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[objMailId.m_objFolderID.m_strFolderID].MailList.ContainsKey(mailEntryObj.MailId))
                            m_UserLIst[objMailId.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[objMailId.m_objFolderID.m_strFolderID].MailList.Add(mailEntryObj.MailId, mailEntryObj);
                    }
                }
                else
                {
                    string s2 = "UserName ::" + UserName + " MesageID:: " + Messageid;
                    s2 += " GetRequest.FormatEnum.Raw  ** FAILS **";

                    if (this.eventItemDownloadError != null)
                    {
                        eventItemDownloadError(POCParamObj, s2);
                    }
                    m_objLogFile.LogError("ProcessMails", "DownloadMail", s2);
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", "DownloadMail", exp);
            }
            sRawMailBody = null;
            encodedMail = null;
            TH = null;
            g_service = null;
            MM = null;
            request = null;
            MailMessage = null;

            m_objLogFile.LogDebug("-----Out DownloadMail");
            return objMail;
        }
        #endregion

        #region Download Attachment

        /// <summary>
        /// Download specified Attachment from  GoogleAPI to Folder path
        /// </summary>
        /// <param name="p_objAttachmentID"></param>
        /// <returns>Attchement</returns>
        internal TORTEZA.SysMessagingItems.Attachment GetAttachment(TORTEZA.SysMessagingItems.AttachmentID p_objAttachmentID)
        {
            // Extracts an attachment from an EML file downloaded in this run, found through the
            // mailbox, folder and mail entries in m_UserLIst. Returns null after a stop, for a
            // null ID, or when any of the three lookups fails; the item ID is treated as a MailID.
            m_objLogFile.LogDebug("-----In  GetAttachment");

            TORTEZA.SysMessagingItems.Attachment objAttachment = null;
            string Emlfilepath = null;
            MailManipulator mailMinipulator = null;
            try
            {
                if (true == m_StopProcess)
                    return null;

                if (null == p_objAttachmentID)
                    return null;

                // Mailbox, then folder, then mail are checked in turn, so each index below is
                // known to exist.
                if (!m_UserLIst.ContainsKey(p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID))
                    return null;

                if (!m_UserLIst[p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList.ContainsKey(p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID))
                    return null;

                if (m_UserLIst[p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList.ContainsKey(((MailID)p_objAttachmentID.m_objItemID).GetUniqueID()))
                {

                    Emlfilepath = m_UserLIst[p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList[((MailID)p_objAttachmentID.m_objItemID).GetUniqueID()].EmailFilePath;
                    mailMinipulator = new MailManipulator();
                    // MailManipulator does the extraction, given the folder's display path and the
                    // destination path.
                    objAttachment = mailMinipulator.GetAttachment(Emlfilepath, p_objAttachmentID, m_UserLIst[p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].objFolder.m_folderPath, this.m_CloudParmsObj.m_strDestinationPath);
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError("ProcessMails", " GetAttachment ", exp);
            }
            m_objLogFile.LogDebug("-----Out  GetAttachment");
            return objAttachment;
        }

        /// <summary>
        /// Method to get the attachments for the specified message
        /// </summary>
        /// <param name="service">Gmail service Object </param>
        /// <param name="userId">mailbox</param>
        /// <param name="messageId">Message Id</param>
        /// <param name="outputDir">Folder path to download</param>
        public void GetAttachments(Google.Apis.Gmail.v1.GmailService service, String userId, String messageId, String outputDir)
        {
            // Saves each attachment of a message directly into outputDir. Only the top-level parts
            // of the payload are examined, and a part counts as an attachment when it has a file
            // name. Errors are written to the console only.
            try
            {
                Google.Apis.Gmail.v1.Data.Message message = service.Users.Messages.Get(userId, messageId).Execute();

                IList<Google.Apis.Gmail.v1.Data.MessagePart> parts = message.Payload.Parts;

                if (parts != null)
                {
                    foreach (Google.Apis.Gmail.v1.Data.MessagePart part in parts)
                    {
                        if (!String.IsNullOrEmpty(part.Filename))
                        {

                            // The attachment body is fetched separately by its attachment ID.
                            String attId = part.Body.AttachmentId;
                            Google.Apis.Gmail.v1.Data.MessagePartBody attachPart = service.Users.Messages.Attachments.Get(
                                userId, messageId, attId).Execute();

                            // Converting the urlsafe base64 to base64 by replacing - and _ with + and /

                            String attachData = attachPart.Data.Replace('-', '+');
                            // Attachment data is URL-safe base64 as well, so the same character
                            // mapping is applied before decoding.
                            attachData = attachData.Replace('_', '/');
                            byte[] data = Convert.FromBase64String(attachData);
                            // Path.GetFileName keeps only the last segment of the attachment name,
                            // so the file lands inside outputDir; an existing file with the same
                            // name is overwritten.
                            File.WriteAllBytes(Path.Combine(outputDir, Path.GetFileName(part.Filename)), data);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occurred: " + e.Message);
            }
        }



        #endregion


    }
}

/*
 * Wraps one ProcessMailBox instance and exposes it through the ICloudReader, IReader2 and IReader
 * interfaces, so callers drive mailbox reading through a single reader object. A constructor
 * either builds the ProcessMailBox from cloud parameters or restores it from a serialized file. It
 * then stores a destination path, a user name and a reader Guid, and calls RegisterEvents to hook
 * the process's notifications. Scan, GetMail, GetAttachment, GetAllFolders and the stop, reset,
 * resume and serialize calls all delegate to that same ProcessMailBox. Its events come back
 * through private handlers that re-raise them on this reader's own events. Nearly every member
 * catches every exception, logs it under its own name and returns a default such as false, null or
 * 0 rather than throwing.
 */
using Logger;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using System;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Security;
using DDay.iCal;
using Google;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;

using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;

using Google.Apis.Services;
using Google.Apis.Util;
using Google.Apis.Util.Store;
using Google.GData.Client;
using Google.GData.Contacts;


using System.Windows.Forms;



using Google.Apis.Auth.OAuth2;
 
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Auth.OAuth2.Flows;
 

using Google.Apis.Util.Store;
 
using Google.Apis.Auth.OAuth2.Responses;

using Google.Apis.Services;
using Google.Apis.Util;
 


using System.Net.Http.Headers;
 
 
 
using DDay.iCal;
using log4net;
namespace PrinoVex.GoogleReader
{
    #region Code
    public partial class GoogleReader : ICloudReader, IReader2, IReader
    {
        /// <summary>
        /// Total download size, copied from ProcessMailBox.m_TotalDownloadsize after Scan returns
        /// normally and after StopProcess; it stays 0 until one of those runs.
        /// </summary>
        public long m_DownloadSize = 0;
        /// <summary>
        /// Static, so one logger is shared by every GoogleReader instance; each catch block below
        /// writes through it with the class name and the failing method's name.
        /// </summary>
        private static ExceptionLogger m_objLogFile = new ExceptionLogger("");
        /// <summary>
        /// Set only by the two CreateCloudParams constructors; the CreateParam constructor leaves
        /// it null.
        /// </summary>
        private CreateCloudParams m_CloudParmsObj = null;
        /// <summary>
        /// The single ProcessMailBox that public calls delegate to. If a constructor fails before
        /// creating it, it stays null, and later calls throw inside their own try blocks, so they
        /// log and return their default; Reset and StopProcess test it for null first.
        /// </summary>
        ProcessMailBox m_objProcess = null;
        /// <summary>
        /// Backing field for m_strDestFolderPath.
        /// </summary>
        String DestinationPath = null;
        /// <summary>
        /// Backing field for m_strSrcFilePath; only the CreateParam constructor fills it, from the
        /// deserialized state.
        /// </summary>
        String UserName = null;
        /// <summary>
        /// Scan sets this to true when demolimit is non-null, and no code here sets it back to
        /// false afterwards.
        /// </summary>
        private bool m_bISDemoVersion = false;
        /// <summary>
        /// Reader identity. On success every constructor makes it equal to m_objProcess.m_ReaderID,
        /// and it is exposed through m_ReaderGuid and GetReaderGuid.
        /// </summary>
        private Guid m_Guid;
        /// <summary>
        /// Set from UseImpersonation only by the first constructor; the other constructors leave it
        /// false.
        /// </summary>
        private bool m_IssingleUser;
        /// <summary>
        /// Mode taken from the ScanParams passed to the most recent Scan call.
        /// </summary>
        private Mode m_objMode;
        /// <summary>
        /// Subscribers attach to these events; the private handlers below raise a subset of them
        /// when ProcessMailBox reports mail, folders, mailboxes, progress, documents, calendars,
        /// contacts, errors and completion.
        /// </summary>
        public event SetLastErrorCode eveSetLastErrorCode;
        public event DocumentFailure eventDocumentFailure;
        public event DocumentFound eventDocumentFound;
        public event MailboxCompletion eventMailboxCompletion;
        public event ItemDownloadError eventItemDownloadError;
        public event Documentdownload eveDocumentdownload;
        public event CalendarEntry  eveCalendarEntry;
        public event TORTEZA.Reader.Reader2.ICloudReader.ContactEntry eveContactEntry ;
        public event NetworkFailure eveNetworkFailure;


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

        /// <summary>
        /// Builds a reader for a fresh run: creates ProcessMailBox from the parameters, takes
        /// destination path, demo flag and impersonation flag from them, and gives reader and
        /// process one new Guid; p_strKey is not read. Any exception, including one from a null
        /// p_CloudParmsObj, is logged and swallowed, so the object can be left partly set up, for
        /// example with m_objProcess created but no Guid or events.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GoogleReader(CreateCloudParams p_CloudParmsObj, String p_strKey)
        {
            // These repeat the field initializers; if the try block fails midway, whatever it had
            // already assigned stays and the rest keep these values.
            m_DownloadSize = 0;
            m_CloudParmsObj = null;
            m_objProcess = null;
            DestinationPath = null;
            UserName = null;
            m_bISDemoVersion = false;
            String strFuncName = "GoogleReader";
            try
            {
                // Configures log4net from the application's XML configuration; every constructor
                // does this, so each new reader reapplies it.
                log4net.Config.XmlConfigurator.Configure();
                m_CloudParmsObj = p_CloudParmsObj;
                m_objProcess = new ProcessMailBox(m_CloudParmsObj);
 
            
                DestinationPath = p_CloudParmsObj.m_strDestinationPath;
                m_bISDemoVersion = p_CloudParmsObj.m_IsDemoVersion;
                // The chained assignment gives ProcessMailBox and this reader the same new Guid,
                // so m_objProcess.m_ReaderID and GetReaderGuid report one value.
                m_objProcess.m_ReaderID = m_Guid  = Guid.NewGuid();
                // Must follow the creation of m_objProcess, because RegisterEvents subscribes to
                // its events; RegisterEvents logs its own exceptions, so a failure there does not
                // reach the catch below.
                RegisterEvents();
                m_IssingleUser = p_CloudParmsObj.UseImpersonation;
                // The impersonation flag is also written to MessageClass.IsSingleUser, not kept
                // only in this instance.
                MessageClass.IsSingleUser = m_IssingleUser;
            }
            catch(Exception ex)
            {
                m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }
        /// <summary>
        /// Same as the first constructor except that the demo flag comes from p_bISDemoVersion
        /// instead of p_CloudParmsObj, and neither m_IssingleUser nor MessageClass.IsSingleUser is
        /// set, so m_IssingleUser stays false; p_strKey is not read here either.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GoogleReader(CreateCloudParams p_CloudParmsObj, String p_strKey,bool p_bISDemoVersion)
        {
            m_DownloadSize = 0;
            m_CloudParmsObj = null;
            m_objProcess = null;
            DestinationPath = null;
            UserName = null;
            m_bISDemoVersion = false;
            String strFuncName = "GoogleReader";
            try
            {
                log4net.Config.XmlConfigurator.Configure();
                m_CloudParmsObj = p_CloudParmsObj;
                  m_objProcess = new ProcessMailBox(m_CloudParmsObj);
                DestinationPath = p_CloudParmsObj.m_strDestinationPath;
                m_bISDemoVersion = p_bISDemoVersion;
                m_objProcess.m_ReaderID = m_Guid = Guid.NewGuid();
                RegisterEvents();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }
        /// <summary>
        /// Hooks the twelve ProcessMailBox events to this reader's handlers. Each handler is
        /// removed before it is added, so calling RegisterEvents again leaves every handler
        /// attached once instead of firing twice per event. If one subscription throws, the ones
        /// after it are skipped and the exception is only logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RegisterEvents()
        {
            String strFuncName = "RegisterEvents";
            try
            {
                m_objProcess.OnMailDownload -= new ProcessMailBox.MailDownload(objProcess_OnMailDownload);
                m_objProcess.OnMailDownload += new ProcessMailBox.MailDownload(objProcess_OnMailDownload);

                m_objProcess.OnUserComplete -= new ProcessMailBox.UserComplete(objProcess_OnUserComplete);
                m_objProcess.OnUserComplete += new ProcessMailBox.UserComplete(objProcess_OnUserComplete);

                m_objProcess.eventItemDownloadError -= new ProcessMailBox.ItemDownloadError(m_objProcess_eventItemDownloadError);
                m_objProcess.eventItemDownloadError += new ProcessMailBox.ItemDownloadError(m_objProcess_eventItemDownloadError);

                m_objProcess.eGetFolder -= new ProcessMailBox.FolderFound(m_objProcess_eGetFolder);
                m_objProcess.eGetFolder += new ProcessMailBox.FolderFound(m_objProcess_eGetFolder);

                m_objProcess.eGetMailbox -= new ProcessMailBox.MailboxFound(m_objProcess_eventMailbox);
                m_objProcess.eGetMailbox += new ProcessMailBox.MailboxFound(m_objProcess_eventMailbox);

                m_objProcess.eUpdatePercentage -= new ProcessMailBox.UpdatePercentage(m_objProcess_eventPercentage);
                m_objProcess.eUpdatePercentage += new ProcessMailBox.UpdatePercentage(m_objProcess_eventPercentage);

                 m_objProcess.eveDocumentError -= new ProcessMailBox.DocumentError(m_objProcess_eveDocumentError);
                m_objProcess.eveDocumentError += new ProcessMailBox.DocumentError(m_objProcess_eveDocumentError);

                m_objProcess.eFolderItemsCompletion -= new ProcessMailBox.FolderItemsCompletion(m_objProcess_eFolderItemsCompletion);
                m_objProcess.eFolderItemsCompletion += new ProcessMailBox.FolderItemsCompletion(m_objProcess_eFolderItemsCompletion);

                 m_objProcess.eveReadingDocument-= new ProcessMailBox.ReadDocument(m_objProcess_eveReadingDocument);
                m_objProcess.eveReadingDocument += new ProcessMailBox.ReadDocument(m_objProcess_eveReadingDocument);

                m_objProcess.eveOnCalendarEntry -= new ProcessMailBox.OnCalendarEntry(m_objProcess_eveOnCalendarEntry);
                m_objProcess.eveOnCalendarEntry+= new ProcessMailBox.OnCalendarEntry(m_objProcess_eveOnCalendarEntry);

                m_objProcess.eveOnContactEntry -= new ProcessMailBox.OnContactEntry(m_objProcess_eveOnContactEntry);
                m_objProcess.eveOnContactEntry += new ProcessMailBox.OnContactEntry(m_objProcess_eveOnContactEntry);

                m_objProcess.eveNetworkFailure -= new ProcessMailBox.NetworkFailure(m_objProcess_eveNetworkFailure);
                m_objProcess.eveNetworkFailure += new ProcessMailBox.NetworkFailure(m_objProcess_eveNetworkFailure);
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eveDocumentError()
        {
            String strFuncName = "m_objProcess_eveDocumentError";
            try
            {
                ;
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }
        }
        /// <summary>
        /// Passes the folder completion object straight to eFolderItemsCompletion. As in the other
        /// forwarding handlers, the null check skips raising when nobody has subscribed, and the
        /// catch keeps a subscriber's exception from propagating back into the ProcessMailBox call
        /// that raised the event.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eFolderItemsCompletion(ClsFolderCompletion p_ClsFolderCompletion)
        {
            String strFuncName = "m_objProcess_eFolderItemsCompletion";
            try
            {
                if (eFolderItemsCompletion != null)
                    eFolderItemsCompletion(p_ClsFolderCompletion);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }
        }
        /// <summary>
        /// Forwards the user name and error text unchanged to eveNetworkFailure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eveNetworkFailure(String p_UserName, String p_ErrorMsg)
        {
            String strFuncName = "m_objProcess_eveNetworkFailure";
            try
            {
               
                if (eveNetworkFailure != null)
                    eveNetworkFailure(p_UserName, p_ErrorMsg);
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }

        }
        /// <summary>
        /// Casts the untyped contact object to ContactItem and raises eventContactFound with it
        /// alone; the file name and user name are not passed on. The cast runs only when someone
        /// has subscribed. An object of another type throws InvalidCastException, which is logged,
        /// and that contact is not reported; a null object is raised as null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eveOnContactEntry(String p_strFileName, String p_strUserName, Object p_objContactItem)
        {
            String strFuncName = "m_objProcess_eveOnContactEntry";
            try
            {
                if (eventContactFound != null)
                {
                    ContactItem ci = (ContactItem)(p_objContactItem);
                    eventContactFound(ci);  
                }
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }

        }

        /// <summary>
        /// Forwards all three arguments unchanged to eveCalendarEntry; the calendar object stays
        /// untyped here, so subscribers must know its type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eveOnCalendarEntry(Object p_objCalendar, String p_strCalendarName, String p_User)
        {
            String strFuncName = "m_objProcess_eveOnCalendarEntry";
            try
            {
                if (eveCalendarEntry != null)
                    eveCalendarEntry(p_objCalendar,p_strCalendarName,p_User);
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }

        }

        /// <summary>
        /// Forwards the temporary document path, user and original file name, in that order, to
        /// eveDocumentdownload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eveReadingDocument(String p_tmpDocPath, String p_User, String p_OriFileName)
        {
            String strFuncName = "m_objProcess_eveReadingDocument";
            try
            {
                if (eveDocumentdownload != null)
                    eveDocumentdownload(p_tmpDocPath,p_User,p_OriFileName);
            }
            catch (Exception ex)
            {
                  m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eveOnsucessDoc()
        {
            String strFuncName = "m_objProcess_eveOnsucessDoc";
            try
            {
                ;
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }
        }
        /// <summary>
        /// Restores a reader from a serialized state file instead of building one from cloud
        /// parameters. It requires a non-empty p_strKey equal to the fixed literal below and a
        /// non-empty deserialize path. Failing either check throws inside the try, so the exception
        /// is logged and the reader is left with m_objProcess null and no events registered. On
        /// success the destination path and user name come back as out values written into
        /// p_CloudParmsObj itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GoogleReader(CreateParam p_CloudParmsObj, String p_strKey)
        {
            m_DownloadSize = 0;
            m_CloudParmsObj = null;
            m_objProcess = null;
            DestinationPath = null;
            UserName = null;
            m_bISDemoVersion = false;
            String strFuncName = "GoogleReader";
            try
            {

                log4net.Config.XmlConfigurator.Configure();
                if (String.IsNullOrEmpty(p_strKey))
                    throw new ArgumentNullException(p_strKey);

                // String.Equals on a string instance compares ordinally, so the key must match
                // exactly, including letter case.
                if (!"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}".Equals(p_strKey))
                    throw new Exception();

                if (String.IsNullOrEmpty(p_CloudParmsObj.m_strDeSerialiseFilePath))
                    throw new ArgumentNullException(p_CloudParmsObj.m_strDeSerialiseFilePath);

                // ProcessMailBox is created with no parameters here; DeSerialize runs before
                // m_ReaderID is read below, so the Guid copied into m_Guid is the one the process
                // holds after loading the file, not a new one.
                m_objProcess = new ProcessMailBox(null);
                m_objProcess.DeSerialize(p_CloudParmsObj.m_strDeSerialiseFilePath, out p_CloudParmsObj.m_strDestinationPath,
                    out p_CloudParmsObj.UserName);

                DestinationPath = p_CloudParmsObj.m_strDestinationPath;
                UserName = p_CloudParmsObj.UserName;
                m_Guid = m_objProcess.m_ReaderID;
                RegisterEvents();
            }
            catch (Exception ex)
            {    
                 m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }
        /// <summary>
        /// Expects p_objScanParams to actually be a DownloadParams; any other ScanParams type fails
        /// the cast, is logged, and Scan returns false. Scan also returns false when ReadMailbox
        /// throws, and otherwise returns ReadMailbox's own result. m_DownloadSize is updated only
        /// when ReadMailbox returns normally.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Scan(ScanParams p_objScanParams)
        {
            
            bool bRetValue = true;
            DownloadParams objDownloadParams =null;
            try
            {
               objDownloadParams = (DownloadParams)p_objScanParams;
                 // A non-null demolimit turns demo mode on; a null one leaves the earlier setting,
                 // so once set, demo mode stays on for later scans by this reader.
                 if(objDownloadParams.demolimit!=null)
                     m_bISDemoVersion = true;

                 m_objMode = p_objScanParams.m_objMode;

                 // The mode is stored in MessageClass before ReadMailbox runs, so it is already in
                 // place there while the mailbox is read.
                 MessageClass.m_objMode = m_objMode;
                 bRetValue = m_objProcess.ReadMailbox(objDownloadParams);
                 m_DownloadSize = m_objProcess.m_TotalDownloadsize;
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader","Scan",ex);
                return false;
            }
            return bRetValue;
        }
        /// <summary>
        /// Forwards the untyped folder object as is; unlike the mailbox handler, it does not check
        /// the object for null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eGetFolder(object folder)
        {
            String strFuncName = "m_objProcess_eGetFolder";
            try
            {
                if (eGetFolder != null)
                    eGetFolder(folder);
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }
        /// <summary>
        /// Fetches one message by ID through ProcessMailBox. It returns null both when that call
        /// yields null and when it throws, so a null result alone does not tell a missing mail from
        /// a failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Mail GetMail(DownloadParams p_oDownloadParams, String MailID)
        {
            String strFuncName = "GetMail";
            Mail objMail = null;
            try
            {
                objMail = m_objProcess.GetMail(p_oDownloadParams,MailID);
            }
            catch(Exception ex)
            {
                m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
            return objMail;
        }

        /// <summary>
        /// Wraps the user name and error code into a ClsMailboxCompletion and raises
        /// eventMailboxCompletion; the object is built even when no subscriber exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void objProcess_OnUserComplete(String p_UserName, int p_ErrorCode)
        {
            String strFuncName = "objProcess_OnUserComplete";
            try
            {
                ClsMailboxCompletion objCompl = new ClsMailboxCompletion();
                objCompl.UserName = p_UserName;
                objCompl.ErrorCode = p_ErrorCode;
                if (eventMailboxCompletion != null)
                    eventMailboxCompletion(objCompl);
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }
        /// <summary>
        /// Casts the generic message item to Mail before raising eGetMail; the mail ID, folder ID
        /// and file path are dropped. An item that is not a Mail throws InvalidCastException, which
        /// is logged, and that item is not reported.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void objProcess_OnMailDownload(GenericMessageItem p_MailObj, String p_MailID, String p_FolderID, String p_FilePath)
        {
            String strFuncName = "objProcess_OnMailDownload";
            try
            {
                if(eGetMail != null)
                {
                    eGetMail((Mail)p_MailObj);
                }
            }
            catch(Exception ex)
            {
                m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }
        /// <summary>
        /// Forwards the item's POCParam and the failure reason unchanged to eventItemDownloadError.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eventItemDownloadError(POCParam f_objPOCParam, String reason)
        {
            String strFuncName = "m_objProcess_eventItemDownloadError";
            try
            {
                if (eventItemDownloadError != null)
                    eventItemDownloadError(f_objPOCParam, reason);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }
        }
        /// <summary>
        /// Raises eGetMailbox only when both the mailbox object and the subscriber list are
        /// non-null, casting the object to Mailbox; an object of another type is logged and not
        /// reported.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eventMailbox(object f_objMailbox)
        {
            String strFuncName = "m_objProcess_eventMailbox";
            try
            {
                if(f_objMailbox != null && eGetMailbox!=null)
                    eGetMailbox((Mailbox)f_objMailbox);
            }
            catch(Exception ex)
            {
                m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }
        /// <summary>
        /// Passes the percentage through unchanged; no range is checked here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void m_objProcess_eventPercentage(int percentage)
        {
            String strFuncName = "m_objProcess_eventPercentage";
            try
            {
                if (eGetPercentage != null)
                    eGetPercentage(percentage);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }
        }
        /// <summary>
        /// Returns ProcessMailBox's last error code and message. If that call throws, including
        /// when m_objProcess is null, the result is 0 with a null message because both locals keep
        /// their start values. ErrorMsg is assigned after the try block, so the out parameter is
        /// set on every path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetLastErrorCode(out String ErrorMsg)
        {
            String strFunName = "GetLastErrorCode";
            Int32 nRetValue = 0;
            String strErrorMsg = null;
            try
            {
                nRetValue = m_objProcess.GetLastErrorCode(out strErrorMsg);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader", strFunName, ex);
            }
            ErrorMsg = strErrorMsg;
            return nRetValue;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LOGOUT()
        {
            String strFuncName = "LOGOUT";
            try
            {
               
            }
            catch(Exception ex)
            {
                m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }
        
        /// <summary>
        /// Ignores p_StopProcessParams and does the same as Reset(); the null check makes it a
        /// no-op on a reader whose constructor failed before m_objProcess was created.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Reset(ClsStopProcessParams p_StopProcessParams)
        {
            String strFunName = "Reset";
            try
            {
                if(m_objProcess!=null)
                   m_objProcess.reset();
            }
            catch(Exception ex)
            {
                m_objLogFile.LogError("GoogleReader",strFunName,ex);
            }
        }
        /// <summary>
        /// Returns ProcessMailBox.Resume's result, or false when it throws; a null m_objProcess
        /// also ends up here as a caught exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Resume()
        {
            String strFuncName = "Resume";
            bool bRetValue = false;
            try
            {
                bRetValue = m_objProcess.Resume();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }
            return bRetValue;
        }


        /// <summary>
        /// Ignores p_StopProcessParams and returns the result of StopProcess().
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool StopProcess(ClsStopProcessParams p_StopProcessParams)
        {
            String strFune = "StopProcess";
            bool bVal = false;
            try
            {
                bVal = StopProcess();
            }
            catch(Exception ex)
            {
               m_objLogFile.LogError("GoogleReader",strFune,ex);
            }
            return bVal;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDemoDownloadCount(int p_Count)
        {
            String strFuncName = "SetDemoDownloadCount";
            try
            {

            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
        }

        /// <summary>
        /// Loads saved state into the existing ProcessMailBox and returns its result, or false on
        /// exception. Both out values it reads back are discarded, so DestinationPath, UserName and
        /// the properties over them keep their earlier values; only the CreateParam constructor
        /// copies those values into fields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool DeSerialize(String p_strDeSerialiseFilePath)
        {
            String strFuncName = "DeSerialize";
            bool bRetVal = false;
            try
            {
                String strDestFolderPath = null;
                String strSrcFilePath = null;
                bRetVal = m_objProcess.DeSerialize(p_strDeSerialiseFilePath, out strDestFolderPath,out strSrcFilePath);
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader",strFuncName,ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Delegates to ProcessMailBox.Serialize with the given path and returns its result, or
        /// false when it throws; the CreateParam constructor and DeSerialize read such a file back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Serialize(String p_strSerialiseFilePath)
        {
            String strFunName = "Serialize";
            bool bValue = false;
            try
            {
                bValue = m_objProcess.Serialize(p_strSerialiseFilePath);
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader",strFunName,ex);
            }
            return bValue;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public String GetReaderSubType()
        {
            String strFuncName = "GetReaderSubType";
            try
            {
                return null;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader",strFuncName,ex);
                return null;
            }
        }
        /// <summary>
        /// Looks up one attachment through ProcessMailBox; returns null when that call throws, the
        /// same value as when it returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TORTEZA.SysMessagingItems.Attachment GetAttachment(TORTEZA.SysMessagingItems.AttachmentID p_objAttachmentID)
        {
             String strFunName = "GetAttachment";
             TORTEZA.SysMessagingItems.Attachment objAttacchment = null;
            try
            {
                objAttacchment =  m_objProcess.GetAttachment(p_objAttachmentID);
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader",strFunName,ex);
            }
             return objAttacchment;
        }
        /// <summary>
        /// Returns whatever ProcessMailBox.GetAllFolders returns for the mailbox, or 0 if it
        /// throws, so a 0 result alone does not show whether the call succeeded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UInt32 GetAllFolders(MailboxID p_objMailBoxId)
        {
            String strFuncName = "GetAllFolders";
            UInt32 nRetValue = 0;
            try
            {
                nRetValue =  m_objProcess.GetAllFolders(p_objMailBoxId);
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }
            return nRetValue;
        }
        /// <summary>
        /// Same pattern as GetAllFolders, delegating to ProcessMailBox.GetAllMailbpxes and
        /// returning 0 on exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UInt32 GetAllMailBoxes()
        {
            String strFuncName = "GetAllMailBoxes";
            UInt32 uRetValue = 0;
            try
            {
                uRetValue = m_objProcess.GetAllMailbpxes();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader", strFuncName, ex);
            }
            return uRetValue;
        }

        /// <summary>
        /// Returns m_Guid through m_ReaderGuid; this is Guid.Empty if the constructor failed before
        /// assigning it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Guid GetReaderGuid()
        {
            String strFuncName = "GetReaderGuid";
            try
            {
                 return m_ReaderGuid;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader",strFuncName,ex);
                return m_ReaderGuid;
            }
        }

        /// <summary>
        /// Calls ProcessMailBox.reset when the process exists; behaves the same as the overload
        /// that takes ClsStopProcessParams.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Reset()
        {
            String strFunName = "Reset";
            try
            {
                if (m_objProcess != null)
                    m_objProcess.reset();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("GoogleReader", strFunName, ex);
            }
        }
        /// <summary>
        /// Stops ProcessMailBox and then copies its total download size, so m_DownloadSize covers
        /// what was counted up to the stop. Returns true when the stop call returns normally, and
        /// false when m_objProcess is null or anything throws; in the throwing case m_DownloadSize
        /// keeps its previous value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool StopProcess()
        {
            String strFuncName = "StopProcess";
            try
            {
                if (m_objProcess != null)
                {
                    m_objProcess.StopProcess();
                    m_DownloadSize = m_objProcess.m_TotalDownloadsize;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                 m_objLogFile.LogError("GoogleReader",strFuncName,ex);
                return false;
            }
        }

        /// <summary>
        /// Exposes m_Guid. Setting it changes what GetReaderGuid returns but not
        /// m_objProcess.m_ReaderID, so after a set the two can differ.
        /// </summary>
        public Guid m_ReaderGuid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.m_Guid;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.m_Guid = value;
            }
        }

        /// <summary>
        /// Reads and writes DestinationPath; the constructors set it, but the DeSerialize method
        /// does not.
        /// </summary>
        public string m_strDestFolderPath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.DestinationPath;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.DestinationPath = value;
            }
        }

        /// <summary>
        /// Reads and writes the UserName field. The CreateParam constructor fills it from the third
        /// out value of ProcessMailBox.DeSerialize, and the other constructors leave it null.
        /// </summary>
        public string m_strSrcFilePath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.UserName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.UserName = value;
            }
        }
    }
    #endregion

}

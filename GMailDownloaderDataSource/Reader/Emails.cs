/*
 * Downloads one Gmail account's mail into a chosen output store (PST, MBOX, EML or MSG) and relays
 * progress, write requests and failures to its own subscribers. One path builds a
 * BackupEmailProgress, hooks its events to the relay handlers here and calls Start. The other
 * path, DownloadEmails with a format argument, loads a cloud reader from WebMailReader.dll through
 * ReaderManager and scans IMAP on port 993 with date and throttle settings. Each mail found is
 * routed to a per-format converter that raises OnWriteEmail. Login and folder failures are
 * appended to EmailsError.csv. m_Reader2Obj is set only by CreateReader or the format-taking
 * DownloadEmails, so PauseResume works only after one of those has run.
 */
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using GoogleMailDownloaderDataSource.Reader;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb; //For Reading MS Access
using System.IO;
using TORTEZA;
using TORTEZA.MailExaminerCommon;
using TORTEZA.ReaderManager;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using System.Collections;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2.ICloudReader;

using TORTEZA.Reader.Reader2.ICloudReader;
using System.Reflection;

using TORTEZA.ReaderManager;
using Chilkat;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;

using System.Timers;
using Chilkat;

using System.Runtime.InteropServices;
using Google.GData.Contacts;
using Google.GData.Client;
using MessageClass = GoogleMailDownloaderDataSource.Classes.MessageClass;
using DataSourceCommon;

using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Google.Apis.Auth.OAuth2;
using DDay.iCal;

using Google.Apis.Services;

using Google.Apis.Drive.v2;

namespace GoogleMailDownloaderDataSource.Reader
{
    internal class Emails
    {
        /// <summary>
        /// Subscribers return a bool; objBMail_OnWriteEmail passes that result back to
        /// BackupEmailProgress.
        /// </summary>
        public delegate bool OnEmlWriteEventHandler(Object sender, OnWriteEmailEntry ee);

        public delegate bool OnEmlWriteFolderEventHandler(Object sender);

        public delegate bool OnWiteFileTypeEventHandler(Object sender, OnWriteOutputFileFromUserName ee);

        /// <summary>
        /// Raised with the user name and error text when BackupEmailProgress reports a failed login
        /// that has a non-empty message.
        /// </summary>
        public delegate void OnLoginFailure(String p_uerName, String p_ErrorMess);

        /// <summary>
        /// Carries the running mail count and a rate text; the converters pass null as the rate,
        /// and the read-progress handler passes ee.Error.
        /// </summary>
        public delegate void OnEmailsEventCreated(int iCount, String rate);

        private string CLASS_NAME = "Emails";

        private String m_strUserName;

        private String m_strUserPassword;

        private String m_strDomain;

        /// <summary>
        /// Copied from the credentials by the second constructor; the download methods build their
        /// paths from sDownloadPath instead.
        /// </summary>
        private String m_strDestPath;

        OUTPUT_MAILSTORE_TYPE m_enumOutputFormat = OUTPUT_MAILSTORE_TYPE.UNKNOWN;

        /// <summary>
        /// Set only by DownloadEmailsMBOX, to the download path in use at that moment.
        /// </summary>
        String sDestinationFolder;

        /// <summary>
        /// Root for output; the first constructor adds an "Emails" subfolder, the second uses
        /// STR_DESTPATH as is, and DownloadEmails(OUTPUT_MAILSTORE_TYPE) appends the user name to
        /// it.
        /// </summary>
        String sDownloadPath;

        /// <summary>
        /// Destination folder handed to the cloud reader's create parameters; only the second
        /// constructor sets it.
        /// </summary>
        String m_strTempFolder;

        /// <summary>
        /// Running count of mails handled, shared by the converter path and the BackupEmailProgress
        /// read event and reported through OnEmailsEvent; it is never reset, so repeated downloads
        /// on one instance keep counting up.
        /// </summary>
        int iMailsCount = 0;

        /// <summary>
        /// Throttle rows taken from the download options; the reader setup reads the same table
        /// through m_objDownLoadOption.ThrottleValue.
        /// </summary>
        DataTable m_throtlevalue = null;

        int m_throtlepercent = 0;
        /// <summary>
        /// Filled in each constructor with Path.GetInvalidFileNameChars().
        /// </summary>
        char[] m_InvalidCharecterArray;

        ClsSourceCredentials m_objSourceCredentials = null;

        /// <summary>
        /// Download options; only the second constructor sets this, and DownloadEmailsPST,
        /// CreateReader, DownloadEmails(OUTPUT_MAILSTORE_TYPE) and the converters all dereference
        /// it.
        /// </summary>
        ClsGMailDownLoadOptions m_objDownLoadOption = null;

        Hashtable m_HTfolderItems = new Hashtable();

        FileWriterManager m_FileWriterManager = new FileWriterManager();
        /// <summary>
        /// Cloud reader shared by the scan, PauseResume and the reader event handlers; stays null
        /// until CreateReader or DownloadEmails(OUTPUT_MAILSTORE_TYPE) loads one.
        /// </summary>
        TORTEZA.Reader.Reader2.ICloudReader.ICloudReader m_Reader2Obj = null;

        int m_count = 0;
        /// <summary>
        /// Nothing in this class changes these two dates, so the reader's date filter is built from
        /// the full DateTime range as short date strings.
        /// </summary>
        DateTime m_fromDate = DateTime.MinValue;
        DateTime m_ToDate = DateTime.MaxValue;	

        /// <summary>
        /// Raised for every mail that should be written out, both from BackupEmailProgress and from
        /// the reader converters.
        /// </summary>
        public event OnEmlWriteEventHandler OnWriteEmail;

        /// <summary>
        /// Raised with the folder object each time the cloud reader reports a folder.
        /// </summary>
        public event OnEmlWriteFolderEventHandler OnWriteFolder;

        /// <summary>
        /// Relays BackupEmailProgress's request to create the output file named after the user.
        /// </summary>
        public event OnWiteFileTypeEventHandler OnWriteFileType;

        /// <summary>
        /// Raised only through f_objBackUpProgressMail_OnLoginFailureEvent.
        /// </summary>
        public event OnLoginFailure OnLoginFail;

        /// <summary>
        /// Carries the running value of iMailsCount after each counted mail.
        /// </summary>
        public event OnEmailsEventCreated OnEmailsEvent;

        /// <summary>
        /// Sets up a download from plain credentials; no download options are stored, so methods
        /// that read m_objDownLoadOption will throw, and their catch blocks will log it.
        /// </summary>
        internal Emails(string strUsername, string strPassword, String strDomain, OUTPUT_MAILSTORE_TYPE sOutput, string sDownloadPath)
        {
            string sCurrentMethodName = "Emails(String strUsername, String strPassword, String strDomain, DataSourceCommon.OUTPUT_MAILSTORE_TYPE sOutput, String sDownloadPath)";

            try
            {
                m_strUserName = strUsername;
                m_strUserPassword = strPassword;
                m_strDomain = strDomain;
                m_enumOutputFormat = sOutput;
                // The next line overwrites this with the "Emails" subfolder, e.g. "C:\Backup"
                // becomes "C:\Backup\Emails", and creates that folder if it is missing.
                this.sDownloadPath = sDownloadPath;
                this.sDownloadPath = Path.Combine(sDownloadPath, "Emails");
                if (!Directory.Exists(this.sDownloadPath)) Directory.CreateDirectory(this.sDownloadPath);
                m_InvalidCharecterArray = Path.GetInvalidFileNameChars();
            }
            catch (Exception ex)
            {
                // Any failure, such as an invalid path, is logged and the object is left partly
                // initialised rather than the constructor throwing.
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + sCurrentMethodName + ex.Message);

                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets up a download from a credentials object and download options; DownloadEmailsPST,
        /// CreateReader and DownloadEmails(OUTPUT_MAILSTORE_TYPE) need this constructor.
        /// </summary>
        internal Emails(ClsSourceCredentials p_objSourceCredentials, ClsGMailDownLoadOptions p_objDownLoadOption)
        {
            string sCurrentMethodName = "Emails(DataSourceCommon.ClsSourceCredentials p_objSourceCredentials, DataSourceCommon.ClsGMailDownLoadOptions p_objDownLoadOption)";

            try
            {
                // These ObjectHolder fields are static, so the last instance constructed sets the
                // delete flag and dates that DownloadEmailsMBOX and DownloadEmails() read back.
                ObjectHolder.m_bDeleteAfterDownload = p_objDownLoadOption.DELETE_AFTER_DOWNLOAD;
                // The dates are stored as DateTime.ToString() text and later parsed back with
                // Convert.ToDateTime, both using the current culture.
                ObjectHolder.strFromDate = p_objDownLoadOption.DOWN_LOAD_START_DATE_TIME.ToString();
                ObjectHolder.strTodate = p_objDownLoadOption.DOWN_LOAD_END_DATE_TIME.ToString();
                
                m_strUserName = p_objSourceCredentials.STR_USER_NAME;
                m_strUserPassword = p_objSourceCredentials.STR_USER_PASSWORD;
                m_strDestPath = p_objSourceCredentials.STR_DESTPATH;
                m_enumOutputFormat = p_objDownLoadOption.EMLFORMAT;
                m_objSourceCredentials = p_objSourceCredentials;
                m_objDownLoadOption = p_objDownLoadOption;
                m_strTempFolder = p_objDownLoadOption.TempFolderPath;
                m_throtlevalue = p_objDownLoadOption.ThrottleValue;
                m_throtlepercent = p_objDownLoadOption.ThrottlePercent;
                // Output goes straight into STR_DESTPATH, with no "Emails" subfolder as in the
                // first constructor.
                sDownloadPath = p_objSourceCredentials.STR_DESTPATH;

                if (!Directory.Exists(sDownloadPath)) Directory.CreateDirectory(sDownloadPath);
                m_InvalidCharecterArray = Path.GetInvalidFileNameChars();
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + sCurrentMethodName + ex.Message);
               
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }
        
        /// <summary>
        /// Downloads the account to PST through BackupEmailProgress, using the start and end dates
        /// and the delete flag from m_objDownLoadOption.
        /// </summary>
        internal void DownloadEmailsPST()
        {
            bool bIsLogedIn = false;

            Classes.BackupEmailProgress objBMail = null;
            string sCurrentMethodName = "DownloadEmailsPST()";


            try
            {
                // Working folder named "Temp" next to the running assembly, created on first use.
                String sTempFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "Temp\\";
                if (!Directory.Exists(sTempFolder)) Directory.CreateDirectory(sTempFolder); 

                

                if (this.m_strUserName.EndsWith(".com"))
                {
                    objBMail = new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress(this.m_strUserName, this.m_strUserPassword, sTempFolder, sDownloadPath);
                }
                else
                {
                    objBMail = new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress(this.m_strUserName + "@" + this.m_strDomain, this.m_strUserPassword, sTempFolder, sDownloadPath);

                   
                }
                // The handlers must be attached before Start so that read progress, write
                // requests, login failures and file-type requests reach this class's events.
                objBMail.OnMailReadEvent += new Classes.BackupEmailProgress.OnMailReadEventHandler(objBMail_OnMailReadEvent);
                objBMail.OnWriteEmail += new Classes.BackupEmailProgress.OnEmlWriteEventHandler(objBMail_OnWriteEmail);
                objBMail.OnLoginFailureEvent += new Classes.BackupEmailProgress.OnLoginFailureEventHandler(f_objBackUpProgressMail_OnLoginFailureEvent);

                objBMail.OnWriteFileType += new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress.OnCreateFileTypeEventHandeler(objBMail_OnWriteFileType);
                // Start returns false when the IMAP login fails; that case is recorded as one row
                // in EmailsError.csv.
                bIsLogedIn = objBMail.Start(m_objDownLoadOption.DOWN_LOAD_START_DATE_TIME, m_objDownLoadOption.DOWN_LOAD_END_DATE_TIME, true, OUTPUT_MAILSTORE_TYPE.PST,m_objDownLoadOption.DELETE_AFTER_DOWNLOAD);

                if (bIsLogedIn == false)
                {
                    writeToFile(m_strUserName, "", "", "Connection to imap server failed");
                }

            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + sCurrentMethodName + ex.Message);
               
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Forwards a login failure to OnLoginFail, but only when the event args carry a non-empty
        /// error message.
        /// </summary>
        private void f_objBackUpProgressMail_OnLoginFailureEvent(Object sender, OnLoginFailureEventArgs ee)
        {
            string sCurrentMethodName = "f_objBackUpProgressMail_OnLoginFailureEvent()";
            try
            {
                if (!String.IsNullOrEmpty(ee.ErrorMessage))
                {
                    if (this.OnLoginFail != null)
                    {
                        this.OnLoginFail(ee.UserName, ee.ErrorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + sCurrentMethodName + ex.Message);
                
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Passes BackupEmailProgress's request to create the user-named output file to
        /// OnWriteFileType unchanged, with the original sender.
        /// </summary>
        private void objBMail_OnWriteFileType(Object sender, OnWriteOutputFileFromUserName ee)
        {
            string sCurrentMethodName = "objBMail_OnWriteFileType()";
            try
            {
                if (OnWriteFileType != null)
                {
                    OnWriteFileType(sender, ee);
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + sCurrentMethodName + ex.Message);
             
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Downloads the account to MBOX through BackupEmailProgress, with the dates and delete
        /// flag read from the static ObjectHolder fields set by the second constructor.
        /// </summary>
        internal void DownloadEmailsMBOX()
        {
            string sCurrentMethodName = "DownloadEmailsMBOX()";


            try
            {
                

                Classes.BackupEmailProgress objBMail = null;
                this.sDestinationFolder = this.sDownloadPath;

                String sTempFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "Temp\\";
                if (!Directory.Exists(sTempFolder)) Directory.CreateDirectory(sTempFolder); 

                // Here the test is for "@" instead of a ".com" suffix: names without "@" get "@"
                // plus m_strDomain appended.
                if (this.m_strUserName.Contains("@"))
                {
                    objBMail = new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress(this.m_strUserName, this.m_strUserPassword, sTempFolder, sDownloadPath);
                }
                else
                {
                    objBMail = new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress(this.m_strUserName + "@" + this.m_strDomain, this.m_strUserPassword, sTempFolder, sDownloadPath);
                }


                objBMail.OnWriteEmail += new Classes.BackupEmailProgress.OnEmlWriteEventHandler(objBMail_OnWriteEmail);
                objBMail.OnMailReadEvent += new Classes.BackupEmailProgress.OnMailReadEventHandler(objBMail_OnMailReadEvent);
                objBMail.OnLoginFailureEvent += new Classes.BackupEmailProgress.OnLoginFailureEventHandler(f_objBackUpProgressMail_OnLoginFailureEvent);

                objBMail.OnWriteFileType += new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress.OnCreateFileTypeEventHandeler(objBMail_OnWriteFileType);
                // The ObjectHolder date strings are parsed back to DateTime here; text that cannot
                // be parsed throws and is logged by the catch below.
                bool bIsLogedIn = objBMail.Start(Convert.ToDateTime(ObjectHolder.strFromDate), Convert.ToDateTime(ObjectHolder.strTodate), true, OUTPUT_MAILSTORE_TYPE.MBOX, ObjectHolder.m_bDeleteAfterDownload);

                if (bIsLogedIn == false)
                {
                    writeToFile(m_strUserName, "", "", "Connection to imap server failed");
                }
                
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + sCurrentMethodName + ex.Message);
                
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {

            }
        }

        private void objBMail_OnFolderReadEvent(Object sender, OnFolderReadEventArgs ee)
        {

        }

        /// <summary>
        /// Appends one failure row to EmailsError.csv in the folder given by
        /// MessageClass.sDestination, writing the header first when the file does not yet exist.
        /// </summary>
        internal void writeToFile(String UserName, String Subject, String FolderName, String reason)
        {
            string sCurrentMethodName = "writeToFile()";

            TextWriter txtWriter = null;
            try
            {
                if (MessageClass.sDestination.ToString() == null || MessageClass.sDestination.ToString() == "")
                {
                }
                String sDestination = MessageClass.sDestination;
                // The file name is joined with a literal backslash, so the file is written inside
                // sDestination, e.g. "D:\Out" gives "D:\Out\EmailsError.csv".
                sDestination += "\\EmailsError.csv";

                if (!File.Exists(sDestination))
                {
                    txtWriter = new StreamWriter(sDestination);
                    txtWriter.WriteLine("UserName,FolderName,Subject,Reason");
                }
                else
                    txtWriter = new StreamWriter(sDestination, true);

                // Columns are written in header order, so the Subject argument lands in the third
                // column although it is the second parameter; values are joined as they are, with
                // no quoting.
                txtWriter.WriteLine(UserName + "," + FolderName + "," + Subject + "," + reason);
                txtWriter.Flush();
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + sCurrentMethodName + ex.Message);
                
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                // The writer is closed in finally so the file handle is released even when the
                // write fails.
                if (txtWriter != null) txtWriter.Close();
                txtWriter = null;
            }
        }

        /// <summary>
        /// Loads the cloud reader into m_Reader2Obj without subscribing to its events or starting a
        /// scan, and returns it; it needs m_objDownLoadOption from the second constructor.
        /// </summary>
        internal TORTEZA.Reader.Reader2.ICloudReader.ICloudReader CreateReader()
        {
            bool bCheckPause = false;           

            String sReaderID = string.Empty;
            CreateParam CreateParamObj = new CreateParam();



            CreateCloudParams CreateCloudParamsObj = new CreateCloudParams();

            // The reader connects to Gmail's IMAP host on the TLS port and stores its files in
            // m_strTempFolder.
            CreateCloudParamsObj.HostName = "imap.gmail.com";
            CreateCloudParamsObj.PortNumber = 993;
            CreateCloudParamsObj.m_strDestinationPath = m_strTempFolder;
            CreateCloudParamsObj.UserName = m_strUserName;
            CreateCloudParamsObj.Password = m_strUserPassword;

            CheckItemType objObjScanObjectList = new CheckItemType();
            objObjScanObjectList.bChkAll = true;
            objObjScanObjectList.bCkhMail = true;

            

            // Scan parameters for a single-threaded cloud download of all mail items.
            DownloadParams objScanParams = new DownloadParams(800, 23.00f, false);
            objScanParams.m_objScanType = ScanType.DOWNLOAD;
            objScanParams.m_objMode = Mode.CLOUD;
            objScanParams.m_iNumOfThreadsInPool = 1;
            objScanParams.m_ObjScanObjectList = objObjScanObjectList; 
            
            objScanParams.FromFilterDate = m_fromDate.ToShortDateString();
            objScanParams.ToFilterDate = m_ToDate.ToShortDateString();

            objScanParams.IsUseTimeSloatThrottleList = true;

            // One throttle slot per row of the options table, each covering a time window, a rate
            // and a percentage.
            ThrottleOptions[] objTroptsList = new ThrottleOptions[m_objDownLoadOption.ThrottleValue.Rows.Count];

            Int32 iIndexOfThrNo = 0;
            foreach (DataRow dr in m_objDownLoadOption.ThrottleValue.Rows)
            {
                try
                {
                    // The casts unbox the cell values, so each must already be DateTime, Int64 or
                    // Single; a DBNull or other type throws and the catch skips that row without
                    // advancing the index. With three rows where the second fails, the array
                    // becomes [row1, row3, null].
                    objTroptsList[iIndexOfThrNo] = new ThrottleOptions(); 
                    objTroptsList[iIndexOfThrNo].StartTime = (DateTime)dr["From Date"];
                    objTroptsList[iIndexOfThrNo].EndTime = (DateTime)dr["To Date"];
                    objTroptsList[iIndexOfThrNo].Throttlingkbps = (long)dr["Throttle Value"];
                    objTroptsList[iIndexOfThrNo].ThrottlingPercentage = (float)dr["Internal Bandwidth"];

                    Int64 Iint64ThrottleValue = (Int64)dr["Throttle Value"];

                    iIndexOfThrNo++;
                }
                catch (Exception ex)
                {
                }
            }
            objScanParams.ThrottleValueList = objTroptsList;

            


            


            // The reader factory receives the cloud create parameters together with this
            // identifier string.
            String m_strReaderDLLGuid = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}"; // Cloud 
            object[] objParams = { CreateCloudParamsObj, m_strReaderDLLGuid };
            ReaderManager objReaderManager = new ReaderManager();

            try
            {
                var dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\WebMailReader.dll"; 
                var classFactory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\eb1c9af6-f392-43af-9fa7-d6f151d56aa1.dat";

                // If loading fails, the exception is caught and whatever m_Reader2Obj already
                // held, possibly null, is returned.
                m_Reader2Obj = (TORTEZA.Reader.Reader2.ICloudReader.ICloudReader)objReaderManager.GetReader(dllPath, "CloudReaderFactory", objParams);
            }
            catch (Exception ex)
            {
            }
            return m_Reader2Obj;
        }
        
        /// <summary>
        /// Creates the user-named output file through BackupEmailProgress and then, when ISEMAIL is
        /// set, loads the cloud reader and scans the mailbox, writing each mail in the requested
        /// format through the reader events.
        /// </summary>
        internal void DownloadEmails(OUTPUT_MAILSTORE_TYPE p_obj_OUTPUT_MAILSTORE_TYPE)
        {
            try
            {
                bool bCheckPause = false;

                String sReaderID = string.Empty;
                CreateParam CreateParamObj = new CreateParam(); 

            	CreateCloudParams CreateCloudParamsObj = new CreateCloudParams();

	            CreateCloudParamsObj.HostName = "imap.gmail.com";
	            CreateCloudParamsObj.PortNumber = 993;	
	            CreateCloudParamsObj.m_strDestinationPath = m_strTempFolder;
	            CreateCloudParamsObj.UserName = m_strUserName;
	            CreateCloudParamsObj.Password = m_strUserPassword;
	
	            CheckItemType objObjScanObjectList = new CheckItemType();
	            objObjScanObjectList.bChkAll = true;
	            objObjScanObjectList.bCkhMail = true;
	
	            DownloadParams objScanParams = new DownloadParams(800, 23.00f, false);
	            objScanParams.m_objScanType = ScanType.DOWNLOAD;
	            objScanParams.m_objMode = Mode.CLOUD;
	            objScanParams.m_iNumOfThreadsInPool = 1;
	            objScanParams.m_ObjScanObjectList = objObjScanObjectList; 
	            
	            objScanParams.FromFilterDate = m_fromDate.ToShortDateString();
	            objScanParams.ToFilterDate = m_ToDate.ToShortDateString();
	
	            objScanParams.IsUseTimeSloatThrottleList = true;
	
	            // Throttle slots are built exactly as in CreateReader: rows that fail a cast are
	            // skipped and the trailing array slots stay null.
	            ThrottleOptions[] objTroptsList = new ThrottleOptions[m_objDownLoadOption.ThrottleValue.Rows.Count];
	
                Int32 iIndexOfThrNo = 0;
	            foreach (DataRow dr in m_objDownLoadOption.ThrottleValue.Rows)
	            {
                    try
	                {
	                    objTroptsList[iIndexOfThrNo] = new ThrottleOptions(); 
	                    objTroptsList[iIndexOfThrNo].StartTime = (DateTime)dr["From Date"];
	                    objTroptsList[iIndexOfThrNo].EndTime = (DateTime)dr["To Date"];
	                    objTroptsList[iIndexOfThrNo].Throttlingkbps = (long)dr["Throttle Value"];
	                    objTroptsList[iIndexOfThrNo].ThrottlingPercentage = (float)dr["Internal Bandwidth"];

	                    Int64 Iint64ThrottleValue = (Int64)dr["Throttle Value"];

                        iIndexOfThrNo++;
	                }
	                catch (Exception ex)
	                {
	                }
	            }
	            objScanParams.ThrottleValueList = objTroptsList;
	
	            String m_strReaderDLLGuid = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}"; // Cloud 
	            object[] objParams = { CreateCloudParamsObj, m_strReaderDLLGuid };
	
	            ReaderManager objReaderManager = new ReaderManager();

                // The output-file step has its own try, so a failure here does not stop the reader
                // scan below.
                try
                {
                    BackupEmailProgress objBMail = null;

                    String sTempFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "Temp\\";
                    if (!Directory.Exists(sTempFolder)) Directory.CreateDirectory(sTempFolder);

                    sDownloadPath = sDownloadPath + "\\" + m_strUserName;

                    if (m_strUserName.EndsWith(".com"))
                    {
                        objBMail = new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress(this.m_strUserName, this.m_strUserPassword, sTempFolder, sDownloadPath);
                    }
                    else
                    {
                        objBMail = new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress(this.m_strUserName + "@" + this.m_strDomain, this.m_strUserPassword, sTempFolder, sDownloadPath);
                    }

                    // Only the file-type event is hooked here; mails arrive through the reader
                    // handlers subscribed below, not through BackupEmailProgress.
                    objBMail.OnWriteFileType += new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress.OnCreateFileTypeEventHandeler(objBMail_OnWriteFileType);

                    // The output file is created before the scan starts, so the converters can
                    // write into it.
                    objBMail.CreateOutPutFileFromUserName(m_strUserName,p_obj_OUTPUT_MAILSTORE_TYPE);                 

                }
                catch (Exception ex)
                {
                }
	
                // Mail scanning runs only when the options ask for email.
                if (m_objDownLoadOption.ISEMAIL)
                {
	                try
	                {
                        var dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\WebMailReader.dll";
                        var classFactory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\eb1c9af6-f392-43af-9fa7-d6f151d56aa1.dat";

                        // A failed load leaves m_Reader2Obj null, and the next line then throws,
                        // landing in the inner catch.
                        m_Reader2Obj = (TORTEZA.Reader.Reader2.ICloudReader.ICloudReader)objReaderManager.GetReader(dllPath, "CloudReaderFactory", objParams);

                        // Handlers must be attached before Scan: eGetMail drives the per-format
                        // conversion, and eGetFolder is relayed through OnWriteFolder.
                        m_Reader2Obj.eGetFolder += new FolderFound(f_Reader2Obj_eGetFolder);
                        m_Reader2Obj.eGetPercentage += new UpdatePercentage(f_Reader2Obj_eGetPercentage);
                        m_Reader2Obj.eFolderItemsCompletion += new FolderItemsCompletion(f_Reader2Obj_eFolderItemsCompletion);
                        m_Reader2Obj.eGetMail += new MailFound(f_Reader2Obj_eGetMail) ;
                        m_Reader2Obj.eGetAttachment += new AttachmentFound(f_Reader2Obj_eGetAttachment);
                        m_Reader2Obj.eGetMailbox += new MailboxFound(f_Reader2Obj_eGetMailbox);

                        Guid g = m_Reader2Obj.GetReaderGuid();
                        sReaderID = g.ToString();

	                    // When Scan returns false, the reader state is serialized to the .dat path
	                    // next to the assembly, the scan is resumed, and the state is read back
	                    // from the same file.
	                    bCheckPause = m_Reader2Obj.Scan(objScanParams);
	                    if (!bCheckPause)
	                    {                            
                            m_Reader2Obj.Serialize(classFactory);

	                        bCheckPause = m_Reader2Obj.Resume();
	
	                        m_Reader2Obj.DeSerialize(classFactory);	                            
	                    }
	                }
	                catch (Exception ex)
	                {
                        MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + "DownloadEmails(OUTPUT_MAILSTORE_TYPE)" + ex.Message);
                        MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
	                }
                }

            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + "DownloadEmails(OUTPUT_MAILSTORE_TYPE)" + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Pauses the reader when p_IsToPause is true and resumes it otherwise, returning the
        /// reader's result; before a reader has been loaded the call throws, is logged, and false
        /// is returned.
        /// </summary>
        internal bool PauseResume(bool p_IsToPause)
        {
            string sCurrentMethodName = "PauseResume()";
            bool bRetValue = false;
            try
            {
                if (p_IsToPause)
                {
                    bRetValue = m_Reader2Obj.StopProcess();
                }
                else
                {
                    bRetValue = m_Reader2Obj.Resume();
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + sCurrentMethodName + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            return bRetValue;
        }


        #region Reader2Obj Events
        
        private void f_Reader2Obj_eGetMailbox(Object p_obj)
        {
            try
            {
                if (p_obj != null)
                {
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
            }
        }

        private void f_Reader2Obj_eGetAttachment(Object p_obj)
        {
        }

        /// <summary>
        /// Called by the reader for each mail; the object is cast to Mail and handed to the
        /// converter for the configured output format.
        /// </summary>
        private void f_Reader2Obj_eGetMail(Object p_MessageObj)
        {
            GenericMessageItem p_MessageGenericObj = p_MessageObj as GenericMessageItem;
            // A direct cast: an object that is not a Mail throws InvalidCastException, which this
            // handler does not catch, so it goes back to the reader.
            Mail mailMsg = (Mail)p_MessageObj;
            // Only EML, MBOX, Msg and PST produce output; any other EMLFORMAT value leaves the
            // mail unwritten and uncounted.
            switch (m_objDownLoadOption.EMLFORMAT)
            {
			case OUTPUT_MAILSTORE_TYPE.EML:
                ConvertMailToEml(mailMsg);
                break;
            case OUTPUT_MAILSTORE_TYPE.MBOX:
                ConvertMailToMBox(mailMsg);
                break;
			case OUTPUT_MAILSTORE_TYPE.Msg:
                ConvertMailToMSG(mailMsg);
                break;
            case OUTPUT_MAILSTORE_TYPE.PST:
                ConvertMailToPST(mailMsg);
                break;
			}
        }
        
        /// <summary>
        /// Wraps the mail in a write entry aimed at DESTINATION_FOLDER_WITH_USER as the PST file
        /// name without extension, raises OnWriteEmail, then counts the mail and reports the count.
        /// </summary>
        private void ConvertMailToPST(Mail f_objMail)
        {
            try
            {
                CreateParams objCreateParams = new CreateParams();
                objCreateParams.DestinationFileNameWithoutExtension = m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER;
                objCreateParams.objGenericMsgItem = f_objMail;

                OnWriteEmailEntry objEmail = new OnWriteEmailEntry((GenericMessageItem)f_objMail, m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER, OUTPUT_MAILSTORE_TYPE.PST);
                // The single-item create parameters travel inside the entry, so the subscriber
                // receives both the mail and the target name together.
                objEmail.CREATE_PARAMS_FOR_SINGLE_ITEM = objCreateParams; ;

                if (null != OnWriteEmail)
                    OnWriteEmail(this, objEmail);

                iMailsCount++;

                if (OnEmailsEvent != null)
                    OnEmailsEvent(iMailsCount, null);
            }
            catch (Exception)
            {
                // Unlike the EML and MSG converters, failures here are rethrown to the reader's
                // event call.
                throw;
            } 
        }

        /// <summary>
        /// Builds an MBOX write entry that carries the mail itself and create parameters naming
        /// DESTINATION_FOLDER_WITH_USER as the target folder, raises OnWriteEmail, then counts and
        /// reports.
        /// </summary>
        private void ConvertMailToMBox(Mail p_ObjMail)
        {
            try
            {
                OnWriteEmailEntry objOnWriteEmailEntry = new OnWriteEmailEntry((GenericMessageItem)p_ObjMail, m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER, OUTPUT_MAILSTORE_TYPE.MBOX);
                objOnWriteEmailEntry.SYS_MESSAGING_MAIL = p_ObjMail;
                CreateParams objCreateParams = new CreateParams();
                objCreateParams.objGenericMsgItem = p_ObjMail;
                objCreateParams.DestinationFolderPath = m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER;
                objOnWriteEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = objCreateParams;

                if (null != OnWriteEmail) OnWriteEmail(this, objOnWriteEmailEntry);

                iMailsCount++;

                if (OnEmailsEvent != null)
                    OnEmailsEvent(iMailsCount, null);
            }
            catch (Exception)
            {
                throw;
            }        
        }

        /// <summary>
        /// Raises an EML write entry with only the mail and the destination folder, no create
        /// parameters; any exception is swallowed, so a failed mail is simply not counted.
        /// </summary>
        private void ConvertMailToEml(Mail p_ObjMail)
        {
            try
            {
                OnWriteEmailEntry objOnWriteEmailEntry = new OnWriteEmailEntry((GenericMessageItem)p_ObjMail, m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER, OUTPUT_MAILSTORE_TYPE.EML);

                if (null != OnWriteEmail)
                    OnWriteEmail(this, objOnWriteEmailEntry);

                iMailsCount++;

                if (OnEmailsEvent != null)
                    OnEmailsEvent(iMailsCount, null);
            }
            catch (Exception e)
            {
            }            
        }

     
        /// <summary>
        /// Writes one mail as MSG, using its subject as the file name without extension; a null or
        /// empty subject leaves the name empty, and a null mail is skipped without counting.
        /// </summary>
        private void ConvertMailToMSG(Mail p_ObjMail)
        {
            string sFileName = String.Empty;
            try
            {
                if (p_ObjMail != null)
                {
                    if (!String.IsNullOrEmpty(p_ObjMail.Subject))
                    {
                        sFileName = p_ObjMail.Subject;
                    }

                    CreateParams objCreateParams = new CreateParams();                    

                    objCreateParams.DestinationFileNameWithoutExtension = sFileName;
                    objCreateParams.objGenericMsgItem = p_ObjMail;
                    objCreateParams.DestinationFolderPath = m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER;

                    OnWriteEmailEntry retCreateNewMessages = new OnWriteEmailEntry((GenericMessageItem)p_ObjMail, m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER, OUTPUT_MAILSTORE_TYPE.Msg);
                    retCreateNewMessages.CREATE_PARAMS_FOR_SINGLE_ITEM = objCreateParams;
                    retCreateNewMessages.SYS_MESSAGING_MAIL = p_ObjMail;
                    // The count rises even when no OnWriteEmail subscriber exists, as in the other
                    // converters.
                    if (null != OnWriteEmail) OnWriteEmail(this, retCreateNewMessages);

                    iMailsCount++;

                    if (OnEmailsEvent != null)
                        OnEmailsEvent(iMailsCount, null);
                }
            }
            catch (Exception e)
            {
            }
        }

        private void f_Reader2Obj_eFolderItemsCompletion(ClsFolderCompletion p_ClsFolderCompletion)
        {
             
        }

        private void f_Reader2Obj_eGetPercentage(Int32 p_iPercentatge)
        {
            
        }


        /// <summary>
        /// Relays each folder found by the reader to OnWriteFolder; the bool result is ignored, and
        /// there is no try, so a subscriber's exception goes back to the reader.
        /// </summary>
        private void f_Reader2Obj_eGetFolder(Object p_FolderObj)
        {
            
            if (OnWriteFolder != null)
                    OnWriteFolder(p_FolderObj);
            
        }


        /// <summary>
        /// Builds a folder key from the reader ID and folder ID joined by "_", e.g. reader "abc"
        /// and folder "12" give "abc_12"; a null folder, or a failure while reading the IDs,
        /// returns an empty string.
        /// </summary>
        private string getUniqueFolderID(Folder p_FolderOBj)
        {
            String sUniqueID = string.Empty;
            try
            {
                if (p_FolderOBj != null)
                {
                    sUniqueID = p_FolderOBj.m_objFolderID.m_objMailboxId.m_strReaderID + "_" + p_FolderOBj.m_objFolderID.m_strFolderID;
                    
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                p_FolderOBj = null;
            }
            return sUniqueID;
        }
	#endregion

    #region before changes

        /// <summary>
        /// Downloads the account as EML through BackupEmailProgress, with sDownloadPath serving as
        /// both the working folder and the destination, and the dates and delete flag read from
        /// ObjectHolder.
        /// </summary>
        internal void DownloadEmails()
        {
            string sCurrentMethodName = "DownloadEmails()";
            bool bIsLogedIn = false;
            try
            {
                Classes.BackupEmailProgress objBMail = null;

                // Names without "@" get "@" plus m_strDomain appended; names with "@" are used as
                // they are.
                if (!m_strUserName.Contains("@"))
                {
                    objBMail = new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress(this.m_strUserName + "@" + this.m_strDomain, this.m_strUserPassword, this.sDownloadPath, sDownloadPath);
                }
                else
                {
                    objBMail = new GoogleMailDownloaderDataSource.Classes.BackupEmailProgress(this.m_strUserName, this.m_strUserPassword, this.sDownloadPath, sDownloadPath);
                }
                objBMail.OnMailReadEvent += new Classes.BackupEmailProgress.OnMailReadEventHandler(objBMail_OnMailReadEvent);

                objBMail.OnWriteEmail += new Classes.BackupEmailProgress.OnEmlWriteEventHandler(objBMail_OnWriteEmail);
                objBMail.OnLoginFailureEvent += new Classes.BackupEmailProgress.OnLoginFailureEventHandler(f_objBackUpProgressMail_OnLoginFailureEvent);
                bIsLogedIn = objBMail.Start(Convert.ToDateTime(ObjectHolder.strFromDate), Convert.ToDateTime(ObjectHolder.strTodate), true, OUTPUT_MAILSTORE_TYPE.EML, ObjectHolder.m_bDeleteAfterDownload);
                if (bIsLogedIn == false)
                {
                    writeToFile(m_strUserName, "", "", "Connection to imap server failed");
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + sCurrentMethodName + ex.Message);
                
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Relays a write request to OnWriteEmail and returns the subscriber's answer; with several
        /// subscribers the last one's result is returned, and no subscriber or a thrown exception
        /// yields false.
        /// </summary>
        private bool objBMail_OnWriteEmail(Object sender, OnWriteEmailEntry ee)
        {
            bool bRet = false;
            try
            {
                if (OnWriteEmail != null)
                    return OnWriteEmail(sender, ee);
            }
            catch (Exception ex)
            {
                return false;
            }
            return bRet;
        }

        /// <summary>
        /// Handles one read notification from BackupEmailProgress: FolderPath may carry a marker
        /// value for a failure, which is logged to EmailsError.csv; otherwise one mail is counted
        /// and reported.
        /// </summary>
        private void objBMail_OnMailReadEvent(Object sender, OnMailReadEventArgs ee)
        {
            try
            {
                // An empty or null FolderPath is neither counted nor logged.
                if (String.IsNullOrEmpty(ee.FolderPath))
                {
                    return;
                }
                // The "NetworkInterrupt" marker records a connectivity failure for the folder and
                // counts nothing.
                if (ee.FolderPath == "NetworkInterrupt")
                {
                    writeToFile(m_strUserName, "", ee.FolderName, "Some emails could not be retrieved due to internet connectivity failure.");
                    return;
                }
                // This test ignores case, while the next check against FOLDERERROR is exact, so
                // "Error", or FOLDERERROR in another case, takes the else branch and is logged as
                // a single email that could not be obtained.
                if (ee.FolderPath.ToLower() == "error" || ee.FolderPath.ToLower() == MessageClass.FOLDERERROR.ToLower())
                {
                    try
                    {
                        if (ee.FolderPath == MessageClass.FOLDERERROR)
                        {
                            writeToFile(m_strUserName, "", ee.FolderName, "Error retrieving emails of this folder");
                        }
                        else
                        {
                            // A host other than Gmail's is written into the Subject column of the
                            // error row, so the row shows which server failed.
                            if (ee.IMAPhostName != "imap.gmail.com")
                            {
                                writeToFile(m_strUserName, ee.IMAPhostName, ee.FolderName, "Email could not be obtained");
                            }
                            else
                            {
                                writeToFile(m_strUserName, "", ee.FolderName, "Email could not be obtained");
                            }
                        }
                        
                        return;
                    }
                    catch (Exception ex)
                    {
                        MessageClass.m_objLogFile.Error("Emails class -> objBMail_OnMailReadEvent 1() : " + ex.Message);
                        
                        MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
                        return;
                    }
                }
                
                // Only real mail notifications reach this point; the count is shared with the
                // reader converters, and ee.Error is passed on as the rate text.
                iMailsCount++;
                if (OnEmailsEvent != null)
                    OnEmailsEvent(iMailsCount, ee.Error);
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Emails class -> objBMail_OnMailReadEvent() : " + ex.Message);
                
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        #endregion
    }
}

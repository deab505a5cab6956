/*
 * Controls a cloud mail reader. Scan reads app settings, stores the scan parameters, computes a
 * throttle value and then calls StartDownloadingMails. Serialize and DeSerialize write and read
 * the reader's state as one fixed sequence of BinaryFormatter objects, so both methods must keep
 * the same order and the same types. The Get methods pass the stored mailbox and folders to the
 * found callbacks, or look up mails and attachments in m_folderList by folder ID and then by mail
 * unique ID. Pausing and stopping work through the m_bPauseProcess and m_bStopProcess flags, which
 * are checked between items, and m_StopingEvent is pulsed with Set then Reset to wake whatever
 * waits on it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Chilkat;
using Logger;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.MailExaminerCommon;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace TORTEZA.WebMailReader
{
    internal partial class CloudMailReader : ICloudReader
    {
        /// <summary>
        /// Each of these six events has explicit add and remove accessors that combine subscribers
        /// into a private delegate field, which other code invokes when an item of that kind is
        /// found.
        /// </summary>
        public event CalendarFound eventCalendarFound
        {
            add { calendarFound += value; }
            remove { calendarFound -= value; }
        }

        public event ContactFound eventContactFound
        {
            add { contactFound += value; }
            remove { contactFound -= value; }
        }

        public event DistributionListFound eventDistListFound
        {
            add { distributionListFound += value; }
            remove { distributionListFound -= value; }
        }

        public event JournalFound eventJournalFound
        {
            add { journalFound += value; }
            remove { journalFound -= value; }
        }

        public event NoteFound eventNoteFound
        {
            add { noteFound += value; }
            remove { noteFound -= value; }
        }

        public event TaskFound eventTaskFound
        {
            add { taskFound += value; }
            remove { taskFound -= value; }
        }

       /// <summary>
       /// Passes the deserialization callback on to m_folderList, so the dictionary, which
       /// implements IDeserializationCallback, can finish rebuilding its entries.
       /// </summary>
       [OnDeserialized]
        public void OnDeserialization(Object sender)  {

             m_folderList.OnDeserialization(sender);

        }
        

        // Deserialize all your fields.
      
       public  bool DeSerialize(string p_strDeSerialiseFilePath)
        {
            
            string CLASS_METHOD = "DeSerialize";
            FileStream f_fs = null;
            BinaryFormatter f_binaryformatter = null;
            string f_strDestPath = null;
            try
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "In DeSerialize Method.");                
                f_binaryformatter = new BinaryFormatter();
                // Type names read from the state file are resolved through a StateFileBinder built
                // from this class's assembly.
                f_binaryformatter.Binder = new StateFileBinder(GetType().Assembly);

                // A missing file returns false before any field is cleared, so the current state
                // is kept as it is.
                if (!File.Exists(p_strDeSerialiseFilePath))
                    return false;
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerializePath  = " + p_strDeSerialiseFilePath);
                // From here on, fields are cleared or overwritten one by one. If a read fails
                // partway, the fields already read keep their new values and the method returns
                // false.
                m_folderList = null;
                m_folderList = new Dictionary<string, FolderContainEntry>();
                m_objMailbox = null;
                m_sUserName = null;
                f_fs = File.Open(p_strDeSerialiseFilePath, FileMode.Open);            

               
                // Reads must follow exactly the order in which Serialize writes: guid, folder
                // list, mailbox, destination path, last percentage, throttle value, download
                // params, host name, port, user name, password, throttling flag and invalid mail
                // list. If one side is reordered or gains a field, a cast here fails.
                m_ReaderGuid = (System.Guid)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_ReaderGuid.");




                m_folderList = (Dictionary<string, FolderContainEntry>)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_folderList.");
                m_objMailbox = (Mailbox)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_objMailbox.");
                // The saved destination path goes into a local variable and is applied only at the
                // end, and only when no destination path is set yet.
                f_strDestPath = (string)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize f_strDestPath.");

                m_LastPercentage = (int)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_LastPercentage.");
                m_ThrottleValue = (int)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_ThrottleValue.");
                m_downLoadParams = (DownloadParams)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_downLoadParams.");
                m_hostName = (string)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_hostName.");
                PortNumber = (int)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize PortNumber.");
                m_sUserName = (string)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_sUserName.");
                // The password slot holds either a DPAPI-protected byte array, which is
                // unprotected with the current Windows user's scope and decoded as UTF-8, or a
                // plain string. A null slot fails the byte[] test and becomes a null password
                // through the string cast.
                object objPassword = f_binaryformatter.Deserialize(f_fs);
                m_sPassword = objPassword is byte[] ? Encoding.UTF8.GetString(ProtectedData.Unprotect((byte[])objPassword, null, DataProtectionScope.CurrentUser)) : (string)objPassword;
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_sPassword.");

                m_bIsApplyThrottling = (bool)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_bIsApplyThrottling.");

                m_InvalidMailList=(Dictionary<string, ImproperMailInfo>)f_binaryformatter.Deserialize(f_fs);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "DeSerialize m_InvalidMailList.");

                // A destination path that is already set takes precedence. For example, when
                // m_DestinationPath is null or "", the saved path is used; otherwise the saved
                // path is dropped.
                if (string.IsNullOrEmpty(m_DestinationPath))
                    m_DestinationPath = f_strDestPath;

                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, ex);
                return false;
            }
            finally
            {
                // The stream is closed on every exit path. It is still null when the file was
                // missing or the formatter setup threw.
                if (f_fs != null)
                    f_fs.Close();
                m_objLogFile.LogError(CLASS_NAME, "Serialize", "Out DeSerialize Method.");
            }
        }

        /// <summary>
        /// Counts every key in m_folderList, including keys whose entry is null, but raises
        /// folderFound only for non-null entries and only when there is a subscriber. The returned
        /// count can therefore be larger than the number of callbacks made.
        /// </summary>
        public uint GetAllFolders(MailboxID p_objMailBoxId)
        {
            uint f_uiCounter = 0;
            if (m_folderList == null || m_folderList.Count == 0)
                return 0;
             
            foreach (string f_strKey in m_folderList.Keys)
            {
                f_uiCounter++;
                if (m_folderList[f_strKey] != null && folderFound != null)
                    folderFound(m_folderList[f_strKey].foder);
            }

            return f_uiCounter;
        }

        /// <summary>
        /// Always returns 1 and passes the single stored mailbox to mailboxFound, even when that
        /// mailbox is null.
        /// </summary>
        public uint GetAllMailBoxes()
        {
            uint f_uiCounter = 0;

            f_uiCounter++;
            if (mailboxFound != null)
                mailboxFound(m_objMailbox);
            return f_uiCounter;


        }

        /// <summary>
        /// Finds the mail's .eml file name through the folder ID and the mail's unique ID, then has
        /// MailManipulator extract the attachment using the folder path and m_DestinationPath. Any
        /// failure along the way returns null.
        /// </summary>
        public Attachment GetAttachment(AttachmentID p_objAttachmentID)
        {
            Attachment f_objAttachment = null;
            string f_strEmlFileName = null;
            try
            {
                // While paused, no lookup is done: the event is pulsed so a waiting thread can
                // continue, and null is returned.
                if (m_bPauseProcess)
                {
                    // Set followed by Reset signals the event briefly so current waiters can
                    // proceed, then leaves it unsignalled for the next wait.
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                    return null;
                }

                if (p_objAttachmentID == null)
                    return null;

                // An unknown folder ID returns null.
                if (!(m_folderList.ContainsKey(p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID)))
                    return null;
                // The item ID is cast to MailID to get its unique ID. If it is not a MailID, the
                // cast throws, the error is logged below, and null is returned.
                if ((m_folderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList.ContainsKey(((MailID)(p_objAttachmentID.m_objItemID )).GetUniqueID())))
                {
                    f_strEmlFileName = m_folderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList[((MailID)(p_objAttachmentID.m_objItemID )).GetUniqueID()].EmlFileName;
                    MailManipulator m_objMailManipulator = new MailManipulator();

                    f_objAttachment = m_objMailManipulator.GetAttachment(f_strEmlFileName, p_objAttachmentID, m_folderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].foder.m_folderPath, m_DestinationPath);

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " [GetAttachment] ", ex);
            }
            f_strEmlFileName = null;
            return f_objAttachment;
        }

        /// <summary>
        /// Counts only attachments that were actually handed to a subscriber. With no
        /// attachmentFound subscriber, the result is 0 even when attachments were found. A null
        /// array throws from the foreach, and that exception is not caught here.
        /// </summary>
        public uint GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIds)
        {
            uint f_uiCounter = 0;
            Attachment f_objAttachment = null;

            foreach (AttachmentID f_objAttachmentID in p_objAttachmentIds)
            {
                // The stop flag is checked before each ID. While paused, GetAttachment returns
                // null for each remaining ID, so the loop finishes quickly without delivering
                // anything.
                if (m_bStopProcess)
                {
                    break;
                }

                f_objAttachment = GetAttachment(f_objAttachmentID);

                if (attachmentFound != null && f_objAttachment != null)
                {
                    attachmentFound(f_objAttachment);
                    f_uiCounter++;
                }
            }
            // After the loop, the pause event is pulsed once more so a thread waiting for the
            // batch to end can continue.
            if (m_bPauseProcess)
            {
                m_StopingEvent.Set();
                m_StopingEvent.Reset();
            }
            return f_uiCounter;
        }

        public uint GetFolderItems(FolderID p_objFolderIds)
        {
            // Both single-item entry points pass null as the first argument and leave the work to
            // the processing methods.
            return processFolderItems(null, p_objFolderIds);
        }

        public Mail GetMail(MailID p_objMailId)
        {
            return ProcessMAIL(null, p_objMailId);
        }

        /// <summary>
        /// A mail is counted and delivered only when there is a mailFound subscriber, the mail is
        /// non-null, and no stop was requested while it was being processed. A mail finished after
        /// a stop request is dropped.
        /// </summary>
        public uint GetMailList(MailID[] p_objMailId)
        {
            uint f_uiCounter = 0;
            Mail mail = null;
            foreach (MailID f_objMailID in p_objMailId)
            {
                if (m_bStopProcess)
                {
                    break;
                }

                mail = ProcessMAIL(null, f_objMailID);

                if (mailFound != null && mail != null && !m_bStopProcess)
                {
                    f_uiCounter++;
                    mailFound(mail);
                }
            }
            if (m_bPauseProcess)
            {
                m_StopingEvent.Set();
                m_StopingEvent.Reset();
            }
            return f_uiCounter;
        }

        public Guid GetReaderGuid()
        {            
            return m_ReaderGuid;
        }

        /// <summary>
        /// Clears the stop flag and marks the internet connection as available, then pulses
        /// m_StopingEvent so paused waiters resume. m_bPauseProcess is not changed here.
        /// </summary>
        public void Reset()
        {
            try
            {
                m_bStopProcess = false;
                m_bInternetConnection = true;
                if (m_StopingEvent != null)
                {
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "Reset", ex);
            }
        }

       
        /// <summary>
        /// Each setting is read in its own try block, so one bad value is logged and leaves that
        /// field unchanged while the other settings are still read. A missing key also leaves its
        /// field unchanged.
        /// </summary>
        public void ReadConfigValue()
        {
            try
            {
                try
                {
                    // Convert.ToInt32 throws on a non-numeric value such as "fast". That exception
                    // is logged, and DEFAULT_KBPS keeps its previous value.
                    if (ConfigurationManager.AppSettings["ThrottlingValue"] != null)
                        DEFAULT_KBPS = Convert.ToInt32(ConfigurationManager.AppSettings["ThrottlingValue"].ToString());
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                try
                {
                    if (ConfigurationManager.AppSettings["ReceiveTimeOut"] != null)
                        RECEIVE_tIMEOUT = Convert.ToInt32(ConfigurationManager.AppSettings["ReceiveTimeOut"].ToString());

                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                try
                {
                    if (ConfigurationManager.AppSettings["UseOneDayBeforeFromDate"] != null)
                    {
                        // The comparison ignores case, so "TRUE" enables the option, while any
                        // other value, including "yes", disables it.
                        if (ConfigurationManager.AppSettings["UseOneDayBeforeFromDate"].ToString().ToLower().Equals("true"))
                            isUseOneDayBefore_FromDate = true;
                        else
                            isUseOneDayBefore_FromDate = false;

                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                try
                {
                    if (ConfigurationManager.AppSettings["IsUseMAXValueForReadTimeout"] != null)
                    {
                        if (ConfigurationManager.AppSettings["IsUseMAXValueForReadTimeout"].ToString().ToLower().Equals("true"))
                            isUse_Max_Value = true;
                        else
                            isUse_Max_Value = false;

                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
            }

        }
       
        /// <summary>
        /// Sets m_ThrottleValue and m_bIsApplyThrottling from m_downLoadParams, or builds a
        /// time-slot list instead. If m_downLoadParams is null, the resulting exception is logged
        /// and neither field changes.
        /// </summary>
        public void CalcualteThrottling()
        {
            try
            {
                // In the time-slot branch, m_ThrottleValue is not recalculated; each slot gets its
                // own value in m_ThrottleValueList.
                if (m_downLoadParams.IsUseTimeSloatThrottleList)
                {
                    GenerateThrottleList(m_downLoadParams);

                }
                else
                {
                    long f_lngKbps;
                    // Kilobits per second are turned into bytes per second with integer division.
                    // For example, 1000 / 8 = 125 and 125 * 1024 = 128000. Rates below 8 become 0,
                    // yet throttling is still switched on.
                    if (m_downLoadParams.Throttlingkbps != 0)
                    {
                        f_lngKbps = m_downLoadParams.Throttlingkbps;

                        //Devide by 8
                        f_lngKbps = f_lngKbps / 8;

                        //Multiply by 1024 to get bytes
                        f_lngKbps = f_lngKbps * 1024;
                        m_bIsApplyThrottling = true;
                    }
                    else
                    {
                        // The default rate is multiplied by 1024 without the division by 8, and in
                        // this case throttling is turned off.
                        f_lngKbps = DEFAULT_KBPS;

                        //Multiply by 1024 to get bytes
                        f_lngKbps = f_lngKbps * 1024;
                        m_bIsApplyThrottling = false;
                    }
                    float f_intPercentage;
                    // The percentage is truncated to an int only for the zero test, so a value
                    // such as 0.5 counts as unset and DEFAULT_PERCENT is used instead.
                    if ((int)m_downLoadParams.ThrottlingPercentage != 0)
                        f_intPercentage = m_downLoadParams.ThrottlingPercentage;
                    else
                        f_intPercentage = DEFAULT_PERCENT;


                    //Calculate the percentage which should be download
                    m_ThrottleValue = (int)((f_lngKbps / 100) * f_intPercentage);

                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "CalcualteThrottling", ex);
            }
        }

       
        /// <summary>
        /// Checks connectivity only by resolving the host name of the InternetCheckUri setting
        /// through DNS, falling back to the built-in URI when the setting is absent. A malformed
        /// URI or a failed lookup sets m_bInternetConnection to false and returns false.
        /// </summary>
        private bool InternetConnectionCheck()
        {
            try
            {
                System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(new Uri(System.Configuration.ConfigurationManager.AppSettings["InternetCheckUri"] ?? "http://www.google.com").Host);
                m_bInternetConnection = true;
                return true;
            }
            catch (Exception ex)
            {
                m_bInternetConnection = false;
                m_objLogFile.LogError(CLASS_NAME, "InternetConnectionCheck()", ex);
                return false;
            }


        }


        /// <summary>
        /// Order matters here. Settings are read first because they can change DEFAULT_KBPS, and
        /// the parameters are stored before CalcualteThrottling reads them.
        /// </summary>
        public bool Scan(MailExaminerCommon.ScanParams p_objScanParams)
       {
            
            #region Required Fields


            bool f_bResult = false;
            string f_ClassMethod = "Scan";

            try
            {
                ReadConfigValue();
                // If the scan parameters are not a DownloadParams, this cast throws, the error is
                // logged, and Scan returns false without starting a download.
                m_downLoadParams = (DownloadParams)p_objScanParams;
                CalcualteThrottling();

                f_bResult = StartDownloadingMails(m_downLoadParams);

                #endregion
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, f_ClassMethod, ex);
                return false;
            }
            m_objLogFile.LogInformation(CLASS_NAME +":" + f_ClassMethod + " Out Scan Method.");
            return f_bResult;
        }
       
        /// <summary>
        /// Builds a new list with one entry per non-null slot option, each holding that slot's
        /// start time, end time and computed byte rate. Throttling is on only when at least one
        /// entry was added.
        /// </summary>
        private void GenerateThrottleList(DownloadParams downloadParam)
        {
            ThrottleEntry f_objThrottleEntry = null;
            try
            {
                
                m_objLogFile.LogInformation(CLASS_NAME+ ":GenerateThrottleList In GenerateThrottleList Method.");
                if (downloadParam.ThrottleValueList != null && downloadParam.ThrottleValueList.Length > 0)
                {
                    // The list is replaced only when options exist. With a null or empty option
                    // array, the previous m_ThrottleValueList stays in place and only the flag is
                    // cleared.
                    m_ThrottleValueList = new List<ThrottleEntry >();
                    foreach (ThrottleOptions f_objThrottleOmtion in downloadParam.ThrottleValueList)
                    {
                        if (f_objThrottleOmtion == null)
                            continue;
                        int f_intThrottleValue = CalculateThrottleValue(f_objThrottleOmtion.Throttlingkbps,f_objThrottleOmtion.ThrottlingPercentage);
                         f_objThrottleEntry = new ThrottleEntry();
                        f_objThrottleEntry.StartTime = f_objThrottleOmtion.StartTime;
                        f_objThrottleEntry.EndTime = f_objThrottleOmtion.EndTime;
                        f_objThrottleEntry.ThrottleValue = f_intThrottleValue;
                        m_ThrottleValueList.Add(f_objThrottleEntry);

                    }
                    if (m_ThrottleValueList.Count == 0)
                        m_bIsApplyThrottling = false;
                    else
                        m_bIsApplyThrottling = true; 

                }
                else
                     m_bIsApplyThrottling = false; 
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME,"GenerateThrottleList", ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + ":GenerateThrottleList Out GenerateThrottleList Method.");
        }

        /// <summary>
        /// Uses the same formula as the single-value branch of CalcualteThrottling but returns the
        /// result instead of setting fields. For example, 2000 kbps at 25 percent gives 2000 / 8 =
        /// 250, then 250 * 1024 = 256000, then 256000 / 100 * 25 = 64000. Any exception gives 0.
        /// </summary>
        private int CalculateThrottleValue(long Throttlingkbps,float ThrottlingPercentage)
        {
            int f_ThrottleValue = 0;
            try
            {
                long f_lngKbps;
                if (Throttlingkbps != 0)
                {
                    f_lngKbps = Throttlingkbps;

                    //Devide by 8
                    f_lngKbps = f_lngKbps / 8;

                    //Multiply by 1024 to get bytes
                    f_lngKbps = f_lngKbps * 1024;
                   
                }
                else
                {
                    f_lngKbps = DEFAULT_KBPS;

                    //Multiply by 1024 to get bytes
                    f_lngKbps = f_lngKbps * 1024;
                    
                }
                float f_intPercentage;
                if ((int)ThrottlingPercentage != 0)
                    f_intPercentage = ThrottlingPercentage;
                else
                    f_intPercentage = DEFAULT_PERCENT;


                //Calculate the percentage which should be download
                f_ThrottleValue= (int)((f_lngKbps / 100) * f_intPercentage);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "[CalculateThrottleValue] ", ex);
            
            }
            return  f_ThrottleValue;
        }
        /// <summary>
        /// Enumerates the machine's network interfaces and stops at the first one whose name,
        /// lowercased, equals "local area connection". Enumeration errors are logged.
        /// </summary>
        private void CalculateTheThrottleValue()
        {
            NetworkInterface f_objNetworkInterface = null;
            try
            {
                foreach (NetworkInterface f_objNetwrkinterfacetemp in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (f_objNetwrkinterfacetemp.Name.ToLower() == "local area connection")
                    {
                        f_objNetworkInterface = f_objNetwrkinterfacetemp;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "[CalculateTheThrottleValue] ", ex);
            }
            f_objNetworkInterface = null;
        }

        /// <summary>
        /// FileMode.Create truncates any existing file. If a write fails partway, the file is left
        /// incomplete, and a later DeSerialize of it returns false.
        /// </summary>
        public bool Serialize(string p_strSerialiseFilePath)
        {
            string CLASS_METHOD = "Serialize";
            Stream f_fs = null;
            BinaryFormatter f_binaryformatter = null; ;
            try
            {
                m_objLogFile.LogError(CLASS_NAME, "Serialize", "In Serialize Method.");
                f_binaryformatter = new BinaryFormatter();

                if (string.IsNullOrEmpty(p_strSerialiseFilePath))
                {
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "SerializeFilePath is null.");
                    return false;
                }
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "SerializeFilePath = " + p_strSerialiseFilePath);
                // Null reference fields are logged but still written, since BinaryFormatter
                // records null and DeSerialize casts it back to null. This keeps every slot in its
                // place in the sequence.
                f_fs = File.Open(p_strSerialiseFilePath, FileMode.Create);


                f_binaryformatter.Serialize(f_fs, m_ReaderGuid);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_ReaderGuid.");

                if (m_folderList == null)
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_folderList is null.");

                f_binaryformatter.Serialize(f_fs, m_folderList);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_folderList.");

                if (m_objMailbox == null)
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_objMailbox is null.");

                f_binaryformatter.Serialize(f_fs, m_objMailbox);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_objMailbox.");

                if (m_DestinationPath == null)
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_DestinationPath is null.");

                // The destination path goes into the slot that DeSerialize reads into a local
                // variable and applies only when no path is set yet.
                f_binaryformatter.Serialize(f_fs, m_DestinationPath);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_DestinationPath.");

                f_binaryformatter.Serialize(f_fs, m_LastPercentage);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_LastPercentage.");

                f_binaryformatter.Serialize(f_fs, m_ThrottleValue);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_ThrottleValue.");

                if (m_downLoadParams == null)
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_downLoadParams is null.");

                f_binaryformatter.Serialize(f_fs, m_downLoadParams);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_downLoadParams.");

                if (m_hostName == null)
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_hostName is null.");
                f_binaryformatter.Serialize(f_fs, m_hostName);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_hostName.");

                f_binaryformatter.Serialize(f_fs, PortNumber);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_ReaderGuid.");

                if (m_sUserName == null)
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_sUserName is null.");
                
                f_binaryformatter.Serialize(f_fs, m_sUserName);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_sUserName.");

                if (m_sPassword == null)
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_sPassword is null.");

                // The password is UTF-8 encoded and protected with DPAPI in the current-user
                // scope, so only the same Windows user can unprotect it in DeSerialize. A null
                // password is written as null.
                f_binaryformatter.Serialize(f_fs, m_sPassword == null ? null : ProtectedData.Protect(Encoding.UTF8.GetBytes(m_sPassword), null, DataProtectionScope.CurrentUser));
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_sPassword.");


                f_binaryformatter.Serialize(f_fs, m_bIsApplyThrottling);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_bIsApplyThrottling.");

                if (m_InvalidMailList == null)
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_InvalidMailList is null.");

                f_binaryformatter.Serialize(f_fs, m_InvalidMailList);
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "Serialize m_InvalidMailList.");
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, ex);
                return false;
            }
            finally
            {
                if (f_fs != null)
                    f_fs.Close();
                m_objLogFile.LogError(CLASS_NAME, "Serialize", "Out Serialize Method.");
            }

        }
             

        /// <summary>
        /// Sets the stop flag once, then loops on m_ManualResetEvent until m_intThreadCounter
        /// reaches 0. This relies on worker threads decrementing the counter and signalling the
        /// event. A call made while already stopped returns true at once without waiting, and any
        /// exception is swallowed.
        /// </summary>
        public bool StopProcess()
        {
            try
            {

                if (!m_bStopProcess)
                {
                    m_bStopProcess = true;
                    while (m_intThreadCounter > 0)
                        m_ManualResetEvent.WaitOne();

                }
            }
            catch (Exception) { }
            return m_bStopProcess;
        }
    }
}

/*
 * Runs one IMAP mail session over an SslStream: it opens the TCP connection, does the TLS
 * handshake and LOGIN, lists message UIDs with their read state, builds folder objects and records
 * downloaded EML files. Each command is sent by receiveResponse with the tag "$", and the reply
 * comes back in ReceiveResponseParams.DownloadingString through GetDownloadedString. The methods
 * share m_bStopProcess, m_bInternetConnection, LastErrorCode and m_folderList, and most of them
 * give up early when a stop is requested or a network error code is already set. Calls must go in
 * order: CreateTcpClient, then AuthenticateAndLogin on a stream for that client, then GetUIDList
 * and the folder and mail processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using TORTEZA.SysMessagingItems;
using Chilkat;
using TORTEZA.MessagingHelper;
using System.Text.RegularExpressions;
using TORTEZA.MailExaminerCommon;
using System.Security.Cryptography;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader;
using System.Threading;
using TORTEZA.SysMessagingItems;
using Logger;
using System.Runtime.CompilerServices;


namespace TORTEZA.WebMailReader
{
    internal partial class CloudMailReader : ICloudReader
    {
        #region Get UIDS Of Mails  
        /// <summary>
        /// Builds a map from each UID to "Read" or "Unread", taken from the names of the Flags
        /// values. When both filter dates are set, a UID SEARCH first narrows the set; a UID FETCH
        /// of FLAGS and UID for every message then supplies the flags. Returns null when stopped,
        /// offline, or when the search yields no list; returns the map, possibly empty, otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, string> GetUIDList(bool ResumeDownloading,string LastDownloadedUid, SslStream sslStream)
        {
            string ResultString = null;
            string[] UidList_TemporaryString = null;
            ReceiveResponseParams param;
            Dictionary<string, string> UidContainer = null;
            string[] FetchResultArray = null;
            List<string> PartialDownloadingUIDArrayList = null;

            string toDateString = null;
            string fromDateString = null;
            int LastDownloadedUidInInt = 0;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " [GetUIDList] In GetUIDList method");
                // A LastDownloadedUid that is not numeric throws here, the outer catch logs it,
                // and the method returns null.
                if (!string.IsNullOrEmpty(LastDownloadedUid))
                    LastDownloadedUidInInt = Convert.ToInt32(LastDownloadedUid);

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.ProcessStopped;
                    return null;
                }
                // Any error already recorded for the network ends the call before a command is
                // written to a connection that is known to be down.
                if (LastErrorCode == ErrorCode_Messages.InternetNotAvailable || LastErrorCode == ErrorCode_Messages.NetConnectionDisconnected)
                    return null;

                if (!m_bInternetConnection)
                    return null;

                // Date filtering applies only when both ends are given; with one or neither date
                // set, every UID from the FETCH below is kept.
                if (!string.IsNullOrEmpty(m_downLoadParams.ToFilterDate) && !string.IsNullOrEmpty(m_downLoadParams.FromFilterDate))
                {
                    // If either date fails to parse, the exception is swallowed and its string
                    // stays null, which concatenates as empty text into the SEARCH command.
                    try
                    {
                        DateTime dtTo = Convert.ToDateTime(m_downLoadParams.ToFilterDate);
                        // IMAP BEFORE excludes the given day, so one day is added to keep the last
                        // day of the range: a To date on day 10 is sent as day 11.
                        DateTime ToDateTimeTemp = dtTo.AddDays(1);
                        toDateString = ToDateTimeTemp.Day + "-" + getMonthValue(ToDateTimeTemp.Month) + "-" + ToDateTimeTemp.Year;
                        
                        
                        DateTime dtFrom = Convert.ToDateTime(m_downLoadParams.FromFilterDate);
                        DateTime FromDateTimetemp = dtFrom;
                        // This flag widens SINCE by one day, so a From date on day 5 is sent as
                        // day 4.
                        if (isUseOneDayBefore_FromDate)
                            FromDateTimetemp = dtFrom.AddDays(-1);
                        fromDateString = FromDateTimetemp.Day + "-" + getMonthValue(FromDateTimetemp.Month) + "-" + FromDateTimetemp.Year;
                    }
                    catch (Exception ex)
                    { 
                    
                    }
                    param = null;
                    param = new ReceiveResponseParams();
                    // The SINCE, BEFORE and UID 1:* criteria are ANDed, so the reply lists the
                    // UIDs in the date window.
                    param.command = "$ UID SEARCH SINCE " + fromDateString + " BEFORE " + toDateString + " UID 1:*" + "\r\n";
                    m_objLogFile.LogInformation(CLASS_NAME + " Command is " + param.command);
                    param.ssl = sslStream;
                    param.bAppendDataTofile = false;
                    ResultString = receiveResponse(param);
                    // When the server rejects the date-time text, ModifyMonthForamt rewrites both
                    // dates in the command to dd-MMM-yyyy, DownloadingString is cleared, and the
                    // same command is sent once more.
                    if (!string.IsNullOrEmpty(param.DownloadingString) && param.DownloadingString.Contains("$ BAD Invalid \"date-time\":"))
                    {
                        ModifyMonthForamt(ref param, fromDateString, toDateString);
                        param.DownloadingString = null;
                        ResultString = receiveResponse(param);
                    }
                    // An empty reply causes one recursive retry of the whole method. The field is
                    // set before the recursion, so the nested call cannot retry again.
                    if (string.IsNullOrEmpty(ResultString) && !UidList_Retried)
                    {
                        UidList_Retried = true;
                        UidContainer = GetUIDList(ResumeDownloading, LastDownloadedUid, sslStream);
                        return UidContainer;
                    }
                    if (string.IsNullOrEmpty(ResultString))
                    {
                        m_objLogFile.LogInformation("GetUIDList ::::Error Set as : :: ErrorCode_Messages.NetConnectionDisconnected");
                    }
                    // result is false when receiveResponse could not write or the exchange threw,
                    // and in that case the search reply is not parsed.
                    if (param.result)
                    {

                        // The untagged prefix and the tagged completion line are stripped so only
                        // the numbers remain: "* SEARCH 4 7 9" followed by "$ OK SEARCH completed
                        // (Success)" becomes "4 7 9".
                        if (ResultString.Contains("* SEARCH "))
                            ResultString = ResultString.Replace("* SEARCH ", "").Trim();
                        if (ResultString.Contains("$ OK SEARCH completed (Success)"))
                            ResultString = ResultString.Replace("$ OK SEARCH completed (Success)", "").Trim();
                        ResultString = ResultString.Trim();

                        if (ResultString.Contains("*"))
                            ResultString = ResultString.Replace("*", "").Trim();

                        // The whole string is upper-cased here, which does not affect the numeric
                        // UIDs.
                        if (ResultString.ToUpper().Contains("SEARCH"))
                            ResultString = ResultString.ToUpper().Replace("SEARCH", "").Trim();

                        int totLength = 0;
                        string[] TotArray = null;
                        // Splitting on a single space can leave empty entries, and these never
                        // match a UID below. An empty string still splits into one empty entry, so
                        // an empty search result reaches the FETCH with a list that matches
                        // nothing.
                        UidList_TemporaryString = System.Text.RegularExpressions.Regex.Split(ResultString, " ");
                        
                        
                        if (UidList_TemporaryString != null)
                        {
                            totLength += UidList_TemporaryString.Length;
                        }
                        TotArray = new string[totLength];
                        
                        if (UidList_TemporaryString != null)
                            UidList_TemporaryString.CopyTo(TotArray, 0);

                        if (TotArray != null)
                            PartialDownloadingUIDArrayList = new List<string>(TotArray);
                        if (PartialDownloadingUIDArrayList == null || PartialDownloadingUIDArrayList.Count == 0)
                        {
                            return null;
                        }
                        TotArray = null;
                    }
                }
                


                param = null;
                param = new ReceiveResponseParams();
                // Fetches the flags and UID of every message in the selected folder, whether or
                // not the date search ran.
                param.command= "$ UID FETCH 1:* (FLAGS UID)" + "\r\n";
                param.ssl = sslStream;
                param.bAppendDataTofile = false;
                ResultString = receiveResponse(param);
                if (string.IsNullOrEmpty(ResultString))
                {
                    m_objLogFile.LogInformation("GetUIDList tcp connection  is  " + m_tcpClient.Connected);
                    m_objLogFile.LogInformation("GetUIDList uidList is empty... ");
                }
                else
                {
                    UidContainer = new Dictionary<string, string>();
                    // Splitting on "FETCH" gives one piece per message after a leading piece. For
                    // "* 1 FETCH (UID 5 FLAGS (\Seen))" followed by "* 2 FETCH ...", the leading
                    // "* 1 " has no ")" and is skipped, and the next piece holds "(UID 5 FLAGS
                    // (\Seen))" followed by the next message's prefix.
                    FetchResultArray = System.Text.RegularExpressions.Regex.Split(ResultString, "FETCH");
                }
                if (FetchResultArray != null)
                {
                    foreach (string lstUID in FetchResultArray)
                    {
                        string UID = null;
                        string[] a_FlagStatusArray=null;
                        string UidString = null;
                        string FlagStatus = null;
                        try
                        {
                            //* 11339 FETCH (UID 11370 FLAGS (\Seen))
                            int index = lstUID.LastIndexOf(")");
                            if (index == -1)
                                continue;
                            
                            UID = lstUID.Substring(0, index);
                            UID = UID.Trim();
                            // Servers may return the items in either order. "(FLAGS (\Seen) UID 7"
                            // splits on "UID" into the flags part and " 7".
                            if (UID.StartsWith("(" + "FLAGS"))
                            {
                                a_FlagStatusArray = System.Text.RegularExpressions.Regex.Split(UID, "UID");
                                UidString = a_FlagStatusArray[1];
                                FlagStatus = a_FlagStatusArray[0];
                            }
                            else if (UID.StartsWith("(" + "UID"))
                            {
                                // "(UID 5 FLAGS (\Seen)" splits on "FLAGS" into "(UID 5 " and "
                                // (\Seen)". Cutting from "UID" and removing it then leaves "5".
                                a_FlagStatusArray = System.Text.RegularExpressions.Regex.Split(UID, "FLAGS");
                                UidString = a_FlagStatusArray[0];
                                if(UidString.Contains("UID"))
                                    UidString = UidString.Substring(UidString.IndexOf("UID"));
                                if (UidString.Contains("UID"))
                                    UidString = UidString.Replace("UID", "").Trim();

                                FlagStatus = a_FlagStatusArray[1];
                            }
                            if(UidString.Contains("("))
                                UidString = UidString.Replace("(", "").Trim();
                            if (UidString.Contains("UID"))
                                UidString = UidString.Replace("UID", "").Trim();
                            UidString = UidString.Trim();
                            // When a search list exists and both dates are set, only UIDs found by
                            // the search are kept; otherwise every fetched UID is added.
                            if (PartialDownloadingUIDArrayList != null)
                            {
                                if (!string.IsNullOrEmpty(m_downLoadParams.ToFilterDate) && !string.IsNullOrEmpty(m_downLoadParams.FromFilterDate))
                                {
                                    if (PartialDownloadingUIDArrayList.Contains(UidString))
                                    {
                                        // Convert.ToInt32 throws for a UID that is not numeric, so
                                        // that entry goes to the catch and is left out. Add also
                                        // throws for a UID already in the map, which keeps the
                                        // first entry.
                                        int temp = Convert.ToInt32(UidString);
                                        // The IMAP \Seen flag marks a message as read; any other
                                        // flag set, or none, counts as unread.
                                        if (FlagStatus.Contains("\\Seen"))
                                            UidContainer.Add(UidString, Flags.Read.ToString());
                                        else UidContainer.Add(UidString, Flags.Unread.ToString());
                                    }
                                }
                                else
                                {
                                    int temp = Convert.ToInt32(UidString);
                                    if (FlagStatus.Contains("\\Seen"))
                                        UidContainer.Add(UidString, Flags.Read.ToString());
                                    else UidContainer.Add(UidString, Flags.Unread.ToString());
                                }
                            }
                            else
                            {
                                int temp = Convert.ToInt32(UidString);
                                if (FlagStatus.Contains("\\Seen"))
                                    UidContainer.Add(UidString, Flags.Read.ToString());
                                else UidContainer.Add(UidString, Flags.Unread.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, " [DownloadFolderMails:Downloading mail] ", ex);
                        }

                        UID = null;
                        a_FlagStatusArray = null;
                        UidString = null;
                        FlagStatus = null;
                        
                    }
                }
                else
                {
                    m_objLogFile.LogError(CLASS_NAME, "GetUIDList", "Uid list is empty");
                }
                // UidContainer is still null here when the FETCH reply was empty, so callers get
                // null rather than an empty map in that case.
                return UidContainer;
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, " [GetUIDList] ", exc);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " [GetUIDList] Out GetUIDList method");
            return UidContainer;
        }

        //2015-March-12 -    When we get error then we need to modify date  format, we will check this error in [GetUIDList(bool ResumeDownloading)]
        //				   function, so we are only handling exception in function.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModifyMonthForamt(ref ReceiveResponseParams f_params, string p_fromDate, string p_toDate)
        {
            // Parses both date strings back with Convert.ToDateTime and swaps them inside the
            // command for the dd-MMM-yyyy form, which pads the day to two digits and takes the
            // month abbreviation from the current culture. Any failure is only logged, and the
            // command stays as it was.
            m_objLogFile.LogInformation(CLASS_NAME + " [GetUIDList] IN ModifyMonthForamt method");
            try
            {
                DateTime dtfromDate = Convert.ToDateTime(p_fromDate);
                DateTime dtToDate = Convert.ToDateTime(p_toDate);
                //get Month value in Jan, Dec,March format
                string fromDate = dtfromDate.ToString("dd-MMM-yyyy");
                string toDate = dtToDate.ToString("dd-MMM-yyyy");
                f_params.command = f_params.command.Replace(p_fromDate, fromDate);
                f_params.command = f_params.command.Replace(p_toDate, toDate);
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ModifyMonthForamt] ", exc);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " [GetUIDList] Out ModifyMonthForamt method");
        }
        #endregion

        #region "GetMail Flag."
        /// <summary>
        /// Returns "read" when the FETCH reply contains the \Seen flag, and null otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string getMailFlag(string ResultString)
        {
            string attachFlag = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " getMailFlag In getMailFlag Method.");
                //	* 1771 FETCH (FLAGS (\Seen))
                //		\Seen means mail flag read...
                if (ResultString.Contains("\\Seen"))
                    attachFlag = "read";

                
                if (ResultString.Contains("\\Seen"))
                    attachFlag = "read";
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, " [getMailFlag] ", exc);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " getMailFlag Out getMailFlag Method.");
            return attachFlag;
        }


        #endregion

        #region "Create mail Object"
        /// <summary>
        /// Turns a downloaded EML file into a Mail object. The file is first loaded and saved back
        /// in place through Chilkat's Email. Header mapping runs next, and then the MD5 is computed
        /// from the mapped object. The mail is taken over from the manipulator, whose m_objMail is
        /// cleared, so the same object is not handed out twice. A non-null return can come with
        /// IsSuccess false when a later step throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mail ProcessMail(string emlFileName, string folderName, MailID mailid, bool raiseEvent,
            AttachFilterOptions filterOption, bool DownloadOnlyHeaders, MailManipulator mailProcessing, out bool IsSuccess, bool IsProperDownloaded, string uid)
        {
            string key = null;
            Mail mailObj = null;
            IsSuccess = false;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail In ProcessMail Method.");
                // A stop request returns before the EML file is touched, with IsSuccess false.
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.ProcessStopped;
                    IsSuccess = false;
                    return null;
                }
                // Loading and saving the file through Chilkat rewrites it in place, before
                // MailHeaderPropertiesMapping reads the same path.
                Email objTmpEmail = new Email();
                objTmpEmail.LoadEml(emlFileName);
                objTmpEmail.SaveEml(emlFileName);
                objTmpEmail.Dispose();
                objTmpEmail = null;

                mailProcessing.m_objMail.m_objMailID = mailid;
                mailProcessing.m_objMail.m_strEMLFilePath = emlFileName;
                mailProcessing.m_objMail.m_objIPMClassType = IPMClassType.IPM_Note;
                mailProcessing.MailHeaderPropertiesMapping(emlFileName, folderName, m_DestinationPath, filterOption);
                mailObj = mailProcessing.m_objMail;
                mailProcessing.m_objMail = null;
                string md5 = mailProcessing.GetMD5Value(mailObj);
                mailObj.MD5 = md5;
                mailObj.m_strFolderPath = folderName;
                md5 = null;

                //2015-03-02 Adding mailObject Unique Id and EmlFile to OnDemand Download After
                key = mailid.GetUniqueID();
                // The file and UID are recorded only when the folder is already in m_folderList,
                // under the key from mailid.GetUniqueID(). A key that is already present keeps its
                // first entry.
                if (m_folderList.ContainsKey(mailid.m_objFolderID.m_strFolderID))
                {
                    if (m_folderList[mailid.m_objFolderID.m_strFolderID].MailList == null)
                        m_folderList[mailid.m_objFolderID.m_strFolderID].MailList = new Dictionary<string, MailEntry>();

                    if (!m_folderList[mailid.m_objFolderID.m_strFolderID].MailList.ContainsKey(key))
                    {
                        MailEntry tempObj = new MailEntry();
                        tempObj.EmlFileName = emlFileName;
                        tempObj.IsproperDownloaded = IsProperDownloaded;
                        tempObj.Mail_Uid = uid;
                        m_folderList[mailid.m_objFolderID.m_strFolderID].MailList.Add(key, tempObj);
                        tempObj = null;
                    }
                }
                IsSuccess = true;

            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ProcessMail] ", exc);
            }
            mailProcessing = null;
            key = null;
            m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Out ProcessMail Method.");
            return mailObj;
        }
        #endregion

        #region MailManipulator Events
        /// <summary>
        /// Forwards each attachment found by the manipulator to the attachmentFound event. Once a
        /// stop is requested, it sets ProcessStopped instead and the attachment is not forwarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_objMailManipulator_eGetAttachment(object p_obj)
        {
            if (m_bStopProcess)
            {
                LastErrorCode = ErrorCode_Messages.ProcessStopped;
            }
            else if (attachmentFound != null) attachmentFound(p_obj);
            
        }
        #endregion

        #region "Get Folder Object"
        /// <summary>
        /// Printable ASCII is the range from space (0x20) to tilde (0x7E).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool isPrintable(char c) { return (c >= 0x20 && c <= 0x7E); }
        /// <summary>
        /// Encodes a mailbox name in the IMAP modified UTF-7 form. Printable ASCII other than
        /// '&amp;' passes through, '&amp;' becomes "&amp;-", and each run of other characters is
        /// UTF-7 encoded with '/' turned into ',' and '+' turned into '&amp;'. A name that is all
        /// printable and has no '&amp;' comes back unchanged; "A&amp;B" becomes "A&amp;-B".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String encode(String text)
        {
            bool allprintable = true;
            StringBuilder outStr = null;
            StringBuilder buf = null;
            try
            {

                // This pass stops at the first character that needs encoding, so the common
                // plain-ASCII name returns without building anything.
                for (int i = 0; allprintable && i < text.Length; i++)
                {
                    //if char is not printable, then allprintable is false.
                    allprintable = isPrintable(text[i]) && text[i] != '&';
                }
                if (allprintable)
                    return text;
                outStr = new StringBuilder();
                buf = new StringBuilder();
                for (int i = 0; i < text.Length; i++)
                {
                    char ch = text[i];
                    if (isPrintable(ch))
                    {
                        // A printable character ends the current run of non-printable characters,
                        // so the buffered run is flushed before the character is appended.
                        if (buf.Length > 0)
                        {
                            outStr.Append(Encoding.UTF8.GetString(Encoding.UTF7.GetBytes(buf.ToString()))
                                .Replace('/', ',')
                                .Replace('+', '&'));
                            buf = new StringBuilder();
                        }
                        if (ch == '&')
                            outStr.Append("&-");
                        else
                            outStr.Append(ch);
                    }
                    else
                    {
                        buf.Append(ch);
                    }
                }
                // A run that reaches the end of the name has no printable character after it to
                // flush it, so it is flushed here.
                if (buf.Length > 0)
                {
                    outStr.Append(Encoding.UTF8.GetString(Encoding.UTF7.GetBytes(buf.ToString()))
                        .Replace('/', ',')
                        .Replace('+', '&'));
                }
            }
            catch (Exception exc) { }
            buf = null;
            return outStr.ToString();
        }

        /// <summary>
        /// Returns the FolderID for an IMAP folder path, creating and registering the Folder the
        /// first time a path is seen. The ID and the m_folderList key are both the MD5 of the full
        /// path. Parents are built first by recursion on the text before the last '/', so
        /// "INBOX/Work/Reports" creates INBOX, then INBOX/Work, then Reports, each linked to its
        /// parent's ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FolderID generateFolderObject(string FolderPath)
        {
            int index = 0;
            string parentFdrPath = null;
            Folder folderObj = null;
            FolderID parentFdrId = null;
            FolderID currntFolderId = null;
            string folderName = null;
            FolderContainEntry fdrContainEntry = null;
            string md5FolderPath = null;
            try
            {
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.ProcessStopped;
                    return null;
                }

                // This is where the recursion ends: a top-level folder has a null parent path, so
                // parentFdrId comes back null.
                if (string.IsNullOrEmpty(FolderPath))
                    return null;

                md5FolderPath = createMD5Hash(FolderPath);
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.ProcessStopped;
                    return null;
                }
                
                // A path already registered returns its stored ID at once, with no new Folder and
                // no second folderFound event.
                if (m_folderList.ContainsKey(md5FolderPath))
                {
                    fdrContainEntry = m_folderList[md5FolderPath];
                    if (fdrContainEntry != null)
                        return fdrContainEntry.foder.m_objFolderID;
                }

                if (FolderPath.Contains("/"))
                    index = FolderPath.LastIndexOf("/");

                //Gets Parent Folder Path
                if (index > 0)
                    parentFdrPath = FolderPath.Substring(0, index);

                if (index > 0)
                    folderName = FolderPath.Substring(index + 1);
                else
                    folderName = FolderPath;

                string decodedString = null;
                // The display name is decoded from modified UTF-7. If decoding yields nothing, the
                // raw segment is kept.
                decodedString = FromModifiedUTF7String(folderName);
                if(!string.IsNullOrEmpty(decodedString))
                    folderName = decodedString;

                currntFolderId = new FolderID(m_objMailbox.m_objMailboxID.m_strReaderID,m_objMailbox.m_objMailboxID.m_strMailboxID,md5FolderPath,FolderType.FT_Mail);               
                

                parentFdrId = generateFolderObject(parentFdrPath);
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.ProcessStopped;
                    return null;
                }

                // A folder with no parent is attached to the mailbox ID instead of to a parent
                // folder ID.
                if (parentFdrId == null)
                    folderObj = new Folder(currntFolderId, m_objMailbox.m_strMailboxName, m_objMailbox.m_objMailboxID.m_strMailboxID, folderName);
                else
                    folderObj = new Folder(currntFolderId, m_objMailbox.m_strMailboxName, parentFdrId.m_strFolderID, folderName);

                folderObj.m_FolderType = FolderType.FT_Mail;
                
                if (FolderPath.Contains("/"))
                    index = FolderPath.LastIndexOf("/");

                parentFdrPath = FolderPath;
                decodedString = null;
                decodedString = FromModifiedUTF7String(parentFdrPath);
                if (!string.IsNullOrEmpty(decodedString))
                    parentFdrPath = decodedString;

                if (parentFdrPath.Contains("/"))
                    parentFdrPath = parentFdrPath.Replace("/", "\\");
               
                // The stored path is the decoded full path with '/' replaced by '\', wrapped as
                // \\MailboxName\INBOX\Work\Reports\.
                folderObj.m_folderPath = "\\\\" + m_objMailbox.m_strMailboxName + "\\" + parentFdrPath + "\\";
                fdrContainEntry = new FolderContainEntry();
                fdrContainEntry.foder = folderObj;
                // DownloadFolderName keeps the raw, still-encoded path wrapped in double quotes.
                fdrContainEntry.DownloadFolderName = "\"" + FolderPath + "\"";

                // With folder inclusion on, only folders whose upper-cased decoded full path is in
                // IncludeFoldrList are registered. Other folders are not cached, but they are
                // still passed to folderFound below and their ID is still returned.
                if (m_downLoadParams.IsIncludeFolders && !string.IsNullOrEmpty(decodedString))
                {
                    if (m_downLoadParams.IncludeFoldrList.Contains(decodedString.ToUpper()))
                    {
                        m_folderList.Add(currntFolderId.m_strFolderID, fdrContainEntry);
                    }
                }
                else
                    m_folderList.Add(currntFolderId.m_strFolderID, fdrContainEntry);

                if (folderFound != null && !m_bStopProcess)
                {
                    folderFound(folderObj);
                }

            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ generateFolderObject ] ", exc);
            }
            parentFdrPath = null;
            folderObj = null;
            parentFdrId = null;
            parentFdrPath = null;
            folderName = null;
            fdrContainEntry = null;
            md5FolderPath = null;

            m_objLogFile.LogInformation(CLASS_NAME + " generateFolderObject Out generateFolderObject method.");

            return currntFolderId;
        }
        #region "MD5"
        /// <summary>
        /// Returns the MD5 of the text's ASCII bytes as 32 upper-case hex digits; a character
        /// outside ASCII is encoded as '?' before hashing. A stop request during the loop returns
        /// only the digits built so far.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string createMD5Hash(string input)
        {
            StringBuilder mD5HashStringBuilder = new StringBuilder();
            try
            {
                // Use input string to calculate MD5 hash
                MD5 md5 = System.Security.Cryptography.MD5.Create();
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                for (int i = 0; i < hash.Length; i++)
                {
                    if (m_bStopProcess)
                    {
                        break;
                    }

                    mD5HashStringBuilder.Append(hash[i].ToString("X2"));//add OutString into StringBuilder.

                }
                inputBytes = null;
                hash = null;
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, "createMD5Hash", exc);
            }
            return mD5HashStringBuilder.ToString();
        }
        #endregion
        #endregion

        #region "ICloudReader Functions"
        /// <summary>
        /// Replaces the current connection with a new TcpClient to m_hostName on PortNumber,
        /// closing the old one first. Once the attempt number passes 3, it does nothing. If the
        /// connection fails while internet access is still present, it records
        /// NetConnectionDisconnected; if internet access is gone, the error code is left as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateTcpClient(int numOfAttempToCreateTCPClient)
        {
            string strErrMsg = "[ CreateTcpClient ] ";
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " " + strErrMsg + " In CreateTcpClient method.");
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.ProcessStopped;
                    return;
                }

                if (!(numOfAttempToCreateTCPClient > 3))
                {
                    closeTCPConnection();
                    m_tcpClient = new TcpClient(m_hostName, PortNumber);
                }
                
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, strErrMsg, exc);
                if (InternetConnectionCheck()) LastErrorCode = ErrorCode_Messages.NetConnectionDisconnected;
            }
            m_objLogFile.LogInformation(CLASS_NAME + " " + strErrMsg + " out CreateTcpClient method.");
        }

        /// <summary>
        /// Performs the TLS handshake, with one retry, then reads the server greeting and sends
        /// LOGIN with the user name and password quoted. Returns true only when the LOGIN reply
        /// passes chkForSuccessfulResponse; a rejected login sets LoginFailed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AuthenticateAndLogin(ref SslStream ssl)
        {
            string strErrMsg = "[ AuthenticateAndLogin ] ";
            string recievedMesssage = null;
            bool bIsLoggedIn = false;
            ReceiveResponseParams param = null;
            int AttemptToAuthenticateCnt = 0;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " " + strErrMsg + " In AuthenticateAndLogin method.");
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.ProcessStopped;
                    return false; ;
                }                
                
                bool bAuthenticateStatus = AuthenticateASClient(ref ssl, 1);
                if (!bAuthenticateStatus)
                {
                    AttemptToAuthenticateCnt++;
                    if (AuthenticateASClient(ref ssl, 1))
                    {
                        bAuthenticateStatus = true;
                        AttemptToAuthenticateCnt = RETRY_DOWNLOADING_COUNT;
                    }
                }
                if (bAuthenticateStatus)
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " " + strErrMsg + " AuthenticateASClient authenticate host successfully");
                    
                    // An empty command makes receiveResponse skip the write and only read, which
                    // takes in the greeting the server sends first, before LOGIN.
                    param = new ReceiveResponseParams();
                    param.command = "";
                    param.ssl = ssl;
                    param.bAppendDataTofile = false;
                    receiveResponse(param);
                    param = null;

                    param = new ReceiveResponseParams();
                    param.command = "$ LOGIN " + QuoteImapString(m_sUserName) + " " + QuoteImapString(m_sPassword) + "\r\n";
                    param.ssl = ssl;
                    param.bAppendDataTofile = false;
                    recievedMesssage = receiveResponse(param);
                    bIsLoggedIn = chkForSuccessfulResponse(recievedMesssage);
                    if (!bIsLoggedIn)
                    {
                        m_objLogFile.LogInformation(strErrMsg + " ::::Error Set as : :: LoginFailed");
                        LastErrorCode = ErrorCode_Messages.LoginFailed;
                        m_objLogFile.LogInformation(CLASS_NAME + " " + strErrMsg + " Login Failed ");
                    }
                    else
                    {
                        m_objLogFile.LogInformation(CLASS_NAME + " " + strErrMsg + " Login successfully");
                    }
                }
                else
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " " + strErrMsg + " AuthenticateASClient failed");
                }
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, strErrMsg, exc);
            }
            recievedMesssage = null;
            m_objLogFile.LogInformation(CLASS_NAME + " " + strErrMsg + " Out AuthenticateAndLogin method.");
            return bIsLoggedIn;
        }

        /// <summary>
        /// Makes an IMAP quoted string. CR and LF are removed because a quoted string cannot
        /// contain them. Backslashes are escaped before quotes; in the other order the backslashes
        /// added for quotes would be doubled. a"b\c becomes "a\"b\\c", and null becomes "".
        /// </summary>
        private static string QuoteImapString(string value)
        {
            if (value == null)
                value = "";
            value = value.Replace("\r", "").Replace("\n", "");
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Treats a reply as success when it contains the tagged "$ OK" or the word "Success"
        /// anywhere; an empty or null reply is failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool chkForSuccessfulResponse(string response)
        {
            if (!string.IsNullOrEmpty(response))
            {
                if (response.Contains("$ OK") || response.Contains("Success") || response.Contains("$ OK AUTHENTICATE"))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Runs the TLS client handshake on the stream for m_hostName and returns true if it
        /// completes. ServicePointManager.ServerCertificateValidationCallback is a process-wide
        /// static, so assigning it here affects every ServicePointManager-based connection in the
        /// process. Once the attempt count passes 4, nothing is tried. Handshake errors are logged
        /// only from attempt 4 on, and the calls in this file pass 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AuthenticateASClient(ref SslStream sslStream,int AttemptToAuthenticateCnt)
        {
            bool status = false;

            //Custom callback to handle certificate specific errors like "authentication failure"
            try
            {
                if (Callback == null)
                    Callback = ValidateServerCertificate;
                ServicePointManager.ServerCertificateValidationCallback = Callback;
                //Identify the server for secure connection......
                m_objLogFile.LogInformation(CLASS_NAME + "  --AuthenticateASClient-- In AuthenticateASClient method.");
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.ProcessStopped;
                    return false;
                }
                if (!(AttemptToAuthenticateCnt > 4))
                {
                    sslStream.AuthenticateAsClient(m_hostName);

                    status = true;
                }
            }
            catch (Exception exc)
            {
                if (!(AttemptToAuthenticateCnt < 4))
                    m_objLogFile.LogError(CLASS_NAME, " AuthenticateASClient ", exc);
            }
            m_objLogFile.LogInformation(CLASS_NAME + "  --AuthenticateASClient-- out AuthenticateASClient method.");
            return status;
        }
        /// <summary>
        /// Writes the command as ASCII and returns whatever GetDownloadedString leaves in
        /// DownloadingString. Any character outside ASCII in the command, including in a password,
        /// is sent as '?'. It returns null and sends nothing when a stop is requested or the
        /// network is known to be down. It also returns null, with result false, when the client is
        /// not connected or the stream cannot be written. An exception sets result false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string receiveResponse(ReceiveResponseParams responseParams)
        {
            string strErrMessage = "[ receiveResponse ]";
            byte[] message;
            try
            {
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.ProcessStopped;
                    return null;
                }

                if (LastErrorCode == ErrorCode_Messages.InternetNotAvailable || LastErrorCode == ErrorCode_Messages.NetConnectionDisconnected)
                    return null;

                if (!m_bInternetConnection)
                    return null;

                // An empty command means read only, as for the greeting, so nothing is written.
                if (responseParams.command != "")
                {

                    if (m_tcpClient.Connected && responseParams.ssl.CanWrite)
                    {

                        message = System.Text.ASCIIEncoding.ASCII.GetBytes(responseParams.command);
                        if (responseParams.ssl.CanWrite)
                            responseParams.ssl.Write(message, 0, message.Length);
                    }
                    else
                    {
                        m_objLogFile.LogInformation("tcp connection is not available so set  responseParams.result  is false.");
                        responseParams.result = false;
                        return null;
                    }
                }
                responseParams.ssl.Flush();

                // chkforOK_MSG is true only when a command was sent, so a tagged completion is
                // expected only for commands and not for the untagged greeting.
                if (responseParams.command != "")
                    responseParams.chkforOK_MSG = true;
                else
                    responseParams.chkforOK_MSG = false;

                bool b = false;
                GetDownloadedString(responseParams,out b);               

            }
            catch (Exception exc)
            {
                responseParams.result = false;               
                m_objLogFile.LogError(CLASS_NAME, strErrMessage, exc);
            }
            message = null;
            return responseParams.DownloadingString;

        }
        
        /// <summary>
        /// Waits for internet access to return when it is missing. It makes up to 3 checks,
        /// sleeping 10 seconds before each, so it blocks for about 30 seconds at most. Each failed
        /// round sets InternetNotAvailable and reports 1 through setLastErrorCode. On recovery it
        /// sets NoError, reports 0 and stops. After three failures the error code stays
        /// InternetNotAvailable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkInternet()
        {
            
            try
            {
                if (!InternetConnectionCheck()) //when internet connection is not there
                {
                    int connectiontries = 0;
                    int value = 1;
                    bool isInternetAvailable = false;
                    while (!isInternetAvailable && connectiontries < 3)
                    {
                        try
                        {
                            if (value == 1)
                                LastErrorCode = ErrorCode_Messages.InternetNotAvailable;

                            if (setLastErrorCode != null)
                                setLastErrorCode(value);

                            Thread.Sleep(10000);//sleep for 10 sec

                            isInternetAvailable = InternetConnectionCheck();//checks for internet connection

                            if (isInternetAvailable)
                            {
                                value = 0;
                                if (value == 0)
                                    LastErrorCode = ErrorCode_Messages.NoError;

                                if (setLastErrorCode != null)
                                    setLastErrorCode(value);

                                break;
                            }
                            connectiontries++;// counts the number of tries
                        }
                        catch (Exception exc)
                        {
                            m_objLogFile.LogError(CLASS_NAME, "checkInternet()  loop  ::", exc);// exception occurs
                        }
                    }
                }
            }
            catch (Exception exc)
            {

                m_objLogFile.LogError(CLASS_NAME, "checkInternet", exc);
            }
            

        }
        #endregion







    }
}

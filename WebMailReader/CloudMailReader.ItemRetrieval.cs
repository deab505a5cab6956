/*
 * Retrieval side of the cloud mail reader: it reads IMAP replies over an SSL stream and saves
 * message data to files. GetDownloadedString reads until the tagged OK arrives and either appends
 * the text to a file or hands it back in the params object. GetAllFolders sends LIST and parses
 * mailbox names. processFolderItems and GetMailList turn cached per-folder UID lists into Mail
 * objects through ProcessMAIL and raise mailFound. The methods share the m_folderList cache,
 * m_bStopProcess, LastErrorCode and the pause event, and an incremental scan has to connect and
 * download (DownloadSelectedFolderMails) before any cached mail can be processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Threading;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

using TORTEZA.MailExaminerCommon;
using Logger;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2.ICloudReader;

namespace TORTEZA.WebMailReader
{
    internal partial class CloudMailReader : TORTEZA.Reader.Reader2.ICloudReader.ICloudReader
    {
        //Pending to Handle
        #region Pending to Handle
        /// <summary>
        /// Method That Handles to Read the Downloaded String and response based on IMAP commands or Write the response into files.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetDownloadedString(ReceiveResponseParams param, out bool ReadMore)
        {
            string methodName = "[ GetDownloadedString1 ] ";
            byte[] buffer = null;
            string replyString = null;
            StreamWriter objsWriter = null;
            // Starts at -1 so a pass that skips the Read (stream no longer readable) falls into
            // the non-positive branch below and leaves the loop.
            int iReadBytesCount = -1;
            ReadMore = false;
            int bufferSize = 0;
            System.IO.FileInfo oFileInfo = null;
            StringBuilder stringBuilder = new StringBuilder();
            Exception e = null;
            try
            {
                // The result is ignored here, but the check may update LastErrorCode and
                // m_bInternetConnection, which the next two guards read.
                InternetConnectionCheck();

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return;
                }
                if (LastErrorCode == ErrorCode_Messages.NetworkNotAvaliable || LastErrorCode == ErrorCode_Messages.ServerNotResponding)
                    return;

                if (!m_bInternetConnection)
                    return;

                // One 1,024,000-byte buffer is reused for every read, and Array.Clear wipes it
                // between reads.
                bufferSize = 1024000;
                buffer = new byte[bufferSize];
                // Each pass does one Read and then decides whether the reply is complete, failed
                // or needs more data. The loop also ends when the stream stops being readable.
                while (param.ssl.CanRead)
                {
                    if (m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        break;
                    }
                    if (LastErrorCode == ErrorCode_Messages.NetworkNotAvaliable || LastErrorCode == ErrorCode_Messages.ServerNotResponding)
                    {
                        break;
                    }
                    if (param.ssl.CanRead)
                    {
                        // The connection is checked again before each blocking Read, so a dropped
                        // network ends the loop instead of waiting for the stream's read timeout.
                        if (!InternetConnectionCheck())
                        {
                            break;
                        }

                        iReadBytesCount = param.ssl.Read(buffer, 0, bufferSize);
                    }
                    // When the caller does not want to wait for a tagged OK, exactly one chunk is
                    // read and the loop ends. Whatever arrived in that chunk is discarded, because
                    // the append happens after this check.
                    if (!param.chkforOK_MSG)
                    {
                        break;
                    }
                    if (iReadBytesCount > 0)
                    {
                        // Code page 28591 (ISO-8859-1) maps every byte to exactly one char. The
                        // raw message bytes therefore pass through the string unchanged and are
                        // written back out with the same encoding.
                        replyString = Encoding.GetEncoding(28591).GetString(buffer, 0, iReadBytesCount);
                        stringBuilder.Append(replyString);

                        // The reply counts as finished only when the latest chunk ends in CRLF and
                        // the whole accumulated text holds the tagged completion. Testing the
                        // builder rather than the chunk catches a status line that was split
                        // across two reads.
                        if (!(replyString.EndsWith("\r\n", StringComparison.Ordinal) && IsTaggedOkComplete(stringBuilder.ToString())))
                        {
                            // Some servers end LIST without the exact tagged form that
                            // IsTaggedOkComplete expects, so for the LIST command alone these
                            // endings also end the read.
                            if (param.command.Equals("$ LIST \"\" \"*\"\r\n") && (replyString.Contains("$ OK LIST completed") || replyString.Contains("OK LIST completed\r\n")))
                            {
                                break;
                            }

                            // A tagged BAD or NO (matched case-insensitively for "$ no") marks the
                            // command as failed through param.result, which also keeps the text
                            // out of the file below.
                            if (replyString.Contains("$ BAD Invalid Arguments") || replyString.Contains("$ BAD ") || replyString.ToLower().Contains("$ no"))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "replyString ::  ", replyString);
                                param.result = false;
                                break;
                            }

                            //Handle the Gmail error Limit
                            //C: * BYE [OVERQUOTA] Account exceeded command or bandwidth limits
                            if ((replyString.Contains("BYE [OVERQUOTA] Account exceeded command or bandwidth limits")))
                            {
                                // An over-quota BYE leaves param.result set but clears
                                // isMailProper, so the partial text is returned in
                                // DownloadingString rather than written to the file.
                                m_objLogFile.LogError(CLASS_NAME, "replyString ::  ", replyString);
                                param.isMailProper = false;
                                break;
                            }
                            // A server-side system error also asks the caller to close the
                            // connection, on top of marking the mail bad.
                            if ((replyString.Contains("* BYE System Error") || replyString.Contains("NO System Error (Failure)")))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "replyString ::  ", replyString);
                                param.isForceFullyCloseConnection = true;
                                param.isMailProper = false;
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
                        // A zero-byte read on a live socket is retried.
                        // m_NumberOf_Zero_Bytes_occur is a field, so the count carries over
                        // between calls until it reaches DETECT_BAD_DATA_ATTEMPT_COUNT and is
                        // reset.
                        if (m_tcpClient.Connected && iReadBytesCount == 0)
                        {
                            m_NumberOf_Zero_Bytes_occur++;
                            if (m_NumberOf_Zero_Bytes_occur >= DETECT_BAD_DATA_ATTEMPT_COUNT)
                            {
                                m_NumberOf_Zero_Bytes_occur = 0;
                                m_objLogFile.LogError(CLASS_NAME, methodName + "[Mail Skip because of zero bytes read::]", "");
                                param.isMailProper = false;
                                break;
                            }
                        }
                        else
                        {
                            // A negative count (no read was done) or a closed socket ends the read
                            // with whatever has been gathered.
                            break;
                        }
                    }

                    // The whole buffer is cleared, not only the bytes just read.
                    Array.Clear(buffer, 0, buffer.Length);
                }

                // Only a clean, successful reply is written to a file. In every other case the
                // text goes back through param.DownloadingString, including BAD or NO replies,
                // quota errors and the single-chunk mode.
                if (param.bAppendDataTofile && param.isMailProper && param.result)
                {
                    // Each pattern starts with the ")" that closes the FETCH response, and
                    // LastIndexOf removes the last occurrence together with that ")". Only the
                    // first pattern that matches is removed, so the file keeps the message body
                    // and trailing status text is dropped.
                    if (stringBuilder.ToString().Contains(")$ OK Success")) stringBuilder.Remove(stringBuilder.ToString().LastIndexOf(")$ OK Success"), ")$ OK Success".Length);
                    else if (stringBuilder.ToString().Contains(")\r\n$ OK Success")) stringBuilder.Remove(stringBuilder.ToString().LastIndexOf(")\r\n$ OK Success"), ")\r\n$ OK Success".Length);
                    else if (stringBuilder.ToString().Contains(")\r\n$ OK UID FETCH completed")) stringBuilder.Remove(stringBuilder.ToString().LastIndexOf(")\r\n$ OK UID FETCH completed"), ")\r\n$ OK UID FETCH completed".Length);

                    // 11 is the length of "[THROTTLED]", so only the tag itself is cut out of its
                    // last occurrence.
                    if (stringBuilder.ToString().Contains("[THROTTLED]")) stringBuilder.Remove(stringBuilder.ToString().LastIndexOf("[THROTTLED]"), 11);
                    try
                    {
                        // The file's folder is created if needed. A failure here is only logged,
                        // and the StreamWriter below then throws into the outer catch.
                        oFileInfo = new FileInfo(param.fileName);
                        if (!oFileInfo.Directory.Exists)
                            Directory.CreateDirectory(oFileInfo.Directory.FullName);
                    }
                    catch (Exception oex)
                    {
                        e = oex;
                        m_objLogFile.LogError(CLASS_NAME, methodName + "[while creating the directory at temporary]", e);
                    }
                    // append is true, so repeated calls for one message (for example several
                    // chunks) add to the same file instead of replacing it.
                    objsWriter = new StreamWriter(param.fileName, true, Encoding.GetEncoding(28591));
                    objsWriter.Write(stringBuilder.ToString());
                    objsWriter.Flush();
                    objsWriter.BaseStream.Flush();
                    objsWriter.Close();
                    objsWriter.Dispose();
                    oFileInfo = null;
                    objsWriter = null;
                    // The GC is forced once the managed heap goes over 500 MB, because large
                    // message bodies pass through the builder and the string copies made from it.
                    if (System.GC.GetTotalMemory(false) / (1024L * 1024L) > 500) GC.Collect();
                }
                else
                {
                    param.DownloadingString = stringBuilder.ToString();
                }
            }
            catch (Exception err)
            {
                e = err;
                m_objLogFile.LogError(CLASS_NAME, methodName, e);
                buffer = null;
                // Any exception marks the command as failed and sets RetryDownloading so the
                // caller can run the download again.
                param.result = false;
                ReadMore = false;
                param.RetryDownloading = true;
            }
            finally
            {
                stringBuilder = null;
                buffer = null;
                replyString = null;
                objsWriter = null;
            }
        }

        /// <summary>
        /// Picks the throttle value for the current time. The first entry in m_ThrottleValueList
        /// whose StartTime to EndTime window (both ends inclusive) contains now wins, and otherwise
        /// a computed default is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetThrottleValue()
        {
            int entryValue = 0;
            bool isMatchFound = false;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " GetThrottleValue In GetThrottleValue Method.");
                // An empty or null list goes straight to CalculateThrottleValue(0, 0), the same as
                // a list with no matching window.
                if (m_ThrottleValueList != null && m_ThrottleValueList.Count > 0)
                {
                    foreach (ThrottleEntry entry in m_ThrottleValueList)
                    {
                        // Entries are scanned in list order, so where windows overlap the earlier
                        // entry takes precedence.
                        if (entry.StartTime <= System.DateTime.Now && System.DateTime.Now <= entry.EndTime)
                        {
                            entryValue = entry.ThrottleValue;
                            isMatchFound = true;
                            break;
                        }
                    }

                    if (!isMatchFound)
                        entryValue = CalculateThrottleValue(0, 0);
                }
                else
                {
                    entryValue = CalculateThrottleValue(0, 0);
                }

            }
            catch (Exception ex)
            {
                // On an exception the value assigned so far is returned, which is 0 if the failure
                // came before any assignment.
                m_objLogFile.LogError(CLASS_NAME, "GetThrottleValue", ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " GetThrottleValue Out GetThrottleValue Method.");
            return entryValue;
        }
        #endregion

        //Modified UTF7 Converter
        #region Modified UTF7 Converter
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string FromModifiedUTF7String(string str)
        {
            // Decodes an IMAP modified UTF-7 mailbox name. A name with no '&' is returned as it
            // is, and a stop request returns null after setting LastErrorCode.
            if (!str.Contains("&"))
            {
                return str;
            }
            if (m_bStopProcess)
            {
                LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                return null;
            }

            // Modified UTF-7 text is pure ASCII, so each byte is one character. Plain characters
            // are copied and '&' sequences are decoded.
            byte[] buf = Encoding.ASCII.GetBytes(str);
            StringBuilder res = new StringBuilder();

            int pos = 0;
            while (pos < buf.Length)
            {
                if (buf[pos] != '&')
                {
                    res.Append((char)buf[pos]);
                }
                else
                {
                    // A '&' as the last character has nothing after it to decode, so it is
                    // rejected as a FormatException.
                    if (buf.Length <= ++pos) throw new FormatException("incorrect form");
                    // "&-" is the escape for a literal '&'.
                    if (buf[pos] == '-')
                    {
                        res.Append('&');
                    }
                    else
                    {
                        // Collects the base64 run up to the closing '-'. If no '-' follows, the
                        // rest of the string is taken as the run.
                        StringBuilder sb = new StringBuilder();
                        for (; pos < buf.Length; pos++)
                        {
                            if (buf[pos] == '-') break;
                            sb.Append((char)buf[pos]);
                        }
                        // The run holds UTF-16 big-endian code units in base64 form, which
                        // FromModifiedUTF7 decodes.
                        res.Append(FromModifiedUTF7(sb.ToString()));
                    }
                }
                // This steps past the '-' that closed the run (or the '-' of "&-"), or past the
                // plain character just copied.
                pos++;
            }

            return res.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FromModifiedUTF7(string str)
        {
            // The base64 run is decoded to bytes, and the bytes are read as UTF-16 big-endian to
            // get the characters.
            return Encoding.BigEndianUnicode.GetString(FromModifiedBase64(str));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] FromModifiedBase64(string str)
        {
            // Modified base64 writes ',' where standard base64 has '/', so the swap is undone
            // before Convert is called.
            str = str.Replace(',', '/');
            // Subtraction binds tighter than '&', so this is (4 - length) & 3, the number of '='
            // needed to reach a multiple of four. A 6-character run gives 2 pads, a 7-character
            // run gives 1 and an 8-character run gives 0.
            int missingpads = 4 - str.Length & 3;
            if (missingpads == 4) return Convert.FromBase64String(str);
            // A length of 4n+1 cannot come from any valid base64, because a single leftover
            // character carries fewer than 8 bits.
            if (missingpads == 3) throw new FormatException("incorrect form");
            return Convert.FromBase64String(str + new string('=', missingpads));
        }
        #endregion

        //IMPLMENTATION OF ICloudReader INTERFACE
        #region  IMPLMENTATION OF ICloudReader INTERFACE

        //Validated
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllFolders(SslStream ssl, ref List<string> mailBoxList)
        {
            // Sends LIST "" "*" once and adds one name per mailbox to mailBoxList. The reply is
            // split on the word LIST and each piece is parsed according to the delimiter format it
            // uses. An error in one piece is logged and the rest are still parsed.
            String methodName = " [ GetAllMailBoxes ] ";
            string[] responseCollection = null;
            string mailFolder = null;
            string encodedMailBoxName = null;
            ReceiveResponseParams param = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " GetAllFolders In GetAllFolders method.");

                if (m_bStopProcess)
                    return;

                param = new ReceiveResponseParams();
                param.command = "$ LIST \"\" \"*\"\r\n";
                param.ssl = ssl;
                // The reply is returned as a string rather than written to a file, so
                // receiveResponse gives back the gathered LIST text.
                param.bAppendDataTofile = false;
                mailFolder = receiveResponse(param);
                // The completion wording differs between servers, so each known trailing status
                // form is stripped before splitting, so that none of them ends up in the last
                // mailbox name.
                if (mailFolder.Contains("$ OK Success")) mailFolder = mailFolder.Replace("$ OK Success", "").Trim();
                if (mailFolder.EndsWith("[THROTTLED]")) mailFolder = mailFolder.Replace("[THROTTLED]", "").Trim();
                if (mailFolder.EndsWith("$ OK LIST completed")) mailFolder = mailFolder.Replace("$ OK LIST completed", "").Trim();
                if (mailFolder.EndsWith("OK LIST completed\r\n")) mailFolder = mailFolder.Replace("OK LIST completed\r\n", "").Trim();
                if (mailFolder.EndsWith("\r\n$ OK Completed\r\n")) mailFolder = mailFolder.Replace("\r\n$ OK Completed\r\n", "").Trim();
                if (mailFolder.EndsWith("$ OK List completed.\r\n")) mailFolder = mailFolder.Replace("$ OK List completed.\r\n", "").Trim();
                mailFolder = mailFolder.Trim();
                // Splitting on the plain word "LIST" leaves one piece per untagged "* LIST" line.
                // The first piece is usually just "*", which is skipped later.
                responseCollection = Regex.Split(mailFolder, "LIST");

                foreach (string s in responseCollection)
                {
                    try
                    {
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                            break;
                        }
                        encodedMailBoxName = null;
                        // Pieces with a quoted "/" delimiter carry the name after the delimiter.
                        // For example, ` (\HasNoChildren) "/" "INBOX"\r\n*` becomes INBOX once the
                        // quote, star and trailing-quote trimming below is done.
                        if (s.Contains("\"/\""))
                        {
                            encodedMailBoxName = s.Substring(s.IndexOf("\"/\""));
                            encodedMailBoxName = encodedMailBoxName.Replace("\"/\"", "").Trim();
                            encodedMailBoxName = encodedMailBoxName.TrimEnd('*').Trim();
                            encodedMailBoxName = encodedMailBoxName.TrimStart('"');
                            // A trailing "[" is cut because splitting on "LIST" can leave part of
                            // a following line, such as a bracketed status code, on the end of the
                            // last name.
                            if (encodedMailBoxName.EndsWith("[")) encodedMailBoxName = encodedMailBoxName.Remove(encodedMailBoxName.LastIndexOf("["), 1).Trim();
                            if (encodedMailBoxName.Contains("$ OK")) encodedMailBoxName = encodedMailBoxName.Replace("$ OK", "").Trim();
                            if (encodedMailBoxName.EndsWith("\""))
                            {
                                int index = encodedMailBoxName.LastIndexOf("\"");
                                encodedMailBoxName = encodedMailBoxName.Substring(0, index);
                            }
                            // Unless all mail is wanted, the folder flagged exactly " (\All
                            // \HasNoChildren) " is skipped, so the all-mail view does not
                            // duplicate messages that are also in the other folders.
                            if (!m_downLoadParams.IsDownloadAll_MAIL)
                            {
                                String strFolderType = null;
                                strFolderType = s.Substring(0, s.IndexOf("\"/\""));
                                if (" (\\All \\HasNoChildren) " == strFolderType)
                                    continue;
                            }

                            mailBoxList.Add(encodedMailBoxName);
                        }
                        else
                        {
                            // Pieces without a "/" delimiter use another layout. The name is taken
                            // as the text before the first quote-any-character-quote match, which
                            // is treated as the delimiter.
                            encodedMailBoxName = s;
                            if (encodedMailBoxName.Equals("*") || encodedMailBoxName.Equals("* ")) continue;
                            encodedMailBoxName = encodedMailBoxName.TrimEnd('*');
                            // "\".\"" is a regex, so "." matches any single delimiter character
                            // between quotes, not only a literal dot.
                            string[] responseCollection1 = Regex.Split(encodedMailBoxName, "\".\"");
                            encodedMailBoxName = responseCollection1[0];
                            if (encodedMailBoxName.EndsWith("\r\n$")) encodedMailBoxName = encodedMailBoxName.Replace("\r\n$", "");
                            encodedMailBoxName = encodedMailBoxName.Replace("\r\n", "");
                            encodedMailBoxName = encodedMailBoxName.Trim();
                            if (encodedMailBoxName.EndsWith("*")) encodedMailBoxName = encodedMailBoxName.TrimEnd('*');

                            //Skip the NO INFERIORS path
                            if (encodedMailBoxName.Contains("(\\Noinferiors \\HasNoChildren) \"\\\\\""))
                            {
                                encodedMailBoxName = encodedMailBoxName.Replace("(\\Noinferiors \\HasNoChildren) \"\\\\\"", "");
                            }

                            // The trims are done in turn to peel off a quote, then a backslash,
                            // then a quote again, then spaces. Each Trim only removes characters
                            // at the two ends of the name.
                            encodedMailBoxName = encodedMailBoxName.Trim('"');
                            encodedMailBoxName = encodedMailBoxName.Trim('\\');
                            encodedMailBoxName = encodedMailBoxName.Trim('"');
                            encodedMailBoxName = encodedMailBoxName.Trim();
                            mailBoxList.Add(encodedMailBoxName);
                        }
                    }
                    catch (Exception err)
                    {
                        // A parse failure in one piece is logged and the loop goes on, so one
                        // malformed LIST line does not lose the other folders.
                        m_objLogFile.LogError(CLASS_NAME, methodName + "::foreach :: ", err);
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, e);
            }
            responseCollection = null;
            mailFolder = null;
            param = null;

            m_objLogFile.LogInformation(CLASS_NAME + " GetAllFolders Out GetAllFolders method.");
        }
        #endregion

        //Not Required
        #region Not Required
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AppointmentItem GetCalendar(GetParams p_objGetParams, AppointmentID p_objCalendarID)
        {
            // The calendar, contact, distribution list, journal, note and task methods in this
            // region all throw NotSupportedException. Only folder and mail retrieval have bodies
            // here.
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetCalendarList(GetParams p_objGetParams, AppointmentID[] p_objCalendarIDs)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContactItem GetContact(GetParams p_objGetParams, ContactID p_objContactID)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetContactList(GetParams p_objGetParams, ContactID[] p_objContactIDs)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetDistributionItemsList(GetParams p_objGetParams, DistributionListID[] p_objMailId)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DistListItem GetDistributionList(GetParams p_objGetParams, DistributionListID p_objDistributionListID)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetFolderItems(GetParams p_objGetParams, FolderID p_objFolderIds)
        {
            // Processes every mail of a folder and returns how many were delivered through
            // mailFound.
            return processFolderItems(p_objGetParams, p_objFolderIds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint processFolderItems(GetParams p_objGetParams, FolderID p_objFolderIds)
        {
            uint itemCount = 0;
            MailID _objMailId = null;

            Mail _objMail = null;
            ClsFolderCompletion objFolderCompletion = null;
            try
            {
                objFolderCompletion = new ClsFolderCompletion();
                // An incremental scan connects and downloads the folder's mails itself, and
                // itemCount stays 0 for it. Any other scan walks the UIDs already cached in
                // m_folderList and builds a Mail for each.
                if (m_downLoadParams.m_objScanType == ScanType.Incremental)
                {
                    DownloadSelectedFolderMails(p_objFolderIds, p_objGetParams);
                }
                else
                {
                    if (m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return itemCount;
                    }
                    if (m_folderList.ContainsKey(p_objFolderIds.m_strFolderID))
                    {
                        // A folder that is known but has no mail list returns 0 without raising
                        // the completion event.
                        if (m_folderList[p_objFolderIds.m_strFolderID].MailList == null)
                            return 0;
                        foreach (string uid in m_folderList[p_objFolderIds.m_strFolderID].MailList.Keys)
                        {
                            if (m_bStopProcess)
                            {
                                break;
                            }
                            _objMailId = null;
                            // Each cached key is turned back into a MailID, and ProcessMAIL uses
                            // it to find the saved message file.
                            _objMailId = MailID.GetMailIDObject(uid);
                            _objMail = ProcessMAIL(p_objGetParams, _objMailId);
                            // Only mails that were built and actually delivered to a listener are
                            // counted. With no mailFound subscriber, mails are still built but not
                            // counted.
                            if (_objMail != null && mailFound != null)
                            {
                                mailFound(_objMail);
                                itemCount++;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ProcessMail] ", e);
            }
            finally
            {
                // When paused, the event is set and then reset at once. This releases any thread
                // waiting on it and leaves it unsignalled for the next wait.
                if (m_bPauseProcess)
                {
                    if (m_StopingEvent == null)
                        m_StopingEvent = new ManualResetEvent(false);
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }
            }
            _objMail = null;
            _objMailId = null;
            // The completion event is raised only when LastErrorCode reads DownloadCompleted, so
            // stopped or failed folders get no completion.
            objFolderCompletion.m_objFolderID = p_objFolderIds;
            objFolderCompletion.m_uiFolderItemsCnt = itemCount;
            if (m_downLoadParams.m_objScanType == ScanType.Incremental)
            {
                if (LastErrorCode == ErrorCode_Messages.DownloadCompleted)
                {
                    if (folderItemsCompletion != null)
                        folderItemsCompletion(objFolderCompletion);
                    // After a completed incremental download the cached UID list is cleared unless
                    // server mails are to be deleted, which keeps it for that step. The entry is
                    // then marked "COMPLETED".
                    if (!m_downLoadParams.IsDeleteTheServerMails)
                        if (m_folderList[p_objFolderIds.m_strFolderID].MailList != null)
                            m_folderList[p_objFolderIds.m_strFolderID].MailList.Clear();
                    // The "COMPLETED" sentinel makes a later DownloadSelectedFolderMails for this
                    // folder return at once with DownloadCompleted.
                    m_folderList[p_objFolderIds.m_strFolderID].LastDownloadedUID = "COMPLETED";
                }
            }
            else
            {
                if (LastErrorCode == ErrorCode_Messages.DownloadCompleted)
                {
                    if (folderItemsCompletion != null)
                        folderItemsCompletion(objFolderCompletion);
                }
            }
            return itemCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DownloadSelectedFolderMails(FolderID p_objFolderID, GetParams p_objGetParams)
        {
            SslStream sslStream = null;
            FolderContainEntry folderContain = null;
            string folderPath = string.Empty;
            string uid = string.Empty;
            string mailBoxName = string.Empty;
            CloudGetParams objCloudGetParam = null;
            bool disconnected = false;
            bool isAuthenticated = false;
            bool isValidFolder = false;
            bool isFailed = false;
            try
            {
                m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as : :: Other");
                // LastErrorCode starts as Other, so the finally block sees a neutral code unless a
                // step below sets a specific one.
                LastErrorCode = ErrorCode_Messages.Other;

                if (m_bStopProcess)
                {
                    m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as ::: ErrorCode_Messages.DownloadingStopExplicitly");

                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }
                // Without a network the method returns at once, but the finally block still runs
                // and, because disconnected is set, tries checkForConnection.
                if (!InternetConnectionCheck())
                {
                    m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as ::: ErrorCode_Messages.NetworkNorAvaliable");

                    LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;
                    disconnected = true;
                    return false;
                }

                // A null GetParams stays null and skips the copy. A GetParams of any other type
                // throws InvalidCastException, which the catch records through isFailed.
                objCloudGetParam = (CloudGetParams)p_objGetParams;

                if (objCloudGetParam != null)
                {
                    m_downLoadParams.FromFilterDate = objCloudGetParam.FromFilterDate;
                    m_downLoadParams.ToFilterDate = objCloudGetParam.ToFilterDate;
                    m_downLoadParams.IsUseTimeSloatThrottleList = objCloudGetParam.IsUseTimeSloatThrottleList;
                    m_downLoadParams.ThrottleValueList = objCloudGetParam.ThrottleValueList;
                    m_downLoadParams.DownloadOnlyHeaders = objCloudGetParam.DownloadOnlyHeaders;
                    m_downLoadParams.IsDeleteTheServerMails = objCloudGetParam.IsDeleteTheServerMails;
                    // Throttling is recalculated right after the throttle list and time-slot flag
                    // are copied, so it uses the new settings.
                    CalcualteThrottling();
                }

                CreateTcpClient(1);// PortNumber = 1 - normal

                // When isUse_Max_Value is set, the socket receive timeout is 60 s. Otherwise
                // RECEIVE_tIMEOUT is used. The SSL stream's own read timeout is 120 s.
                if (isUse_Max_Value)
                    m_tcpClient.ReceiveTimeout = 60000;
                else
                    m_tcpClient.ReceiveTimeout = RECEIVE_tIMEOUT;
                sslStream = new SslStream(m_tcpClient.GetStream());
                sslStream.ReadTimeout = 120000;

                // On a successful login the stream is also kept in sslGlobalStream, so other
                // methods reuse this session.
                if (AuthenticateAndLogin(ref sslStream))
                {
                    isAuthenticated = true;
                    sslGlobalStream = sslStream;
                }
                if (isAuthenticated)
                {
                    folderContain = m_folderList[p_objFolderID.m_strFolderID];
                    mailBoxName = folderContain.DownloadFolderName;
                    uid = folderContain.LastDownloadedUID;
                    folderPath = folderContain.foder.m_folderPath;
                    // An empty LastDownloadedUID means the folder has no resume point. Any other
                    // value is passed on as the UID to continue from.
                    if (uid == null || uid.Length == 0)
                        isValidFolder = false;
                    else
                        isValidFolder = true;

                    // A folder already marked "COMPLETED" by processFolderItems is not downloaded
                    // again.
                    if (isValidFolder && uid == "COMPLETED")
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                        return true;
                    }

                    if (m_bStopProcess)
                    {
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as : :: DownloadingStopExplicitly");

                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return false;
                    }
                    DownloadFolderMails(mailBoxName, sslStream, p_objFolderID, isValidFolder, uid, folderPath);
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError(CLASS_NAME, "DownloadSelectedFolderMails", e);
                isFailed = true;
            }
            finally
            {
                m_objLogFile.LogInformation("In Finally DownloadSelectedFolderMails");
                // A dropped socket, a failed login or a stream that can no longer read or write
                // marks the session as disconnected.
                if (m_tcpClient != null && (!m_tcpClient.Connected || !isAuthenticated || !sslStream.CanRead || !sslStream.CanWrite))
                {
                    m_objLogFile.LogInformation("tcpClient.Connected :" + m_tcpClient.Connected + " Authenticated:" + isAuthenticated + " sslstream.CanRead:" + (sslStream != null && sslStream.CanRead) + " sslstream.CanWrite  : " + (sslStream != null && sslStream.CanWrite));
                    m_objLogFile.LogInformation("disconnected");
                    disconnected = true;
                }

                if (LastErrorCode != ErrorCode_Messages.AuthenticationFailed || LastErrorCode != ErrorCode_Messages.ServerNotResponding || m_bInternetConnection)
                {
                    // A disconnected session is re-established through checkForConnection.
                    // Otherwise the code becomes DownloadCompleted if the run was neither stopped
                    // nor failed, or DownloadingStopExplicitly if a stop was requested.
                    if (disconnected)
                        checkForConnection(ref m_tcpClient, ref sslStream, false);
                    else if (!m_bStopProcess && !isFailed)
                    {
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as : :: DownloadCompleted");
                        LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                    }
                    else if (m_bStopProcess)
                    {
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as : :: DownloadingStopExplicitly");
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    }
                }
                // The pause event is pulsed here too, as in the other retrieval methods.
                if (m_bPauseProcess)
                {
                    if (m_StopingEvent == null)
                        m_StopingEvent = new ManualResetEvent(false);
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }
            }
            // Callers read the outcome from LastErrorCode. This return value is true after a
            // normal end and also after a caught exception.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JournalItem GetJournal(GetParams p_objGetParams, JournalID p_objJournalID)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetJournalList(GetParams p_objGetParams, JournalID[] p_objJournalIDs)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Mail GetMail(GetParams p_objGetParams, MailID p_objMailId)
        {
            // Builds one Mail from the saved message file. It returns null when stopped, when the
            // folder or UID is not cached, or when no file is recorded.
            return ProcessMAIL(p_objGetParams, p_objMailId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mail ProcessMAIL(GetParams p_objGetParams, MailID p_objMailId)
        {
            Mail _objMail = null;
            string uid = null;
            string mailFilePath = null;
            MailManipulator objMailManipulator = null;
            AttachFilterOptions objAttachFilters = null;
            bool properlyDownloaded = false;
            string p_original_muid = null;
            try
            {
                if (m_bStopProcess)
                    return null;

                // Attachment filters are optional. With null GetParams they stay null and are
                // passed on as null.
                if (p_objGetParams != null)
                    objAttachFilters = p_objGetParams.AttachFilter;

               
                // The UID is the key into the folder's MailList, and the entry found there gives
                // the file path, whether the download was complete, and the server's mail UID.
                uid = p_objMailId.GetUniqueID();
                if (m_folderList.ContainsKey(p_objMailId.m_objFolderID.m_strFolderID))
                {
                    if (m_folderList[p_objMailId.m_objFolderID.m_strFolderID].MailList.ContainsKey(uid))
                    {
                        mailFilePath = m_folderList[p_objMailId.m_objFolderID.m_strFolderID].MailList[uid].EmlFileName;
                        properlyDownloaded = m_folderList[p_objMailId.m_objFolderID.m_strFolderID].MailList[uid].IsproperDownloaded;                       
                        p_original_muid = m_folderList[p_objMailId.m_objFolderID.m_strFolderID].MailList[uid].Mail_Uid;                        
                        // A cached UID with no file path means there is nothing on disk to parse.
                        if (String.IsNullOrEmpty(mailFilePath))
                            return null;

                        objMailManipulator = new MailManipulator();
                        // The MailManipulator reports each attachment through eGetAttachment, and
                        // the Mail it builds already carries this MailID and is typed as a plain
                        // message.
                        objMailManipulator.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);
                        objMailManipulator.m_objMail = new Mail();
                        objMailManipulator.m_objMail.m_objMailID = p_objMailId;
                        objMailManipulator.m_objMail.m_objIPMClassType = IPMClassType.MESSAGE;

                        // The read flag is taken from the text after the last '-' in the mail ID.
                        // "1234-1" is marked read, and "1234-0" or any other suffix is marked
                        // unread. An ID with no '-' leaves UnRead unchanged.
                        int idxread = -1;
                        if (p_objMailId.m_strMailID.Contains("-")) idxread = p_objMailId.m_strMailID.LastIndexOf("-");
                        if (idxread != -1)
                        {
                            String readstatus = p_objMailId.m_strMailID.Substring(idxread + 1).Trim();
                            if (readstatus.Equals("1"))
                            {
                                objMailManipulator.m_objMail.UnRead = false;
                            }
                            else
                            {
                                objMailManipulator.m_objMail.UnRead = true;
                            }
                            readstatus = null;

                        }
                        // Sending the mail_UID to user level via ProcessMail
                        bool retry_session = false;
                        // ProcessMail parses the saved file with the folder's path. The original
                        // mail UID and the download-complete flag are passed so the result can be
                        // tied back to the server copy. retry_session is received but not used
                        // further in this method.
                        _objMail = ProcessMail(mailFilePath, m_folderList[p_objMailId.m_objFolderID.m_strFolderID].foder.m_folderPath, p_objMailId, false, objAttachFilters, false, objMailManipulator, out retry_session, properlyDownloaded, p_original_muid);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and null is returned, so one bad message does not stop the
                // callers' loops.
                m_objLogFile.LogError(CLASS_NAME, " [ProcessMail] ", e);
            }
            finally
            {
                if (m_bPauseProcess)
                {
                    if (m_StopingEvent == null)
                        m_StopingEvent = new ManualResetEvent(false);
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }
            }
            uid = null;
            mailFilePath = null;
            objMailManipulator = null;
            objAttachFilters = null;
            return _objMail;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetMailList(GetParams p_objGetParams, MailID[] p_objMailId)
        {
            // Processes the given MailIDs in order and returns the number delivered through
            // mailFound. It stops early on a stop request.
            uint itemCount = 0;
            Mail _objMail = null;

            foreach (MailID mailId in p_objMailId)
            {
                if (m_bStopProcess)
                {
                    break;
                }
                _objMail = ProcessMAIL(p_objGetParams, mailId);
                // A mail is counted only if it was built and a listener received it, so the count
                // can be smaller than the number of IDs.
                if (mailFound != null && _objMail != null)
                {
                    itemCount++;
                    mailFound(_objMail);
                }
            }
            // The pause event is pulsed once after the whole list, not for each mail.
            if (m_bPauseProcess)
            {
                if (m_StopingEvent == null)
                    m_StopingEvent = new ManualResetEvent(false);
                m_StopingEvent.Set();
                m_StopingEvent.Reset();
            }
            return itemCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NoteItem GetNote(GetParams p_objGetParams, NoteID p_objNoteID)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetNoteList(GetParams p_objGetParams, NoteID[] p_objNotesIDs)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskItem GetTask(GetParams p_objGetParams, TaskID p_objTaskID)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetTaskList(GetParams p_objGetParams, TaskID[] p_objTaskIDs)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}

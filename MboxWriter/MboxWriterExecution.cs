/*
 * Exports mail items into mbox files on disk, one .mbox file per folder under the destination
 * directory. AddFolder and AddItem turn a folder's path and name into a sanitised directory and
 * file path, shortening it when it grows too long, and then open that file through createMboxFile.
 * The open file is held in the shared oMBoxFile and oSW fields. Each mail is written as a "From "
 * separator line followed by its MIME text, which is either rebuilt from the mail's fields with
 * Chilkat or loaded from an existing EML file. Errors are logged rather than thrown, and the
 * outcome of each item is reported through RaiseOnExportSuccess or RaiseOnExportFailure.
 */
using System;
using System.Text;

// SysWriterCommon namespace carry the common menthods across the wriers
using TORTEZA.Writer.SysWriterCommon;
using TORTEZA.Writer;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Collections;

namespace TORTEZA.MboxWriter
{
    internal class MboxWriterExecution : MboxWriter
    {
        //Variable declaration start

        private string m_DestinationFolder = string.Empty;
        long m_Size;
        bool m_IsHTML;
        /// <summary>
        /// Every catch block in the class logs through this one logger, always passing
        /// "SysFolderHierarchyView" as the first argument.
        /// </summary>
        Logger.ExceptionLogger m_LogFileObj = new Logger.ExceptionLogger("SysFolderHierarchyView");
        Hashtable m_CreatedFolders = new Hashtable();
        /// <summary>
        /// Created once per instance in the constructor and handed out by GetWriterID, so each
        /// writer instance reports its own identifier.
        /// </summary>
        private Guid m_guid;
        /// <summary>
        /// Decides whether the one-argument createMboxFile truncates an existing file (create) or
        /// adds to its end (append).
        /// </summary>
        Mode m_Mode;

        //Variable declaration end

        //Constructor start

        public MboxWriterExecution(CreateWriterParams p_objCreateParam)
        {
            // Any exception is only logged. The assignments after the failing line are then
            // skipped, so those fields keep their default values and m_guid is never assigned.
            try
            {
                // For example, a p_strPath of "C:\out\mail.mbox" gives the destination folder
                // "C:\out".
                m_DestinationFolder = Path.GetDirectoryName(p_objCreateParam.p_strPath);
                m_Mode = p_objCreateParam.objMode;
                m_Size = p_objCreateParam.SizeLimit;
                m_IsHTML = p_objCreateParam.IsHtml;
                m_guid = Guid.NewGuid();
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "MboxWriter (constructor)", objExp.Message);
            }
        }

        //Constructor end

        //New method equal to Initialize for creating mbox file

        private void createMboxFile(string p_FilePath)
        {
            // If the managed FileStream cannot be opened, for example because the path is too
            // long, the catch below retries through a native handle.
            try
            {
                // Closes the previously opened mbox stream before opening the next one, so only
                // one folder file is held open at a time. oSW is replaced further down instead of
                // being closed here.
                SaveMBox();
                if (m_Mode == Mode.create)
                {
                    // FileMode.Create truncates a file that already exists, so earlier content is
                    // lost in create mode.
                    oMBoxFile = new FileStream(p_FilePath, FileMode.Create);
                }
                if (m_Mode == Mode.append)
                {
                    // FileMode.Append requires write-only access and positions the stream at the
                    // end of the file.
                    oMBoxFile = new FileStream(p_FilePath, FileMode.Append, FileAccess.Write);
                }
                // All message writes in this class go through oSW, which wraps whichever stream
                // was opened last.
                oSW = new BinaryWriter(oMBoxFile);
            }
            catch (Exception ex)
            {
                // Retries the open through the native CreateFile call with the "\\?\" prefix,
                // which lifts the usual Win32 path-length limit. OpenAlways keeps the existing
                // content in append mode, and CreateAlways truncates the file in create mode,
                // mirroring the FileMode choice above.
                try
                {
                    // Long path fallback through a native file handle
                    String strFilePath = "\\\\?\\" + p_FilePath;
                    SafeFileHandle handle = FilePathCreation.CreateFile(
                        strFilePath,
                        FilePathCreation.EFileAccess.GenericWrite,
                        FilePathCreation.EFileShare.None,
                        IntPtr.Zero,
                        m_Mode == Mode.append ? FilePathCreation.ECreationDisposition.OpenAlways : FilePathCreation.ECreationDisposition.CreateAlways,
                        default(FilePathCreation.EFileAttributes),
                        IntPtr.Zero);

                    // Hack to get around the problem of verifier tool throwing there
                    // are "unused results" from CreateFile(), above.
                    int x = Marshal.GetLastWin32Error();
                    // When the handle is invalid, the failure is only logged and the writer fields
                    // are left as they were.
                    if (handle.IsInvalid)
                    {
                        m_LogFileObj.LogError("SysFolderHierarchyView", "createMboxFile", "File handle is invalid.");
                    }
                    else
                    {
                        if (m_Mode == Mode.create)
                        {
                            // CreateAlways has already emptied the file, so writing can start at
                            // position 0.
                            oMBoxFile = new FileStream(handle, FileAccess.Write);
                        }
                        if (m_Mode == Mode.append)
                        {
                            oMBoxFile = new FileStream(handle, FileAccess.Write);
                            // A FileStream built from a handle starts at position 0, so append
                            // mode must seek to the end explicitly or it would overwrite existing
                            // messages.
                            oMBoxFile.Seek(0, SeekOrigin.End);
                        }
                        oSW = new BinaryWriter(oMBoxFile);
                    }
                }
                catch (Exception exc)
                {
                    m_LogFileObj.LogError("SysFolderHierarchyView", "createMboxFile", exc.Message);
                }
            }
        }


        /// <summary>
        /// /This method adds the folder directory before adding any items
        /// </summary>
        /// <param name="p_objFolder"></param>
        public override bool AddFolder(SysMessagingItems.Folder p_objFolder)
        {
            // Stays false only for a null folder or an exception thrown outside the inner try
            // blocks. A failed file open inside createMboxFile is logged there and does not change
            // the result.
            bool blnStatus = false;

            string f_File = string.Empty;
            try
            {
                if (p_objFolder != null)
                {
                    // Define the path we need to write at
                    string strDataFilePath = m_DestinationFolder + System.IO.Path.DirectorySeparatorChar + p_objFolder.m_folderPath.TrimStart('\\');

                    //Remove Invalid File Name Chars            
                    if (!string.IsNullOrEmpty(p_objFolder.m_strFolderName))
                    {
                        // Changes the caller's folder object itself, so later calls such as
                        // AddItem see the sanitised name.
                        p_objFolder.m_strFolderName = RemoveInvalidCharsFromFileName(p_objFolder.m_strFolderName);
                    }
                    else
                    {
                        // An empty or null folder name is replaced, so the name is non-empty from
                        // this point on.
                        p_objFolder.m_strFolderName = "LongPathMailStore";
                    }

                    // Long Path Support
                    if (strDataFilePath.Length > 258)
                    {
                        if (!string.IsNullOrEmpty(p_objFolder.m_strFolderName))
                        {
                            if (p_objFolder.m_strFolderName.Length > 64)
                            {
                                // For example, a 70-character name becomes its first 20 characters
                                // followed by "LongPathFile", which is 32 characters in all.
                                p_objFolder.m_strFolderName = p_objFolder.m_strFolderName.Substring(0, 20) + "LongPathFile";
                                strDataFilePath = m_DestinationFolder + "\\LongPathMailsFolder\\" + p_objFolder.m_strFolderName;
                            }
                        }
                        else
                        {
                            strDataFilePath = m_DestinationFolder + "\\LongPathMailsFolder\\" + "LongPathMailStore";
                        }
                    }

                    try
                    {
                        // A failure to create the directory is logged, and execution goes on to
                        // the file open, which reports its own failure.
                        if (!System.IO.Directory.Exists(strDataFilePath))
                        {
                            System.IO.Directory.CreateDirectory(strDataFilePath);
                        }
                    }
                    catch (Exception exc)
                    {
                        m_LogFileObj.LogError("SysFolderHierarchyView", "AddFolder", exc.Message);
                    }

                    // Applies the same 64-character cap to paths at or under the length threshold,
                    // so the file name part never exceeds 64 characters.
                    if (p_objFolder.m_strFolderName.Length > 64)
                    {
                        p_objFolder.m_strFolderName = p_objFolder.m_strFolderName.Substring(0, 20) + "LongPathFile";
                    }

                    f_File = string.Empty;
                    // TrimEnd prevents a doubled separator when the directory path already ends in
                    // a backslash.
                    f_File = strDataFilePath.TrimEnd('\\') + System.IO.Path.DirectorySeparatorChar + p_objFolder.m_strFolderName + ".mbox";

                    // A new file is opened according to m_Mode. For an existing file, the
                    // two-argument overload opens it for appending only when no stream is
                    // currently held; otherwise it keeps the stream that is already open.
                    if (!File.Exists(f_File))
                    {
                        createMboxFile(f_File);
                    }
                    else
                    {
                        createMboxFile(f_File, true);
                    }

                    // Reported as success once the path handling is done, because createMboxFile
                    // logs its failures instead of throwing.
                    blnStatus = true;

                }
                else
                {
                    blnStatus = false;
                }
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "AddFolder", objExp.Message);
            }
            return blnStatus;

        }

        /// <summary>
        /// /This method adds an items to a folder
        /// </summary>
        /// <param name="p_objFolder"></param>
        /// <param name="p_objGenericItem"></param>
        ///
        public override bool AddFolderItems(SysMessagingItems.Folder p_objFolder, SysMessagingItems.GenericMessageItem[] p_objGenericItem)
        {
            // Only the CreateParams overload of AddFolderItems is supported.
            throw new NotSupportedException();
        }

        public override bool AddFolderItems(SysMessagingItems.Folder p_objFolder, CreateParams[] p_objCreateParamsItem)
        {
            bool blnStatus = false;
            try
            {
                if (p_objFolder != null)
                {
                    // This pre-check looks for a file named after the folder directly under the
                    // destination folder. AddItem then resolves the folder's real path again for
                    // each item.
                    string mboxfile = m_DestinationFolder + System.IO.Path.DirectorySeparatorChar + p_objFolder.m_strFolderName + ".mbox";
                    if (!File.Exists(mboxfile))
                    {
                        createMboxFile(mboxfile);
                    }
                }
                // An empty array leaves the result false.
                foreach (CreateParams objCreateParamsItem in p_objCreateParamsItem)
                {
                    // Each call overwrites the status, so the method returns the result of the
                    // last item only.
                    blnStatus = AddItem(p_objFolder, objCreateParamsItem);
                }
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "AddFolderItems", objExp.Message);
            }
            return blnStatus;
        }

        /// <summary>
        /// Resolves and opens the folder's mbox file in the same way as AddFolder, then writes one
        /// mail and raises a success or failure event for it.
        /// </summary>
        public override bool AddItem(SysMessagingItems.Folder p_objFolder, CreateParams p_objItems)
        {
            bool status = false;
            TORTEZA.SysMessagingItems.Mail p_objMail = null;
            ItemInfo objItemInfo = new ItemInfo();
            SysMessagingItems.GenericMessageItem p_objItem = p_objItems.objGenericMsgItem;
            string mboxfile = string.Empty;

            try
            {
                if (p_objFolder != null)
                {
                    // Define the path we need to write at
                    string strDataFilePath = Path.Combine(m_DestinationFolder, RemoveInvalidChar(p_objFolder.m_folderPath).TrimStart('\\'));
                    //Remove Invalid File Name Chars  
                    if (!string.IsNullOrEmpty(p_objFolder.m_strFolderName))
                    {
                        p_objFolder.m_strFolderName = RemoveInvalidCharsFromFileName(p_objFolder.m_strFolderName);
                    }
                    else
                    {
                        p_objFolder.m_strFolderName = "LongPathMailStore";
                    }

                    // Long Path Support
                    if (strDataFilePath.Length > 248)
                    {
                        if (!string.IsNullOrEmpty(p_objFolder.m_strFolderName))
                        {
                            p_objFolder.m_strFolderName = p_objFolder.m_strFolderName.Substring(0, 20);
                            strDataFilePath = Path.Combine(m_DestinationFolder, "CDTPL", p_objFolder.m_strFolderName);
                        }
                        else
                        {
                            strDataFilePath = Path.Combine(m_DestinationFolder, "CDTPL", "LongPathMailStore");
                        }
                    }

                    try
                    {
                        if (!System.IO.Directory.Exists(strDataFilePath))
                        {
                            System.IO.Directory.CreateDirectory(strDataFilePath);
                        }
                    }
                    catch (Exception) { }

                    // Applies the same 64-character cap as AddFolder: the first 20 characters are
                    // kept and "LongPathFile" is appended.
                    if (p_objFolder.m_strFolderName.Length > 64)
                    {
                        p_objFolder.m_strFolderName = p_objFolder.m_strFolderName.Substring(0, 20) + "LongPathFile";
                    }

                    mboxfile = string.Empty;
                    mboxfile = strDataFilePath.TrimEnd('\\') + System.IO.Path.DirectorySeparatorChar + p_objFolder.m_strFolderName + ".mbox";

                    // Applies the same open rules as AddFolder: one-argument overload for a new
                    // file, two-argument overload for an existing one.
                    if (!File.Exists(mboxfile))
                    {
                        createMboxFile(mboxfile);
                    }
                    else
                    {
                        createMboxFile(mboxfile, true);
                    }
                }
                status = false;
                p_objMail = null;
                objItemInfo = new ItemInfo();
                // A null folder throws here, and the catch below turns that into a false result.
                objItemInfo.FolderPath = p_objFolder.m_folderPath;
                objItemInfo.ReaderID = p_objFolder.m_objFolderID.m_objMailboxId.m_strReaderID.ToString();
                if (p_objItem != null)
                {
                    // Only items of class hpIPM_Note_Mail are written. Other item types are
                    // skipped, raise no event and still return true.
                    if (p_objItem.m_objIPMClassType == SysMessagingItems.IPMClassType.hpIPM_Note_Mail)
                    {
                        p_objMail = (TORTEZA.SysMessagingItems.Mail)p_objItem;
                        // Mails without an EML file path are rebuilt from their fields into MIME.
                        // Mails with one have that file copied into the mbox.
                        if (string.IsNullOrEmpty(p_objMail.m_strEMLFilePath))
                        {
                            status = addEMLFromMIME(p_objMail);
                        }
                        else
                        {
                            status = addEMLFromPath(p_objMail.m_strEMLFilePath);
                        }

                        objItemInfo.Subject = p_objMail.Subject;
                        objItemInfo.Type = ItemType.mapi_mail;
                        if (status)
                        {
                            // The success and failure events carry the folder path, reader ID,
                            // subject and item type collected above.
                            RaiseOnExportSuccess(objItemInfo);
                        }
                        else
                        {
                            RaiseOnExportFailure(objItemInfo);
                        }

                    }
                }
                // True means the item was handled without an exception, not that it was written;
                // whether the write succeeded is reported only through the events.
                return true;
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "AddItem", objExp.Message);
                return false;
            }
            finally
            {
                // The flush runs after either return, so each message reaches the file before the
                // next call can replace the writer.
                if (oSW != null)
                {
                    oSW.Flush();
                }
            }
        }


        /// <summary>
        /// Splits the path on backslashes, drops empty segments, replaces characters that are
        /// invalid in file names with '_' in each segment, and rejoins the segments with
        /// Path.Combine. On Windows, for example, "\Inbox\A|B" becomes "Inbox\A_B". A null input
        /// makes Split throw, and the method then returns an empty string.
        /// </summary>
        public static string RemoveInvalidChar(string strString)
        {
            string strTempString = "";
            try
            {
                string[] strArraySplit = strString.Split('\\');
                for (int cnt = 0; cnt < strArraySplit.Length; cnt++)
                {
                    if (!string.IsNullOrEmpty(strArraySplit[cnt]))
                    {
                        foreach (char oItem in System.IO.Path.GetInvalidFileNameChars())
                        {
                            strArraySplit[cnt] = strArraySplit[cnt].Replace(oItem, '_');
                        }
                        // Because empty segments are skipped, leading and doubled backslashes in
                        // the input disappear from the result.
                        strTempString = Path.Combine(strTempString, strArraySplit[cnt]);
                    }
                }
            }
            catch (Exception)
            { }
            return strTempString.TrimStart('\\');
        }

        /// <summary>
        /// This function remove invalid char from string
        /// </summary>
        /// <param name="strString"></param>
        /// <returns></returns>
        private string removeInvalidChar(string strString)
        {
            try
            {
                if (strString.Contains("/"))
                {
                    strString = strString.Replace("/", "_");
                }
                if (strString.Contains("//"))
                {
                    strString = strString.Replace("//", "_");
                }
                if (strString.Contains("*"))
                {
                    strString = strString.Replace("*", "_");
                }
                if (strString.Contains("?"))
                {
                    strString = strString.Replace("?", "_");
                }
                if (strString.Contains(@""""))
                {
                    strString = strString.Replace(@"""", "_");
                }
                if (strString.Contains("<"))
                {
                    strString = strString.Replace("<", "_");
                }
                if (strString.Contains(">"))
                {
                    strString = strString.Replace(">", "_");
                }
                if (strString.Contains("|"))
                {
                    strString = strString.Replace("|", "_");
                }
                if (strString.Contains(" "))
                {
                    strString = strString.Replace(" ", "_");
                }

                return (strString);
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "removeInvalidChar()", objExp.Message + objExp.StackTrace);
                return (null);
            }
        }
        /// <summary>
        /// This method creates mbox file
        /// </summary>
        /// <param name="p_FilePath"></param>
        private void createMboxFile(string p_FilePath, bool p_AlreadyExistFlag)
        {
            try
            {
                if (oMBoxFile == null)
                {
                    oMBoxFile = new System.IO.FileStream(p_FilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                }
                if (oSW == null)
                {
                    oSW = new BinaryWriter(oMBoxFile);
                }
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "createMboxFile", objExp.Message + objExp.StackTrace);
            }
        }
        /// <summary>
        /// /This method writes the data to the .mbox file from EML file using emlPath.
        /// </summary>
        /// <param name="sEMLPath">EML file Path.</param>
        /// <returns>Boolean to notify success status.</returns>
        public bool addEMLFromPath(string sEMLPath)
        {
            Chilkat.Email chilkatEmail = null;
            string body = "";
            string buffer = null;
            try
            {
                chilkatEmail = new Chilkat.Email();
                try
                {
                    //Opening .eml file using chilkat
                    chilkatEmail.LoadEml(sEMLPath);
                }
                catch (Exception ex)
                {
                    // The load is retried once; if it throws again, the outer catch logs the error
                    // and returns false.
                    chilkatEmail.LoadEml(sEMLPath);
                }

                //Creating a from line in the mbox
                StringBuilder SB = new StringBuilder("From ");
                formatSenderEmailAddress(chilkatEmail.FromAddress);
                // For example, a sender S and a local date of Monday, March 5, 14:07:09 give "From
                // S Mon Mar 5 14:07:09 " followed by the year. The day name comes from the enum,
                // the month name is culture-formatted, and TimeOfDay adds fractional seconds when
                // they are non-zero.
                SB = SB.Append(chilkatEmail.FromAddress).Append(" ").Append((chilkatEmail.LocalDate.DayOfWeek).ToString().Substring(0, 3)).Append(" ");
                SB = SB.Append((chilkatEmail.LocalDate.ToString("MMMM")).Substring(0, 3)).Append(" ").Append(chilkatEmail.LocalDate.Day).Append(" ").Append(chilkatEmail.LocalDate.TimeOfDay.ToString()).Append(" ").Append(chilkatEmail.LocalDate.Year);
                try
                {
                    if (chilkatEmail.HasHtmlBody())
                    {
                        string f_Temp_Body = null;
                        //Replace "From" with " From" to ensure that no 'Mbox' reader thinks this as next message start Indicator.
                        f_Temp_Body = chilkatEmail.GetHtmlBody().Replace("\nFrom", "\n From").Replace("\nfrom", "\n from");
                        chilkatEmail.SetHtmlBody(f_Temp_Body);
                    }
                    else
                    {
                        chilkatEmail.Body = chilkatEmail.Body.Replace("\nFrom", "\n From").Replace("\nfrom", "\n from");
                    }
                    try
                    {
                        buffer = null;
                        buffer = chilkatEmail.GetMime();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // The raw file is still copied into the mbox, but false is returned so
                            // the caller raises the failure event.
                            WriteBinary(sEMLPath, SB);
                            return false;
                        }
                        catch (Exception Ex) { m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromPath", ex.Message); }
                    }
                }
                catch (Exception ex)
                {
                    m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromPath", ex.Message);
                }
                try
                {
                    // One trailing CRLF is removed so that each entry ends with exactly one blank
                    // line before the next From line. A null buffer, or one shorter than two
                    // characters, makes Substring throw, and the catch below falls back to
                    // WriteBinary.
                    if (buffer.Substring(buffer.Length - 2, 2) == "\r\n")
                    {
                        buffer = buffer.Substring(0, buffer.Length - 2);
                    }
                    body = SB.ToString() + "\r\n" + buffer + "\r\n\r\n";
                    oSW.Write(Encoding.UTF8.GetBytes(body));
                }
                catch (Exception ex)
                {
                    try
                    {
                        WriteBinary(sEMLPath, SB);
                    }
                    catch (Exception Ex) { m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromPath", Ex.Message); }
                    return false;
                }

            }
            catch (Exception ex)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromPath", ex.Message);
                return false;
            }
            finally
            {
                // Only references are dropped here; no Chilkat resource is disposed.
                if (chilkatEmail != null)
                {
                    chilkatEmail = null;
                }
                buffer = null;
                body = null;
            }
            return true;
        }
        /// <summary>
        /// Method used to write binary data to the file
        /// </summary>
        /// <param name="sEMLPath">EML file Path</param>
        /// <param name="sFromLine">The mbox "From " line that opens the mail.</param>
        private void WriteBinary(string sEMLPath, StringBuilder sFromLine)
        {
            try
            {
                string line;
                oSW.Write(Encoding.UTF8.GetBytes(sFromLine.ToString()));
                oSW.Write(Encoding.UTF8.GetBytes("\r\n"));
                System.IO.StreamReader objbody = new System.IO.StreamReader(sEMLPath, Encoding.GetEncoding(28591));
                while ((line = objbody.ReadLine()) != null)
                {
                    oSW.Write(Encoding.GetEncoding(28591).GetBytes(line + "\r\n"));
                }
                objbody.Close();
                oSW.Write(Encoding.UTF8.GetBytes("\r\n\r\n"));
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "WriteBinary", objExp.Message);
            }
        }

        /// <summary>
        /// /Converting to mime format.Build the ASCII-only MIME content. The full MIME may contain Unicode strings in the From, ReplyTo, To, Cc headers as well as Unicode subject lines. 
        /// </summary>
        /// <param name="p_objMail">Mail item</param>
        /// <returns>Boolean to notify success status.</returns>
        private bool addEMLFromMIME(SysMessagingItems.Mail p_objMail)
        {
            string buffer = string.Empty;
            string body = string.Empty;
            string inlineBody = string.Empty;
            Chilkat.Email oEmail;
            try
            {
                oEmail = new Chilkat.Email();
                if (!String.IsNullOrEmpty(p_objMail.To))
                {
                    oEmail.AddMultipleTo(p_objMail.To);
                }
                if (!String.IsNullOrEmpty(p_objMail.CC))
                {
                    oEmail.AddMultipleCC(p_objMail.CC);
                }
                if (!String.IsNullOrEmpty(p_objMail.BCC))
                {
                    oEmail.AddMultipleBcc(p_objMail.BCC);
                }
                if (!String.IsNullOrEmpty(p_objMail.Subject))
                {
                    oEmail.Subject = p_objMail.Subject;
                }
                // A missing sender, or one without '@', is replaced by a fixed address so that the
                // MIME From header always has a value.
                oEmail.FromAddress = formatSenderEmailAddress(p_objMail.SenderEmailAddress);

                StringBuilder SB = new StringBuilder("From ");
                // The mbox From line uses SenderEmailAddress exactly as given, not the formatted
                // value set just above.
                SB = SB.Append(p_objMail.SenderEmailAddress).Append(" ").Append((p_objMail.ReceivedDateTime.DayOfWeek).ToString().Substring(0, 3)).Append(" ");
                SB = SB.Append((p_objMail.ReceivedDateTime.ToString("MMMM")).Substring(0, 3)).Append(" ").Append(p_objMail.ReceivedDateTime.Day).Append(" ").Append(p_objMail.ReceivedDateTime.TimeOfDay.ToString()).Append(" ").Append(p_objMail.ReceivedDateTime.Year);

                // The HTML body takes precedence over the plain body; when both are empty,
                // inlineBody stays empty.
                if (!String.IsNullOrEmpty(p_objMail.HTMLBody))
                {
                    inlineBody = p_objMail.HTMLBody;
                }
                else
                {
                    if (!String.IsNullOrEmpty(p_objMail.Body))
                    {
                        inlineBody = p_objMail.Body;
                    }
                }
                // Both dates are set from the received time, so the MIME Date header and the local
                // date agree.
                oEmail.EmailDate = p_objMail.ReceivedDateTime;
                oEmail.LocalDate = p_objMail.ReceivedDateTime;
                if (p_objMail.Attachments != null)
                {
                    for (int cnt = 0; cnt < p_objMail.Attachments.Count; cnt++)
                    {
                        try
                        {
                            SysMessagingItems.Attachment objAttachment = (SysMessagingItems.Attachment)p_objMail.Attachments[cnt];
                            // Create AttachmentPath
                            string AttachPath = m_DestinationFolder;
                            AttachPath = AttachPath + System.IO.Path.DirectorySeparatorChar + "Attach";
                            if (!System.IO.Directory.Exists(AttachPath))
                            {
                                System.IO.Directory.CreateDirectory(AttachPath);
                            }
                            // Only the file name of the attachment is kept, and all mails share
                            // one "Attach" folder, so an attachment with the same name as an
                            // earlier one overwrites that file on disk.
                            AttachPath = AttachPath + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileName(objAttachment.FileName);
                            byte[] Data = objAttachment.AsArray;

                            // Hidden attachments become related inline parts with their src
                            // references rewritten. Visible, non-embedded attachments are saved
                            // and attached. Visible embedded attachments are skipped.
                            if (objAttachment.Hidden)
                            {
                                inlineBody = processingInlineImages(inlineBody, oEmail, objAttachment, AttachPath, Data);
                            }
                            else
                            {
                                if (!objAttachment.IsEmbeded)
                                {
                                    try
                                    {
                                        System.IO.File.WriteAllBytes(AttachPath, Data);
                                        oEmail.AddFileAttachment(AttachPath);
                                    }
                                    catch (Exception Ex) { }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromMIME", ex.Message);
                        }
                    }
                }
                // Escapes "From" lines in the body and sets it on oEmail, as HTML or plain text
                // depending on the mail's own fields.
                body = formatBody(p_objMail, inlineBody, oEmail);
                buffer = null;
                buffer = oEmail.GetMime();
                // Applies the same trailing-CRLF trim as addEMLFromPath, so entries from both
                // paths end with one blank line.
                if (buffer.Substring(buffer.Length - 2, 2) == "\r\n")
                {
                    buffer = buffer.Substring(0, buffer.Length - 2);
                }
                body = SB.ToString() + "\r\n" + buffer + "\r\n\r\n";
                oSW.Write(Encoding.UTF8.GetBytes(body));
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromMIME", objExp.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        ///method used formatSenderEmailAddress from p_SenderEmailAddress
        /// </summary>
        /// <param name="p_SenderEmailAddress">method used formatted from p_SenderEmailAddress.</param>
        /// <returns>method returns string who i send as sender Email Address.</returns>
        private string formatSenderEmailAddress(string p_SenderEmailAddress)
        {
            try
            {
                string strSenderEmailaddress = p_SenderEmailAddress;
                //Condition to contol the write of EmailAddress
                if (string.IsNullOrEmpty(p_SenderEmailAddress))
                {
                    strSenderEmailaddress = "???@???.com";
                }
                else
                {
                    //Condition to contol the write of EmailAddress
                    if (!(p_SenderEmailAddress.Contains("@")))
                    {
                        strSenderEmailaddress = "???@???.com";
                    }
                }
                return strSenderEmailaddress;
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "formatSenderEmailAddress", objExp.Message);
                return "";
            }
        }
        /// <summary>
        /// /method used formatBody from p_objMail
        /// </summary>
        /// <param name="p_objMail">method used formatted from p_objMail.</param>
        /// <returns oEmail="f_Body">method returns string who i send as string and formatted Body from p_objMail.</returns>
        private string formatBody(SysMessagingItems.Mail p_objMail, string f_Body, Chilkat.Email oEmail)
        {
            try
            {
                if (!String.IsNullOrEmpty(p_objMail.HTMLBody))
                {
                    //Replace "From" with " From" to ensure that no 'Mbox' reader thinks this as next message start Indicator.
                    f_Body = f_Body.Replace("\nFrom", "\n From").Replace("\nfrom", "\n from");
                    oEmail.SetHtmlBody(f_Body);
                }
                else
                {
                    if (!String.IsNullOrEmpty(p_objMail.Body))
                    {
                        //Replace "From" with " From" to ensure that no 'Mbox' reader thinks this as next message start Indicator.
                        f_Body = f_Body.Replace("\nFrom", "\n From").Replace("\nfrom", "\n from");
                        oEmail.Body = f_Body;
                    }
                }
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "formatBody", objExp.Message);
            }
            return f_Body;
        }


        /// <summary>
        /// Saves the attachment to disk, adds it to the email as a related part, and then rewrites
        /// every src value that contains the attachment's file name into a "cid:" reference.
        /// </summary>
        private string processingInlineImages(string f_Body, Chilkat.Email oEmail, SysMessagingItems.Attachment p_Attachmnt, string AttachPath, byte[] f_Data)
        {
            try
            {
                System.IO.File.WriteAllBytes(AttachPath, f_Data);
            }
            catch (Exception Ex) { }

            // AddRelatedFile returns the content ID that the rewritten src values point to.
            string f_CID_Attached = oEmail.AddRelatedFile(AttachPath);
            // The match is case-sensitive and expects a double-quoted value right after "src=".
            System.Text.RegularExpressions.Regex f_RegEx = new System.Text.RegularExpressions.Regex("src=");
            System.Text.RegularExpressions.MatchCollection f_Match_Collection = f_RegEx.Matches(f_Body);

            //Replacing the inline images properly
            if (f_Match_Collection.Count > 0)
            {
                int f_Index;
                int f_Quote_Index;
                int f_Temp_Index;
                int f_Total_lenth;
                string f_Replace_Attach;

                foreach (System.Text.RegularExpressions.Match f_MatchIndex in f_Match_Collection)
                {
                    try
                    {
                        f_Index = f_MatchIndex.Index;
                        // Finds the closing quote of the value; the search starts at index+5,
                        // which is just past the 4 characters of src= and the opening quote.
                        f_Quote_Index = f_Body.IndexOf("\"", f_Index + 5);
                        f_Temp_Index = f_Quote_Index - 2;
                        f_Total_lenth = f_Temp_Index - (f_Index + 4);
                        // The length works out to quote − index − 5. For example, with `<img
                        // src="image001.png">`, src= is at 5, the closing quote is at 22, and the
                        // substring (10, 12) gives "image001.png".
                        f_Replace_Attach = f_Body.Substring(f_Index + 5, f_Total_lenth + 1);
                        if (f_Replace_Attach.Contains(p_Attachmnt.FileName))
                        {
                            // String.Replace changes every occurrence of that src value in the
                            // body, not only the matched one.
                            string f_New_Temp = f_Body.Replace(f_Replace_Attach, "cid:" + f_CID_Attached);
                            f_Body = "";
                            f_Body = f_New_Temp;
                        }
                    }
                    catch (Exception ex)
                    {
                        m_LogFileObj.LogError("SysFolderHierarchyView", "processingInlineImages", ex.Message);
                    }
                }
            }
            return f_Body;
        }
        public override Guid GetWriterID()
        {
            return m_guid;
        }

        /// <summary>
        /// Holds the one mbox stream open for this writer. createMboxFile assigns it, SaveMBox
        /// closes it, and addEMLFromPath, WriteBinary and addEMLFromMIME write to it through oSW.
        /// </summary>
        internal FileStream oMBoxFile;
        internal BinaryWriter oSW;
        /// <summary>
        /// Closes the held stream and clears the field so the next open starts fresh; oSW is left
        /// set until the one-argument createMboxFile replaces it.
        /// </summary>
        public void SaveMBox()
        {
            try
            {
                if (oMBoxFile != null)
                {
                    oMBoxFile.Close();
                    oMBoxFile = null;
                }
            }
            catch (Exception objExp)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "SaveMBox", objExp.Message);
            }
        }
        /// <summary>
        /// Does nothing; the open mbox stream is closed only by SaveMBox.
        /// </summary>
        public override void Release()
        {
        }

        /// <summary>
        /// Replaces each invalid file-name character with '_', which keeps the length unchanged,
        /// then cuts the result to 240 characters. For example, a 300-character name keeps its
        /// first 240 characters.
        /// </summary>
        private string RemoveInvalidCharsFromFileName(string filename)
        {
            string sanitisedNameString = filename;
            foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars())
            {
                sanitisedNameString = sanitisedNameString.Replace(invalidChar, '_');
            }
            if (sanitisedNameString.Length > 240)
            {
                sanitisedNameString = sanitisedNameString.Substring(0, 240);
            }
            return sanitisedNameString;
        }
    }
}

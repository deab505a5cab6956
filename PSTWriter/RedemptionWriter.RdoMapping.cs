/*
 * Maps folder paths and mail items onto Redemption RDO objects in a destination store. Folder
 * creation walks a backslash-separated path down from m_RDOFolderDest and decodes the %2F, %5C and
 * %25 escapes. When adding a segment throws, it falls back to an existing child whose name matches
 * without regard to case. CreateFolderIfNotPresent first asks m_RDOSessionForDest for the whole
 * path and walks the segments only when that finds nothing, using CheckIfFolderMatches for the
 * name fallback. EmailItemToRDOMail copies a Mail object's attachments, bodies, addressing, flags
 * and extra MAPI properties onto an RDOMail the caller has already made, and uses getCharSet to
 * decide how raw HTML bytes are converted.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using Redemption;

using System.Runtime.CompilerServices;

using TORTEZA.SysMessagingItems;
using Logger;

using System.Windows.Forms;
using System.Diagnostics;


namespace PSTWriter
{
    public partial class RedemptionWriter : PSTWriter
    {

        #region PUBLIC METHODS

        #region Handy Methods

        #region CreateRDOFolder
        /// <summary>
        /// Creates or reuses one folder per path segment under m_RDOFolderDest and returns the
        /// folder for the last segment it reached. Only the final segment gets a typed folder class
        /// from p_Folder.m_FolderType; intermediate levels are added with no type. Every exception
        /// is caught and logged here, so a failure reaches the caller only as a null or partial
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]     //Do not delete this line it is used for Ciphering     
        private RDOFolder CreateRDOFolder(Folder p_Folder)
        {
            // This label is what appears as the method name in every log entry written by this
            // method.
            string strMethodName = "AddFolder";
            RDOFolder folderMain = null;
            RDOFolder folderParent = null;
            string[] folder = null;
            string foldername = null;
            string supfoldername = null;
            try
            {
                // With a null or empty path, folder stays null, so folder.Length below throws; the
                // outer catch logs it and null is returned.
                if (!String.IsNullOrEmpty(p_Folder.m_folderPath))
                {
                    // Splitting happens before decoding, so an escaped backslash (%5C) inside a
                    // name stays part of one segment and does not add a level.
                    folder = p_Folder.m_folderPath.Split('\\');
                    folderParent = m_RDOFolderDest;
                }

                // folderParent moves one level down after each segment that succeeds, so each name
                // is added under the folder produced for the segment before it.
                for (int i = 0; i < folder.Length; i++)
                {
                    try
                    {
                        // Empty segments come from leading, doubled or trailing backslashes:
                        // "\Inbox\Sub" yields "", "Inbox", "Sub". A trailing backslash makes the
                        // empty segment the last index, so the real last name fails the i ==
                        // folder.Length - 1 test and is created without a folder type.
                        if (folder[i].Length == 0)
                        {
                            continue;
                        }
                        supfoldername = null;
                        foldername = folder[i];
                        // %25 is decoded last so a literal escape survives: "a%252Fb" contains no
                        // "%2F", only "%25" becomes "%", and the result is "a%2Fb" rather than
                        // "a/b".
                        foldername = foldername.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");
                        // A FolderType not listed here adds nothing for the segment, and
                        // folderMain keeps its previous value.
                        switch (p_Folder.m_FolderType)
                        {
                            case FolderType.FolderCalendar:
                                // Only the last segment gets the default-folder type; for
                                // "Work\Calendar" with FolderCalendar, "Work" is added with a null
                                // type and "Calendar" as a calendar folder.
                                if (i == folder.Length - 1)
                                {
                                    folderMain = folderParent.Folders.Add(foldername, rdoDefaultFolders.olFolderCalendar);
                                }
                                else
                                {
                                    folderMain = folderParent.Folders.Add(foldername, null);
                                }
                                break;
                            case FolderType.FolderContacts:
                                if (i == folder.Length - 1)
                                {
                                    folderMain = folderParent.Folders.Add(foldername, rdoDefaultFolders.olFolderContacts);
                                }
                                else
                                {
                                    folderMain = folderParent.Folders.Add(foldername, null);
                                }
                                break;
                            // Distribution lists are given the contacts folder type, the same as
                            // FolderContacts.
                            case FolderType.FolderDistList:
                                if (i == folder.Length - 1)
                                {
                                    folderMain = folderParent.Folders.Add(foldername, rdoDefaultFolders.olFolderContacts);
                                }
                                else
                                {
                                    folderMain = folderParent.Folders.Add(foldername, null);
                                }
                                break;
                            case FolderType.FolderJournal:
                                if (i == folder.Length - 1)
                                {
                                    folderMain = folderParent.Folders.Add(foldername, rdoDefaultFolders.olFolderJournal);
                                }
                                else
                                {
                                    folderMain = folderParent.Folders.Add(foldername, null);
                                }
                                break;
                            case FolderType.FolderInbox:
                                if (i == folder.Length - 1)
                                {
                                    folderMain = folderParent.Folders.Add(foldername, rdoDefaultFolders.olFolderInbox);
                                }
                                else
                                {
                                    folderMain = folderParent.Folders.Add(foldername, null);
                                }
                                break;
                            case FolderType.FolderNotes:
                                if (i == folder.Length - 1)
                                {
                                    folderMain = folderParent.Folders.Add(foldername, rdoDefaultFolders.olFolderNotes);
                                }
                                else
                                {
                                    folderMain = folderParent.Folders.Add(foldername, null);
                                }
                                break;
                            case FolderType.FolderTasks:
                                if (i == folder.Length - 1)
                                {
                                    folderMain = folderParent.Folders.Add(foldername, rdoDefaultFolders.olFolderTasks);
                                }
                                else
                                {
                                    folderMain = folderParent.Folders.Add(foldername, null);
                                }
                                break;
                            // Sent items and outbox folders are both given the Inbox folder type.
                            case FolderType.FolderSendItems:
                                if (i == folder.Length - 1)
                                {
                                    folderMain = folderParent.Folders.Add(foldername, rdoDefaultFolders.olFolderInbox);
                                }
                                else
                                {
                                    folderMain = folderParent.Folders.Add(foldername, null);
                                }
                                break;
                            case FolderType.FolderOutbox:
                                if (i == folder.Length - 1)
                                {
                                    folderMain = folderParent.Folders.Add(foldername, rdoDefaultFolders.olFolderInbox);
                                }
                                else
                                {
                                    folderMain = folderParent.Folders.Add(foldername, null);
                                }
                                break;
                        }
                    }
                    catch (Exception Exp)
                    {
                        // Add threw, often because a folder with this name may already exist, so
                        // the decoded segment is looked for among the current parent's children
                        // instead; setting supfoldername also tells the check below that the
                        // parent was already handled here.
                        supfoldername = folder[i].Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");
                        foreach (RDOFolder rdoFolder in folderParent.Folders)
                        {
                            try
                            {
                                // Names are compared after ToLower on both sides, so "Inbox"
                                // matches "INBOX"; the first match becomes both the new parent and
                                // the current result.
                                if (rdoFolder.Name.ToLower() == supfoldername.ToLower())
                                {
                                    folderParent = rdoFolder;
                                    folderMain = folderParent;
                                    break;

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            catch (Exception)
                            {
                                // A failure while reading one child's name is logged and the scan
                                // moves on to the next child.
                                m_objLogFile.LogError("RedemptionWriter", strMethodName, " Iterating folder array :" + Exp);
                            }
                        }
                    }
                    // After a successful Add, supfoldername is still null and the new folder
                    // becomes the parent. After the fallback, the parent was moved inside the
                    // catch, or it stays put when no name matched, so the next segment goes under
                    // that same parent.
                    if (supfoldername == null)
                    {
                        folderParent = folderMain;
                    }

                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError("RedemptionWriter", strMethodName, " Exception :" + e);
            }
            finally
            {
                foldername = null;
                supfoldername = null;
                folder = null;
            }
            // Null comes back when the path was empty or no segment was ever added or matched.
            return folderMain;
        }
        #endregion CreateRDOFolder

        #region CheckIfFolderMatches
        /// <summary>
        /// Returns true when the folder's name equals FolderToCheck without regard to case, either
        /// as stored or after decoding the %2F, %5C and %25 escapes. Any exception, such as a null
        /// name, is logged and gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]     //Do not delete this line it is used for Ciphering     
        private bool CheckIfFolderMatches(RDOFolder OutlookFolderName, string FolderToCheck)
        {
            string strFolderName = null;
            bool bContinueLoop = false;


            try
            {
                strFolderName = OutlookFolderName.Name;

                // Lowercasing both sides makes this a case-insensitive comparison, so "INBOX"
                // matches "inbox".
                if (strFolderName.ToLower() == FolderToCheck.ToLower())
                {
                    bContinueLoop = true;
                }

                else
                {
                    // The second comparison covers stored names that still hold escapes: a stored
                    // "a%2Fb" decodes to "a/b" and then matches a FolderToCheck of "a/b".
                    strFolderName = strFolderName.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");

                    if (strFolderName.ToLower() == FolderToCheck.ToLower())
                    {
                        bContinueLoop = true;
                    }
                }
            }
            catch (Exception se)
            {
                m_objLogFile.LogError("RedemptionWriter", "CheckIfFolderMatches", se);
            }
            return bContinueLoop;
        }
        #endregion

        #region CreateFolderIfNotPresent
        /// <summary>
        /// Returns the folder at p_strSourceFolderPath, first by a lookup of the whole path through
        /// m_RDOSessionForDest. Only when that yields nothing does it add each segment under
        /// m_RDOFolderDest, reusing existing children by name. Errors are logged and end in a null
        /// or partial result, not an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]     //Do not delete this line it is used for Ciphering     
        private RDOFolder CreateFolderIfNotPresent(string p_strSourceFolderPath)
        {
            RDOFolder MainFolder = null;
            RDOFolder FolderParent = null;
            string[] Folder = null;
            string FolderName = null;
            string supFolderNames = null;
            try
            {
                if (!String.IsNullOrEmpty(p_strSourceFolderPath))
                {
                    Folder = p_strSourceFolderPath.Split('\\');
                    FolderParent = m_RDOFolderDest;
                }
              
                // Both a path and a destination root are needed; if m_RDOFolderDest is null,
                // nothing is looked up or created and null is returned.
                if ((!String.IsNullOrEmpty(p_strSourceFolderPath)) && (FolderParent != null))
                {
                    // Only the full string is decoded here; Folder was split earlier and still
                    // holds the encoded segments the creation loop uses.
                    p_strSourceFolderPath = p_strSourceFolderPath.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");
                    try
                    {
                        // Leading backslashes are removed before the lookup, so "\Inbox\Sub" is
                        // looked up as "Inbox\Sub".
                        p_strSourceFolderPath = p_strSourceFolderPath.TrimStart('\\');
                        m_objLogFile.LogInformation("path : " + p_strSourceFolderPath);
                        // If the lookup throws, the error is logged and MainFolder stays null,
                        // which sends control into the creation loop below.
                        MainFolder = m_RDOSessionForDest.GetFolderFromPath(p_strSourceFolderPath);
                    }
                    catch (Exception Exp)
                    {
                        m_objLogFile.LogError("RedemptionWriter", "CreateFolderIfNotPresent", "GetFolderFromPath : " + Exp);
                    }

                    if (MainFolder == null)
                    {
                        // The walk matches CreateRDOFolder: empty segments are skipped and the
                        // parent advances only after a successful Add.
                        for (int i = 0; i < Folder.Length; i++)
                        {
                            try
                            {
                                if (Folder[i].Length == 0)
                                {
                                    continue;
                                }

                                supFolderNames = null;
                                // Unlike CreateRDOFolder, the segment is passed to Add without
                                // decoding, and every level, the last one included, gets the Inbox
                                // folder type.
                                FolderName = Folder[i];

                                //  Add folder
                                MainFolder = FolderParent.Folders.Add(FolderName, Redemption.rdoDefaultFolders.olFolderInbox);

                            }
                            catch (Exception Exp)
                            {
                                // On a failed Add, the decoded segment is compared with each child
                                // through CheckIfFolderMatches, which also tries the child's own
                                // name decoded, so both encoded and plain stored names can match.
                                supFolderNames = Folder[i].Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");

                                foreach (RDOFolder rdoFolder in FolderParent.Folders)
                                {
                                    try
                                    {
                                        bool bContinueLoop = CheckIfFolderMatches(rdoFolder, supFolderNames);
                                        if (bContinueLoop)
                                        {
                                            FolderParent = rdoFolder;
                                            MainFolder = FolderParent;
                                            break;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        m_objLogFile.LogError("RedemptionWriter", "CreateFolderIfNotPresent", " iteratung folders:" + Exp);
                                    }
                                }
                            }
                            // A null supFolderNames means Add succeeded, so the new folder becomes
                            // the parent; otherwise the catch already moved the parent or left it
                            // unchanged.
                            if (supFolderNames == null)
                            {
                                FolderParent = MainFolder;
                            }
                        }
                    }
                }
            }

            catch (Exception Exp)
            {
                m_objLogFile.LogError("RedemptionWriter", "CreateFolderIfNotPresent", Exp);
            }
            // When the whole-path lookup succeeded, this is that folder and the loop never ran.
            return MainFolder;
        }
        #endregion CreateFolderIfNotPresent

        #region removeInvalidChar
        /// <summary>
        /// Replaces each character that Path.GetInvalidFileNameChars reports with an underscore, so
        /// on Windows "a:b?.txt" becomes "a_b_.txt". Null or empty input and any exception give
        /// null, never an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]     //Do not delete this line it is used for Ciphering     
        private String removeInvalidChar(String fileName)
        {

            try
            {
                char[] invalidchars = System.IO.Path.GetInvalidFileNameChars();
                if (String.IsNullOrEmpty(fileName))
                {
                    return null;
                }
                else
                {
                    // Each invalid character is replaced across the whole string in one call, so
                    // repeated occurrences are all handled.
                    foreach (char c in invalidchars)
                    {
                        fileName = fileName.Replace(c, '_');
                    }
                    return fileName;
                }
            }
            catch (Exception)
            {
                return null;
            }

        }
        #endregion

        #region getCharSet

        /// <summary>
        /// Reads the charset from the HTML document
        /// </summary>
        /// <param name="p_strHtmlBody">HTML content</param>
        /// <returns>returns charset</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]     //Do not delete this line it is used for Ciphering

        protected string getCharSet(string p_strHtmlBody)
        {
            // An empty string means nothing was found: it comes back for null input, a body
            // without "charset=", a value with no terminator after it, or an exception.
            String charSet = "";
            String charsetTag = "charset=";
            try
            {
                if (p_strHtmlBody != null)
                {
                    // The tag is matched without regard to case, so "CharSet=" also counts, and
                    // only its first occurrence in the body is used.
                    int charsetStartIndex = p_strHtmlBody.IndexOf(charsetTag, StringComparison.OrdinalIgnoreCase);
                    int charsetEndIndex = -1;
                    int charSetLength = 0;
                    // if charSet is found
                    if (charsetStartIndex != -1)
                    {
                        // Example: for <meta charset="utf-8">, the index moves past "charset="
                        // onto the quote, the quote is skipped, and the next quote ends the value,
                        // giving "utf-8". For content="text/html; charset=iso-8859-1", the closing
                        // quote of the attribute ends "iso-8859-1". A quote is searched for first
                        // across the rest of the body, then ';', then a space, and each search
                        // starts one character past the value's start.
                        charsetStartIndex += charsetTag.Length;

                        // skip an opening quote directly after the equals sign
                        if (charsetStartIndex < p_strHtmlBody.Length && p_strHtmlBody[charsetStartIndex] == '"')
                            charsetStartIndex++;

                        // find chars "
                        charsetEndIndex = p_strHtmlBody.IndexOf("\"", charsetStartIndex + 1);

                        // if " not found take position of ;
                        if (charsetEndIndex == -1)
                            charsetEndIndex = p_strHtmlBody.IndexOf(";", charsetStartIndex + 1);

                        //If ; not found take position of " "
                        if (charsetEndIndex == -1)
                            charsetEndIndex = p_strHtmlBody.IndexOf(" ", charsetStartIndex + 1);

                        //calculate length
                        if (charsetEndIndex != -1 && charsetEndIndex > charsetStartIndex)
                            charSetLength = charsetEndIndex - charsetStartIndex;

                        //get charSet
                        if (charSetLength > 0)
                            charSet = p_strHtmlBody.Substring(charsetStartIndex, charSetLength);

                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged as information only, and the empty default is still returned.
                m_objLogFile.LogInformation(e.Message);
                m_objLogFile.LogInformation(e.StackTrace);
            }
            return charSet;
        }
        #endregion

        #region EmailItemToRDOMail

        /// <summary>
        /// Copies a Mail item onto the RDOMail passed by ref and returns true once all steps have
        /// run, even if some single property writes were skipped. It returns false for a null
        /// argument or an exception that escapes the per-step catches. Writes are grouped so that
        /// an attachment, the HTML body or one extra property can fail alone without aborting the
        /// copy. The RDOMail is not saved here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]     //Do not delete this line it is used for Ciphering     

        public bool EmailItemToRDOMail(Mail p_EmailItemObj, ref RDOMail p_RDOMailObj, bool p_bIsDraft)
        {
            // A null source or destination returns false before anything is written.
            if (p_EmailItemObj == null || p_EmailItemObj == null || p_RDOMailObj == null)
            {
                return false;
            }

            try
            {
               
                // Set the options based on the date we just read from the item object
                if (p_EmailItemObj._Reserved4 > 0 && p_EmailItemObj.AlternateRecipientAllowed)
                {
                    // Copied only when _Reserved4 is positive and the flag is true; otherwise the
                    // destination keeps its own value.
                    p_RDOMailObj.AlternateRecipientAllowed = p_EmailItemObj.AlternateRecipientAllowed;
                }
                if (p_EmailItemObj.Attachments != null && p_EmailItemObj.Attachments.Count > 0)
                {

                    // RdoAttachment and OutputFile are declared outside the loop; the finally
                    // block releases and clears RdoAttachment and deletes the file on every pass,
                    // while count tracks attachments marked hidden.
                    RDOAttachment RdoAttachment = null;
                    int count = 0;
                    string OutputFile = string.Empty;

                    foreach (Attachment Att in p_EmailItemObj.Attachments)
                    {
                        try
                        {
                            if (Att == null)
                                continue;

                            // Null entries and non-embedded attachments without AsArray data are
                            // skipped, but they still count in Attachments.Count for the check
                            // after the loop.
                            if (!Att.IsEmbeded && Att.AsArray == null)
                                continue;
                            try
                            {

                                if (Att.IsEmbeded && Att.EmbeddedMessage != null)
                                {
                                    String strMappiObjectType = "torteza.sysmessagingitems.mail";
                                    // The RDOMail is boxed into an object because the helper takes
                                    // a ref object. The continue still runs the finally below,
                                    // which releases whatever RdoAttachment the helper left
                                    // behind.
                                    object objPstEmbeddedAttachment = p_RDOMailObj;
                                    MapToRDOEmbeddedAttachmentObject(strMappiObjectType, ref objPstEmbeddedAttachment, ref RdoAttachment, Att);
                                    continue;
                                }

                                // SaveAttachToFile gets the previous path and returns the file to
                                // attach from; the finally block deletes that file once the
                                // attachment is done.
                                OutputFile = SaveAttachToFile(OutputFile, Att);

                                // OLE attachments are added as olOLE and all others by value, each
                                // at the source Position under its FileName.
                                if (Att.IsOLEObject)
                                {
                                    RdoAttachment = (RDOAttachment)p_RDOMailObj.Attachments.Add(OutputFile, Redemption.rdoAttachmentType.olOLE, Att.Position, Att.FileName);
                                }
                                else
                                {
                                    RdoAttachment = (RDOAttachment)p_RDOMailObj.Attachments.Add(OutputFile, Redemption.rdoAttachmentType.olByValue, Att.Position, Att.FileName);

                                    if (!String.IsNullOrEmpty(Att.ContentID))
                                    {
                                        //PR_ATTACH_CONTENT_ID               0x3712001E
                                        RdoAttachment.set_Fields(923926558, Att.ContentID);

                                        // An attachment is hidden when there is no HTML body or
                                        // the HTML body contains its ContentID, which marks it as
                                        // an inline part of the body; count rises only for these.
                                        if (p_EmailItemObj.HTMLBody == null || (p_EmailItemObj.HTMLBody != null && p_EmailItemObj.HTMLBody.IndexOf(Att.ContentID) != -1))
                                        {
                                            RdoAttachment.Hidden = true;
                                            count++;
                                        }
                                    }
                                }

                            }
                            catch (Exception e)
                            {
                                m_objLogFile.LogInformation(e.Message);
                                m_objLogFile.LogInformation(e.StackTrace);
                            }
                            // If the inner block failed before an attachment was created,
                            // RdoAttachment is still null here, so this call throws and the outer
                            // catch logs it.
                            RdoAttachment.Save();
                        }
                        catch (Exception e)
                        {
                            m_objLogFile.LogInformation("In attachment loop");
                            m_objLogFile.LogInformation(e.Message);
                            m_objLogFile.LogInformation(e.StackTrace);
                            continue;
                        }
                        finally
                        {
                            if (RdoAttachment != null)
                            {
                                // The COM reference is released on every pass so each attachment's
                                // RDO object is freed before the next one is added.
                                if (Marshal.IsComObject(RdoAttachment)) Marshal.ReleaseComObject(RdoAttachment);
                            }
                            RdoAttachment = null;

                            if (!String.IsNullOrEmpty(OutputFile))
                            {
                                if (System.IO.File.Exists(OutputFile))
                                {
                                    System.IO.File.Delete(OutputFile);
                                }
                            }
                        }
                    }

                    try
                    {
                        // The flag is set only when every attachment was counted as hidden. With
                        // two inline images and one PDF, count is 2 against 3 and nothing is
                        // written. Embedded, OLE, skipped or null entries keep the counts apart.
                        if (count == p_EmailItemObj.Attachments.Count)
                        {
                            p_RDOMailObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B", true);

                        }
                    }
                    catch (Exception)
                    { }
                }

                // From here on, most properties are copied only when the source holds a non-empty
                // string or a true flag, so empty or false values leave whatever the RDOMail
                // already has.
                if (p_EmailItemObj.AutoForwarded)
                {
                    p_RDOMailObj.AutoForwarded = p_EmailItemObj.AutoForwarded;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.BCC))
                {
                    // Recipient strings for BCC, CC and To all pass through validate_address
                    // before being written.
                    p_RDOMailObj.BCC = validate_address(p_EmailItemObj.BCC);
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.BillingInformation))
                {
                    p_RDOMailObj.BillingInformation = p_EmailItemObj.BillingInformation;
                }
                // When Body is empty, BodyPrefix is written instead, even if it is also empty.
                if (!String.IsNullOrEmpty(p_EmailItemObj.Body))
                {
                    p_RDOMailObj.Body = p_EmailItemObj.Body;
                }
                else
                {
                    p_RDOMailObj.Body = p_EmailItemObj.BodyPrefix;
                }
                // Only formats 1 to 3 are copied; 0 or anything above 3 leaves the destination's
                // format unchanged.
                if (p_EmailItemObj.BodyFormat > 0 && p_EmailItemObj.BodyFormat < 4)
                {
                    p_RDOMailObj.BodyFormat = p_EmailItemObj.BodyFormat;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.Categories))
                {
                    p_RDOMailObj.Categories = p_EmailItemObj.Categories;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.CC))
                {
                    p_RDOMailObj.CC = validate_address(p_EmailItemObj.CC);
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.Companies))
                {
                    p_RDOMailObj.Companies = (string)p_EmailItemObj.Companies;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.ConversationTopic))
                {
                    p_RDOMailObj.ConversationTopic = (string)p_EmailItemObj.ConversationTopic;
                }
                // The deferred delivery time is copied whatever its value, with no sentinel check
                // like the one used for the other dates.
                p_RDOMailObj.DeferredDeliveryTime = p_EmailItemObj.DeferredDeliveryTime;
                if (p_EmailItemObj.DeleteAfterSubmit)
                {
                    p_RDOMailObj.DeleteAfterSubmit = p_EmailItemObj.DeleteAfterSubmit;
                }
                if (p_EmailItemObj.DownloadPictures)
                {
                    p_RDOMailObj.DownloadPictures = p_EmailItemObj.DownloadPictures;
                }
                //DownloadState  WONT BE IMPLEMENTED
                //EnableSharedAttachments WONT BE IMPLEMENTED
                if (p_EmailItemObj.FlagIcon > 0 && p_EmailItemObj.FlagIcon <= 6)
                {
                    // Flag icons are copied only in the range 1 to 6.
                    p_RDOMailObj.FlagIcon = p_EmailItemObj.FlagIcon;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.FlagRequest))
                {
                    p_RDOMailObj.FlagRequest = (string)p_EmailItemObj.FlagRequest;
                }
                if (p_EmailItemObj.FlagStatus > 0)
                {
                    p_RDOMailObj.FlagStatus = p_EmailItemObj.FlagStatus;
                }
                if (p_EmailItemObj.HidePaperClip)
                {
                    p_RDOMailObj.HidePaperClip = p_EmailItemObj.HidePaperClip;
                }

                try
                {
                    // The charset comes from the HTML string even when the bytes in
                    // ByteArrHtmlBody are what gets written.
                    String sCharSet = this.getCharSet(p_EmailItemObj.HTMLBody);
                    if (p_EmailItemObj.ByteArrHtmlBody != null && p_EmailItemObj.ByteArrHtmlBody.Length > 0)
                    {
                        // With a declared charset and no codepage, the bytes are converted from
                        // that charset to UTF-8. For example, charset=windows-1252 with
                        // InternetCodepage 0 turns the bytes into a UTF-8 string for HTMLBody. An
                        // unknown charset name makes GetEncoding throw, and then no HTML body is
                        // set.
                        if (sCharSet != "" && p_EmailItemObj.InternetCodepage == 0)
                        {
                            p_RDOMailObj.HTMLBody = Encoding.UTF8.GetString(Encoding.Convert(Encoding.GetEncoding(sCharSet), Encoding.UTF8, p_EmailItemObj.ByteArrHtmlBody));
                        }
                        else if (p_EmailItemObj.InternetCodepage != 0)
                        {
                            // With a codepage present, the bytes go unchanged into binary property
                            // 0x1013, and the codepage itself is written further down.
                            p_RDOMailObj.set_Fields("http://schemas.microsoft.com/mapi/proptag/0x10130102", p_EmailItemObj.ByteArrHtmlBody);
                        }
                        else if (!String.IsNullOrEmpty(p_EmailItemObj.HTMLBody))
                        {
                            p_RDOMailObj.HTMLBody = p_EmailItemObj.HTMLBody;
                        }
                        
                    }
                    else if (!String.IsNullOrEmpty(p_EmailItemObj.HTMLBody))
                    {
                        // Without a byte array, the HTML string is used as is.
                        p_RDOMailObj.HTMLBody = p_EmailItemObj.HTMLBody;
                    }
                }
                catch (Exception e)
                {
                    m_objLogFile.LogInformation(e.Message);
                    m_objLogFile.LogInformation(e.StackTrace);
                }

                // Importance is copied only for values 0 to 2, and Sensitivity below only for 0 to
                // 3.
                if (p_EmailItemObj.Importance >= 0 && p_EmailItemObj.Importance <= 2)
                {
                    p_RDOMailObj.Importance = (int)p_EmailItemObj.Importance;
                }
                if (p_EmailItemObj.InternetCodepage > 0)
                {
                    p_RDOMailObj.InternetCodepage = (int)p_EmailItemObj.InternetCodepage;
                }
                // Both branches write "IPM.Note", so every message written here ends up with that
                // class whatever the source holds.
                if (!String.IsNullOrEmpty(p_EmailItemObj.MessageClass) && "IPM.Note" == p_EmailItemObj.MessageClass)

                {
                    p_RDOMailObj.MessageClass = p_EmailItemObj.MessageClass;
                }
                else
                {
                    p_RDOMailObj.MessageClass = "IPM.Note";
                }

                if (!String.IsNullOrEmpty(p_EmailItemObj.Mileage))
                {
                    p_RDOMailObj.Mileage = p_EmailItemObj.Mileage;
                }
                if (p_EmailItemObj.NoAging)
                {
                    p_RDOMailObj.NoAging = p_EmailItemObj.NoAging;
                }
                if (p_EmailItemObj.OriginatorDeliveryReportRequested)
                {
                    p_RDOMailObj.OriginatorDeliveryReportRequested = p_EmailItemObj.OriginatorDeliveryReportRequested;
                }
                if (p_EmailItemObj.ReadReceiptRequested)
                {
                    p_RDOMailObj.ReadReceiptRequested = p_EmailItemObj.ReadReceiptRequested;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.ReceivedByName))
                {
                    p_RDOMailObj.ReceivedByName = p_EmailItemObj.ReceivedByName;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.ReceivedOnBehalfOfName))
                {
                    p_RDOMailObj.ReceivedOnBehalfOfName = p_EmailItemObj.ReceivedOnBehalfOfName;
                }
                // A date equal to the parsed sentinel value counts as unset and is not copied; the
                // same test guards ReminderTime and SentOn.
                if (p_EmailItemObj.ReceivedDateTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
                {
                    p_RDOMailObj.ReceivedTime = p_EmailItemObj.ReceivedDateTime;
                }
                if (p_EmailItemObj.RecipientReassignmentProhibited)
                {
                    p_RDOMailObj.RecipientReassignmentProhibited = p_EmailItemObj.RecipientReassignmentProhibited;
                }
                if (p_EmailItemObj.ReminderOverrideDefault)
                {
                    p_RDOMailObj.ReminderOverrideDefault = p_EmailItemObj.ReminderOverrideDefault;
                }
                if (p_EmailItemObj.ReminderPlaySound)
                {
                    p_RDOMailObj.ReminderPlaySound = p_EmailItemObj.ReminderPlaySound;
                }
                //RetentionExpirationTime WONT BE IMPLEMENTED
                if (p_EmailItemObj.ReminderSet)
                {
                    // ReminderSet is always written, so a false source clears any reminder flag
                    // the destination had.
                    p_RDOMailObj.ReminderSet = true;
                }
                else
                {
                    p_RDOMailObj.ReminderSet = false;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.ReminderSoundFile))
                {
                    p_RDOMailObj.ReminderSoundFile = (string)p_EmailItemObj.ReminderSoundFile;
                }
                if (p_EmailItemObj.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
                {
                    p_RDOMailObj.ReminderTime = p_EmailItemObj.ReminderTime;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.RTFBody))
                {
                    // RTF of five characters or fewer is not written at all. Text that does not
                    // start with "{\rtf" and has no compression set has its NUL characters removed
                    // first.
                    if (p_EmailItemObj.RTFBody.Length > 4)
                    {
                        if (!(p_EmailItemObj.RTFBody[0] == '{' && p_EmailItemObj.RTFBody[1] == '\\' && p_EmailItemObj.RTFBody[2] == 'r' && p_EmailItemObj.RTFBody[3] == 't' && p_EmailItemObj.RTFBody[4] == 'f'))
                        {
                            if (p_EmailItemObj.RTFCompression == 0)
                            {
                                int c = 0;
                                // Each found NUL is cut out and the search resumes at the same
                                // index, since the later text has shifted left. For example,
                                // "ab\0cd\0" becomes "abcd\0", then "abcd". The loop runs only
                                // while the next NUL is found past index 0.
                                while ((c = (int)p_EmailItemObj.RTFBody.IndexOf((char)0x00, c)) > 0)
                                {

                                    // This rewrites the source item's RTFBody as well, not only
                                    // the value sent to the RDOMail.
                                    p_EmailItemObj.RTFBody = p_EmailItemObj.RTFBody.Substring(0, c) + p_EmailItemObj.RTFBody.Substring(c + 1);

                                }
                            }
                        }

                        p_RDOMailObj.RTFBody = (object)p_EmailItemObj.RTFBody;

                    }
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.SenderEmailAddress))
                {
                    p_RDOMailObj.SenderEmailAddress = p_EmailItemObj.SenderEmailAddress;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.SenderEmailType))
                {
                    // The value written is the source's sender type in both branches.
                    if (Constants.SMTP != p_EmailItemObj.SenderEmailType)
                    {
                        p_RDOMailObj.SenderEmailType = p_EmailItemObj.SenderEmailType;
                    }
                    else
                    {
                        p_RDOMailObj.SenderEmailType = Constants.SMTP;
                    }
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.SenderEntryID))
                {
                    p_RDOMailObj.SenderEntryID = p_EmailItemObj.SenderEntryID;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.SenderName))
                {
                    p_RDOMailObj.SenderName = p_EmailItemObj.SenderName;
                }

                if (p_EmailItemObj.Sensitivity >= 0 && p_EmailItemObj.Sensitivity < 4)
                {
                    p_RDOMailObj.Sensitivity = (int)p_EmailItemObj.Sensitivity;
                }

                // 0x0042001F is a Unicode-string property tag. When SenderName is empty, the
                // sender address is written in its place, so the tag still gets a value if an
                // address exists.
                string strSenderNameKey = "http://schemas.microsoft.com/mapi/proptag/0x0042001F";
                if (!String.IsNullOrEmpty(p_EmailItemObj.SenderName))
                {
                    p_RDOMailObj.set_Fields(strSenderNameKey, p_EmailItemObj.SenderName);
                }
                else if (!String.IsNullOrEmpty(p_EmailItemObj.SenderEmailAddress)) // Adding hack as sender name is mandatory
                {
                    p_RDOMailObj.set_Fields(strSenderNameKey, p_EmailItemObj.SenderEmailAddress);
                }

                // Every non-draft message is marked as sent; for drafts, Sent is left untouched.
                if (!p_bIsDraft)
                {
                    p_RDOMailObj.Sent = true;
                }



                if (p_EmailItemObj.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM"))
                {
                    p_RDOMailObj.SentOn = p_EmailItemObj.SentOn;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.SentOnBehalfOfEmailAddress))
                {
                    p_RDOMailObj.SentOnBehalfOfEmailAddress = p_EmailItemObj.SentOnBehalfOfEmailAddress;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.SentOnBehalfOfEmailType))
                {
                    p_RDOMailObj.SentOnBehalfOfEmailType = p_EmailItemObj.SentOnBehalfOfEmailType;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.SentOnBehalfOfEntryID))
                {
                    p_RDOMailObj.SentOnBehalfOfEntryID = p_EmailItemObj.SentOnBehalfOfEntryID;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.SentOnBehalfOfName))
                {
                    p_RDOMailObj.SentOnBehalfOfName = p_EmailItemObj.SentOnBehalfOfName;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.Subject))
                {
                    p_RDOMailObj.Subject = p_EmailItemObj.Subject;
                }
                if (!String.IsNullOrEmpty(p_EmailItemObj.To))
                {
                    p_RDOMailObj.To = validate_address(p_EmailItemObj.To);
                }
                
                
                


                // The read state is copied whatever its value, so a false source marks the message
                // unread.
                p_RDOMailObj.UnRead = p_EmailItemObj.UnRead;
                //UserAPSettingString WONT BE IMPLEMENTED
                //UserAPSettingStringCollection WONT BE IMPLEMENTED
                //UserProperties WONT BE IMPLEMENTED
                if (!String.IsNullOrEmpty(p_EmailItemObj.VotingOptions))
                {
                    p_RDOMailObj.VotingOptions = p_EmailItemObj.VotingOptions;
                }

                if (!String.IsNullOrEmpty(p_EmailItemObj.VotingResponse))
                {
                    p_RDOMailObj.VotingResponse = p_EmailItemObj.VotingResponse;
                }
                // Each of the following extra properties sits in its own try with an empty catch,
                // so a failed write skips only that property and the copy goes on.
                try
                {
                    if (!String.IsNullOrEmpty(p_EmailItemObj.Contacts))
                    {
                        p_RDOMailObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", p_EmailItemObj.Contacts);
                    }
                }
                catch (Exception)
                { }
                try
                {
                    if (!String.IsNullOrEmpty(p_EmailItemObj.InetAcctID))
                    {
                        p_RDOMailObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8581001F", p_EmailItemObj.InetAcctID);
                    }
                }
                catch (Exception)
                { }
                try
                {
                    if (!String.IsNullOrEmpty(p_EmailItemObj.InetAcctName))
                    {
                        p_RDOMailObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8580001F", p_EmailItemObj.InetAcctName);
                    }
                }
                catch (Exception)
                { }
                try
                {
                    if (!String.IsNullOrEmpty(p_EmailItemObj.RemoteEID))
                    {
                        p_RDOMailObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062014-0000-0000-C000-000000000046}/8F010102", p_EmailItemObj.RemoteEID);
                    }
                }
                catch (Exception)
                { }
                try
                {
                    if (!String.IsNullOrEmpty(p_EmailItemObj.XMailer))
                    {
                        p_RDOMailObj.set_Fields("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/x-mailer", p_EmailItemObj.XMailer);
                    }
                }
                catch (Exception)
                { }
                
                try
                {
                    if (!String.IsNullOrEmpty(p_EmailItemObj.NextSendAcct))
                    {
                        // These hex tags end in 001F, the Unicode-string type, and carry the next
                        // and primary send accounts when present.
                        p_RDOMailObj.set_Fields(0x0E29001F, p_EmailItemObj.NextSendAcct);
                    }
                }
                catch
                {

                }

                try
                {
                    if (!String.IsNullOrEmpty(p_EmailItemObj.PrimarySentAcct))
                    {
                        p_RDOMailObj.set_Fields(0x0E28001F, p_EmailItemObj.PrimarySentAcct);
                    }
                }
                catch
                {

                }

                try{
                if(!String.IsNullOrEmpty(p_EmailItemObj.TransportMessageHeader))
                {
                    // The decimal tag equals 0x007D001F (0x7D × 65536 + 0x1F = 8192031), a
                    // Unicode-string tag in the same form as the hex tags around it.
                    p_RDOMailObj.set_Fields(8192031, p_EmailItemObj.TransportMessageHeader);
                }
                }
                catch (Exception)
                {}
                try
                {
                    if (!String.IsNullOrEmpty(p_EmailItemObj.InternetMessageID))
                    {
                        p_RDOMailObj.set_Fields(0x1035001F, p_EmailItemObj.InternetMessageID);
                    }
                }
                catch (Exception)
                { }


                try
                {
                    if (!String.IsNullOrEmpty(p_EmailItemObj.ListUnsubscribe))
                    {
                         // The decimal tag equals 0x1045001F (0x1045 × 65536 + 0x1F = 272957471),
                         // again a Unicode-string tag.
                         p_RDOMailObj.set_Fields(272957471, p_EmailItemObj.ListUnsubscribe);

                    }
                }
                catch (Exception)
                { }

                // The caller is left to save the RDOMail.
                return true;
            }
            catch (Exception e)
            {
                m_objLogFile.LogInformation(e.Message);
                m_objLogFile.LogInformation(e.StackTrace);
                // An exception outside the per-step catches is logged, and false is returned;
                // properties already written stay on the RDOMail.
                return false;
            }
        }

        #endregion

        #endregion

        #endregion
    }
}

/*
 * Writes mail items into a PST store through the Redemption RDO library. saveSysEmailToPST is the
 * main path. It creates a message in a named folder and can skip the message when an item with the
 * same received time already holds the same MD5 fingerprint in its "SysUserProp" user property;
 * GetNoteMD5Hash builds that fingerprint using createDateTime and createMD5Hash. The message is
 * then filled either by importing an EML file or by mapping fields through EmailItemToRDOMail, and
 * saved in a loop that reacts to disk-full errors. The destination session and store fields are
 * shared state: splitNewPST opens a new store into them, and Release saves, logs off and clears
 * them.
 */
using System;
using System.IO;
using Logger;
using System.Security.Cryptography;
using System.Text;
using TORTEZA.SysMessagingItems;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Redemption;
using System.Windows.Forms;

namespace PSTWriter
{
    public partial class RedemptionWriter : PSTWriter
    {
        /// <summary>
        /// Static constructor: creates the shared logger once per type, before any instance member
        /// runs, so the methods below can log their caught exceptions through m_objLogFile.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static RedemptionWriter()
        {
            m_objLogFile = new ExceptionLogger("LuceneSearchEngine");
        }

        /// <summary>
        /// Saves one source mail into the folder named p_folderName of the current destination
        /// store. It returns true only when oNewMsgItem.Save succeeded. It returns false when a
        /// duplicate is found, when Save fails or is never attempted, or when an exception occurs.
        /// Exceptions inside are logged rather than rethrown. The finally block releases the COM
        /// objects it tracks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool saveSysEmailToPST(Mail p_sysEmail, string p_tmpEmlPath, string p_folderName, string p_pstFileName, out string p_NewPstFileName, bool p_avoidDuplicates)
        {
            string f_strMethodName = "saveSysEmailToPST";
            bool _bNoteExist = false;
            bool blIsSaved = false;
            bool isDraft = false;
            RDOMail oDupItem = null;
            RDOItems oDupItems = null;
            RDOMail oDupMsgItem = null;
            RDOMail oNewMsgItem = null;
            RDOAddressEntry oSrcAddressEntry = null;

            // The out parameter must be assigned before any return path. It is set to the input
            // file name and is not changed anywhere later in this method.
            p_NewPstFileName = p_pstFileName;

            try
            {
                try
                {
                    RDOFolder oNewFolder = null;
                    string _strEMLFilePath = p_tmpEmlPath;
                    oNewFolder = CreateFolderIfNotPresent(p_folderName);

                    // This is the item that gets filled in below. It is written to the store only
                    // by the Save loop near the end; on the duplicate path it is released without
                    // being saved.
                    oNewMsgItem = (RDOMail)oNewFolder.Items.Add(rdoItemType.olMail);
                    try
                    {
                        
                        //Email Existence Check
                        if (p_avoidDuplicates)
                        {
                            // Duplicate check: a second, scratch item receives the EML import. Its
                            // fingerprint is then computed the same way as for stored items. The
                            // scratch item is not saved here and is released in the finally block.
                            oDupItem = (RDOMail)oNewFolder.Items.Add(rdoItemType.olMail);
                            if (oDupItem != null)
                            {
                                oDupItem.Import(_strEMLFilePath, PSTFormatsType.olRFC822_Redemption);
                            }

                            string sMessageItem = GetNoteMD5Hash(oDupItem);

                            // The arguments follow createDateTime's parameter order (day, month,
                            // second, minute, hour, year). The result is a "year-MM-dd HH:mm:ss"
                            // string used both in the filter below and inside the fingerprint.
                            string sDateCreated = createDateTime(oDupItem.ReceivedTime.Day, oDupItem.ReceivedTime.Month, oDupItem.ReceivedTime.Second, oDupItem.ReceivedTime.Minute, oDupItem.ReceivedTime.Hour, oDupItem.ReceivedTime.Year);
                            string sRestrictKey = "ReceivedTime";
                            // The filter narrows the candidates to items whose ReceivedTime equals
                            // the scratch item's. Only those candidates have their fingerprints
                            // compared, so a copy whose received time differs is never treated as
                            // a duplicate.
                            oDupItems = (RDOItems)oNewFolder.Items.Restrict(sRestrictKey + " = '" + sDateCreated + "'");
                            // RDO collections are 1-based, so the index runs from 1 to Count
                            // inclusive.
                            for (int i = 1; i <= oDupItems.Count; i++)
                            {
                                oDupMsgItem = (RDOMail)oDupItems.get_Item(i);
                                // Items saved by this method carry their fingerprint in
                                // "SysUserProp". Candidates without that property return null and
                                // are skipped.
                                RDOUserProperty oDupProp = oDupMsgItem.UserProperties.Find("SysUserProp");
                                if (oDupProp != null)
                                {
                                    // An exact string match of the two MD5 hex strings marks the
                                    // message as already present and ends the scan at the first
                                    // hit.
                                    if (sMessageItem == oDupProp.Value.ToString())
                                    {
                                        if (Marshal.IsComObject(oDupProp)) Marshal.ReleaseComObject(oDupProp);
                                        _bNoteExist = true;
                                        break;
                                    }
                                    else
                                    {
                                        if (oDupProp != null)
                                        {
                                            if (Marshal.IsComObject(oDupProp)) Marshal.ReleaseComObject(oDupProp);
                                            oDupProp = null;
                                        }
                                    }
                                }
                             }
                            if (Marshal.IsComObject(oDupItems)) Marshal.ReleaseComObject(oDupItems);
                        }
                        //Email Existense Check 

                        if (_bNoteExist)
                        {
                            // Duplicate path: the method returns false without touching the new
                            // item's content. The finally block still runs and releases the
                            // scratch item, the collections and the new item.
                            _bNoteExist = false;
                            return false;
                        }
                        else
                        {
                            // When the duplicate check ran, the hash comes from the scratch
                            // import. Otherwise it is computed from oNewMsgItem as it stands at
                            // this point, before any content is imported or mapped into it.
                            string sMsgItemHash = GetNoteMD5Hash(oDupItem != null ? oDupItem : oNewMsgItem);
                            // Storing the fingerprint on the new item is what lets a later call
                            // with p_avoidDuplicates find this item through the "SysUserProp"
                            // lookup above.
                            RDOUserProperty oNewUserProp1 = (RDOUserProperty)oNewMsgItem.UserProperties.Add("SysUserProp", rdoUserPropertyType.olText, null, null);
                            oNewUserProp1.Value = sMsgItemHash;

                            if (oNewMsgItem != null)
                            {
                                // Field mapping through EmailItemToRDOMail is chosen in four
                                // cases: the source has an OLE object, there is no EML path, the
                                // EML file does not exist, or the source size is at or above the
                                // fixed threshold. Only in the remaining case is the EML file
                                // imported.
                                if (IsOLEObjectPresent(p_sysEmail) || String.IsNullOrEmpty(_strEMLFilePath) || !File.Exists(_strEMLFilePath) || p_sysEmail.Size >= 52428800)
                                {
                                    // isDraft is true only when the folder name, upper-cased,
                                    // equals "DRAFTS", so "Drafts" and "drafts" both count.
                                    isDraft = oNewFolder.Name.ToUpper() == "DRAFTS" ? true : false;
                                    EmailItemToRDOMail(p_sysEmail, ref oNewMsgItem, isDraft);
                                }
                                else
                                {
                                    if (!String.IsNullOrEmpty(_strEMLFilePath) && File.Exists(_strEMLFilePath))
                                    {
                                        try
                                        {
                                            // Import first uses Redemption's own RFC822 parser. If
                                            // the result has size 0 and no sender address, sender
                                            // name or body, the same file is imported again with
                                            // the olRFC822_Outlook format.
                                            oNewMsgItem.Import(_strEMLFilePath, PSTFormatsType.olRFC822_Redemption);
                                            if (oNewMsgItem.Size == 0 && string.IsNullOrEmpty(oNewMsgItem.SenderEmailAddress) && string.IsNullOrEmpty(oNewMsgItem.SenderName) && string.IsNullOrEmpty(oNewMsgItem.Body))
                                            {
                                                oNewMsgItem.Import(_strEMLFilePath, PSTFormatsType.olRFC822_Outlook);
                                            }
                                            // The received time always comes from the source
                                            // object, replacing whatever the import set. It is
                                            // assigned once more after the other fields further
                                            // down.
                                            oNewMsgItem.ReceivedTime = p_sysEmail.ReceivedDateTime;

                                            // Recipient fields set by the import are kept. The
                                            // source's To, CC and BCC only fill fields that came
                                            // out empty, and validate_address rewrites them from
                                            // comma-separated to semicolon-terminated form.
                                            if (String.IsNullOrEmpty(oNewMsgItem.To))
                                            {
                                                if (!String.IsNullOrEmpty(p_sysEmail.To))
                                                {
                                                    oNewMsgItem.To = validate_address(p_sysEmail.To);
                                                }
                                            }
                                            if (String.IsNullOrEmpty(oNewMsgItem.CC))
                                            {
                                                if (!String.IsNullOrEmpty(p_sysEmail.CC))
                                                {
                                                    oNewMsgItem.CC = validate_address(p_sysEmail.CC);
                                                }
                                            }

                                            if (String.IsNullOrEmpty(oNewMsgItem.BCC))
                                            {
                                                if (!String.IsNullOrEmpty(p_sysEmail.BCC))
                                                {
                                                    oNewMsgItem.BCC = validate_address(p_sysEmail.BCC);
                                                }
                                            }

                                            // The due date is copied only together with a
                                            // non-empty flag request, so a due date without a
                                            // request is dropped.
                                            if (!String.IsNullOrEmpty(p_sysEmail.FlagRequest))
                                            {
                                                oNewMsgItem.FlagRequest = p_sysEmail.FlagRequest;
                                                oNewMsgItem.FlagDueBy = p_sysEmail.FlagDueBy;
                                            }
                                            if (p_sysEmail.ReminderSet == true)
                                            {
                                                oNewMsgItem.ReminderSet = true;
                                                oNewMsgItem.ReminderTime = p_sysEmail.ReminderTime;
                                            }
                                            // Importance is copied only when it lies in the range
                                            // 0 to 2. Any other value leaves whatever the import
                                            // produced.
                                            if (p_sysEmail.Importance >= 0 && p_sysEmail.Importance <= 2)
                                            {
                                                oNewMsgItem.Importance = p_sysEmail.Importance;
                                            }
                                            // Failures setting categories or the RTF body are
                                            // swallowed here. They would otherwise reach the catch
                                            // below, which remaps the whole item through
                                            // EmailItemToRDOMail.
                                            try
                                            {
                                                if (!String.IsNullOrEmpty(p_sysEmail.Categories))
                                                { oNewMsgItem.Categories = p_sysEmail.Categories; }
                                            }
                                            catch { }

                                            try
                                            {
                                                if (!String.IsNullOrEmpty(p_sysEmail.RTFBody))
                                                {
                                                    oNewMsgItem.RTFBody = p_sysEmail.RTFBody;
                                                }
                                            }
                                            catch { }

                                            oNewMsgItem.SentOn = p_sysEmail.SentOn;
                                            oNewMsgItem.ReceivedTime = p_sysEmail.ReceivedDateTime;
                                            // Marks the item as sent after the sent and received
                                            // times are set, so it is stored as a sent message,
                                            // not as an unsent one.
                                            oNewMsgItem.Sent = true;

                                            //Populate Embedded Emls
                                            if (IsEmbeddedItemsPresent(p_sysEmail) == true)
                                            {                                               
                                                // The counter is an Int16, so the loop assumes the
                                                // attachment count fits in that range.
                                                for(Int16 iAttachCount=0; iAttachCount < p_sysEmail.Attachments.Count; iAttachCount++)
                                                {
                                                    try
                                                    {
                                                        TORTEZA.SysMessagingItems.Attachment objAttachment = (TORTEZA.SysMessagingItems.Attachment)p_sysEmail.Attachments[iAttachCount];
                                                        if (objAttachment != null)
                                                        {
                                                            if (objAttachment.IsEmbeded == true && objAttachment.EmbeddedMessage != null)
                                                            {
                                                               
                                                                TORTEZA.SysMessagingItems.GenericMessageItem regeMail = (GenericMessageItem)objAttachment.EmbeddedMessage;

                                                                RDOAttachment objRdoAttachMentMail = null;
                                                                Object oMailItem = oNewMsgItem as Object;

                                                                // The switch keys on the embedded object's full type
                                                                // name in lower case. Every listed case passes the
                                                                // same "mail" type string to
                                                                // MapToRDOEmbeddedAttachmentObject. Type names not
                                                                // listed fall through, and the attachment is
                                                                // skipped.
                                                                switch (regeMail.GetType().ToString().ToLower())
                                                                {
                                                                    case "torteza.sysmessagingitems.contactitem":
                                                                        //Map Email to RDO
                                                                        MapToRDOEmbeddedAttachmentObject("torteza.sysmessagingitems.mail", ref oMailItem, ref  objRdoAttachMentMail, objAttachment);
                                                                        break;
                                                                    case "torteza.sysmessagingitems.appointmentitem":
                                                                        //Map Email to RDO
                                                                        MapToRDOEmbeddedAttachmentObject("torteza.sysmessagingitems.mail", ref oMailItem, ref objRdoAttachMentMail, objAttachment);
                                                                        break;
                                                                    case "torteza.sysmessagingitems.noteitem":
                                                                        //Map Email to RDO
                                                                        MapToRDOEmbeddedAttachmentObject("torteza.sysmessagingitems.mail", ref oMailItem, ref  objRdoAttachMentMail, objAttachment);
                                                                        break;
                                                                    case "torteza.sysmessagingitems.journalitem":
                                                                        //Map Email to RDO
                                                                        MapToRDOEmbeddedAttachmentObject("torteza.sysmessagingitems.mail", ref oMailItem, ref  objRdoAttachMentMail, objAttachment);
                                                                        break;
                                                                    case "torteza.sysmessagingitems.taskitem":
                                                                        //Map Email to RDO
                                                                        MapToRDOEmbeddedAttachmentObject("torteza.sysmessagingitems.mail", ref oMailItem, ref objRdoAttachMentMail, objAttachment);
                                                                        break;
                                                                    case "torteza.sysmessagingitems.mail":
                                                                        //Map Email to RDO
                                                                        MapToRDOEmbeddedAttachmentObject("torteza.sysmessagingitems.mail", ref oMailItem, ref objRdoAttachMentMail, objAttachment);
                                                                        break;

                                                                }
                                                            }
                                                            else
                                                            {
                                                                //Handle EML files
                                                                if (!string.IsNullOrEmpty(objAttachment.FileName) && objAttachment.FileName.EndsWith(".eml"))
                                                                {
                                                                    try
                                                                    {
                                                                        string sSavePath = null, sSubject = null, sTempAttachFile = null;

                                                                        if (!String.IsNullOrEmpty(objAttachment.FileName))
                                                                        {
                                                                            // The subject is the file name cut at the first
                                                                            // ".eml". For example, "report.eml" gives "report",
                                                                            // and that subject also names the .msg file.
                                                                            sSubject = Path.GetFileName(objAttachment.FileName).Remove(Path.GetFileName(objAttachment.FileName).IndexOf(".eml"));
                                                                        }
                                                                        else { sSubject = "No subject"; }

                                                                        if (!String.IsNullOrEmpty(objAttachment.FileName))
                                                                        {
                                                                            // "Attach" is a relative path, so the temporary
                                                                            // files land under the process's current working
                                                                            // directory.
                                                                            sTempAttachFile = Path.Combine("Attach", Path.GetFileName(objAttachment.FileName));
                                                                        }
                                                                        else { sTempAttachFile = Path.Combine("Attach", "no subject.eml"); }

                                                                        if (!System.IO.Directory.Exists("Attach"))
                                                                        {
                                                                            System.IO.Directory.CreateDirectory("Attach");
                                                                        }

                                                                        // The bytes are written only when AsArray is
                                                                        // non-null. The import below reads whatever file is
                                                                        // then at that path.
                                                                        if (objAttachment.AsArray != null)
                                                                        {
                                                                            File.WriteAllBytes(sTempAttachFile, objAttachment.AsArray);
                                                                        }

                                                                        sSavePath = Path.Combine("Attach", sSubject + ".msg");

                                                                        RDOMail oMailPST = null;
                                                                        // A temporary item in the same folder parses the
                                                                        // .eml file. SaveAs then writes it out as a .msg
                                                                        // file, which is what gets attached.
                                                                        oMailPST = (RDOMail)oNewFolder.Items.Add(rdoDefaultFolders.olFolderInbox);
                                                                        oMailPST.Import(sTempAttachFile, PSTFormatsType.olRFC822_Redemption);
                                                                        oMailPST.SaveAs(sSavePath, rdoSaveAsType.olMSG);

                                                                        // The .msg is attached at the source attachment's
                                                                        // position, with "subject.msg" as its display name.
                                                                        oNewMsgItem.Attachments.Add(sSavePath, null, objAttachment.Position, sSubject + ".msg");

                                                                        // The whole "Attach" directory is deleted after each
                                                                        // .eml attachment, and failures are ignored, so each
                                                                        // pass recreates it as needed.
                                                                        try
                                                                        {
                                                                            if (System.IO.Directory.Exists("Attach"))
                                                                            {
                                                                                System.IO.Directory.Delete("Attach", true);
                                                                            }
                                                                        }
                                                                        catch
                                                                        { }

                                                                    }
                                                                    catch (Exception ex)
                                                                    {
                                                                        m_objLogFile.LogInformation("In else");
                                                                        m_objLogFile.LogError("RedemptionWriter", f_strMethodName, ex);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        m_objLogFile.LogInformation("In loop");
                                                        m_objLogFile.LogError("RedemptionWriter", f_strMethodName, ex);
                                                    }
                                                }
                                                // Runs once, after every attachment has been
                                                // processed, on the same item that received the
                                                // converted attachments.
                                                RemoveAllEmbededEMLAttachments(ref oNewMsgItem);
                                            }
                                            //Populate Embedded Emls

                                            oNewMsgItem.UnRead = p_sysEmail.UnRead;
                                        }
                                        catch (Exception InnerEx)
                                        {
                                            m_objLogFile.LogDebug(" Exception for mail : " + p_sysEmail.Subject);
                                            m_objLogFile.LogDebug(" Exception for mail : " + _strEMLFilePath);
                                            m_objLogFile.LogError("RedemptionWriter", f_strMethodName + "::: Creating Mail Inner ->", " Exception :" + InnerEx);
                                            isDraft = oNewFolder.Name.ToUpper() == "DRAFTS" ? true : false;
                                            EmailItemToRDOMail(p_sysEmail, ref oNewMsgItem, isDraft);
                                        }
                                    }
                                    else
                                    {
                                        m_objLogFile.LogDebug("Export not handled for this case..!!");
                                    }
                                }

                            }

                            // The sender is set only when both the name and the address are
                            // present. The resulting one-off SMTP entry becomes both Sender and
                            // SentOnBehalfOf.
                            if (!String.IsNullOrEmpty(p_sysEmail.SenderName) && !String.IsNullOrEmpty(p_sysEmail.SenderEmailAddress))
                            {
                                string sEntryID = "";
                                // When SenderName contains "@", the two values are passed in
                                // swapped order, so the name goes in the address slot and the
                                // address becomes the display name.
                                if (!p_sysEmail.SenderName.Contains("@"))
                                {
                                    sEntryID = m_RDOSessionForDest.AddressBook.CreateOneOffEntryID(p_sysEmail.SenderName, "SMTP", p_sysEmail.SenderEmailAddress, false, true);
                                }
                                else
                                {
                                    sEntryID = m_RDOSessionForDest.AddressBook.CreateOneOffEntryID(p_sysEmail.SenderEmailAddress, "SMTP", p_sysEmail.SenderName, false, true);
                                }
                                oSrcAddressEntry = m_RDOSessionForDest.AddressBook.GetAddressEntryFromID(sEntryID);
                                oNewMsgItem.Sender = oSrcAddressEntry;
                                oNewMsgItem.SentOnBehalfOf = oSrcAddressEntry;

                            }

                            // Save retry loop, which runs only while DiskFullContinue is true. If
                            // it is false on entry, Save is never attempted and the method returns
                            // false. A successful Save sets the result and leaves the loop.
                            while (DiskFullContinue)
                            {

                                try
                                {
                                    oNewMsgItem.Save();
                                    blIsSaved = true;

                                    break;
                                }
                                catch (Exception ex)
                                {
                                    // On a disk-full message the drive-full event is raised,
                                    // blIsSaved is reset, and the loop tries again for as long as
                                    // DiskFullContinue stays true.
                                    if (ex.Message.Contains("MAPI_E_NOT_ENOUGH_DISK"))
                                    {
                                        RaiseOnExportDriveFull();
                                    }
                                    else if (ex.Message.Contains("MAPI_E_NOT_ENOUGH_MEMORY") && !String.IsNullOrEmpty(_strEMLFilePath) && File.Exists(_strEMLFilePath))
                                    {
                                        // On an out-of-memory error, when the EML file exists, the
                                        // item is re-imported with the olRFC822_Outlook format and
                                        // saved. blIsSaved is then reset to false, so the loop
                                        // calls Save again on its next pass. If this inner Save
                                        // throws, the exception escapes to the catch below.
                                        oNewMsgItem.Import(_strEMLFilePath, PSTFormatsType.olRFC822_Outlook);
                                        oNewMsgItem.Save();
                                    }
                                    else
                                    {
                                        // Any other save error is logged and ends the loop with a
                                        // false result.
                                        m_objLogFile.LogError("RedemptionWriter", f_strMethodName, ex);
                                        blIsSaved = false;
                                        break;
                                    }
                                    blIsSaved = false;
                                }
                            }
                        }
                    }
                    catch (Exception InnerEx)
                    {
                        // The drive-full event fires here only when the message contains the code
                        // preceded by a space. A failure reaching this catch always yields false.
                        if (InnerEx.Message.Contains(" MAPI_E_NOT_ENOUGH_DISK"))
                        {
                            RaiseOnExportDriveFull();
                        }
                        blIsSaved = false;
                        m_objLogFile.LogError("RedemptionWriter", f_strMethodName + "::: Creating Mail Inner ->", " Exception :" + InnerEx);
                    }
                }
                catch (Exception OuterEx)
                {
                    // Errors raised before the inner try, such as from CreateFolderIfNotPresent or
                    // the first Items.Add, are logged here, and the method returns false.
                    m_objLogFile.LogError("RedemptionWriter", f_strMethodName + "::: Creating Mail Outer->", " Exception :" + OuterEx);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", f_strMethodName + "::: Outer loop ->", " Exception :" + ex);
            }
            finally
            {
                // Releases the scratch item, the filtered collection, the last candidate examined
                // and the new item. Each field is nulled after release.
                if (oDupItem != null)
                {
                    if (Marshal.IsComObject(oDupItem)) Marshal.ReleaseComObject(oDupItem);
                    oDupItem = null;
                }
                if (oDupItems != null)
                {
                    if (Marshal.IsComObject(oDupItems)) Marshal.ReleaseComObject(oDupItems);
                    oDupItems = null;
                }
                if (oDupMsgItem != null)
                {
                    if (Marshal.IsComObject(oDupMsgItem)) Marshal.ReleaseComObject(oDupMsgItem);
                    oDupMsgItem = null;
                }
                if (oNewMsgItem != null)
                {
                    if (Marshal.IsComObject(oNewMsgItem)) Marshal.ReleaseComObject(oNewMsgItem);
                    oNewMsgItem=null;
                }
            }
            return blIsSaved;
        }

        /// <summary>
        /// Rewrites a comma-separated list so every element ends with ";". For example, "a, b"
        /// splits into "a" and " b" and gives "a; b;" (inner spaces are kept), while "a" gives
        /// "a;". A null input throws; the callers here check for empty values first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string validate_address(string str)
        {
            string mailid = string.Empty;
            if (str.Contains(","))
            {
                foreach (String adrr in str.Split(','))
                {
                    mailid = mailid + adrr + ";";
                }
            }
            else
            {
                mailid = str + ";";
            }
            return mailid;
        }

        /// <summary>
        /// Builds and saves a mail item purely from the source object's fields, with no EML import
        /// and no duplicate check. The received time is set equal to the sent time. Any exception
        /// is logged and leaves the item unsaved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createMailItem(RDOFolder p_objDestFolder, Mail p_objSysEmail)
        {
            string f_strMethodName = "createMailItem";
            try
            {
                RDOMail oMailItem = (RDOMail)p_objDestFolder.Items.Add(p_objDestFolder.DefaultItemType);
                oMailItem.SentOn = p_objSysEmail.SentOn;
                oMailItem.ReceivedTime = oMailItem.SentOn;
                oMailItem.ReceivedByName = p_objSysEmail.ReceivedByName;
                oMailItem.SenderEmailAddress = p_objSysEmail.SenderEmailAddress;
                oMailItem.To = p_objSysEmail.To;
                oMailItem.CC = p_objSysEmail.CC;
                oMailItem.BCC = p_objSysEmail.BCC;
                oMailItem.Subject = p_objSysEmail.Subject;
                oMailItem.DeleteAfterSubmit = Convert.ToBoolean(p_objSysEmail.IsDeleted);
                oMailItem.FlagStatus = (rdoFlagStatus)p_objSysEmail.FlagStatus;
                oMailItem.Importance = Convert.ToInt16(p_objSysEmail.Importance);
                oMailItem.ReadReceiptRequested = p_objSysEmail.ReadReceiptRequested;
                string[] au = null;
                string strActualSender;
                // A null SenderName throws at this point, and the outer catch logs it, so no item
                // is saved. The split keeps the last segment after "<" or "@" in strActualSender.
                if (p_objSysEmail.SenderName.Contains("\\"))
                {
                    au = p_objSysEmail.SenderName.Split('<');
                }
                else if (p_objSysEmail.SenderName.Contains("<"))
                {
                    au = p_objSysEmail.SenderName.Split('<');
                }
                else
                {
                    au = p_objSysEmail.SenderName.Split('@');
                }
                strActualSender = au[au.Length - 1];
                oMailItem.SenderName = p_objSysEmail.SenderName;
                oMailItem.Sent = true;
                // The whole To string is added as a single recipient entry, not split into
                // separate recipients.
                oMailItem.Recipients.Add(oMailItem.To);
                oMailItem.SentOnBehalfOfName = p_objSysEmail.SentOnBehalfOfName;
                oMailItem.OriginatorDeliveryReportRequested = p_objSysEmail.OriginatorDeliveryReportRequested;
                // The switch compares the format's string name. RICHTEXT and HTML set BodyFormat
                // and DownloadPictures before the body, PLAINTEXT sets only the body, and any
                // other value leaves the body unset.
                switch (p_objSysEmail.BodyFormat.ToString())
                {
                    case "RICHTEXT":
                        oMailItem.DownloadPictures = true;
                        oMailItem.BodyFormat = 1;
                        oMailItem.Body = p_objSysEmail.Body;
                        break;
                    case "HTML":
                        oMailItem.DownloadPictures = true;
                        oMailItem.BodyFormat = 2;
                        oMailItem.Body = p_objSysEmail.Body;
                        break;
                    case "PLAINTEXT":
                        oMailItem.Body = p_objSysEmail.Body;
                        break;
                }

                if (p_objSysEmail.Attachments.Count > 0)
                {
                    IList List = p_objSysEmail.Attachments as IList;
                    // Each attachment is written to the temp folder under its own file name,
                    // attached, and then deleted. position is declared inside the loop, so
                    // ++position is 1 for every attachment. A failure on one attachment is logged
                    // and the others still proceed.
                    foreach (TORTEZA.SysMessagingItems.Attachment objAttach in List)
                    {
                        try
                        {
                            int position = 0;
                            string FilePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(objAttach.FileName));
                            File.WriteAllBytes(FilePath, objAttach.AsArray);
                            oMailItem.Attachments.Add(FilePath, 1, ++position, "");
                            File.Delete(FilePath);
                        }
                        catch (Exception exc)
                        {
                            m_objLogFile.LogError("RedemptionWriter", f_strMethodName + ": Adding Attachments -> ", " Exception :" + exc);
                        }
                    }
                }
                oMailItem.Sent = true;
                oMailItem.Save();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", f_strMethodName + " -> ", " Exception :" + ex);
            }
        }

        /// <summary>
        /// Splits a semicolon-separated list. A null input throws inside the try, which logs it and
        /// returns null. An empty string returns a single empty element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] getAttachmentPaths(string p_strAttachPaths)
        {
            string f_strMethodName = "getAttachmentPaths";
            string[] strArr = null;
            try
            {
                strArr = p_strAttachPaths.Split(';');
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", f_strMethodName, " Exception :" + ex);
            }
            return strArr;
        }

        /// <summary>
        /// Switches output to another PST file. It closes the current session, opens a new
        /// RDOSession, logs onto the store at f_fileName under its file name without extension, and
        /// points the destination root at the store's IPM root folder. An exception is logged and
        /// can leave these fields only partly updated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void splitNewPST(string f_fileName)
        {
            string f_strMethodName = "splitNewPST";

            string sDisplayName = string.Empty;

            try
            {

                CloseExistingSession();
                m_RDOSessionForDest = new RDOSession();
                if (m_RDOSessionForDest == null)
                {
                    return;
                }
                sDisplayName = System.IO.Path.GetFileNameWithoutExtension(f_fileName);
                m_RDOPstStoreDest = m_RDOSessionForDest.LogonPstStore(f_fileName, 1, sDisplayName);
                m_RDOFolderDest = m_RDOPstStoreDest.IPMRootFolder;

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", f_strMethodName, " Exception :" + ex);
            }
        }

        /// <summary>
        /// Builds the duplicate fingerprint. The pieces, comma-joined in order, are the sender
        /// address, the trimmed subject, the formatted received time and an empty user part,
        /// followed by the recipient segments and the MD5 hashes of the body and the HTML body. The
        /// whole string is then hashed once more with MD5. On any exception it returns an empty
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNoteMD5Hash(RDOMail p_EmailObj)
        {

            string f_strMethodName = "GetNoteMD5Hash";
            string sRetVal=string.Empty;
            try
            {
                #region Note Logic

                string sSubject = "";

                // Single quotes are doubled, so "it's" becomes "it''s". This is done before the
                // subject and sender enter the fingerprint, so stored and fresh hashes stay
                // comparable only while this rule is unchanged.
                if (string.IsNullOrEmpty(p_EmailObj.Subject)) { sSubject = ""; } else { sSubject = p_EmailObj.Subject; sSubject = sSubject.Trim(); sSubject = sSubject.Replace("'", "''"); }

                string sSenderEmailAddress = "";

                if (string.IsNullOrEmpty(p_EmailObj.SenderEmailAddress)) { sSenderEmailAddress = ""; } else { sSenderEmailAddress = p_EmailObj.SenderEmailAddress; sSenderEmailAddress = sSenderEmailAddress.Replace("'", "''"); }


                string sDateCreated = null;
                if (p_EmailObj.ReceivedTime.ToString() != "")
                {
                    sDateCreated = createDateTime(p_EmailObj.ReceivedTime.Day, p_EmailObj.ReceivedTime.Month, p_EmailObj.ReceivedTime.Second, p_EmailObj.ReceivedTime.Minute, p_EmailObj.ReceivedTime.Hour, p_EmailObj.ReceivedTime.Year);
                }
                else
                {
                    sDateCreated = "";
                }


                string user = "";
                string sNoteData = "";



                sNoteData = sSenderEmailAddress.Trim() + "," + sSubject.Trim() + "," + sDateCreated.Trim() + "," + user.Trim();

                string To = "";

                To += p_EmailObj.To;

                To += ",";

                if (To != null)
                {
                    sNoteData = sNoteData + "," + To.Trim();
                }

                string CC = "";

                CC += p_EmailObj.To;

                CC += ",";


                if (CC != null)
                {
                    sNoteData = sNoteData + "," + CC.Trim();
                }

                if (p_EmailObj.Body != null)
                {
                    string sNoteText = p_EmailObj.Body.Trim();
                    // Space characters (not tabs or line breaks) are removed before hashing the
                    // body. Bodies that differ only in spaces therefore give the same fingerprint.
                    sNoteData = sNoteData + "," + createMD5Hash(sNoteText.Replace(" ", System.String.Empty));
                }

                if (p_EmailObj.HTMLBody != null)
                {
                    string note = p_EmailObj.HTMLBody;
                    if (note != null)
                    {
                        string sNoteText = note.Trim();
                        sNoteData = sNoteData + "," + createMD5Hash(sNoteText.Replace(" ", System.String.Empty));
                    }
                }
                sRetVal = createMD5Hash(sNoteData);

                #endregion
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", f_strMethodName, ex);
            }
            return (sRetVal);
        }

        /// <summary>
        /// Returns the MD5 of the input as 32 uppercase hex characters, two per byte of the 16-byte
        /// hash. The bytes come from ASCII encoding, which maps every non-ASCII character to "?",
        /// so texts that differ only in such characters hash the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string createMD5Hash(string input)
        {

            // Use input string to calculate MD5 hash
            MD5 md5 = MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Formats the time parts as "year-MM-dd HH:mm:ss". Note the unusual parameter order: day,
        /// month, second, minute, hour, year. Each part below 10 gets a leading zero, while the
        /// year is used as given. For example, hour 9, minute 7 and second 4 give "09:07:04", and
        /// second 0 takes the else branch and gives "00". On exception it returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string createDateTime(int p_iDay, int p_iMonth, int p_iSec, int p_iMin, int p_iHr, int p_iYear)
        {
            string f_strMethodName = "createDateTime";
            int _iDay = 0;
            int _iMonth = 0;
            int _iHour = 0;
            int _iMinute = 0;
            int _iSecond = 0;
            int iSeconds = 0;
            int iPreSeconds = 0;
            string _sDay = "";
            string _sMonth = "";
            string _sYear = "";
            string _sSecond = "";
            string _sMinute = "";
            string _sMillisecond = "";
            string _sHour = "";

            string _dateTime = "";

            try
            {
                _iDay = p_iDay;
                _iMonth = p_iMonth;
                _iSecond = p_iSec;
                _iMinute = p_iMin;
                _iHour = p_iHr;
                _sYear = p_iYear.ToString();

                if (_iHour < 10)
                {
                    _sHour = "0" + _iHour.ToString();
                }
                else
                {
                    _sHour = _iHour.ToString();
                }
                if (_iMinute < 10)
                {
                    _sMinute = "0" + _iMinute.ToString();
                }
                else
                {
                    _sMinute = _iMinute.ToString();
                }
                if (_iSecond > 0)
                {
                    iPreSeconds = _iSecond;
                    if (iPreSeconds < 10)
                    {
                        _sSecond = "0" + iPreSeconds.ToString();
                    }
                    else
                    {
                        _sSecond = iPreSeconds.ToString();
                    }
                }
                else
                {
                    iPreSeconds = _iSecond;
                    _sSecond = "0" + iPreSeconds.ToString();
                }
                if (_iSecond < 59)
                {
                    iSeconds = _iSecond + 1;
                    if (iSeconds < 10)
                    {
                        _sMillisecond = "0" + iSeconds.ToString();
                    }
                    else
                    {
                        _sMillisecond = iSeconds.ToString();
                    }
                }
                else
                {
                    iPreSeconds = _iSecond;
                    _sMillisecond = "0" + iSeconds.ToString();
                }

                if (_iDay < 10)
                {
                    _sDay = "0" + _iDay.ToString();
                }
                else
                {
                    _sDay = _iDay.ToString();
                }
                if (_iMonth < 10)
                {
                    _sMonth = "0" + _iMonth.ToString();
                }
                else
                {
                    _sMonth = _iMonth.ToString();
                }

                // Pumps pending Windows Forms messages in the middle of every call, so UI events
                // can run while this formatting is in progress.
                Application.DoEvents();

                StringBuilder sbMessageBuilder = new StringBuilder(100);
                sbMessageBuilder.AppendFormat("{0}-{1}-{2} {3}:{4}:{5}", _sYear, _sMonth, _sDay, _sHour, _sMinute, _sSecond);
                _dateTime = sbMessageBuilder.ToString();

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", f_strMethodName, ex);
            }
            return _dateTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Guid GetWriterID()
        {
            // Returns the writer's identifier held in m_guid.
            return m_guid;
        }

        /// <summary>
        /// Finishes the current store: it deletes an "Attach" folder beside the PST file, saves the
        /// store, logs off, releases and nulls the store and session fields, and forces a garbage
        /// collection. The steps run in order inside one try block, so a failure in any step skips
        /// the ones after it and is only logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Release()
        {
            string f_strMethodName = "Release";
            string root = string.Empty;
            try
            {


                // The "Attach" folder is looked up next to m_pstFileName, which is a different
                // location from the working-directory "Attach" folder used while saving .eml
                // attachments.
                root = Path.GetDirectoryName(m_pstFileName);
                root = root +Path.DirectorySeparatorChar + @"Attach";

                
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }



                m_RDOPstStoreDest.Save();
                m_RDOSessionForDest.Logoff();
                if (Marshal.IsComObject(m_RDOPstStoreDest)) Marshal.ReleaseComObject(m_RDOPstStoreDest);
                if (Marshal.IsComObject(m_RDOSessionForDest)) Marshal.ReleaseComObject(m_RDOSessionForDest);
                if (m_RDOPstStoreDest != null)
                {
                    m_RDOPstStoreDest = null;
                }
                if (m_RDOSessionForDest != null)
                {
                    m_RDOSessionForDest = null;
                }


                GC.Collect();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", f_strMethodName, ex);
            }
        }
    }
}

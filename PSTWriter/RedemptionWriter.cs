using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Logger;
using Redemption;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;

namespace PSTWriter
{
    /// <summary>
    /// The RedemptionWriter's own part: its store, the IWriter members that put folders and items into the PST,
    /// and the helpers the other parts call.
    /// </summary>
    public partial class RedemptionWriter : PSTWriter
    {
        #region Fields
        private static ExceptionLogger m_objLogFile;
        private RDOSession m_RDOSessionForDest = null;
        private RDOPstStore m_RDOPstStoreDest = null;
        private RDOFolder m_RDOFolderDest = null;
        private Guid m_guid = Guid.Empty;
        private string m_pstFileName = null;

        /// <summary>The MAPI properties the item helpers set that have no property of their own on the RDO items.</summary>
        private const int PR_GIVEN_NAME = 0x3A06001F;
        /// <summary>
        /// Named properties use the form schemas.microsoft.com/mapi/id/{property set}/ followed by
        /// id and type. Here 8083001F is id 0x8083 with type 0x001F (string). The ones below ending
        /// in 0003 are 32-bit integers, so they must be given int values.
        /// </summary>
        private const string PidLidEmail1EmailAddress = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/8083001F";
        private const string PidLidBusyStatus = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82050003";
        private const string PidLidNoteColor = "http://schemas.microsoft.com/mapi/id/{0006200E-0000-0000-C000-000000000046}/8B000003";
        private const string PidLidNoteX = "http://schemas.microsoft.com/mapi/id/{0006200E-0000-0000-C000-000000000046}/8B040003";
        private const string PidLidNoteY = "http://schemas.microsoft.com/mapi/id/{0006200E-0000-0000-C000-000000000046}/8B050003";
        private const string PidLidTaskActualEffort = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/81100003";
        private const string PidLidTaskOwnership = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/81290003";
        #endregion

        #region Constructor
        /// <summary>Opens (or creates) the PST file the parameters name.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RedemptionWriter(CreateWriterParams p_objCreateParams)
        {
            // Every instance gets a new id, even when the path inside the try below fails.
            m_guid = Guid.NewGuid();
            // An exception here is logged, not rethrown, so the constructor always returns an
            // instance.
            try
            {
                m_pstFileName = p_objCreateParams.p_strPath;
                splitNewPST(m_pstFileName);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", "RedemptionWriter", ex);
            }
        }
        #endregion

        #region IWriter
        /// <summary>Creates the folder's path in the PST.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool AddFolder(Folder p_objFolder)
        {
            try
            {
                // A null folder is false with no exception. Otherwise the call succeeds only when
                // CreateRDOFolder returns a folder.
                return p_objFolder != null && CreateRDOFolder(p_objFolder) != null;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", "AddFolder", ex);
            }
            return false;
        }

        /// <summary>Writes one item into the folder: a mail from its .eml, the other kinds from their properties.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool AddItem(Folder p_objFolder, CreateParams p_objParams)
        {
            string f_strMethodName = "AddItem";
            bool blIsSaved = false;
            ItemInfo objInfo = new ItemInfo();
            try
            {
                // This early return skips both export events below. A null item is reported to the
                // caller only by the false result.
                if (p_objParams == null || p_objParams.objGenericMsgItem == null)
                {
                    return false;
                }
                GenericMessageItem objItem = p_objParams.objGenericMsgItem;
                objInfo.Subject = objItem.Subject;
                objInfo.FolderPath = p_objFolder != null ? p_objFolder.m_folderPath : null;
                // The match is on the exact runtime type's full name, lower-cased. A subclass of
                // Mail, for example, does not match here and falls to default.
                switch (objItem.GetType().ToString().ToLower())
                {
                    case "torteza.sysmessagingitems.mail":
                        Mail objMail = (Mail)objItem;
                        string strNewPstFileName;
                        objInfo.Type = ItemType.MAIL;
                        objInfo.EmlPath = objMail.m_strEMLFilePath;
                        objInfo.ReaderID = objMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        // When no folder is given, the mail's own folder path is used.
                        blIsSaved = saveSysEmailToPST(objMail, objMail.m_strEMLFilePath, objInfo.FolderPath ?? objMail.m_strFolderPath, m_pstFileName, out strNewPstFileName, false);
                        break;
                    case "torteza.sysmessagingitems.contactitem":
                        // The && means SaveRDOItem runs only when the conversion returned true.
                        RDOContactItem objRdoContact = (RDOContactItem)CreateRDOFolder(p_objFolder).Items.Add(rdoItemType.olContactItem);
                        objInfo.Type = ItemType.CONTACT;
                        blIsSaved = ContactItemToRDOCont((ContactItem)objItem, ref objRdoContact) && SaveRDOItem(objRdoContact);
                        break;
                    case "torteza.sysmessagingitems.appointmentitem":
                        RDOAppointmentItem objRdoAppt = (RDOAppointmentItem)CreateRDOFolder(p_objFolder).Items.Add(rdoItemType.olAppointmentItem);
                        objInfo.Type = ItemType.CALENDAR;
                        blIsSaved = AppointmentItemToRDOAppt((AppointmentItem)objItem, ref objRdoAppt) && SaveRDOItem(objRdoAppt);
                        break;
                    case "torteza.sysmessagingitems.noteitem":
                        RDONoteItem objRdoNote = (RDONoteItem)CreateRDOFolder(p_objFolder).Items.Add(rdoItemType.olNoteItem);
                        objInfo.Type = ItemType.NOTE;
                        blIsSaved = NoteItemToRDONote((NoteItem)objItem, ref objRdoNote) && SaveRDOItem(objRdoNote);
                        break;
                    case "torteza.sysmessagingitems.taskitem":
                        RDOTaskItem objRdoTask = (RDOTaskItem)CreateRDOFolder(p_objFolder).Items.Add(rdoItemType.olTaskItem);
                        objInfo.Type = ItemType.TASK;
                        blIsSaved = TaskItemToRDOTask((TaskItem)objItem, ref objRdoTask) && SaveRDOItem(objRdoTask);
                        break;
                    case "torteza.sysmessagingitems.journalitem":
                        RDOJournalItem objRdoJrnl = (RDOJournalItem)CreateRDOFolder(p_objFolder).Items.Add(rdoItemType.olJournalItem);
                        objInfo.Type = ItemType.JOURNAL;
                        blIsSaved = JournalItemToRDOJrnl((JournalItem)objItem, ref objRdoJrnl) && SaveRDOItem(objRdoJrnl);
                        break;
                    case "torteza.sysmessagingitems.distlistitem":
                        RDODistListItem objRdoDistLst = (RDODistListItem)CreateRDOFolder(p_objFolder).Items.Add(rdoItemType.olDistributionListItem);
                        // Distribution lists are reported as CONTACT, because ItemType has no kind
                        // of its own for them.
                        objInfo.Type = ItemType.CONTACT;
                        blIsSaved = DistListItemToRDODistLst((DistListItem)objItem, ref objRdoDistLst) && SaveRDOItem(objRdoDistLst);
                        break;
                    default:
                        // blIsSaved stays false, so an unknown kind raises the failure event.
                        m_objLogFile.LogError("RedemptionWriter", f_strMethodName, "Item of an unknown kind: " + objItem.GetType());
                        break;
                }
            }
            catch (Exception ex)
            {
                // ErrorMsg is filled only when an exception is thrown. A plain false result leaves
                // it null.
                objInfo.ErrorMsg = ex.Message;
                m_objLogFile.LogError("RedemptionWriter", f_strMethodName, ex);
            }
            // Every call that passes the null check raises exactly one of the two events.
            if (blIsSaved)
            {
                RaiseOnExportSuccess(objInfo);
            }
            else
            {
                RaiseOnExportFailure(objInfo);
            }
            return blIsSaved;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems)
        {
            // &= rather than && keeps going after a failure, so every item is still tried. An
            // empty array returns true, and a null array throws.
            bool blAllSaved = true;
            foreach (GenericMessageItem objItem in p_objItems)
            {
                // Only the item is set. The other CreateParams fields keep their defaults.
                CreateParams objParams = new CreateParams();
                objParams.objGenericMsgItem = objItem;
                blAllSaved &= AddItem(p_objFolder, objParams);
            }
            return blAllSaved;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool AddFolderItems(Folder p_objFolder, CreateParams[] p_objParams)
        {
            // Every entry is tried even after a failure. The result is true only if all of them
            // were saved.
            bool blAllSaved = true;
            foreach (CreateParams objParams in p_objParams)
            {
                blAllSaved &= AddItem(p_objFolder, objParams);
            }
            return blAllSaved;
        }
        #endregion

        #region Helpers
        /// <summary>Saves the store that is open and logs off, before another store is opened.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseExistingSession()
        {
            try
            {
                // The order is save the store, release it, then log off and release the session.
                // Logging off first would leave the store unsaved.
                if (m_RDOSessionForDest != null)
                {
                    if (m_RDOPstStoreDest != null)
                    {
                        m_RDOPstStoreDest.Save();
                        if (Marshal.IsComObject(m_RDOPstStoreDest)) Marshal.ReleaseComObject(m_RDOPstStoreDest);
                    }
                    m_RDOSessionForDest.Logoff();
                    if (Marshal.IsComObject(m_RDOSessionForDest)) Marshal.ReleaseComObject(m_RDOSessionForDest);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", "CloseExistingSession", ex);
            }
            finally
            {
                // The fields are cleared even if save or logoff threw, so the next open starts
                // from no session. The folder is cleared with them because it belonged to that
                // store.
                m_RDOFolderDest = null;
                m_RDOPstStoreDest = null;
                m_RDOSessionForDest = null;
            }
        }

        /// <summary>Saves an item that is not a mail, while the disk has room (as the mails are saved).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveRDOItem(RDOMail p_objRdoItem)
        {
            // If DiskFullContinue is already false, nothing is saved and false is returned.
            while (DiskFullContinue)
            {
                try
                {
                    p_objRdoItem.Save();
                    return true;
                }
                catch (Exception ex)
                {
                    // A full disk is recognised only by this text in the message. Any other error
                    // ends the attempt at once.
                    if (!ex.Message.Contains("MAPI_E_NOT_ENOUGH_DISK"))
                    {
                        m_objLogFile.LogError("RedemptionWriter", "SaveRDOItem", ex);
                        return false;
                    }
                    // Handlers can free space and leave DiskFullContinue true so the save is
                    // retried, or set it false to give up.
                    RaiseOnExportDriveFull();
                }
            }
            return false;
        }

        /// <summary>True when the mail carries other items, or .eml files, as attachments.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEmbeddedItemsPresent(Mail p_objMail)
        {
            if (p_objMail == null || p_objMail.Attachments == null)
            {
                return false;
            }
            foreach (object objItem in p_objMail.Attachments)
            {
                TORTEZA.SysMessagingItems.Attachment objAttachment = objItem as TORTEZA.SysMessagingItems.Attachment;
                // This .eml test is case-sensitive, so "A.EML" does not count.
                if (objAttachment != null && ((objAttachment.IsEmbeded && objAttachment.EmbeddedMessage != null) || (!string.IsNullOrEmpty(objAttachment.FileName) && objAttachment.FileName.EndsWith(".eml"))))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Removes the .eml attachments that the import kept, once they are attached again as .msg items.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveAllEmbededEMLAttachments(ref RDOMail p_objRdoMail)
        {
            try
            {
                // Attachment indexes start at 1. Walking down from Count keeps the indexes not yet
                // visited valid while items are deleted.
                for (int i = p_objRdoMail.Attachments.Count; i >= 1; i--)
                {
                    RDOAttachment objAttachment = p_objRdoMail.Attachments.Item(i);
                    if (!string.IsNullOrEmpty(objAttachment.FileName) && objAttachment.FileName.EndsWith(".eml", StringComparison.OrdinalIgnoreCase))
                    {
                        objAttachment.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the removal partway. Attachments already deleted stay
                // deleted.
                m_objLogFile.LogError("RedemptionWriter", "RemoveAllEmbededEMLAttachments", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContactItemToRDOCont(ContactItem p_objContact, ref RDOContactItem p_objRdoContact)
        {
            try
            {
                if (!string.IsNullOrEmpty(p_objContact.FirstName))
                {
                    p_objRdoContact.set_Fields(PR_GIVEN_NAME, p_objContact.FirstName);
                }
                if (!string.IsNullOrEmpty(p_objContact.Email1Address))
                {
                    p_objRdoContact.set_Fields(PidLidEmail1EmailAddress, p_objContact.Email1Address);
                }
                // Fallback example: with no subject, no first name and no address, a VCardPath of
                // C:\in\ann.vcf gives "ann". If all are empty, the subject is null.
                p_objRdoContact.Subject = FirstNonEmpty(p_objContact.Subject, p_objContact.FirstName, p_objContact.Email1Address, Path.GetFileNameWithoutExtension(p_objContact.VCardPath));
                AttachSourceFile(p_objContact.VCardPath, p_objRdoContact);
                // This runs after the fallback and overwrites the subject only with a non-empty
                // item subject.
                SetCommonProperties(p_objContact, p_objRdoContact);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", "ContactItemToRDOCont", ex);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AppointmentItemToRDOAppt(AppointmentItem p_objAppointment, ref RDOAppointmentItem p_objRdoAppointment)
        {
            try
            {
                // The cast is needed because the busy-status property holds a 32-bit integer.
                p_objRdoAppointment.set_Fields(PidLidBusyStatus, (int)p_objAppointment.BusyStatus);
                p_objRdoAppointment.Subject = FirstNonEmpty(p_objAppointment.Subject, Path.GetFileNameWithoutExtension(p_objAppointment.ICSPath));
                AttachSourceFile(p_objAppointment.ICSPath, p_objRdoAppointment);
                SetCommonProperties(p_objAppointment, p_objRdoAppointment);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", "AppointmentItemToRDOAppt", ex);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NoteItemToRDONote(NoteItem p_objNote, ref RDONoteItem p_objRdoNote)
        {
            try
            {
                p_objRdoNote.set_Fields(PidLidNoteColor, p_objNote.Color);
                p_objRdoNote.set_Fields(PidLidNoteX, p_objNote.Left);
                p_objRdoNote.set_Fields(PidLidNoteY, p_objNote.Top);
                SetCommonProperties(p_objNote, p_objRdoNote);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", "NoteItemToRDONote", ex);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TaskItemToRDOTask(TaskItem p_objTask, ref RDOTaskItem p_objRdoTask)
        {
            try
            {
                p_objRdoTask.set_Fields(PidLidTaskActualEffort, p_objTask.ActualWork);
                p_objRdoTask.set_Fields(PidLidTaskOwnership, p_objTask.Ownership);
                p_objRdoTask.Sensitivity = p_objTask.Sensitivity;
                SetCommonProperties(p_objTask, p_objRdoTask);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", "TaskItemToRDOTask", ex);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool JournalItemToRDOJrnl(JournalItem p_objJournal, ref RDOJournalItem p_objRdoJournal)
        {
            try
            {
                SetCommonProperties(p_objJournal, p_objRdoJournal);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", "JournalItemToRDOJrnl", ex);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DistListItemToRDODistLst(DistListItem p_objDistList, ref RDODistListItem p_objRdoDistList)
        {
            try
            {
                SetCommonProperties(p_objDistList, p_objRdoDistList);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("RedemptionWriter", "DistListItemToRDODistLst", ex);
            }
            return false;
        }

        /// <summary>Attaches the item's source file (its .vcf or .ics), which holds all of the item, when there is one.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachSourceFile(string p_strFilePath, RDOMail p_objRdoItem)
        {
            if (!string.IsNullOrEmpty(p_strFilePath) && File.Exists(p_strFilePath))
            {
                // The file goes in at position 1. A missing or unnamed file is skipped silently.
                p_objRdoItem.Attachments.Add(p_strFilePath, rdoAttachmentType.olByValue, 1, Path.GetFileName(p_strFilePath));
            }
        }

        private static string FirstNonEmpty(params string[] p_arrValues)
        {
            foreach (string strValue in p_arrValues)
            {
                if (!string.IsNullOrEmpty(strValue))
                {
                    return strValue;
                }
            }
            // Returns null for no arguments or when every value is null or empty.
            return null;
        }

        /// <summary>What every kind of item has: subject, importance, read state, notes (RTF) and attachments.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommonProperties(GenericMessageItem p_objItem, RDOMail p_objRdoItem)
        {
            if (!string.IsNullOrEmpty(p_objItem.Subject))
            {
                p_objRdoItem.Subject = p_objItem.Subject;
            }
            // Only 0 to 2 (low, normal, high) are copied. Any other value leaves the item's
            // default importance.
            if (p_objItem.Importance >= 0 && p_objItem.Importance <= 2)
            {
                p_objRdoItem.Importance = p_objItem.Importance;
            }
            if (!string.IsNullOrEmpty(p_objItem.RTFBody))
            {
                p_objRdoItem.RTFBody = p_objItem.RTFBody;
            }
            // UnRead is always copied, unlike the fields above that are copied only when set.
            p_objRdoItem.UnRead = p_objItem.UnRead;
            if (p_objItem.Attachments == null)
            {
                return;
            }
            foreach (object objItem in p_objItem.Attachments)
            {
                TORTEZA.SysMessagingItems.Attachment objAttachment = objItem as TORTEZA.SysMessagingItems.Attachment;
                // Attachments with no content bytes are skipped.
                if (objAttachment == null || objAttachment.AsArray == null)
                {
                    continue;
                }
                string strFilePath = SaveAttachToFile(string.Empty, objAttachment);
                if (!string.IsNullOrEmpty(strFilePath) && File.Exists(strFilePath))
                {
                    p_objRdoItem.Attachments.Add(strFilePath, rdoAttachmentType.olByValue, objAttachment.Position, objAttachment.FileName);
                    // The temp file is deleted after Add, which copies the content into the item
                    // by value.
                    File.Delete(strFilePath);
                }
            }
        }
        #endregion
    }
}

/*
 * Turns an attachment whose payload is an embedded item (mail, contact, appointment, note, task,
 * journal or distribution list) into a Redemption attachment on an existing parent item, and
 * checks whether a mail carries any OLE-object attachment. MapToRDOEmbeddedAttachmentObject first
 * finds the parent's folder. It creates a fresh item of the embedded type there and fills it
 * through the matching conversion method. It saves that item as a temporary .msg file under a
 * relative Attachments directory, then adds the file to the parent's attachment list. The
 * temporary file and the COM item created here are removed in a finally block whether or not those
 * steps succeed. Errors inside either method's try block are logged through m_objLogFile rather
 * than rethrown.
 */
#region Using Directives
using System;
using Redemption;
using System.IO;
using System.Windows.Forms;
using Logger;
using TORTEZA.SysMessagingItems;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#endregion

namespace PSTWriter
{
    public partial class RedemptionWriter : PSTWriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]//---RELEASE MODE OPTIMIZATION CODE MODIFICATION-- NoInlining 
        // METHOD IS NOT INLINE EXPANDED SO THIS MODIFCATION IS REMOVED YOU MUST NOT REMOVE IT TOO
        protected void MapToRDOEmbeddedAttachmentObject(string iCallerType, ref object p_ParentObject, ref Redemption.RDOAttachment p_rdoAttach, TORTEZA.SysMessagingItems.Attachment attach)
        {
            // Declared outside the try so the finally block can delete the file it names. It first
            // holds the base file name and is then rewritten into the full temporary .msg path.
            string strEmbddedMsgPath = null;

            // A null parent returns at once. p_rdoAttach stays as the caller passed it, and no
            // directory or file is created.
            if (p_ParentObject == null)
            {
                return;
            }
            // A null or empty FileName falls back to Untitled, so the temporary path always has a
            // base name.
            if (!string.IsNullOrEmpty(attach.FileName))
            {
                strEmbddedMsgPath = attach.FileName;
            }
            else
            {
                strEmbddedMsgPath = "Untitled";
            }

            // Only the cleaned name forms the temporary path. attach.FileName is still used
            // unchanged as the attachment display name further down.
            strEmbddedMsgPath = removeInvalidChar(strEmbddedMsgPath);

            // Attachments is a relative path, so it resolves against the process's current working
            // directory. These steps run before the try, so a failure here reaches the caller
            // instead of being logged, and the finally cleanup does not run.
            if (!Directory.Exists("Attachments"))
            {
                Directory.CreateDirectory("Attachments");
            }

            // Example: a cleaned name of Report gives Attachments\Report.msg on Windows. The .msg
            // suffix is appended even when the name already ends in .msg, giving a name like
            // Invoice.msg.msg.
            strEmbddedMsgPath = Path.Combine("Attachments", strEmbddedMsgPath + ".msg");
            // The first switch sets at most one of these parent references. The attachment-adding
            // chains below test them in this fixed order to find the parent to attach to.
            Redemption.RDOMail rdoMail = null;
            Redemption.RDOContactItem rdoCont = null;
            Redemption.RDOAppointmentItem rdoAppt = null;
            Redemption.RDONoteItem rdoNote = null;
            Redemption.RDOTaskItem rdoTask = null;
            Redemption.RDOJournalItem rdoJrnl = null;
            Redemption.RDODistListItem rdoDistLst = null;
            Redemption.RDOFolder rdoFolder = null;

            // The second switch sets at most one of these new-item references. They are COM
            // objects created by this method, which is why each is released in the finally block.
            Redemption.RDOMail rdoMessage = null;
            Redemption.RDOContactItem rdoContMessage = null;
            Redemption.RDOAppointmentItem rdoApptMessage = null;
            Redemption.RDONoteItem rdoNoteMessage = null;
            Redemption.RDOTaskItem rdoTaskMessage = null;
            Redemption.RDOJournalItem rdoJrnlMessage = null;
            Redemption.RDODistListItem rdoDistLstMessage = null;

            // Typed views of attach.EmbeddedMessage. They are used to clear its UnRead flag and to
            // pass it to the matching conversion method.
            Mail clsMailMessage = null;
            ContactItem clsContMessage = null;
            AppointmentItem clsApptMessage = null;
            TaskItem clsTaskMessage = null;
            JournalItem clsJrnlMessage = null;
            NoteItem clsNoteMessage = null;
            DistListItem clsDistLstMessage = null;
            try
            {
                string strEmbeddedType;
                // iCallerType must be the lower-cased, namespace-qualified type name of the
                // parent's source item, because string switch matching is case-sensitive. Each
                // case casts p_ParentObject to the matching Redemption item type and takes its
                // Parent as the folder for the temporary item. A value that matches no case leaves
                // rdoFolder null, so the Items.Add call below throws and the catch logs it.
                switch (iCallerType)
                {
                    case "torteza.sysmessagingitems.mail":
                        // If the parent's actual COM type does not match iCallerType, this cast
                        // throws InvalidCastException. The catch then logs it and nothing is
                        // attached.
                        rdoMail = (Redemption.RDOMail)p_ParentObject;
                        rdoFolder = (Redemption.RDOFolder)rdoMail.Parent;
                        break;
                    case "torteza.sysmessagingitems.contactitem":
                        rdoCont = (Redemption.RDOContactItem)p_ParentObject;
                        rdoFolder = (Redemption.RDOFolder)rdoCont.Parent;
                        break;
                    case "torteza.sysmessagingitems.appointmentitem":
                        rdoAppt = (Redemption.RDOAppointmentItem)p_ParentObject;
                        rdoFolder = (Redemption.RDOFolder)rdoAppt.Parent;
                        break;
                    case "torteza.sysmessagingitems.noteitem":
                        rdoNote = (Redemption.RDONoteItem)p_ParentObject;
                        rdoFolder = (Redemption.RDOFolder)rdoNote.Parent;
                        break;
                    case "torteza.sysmessagingitems.taskitem":
                        rdoTask = (Redemption.RDOTaskItem)p_ParentObject;
                        rdoFolder = (Redemption.RDOFolder)rdoTask.Parent;
                        break;
                    case "torteza.sysmessagingitems.journalitem":
                        rdoJrnl = (Redemption.RDOJournalItem)p_ParentObject;
                        rdoFolder = (Redemption.RDOFolder)rdoJrnl.Parent;
                        break;
                    case "torteza.sysmessagingitems.distlistitem":
                        rdoDistLst = (Redemption.RDODistListItem)p_ParentObject;
                        rdoFolder = (Redemption.RDOFolder)rdoDistLst.Parent;
                        break;

                }
                // The embedded object's runtime type picks the branch. GetType().ToString() gives
                // the namespace-qualified name, lower-cased here, so a Mail object yields
                // torteza.sysmessagingitems.mail. A subclass has its own type name and matches no
                // case. A null EmbeddedMessage throws NullReferenceException into the catch.
                strEmbeddedType = attach.EmbeddedMessage.GetType().ToString().ToLower();
                switch (strEmbeddedType)
                {
                    case "torteza.sysmessagingitems.mail":
                        // The new item is created in the parent's folder. Within this method it is
                        // only filled and exported with SaveAs; it is not saved into the folder
                        // here.
                        rdoMessage = rdoFolder.Items.Add(rdoItemType.olMailItem);
                        clsMailMessage = (Mail)attach.EmbeddedMessage;
                        // This changes the caller's attachment object. The source is marked as
                        // read before conversion, so the conversion method receives it with UnRead
                        // false.
                        clsMailMessage.UnRead = false;
                        EmailItemToRDOMail(clsMailMessage, ref rdoMessage, false);
                        // The .msg file must exist before Attachments.Add runs, because Add reads
                        // it by path.
                        rdoMessage.SaveAs(strEmbddedMsgPath, (int)rdoSaveAsType.olMSG);

                        // This chain picks whichever parent reference the first switch set. Add
                        // receives the file path, a null type, attach.Position and a display name.
                        // Every parent kind uses attach.FileName as the display name except a
                        // distribution list, which uses attach.DisplayName even when that differs
                        // from the file name. The same chain repeats in each branch below.
                        if (rdoMail != null)
                        {
                            p_rdoAttach = rdoMail.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoCont != null)
                        {
                            p_rdoAttach = rdoCont.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoAppt != null)
                        {
                            p_rdoAttach = rdoAppt.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoNote != null)
                        {
                            p_rdoAttach = rdoNote.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoTask != null)
                        {
                            p_rdoAttach = rdoTask.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoJrnl != null)
                        {
                            p_rdoAttach = rdoJrnl.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoDistLst != null)
                        {
                            p_rdoAttach = rdoDistLst.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.DisplayName);
                        }

                        break;
                    case "torteza.sysmessagingitems.contactitem":
                        // Contact branch, same order: create in the parent's folder, mark the
                        // source read, convert with ContactItemToRDOCont, export to the temporary
                        // path, then attach from that path.
                        rdoContMessage = (Redemption.RDOContactItem)rdoFolder.Items.Add(rdoItemType.olContactItem);
                        clsContMessage = (ContactItem)attach.EmbeddedMessage;
                        clsContMessage.UnRead = false;
                        ContactItemToRDOCont(clsContMessage, ref rdoContMessage);
                        rdoContMessage.SaveAs(strEmbddedMsgPath, (int)rdoSaveAsType.olMSG);
                        if (rdoMail != null)
                        {
                            p_rdoAttach = rdoMail.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);

                        }
                        else if (rdoCont != null)
                        {
                            p_rdoAttach = rdoCont.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoAppt != null)
                        {
                            p_rdoAttach = rdoAppt.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoNote != null)
                        {
                            p_rdoAttach = rdoNote.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoTask != null)
                        {
                            p_rdoAttach = rdoTask.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoJrnl != null)
                        {
                            p_rdoAttach = rdoJrnl.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoDistLst != null)
                        {
                            p_rdoAttach = rdoDistLst.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.DisplayName);
                        }

                        break;
                    case "torteza.sysmessagingitems.appointmentitem":
                        // Appointment branch: creates an appointment item, converts it with
                        // AppointmentItemToRDOAppt and exports it before attaching. The steps run
                        // in the same order as the mail branch.
                        rdoApptMessage = (Redemption.RDOAppointmentItem)rdoFolder.Items.Add(rdoItemType.olAppointmentItem);
                        clsApptMessage = (AppointmentItem)attach.EmbeddedMessage;
                        clsApptMessage.UnRead = false;
                        AppointmentItemToRDOAppt(clsApptMessage, ref rdoApptMessage);
                        rdoApptMessage.SaveAs(strEmbddedMsgPath, (int)rdoSaveAsType.olMSG);
                        if (rdoMail != null)
                        {
                            p_rdoAttach = rdoMail.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);

                        }
                        else if (rdoCont != null)
                        {
                            p_rdoAttach = rdoCont.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoAppt != null)
                        {
                            p_rdoAttach = rdoAppt.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoNote != null)
                        {
                            p_rdoAttach = rdoNote.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoTask != null)
                        {
                            p_rdoAttach = rdoTask.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoJrnl != null)
                        {
                            p_rdoAttach = rdoJrnl.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoDistLst != null)
                        {
                            p_rdoAttach = rdoDistLst.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.DisplayName);
                        }
                        break;
                    case "torteza.sysmessagingitems.noteitem":
                        // Note branch: creates a note item, converts it with NoteItemToRDONote and
                        // exports it to the temporary path before attaching.
                        rdoNoteMessage = (Redemption.RDONoteItem)rdoFolder.Items.Add(rdoItemType.olNoteItem);
                        clsNoteMessage = (NoteItem)attach.EmbeddedMessage;
                        clsNoteMessage.UnRead = false;
                        NoteItemToRDONote(clsNoteMessage, ref rdoNoteMessage);
                        rdoNoteMessage.SaveAs(strEmbddedMsgPath, (int)rdoSaveAsType.olMSG);
                        if (rdoMail != null)
                        {
                            p_rdoAttach = rdoMail.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);

                        }
                        else if (rdoCont != null)
                        {
                            p_rdoAttach = rdoCont.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoAppt != null)
                        {
                            p_rdoAttach = rdoAppt.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoNote != null)
                        {
                            p_rdoAttach = rdoNote.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoTask != null)
                        {
                            p_rdoAttach = rdoTask.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoJrnl != null)
                        {
                            p_rdoAttach = rdoJrnl.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoDistLst != null)
                        {
                            p_rdoAttach = rdoDistLst.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.DisplayName);
                        }
                        break;
                    case "torteza.sysmessagingitems.taskitem":
                        // Task branch: creates a task item, converts it with TaskItemToRDOTask and
                        // exports it to the temporary path before attaching.
                        rdoTaskMessage = (Redemption.RDOTaskItem)rdoFolder.Items.Add(rdoItemType.olTaskItem);
                        clsTaskMessage = (TaskItem)attach.EmbeddedMessage;
                        clsTaskMessage.UnRead = false;
                        TaskItemToRDOTask(clsTaskMessage, ref rdoTaskMessage);
                        rdoTaskMessage.SaveAs(strEmbddedMsgPath, (int)rdoSaveAsType.olMSG);
                        if (rdoMail != null)
                        {
                            p_rdoAttach = rdoMail.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);

                        }
                        else if (rdoCont != null)
                        {
                            p_rdoAttach = rdoCont.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoAppt != null)
                        {
                            p_rdoAttach = rdoAppt.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoNote != null)
                        {
                            p_rdoAttach = rdoNote.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoTask != null)
                        {
                            p_rdoAttach = rdoTask.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoJrnl != null)
                        {
                            p_rdoAttach = rdoJrnl.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoDistLst != null)
                        {
                            p_rdoAttach = rdoDistLst.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.DisplayName);
                        }
                        break;
                    case "torteza.sysmessagingitems.journalitem":
                        // Journal branch: creates a journal item, converts it with
                        // JournalItemToRDOJrnl and exports it to the temporary path before
                        // attaching.
                        rdoJrnlMessage = (Redemption.RDOJournalItem)rdoFolder.Items.Add(rdoItemType.olJournalItem);
                        clsJrnlMessage = (JournalItem)attach.EmbeddedMessage;
                        clsJrnlMessage.UnRead = false;
                        JournalItemToRDOJrnl(clsJrnlMessage, ref rdoJrnlMessage);
                        rdoJrnlMessage.SaveAs(strEmbddedMsgPath, (int)rdoSaveAsType.olMSG);
                        if (rdoMail != null)
                        {
                            p_rdoAttach = rdoMail.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);

                        }
                        else if (rdoCont != null)
                        {
                            p_rdoAttach = rdoCont.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoAppt != null)
                        {
                            p_rdoAttach = rdoAppt.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoNote != null)
                        {
                            p_rdoAttach = rdoNote.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoTask != null)
                        {
                            p_rdoAttach = rdoTask.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoJrnl != null)
                        {
                            p_rdoAttach = rdoJrnl.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoDistLst != null)
                        {
                            p_rdoAttach = rdoDistLst.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.DisplayName);
                        }
                        break;
                    case "torteza.sysmessagingitems.distlistitem":
                        // Distribution-list branch: creates a distribution-list item, converts it
                        // with DistListItemToRDODistLst and exports it to the temporary path
                        // before attaching.
                        rdoDistLstMessage = (Redemption.RDODistListItem)rdoFolder.Items.Add(rdoItemType.olDistributionListItem);
                        clsDistLstMessage = (DistListItem)attach.EmbeddedMessage;
                        clsDistLstMessage.UnRead = false;
                        DistListItemToRDODistLst(clsDistLstMessage, ref rdoDistLstMessage);
                        rdoDistLstMessage.SaveAs(strEmbddedMsgPath, (int)rdoSaveAsType.olMSG);
                        if (rdoMail != null)
                        {
                            p_rdoAttach = rdoMail.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);

                        }
                        else if (rdoCont != null)
                        {
                            p_rdoAttach = rdoCont.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoAppt != null)
                        {
                            p_rdoAttach = rdoAppt.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoNote != null)
                        {
                            p_rdoAttach = rdoNote.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoTask != null)
                        {
                            p_rdoAttach = rdoTask.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoJrnl != null)
                        {
                            p_rdoAttach = rdoJrnl.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.FileName);
                        }
                        else if (rdoDistLst != null)
                        {
                            p_rdoAttach = rdoDistLst.Attachments.Add(strEmbddedMsgPath, null, attach.Position, attach.DisplayName);
                        }
                        break;
                }
                // Commits the new attachment. If no embedded-type case matched, p_rdoAttach still
                // holds whatever the caller passed in. If that value is null, this call throws
                // into the catch.
                p_rdoAttach.Save();
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged and the exception is not rethrown. The
                // caller can only tell success from failure by inspecting p_rdoAttach afterwards.
                m_objLogFile.LogInformation(ex.Message);
                m_objLogFile.LogInformation(ex.StackTrace);
            }
            finally
            {
                // Runs on both success and failure, so no temporary .msg is left in Attachments. A
                // later embedded attachment with the same cleaned name therefore starts without a
                // leftover file at its path.
                if (File.Exists(strEmbddedMsgPath))
                {
                    File.Delete(strEmbddedMsgPath);
                }
                // Only items created in this method are released. The parent casts refer to the
                // caller's p_ParentObject and are left to the caller, and rdoFolder is only set to
                // null. The IsComObject check matters because ReleaseComObject throws
                // ArgumentException for an object that is not a COM object.
                if (rdoMessage != null)
                    if (Marshal.IsComObject(rdoMessage)) Marshal.ReleaseComObject(rdoMessage);
                rdoMessage = null;
                if (rdoContMessage != null)
                    if (Marshal.IsComObject(rdoContMessage)) Marshal.ReleaseComObject(rdoContMessage);
                rdoContMessage = null;
                if (rdoApptMessage != null)
                    if (Marshal.IsComObject(rdoApptMessage)) Marshal.ReleaseComObject(rdoApptMessage);
                rdoApptMessage = null;
                if (rdoNoteMessage != null)
                    if (Marshal.IsComObject(rdoNoteMessage)) Marshal.ReleaseComObject(rdoNoteMessage);
                rdoNoteMessage = null;
                if (rdoTaskMessage != null)
                    if (Marshal.IsComObject(rdoTaskMessage)) Marshal.ReleaseComObject(rdoTaskMessage);
                rdoTaskMessage = null;
                if (rdoJrnlMessage != null)
                    if (Marshal.IsComObject(rdoJrnlMessage)) Marshal.ReleaseComObject(rdoJrnlMessage);
                rdoJrnlMessage = null;
                if (rdoDistLstMessage != null)
                    if (Marshal.IsComObject(rdoDistLstMessage)) Marshal.ReleaseComObject(rdoDistLstMessage);
                rdoDistLstMessage = null;
            rdoFolder = null;
            }
        }



        /// <summary>
        /// To check a perticular email is OLE Message or not.
        /// </summary>
        /// <param name="p_objMail">Email object</param>
        /// <returns>True , If OLE Message is present</returns>
        [MethodImpl(MethodImplOptions.NoInlining)] // METHOD IS NOT INLINE EXPANDED SO THIS MODIFCATION IS REMOVED YOU MUST NOT REMOVE IT TOO
        private bool IsOLEObjectPresent(TORTEZA.SysMessagingItems.Mail p_objMail)
        {
            // Stays false unless an OLE attachment is found. It is also the result when the outer
            // catch handles an exception, since a true value is set only just before the loop
            // ends.
            bool blnAttached = false;
            string strFuncName = "IsOLEObjectPresent";

            try
            {
                // A null mail, a null attachment collection or an empty collection returns false
                // without logging anything.
                if (p_objMail == null || p_objMail.Attachments == null || p_objMail.Attachments.Count == 0)
                {
                    return blnAttached;
                }
                // Count is read once before the loop, so the indexes run from 0 to Count minus 1
                // of the collection as it was at that moment.
                int intCount = p_objMail.Attachments.Count;
                for (Int16 i = 0; i < intCount; i++)
                {
                    try
                    {
                        // Each element is cast to Attachment. An element of another type, or a
                        // failing indexer, throws here. The inner catch logs it and the loop moves
                        // on to the next index, so one bad element does not end the scan.
                        TORTEZA.SysMessagingItems.Attachment attach = (TORTEZA.SysMessagingItems.Attachment)p_objMail.Attachments[i];
                        // Null elements are skipped. The first OLE attachment sets the result and
                        // ends the loop, so with attachments [file, OLE, file] only indexes 0 and
                        // 1 are read.
                        if (attach != null && attach.IsOLEObject)
                        {
                            blnAttached = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Both lines are written for every failing element, so a collection with
                        // several bad elements logs each one in turn.
                        m_objLogFile.LogInformation("In loop");
                        m_objLogFile.LogError("RedemptionWriter", strFuncName, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when reading the collection's Count throws, outside the per-element
                // handling. The method then returns false, just as for a mail with no OLE
                // attachment.
                m_objLogFile.LogError("RedemptionWriter", strFuncName, ex);
            }
            return blnAttached;
        }
    }
}

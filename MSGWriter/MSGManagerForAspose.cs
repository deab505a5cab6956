/*
 * Exports mail, contact, journal, task, sticky-note and appointment items as files under one
 * destination folder, using a set of per-type converters. The constructor builds each converter
 * and subscribes to its drive-full event, and a license check also runs there. AddFolder turns a
 * backslash-separated source path into nested folders under the destination. AddItem and
 * AddFolderItems send each CreateParams through the private Add method, which picks a converter
 * from the item's runtime type and fills an ItemInfo. That ItemInfo is then reported through the
 * base class's success or failure events, and through a file-name-changed event when a long path
 * forced a rename.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using System.Windows.Forms;
using CreateParams = TORTEZA.Writer.CreateParams;

namespace MSGWriter
{
    /// <summary>
    /// MSGWriter implementation whose item saving is done by the converter objects held in its
    /// fields.
    /// </summary>
    class MSGManagerForAspose : MSGWriter
    {
        #region MSGManagerForAspose_Delagate_Declaration

        /// <summary>
        /// Handler signature for reporting that an exported file was saved under a different name
        /// than the one requested.
        /// </summary>
        public delegate void ExportFileNameChanged(ExportFileInfo p_objEptFileInfo);
        /// <summary>
        /// The constructor subscribes this class's own handler, so raising the event from AddItem
        /// ends in RaiseOnFileNameChanged on the base class.
        /// </summary>
        public event ExportFileNameChanged eOnLongPathToExport;

        #endregion
        #region MSGManagerForAspose_String_Declaration

        /// <summary>
        /// Helper used by AddFolder to clean segment names and create directories; its drive-full
        /// event is forwarded like the converters' events.
        /// </summary>
        private Methods m_objMethods;
        private MailToMSGConverter m_objMailToMSGConverter;
        private CalendarToMSGConverter m_objCalendarToMSGConverter;
        private ContactToMSGConverter m_ContactToMSGConverter;
        private JournalToMSGConverter m_JournalToMSGConverter;
        private TaskToMSGConverter m_TaskToMSGConverter;
        private StickyNoteToMSGConverter m_StickyNoteToMSGConverter;
        private string m_DestinationFolderPath;
        /// <summary>
        /// Stays Guid.Empty until the constructor reaches its assignment, so an exception earlier
        /// in construction leaves GetWriterID returning Guid.Empty.
        /// </summary>
        private Guid m_guid = Guid.Empty;

        #endregion
        #region MSGManagerForAspose_Constructor

        /// <summary>
        /// Every failure here, including a failed license check, is caught and logged, so the
        /// constructor never throws and the caller always gets an instance. Fields set before the
        /// failing step keep their values, and later ones stay null.
        /// </summary>
        public MSGManagerForAspose(String p_strDestinationPath)
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure();
                m_DestinationFolderPath = p_strDestinationPath;
                m_objMethods = new Methods();
                m_objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(this.m_objMethods_eDriveFullInfo);

                this.m_objMailToMSGConverter = new MailToMSGConverter();
                m_objMailToMSGConverter.eDriveFullInfo += new MailToMSGConverter.ExportDriveFullInfo(m_objMailToMSGConverter_eDriveFullInfo);

                // The class subscribes to its own public event, so the rename notification built
                // in AddItem is always passed on to the base class, whether or not an outside
                // caller subscribes.
                this.eOnLongPathToExport += new ExportFileNameChanged(m_objMailToMSGConverter_eOnLongPathToExport );

                m_objCalendarToMSGConverter = new CalendarToMSGConverter();
                this.m_objCalendarToMSGConverter.eDriveFullInfo += new CalendarToMSGConverter.ExportDriveFullInfo(m_objCalendarToMSGConverter_eDriveFullInfo);
               
                m_ContactToMSGConverter = new ContactToMSGConverter();
                this.m_ContactToMSGConverter.eDriveFullInfo += new ContactToMSGConverter.ExportDriveFullInfo(m_ContactToMSGConverter_eDriveFullInfo);
                
                m_JournalToMSGConverter = new JournalToMSGConverter();
                this.m_JournalToMSGConverter.eDriveFullInfo += new JournalToMSGConverter.ExportDriveFullInfo(m_JournalToMSGConverter_eDriveFullInfo);
               
                m_TaskToMSGConverter = new TaskToMSGConverter();
                this.m_TaskToMSGConverter.eDriveFullInfo += new TaskToMSGConverter.ExportDriveFullInfo(m_TaskToMSGConverter_eDriveFullInfo);
  
                m_StickyNoteToMSGConverter = new StickyNoteToMSGConverter();
                this.m_StickyNoteToMSGConverter.eDriveFullInfo += new StickyNoteToMSGConverter.ExportDriveFullInfo(m_StickyNoteToMSGConverter_eDriveFullInfo);
                
                // Assigned before the license check, so an instance whose license check failed
                // still has a non-empty writer ID.
                m_guid = Guid.NewGuid();

                // A false result throws, and the exception is handled by the catch just below,
                // which only logs. Construction still completes, and every converter has already
                // been built by this point.
                if (!ValidateLic())
                    throw new Exception();

            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose->MSGManager :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
        }

        #region ValidateLicense

        /// <summary>
        /// Returns true only when FileProtection accepts the license file found in the
        /// application's startup folder. Any exception, such as a missing file, is logged and the
        /// method returns false.
        /// </summary>
        private bool ValidateLic()
        {
            TORTEZA.MailExaminerCommon.FileProtection fp = new TORTEZA.MailExaminerCommon.FileProtection();
            string lic_path = null;
            bool lic_state = false;
            try
            {
                // The license file is looked up next to the running executable, not in the export
                // destination.
                lic_path = System.IO.Path.Combine(Application.StartupPath, "unis000.dat");
                lic_state = fp.IsValidAsposeLicense(lic_path);
            }
            catch (Exception ex) 
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose ===>  ValidateLic  :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }

            return lic_state;
        }

        #endregion
        #region MSGManagerForAspose_Methods_Declaration

        #region MSGManagerForAspose_EventFired_ForDriveFull

        /// <summary>
        /// Each drive-full handler below passes the converter's notification on to the base class's
        /// RaiseOnExportDriveFull. Exceptions from it, including ones thrown by subscribers, are
        /// logged and are not passed back into the converter that raised the event.
        /// </summary>
        private void m_StickyNoteToMSGConverter_eDriveFullInfo()
        {
            try
            {
                this.RaiseOnExportDriveFull();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose->m_StickyNoteToMSGConverter_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        private void m_TaskToMSGConverter_eDriveFullInfo()
        {
            try
            {
                this.RaiseOnExportDriveFull();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose->m_TaskToMSGConverter_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        private void m_JournalToMSGConverter_eDriveFullInfo()
        {
            try
            {
                this.RaiseOnExportDriveFull();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose->m_JournalToMSGConverter_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        private void m_ContactToMSGConverter_eDriveFullInfo()
        {
            try
            {
                this.RaiseOnExportDriveFull();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose->m_ContactToMSGConverter_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        private void m_objCalendarToMSGConverter_eDriveFullInfo()
        {
            try
            {
                this.RaiseOnExportDriveFull();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose->m_objCalendarToMSGConverter_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        private void m_objMailToMSGConverter_eDriveFullInfo()
        {
            try
            {
                this.RaiseOnExportDriveFull();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose->m_objMailToMSGConverter_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same forwarding for the Methods helper, which raises drive-full while folders are being
        /// created.
        /// </summary>
        private void m_objMethods_eDriveFullInfo()
        {
            try
            {
                this.RaiseOnExportDriveFull();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose->m_objMethods_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        #endregion
        #region MSGManagerForAspose_Methods_Implimentation

        #region MSGManagerForAspose_Methods_Implimentation_AddFolder
        /// <summary>
        ///  The folder is not actually created, it only creates the locations for subsequent CreateXXXX( ) methods
        /// </summary>
        /// <param name="p_objFolder"></param>
        /// <returns></returns>
        public override bool AddFolder(Folder p_objFolder)
        {
            string m_strFxName = "AddFolder";
            bool isCreated = false;
            String[] folerPath = null;
            string trimString = null;

            try
            {
                if (p_objFolder == null)
                {
                    MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->" + m_strFxName
                       + " :: " + MessageClass.ErrMsg_FoderObject_Is_Null);

                    return isCreated;
                }
                try
                {
                    // A null or empty folder path only logs an error, and the method then returns
                    // false.
                    if (!string.IsNullOrEmpty(p_objFolder.m_folderPath))
                    {
                        // Leading and trailing backslashes are removed before the split, so a path
                        // such as "\\Inbox\\Sub\\" becomes "Inbox\\Sub" and splits into ["Inbox",
                        // "Sub"], with no empty segments at the ends.
                        trimString = p_objFolder.m_folderPath.Trim('\\');
                        folerPath = trimString.Split('\\');
                        // The trailing backslash is dropped so that the first CreateFolder call
                        // gets a clean parent path.
                        string parentFolder = m_DestinationFolderPath.TrimEnd('\\');

                        for (int i = 0; i < folerPath.Length; i++)
                        {
                            try
                            {
                                // Each segment is cleaned separately, so a character that is
                                // invalid in a file name is handled inside that segment only, and
                                // the backslash separators are kept.
                                string invalidCharRemoved = m_objMethods.RemoveInvalidCharsFromFileName(folerPath[i]);
                                // The returned path becomes the parent for the next segment, which
                                // nests the folders. For destination D and segments ["Inbox",
                                // "Sub"], the calls are (D, "Inbox") and then (D\\Inbox, "Sub").
                                // If a call throws, parentFolder keeps its old value and the next
                                // segment is created one level higher.
                                parentFolder = m_objMethods.CreateFolder(parentFolder, invalidCharRemoved, out isCreated);
                            }
                            catch (Exception)
                            {
                                MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->" + m_strFxName
                                      + " :: " + MessageClass.ErrMsg_FolderCreation_Failed);
                            }
                        }
                    }
                    else
                    {
                        MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->" + m_strFxName
                       + " :: " + MessageClass.ErrMsg_FolderPath_Is_Null);
                    }
                }
                catch (Exception ex)
                {
                    MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->" + m_strFxName
                        + " :: " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->" + m_strFxName
                       + " :: " + ex.Message);

                MessageClass.ObjLogger.Error("StackTrace :: " + ex.Message);
            }
            finally
            {
                p_objFolder = null;
                folerPath = null;
                trimString = null;
            }

            // Reports only the isCreated value from the last CreateFolder call, or false if the
            // loop never ran.
            return isCreated;
        }

        #endregion

        #region MSGManagerForAspose_Methods_Implimentation_AddFolderItems

        /// <summary>
        /// Create the items in the folder
        /// </summary>
        /// <param name="p_objFolder">Destination Folder</param>
        /// <param name="p_objParams">Items to be created</param>
        /// <returns></returns>
        public override bool AddFolderItems(Folder p_objFolder, CreateParams[] p_objParams)
        {
            string m_strFxName = "AddFolderItems";

            // Starts true and is only ever cleared, either by Add when an item fails to save or by
            // the outer catch, so the result is true only if no item failed in Add.
            bool isCreated = true;
            ItemInfo objItemInfo = null;
            bool itemCreated = false;

            try
            {
                // A null p_objParams throws here, and the outer catch turns that into a false
                // result without raising any per-item event.
                for (int iCount = 0; iCount < p_objParams.Length; iCount++)
                {
                    try
                    {
                        // Reset for every item so that one item's outcome does not leak into the
                        // next item's success or failure event.
                        itemCreated = false;
                        objItemInfo = new ItemInfo();
                        // An entry with no generic item is logged, and its empty ItemInfo still
                        // reaches the failure event in finally. It does not clear isCreated, so
                        // for three entries where only the second has a null item, the method can
                        // still return true.
                        if (p_objParams[iCount].objGenericMsgItem != null)
                        {
                            Add(p_objParams[iCount], ref itemCreated, ref isCreated, ref objItemInfo);
                        }
                        else
                        {
                            MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->" + m_strFxName
                     + " :: " + MessageClass.ErrMsg_GenericItemObj_Is_Null);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->" + m_strFxName
                             + " :: " + ex.Message);
                        MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
                    }
                    finally
                    {
                        // Runs for every entry, even after an exception, so exactly one success or
                        // failure event is raised per entry. The file-name-changed event raised by
                        // AddItem is not raised here.
                        if (itemCreated)
                        {
                            this.RaiseOnExportSuccess(objItemInfo);
                        }
                        else
                        {
                            objItemInfo.ErrorMsg = "Fail To Export";
                            this.RaiseOnExportFailure(objItemInfo);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Reached only when something outside the per-item try fails, such as a null
                // array, and it marks the whole batch as failed.
                isCreated = false;
                MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->" + m_strFxName
                       + " :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                p_objFolder = null;
                p_objParams = null;
            }

            return isCreated;
        }

        #endregion

        #region MSGManagerForAspose_Methods_Implimentation_AddItem

        /// <summary>
        /// Creates single item in the folder
        /// </summary>
        /// <param name="p_objFolder">Destionation folder</param>
        /// <param name="p_objParams">Item to be created</param>
        /// <returns></returns>
        public override bool AddItem(Folder p_objFolder, CreateParams p_objParams)
        {
            // Add only ever clears this value and it is not returned. The result comes from
            // itemCreated.
            bool isCreated = false;
            ItemInfo objItemInfo = new ItemInfo();
            bool itemCreated = false;

            try
            {
                // A null p_objParams, or one whose generic item is null, throws inside Add. The
                // catch logs it, no success or failure event is raised, and the method returns
                // false.
                Add(p_objParams, ref itemCreated, ref isCreated, ref objItemInfo);

                if (itemCreated)
                {
                    this.RaiseOnExportSuccess(objItemInfo);
                }
                else
                {
                    objItemInfo.ErrorMsg = "Fail To Export";
                    this.RaiseOnExportFailure(objItemInfo);
                }

                //If FileName Changed raise event
                if (itemCreated && objItemInfo.FileNameChanged)
                {

                    // Raised only after a successful save where the converter reported a long-path
                    // rename. The original name is rebuilt from the requested folder, base name
                    // and MessageClass.FileExtension, and the changed name is the path actually
                    // saved.
                    ExportFileInfo m_objEptFileInfo = new ExportFileInfo();
                    m_objEptFileInfo.OriginalFileName = System.IO.Path.Combine(p_objParams.DestinationFolderPath, p_objParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension);
                    m_objEptFileInfo.ChangedFileName = objItemInfo.SavedFilePath;
                    // Always true while the constructor's own subscription is in place, which
                    // forwards the event to RaiseOnFileNameChanged.
                    if (this.eOnLongPathToExport != null)
                        eOnLongPathToExport(m_objEptFileInfo);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->"
                 + "AddItem" + " :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.Message);
            }
            finally
            {
                p_objFolder = null;
                p_objParams = null;
                objItemInfo = null;
            }
            // Returns whether this one item was saved, not the batch-style isCreated flag.
            return itemCreated;
        }

        #endregion

        #region MSGManagerForAspose_Methods_Implimentation_GetWriterID_Release

        /// <summary>
        /// The same GUID is returned for the whole life of the instance. It is created once in the
        /// constructor.
        /// </summary>
        public override Guid GetWriterID()
        {
            return m_guid;
        }

        public override void Release()
        {
        }

        /// <summary>
        /// This function comes with the respective inheritance, it wont do any job
        /// </summary>
        public override bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems)
        {
            // The GenericMessageItem overload does no export and always reports failure. Batches
            // must use the CreateParams overload.
            return false;
        }

        #endregion

        #region MSGManagerForAspose_PrivateMethods

        /// <summary>
        /// This method will perform the creation of the file.
        /// </summary>
        /// <param name="p_Params">parameter related to the information for the creation of the file</param>
        /// <param name="itemCreated">Set to whether the item was saved</param>
        /// <param name="created">Set to false when the item could not be saved</param>
        /// <param name="f_InfoObj">Receives the information about the saved item</param>
        private void Add(CreateParams p_Params, ref bool itemCreated, ref bool created, ref ItemInfo f_InfoObj)
        {
            // Instance variable to contain file name 
            String p_strFilePath = null;
            Mail mailItem = null;
            AppointmentItem appoinmentItem = null;
            JournalItem jornalItem = null;
            ContactItem contactItem = null;
            TaskItem taskItem = null;
            NoteItem noteItem = null;

            bool isLongPath = false;
            string originalFilePath = null;
            // The base class's DiskFullContinue value is captured once and passed to the first
            // save attempt of each type.
            bool isDiskFullContinue = DiskFullContinue;

            // Uses the lower-cased full runtime type name, so only those exact classes match. A
            // subclass of one of these types falls through to default, where it is logged as
            // invalid and counted as a failure.
            switch (p_Params.objGenericMsgItem.GetType().ToString().ToLower())
            {
                case "torteza.sysmessagingitems.mail":
                    {
                        isLongPath = false;
                        originalFilePath = null;

                        // Mail has no second attempt, unlike the other item types, and it is the
                        // only type whose EML source path is copied into f_InfoObj.
                        itemCreated = this.m_objMailToMSGConverter.SaveMailUsingAspose(p_Params, out p_strFilePath, out isLongPath, isDiskFullContinue, out originalFilePath);
                        if (!itemCreated)
                        {
                            created = false;
                        }
                        // The item fields are filled even when the save failed, so the failure
                        // event still carries the subject, type and reader ID.
                        mailItem = (Mail)p_Params.objGenericMsgItem;

                        f_InfoObj.Subject = mailItem.Subject;
                        f_InfoObj.Type = ItemType.MAIL;
                        f_InfoObj.EmlPath = mailItem.m_strEMLFilePath;
                        f_InfoObj.SavedFilePath = p_strFilePath;
                        f_InfoObj.ReaderID = mailItem.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        f_InfoObj.FileNameChanged = isLongPath;
                        f_InfoObj.OriginalFilePath = originalFilePath;
                        f_InfoObj.Subject = mailItem.Subject;
                        break;
                    }

                case "torteza.sysmessagingitems.contactitem":
                    {
                        isLongPath = false;
                        originalFilePath = null;
                        itemCreated = this.m_ContactToMSGConverter.SaveContact(p_Params, out p_strFilePath, isDiskFullContinue, out isLongPath, out originalFilePath);
                        // If the first save fails, DiskFullContinue is read again and, when true,
                        // the save is repeated with that current value. A change made while the
                        // first attempt ran, for example by a drive-full subscriber, is therefore
                        // seen by the retry. The journal, task, note and appointment cases follow
                        // the same pattern.
                        if (!itemCreated && DiskFullContinue)
                        {
                            // Passes the current DiskFullContinue value, not the one captured
                            // before the first attempt.
                            itemCreated = this.m_ContactToMSGConverter.SaveContact(p_Params, out p_strFilePath, DiskFullContinue, out isLongPath, out originalFilePath);
                        }

                        if (!itemCreated)
                        {
                            created = false;
                        }

                        contactItem = (ContactItem)p_Params.objGenericMsgItem;

                        f_InfoObj.Subject = contactItem.Subject;
                        f_InfoObj.Type = ItemType.CONTACT;
                        f_InfoObj.SavedFilePath = p_strFilePath;
                        f_InfoObj.ReaderID = contactItem.Contact_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        f_InfoObj.FileNameChanged = isLongPath;
                        f_InfoObj.OriginalFilePath = originalFilePath;
                        break;
                    }

                case "torteza.sysmessagingitems.journalitem":
                    {
                        isLongPath = false;
                        originalFilePath = null;
                        itemCreated = this.m_JournalToMSGConverter.SaveJournal(p_Params, out p_strFilePath, isDiskFullContinue, out isLongPath, out originalFilePath);
                        if (!itemCreated && DiskFullContinue)
                        {
                            itemCreated = this.m_JournalToMSGConverter.SaveJournal(p_Params, out p_strFilePath, DiskFullContinue, out isLongPath, out originalFilePath);
                        }
                        
                        if (!itemCreated)
                        {
                            created = false;
                        }

                        jornalItem = (JournalItem)p_Params.objGenericMsgItem;

                        f_InfoObj.Subject = jornalItem.Subject;
                        f_InfoObj.Type = ItemType.JOURNAL;
                        f_InfoObj.SavedFilePath = p_strFilePath;
                        f_InfoObj.ReaderID = jornalItem.Journal_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        f_InfoObj.FileNameChanged = isLongPath;
                        f_InfoObj.OriginalFilePath = originalFilePath;
                        break;
                    }

                case "torteza.sysmessagingitems.taskitem":
                    {
                        isLongPath = false;
                        originalFilePath = null;
                        itemCreated = this.m_TaskToMSGConverter.SaveTask(p_Params, out p_strFilePath, isDiskFullContinue, out isLongPath, out originalFilePath);
                        if (!itemCreated && DiskFullContinue)
                        {
                            itemCreated = this.m_TaskToMSGConverter.SaveTask(p_Params, out p_strFilePath, DiskFullContinue, out isLongPath, out originalFilePath);
                        }
                        
                        if (!itemCreated)
                        {
                            created = false;
                        }

                        taskItem = (TaskItem)p_Params.objGenericMsgItem;

                        f_InfoObj.Subject = taskItem.Subject;
                        f_InfoObj.Type = ItemType.TASK;
                        f_InfoObj.SavedFilePath = p_strFilePath;
                        f_InfoObj.ReaderID = taskItem.Task_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        f_InfoObj.FileNameChanged = isLongPath;
                        f_InfoObj.OriginalFilePath = originalFilePath;
                        break;
                    }

                case "torteza.sysmessagingitems.noteitem":
                    {
                        isLongPath = false;
                        originalFilePath = null;
                        itemCreated = this.m_StickyNoteToMSGConverter.SaveStickyNotes(p_Params, out p_strFilePath, isDiskFullContinue, out isLongPath, out originalFilePath);
                        if (!itemCreated && DiskFullContinue)
                        {
                            itemCreated = this.m_StickyNoteToMSGConverter.SaveStickyNotes(p_Params, out p_strFilePath, DiskFullContinue, out isLongPath, out originalFilePath);
                        }
                       
                        if (!itemCreated)
                        {
                            created = false;
                        }

                        noteItem = (NoteItem)p_Params.objGenericMsgItem;

                        f_InfoObj.Subject = noteItem.Subject;
                        f_InfoObj.Type = ItemType.NOTE;
                        f_InfoObj.SavedFilePath = p_strFilePath;
                        f_InfoObj.ReaderID = noteItem.Note_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        f_InfoObj.FileNameChanged = isLongPath;
                        f_InfoObj.OriginalFilePath = originalFilePath;
                        break;
                    }

                case "torteza.sysmessagingitems.appointmentitem":
                    {
                        isLongPath = false;
                        originalFilePath = null;
                        itemCreated = this.m_objCalendarToMSGConverter.SaveCalendar(p_Params, out p_strFilePath, isDiskFullContinue, out isLongPath, out originalFilePath);
                        if (!itemCreated && DiskFullContinue)
                        {
                            itemCreated = this.m_objCalendarToMSGConverter.SaveCalendar(p_Params, out p_strFilePath, DiskFullContinue, out isLongPath, out originalFilePath);
                        }
                        
                        if (!itemCreated)
                        {
                            created = false;
                        }

                        appoinmentItem = (AppointmentItem)p_Params.objGenericMsgItem;

                        f_InfoObj.Subject = appoinmentItem.Subject;
                        f_InfoObj.Type = ItemType.CALENDAR;
                        f_InfoObj.SavedFilePath = p_strFilePath;
                        f_InfoObj.ReaderID = appoinmentItem.Appointment_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        f_InfoObj.Subject = appoinmentItem.Subject;
                        f_InfoObj.FileNameChanged = isLongPath;
                        f_InfoObj.OriginalFilePath = originalFilePath;
                        break;
                    }

                // An unrecognised item type leaves f_InfoObj empty apart from anything the caller
                // set, and marks both the item and the batch as failed.
                default:
                    {
                        itemCreated = false;
                        created = false;
                        MessageClass.ObjLogger.Error("MSGManagerForAspose" + "->"
                         + "Add" + " :: " + MessageClass.ErrMsg_Invalid_GenericItem);
                        break;
                    }
            }
            mailItem = null;
            }

        /// <summary>
        /// This event will be called when the file path exceeds the limit and the file name is changed 
        /// to avoid exceptions
        /// </summary>
        /// <param name="p_objEptFileInfo"></param>
        private void m_objMailToMSGConverter_eOnLongPathToExport(ExportFileInfo p_objEptFileInfo)
        {
            // Forwards the rename details to the base class so they reach the writer's listeners.
            try
            {
                // raise the event for output log info 
                this.RaiseOnFileNameChanged(p_objEptFileInfo);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGManagerForAspose->m_objMailToMSGConverter_eOnLongPathToExport :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
        } 
        #endregion
        #endregion
        #endregion
        #endregion
    }
}

/*
 * Exports messaging items to MSG files on disk and reports each outcome through events. MSGWriter
 * is the abstract IWriter base that holds the export events, their raise helpers and the
 * DiskFullContinue flag. MSGManager implements it: its constructor creates one converter per item
 * type and relays each converter's drive-full event. A caller builds the folder tree with
 * AddFolder, then exports through AddItem or AddFolderItems. Both go through Add, which picks a
 * converter by the item's runtime type name, may retry once when DiskFullContinue is set, and
 * fills an ItemInfo that is passed to the success or failure event.
 */
using System;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using log4net.Config;
using Messaging = TORTEZA.SysMessagingItems;

namespace MSGWriter
{
    /// <summary>
    /// Plain holder pairing a property name with the text to display for it; ShowInMSG starts as
    /// true, so a new instance is marked for inclusion unless a caller sets it otherwise.
    /// </summary>
    class PropertyDetails
    {
        public string Name;
        public string DisplayName;
        public bool ShowInMSG = true;
    }
    /// <summary>
    /// Derived classes do the export work, while this class owns the four events and raises them
    /// through the helpers below, which MSGManager calls instead of invoking the events directly.
    /// </summary>
    public abstract class MSGWriter : IWriter
    {
        public abstract bool AddFolder(Folder p_objFolder);
        public abstract bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems);       
        public abstract bool AddFolderItems(Folder p_objFolder, CreateParams[] p_objParams);
        public abstract bool AddItem(Folder p_objFolder, CreateParams p_objParams);
        public abstract Guid GetWriterID();
        public abstract void Release();
        /// <summary>
        /// OnExportSuccess and OnExportFailure are raised for items that MSGManager tries to
        /// export; OnExportDriveFull relays drive-full notices from the helper and the converters.
        /// </summary>
        public event ExportSuccess OnExportSuccess;
        public event ExportFailure OnExportFailure;
        public event ExportDriveFull OnExportDriveFull;
        public event ExportFileNameChanged onExportFileNameChanged;
        /// <summary>
        /// Each Raise helper does nothing when the event has no subscribers, so it can be called
        /// unconditionally; an exception thrown by a subscriber propagates to whoever called the
        /// helper.
        /// </summary>
        public void RaiseOnExportSuccess(ItemInfo p_Info)
        {
            if (OnExportSuccess != null)
            {
                OnExportSuccess(p_Info);
            }
        }
        public void RaiseOnExportFailure(ItemInfo p_Info)
        {
            if (OnExportFailure != null)
            {
                OnExportFailure(p_Info);
            }
        }
        public void RaiseOnExportDriveFull()
        {
            if (OnExportDriveFull != null)
            {
                OnExportDriveFull();
            }
        }
        public void RaiseOnFileNameChanged(ExportFileInfo p_objEptFileInfo)
        {
            if (onExportFileNameChanged != null)
            { 
                onExportFileNameChanged(p_objEptFileInfo);
            }
        }



        /// <summary>
        /// Public like its property; MSGManager.Add reads the value before the first save attempt
        /// and reads it again after a failed attempt to decide whether to retry.
        /// </summary>
        public bool m_blDiskFullContinue = false;
        public bool DiskFullContinue
        {
            get { return m_blDiskFullContinue; }
            set { m_blDiskFullContinue = value; }
        }
    }

    /// <summary>
    /// Concrete writer that exports to MSG files below a destination folder, dispatching each item
    /// to the converter that matches its type.
    /// </summary>
    class MSGManager : MSGWriter
    {
        /// <summary>
        /// Shared helper that AddFolder uses to sanitize folder names and create folders; it also
        /// raises its own drive-full event.
        /// </summary>
        Methods m_objMethods = null;
        MailToMSGConverter m_objMailToMSGConverter = null;
        CalendarToMSGConverter m_objCalendarToMSGConverter = null;
        ContactToMSGConverter m_ContactToMSGConverter = null;        
        JournalToMSGConverter m_JournalToMSGConverter = null;
        TaskToMSGConverter m_TaskToMSGConverter = null;
        StickyNoteToMSGConverter m_StickyNoteToMSGConverter = null;
        /// <summary>
        /// Root under which AddFolder builds folder trees; set once in the constructor.
        /// </summary>
        string m_DestinationFolderPath = null;
        /// <summary>
        /// Identity returned by GetWriterID; it stays Guid.Empty unless the constructor reaches its
        /// last step.
        /// </summary>
        Guid m_guid = Guid.Empty;

        /// <summary>
        /// The Guid is assigned last. If log configuration or any converter construction throws,
        /// the error is logged, the remaining converters stay null and the writer keeps Guid.Empty,
        /// but the object is still returned to the caller.
        /// </summary>
        public MSGManager(string DestinationFolderPath)
        {
            
            try
            {
                // Configures log4net from the application configuration before any logging below
                // takes place.
                XmlConfigurator.Configure();
                m_DestinationFolderPath = DestinationFolderPath;
                m_objMethods = new Methods();          
                // Every drive-full event from the helper and the six converters is routed to
                // RaiseOnExportDriveFull, so subscribers see one OnExportDriveFull event whichever
                // item type hit the condition.
                m_objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(m_objMethods_eDriveFullInfo);

                m_objMailToMSGConverter = new MailToMSGConverter();
                m_objMailToMSGConverter.eDriveFullInfo += new MailToMSGConverter.ExportDriveFullInfo(m_objMailToMSGConverter_eDriveFullInfo);
                m_objCalendarToMSGConverter = new CalendarToMSGConverter();
                m_objCalendarToMSGConverter.eDriveFullInfo += new CalendarToMSGConverter.ExportDriveFullInfo(m_objCalendarToMSGConverter_eDriveFullInfo);
                m_ContactToMSGConverter = new ContactToMSGConverter();
                m_ContactToMSGConverter.eDriveFullInfo += new ContactToMSGConverter.ExportDriveFullInfo(m_ContactToMSGConverter_eDriveFullInfo);
                m_JournalToMSGConverter = new JournalToMSGConverter();
                m_JournalToMSGConverter.eDriveFullInfo += new JournalToMSGConverter.ExportDriveFullInfo(m_JournalToMSGConverter_eDriveFullInfo);
                m_TaskToMSGConverter = new TaskToMSGConverter();
                m_TaskToMSGConverter.eDriveFullInfo += new TaskToMSGConverter.ExportDriveFullInfo(m_TaskToMSGConverter_eDriveFullInfo);
                m_StickyNoteToMSGConverter = new StickyNoteToMSGConverter();
                m_StickyNoteToMSGConverter.eDriveFullInfo += new StickyNoteToMSGConverter.ExportDriveFullInfo(m_StickyNoteToMSGConverter_eDriveFullInfo);

                m_guid = Guid.NewGuid();
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager->MSGManager :: " + objExp.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + objExp.StackTrace);
            }
        }

        /// <summary>
        /// Forwards a file-name change notice to onExportFileNameChanged subscribers; an exception
        /// from a subscriber is logged here instead of being passed back to the code that raised
        /// the notice.
        /// </summary>
        void m_objMailToMSGConverter_eOnLongPathToExport(ExportFileInfo p_objEptFileInfo)
        {
            try
            {
                RaiseOnFileNameChanged(p_objEptFileInfo);
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager->m_objMailToMSGConverter_eOnLongPathToExport :: " + objExp.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objExp.StackTrace);
            }
        }

        /// <summary>
        /// The converter drive-full handlers below all forward to OnExportDriveFull and log
        /// anything a subscriber throws, so the converter that raised the event never sees a
        /// subscriber's exception.
        /// </summary>
        void m_StickyNoteToMSGConverter_eDriveFullInfo()
        {
            try
            {
                RaiseOnExportDriveFull();
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager->m_StickyNoteToMSGConverter_eDriveFullInfo :: " + objExp.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objExp.StackTrace);
            }
        }

        void m_TaskToMSGConverter_eDriveFullInfo()
        {
            try
            {
                RaiseOnExportDriveFull();
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager-> m_TaskToMSGConverter_eDriveFullInfo :: " + objExp.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objExp.StackTrace);
            }
        }

        void m_JournalToMSGConverter_eDriveFullInfo()
        {
            try
            {
                RaiseOnExportDriveFull();
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager->m_JournalToMSGConverter_eDriveFullInfo :: " + objExp.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objExp.StackTrace);
            }
        }

        void m_ContactToMSGConverter_eDriveFullInfo()
        {
            try
            {
                RaiseOnExportDriveFull();
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager->m_ContactToMSGConverter_eDriveFullInfo :: " + objExp.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objExp.StackTrace);
            }
        }

        void m_objCalendarToMSGConverter_eDriveFullInfo()
        {
            try
            {
                RaiseOnExportDriveFull();
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager->m_objCalendarToMSGConverter_eDriveFullInfo :: " + objExp.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objExp.StackTrace);
            }
        }

        /// <summary>
        /// Unlike the converter handlers, this one has no try/catch, so an exception from an
        /// OnExportDriveFull subscriber propagates back into the Methods code that raised the
        /// event.
        /// </summary>
        void m_objMethods_eDriveFullInfo()
        {
            RaiseOnExportDriveFull();
        }

        void m_objMailToMSGConverter_eDriveFullInfo()
        {
            try
            {
                RaiseOnExportDriveFull();
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager->m_objMailToMSGConverter_eDriveFullInfo :: " + objExp.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objExp.StackTrace);
            }
        }
        /*--------------------------------------------------------------------------------------------------
         * Function 	: AddFolder
         * In Param     : p_objFolder
         * Out Param    : bool
         * Description	: Creates the folder path of p_objFolder below the destination folder
         *--------------------------------------------------------------------------------------------------*/
        public override bool AddFolder(Folder p_objFolder)
        {
            string strMethodName = "AddFolder";
            bool blFolderCreationStatus = false;
            string[] strarrFolders = null;
            string strFolderPath = null;

            try
            {
                if (p_objFolder != null)
                {
                    try
                    {
                        // A null or empty folder path is logged and the method returns false
                        // without touching the disk.
                        if (!string.IsNullOrEmpty(p_objFolder.m_folderPath))
                        {
                            // Leading and trailing backslashes are trimmed before splitting, so
                            // \Inbox\Sub\ yields the segments Inbox and Sub with no empty names at
                            // either end.
                            strFolderPath = p_objFolder.m_folderPath.Trim('\\');
                            strarrFolders = (strFolderPath.Split('\\'));
                            string strParentPath = m_DestinationFolderPath;
                            // A destination that splits into exactly two parts keeps its trailing
                            // backslash: "C:\" splits into "C:" and an empty string and stays
                            // "C:\", the drive root. Longer paths lose trailing backslashes, so
                            // "D:\Export\" becomes "D:\Export". A null destination makes Split
                            // throw, which the inner catch logs, and the method returns false.
                            string[] strArrParentFolderCheck = m_DestinationFolderPath.Split('\\');
                            if (strArrParentFolderCheck.Length != 2)
                            {
                                strParentPath = strParentPath.TrimEnd('\\');
                            }
                            // Builds the tree one level at a time: each CreateFolder call returns
                            // the path that becomes the parent of the next segment. If a segment
                            // throws, the error is logged, the parent path stays unchanged, and
                            // later segments are created under the last parent that succeeded.
                            for (int i = 0; i < strarrFolders.Length; i++)
                            {
                                try
                                {
                                    string strFolderName = m_objMethods.RemoveInvalidCharsFromFileName(strarrFolders[i]);
                                    // Each call overwrites blFolderCreationStatus, so the method's
                                    // result is whatever the last segment's CreateFolder call left
                                    // there; for Inbox then Sub, that is the status for Sub.
                                    strParentPath = m_objMethods.CreateFolder(strParentPath, strFolderName, out blFolderCreationStatus);
                                }
                                catch (Exception)
                                {
                                    MessageClass.ObjLogger.Error("MSGManager->" + strMethodName + " :: " + MessageClass.ErrMsg_FolderCreation_Failed);
                                }
                            }
                            strArrParentFolderCheck = null;
                        }
                        else
                        {
                            MessageClass.ObjLogger.Error("MSGManager->" + strMethodName + " :: " + MessageClass.ErrMsg_FolderPath_Is_Null);
                        }
                    }
                    catch (Exception objExp)
                    {
                        MessageClass.ObjLogger.Error("MSGManager->" + strMethodName + " :: " + objExp.Message);
                    }
                }
                else
                {
                    MessageClass.ObjLogger.Error("MSGManager->" + strMethodName + " :: " + MessageClass.ErrMsg_FoderObject_Is_Null);
                }
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager->" + strMethodName + " :: " + objExp.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + objExp.StackTrace);
            }
            finally
            {
                // Setting the parameter and locals to null in finally only clears this method's
                // copies; the caller's Folder reference is unaffected.
                p_objFolder = null;
                strarrFolders = null;
                strFolderPath = null;
            }
            return blFolderCreationStatus;
        }


        /*--------------------------------------------------------------------------------------------------
         * Function 	: AddFolderItems
         * In Param     : p_objFolder & p_objItems
         * Out Param    : N/A
         * Description	: This function comes with the respective inheritance, it wont do any job
         *--------------------------------------------------------------------------------------------------*/
        public override bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems)
        {
            // Callers get false for any input, including null; exporting requires the
            // CreateParams-based methods.
            return false;
        }


        /*--------------------------------------------------------------------------------------------------
        * Function 	: AddItem
        * In Param  : p_Params
        * Out Param : bool
        * Description: This function is used to export a single item to an MSG file
        * --------------------------------------------------------------------------------------------------*/
        /// <summary>
        /// Add
        /// This function adds an item
        /// </summary>
        /// <param name="p_Params"></param>
        /// <returns>True if Successfully completed</returns>
        public override bool AddItem(Folder p_objFolder, CreateParams p_Params)
        {
            // Add needs a ref for created, but AddItem returns itemCreated instead.
            bool created = false;
            ItemInfo objInfo = new ItemInfo();
            bool itemCreated = false;

            try
            {
                // There is no null check on the generic item here, so a null item throws inside
                // Add; the exception is logged below, no event is raised and false is returned.
                // The Folder argument plays no part in the export; the target comes from p_Params.
                Add(p_Params, ref itemCreated, ref created, ref objInfo);
                if (itemCreated)
                {
                    RaiseOnExportSuccess(objInfo);
                }
                else
                {
                    // The failure event carries whatever Add filled in before the save failed,
                    // such as subject and type, along with this fixed message.
                    objInfo.ErrorMsg = "Fail To Export";
                    RaiseOnExportFailure(objInfo);
                }
            }
            catch (Exception objExp)
            {
                MessageClass.ObjLogger.Error("MSGManager->AddItem :: " + objExp.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + objExp.StackTrace);
            }
            finally
            {
                p_objFolder = null;
                p_Params = null;
                objInfo = null;
            }
            return itemCreated;
        }


        /*-------------------------------------------------------------------------------------
         * Function    : AddFolderItems
         * In Params   : p_Folder, p_Params (Array of Create params)
         * Out Params  : bool
         * Description :
         *-------------------------------------------------------------------------------------*/
        /// <summary>
        /// AddFolderItems
        /// </summary>
        /// <param name="p_Params">Array of CreateParams</param>
        /// <returns></returns>
        /// 
        public override bool AddFolderItems(Folder p_objFolder, CreateParams[] p_Params)
        {
            string strMethodName = "AddFolderItems";
            // created starts true and is only set to false, either by Add on a failed save or by
            // the outer catch, so one failed save makes the call return false. Items skipped for a
            // null generic item, or lost to an exception inside the loop, do not change it.
            bool created = true;
            bool blisItemCreated = false; ;
            ItemInfo objInfo = null;


            try
            {
                // A null array throws here and the outer catch returns false with no events; an
                // empty array returns true with no events.
                for (int i = 0; i < p_Params.Length; i++)
                {
                    // A fresh ItemInfo and a reset flag for each item keep one item's details and
                    // outcome out of the next item's event.
                    objInfo = new ItemInfo();
                    blisItemCreated = false;
                    try
                    {
                        if (p_Params[i].objGenericMsgItem != null)
                        {
                            Add(p_Params[i], ref blisItemCreated, ref created, ref objInfo);
                        }
                        else
                        {
                            MessageClass.ObjLogger.Error("MSGManager->" + strMethodName + " :: " + MessageClass.ErrMsg_GenericItemObj_Is_Null);
                        }
                    }
                    catch (Exception objExp)
                    {
                        MessageClass.ObjLogger.Error("MSGManager->" + strMethodName + " :: " + objExp.Message);
                        MessageClass.ObjLogger.Error("StackTrace :: " + objExp.StackTrace);
                    }
                    finally
                    {
                        // Runs for every element, whether Add succeeded, failed, was skipped for a
                        // null item or threw, so each element gets one success or failure event
                        // unless a subscriber throws, which ends the loop through the outer catch.
                        // Example: three items where the second fails to save give success,
                        // failure, success and a return of false.
                        if (blisItemCreated)
                        {
                            RaiseOnExportSuccess(objInfo);
                        }
                        else
                        {
                            objInfo.ErrorMsg = "Fail To Export";
                            RaiseOnExportFailure(objInfo);
                        }
                    }
                }
            }
            catch (Exception objExp)
            {
                created = false;
                MessageClass.ObjLogger.Error("MSGManager->" + strMethodName + " :: " + objExp.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + objExp.StackTrace);
            }
            finally
            {
                p_objFolder = null;
                p_Params = null;
            }
            return created;
        }

        /*-------------------------------------------------------------------------------------
        * Function    : Add
        * In Params   : p_Params itemCreated created f_InfoObj
        * Out Params  : N/A
        * Description :
         *              --> created (ref to bool param: set to false when the item could not be saved)
         *              --> itemCreated (ref to bool param: indication that the item was saved successfully)
         *              --> f_InfoObj (ref to the information about the saved item)
        *-------------------------------------------------------------------------------------*/

        private void Add(CreateParams p_Params, ref bool itemCreated, ref bool created, ref ItemInfo f_InfoObj)
        {
            // f_InfoObj is filled even when the save fails; any exception, for example from a null
            // link in the ID chain read for ReaderID, propagates to the caller.
            string strSavedFilePath = null;
            Messaging.Mail objMail = null;
            Messaging.JournalItem objJournalItem = null;
            Messaging.ContactItem objContactItem = null;
            Messaging.TaskItem objTaskItem = null;
            Messaging.AppointmentItem objAppointmentItem = null;
            Messaging.NoteItem objNoteItem = null;
            bool blFileNameChanged = false;
            string strOriginalFilePath = null;
            // Snapshot used for the first save attempt. The retry condition reads the property
            // again, so a value changed during the first save, for example by an OnExportDriveFull
            // subscriber, still triggers a second attempt that uses the new value.
            bool blDiskFullContinue = DiskFullContinue;
            // Dispatches on the lowercased full name of the runtime type, so only these exact
            // classes match; a subclass or any other type falls through to default. A null
            // p_Params or null item throws here before any case runs.
            switch (p_Params.objGenericMsgItem.GetType().ToString().ToLower())
            {
                case "torteza.sysmessagingitems.mail":
                    if (p_Params != null)
                    {
                        if (!string.IsNullOrEmpty(p_Params.DestinationFolderPath) && !string.IsNullOrEmpty(p_Params.DestinationFileNameWithoutExtension))
                        {
                            // The mail case builds the expected target path itself from the
                            // folder, the file name and MessageClass.FileExtension; if either part
                            // is empty the path stays null.
                            strOriginalFilePath = System.IO.Path.Combine(p_Params.DestinationFolderPath, p_Params.DestinationFileNameWithoutExtension + MessageClass.FileExtension);
                        }
                    }
                    itemCreated = m_objMailToMSGConverter.SaveMail(p_Params, out strSavedFilePath,out blFileNameChanged, blDiskFullContinue);
                    // At most one retry, and only when the first save failed and DiskFullContinue
                    // is now true. Example: the snapshot is false, the save fails, a subscriber
                    // sets the flag to true, and the second call runs with true; if the flag is
                    // still false, the failure stands.
                    if (!itemCreated && DiskFullContinue)
                    {
                        itemCreated = m_objMailToMSGConverter.SaveMail(p_Params, out strSavedFilePath, out blFileNameChanged, DiskFullContinue);
                    }
                    // created is only ever cleared here and never set to true, so across several
                    // calls it records whether any save failed.
                    if (!itemCreated)
                    {
                        created = false;
                    }
                    // The cast matches the switch, which selected this exact type name.
                    objMail = (Messaging.Mail)p_Params.objGenericMsgItem;
                    f_InfoObj.Subject = objMail.Subject;
                    f_InfoObj.Type = ItemType.Mail;
                    f_InfoObj.EmlPath = objMail.m_strEMLFilePath;
                    f_InfoObj.SavedFilePath = strSavedFilePath;
                    f_InfoObj.ReaderID = objMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                    // Mail is the only case that reports FileNameChanged, OriginalFilePath and
                    // EmlPath; the other cases receive those outputs from their converters but
                    // leave these ItemInfo fields unset.
                    f_InfoObj.FileNameChanged = blFileNameChanged;
                    f_InfoObj.OriginalFilePath = strOriginalFilePath;
                    break;
                case "torteza.sysmessagingitems.contactitem":
                    // Contact, journal, task, note and appointment follow one pattern: their
                    // converters also return the original path and whether the name changed, and
                    // take the disk-full flag as the third argument instead of the last.
                    itemCreated = m_ContactToMSGConverter.SaveContact(p_Params, out strSavedFilePath, blDiskFullContinue,out blFileNameChanged,out strOriginalFilePath);
                    if (!itemCreated && DiskFullContinue)
                    {
                        itemCreated = m_ContactToMSGConverter.SaveContact(p_Params, out strSavedFilePath, DiskFullContinue, out blFileNameChanged, out strOriginalFilePath);
                    }
                    if (!itemCreated)
                    {
                        created = false;
                    }
                    objContactItem = (Messaging.ContactItem)p_Params.objGenericMsgItem;
                    f_InfoObj.Subject = objContactItem.Subject;
                    f_InfoObj.Type = ItemType.Contact;
                    f_InfoObj.SavedFilePath = strSavedFilePath;
                    f_InfoObj.ReaderID = objContactItem.Contact_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                    break;
                case "torteza.sysmessagingitems.journalitem":
                    itemCreated = m_JournalToMSGConverter.SaveJournal(p_Params, out strSavedFilePath, blDiskFullContinue, out blFileNameChanged, out strOriginalFilePath);
                    if (!itemCreated && DiskFullContinue)
                    {
                        itemCreated = m_JournalToMSGConverter.SaveJournal(p_Params, out strSavedFilePath, DiskFullContinue, out blFileNameChanged, out strOriginalFilePath);
                    }
                    if (!itemCreated)
                    {
                        created = false;
                    }
                    objJournalItem = (Messaging.JournalItem)p_Params.objGenericMsgItem;
                    f_InfoObj.Subject = objJournalItem.Subject;
                    f_InfoObj.Type = ItemType.Journal;
                    f_InfoObj.SavedFilePath = strSavedFilePath;
                    f_InfoObj.ReaderID = objJournalItem.Journal_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                    break;
                case "torteza.sysmessagingitems.taskitem":
                    itemCreated = m_TaskToMSGConverter.SaveTask(p_Params, out strSavedFilePath, blDiskFullContinue, out blFileNameChanged, out strOriginalFilePath);
                    if (!itemCreated && DiskFullContinue)
                    {
                        itemCreated = m_TaskToMSGConverter.SaveTask(p_Params, out strSavedFilePath, DiskFullContinue, out blFileNameChanged, out strOriginalFilePath);
                    }
                    if (!itemCreated)
                    {
                        created = false;
                    }
                    objTaskItem = (Messaging.TaskItem)p_Params.objGenericMsgItem;
                    f_InfoObj.Subject = objTaskItem.Subject;
                    f_InfoObj.Type = ItemType.Task;
                    f_InfoObj.SavedFilePath = strSavedFilePath;
                    f_InfoObj.ReaderID = objTaskItem.Task_ID.m_objFolderID.m_objMailboxId.m_strReaderID;

                    break;
                case "torteza.sysmessagingitems.noteitem":
                    itemCreated = m_StickyNoteToMSGConverter.SaveStickyNotes(p_Params, out strSavedFilePath,blDiskFullContinue, out blFileNameChanged, out strOriginalFilePath);
                    if (!itemCreated && DiskFullContinue)
                    {
                        itemCreated = m_StickyNoteToMSGConverter.SaveStickyNotes(p_Params, out strSavedFilePath, DiskFullContinue, out blFileNameChanged, out strOriginalFilePath);
                    }
                    if (!itemCreated)
                    {
                        created = false;
                    }
                    objNoteItem = (Messaging.NoteItem)p_Params.objGenericMsgItem;
                    f_InfoObj.Subject = objNoteItem.Subject;
                    f_InfoObj.Type = ItemType.Note;
                    f_InfoObj.SavedFilePath = strSavedFilePath;
                    f_InfoObj.ReaderID = objNoteItem.Note_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                    break;
                case "torteza.sysmessagingitems.appointmentitem":
                    itemCreated = m_objCalendarToMSGConverter.SaveCalendar(p_Params, out strSavedFilePath, blDiskFullContinue, out blFileNameChanged, out strOriginalFilePath);
                    if (!itemCreated && DiskFullContinue)
                    {
                        itemCreated = m_objCalendarToMSGConverter.SaveCalendar(p_Params, out strSavedFilePath, DiskFullContinue, out blFileNameChanged, out strOriginalFilePath);
                    }
                    if (!itemCreated)
                    {
                        created = false;
                    }
                    objAppointmentItem = (Messaging.AppointmentItem)p_Params.objGenericMsgItem;
                    f_InfoObj.Subject = objAppointmentItem.Subject;
                    f_InfoObj.Type = ItemType.Appointment;
                    f_InfoObj.SavedFilePath = strSavedFilePath;
                    f_InfoObj.ReaderID = objAppointmentItem.Appointment_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                    break;
                // Unknown types set both flags to false and are logged; f_InfoObj gets no subject
                // or type, so the failure event carries only the caller's generic message.
                default:
                    itemCreated = false;
                    created = false;
                    MessageClass.ObjLogger.Error("MSGManager->Add :: " + MessageClass.ErrMsg_Invalid_GenericItem);
                    break;
            }

            // Setting these to null has no effect outside this method.
            p_Params = null;
            objMail = null;
            objContactItem = null;
            objJournalItem = null;
            objTaskItem = null;
            objNoteItem = null;
            objAppointmentItem = null;
        }

        /// <summary>
        /// Returns the Guid created by the constructor, distinct for each MSGManager whose
        /// constructor completed.
        /// </summary>
        public override Guid GetWriterID()
        {
            return m_guid;
        }
        /// <summary>
        /// Performs no cleanup; the converters and their event subscriptions stay in place after
        /// the call.
        /// </summary>
        public override void Release()
        {
        }
    }
}

using System;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer
{
    /// <summary>
    /// These delegates are the types of the WriterBase events below.
    /// </summary>
    public delegate void ExportSuccess(ItemInfo p_Info);
    public delegate void ExportFailure(ItemInfo p_Info);
    public delegate void ExportDriveFull();
    public delegate void ExportFileNameChanged(ExportFileInfo p_objEptFileInfo);

    /// <summary>The kinds of item a writer reports. A name that the writers use for the same kind shares its value.</summary>
    public enum ItemType
    {
        MAIL,
        Mail = MAIL,
        mapi_mail = MAIL,
        CONTACT,
        Contact = CONTACT,
        CALENDAR,
        Appointment = CALENDAR,
        TASK,
        Task = TASK,
        NOTE,
        Note = NOTE,
        JOURNAL,
        Journal = JOURNAL
    }

    /// <summary>What a writer reports of one item it wrote or failed to write.</summary>
    public class ItemInfo
    {
        public string FolderPath;
        public string ReaderID;
        public string Subject;
        public string ErrorMsg;
        public string EmlPath;
        public string SavedFilePath;
        public string OriginalFilePath;
        public ItemType Type;
        /// <summary>
        /// Flags that the writer gave the saved file another name than asked.
        /// </summary>
        public bool FileNameChanged;
    }

    /// <summary>A file whose name the writer changed.</summary>
    public class ExportFileInfo
    {
        public string OriginalFileName;
        public string ChangedFileName;
    }

    /// <summary>The demo's mark that a writer puts on the items it writes.</summary>
    public class DemoLimitaionDetails
    {
        public string HTMLDEMOTEXT;
        public bool IS_DEMO_VERSION;
    }

    /// <summary>One item to write, and where.</summary>
    public class CreateParams
    {
        public GenericMessageItem objGenericMsgItem;
        public string DestinationFolderPath;
        public string DestinationFileNameWithoutExtension;
        public string TempStorageFolderPath;
        public string ShortFolderPath;
        public string CssStyleSheetFilePath;
        public DemoLimitaionDetails demoLimitationDetails;
    }

    /// <summary>A writer of an output store (PST, MBOX, MSG).</summary>
    public interface IWriter
    {
        event ExportDriveFull OnExportDriveFull;
        event ExportFileNameChanged onExportFileNameChanged;
        /// <summary>
        /// Writers consult this after a disk-full event to decide whether to retry.
        /// </summary>
        bool DiskFullContinue { get; set; }
        bool AddFolder(Folder p_objFolder);
        bool AddItem(Folder p_objFolder, CreateParams p_objParams);
        void Release();
    }

    /// <summary>Creates a writer; the writer plug-in's factory derives from this, and FileWriterManager finds it by this name.</summary>
    public abstract class IWriterFactory
    {
        public abstract IWriter CreateInstance(CreateWriterParams p_objCreateParam);
    }

    /// <summary>What the MBOX and PST writers share: the writer's events and the disk-full choice.</summary>
    public abstract class WriterBase : IWriter
    {
        /// <summary>
        /// AddFolderItems and GetWriterID are added to the IWriter members here, so they are
        /// reached only through a WriterBase.
        /// </summary>
        public abstract bool AddFolder(Folder p_objFolder);
        public abstract bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems);
        public abstract bool AddFolderItems(Folder p_objFolder, CreateParams[] p_objParams);
        public abstract bool AddItem(Folder p_objFolder, CreateParams p_objParams);
        public abstract Guid GetWriterID();
        public abstract void Release();

        public event ExportSuccess OnExportSuccess;
        public event ExportFailure OnExportFailure;
        public event ExportDriveFull OnExportDriveFull;
        public event ExportFileNameChanged onExportFileNameChanged;

        /// <summary>
        /// With no subscribers, each Raise method does nothing.
        /// </summary>
        public void RaiseOnExportSuccess(ItemInfo p_objInfo)
        {
            if (OnExportSuccess != null)
                OnExportSuccess(p_objInfo);
        }

        public void RaiseOnExportFailure(ItemInfo p_objInfo)
        {
            if (OnExportFailure != null)
                OnExportFailure(p_objInfo);
        }

        public void RaiseOnExportDriveFull()
        {
            if (OnExportDriveFull != null)
                OnExportDriveFull();
        }

        public void RaiseOnFileNameChanged(ExportFileInfo p_objEptFileInfo)
        {
            if (onExportFileNameChanged != null)
                onExportFileNameChanged(p_objEptFileInfo);
        }

        /// <summary>
        /// Defaults to false. RedemptionWriter.SaveRDOItem tries to save only while this is true.
        /// </summary>
        public bool DiskFullContinue { get; set; }
    }
}

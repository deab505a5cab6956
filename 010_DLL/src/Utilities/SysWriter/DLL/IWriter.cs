using System;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer
{
    public delegate void ExportDriveFull();
    public delegate void ExportFileNameChanged(ExportFileInfo p_objEptFileInfo);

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
        public string ShortFolderPath;
        public DemoLimitaionDetails demoLimitationDetails;
    }

    /// <summary>A writer of an output store (PST, MBOX, MSG): a writer plug-in derives from this.</summary>
    public abstract class IWriter
    {
        public abstract event ExportDriveFull OnExportDriveFull;
        public abstract event ExportFileNameChanged onExportFileNameChanged;
        public abstract bool DiskFullContinue { get; set; }
        public abstract bool AddFolder(Folder p_objFolder);
        public abstract bool AddItem(Folder p_objFolder, CreateParams p_objParams);
        public abstract bool AddFolderItems(Folder p_objFolder, CreateParams[] p_objParams);
        public abstract bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems);
        public abstract Guid GetWriterID();
        public abstract void Release();
    }

    /// <summary>Creates a writer; the writer plug-in's factory derives from this, and FileWriterManager finds it by this name.</summary>
    public abstract class IWriterFactory
    {
        public abstract IWriter CreateInstance(CreateWriterParams p_objCreateParam);
    }
}

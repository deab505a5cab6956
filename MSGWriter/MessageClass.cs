using System;
using log4net;

namespace MSGWriter
{
    /// <summary>
    /// The MSG writer's shared settings: its logger, its messages, the file names it uses and the demo text it writes.
    /// </summary>
    static class MessageClass
    {
        /// <summary>Which library writes the .msg files.</summary>
        public enum WRITE_MSG_FROM
        {
            WRITE_FROM_ASPOSE,
            WRITE_FROM_MAILB
        }

        /// <summary>
        /// The field is static, so a change applies to every conversion in the process.
        /// </summary>
        public static WRITE_MSG_FROM m_objWrite_Msg_As = WRITE_MSG_FROM.WRITE_FROM_ASPOSE;

        /// <summary>
        /// This is the one logger for the writer. Methods logs each error with a
        /// "Methods-&gt;Method ::" prefix.
        /// </summary>
        public static readonly ILog ObjLogger = LogManager.GetLogger(typeof(MessageClass));

        /// <summary>
        /// The dot is included, so names are passed to the writer without an extension.
        /// </summary>
        public const string FileExtension = ".msg";

        /// <summary>The folder below the temporary folder where the items' temporary .eml files are written.</summary>
        public const string TempEmlFolderName = "TempEml";

        /// <summary>The files, in the XML folder beside the writer, that list the properties shown for each kind of item.</summary>
        public const string CalendarPropertiesXmlFileName = "CalendarProperties.xml";
        public const string ContactPropertiesXmlFileName = "ContactProperties.xml";
        public const string TaskPropertiesXmlFileName = "TaskProperties.xml";
        public const string StickyNotePropertiesXmlFileName = "StickyNoteProperties.xml";
        public const string JournalPropertiesXmlFileName = "JournalProperties.xml";

        /// <summary>The MailBee licence key; none is shipped.</summary>
        public static string RegKey = string.Empty;

        /// <summary>The demo text written into the items, and whether this is the demo.</summary>
        public static string DEMO_HTML_TEXT = null;
        /// <summary>
        /// ConvertEmlToMSG adds DEMO_HTML_TEXT only when this is true and the text is not empty.
        /// Null text leaves items unchanged even in the demo.
        /// </summary>
        public static bool IsDemoVersion = false;

        public const string ErrMsg_FoderObject_Is_Null = "The folder object is null.";
        public const string ErrMsg_FolderCreation_Failed = "The folder could not be created.";
        public const string ErrMsg_FolderPath_Is_Null = "The folder path is null or empty.";
        public const string ErrMsg_GenericItemObj_Is_Null = "The item object is null.";
        public const string ErrMsg_HtmlFormat_Is_Null = "The item's properties could not be written as HTML.";
        public const string ErrMsg_Invalid_GenericItem = "The item is of a kind the MSG writer does not write.";
        public const string ErrMsg_UnableToCreateEmlFile = "The temporary EML file could not be created. ";
        public const string ErrMsg_UnableToCreateEmlFolder = "The folder for the temporary EML files could not be created. ";
        public const string ErrMsg_Invalid_Parameters = "The destination folder, the file name or the item is missing.";
    }
}

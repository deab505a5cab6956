using log4net;

namespace GoogleMailDownloaderDataSource.Classes
{
    /// <summary>What the data source's classes share: the logs, the destination of the error lists, the size limit and the month names.</summary>
    public class MessageClass
    {
        public static ILog m_objLogFile = LogManager.GetLogger("ErrorWarning");
        public static ILog m_objAppLogFile = LogManager.GetLogger("Application");
        public static string sDestination = string.Empty;
        /// <summary>
        /// Read by CreateWriterObject and parsed with Convert.ToInt64 when non-empty, so a
        /// non-empty value must be digits only.
        /// </summary>
        public static string FILE_SIZE_LIMIT = string.Empty;
        public static string FOLDERERROR = "FolderError";
        /// <summary>
        /// Three-letter English month abbreviations.
        /// </summary>
        public const string January = "Jan", February = "Feb", March = "Mar", April = "Apr", May = "May", June = "Jun",
                            July = "Jul", August = "Aug", September = "Sep", October = "Oct", November = "Nov", December = "Dec";
    }

    /// <summary>The options of the running backup that the older classes read.</summary>
    public class ObjectHolder
    {
        public static string ApplicationName = "GMailBackup";
        public static bool m_bDeleteAfterDownload;
        public static string strFromDate;
        public static string strTodate;
    }
}

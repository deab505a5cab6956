using System;
using System.IO;
using System.Windows.Forms;

namespace GMailBackup.Common
{
    /// <summary>The product's names, versions and links.</summary>
    public static class ConfigurationManager
    {
        /// <summary>
        /// Any backup type but MULTI_USER, NONE included, gets the single-account name. Both names
        /// end in a space.
        /// </summary>
        public static string PRODUCTNAME
        {
            get { return ObjectHolder.m_objBackUpTypeHolder == BACKUP_TYPE.MULTI_USER ? "PrinoVex Google Apps Backup " : "PrinoVex Gmail Backup "; }
        }
        public const string PRODUCTVERSION_EXTERNAL = "3.0";
        public const string PRODUCTVERSION_INTERNAL = "3.0.0.0";
        /// <summary>
        /// Read once, when the class is first used, so a changed config needs a restart. A missing
        /// key leaves null.
        /// </summary>
        public static readonly string FILE_SIZE_LIMIT = System.Configuration.ConfigurationManager.AppSettings["FileSizeLimit"];
        public static readonly string RUN_OLDER_CODE = System.Configuration.ConfigurationManager.AppSettings["RunOlderCode"];
        public const string HELPEXTENSION = "pdf";
        public const string BUYLINK = "http://www.vendor.example/buy/google-apps-email-backup.html";
        public const string BUYLINK_FOR_SINGLEUSER = "http://www.vendor.example/buy/gmail-backup.html";
        /// <summary>The older engine's IMAP server and port (BusinessAccessLayer.cs): the settings the data source reads, else Gmail's.</summary>
        public static readonly string SERVER_TYPE = System.Configuration.ConfigurationManager.AppSettings["GoogleImapHost"] ?? "imap.gmail.com";
        public static readonly string PORT = System.Configuration.ConfigurationManager.AppSettings["GoogleImapPort"] ?? "993";
    }

    /// <summary>The product's constants.</summary>
    public static class Constants
    {
        public static string PRODUCTNAME { get { return ConfigurationManager.PRODUCTNAME; } }
        public const string CAPTION = "PrinoVex";
        public const string COMPANY_NAME = "PrinoVex";
        /// <summary>
        /// Only the path; nothing here creates the folder.
        /// </summary>
        public static readonly string Temp_FOLDER_PATH = Path.Combine(Application.StartupPath, "TempFolder");
        /// <summary>
        /// Null when the key is missing.
        /// </summary>
        public static readonly string ClientID = System.Configuration.ConfigurationManager.AppSettings["ClientID"];
        public static readonly string ClientSecret = System.Configuration.ConfigurationManager.AppSettings["ClientSecret"];
        /// <summary>The older engine's demo limit: the mails a demo backup saves (the data source's demo stops at 100 mails too).</summary>
        public const int DEMOMAILCOUNT = 100;
        /// <summary>The mails the older engine fetches from the IMAP server in one request.</summary>
        public const int DOWNLOADGROUPCOUNT = 50;
    }

    /// <summary>What the program holds while it runs: the backup type of this installation, from the BackupType setting.</summary>
    public static class ObjectHolder
    {
        /// <summary>
        /// Initialised on first use of ObjectHolder, which PRODUCTNAME triggers: the setting is
        /// decrypted, then matched, and a missing or unmatched value gives NONE. An exception here
        /// makes every later use of the class throw TypeInitializationException.
        /// </summary>
        public static BACKUP_TYPE m_objBackUpTypeHolder = BackUpTypeFromSetting(PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["BackupType"], true));
        public static int ThrottlePercent;

        // The older single-account engine's run (BusinessAccessLayer.cs, ExportManager.cs): its account and profile,
        // the backup's id, type, date range, output format and folders, and its counts.
        public static string USERNAME;
        public static string PASSWORD;
        public static int PORT;
        public static string ACTIVEDIR;
        public static string ACOUNTNAME;
        public static int PROFILEID;
        public static string PROFILENAME;
        public static string DESTINATION_FOLDER;
        public static string DOWNLOADSTARTTIME_FOLDERNAME;
        public static string BACKUPTYPE;
        public static int BACKUPID;
        public static string FROMDATE;
        public static string TODATE;
        public static bool ISRESUME;
        public static string OUTPUTFORMAT;
        public static string PSTFILENAME;
        public static string FINALPATH;
        public static string CURRENTFOLDER;
        public static int MAILDOWNLOADCOUNT;
        public static int MAILSAVEDCOUNT;
        public static int ERRORCOUNT;

        /// <summary>
        /// Exact match but for case, compared in the current culture; null or padded text such as "
        /// MultiUser" gives NONE.
        /// </summary>
        private static BACKUP_TYPE BackUpTypeFromSetting(string p_strBackupType)
        {
            if ("MultiUser".Equals(p_strBackupType, StringComparison.CurrentCultureIgnoreCase))
                return BACKUP_TYPE.MULTI_USER;
            if ("SingleUser".Equals(p_strBackupType, StringComparison.CurrentCultureIgnoreCase))
                return BACKUP_TYPE.SINGLE_USER;
            return BACKUP_TYPE.NONE;
        }
    }
}

using System;
using System.IO;
using System.Windows.Forms;

namespace GMailBackup.Common
{
    /// <summary>The product's names, versions and links.</summary>
    public static class ConfigurationManager
    {
        public static string PRODUCTNAME
        {
            get { return ObjectHolder.m_objBackUpTypeHolder == BACKUP_TYPE.MULTI_USER ? "PrinoVex Google Apps Backup " : "PrinoVex Gmail Backup "; }
        }
        public const string PRODUCTVERSION_EXTERNAL = "3.0";
        public const string PRODUCTVERSION_INTERNAL = "3.0.0.0";
        public static readonly string FILE_SIZE_LIMIT = System.Configuration.ConfigurationManager.AppSettings["FileSizeLimit"];
        public static readonly string RUN_OLDER_CODE = System.Configuration.ConfigurationManager.AppSettings["RunOlderCode"];
        public const string HELPEXTENSION = "pdf";
        public const string BUYLINK = "http://www.vendor.example/buy/google-apps-email-backup.html";
        public const string BUYLINK_FOR_SINGLEUSER = "http://www.vendor.example/buy/gmail-backup.html";
    }

    /// <summary>The product's constants.</summary>
    public static class Constants
    {
        public static string PRODUCTNAME { get { return ConfigurationManager.PRODUCTNAME; } }
        public const string CAPTION = "PrinoVex";
        public const string COMPANY_NAME = "PrinoVex";
        public static readonly string Temp_FOLDER_PATH = Path.Combine(Application.StartupPath, "TempFolder");
        public static readonly string ClientID = System.Configuration.ConfigurationManager.AppSettings["ClientID"];
        public static readonly string ClientSecret = System.Configuration.ConfigurationManager.AppSettings["ClientSecret"];
    }

    /// <summary>What the program holds while it runs: the backup type of this installation, from the BackupType setting.</summary>
    public static class ObjectHolder
    {
        public static BACKUP_TYPE m_objBackUpTypeHolder = BackUpTypeFromSetting(PrinoVex.Gadgets.Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["BackupType"], true));
        public static int ThrottlePercent;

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

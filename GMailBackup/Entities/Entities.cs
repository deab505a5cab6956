using System;

namespace GMailBackup.Entities
{
    /// <summary>A backup profile of the older single-account engine (BusinessAccessLayer): the IMAP account and where its backups go.</summary>
    public class EntProfile
    {
        /// <summary>
        /// These are plain public fields with no checks, so any string field may be null.
        /// </summary>
        public string m_profileName;
        public string m_serverType;
        public int m_port;
        public string m_userName;
        public string m_password;
        public bool m_SSL;
        public string m_backupPath;
    }

    /// <summary>One backup run of a profile, as BusinessAccessLayer writes it to the backup history.</summary>
    public class EntBackupHistory
    {
        /// <summary>
        /// IDs are kept as text, not numbers.
        /// </summary>
        public string m_profileID;
        public string m_activeDir;
        public string m_status;
        public int m_mailCount;
        public DateTime m_startDate;
        public DateTime m_endDate;
        public string m_backupType;
        public string m_outputFormat;
        /// <summary>
        /// DateTime is a value type, so a date that is never set holds DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime m_fromDate;
        public DateTime m_toDate;
    }

    /// <summary>One mail folder of a backup run, as BusinessAccessLayer writes it to the folder log.</summary>
    public class EntFolder
    {
        public string m_profileID;
        public string m_backupID;
        public string m_FolderName;
        public string m_FolderPath;
    }
}

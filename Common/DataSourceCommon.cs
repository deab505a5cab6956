using System;
using System.Collections;
using System.Data;
using System.Threading;

namespace DataSourceCommon
{
    /// <summary>The output formats of a backup and its stores.</summary>
    public enum OUTPUT_MAILSTORE_TYPE
    {
        /// <summary>
        /// Values follow declaration order from 0. MSG is 5 and Msg is 6, two separate members, so
        /// a comparison or switch must name each one. Inserting a member shifts every later value.
        /// </summary>
        NONE,
        UNKNOWN,
        EML,
        MAILSTORE_EML,
        MBOX,
        MSG,
        Msg,
        PST,
        MICROSFT_OUTLOOK,
        PST_FILE,
        MAILBOX,
        VCF
    }

    /// <summary>The kinds of item whose progress the data source reports. A name that the parts use for the same kind shares its value.</summary>
    public enum DOWNLOAD_TYPE
    {
        EMAIL,
        CALENDER,
        /// <summary>
        /// An alias takes its target's value and the next member counts on from it: CALENDAR is 1,
        /// CONTACT is 2 and GMAIL is 4. ToString on 1 may return either name.
        /// </summary>
        CALENDAR = CALENDER,
        CONTACT,
        CONTACTS_1 = CONTACT,
        DOCUMENT,
        GMAIL
    }

    /// <summary>One account's credentials and destination.</summary>
    public class ClsSourceCredentials
    {
        /// <summary>
        /// Every argument is positional, and neighbouring parameters share a type (strings, bools),
        /// so swapping two of them still compiles.
        /// </summary>
        public ClsSourceCredentials(string p_strDestPath, string p_strUserName, string p_strPassword, int p_iPort, bool p_bSSL, bool p_bHAB,
                                    string p_strDestFolder, ManualResetEvent p_objDoneEvent, string p_strConsumerKey, string p_strConsumerSecretKey, string p_strDomain)
        {
            STR_DESTPATH = p_strDestPath;
            STR_USER_NAME = p_strUserName;
            STR_USER_PASSWORD = p_strPassword;
            INT_PORT = p_iPort;
            BOOL_SSL = p_bSSL;
            BOOL_HAB = p_bHAB;
            STR_DEST_FOLDER = p_strDestFolder;
            // The caller's ManualResetEvent is stored by reference, so whoever waits on it sees
            // any Set made through DONE_EVENT.
            DONE_EVENT = p_objDoneEvent;
            ConsumerKey = p_strConsumerKey;
            ConsumerSecretKey = p_strConsumerSecretKey;
            Domain = p_strDomain;
        }

        public string STR_DESTPATH { get; set; }
        public string STR_USER_NAME { get; set; }
        public string STR_USER_PASSWORD { get; set; }
        public int INT_PORT { get; set; }
        public bool BOOL_SSL { get; set; }
        public bool BOOL_HAB { get; set; }
        public string STR_DEST_FOLDER { get; set; }
        public ManualResetEvent DONE_EVENT { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecretKey { get; set; }
        public string Domain { get; set; }
    }

    /// <summary>What a backup downloads and how.</summary>
    public class ClsGMailDownLoadOptions
    {
        /// <summary>
        /// ThrottlePercent and IsOauthCredential are not constructor parameters. They stay 0 and
        /// false until assigned.
        /// </summary>
        public ClsGMailDownLoadOptions(bool p_bEmail, bool p_bContact, bool p_bDocument, bool p_bCalender, bool p_bRevisions, OUTPUT_MAILSTORE_TYPE p_enumFormat,
                                       string p_strDestination, DateTime p_dtStart, DateTime p_dtEnd, bool p_bDeleteAfterDownload, string p_strFileSizeLimit,
                                       string p_strTempFolderPath, DataTable p_dtThrottleValue, bool p_bIncludeFolders, ArrayList p_IncludeFolderList)
        {
            ISEMAIL = p_bEmail;
            ISCONTACT = p_bContact;
            ISDOCUMENT = p_bDocument;
            ISCALENDER = p_bCalender;
            ISRIVISIONS = p_bRevisions;
            EMLFORMAT = p_enumFormat;
            DESTINATION_FOLDER_WITH_USER = p_strDestination;
            DOWN_LOAD_START_DATE_TIME = p_dtStart;
            DOWN_LOAD_END_DATE_TIME = p_dtEnd;
            DELETE_AFTER_DOWNLOAD = p_bDeleteAfterDownload;
            FILE_SIZE_LIMIT = p_strFileSizeLimit;
            TempFolderPath = p_strTempFolderPath;
            // The DataTable and the ArrayList are kept by reference, so later changes by the
            // caller show through here.
            ThrottleValue = p_dtThrottleValue;
            ISIncludeFolders = p_bIncludeFolders;
            IncludeFolderList = p_IncludeFolderList;
        }

        public bool ISEMAIL { get; set; }
        public bool ISCONTACT { get; set; }
        public bool ISDOCUMENT { get; set; }
        public bool ISCALENDER { get; set; }
        public bool ISRIVISIONS { get; set; }
        public OUTPUT_MAILSTORE_TYPE EMLFORMAT { get; set; }
        public string DESTINATION_FOLDER_WITH_USER { get; set; }
        public DateTime DOWN_LOAD_START_DATE_TIME { get; set; }
        public DateTime DOWN_LOAD_END_DATE_TIME { get; set; }
        public bool DELETE_AFTER_DOWNLOAD { get; set; }
        public string FILE_SIZE_LIMIT { get; set; }
        public string TempFolderPath { get; set; }
        public DataTable ThrottleValue { get; set; }
        public int ThrottlePercent { get; set; }
        public bool ISIncludeFolders { get; set; }
        public ArrayList IncludeFolderList { get; set; }
        public bool IsOauthCredential { get; set; }
    }

    /// <summary>The credentials and options of one data-source run.</summary>
    public class ClsGetFileParam
    {
        /// <summary>
        /// All three fields start as null, null and false until the caller sets them.
        /// </summary>
        public ClsSourceCredentials m_objSourceCredentials;
        public ClsGMailDownLoadOptions m_objGMailDownLoadOptions;
        public bool m_getOnlyFirstLevel;
    }

    /// <summary>The start of an IMAP download of the older engine.</summary>
    public class ClsGMailDownLoadInfo
    {
        public string DOWNLOAD_START_TIME;
        public DateTime DATETIME_FROM;
        public DateTime DATETIME_TO;
        public string BACKUP_TYPE;
        public bool HAB;
        public int DOWNLOAD_GROUP_COUNT;
        /// <summary>
        /// These hold the live Chilkat objects themselves; this class only carries them between
        /// calls.
        /// </summary>
        public Chilkat.Mailboxes MAIL_BOX_COLLECTION;
        public Chilkat.Imap SERVER_IMAP_OBJECT;
    }
}

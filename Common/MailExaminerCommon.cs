using System;
using System.Collections;

namespace TORTEZA.MailExaminerCommon
{
    /// <summary>
    /// LIVE is 0, the value of an unset Mode field. CLOUD is an alias of Download, and both are 1.
    /// </summary>
    public enum Mode
    {
        LIVE,
        Download,
        CLOUD = Download
    }

    /// <summary>What a scan does: the readers download on All; the data source's names for a download share its value.</summary>
    public enum ScanType
    {
        FULLSCAN,
        All,
        Selected = All,
        DOWNLOAD = All,
        /// <summary>
        /// This counts on from the last alias, so Incremental is 2. All, Selected and DOWNLOAD are
        /// all 1, and FULLSCAN is 0, the default.
        /// </summary>
        Incremental
    }

    /// <summary>A folder whose items a reader has all given.</summary>
    public class ClsFolderCompletion
    {
        public TORTEZA.SysMessagingItems.FolderID m_objFolderID;
        public uint m_uiFolderItemsCnt;
    }

    /// <summary>The export formats of Google documents, from the application's settings.</summary>
    [Serializable]
    public class DocumentFormat
    {
        public string SpreadsheetFormat;
        public string PDFFormat;
        public string DocFormat;
        public string PresentationFormat;
        public string DrawingFormat;
        public string DefaultFormat;
    }

    /// <summary>The kinds of item a scan reads.</summary>
    [Serializable]
    public class CheckItemType
    {
        public bool bChkAll;
        public bool bCkhMail;
        public bool bCkhContact;
        public bool bChkDoc;
        public bool bCkhCalendar;
    }

    /// <summary>
    /// An unset DateTime field here holds DateTime.MinValue, not null.
    /// </summary>
    [Serializable]
    public class FilterOption
    {
        public bool bIsCalFilter;
        public bool bIsEmailFilter;
        public DateTime ObjDateCalFrom;
        public DateTime ObjDateCalTo;
        public DateTime ObjDateMailFrom;
        public DateTime ObjDateMailTo;
    }

    /// <summary>
    /// Both references are null until set.
    /// </summary>
    [Serializable]
    public class GetParams
    {
        public FilterOption ObjectFilter;
        public AttachFilterOptions AttachFilter;
    }

    /// <summary>What a cloud reader reads of one folder on request.</summary>
    [Serializable]
    public class CloudGetParams : GetParams
    {
        /// <summary>
        /// These dates are strings, unlike FilterOption's DateTime fields, and no format is fixed
        /// here.
        /// </summary>
        public string FromFilterDate;
        public string ToFilterDate;
        public bool IsUseTimeSloatThrottleList;
        /// <summary>
        /// Null until set; readers get no throttle list otherwise.
        /// </summary>
        public ThrottleOptions[] ThrottleValueList;
        public bool DownloadOnlyHeaders;
        public bool IsDeleteTheServerMails;
    }

    /// <summary>The service account that reads a domain's mail.</summary>
    [Serializable]
    public class POCParam
    {
        public string GoogleDeveloperAppName;
        public string ServiceAccountEmail;
        public string ServiceAccountP12Pass;
        /// <summary>
        /// Because the class is [Serializable], the P12 key bytes and their password are written
        /// with every serialized copy of this object.
        /// </summary>
        public byte[] ServiceAccountP12Key;
        /// <summary>
        /// These six string fields are declared together and all start as null.
        /// </summary>
        public string DocID, DocVersionID, MessageID, UserEmailAddress, ReaderId, FolderId;
    }

    /// <summary>The demo's limits per user.</summary>
    [Serializable]
    public class ItemDownloadlimit
    {
        /// <summary>
        /// The limits start at 0 until set.
        /// </summary>
        public int Maildemolimit;
        public int Contactdemolimit;
        public int Docdemolimit;
    }

    /// <summary>A throttle: the bandwidth and share to use between two times.</summary>
    [Serializable]
    public class ThrottleOptions
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public long Throttlingkbps;
        public float ThrottlingPercentage;
    }

    /// <summary>Which attachments a reader keeps.</summary>
    [Serializable]
    public class AttachFilterOptions
    {
    }

    /// <summary>What a reader is created with.</summary>
    [Serializable]
    public class CreateParam
    {
        public string m_strDestinationPath;
        public string m_strDeSerialiseFilePath;
        public string UserName;
        public bool m_IsDemoVersion;
    }

    /// <summary>What a cloud reader is created with: the server, the account and its temp folder.</summary>
    [Serializable]
    public class CreateCloudParams : CreateParam
    {
        public string HostName;
        public int PortNumber;
        public string Password;
        public string ConsumerKey;
        public string ConsumerSecretKey;
        public bool UseImpersonation;
        /// <summary>
        /// All three counts start at 0 until set.
        /// </summary>
        public int PauseReadingCount, ResumeReadingCount, UserThreadCount;
    }

    /// <summary>What a reader's scan reads.</summary>
    [Serializable]
    public class ScanParams
    {
        public Mode m_objMode;
        public ScanType m_objScanType;
        public int m_iNumOfThreadsInPool;
        public CheckItemType m_ObjScanObjectList;
    }

    /// <summary>What a reader's scan reads, and how.</summary>
    [Serializable]
    public class DownloadParams : ScanParams
    {
        /// <summary>
        /// Every field keeps its default: zero bandwidth, null lists and references, false flags,
        /// LIVE mode and FULLSCAN.
        /// </summary>
        public DownloadParams() { }

        /// <summary>A scan throttled to a bandwidth and a share of it.</summary>
        public DownloadParams(long p_lThrottlingkbps, float p_fThrottlingPercentage, bool p_bIsUseTimeSloatThrottleList)
        {
            Throttlingkbps = p_lThrottlingkbps;
            ThrottlingPercentage = p_fThrottlingPercentage;
            IsUseTimeSloatThrottleList = p_bIsUseTimeSloatThrottleList;
        }

        public long Throttlingkbps;
        public float ThrottlingPercentage;

        public ArrayList UserList;
        public DocumentFormat DocumentFormat;
        public string Domain;
        public bool IsDeleteTheServerMails;
        public bool IsIncludeFolders;
        public ArrayList IncludeFoldrList;
        public GetParams m_objGetParams;
        public string FromFilterDate;
        public string ToFilterDate;
        public POCParam POCParamObject;
        public ItemDownloadlimit demolimit;
        public bool DownloadOnlyHeaders;
        public bool IsDownloadAll_MAIL;
        public bool IsUseTimeSloatThrottleList;
        public ThrottleOptions[] ThrottleValueList;
    }
}

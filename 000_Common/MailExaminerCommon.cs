using System;
using System.Collections;

namespace TORTEZA.MailExaminerCommon
{
    public enum Mode
    {
        LIVE,
        Download,
        CLOUD = Download
    }

    public enum ScanType
    {
        FULLSCAN,
        Selected,
        DOWNLOAD = Selected
    }

    /// <summary>The export formats of Google documents, from the application's settings.</summary>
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

    [Serializable]
    public class GetParams
    {
        public FilterOption ObjectFilter;
    }

    /// <summary>The service account that reads a domain's mail.</summary>
    [Serializable]
    public class POCParam
    {
        public string GoogleDeveloperAppName;
        public string ServiceAccountEmail;
        public string ServiceAccountP12Pass;
        public byte[] ServiceAccountP12Key;
    }

    /// <summary>The demo's limits per user.</summary>
    [Serializable]
    public class ItemDownloadlimit
    {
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

    /// <summary>What a reader's scan reads, and how.</summary>
    [Serializable]
    public class DownloadParams
    {
        public DownloadParams() { }

        /// <summary>A scan throttled to one bandwidth and share all day.</summary>
        public DownloadParams(long p_lThrottlingkbps, float p_fThrottlingPercentage, bool p_bIsUseTimeSloatThrottleList)
        {
            ThrottleValueList = new ThrottleOptions[] { new ThrottleOptions { StartTime = DateTime.MinValue, EndTime = DateTime.MaxValue, Throttlingkbps = p_lThrottlingkbps, ThrottlingPercentage = p_fThrottlingPercentage } };
            IsUseTimeSloatThrottleList = p_bIsUseTimeSloatThrottleList;
        }

        public Mode m_objMode;
        public ScanType m_objScanType;
        public int m_iNumOfThreadsInPool;
        public CheckItemType m_ObjScanObjectList;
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

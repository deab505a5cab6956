using System;
using System.Collections.Generic;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.WebMailReader
{
    /// <summary>Creates the IMAP reader; the data source loads this plug-in and asks its factory.</summary>
    public class CloudReaderFactory : ICloudReaderFactory
    {
        /// <summary>
        /// Two overloads, one per reader interface; both build the same CloudMailReader, so that
        /// class has to keep implementing both ICloudReader and IReader2.
        /// </summary>
        public override ICloudReader CreateInstance(CreateCloudParams p_objCreateInstanceParams, string p_strkey)
        {
            return new CloudMailReader(p_objCreateInstanceParams, p_strkey);
        }

        public override IReader2 CreateInstance(CreateParam p_objCreateInstanceParams, string p_strkey)
        {
            return new CloudMailReader(p_objCreateInstanceParams, p_strkey);
        }
    }

    internal partial class CloudMailReader
    {
        /// <summary>Stops the download; this reader reads one user.</summary>
        public bool StopProcess(ClsStopProcessParams p_objStopProcessParams)
        {
            // The parameters are not used: with one user there is nothing to pick, so the
            // parameterless overload does the work.
            return StopProcess();
        }

        /// <summary>Readies the reader to run again; this reader reads one user.</summary>
        public void Reset(ClsStopProcessParams p_objStopProcessParams)
        {
            Reset();
        }
    }

    /// <summary>What a download thread works on: one folder's batch of mails.</summary>
    internal class ThreadData
    {
        public FolderID folderId;
        public string folderName;
        public string folderPath;
        public string destinationPath;
        public string uid;
        public DownloadParams downLoadParams;
        public Dictionary<string, string> mailIDDictionary;
        public bool ResumeDownload;
        public ReceiveResponseParams _Params;
    }

    /// <summary>A folder being downloaded: its mails so far and where the download stands.</summary>
    [Serializable]
    internal class FolderContainEntry
    {
        public Folder foder;
        public string DownloadFolderName;
        public string LastDownloadedUID;
        /// <summary>
        /// A new entry starts with empty lists, never null. The type of every field has to be
        /// serializable as well, or serializing the entry throws.
        /// </summary>
        public Dictionary<string, MailEntry> MailList = new Dictionary<string, MailEntry>();
        public List<string> SkippedUids = new List<string>();
    }

    /// <summary>A downloaded mail.</summary>
    [Serializable]
    internal class MailEntry
    {
        public string Mail_Uid;
        public string EmlFileName;
        public bool IsproperDownloaded;
    }

    /// <summary>The month names of IMAP's dates.</summary>
    internal static class CloudMessage
    {
        /// <summary>
        /// These are the fixed English three-letter names that IMAP dates use. Month names from the
        /// current culture would not match them.
        /// </summary>
        public const string January = "Jan", February = "Feb", March = "Mar", April = "Apr", May = "May", June = "Jun",
                            July = "Jul", August = "Aug", September = "Sep", October = "Oct", November = "Nov", December = "Dec";
    }
}

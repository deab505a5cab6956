/*
 * Builds GoogleReader instances for the cloud reader framework and defines serializable records of
 * mailbox download progress. The cloud-parameter overload creates a fresh exception logger and
 * loads log4net settings from the application config before building the reader; if building
 * throws, the error is logged and null is returned. The other overload builds the reader directly
 * and lets exceptions reach the caller. A MailBoxContainEntry keys FolderEntry records by string,
 * and each FolderEntry keys MailEntry records, which pair a mail id with a file path.
 */
using System;
using System.Collections.Generic;

using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

using TORTEZA.Reader;
using System.Runtime.CompilerServices;
using TORTEZA.Reader.Reader2.ICloudReader;

namespace PrinoVex.GoogleReader
{
        public class GoogleReaderFactory : TORTEZA.Reader.Reader2.ICloudReader.ICloudReaderFactory
        {
                /// <summary>
                /// Static and shared, so each call to the cloud overload replaces it for every user
                /// of the field.
                /// </summary>
                public static Logger.ExceptionLogger m_objLogFile = null;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override TORTEZA.Reader.Reader2.ICloudReader.ICloudReader CreateInstance(CreateCloudParams p_objCreateInstanceParams, string p_strkey)
            {
                try
                {
                    // Assigned before configuration and reader construction so the catch block has
                    // a logger when either of them throws.
                    m_objLogFile = new Logger.ExceptionLogger("");
                    log4net.Config.XmlConfigurator.Configure();
                    return new GoogleReader(p_objCreateInstanceParams, p_strkey);
                    
                }
                catch (Exception exp)
                {
                    m_objLogFile.LogError("GoogleReaderFactory", "CreateInstance", exp);
                }
                // Reached only after a caught exception, so callers must check for null.
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override TORTEZA.Reader.Reader2.IReader2 CreateInstance(CreateParam p_objCreateInstanceParams, string p_strkey)
            {
                // Unlike the cloud overload, this one has no try/catch, so constructor exceptions
                // propagate to the caller.
                return new GoogleReader(p_objCreateInstanceParams, p_strkey);                
            }
        }

        [Serializable]
        public class MailBoxContainEntry
        {
            public Dictionary<string, FolderEntry> FolderList = null;
            public Mailbox mailbox = null;
            public List<string> FolderDownloadIncompletedList = null;
            public bool IsMailboxDownloadCompleted = false;
            public bool IsLabelListDownloaded = false;

            public bool ISDocumentsDownloadCompleted = false;
            public bool ISCaledarDownloadCompleted = false;
            public bool ISContactsDownloadCompleted = false;

            public Boolean ISUserDownloadingCompleted = false;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MailBoxContainEntry()
            {
                // Both collections start empty rather than null, so callers can add entries
                // without checking first.
                FolderList = new Dictionary<string, FolderEntry>();
                FolderDownloadIncompletedList = new List<string>();
            }
        }

        [Serializable]
        public class FolderEntry
        {
            public Folder objFolder = null;
            public Dictionary<string, MailEntry> MailList = null;
            public String FolderLabelId = null;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public FolderEntry()
            {
                MailList = new Dictionary<string, MailEntry>();
            }
        }

        [Serializable]
        public class MailEntry
        {
            public string MailId;
            public string EmailFilePath;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MailEntry()
            {
                // Defaults are empty strings rather than null.
                MailId = string.Empty;
                EmailFilePath = string.Empty;
            }
        }

}

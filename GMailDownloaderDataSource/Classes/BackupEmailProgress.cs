using System;
using System.IO;
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using TORTEZA.SysMessagingItems;

namespace GoogleMailDownloaderDataSource.Classes
{
    /// <summary>
    /// The older single-account backup: BackupEmail's IMAP download that also hands each mail it reads on to be written.
    /// </summary>
    public class BackupEmailProgress : BackupEmail
    {
        /// <summary>
        /// The bool that a handler returns is not read by the code shown here.
        /// </summary>
        public delegate bool OnEmlWriteEventHandler(object sender, OnWriteEmailEntry ee);
        public delegate void OnCreateFileTypeEventHandeler(object sender, OnWriteOutputFileFromUserName ee);
        public event OnEmlWriteEventHandler OnWriteEmail;
        public event OnCreateFileTypeEventHandeler OnWriteFileType;

        private string m_strUserName;
        private string m_strTempFolder;
        private string m_strDownloadPath;
        private OUTPUT_MAILSTORE_TYPE m_enumFormat;

        /// <summary>
        /// Always connects on port 993 with both base flags set. The download path goes to the base
        /// class and is also kept here for the writer events.
        /// </summary>
        public BackupEmailProgress(string p_strUserName, string p_strPassword, string p_strTempFolder, string p_strDownloadPath)
            : base(p_strUserName, p_strPassword, 993, true, true, p_strDownloadPath)
        {
            m_strUserName = p_strUserName;
            m_strTempFolder = p_strTempFolder;
            m_strDownloadPath = p_strDownloadPath;
            // Hooking the base read event here means every mail the base download reads is passed
            // through BackupEmailProgress_OnMailReadEvent.
            OnMailReadEvent += new OnMailReadEventHandler(BackupEmailProgress_OnMailReadEvent);
        }

        public bool Start(DateTime p_dtFrom, DateTime p_dtTo, bool p_bHeaderAndBody, OUTPUT_MAILSTORE_TYPE p_enumFormat, bool p_bDeleteAfterDownload)
        {
            // The output file is announced before the download begins, so a writer can have it
            // open before the first OnWriteEmail event arrives.
            CreateOutPutFileFromUserName(m_strUserName, p_enumFormat);
            // The batch name is the local time as fourteen digits, from year to second. The value
            // 50 and the format name are passed to the base Start unchanged.
            return Start(p_dtFrom, p_dtTo, p_bHeaderAndBody, DateTime.Now.ToString("yyyyMMddHHmmss"), 50, p_enumFormat.ToString());
        }

        public void CreateOutPutFileFromUserName(string p_strUserName, OUTPUT_MAILSTORE_TYPE p_enumFormat)
        {
            // Every later write event carries this format, so the value from the most recent call
            // wins.
            m_enumFormat = p_enumFormat;
            if (OnWriteFileType != null)
                OnWriteFileType(this, new OnWriteOutputFileFromUserName(p_strUserName, m_strDownloadPath, p_enumFormat));
        }

        private void BackupEmailProgress_OnMailReadEvent(object sender, OnMailReadEventArgs ee)
        {
            // Returning early when nobody handles OnWriteEmail means no temporary .eml file is
            // created that nothing would consume.
            if (ee.EmailCLS == null || OnWriteEmail == null)
                return;
            Directory.CreateDirectory(m_strTempFolder);
            // Each mail gets a new GUID file name, so mails with the same subject or sender never
            // overwrite each other in the temp folder.
            string strEmlPath = Path.Combine(m_strTempFolder, Guid.NewGuid().ToString() + ".eml");
            ee.EmailCLS.SaveEml(strEmlPath);
            Mail objMail = new Mail();
            objMail.Subject = ee.EmailCLS.Subject;
            objMail.SenderEmailAddress = ee.EmailCLS.FromAddress;
            objMail.m_strEMLFilePath = strEmlPath;
            objMail.m_strFolderPath = ee.FolderPath;
            OnWriteEmail(this, new OnWriteEmailEntry(objMail, m_strDownloadPath, m_enumFormat));
        }
    }
}

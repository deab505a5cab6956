/*
 * Holds what one message download uses as public fields with no logic: Gmail service, account,
 * message ID, download settings, reader, folder and mailbox identifiers, folder path and scan
 * flags.
 */
using System;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using PrinoVex.GoogleReader.Common;
using TORTEZA.MailExaminerCommon;
using TORTEZA;
using log4net;

namespace PrinoVex.GoogleReader
{
    internal class ThreadMail
    {
        public GmailService gs = null;
        public String userEmail = "";
        public String MessageID = "";
        public DownloadParams p_objDownloadParams = null;
        public String ReaderID = "";
        /// <summary>
        /// Defaults to null, unlike the ID strings above, which start empty.
        /// </summary>
        public String FolderID = null;
        public String MailBoxID = null;
        public String FolderPath = null;
        public Boolean isDeepScan = false;
        public Boolean isUnread = false;
    }
}

/*
 * Groups the values for reading one Gmail label as public fields with no logic: account, service,
 * label, target folder, shared download settings, collected messages and two scan flags.
 */
using TORTEZA;
using TORTEZA.MailExaminerCommon;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Util.Store;
using log4net;
using PrinoVex.GoogleReader.Common;
using System;
using System.Collections.Generic;

namespace PrinoVex.GoogleReader
{
    internal class DownloadLabelParams
    {
        public string userEmail = string.Empty;
        public GmailService gmailSerObj = null;

        public String LabelId = null;

        /// <summary>
        /// Null until assigned, so a list must be created before messages are added.
        /// </summary>
        public List<Message> result = null;

        public SysMessagingItems.FolderID objFolderId = null;

        public DownloadParams p_objDownloadParams = null;

        public String folderPath = null;

        public Boolean isDeepScan = false;

        public Boolean isUnread = false;
    }
}

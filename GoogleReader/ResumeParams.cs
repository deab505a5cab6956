/*
 * Groups the mailbox ID, label, folder, Gmail service and folder-resume flag as plain public
 * fields with no logic, defaulting to null or false.
 */
using TORTEZA;
using TORTEZA.MailExaminerCommon;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Util.Store;
using log4net;
using PrinoVex.GoogleReader.Common;
using System;

namespace PrinoVex.GoogleReader
{
    internal class ResumeParams
    {
        public string p_MailboxId = null;
        public String label = null;
        public SysMessagingItems.FolderID folderId = null;
        public bool IsFolderResume = false;
        public GmailService f_GmailService = null;
    }
}

using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;

namespace PrinoVex.GoogleReader
{
    /// <summary>
    /// What GoogleReader asks of the mailbox reader beside the mail: the calendar, document, contact and network events.
    /// </summary>
    internal partial class ProcessMailBox
    {
        internal delegate void DocumentError();
        internal delegate void FolderItemsCompletion(ClsFolderCompletion p_objFolderCompletion);
        internal delegate void ReadDocument(string p_strTempDocPath, string p_strUserName, string p_strOriginalFileName);
        internal delegate void OnCalendarEntry(object p_objCalendar, string p_strCalendarName, string p_strUserName);
        internal delegate void OnContactEntry(string p_strFileName, string p_strUserName, object p_objContactItem);
        internal delegate void NetworkFailure(string p_strUserName, string p_strMessage);

        internal event DocumentError eveDocumentError = null;
        internal event FolderItemsCompletion eFolderItemsCompletion = null;
        internal event ReadDocument eveReadingDocument = null;
        internal event OnCalendarEntry eveOnCalendarEntry = null;
        internal event OnContactEntry eveOnContactEntry = null;
        internal event NetworkFailure eveNetworkFailure = null;

        internal long m_TotalDownloadsize = 0;

        /// <summary>Reads every user's mailbox.</summary>
        internal bool ReadMailbox(DownloadParams p_objDownloadParams)
        {
            return ReadMails(p_objDownloadParams);
        }

        /// <summary>Reads what the scan asks for beside the mail of one user: the calendars through CalendarManager.</summary>
        private void ReadOthersForUser(ThreadUSerData p_objUserData)
        {
            CheckItemType objItems = p_objUserData.p_objDownloadParams.m_ObjScanObjectList;
            if (objItems != null && objItems.bCkhCalendar && !m_StopProcess)
            {
                CalendarManager objCalendar = new CalendarManager(p_objUserData, p_objUserData.p_objDownloadParams.demolimit != null);
                objCalendar.eveCalendarEntryFound += (p_objCalendar, p_strCalendarName, p_strUserName) => { if (eveOnCalendarEntry != null) eveOnCalendarEntry(p_objCalendar, p_strCalendarName, p_strUserName); };
                objCalendar.readCalendaras();
            }
        }
    }
}

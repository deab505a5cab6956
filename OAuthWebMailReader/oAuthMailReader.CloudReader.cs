using System;
using System.Collections.Generic;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.OAuthWebMailReader
{
    /// <summary>
    /// What the cloud reader contract asks of this reader that the reader's file lacks. The download raises none of these events.
    /// </summary>
    public partial class oAuthMailReader
    {
        public event MailboxCompletion eventMailboxCompletion;
        public event Documentdownload eveDocumentdownload;
        public event CalendarEntry eveCalendarEntry;
        public event ContactEntry eveContactEntry;
        public event NetworkFailure eveNetworkFailure;

        /// <summary>Sets how many mails the demo downloads.</summary>
        public void SetDemoDownloadCount(int p_iCount)
        {
            // Used as the mail limit on the next Scan or Resume; Scan replaces it whenever
            // demolimit is given.
            m_maildDemoCnt = p_iCount;
        }

        /// <summary>Stops the download; this reader downloads all its users in one run.</summary>
        public bool StopProcess(ClsStopProcessParams p_objStopProcessParams)
        {
            // The parameters are ignored; every user's download stops.
            return StopProcess();
        }

        /// <summary>Readies the reader to run again: lifts the stop.</summary>
        public void Reset()
        {
            // Only lifts the stop; found folders, stored items and done lists are kept.
            m_DowldObj.PauseResume(false);
        }

        /// <summary>Readies the reader to run again; this reader downloads all its users in one run.</summary>
        public void Reset(ClsStopProcessParams p_objStopProcessParams)
        {
            Reset();
        }
    }

    /// <summary>
    /// A folder the reader has found, with the file of each item downloaded in it (item id to file path).
    /// </summary>
    [Serializable]
    internal class MailListCollection
    {
        public Folder FolderObj;
        /// <summary>
        /// Item id to downloaded file path; the first path recorded for an id is kept.
        /// </summary>
        public Dictionary<string, string> MailList = new Dictionary<string, string>();
    }
}

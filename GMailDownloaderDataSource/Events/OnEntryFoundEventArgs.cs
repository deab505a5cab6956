using System;
using DataSourceCommon;

namespace GoogleMailDownloaderDataSource.Events
{
    /// <summary>The count of items of one kind that a user's backup has written.</summary>
    public class OnEntryFoundEventArgs : EventArgs
    {
        /// <summary>
        /// All three values are set here; the properties are get-only.
        /// </summary>
        public OnEntryFoundEventArgs(int p_iCount, DOWNLOAD_TYPE p_enumType, string p_strUserName)
        {
            ENTRY_COUNT = p_iCount;
            DOWNLOAD_TYPE = p_enumType;
            ENTRY_BELONG_USER_NAME = p_strUserName;
        }

        public int ENTRY_COUNT { get; }
        public DOWNLOAD_TYPE DOWNLOAD_TYPE { get; }
        public string ENTRY_BELONG_USER_NAME { get; }
    }
}

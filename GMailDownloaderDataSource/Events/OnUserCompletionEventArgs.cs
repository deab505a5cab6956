/*
 * Plain data holder that pairs a processed user's name with the destination path and exposes both
 * through two read-write properties.
 */
using System;

namespace GoogleMailDownloaderDataSource.Events
{
    /// <summary>
    /// This class carries the user name and destination store path when a user has been processed.
    /// </summary>
    public class OnUserCompletionEventArgs
    {
        private String m_strUserName=null;
        private String m_strDestinationPath=null;

     
        public String ENTRY_BELONG_USER_NAME
        {
            get
            {
                return m_strUserName;
            }
            set
            {
                m_strUserName = value;
            }
        }

        public String ENTRY_DESTINATION_STORE_PATH
        {
            get
            {
                return m_strDestinationPath;
            }
            set
            {
                m_strDestinationPath = value;
            }
        }

        public OnUserCompletionEventArgs()
        {
            // Both values start as empty strings rather than null, so callers can read them
            // without a null check.
            m_strUserName = String.Empty;
            m_strDestinationPath = String.Empty;

            m_strUserName = String.Empty;
        }


        public OnUserCompletionEventArgs(String p_strEntryBelongingUser, String p_strDestinationPath)
        {
            m_strUserName = String.Empty;
            m_strDestinationPath = String.Empty;

            // Values are stored exactly as passed, so a null argument leaves that property null.
            m_strUserName = p_strEntryBelongingUser;
            m_strDestinationPath = p_strDestinationPath;
        }

    }
}

using System;

namespace GoogleMailDownloaderDataSource.Events
{
    /// <summary>
    /// Class to send information regarding the IMAP Server and Mailboxes
    /// </summary>
    public class OnFolderReadEventArgs : EventArgs
    {
        #region Required Variables (Private)
        /// <summary>
        /// UserName
        /// </summary>
        private string m_userName;

        /// <summary>
        /// IMAP Server Name
        /// </summary>
        private string m_IMAP_hostname;

        /// <summary>
        /// Folder Name
        /// </summary>
        private string m_folderName;

        /// <summary>
        /// Folder Path
        /// </summary>
        private string m_folderPath;

        /// <summary>
        /// Number of total folders in the mailbox
        /// </summary>
        private int m_folderCount;

        /// <summary>
        /// Number of sub folders in the mailbox
        /// </summary>
        private int m_subfolderCount;

        /// <summary>
        /// Programmer Defined Message
        /// </summary>
        private string m_message;

        /// <summary>
        /// Represent the Current Completion of the Process 
        /// </summary>
        private int m_percent;
        #endregion

        #region Overloaded Constructor
        /// <summary>
        /// Overloaded Constructor
        /// </summary>
        /// <param name="uName">User Name</param>
        /// <param name="hostName">Host Name of IMAP Server</param>
        /// <param name="fName">Folder Name</param>
        /// <param name="fPath">Full Path of the Folder</param>
        /// <param name="fCount">Number of Folder in Mailbox</param>
        /// <param name="sfCount">Number of sub folders in the mailbox</param>
        /// <param name="message">Programmer Defined Message</param>
        /// <param name="percent">Percentage Parameter</param>
        public OnFolderReadEventArgs(string uName, string hostName, string fName, string fPath, int fCount, int sfCount, string message, int percent)
        {
            //initializing the required variables with their respective values
            m_userName = uName;
            m_IMAP_hostname = hostName;
            m_folderName = fName;
            // fPath is the base path BackupEmail holds. It is empty until SaveEmptyFolder has
            // built a folder path.
            m_folderPath = fPath;
            // fCount is the number of entries in the full folder listing, skipped folders
            // included.
            m_folderCount = fCount;
            // When BackupEmail raises this before it lists a folder's subfolders, sfCount is still
            // the count from the previous folder.
            m_subfolderCount = sfCount;
            // message marks the phase: "CallForResume" during resume, "Completed" after a folder
            // finishes, and otherwise the current status text, which starts empty.
            m_message = message;
            // BackupEmail passes PercentageFolder, which only IterateHeaders and SaveEmptyFolder
            // set, so this reads 0 until one of them has run.
            m_percent = percent;
        }
        #endregion

        #region Public Definitions For Accessing Private Members
        /// <summary>
        /// Accesses m_userName
        /// </summary>
        public string UserName
        {
            get
            {
                return m_userName;
            }
        }

        /// <summary>
        /// Accesses m_IMAP_hostname
        /// </summary>
        public string IMAPhostName
        {
            get
            {
                return m_IMAP_hostname;
            }
        }

        /// <summary>
        /// Accesses m_folderName
        /// </summary>
        public string FolderName
        {
            get
            {
                return m_folderName;
            }
        }

        /// <summary>
        /// Accesses m_folderPath
        /// </summary>
        public string FolderPath
        {
            get
            {
                return m_folderPath;
            }
        }

        /// <summary>
        /// Accesses m_folderCount
        /// </summary>
        public int FolderCount
        {
            get
            {
                return m_folderCount;
            }
        }

        /// <summary>
        /// Accesses m_subfolderCount
        /// </summary>
        public int SubFolderCount
        {
            get
            {
                return m_subfolderCount;
            }
        }

        /// <summary>
        /// Accesses m_message
        /// </summary>
        public string Message
        {
            get
            {
                return m_message;
            }
        }

        /// <summary>
        /// Acesses the Current Progress Parameter
        /// </summary>
        public int Percent
        {
            get
            {
                return m_percent;
            }
        }
        #endregion
    }
}

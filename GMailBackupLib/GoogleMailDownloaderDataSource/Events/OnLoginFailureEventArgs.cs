using System;

namespace GoogleMailDownloaderDataSource.Events
{
    /// <summary>
    /// Class to send Error Information 
    /// </summary>
    public class OnLoginFailureEventArgs : EventArgs
    {
        #region Required Variables
        /// <summary>
        /// Variable to store Error Code
        /// </summary>
        private int m_errorCode;

        /// <summary>
        /// Variable to store Error Message
        /// </summary>
        private string m_errorMessage;

        /// <summary>
        /// Variable to store User Name
        /// </summary>
        private string m_userName;
        #endregion

        #region Overloaded Constructor
        /// <summary>
        /// Overloaded Constructor
        /// </summary>
        /// <param name="userName">User Name</param>        
        /// <param name="errorCode">Error Code</param>
        /// <param name="errorMessage">Error Messsage</param>
        public OnLoginFailureEventArgs(string userName, int errorCode, string errorMessage)
        {
            // BackupEmail raises this with code 2 whenever Login returns false, whatever the
            // server gave as the reason.
            m_userName = userName;
            m_errorCode = errorCode;
            m_errorMessage = errorMessage;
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
            set
            {
                m_userName = value;
            }
        }

        /// <summary>
        /// Accesses m_errorCode
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return m_errorCode;
            }
            // ErrorCode is read-only outside this assembly. UserName and ErrorMessage can be
            // rewritten by a handler, and later handlers of the same event see the change, because
            // they share one instance.
            internal set
            {
                m_errorCode = value;
            }
        }

        /// <summary>
        /// Accesses m_errorMessage
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return m_errorMessage;
            }
            set
            {
                m_errorMessage = value;
            }
        }
        #endregion
    }
}

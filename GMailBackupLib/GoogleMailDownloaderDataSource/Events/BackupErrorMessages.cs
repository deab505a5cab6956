/*
 * Supplies fixed status strings for IMAP connection and login outcomes.
 */
using System.Timers;
using System.Resources;
using Chilkat;

namespace GoogleMailDownloaderDataSource.Events
{
    public class BackupErrorMessages
    {
        /// <summary>
        /// Being const, these strings are copied into calling code when it compiles, so changing
        /// one needs those callers rebuilt.
        /// </summary>
        public const string CONNECTION_SUCCESS = "LOGIN TO THE SERVER SUCCESSFUL.";
        public const string CONNECTION_FAILED = "CONNECTION TO THE IMAP SERVER FAILED.";
        public const string AUTHENTICATION_FAILED = "LOGIN FAILED BECAUSE OF INCORRECT USER NAME AND PASSWORD.";
        public const string AUTHENTICATION_SUCCESS = "LOGIN SUCCEEDED.";
    }
}

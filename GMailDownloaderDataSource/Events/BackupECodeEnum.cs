/*
 * Numbered outcome codes, one to four, for IMAP server connection and login attempts.
 */
namespace GoogleMailDownloaderDataSource.Events
{
    public enum BackupECodeEnum
    {
        CONNECTION_TO_THE_IMAP_SERVER_FAILED = 1,
        USER_NAME_AND_PASSWORD_IS_INCORRECT = 2,
        CONNECTION_TO_THE_IMAP_SERVER_SUCCESS = 3,
        LOGIN_SUCCESS = 4
    }
}

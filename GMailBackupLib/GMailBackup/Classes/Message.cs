namespace GMailBackup.Classes
{
    /// <summary>
    /// Not readonly, so code in this assembly can reassign the server name.
    /// </summary>
    static class Message
    {
        #region Global Variable Declaration

        //#################################### Internal Access Specified Variables #########################
        internal static string IMAP_SERVER_NAME = "imap.gmail.com";   //IMAP Server Name
        #endregion
    }
}

using DataSourceCommon;

namespace DataSource
{
    /// <summary>A source of mail that a backup reads.</summary>
    public interface IDataSource
    {
        bool CreateImapClient(ClsSourceCredentials p_objSourceCredentials);
        Chilkat.Mailboxes getAllFolders(Chilkat.Imap p_objImap, string p_strReference);
        bool AuthenticateSourceUser(ClsSourceCredentials p_objSourceCredentials);
        bool ConnectToImapServer(ClsSourceCredentials p_objSourceCredentials);
        bool StartDownladingMails(ClsGMailDownLoadInfo p_objDownLoadInfo);
        uint GetItems(ClsGetFileParam p_objFileParam);
    }

    /// <summary>Creates the data source of a backup.</summary>
    public abstract class IDataSourceFactory
    {
        public abstract IDataSource CreateInstance(string p_strKey, ClsSourceCredentials p_objSourceCredentials);
    }
}

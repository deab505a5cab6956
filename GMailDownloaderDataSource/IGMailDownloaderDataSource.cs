/*
 * Declares eleven event delegate types and the contract a Gmail downloader source adds on top of
 * IDataSource. The contract has eleven events and one method that takes credentials. Each delegate
 * has the same two-parameter shape: the sender, then a specific args class from the Events
 * namespace. Each event in the interface uses one of these delegates. Subscribers attach to these
 * events to follow connection, login, folder, mailbox, mail, progress and completion stages.
 */
using System.Linq;
using DataSource;
using GoogleMailDownloaderDataSource.Events;

using System.Windows.Forms;
using log4net;

using DataSourceCommon;

using TORTEZA.MailExaminerCommon;

namespace GoogleMailDownloaderDataSource
{
    public delegate void ConnectionFailureEventHandler(object sender, GoogleMailDownloaderDataSource.Events.ConnectionFailureEventArgs ee);

    public delegate void ConnectionSuccessEventHandler(object sender, GoogleMailDownloaderDataSource.Events.ConnectionSuccessEventArgs ee);

    public delegate void OnEmptyFolderReadEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnEmptyFolderReadEventArgs ee);

    public delegate void OnEntryFoundEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnEntryFoundEventArgs ee);

    public delegate void OnFolderReadEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnFolderReadEventArgs ee);

    public delegate void OnLoginFailureEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnLoginFailureEventArgs ee);

    public delegate void OnLoginSuccessEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnLoginSuccessEventArgs ee);

    public delegate void OnMailReadEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs ee);

    public delegate void OnMailboxReadEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnMailboxReadEventArgs ee);

    /// <summary>
    /// Unlike the others, this delegate has no EventHandler suffix. It pairs with
    /// OnUserCompletionEventArgs and is the type of the OnDownloadSuccess event.
    /// </summary>
    public delegate void OnUserDownloadingCompltion(object sender, GoogleMailDownloaderDataSource.Events.OnUserCompletionEventArgs ee);

    public delegate void OnProgressEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnProgressEventArgs ee);

    /// <summary>
    /// The interface of the Gmail downloader data source, extending IDataSource.
    /// It provides the support to fetch the mails from user's gmail account.
    /// </summary>

    public interface IGMailDownloaderDataSource : DataSource.IDataSource
    {
        /// <summary>
        /// Login and connection outcomes each come as a success and failure pair of events, so a
        /// subscriber needs handlers on both to see every result.
        /// </summary>
        event OnLoginSuccessEventHandler OnLoginSuccessEvent;

        event OnLoginFailureEventHandler OnLoginFailureEvent;

        event ConnectionSuccessEventHandler ConnectionSuccessEvent;

        event ConnectionFailureEventHandler ConnectionFailureEvent;

        event OnFolderReadEventHandler OnFolderReadEvent;

        event OnMailReadEventHandler OnMailReadEvent;

        event OnProgressEventHandler OnProgressEvent;

        event OnEmptyFolderReadEventHandler OnEmptyFolderReadEvent;

        event OnMailboxReadEventHandler OnMailboxReadEvent;

        /// <summary>
        /// This event name lacks the Event suffix the other events use, so subscribers must use it
        /// exactly as declared.
        /// </summary>
        event OnEntryFoundEventHandler OnEntryFound;

        event OnUserDownloadingCompltion OnDownloadSuccess;

        /// <summary>
        /// The only method the interface adds; credentials arrive as one ClsSourceCredentials
        /// object.
        /// </summary>
        void SetLocalVariables(ClsSourceCredentials p_objSourceCredentials);
    }
}

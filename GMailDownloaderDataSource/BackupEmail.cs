/*
 * Downloads a Gmail account over IMAP with the Chilkat library and hands each folder, header or
 * message to subscribers through events, with helpers that write messages to disk as .eml files.
 * Start, or StartResume which skips completed folders and trims in-progress ones, connects through
 * CreateImapClient and ConnectToImapServer, lists mailboxes with getAllFolders and searches each
 * with getFilterString's criteria. Results go to IterateHeaders or IterateMails, which fetch in
 * groups, reconnect after failed fetches and raise OnMailReadEvent per message. A static stop
 * flag, shared by all instances, is checked between folders and messages.
 */
using System;
using System.Collections;
using System.Linq;
using GoogleMailDownloaderDataSource.Classes;
using Chilkat;
using System.IO;
using System.Threading;
using log4net;
using log4net.Config;
using DataSourceCommon;

namespace GoogleMailDownloaderDataSource
{
    public class BackupEmail
    {
        /// <summary>
        /// Static, so every instance writes to the same "ErrorWarning" logger; the constructor
        /// loads the log4net configuration it depends on.
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("ErrorWarning");

        private BackupEmail m_objBackUpEmail = null;
        #region Private String Variables
        /// <summary>
        /// Status text passed in folder, empty-folder and progress events; IterateHeaders sets it
        /// to "Downloading." and nothing shown resets it, so later events carry that text too.
        /// </summary>
        private string m_strMessage;
        private string m_strUserName;
        private string m_strPassword;
        private string m_strErrorMessage;
        private string m_stractiveDir;
        /// <summary>
        /// Empty on a new instance. SaveEmptyFolder replaces it with a local directory path, and
        /// the same field is the base reference for the mailbox listing in Start and StartResume
        /// and the path reported in every event.
        /// </summary>
        private string m_strNewPath;
        /// <summary>
        /// Scratch value reused for each path segment while directories are built, so after a save
        /// it holds the last segment or .eml file name.
        /// </summary>
        private string m_strNewFileName;
        /// <summary>
        /// Name of the mailbox being processed. The reconnect paths in IterateMails reselect this
        /// field rather than their fName argument; Start and StartResume set it just before calling
        /// IterateMails, so the two agree there.
        /// </summary>
        private string m_strFolderName;
        #endregion//Private String Variables

        #region Private Bool Variables
        private bool m_bFlagsslBool;
        private bool m_bFlagHeaderAndBody;
        /// <summary>
        /// Static, so stopDownloading(true) halts downloads in every instance. IterateMails also
        /// sets it after repeated failed fetches, and it stays set until stopDownloading(false) is
        /// called, making any later Start or StartResume return false at the first mailbox.
        /// </summary>
        static private bool m_bFlagstopDownLoading = false;
        #endregion //Private Bool Variables

        #region Private Numerical Variables
        /// <summary>
        /// Copied onto each new Chilkat client by CreateImapClient before ConnectToImapServer
        /// connects.
        /// </summary>
        private int m_PortNumber;
        /// <summary>
        /// IterateHeaders sets totalParts to count/50 + 1 and PercentageFolder to 100/totalParts;
        /// SaveEmptyFolder sets PercentageFolder to 100.
        /// </summary>
        private int totalParts;
        private int PercentageFolder;
        /// <summary>
        /// Folder-level progress of the whole run: Start and StartResume set it to 100*(folder
        /// index + 1)/mailbox count, and IterateHeaders may double it.
        /// </summary>
        private int PercentageWhole;
        private int intYear;

        #endregion //Private Numerical Variables

        /// <summary>
        /// Assigned only after the first OnFolderReadEvent of a folder, so that first event carries
        /// the previous folder's subfolder count, or 0 for the first folder.
        /// </summary>
        private int subfolderCount = 0;

        /// <summary>
        /// Set from the argument of Start or StartResume and used as the directory level between
        /// the user name and the folder name in saved paths.
        /// </summary>
        private string m_downloadStartTimeFactor;


        #region Delegate Definitions
    
        /// <summary>
        /// Events are raised synchronously on the downloading thread, so a slow handler stalls the
        /// download; an exception from a handler lands in whichever catch surrounds the raising
        /// code.
        /// </summary>
        public delegate void OnLoginSuccessEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnLoginSuccessEventArgs ee);
        public delegate void OnLoginFailureEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnLoginFailureEventArgs ee);
        public delegate void ConnectionSuccessEventHandler(object sender, GoogleMailDownloaderDataSource.Events.ConnectionSuccessEventArgs ee);
        public delegate void ConnectionFailureEventHandler(object sender, GoogleMailDownloaderDataSource.Events.ConnectionFailureEventArgs ee);
        public delegate void OnFolderReadEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnFolderReadEventArgs ee);
        public delegate void OnEmptyFolderReadEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnEmptyFolderReadEventArgs ee);
        public delegate void OnMailReadEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs ee); 
        public delegate void OnMailDownloadErrorEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnMailDownloadErrorEventArgs ee);
        public event OnLoginSuccessEventHandler OnLoginSuccessEvent;
        public event OnLoginFailureEventHandler OnLoginFailureEvent;
        public event ConnectionSuccessEventHandler ConnectionSuccessEvent;
        public event ConnectionFailureEventHandler ConnectionFailureEvent;
        public event OnFolderReadEventHandler OnFolderReadEvent;
        public event OnEmptyFolderReadEventHandler OnEmptyFolderReadEvent;
        public event OnMailReadEventHandler OnMailReadEvent;
        public event OnMailDownloadErrorEventHandler OnMailDownloadErrorEvent;
        public delegate void OnProgressEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnProgressEventArgs ee);
        public event OnProgressEventHandler OnProgressEvent;
        public delegate void OnMailboxReadEventHandler(object sender, GoogleMailDownloaderDataSource.Events.OnMailboxReadEventArgs ee);
        public event OnMailboxReadEventHandler OnMailboxReadEvent;

        #endregion//Delegate Definitions 

        /// <summary>
        /// Reset to null at the start of LogIn, Start and StartResume, and filled from Chilkat's
        /// LastErrorText when connecting or logging in fails.
        /// </summary>
        internal string LastErrorMessage
        {
            get
            {
                return m_strErrorMessage;
            }
            set
            {
                m_strErrorMessage = value;
            }
        }

        //This constructor initilizes the class variables, the lastErrorMessage starts out empty.
        public BackupEmail(string userName, string password, int port, bool ssl, bool HAB, string activeDir)
        {
            // Every string field is cleared first so none stays null; the constructor arguments
            // then overwrite the credential and directory fields.
            m_strMessage = string.Empty;
            m_strUserName = string.Empty;
            m_strPassword = string.Empty;
            m_strErrorMessage = string.Empty;
            m_stractiveDir = string.Empty;
            m_strNewPath = string.Empty;
            m_strNewFileName = string.Empty;
            m_strFolderName = string.Empty;
            // Loads log4net settings from the application configuration; this runs again for each
            // new instance.
            log4net.Config.XmlConfigurator.Configure();
            m_strUserName = userName;
            m_strPassword = password;
            m_PortNumber = port;
            m_bFlagsslBool = ssl;
            m_bFlagHeaderAndBody = HAB;
            m_stractiveDir = activeDir;
            // Written at Error level through the shared static logger.
            m_objLogFile.Error("Initialized");
        }

        //This function is used to create a IMAP Client. 
        private bool CreateImapClient(out Chilkat.Imap p_objClient)
        {
            // Gives back, through the out parameter, a new Chilkat client with the configured
            // port, SSL on and PeekMode on; if construction throws, the client stays null and the
            // exception is only logged. The returned flag stays false and callers in this class
            // ignore it.
            bool m_flagError = false;
            p_objClient = null;
            try
            {
                p_objClient = new Chilkat.Imap();
                p_objClient.Port = m_PortNumber;
                p_objClient.Ssl = true;
                // PeekMode makes fetches leave the server's Seen flag unchanged, so downloading
                // does not mark mail as read.
                p_objClient.PeekMode = true;
            }
            catch (System.Exception ex)
            {
                m_objLogFile.Error("CreateImapClient", ex);
            }
            return m_flagError;
        }
        //This is used to start the LogIn process to the server with user credentials provided.
        public bool LogIn(DateTime dtFromDate, DateTime dtToDate, bool headerandbody)
        {
            // Connects and logs in on a client local to this call; the connection is not stored,
            // and Start and StartResume open their own. An exception is logged as Fatal and false
            // is returned.
            bool isLoginSuccessFull = false;
            m_strErrorMessage = null;
            Chilkat.Imap m_ImapClient = new Imap();
            try
            {
                // Replaces the client created above with one that has port, SSL and PeekMode set.
                CreateImapClient(out m_ImapClient);
                if (!ConnectToImapServer(ref m_ImapClient, m_strUserName, m_strPassword))
                {
                    // Copies Chilkat's error text so the caller can read it through
                    // LastErrorMessage.
                    m_strErrorMessage = m_ImapClient.LastErrorText;
                    isLoginSuccessFull = false;
                }
                else
                {
                    isLoginSuccessFull = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("LogIn", ex);
            }
            return isLoginSuccessFull;
        }
       
        //This is used to start the downloading process, this process will create a new IMAP Client.
        //This will first find the folders and releases the OnMailboxReadEvent with Mailbox information.
        //Then processes each Folder, using getAllFolders(client, Folder Path) to get its subfolders.
        public bool Start(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string f_downloadStartTimeFactor, int downloadGroupCount, string backupType)
        {
            // Stored first because the save helpers use it as a directory level during this run.
            m_downloadStartTimeFactor = f_downloadStartTimeFactor;
            bool m_connectedFlag = false;
            m_strErrorMessage = null;
            Chilkat.Imap m_ImapClient = null;
            
            try
            {                
                // A failed connect or login returns false at once, with the Chilkat error text
                // kept in LastErrorMessage.
                CreateImapClient(out m_ImapClient);
                if (!ConnectToImapServer(ref m_ImapClient, m_strUserName, m_strPassword))
                {
                    m_strErrorMessage = m_ImapClient.LastErrorText;
                    return false;
                }
                // Lists every mailbox under m_strNewPath; on a new instance that reference is
                // empty, so the whole account is listed.
                Mailboxes mailboxes = getAllFolders(m_ImapClient, m_strNewPath);
                if (OnMailboxReadEvent != null)
                    OnMailboxReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailboxReadEventArgs(mailboxes));
                if (mailboxes != null)
                {
                    for (int i = 0; i < mailboxes.Count; i++)
                    {
                        try
                        {
                            // Checked before each mailbox, so a stop request takes effect between
                            // folders and also ends the run without the final progress event.
                            if (m_bFlagstopDownLoading == true)
                            {
                                m_objLogFile.Debug("Download stopped Explicity");
                                return false;
                            }
                            // The folder is selected before the name check, so the next Search and
                            // fetches act on it; the return value replaces m_connectedFlag.
                            m_connectedFlag = m_ImapClient.SelectMailbox(mailboxes.GetName(i).ToString());
                            m_strFolderName = mailboxes.GetName(i).ToString();
                            
                            // Gmail's All Mail folder is skipped, so messages are taken only from
                            // the other listed folders.
                            if (m_strFolderName == "[Gmail]/All Mail")
                            {
                                continue;
                            }
                            if (OnFolderReadEvent != null)
                            {
                                // First folder event, carrying m_strMessage; a second one with
                                // "Completed" follows once the folder is done.
                                OnFolderReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, mailboxes.Count, subfolderCount, m_strMessage, PercentageFolder));
                            }
                            // Example: with 4 mailboxes, the second (i = 1) gives 100*2/4 = 50;
                            // integer division truncates, so with 3 mailboxes the first gives 33.
                            PercentageWhole = 100 * (i + 1) / mailboxes.Count;
                            // Lists mailboxes whose names start with this folder's name; only
                            // their count is used, for the events.
                            Chilkat.Mailboxes subFolders = getAllFolders(m_ImapClient, m_strFolderName);

                            subfolderCount = subFolders.Count;
                            
                            bool ExNames = true;
                            string lastSyncDateTime = "";
                            // Either "ALL" or a SINCE/BEFORE date range, depending on backupType.
                            string filterString = getFilterString(dtFromDate, dtToDate, backupType);                            

                            lastSyncDateTime = "SENTSINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year + " AND SENTBEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-" + dtToDate.Date.Year;
                            // With the second argument true, Chilkat returns UIDs rather than
                            // sequence numbers, which stay valid across the reconnects done while
                            // fetching.
                            MessageSet filteredMessageSetIds = m_ImapClient.Search(filterString, ExNames);
                            
                            // A non-empty result goes to IterateHeaders when only headers are
                            // wanted, otherwise to IterateMails with groups of downloadGroupCount
                            // messages.
                            if (filteredMessageSetIds.Count != 0 && filteredMessageSetIds != null)
                            {
                                if (!headerandbody)
                                {
                                    retrieveHeaders(filteredMessageSetIds, m_ImapClient, m_strFolderName);
                                    
                                }
                                else
                                {
                                    retrieveandCreateEmailClObject(filteredMessageSetIds, m_ImapClient, m_strFolderName, downloadGroupCount);
                                }                                
                            }
                            else
                            {
                                // An empty search result raises the empty-folder event instead of
                                // fetching.
                                if (OnEmptyFolderReadEvent != null)
                                {
                                    OnEmptyFolderReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnEmptyFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, mailboxes.Count, subfolderCount, m_strMessage, PercentageFolder));
                                }
                            }
                            // Set after each processed folder, so the method's result reflects the
                            // last mailbox visited.
                            m_connectedFlag = true;
                            // The "Completed" event is suppressed when a stop was requested during
                            // this folder.
                            if (OnFolderReadEvent != null && m_bFlagstopDownLoading != true)
                            {

                                OnFolderReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, mailboxes.Count, subfolderCount, "Completed", PercentageFolder));
                            }

                        }
                        catch (Exception ex)
                        {
                            // An exception in one folder is logged and the loop moves on to the
                            // next mailbox.
                            m_objLogFile.Fatal(ex.Message);
                            m_objLogFile.Fatal(ex.StackTrace);
                        }
                        
                    }
                    // One progress event after all folders, carrying the PercentageWhole of the
                    // last folder that reached the calculation.
                    if (OnProgressEvent != null)
                    {
                        OnProgressEvent(this, new GoogleMailDownloaderDataSource.Events.OnProgressEventArgs(m_strUserName, m_strMessage, PercentageWhole));
                    }

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            
            // False if connecting failed, a stop was requested, or an exception ended the run
            // before any folder set the flag.
            return m_connectedFlag;
        }
        //This will be called in case of Download Resume to find the exact set of mails which are missed out while downloading.
        //This will create a new IMAP Client 
        public bool StartResume(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string f_downloadStartTimeFactor, int downloadGroupCount, string backupType, Hashtable f_hashTableInProgressFolders, string f_CompletedFolders)
        {
            // Runs the same per-folder flow as Start but skips folders named in f_CompletedFolders
            // and, for folders in the hashtable, fetches only the search results from a stored
            // position onward.
            m_downloadStartTimeFactor = f_downloadStartTimeFactor;
            string[] splitedCompletedFolders = null;
            // A null list becomes " , ", which splits into two entries of a single space.
            if (f_CompletedFolders == null)
            {
                f_CompletedFolders = " , ";
            }
            ArrayList arrayList = new ArrayList();
            // Entries are not trimmed, so "INBOX,Sent" matches both folders while "INBOX, Sent"
            // yields " Sent", which matches no folder named Sent.
            splitedCompletedFolders = f_CompletedFolders.Split(',');
            if (splitedCompletedFolders != null)
            {
                for (int i = 0; i < splitedCompletedFolders.Length; i++)
                {
                    arrayList.Add(splitedCompletedFolders[i]);
                }
            }
            bool m_connectedFlag = false;
            m_strErrorMessage = null;
            // Replaced by the client from CreateImapClient on the next line.
            Chilkat.Imap m_ImapClient = new Imap();
            try
            {
                CreateImapClient(out m_ImapClient);
                if (!ConnectToImapServer(ref m_ImapClient, m_strUserName, m_strPassword))
                {
                    m_strErrorMessage = m_ImapClient.LastErrorText;
                    return false;
                }
                Mailboxes mailboxes = getAllFolders(m_ImapClient, m_strNewPath);
                // This first "CallForResume" event is raised before the loop with whatever
                // m_strFolderName last held, empty on a new instance.
                if (OnFolderReadEvent != null)
                {
                    string m_CallForResume = "CallForResume";
                    OnFolderReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, mailboxes.Count, subfolderCount, m_CallForResume, PercentageFolder));
                }
                if (mailboxes != null)
                {

                    for (int i = 0; i < mailboxes.Count; i++)
                    {
                        bool isFolderResumeNeeded = false;
                        // A stop request returns false between folders, without the completion or
                        // progress events.
                        if (m_bFlagstopDownLoading == true)
                        {
                            return false;
                        }
                        m_connectedFlag = m_ImapClient.SelectMailbox(mailboxes.GetName(i).ToString());
                        m_strFolderName = mailboxes.GetName(i).ToString();
                        if (m_strFolderName == "[Gmail]/All Mail")
                        {
                            continue;
                        }
                        // The "CallForResume" event fires for every listed folder except All Mail,
                        // including completed ones, because it comes before the completed-folder
                        // check.
                        if (OnFolderReadEvent != null)
                        {
                            string m_CallForResume = "CallForResume";
                            OnFolderReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, mailboxes.Count, subfolderCount, m_CallForResume, PercentageFolder));
                        }
                        // Completed folders are skipped after their event, so PercentageWhole is
                        // not advanced for them.
                        if (arrayList.Contains(m_strFolderName))
                        {
                            continue;
                        }
                        PercentageWhole = 100 * (i + 1) / mailboxes.Count;
                        Chilkat.Mailboxes subFolders = getAllFolders(m_ImapClient, m_strFolderName);

                        subfolderCount = subFolders.Count;
                        
                        bool ExNames = true;
                        string lastSyncDateTime = "";
                        string filterString = getFilterString(dtFromDate, dtToDate, backupType);                        
                        
                        lastSyncDateTime = "SENTSINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year + " AND SENTBEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-" + dtToDate.Date.Year;
                        MessageSet filteredMessageSetIds = m_ImapClient.Search(filterString, ExNames);

                        MessageSet newFilteredMessageSetIds = new MessageSet();
                        
                        // The table maps folder names to the position in the search result where
                        // the previous run stopped. It must not be null; a null table throws and
                        // the outer catch ends the whole run.
                        foreach (DictionaryEntry item in f_hashTableInProgressFolders)
                        {
                            
                            if (m_strFolderName == item.Key.ToString())
                            {
                                // Example: 10 search results and a stored value of 7 keep the IDs
                                // at positions 7, 8 and 9; a value of 10 or more leaves an empty
                                // set, which raises the empty-folder event.
                                int filteredMessageSetIdsFrom = Convert.ToInt32(item.Value);
                            
                                newFilteredMessageSetIds = new MessageSet();
                                
                                // Positions are indices into this run's search result, so the
                                // resume point is correct only if the folder returns the same
                                // results in the same order as before.
                                for (int k = filteredMessageSetIdsFrom; k <= (filteredMessageSetIds.Count - 1); k++)
                                {
                                    
                                    int messageId = filteredMessageSetIds.GetId(k);
                                    newFilteredMessageSetIds.InsertId(messageId);
                                }
                                
                                filteredMessageSetIds = newFilteredMessageSetIds;
                            }
                        }
                        // Same header-only or full-message branch as Start, applied to the
                        // possibly trimmed set.
                        if (filteredMessageSetIds.Count != 0 && filteredMessageSetIds != null)
                        {
                            if (!headerandbody)
                            {
                                retrieveHeaders(filteredMessageSetIds, m_ImapClient, m_strFolderName);
                            }
                            else
                            {
                                retrieveandCreateEmailClObject(filteredMessageSetIds, m_ImapClient, m_strFolderName, downloadGroupCount);
                            }                            
                        }
                        else
                        {
                            if (OnEmptyFolderReadEvent != null)
                            {
                                OnEmptyFolderReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnEmptyFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, mailboxes.Count, subfolderCount, m_strMessage, PercentageFolder));
                            }
                        }
                        // As in Start, the result reflects the last folder processed.
                        m_connectedFlag = true;
                        if (OnFolderReadEvent != null && m_bFlagstopDownLoading != true)
                        {
                            OnFolderReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, mailboxes.Count, subfolderCount, "Completed", PercentageFolder));
                        }
                        
                    }
                    if (OnProgressEvent != null)
                    {
                        OnProgressEvent(this, new GoogleMailDownloaderDataSource.Events.OnProgressEventArgs(m_strUserName, m_strMessage, PercentageWhole));
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            return m_connectedFlag;
        }

        /// <summary>
        /// This method creates the filter string on the basis of period of back up to search the emails from the inbox
        /// </summary>
        /// <param name="dtFromDate">From Date</param>
        /// <param name="dtToDate">To Date</param>
        /// <param name="backupType">Type of the back up</param>
        /// <returns></returns>
        public string getFilterString(DateTime dtFromDate, DateTime dtToDate, string backupType)
        {
            // Example: RANGE from 5 March 2012 to 18 July 2012 gives "SINCE 5-MAR-2012 BEFORE
            // 18-JUL-2012"; under IMAP, SINCE includes the first date and BEFORE excludes the
            // second. Any other backupType, compared case-sensitively, gives "ALL".
            string filterString = null;
            if (backupType == "RANGE" || backupType == "INCREMENTAL")
            {
                filterString = "SINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year.ToString() + " BEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-" + dtToDate.Date.Year.ToString();
            }
            else
            {
                filterString = "ALL";
            }
            return filterString;
        }
        //This function is used to fetch the mails of the given set in groups and raise OnMailReadEvent for each mail.
        public bool IterateMails(MessageSet ms, string fName, Chilkat.Imap impClient, string UName, string PassWord, int downloadGroupCount)
        {
            // Walks the set in groups of downloadGroupCount, fetching headers and full messages
            // for each group and raising OnMailReadEvent per message. intProgress counts messages
            // still to hand out and decides between full groups and the final partial group.
            // downloadGroupCount must be positive, because it divides intProgress.
            m_objLogFile.Debug("Iterate Mails");
            bool flag = false;
            int nAllBundles = ms.Count;
            // Never updated in this method, so every event and progress report from here carries
            // 0.
            int percentageFolderDuePercentageWhole = 0;
            int intProgress = ms.Count;
            
            int mailsCounter = 0;
            // Re-applied because the caller's client may have been replaced or reconnected since
            // creation.
            impClient.PeekMode = true;

            // Each pass takes the full-group branch while intProgress is at least one group, then
            // the tail branch for the rest.
            while (intProgress > 0)
            {
                if (intProgress >=downloadGroupCount)
                {
                    int sIndex = ms.Count;
                    // Example: 250 IDs with groups of 100 give loopCount 2, covering positions
                    // 0-99 and 100-199; the remaining 50 go to the tail branch on the next pass.
                    int loopCount = intProgress / downloadGroupCount ;
                    // Indices restart at 0 whenever this branch is entered, so if a group came
                    // back short and a full group still remained, positions would be read again
                    // from the start.
                    int startIndex = 0;
                    int endIndex =downloadGroupCount ;
                    int k = 0;
                    m_objLogFile.Debug("Total loops " + loopCount);

                    for (int j = 1; j <= loopCount; j++)
                    {

                        try
                        {
                            m_objLogFile.Debug("loops " + j);
                            MessageSet bulkDownLoadSet = new MessageSet();
                            int t = 0;
                            for (int i = startIndex; i < endIndex; i++)
                            {
                                try
                                {
                                    int messageId = ms.GetId(i);
                                    // IDs of -1 are left out of the group; the continue also skips
                                    // the mailsCounter increment.
                                    if (messageId == -1)
                                    {
                                        continue;
                                    }
                                    bulkDownLoadSet.InsertId(messageId);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.Debug(" for (int i = startIndex; i < endIndex; i++)" + loopCount);
                                }
                                mailsCounter++;
                            }
                            m_objLogFile.Debug("check 1 " + j);
                            EmailBundle bundle1 = new EmailBundle();
                            EmailBundle bundle = new EmailBundle();                            
                            // Headers and full messages are fetched separately; the header copy is
                            // what subscribers get when a full message is missing.
                            bundle1 = impClient.FetchHeaders(bulkDownLoadSet);
                            bundle = impClient.FetchBundle(bulkDownLoadSet);
                            // Indices advance before the result is checked; the retry path below
                            // moves them back.
                            startIndex = startIndex + downloadGroupCount;
                            endIndex = endIndex + downloadGroupCount;
                            t++;//Index to fill the grid with Network interrupt
                            // k counts consecutive empty fetches. Each one waits 20 seconds first;
                            // the first two retry the same group, the third and fourth skip it,
                            // and the fifth stops the download.
                            if (bundle == null || bundle.MessageCount == 0)
                            {
                                System.Threading.Thread.Sleep(20000);
                                k++;
                                m_objLogFile.Debug("Total loops " + loopCount);
                                // Moving the indices back and decrementing j makes the loop's j++
                                // return to the same group after reconnecting and reselecting the
                                // folder.
                                if (k <= 2) //We assume that download is failed because of network interrupt
                                {
                                    startIndex = startIndex - downloadGroupCount;
                                    endIndex = endIndex - downloadGroupCount;
                                    j = j - 1;
                                    m_objLogFile.Debug("fetchBundleRetries" + k);
                                    impClient.Connect("imap.gmail.com");
                                    impClient.Login(UName, PassWord);
                                    flag = impClient.SelectMailbox(m_strFolderName);
                                    continue;

                                }
                                else if (k < 5) //We assume that download is failed because of network interrupt
                                {
                                    // The group is skipped: its indices are already advanced and j
                                    // is not moved back, so the next iteration fetches the
                                    // following group.
                                    if (this.OnMailReadEvent != null)
                                    {
                                        try
                                        {

                                            m_objLogFile.Debug("IN -> bundle.MessageCount == 0");

                                            // t is declared per group and is 1 here, so with
                                            // groups of 100 this raises 99 "NetworkInterrupt"
                                            // events with a null email.
                                            for (int t2 = t; t2 < downloadGroupCount; t2++)
                                            {
                                                OnMailReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, null, percentageFolderDuePercentageWhole, "NetworkInterrupt"));
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                    }
                                    // Removes the skipped group from intProgress so the outer
                                    // while can still end; with groups of 100 that subtracts 99.
                                    intProgress = intProgress - (downloadGroupCount - t);
                                    m_objLogFile.Debug("fetchBundleRetries" + k);
                                    impClient.Connect("imap.gmail.com");
                                    impClient.Login(UName, PassWord);
                                    flag = impClient.SelectMailbox(m_strFolderName);
                                    continue;

                                }
                                else
                                {
                                    // Fifth consecutive empty fetch: one interrupt event, then the
                                    // shared stop flag is set, so other instances stop too.
                                    if (this.OnMailReadEvent != null)
                                    {
                                        m_objLogFile.Debug("IN -> bundle.MessageCount == 0");
                                        OnMailReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, null, percentageFolderDuePercentageWhole, "NetworkInterrupt"));
                                    }
                                    m_objLogFile.Debug("IN -> m_stopDownLoading = true");
                                    m_bFlagstopDownLoading = true;
                                    return false;
                                }
                            }
                            string errMsg1 = null;
                            m_objLogFile.Debug("Else part");
                            // A successful fetch clears the failure count, so the retry budget
                            // applies to consecutive failures only.
                            k = 0;
                            for (int i = 0; i < bundle.MessageCount; i++)
                            {
                                try
                                {
                                    // A stop request ends the method between messages with false.
                                    if (m_bFlagstopDownLoading == true)
                                    {
                                        return false;
                                    }
                                    // Decremented once per message handed out, which is what lets
                                    // the outer while end.
                                    intProgress--;

                                    Email soruceEmail = null;
                                    Email destinationEmail = null;
                                    try
                                    {
                                        try
                                        {
                                            // A failure here is logged and leaves the header copy
                                            // null, but the full message is still processed.
                                            soruceEmail = bundle1.GetEmail(i);
                                        }
                                        catch (Exception ex)
                                        {
                                            m_objLogFile.Error(ex.Message);
                                            m_objLogFile.Error(ex.StackTrace);
                                        }
                                        destinationEmail = bundle.GetEmail(i);

                                        bool isSuccessEmailSetFlag = false;
                                        bool isSuccessEmailUnreadFlag = false;
                                        // For a message the server reports as not seen, the Seen
                                        // flag is set to 0 again; failures only go to the console.
                                        int retValueIsSeen = impClient.GetMailFlag(destinationEmail, "SEEN");
                                        if (retValueIsSeen == 0)
                                        {
                                            Console.WriteLine("This Is UnSeen Mail" + destinationEmail.Subject.ToString());
                                            isSuccessEmailUnreadFlag = impClient.SetMailFlag(destinationEmail, "UNSEEN", 0);
                                            if (!isSuccessEmailUnreadFlag)
                                            {
                                                Console.WriteLine(impClient.LastErrorText + "\r\n");
                                              
                                            }
                                        }

                                        // A missing full message is reported with its header copy,
                                        // then after 20 seconds the client reconnects and
                                        // reselects m_strFolderName before the next message.
                                        if (destinationEmail == null)
                                        {
                                            try
                                            {
                                                if (this.OnMailReadEvent != null)
                                                {
                                                    OnMailReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, soruceEmail, percentageFolderDuePercentageWhole, errMsg1));
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                m_objLogFile.Error(ex.Message);
                                                m_objLogFile.Error(ex.StackTrace);
                                            }
                                            finally
                                            {                                            
                                            }
                                            System.Threading.Thread.Sleep(20000);                                        
                                            impClient.Connect("imap.gmail.com");
                                            impClient.Login(UName, PassWord);
                                            flag = impClient.SelectMailbox(m_strFolderName);
                                            continue;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors from this block are kept and passed with the
                                        // event below; errMsg1 is declared per group and only
                                        // assigned here.
                                        errMsg1 = ex.Message + "|" + ex.StackTrace;
                                    }

                                    // The full message is handed to subscribers together with any
                                    // error text collected above.
                                    if (this.OnMailReadEvent != null)
                                    {
                                        string subject = destinationEmail.Subject;
                                        OnMailReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, destinationEmail, percentageFolderDuePercentageWhole, errMsg1));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.Error(ex.Message);
                                    m_objLogFile.Error(ex.StackTrace);
                                }
                            }
                            // One progress event per group.
                            if (OnProgressEvent != null)
                            {
                                OnProgressEvent(this, new GoogleMailDownloaderDataSource.Events.OnProgressEventArgs(m_strUserName, m_strMessage, percentageFolderDuePercentageWhole));
                            }
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.Error(ex.Message);
                            m_objLogFile.Error(ex.StackTrace);
                        }
                    }
                }
                else
                {
                    // Tail branch: fewer than downloadGroupCount messages remain, and they are
                    // fetched as one set.
                    if (m_bFlagstopDownLoading == true)
                    {
                        return false;
                    }
                    try
                    {
                        MessageSet bulkDownLoadSet1 = new MessageSet();
                        // Example: 250 IDs with 50 remaining read positions 200 to 249, the last
                        // intProgress entries of the set.
                        for (int i = ms.Count-(intProgress); i <= ms.Count-1; i++)
                        {
                            try
                            {
                                
                                int messageId = ms.GetId(i);                                
                                bulkDownLoadSet1.InsertId(messageId);
                                mailsCounter++;
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.Error(ex.Message);
                                m_objLogFile.Error(ex.StackTrace);
                            }
                        }
                        EmailBundle bundle1 = new EmailBundle();
                        EmailBundle bundle = new EmailBundle();                        
                        bundle1 = impClient.FetchHeaders(bulkDownLoadSet1);
                        bundle = impClient.FetchBundle(bulkDownLoadSet1);
                        int count = 0;
                        // A failed fetch is retried at most twice, each time after an interrupt
                        // event, a 20-second wait and a reconnect; the third pass breaks out.
                        while (bundle1 == null || bundle == null || bundle1.MessageCount == 0)
                        {
                            count++;
                            if (count >= 3)
                            {
                                break;
                            }
                            if (this.OnMailReadEvent != null)
                            {
                                try
                                {
                                    m_objLogFile.Debug("IN -> bundle.MessageCount == 0");
                                    OnMailReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, null, percentageFolderDuePercentageWhole, "NetworkInterrupt"));
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                            System.Threading.Thread.Sleep(20000);                            
                            impClient.Connect("imap.gmail.com");
                            impClient.Login(UName, PassWord);
                            flag = impClient.SelectMailbox(m_strFolderName);
                            bundle1 = impClient.FetchHeaders(bulkDownLoadSet1);
                            bundle = impClient.FetchBundle(bulkDownLoadSet1);

                        }

                        // If the fetch still fails, the shared stop flag is set and true is
                        // returned, unlike the full-group branch, which returns false.
                        if (bundle1 == null || bundle == null || bundle1.MessageCount == 0)
                        {
                            m_objLogFile.Debug("IN -> m_stopDownLoading_TWO = true");
                            m_bFlagstopDownLoading = true;
                            return true;
                        }
                        
                        try
                        {
                            string errMsg2 = null;
                        loop1:
                            for (int i = 0; i < bundle.MessageCount; i++)
                            {
                                try
                                {
                                    if (m_bFlagstopDownLoading == true)
                                    {
                                        return false;
                                    }
                                    Email soruceEmail = null;
                                    Email destinationEmail = null;
                                    try
                                    {                                        
                                        
                                        // If fewer messages come back than were requested,
                                        // intProgress stays above zero and the outer while runs
                                        // this branch again for the remaining tail positions.
                                        intProgress--;
                                        soruceEmail = bundle1.GetEmail(i);
                                        destinationEmail = bundle.GetEmail(i);
                                        if (destinationEmail == null)
                                        {
                                            try
                                            {
                                                if (this.OnMailReadEvent != null)
                                                {
                                                    OnMailReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, soruceEmail, percentageFolderDuePercentageWhole, null));
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            finally
                                            {
                                                
                                            }
                                            // The missing message is counted again here, on top of
                                            // the decrement above, before reconnecting and going
                                            // on to the next message.
                                            intProgress--;
                                            impClient.Connect("imap.gmail.com");
                                            impClient.Login(UName, PassWord);
                                            flag = impClient.SelectMailbox(m_strFolderName);
                                            continue;

                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        errMsg2 = ex.Message + "|" + ex.StackTrace;
                                    }
                                    if (this.OnMailReadEvent != null)
                                    {
                                        string subject = destinationEmail.Subject;
                                        OnMailReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, destinationEmail, percentageFolderDuePercentageWhole, errMsg2));
                                        // Cleared after each event so an error is reported only
                                        // with the message that caused it.
                                        errMsg2 = null;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.Error(ex.Message);
                                    m_objLogFile.Error(ex.StackTrace);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.Error(ex.Message);
                            m_objLogFile.Error(ex.StackTrace);
                        }
                        if (OnProgressEvent != null)
                        {
                            OnProgressEvent(this, new GoogleMailDownloaderDataSource.Events.OnProgressEventArgs(m_strUserName, m_strMessage, percentageFolderDuePercentageWhole));
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Error(ex.Message);
                        m_objLogFile.Error(ex.StackTrace);
                    }
                }
                // Set after every pass of the outer while, so reaching the end returns true.
                flag = true;
            }
            return flag;
        }
        //This fucntion is used to get the headers with given range and then iterate through it.
        public bool IterateHeaders(MessageSet ms, string fName, Chilkat.Imap impClient, string UName, string PassWord)
        {
            // Fetches only headers, in groups of up to 100 IDs, and raises OnMailReadEvent for
            // each one. An empty set skips the loop, and a null fetch result returns false at
            // once.
            bool flag = false;
            EmailBundle bundle = new EmailBundle();
            int nAllBundles = ms.Count;
            int intProgress = ms.Count;
            
            try
            {
                while (intProgress > 0)
                {
                    // Example: 230 IDs give bundlesCount 4, totalParts 5 and PercentageFolder 20.
                    int bundlesCount = intProgress / 50;
                    totalParts = bundlesCount + 1;
                    PercentageFolder = 100 / totalParts;
                    m_strMessage = "Downloading.";
                    int proLen;
                    int percentageFolderDuePercentageWhole = 0;
                    // Fewer than 50 IDs: all headers are fetched in one call.
                    if (bundlesCount == 0)
                    {
                        bundle = impClient.FetchHeaders(ms);
                        if (bundle == null)
                        {
                            return flag;
                        }
                        for (int i = 0; i < bundle.MessageCount; i++)
                        {
                            try
                            {
                                // Example: with 4 headers the events carry 25, 50, 75 and 100.
                                percentageFolderDuePercentageWhole = 100 * (i + 1) / bundle.MessageCount;

                                Email email = bundle.GetEmail(i);
                                if (OnMailReadEvent != null)
                                {
                                    OnMailReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, email, percentageFolderDuePercentageWhole, null));
                                }
                            }
                            catch (System.Exception ex)
                            {
                            }
                        }
                        if (OnProgressEvent != null)
                        {
                            OnProgressEvent(this, new GoogleMailDownloaderDataSource.Events.OnProgressEventArgs(m_strUserName, m_strMessage, PercentageWhole));
                        }
                        // Marks every ID as done, so after the subtraction below proLen is 0 and
                        // the method returns, with flag still false.
                        proLen = ms.Count;

                    }
                    else
                    {
                        // Groups take 100 IDs while bundlesCount is count/50, so the groups cover
                        // every ID; with 230 IDs the fourth group starts at 300 and is empty.
                        int from = 0;
                        int uptoSigned = 0;
                        int upto = 100;
                        for (int j = 1; j <= bundlesCount; j++)
                        {

                            MessageSet ms1 = new MessageSet();
                            // The i < ms.Count bound cuts the last group short, for example to
                            // positions 200-229.
                            for (int i = uptoSigned; i < upto && i < ms.Count; i++)
                            {
                                int messageId = ms.GetId(i);
                                ms1.InsertId(messageId);
                            }
                            bundle = impClient.FetchHeaders(ms1);
                            if (bundle == null)
                            {
                                return flag;
                            }
                            for (int i = 0; i < bundle.MessageCount; i++)
                            {
                                // Computed before from is incremented, so with 120 headers the
                                // last event carries 100*119/120 = 99.
                                percentageFolderDuePercentageWhole = 100 * from / ms.Count;

                                Email email = bundle.GetEmail(i);

                                if (OnMailReadEvent != null)
                                {
                                    OnMailReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, email, percentageFolderDuePercentageWhole, null));
                                    from += 1;
                                }
                            }
                            if (OnProgressEvent != null)
                            {
                                OnProgressEvent(this, new GoogleMailDownloaderDataSource.Events.OnProgressEventArgs(m_strUserName, m_strMessage, percentageFolderDuePercentageWhole));
                            }
                            uptoSigned += 100;
                            upto += 100;
                        }
                        // Counts 100 per group even when a group was short or empty.
                        proLen = bundlesCount * 100;
                    }
                    // Example: 230 IDs give 230 - 400 = -170, so the while ends after this pass
                    // and flag is set true.
                    intProgress = nAllBundles - proLen;
                    proLen = intProgress;
                    // Reached with 0 only in the fewer-than-50 case, which returns false.
                    if (proLen == 0)
                    {
                        if (OnProgressEvent != null)
                        {
                            OnProgressEvent(this, new GoogleMailDownloaderDataSource.Events.OnProgressEventArgs(fName, m_strMessage, PercentageWhole));
                        }
                        return flag;
                    }
                    if (OnProgressEvent != null)
                    {
                        // The assignment doubles PercentageWhole in the field and passes the new
                        // value; this event carries the folder name instead of the user name.
                        OnProgressEvent(this, new GoogleMailDownloaderDataSource.Events.OnProgressEventArgs(fName, m_strMessage, PercentageWhole = PercentageWhole + PercentageWhole));
                    }
                }
                flag = true;
            }
            catch (System.Exception ex)
            {
                flag = false;
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            return flag;
        }
        //This public api is used to save the mails in eml format to the destination location, in this case 
        // the path is <active directory>\Profile\<user name>\<download start time>\<folder>\<Email Subject>.eml
        public void SaveEmlFromMSet(Chilkat.Imap ImapClient, EmailBundle eBundle, string fname, string userName, string passWord, MessageSet mSet)
        {
            // Fetches each message of the set on its own and writes it with generateEMLPath. The
            // loop runs over eBundle.MessageCount, so mSet must hold at least that many IDs.
            int i = 1;

        // Re-entry point after a reconnect; the for loop resumes from the current i instead of
        // restarting.
        loop2:

            if (eBundle.MessageCount > 0)
            {
                // i is 1-based; position i - 1 of mSet is the ID fetched in each pass.
                for (i = i; i <= eBundle.MessageCount; i++)
                {
                    try
                    {

                        Email email = null;
                        Email em = null;
                        try
                        {
                            // The bundle copy is read but only the separately fetched message is
                            // saved; a failure here is ignored.
                            email = eBundle.GetEmail(i);
                        }
                        catch
                        {
                        }

                        // HasUids tells Chilkat whether the stored IDs are UIDs or sequence
                        // numbers.
                        em = ImapClient.FetchSingle(mSet.GetId(i - 1), mSet.HasUids);
                        EmailClass ec = new EmailClass(em);

                        // A failed fetch disconnects, reconnects and reselects the folder.
                        // Example: if i = 3 fails, i becomes 4 and the loop resumes at 4, so the
                        // message at position 2 is not saved.
                        if (em == null)
                        {
                            try
                            {
                            }
                            catch
                            {
                            }
                            finally
                            {
                                ImapClient.Disconnect();
                            }
                            i = i + 1;
                            ImapClient.Connect("imap.gmail.com");
                            ImapClient.Login(userName, passWord);
                            ImapClient.SelectMailbox(fname);

                            goto loop2;
                        }

                        // The intYear and m_strNewPath arguments are overwritten inside
                        // generateEMLPath, which rebuilds the path itself.
                        generateEMLPath(em, intYear, m_strNewPath, fname);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Fatal(ex.Message);
                        m_objLogFile.Fatal(ex.StackTrace);
                    }
                }


            }

        }
        //This Function is only used to create empty folders.
        public void SaveEmptyFolder(string fname, int intYr)
        {
            PercentageFolder = 100;
            intYr = intYear;
            // CreateDirectory does nothing for a level that already exists, so repeated calls
            // succeed.
            m_strNewPath = Path.Combine(m_stractiveDir, "Profile");
            Directory.CreateDirectory(m_strNewPath);
            m_strNewFileName = m_strUserName;
            m_strNewPath = Path.Combine(m_strNewPath, m_strNewFileName);
            Directory.CreateDirectory(m_strNewPath);
            m_strNewFileName = m_downloadStartTimeFactor;
            m_strNewPath = Path.Combine(m_strNewPath, m_strNewFileName);
            Directory.CreateDirectory(m_strNewPath);
            m_strNewFileName = fname;
            m_strNewPath = Path.Combine(m_strNewPath, m_strNewFileName);
            Directory.CreateDirectory(m_strNewPath);
        }
        //This is used to form proper folder path to save the email in its folder.
        internal void generateEMLPath(Email email, int Year, string Path, string folderName)
        {
            string MIMEText = email.GetMime();
            DateTime emailMsgDate = email.EmailDate;
            // The year parameter is overwritten with the message's year but not used in the path.
            Year = emailMsgDate.Year;
            
                // The Path parameter is replaced at once, so the value passed in has no effect.
                Path = System.IO.Path.Combine(m_stractiveDir, "Profile");
                Directory.CreateDirectory(Path);
                m_strNewFileName = m_strUserName;
                Path = System.IO.Path.Combine(Path, m_strNewFileName);
                Directory.CreateDirectory(Path);
                m_strNewFileName = m_downloadStartTimeFactor;
                Path = System.IO.Path.Combine(Path, m_strNewFileName);
                Directory.CreateDirectory(Path);
                m_strNewFileName = folderName;
                Path = System.IO.Path.Combine(Path, m_strNewFileName);
                Directory.CreateDirectory(Path);
                // Each character Windows forbids in file names becomes '_', so for example "Re:
                // a/b" becomes "Re_ a_b".
                string subjectFileName = email.Subject.ToString();
                foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars())
                {
                    subjectFileName = subjectFileName.Replace(invalidChar, '_');
                }
                m_strNewFileName = subjectFileName + ".eml";
                string emlFolder = Path;
                Path = System.IO.Path.Combine(Path, m_strNewFileName);
                // Example: if "Hello.eml" exists the file becomes "Hello_1.eml", then
                // "Hello_2.eml", so messages with the same subject never overwrite each other.
                int duplicateIndex = 1;
                while (File.Exists(Path))
                {
                    m_strNewFileName = subjectFileName + "_" + duplicateIndex + ".eml";
                    Path = System.IO.Path.Combine(emlFolder, m_strNewFileName);
                    duplicateIndex++;
                }
                // The name was checked to be free just above; WriteLine adds a line ending after
                // the MIME text.
                StreamWriter SwEML = new StreamWriter(Path, false);
                SwEML.WriteLine(email.GetMime());
                SwEML.Close();
            
        }
        //This is a auxilary function to call IterateHeaders
        internal void retrieveHeaders(MessageSet messageSet, Chilkat.Imap imapClient, string folderName)
        {
            // Passes this instance's stored credentials, which IterateHeaders receives but does
            // not use for reconnecting.
            IterateHeaders(messageSet, folderName, imapClient, m_strUserName, m_strPassword);
        }

        private void retrieveandCreateEmailClObject(MessageSet messageset, Chilkat.Imap imapClient, string folderName, int downloadGroupCount)
        {
            // Passes the stored credentials so IterateMails can log in again after a reconnect.
            IterateMails(messageset, folderName, imapClient, m_strUserName, m_strPassword, downloadGroupCount);
        }

        //This public function will return the aplhbet month from the imput int month
        //eg: if intnoOfMonth is 1 then it will return JAN
        //    if intnoOfMonth is 2 then it will return FEB
        // this function is used because IMAP takes date in the format '18-Jul-2012' to get the respective emails
        public string getMonthByName(int intnoOfMonth)
        {
            // A value outside 1 to 12 returns an empty string, which would produce an invalid date
            // in the search criteria.
            string strMonthName = "";
            try
            {
                switch (intnoOfMonth)
                {
                    case 1:
                        strMonthName = "JAN";
                        break;
                    case 2:
                        strMonthName = "FEB";
                        break;
                    case 3:
                        strMonthName = "MAR";
                        break;
                    case 4:
                        strMonthName = "APR";
                        break;
                    case 5:
                        strMonthName = "MAY";
                        break;
                    case 6:
                        strMonthName = "JUN";
                        break;
                    case 7:
                        strMonthName = "JUL";
                        break;
                    case 8:
                        strMonthName = "AUG";
                        break;
                    case 9:
                        strMonthName = "SEP";
                        break;
                    case 10:
                        strMonthName = "OCT";
                        break;
                    case 11:
                        strMonthName = "NOV";
                        break;
                    case 12:
                        strMonthName = "DEC";
                        break;


                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            return strMonthName;
        }
        //This is to get all the folders with it's respective path provided with subfolders information.
        internal Chilkat.Mailboxes getAllFolders(Chilkat.Imap imap, string FPath)
        {
            // Returns Chilkat's list of mailboxes matching "*" under the given reference, or null
            // if the listing failed or threw.
            Chilkat.Mailboxes mailboxes = null;
            string wildcardPattern = "*"; //'wildcardPattern' contains a string with possible wildcard characters '%' and '*'.
            string baseRefName = FPath; // Pass an empty or NULL string for 'baseRefName' unless you want to add a prefix to 'wildcardPattern'.
            //Get all mailboxes matching 'wildcardPattern'
            try
            {
                // With an empty reference every mailbox in the account is listed; with a folder
                // name only names under that prefix match, which is how Start counts subfolders.
                mailboxes = imap.ListMailboxes(baseRefName, wildcardPattern);
                if (mailboxes == null)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            return mailboxes;
        }
        //This to create a connection to IMAP client.
        public bool ConnectToImapServer(ref Chilkat.Imap imapClient, string Username, string Password)
        {
            // Connects and logs in on the client it is given, raising connection and login events
            // along the way. The result is the Connect result when connecting fails or credentials
            // are null, otherwise the Login result.
            bool bRet = false;
            bool bCheckDateTime = false;
            // SSL is switched on for every connection made here, whatever the client had before.
            imapClient.Ssl = true;
            // Runs before Connect on every call, including reconnects through Start, StartResume
            // and LogIn.
            imapClient.UnlockComponent("CHILKAT_UNLOCK_CODE");
            try
            {
                // Uses the port already set on the client by CreateImapClient.
                bRet = imapClient.Connect("imap.gmail.com");
                if (bRet)
                {
                    #region Connection Event
                    if (ConnectionSuccessEvent != null)
                    {
                        GoogleMailDownloaderDataSource.Events.BackupErrorMessages backerr = new GoogleMailDownloaderDataSource.Events.BackupErrorMessages();
                        // Sent as soon as the TCP and SSL connection is up, before any login, with
                        // code 3.
                        ConnectionSuccessEvent(this, new GoogleMailDownloaderDataSource.Events.ConnectionSuccessEventArgs("imap.gmail.com", 3, "LOGIN TO THE SERVER SUCCESSFUL."));
                    }
                    #endregion
                    // With a null user name or password, login is skipped and the true Connect
                    // result is returned.
                    if (Username != null && Password != null)
                    {
                        bRet = imapClient.Login(Username, Password);
                        if (bRet)
                        {
                            #region OnLoginSuccessEvent Event
                            if (OnLoginSuccessEvent != null)
                            {
                                GoogleMailDownloaderDataSource.Events.BackupErrorMessages backerr = new GoogleMailDownloaderDataSource.Events.BackupErrorMessages();
                                OnLoginSuccessEvent(this, new GoogleMailDownloaderDataSource.Events.OnLoginSuccessEventArgs(m_strUserName, 4, "LOGIN SUCCEEDED."));
                            }
                            #endregion
                        }
                        else
                        {
                            #region OnLoginFailureEvent Event
                            if (OnLoginFailureEvent != null)
                            {
                                GoogleMailDownloaderDataSource.Events.BackupErrorMessages backerr = new GoogleMailDownloaderDataSource.Events.BackupErrorMessages();
                                // Login failure is reported with code 2; LastErrorMessage is
                                // filled by the caller from the client's error text.
                                OnLoginFailureEvent(this, new GoogleMailDownloaderDataSource.Events.OnLoginFailureEventArgs(m_strUserName, 2, "LOGIN FAILED BECAUSE OF INCORRECT USER NAME AND PASSWORD."));
                            }
                            #endregion
                        }
                    }
                }
                else
                {
                    // Connection failure stores Chilkat's error text here before raising the event
                    // with code 1.
                    m_strErrorMessage = imapClient.LastErrorText;
                    #region Connection Failure Event
                    if (ConnectionFailureEvent != null)
                    {
                        GoogleMailDownloaderDataSource.Events.BackupErrorMessages backerr = new GoogleMailDownloaderDataSource.Events.BackupErrorMessages();
                        ConnectionFailureEvent(this, new GoogleMailDownloaderDataSource.Events.ConnectionFailureEventArgs("imap.gmail.com", 1, "CONNECTION TO THE IMAP SERVER FAILED."));
                    }
                    #endregion
                    m_objLogFile.Error("CONNECTION TO THE IMAP SERVER FAILED.");
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            // An exception during connect or login is logged as Fatal and bRet keeps its last
            // value.
            return bRet;
        }
        //This is to get the date string in the format 18-Jul-2012
        private string getDateString(DateTime date)
        {
            // The month abbreviation comes from the current culture, giving for example
            // "18-Jul-2012" under an English culture.
            string msgLastSyncDate = date.Day + "-" + date.ToString("MMM") + "-" + date.Year;
            return msgLastSyncDate;
        }
        //This is method will be called to stop the download process
        public static bool stopDownloading(bool f_stopDownloading)
        {
            // Because the flag is static, this affects every instance; Start, StartResume and
            // IterateMails check it between folders or messages, so work already in progress
            // finishes first.
            m_bFlagstopDownLoading = f_stopDownloading;
            return m_bFlagstopDownLoading;
        }

    }
}

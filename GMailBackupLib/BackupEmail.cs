/*
 * Backs up a Gmail account over IMAP with the Chilkat library and reports each stage to
 * subscribers through events. Start, or StartResume after an interrupted run, connects and logs in
 * through ConnectToImapServer and lists mailboxes with getAllFolders. For each folder it runs an
 * IMAP search built by getFilterString. The matching UIDs then go either to IterateHeaders or,
 * through IterateMails, to iterateMails, which fetches messages in groups and hands each email to
 * OnMailReadEvent subscribers. Loop state such as FolderName, PercentageWhole, subfolderCount and
 * Message lives in instance fields that the events read, and one static stop flag, set through
 * stopDownloading or by repeated fetch failures, ends the loops of every instance.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using GMailBackupLib.Events;
using log4net;

namespace GMailBackupLib
{
	/// <summary>
	/// Holds the account credentials, port and output directory given to a constructor, and raises
	/// connection, login, folder, mail and progress events while a backup runs.
	/// </summary>
	public class BackupEmail
	{
		/// <summary>
		/// Each delegate below types one public event, and every handler receives this instance as
		/// sender.
		/// </summary>
		public delegate void OnLoginSuccessEventHandler(object sender, OnLoginSuccessEventArgs ee);

		public delegate void OnLoginFailureEventHandler(object sender, OnLoginFailureEventArgs ee);

		public delegate void ConnectionSuccessEventHandler(object sender, ConnectionSuccessEventArgs ee);

		public delegate void ConnectionFailureEventHandler(object sender, ConnectionFailureEventArgs ee);

		public delegate void OnFolderReadEventHandler(object sender, OnFolderReadEventArgs ee);

		public delegate void OnEmptyFolderReadEventHandler(object sender, OnEmptyFolderReadEventArgs ee);

		public delegate void OnMailReadEventHandler(object sender, OnMailReadEventArgs ee);

		public delegate void OnMailDownloadErrorEventHandler(object sender, OnMailDownloadErrorEventArgs ee);

		public delegate void OnProgressEventHandler(object sender, OnProgressEventArgs ee);

		public delegate void OnMailboxReadEventHandler(object sender, OnMailboxReadEventArgs ee);

		/// <summary>
		/// A single log4net logger shared by every instance and looked up by name; the constructors
		/// load the log4net configuration from the application's XML config before it is first
		/// used.
		/// </summary>
		public static ILog m_objLogFile = LogManager.GetLogger("ErrorWarning");

		private BackupEmail objBEmail;

		/// <summary>
		/// Status text carried in folder and progress events; only IterateHeaders assigns it, so
		/// during a full download it is null unless a header pass ran earlier on this instance.
		/// </summary>
		private string Message;

		private string m_UserName;

		private string m_Password;

		private string m_ErrorMessage;

		private string m_activeDir;

		/// <summary>
		/// Assigned only by SaveEmptyFolder. Until that runs it stays null, and that null is what
		/// Start, StartResume and GetListOfLabels pass to getAllFolders as the listing reference
		/// and what the events report as the path.
		/// </summary>
		private string newPath;

		/// <summary>
		/// Scratch value that SaveEmptyFolder and generateEMLPath overwrite while building paths
		/// one level at a time.
		/// </summary>
		private string newFileName;

		/// <summary>
		/// Name of the mailbox the Start or StartResume loop is working on. The reconnect paths in
		/// iterateMails reselect this field rather than their fName argument, so it must still name
		/// the folder being read.
		/// </summary>
		private string FolderName;

		/// <summary>
		/// When non-null, Start backs up only the mailboxes whose names appear in this array;
		/// StartResume does not consult it.
		/// </summary>
		private string[] m_strLabelDownloadArray;

		/// <summary>
		/// Static, so a single stopDownloading call, or a fetch failure in iterateMails that sets
		/// it, stops the loops of every instance. Only stopDownloading sets it back to false.
		/// </summary>
		private static bool m_stopDownLoading = false;

		/// <summary>
		/// The port that CreateImapClient applies to each new client before it connects.
		/// </summary>
		private int m_PortNumber;

		private bool m_sslBool;

		private bool m_HeaderAndBody;

		/// <summary>
		/// Number of header groups in IterateHeaders: the count of full groups of 50 plus one.
		/// </summary>
		private int totalParts;

		/// <summary>
		/// Percent figure reported in folder events. IterateHeaders sets it to 100 / totalParts and
		/// SaveEmptyFolder sets it to 100.
		/// </summary>
		private int PercentageFolder;

		/// <summary>
		/// Position of the current mailbox in the list as a whole percent, set once per folder by
		/// Start and StartResume.
		/// </summary>
		private int PercentageWhole;

		private int intYear;

		/// <summary>
		/// Number of mailboxes listed under the current folder. The first folder event for a folder
		/// is raised before this is recomputed, so that event carries the value from the previous
		/// folder.
		/// </summary>
		private int subfolderCount;

		/// <summary>
		/// Stored by Start and StartResume and used as a directory level under the user's folder,
		/// so each run writes into its own subdirectory.
		/// </summary>
		private string m_downloadStartTimeFactor;

		/// <summary>
		/// Backing delegates for the events below. Each is null while no handler is attached, which
		/// is why every raise checks for null first.
		/// </summary>
		private OnLoginSuccessEventHandler onLoginSuccess;

		private OnLoginFailureEventHandler onLoginFailure;

		private ConnectionSuccessEventHandler connectionSuccess;

		private ConnectionFailureEventHandler connectionFailure;

		private OnFolderReadEventHandler onFolderRead;

		private OnEmptyFolderReadEventHandler onEmptyFolderRead;

		private OnMailReadEventHandler onMailRead;

		private OnMailDownloadErrorEventHandler onMailDownloadError;

		private OnProgressEventHandler onProgress;

		private OnMailboxReadEventHandler onMailboxRead;

		/// <summary>
		/// The add and remove accessors are marked Synchronized, so subscribing locks on this
		/// instance; the raising code reads the fields without taking that lock.
		/// </summary>
		public event OnLoginSuccessEventHandler OnLoginSuccessEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				onLoginSuccess += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				onLoginSuccess -= value;
			}
		}

		public event OnLoginFailureEventHandler OnLoginFailureEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				onLoginFailure += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				onLoginFailure -= value;
			}
		}

		public event ConnectionSuccessEventHandler ConnectionSuccessEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				connectionSuccess += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				connectionSuccess -= value;
			}
		}

		public event ConnectionFailureEventHandler ConnectionFailureEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				connectionFailure += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				connectionFailure -= value;
			}
		}

		public event OnFolderReadEventHandler OnFolderReadEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				onFolderRead += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				onFolderRead -= value;
			}
		}

		public event OnEmptyFolderReadEventHandler OnEmptyFolderReadEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				onEmptyFolderRead += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				onEmptyFolderRead -= value;
			}
		}

		public event OnMailReadEventHandler OnMailReadEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				onMailRead += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				onMailRead -= value;
			}
		}

		public event OnMailDownloadErrorEventHandler OnMailDownloadErrorEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				onMailDownloadError += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				onMailDownloadError -= value;
			}
		}

		public event OnProgressEventHandler OnProgressEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				onProgress += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				onProgress -= value;
			}
		}

		public event OnMailboxReadEventHandler OnMailboxReadEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add
			{
				onMailboxRead += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove
			{
				onMailboxRead -= value;
			}
		}

		/// <summary>
		/// Holds the client's LastErrorText after a failed connect or login. LogIn, Start and
		/// StartResume clear it at their start.
		/// </summary>
		internal string LastErrorMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_ErrorMessage;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				m_ErrorMessage = value;
			}
		}

		/// <summary>
		/// Loads the log4net configuration on every construction and then stores the settings. No
		/// label filter is set, so Start processes every mailbox except All Mail.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BackupEmail(string userName, string password, int port, bool ssl, bool HAB, string activeDir)
		{
			m_strLabelDownloadArray = null;
			log4net.Config.XmlConfigurator.Configure();
			m_UserName = userName;
			m_Password = password;
			m_PortNumber = port;
			m_sslBool = ssl;
			m_HeaderAndBody = HAB;
			m_activeDir = activeDir;
			m_objLogFile.Error("Initialized");
		}

		/// <summary>
		/// Same as the first constructor but also keeps a label filter for Start; passing a null
		/// array gives the same behaviour as the first constructor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BackupEmail(string userName, string password, int port, bool ssl, bool HAB, string activeDir, string[] p_strLabelDownLoadArray)
		{
			m_strLabelDownloadArray = null;
			log4net.Config.XmlConfigurator.Configure();
			m_UserName = userName;
			m_Password = password;
			m_PortNumber = port;
			m_sslBool = ssl;
			m_HeaderAndBody = HAB;
			m_activeDir = activeDir;
			m_strLabelDownloadArray = p_strLabelDownLoadArray;
			m_objLogFile.Error("Initialized");
		}

		/// <summary>
		/// Creates a fresh Chilkat client with the configured port and SSL turned on. Callers use
		/// only the out client, which stays null if the constructor throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CreateImapClient(out Chilkat.Imap p_objClient)
		{
			bool result = false;
			p_objClient = null;
			try
			{
				p_objClient = new Chilkat.Imap();
				p_objClient.Port = m_PortNumber;
				p_objClient.Ssl = true;
			}
			catch (Exception ex)
			{
				m_objLogFile.Error("CreateImapClient", ex);
			}
			return result;
		}

		/// <summary>
		/// Checks the credentials by opening a new connection. It returns true when the connect
		/// succeeds and, if both username and password are non-null, the login also succeeds. On
		/// failure the client's error text goes to LastErrorMessage, and an exception is logged and
		/// gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LogIn(DateTime dtFromDate, DateTime dtToDate, bool headerandbody)
		{
			bool result = false;
			m_ErrorMessage = null;
			// This client is replaced by the one CreateImapClient produces on the next line.
			Chilkat.Imap p_objClient = new Chilkat.Imap();
			try
			{
				CreateImapClient(out p_objClient);
				if (!ConnectToImapServer(ref p_objClient, m_UserName, m_Password))
				{
					m_ErrorMessage = p_objClient.LastErrorText;
					result = false;
				}
				else
				{
					result = true;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.Fatal("LogIn", ex);
			}
			return result;
		}

		/// <summary>
		/// Connects on a new client and returns the mailbox list. It returns null if the connect or
		/// login fails, and also if an exception is thrown, which is swallowed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Chilkat.Mailboxes GetListOfLabels()
		{
			new Chilkat.Imap();
			Chilkat.Mailboxes result = null;
			try
			{
				CreateImapClient(out Chilkat.Imap p_objClient);
				if (!ConnectToImapServer(ref p_objClient, m_UserName, m_Password))
				{
					m_ErrorMessage = p_objClient.LastErrorText;
				}
				// The listing runs only when m_ErrorMessage is empty, and this method does not
				// clear it first, so an error kept from an earlier LogIn or Start failure also
				// yields null.
				if (string.IsNullOrEmpty(m_ErrorMessage))
				{
					result = getAllFolders(p_objClient, newPath);
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Runs one full backup pass: connect, list mailboxes, then search and download each folder
		/// in turn. It returns false on a connection failure, on a stop request, or when no list
		/// comes back; otherwise it returns the last result assigned inside the loop.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Start(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string f_downloadStartTimeFactor, int downloadGroupCount, string backupType)
		{
			m_downloadStartTimeFactor = f_downloadStartTimeFactor;
			bool result = false;
			m_ErrorMessage = null;
			Chilkat.Imap imapClient = new Chilkat.Imap();
			try
			{
				CreateImapClient(out imapClient);
				if (!ConnectToImapServer(ref imapClient, m_UserName, m_Password))
				{
					m_ErrorMessage = imapClient.LastErrorText;
					return false;
				}
				Chilkat.Mailboxes mailboxes = getAllFolders(imapClient, newPath);
				// Raised before the null check, so subscribers may receive a null mailbox list.
				if (this.onMailboxRead != null)
				{
					this.onMailboxRead(this, new OnMailboxReadEventArgs(mailboxes));
				}
				if (mailboxes == null)
				{
					return result;
				}
				m_objLogFile.Info("Inside BackUpDll : MailBoxes Fetch Succesfully");
				for (int i = 0; i < mailboxes.Count; i++)
				{
					try
					{
						// The stop flag is checked here once per folder; iterateMails also checks
						// it before each message.
						if (m_stopDownLoading)
						{
							m_objLogFile.Debug("Download stopped Explicity");
							return false;
						}
						// The mailbox is selected before the label and All Mail filters run, so
						// folders that are skipped are still selected on the server.
						result = imapClient.SelectMailbox(mailboxes.GetName(i).ToString());
						FolderName = mailboxes.GetName(i).ToString();
						if (m_strLabelDownloadArray != null)
						{
							// Array.IndexOf compares whole strings exactly and case-sensitively,
							// so a label must match the mailbox name character for character.
							int labelIndex = Array.IndexOf(m_strLabelDownloadArray, FolderName);
							if (labelIndex == -1)
							{
								continue;
							}
						}
						// Gmail's All Mail mailbox is never backed up by this loop.
						if (FolderName == "[Gmail]/All Mail")
						{
							continue;
						}
						if (this.onFolderRead != null)
						{
							this.onFolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mailboxes.Count, subfolderCount, Message, PercentageFolder));
						}
						// Integer percent of the mailbox list reached, for example the third of 8
						// mailboxes (i = 2) gives 100 * 3 / 8 = 37.
						PercentageWhole = 100 * (i + 1) / mailboxes.Count;
						// Lists the mailboxes under this folder, using the folder name as the
						// listing reference.
						Chilkat.Mailboxes allFolders = getAllFolders(imapClient, FolderName);
						subfolderCount = allFolders.Count;
						bool useUids = true;
						string filterString = getFilterString(dtFromDate, dtToDate, backupType);
						// Searches by UID, so every id in messageSet and in the sets derived from
						// it is a UID.
						Chilkat.MessageSet messageSet = imapClient.Search(filterString, useUids);
						if (messageSet.Count != 0 && messageSet != null)
						{
							m_objLogFile.Info("Inside BackUpDll : Success to Fetch Message Sets\n");
							// A false headerandbody sends the folder to the header-only path;
							// otherwise the full messages are downloaded in groups of
							// downloadGroupCount.
							if (!headerandbody)
							{
								retrieveHeaders(messageSet, imapClient, FolderName);
							}
							else
							{
								m_objLogFile.Info("Inside BackUpDll : Start Retriving And Craeting Emails\n");
								retrieveandCreateEmailClObject(messageSet, imapClient, FolderName, downloadGroupCount);
							}
						}
						else
						{
							if (this.onEmptyFolderRead != null)
							{
								this.onEmptyFolderRead(this, new OnEmptyFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mailboxes.Count, subfolderCount, Message, PercentageFolder));
							}
						}
						result = true;
						// The completion event is suppressed when a stop was requested while this
						// folder was being read.
						if (this.onFolderRead != null && !m_stopDownLoading)
						{
							this.onFolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mailboxes.Count, subfolderCount, "Completed", PercentageFolder));
						}
					}
					catch (Exception ex)
					{
						// A failure in one folder is logged and the loop moves on to the next
						// folder.
						m_objLogFile.Fatal(ex.Message);
						m_objLogFile.Fatal(ex.StackTrace);
					}
				}
				if (this.onProgress != null)
				{
					// The argument adds PercentageWhole to itself and stores the sum, so if the
					// last folder left it at 100, the event carries 200 and the field keeps 200.
					this.onProgress(this, new OnProgressEventArgs(m_UserName, Message, PercentageWhole += PercentageWhole));
				}
			}
			catch (Exception ex2)
			{
				m_objLogFile.Fatal(ex2.Message);
				m_objLogFile.Fatal(ex2.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// Same pass as Start, except that it skips folders named in f_CompletedFolders and starts
		/// in-progress folders from a stored position. The label filter is not applied.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool StartResume(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string f_downloadStartTimeFactor, int downloadGroupCount, string backupType, Hashtable f_hashTableInProgressFolders, string f_CompletedFolders)
		{
			m_downloadStartTimeFactor = f_downloadStartTimeFactor;
			string[] completedFolders = null;
			ArrayList completedFolderList = new ArrayList();
			// A null list becomes " , ", which splits into two single-space entries and so marks
			// no real folder as completed.
			if (f_CompletedFolders == null)
			{
				f_CompletedFolders = " , ";
			}
			// Split does not trim, so "INBOX, Sent" yields "INBOX" and " Sent"; names must be
			// separated by commas alone to be recognised.
			completedFolders = f_CompletedFolders.Split(',');
			if (completedFolders != null)
			{
				for (int i = 0; i < completedFolders.Length; i++)
				{
					completedFolderList.Add(completedFolders[i]);
				}
			}
			bool result = false;
			m_ErrorMessage = null;
			Chilkat.Imap imapClient = new Chilkat.Imap();
			try
			{
				CreateImapClient(out imapClient);
				if (!ConnectToImapServer(ref imapClient, m_UserName, m_Password))
				{
					m_ErrorMessage = imapClient.LastErrorText;
					return false;
				}
				Chilkat.Mailboxes mailboxes = getAllFolders(imapClient, newPath);
				if (this.onFolderRead != null)
				{
					string folderState = "CallForResume";
					// The "CallForResume" state goes in the message slot. At this point FolderName
					// still holds whatever an earlier run left in it.
					this.onFolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mailboxes.Count, subfolderCount, folderState, PercentageFolder));
				}
				if (mailboxes != null)
				{
					for (int i = 0; i < mailboxes.Count; i++)
					{
						if (m_stopDownLoading)
						{
							return false;
						}
						result = imapClient.SelectMailbox(mailboxes.GetName(i).ToString());
						FolderName = mailboxes.GetName(i).ToString();
						if (FolderName == "[Gmail]/All Mail")
						{
							continue;
						}
						// This event is raised before the completed check, so completed folders
						// also report CallForResume.
						if (this.onFolderRead != null)
						{
							string folderState2 = "CallForResume";
							this.onFolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mailboxes.Count, subfolderCount, folderState2, PercentageFolder));
						}
						if (completedFolderList.Contains(FolderName))
						{
							continue;
						}
						PercentageWhole = 100 * (i + 1) / mailboxes.Count;
						Chilkat.Mailboxes allFolders = getAllFolders(imapClient, FolderName);
						subfolderCount = allFolders.Count;
						bool useUids = true;
						string filterString = getFilterString(dtFromDate, dtToDate, backupType);
						Chilkat.MessageSet messageSet = imapClient.Search(filterString, useUids);
						// Keys are folder names and values are zero-based positions in this
						// folder's UID search result. For example, with 10 results and a stored
						// value of 4, positions 4 to 9 are kept, which is 6 messages. A value at
						// or beyond Count leaves an empty set, so the folder is reported as empty.
						foreach (DictionaryEntry item in f_hashTableInProgressFolders)
						{
							if (FolderName == item.Key.ToString())
							{
								// A value that Convert.ToInt32 cannot convert throws, and the
								// outer catch ends the whole resume.
								int resumeIndex = Convert.ToInt32(item.Value);
								Chilkat.MessageSet remainingSet = new Chilkat.MessageSet();
								for (int j = resumeIndex; j <= messageSet.Count - 1; j++)
								{
									int id = messageSet.GetId(j);
									remainingSet.InsertId(id);
								}
								messageSet = remainingSet;
							}
						}
						if (messageSet.Count != 0 && messageSet != null)
						{
							if (!headerandbody)
							{
								retrieveHeaders(messageSet, imapClient, FolderName);
							}
							else
							{
								retrieveandCreateEmailClObject(messageSet, imapClient, FolderName, downloadGroupCount);
							}
						}
						else
						{
							if (this.onEmptyFolderRead != null)
							{
								this.onEmptyFolderRead(this, new OnEmptyFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mailboxes.Count, subfolderCount, Message, PercentageFolder));
							}
						}
						result = true;
						if (this.onFolderRead != null && !m_stopDownLoading)
						{
							this.onFolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mailboxes.Count, subfolderCount, "Completed", PercentageFolder));
						}
					}
					if (this.onProgress != null)
					{
						this.onProgress(this, new OnProgressEventArgs(m_UserName, Message, PercentageWhole += PercentageWhole));
					}
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.Fatal(ex.Message);
				m_objLogFile.Fatal(ex.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// For RANGE or INCREMENTAL it builds IMAP SINCE and BEFORE criteria, for example day 5 of
		/// March to day 9 of March gives SINCE 5-MAR-&lt;year&gt; BEFORE 9-MAR-&lt;year&gt;. Every
		/// other backupType, null included, gives ALL. In IMAP, SINCE includes its day and BEFORE
		/// excludes its day, so mail from the to-date itself is not matched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getFilterString(DateTime dtFromDate, DateTime dtToDate, string backupType)
		{
			string result = null;
			if (backupType == "RANGE" || backupType == "INCREMENTAL")
			{
				result = "SINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year + " BEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-" + dtToDate.Date.Year;
			}
			else
			{
				result = "ALL";
			}
			return result;
		}

		/// <summary>
		/// Downloads the messages in mSET in groups of downloadGroupCount, fetching headers and
		/// full messages for each group and raising OnMailReadEvent once per message, with seen
		/// passed through unchanged. While a full group remains, it works through remaining /
		/// downloadGroupCount groups; the else branch then fetches the tail in one request.
		/// Example: 23 ids with a group size of 10 gives groups at positions 0–9 and 10–19, then a
		/// tail at positions 20–22. A group size of zero reaches the division, and the exception
		/// makes the method return false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool iterateMails(bool seen, Chilkat.MessageSet mSET, string fName, Chilkat.Imap impClient, string UName, string PassWord, int downloadGroupCount)
		{
			int readCount = 0;
			int remaining = mSET.Count;
			// PeekMode keeps Chilkat fetches from setting the Seen flag on the server.
			impClient.PeekMode = true;
			while (remaining > 0)
			{
				try
				{
					if (!(remaining < downloadGroupCount))
					{
						int groupCount = remaining / downloadGroupCount;
						int startIndex = 0;
						int endIndex = downloadGroupCount;
						int fetchBundleRetries = 0;
						for (int group = 1; group <= groupCount; group++)
						{
							try
							{
								Chilkat.MessageSet groupSet = new Chilkat.MessageSet();
								int fetchCount = 0;
								for (int index = startIndex; index < endIndex; index++)
								{
									try
									{
										int id = mSET.GetId(index);
										// An id of -1 is left out of the group instead of being
										// sent to the server.
										if (id == -1)
										{
											continue;
										}
										groupSet.InsertId(id);
									}
									catch (Exception)
									{
										m_objLogFile.Debug(" for (int i = startIndex; i < endIndex; i++)" + groupCount);
									}
								}
								m_objLogFile.Debug("check 1 " + group);
								Chilkat.EmailBundle headerBundle = new Chilkat.EmailBundle();
								Chilkat.EmailBundle mailBundle = new Chilkat.EmailBundle();
								// Headers and full messages are fetched separately for the same
								// set, and the per-message loop pairs them by index.
								headerBundle = impClient.FetchHeaders(groupSet);
								mailBundle = impClient.FetchBundle(groupSet);
								// The window advances before the result is checked, which is why
								// the retry path has to step it back.
								startIndex += downloadGroupCount;
								endIndex += downloadGroupCount;
								fetchCount++;
								// Retry rule: fetchBundleRetries is reset only after a good fetch.
								// On failures 1 and 2 it sleeps 20 seconds, steps back the window
								// and group, reconnects and retries the same group. On failures 3
								// and 4 it abandons the group. On failure 5 it raises one
								// NetworkInterrupt event, sets the stop flag and returns false.
								// Because the counter is shared, consecutive failed groups keep
								// counting up from where the last one left off.
								if (mailBundle == null || mailBundle.MessageCount == 0)
								{
									Thread.Sleep(20000);
									fetchBundleRetries++;
									m_objLogFile.Debug("Total loops " + groupCount);
									if (!(fetchBundleRetries > 2))
									{
										startIndex -= downloadGroupCount;
										endIndex -= downloadGroupCount;
										group--;
										m_objLogFile.Debug("fetchBundleRetries" + fetchBundleRetries);
										// Reconnects, logs in again and reselects the mailbox
										// named by the FolderName field before the same group is
										// fetched again.
										impClient.Connect("imap.gmail.com");
										impClient.Login(UName, PassWord);
										impClient.SelectMailbox(FolderName);
										continue;
									}
									if (fetchBundleRetries < 5)
									{
										if (this.onMailRead != null)
										{
											try
											{
												m_objLogFile.Debug("IN -> bundle.MessageCount == 0");
												// fetchCount is 1 at this point, so a group size of
												// 10 raises 9 NetworkInterrupt events and lowers
												// remaining by 9.
												for (int index = fetchCount; index < downloadGroupCount; index++)
												{
													this.onMailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, null, readCount, "NetworkInterrupt", seen));
												}
											}
											catch (Exception)
											{
											}
										}
										remaining -= downloadGroupCount - fetchCount;
										m_objLogFile.Debug("fetchBundleRetries" + fetchBundleRetries);
										impClient.Connect("imap.gmail.com");
										impClient.Login(UName, PassWord);
										impClient.SelectMailbox(FolderName);
										continue;
									}
									if (this.onMailRead != null)
									{
										m_objLogFile.Debug("IN -> bundle.MessageCount == 0");
										this.onMailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, null, readCount, "NetworkInterrupt", seen));
									}
									m_objLogFile.Debug("IN -> m_stopDownLoading = true");
									// The flag is static, so this ends downloads in every instance
									// and blocks later runs until stopDownloading(false) is
									// called.
									m_stopDownLoading = true;
									return false;
								}
								// Per-message pass with restart. When a message is missing from
								// the bundle, the header is reported, the method waits 20 seconds,
								// reconnects, and resumes from the next index through startMail.
								// remaining is decremented on every attempt.
								int startMail = 0;
								string errorText = null;
								fetchBundleRetries = 0;
								bool restart = true;
								while (restart)
								{
									restart = false;
									for (int index = startMail; index < mailBundle.MessageCount; index++)
									{
										try
										{
											if (m_stopDownLoading)
											{
												return false;
											}
											remaining--;
											Chilkat.Email header = null;
											Chilkat.Email email = null;
											try
											{
												try
												{
													header = headerBundle.GetEmail(index);
													header.GetImapUid();
												}
												catch (Exception uidEx)
												{
													m_objLogFile.Error("IterateMails():: Else part::" + uidEx.Message);
													m_objLogFile.Error(uidEx.StackTrace);
												}
												email = mailBundle.GetEmail(index);
												if (email == null)
												{
													m_objLogFile.Debug("IterateMails():: Else part::email == null");
													try
													{
														if (this.onMailRead != null)
														{
															this.onMailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, header, readCount, errorText, seen));
														}
													}
													catch (Exception handlerEx)
													{
														m_objLogFile.Error(handlerEx.Message);
														m_objLogFile.Error(handlerEx.StackTrace);
													}
													startMail = index + 1;
													Thread.Sleep(20000);
													impClient.Connect("imap.gmail.com");
													impClient.Login(UName, PassWord);
													impClient.SelectMailbox(FolderName);
													restart = true;
													break;
												}
											}
											catch (Exception fetchEx)
											{
												// An exception from fetching is recorded as
												// "message|stack" and still passed on in the event
												// for this message.
												errorText = fetchEx.Message + "|" + fetchEx.StackTrace;
											}
											if (this.onMailRead != null)
											{
												// If the fetch threw and email is still null,
												// reading Subject throws; the catch below logs it
												// and no event is raised for that message.
												_ = email.Subject;
												this.onMailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, email, readCount, errorText, seen));
											}
										}
										catch (Exception mailEx)
										{
											m_objLogFile.Error(mailEx.Message);
											m_objLogFile.Error(mailEx.StackTrace);
										}
									}
								}
								if (this.onProgress != null)
								{
									this.onProgress(this, new OnProgressEventArgs(m_UserName, Message, readCount));
								}
							}
							catch (Exception groupEx)
							{
								m_objLogFile.Error(groupEx.Message);
								m_objLogFile.Error(groupEx.StackTrace);
								// Any failure that escapes a group ends the whole method with
								// false.
								return false;
							}
						}
					}
					else
					{
						if (m_stopDownLoading)
						{
							return false;
						}
						try
						{
							Chilkat.MessageSet lastSet = new Chilkat.MessageSet();
							// The tail starts at Count - remaining; in the 23-message example,
							// remaining 3 gives positions 20 to 22.
							for (int index = mSET.Count - remaining; index <= mSET.Count - 1; index++)
							{
								try
								{
									int id = mSET.GetId(index);
									lastSet.InsertId(id);
								}
								catch (Exception idEx)
								{
									m_objLogFile.Error(idEx.Message);
									m_objLogFile.Error(idEx.StackTrace);
								}
							}
							Chilkat.EmailBundle headerBundle = new Chilkat.EmailBundle();
							Chilkat.EmailBundle mailBundle = new Chilkat.EmailBundle();
							headerBundle = impClient.FetchHeaders(lastSet);
							mailBundle = impClient.FetchBundle(lastSet);
							int fetchRetries = 0;
							// Retries while either bundle is null or the header bundle is empty.
							// It makes up to two refetches after a 20-second sleep and a
							// reconnect; on the third failure it sets the stop flag and returns
							// true, unlike the full-group path, which returns false.
							while (headerBundle == null || mailBundle == null || headerBundle.MessageCount == 0)
							{
								fetchRetries++;
								if (!(fetchRetries < 3))
								{
									m_objLogFile.Debug("IN -> m_stopDownLoading_TWO = true");
									m_stopDownLoading = true;
									return true;
								}
								if (this.onMailRead != null)
								{
									try
									{
										m_objLogFile.Debug("IN -> bundle.MessageCount == 0");
										this.onMailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, null, readCount, "NetworkInterrupt", seen));
									}
									catch (Exception)
									{
									}
								}
								Thread.Sleep(20000);
								impClient.Connect("imap.gmail.com");
								impClient.Login(UName, PassWord);
								impClient.SelectMailbox(FolderName);
								headerBundle = impClient.FetchHeaders(lastSet);
								mailBundle = impClient.FetchBundle(lastSet);
							}
							try
							{
								string errorText = null;
								int startMail = 0;
								bool restart = true;
								while (restart)
								{
									restart = false;
									for (int index = startMail; index < mailBundle.MessageCount; index++)
									{
										try
										{
											if (m_stopDownLoading)
											{
												return false;
											}
											Chilkat.Email email = null;
											Chilkat.Email header = null;
											try
											{
												remaining--;
												header = headerBundle.GetEmail(index);
												email = mailBundle.GetEmail(index);
												if (email == null)
												{
													try
													{
														if (this.onMailRead != null)
														{
															this.onMailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, header, readCount, null, seen));
														}
													}
													catch
													{
													}
													// Resumes after the missing message and reconnects
													// without the 20-second pause used in the full-group
													// path.
													startMail = index + 1;
													impClient.Connect("imap.gmail.com");
													impClient.Login(UName, PassWord);
													impClient.SelectMailbox(FolderName);
													restart = true;
													break;
												}
											}
											catch (Exception fetchEx)
											{
												errorText = fetchEx.Message + "|" + fetchEx.StackTrace;
											}
											if (this.onMailRead != null)
											{
												_ = email.Subject;
												this.onMailRead(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, email, readCount, errorText, seen));
												// Cleared after each raise so a recorded error is
												// reported with one message only.
												errorText = null;
											}
										}
										catch (Exception mailEx)
										{
											m_objLogFile.Error(mailEx.Message);
											m_objLogFile.Error(mailEx.StackTrace);
										}
									}
								}
							}
							catch (Exception readEx)
							{
								m_objLogFile.Error(readEx.Message);
								m_objLogFile.Error(readEx.StackTrace);
							}
							if (this.onProgress != null)
							{
								this.onProgress(this, new OnProgressEventArgs(m_UserName, Message, readCount));
							}
						}
						catch (Exception lastEx)
						{
							m_objLogFile.Error(lastEx.Message);
							m_objLogFile.Error(lastEx.StackTrace);
							return false;
						}
					}
				}
				catch (Exception ex)
				{
					m_objLogFile.Error(ex.Message);
					m_objLogFile.Error(ex.StackTrace);
					return false;
				}
			}
			// Reached when remaining has dropped to zero.
			return true;
		}

		/// <summary>
		/// Splits ms into unseen and seen messages by searching the selected mailbox for UNSEEN and
		/// SEEN by UID and keeping only the ids that are also in ms, so the date filter still
		/// applies. Unseen messages are processed first. The result comes from the seen pass when
		/// it runs, otherwise from the unseen pass. An empty ms returns false, and exceptions
		/// propagate up to Start's per-folder catch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IterateMails(Chilkat.MessageSet ms, string fName, Chilkat.Imap impClient, string UName, string PassWord, int downloadGroupCount)
		{
			Chilkat.MessageSet unseenSet = new Chilkat.MessageSet();
			Chilkat.MessageSet seenSet = new Chilkat.MessageSet();
			bool result = false;
			try
			{
				if (ms.Count <= 0)
				{
					return result;
				}
				unseenSet = FilterSet(impClient.Search("UNSEEN", true), ms);
				seenSet = FilterSet(impClient.Search("SEEN", true), ms);
				if (unseenSet != null && unseenSet.Count > 0)
				{
					result = iterateMails(false, unseenSet, fName, impClient, UName, PassWord, downloadGroupCount);
				}
				if (seenSet != null && seenSet.Count > 0)
				{
					result = iterateMails(true, seenSet, fName, impClient, UName, PassWord, downloadGroupCount);
				}
				return result;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Returns the ids of source that also appear in allowed, in source order, carrying over
		/// source's UID flag. A null source gives null, and an empty allowed set gives an empty
		/// set.
		/// </summary>
		private static Chilkat.MessageSet FilterSet(Chilkat.MessageSet source, Chilkat.MessageSet allowed)
		{
			if (source == null)
			{
				return null;
			}
			Chilkat.MessageSet filtered = new Chilkat.MessageSet();
			filtered.HasUids = source.HasUids;
			for (int i = 0; i < source.Count; i++)
			{
				int id = source.GetId(i);
				if (allowed.ContainsId(id))
				{
					filtered.InsertId(id);
				}
			}
			return filtered;
		}

		/// <summary>
		/// Reads a flag through GetMailFlag and then sets one of two flags to 1, discarding the
		/// outcome.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SetMailFlag(Chilkat.Imap impClient, ref Chilkat.Email email)
		{
			int mailFlag = impClient.GetMailFlag(email, "read");
			// Convert.ToBoolean treats any nonzero result as set, so only 0 takes the first
			// branch.
			bool isRead = Convert.ToBoolean(mailFlag);
			bool flagSet;
			if (!isRead)
			{
				flagSet = impClient.SetMailFlag(email, "unraed", 1);
			}
			else
			{
				flagSet = impClient.SetMailFlag(email, "read", 1);
			}
		}

		/// <summary>
		/// Fetches headers only, in groups of 50, and reports progress. Example: 120 UIDs gives
		/// groupCount 2, totalParts 3 and PercentageFolder 33; group 1 covers positions 0–49 and
		/// the last group covers 50–119, so it absorbs the extra 20. Fewer than 50 UIDs are fetched
		/// in one request. Every path sets processedCount to the full count, so the while loop runs
		/// once; retrieveHeaders ignores the returned value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IterateHeaders(Chilkat.MessageSet ms, string fName, Chilkat.Imap impClient, string UName, string PassWord)
		{
			bool result = false;
			Chilkat.EmailBundle emailBundle = new Chilkat.EmailBundle();
			int count = ms.Count;
			int remaining = ms.Count;
			try
			{
				while (remaining > 0)
				{
					int groupCount = remaining / 50;
					totalParts = groupCount + 1;
					PercentageFolder = 100 / totalParts;
					Message = "Downloading.";
					int percent = 0;
					int processedCount;
					Chilkat.Email email;
					if (groupCount == 0)
					{
						emailBundle = impClient.FetchHeaders(ms);
						if (emailBundle == null)
						{
							return result;
						}
						for (int i = 0; i < emailBundle.MessageCount; i++)
						{
							try
							{
								percent = 100 * (i + 1) / emailBundle.MessageCount;
								email = emailBundle.GetEmail(i);
							}
							catch (Exception)
							{
							}
						}
						if (this.onProgress != null)
						{
							this.onProgress(this, new OnProgressEventArgs(m_UserName, Message, PercentageWhole));
						}
						processedCount = ms.Count;
					}
					else
					{
						int mailIndex = 0;
						for (int j = 1; j <= groupCount; j++)
						{
							int firstIndex = (j - 1) * 50;
							int lastIndex = (j == groupCount) ? count - 1 : firstIndex + 49;
							Chilkat.MessageSet messageSet = new Chilkat.MessageSet();
							for (int i = firstIndex; i <= lastIndex; i++)
							{
								int id = ms.GetId(i);
								messageSet.InsertId(id);
							}
							emailBundle = impClient.FetchHeaders(messageSet);
							if (emailBundle == null)
							{
								return result;
							}
							for (int i = 0; i < emailBundle.MessageCount; i++)
							{
								// mailIndex advances only while an OnMailReadEvent handler is
								// attached, so with no handler the reported percent stays 0.
								percent = 100 * mailIndex / ms.Count;
								email = emailBundle.GetEmail(i);
								if (this.onMailRead != null)
								{
									mailIndex++;
								}
							}
							if (this.onProgress != null)
							{
								this.onProgress(this, new OnProgressEventArgs(m_UserName, Message, percent));
							}
						}
						processedCount = count;
					}
					remaining = count - processedCount;
					if (remaining == 0)
					{
						if (this.onProgress != null)
						{
							this.onProgress(this, new OnProgressEventArgs(fName, Message, PercentageWhole));
						}
						return result;
					}
					if (this.onProgress != null)
					{
						this.onProgress(this, new OnProgressEventArgs(fName, Message, PercentageWhole += PercentageWhole));
					}
				}
				result = true;
			}
			catch (Exception ex)
			{
				result = false;
				m_objLogFile.Fatal(ex.Message);
				m_objLogFile.Fatal(ex.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// Fetches each message of mSet again, one at a time by id, and writes it as an .eml file.
		/// The bundle is walked from position 1 up to MessageCount and paired with the mSet id at
		/// position index - 1. On a null fetch it disconnects, reconnects, logs in and restarts
		/// from the next message.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveEmlFromMSet(Chilkat.Imap ImapClient, Chilkat.EmailBundle eBundle, string fname, string userName, string passWord, Chilkat.MessageSet mSet)
		{
			int startIndex = 1;
			bool restart = true;
			while (restart)
			{
				restart = false;
				if (eBundle.MessageCount != 0)
				{
					int index = startIndex;
					while (index <= eBundle.MessageCount)
					{
						try
						{
							Chilkat.Email bundleEmail = null;
							Chilkat.Email email = null;
							try
							{
								bundleEmail = eBundle.GetEmail(index);
							}
							catch
							{
							}
							email = ImapClient.FetchSingle(mSet.GetId(index - 1), mSet.HasUids);
							EmailClass emailClass = new EmailClass(email);
							if (email == null)
							{
								ImapClient.Disconnect();
								startIndex = index + 1;
								ImapClient.Connect("imap.gmail.com");
								ImapClient.Login(userName, passWord);
								restart = true;
								break;
							}
							// generateEMLPath recomputes the year and the path itself, so the
							// intYear and newPath passed here do not change where the file goes.
							generateEMLPath(email, intYear, newPath, fname);
						}
						catch (Exception ex)
						{
							// A failure on one message is logged and the loop continues with the
							// next index.
							m_objLogFile.Fatal(ex.Message);
							m_objLogFile.Fatal(ex.StackTrace);
						}
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Creates Profile/&lt;user&gt;/&lt;start-time factor&gt;/&lt;fname&gt; under the active
		/// directory and leaves newPath pointing there, which later events and getAllFolders calls
		/// then use. Call it after Start or StartResume has stored the factor, because while the
		/// factor is null Path.Combine throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveEmptyFolder(string fname, int intYr)
		{
			PercentageFolder = 100;
			intYr = intYear;
			newPath = Path.Combine(m_activeDir, "Profile");
			Directory.CreateDirectory(newPath);
			newFileName = m_UserName;
			newPath = Path.Combine(newPath, newFileName);
			Directory.CreateDirectory(newPath);
			newFileName = m_downloadStartTimeFactor;
			newPath = Path.Combine(newPath, newFileName);
			Directory.CreateDirectory(newPath);
			newFileName = fname;
			newPath = Path.Combine(newPath, newFileName);
			Directory.CreateDirectory(newPath);
		}

		/// <summary>
		/// Builds the same directory chain as SaveEmptyFolder and writes the message's MIME text to
		/// a file named after the cleaned subject. A folder name containing '/' such as
		/// "[Gmail]/Sent Mail" produces nested directories. The Year and Path arguments are
		/// overwritten before use.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void generateEMLPath(Chilkat.Email email, int Year, string Path, string folderName)
		{
			string mime = email.GetMime();
			Year = email.EmailDate.Year;
			Path = System.IO.Path.Combine(m_activeDir, "Profile");
			Directory.CreateDirectory(Path);
			newFileName = m_UserName;
			Path = System.IO.Path.Combine(Path, newFileName);
			Directory.CreateDirectory(Path);
			newFileName = m_downloadStartTimeFactor;
			Path = System.IO.Path.Combine(Path, newFileName);
			Directory.CreateDirectory(Path);
			newFileName = folderName;
			Path = System.IO.Path.Combine(Path, newFileName);
			Directory.CreateDirectory(Path);
			string baseFileName = ToFileNamePart(email.Subject.ToString());
			newFileName = baseFileName + ".eml";
			// Picks the first free name: "Re_ hi.eml", then "Re_ hi_1.eml", then "Re_ hi_2.eml",
			// and so on.
			int copyNumber = 1;
			while (File.Exists(System.IO.Path.Combine(Path, newFileName)))
			{
				newFileName = baseFileName + "_" + copyNumber + ".eml";
				copyNumber++;
			}
			Path = System.IO.Path.Combine(Path, newFileName);
			// The name was just checked to be free, so append mode starts a new file, and
			// WriteLine adds a trailing newline after the MIME text.
			StreamWriter streamWriter = new StreamWriter(Path, append: true);
			streamWriter.WriteLine(email.GetMime());
			streamWriter.Close();
		}

		/// <summary>
		/// Replaces each character that the platform forbids in file names with '_' and keeps the
		/// length unchanged; for example, on Windows "Re: hi" becomes "Re_ hi".
		/// </summary>
		private static string ToFileNamePart(string text)
		{
			char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
			char[] chars = text.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (Array.IndexOf(invalidChars, chars[i]) >= 0)
				{
					chars[i] = '_';
				}
			}
			return new string(chars);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void retrieveHeaders(Chilkat.MessageSet messageSet, Chilkat.Imap imapClient, string folderName)
		{
			// Passes the stored credentials and drops the result of IterateHeaders.
			IterateHeaders(messageSet, folderName, imapClient, m_UserName, m_Password);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void retrieveandCreateEmailClObject(Chilkat.MessageSet messageset, Chilkat.Imap imapClient, string folderName, int downloadGroupCount)
		{
			// Exceptions rethrown by IterateMails reach the per-folder catch in Start or
			// StartResume.
			IterateMails(messageset, folderName, imapClient, m_UserName, m_Password, downloadGroupCount);
		}

		/// <summary>
		/// Maps 1 to 12 to fixed uppercase English month abbreviations for IMAP dates, independent
		/// of the current culture; any other value returns an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getMonthByName(int intnoOfMonth)
		{
			string result = "";
			try
			{
				switch (intnoOfMonth)
				{
				case 1:
					result = "JAN";
					break;
				case 2:
					result = "FEB";
					break;
				case 3:
					result = "MAR";
					break;
				case 4:
					result = "APR";
					break;
				case 5:
					result = "MAY";
					break;
				case 6:
					result = "JUN";
					break;
				case 7:
					result = "JUL";
					break;
				case 8:
					result = "AUG";
					break;
				case 9:
					result = "SEP";
					break;
				case 10:
					result = "OCT";
					break;
				case 11:
					result = "NOV";
					break;
				case 12:
					result = "DEC";
					break;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.Fatal(ex.Message);
				m_objLogFile.Fatal(ex.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// Calls ListMailboxes with FPath as the reference and "*" as the IMAP wildcard, which
		/// matches names at any depth below it. Returns null when the result is null or the call
		/// throws; Start then fails on Count, and its per-folder catch skips that folder.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Chilkat.Mailboxes getAllFolders(Chilkat.Imap imap, string FPath)
		{
			Chilkat.Mailboxes result = null;
			string treeSeparator = "*";
			string folder = FPath;
			try
			{
				result = imap.ListMailboxes(folder, treeSeparator);
				if (result == null)
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.Fatal(ex.Message);
				m_objLogFile.Fatal(ex.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// Turns SSL on, unlocks the component, and connects to the Gmail IMAP host on the client's
		/// port, raising the connection success or failure event. It then logs in, but only when
		/// both username and password are non-null; otherwise the result is just the connect
		/// result. Each outcome raises the matching event, and exceptions are logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConnectToImapServer(ref Chilkat.Imap imapClient, string Username, string Password)
		{
			bool result = false;
			imapClient.Ssl = true;
			imapClient.UnlockComponent("CHILKAT_UNLOCK_CODE");
			try
			{
				result = imapClient.Connect("imap.gmail.com");
				if (result)
				{
					if (this.connectionSuccess != null)
					{
						new BackupErrorMessages();
						this.connectionSuccess(this, new ConnectionSuccessEventArgs("imap.gmail.com", 3, "LOGIN TO THE SERVER SUCCESSFUL."));
					}
					if (Username != null && Password != null)
					{
						result = imapClient.Login(Username, Password);
						if (result)
						{
							if (this.onLoginSuccess != null)
							{
								new BackupErrorMessages();
								this.onLoginSuccess(this, new OnLoginSuccessEventArgs(m_UserName, 4, "LOGIN SUCCEEDED."));
							}
						}
						else
						{
							if (this.onLoginFailure != null)
							{
								new BackupErrorMessages();
								this.onLoginFailure(this, new OnLoginFailureEventArgs(m_UserName, 2, "LOGIN FAILED BECAUSE OF INCORRECT USER NAME AND PASSWORD."));
							}
						}
					}
				}
				else
				{
					// The error text from a failed connect is kept for LastErrorMessage; a failed
					// login is reported only through the event.
					m_ErrorMessage = imapClient.LastErrorText;
					if (this.connectionFailure != null)
					{
						new BackupErrorMessages();
						this.connectionFailure(this, new ConnectionFailureEventArgs("imap.gmail.com", 1, "CONNECTION TO THE IMAP SERVER FAILED."));
					}
					m_objLogFile.Error("CONNECTION TO THE IMAP SERVER FAILED.");
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.Fatal(ex.Message);
				m_objLogFile.Fatal(ex.StackTrace);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string getDateString(DateTime date)
		{
			// Unlike getMonthByName, "MMM" takes the abbreviation from the current culture.
			return date.Day + "-" + date.ToString("MMM") + "-" + date.Year;
		}

		/// <summary>
		/// Static: it sets the stop flag for every instance and returns the new value. Passing
		/// false is the only way to clear a stop, including one set by iterateMails after fetch
		/// failures.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool stopDownloading(bool f_stopDownloading)
		{
			m_stopDownLoading = f_stopDownloading;
			return m_stopDownLoading;
		}
	}
}

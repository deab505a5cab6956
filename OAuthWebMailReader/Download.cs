using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace TORTEZA.OAuthWebMailReader
{
  /// <summary>
  /// Pulls mail over IMAP, plus contacts and documents, from Google for each user of a domain using
  /// 2-legged OAuth. Each item is saved to disk and reported through events. Progress lists of
  /// users, folders and item IDs survive between calls, so a paused or interrupted run resumes
  /// where it stopped. m_Pause is both the caller's stop request and the flag set on connection
  /// loss.
  /// </summary>
  internal class Download
  {
    private Logger.ExceptionLogger m_LogObject;
    private CredentailsParms m_CredentailParmsObj;
    private string m_ConsumerKey;
    private string m_ConsumerSecretKey;
    private string m_DestPath;
    private bool m_isCompleterUser;
    private string m_DownloadFolder;
    private string m_ReaderID;
    private Google.GData.Documents.DocumentsService m_serviceObj;
    /// <summary>
    /// Root-first folder paths of the document being processed, filled by FindParentFolders.
    /// "DummyParent" stands for a document with no parent folder.
    /// </summary>
    private ArrayList m_objParentFolders;
    private Logger.ExceptionLogger m_logObj;
    private string m_Domain;
    private int m_MailDemoCnt;
    private int m_ContDemoCnt;
    private int m_DocDemoCnt;
    private int m_mailDemoCount;
    private int m_ContactDemoCount;
    private int m_DocumentDemoCount;
    /// <summary>
    /// True only when all three demo counts are non-zero. In that case mail, contacts and documents
    /// stop once their running counts reach those limits.
    /// </summary>
    private bool isDemoConstraint;
    /// <summary>
    /// Maps each IMAP FolderInfo to the UIDs saved from it. These must be removed from the server
    /// once every folder of the user is done.
    /// </summary>
    private Hashtable m_UIDlist;
    private TORTEZA.MailExaminerCommon.DownloadParams m_DownloadParams;
    private TORTEZA.MessagingHelper.MailManipulator m_objMailManipulator;
    private bool m_Pause;

    /// <summary>
    /// Every raise passes the containing folder's ID as the second argument and the item's own ID
    /// as the third, whatever the parameter names say. The last argument is the saved file path.
    /// </summary>
    internal delegate void MailDownload(TORTEZA.SysMessagingItems.GenericMessageItem p_MailObj, string p_MailID, string p_FolderID, string p_FilePath);

    internal event Download.MailDownload OnMailDownload;

    internal delegate void FolderDownLoad(TORTEZA.SysMessagingItems.Folder p_FolderObj);

    internal event Download.FolderDownLoad OnFolderDownLoad;

    internal delegate void MailBoxDownload(TORTEZA.SysMessagingItems.Mailbox p_mailBoxObj);

    internal event Download.MailBoxDownload OnMailBoxDownload;

    internal delegate void FolderComplete(TORTEZA.MailExaminerCommon.ClsFolderCompletion p_foldercmplte);

    internal event Download.FolderComplete OnFolderComplete;

    internal delegate void DocumentFailure(string p_uerName, string p_documentName, string p_reason);

    internal event Download.DocumentFailure OnDocumentFailure;

    /// <summary>
    /// Maps an IMAP folder name to the folder ID generated for it, so child folders can be linked
    /// to their parent. Reset at the start of each DownloadItems call.
    /// </summary>
    internal Hashtable m_ParentFolderList;
    /// <summary>
    /// Names of IMAP folders already finished for the current user, so a resumed run skips them.
    /// Cleared when the user completes.
    /// </summary>
    private ArrayList m_FolderIdList;
    /// <summary>
    /// IDs already handed out in the current folder. Mail UIDs, contact IDs and document entry IDs
    /// all go into this one list. It is cleared when a mail folder finishes and when a user
    /// completes.
    /// </summary>
    private ArrayList m_MailIdList;
    /// <summary>
    /// Users already completed. The caller passes this list in and it is extended here, so it
    /// survives a pause.
    /// </summary>
    private ArrayList m_UserList;
    private TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages LastErrorCode;

    public Download()
    {
      m_LogObject = new Logger.ExceptionLogger("Download");
      m_ConsumerKey = "";
      m_ConsumerSecretKey = "";
      m_DestPath = "";
      this.m_DownloadFolder = "";
      this.m_ReaderID = "";
      this.m_logObj = new Logger.ExceptionLogger("Download");
      // Placeholder that only appears in paths if something runs before DownloadItems sets the
      // real domain.
      this.m_Domain = "DomainName";
      this.m_UIDlist = new Hashtable();
      this.m_objMailManipulator = new TORTEZA.MessagingHelper.MailManipulator();
    }

    /// <summary>
    /// Only sets the flag. Loops check it between users, folders and items, so the item in progress
    /// still finishes.
    /// </summary>
    internal void PauseResume(bool p_IsPause)
    {
      m_Pause = p_IsPause;
    }

    internal TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages GetLastErrorCode()
    {
      return LastErrorCode;
    }

    /// <summary>
    /// Downloads mail, then contacts, then documents for each user not already in p_UserListdne.
    /// Returns false only when a user's mail download fails. Otherwise it returns true, even after
    /// errors that were only logged, so callers read GetLastErrorCode for the outcome. The three
    /// done-marker lists passed in are updated in place.
    /// </summary>
    internal bool DownloadItems(CredentailsParms p_CredentailParmObj, ArrayList p_UserList, string p_ReaderID, ArrayList p_MailIdListdne, ArrayList p_FolderIdListdne, ArrayList p_UserListdne, TORTEZA.MailExaminerCommon.CheckItemType p_CheckType, int p_MailDemoCnt, int p_ContDemoCnt, int p_DocDemoCnt, bool p_IsDeleteMailFromServer, TORTEZA.MailExaminerCommon.DownloadParams p_downloadParams)
    {
      // Reset on every call, so a stop code left by a paused run does not block the completion
      // check in the resumed one.
      this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.None;
      bool bMailDown_Status;
      bMailDown_Status = true;
      try
      {
        Limilabs.Mail.Licensing.LicenseHelper.GetLicensePath();
        Limilabs.Mail.Licensing.LicenseHelper.GetLicenseStatus();
        this.m_DownloadParams = p_downloadParams;
        m_ParentFolderList = new Hashtable();
        this.m_ReaderID = p_ReaderID;
        this.m_ConsumerKey = p_CredentailParmObj.ConsumerKey;
        this.m_ConsumerSecretKey = p_CredentailParmObj.ConsumerSecretKey;
        this.m_Domain = p_CredentailParmObj.Domain;
        this.m_DestPath = p_CredentailParmObj.DestPath;
        this.m_MailIdList = p_MailIdListdne;
        this.m_FolderIdList = p_FolderIdListdne;
        this.m_UserList = p_UserListdne;
        this.m_MailDemoCnt = p_MailDemoCnt;
        this.m_ContDemoCnt = p_ContDemoCnt;
        this.m_DocDemoCnt = p_DocDemoCnt;
        // A zero for any one of the three counts turns off all demo limits, not just the limit for
        // that item type.
        if (m_MailDemoCnt == 0 || m_ContDemoCnt == 0 || m_DocDemoCnt == 0)
        {
          this.isDemoConstraint = false;
        }
        else
        {
          this.isDemoConstraint = true;
        }
        if ((p_CredentailParmObj != null))
        {
          m_CredentailParmsObj = p_CredentailParmObj;
          foreach (string p_user in p_UserList)
          {
            try
            {
              // A failed connectivity check stops the whole run, not just this user, and leaves
              // later users for a resumed call.
              if (this.InternetConnectionChk())
              {
                if (!m_Pause)
                {
                  // Users finished in an earlier call are skipped.
                  if (!m_UserList.Contains(p_user))
                  {
                    string strLoginKey = new Guid().ToString() + ":" + m_Domain + ":" + p_user;
                    TORTEZA.SysMessagingItems.MailboxID objMailboxID = new TORTEZA.SysMessagingItems.MailboxID(m_ReaderID, strLoginKey);
                    TORTEZA.SysMessagingItems.Mailbox objMailbox = new TORTEZA.SysMessagingItems.Mailbox(objMailboxID, p_user);
                    if (OnMailBoxDownload != null)
                    {
                      OnMailBoxDownload(objMailbox);
                    }
                    if (p_CheckType != null)
                    {
                      // When mail is not selected, bMailDown_Status keeps its last value. That
                      // value is always true here, because a false result returns at once.
                      if (p_CheckType.bChkAll || p_CheckType.bCkhMail)
                      {
                        bMailDown_Status = mailDownload(p_user, strLoginKey, m_CredentailParmsObj.DestPath, p_IsDeleteMailFromServer);
                      }
                      // Contacts and documents are tried only after the user's mail succeeded.
                      if (bMailDown_Status)
                      {
                        if (p_CheckType.bChkAll || p_CheckType.bCkhContact)
                        {
                          contactDownload(p_user, strLoginKey, m_ContDemoCnt, ref m_ContactDemoCount);
                        }
                        if (p_CheckType.bChkAll || p_CheckType.bChkDoc)
                        {
                          downloaddocs(p_user, strLoginKey);
                        }
                      }
                      else
                      {
                        // Returning here skips the completion marking below, so this user is done
                        // again on the next call.
                        return false;
                      }
                    }

                    else
                    {
                      // With no item selection at all, every item type is downloaded.
                      m_logObj.LogError("Download", "DownloadItems", "If checkItemType Not Set");
                      bMailDown_Status = mailDownload(p_user, strLoginKey, m_CredentailParmsObj.DestPath, p_IsDeleteMailFromServer);
                      if (bMailDown_Status)
                      {
                        contactDownload(p_user, strLoginKey, m_ContDemoCnt, ref m_ContactDemoCount);
                        downloaddocs(p_user, strLoginKey);
                      }
                      else
                      {
                        return false;
                      }
                    }
                  }
                }
                else
                {
                  this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
                  break;
                }
              }
              else
              {
                this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.GeneralError;
                break;
              }
            }
            catch (Exception ex)
            {
              // A per-user exception is logged and the loop goes on. The completion check below
              // still runs for this user.
              m_logObj.LogError("Download", "DownloadItems", ex);
            }
            // The user counts as finished only when nothing paused the run and no stopping error
            // was recorded. Finishing adds the user to the done list and clears the per-user
            // folder and item lists, so the next user starts fresh.
            if (!m_Pause && !(this.LastErrorCode == TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.InvalidUserNameOrPassword) && !(this.LastErrorCode == TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped) && !(this.LastErrorCode == TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.GeneralError) && !(this.LastErrorCode == TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ConnectionLoss))
            {
              this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.UserNotCompleted;
              m_UserList.Add(p_user);
              m_FolderIdList.Clear();
              m_MailIdList.Clear();
            }
          }
        }
      }
      catch (Exception ex)
      {
        m_logObj.LogError("Download", "DownloadItems", ex);
      }
      return true;
    }

    /// <summary>
    /// Probes an outside site up to three times, waiting 2 seconds after each failure. An offline
    /// machine therefore spends at least 6 seconds here. The first successful open returns true at
    /// once.
    /// </summary>
    public bool InternetConnectionChk()
    {
      bool connected = false;
      try
      {
        string url = "http://www.google.com";
        for (int i = 0; i < 3; i++)
        {
          try
          {
            using (WebClient client = new System.Net.WebClient())
            using (client.OpenRead(url))
            {
              connected = true;
              return true;
            }
          }
          catch (Exception)
          {
            System.Threading.Thread.Sleep(2000);
          }
        }
      }
      catch (Exception ex)
      {
        connected = false;
        m_logObj.LogError("Download", "InternetConnectionChk", ex);
      }
      return connected;

    }

    /// <summary>
    /// Same three-try probe as InternetConnectionChk, without logging. It runs before every folder,
    /// message and contact page, so each offline check costs at least 6 seconds.
    /// </summary>
    public bool CheckForInternetConnection()
    {
      bool connected = false;
      try
      {
        string url = "http://www.google.com";
        for (int i = 0; i < 3; i++)
        {
          try
          {
            using (WebClient client = new System.Net.WebClient())
            using (client.OpenRead(url))
            {
              connected = true;
              return true;
            }
          }
          catch (Exception)
          {
            System.Threading.Thread.Sleep(2000);
          }
        }
      }
      catch (Exception)
      {
        connected = false;
      }
      return connected;
    }
    
    /// <summary>
    /// Narrows a server search result by each message's Date header. Only UIDs whose local calendar
    /// date lies between the From and To filter dates, both ends included, are kept. One header is
    /// fetched per UID. Callers come here only when both dates are set; with either missing, every
    /// UID would be dropped. An exception returns the UIDs accepted up to that point.
    /// </summary>
    private List<long> ApplyDateFilterBeforeDownloading(Limilabs.Client.IMAP.Imap p_ImapClient, List<long> p_UIDList)
    {
      string header = null;
      Chilkat.Email objEmail = null;
      List<long> temp = new List<long>();
      try
      {
        foreach (long uid in p_UIDList)
        {
          header = p_ImapClient.GetHeadersByUID(uid);
          objEmail = new Chilkat.Email();
          objEmail.SetFromMimeText(header);

          if (!string.IsNullOrEmpty(m_DownloadParams.FromFilterDate) && !string.IsNullOrEmpty(m_DownloadParams.ToFilterDate))
          {
            DateTime startDate = Convert.ToDateTime(m_DownloadParams.FromFilterDate);
            DateTime endDate = Convert.ToDateTime(m_DownloadParams.ToFilterDate);
            // Comparing .Date drops the time of day, so a message sent late on the To date still
            // matches.
            if (startDate <= objEmail.LocalDate.Date)
            {
              if (objEmail.LocalDate.Date <= endDate)
              {
                temp.Add(uid);
              }
            }
          }
        }
      }
      catch (Exception ex1)
      {
        m_logObj.LogError("Download", "ApplyDateFilterBeforeDownloading", " [ApplyDateFilterBeforeDownloading] ", ex1);
      }
      finally
      {
        header = null;
        if(objEmail != null)
        {
          objEmail.Dispose();
          objEmail = null;
        }
        m_logObj.LogError("Download", "ApplyDateFilterBeforeDownloading", " ApplyDateFilterBeforeDownloading Out ApplyDateFilterBeforeDownloading method.");
      }

      return temp;
    }

    /// <summary>
    /// Returns every UID in the selected folder, or only those in the date range when both filter
    /// dates are set. With a date filter, a parse or search failure is logged and null is returned.
    /// </summary>
    private List<long> GetUidList(Limilabs.Client.IMAP.Imap p_imapClient)
    {
      List<long> uidlist = null;
      try
      {

        if (!string.IsNullOrEmpty(m_DownloadParams.ToFilterDate) && !string.IsNullOrEmpty(m_DownloadParams.FromFilterDate))
        {
          try
          {
            DateTime startDate = Convert.ToDateTime(m_DownloadParams.FromFilterDate);
            DateTime endDate = Convert.ToDateTime(m_DownloadParams.ToFilterDate);

            // IMAP date searches ignore the time of day and BEFORE excludes its own day. Searching
            // before the day after the To date therefore takes in the whole To day: a To date of
            // the 10th searches BEFORE the 11th.
            DateTime endDate1 = endDate.AddDays(1);
            // The server compares its own stored message dates, which can differ from the Date
            // header. The header check below settles the final list.
            uidlist = p_imapClient.Search(Limilabs.Client.IMAP.Expression.And(Limilabs.Client.IMAP.Expression.Since(startDate), Limilabs.Client.IMAP.Expression.Before(endDate1)));
            if (uidlist != null && uidlist.Count > 0)
            {
              uidlist = ApplyDateFilterBeforeDownloading(p_imapClient, uidlist);
            }
          }
          catch (Exception ex1)
          {
            m_logObj.LogError("Download", "GetUidList", ex1);
          }
        }
        else
        {
          uidlist = p_imapClient.Search(Limilabs.Client.IMAP.Flag.All);
        }
      }
      catch (Exception ex)
      {
        m_logObj.LogError("Download", "GetUidList", ex);
      }
      return uidlist;
    }

    /// <summary>
    /// Downloads every selectable mail folder of one user, in the order the server lists them.
    /// Returns true only after all folders are done and the client is closed. Returns false on
    /// pause, connection loss or a failed reconnect, with LastErrorCode saying which.
    /// </summary>
    private bool mailDownload(string p_user, string p_MailBoxID, string p_DestPath, bool p_isDeleteMailFromServer)
    {
      List<Limilabs.Client.IMAP.FolderInfo> lstfolder = null;
      Limilabs.Client.IMAP.Imap imap = new Limilabs.Client.IMAP.Imap();
      string folderid = "";

      string parentFolderid = "";

      string loginKey = string.Empty;

      bool connected = false;
      int lastRetriedFolder = -1;
      try
      {
        if (!m_Pause)
        {
          imap = createImapInstance(m_ConsumerKey, m_ConsumerSecretKey, p_user);
          lstfolder = imap.GetFolders();
          for (int i = 0; i < lstfolder.Count; i++)
          {
            Limilabs.Client.IMAP.FolderInfo folder = lstfolder[i];
            try
            {
              // Any folder whose name contains "all mail", in any case, is skipped. Gmail's All
              // Mail holds a copy of every message, so reading it would save each message a second
              // time.
              if (folder.Name.ToLower().Contains("all mail"))
              {
                continue;
              }
              // Folders finished in an earlier, paused run are skipped by name.
              if (!this.m_FolderIdList.Contains(folder.Name))
              {
                if (this.CheckForInternetConnection())
                {
                  if (!m_Pause)
                  {
                    // A parent's folder ID is found only if that parent was processed earlier in
                    // this run. Otherwise parentFolderid stays empty.
                    if (!((folder.Parent == null)))
                    {
                      folderid = folder.Parent.Name;
                      if ((this.m_ParentFolderList.ContainsKey(folderid)))
                      {
                        parentFolderid = ((string)(this.m_ParentFolderList[folderid]));
                      }
                    }
                    else
                    {
                      // Top-level folders hang directly under the mailbox.
                      folderid = p_user;
                      parentFolderid = p_MailBoxID;
                    }
                    // Folders that cannot be selected are recorded as done, so a resume does not
                    // try them again.
                    if (folder.CanSelect)
                    {
                      imap.Select(folder);
                      m_logObj.LogError("Download", "mailDownload", "Folder Select => " + folder.Name);
                    }
                    else
                    {
                      this.m_FolderIdList.Add(folder.Name);
                      continue;
                    }
                    List<long> uids = null;
                    uids = this.GetUidList(imap);
                    TORTEZA.SysMessagingItems.FolderID fid = new TORTEZA.SysMessagingItems.FolderID(m_ReaderID, p_MailBoxID, Guid.NewGuid().ToString(), TORTEZA.SysMessagingItems.FolderType.Mail);
                    TORTEZA.SysMessagingItems.Folder fld = new TORTEZA.SysMessagingItems.Folder(fid, p_user, parentFolderid, folder.ShortName);
                    string pfolder = folder.Name;
                    fld.m_folderPath = m_Domain + "\\" + p_user + "\\" + pfolder;
                    fld.m_FolderType = TORTEZA.SysMessagingItems.FolderType.Mail;
                    if ((OnFolderDownLoad != null))
                    {
                      OnFolderDownLoad(fld);
                    }
                    // The folder ID is registered for children only after its mail has been
                    // iterated.
                    IteratratingMail(p_user, p_DestPath, imap, uids, folder, fid.m_strFolderID, ref this.m_mailDemoCount, p_isDeleteMailFromServer, loginKey);
                    if ((folder.Parent != null))
                    {
                      folderid = folder.Parent.Name;
                      if ((this.m_ParentFolderList.ContainsKey(folderid)))
                      {
                        parentFolderid = ((string)(this.m_ParentFolderList[folderid]));
                      }
                    }
                    try
                    {
                      // Adding a name that is already present throws. The catch keeps the first ID
                      // and lets the folder loop go on.
                      m_ParentFolderList.Add(folder.Name, fid.m_strFolderID);
                    }
                    catch (Exception ex)
                    {
                      this.m_logObj.LogError("Download", "mailDownload", ex);
                    }
                    // Reset so the next folder does not inherit this parent ID.
                    folderid = "";
                    parentFolderid = "";
                  }
                  else
                  {
                    connected = false;
                    this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
                    break;
                  }
                  // Only reached after a successful connectivity check. The code below runs when
                  // that check failed.
                  continue;
                }
                // Checked a second time before treating the run as disconnected. On loss the run
                // is paused and false is returned, which makes DownloadItems return false.
                if (!this.CheckForInternetConnection())
                {
                  this.m_Pause = true;
                  this.m_isCompleterUser = false;
                  this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ConnectionLoss;
                  connected = false;
                  return connected;
                }
              }
            }
            catch (Exception ex1)
            {
              // Any failure inside a folder reconnects with a new client, up to 3 attempts. If
              // none succeeds, the user is given up with GeneralError.
              int retryCount = 0;
              bool isClientReistablished = false;
              this.m_logObj.LogError("Download", "mailDownload", ex1);
              while (retryCount < 3)
              {
                try
                {
                  imap.Dispose();
                  imap = this.createImapInstance(m_ConsumerKey, m_ConsumerSecretKey, p_user);
                  isClientReistablished = true;
                  // Steps i back once so the loop retries the same folder after reconnecting.
                  // lastRetriedFolder allows that only once per folder. If folder 4 fails, i
                  // becomes 3 and the loop increments back to 4. If folder 4 fails again, i stays
                  // at 4 and the loop moves on to 5.
                  if (lastRetriedFolder != i)
                  {
                    lastRetriedFolder = i;
                    i = i - 1;
                  }
                  break;
                }
                catch (Exception ex2)
                {
                  ++retryCount;
                  this.m_logObj.LogError("Download", "mailDownload", " => while re-logging to session", ex2);
                }
              }
              if (isClientReistablished)
              {
                continue;
              }
              else
              {
                connected = false;
                this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.GeneralError;
                return connected;
              }
            }
          }
          // Server deletion waits until every folder is done, so a paused run never deletes mail
          // from a folder it has not finished. m_UIDlist is cleared afterwards even if a move
          // failed, since DeleteMails logs its own errors.
          if (!this.m_Pause)
          {
            if (this.m_UIDlist != null && m_UIDlist.Count > 0)
            {
              DeleteMails(imap, m_UIDlist);
              m_UIDlist.Clear();
            }
            imap.Close();
            connected = true;
          }
        }
        else
        {
          this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
          connected = false;
        }
      }
      catch (Exception ex)
      {
        this.m_logObj.LogError("Download", "mailDownload", ex);
        this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.GeneralError;
        connected = false;
      }
      finally
      {
        if(!m_Pause)
          lstfolder = null;
      }
      return connected;
    }

    /// <summary>
    /// Opens an SSL IMAP session to Gmail and logs in with an XOAUTH key made for p_user. It makes
    /// up to 10 attempts. A failed login waits 1.5 seconds; a failed connect waits 1 second and
    /// reconnects on a new client. When the 10th failure mentions "Invalid credential",
    /// LastErrorCode becomes InvalidUserNameOrPassword. The client is returned whether or not login
    /// succeeded.
    /// </summary>
    private Limilabs.Client.IMAP.Imap createImapInstance(string p_ConsumerKey, string p_ConsumerSecretKey, string p_user)
    {
      Limilabs.Client.Authentication.Google.Gmail2LeggedOAuth l2LeggedOAuth = null;
      string xoauthkeyforimap = string.Empty;
      Limilabs.Client.IMAP.Imap imap = new Limilabs.Client.IMAP.Imap();
      try
      {
        l2LeggedOAuth = new Limilabs.Client.Authentication.Google.Gmail2LeggedOAuth(m_ConsumerKey, m_ConsumerSecretKey);
        // TimeSpan(1, 0, 0, 0, 0) is one day, so a server reply is waited on for up to 24 hours.
        imap.ReceiveTimeout = new TimeSpan(1, 0, 0, 0, 0);
        int retryCount = 0;
        try
        {
          while (retryCount < 10)
          {
            try
            {
              if (!imap.Connected)
              {
                // A connection that survived a failed login is reused for the next attempt.
                imap.ConnectSSL("imap.gmail.com");
              }
              try
              {
                xoauthkeyforimap = l2LeggedOAuth.GetXOAuthKeyForImap(p_user);
                imap.LoginOAUTH(xoauthkeyforimap);
                break;
              }
              catch (Exception ex)
              {
                System.Threading.Thread.Sleep(1500);
                ++retryCount;
                m_logObj.LogError("Download", "createImapInstance", ex);
                if (retryCount == 10 && ex.ToString().Contains("Invalid credential"))
                {
                  m_logObj.LogError("Download", "createImapInstance", ex);
                  this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.InvalidUserNameOrPassword;
                }
              }
            }
            catch (Exception ex)
            {
              ++retryCount;
              this.m_logObj.LogError("Download", "createImapInstance", ex);
              System.Threading.Thread.Sleep(1000);
              if (!imap.Connected)
              {
                imap.Dispose();
                imap = new Limilabs.Client.IMAP.Imap();
                // If this reconnect throws, the exception leaves the retry loop through the outer
                // catch, and no further attempts are made.
                imap.ConnectSSL("imap.gmail.com");
              }
              // Connection loss pauses the run, but the remaining attempts still go ahead.
              if (!this.CheckForInternetConnection())
              {
                this.m_Pause = true;
                this.m_isCompleterUser = false;
                this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ConnectionLoss;
              }
              if (retryCount == 10 && ex.ToString().Contains("Invalid credential"))
              {
                m_logObj.LogError("Download", "createImapInstance", ex);
                this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.InvalidUserNameOrPassword;
              }
            }
          }
        }
        catch (Exception ex)
        {
          this.m_logObj.LogError("Download", "createImapInstance", ex);
        }
      }
      catch (Exception ex)
      {
        this.m_logObj.LogError("Download", "createImapInstance", ex);
      }
      return imap;
    }

    /// <summary>
    /// Debug helper that logs each folder with its index and whether it can be selected.
    /// </summary>
    private void DisplayFolderNames(List<Limilabs.Client.IMAP.FolderInfo> f_FolderListobj)
    {
      int i = 0;
      try
      {
        foreach (Limilabs.Client.IMAP.FolderInfo folder in f_FolderListobj)
        {
          this.m_logObj.LogError("Download", "DisplayFolderNames", "_____Folder Name_____________ =>" + i++ + "=>" + folder.Name);
          if (folder.CanSelect)
          {
            this.m_logObj.LogError("Download", "DisplayFolderNames", "Folder Name =>" + folder.Name + "=> can select");
          }
        }
      }
      catch (Exception ex)
      {
        this.m_logObj.LogError("Download", "DisplayFolderNames", ex);
      }
    }

    /// <summary>
    /// Replaces each character that is invalid in a file name with '_', e.g. "a:b?.txt" becomes
    /// "a_b_.txt". A null name is logged and returned as null.
    /// </summary>
    public string RemoveInvalidCharsFromFileName(string filename)
    {
      string sanitisedNameSingleCharacter = filename;
      try
      {
        char[] invalidFileNameChars;
        invalidFileNameChars = Path.GetInvalidFileNameChars();
        foreach (char invalidChar in invalidFileNameChars)
        {
          sanitisedNameSingleCharacter = sanitisedNameSingleCharacter.Replace(invalidChar, '_');
        }
      }
      catch (Exception ex)
      {
        this.m_logObj.LogError("Download", "RemoveInvalidCharsFromFileName", ex);
      }
      return sanitisedNameSingleCharacter;
    }

    /// <summary>
    /// Saves the listed messages of one selected folder as .eml files and raises OnMailDownload for
    /// each. UIDs already in m_MailIdList are skipped, so a resumed folder continues where it
    /// stopped. The folder is marked done, and its saved UIDs queued for deletion, only when the
    /// loop ends without a pause.
    /// </summary>
    private void IteratratingMail(string p_strUserName, string f_Path, Limilabs.Client.IMAP.Imap P_ImapUser, List<long> f_uids, Limilabs.Client.IMAP.FolderInfo p_FolderObj, string p_FodlerId, ref int p_mailDemoCount, bool p_isDeleteMailFromServer, string p_LoginKey)
    {
      List<long> ltempUidList = new List<long>();
      int lastRetriedIndex = -1;
      try
      {
        this.m_logObj.LogError("Download", "IteratratingMail", "Selected folder => " + p_FolderObj.Name + " => No.of mails =>" + f_uids.Count);
        string strFolderName = p_FolderObj.Name;
        if (strFolderName.Contains("/"))
        {
          strFolderName = strFolderName.Replace("/", "\\");
        }
        for (int i = 0; i < f_uids.Count; i++)
        {
          long uid = f_uids[i];
          string _tmail = "";
          string uniqueID = "";
          try
          {
            if (this.CheckForInternetConnection())
            {
              if (!this.m_Pause)
              {
                if (!this.m_MailIdList.Contains(uid))
                {
                  // The counter is a field passed by reference, so the demo limit counts mail
                  // across all folders and users of this instance.
                  if (isDemoConstraint && p_mailDemoCount >= m_MailDemoCnt)
                  {
                    break;
                  }

                  _tmail = P_ImapUser.GetMessageByUID(uid);
                  Limilabs.Mail.IMail mail = new Limilabs.Mail.MailBuilder().CreateFromEml(_tmail);

                  // The same GUID names the file and serves as the mail's item ID, so file and
                  // item stay paired.
                  uniqueID = Guid.NewGuid().ToString();
                  f_Path = m_CredentailParmsObj.DestPath + @"\" + uniqueID + ".eml";

                  while (File.Exists(f_Path))
                  {
                    f_Path = m_CredentailParmsObj.TempPath + @"\" + new Guid() + ".eml";
                  }

                  mail.Save(f_Path);

                  TORTEZA.SysMessagingItems.MailID objMail_ID = new TORTEZA.SysMessagingItems.MailID(m_ReaderID, p_strUserName, p_FodlerId, uniqueID);
                  string strMailFolderPath = this.m_Domain + "\\" + p_strUserName + "\\" + strFolderName;

                  // MailHeaderPropertiesMapping fills the manipulator's shared m_objMail. That
                  // object is then taken for this message and replaced with a new Mail, so mapping
                  // the next message cannot change the one already handed to the event.
                  m_objMailManipulator.m_objMail.m_objMailID = objMail_ID;
                  m_objMailManipulator.MailHeaderPropertiesMapping(f_Path, strMailFolderPath, m_DestPath, null);
                  m_objMailManipulator.m_objMail.m_strEMLFilePath = f_Path;
                  m_objMailManipulator.m_objMail.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Mail;
                  TORTEZA.SysMessagingItems.Mail objMail = m_objMailManipulator.m_objMail;
                  objMail.m_strEMLFilePath = f_Path;
                  objMail.m_strFolderPath = m_Domain + "\\" + p_strUserName + "\\" + strFolderName;
                  objMail.m_objMail_ID = objMail_ID;
                  m_objMailManipulator.m_objMail = null;
                  m_objMailManipulator.m_objMail = new TORTEZA.SysMessagingItems.Mail();
                  // Counting, marking the UID done and queuing it for deletion all happen only
                  // when a handler is attached.
                  if (OnMailDownload != null)
                  {
                    objMail.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Mail;
                    OnMailDownload(objMail, p_FodlerId, uniqueID, f_Path);
                    p_mailDemoCount = p_mailDemoCount + 1;
                    m_MailIdList.Add(uid);
                    // Only messages passed to the handler are queued, so server deletion removes
                    // only messages that were saved and reported.
                    if (p_isDeleteMailFromServer)
                    {
                      ltempUidList.Add(uid);
                    }
                  }
                  this.m_logObj.LogError("Download", "IteratratingMail", "After  mail object event raise");
                }
                else
                {
                  continue;
                }
              }
              else
              {
                this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
                break;
              }
            }
            else
            {
              if (!this.CheckForInternetConnection())
              {
                this.m_Pause = true;
                this.m_isCompleterUser = false;
                this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ConnectionLoss;
                return;
              }
            }
          }
          catch (Exception ex2)
          {
            // A failure on one message reconnects, reselects the folder and retries, with up to 10
            // reconnect attempts. The same message is retried once: i is stepped back only the
            // first time a given index fails, and a second failure moves on to the next UID.
            this.m_logObj.LogError("Download", "IteratratingMail", "Iterating IDs", ex2);
            int retryCount = 0;
            while (retryCount < 10)
            {
              try
              {
                P_ImapUser.Dispose();
                Limilabs.Client.IMAP.Imap l_imapClient = this.createImapInstance(m_ConsumerKey, m_ConsumerSecretKey, p_strUserName);
                P_ImapUser = l_imapClient;
                P_ImapUser.Select(p_FolderObj);
                if (lastRetriedIndex != i)
                {
                  lastRetriedIndex = i;
                  i--;
                }
                break;
              }
              catch (Exception ex)
              {
                ++retryCount;
                this.m_logObj.LogError("Download", "IteratratingMail", "Iterating IDs => while re-logging to session", ex);
              }
            }
          }
          finally
          {
            _tmail = "";
            uniqueID = "";
            f_Path = "";
          }
        }

        // On pause the folder stays unfinished and m_MailIdList keeps its UIDs, so the resumed run
        // skips what was already saved.
        if (!m_Pause)
        {
          this.m_FolderIdList.Add(p_FolderObj.Name);
          if (ltempUidList != null && ltempUidList.Count > 0)
          {
            this.m_UIDlist.Add(p_FolderObj, ltempUidList);
          }
          this.m_MailIdList.Clear();
        }
      }
      catch (Exception ex)
      {
        this.m_logObj.LogError("Download", "IteratratingMail", ex);
      }
    }

    private TORTEZA.SysMessagingItems.Mail createMailInstance(Limilabs.Mail.IMail mail)
    {
      TORTEZA.SysMessagingItems.Mail objMail = null;
      return objMail;
    }

    /// <summary>
    /// For each folder, moves the queued UIDs to Gmail's Trash and deletes them there. MoveByUID
    /// returns the messages' UIDs inside Trash, which differ from the source UIDs, so those are the
    /// ones deleted after selecting Trash. An error stops the remaining folders and is logged.
    /// </summary>
    private void DeleteMails(Limilabs.Client.IMAP.Imap p_imapClient, Hashtable p_uidlist)
    {
      List<long> uidlist = null;
      try
      {
        foreach (DictionaryEntry item in p_uidlist)
        {
          Limilabs.Client.IMAP.FolderInfo folder = (Limilabs.Client.IMAP.FolderInfo)item.Key;
          uidlist = (List<long>)p_uidlist[folder];

          p_imapClient.Select(folder);
          List<long> trash_uids = new List<long>();
          trash_uids = p_imapClient.MoveByUID(uidlist, "[Gmail]/Trash");
          p_imapClient.Select("[Gmail]/Trash");
          p_imapClient.DeleteMessageByUID(trash_uids);
        }
      }
      catch (Exception ex)
      {
        m_logObj.LogError("Download", "DeleteMails", ex);
      }
    }

    private bool CalendarDownload()
    {
      return true;
    }

    /// <summary>
    /// Reads one user's contacts through the Contacts API, page by page, writes each as a .vcf file
    /// and raises OnMailDownload. The user name is the part before '@', so "sales@corp" gives
    /// "sales". A user without '@' throws inside the try, and no contacts are read.
    /// </summary>
    private void contactDownload(string p_user, string p_MailBoxID, int p_ContDemoCnt, ref int p_ContIndex)
    {
      string strFolderName = "Contacts";
      int atIndex;
      string strUserName = "";
      if (!m_Pause)
      {
        try
        {
          if (!string.IsNullOrEmpty(p_user))
          {
            atIndex = p_user.IndexOf("@");
            strUserName = p_user.Substring(0, atIndex);
          }
          if (!string.IsNullOrEmpty(strUserName))
          {
            Google.GData.Client.RequestSettings settings = new Google.GData.Client.RequestSettings("exampleCo-exampleApp-1", m_CredentailParmsObj.ConsumerKey, m_CredentailParmsObj.ConsumerSecretKey, strUserName, m_CredentailParmsObj.Domain);
            Google.Contacts.ContactsRequest contactsRequest = new Google.Contacts.ContactsRequest(settings);
            Google.GData.Client.Feed<Google.Contacts.Contact> contactFeed = contactsRequest.GetContacts();
            TORTEZA.SysMessagingItems.FolderID objFolderID = new TORTEZA.SysMessagingItems.FolderID(m_ReaderID, p_MailBoxID, Guid.NewGuid().ToString(), TORTEZA.SysMessagingItems.FolderType.Contact);
            TORTEZA.SysMessagingItems.Folder objFolder = new TORTEZA.SysMessagingItems.Folder(objFolderID, p_user, p_MailBoxID, strFolderName);
            objFolder.m_FolderType = TORTEZA.SysMessagingItems.FolderType.Contact;
            objFolder.m_folderPath = strFolderName;
            if (OnFolderDownLoad != null)
            {
              OnFolderDownLoad(objFolder);
            }
            m_logObj.LogError("Download", "mailDownload", "User Name=>" + p_user + "No.of Conatct=>" + contactFeed.AtomFeed.Entries.Count);
            // Each pass handles one page. NextChunk fetches the next page, and a missing NextChunk
            // or a pause ends the loop.
            while (contactFeed != null)
            {
              if (isDemoConstraint && p_ContIndex >= m_ContDemoCnt)
              {
                break;
              }
              if (CheckForInternetConnection())
              {
                if (!m_Pause)
                {
                  foreach (Google.Contacts.Contact contact in contactFeed.Entries)
                  {
                    if (!m_Pause)
                    {
                      // Contact IDs share m_MailIdList with mail UIDs, so contacts done before a
                      // pause are skipped on resume.
                      if (!m_MailIdList.Contains(contact.Id))
                      {
                        TORTEZA.SysMessagingItems.ContactItem objContactItem = new TORTEZA.SysMessagingItems.ContactItem();
                        string uniqueID = Guid.NewGuid().ToString();
                        if (contact.Name != null)
                        {
                          Google.GData.Extensions.Name contactName = contact.Name;
                          if (!string.IsNullOrEmpty(contactName.FullName))
                          {
                            objContactItem.FullName = contactName.FullName;
                          }
                          if (!string.IsNullOrEmpty(contactName.GivenName))
                          {
                            objContactItem.FirstName = contactName.GivenName;
                          }
                          if (!string.IsNullOrEmpty(contactName.AdditionalName))
                          {
                            objContactItem.MiddleName = contactName.AdditionalName;
                          }
                          if (!string.IsNullOrEmpty(contactName.FamilyName))
                          {
                            objContactItem.LastName = contactName.FamilyName;
                          }
                          if (!string.IsNullOrEmpty(contactName.NamePrefix))
                          {
                            objContactItem.Title = contactName.NamePrefix;
                          }
                          // Prefix and suffix both go into Title, joined by ';', so "Dr" and "Jr"
                          // give "Dr;Jr".
                          if (!string.IsNullOrEmpty(contactName.NameSuffix))
                          {
                            if (string.IsNullOrEmpty(objContactItem.Title))
                            {
                              objContactItem.Title = contactName.NameSuffix;
                            }
                            else
                            {
                              objContactItem.Title = objContactItem.Title + ";" + contactName.NameSuffix;
                            }
                          }
                        }
                        if (contact.Organizations.Count > 0)
                        {
                          objContactItem.CompanyName = contact.Organizations[0].Name;
                          objContactItem.JobTitle = contact.Organizations[0].Title;
                        }
                        // Without a primary address, the first listed address is used. With none
                        // at all, the exception is swallowed and Email1Address stays unset.
                        try
                        {
                          if (contact.PrimaryEmail != null)
                          {
                            objContactItem.Email1Address = contact.PrimaryEmail.Address;
                          }
                          else
                          {
                            objContactItem.Email1Address = contact.Emails[0].Address;
                          }
                        }
                        catch
                        {
                        }
                        if (contact.IMs.Count > 0)
                        {
                          objContactItem.IMAddress = contact.IMs[0].Address;
                        }
                        // Each phone type fills its own field, and a later number of the same type
                        // overwrites an earlier one. Work and company_main numbers both land in
                        // BusinessTelephoneNumber, so whichever comes last wins.
                        foreach (Google.GData.Extensions.PhoneNumber phone in contact.Phonenumbers)
                        {
                          try
                          {
                            if (phone.IsType("http://schemas.google.com/g/2005#home"))
                            {
                              objContactItem.HomeTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#work"))
                            {
                              objContactItem.BusinessTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#mobile"))
                            {
                              objContactItem.MobileTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#home_fax"))
                            {
                              objContactItem.HomeFaxNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#work_fax"))
                            {
                              objContactItem.BusinessFaxNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#pager"))
                            {
                              objContactItem.PagerNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#other"))
                            {
                              objContactItem.OtherTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#other_fax"))
                            {
                              objContactItem.OtherFaxNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#assistant"))
                            {
                              objContactItem.AssistantTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#callback"))
                            {
                              objContactItem.CallbackTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#car"))
                            {
                              objContactItem.CarTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#company_main"))
                            {
                              objContactItem.BusinessTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#isdn"))
                            {
                              objContactItem.ISDNNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#main"))
                            {
                              objContactItem.PrimaryTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#radio"))
                            {
                              objContactItem.RadioTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#tty_tdd"))
                            {
                              objContactItem.TTYTDDTelephoneNumber = phone.Value;
                            }
                            if (phone.IsType("http://schemas.google.com/g/2005#telex"))
                            {
                              objContactItem.TelexNumber = phone.Value;
                            }
                          }
                          catch (Exception ex)
                          {
                            m_logObj.LogError("Download", "mailDownload", ex);
                          }
                        }
                        objContactItem.NickName = contact.ContactEntry.Nickname;
                        objContactItem.Body = contact.Content;
                        foreach (Google.GData.Contacts.Website website in contact.ContactEntry.Websites)
                        {
                          try
                          {
                            if (website.Rel.Contains("home") || website.Rel.Contains("home-page"))
                            {
                              objContactItem.PersonalHomePage = website.Href;
                            }
                            if (website.Rel.Contains("work"))
                            {
                              objContactItem.BusinessHomePage = website.Href;
                            }
                          }
                          catch (Exception ex)
                          {
                            m_logObj.LogError("Download", "mailDownload", ex);
                          }
                        }
                        foreach (Google.GData.Extensions.StructuredPostalAddress address in contact.PostalAddresses)
                        {
                          try
                          {
                            // Work is tested before home, so a rel containing both counts as work.
                            // Anything else is stored as the other address.
                            if (address.Rel.Contains("work"))
                            {
                              objContactItem.BusinessAddressStreet = address.Street;
                              objContactItem.BusinessAddressState = address.Region;
                              objContactItem.BusinessAddressCity = address.City;
                              objContactItem.BusinessAddressCountry = address.Country;
                              objContactItem.BusinessAddressPostalCode = address.Postcode;
                              objContactItem.BusinessAddressPostOfficeBox = address.Pobox;
                            }
                            else if (address.Rel.Contains("home"))
                            {
                              objContactItem.HomeAddressStreet = address.Street;
                              objContactItem.HomeAddressState = address.Region;
                              objContactItem.HomeAddressCity = address.City;
                              objContactItem.HomeAddressCountry = address.Country;
                              objContactItem.HomeAddressPostalCode = address.Postcode;
                              objContactItem.HomeAddressPostOfficeBox = address.Pobox;
                            }
                            else
                            {
                              objContactItem.OtherAddressStreet = address.Street;
                              objContactItem.OtherAddressState = address.Region;
                              objContactItem.OtherAddressCity = address.City;
                              objContactItem.OtherAddressCountry = address.Country;
                              objContactItem.OtherAddressPostalCode = address.Postcode;
                              objContactItem.OtherAddressPostOfficeBox = address.Pobox;
                            }
                          }
                          catch (Exception ex)
                          {
                            m_logObj.LogError("Download", "mailDownload", ex);
                          }
                        }
                        if (contact.ContactEntry.Relations.Count > 0)
                        {
                          foreach (Google.GData.Contacts.Relation relation in contact.ContactEntry.Relations)
                          {
                            try
                            {
                              if (relation.Rel.Contains("spouse"))
                              {
                                objContactItem.Spouse = relation.Value;
                              }
                              if (relation.Rel.Contains("assistant"))
                              {
                                objContactItem.AssistantName = relation.Value;
                              }
                              if (relation.Rel.Contains("manager"))
                              {
                                objContactItem.ManagerName = relation.Value;
                              }
                              // Children are joined with ',' in the order listed.
                              if (relation.Rel.Contains("child"))
                              {
                                if (string.IsNullOrEmpty(objContactItem.Children.ToString()))
                                {
                                  objContactItem.Children = relation.Value;
                                }
                                else
                                {
                                  objContactItem.Children = objContactItem.Children + "," + relation.Value;
                                }
                              }
                              if (relation.Rel.Contains("referred-by"))
                              {
                                objContactItem.ReferredBy = relation.Value;
                              }
                            }
                            catch (Exception ex)
                            {
                              m_logObj.LogError("Download", "mailDownload", ex);
                            }
                          }
                        }
                        // The GUID is redrawn until no file of that name exists. The final value
                        // also serves as the contact's item ID.
                        string strFilePath = m_DestPath + "\\" + uniqueID + ".vcf";
                        while (File.Exists(strFilePath))
                        {
                          uniqueID = Guid.NewGuid().ToString();
                          strFilePath = m_DestPath + "\\" + uniqueID + ".vcf";
                        }
                        TORTEZA.SysMessagingItems.ContactID objContactID = new TORTEZA.SysMessagingItems.ContactID(m_ReaderID, p_MailBoxID, objFolderID.m_strFolderID, uniqueID);
                        // VCardPath is set only when the file was written, but the event still
                        // fires with the path either way.
                        bool bVcardCreated = createVcard(objContactItem, strFilePath);
                        if (bVcardCreated)
                        {
                          objContactItem.VCardPath = strFilePath;
                        }
                        objContactItem.Contact_ID = objContactID;
                        if (OnMailDownload != null)
                        {
                          objContactItem.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Contact;
                          OnMailDownload(objContactItem, objFolderID.m_strFolderID, uniqueID, strFilePath);
                          // The demo counter counts only contacts passed to a handler.
                          p_ContIndex = p_ContIndex + 1;
                        }
                        m_MailIdList.Add(contact.Id);
                      }
                    }
                    else
                    {
                      LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
                      break;
                    }
                  }
                  // Fetches the next page only while not paused. The last page or a pause leaves
                  // through the break below.
                  if (!m_Pause && contactFeed.AtomFeed.NextChunk != null)
                  {
                    Google.GData.Contacts.ContactsQuery nextQuery = new Google.GData.Contacts.ContactsQuery(contactFeed.AtomFeed.NextChunk);
                    contactFeed = contactsRequest.Get<Google.Contacts.Contact>(nextQuery);
                    continue;
                  }
                  break;
                }
                // Reached when the run was paused before this page started.
                LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
                break;
              }
              // Reached when the connectivity check failed, so the run pauses and reports
              // ConnectionLoss.
              m_Pause = true;
              m_isCompleterUser = false;
              LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ConnectionLoss;
              break;
            }
          }
        }
        catch (Exception ex)
        {
          m_logObj.LogError("Download", "mailDownload", ex);
        }
      }
      else
      {
        LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
      }
    }
  
    /// <summary>
    /// Writes a vCard 2.1 file from the contact fields that are set. Returns false only when an
    /// exception escapes the body. While paused, nothing is written and true is returned.
    /// </summary>
    private bool createVcard(TORTEZA.SysMessagingItems.ContactItem p_ContactItemObj, string p_FilePath)
    {
      string sBody = "";
      string sField = "";
      string sEmailId = "";
      if (!m_Pause)
      {
        try
        {
          sBody += "BEGIN:VCARD";
          sBody += Environment.NewLine + "VERSION:2.1";
          // The N line is written only when last, first and middle names are all present, as
          // Last;First;Middle. Title is appended as a fourth part when set.
          if (!string.IsNullOrEmpty(p_ContactItemObj.LastName) && !string.IsNullOrEmpty(p_ContactItemObj.FirstName) && !string.IsNullOrEmpty(p_ContactItemObj.MiddleName))
          {
            try
            {
              sField = p_ContactItemObj.LastName.TrimEnd('\0') + ";" + p_ContactItemObj.FirstName.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.MiddleName.ToString().TrimEnd('\0');
              if ((p_ContactItemObj.Title.ToString() != ""))
              {
                sField = sField + ";" + p_ContactItemObj.Title.ToString().TrimEnd('\0');
              }
              sBody = sBody + Environment.NewLine + "N;ENCODING=QUOTED-PRINTABLE:" + sField;
            }
            catch (Exception ex)
            {
              m_logObj.LogError("Download", "createVcard", ex);
            }
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.FirstName))
          {
            UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
            sField = p_ContactItemObj.FirstName.ToString().TrimEnd('\0');
            sEmailId = sField;
            sBody = sBody + Environment.NewLine + "FN;ENCODING=QUOTED-PRINTABLE:" + unicodeEncoding.GetString(unicodeEncoding.GetBytes(sField));
          }
          if (!string.IsNullOrEmpty((p_ContactItemObj.Gender).ToString()))
          {
            sField = (p_ContactItemObj.Gender).ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "X-WAB-GENDER:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.Companies))
          {
            sField = p_ContactItemObj.Companies.ToString().TrimEnd('\0');
            if ((p_ContactItemObj.Department.ToString() != ""))
            {
              sField = sField + ";" + p_ContactItemObj.Department.ToString().TrimEnd('\0');
            }
            sBody = sBody + Environment.NewLine + "ORG;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.JobTitle))
          {
            sField = p_ContactItemObj.JobTitle.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TITLE;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessTelephoneNumber))
          {
            sField = p_ContactItemObj.BusinessTelephoneNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;WORK;VOICE;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.HomeTelephoneNumber))
          {
            sField = p_ContactItemObj.HomeTelephoneNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;HOME;VOICE;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.HomeFaxNumber))
          {
            sField = p_ContactItemObj.HomeFaxNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;HOME;FAX;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.CompanyName))
          {
            sField = p_ContactItemObj.CompanyName.TrimEnd('\0');
            if (!string.IsNullOrEmpty(p_ContactItemObj.Department))
            {
              sField = sField + ";" + p_ContactItemObj.Department.TrimEnd('\0');
            }
            sBody = sBody + Environment.NewLine + "ORG;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          // The work address is written when any part is set. Parts go in this order: PO box, an
          // empty extended-address slot, street, city, state, postal code, country, then
          // BusinessAddress. Missing parts stay empty, so only a city gives ";;;Springfield;;;;;".
          if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressPostOfficeBox) || !string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressStreet) || !string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressCity) || !string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressState) || !string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressPostalCode) || !string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressCountry))
          {
            if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressPostOfficeBox))
            {
              sField = p_ContactItemObj.BusinessAddressPostOfficeBox.TrimEnd('\0') + ";" + ";";
            }
            else
            {
              sField = ";" + ";";
            }
            if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressStreet))
            {
              sField = sField + p_ContactItemObj.BusinessAddressStreet.TrimEnd('\0') + ";";
            }
            else
            {
              sField = sField + ";";
            }
            if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressCity))
            {
              sField = sField + p_ContactItemObj.BusinessAddressCity.TrimEnd('\0') + ";";
            }
            else
            {
              sField = sField + ";";
            }
            if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressState))
            {
              sField = sField + p_ContactItemObj.BusinessAddressState.TrimEnd('\0') + ";";
            }
            else
            {
              sField = sField + ";";
            }
            if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressPostalCode))
            {
              sField = sField + p_ContactItemObj.BusinessAddressPostalCode.TrimEnd('\0') + ";";
            }
            else
            {
              sField = sField + ";";
            }
            if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressCountry))
            {
              sField = sField + p_ContactItemObj.BusinessAddressCountry.TrimEnd('\0') + ";";
            }
            else
            {
              sField = sField + ";";
            }
            if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddress))
            {
              sField = sField + p_ContactItemObj.BusinessAddress.TrimEnd('\0') + ";";
            }
            else
            {
              sField = sField + ";";
            }
            sBody = sBody + Environment.NewLine + "ADR;WORK;PREF;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.MobileTelephoneNumber))
          {
            sField = p_ContactItemObj.MobileTelephoneNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;CELL;VOICE;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessFaxNumber))
          {
            sField = p_ContactItemObj.BusinessFaxNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;WORK;FAX;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.PagerNumber))
          {
            sField = p_ContactItemObj.PagerNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;PAGER;VOICE;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.OtherTelephoneNumber))
          {
            sField = p_ContactItemObj.OtherTelephoneNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;VOICE;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.OtherFaxNumber))
          {
            sField = p_ContactItemObj.OtherFaxNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;FAX;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.AssistantTelephoneNumber))
          {
            sField = p_ContactItemObj.AssistantTelephoneNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "X-MS-TEL;VOICE;ASSISTANT;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.CallbackTelephoneNumber))
          {
            sField = p_ContactItemObj.CallbackTelephoneNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "X-MS-TEL;VOICE;CALLBACK;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.CarTelephoneNumber))
          {
            sField = p_ContactItemObj.CarTelephoneNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;CAR;VOICE;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.ISDNNumber))
          {
            sField = p_ContactItemObj.ISDNNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;ISDN;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.PrimaryTelephoneNumber))
          {
            sField = p_ContactItemObj.PrimaryTelephoneNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "TEL;PREF;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.RadioTelephoneNumber))
          {
            sField = p_ContactItemObj.RadioTelephoneNumber.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "X-MS-TEL;VOICE;RADIO;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.TTYTDDTelephoneNumber))
          {
            sField = p_ContactItemObj.TTYTDDTelephoneNumber.TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "X-MS-TEL;TTYTDD;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          // The home address is written only when PO box, street, city, country and postal code
          // are all set; state is not required.
          if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddressPostOfficeBox) && !string.IsNullOrEmpty(p_ContactItemObj.HomeAddressStreet) && !string.IsNullOrEmpty(p_ContactItemObj.HomeAddressCity) && !string.IsNullOrEmpty(p_ContactItemObj.HomeAddressCountry) && !string.IsNullOrEmpty(p_ContactItemObj.HomeAddressPostalCode))
          {
            sField = p_ContactItemObj.HomeAddressPostOfficeBox.ToString().TrimEnd('\0') + ";" + ";" + p_ContactItemObj.HomeAddressStreet.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.HomeAddressCity.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.HomeAddressState.TrimEnd('\0') + ";" + p_ContactItemObj.HomeAddressPostalCode.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.HomeAddressCountry.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "ADR;HOME;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressPostOfficeBox) && !string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressStreet) && !string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressCity) && !string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressCountry) && !string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressPostalCode))
          {
            sField = p_ContactItemObj.BusinessAddressPostOfficeBox.ToString().TrimEnd('\0') + ";" + ";" + p_ContactItemObj.BusinessAddressStreet.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.BusinessAddressCity.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.BusinessAddressState.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.BusinessAddressPostalCode.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.BusinessAddressCountry.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "ADR;WORK;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddressPostOfficeBox) && !string.IsNullOrEmpty(p_ContactItemObj.OtherAddressCity) && !string.IsNullOrEmpty(p_ContactItemObj.OtherAddressState) && !string.IsNullOrEmpty(p_ContactItemObj.OtherAddressCountry) && !string.IsNullOrEmpty(p_ContactItemObj.OtherAddressPostalCode))
          {
            sField = p_ContactItemObj.OtherAddressPostOfficeBox.ToString().TrimEnd('\0') + ";" + ";" + p_ContactItemObj.OtherAddressCity.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.OtherAddressState.ToString().ToString().TrimEnd('\0') + ";;" + p_ContactItemObj.OtherAddressPostalCode.ToString().TrimEnd('\0') + ";" + p_ContactItemObj.OtherAddressCountry.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "ADR;POSTAL;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.PersonalHomePage))
          {
            sField = p_ContactItemObj.PersonalHomePage.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "URL;HOME;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessHomePage))
          {
            sField = p_ContactItemObj.BusinessHomePage.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "URL;WORK;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.Email1Address))
          {
            sField = p_ContactItemObj.Email1Address.ToString().TrimEnd('\0');
            sEmailId = p_ContactItemObj.Email1Address.ToString();
            sBody = sBody + Environment.NewLine + "EMAIL;PREF;INTERNET;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.IMAddress))
          {
            sField = p_ContactItemObj.IMAddress.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "X-MS-IMADDRESS:" + sField;
          }
          if (p_ContactItemObj.Birthday != DateTime.MaxValue && p_ContactItemObj.Birthday != DateTime.MinValue)
          {
            try
            {
              DateTime objDT = p_ContactItemObj.Birthday;
              // Month is zero-padded to two digits; year and day are written as they are.
              sBody = sBody + Environment.NewLine + "BDAY:" + objDT.Year + "-" + ((objDT.Month.ToString().Length == 2) ? (objDT.Month.ToString()) : ("0" + objDT.Month.ToString())) + "-" + objDT.Day;
            }
            catch (Exception)
            {
            }
          }
          if (p_ContactItemObj.Anniversary != DateTime.MaxValue && p_ContactItemObj.Anniversary != DateTime.MinValue)
          {
            try
            {
              DateTime objAnn = p_ContactItemObj.Anniversary;
              sBody = sBody + Environment.NewLine + "X-MS-ANNIVERSARY:" + objAnn.Year + "-" + ((objAnn.Month.ToString().Length == 2) ? (objAnn.Month.ToString()) : ("0" + objAnn.Month.ToString())) + "-" + objAnn.Day;
            }
            catch (Exception ex)
            {
              m_logObj.LogError("Download", "createVcard", ex);
            }
          }
          if (!string.IsNullOrEmpty(p_ContactItemObj.NickName))
          {
            sField = p_ContactItemObj.NickName.ToString().TrimEnd('\0');
            sBody = sBody + Environment.NewLine + "NICKNAME;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          // Line breaks become spaces so the note stays on one vCard line.
          if (!string.IsNullOrEmpty(p_ContactItemObj.Body))
          {
            sField = p_ContactItemObj.Body;
            sField = sField.Replace(Environment.NewLine, " ");
            sField = sField.Replace("\n", " ");
            sBody = sBody + Environment.NewLine + "NOTE;ENCODING=QUOTED-PRINTABLE:" + sField;
          }
          sBody = sBody + Environment.NewLine + "END:VCARD";
          sBody = sBody + Environment.NewLine;
          if (string.IsNullOrEmpty(sEmailId))
          {
            sEmailId = "UnknownName";
          }
          TORTEZA.SysMessagingItems.Folder objFolderinfo = new TORTEZA.SysMessagingItems.Folder();
          objFolderinfo.m_FolderType = TORTEZA.SysMessagingItems.FolderType.Contact;
          objFolderinfo.m_folderPath = "Contacts";
          objFolderinfo.m_strFolderName = "Contacts";
          char[] invalids = Path.GetInvalidPathChars();
          string file = p_FilePath;
          // The bytes come from Encoding.Default. BinaryWriter copies a byte array unchanged, so
          // its ASCII encoding has no effect on the file.
          FileStream oFileStream = File.Create(file);
          BinaryWriter objBW = new BinaryWriter(oFileStream, System.Text.Encoding.ASCII);
          objBW.Write(System.Text.Encoding.Default.GetBytes(sBody));
          objBW.Close();
          oFileStream.Close();
        }
        catch (Exception)
        {
          return false;
        }
      }
      else
      {
        this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
      }
      return true;
    }

    /// <summary>
    /// Lists one user's documents through the Documents List feed and saves each one. The query is
    /// tried up to 5 times, and each failure raises OnDocumentFailure. With no feed, the run pauses
    /// if the connection is lost. With a feed, every page is processed in order.
    /// </summary>
    public void downloaddocs(string p_User, string p_MailboxID)
    {
      Google.GData.Documents.DocumentsListQuery query;
      Google.GData.Documents.DocumentsFeed feed = null;
      query = new Google.GData.Documents.DocumentsListQuery();
      query.ShowFolders = true;
      // The requestor id in the URL makes the 2-legged OAuth consumer act as this user.
      query = new Google.GData.Documents.DocumentsListQuery("https://docs.google.com/feeds/default/private/full?xoauth_requestor_id=" + p_User);
      string destpath = string.Empty;
      string filename = string.Empty;

      if (!m_Pause)
      {
        try
        {
          Google.GData.Client.GOAuthRequestFactory requestFactory;
          requestFactory = new Google.GData.Client.GOAuthRequestFactory("writely", "exampleCo-exampleApp-1");
          requestFactory.ConsumerKey = m_ConsumerKey;
          requestFactory.ConsumerSecret = m_ConsumerSecretKey;
          this.m_serviceObj = new Google.GData.Documents.DocumentsService("exampleCo-exampleApp-1");
          this.m_serviceObj.RequestFactory = requestFactory;
          TORTEZA.SysMessagingItems.FolderID objFolderID_GoogleDocs;
          objFolderID_GoogleDocs = new TORTEZA.SysMessagingItems.FolderID(m_ReaderID, p_MailboxID, Guid.NewGuid().ToString());
          TORTEZA.SysMessagingItems.Folder objParentFolder_All = new TORTEZA.SysMessagingItems.Folder();
          objParentFolder_All.m_objFolderID = objFolderID_GoogleDocs;
          objParentFolder_All.m_parentFolderID = p_MailboxID;
          objParentFolder_All.m_strFolderName = "Documents";
          objParentFolder_All.m_strMailboxName = p_User;
          objParentFolder_All.m_objFolderID = objFolderID_GoogleDocs;
          objParentFolder_All.m_folderPath = "Documents";

          int retryCount;
          try
          {
            // Five tries in total, counting 0 to 4, with no wait between them.
            for (retryCount = 0; retryCount <= 4; retryCount++)
            {
              try
              {
                feed = m_serviceObj.Query(query);
                break;
              }
              catch (Exception)
              {
                if (OnDocumentFailure != null)
                {
                  this.OnDocumentFailure(p_User, "", "Google error Querying documents");
                }
              }
            }
          }
          catch (Exception)
          {
            if (OnDocumentFailure != null)
            {
              this.OnDocumentFailure(p_User, "", "Google error Querying documents");
            }
          }
          if (feed == null)
          {
            if (CheckForInternetConnection() == false)
            {
              m_Pause = true;
              this.m_isCompleterUser = false;
              this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ConnectionLoss;
              return;
            }
            feed = this.m_serviceObj.Query(query);
          }
          else
          {
            bool bFirstPass;
            bFirstPass = true;
            // bFirstPass makes a one-page feed go through once. When a fetched page is the last,
            // it is processed at once because the loop test then fails: with pages 1 to 3, pass
            // one handles 1 and fetches 2, and pass two handles 2, fetches 3 and handles 3, then
            // the loop ends.
            while (feed.NextChunk != null || bFirstPass == true)
            {
              if (!this.m_Pause)
              {
                this.ProcessTheFeedForFindingDocuments(p_User, feed, objParentFolder_All, ref m_DocumentDemoCount);
                if (feed.NextChunk != null)
                {
                  feed = m_serviceObj.Query(new Google.GData.Documents.DocumentsListQuery(feed.NextChunk));
                  if (feed.NextChunk == null)
                  {
                    this.ProcessTheFeedForFindingDocuments(p_User, feed, objParentFolder_All, ref m_DocumentDemoCount);
                  }
                }
                bFirstPass = false;
              }
              else
              {
                this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
                break;
              }
            }
          }
        }
        catch (Exception ex)
        {
          this.m_logObj.LogError("Download", "downloaddocs", ex);
        }
      }
      else
      {
        this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
      }
    }

    /// <summary>
    /// Saves every document of one feed page that is neither a folder nor already in m_MailIdList,
    /// once per parent folder path, and raises OnMailDownload for it. A failure on one document
    /// raises OnDocumentFailure and moves on. That document is not marked done, so it is tried
    /// again on a later run.
    /// </summary>
    public void ProcessTheFeedForFindingDocuments(string p_user, Google.GData.Documents.DocumentsFeed objFeed, TORTEZA.SysMessagingItems.Folder p_FolderObj, ref int p_DocIndex)
    {
      string exportFormat;
      int iRetryCount = 0;
      bool blRateQoutaExceeded = false;
      TORTEZA.SysMessagingItems.DocumentItem objNewDocumentItem = null;
      TORTEZA.SysMessagingItems.DocumentID objNewDocumentID = null;
      m_DownloadFolder = m_DestPath;
      string destpath = string.Empty;
      string filename = string.Empty;
      if (!m_Pause)
      {
        try
        {
          this.m_logObj.LogError("Download", "ProcessTheFeedForFindingDocuments", "No.of Documents =>" + objFeed.Entries.Count);
          foreach (Google.GData.Documents.DocumentEntry entry in objFeed.Entries)
          {
            if (isDemoConstraint && p_DocIndex >= m_DocDemoCnt)
            {
              break;
            }
            if (!m_Pause)
            {

              if (!this.m_MailIdList.Contains(entry.Id))
              {
                destpath = string.Empty;
                filename = string.Empty;

                // The destination folder is created here if it does not exist.
                if (!System.IO.Directory.Exists(m_DestPath))
                {
                  System.IO.Directory.CreateDirectory(m_DestPath);
                }
                try
                {
                  if (entry.IsFolder)
                  {
                    Console.Write(entry.Title.Text);
                    continue;
                  }

                  // A fresh list per document, so paths from the previous entry do not carry over.
                  m_objParentFolders = new ArrayList();
                  FindParentFolders(entry, "");
                  // Export format depends on type. Native spreadsheets, presentations, PDFs,
                  // drawings and documents use their configured formats, and forms use
                  // SpreadsheetFormat. Anything else keeps the general ExportFormat unless its
                  // title extension says otherwise below.
                  exportFormat = m_CredentailParmsObj.ExportFormat;
                  bool bContinue = false;
                  if (entry.IsSpreadsheet)
                  {
                    exportFormat = m_CredentailParmsObj.DocumentTypeFormat.SpreadsheetFormat;
                    bContinue = true;
                  }
                  else if (entry.IsPresentation)
                  {
                    exportFormat = m_CredentailParmsObj.DocumentTypeFormat.PresentationFormat;
                    bContinue = true;
                  }
                  else if (entry.IsPDF)
                  {
                    exportFormat = m_CredentailParmsObj.DocumentTypeFormat.PDFFormat;
                    bContinue = true;
                  }
                  else if (entry.IsDrawing)
                  {
                    exportFormat = m_CredentailParmsObj.DocumentTypeFormat.DrawingFormat;
                    bContinue = true;
                  }
                  else if (entry.IsDocument)
                  {
                    
                    exportFormat = m_CredentailParmsObj.DocumentTypeFormat.DocFormat;
                    // If a document's title extension contains doc, txt or xls, that format
                    // overrides DocFormat. The checks run in that order, so the last match wins.
                    if (entry.Title.Text.Contains("."))
                    {
                      string strDocExtension = entry.Title.Text.Substring(entry.Title.Text.LastIndexOf(".") + 1);
                      if (strDocExtension.Contains("doc"))
                      {
                        exportFormat = "doc";
                      }
                      if (strDocExtension.Contains("txt"))
                      {
                        exportFormat = "txt";
                      }
                      if (strDocExtension.Contains("xls"))
                      {
                        exportFormat = "xls";
                      }
                    }
                    bContinue = true;
                  }
                  else if (!entry.IsFolder && entry.IsForm)
                  {
                    exportFormat = m_CredentailParmsObj.SpreadsheetFormat;
                    bContinue = true;
                  }
                  string strExt = "";
                  // For uploaded files, images use DrawingFormat and .ppt/.pps use
                  // PresentationFormat. strExt keeps the original extension so the file can be
                  // renamed back to it after download.
                  if (bContinue == false)
                  {
                    strExt = System.IO.Path.GetExtension(entry.Title.Text);
                    if (strExt == string.Empty)
                    {
                      strExt = "";
                    }
                    else
                    {
                      strExt = strExt.ToLower();
                      if (strExt == ".jpg" || strExt == ".png" || strExt == ".bmp" || strExt == ".jpeg" || strExt == ".gif" || strExt == ".tif" || strExt == ".tiff")
                      {
                        exportFormat = m_CredentailParmsObj.DrawingFormat;
                      }
                      if (strExt == ".ppt" || strExt == ".pps")
                      {
                        exportFormat = m_CredentailParmsObj.PresentationFormat;
                      }
                    }
                  }

                  if (!blRateQoutaExceeded)
                  {
                    // A document with no parent folder gets one pass and is saved straight into
                    // the download folder.
                    if (m_objParentFolders.Count == 0)
                    {
                      m_objParentFolders.Add("DummyParent");
                    }
                    foreach (string sParentFolder in m_objParentFolders)
                    {

                      // exportFormat is appended with '&', so the content URL is expected to carry
                      // a query string already.
                      string direct = entry.Content.Src.Content + "&exportFormat=" + exportFormat;
                      Uri url = new Uri(direct);
                      Stream strm = null;
                      // On a failed download the run pauses if offline. Otherwise it retries 3
                      // times, 3 seconds apart, then once more without waiting.
                      try
                      {
                        strm = null;
                        strm = this.m_serviceObj.Query(url);
                      }
                      catch
                      {
                        if (!CheckForInternetConnection())
                        {
                          m_Pause = true;
                          this.m_isCompleterUser = false;
                          this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ConnectionLoss;
                          return;
                        }
                        iRetryCount = 0;
                        while (iRetryCount < 3)
                        {
                          try
                          {
                            Thread.Sleep(3000);
                            strm = null;
                            strm = this.m_serviceObj.Query(url);
                            break;
                          }
                          catch (Exception)
                          {
                            if (strm == null)
                            {
                              iRetryCount++;
                            }
                          }
                        }
                        if (strm == null)
                        {
                          try
                          {
                            strm = this.m_serviceObj.Query(url);
                          }
                          catch (Exception ex)
                          {
                            this.m_logObj.LogError("Download", "ProcessTheFeedForFindingDocuments", ex);
                          }
                        }
                      }
                      // With no stream, this parent path is skipped and the caller is told. The
                      // document is still reported and marked done afterwards.
                      if (strm == null)
                      {
                        if (this.OnDocumentFailure != null)
                        {
                          this.OnDocumentFailure(p_user, entry.Title.Text, "=>Rivision Feed Comes Null");
                        }
                        continue;
                      }
                      // The file name is the title without its extension, cut to 240 characters,
                      // with invalid characters replaced by '_'.
                      filename = entry.Title.Text;
                      if (entry.Title.Text.Contains("."))
                      {
                        filename = System.IO.Path.GetFileNameWithoutExtension(entry.Title.Text);
                      }
                      if (filename.Length > 240)
                      {
                        filename = filename.Substring(0, 240);
                      }
                      char[] invalids = System.IO.Path.GetInvalidFileNameChars();
                      foreach (char invalid in invalids)
                      {
                        filename = filename.Replace(invalid, '_');
                      }
                      // Paths over 240 characters go into a LongFolderPath subfolder. If still too
                      // long, the name is cut to its first 50 characters plus "_LongFileName".
                      if (sParentFolder == "DummyParent" && m_objParentFolders.Count == 1)
                      {
                        // With no format chosen, the title's own extension, without the dot, is
                        // used.
                        if (exportFormat == null)
                        {
                          exportFormat = strExt.Replace(".", "");
                        }
                        destpath = m_DownloadFolder + "\\" + filename + "." + exportFormat;
                        if (destpath.Length > 240)
                        {
                          if (!System.IO.Directory.Exists(m_DownloadFolder + "\\" + "LongFolderPath"))
                          {
                            System.IO.Directory.CreateDirectory(m_DownloadFolder + "\\" + "LongFolderPath");
                          }
                          if ((m_DownloadFolder + "\\" + "LongFolderPath" + "\\" + filename + "." + exportFormat).ToString().Length > 240)
                          {
                            filename = filename.Substring(0, 50) + "_LongFileName";
                            destpath = m_DownloadFolder + "\\" + "LongFolderPath" + "\\" + filename + "." + exportFormat;
                          }
                          destpath = m_DownloadFolder + "\\" + "LongFolderPath" + "\\" + filename + "." + exportFormat;
                        }
                      }
                      else
                      {
                        if (sParentFolder.Length > 240)
                        {
                          if (!System.IO.Directory.Exists(m_DownloadFolder + "\\" + "LongFolderPath"))
                          {
                            System.IO.Directory.CreateDirectory(m_DownloadFolder  + "\\" + "LongFolderPath");
                          }
                          destpath = m_DownloadFolder + "\\" + "LongFolderPath" + "\\" + filename + "." + exportFormat;
                          if (destpath.Length > 240)
                          {
                            filename = filename.Substring(0, 50) + "_LongFileName";
                            destpath = m_DownloadFolder + "\\" + "LongFolderPath" + "\\" + filename + "." + exportFormat;
                          }
                        }
                        else
                        {
                          if (!System.IO.Directory.Exists(m_DownloadFolder + "\\"  + sParentFolder))
                          {
                            System.IO.Directory.CreateDirectory(m_DownloadFolder + "\\" + sParentFolder);
                          }
                          // sParentFolder already ends in a backslash from FindParentFolders, so
                          // no separator goes before the file name.
                          destpath = m_DownloadFolder + "\\" + sParentFolder + filename + "." + exportFormat;
                          if (destpath.Length > 240)
                          {
                            filename = filename.Substring(0, 50) + "_LongFileName";
                            destpath = m_DownloadFolder + "\\" + sParentFolder + filename + "." + exportFormat;
                          }
                        }
                      }
                      // Adds "(1)", "(2)" and so on when a file of that name already exists, so
                      // the existing file is kept.
                      destpath = this.GetFilePath(destpath, exportFormat);

                      // Copied in 8 KB chunks. A read error mid-copy is logged and the partial
                      // file is kept.
                      FileStream fileDocItem = new FileStream(destpath, FileMode.Create, FileAccess.Write);
                      int BytesRead;
                      const int BUFFER_SIZE = 8192;
                      Byte[] arrData = new Byte[BUFFER_SIZE];
                      BytesRead = 0;
                      if (strm != null)
                      {
                        BytesRead = strm.Read(arrData, 0, BUFFER_SIZE);
                      }
                      try
                      {
                        while (BytesRead > 0)
                        {
                          fileDocItem.Write(arrData, 0, BytesRead);
                          BytesRead = strm.Read(arrData, 0, BUFFER_SIZE);
                        }
                      }
                      catch (Exception ex)
                      {
                        m_logObj.LogError("Download", "ProcessTheFeedForFindingDocuments", ex);
                      }
                      strm.Close();
                      fileDocItem.Close();
                      // Renamed back to the uploaded file's own extension, with a "(n)" suffix if
                      // that name is taken. The creation time is set to the document's last update
                      // time.
                      if (strExt != "")
                      {
                        string newFile = this.getNewFileSequence(Path.ChangeExtension(destpath, strExt));
                        System.IO.File.Move(destpath, newFile);
                        System.IO.File.SetCreationTime(newFile, entry.Updated);
                        destpath = newFile;
                      }
                      else
                      {
                        System.IO.File.SetCreationTime(destpath, entry.Updated);
                      }
                    }


                    // One DocumentItem is reported per document even when it was saved under
                    // several parent paths. FilePath is the path from the last parent pass.
                    string strDocMessageID = System.Guid.NewGuid().ToString();
                    objNewDocumentID = new TORTEZA.SysMessagingItems.DocumentID();
                    objNewDocumentID.m_objFolderID = p_FolderObj.m_objFolderID;
                    objNewDocumentID.m_strDocumentID = strDocMessageID;
                    objNewDocumentID.m_strGenericID = strDocMessageID;
                    objNewDocumentItem = new TORTEZA.SysMessagingItems.DocumentItem();
                    objNewDocumentItem.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Document;
                    objNewDocumentItem.Doc_ID = objNewDocumentID;
                    // This fallback only affects the recorded file name.
                    if (exportFormat == null)
                    {
                      exportFormat = "pdf";
                    }
                    objNewDocumentItem.FileName = filename + "." + exportFormat;
                    objNewDocumentItem.FilePath = destpath;
                  }
                  else
                  {
                    if (m_objParentFolders.Count == 0)
                    {
                      m_objParentFolders.Add("DummyParent");
                    }
                    Google.GData.Documents.DocumentsListQuery qry = null;
                    try
                    {
                      qry = new Google.GData.Documents.DocumentsListQuery(entry.RevisionDocument);
                    }
                    catch (Exception ex)
                    {
                      this.m_logObj.LogError("Download", "ProcessTheFeedForFindingDocuments", ex);
                    }
                    m_serviceObj = new Google.GData.Documents.DocumentsService("exampleCo-exampleApp-1");
                    Google.GData.Documents.DocumentsFeed revFeed = m_serviceObj.Query(qry);
                    if (revFeed != null)
                    {
                      foreach (Google.GData.Documents.DocumentEntry objRevisionEntry in revFeed.Entries)
                      {
                        foreach (string sParentFolder in m_objParentFolders)
                        {

                          string direct = objRevisionEntry.Content.Src.Content + "&exportFormat=" + exportFormat;
                          Uri url = new Uri(direct);
                          Stream strm = null;
                          try
                          {
                            strm = this.m_serviceObj.Query(url);
                          }
                          catch
                          {
                            try
                            {
                              strm = this.m_serviceObj.Query(url);
                            }
                            catch (Exception ex)
                            {
                              m_logObj.LogError("Download", "ProcessTheFeedForFindingDocuments", ex);
                            }
                          }
                          filename = entry.Title.Text;
                          if (entry.Title.Text.Contains("."))
                          {
                            filename = System.IO.Path.GetFileNameWithoutExtension(entry.Title.Text);
                          }
                          filename = filename + "_" + objRevisionEntry.Updated.Day.ToString() + "-" + objRevisionEntry.Updated.Month.ToString() + "-" + objRevisionEntry.Updated.Year.ToString() + " T " + objRevisionEntry.Updated.Hour.ToString() + "-" + objRevisionEntry.Updated.Minute.ToString();

                          char[] invalids = System.IO.Path.GetInvalidFileNameChars();
                          foreach (char invalid in invalids)
                          {
                            filename = filename.Replace(invalid, '_');
                          }
                          if (filename.Length > 240)
                          {
                            filename = filename.Substring(0, 100) + "_LongFileName";
                          }
                          if (sParentFolder == "DummyParent" && m_objParentFolders.Count == 1)
                          {
                            destpath = m_DownloadFolder + "\\" + filename + "." + exportFormat;

                          }
                          else
                          {
                            if (sParentFolder.Length > 240)
                            {
                              if (!System.IO.Directory.Exists(m_DownloadFolder + "\\" + "LongFolderPath"))
                              {
                                System.IO.Directory.CreateDirectory(m_DownloadFolder + "\\" + "LongFolderPath");
                              }
                              destpath = m_DownloadFolder + "\\" + "LongFolderPath" + "\\" + filename + "." + exportFormat;
                            }
                            else
                            {
                              if (!System.IO.Directory.Exists(m_DownloadFolder + "\\" + sParentFolder))
                              {
                                System.IO.Directory.CreateDirectory(m_DownloadFolder  + "\\" + sParentFolder);
                              }
                              destpath = m_DownloadFolder + "\\" + sParentFolder + "\\" + filename + "." + exportFormat;
                            }
                          }
                          destpath = this.GetFilePath(destpath, exportFormat);

                          string strDocMessageID = System.Guid.NewGuid().ToString();
                          objNewDocumentID = new TORTEZA.SysMessagingItems.DocumentID();
                          objNewDocumentID.m_objFolderID = p_FolderObj.m_objFolderID;
                          objNewDocumentID.m_strDocumentID = strDocMessageID;
                          objNewDocumentID.m_strGenericID = strDocMessageID;
                          objNewDocumentItem = new TORTEZA.SysMessagingItems.DocumentItem();
                          objNewDocumentItem.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Document;
                          objNewDocumentItem.Doc_ID = objNewDocumentID;
                          objNewDocumentItem.FileName = filename;
                          objNewDocumentItem.FilePath = destpath;

                          FileStream fileDocItem = new FileStream(destpath, FileMode.Create, FileAccess.Write);
                          int BytesRead;
                          const int BUFFER_SIZE = 8192;
                          Byte[] arrData = new Byte[BUFFER_SIZE];
                          BytesRead = 0;
                          if (strm != null)
                          {
                            BytesRead = strm.Read(arrData, 0, BUFFER_SIZE);
                          }
                          while (BytesRead > 0)
                          {
                            fileDocItem.Write(arrData, 0, BytesRead);
                            BytesRead = strm.Read(arrData, 0, BUFFER_SIZE);
                          }
                          if (strm != null)
                          {
                            strm.Close();
                          }
                          fileDocItem.Close();
                          if (strExt != "")
                          {
                            destpath = this.getNewFileSequence(Path.ChangeExtension(destpath, strExt));
                            System.IO.File.Move(destpath, System.IO.Path.ChangeExtension(destpath, strExt));
                            System.IO.File.SetCreationTime(Path.ChangeExtension(destpath, strExt), objRevisionEntry.Updated);
                          }
                          else
                          {
                            System.IO.File.SetCreationTime(destpath, objRevisionEntry.Updated);
                          }
                        }
                      }
                    }
                    else
                    {
                      if (CheckForInternetConnection() == false)
                      {
                        m_Pause = true;
                        this.m_isCompleterUser = false;
                        this.LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.ConnectionLoss;
                        return;
                      }
                    }
                  }
                  OnMailDownload(objNewDocumentItem, objNewDocumentID.m_objFolderID.m_strFolderID, objNewDocumentID.m_strDocumentID, destpath);
                  // Counted after reporting, so the demo limit is checked against documents
                  // actually handed out.
                  p_DocIndex = p_DocIndex + 1;
                }
                catch (Exception ex)
                {
                  this.m_logObj.LogError("Download", "ProcessTheFeedForFindingDocuments", ex);
                  if (this.OnDocumentFailure != null)
                  {
                    this.OnDocumentFailure(p_user, entry.Title.Text, ex.Message);
                  }
                  continue;
                }
                // Marked done only after a successful report, so a document that failed is retried
                // on the next run.
                m_MailIdList.Add(entry.Id);
              }
            }
            else
            {
              LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
              break;
            }
          }
        }
        catch (Exception ex)
        {
          this.m_logObj.LogError("Download", "ProcessTheFeedForFindingDocuments", ex);
        }
      }
      else
      {
        LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadStopped;
      }
    }

    /// <summary>
    /// Returns the given path if it is free. Otherwise it returns the first free name with "(k)"
    /// before the extension, counting from 1: "a.doc" becomes "a(1).doc", then "a(2).doc". Unlike
    /// GetFilePath, there is no upper limit.
    /// </summary>
    private string getNewFileSequence(string f_strSrcFilepath)
    {
      int k = 1;
      string str = Path.GetDirectoryName(f_strSrcFilepath) + "\\";
      var foldName = f_strSrcFilepath;
      var fileName = Path.GetFileName(f_strSrcFilepath);
      string strExt = Path.GetExtension(f_strSrcFilepath);
      try
      {
        while (File.Exists(foldName))
        {
          foldName = Path.GetFileNameWithoutExtension(f_strSrcFilepath);
          foldName = foldName + "(" + k + ")";
          foldName = str  + foldName +strExt;
          k++;
        }
      }
      catch (Exception ex)
      {
        this.m_logObj.LogError("Download", "getNewFileSequence", ex);
      }
      finally
      {
        f_strSrcFilepath = null;
        strExt = null;
      }

      return foldName;
    }

    /// <summary>
    /// Returns the path unchanged if no file exists there. Otherwise it tries "name(1).ext" up to
    /// "name(999).ext", always built from the original name and strExt. When all 999 names are
    /// taken, the last candidate is returned as is. A path without '.' throws in Substring; this is
    /// logged on every attempt and the original path is returned.
    /// </summary>
    private string GetFilePath(string sDownloadFilePath, string strExt)
    {
      string strTempDownloadFilePath = sDownloadFilePath;
      for (int i = 1; i < 1000; i++)
      {
        try
        {
          if (File.Exists(strTempDownloadFilePath) == true)
          {
            strTempDownloadFilePath = sDownloadFilePath.Substring(0, sDownloadFilePath.LastIndexOf('.')) + "(" + i + ")." + strExt;
            continue;
          }
          else
          {
            break;
          }
        }
        catch (Exception ex)
        {
          m_logObj.LogError("Download", "GetFilePath", ex);
        }
      }

      return strTempDownloadFilePath;
    }

    /// <summary>
    /// Walks a document's parent chain upward, one query per ancestor, and adds one root-first path
    /// per top-level ancestor to m_objParentFolders. Each segment ends in a backslash: a document
    /// in Inner, whose parent is Outer, yields "Outer\Inner\". A document with two parents gets two
    /// paths, because every iteration starts again from the path passed in. Any query error is
    /// logged and keeps the paths found so far.
    /// </summary>
    private void FindParentFolders(Google.GData.Documents.DocumentEntry oEntry, string sParentFolderPath)
    {
      try
      {
        string parentFolderPath = sParentFolderPath;
        char[] invalids = Path.GetInvalidFileNameChars();
        for (int iParentIndex = 0; iParentIndex < oEntry.ParentFolders.Count; iParentIndex++)
        {
          string strFolderName = oEntry.ParentFolders[iParentIndex].Title;
          foreach (char invalid in invalids)
          {
            strFolderName = strFolderName.Replace(invalid, '_');
          }
          // Prepends the folder name, so the finished path reads from the root down.
          sParentFolderPath = strFolderName + @"\" + parentFolderPath;
          Google.GData.Documents.DocumentsListQuery query = new Google.GData.Documents.DocumentsListQuery(oEntry.ParentFolders[iParentIndex].HRef.Content);
          Google.GData.Documents.DocumentsFeed feed = this.m_serviceObj.Query(query);
          // Only the first entry of the parent's feed is taken as the folder itself.
          Google.GData.Documents.DocumentEntry entry = feed.Entries[0] as Google.GData.Documents.DocumentEntry;
          if (entry.ParentFolders.Count > 0)
          {
            FindParentFolders(entry, sParentFolderPath);
          }
          else
          {
            m_objParentFolders.Add(sParentFolderPath);
          }
        }
      }
      catch (Exception ex)
      {
        this.m_logObj.LogError("Download", "FindParentFolders", ex);
      }
    }
  }
}

/*
 * Drives a Gmail IMAP download and turns each downloaded message into an output file.
 * SetLocalVariables stores the credentials and destination in fields that LogIn, Start and
 * StartResume later read. Each of those builds a client, connects, lists folders, and searches
 * every folder with the criteria from getFilterString. The matching set goes to a header-only or a
 * full-message retrieval routine. The per-format converters wrap one message in a write event for
 * the shared file write manager, then either raise iMailsCount or record the failure. Status
 * reaches listeners through the folder, empty-folder and progress events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Chilkat;
using TORTEZA.Writer;
using DataSource;
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using Logger;
using System.Runtime.CompilerServices;

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        /// <summary>
        /// Appends one row to CalendarsError.csv in MessageClass.sDestination and writes the column
        /// header only when the file does not exist yet. Fields are joined raw with commas and no
        /// quoting, so a value containing a comma spreads over extra columns. Any I/O error is
        /// logged and swallowed, so callers never see it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void writeToFile(string UserName, string CalendarName, string Subject, string reason)
        {
	        try
	        {
                TextWriter tw = null;
                string strLogFilePath=null;
                    strLogFilePath = Classes.MessageClass.sDestination;
                    strLogFilePath = strLogFilePath + "\\CalendarsError.csv";
                    if (!File.Exists(strLogFilePath))
                    {
                        tw = new StreamWriter(strLogFilePath);
                        tw.WriteLine("UserName,Calendar Name,Subject of Event,Reason");
                    }
                    else
                    {
                        // Passing true opens the existing file in append mode, so earlier rows are
                        // kept.
                        tw = new StreamWriter(strLogFilePath, true);
                    }
                    tw.WriteLine(UserName + "," + CalendarName + "," + Subject + "," + reason);
                    tw.Flush();
                    tw.Close();
                // This goes through LogError even though the write succeeded, so the error log
                // also records successful writes.
                m_objExceptionLogger.LogError(CLASS_NAME, "writeToFile()", "  Sucessfully out from Method.");

	        }
	        catch (Exception ex)
	        {
		        m_objExceptionLogger.LogError(CLASS_NAME, "writeToFile()", ex);
	        }

        }

        /// <summary>
        /// Writes one message as a PST entry. The user's destination path is used as the file name
        /// without extension, and no folder path is set. A successful write raises iMailsCount and
        /// reports it through MailFound. A failed write decrements m_demoCount and records the
        /// subject. Exceptions are logged and swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMailToPST(TORTEZA.SysMessagingItems.Mail f_objMail)
        {
            bool bSaved = false;

            try
            {
                TORTEZA.Writer.CreateParams objPstCreateParams = new TORTEZA.Writer.CreateParams();
                objPstCreateParams.DestinationFileNameWithoutExtension = m_strDestinationFolderPathWithUser;
                objPstCreateParams.objGenericMsgItem = f_objMail;
                var writeEmailEntry = new GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteEmailEntry(f_objMail, m_strDestinationFolderPathWithUser, OUTPUT_MAILSTORE_TYPE.PST);
                writeEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = objPstCreateParams;
                // The write manager's return value alone decides whether the message counts as
                // saved.
                bSaved = m_objFileWriteManager.WriteEmailEntry(writeEmailEntry);
                if (bSaved)
                {
                    this.iMailsCount++;
                    MailFound(iMailsCount,null);
                    }
                else
                {
                  this.m_demoCount--;
                  if (m_objClassDownLoadOptions.IsOauthCredential == false)
                  {
                      // The user name recorded with the failure is the last backslash-separated
                      // segment of the destination path. For example, a path ending in \out\alice
                      // gives "alice". Both credential branches record the same row.
                      string[] UserIDArr = this.m_strDestinationFolderPathWithUser.Split('\\');
                      string nameIterator = UserIDArr[UserIDArr.Length - 1];
                      writeToFile(nameIterator, f_objMail.Subject, "Writing failed", true);
                  }
                  else
                  {
                      string[] UserIDArr = this.m_strDestinationFolderPathWithUser.Split('\\');
                      string nameIterator = UserIDArr[UserIDArr.Length - 1];
                      writeToFile(nameIterator, f_objMail.Subject, "Writing failed", true);
                  }
                }

             
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "ConvertMailToPST()", ex);
            }
         
        }


        /// <summary>
        /// Finds a free file name by adding "(n)" before the extension, counting n up from 1. For
        /// example, if C:\out\a.eml exists, the method tries C:\out\a(1).eml, then C:\out\a(2).eml,
        /// and returns the first path that does not exist. A path that is already free comes back
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private String getNewFileSequence(String f_strSrcFilepath)
        {
            int counter = 1;

            var f_strDestFolderpath = Path.GetDirectoryName(f_strSrcFilepath);
            var f_strDestFileNameWithoutExtenstion = f_strSrcFilepath;
            var f_strSrcFileName = Path.GetFileName(f_strSrcFilepath);
            var f_strSrcFileExtension = Path.GetExtension(f_strSrcFilepath);

            try
            {
                while (File.Exists(f_strDestFileNameWithoutExtenstion))
                {
                    // The name is rebuilt from the original path on every pass, so suffixes
                    // replace each other instead of piling up as a(1)(2).
                    f_strDestFileNameWithoutExtenstion = Path.GetFileNameWithoutExtension(f_strSrcFilepath);
                    f_strDestFileNameWithoutExtenstion = f_strDestFileNameWithoutExtenstion + "(" + counter + ")";
                    f_strDestFileNameWithoutExtenstion = f_strDestFolderpath + @"\" + f_strDestFileNameWithoutExtenstion + f_strSrcFileExtension;
                    counter++;
                }
            }
            catch (Exception ex)
            {
                // After an exception, the method returns whichever candidate it reached, which may
                // still exist on disk.
                m_objExceptionLogger.LogError(CLASS_NAME, "getNewFileSequence", ex);
            }
            finally
            {
                f_strSrcFilepath = null;
                f_strSrcFileExtension = null;
                f_strSrcFileName = null;
            }
            return f_strDestFileNameWithoutExtenstion;
        }


        /// <summary>
        /// Writes one message to an MBOX store inside the user's destination folder. The message is
        /// set on both the event and the create parameters, and the OAuth flag is copied onto the
        /// event. Success and failure bookkeeping is the same as for the PST path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMailToMBox(TORTEZA.SysMessagingItems.Mail p_ObjMail)
        {
            bool bSaved = false;

            try
            {
                var objeventMbox = new GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteEmailEntry(p_ObjMail, m_strDestinationFolderPathWithUser, OUTPUT_MAILSTORE_TYPE.MBOX);
                objeventMbox.SYS_MESSAGING_MAIL = p_ObjMail;

                if (m_objClassDownLoadOptions.IsOauthCredential)
                {
                    objeventMbox.ISOAuth = true;
                }

                TORTEZA.Writer.CreateParams ObjCreateParams = new TORTEZA.Writer.CreateParams();
                ObjCreateParams.objGenericMsgItem = p_ObjMail;
                ObjCreateParams.DestinationFolderPath = this.m_strDestinationFolderPathWithUser;
                objeventMbox.CREATE_PARAMS_FOR_SINGLE_ITEM = ObjCreateParams;

                bSaved = m_objFileWriteManager.WriteEmailEntry(objeventMbox);
                if (bSaved)
                {
                    this.iMailsCount++;
                    MailFound(iMailsCount,null);
                   
                }
                else
                {
                    this.m_demoCount--;
                    if (m_objClassDownLoadOptions.IsOauthCredential == false)
                    {
                        string[] UserIDArr = this.m_strDestinationFolderPathWithUser.Split('\\');
                        string nameIterator = UserIDArr[UserIDArr.Length - 1];
                        writeToFile(nameIterator, p_ObjMail.Subject, "Writing failed", true);
                    }
                    else
                    {
                        string[] UserIDArr = this.m_strDestinationFolderPathWithUser.Split('\\');
                        string nameIterator = UserIDArr[UserIDArr.Length - 1];
                        writeToFile(nameIterator, p_ObjMail.Subject, "Writing failed", true);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "ConvertMailToMBox()", ex);
            }
        }

        /// <summary>
        /// Writes one message as an EML file. The create parameters take the user path as the file
        /// name and m_DestiPath as the folder. In OAuth mode it first sets m_UserName from
        /// m_UserIDList, keyed by the mailbox ID on the message. As a result, m_UserName changes
        /// per message while this mode is active.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMailToEml(TORTEZA.SysMessagingItems.Mail p_ObjMail)
        {
            bool bSaved = false;

            try
            {
                TORTEZA.Writer.CreateParams ObjCreateParams = new TORTEZA.Writer.CreateParams();
                ObjCreateParams.DestinationFileNameWithoutExtension = m_strDestinationFolderPathWithUser;
                ObjCreateParams.objGenericMsgItem = p_ObjMail;
                ObjCreateParams.DestinationFolderPath = this.m_DestiPath;
                if (m_objClassDownLoadOptions.IsOauthCredential)
                {
                    // If the mailbox ID has no entry in m_UserIDList, the lookup or the ToString
                    // call throws, and the catch below ends the conversion for this message.
                    string strMailboxID = p_ObjMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strMailboxID;
                    this.m_UserName = m_UserIDList[strMailboxID].ToString();
                }
                var ObjEmailEntry = new GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteEmailEntry(p_ObjMail, m_strDestinationFolderPathWithUser, OUTPUT_MAILSTORE_TYPE.EML);
                ObjEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = ObjCreateParams;
                if (m_objClassDownLoadOptions.IsOauthCredential)
                {
                    ObjEmailEntry.ISOAuth = true;
                }
                bSaved = m_objFileWriteManager.WriteEmailEntry(ObjEmailEntry);
                if (bSaved)
                {

                    this.iMailsCount++;
                    MailFound(iMailsCount,null);
                   
                }
                else
                {
                  this.m_demoCount--;
                  if (m_objClassDownLoadOptions.IsOauthCredential == false)
                  {
                      string[] UserIDArr = this.m_strDestinationFolderPathWithUser.Split('\\');
                      string nameIterator = UserIDArr[UserIDArr.Length - 1];
                      writeToFile(nameIterator, p_ObjMail.Subject, "Writing failed", true);
                  }
                  else
                  {
                      string[] UserIDArr = this.m_strDestinationFolderPathWithUser.Split('\\');
                      string nameIterator = UserIDArr[UserIDArr.Length - 1];
                      writeToFile(nameIterator, p_ObjMail.Subject, "Writing failed", true);
                  }
                   
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "ConvertMailToEml()", ex);
            }
         
        }

        /// <summary>
        /// Writes one message as an MSG file in m_DestiPath, named after its subject. A null
        /// message is skipped without any logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMailToMSG(TORTEZA.SysMessagingItems.Mail p_ObjMail)
        {
            string strFileNameToem1 = string.Empty; ;
            bool bSaved = false;
            try
            {
                if (p_ObjMail != null)
                {

                    TORTEZA.Writer.CreateParams ObjCreateParams = new TORTEZA.Writer.CreateParams();
                    if (!string.IsNullOrEmpty(p_ObjMail.Subject))
                    {
                        strFileNameToem1 = p_ObjMail.Subject;
                        ObjCreateParams.DestinationFileNameWithoutExtension = strFileNameToem1;
                    }
                    else
                    {
                        // An empty subject is replaced by "nosubject" on the message itself. Later
                        // writers and the failure row therefore see that text as the subject.
                        ObjCreateParams.DestinationFileNameWithoutExtension = "nosubject";
                        p_ObjMail.Subject = ObjCreateParams.DestinationFileNameWithoutExtension;
                    }

                    ObjCreateParams.objGenericMsgItem = p_ObjMail;
                    ObjCreateParams.DestinationFolderPath = this.m_DestiPath;
                    var eventArgs = new GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteEmailEntry(p_ObjMail, m_strDestinationFolderPathWithUser, OUTPUT_MAILSTORE_TYPE.MSG);
                    eventArgs.CREATE_PARAMS_FOR_SINGLE_ITEM = ObjCreateParams;
                    eventArgs.SYS_MESSAGING_MAIL = p_ObjMail;

                    if (m_objClassDownLoadOptions.IsOauthCredential)
                    {
                        eventArgs.ISOAuth = true;
                    }
                    bSaved = m_objFileWriteManager.WriteEmailEntry(eventArgs);

                    if (bSaved)
                    {
                        this.iMailsCount++;
                        MailFound(iMailsCount,null);
                       
                    }
                    else
                    {
                       this.m_demoCount--;
                        if (m_objClassDownLoadOptions.IsOauthCredential == false)
                        {
                            string[] UserIDArr = this.m_strDestinationFolderPathWithUser.Split('\\');
                            string nameIterator = UserIDArr[UserIDArr.Length - 1];
                            writeToFile(nameIterator, p_ObjMail.Subject, "Writing failed", true);
                        }
                        else
                        {
                            string[] UserIDArr = this.m_strDestinationFolderPathWithUser.Split('\\');
                            string nameIterator = UserIDArr[UserIDArr.Length - 1];
                            writeToFile(nameIterator, p_ObjMail.Subject, "Writing failed", true);
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "ConvertMailToMSG()", ex);
            }
          

        }


        /// <summary>
        /// Must run before LogIn or Start, because those read the user name, password and port
        /// stored here. It also configures log4net from the application's XML configuration before
        /// copying the fields. An exception part-way through leaves the fields that were already
        /// copied in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLocalVariables(ClsSourceCredentials p_objSourceCredentials)
        {
            try
            {
                //Log Initialization
                log4net.Config.XmlConfigurator.Configure();


                this.m_UserName = p_objSourceCredentials.STR_USER_NAME;
                this.m_Password = p_objSourceCredentials.STR_USER_PASSWORD;
                this.m_PortNumber = p_objSourceCredentials.INT_PORT;
                this.m_sslBool = p_objSourceCredentials.BOOL_SSL;
                this.m_HeaderAndBody = p_objSourceCredentials.BOOL_HAB;
                this.m_DestiPath = p_objSourceCredentials.STR_DESTPATH;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "SetLocalVariables()", ex);
            }
        }

        /// <summary>
        /// Builds a new IMAP client for the stored port, with SSL always on whatever m_sslBool
        /// holds. PeekMode keeps fetches from marking messages as read on the server. Callers use
        /// only the out parameter. The return value stays false and is not checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateImapClient(out Imap p_objClient)
        {
            bool blnResult = false;

            p_objClient = null;

            try
            {

                p_objClient = new Imap();
                p_objClient.Port = this.m_PortNumber;
                p_objClient.Ssl = true;
                p_objClient.PeekMode = true;

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "CreateImapClient()", ex);
            }
            return blnResult;
        }

        /// <summary>
        /// Checks the credentials by connecting once with a fresh client. On failure,
        /// m_ErrorMessage takes the client's LastErrorText and the method returns false. The date
        /// and header parameters are not used here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LogIn(DateTime dtFromDate, DateTime dtToDate, bool headerandbody)
        {
            bool blnResult = false;

            this.m_ErrorMessage = null;

            Imap objImapClient = new Imap();
            try
            {

                // This replaces the client created above, so the connection uses the configured
                // port and peek mode.
                CreateImapClient(out objImapClient);


                if (!ConnectToImapServer(ref objImapClient, this.m_UserName, this.m_Password))
                {
                    this.m_ErrorMessage = objImapClient.LastErrorText;
                    blnResult = false;
                }
                else
                {
                    blnResult = true;
                }

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "LogIn()", ex);
            }
            return blnResult;
        }

        /// <summary>
        /// Downloads every folder returned by getAllFolders from newPath, one folder at a time.
        /// m_stopDownLoading is checked before each folder, so a stop request takes effect between
        /// folders rather than mid-folder. Each folder's errors are logged inside the loop, so one
        /// bad folder does not end the run. The method returns true once any folder finishes, and
        /// false on connection failure or a stop request.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Start(DateTime dtFromDate, DateTime dtToDate, bool headerandbody,string f_downloadStartTimeFactor,int downloadGroupCount,string backupType)
        {

            this.m_downloadStartTimeFactor = f_downloadStartTimeFactor;
            bool blnResult = false;

            this.m_ErrorMessage = null;
            Imap objImapClient = new Imap();
            try
            {
                CreateImapClient(out objImapClient);

                if (!ConnectToImapServer(ref objImapClient, this.m_UserName, this.m_Password))
                {
                    this.m_ErrorMessage = objImapClient.LastErrorText;
                    return false;
                }
                else
                {
                    Mailboxes Baseboxes = getAllFolders(objImapClient, this.newPath);
                    
                        if (this.OnMailboxReadEvent != null)
                            this.OnMailboxReadEvent(this, new OnMailboxReadEventArgs(Baseboxes));
                    if (!(Baseboxes == null))
                    {
                        for (int k = 0; k < Baseboxes.Count; k++)
                        {
                            try
                            {
                                if (m_stopDownLoading)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "Start()", "Download stopped Explicity");
                                    return false;
                                }
                                // The folder is selected before the name check. The following
                                // search and fetches therefore run against this folder.
                                blnResult = objImapClient.SelectMailbox(Baseboxes.GetName(k).ToString());
                                this.FolderName = Baseboxes.GetName(k).ToString();
                                // The combined All Mail view is skipped, so messages are taken
                                // only from their own folders.
                                if (this.FolderName == "[Gmail]/All Mail")
                                {
                                    continue;
                                }
                                if (this.OnFolderReadEvent != null)
                                    this.OnFolderReadEvent(this, new GoogleMailDownloaderDataSource.Events.OnFolderReadEventArgs(this.m_UserName, "imap.gmail.com", FolderName, newPath, Baseboxes.Count, subfolderCount, Message, this.PercentageFolder));
                                // The overall percentage uses integer division over all folders,
                                // including skipped ones. For example, with 4 folders the values
                                // are 25, 50, 75 and 100.
                                this.PercentageWhole = (100 * (k + 1)) / Baseboxes.Count;
                                Mailboxes subfolderCount_mailboxes = getAllFolders(objImapClient, this.FolderName);
                                subfolderCount = subfolderCount_mailboxes.Count;
                                bool blnUseUid = true;
                                string strPattern = "";
                                string search_criteria = getFilterString(dtFromDate, dtToDate, backupType);
                                strPattern = "SENTSINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year.ToString() + " AND SENTBEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-" + dtToDate.Date.Year.ToString();
                                // Passing true asks the search to return UIDs rather than sequence
                                // numbers, so the IDs stay valid as the folder changes.
                                MessageSet objMessageSet = objImapClient.Search(search_criteria, blnUseUid);
                                if ((!(objMessageSet == null)) && (objMessageSet.Count != 0))
                                {
                                    // Without body download only headers are fetched. Otherwise
                                    // full messages are retrieved in groups of downloadGroupCount.
                                    if (!headerandbody)
                                    {

                                        retrieveHeaders(objMessageSet, objImapClient, FolderName);

                                    }
                                    else
                                    {
                                        retrieveandCreateEmailClObject(objMessageSet, objImapClient, FolderName, downloadGroupCount);
                                    }
                                }
                                else
                                {
                                    if (this.OnEmptyFolderReadEvent != null)
                                        this.OnEmptyFolderReadEvent(this, new OnEmptyFolderReadEventArgs(this.m_UserName, "imap.gmail.com", FolderName, newPath, Baseboxes.Count, subfolderCount, Message, this.PercentageFolder));
                                }
                                blnResult = true;
                                // The "Completed" event is suppressed after a stop request, so
                                // listeners do not mark a half-finished folder as done.
                                if (!(this.OnFolderReadEvent == null) && !m_stopDownLoading)
                                    this.OnFolderReadEvent(this, new OnFolderReadEventArgs(this.m_UserName, "imap.gmail.com", FolderName, newPath, Baseboxes.Count, subfolderCount, "Completed", this.PercentageFolder));


                            }

                            catch (Exception ex)
                            {
                                m_objExceptionLogger.LogError(CLASS_NAME, "Start()", ex);
                            }
                        }

                        // Progress is raised once, after the loop, carrying the percentage of the
                        // last folder reached.
                        if (this.OnProgressEvent != null)
                            this.OnProgressEvent(this, new OnProgressEventArgs(this.m_UserName, this.Message, this.PercentageWhole));
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "Start()", ex);
            }
            return blnResult;
        }

        /// <summary>
        /// Re-runs the folder loop of Start but skips folders named in f_CompletedFolders. For
        /// folders listed in f_hashTableInProgressFolders, it downloads only from the saved
        /// position onward. Unlike Start, a stop request returns false without logging. Folder
        /// errors here end the whole run, not just the current folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StartResume(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string f_downloadStartTimeFactor, int downloadGroupCount, string backupType, Hashtable f_hashTableInProgressFolders, string f_CompletedFolders)
        {
            {
               this.m_downloadStartTimeFactor =f_downloadStartTimeFactor;
               string[] arrFolderName = null;
                ArrayList completedFolders = new ArrayList();
                if (f_CompletedFolders == null)
                {
                    // With no completed list, splitting " , " yields only blank entries. No real
                    // folder matches them, so nothing is skipped.
                    f_CompletedFolders = " , ";
                }
                // Names are not trimmed. The list must therefore be comma-separated with no spaces
                // around the commas, or entries will not match folder names.
                arrFolderName = f_CompletedFolders.Split(',');
                if (arrFolderName != null)
                {
                    for (int i = 0; i < arrFolderName.Length; i++)
                    {
                        completedFolders.Add(arrFolderName[i]);
                    }

                }


                bool blnResult = false;

                this.m_ErrorMessage = null;

                Imap objImapClient = new Imap();
                try
                {

                    CreateImapClient(out objImapClient);

                    if (!ConnectToImapServer(ref objImapClient, this.m_UserName, this.m_Password))
                    {
                        this.m_ErrorMessage = objImapClient.LastErrorText;
                        return false;
                    }
                    else
                    {

                        Mailboxes Baseboxes = getAllFolders(objImapClient, this.newPath);

                        if (this.OnFolderReadEvent != null)
                        {
                            string strActionString = "CallForResume";
                            // A "CallForResume" folder event is raised once before the loop and
                            // again for every non-All-Mail folder, including ones skipped as
                            // completed.
                            this.OnFolderReadEvent(this, new OnFolderReadEventArgs(this.m_UserName, "imap.gmail.com", this.FolderName, newPath, Baseboxes.Count, subfolderCount, strActionString, this.PercentageFolder));
                        }

                        if (!(Baseboxes == null))
                        {
                            for (int k = 0; k < Baseboxes.Count; k++)
                            {
                                if (m_stopDownLoading)
                                {
                                    return false;
                                }

                                blnResult = objImapClient.SelectMailbox(Baseboxes.GetName(k).ToString());
                                this.FolderName = Baseboxes.GetName(k).ToString();
                                if (this.FolderName == "[Gmail]/All Mail")
                                {
                                    continue;
                                }
                                if (this.OnFolderReadEvent != null)
                                {
                                    string strActionString = "CallForResume";
                                    this.OnFolderReadEvent(this, new OnFolderReadEventArgs(this.m_UserName, "imap.gmail.com", FolderName, newPath, Baseboxes.Count, subfolderCount, strActionString, this.PercentageFolder));
                                }
                                if (completedFolders.Contains(FolderName))
                                {
                                    continue;
                                }
                                this.PercentageWhole = (100 * (k + 1)) / Baseboxes.Count;
                                Mailboxes subfolderCount_mailboxes = getAllFolders(objImapClient, this.FolderName);
                                subfolderCount = subfolderCount_mailboxes.Count;
                                bool blnUseUid = true;
                                string strPattern = "";
                                string search_criteria = getFilterString(dtFromDate, dtToDate, backupType);
                                strPattern = "SENTSINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year.ToString() + " AND SENTBEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-" + dtToDate.Date.Year.ToString();
                                MessageSet objMessageSet = objImapClient.Search(search_criteria, blnUseUid);
                                List<string> list_Folders = new List<string>();
                                // The hashtable maps a folder name to the position where
                                // downloading stopped. A matching entry cuts the search result
                                // down to the positions from that index to the end.
                                foreach (DictionaryEntry folderNumbers in f_hashTableInProgressFolders)
                                {
                                    if (this.FolderName == folderNumbers.Key.ToString())
                                    {
                                        int in_progess_mailIndex = Convert.ToInt32(folderNumbers.Value);
                                        MessageSet obj_set_of_missing_mails = new MessageSet();
                                        // The value is a position in the result, not a UID. For
                                        // example, with 10 results and a saved value of 4,
                                        // positions 4 to 9 are kept, which is six messages. A
                                        // saved value past the end leaves an empty set, and the
                                        // folder is reported as empty.
                                        for (int i = in_progess_mailIndex; i <= objMessageSet.Count - 1; i++)
                                        {
                                            int mailIndex = objMessageSet.GetId(i);
                                            obj_set_of_missing_mails.InsertId(mailIndex);
                                        }
                                        objMessageSet = obj_set_of_missing_mails;
                                    }
                                }
                                if ((!(objMessageSet == null)) && (objMessageSet.Count != 0))
                                {
                                    if (!headerandbody)
                                    {

                                        retrieveHeaders(objMessageSet, objImapClient, FolderName);

                                    }
                                    else
                                    {
                                        retrieveandCreateEmailClObject(objMessageSet, objImapClient, FolderName, downloadGroupCount);
                                    }
                                }
                                else
                                {
                                    if (this.OnEmptyFolderReadEvent != null)
                                        this.OnEmptyFolderReadEvent(this, new OnEmptyFolderReadEventArgs(this.m_UserName, "imap.gmail.com", FolderName, newPath, Baseboxes.Count, subfolderCount, Message, this.PercentageFolder));
                                }
                                blnResult = true;
                                if (!(this.OnFolderReadEvent == null) && !m_stopDownLoading)
                                    this.OnFolderReadEvent(this, new OnFolderReadEventArgs(this.m_UserName, "imap.gmail.com", FolderName, newPath, Baseboxes.Count, subfolderCount, "Completed", this.PercentageFolder));
                            }
                            if (this.OnProgressEvent != null)
                                this.OnProgressEvent(this, new OnProgressEventArgs(this.m_UserName, this.Message, this.PercentageWhole));
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, "StartResume", ex);
                }
                return blnResult;
            }
        }

        /// <summary>
        /// Builds the IMAP search text. "RANGE" and "INCREMENTAL" (case-sensitive) give SINCE the
        /// from-date and BEFORE the to-date. Any other value, including null, gives "ALL". Under
        /// IMAP rules SINCE includes its day while BEFORE excludes its day, so messages dated on
        /// the to-date are not matched. The day has no leading zero, the month comes from
        /// getMonthByName, and the year has four digits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getFilterString(DateTime dtFromDate, DateTime dtToDate, string backupType)
        {
            string search_criteria = null;
            try
            {
                if ((backupType == "RANGE") || (backupType == "INCREMENTAL"))
                {
                    search_criteria = "SINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year.ToString() + " BEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-" + dtToDate.Date.Year.ToString();
                }
                else
                {

                    search_criteria = "ALL";
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "getFilterString", ex);
            }

            return search_criteria;
        }
    }
}

/*
 * Downloads mail from a Gmail IMAP account with the Chilkat library and hands each message to
 * listeners through events. ConnectToImapServer opens the session and logs in. IterateHeaders
 * pulls headers, and IterateMails pulls headers and full messages group by group, raising
 * OnMailReadEvent per message and OnProgressEvent per group, and it reconnects, waits and retries
 * when a fetch comes back empty. SaveEmlFromMSet and generateEMLPath write full messages as .eml
 * files under m_DestiPath/Profile/user/start-time factor/folder, and SaveEmptyFolder builds the
 * same directory chain for a folder with no mail. The static m_stopDownLoading flag, set through
 * stopDownloading or by IterateMails after repeated failures, makes the mail loop return early.
 */
using Chilkat;
using GoogleMailDownloaderDataSource.Events;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using DataSource;
using Logger;

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        #region EventHandlers
        /// <summary>
        /// ConnectToImapServer raises the connection and login events, each with a BackupECodeEnum
        /// code and a fixed message.
        /// </summary>
        public event OnLoginSuccessEventHandler OnLoginSuccessEvent;
        public event OnLoginFailureEventHandler OnLoginFailureEvent;
        public event ConnectionSuccessEventHandler ConnectionSuccessEvent;
        public event ConnectionFailureEventHandler ConnectionFailureEvent;
        public event OnFolderReadEventHandler OnFolderReadEvent;
        #endregion

        #region Internal Methods

        /// <summary>
        /// method for iterating of mail items and downloading
        /// </summary>
        /// <returns>bool</returns>
        #region pagination
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IterateMails(MessageSet ms, string fName, Imap impClient, string UName, string PassWord, int downloadGroupCount)
        {
            m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "Iterate Mails");
            bool success = false;
            int totalCount = ms.Count;
            int indexCounter = 0;

            // messagesCounterLevel counts messages not yet handled. It drops by one per message
            // taken from a fetched bundle, and by a group's shortfall when a group is given up,
            // and the outer while loop runs until it reaches zero.
            int messagesCounterLevel = ms.Count;
            int counter = 0;
            while (messagesCounterLevel > 0)
            {
                // Whole groups are fetched while at least downloadGroupCount messages remain, and
                // the tail goes to the else branch. For example, with 250 messages and groups of
                // 100, two groups cover indices 0-99 and 100-199, the counter falls to 50, and the
                // next outer pass takes indices 200-249 through the else branch.
                if (messagesCounterLevel >= downloadGroupCount)
                {
                    int bundleFinalCount = ms.Count;
                    // totalLoops is the number of full groups; integer division drops the tail, so
                    // 250/100 gives 2.
                    int totalLoops = messagesCounterLevel / downloadGroupCount;
                    // startSet and endSet bound the half-open index window [startSet, endSet) into
                    // ms for the current group, and the window slides by downloadGroupCount after
                    // each fetch.
                    int startSet = 0, endSet = downloadGroupCount;
                    // fetchBundleRetries counts empty fetches and is reset to zero only after a
                    // group fetch succeeds, so failures on different groups add up toward the
                    // limits below.
                    int fetchBundleRetries = 0;
                    m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "Total loops " + totalLoops.ToString());

                    #region Iterate message items
                    for (int i = 1; i <= totalLoops; i++)
                    {
                        try
                        {
                            m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "loops " + i.ToString());
                            // Each group gets a fresh MessageSet, so only the ids in this window
                            // are fetched.
                            MessageSet ms1 = new MessageSet();
                            int fetchedCount = 0;
                            for (int j = startSet; j < endSet; j++)
                            {
                                try
                                {
                                    // Ids of -1 are skipped, so the group set holds only ids that
                                    // ms returned. An exception while reading an id is logged and
                                    // the loop moves on to the next index.
                                    int id = ms.GetId(j);
                                    if (id == -1) continue;
                                    ms1.InsertId(id);
                                }
                                catch (Exception)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", " for (int i = startIndex; i < endIndex; i++)" + totalLoops.ToString());
                                }
                                counter++;
                            }
                            m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "check 1 " + i.ToString());
                            EmailBundle bundle = new EmailBundle();
                            EmailBundle bundle1 = new EmailBundle();
                            // Headers and full messages are fetched as two separate bundles for
                            // the same set. Later code pairs them by position, and it passes the
                            // header copy to listeners when the full message is missing.
                            bundle = impClient.FetchHeaders(ms1);
                            bundle1 = impClient.FetchBundle(ms1);
                            // The window is advanced before the result is checked, so the retry
                            // path below steps it back to fetch the same group again.
                            startSet = startSet + downloadGroupCount;
                            endSet = endSet + downloadGroupCount;

                            fetchedCount++;
                            // A null or empty full bundle is treated as a network interruption.
                            // Each failure waits 20 seconds. The first two failures retry the same
                            // group, the third and fourth give a group up, and the fifth stops the
                            // download.
                            if (bundle1 == null || bundle1.MessageCount == 0)
                            {
                                Thread.Sleep(20000);

                                fetchBundleRetries++;
                                m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "Total loops " + totalLoops.ToString());

                                // Retries 1 and 2 undo the window advance and decrement i so the
                                // for loop repeats this group. They also reconnect, log in and
                                // reselect the mailbox in the FolderName field, not fName, before
                                // trying again.
                                if (fetchBundleRetries <= 2)
                                {
                                    startSet = startSet - downloadGroupCount;
                                    endSet = endSet - downloadGroupCount;
                                    i--;
                                    m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "fetchBundleRetries" + fetchBundleRetries);
                                    impClient.Connect("imap.gmail.com");
                                    impClient.Login(UName, PassWord);
                                    bool r = impClient.SelectMailbox(FolderName);
                                    continue;
                                }

                                // Retries 3 and 4 report the group as interrupted and go on to the
                                // next window, which was already advanced above.
                                if (fetchBundleRetries < 5)
                                {
                                    if (OnMailReadEvent != null)
                                    {
                                        try
                                        {
                                            m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "IN -> bundle.MessageCount == 0");

                                            // fetchedCount is 1 here, so k runs from 1 to
                                            // downloadGroupCount-1. Listeners get
                                            // downloadGroupCount-1 NetworkInterrupt events with a
                                            // null email, which is 99 events for groups of 100.
                                            for (int k = fetchedCount; k < downloadGroupCount; k++)
                                            {
                                                OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, null, indexCounter, "NetworkInterrupt"));
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    // The remaining count is reduced by the same
                                    // downloadGroupCount-1, so the outer while loop can still
                                    // reach zero without these messages.
                                    messagesCounterLevel -= downloadGroupCount - fetchedCount;
                                    m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "fetchBundleRetries" + fetchBundleRetries);
                                    impClient.Connect("imap.gmail.com");
                                    impClient.Login(UName, PassWord);
                                    bool r = impClient.SelectMailbox(FolderName);
                                    continue;
                                }

                                // On the fifth failure without a success in between, one last
                                // NetworkInterrupt event is raised. The shared stop flag is then
                                // set, so any loop that checks it also ends, and the method
                                // returns false.
                                if (OnMailReadEvent != null)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "IN -> bundle.MessageCount == 0");
                                    OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, null, indexCounter, "NetworkInterrupt"));
                                }

                                m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "IN -> m_stopDownLoading = true");
                                m_stopDownLoading = true;
                                return false;
                            }

                            int emailErrorCount = 0;
                            string errorMsg = null;
                            m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "Else part");
                            // A successful group fetch clears the failure count.
                            fetchBundleRetries = 0;
                        // Label A lets the loop restart from emailErrorCount after a reconnect,
                        // which skips messages already reported.
                        A:
                            for (int m = emailErrorCount; m < bundle1.MessageCount; m++)
                            {
                                try
                                {
                                    // The stop flag is checked before each message, so a
                                    // stopDownloading(true) call ends the download between two
                                    // messages.
                                    if (m_stopDownLoading)
                                        return false;

                                    messagesCounterLevel--;
                                    Email email = null;
                                    Email receivedEmail = null;
                                    try
                                    {
                                        try
                                        {
                                            // A failure while reading the header copy is only
                                            // logged. In that case email stays null and the full
                                            // message is still used.
                                            email = bundle.GetEmail(m);
                                        }
                                        catch (System.Exception ee)
                                        {
                                            m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", ee);
                                        }

                                        receivedEmail = bundle1.GetEmail(m);

                                        // A null full message at position m is handled as a
                                        // dropped session. Listeners get the header copy, and
                                        // after a 20 second wait and a reconnect the loop resumes
                                        // at m+1 on the same bundle objects, which are not fetched
                                        // again.
                                        if (receivedEmail == null)
                                        {
                                            try
                                            {
                                                if (OnMailReadEvent != null)
                                                {
                                                    OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, email, indexCounter, errorMsg));
                                                }
                                            }
                                            catch (System.Exception readEx)
                                            {
                                                m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", (Exception)readEx);
                                            }

                                            emailErrorCount = m + 1;
                                            Thread.Sleep(20000);
                                            impClient.Connect("imap.gmail.com");
                                            impClient.Login(UName, PassWord);
                                            bool r = impClient.SelectMailbox(FolderName);
                                            goto A;
                                        }
                                    }
                                    catch (System.Exception fetchEx)
                                    {
                                        // The exception is not rethrown. Its message and stack
                                        // trace, joined by '|', go to listeners in the event below
                                        // together with whatever receivedEmail holds.
                                        errorMsg = fetchEx.Message + "|" + fetchEx.StackTrace;
                                    }

                                    // Each message yields one OnMailReadEvent, and receivedEmail
                                    // is null if fetching it threw.
                                    if (OnMailReadEvent != null)
                                    {
                                        string subj = receivedEmail != null ? receivedEmail.Subject : null;
                                        OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, receivedEmail, indexCounter, errorMsg));
                                    }

                                }
                                catch (System.Exception e)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", e);
                                }
                            }

                            // Progress is reported once per group, not per message.
                            if (OnProgressEvent != null)
                            {
                                OnProgressEvent(this, new OnProgressEventArgs(m_UserName, Message, indexCounter));
                            }
                        }
                        catch (Exception ex)
                        {
                            m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", ex);
                        }
                    }
                    #endregion
                }
                else
                {
                    // This branch handles a tail of fewer than downloadGroupCount messages, and it
                    // checks the stop flag before fetching.
                    if (m_stopDownLoading)
                        return false;

                    try
                    {
                        MessageSet ms1 = new MessageSet();
                        // The tail starts where the handled messages end. With 250 ids and 50
                        // remaining, startIndex is 200 and the loop collects ids 200 through 249.
                        int startIndex = ms.Count - messagesCounterLevel;

                        for (; startIndex <= ms.Count - 1; startIndex++)
                        {
                            try
                            {
                                int id = ms.GetId(startIndex);
                                ms1.InsertId(id);
                                counter++;
                            }
                            catch (System.Exception ee)
                            {
                                m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", ee);
                            }
                        }
                        EmailBundle bundle = new EmailBundle();
                        EmailBundle bundle1 = new EmailBundle();
                        bundle = impClient.FetchHeaders(ms1);
                        bundle1 = impClient.FetchBundle(ms1);
                        int fetchBundleRetries = 0;

                        // This retry loop treats a null bundle or an empty header bundle as a
                        // failure and accepts an empty full bundle. Each pass reports one
                        // NetworkInterrupt, waits 20 seconds, reconnects and fetches both bundles
                        // again.
                        while (bundle == null || bundle1 == null || bundle.MessageCount == 0)
                        {
                            fetchBundleRetries++;
                            // On the third failed pass the stop flag is set and the method returns
                            // true. The group branch returns false when it gives up.
                            if (fetchBundleRetries >= 3)
                            {
                                m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "IN -> m_stopDownLoading_TWO = true");
                                m_stopDownLoading = true;
                                return true;
                            }

                            if (OnMailReadEvent != null)
                            {
                                try
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", "IN -> bundle.MessageCount == 0");
                                    OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, null, indexCounter, "NetworkInterrupt"));
                                }
                                catch (System.Exception e)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", e);
                                }
                            }

                            Thread.Sleep(20000);
                            impClient.Connect("imap.gmail.com");
                            impClient.Login(UName, PassWord);
                            bool r = impClient.SelectMailbox(FolderName);
                            bundle = impClient.FetchHeaders(ms1);
                            bundle1 = impClient.FetchBundle(ms1);
                        }

                        try
                        {
                            string errorMsg = null;
                            int emailErrorCount = 0;
                        // As in the group branch, label A restarts the loop from emailErrorCount
                        // after a reconnect.
                        A:
                            for (int i = emailErrorCount; i < bundle1.MessageCount; i++)
                            {
                                try
                                {
                                    if (m_stopDownLoading)
                                        return false;

                                    Email receivedEmail = null;
                                    Email email = null;

                                    try
                                    {
                                        messagesCounterLevel--;
                                        email = bundle.GetEmail(i);
                                        receivedEmail = bundle1.GetEmail(i);

                                        // A missing full message is reported with its header copy
                                        // and no error text. The counter is decremented a second
                                        // time for that message, and after a reconnect the loop
                                        // resumes at i+1, without the 20 second wait used in the
                                        // group branch.
                                        if (receivedEmail == null)
                                        {
                                            try
                                            {
                                                if (OnMailReadEvent != null)
                                                    OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, email, indexCounter, null));
                                            }
                                            catch { }

                                            emailErrorCount = i + 1;
                                            messagesCounterLevel--;
                                            impClient.Connect("imap.gmail.com");
                                            impClient.Login(UName, PassWord);
                                            bool r = impClient.SelectMailbox(FolderName);
                                            goto A;
                                        }
                                    }
                                    catch (System.Exception e)
                                    {
                                        errorMsg = e.Message + "|" + e.StackTrace;
                                    }
                                    if (OnMailReadEvent != null)
                                    {
                                        string subj = receivedEmail != null ? receivedEmail.Subject : null;
                                        OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, receivedEmail, indexCounter, errorMsg));
                                        // errorMsg is cleared after each report, so an error is
                                        // attached only to the message that raised it.
                                        errorMsg = null;
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", e);
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", e);
                        }
                        // One progress event covers the whole tail.
                        if (OnProgressEvent != null)
                        {
                            OnProgressEvent(this, new OnProgressEventArgs(m_UserName, Message, indexCounter));
                        }
                    }
                    catch (System.Exception e)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, "IterateMails", e);
                    }
                }
                // success becomes true when an outer pass ends without an early return. Exceptions
                // inside the pass are logged and do not clear it.
                success = true;
            }

            return success;
        }

        #endregion
        /// <summary>
        /// Method for iterating through headers
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IterateHeaders(MessageSet ms, string fName, Imap impClient, string UName, string PassWord)
        {
            // A single pass always covers every id, so the loop runs at most once. With 1 to 49
            // ids the method returns false after reporting them all. With 50 or more the remainder
            // goes negative and the method returns true. With no ids it returns true without
            // fetching. A null bundle returns false.
            bool success = false;

            EmailBundle bundle = new EmailBundle();
            //Here count of items of messageset ms is assigned to totalCount.    
            int totalCount = ms.Count;
            int remainingCount = ms.Count;

            try
            {
                #region Do Iteration .
                while (remainingCount > 0)
                {
                    //Get quotient of count of item's divided by 50 and assign it to(integer) 
                    int lastForn = remainingCount / 50;
                    // totalParts and PercentageFolder are shared fields derived from lastForn. For
                    // example, 120 ids give lastForn 2, totalParts 3 and PercentageFolder 33.
                    totalParts = lastForn + 1;
                    PercentageFolder = 100 / totalParts;
                    Message = "Downloading.";
                    int val = 0;
                    int percentage = 0;
                    // Under 50 ids there is one fetch for the whole set, and percentage is
                    // 100*(i+1)/count, so the third of 30 headers reports 10.
                    if (lastForn == 0)
                    {
                        bundle = impClient.FetchHeaders(ms);
                        if (bundle == null) return success;

                        for (int i = 0; i < bundle.MessageCount; i++)
                        {
                            try
                            {
                                percentage = (100 * (i + 1)) / (bundle.MessageCount);
                                Email email = bundle.GetEmail(i);
                                if (OnMailReadEvent != null)
                                    OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, email, percentage, null));
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if (OnProgressEvent != null)
                        {
                            // PercentageWhole is a shared field that this method reports but does
                            // not compute.
                            OnProgressEvent(this, new OnProgressEventArgs(m_UserName, Message, PercentageWhole));
                        }
                        val = ms.Count;
                    }
                    else //count/50 is at least 1
                    {
                        // Each part takes a window of 100 ids, [low, high), clipped to ms.Count,
                        // while the number of parts comes from dividing by 50. For 120 ids, the
                        // two parts cover ids 0-99 and 100-119.
                        int totalCounter = 0;
                        int low = 0;
                        int high = 100;
                        for (int part = 1; part <= lastForn; part++)
                        {
                            MessageSet subSet = new MessageSet();
                            for (int i = low; i < high && i < ms.Count; i++)
                            {
                                int id = ms.GetId(i);
                                subSet.InsertId(id);
                            }
                            bundle = impClient.FetchHeaders(subSet);
                            if (bundle == null) return success;

                            for (int i = 0; i < bundle.MessageCount; i++)
                            {
                                // percentage is the number of headers already reported, not
                                // counting this one, over the whole set. totalCounter advances
                                // only when a handler is attached, so with no handler it stays 0.
                                percentage = (100 * totalCounter) / (ms.Count);
                                Email email = bundle.GetEmail(i);
                                if (OnMailReadEvent != null)
                                {
                                    OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, newPath, email, percentage, null));
                                    totalCounter++;
                                }
                            }
                            // Each part reports the percentage computed for its last header.
                            if (OnProgressEvent != null)
                            {
                                OnProgressEvent(this, new OnProgressEventArgs(m_UserName, Message, percentage));
                            }
                            low += 100;
                            high += 100;
                        }
                        // val is lastForn*100, which is never less than the number of ids covered,
                        // so remainingCount ends at zero or below. For 120 ids it is 120-200 =
                        // -80.
                        val = lastForn * 100;
                    }
                    remainingCount = totalCount - val;
                    val = remainingCount;
                    // A zero remainder is only possible with 1 to 49 ids, and it returns here
                    // while success is still false. A negative remainder falls through, and the
                    // while test then ends the loop.
                    if (val == 0)
                    {
                        if (OnProgressEvent != null)
                        {
                            OnProgressEvent(this, new OnProgressEventArgs(fName, Message, PercentageWhole));
                        }
                        return success;
                    }
                    else
                    {
                        if (OnProgressEvent != null)
                        {
                            OnProgressEvent(this, new OnProgressEventArgs(fName, Message, PercentageWhole));
                        }
                    }
                } 
                #endregion
                success = true;
            }
            catch (Exception ex)
            {
                // Any exception during the pass makes the method return false after logging.
                success = false;
                m_objExceptionLogger.LogError(CLASS_NAME, "IterateHeaders", ex);
            }
            return success;
        }

        /// <summary>
        /// save eml retrieved using messagesets
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveEmlFromMSet(Chilkat.Imap ImapClient, EmailBundle eBundle, string fname, string userName, string passWord, MessageSet mSet)
        {
            // Positions are 1-based: bundle position i pairs with mSet id i-1.
            int startIndex = 1;
        A:
            if (eBundle.MessageCount != 0)
            {
                for (int i = startIndex; i <= eBundle.MessageCount; i++)
                {
                    try
                    {
                        Email email = null;
                        Email email1 = null;
                        try
                        {
                            email = eBundle.GetEmail(i);
                        }
                        catch { }
                        // The saved message is the one fetched by id. HasUids tells the server
                        // whether the ids are UIDs or sequence numbers.
                        email1 = ImapClient.FetchSingle(mSet.GetId(i - 1), mSet.HasUids);
                        Classes.EmailClass ec = new Classes.EmailClass(email1);
                        // A null fetch is treated as a dropped session. The client disconnects,
                        // reconnects, logs in, reselects fname and restarts at the next position,
                        // so the failed message is skipped rather than retried.
                        if (email1 == null)
                        {
                            ImapClient.Disconnect();

                            startIndex = i + 1;
                            ImapClient.Connect("imap.gmail.com");
                            ImapClient.Login(userName, passWord);
                            ImapClient.SelectMailbox(fname);
                            goto A;
                        }
                        // The file is written by generateEMLPath, which replaces the intYear and
                        // newPath arguments with its own values.
                        generateEMLPath(email1, intYear, newPath, fname);
                    }
                    catch (Exception e)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, "SaveEmlFromMSet", e);
                    }
                }
            }
        }

        /// <summary>
        /// save empty folder created
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveEmptyFolder(string fname, int intYr)
        {
            try
            {
                // The method builds m_DestiPath/Profile/m_UserName/m_downloadStartTimeFactor/fname
                // and creates each level. Directory.CreateDirectory leaves existing levels as they
                // are. newPath and newFileName are left holding the final folder and its name.
                PercentageFolder = 100;
                intYr = intYear;
                newPath = Path.Combine(m_DestiPath, "Profile");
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
            catch (Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "SaveEmptyFolder", e);
            }
        }

        /// <summary>
        /// generate path for saving eml
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void generateEMLPath(Email email, int Year, string Path, string folderName)
        {
            try
            {
                // The Year and Path arguments are overwritten. The file location depends only on
                // the shared fields, folderName and the subject, and Year takes the year of the
                // message date.
                string rawData = email.GetMime();
                StreamWriter sw;
                DateTime dateTime = email.EmailDate;
                Year = dateTime.Year;

                // This is the same directory chain as in SaveEmptyFolder, rebuilt and created for
                // every message. The shared newFileName field is reused as a working value.
                Path = System.IO.Path.Combine(m_DestiPath, "Profile");
                System.IO.Directory.CreateDirectory(Path);

                newFileName = m_UserName;
                Path = System.IO.Path.Combine(Path, newFileName);
                System.IO.Directory.CreateDirectory(Path);

                newFileName = m_downloadStartTimeFactor;
                Path = System.IO.Path.Combine(Path, newFileName);
                System.IO.Directory.CreateDirectory(Path);


                newFileName = folderName;
                Path = System.IO.Path.Combine(Path, newFileName);
                System.IO.Directory.CreateDirectory(Path);

                // A null Subject throws here. The catch logs it, and no file is written for that
                // message.
                string subject = email.Subject.ToString();
                // Characters that Path.GetInvalidFileNameChars reports for the current platform
                // become '_'. On Windows, 'Re: a/b' becomes 'Re_ a_b'.
                foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars())
                {
                    subject = subject.Replace(invalidChar, '_');
                }
                newFileName = subject + ".eml";
                int nameSuffix = 1;
                // Name clashes get a counter suffix starting at 1. A second 'Re_ a_b' becomes 'Re_
                // a_b_1.eml' and a third becomes 'Re_ a_b_2.eml'.
                while (System.IO.File.Exists(System.IO.Path.Combine(Path, newFileName)))
                {
                    newFileName = subject + "_" + nameSuffix + ".eml";
                    nameSuffix++;
                }
                Path = System.IO.Path.Combine(Path, newFileName);

                // The file is opened in append mode, although the loop above picks a name that
                // does not exist yet. WriteLine adds a line terminator after the MIME text.
                sw = new StreamWriter(Path, true);
                sw.WriteLine(email.GetMime());
                sw.Close();
            }
            catch (System.Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "generateEMLPath", e);
            }
        }

        /// <summary>
        /// This wrapper passes the stored credentials to IterateHeaders, discards the result and
        /// logs any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void retrieveHeaders(MessageSet messageSet, Imap imapClient, string folderName)
        {
            try
            {
                IterateHeaders(messageSet, folderName, imapClient, m_UserName, m_Password);
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "retrieveHeaders", e);
            }
        }

        /// <summary>
        /// This wrapper passes the stored credentials and group size to IterateMails, discards the
        /// result and logs any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void retrieveandCreateEmailClObject(MessageSet messageset, Imap imapClient, string folderName, int downloadGroupCount)
        {
            try
            {
                IterateMails(messageset, folderName, imapClient, m_UserName, m_Password, downloadGroupCount);
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "retrieveandCreateEmailClObject", e);
            }
        }

        /// <summary>
        /// Numbers 1 to 12 map to three-letter uppercase month names. Any other number returns an
        /// empty string, while getMonthValue returns null for the same input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getMonthByName(int intnoOfMonth)
        {
            string strmonth = "";

            try
            {
                switch (intnoOfMonth)
                {
                    case 1:
                        strmonth = "JAN";
                        break;

                    case 2:
                        strmonth = "FEB";
                        break;

                    case 3:
                        strmonth = "MAR";
                        break;

                    case 4:
                        strmonth = "APR";
                        break;

                    case 5:
                        strmonth = "MAY";
                        break;

                    case 6:
                        strmonth = "JUN";
                        break;

                    case 7:
                        strmonth = "JUL";
                        break;

                    case 8:
                        strmonth = "AUG";
                        break;

                    case 9:
                        strmonth = "SEP";
                        break;

                    case 10:
                        strmonth = "OCT";
                        break;

                    case 11:
                        strmonth = "NOV";
                        break;

                    case 12:
                        strmonth = "DEC";
                        break;
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "getMonthByName", e);
            }
            return strmonth;
        }
        /// <summary>
        /// function is used for getting the all the folder in the email account
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Mailboxes getAllFolders(Imap imap, string FPath)
        {
            Mailboxes objMailBoxCl = null;
            String RefName = FPath;
            String SearchPattern = "*";
            try
            {
                // The method lists every mailbox under the reference name FPath. In an IMAP LIST,
                // '*' matches any characters, including the hierarchy delimiter, so nested folders
                // are included. The result is null if the listing fails or throws.
                objMailBoxCl = imap.ListMailboxes(RefName, SearchPattern);

                if (objMailBoxCl == null)
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "getAllFolders", e);
            }
            return objMailBoxCl;
        }

        #endregion
        #region Connection settings to Imap Server
        /// <summary>
        /// SSL is enabled and the Chilkat component is unlocked before connecting to
        /// imap.gmail.com. If either credential is null, the result is the connect result;
        /// otherwise the login result overwrites it. A failed connect also stores the client's
        /// LastErrorText in m_ErrorMessage. An exception is logged, and isConnected is returned
        /// with the value it held when the exception occurred.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean ConnectToImapServer(ref Chilkat.Imap imapClient, string Username, string Password)
        {
            bool isConnected = false;
            bool isLogged = false;

            imapClient.Ssl = true;
            imapClient.UnlockComponent("CHILKAT_UNLOCK_CODE");

            try
            {
                isConnected = imapClient.Connect("imap.gmail.com");
                if (isConnected)
                {
                    if (ConnectionSuccessEvent != null)
                    {
                        BackupErrorMessages objBackupError = new BackupErrorMessages();
                        ConnectionSuccessEvent(this, new ConnectionSuccessEventArgs("imap.gmail.com", (int)Events.BackupECodeEnum.CONNECTION_TO_THE_IMAP_SERVER_SUCCESS, "LOGIN TO THE SERVER SUCCESSFUL."));
                    }

                    if (Username != null && Password != null)
                    {
                        isConnected = imapClient.Login(Username, Password);

                        if (isConnected)
                        {
                            if (OnLoginSuccessEvent != null)
                            {
                                BackupErrorMessages objBackupError = new BackupErrorMessages();
                                // Login events report the m_UserName field, not the Username
                                // argument.
                                OnLoginSuccessEvent(this, new OnLoginSuccessEventArgs(m_UserName, (int)Events.BackupECodeEnum.LOGIN_SUCCESS, "LOGIN SUCCEEDED."));
                            }
                        }
                        else
                        {
                            if (OnLoginFailureEvent != null)
                            {
                                BackupErrorMessages objBackupError = new BackupErrorMessages();
                                OnLoginFailureEvent(this, new OnLoginFailureEventArgs(m_UserName, (int)Events.BackupECodeEnum.USER_NAME_AND_PASSWORD_IS_INCORRECT, "LOGIN FAILED BECAUSE OF INCORRECT USER NAME AND PASSWORD."));
                            }
                        }
                    }
                }
                else
                {
                    m_ErrorMessage = imapClient.LastErrorText;

                    if (ConnectionFailureEvent != null)
                    {
                        BackupErrorMessages objBackupError = new BackupErrorMessages();
                        ConnectionFailureEvent(this, new ConnectionFailureEventArgs("imap.gmail.com", 1, "CONNECTION TO THE SERVER FAILED."));
                    }
                    m_objExceptionLogger.LogError(CLASS_NAME, "ConnectToImapServer", "CONNECTION TO THE IMAP SERVER FAILED.");
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "ConnectToImapServer", ex);
            }
            return isConnected;
        }

        #endregion
        #region Private methods
        /// <summary>
        /// The result is day, month and year joined by '-'. The day is not zero-padded and the
        /// month comes from getMonthValue, so 5 March 2021 gives '5-' + MessageClass.March +
        /// '-2021'.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getDateString(DateTime date)
        {
            string dateString = null;
            dateString = date.Day.ToString() + "-";
            dateString = dateString + getMonthValue(date.Month) + "-";
            dateString = dateString + date.Year;
            return dateString;
        }

        /// <summary>
        /// Numbers 1 to 12 return the matching MessageClass month constant, and any other number
        /// returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getMonthValue(int number)
        {
            string month = null;
            try
            {
                switch (number)
                {
                    case 1:
                        month = Classes.MessageClass.January;
                        break;

                    case 2:
                        month = Classes.MessageClass.February;
                        break;

                    case 3:
                        month = Classes.MessageClass.March;
                        break;

                    case 4:
                        month = Classes.MessageClass.April;
                        break;

                    case 5:
                        month = Classes.MessageClass.May;
                        break;

                    case 6:
                        month = Classes.MessageClass.June;
                        break;

                    case 7:
                        month = Classes.MessageClass.July;
                        break;

                    case 8:
                        month = Classes.MessageClass.August;
                        break;

                    case 9:
                        month = Classes.MessageClass.September;
                        break;

                    case 10:
                        month = Classes.MessageClass.October;
                        break;

                    case 11:
                        month = Classes.MessageClass.November;
                        break;

                    case 12:
                        month = Classes.MessageClass.December;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "[ getMonthValue ] ", ex);
            }
            return month;
        }
        #endregion

        /// <summary>
        /// Function is used to cancel the download of email items while downloading.
        /// If true is returned then cancel the while downloading whatever the iteration is going on. 
        /// </summary>
        /// <param name="f_stopDownloading">true to stop the running download</param>
        /// <returns>the stored stop flag</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean stopDownloading(Boolean f_stopDownloading)
        {
            try
            {
                // The method is static, so the flag it sets is shared by every instance, and a
                // stop issued here ends IterateMails in any instance at its next check.
                // IterateMails sets the flag to true itself after repeated fetch failures but
                // never clears it. The flag stays set until false is stored, for example through
                // this method.
                m_stopDownLoading = f_stopDownloading;
            }
            catch (Exception)
            {
                //Handling is not compulsory as we ar just storing the bool. At the time of while download we will check for the value.
            }
            return m_stopDownLoading;
        }
    }
}

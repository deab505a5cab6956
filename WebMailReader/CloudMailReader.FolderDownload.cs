/*
 * Downloads a mail account's folders and later removes the downloaded mails from the server, using
 * tagged IMAP commands ("$ SELECT", "$ UID STORE", "$ EXPUNGE") sent over an SslStream.
 * DownloadFolderMails selects a folder, gets its UID list, splits it into batches and queues each
 * batch to the thread pool through startIteration. m_intThreadCounter and m_ManualResetEvent
 * throttle and await those batches, and entries left in m_InvalidMailList get up to three more
 * rounds through downloadInvalidMails. Deletion walks m_folderList, flags each downloaded mail,
 * then purges the collected UIDs from the trash folder. Stop requests, connectivity results and
 * LastErrorCode are shared state that every loop checks between steps.
 */
using System;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace TORTEZA.WebMailReader
{
    partial class CloudMailReader : Reader.Reader2.ICloudReader.ICloudReader
    {
        //************************
        //Purpose   : This method closed the TCP connection established between server and local system.
        //Interface : void  closeTCPConnection()
        //Parameters: none
        //Return	: none
        //***********************
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void closeTCPConnection()
        {
            // Two branches cover two states. If the client reports it is not connected, only its
            // socket is closed and m_tcpClient stays set until the tail below. If it is connected,
            // the socket is disconnected, closed, and the client is released.
            try
            {
                m_objLogFile.LogInformation(this.CLASS_NAME + "  --closeTCPConnection-- In closeTCPConnection method.");

                // Clear the earlier connection totally.
                if (m_tcpClient != null && !m_tcpClient.Connected)
                {
                    // m_tcpClient is not cleared in this branch, so the Close and null assignment
                    // at the end of the method finish the cleanup.
                    if (m_tcpClient.Client.Connected)
                        m_tcpClient.Client.Close();
                }

                if (m_tcpClient != null && m_tcpClient.Connected)
                {
                    if (m_tcpClient.Client.Connected)
                    {
                        // Passing false to Disconnect means this socket cannot be reused for a new
                        // connection, so any later session must create a new client.
                        m_tcpClient.Client.Disconnect(false);
                        m_tcpClient.Client.Close();
                    }
                    m_tcpClient.Close();
                    // Clearing the field here makes the null check at the end skip a second Close
                    // on the same client.
                    m_tcpClient = null;
                }
            }
            catch (Exception exception)
            {
                // The error is logged and not rethrown, so callers cannot tell that the close
                // failed.
                m_objLogFile.LogError(this.CLASS_NAME, " closeTCPConnection--", exception);
                m_tcpClient.Close();
            }
            m_objLogFile.LogInformation(this.CLASS_NAME + "  --closeTCPConnection-- Out closeTCPConnection method.");
            // This tail runs after both the normal path and the catch, so every normal exit leaves
            // m_tcpClient null.
            if(m_tcpClient !=null)
                m_tcpClient.Close();
            m_tcpClient = null;

        }

        /// <summary>
        /// method to delete downloaded mails
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteServerMails()
        {
            // This local stream is used only when no shared sslGlobalStream exists. Otherwise the
            // existing authenticated stream is reused and no new connection is made.
            SslStream sslStream = null;
            try
            {
                // With no shared stream, a new client is created with CreateTcpClient(1), given
                // timeouts, wrapped in SSL and logged in before any delete command is sent.
                if (sslGlobalStream == null)
                {
                    CreateTcpClient(1);
                    // isUse_Max_Value selects a fixed 60000 ms (one minute) socket receive
                    // timeout. Otherwise the configured RECEIVE_tIMEOUT applies.
                    if (this.isUse_Max_Value)
                        this.m_tcpClient.ReceiveTimeout = 60000;
                    else
                        this.m_tcpClient.ReceiveTimeout = this.RECEIVE_tIMEOUT;
                    // use QSL stream instead of tcpClient to connect with server
                    sslStream = new SslStream(m_tcpClient.GetStream());
                    // 180000 ms is three minutes. This read timeout applies to the SSL stream and
                    // is separate from the socket's receive timeout set above.
                    sslStream.ReadTimeout = 180000;
                    // AuthenticateAndLogin takes the stream by ref and may replace it. Mails are
                    // deleted only when it returns true. A false return ends the method with no
                    // error logged.
                    if (AuthenticateAndLogin(ref sslStream))
                    {
                        DeleteDownloadedMails(sslStream);
                    }
                }
                else
                    DeleteDownloadedMails(sslGlobalStream);
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so the caller gets no sign that deletion
                // stopped part way.
                m_objLogFile.LogError(this.CLASS_NAME, "DeleteServerMails", exception);

            }
            m_objLogFile.LogInformation(this.CLASS_NAME + " DeleteServerMails Out DeleteServerMails Method.");

        }

        /// <summary>
        /// Deletes mails for every folder in m_folderList that has a MailList. Each UID is flagged
        /// through deleteTheMailAfterDownloadComplete, and the UIDs it returns are then purged from
        /// the trash. Reconnects replace the stream passed in, so later commands go to the new
        /// connection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteDownloadedMails(SslStream sslStream)
        {

            m_objLogFile.LogInformation(this.CLASS_NAME + " DeleteDownloadedMails In DeleteDownloadedMails Method.");
            FolderContainEntry folderDeleteEntry = null;
            ReceiveResponseParams p_Params = null;
            String Mailuid;
            // Holds the UIDs returned for the current folder only. It is rebuilt for each folder
            // and then handed to DeleteMailsFromTrash.
            ArrayList Uid_InTrashList = null;

            try
            {
                foreach (String folderName in this.m_folderList.Keys)
                {
                    // Before each folder a lost connection is retried up to
                    // RETRY_DOWNLOADING_COUNT times, stopping at the first success. The folder is
                    // then processed whatever the outcome.
                    if (!m_tcpClient.Connected || !sslStream.CanWrite)
                    {
                        for (int retryCunt = 0; retryCunt < RETRY_DOWNLOADING_COUNT; retryCunt++)
                        {
                            if (RETRY_Connection(ref sslStream))
                            { break; }

                        }
                    }
                    folderDeleteEntry = this.m_folderList[folderName];
                    // Folders without a MailList have nothing downloaded to delete and are
                    // skipped.
                    if (folderDeleteEntry.MailList == null)
                    {
                        continue;

                    }


                    p_Params = null;
                    p_Params = new ReceiveResponseParams();
                    // The folder name is inserted as stored in DownloadFolderName, so any quoting
                    // the server needs must already be part of that value.
                    p_Params.command = "$ SELECT " + folderDeleteEntry.DownloadFolderName + Environment.NewLine;
                    p_Params.ssl = sslStream;
                    if (!p_Params.result)
                    {
                        continue;
                    }

                    Uid_InTrashList = new ArrayList();
                    foreach (string Uid in folderDeleteEntry.MailList.Keys)
                    {
                        // isStaus records whether a usable connection exists for this UID. If
                        // every reconnect attempt fails, the remaining UIDs of the folder are
                        // abandoned, but the trash purge at the end of the folder still runs for
                        // the UIDs already collected.
                        bool isStaus = true;

                        // RETRY_Connection takes p_Params.ssl by ref, so a reconnect replaces the
                        // stream used for the rest of this folder, including the trash purge.
                        if (!m_tcpClient.Connected || !p_Params.ssl.CanWrite)
                        {
                            isStaus = false;
                            for (int retryCunt = 0; retryCunt < RETRY_DOWNLOADING_COUNT; retryCunt++)
                            {
                                // use QSL stream instead of tcpClient to connect with server
                                if (RETRY_Connection(ref p_Params.ssl))
                                {
                                    isStaus = true;
                                    break;
                                }

                            }

                        }
                        if (!isStaus)
                        {
                            break;
                        }
                        // These replies are not appended to a mail file.
                        p_Params.bAppendDataTofile = false;
                        receiveResponse(p_Params);
                        // A forced close means the connection dropped during the request. After
                        // the reconnect attempts the same request is sent again once, whether or
                        // not a reconnect succeeded.
                        if (p_Params.isForceFullyCloseConnection)
                        {

                            for (int retryCunt = 0; retryCunt < RETRY_DOWNLOADING_COUNT; retryCunt++)
                            {
                                // use QSL stream instead of tcpClient to connect with server
                                if (RETRY_Connection(ref p_Params.ssl))
                                {
                                    isStaus = true;
                                    break;
                                }

                            }
                            receiveResponse(p_Params);
                        }
                        // A non-null return is a UID to purge from the trash. For example, with
                        // three UIDs in MailList and two non-null returns, the list passed to
                        // DeleteMailsFromTrash holds two entries.
                        Mailuid = deleteTheMailAfterDownloadComplete(p_Params.ssl, folderDeleteEntry.MailList[Uid].Mail_Uid);
                        if (Mailuid != null)
                        {
                            Uid_InTrashList.Add(Mailuid);
                        }

                    }
                    // Runs once per folder with that folder's UIDs. An empty list makes
                    // DeleteMailsFromTrash return without sending anything.
                    DeleteMailsFromTrash(Uid_InTrashList, p_Params.ssl);
                }

            }
            catch (Exception exception)
            {
                // Any exception ends the loop, so later folders are not processed in this call.
                m_objLogFile.LogError(this.CLASS_NAME, "DeleteDownloadedMails", exception);

            }
            m_objLogFile.LogInformation(this.CLASS_NAME + " DeleteDownloadedMails Out DeleteDownloadedMails Method.");


        }



        /// <summary>
        /// method to delete the mail from trash which are moved to the trash after mail is deleted on local server
        /// </summary>
        /// <param name="Uid_InTrashList">UIDs of the mails moved to the trash</param>
        /// <param name="sslStream">stream connected to the server</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteMailsFromTrash(ArrayList Uid_InTrashList, SslStream sslStream)
        {
            // Selects the trash folder, marks each UID as \Deleted and \Seen, then expunges. On a
            // forced close, each step reconnects and is repeated.
            m_objLogFile.LogInformation(this.CLASS_NAME + " DeleteMailsFromTrash In DeleteMailsFromTrash Method.");
            ReceiveResponseParams p_Params = null;
            String strResponse;


            try
            {
                bool isStaus = true;
                // A null or empty list sends no commands at all, not even the SELECT.
                if (Uid_InTrashList == null || Uid_InTrashList.Count == 0)
                    return;
                p_Params = null;
                p_Params = new ReceiveResponseParams();
                try
                {
                    // The Gmail trash folder name is quoted because it contains brackets and a
                    // slash.
                    p_Params.command = "$ SELECT \"[Gmail]/Trash\"" + Environment.NewLine;
                }
                catch (Exception e)
                {
                    p_Params.command = "$ SELECT \"[Gmail]/Bin\"" + Environment.NewLine;
                }
                p_Params.ssl = sslStream;
                p_Params.bAppendDataTofile = false;
                receiveResponse(p_Params);
                // The fallback to a plain "Trash" folder is taken only when the whole reply equals
                // this exact text, line ending included. Any other failure text skips it.
                if (p_Params.DownloadingString.Equals("$ NO [TRYCREATE] SELECT error - Folder does not exist or server encountered an error" + Environment.NewLine))
                {
                    p_Params.command = "$ SELECT \"Trash\"" + Environment.NewLine;
                    receiveResponse(p_Params);
                }

                // result reflects the last SELECT sent, which is either the Gmail folder or the
                // fallback. If neither was selected, no flags are set and nothing is expunged.
                if (p_Params.result)
                {

                    foreach (String uid in Uid_InTrashList)
                    {

                        // The check reads p_Params.ssl, but a reconnect updates the local
                        // sslStream. Each new params object below picks that stream up.
                        if (!m_tcpClient.Connected || !p_Params.ssl.CanWrite)
                        {
                            for (int retryCunt = 0; retryCunt < RETRY_DOWNLOADING_COUNT; retryCunt++)
                            {

                                // use QSL stream instead of tcpClient to connect with server
                                if (RETRY_Connection(ref sslStream))
                                { break; }
                            }
                        }
                        p_Params = new ReceiveResponseParams();
                        // "+FLAGS.silent" adds the flags without the server echoing the new flag
                        // list. For uid "42" the command is "$ UID STORE 42 +FLAGS.silent
                        // (\Deleted \Seen)".
                        p_Params.command = "$ UID STORE " + uid + " +FLAGS.silent (\\Deleted \\Seen)" + Environment.NewLine;
                        p_Params.ssl = sslStream;
                        p_Params.bAppendDataTofile = false;
                        strResponse = receiveResponse(p_Params);
                        // If the connection dropped during the STORE, the method reconnects and
                        // sends the same STORE for this UID only when a reconnect succeeded. The
                        // next UID then continues on the new stream.
                        if (p_Params.isForceFullyCloseConnection)
                        {
                            isStaus = false;
                            for (int retryCunt = 0; retryCunt < RETRY_DOWNLOADING_COUNT; retryCunt++)
                            {
                                // use QSL stream instead of tcpClient to connect with server
                                if (RETRY_Connection(ref sslStream))
                                {
                                    isStaus = true;
                                    break;
                                }
                            }
                            p_Params = new ReceiveResponseParams();
                            p_Params.command = ("$ UID STORE " + uid + " +FLAGS.silent (\\Deleted \\Seen)" + Environment.NewLine);
                            p_Params.ssl = sslStream;
                            p_Params.bAppendDataTofile = false;

                            if (isStaus)
                            {
                                receiveResponse(p_Params);
                            }
                        }
                    }
                    p_Params = null;
                    p_Params = new ReceiveResponseParams();

                    // EXPUNGE permanently removes every message flagged \Deleted in the selected
                    // trash folder, not only the UIDs in this list.
                    p_Params.command = "$ EXPUNGE" + Environment.NewLine;
                    // use QSL stream instead of tcpClient to connect with server
                    p_Params.ssl = sslStream;
                    p_Params.bAppendDataTofile = false;
                    strResponse = receiveResponse(p_Params);
                    // Uses the same reconnect-and-resend pattern as the STORE above, here for the
                    // expunge.
                    if (p_Params.isForceFullyCloseConnection)
                    {
                        isStaus = false;
                        for (int retryCunt = 0; retryCunt < RETRY_DOWNLOADING_COUNT; retryCunt++)
                        {

                            // use QSL stream instead of tcpClient to connect with server
                            if (RETRY_Connection(ref sslStream))
                            {
                                isStaus = true;
                                break;
                            }
                        }
                        p_Params = new ReceiveResponseParams();
                        p_Params = new ReceiveResponseParams();
                        p_Params.command = "$ EXPUNGE" + Environment.NewLine;
                        p_Params.ssl = sslStream;
                        p_Params.bAppendDataTofile = false;
                        strResponse = receiveResponse(p_Params);
                        if (isStaus)
                        {
                            receiveResponse(p_Params);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged only. No result tells the caller how many UIDs were purged.
                m_objLogFile.LogError(this.CLASS_NAME, "DeleteMailsFromTrash", exception);
            }
            m_objLogFile.LogInformation(this.CLASS_NAME + " DeleteMailsFromTrash Out DeleteMailsFromTrash Method.");
        }



        //*********************************
        //Purpose   : Check the conection and resume it when it was lost.
        //Interface : bool checkForConnection(ref TcpClient p_TCPClient, ref SslStream sslStream, bool resume)
        //Parameters: 
        //			  p_TCPClient           : TCP client.
        //			  sslStream             : secured stream to the server.
        //			  resume                : resume the lost connection.
        //Return	: bool
        //					true	- if the connection was resumed.
        //					false	- if the process was stopped or the connection is not available.
        //***********************************
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkForConnection(ref TcpClient p_TCPClient, ref SslStream sslStream, bool resume)
        {

            // result becomes true only through Resume(). A stop request, a missing network or a
            // connected client all return false, so true means only that a resume took place.
            bool result = false;
            try
            {
                m_objLogFile.LogInformation((this.CLASS_NAME + " checkForConnection In checkForConnection Method."));
                // A stop request takes priority. The error code is recorded and the connection is
                // left untouched.
                if (m_bStopProcess)
                {
                    m_objLogFile.LogInformation("checkForConnectionError Set as : :: DownloadingStopExplicitly");
                    LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadingStopExplicitly;
                }
                else if (p_TCPClient == null || (p_TCPClient != null && (!p_TCPClient.Connected)))
                {
                    // For a null or disconnected client, the network check separates "network
                    // gone" from "session dropped while the network is up".
                    if (InternetConnectionCheck())
                    {
                        // With resume set, the answer is whatever Resume() returns. Without it,
                        // the drop is recorded as NetConnectionDisconnected and
                        // m_bInternetConnection is cleared, which makes the download loops in
                        // DownloadFolderMails stop.
                        if (resume)
                            result = Resume();
                        else
                        {
                            m_objLogFile.LogInformation("checkForConnection ::::Error Set as : :: NetConnectionDisconnected");
                            LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.NetConnectionDisconnected;
                            m_bInternetConnection = false;
                        }
                    }
                    else
                    {
                        m_objLogFile.LogInformation("checkForConnectionError Set as : :: NetworkNorAvaliable");
                        // No network at all is recorded as NetworkNorAvaliable. The connectivity
                        // flag is cleared the same way, so the download loops also stop.
                        LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.NetworkNorAvaliable;
                        m_bInternetConnection = false;
                        result = false;
                    }
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.LogError(this.CLASS_NAME, "checkForConnection", exception);
            }
            m_objLogFile.LogInformation((this.CLASS_NAME + " checkForConnection Out checkForConnection Method."));
            return result;
        }




        /// <summary>
        /// Download every mail in the folder and validate that everymail is retrieved. 
        /// Server commands for download : 
        /// SELECT "INBOX" - to select the folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadFolderMails(String folderName, SslStream sslStream, SysMessagingItems.FolderID p_folderId,
                bool ResumeDownloading, String LastDownloadedUid, String folderPath)
        {
            ReceiveResponseParams p_Params = null;
            try
            {
                m_objLogFile.LogInformation(this.CLASS_NAME + " DownloadFolderMails Start Downloading for folder..." + folderName);
                // A fresh, unsignalled event is made for each folder. Every wait below blocks on
                // this instance until whatever lowers m_intThreadCounter sets it.
                m_ManualResetEvent = new ManualResetEvent(false);
                // Exit the mail while the mail downloding in process
                if (m_bStopProcess)
                {
                    m_objLogFile.LogInformation("DownloadFolderMailsError code set as ::: DownloadingStopExplicitly");
                    LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadingStopExplicitly;
                    return;
                }

                // The network is checked before any command, so an offline run returns with
                // NetworkNorAvaliable and sends nothing.
                if (!InternetConnectionCheck())
                {
                    LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.NetworkNorAvaliable;
                    m_bInternetConnection = false;
                    return;
                }

                p_Params = new ReceiveResponseParams();
                p_Params.command = "$ SELECT " + folderName + Environment.NewLine;
                p_Params.ssl = sslStream;
                p_Params.bAppendDataTofile = false;
                receiveResponse(p_Params);

                // If the first SELECT fails on a live connection, it is sent once more on the same
                // stream. If the connection is gone, retryConnection decides instead. A folder
                // that still cannot be selected is skipped and its LastDownloadedUID is left
                // unchanged.
                if (!p_Params.result)
                {
                    bool status = false;
                    if (m_tcpClient.Connected && p_Params.ssl.CanRead)
                    {
                        p_Params = new ReceiveResponseParams();
                        p_Params.command = "$ SELECT " + folderName + Environment.NewLine;
                        p_Params.ssl = sslStream;
                        p_Params.bAppendDataTofile = false;
                        receiveResponse(p_Params);
                        status = p_Params.result;
                        m_objLogFile.LogInformation("Select folder is " + status);
                    }
                    else
                    {
                        status = retryConnection(folderName, ref sslStream);
                        m_objLogFile.LogInformation("Select folder retrying is " + status);
                    }

                    if (!status)
                    {

                        m_objLogFile.LogError(this.CLASS_NAME, "DownloadFolderMails", "Selection process failed for the folder : " + folderName);
                        return;
                    }
                }
                else
                {
                    m_objLogFile.LogInformation(this.CLASS_NAME + " DownloadFolderMails Select folder successfully--->" + folderName);
                }
                // UidList_Retried is reset before every GetUIDList call, here and in the retry
                // loop below.
                UidList_Retried = false;

                m_UidList = new Dictionary<string, string>();
                // use QSL stream instead of tcpClient to connect with server
                m_UidList = GetUIDList(ResumeDownloading, LastDownloadedUid, sslStream);
                // A null or empty list on a live connection is accepted as is. Only a dropped
                // connection triggers up to RETRY_DOWNLOADING_COUNT reconnects, checking for a
                // stop request before each one.
                if (m_UidList == null || m_UidList.Count == 0)
                {
                    if (!m_tcpClient.Connected)
                    {
                        m_objLogFile.LogInformation("DownloadFolderMailsRetry getting list of uids.");
                        for (int count = 0; count < RETRY_DOWNLOADING_COUNT; )
                        {
                            // Exit the mail while the mail downloding in process
                            if (m_bStopProcess)
                            {
                                m_objLogFile.LogInformation("DownloadFolderMailsError Set as : :: DownloadingStopExplicitly");
                                LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadingStopExplicitly;
                                break;
                            }

                            count++;
                            // use QSL stream instead of tcpClient to connect with server
                            if (retryConnection(folderName, ref sslStream))
                            {
                                UidList_Retried = false;
                                m_UidList = GetUIDList(ResumeDownloading, LastDownloadedUid, sslStream);
                                // Setting count to the limit ends the loop after the first
                                // successful reconnect, even if the list fetched there is still
                                // empty.
                                count = RETRY_DOWNLOADING_COUNT;
                            }
                        }
                    }
                }
                if (m_UidList != null)
                {
                    m_objLogFile.LogError(this.CLASS_NAME, "DownloadFolderMails", this.m_sUserName + " " + folderName + " Count:" + this.m_UidList.Count);
                    m_objLogFile.LogInformation("Folder Name :: " + folderName);
                    m_objLogFile.LogInformation(this.CLASS_NAME + " DownloadFolderMails UID LIST IS --->" + m_UidList.Count);
                }
                else
                {
                    // A null list returns without marking the folder COMPLETED, so a later run
                    // treats it as unfinished.
                    return;
                }
                // An empty folder counts as finished and is marked COMPLETED, unless a stop was
                // requested.
                if (m_UidList.Count == 0)
                {
                    if (!m_bStopProcess)
                    {
                        // Restore the Previous Download Status.
                        m_folderList[p_folderId.m_strFolderID].LastDownloadedUID = "COMPLETED";
                    }
                    return;
                }

                int Count = m_UidList.Keys.Count;
                // The batch size is a tenth of the UID count, clamped to between 10 and 25. For
                // example, 50 UIDs give 5, raised to 10. 180 UIDs give 18. 1000 UIDs give 100,
                // capped at 25.
                int count1 = Count / 10;

                // Restrict the maximum process no more than 25 per session.
                if (count1 > 25)
                {
                    count1 = 25;
                }

                if (count1 < 10)
                    count1 = 10;
                Dictionary<string, string> p_UidList_ = new Dictionary<string, string>();
                int r_count = 0;
                // UIDs are gathered into p_UidList_. Each time the batch reaches count1 it is
                // queued as one work item, and any remainder is queued after the loop.
                foreach (string key in m_UidList.Keys)
                {
                    try
                    {
                        //TORTEZA4-30296 Exit the mail while the mail downloding in process *Start
                        if (m_bStopProcess)
                        {
                            LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadingStopExplicitly;
                            break;
                        }

                        // Once the network is recorded as lost, no more batches are queued.
                        // Batches already queued are still awaited below.
                        if (LastErrorCode == Reader.Reader2.ICloudReader.ErrorCode_Messages.NetworkNorAvaliable || LastErrorCode == Reader.Reader2.ICloudReader.ErrorCode_Messages.NetConnectionDisconnected)
                        {
                            break;
                        }

                        if (!m_bInternetConnection)
                        {
                            break;
                        }

                        // Demo mode stops queuing once m_DemoMailCount reaches 100 and records
                        // SoftwareDemoExpired.
                        if (m_IsDemo)
                            if (m_DemoMailCount >= 100)
                            {
                                LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.SoftwareDemoExpired;
                                break;
                            }

                        //TORTEZA4-30296 Exit the mail while the mail downloding in process *End

                        p_UidList_.Add(key, m_UidList[key]);
                        r_count++;
                        if (r_count == count1)
                        {
                            WaitCallback objWait = null;
                            r_count = 0;
                            // Each batch adds one to m_intThreadCounter before it is queued. With
                            // four batches outstanding, the next increment makes 5, and the loop
                            // waits until the counter drops back to 4. The while loop re-checks
                            // the counter after each wake, so a set event alone does not release
                            // it.
                            if (Interlocked.Increment(ref m_intThreadCounter) >= 5)
                            {
                                m_ManualResetEvent.Reset();
                                while (m_intThreadCounter >= 5)
                                    m_ManualResetEvent.WaitOne();
                            }

                            ThreadData obThreadData = new ThreadData();
                            obThreadData.folderId = p_folderId;
                            obThreadData.folderName = folderName;
                            obThreadData.folderPath = folderPath;
                            // The batch is copied so that clearing p_UidList_ for the next batch
                            // does not empty the dictionary handed to the worker.
                            obThreadData.mailIDDictionary = new Dictionary<string, string>(p_UidList_);
                            p_UidList_.Clear();
                            obThreadData.destinationPath = m_DestinationPath;
                            obThreadData.downLoadParams = m_downLoadParams;
                            obThreadData.ResumeDownload = ResumeDownloading;
                            objWait = new WaitCallback(startIteration);
                            // startIteration runs on a pool thread with this ThreadData, while the
                            // loop carries on gathering the next batch.
                            ThreadPool.QueueUserWorkItem(objWait, obThreadData);
                            obThreadData = null;

                        }

                    }
                    catch (Exception exception)
                    {
                        // A failure on one UID is logged and the loop moves on. That UID may have
                        // been added to the batch before the failure.
                        m_objLogFile.LogError(this.CLASS_NAME, "DownloadFolderMailsforeach :::", exception);
                    }


                }

                // Queues the partial last batch. For example, 185 UIDs with a batch size of 18
                // give ten full batches and a final batch of 5.
                if (p_UidList_.Count > 0)
                {
                    if (Interlocked.Increment(ref m_intThreadCounter) >= 5)
                    {
                        m_ManualResetEvent.Reset();
                        while (m_intThreadCounter >= 5)
                            m_ManualResetEvent.WaitOne();
                    }
                    ThreadData obThreadData = new ThreadData();
                    obThreadData.folderId = p_folderId;
                    obThreadData.folderName = folderName;
                    obThreadData.folderPath = folderPath;
                    obThreadData.mailIDDictionary = new Dictionary<string, string>(p_UidList_);

                    p_UidList_.Clear();
                    obThreadData.destinationPath = m_DestinationPath;
                    obThreadData.downLoadParams = m_downLoadParams;
                    obThreadData.ResumeDownload = ResumeDownloading;

                    WaitCallback objWait = null;
                    objWait = new WaitCallback(startIteration);
                    ThreadPool.QueueUserWorkItem(objWait, obThreadData);
                }

                // Waits until every queued batch has brought m_intThreadCounter back to 0 before
                // any failed mails are retried.
                m_ManualResetEvent.Reset();
                while (m_intThreadCounter > 0)
                    m_ManualResetEvent.WaitOne();
                if (m_InvalidMailList != null && m_InvalidMailList.Count > 0)
                {
                    // Failed entries get up to three rounds, with a one-second pause between
                    // rounds while entries remain. If the rounds end with no stop and no network
                    // loss, the list is cleared, so mails still failing are not carried to the
                    // next folder.
                    int rootRetry = 1;
                    while (m_InvalidMailList.Count > 0 && rootRetry <= 3)
                    {
                        try
                        {

                            //TORTEZA4-15142 Trial FIX. *Start

                            if (m_IsDemo)
                                if (m_DemoMailCount >= 100)
                                {
                                    LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.SoftwareDemoExpired;
                                    break;
                                }
                            //TORTEZA4-15142 Trial FIX. *End
                            m_objLogFile.LogError(this.CLASS_NAME, "DownloadFolderMails()  ::", "Before Retry download the failed items from current folder " + folderName + "Retrycount = " + rootRetry);
                            m_objLogFile.LogError(this.CLASS_NAME, "DownloadFolderMails()  ::", folderName + "   InvalidIDcount ::" + m_InvalidMailList.Count);

                            // Exit the mail while the mail downloding in process
                            if (m_bStopProcess)
                            {
                                LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadingStopExplicitly;
                                break;
                            }

                            if (LastErrorCode == Reader.Reader2.ICloudReader.ErrorCode_Messages.NetworkNorAvaliable || LastErrorCode == Reader.Reader2.ICloudReader.ErrorCode_Messages.NetConnectionDisconnected)
                            {
                                break;
                            }

                            if (!m_bInternetConnection)
                            {
                                break;
                            }

                            // Each round queues its own batches and waits for all of them, so
                            // m_InvalidMailList reflects that round's outcome when it is checked
                            // next.
                            downloadInvalidMails(ref p_Params, p_folderId, folderName, folderPath, ResumeDownloading);
                            if (m_InvalidMailList.Count > 0 && (rootRetry <= 3))
                            {
                                // Variable to handle graceful exit first REVOKE_XML file is not generated fix.
                                if (!m_bStopProcess && (LastErrorCode != Reader.Reader2.ICloudReader.ErrorCode_Messages.NetworkNorAvaliable
                                        && LastErrorCode != Reader.Reader2.ICloudReader.ErrorCode_Messages.NetConnectionDisconnected)
                                        && m_bInternetConnection)
                                    Thread.Sleep(1000);

                            }


                        }
                        catch (Exception)
                        {
                        }

                        // The count advances even when the round threw, because the empty catch
                        // above lets the loop continue to the next round.
                        rootRetry++;
                    }
                    // Variable to handle graceful exit first REVOKE_XML file is not generated fix.
                    if (!m_bStopProcess && (LastErrorCode != Reader.Reader2.ICloudReader.ErrorCode_Messages.NetworkNorAvaliable
                                            && LastErrorCode != Reader.Reader2.ICloudReader.ErrorCode_Messages.NetConnectionDisconnected)
                                            && m_bInternetConnection)
                        m_InvalidMailList.Clear();
                }

                // Variable to handle graceful exit first REVOKE_XML file is not generated fix.


                if (!m_bStopProcess && (LastErrorCode != Reader.Reader2.ICloudReader.ErrorCode_Messages.NetworkNorAvaliable
                                            && LastErrorCode != Reader.Reader2.ICloudReader.ErrorCode_Messages.NetConnectionDisconnected)
                                            && m_bInternetConnection)
                {

                    // Restore the Previous Download Status.
                    m_folderList[p_folderId.m_strFolderID].LastDownloadedUID = "COMPLETED";
                }

                // The folder is marked COMPLETED just above only when no stop was requested and
                // the network was not reported lost. Clearing m_UidList here ends this folder's
                // run.
                m_UidList = null;
            }
            catch (Exception exception)
            {
                // Exceptions leave LastDownloadedUID unchanged, so the folder stays unfinished for
                // a later run.
                m_objLogFile.LogError(this.CLASS_NAME, " [DownloadFolderMails] ", exception);
            }

            p_Params = null;
            m_objLogFile.LogInformation("Out of DownloadFolderMails");
        }

        /// <summary>
        /// Re-queues the entries of m_InvalidMailList in batches, using the same size rule and
        /// throttle as DownloadFolderMails. It blocks until m_intThreadCounter is back to 0. Each
        /// batch maps a UID to "Unread" or "Read" from the entry's Unread flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void downloadInvalidMails(ref ReceiveResponseParams f_params, SysMessagingItems.FolderID p_folderId, String folderName, String folderPath, bool ResumeDownloading)
        {
            try
            {
                string[] keys = null;
                keys = new string[m_InvalidMailList.Count];
                // The loop runs over a fixed snapshot of the keys, so changes to the dictionary
                // during the loop do not disturb the enumeration.
                m_InvalidMailList.Keys.CopyTo(keys, 0);
                int count = m_InvalidMailList.Count;
                // Same clamp as the main download. For example, 30 failed entries give 3, raised
                // to 10, so this round queues three batches of ten.
                int count1 = count / 10;
                if (count1 > 25)
                    count1 = 25;
                if (count1 < 10)
                    count1 = 10;

                Dictionary<string, string> r_keys = new Dictionary<string, string>();
                int retry_count = 0;
                int count2 = 0;
                foreach (string key in keys)
                {
                    try
                    {
                        ImproperMailInfo automailInfo = new ImproperMailInfo();
                        // Batches are keyed by automailInfo.UID, not by the dictionary key. A
                        // duplicate UID makes the Add throw, which is logged, and that entry is
                        // skipped.
                        automailInfo = m_InvalidMailList[key];

                        //TORTEZA4-15142 Trial FIX. *Start
                        if (m_IsDemo)
                            if (m_DemoMailCount >= 100)
                            {
                                LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.SoftwareDemoExpired;
                                break;
                            }
                        //TORTEZA4-15142 Trial FIX. *End

                        if (automailInfo.Unread)
                            r_keys.Add(automailInfo.UID, "Unread");
                        else
                            r_keys.Add(automailInfo.UID, "Read");

                        retry_count++;
                        // Limit the thread number.
                        if (retry_count == count1)
                        {
                            WaitCallback objWait = null;
                            retry_count = 0;
                            count2++;
                            // This is the same throttle as the main loop. The increment is taken
                            // before the stop check, so a stop must give it back.
                            if (Interlocked.Increment(ref m_intThreadCounter) >= 5)
                            {
                                m_ManualResetEvent.Reset();
                                while (m_intThreadCounter >= 5)
                                    m_ManualResetEvent.WaitOne();
                            }

                            // Exit the mail while the mail downloding in process
                            if (m_bStopProcess)
                            {
                                m_objLogFile.LogInformation("downloadInvalidMails() ::::Error Set as : :: DownloadingStopExplicitly");
                                LastErrorCode = Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadingStopExplicitly;
                                // This batch will not be queued, so its increment is undone.
                                // Otherwise the final wait for 0 would never finish.
                                Interlocked.Decrement(ref m_intThreadCounter);
                                break;
                            }


                            ThreadData obThreadData = new ThreadData();
                            // Unlike the main download, these batches also carry the caller's
                            // params object to the worker.
                            obThreadData._Params = f_params;
                            obThreadData.folderId = p_folderId;
                            obThreadData.folderName = folderName;
                            obThreadData.folderPath = folderPath;
                            obThreadData.mailIDDictionary = new Dictionary<string, string>(r_keys);
                            r_keys.Clear();
                            obThreadData.destinationPath = m_DestinationPath;
                            obThreadData.downLoadParams = m_downLoadParams;
                            obThreadData.ResumeDownload = ResumeDownloading;
                            objWait = new WaitCallback(startIteration);
                            ThreadPool.QueueUserWorkItem(objWait, obThreadData);
                            obThreadData = null;
                        }
                        automailInfo = null;
                    }

                    catch (Exception exception)
                    {
                        m_objLogFile.LogError(this.CLASS_NAME, "downloadInvalidMails()foreach :::", exception);
                    }
                }

                // Queues the partial last batch of failed entries, as the main download does with
                // its remainder.
                if (r_keys.Count > 0)
                {
                    if (Interlocked.Increment(ref m_intThreadCounter) >= 5)
                    {
                        m_ManualResetEvent.Reset();
                        while (m_intThreadCounter >= 5)
                            m_ManualResetEvent.WaitOne();
                    }
                    ThreadData obThreadData = new ThreadData();
                    obThreadData._Params = f_params;
                    obThreadData.folderId = p_folderId;
                    obThreadData.folderName = folderName;
                    obThreadData.folderPath = folderPath;
                    obThreadData.mailIDDictionary = new Dictionary<string, string>(r_keys);
                    r_keys.Clear();
                    obThreadData.destinationPath = m_DestinationPath;
                    obThreadData.downLoadParams = m_downLoadParams;
                    obThreadData.ResumeDownload = ResumeDownloading;

                    WaitCallback objWait = null;
                    objWait = new WaitCallback(startIteration);
                    ThreadPool.QueueUserWorkItem(objWait, obThreadData);
                }
                // Waits for every batch queued in this round, so the caller sees the list after
                // all workers have finished.
                m_ManualResetEvent.Reset();
                while (m_intThreadCounter > 0)
                    m_ManualResetEvent.WaitOne();
            }
            catch (Exception exception)
            {
                m_objLogFile.LogError(this.CLASS_NAME, "downloadInvalidMails()", exception);
                // The stack trace is logged as a second entry after the exception.
                m_objLogFile.LogError(this.CLASS_NAME, "downloadInvalidMails() :: StackTrace :: ", exception.StackTrace);
            }
        }

    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace GMailBackup.Tests
{
    /// <summary>
    /// The Google stand-in server (stubs/GoogleServer) on the loopback ports of the tests' App.config, serving a data folder
    /// of two accounts: ann (three labels, four mails, one with an attachment) and bob (one mail).
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        /// <summary>
        /// A fresh folder per instance keeps runs apart; Dispose deletes it with everything in it.
        /// </summary>
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        private Process m_objServer;

        public StandInServer()
        {
            // WriteMail creates the data folder with the mail folders, so these lines must run
            // before accounts.txt is written below.
            WriteMail("ann@example.com", "INBOX", "1.eml", "Hello Ann", "Bob <bob@example.com>", "Mon, 02 Mar 2026 10:00:00 +0000", null);
            WriteMail("ann@example.com", "INBOX", "2-unread.eml", "Report attached", "Carol <carol@example.com>", "Tue, 10 Mar 2026 11:00:00 +0000", "report.txt");
            WriteMail("ann@example.com", "[Gmail]/Sent Mail", "1.eml", "Re: Lunch", "Ann <ann@example.com>", "Wed, 11 Mar 2026 12:00:00 +0000", null);
            WriteMail("ann@example.com", "Work", "1.eml", "Project plan", "Dave <dave@example.com>", "Thu, 12 Mar 2026 09:00:00 +0000", null);
            WriteMail("bob@example.com", "INBOX", "1.eml", "Hi Bob", "Ann <ann@example.com>", "Fri, 13 Mar 2026 09:00:00 +0000", null);
            File.WriteAllText(Path.Combine(DataFolder, "accounts.txt"), "ann@example.com annpass\nbob@example.com bobpass\n");
            // The server starts only after its data is in place.
            Start();
        }

        /// <summary>Starts the server on the data folder and waits until it answers.</summary>
        internal void Start()
        {
            string strStubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "GoogleServer"));
            // Paths are quoted so spaces in them survive as single arguments.
            m_objServer = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(strStubs, "bin", "Debug", "GoogleServer.exe") + "\" \"" + DataFolder
                                                             + "\" 19993 18080 \"" + Path.Combine(strStubs, "certs", "server.pfx") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Standard output is drained and thrown away so the server never stalls on a full
            // pipe; standard error is only read when start fails.
            m_objServer.OutputDataReceived += (s, e) => { };
            m_objServer.BeginOutputReadLine();
            // 100 tries 100 ms apart give the server about ten seconds to answer.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // An answer from a server that has already exited comes from another process
                    // on the port, so this counts as failure.
                    using (new TcpClient("127.0.0.1", 18080))
                        if (!m_objServer.HasExited)
                            return;
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("the stand-in server did not start: " + m_objServer.StandardError.ReadToEnd());
        }

        /// <summary>Adds an account to the server's list (it reads accounts.txt afresh on every sign-in).</summary>
        internal void AddAccount(string p_strUser, string p_strPassword)
        {
            // The server rereads this file on every sign-in, so no restart is needed.
            File.AppendAllText(Path.Combine(DataFolder, "accounts.txt"), p_strUser + " " + p_strPassword + "\n");
        }

        /// <summary>Adds an account whose INBOX holds p_iCount mails, "Mail 0" onwards.</summary>
        internal void AddAccountWithMails(string p_strUser, string p_strPassword, int p_iCount)
        {
            // A count of zero adds the account with no INBOX folder. Mails are written before the
            // account exists, so a sign-in always sees them all.
            for (int i = 0; i < p_iCount; i++)
                WriteMail(p_strUser, "INBOX", i + ".eml", "Mail " + i, "Bob <bob@example.com>", "Mon, 02 Mar 2026 10:00:00 +0000", null);
            AddAccount(p_strUser, p_strPassword);
        }

        public string MailPath(string p_strUser, string p_strLabel)
        {
            // A label with "/" becomes nested folders, e.g. "[Gmail]/Sent Mail".
            return Path.Combine(DataFolder, p_strUser, "mail", p_strLabel);
        }

        internal void WriteMail(string p_strUser, string p_strLabel, string p_strFile, string p_strSubject, string p_strFrom, string p_strDate, string p_strAttachment)
        {
            Directory.CreateDirectory(MailPath(p_strUser, p_strLabel));
            string strBody = "Body of " + p_strSubject + ".";
            // Header lines end in CRLF as mail requires; each write gets a new Message-ID.
            string strMail = "From: " + p_strFrom + "\r\nTo: " + p_strUser + "\r\nSubject: " + p_strSubject + "\r\nDate: " + p_strDate
                             + "\r\nMessage-ID: <" + Guid.NewGuid().ToString("N") + "@example.com>\r\nMIME-Version: 1.0\r\n";
            if (p_strAttachment == null)
                strMail += "Content-Type: text/plain; charset=us-ascii\r\n\r\n" + strBody + "\r\n";
            else
                strMail += "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain; charset=us-ascii\r\n\r\n" + strBody
                           + "\r\n--b1\r\nContent-Type: text/plain; name=\"" + p_strAttachment + "\"\r\nContent-Disposition: attachment; filename=\"" + p_strAttachment
                           + "\"\r\n\r\nattached text\r\n--b1--\r\n";
            File.WriteAllText(Path.Combine(MailPath(p_strUser, p_strLabel), p_strFile), strMail);
        }

        /// <summary>Ends the server, as a server that goes away: its connections drop.</summary>
        internal void Stop()
        {
            // Kill is called only on a running process; the wait makes sure it is gone before its
            // folder is deleted.
            if (!m_objServer.HasExited)
                m_objServer.Kill();
            m_objServer.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(DataFolder, true);
        }
    }

    /// <summary>
    /// Test classes in this collection share one server, started once and disposed after the last
    /// of them.
    /// </summary>
    [CollectionDefinition("Stand-in server")]
    public class StandInServerCollection : ICollectionFixture<StandInServer>
    {
    }
}

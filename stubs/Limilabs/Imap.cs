// Stand-in for Limilabs Mail.dll (not available): only the members this project calls, implemented on MailKit.
// Callers: OAuthWebMailReader Download.cs (createImapInstance, mailDownload, GetUidList, ApplyDateFilterBeforeDownloading,
// IteratratingMail, DeleteMails).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;

namespace Limilabs.Client.IMAP
{
    /// <summary>An IMAP client on MailKit's ImapClient. Like the library, a failed command throws.</summary>
    public class Imap : IDisposable
    {
        private ImapClient m_client = new ImapClient();
        private IMailFolder m_folder;

        public TimeSpan ReceiveTimeout
        {
            get { return TimeSpan.FromMilliseconds(m_client.Timeout); }
            set { m_client.Timeout = (int)Math.Min(value.TotalMilliseconds, int.MaxValue); }
        }

        public bool Connected
        {
            get { return m_client.IsConnected; }
        }

        /// <summary>Connects to the host's IMAP port 993 with TLS from the start.</summary>
        public void ConnectSSL(string p_strHost)
        {
            m_client.Connect(p_strHost, 993, SecureSocketOptions.SslOnConnect);
        }

        /// <summary>Signs in with AUTHENTICATE XOAUTH and the given XOAUTH request text.</summary>
        public void LoginOAUTH(string p_strXOAuthKey)
        {
            m_client.Authenticate(new SaslMechanismXOAuth(p_strXOAuthKey));
        }

        /// <summary>Lists every folder of the personal namespaces.</summary>
        public List<FolderInfo> GetFolders()
        {
            Dictionary<string, FolderInfo> objKnown = new Dictionary<string, FolderInfo>();
            List<FolderInfo> lstFolders = new List<FolderInfo>();
            foreach (FolderNamespace ns in m_client.PersonalNamespaces)
            {
                foreach (IMailFolder folder in m_client.GetFolders(ns, false))
                    lstFolders.Add(ToFolderInfo(folder, objKnown));
            }
            return lstFolders;
        }

        public void Select(FolderInfo p_objFolder)
        {
            Select(p_objFolder.Name);
        }

        public void Select(string p_strFolderName)
        {
            IMailFolder folder = m_client.GetFolder(p_strFolderName);
            folder.Open(FolderAccess.ReadWrite);
            m_folder = folder;
        }

        /// <summary>The UIDs of the selected folder's messages that have the flag (Flag.All: all of them).</summary>
        public List<long> Search(Flag p_objFlag)
        {
            // The flag is not used here, so every call returns the UIDs of all messages in the
            // folder, while Mail.dll searches by the flag it is given.
            return ToLongs(m_folder.Search(SearchQuery.All));
        }

        public List<long> Search(Expression p_objExpression)
        {
            return ToLongs(m_folder.Search(p_objExpression.m_objQuery));
        }

        /// <summary>The message's header as text (each byte one character, so no byte is lost).</summary>
        public string GetHeadersByUID(long p_lUid)
        {
            using (Stream stream = m_folder.GetStream(new UniqueId((uint)p_lUid), "HEADER"))
                return ReadText(stream);
        }

        /// <summary>The whole message as EML text (each byte one character, so no byte is lost).</summary>
        public string GetMessageByUID(long p_lUid)
        {
            using (Stream stream = m_folder.GetStream(new UniqueId((uint)p_lUid)))
                return ReadText(stream);
        }

        /// <summary>Moves the messages to the folder; returns their UIDs there (empty when the server does not tell them).</summary>
        public List<long> MoveByUID(List<long> p_lstUids, string p_strFolderName)
        {
            UniqueIdMap map = m_folder.MoveTo(ToUniqueIds(p_lstUids), m_client.GetFolder(p_strFolderName));
            return ToLongs(map.Destination);
        }

        /// <summary>Flags the messages \Deleted and expunges them (only them when the server has UIDPLUS).</summary>
        public void DeleteMessageByUID(List<long> p_lstUids)
        {
            IList<UniqueId> uids = ToUniqueIds(p_lstUids);
            if (uids.Count == 0)
                return;
            m_folder.AddFlags(uids, MessageFlags.Deleted, true);
            if ((m_client.Capabilities & ImapCapabilities.UidPlus) != 0)
                m_folder.Expunge(uids);
            else
                m_folder.Expunge();
        }

        /// <summary>Logs out and closes the connection.</summary>
        public void Close()
        {
            if (m_client.IsConnected)
                m_client.Disconnect(true);
        }

        public void Dispose()
        {
            m_client.Dispose();
        }

        private static FolderInfo ToFolderInfo(IMailFolder p_objFolder, Dictionary<string, FolderInfo> p_objKnown)
        {
            if (p_objFolder == null || string.IsNullOrEmpty(p_objFolder.FullName))
                return null;
            FolderInfo info;
            if (!p_objKnown.TryGetValue(p_objFolder.FullName, out info))
            {
                info = new FolderInfo();
                info.Name = p_objFolder.FullName;
                info.ShortName = p_objFolder.Name;
                info.CanSelect = (p_objFolder.Attributes & (FolderAttributes.NoSelect | FolderAttributes.NonExistent)) == 0;
                p_objKnown[p_objFolder.FullName] = info;
                info.Parent = ToFolderInfo(p_objFolder.ParentFolder, p_objKnown);
            }
            return info;
        }

        private static string ReadText(Stream p_objStream)
        {
            using (StreamReader reader = new StreamReader(p_objStream, Encoding.GetEncoding(28591)))
                return reader.ReadToEnd();
        }

        private static List<long> ToLongs(IList<UniqueId> p_lstUids)
        {
            return p_lstUids.Select(u => (long)u.Id).ToList();
        }

        private static IList<UniqueId> ToUniqueIds(List<long> p_lstUids)
        {
            return (p_lstUids ?? new List<long>()).Select(u => new UniqueId((uint)u)).ToList();
        }

        /// <summary>SASL XOAUTH: the XOAUTH request text is the whole answer.</summary>
        private class SaslMechanismXOAuth : SaslMechanism
        {
            private readonly string m_strKey;

            public SaslMechanismXOAuth(string p_strKey) : base(new NetworkCredential())
            {
                m_strKey = p_strKey;
            }

            public override string MechanismName
            {
                get { return "XOAUTH"; }
            }

            public override bool SupportsInitialResponse
            {
                get { return true; }
            }

            protected override byte[] Challenge(byte[] token, int startIndex, int length, CancellationToken cancellationToken)
            {
                // A second challenge carries the server's error: answer empty, so that it ends the exchange with NO.
                if (IsAuthenticated)
                    return new byte[0];
                IsAuthenticated = true;
                return Encoding.ASCII.GetBytes(m_strKey ?? string.Empty);
            }
        }
    }

    /// <summary>A folder as the server lists it: full name (with the server's separator), last name part, parent.</summary>
    public class FolderInfo
    {
        public string Name;
        public string ShortName;
        public FolderInfo Parent;
        public bool CanSelect;
    }

    /// <summary>What Imap.Search(Flag) looks for.</summary>
    public enum Flag
    {
        All
    }

    /// <summary>A search criterion of Imap.Search, on MailKit's SearchQuery (dates are the messages' internal dates).</summary>
    public class Expression
    {
        internal readonly SearchQuery m_objQuery;

        private Expression(SearchQuery p_objQuery)
        {
            m_objQuery = p_objQuery;
        }

        public static Expression Since(DateTime p_dtDate)
        {
            return new Expression(SearchQuery.DeliveredAfter(p_dtDate));
        }

        public static Expression Before(DateTime p_dtDate)
        {
            return new Expression(SearchQuery.DeliveredBefore(p_dtDate));
        }

        public static Expression And(Expression p_objLeft, Expression p_objRight)
        {
            return new Expression(SearchQuery.And(p_objLeft.m_objQuery, p_objRight.m_objQuery));
        }
    }
}

namespace Limilabs.Client.Authentication.Google
{
    /// <summary>Google's two-legged OAuth 1.0 sign-in for Gmail IMAP, which Google has retired: the stand-in builds the
    /// XOAUTH request text from the user and the consumer key, without an OAuth signature.</summary>
    public class Gmail2LeggedOAuth
    {
        private readonly string m_strConsumerKey;

        public Gmail2LeggedOAuth(string p_strConsumerKey, string p_strConsumerSecret)
        {
            // The consumer secret is dropped, since nothing here signs the request with it.
            m_strConsumerKey = p_strConsumerKey;
        }

        public string GetXOAuthKeyForImap(string p_strUser)
        {
            return "GET https://mail.google.com/mail/b/" + p_strUser + "/imap/?xoauth_requestor_id=" + Uri.EscapeDataString(p_strUser)
                + " oauth_consumer_key=\"" + Uri.EscapeDataString(m_strConsumerKey ?? string.Empty) + "\",oauth_version=\"1.0\"";
        }
    }
}

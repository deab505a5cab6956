// Stand-in for the commercial Chilkat .NET library (not available): only the members this project calls, implemented on MimeKit/MailKit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;

namespace Chilkat
{
    /// <summary>An IMAP client on MailKit's ImapClient. Like Chilkat, methods report failure by their return value and LastErrorText instead of throwing.</summary>
    public class Imap
    {
        private ImapClient m_client;
        private IMailFolder m_folder;

        public Imap()
        {
            Port = 143;
            LastErrorText = string.Empty;
        }

        public int Port { get; set; }

        public bool Ssl { get; set; }

        /// <summary>When false, fetching a whole message marks it \Seen on the server (like an IMAP BODY[] fetch).</summary>
        public bool PeekMode { get; set; }

        public string LastErrorText { get; private set; }

        /// <summary>No licence is involved in this stand-in.</summary>
        public bool UnlockComponent(string unlockCode)
        {
            // This accepts any code. Chilkat's UnlockComponent checks the code and returns false
            // for one it does not accept.
            return true;
        }

        /// <summary>Connects to Port: TLS from the start when Ssl is set; otherwise MailKit's Auto (TLS on port 993, STARTTLS when the server offers it).
        /// The server certificate goes through normal validation.</summary>
        public bool Connect(string hostname)
        {
            LastErrorText = string.Empty;
            try
            {
                CloseClient();
                m_client = new ImapClient();
                // With Ssl false, this can upgrade to STARTTLS whenever the server offers it.
                // Chilkat's Imap stays unencrypted unless its StartTls property is set.
                m_client.Connect(hostname, Port, Ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.Auto);
                return true;
            }
            catch (Exception ex)
            {
                CloseClient();
                return Fail("Connect", ex);
            }
        }

        public bool Login(string login, string password)
        {
            LastErrorText = string.Empty;
            try
            {
                // Only a password is at hand: keep MailKit from offering it as an OAuth token.
                ImapClient client = Connected();
                client.AuthenticationMechanisms.Remove("XOAUTH2");
                client.AuthenticationMechanisms.Remove("OAUTHBEARER");
                client.Authenticate(login, password);
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Login", ex);
            }
        }

        public bool Logout()
        {
            return Disconnect();
        }

        public bool Disconnect()
        {
            LastErrorText = string.Empty;
            try
            {
                if (m_client != null && m_client.IsConnected)
                    m_client.Disconnect(true);
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Disconnect", ex);
            }
            finally
            {
                CloseClient();
            }
        }

        /// <summary>Lists the mailboxes whose full name matches reference + wildcardedMailbox ('*' matches anything, '%' anything but the hierarchy delimiter).</summary>
        public Mailboxes ListMailboxes(string reference, string wildcardedMailbox)
        {
            LastErrorText = string.Empty;
            try
            {
                ImapClient client = LoggedIn();
                Mailboxes result = new Mailboxes();
                // Only folders in the personal namespaces are matched here. Chilkat sends the LIST
                // command to the server, which can also return shared or other users' mailboxes.
                foreach (FolderNamespace ns in client.PersonalNamespaces)
                {
                    foreach (IMailFolder folder in client.GetFolders(ns, false))
                    {
                        string pattern = (reference ?? string.Empty) + (wildcardedMailbox ?? string.Empty);
                        if (MatchesListPattern(folder.FullName, pattern, folder.DirectorySeparator) && !result.Names.Contains(folder.FullName))
                            result.Names.Add(folder.FullName);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Fail("ListMailboxes", ex);
                return null;
            }
        }

        public bool SelectMailbox(string mailbox)
        {
            LastErrorText = string.Empty;
            try
            {
                IMailFolder folder = LoggedIn().GetFolder(mailbox);
                folder.Open(FolderAccess.ReadWrite);
                m_folder = folder;
                return true;
            }
            catch (Exception ex)
            {
                m_folder = null;
                return Fail("SelectMailbox", ex);
            }
        }

        /// <summary>Searches the selected mailbox. Understands ALL, SEEN, UNSEEN, ANSWERED, UNANSWERED, FLAGGED, UNFLAGGED,
        /// DELETED, UNDELETED, DRAFT, UNDRAFT, and SINCE, BEFORE, ON, SENTSINCE, SENTBEFORE, SENTON with a d-Mon-yyyy date, all ANDed.</summary>
        public MessageSet Search(string criteria, bool bUid)
        {
            LastErrorText = string.Empty;
            try
            {
                SearchQuery query = ParseSearchCriteria(criteria);
                IList<UniqueId> uids = Selected().Search(query);
                MessageSet result = new MessageSet();
                result.HasUids = bUid;
                if (bUid)
                {
                    foreach (UniqueId uid in uids)
                        result.InsertId((int)uid.Id);
                }
                else if (uids.Count > 0)
                {
                    // Sequence numbers: the 1-based position of each found UID in the mailbox.
                    HashSet<uint> found = new HashSet<uint>(uids.Select(u => u.Id));
                    foreach (IMessageSummary summary in m_folder.Fetch(0, -1, MessageSummaryItems.UniqueId))
                    {
                        if (found.Contains(summary.UniqueId.Id))
                            result.InsertId(summary.Index + 1);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Fail("Search", ex);
                return null;
            }
        }

        /// <summary>Fetches the header of each message of the set (no body).</summary>
        public EmailBundle FetchHeaders(MessageSet messageSet)
        {
            LastErrorText = string.Empty;
            try
            {
                EmailBundle bundle = new EmailBundle();
                foreach (IMessageSummary summary in FetchSummaries(messageSet, MessageSummaryItems.Headers))
                {
                    MimeKit.MimeMessage message;
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                    {
                        summary.Headers.WriteTo(stream);
                        stream.Position = 0;
                        message = MimeKit.MimeMessage.Load(stream);
                    }
                    bundle.Emails.Add(NewEmail(message, summary));
                }
                return bundle;
            }
            catch (Exception ex)
            {
                Fail("FetchHeaders", ex);
                return null;
            }
        }

        /// <summary>Fetches each whole message of the set.</summary>
        public EmailBundle FetchBundle(MessageSet messageSet)
        {
            LastErrorText = string.Empty;
            try
            {
                EmailBundle bundle = new EmailBundle();
                List<UniqueId> fetched = new List<UniqueId>();
                foreach (IMessageSummary summary in FetchSummaries(messageSet, MessageSummaryItems.None))
                {
                    MimeKit.MimeMessage message;
                    try
                    {
                        message = m_folder.GetMessage(summary.UniqueId);
                    }
                    catch (MessageNotFoundException)
                    {
                        continue;
                    }
                    bundle.Emails.Add(NewEmail(message, summary));
                    fetched.Add(summary.UniqueId);
                }
                MarkSeenUnlessPeek(fetched, bundle.Emails);
                return bundle;
            }
            catch (Exception ex)
            {
                Fail("FetchBundle", ex);
                return null;
            }
        }

        /// <summary>Fetches one whole message by UID (bUid true) or by 1-based sequence number.</summary>
        public Email FetchSingle(int msgId, bool bUid)
        {
            LastErrorText = string.Empty;
            try
            {
                MessageSet set = new MessageSet();
                set.HasUids = bUid;
                set.InsertId(msgId);
                IMessageSummary summary = FetchSummaries(set, MessageSummaryItems.None).FirstOrDefault();
                if (summary == null)
                {
                    LastErrorText = "FetchSingle: message " + msgId + " not found.";
                    return null;
                }
                Email email = NewEmail(m_folder.GetMessage(summary.UniqueId), summary);
                MarkSeenUnlessPeek(new List<UniqueId> { summary.UniqueId }, new List<Email> { email });
                return email;
            }
            catch (Exception ex)
            {
                Fail("FetchSingle", ex);
                return null;
            }
        }

        /// <summary>Reads a flag from the flags the email was fetched with: 1 if set, 0 if not, -1 if the email has no IMAP flags.</summary>
        public int GetMailFlag(Email email, string flagName)
        {
            LastErrorText = string.Empty;
            if (email == null || email.ImapFlags == null)
            {
                LastErrorText = "GetMailFlag: the email was not fetched from an IMAP server.";
                return -1;
            }
            MessageFlags flag = SystemFlag(flagName);
            if (flag != MessageFlags.None)
                return (email.ImapFlags.Value & flag) != 0 ? 1 : 0;
            return email.ImapKeywords.Contains(flagName.Trim()) ? 1 : 0;
        }

        /// <summary>Sets (value 1) or clears (value 0) a flag of the email's message in the selected mailbox.</summary>
        public bool SetMailFlag(Email email, string flagName, int value)
        {
            LastErrorText = string.Empty;
            try
            {
                if (email == null || email.ImapUid < 0)
                {
                    LastErrorText = "SetMailFlag: the email has no IMAP UID.";
                    return false;
                }
                Selected();
                UniqueId uid = new UniqueId((uint)email.ImapUid);
                MessageFlags flag = SystemFlag(flagName);
                if (flag != MessageFlags.None)
                {
                    if (value != 0)
                        m_folder.AddFlags(uid, flag, true);
                    else
                        m_folder.RemoveFlags(uid, flag, true);
                    email.ImapFlags = value != 0 ? (email.ImapFlags ?? MessageFlags.None) | flag : (email.ImapFlags ?? MessageFlags.None) & ~flag;
                }
                else
                {
                    string keyword = flagName.Trim();
                    HashSet<string> keywords = new HashSet<string> { keyword };
                    if (value != 0)
                    {
                        m_folder.AddFlags(uid, MessageFlags.None, keywords, true);
                        email.ImapKeywords.Add(keyword);
                    }
                    else
                    {
                        m_folder.RemoveFlags(uid, MessageFlags.None, keywords, true);
                        email.ImapKeywords.Remove(keyword);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail("SetMailFlag", ex);
            }
        }

        private IList<IMessageSummary> FetchSummaries(MessageSet messageSet, MessageSummaryItems extra)
        {
            Selected();
            MessageSummaryItems items = MessageSummaryItems.UniqueId | MessageSummaryItems.Flags | MessageSummaryItems.Size | extra;
            IList<IMessageSummary> summaries;
            if (messageSet.HasUids)
            {
                List<UniqueId> uids = messageSet.Ids.Select(id => new UniqueId((uint)id)).ToList();
                summaries = uids.Count > 0 ? m_folder.Fetch(uids, items) : new List<IMessageSummary>();
                Dictionary<uint, IMessageSummary> byUid = summaries.ToDictionary(s => s.UniqueId.Id);
                return uids.Where(u => byUid.ContainsKey(u.Id)).Select(u => byUid[u.Id]).ToList();
            }
            List<int> indexes = messageSet.Ids.Select(id => id - 1).ToList();
            summaries = indexes.Count > 0 ? m_folder.Fetch(indexes, items) : new List<IMessageSummary>();
            Dictionary<int, IMessageSummary> byIndex = summaries.ToDictionary(s => s.Index);
            return indexes.Where(i => byIndex.ContainsKey(i)).Select(i => byIndex[i]).ToList();
        }

        private static Email NewEmail(MimeKit.MimeMessage message, IMessageSummary summary)
        {
            Email email = new Email(message);
            email.ImapUid = summary.UniqueId.Id;
            email.ImapFlags = summary.Flags ?? MessageFlags.None;
            if (summary.Keywords != null)
            {
                foreach (string keyword in summary.Keywords)
                    email.ImapKeywords.Add(keyword);
            }
            if (summary.Size.HasValue)
                email.ImapSize = (int)summary.Size.Value;
            return email;
        }

        private void MarkSeenUnlessPeek(IList<UniqueId> uids, IList<Email> emails)
        {
            if (PeekMode || uids.Count == 0)
                return;
            m_folder.AddFlags(uids, MessageFlags.Seen, true);
            foreach (Email email in emails)
                email.ImapFlags = (email.ImapFlags ?? MessageFlags.None) | MessageFlags.Seen;
        }

        private static MessageFlags SystemFlag(string flagName)
        {
            switch ((flagName ?? string.Empty).Trim().TrimStart('\\').ToLowerInvariant())
            {
                case "seen": return MessageFlags.Seen;
                case "answered": return MessageFlags.Answered;
                case "flagged": return MessageFlags.Flagged;
                case "deleted": return MessageFlags.Deleted;
                case "draft": return MessageFlags.Draft;
                default: return MessageFlags.None;
            }
        }

        private static SearchQuery ParseSearchCriteria(string criteria)
        {
            string[] tokens = (criteria ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            SearchQuery query = null;
            for (int i = 0; i < tokens.Length; i++)
            {
                string key = tokens[i].ToUpperInvariant();
                SearchQuery term;
                switch (key)
                {
                    case "ALL": term = SearchQuery.All; break;
                    case "SEEN": term = SearchQuery.Seen; break;
                    case "UNSEEN": term = SearchQuery.NotSeen; break;
                    case "ANSWERED": term = SearchQuery.Answered; break;
                    case "UNANSWERED": term = SearchQuery.NotAnswered; break;
                    case "FLAGGED": term = SearchQuery.Flagged; break;
                    case "UNFLAGGED": term = SearchQuery.NotFlagged; break;
                    case "DELETED": term = SearchQuery.Deleted; break;
                    case "UNDELETED": term = SearchQuery.NotDeleted; break;
                    case "DRAFT": term = SearchQuery.Draft; break;
                    case "UNDRAFT": term = SearchQuery.NotDraft; break;
                    case "SINCE":
                    case "BEFORE":
                    case "ON":
                    case "SENTSINCE":
                    case "SENTBEFORE":
                    case "SENTON":
                        if (i + 1 >= tokens.Length)
                            throw new FormatException("Search key " + key + " needs a date.");
                        DateTime date = DateTime.ParseExact(tokens[++i].Trim('"'), new[] { "d-MMM-yyyy", "dd-MMM-yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
                        if (key == "SINCE") term = SearchQuery.DeliveredAfter(date);
                        else if (key == "BEFORE") term = SearchQuery.DeliveredBefore(date);
                        else if (key == "ON") term = SearchQuery.DeliveredOn(date);
                        else if (key == "SENTSINCE") term = SearchQuery.SentSince(date);
                        else if (key == "SENTBEFORE") term = SearchQuery.SentBefore(date);
                        else term = SearchQuery.SentOn(date);
                        break;
                    default:
                        // Any other key (OR, NOT, FROM, SUBJECT, TEXT, UID ranges, and so on)
                        // fails the whole search, and Search returns null. Chilkat passes the
                        // criteria text to the server unchanged.
                        throw new FormatException("Unsupported search key: " + tokens[i]);
                }
                query = query == null ? term : query.And(term);
            }
            if (query == null)
                throw new FormatException("Empty search criteria.");
            return query;
        }

        private static bool MatchesListPattern(string name, string pattern, char delimiter)
        {
            StringBuilder regex = new StringBuilder("^");
            foreach (char c in pattern)
            {
                if (c == '*')
                    regex.Append(".*");
                else if (c == '%')
                    regex.Append(delimiter == '\0' ? ".*" : "[^" + Regex.Escape(delimiter.ToString()) + "]*");
                else
                    regex.Append(Regex.Escape(c.ToString()));
            }
            regex.Append("$");
            // INBOX is case-insensitive in IMAP.
            RegexOptions options = name.StartsWith("INBOX", StringComparison.OrdinalIgnoreCase) ? RegexOptions.IgnoreCase : RegexOptions.None;
            return Regex.IsMatch(name, regex.ToString(), options);
        }

        private ImapClient Connected()
        {
            if (m_client == null || !m_client.IsConnected)
                throw new InvalidOperationException("Not connected to an IMAP server.");
            return m_client;
        }

        private ImapClient LoggedIn()
        {
            if (!Connected().IsAuthenticated)
                throw new InvalidOperationException("Not logged in.");
            return m_client;
        }

        private IMailFolder Selected()
        {
            LoggedIn();
            if (m_folder == null || !m_folder.IsOpen)
                throw new InvalidOperationException("No mailbox is selected.");
            return m_folder;
        }

        private bool Fail(string method, Exception ex)
        {
            LastErrorText = method + ": " + ex.GetType().Name + ": " + ex.Message;
            return false;
        }

        private void CloseClient()
        {
            m_folder = null;
            if (m_client != null)
            {
                m_client.Dispose();
                m_client = null;
            }
        }
    }

    /// <summary>Mailbox names returned by Imap.ListMailboxes.</summary>
    public class Mailboxes
    {
        internal readonly List<string> Names = new List<string>();

        public int Count
        {
            get { return Names.Count; }
        }

        public string GetName(int index)
        {
            return index >= 0 && index < Names.Count ? Names[index] : null;
        }
    }

    /// <summary>A set of message UIDs (or sequence numbers when HasUids is false).</summary>
    public class MessageSet
    {
        internal readonly List<int> Ids = new List<int>();
        private readonly HashSet<int> m_present = new HashSet<int>();

        // Sets built by hand in this project hold UIDs from UID searches.
        public bool HasUids = true;

        public int Count
        {
            get { return Ids.Count; }
        }

        /// <summary>The id at the index, or -1 when the index is out of range.</summary>
        public int GetId(int index)
        {
            return index >= 0 && index < Ids.Count ? Ids[index] : -1;
        }

        public void InsertId(int id)
        {
            if (m_present.Add(id))
                Ids.Add(id);
        }
    }

    /// <summary>Emails returned by Imap.FetchHeaders and Imap.FetchBundle.</summary>
    public class EmailBundle
    {
        internal readonly List<Email> Emails = new List<Email>();

        public int MessageCount
        {
            get { return Emails.Count; }
        }

        /// <summary>The email at the 0-based index, or null when out of range.</summary>
        public Email GetEmail(int index)
        {
            return index >= 0 && index < Emails.Count ? Emails[index] : null;
        }
    }
}

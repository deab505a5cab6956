// Stand-in for Google's servers (Gmail IMAP and the Google APIs the program calls); not Google's code.
// This file: the IMAP server over TLS, answering in Gmail's reply wording with Gmail's "/" separator and folder flags,
// which WebMailReader's CloudMailReader parses text-wise (tag "$", "$ OK ... (Success)", "* SEARCH ...", "* n FETCH (UID u ...)"),
// and in plain IMAP4rev1 for MailKit. Like Gmail's default ("Auto-Expunge on"), a mail flagged \Deleted is
// expunged at once: its file leaves the data folder.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace GoogleServer
{
    /// <summary>One IMAP connection (one thread).</summary>
    internal sealed class ImapSession
    {
        /// <summary>
        /// Gmail also advertises IDLE, UIDPLUS, MOVE, X-GM-EXT-1 and AUTH= mechanisms; this list
        /// names only what Execute serves, so clients that test for those take other paths.
        /// </summary>
        private const string Capabilities = "IMAP4rev1 UNSELECT NAMESPACE ID CHILDREN";
        private const string MailFlags = @"\Answered \Flagged \Draft \Deleted \Seen $NotPhishing $Phishing";

        private readonly DataStore m_store;
        private readonly TcpClient m_client;
        private readonly X509Certificate2 m_cert;
        private Stream m_net;
        private LineReader m_in;
        private readonly MemoryStream m_out = new MemoryStream();
        private Account m_user;
        private MailFolder m_sel;
        private bool m_readOnly;
        private List<uint> m_view = new List<uint>(); // the UIDs this connection knows, in sequence-number order

        // command parser state
        private string m_line;
        private int m_pos;

        private sealed class Tok
        {
            internal string S;       // atom or string
            internal List<Tok> L;    // parenthesised list
            internal bool IsString;  // quoted string or literal
        }

        private sealed class ImapError : Exception
        {
            internal ImapError(string reply) : base(reply) { }
        }

        internal ImapSession(DataStore store, TcpClient client, X509Certificate2 cert)
        {
            m_store = store;
            m_client = client;
            m_cert = cert;
        }

        internal void Run()
        {
            using (SslStream ssl = new SslStream(m_client.GetStream(), false)) Serve(ssl);
        }

        private void Serve(SslStream ssl)
        {
            ssl.AuthenticateAsServer(m_cert, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
            m_client.ReceiveTimeout = 30 * 60 * 1000;
            m_net = ssl;
            m_in = new LineReader(ssl);
            // The address is fixed; Gmail's greeting names the client's own address.
            Write("* OK Gimap ready for requests from 127.0.0.1 " + Id() + "\r\n");
            FlushOut();
            while (true)
            {
                string line = m_in.ReadLine();
                if (line == null) return;
                if (line.Trim().Length == 0) continue;
                string tag = "*";
                try
                {
                    m_line = line;
                    m_pos = 0;
                    tag = Atom();
                    string cmd = Atom().ToUpperInvariant();
                    if (cmd == "UID") cmd = "UID " + Atom().ToUpperInvariant();
                    Program.Log("IMAP " + (m_user != null ? m_user.Email : "-") + ": " + (cmd == "LOGIN" ? tag + " LOGIN ..." : line));
                    if (!Execute(tag, cmd)) return;
                }
                catch (ImapError e)
                {
                    m_out.SetLength(0);
                    Tagged(tag, e.Message);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is UnauthorizedAccessException)
                {
                    Program.Log("IMAP command failed: " + e.Message);
                    m_out.SetLength(0);
                    Tagged(tag, "BAD Could not parse command");
                }
            }
        }

        private static string Id()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        // ---- output: untagged data goes out in one write, the tagged line in a write of its own ----

        private void Write(string text)
        {
            byte[] b = Util.Latin1.GetBytes(text);
            m_out.Write(b, 0, b.Length);
            if (m_out.Length > 256 * 1024) FlushOut();
        }

        private void FlushOut()
        {
            if (m_out.Length > 0)
            {
                m_net.Write(m_out.GetBuffer(), 0, (int)m_out.Length);
                m_out.SetLength(0);
            }
            m_net.Flush();
        }

        private void Tagged(string tag, string text)
        {
            FlushOut();
            byte[] b = Util.Latin1.GetBytes(tag + " " + text + "\r\n");
            m_net.Write(b, 0, b.Length);
            m_net.Flush();
        }

        // ---- command parsing ----

        private void SkipSpaces()
        {
            while (m_pos < m_line.Length && m_line[m_pos] == ' ') m_pos++;
        }

        private string Atom()
        {
            Tok t = Next();
            if (t == null || t.L != null) throw new ImapError("BAD Could not parse command");
            return t.S;
        }

        /// <summary>The next argument: atom (brackets kept whole, as in BODY.PEEK[HEADER.FIELDS (DATE)]), quoted string, literal or list.</summary>
        private Tok Next()
        {
            SkipSpaces();
            if (m_pos >= m_line.Length) return null;
            char c = m_line[m_pos];
            if (c == ')') return null;
            if (c == '(')
            {
                m_pos++;
                List<Tok> list = new List<Tok>();
                while (true)
                {
                    Tok t = Next();
                    if (t == null) break;
                    list.Add(t);
                }
                if (m_pos >= m_line.Length || m_line[m_pos] != ')') throw new ImapError("BAD Could not parse command");
                m_pos++;
                return new Tok { L = list };
            }
            if (c == '"')
            {
                StringBuilder sb = new StringBuilder();
                for (m_pos++; m_pos < m_line.Length && m_line[m_pos] != '"'; m_pos++)
                {
                    if (m_line[m_pos] == '\\' && m_pos + 1 < m_line.Length) m_pos++;
                    sb.Append(m_line[m_pos]);
                }
                if (m_pos >= m_line.Length) throw new ImapError("BAD Could not parse command");
                m_pos++;
                return new Tok { S = sb.ToString(), IsString = true };
            }
            Match lit = Regex.Match(m_line.Substring(m_pos), @"^\{(\d+)(\+?)\}$");
            if (lit.Success)
            {
                if (lit.Groups[2].Value == "")
                {
                    Write("+ go ahead\r\n");
                    FlushOut();
                }
                string value = Util.Latin1.GetString(m_in.ReadBytes(int.Parse(lit.Groups[1].Value)));
                m_line = m_in.ReadLine() ?? "";
                m_pos = 0;
                return new Tok { S = value, IsString = true };
            }
            int start = m_pos, depth = 0;
            while (m_pos < m_line.Length)
            {
                char d = m_line[m_pos];
                if (d == '[') depth++;
                else if (d == ']') depth--;
                else if (depth == 0 && (d == ' ' || d == '(' || d == ')')) break;
                m_pos++;
            }
            return new Tok { S = m_line.Substring(start, m_pos - start) };
        }

        private List<Tok> Rest()
        {
            List<Tok> list = new List<Tok>();
            for (Tok t = Next(); t != null; t = Next()) list.Add(t);
            return list;
        }

        private string Mailbox()
        {
            Tok t = Next();
            if (t == null || t.L != null) throw new ImapError("BAD Could not parse command");
            return ModifiedUtf7.Decode(t.S);
        }

        // ---- commands ----

        private bool Execute(string tag, string cmd)
        {
            switch (cmd)
            {
                case "CAPABILITY":
                    Write("* CAPABILITY " + Capabilities + "\r\n");
                    Tagged(tag, "OK Thats all she wrote! " + Id());
                    return true;
                case "NOOP":
                case "CHECK":
                    if (m_sel != null) Sync();
                    Tagged(tag, "OK Success");
                    return true;
                case "LOGOUT":
                    Write("* BYE LOGOUT Requested\r\n");
                    Tagged(tag, "OK 73 good day (Success)");
                    return false;
                case "ID":
                    Write("* ID (\"name\" \"GImap\" \"vendor\" \"Google, Inc.\" \"support-url\" \"https://support.google.com/mail\")\r\n");
                    Tagged(tag, "OK Success");
                    return true;
                case "LOGIN":
                    Login(tag);
                    return true;
            }
            // Any command not in these switches, such as AUTHENTICATE, APPEND, CREATE, RENAME,
            // DELETE or IDLE, ends in BAD Unknown command; Gmail serves all of them.
            if (m_user == null) throw new ImapError("BAD Unknown command " + Id());
            switch (cmd)
            {
                case "NAMESPACE":
                    Write("* NAMESPACE ((\"\" \"/\")) NIL NIL\r\n");
                    Tagged(tag, "OK Success");
                    return true;
                case "LIST":
                case "LSUB":
                    List(tag, cmd);
                    return true;
                case "SELECT":
                case "EXAMINE":
                    Select(tag, cmd == "EXAMINE");
                    return true;
                case "STATUS":
                    Status(tag);
                    return true;
                case "SUBSCRIBE":
                case "UNSUBSCRIBE":
                    Tagged(tag, "OK Success");
                    return true;
            }
            if (m_sel == null) throw new ImapError("BAD Unknown command " + Id());
            bool uid = cmd.StartsWith("UID ");
            switch (uid ? cmd.Substring(4) : cmd)
            {
                case "CLOSE":
                case "UNSELECT":
                    if (cmd == "CLOSE" && !m_readOnly) Expunge(Targets("1:*", false).Where(t => t.Item2.Flags.Contains(@"\Deleted")), false);
                    m_sel = null;
                    m_view = new List<uint>();
                    Tagged(tag, "OK Returned to authenticated state. (Success)");
                    return true;
                case "FETCH":
                    Fetch(tag, uid);
                    return true;
                case "STORE":
                    Store(tag, uid);
                    return true;
                case "SEARCH":
                    Search(tag, uid);
                    return true;
                case "COPY":
                    Copy(tag, uid);
                    return true;
                case "EXPUNGE":
                    if (m_readOnly) throw new ImapError("NO EXPUNGE attempt on READ-ONLY folder (Failure)");
                    string set = uid ? Atom() : "1:*";
                    Expunge(Targets(set, uid).Where(t => t.Item2.Flags.Contains(@"\Deleted")), true);
                    Tagged(tag, "OK Success");
                    return true;
            }
            throw new ImapError("BAD Unknown command " + Id());
        }

        private void Login(string tag)
        {
            Tok user = Next(), pass = Next();
            if (user == null || pass == null || user.L != null || pass.L != null) throw new ImapError("BAD Could not parse command");
            Account a = m_store.Find(user.S);
            if (a == null || a.Password != pass.S)
            {
                Program.Log("IMAP login refused for " + user.S);
                Tagged(tag, "NO [AUTHENTICATIONFAILED] Invalid credentials (Failure)");
                return;
            }
            m_user = a;
            Write("* CAPABILITY " + Capabilities + "\r\n");
            Tagged(tag, "OK " + a.Email + " authenticated (Success)");
        }

        private void List(string tag, string cmd)
        {
            string reference = Mailbox(), pattern = Mailbox();
            if (pattern == "")
            {
                Write("* " + cmd + " (\\Noselect) \"/\" \"\"\r\n");
                Tagged(tag, "OK Success");
                return;
            }
            string expr = "^" + Regex.Escape(reference + pattern).Replace(@"\*", ".*").Replace("%", "[^/]*") + "$";
            List<string> names = m_store.FolderNames(m_user);
            foreach (string name in names)
            {
                if (!Regex.IsMatch(name, expr, name == "INBOX" ? RegexOptions.IgnoreCase : RegexOptions.None)) continue;
                List<string> flags = new List<string> { names.Any(n => n.StartsWith(name + "/")) ? @"\HasChildren" : @"\HasNoChildren" };
                if (name == "[Gmail]") flags.Add(@"\Noselect");
                switch (name)
                {
                    case "[Gmail]/All Mail": flags.Add(@"\All"); break;
                    case "[Gmail]/Drafts": flags.Add(@"\Drafts"); break;
                    case "[Gmail]/Important": flags.Add(@"\Important"); break;
                    case "[Gmail]/Sent Mail": flags.Add(@"\Sent"); break;
                    case "[Gmail]/Spam": flags.Add(@"\Junk"); break;
                    case "[Gmail]/Starred": flags.Add(@"\Flagged"); break;
                    case "[Gmail]/Trash": flags.Add(@"\Trash"); break;
                }
                flags.Sort(StringComparer.Ordinal);
                Write("* " + cmd + " (" + string.Join(" ", flags) + ") \"/\" " + Quote(ModifiedUtf7.Encode(name)) + "\r\n");
            }
            Tagged(tag, "OK Success");
        }

        private static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private MailFolder OpenFolder(string name)
        {
            MailFolder f = m_store.Folder(m_user, name);
            if (f == null || !f.Selectable) return null;
            f.Refresh();
            return f;
        }

        private void Select(string tag, bool examine)
        {
            string name = Mailbox();
            m_sel = null;
            m_view = new List<uint>();
            MailFolder f = OpenFolder(name);
            if (f == null)
            {
                Tagged(tag, "NO [NONEXISTENT] Unknown Mailbox: " + name + " (now in authenticated state) (Failure)");
                return;
            }
            lock (f) m_view = f.Msgs.Select(m => m.Uid).ToList();
            m_sel = f;
            m_readOnly = examine;
            Write("* FLAGS (" + MailFlags + ")\r\n");
            Write("* OK [PERMANENTFLAGS (" + (examine ? "" : MailFlags + " \\*") + ")] Flags permitted.\r\n");
            Write("* OK [UIDVALIDITY " + f.UidValidity + "] UIDs valid.\r\n");
            Write("* " + m_view.Count + " EXISTS\r\n");
            Write("* 0 RECENT\r\n");
            Write("* OK [UIDNEXT " + f.UidNext + "] Predicted next UID.\r\n");
            Tagged(tag, "OK [" + (examine ? "READ-ONLY" : "READ-WRITE") + "] " + f.Name + " selected. (Success)");
        }

        private void Status(string tag)
        {
            string name = Mailbox();
            Tok items = Next();
            MailFolder f = OpenFolder(name);
            if (f == null) throw new ImapError("NO [NONEXISTENT] Unknown Mailbox: " + name + " (Failure)");
            if (items == null || items.L == null) throw new ImapError("BAD Could not parse command");
            List<string> parts = new List<string>();
            lock (f)
            {
                foreach (Tok t in items.L)
                {
                    string item = t.S.ToUpperInvariant();
                    switch (item)
                    {
                        case "MESSAGES": parts.Add(item + " " + f.Msgs.Count); break;
                        case "RECENT": parts.Add(item + " 0"); break;
                        case "UIDNEXT": parts.Add(item + " " + f.UidNext); break;
                        case "UIDVALIDITY": parts.Add(item + " " + f.UidValidity); break;
                        case "UNSEEN": parts.Add(item + " " + f.Msgs.Count(m => !m.Seen)); break;
                        default: throw new ImapError("BAD Could not parse command");
                    }
                }
            }
            Write("* STATUS " + Quote(ModifiedUtf7.Encode(f.Name)) + " (" + string.Join(" ", parts) + ")\r\n");
            Tagged(tag, "OK Success");
        }

        /// <summary>Tells this connection about mails that other connections (or the user) removed or added.</summary>
        private void Sync()
        {
            m_sel.Refresh();
            HashSet<uint> present;
            List<uint> all;
            lock (m_sel)
            {
                all = m_sel.Msgs.Select(m => m.Uid).ToList();
                present = new HashSet<uint>(all);
            }
            for (int i = 0; i < m_view.Count;)
            {
                if (present.Contains(m_view[i])) { i++; continue; }
                Write("* " + (i + 1) + " EXPUNGE\r\n");
                m_view.RemoveAt(i);
            }
            uint last = m_view.Count > 0 ? m_view[m_view.Count - 1] : 0;
            List<uint> added = all.Where(u => u > last).ToList();
            if (added.Count > 0)
            {
                m_view.AddRange(added);
                Write("* " + m_view.Count + " EXISTS\r\n");
            }
        }

        /// <summary>The mails of a sequence set (by UID or by sequence number) as (sequence number, mail).</summary>
        private List<Tuple<int, Msg>> Targets(string set, bool byUid)
        {
            List<Tuple<int, Msg>> list = new List<Tuple<int, Msg>>();
            uint star = byUid ? (m_view.Count > 0 ? m_view[m_view.Count - 1] : 0) : (uint)m_view.Count;
            List<Tuple<uint, uint>> ranges = ParseSet(set, star);
            for (int i = 0; i < m_view.Count; i++)
            {
                uint key = byUid ? m_view[i] : (uint)(i + 1);
                if (!ranges.Any(r => key >= r.Item1 && key <= r.Item2)) continue;
                Msg m = m_sel.Find(m_view[i]);
                if (m != null) list.Add(Tuple.Create(i + 1, m));
            }
            return list;
        }

        private static List<Tuple<uint, uint>> ParseSet(string set, uint star)
        {
            List<Tuple<uint, uint>> ranges = new List<Tuple<uint, uint>>();
            foreach (string part in set.Split(','))
            {
                string[] ends = part.Split(':');
                uint a, b;
                if (ends.Length > 2 || !SetNumber(ends[0], star, out a) || !SetNumber(ends[ends.Length - 1], star, out b))
                    throw new ImapError("BAD Could not parse command");
                ranges.Add(Tuple.Create(Math.Min(a, b), Math.Max(a, b)));
            }
            return ranges;
        }

        private static bool SetNumber(string s, uint star, out uint n)
        {
            n = star;
            return s == "*" || uint.TryParse(s, out n);
        }

        private static bool IsSet(string s)
        {
            return Regex.IsMatch(s, @"^[0-9*][0-9*:,]*$");
        }

        // ---- FETCH ----

        private void Fetch(string tag, bool byUid)
        {
            string set = Atom();
            Tok spec = Next();
            if (spec == null) throw new ImapError("BAD Could not parse command");
            List<string> items = spec.L != null ? spec.L.Select(t => t.S).ToList() : new List<string> { spec.S };
            if (items.Count == 1)
            {
                switch (items[0].ToUpperInvariant())
                {
                    case "ALL": case "FULL": case "FAST": items = new List<string> { "FLAGS", "INTERNALDATE", "RFC822.SIZE" }; break;
                }
            }
            items = items.Select(i => i.ToUpperInvariant()).ToList();
            foreach (string item in items) ParseItem(item); // refuse the whole command before any reply
            if (items.Remove("UID") || byUid) items.Insert(0, "UID");
            bool changed = false;
            foreach (Tuple<int, Msg> t in Targets(set, byUid))
            {
                Msg m = t.Item2;
                Write("* " + t.Item1 + " FETCH (");
                bool first = true;
                foreach (string item in items)
                {
                    if (!first) Write(" ");
                    first = false;
                    changed |= FetchItem(m, item);
                }
                Write(")\r\n");
            }
            if (changed) m_sel.Save();
            Tagged(tag, "OK Success");
        }

        /// <summary>Splits BODY.PEEK[section]&lt;partial&gt; into its parts; refuses items this server does not serve.</summary>
        private static string[] ParseItem(string item)
        {
            Match m = Regex.Match(item, @"^(BODY|BODY\.PEEK)\[([^\]]*)\](?:<(\d+)\.(\d+)>)?$");
            if (m.Success)
            {
                string section = m.Groups[2].Value.Trim();
                if (section == "" || section == "HEADER" || section == "TEXT" || Regex.IsMatch(section, @"^HEADER\.FIELDS(\.NOT)? \(.*\)$"))
                    return new[] { m.Groups[1].Value, section, m.Groups[3].Value, m.Groups[4].Value };
            }
            else if (new[] { "UID", "FLAGS", "RFC822.SIZE", "INTERNALDATE", "RFC822", "RFC822.HEADER", "RFC822.TEXT" }.Contains(item))
            {
                return new[] { item };
            }
            // BODYSTRUCTURE, ENVELOPE and Gmail's X-GM-MSGID, X-GM-THRID and X-GM-LABELS, which
            // Gmail serves, are refused here.
            throw new ImapError("BAD Could not parse command");
        }

        /// <summary>Writes one FETCH item; true when it set \Seen.</summary>
        private bool FetchItem(Msg m, string item)
        {
            string[] p = ParseItem(item);
            switch (p[0])
            {
                case "UID": Write("UID " + m.Uid); return false;
                case "FLAGS": Write("FLAGS (" + Flags(m) + ")"); return false;
                case "RFC822.SIZE": Write("RFC822.SIZE " + m.Size); return false;
                case "INTERNALDATE": Write("INTERNALDATE \"" + InternalDate(m.Date) + "\""); return false;
                case "RFC822": Literal(item, m.Bytes()); return MarkSeen(m);
                case "RFC822.HEADER": Literal(item, Part(m.Bytes(), "HEADER")); return false;
                case "RFC822.TEXT": Literal(item, Part(m.Bytes(), "TEXT")); return MarkSeen(m);
            }
            byte[] data = Part(m.Bytes(), p[1]);
            string name = "BODY[" + p[1] + "]";
            if (p[2] != "")
            {
                int start = (int)Math.Min(long.Parse(p[2]), data.Length), count = (int)Math.Min(long.Parse(p[3]), data.Length - start);
                data = data.Skip(start).Take(count).ToArray();
                name += "<" + p[2] + ">";
            }
            Literal(name, data);
            return p[0] == "BODY" && MarkSeen(m);
        }

        private bool MarkSeen(Msg m)
        {
            lock (m_sel)
            {
                if (m_readOnly || m.Seen) return false;
                m.Flags.Add(@"\Seen");
                return true;
            }
        }

        private void Literal(string name, byte[] data)
        {
            Write(name + " {" + data.Length + "}\r\n");
            m_out.Write(data, 0, data.Length);
        }

        private static string Flags(Msg m)
        {
            lock (m.Folder) return string.Join(" ", m.Flags);
        }

        private static string InternalDate(DateTimeOffset d)
        {
            TimeSpan off = d.Offset;
            return d.ToString("dd-MMM-yyyy HH:mm:ss ", CultureInfo.InvariantCulture) + (off < TimeSpan.Zero ? "-" : "+") + off.ToString("hhmm");
        }

        /// <summary>The whole message, its header (up to and with the blank line), its text, or chosen header fields.</summary>
        private static byte[] Part(byte[] data, string section)
        {
            int end = 0;
            for (int i = 0; i + 3 < data.Length; i++)
            {
                if (data[i] == 13 && data[i + 1] == 10 && data[i + 2] == 13 && data[i + 3] == 10) { end = i + 4; break; }
            }
            if (end == 0) end = data.Length;
            if (section == "") return data;
            if (section == "TEXT") return data.Skip(end).ToArray();
            byte[] header = data.Take(end).ToArray();
            if (section == "HEADER") return header;
            bool not = section.StartsWith("HEADER.FIELDS.NOT");
            HashSet<string> names = new HashSet<string>(section.Substring(section.IndexOf('(') + 1).TrimEnd(')').Split(' ')
                .Select(n => n.Trim('"')).Where(n => n != ""), StringComparer.OrdinalIgnoreCase);
            StringBuilder sb = new StringBuilder();
            bool keep = false;
            foreach (string line in Util.Latin1.GetString(header).Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                if (line.Length == 0) continue;
                if (line[0] != ' ' && line[0] != '\t')
                {
                    int colon = line.IndexOf(':');
                    keep = colon > 0 && names.Contains(line.Substring(0, colon).Trim()) != not;
                }
                if (keep) sb.Append(line).Append("\r\n");
            }
            sb.Append("\r\n");
            return Util.Latin1.GetBytes(sb.ToString());
        }

        // ---- STORE, EXPUNGE, COPY ----

        private void Store(string tag, bool byUid)
        {
            string set = Atom();
            string op = Atom().ToUpperInvariant();
            List<Tok> rest = Rest();
            List<string> flags = (rest.Count == 1 && rest[0].L != null ? rest[0].L : rest).Select(t => CanonicalFlag(t.S)).ToList();
            Match mo = Regex.Match(op, @"^([+-]?)FLAGS(\.SILENT)?$");
            if (!mo.Success) throw new ImapError("BAD Could not parse command");
            if (m_readOnly) throw new ImapError("NO STORE attempt on READ-ONLY folder (Failure)");
            List<Tuple<int, Msg>> targets = Targets(set, byUid);
            lock (m_sel)
            {
                foreach (Tuple<int, Msg> t in targets)
                {
                    Msg m = t.Item2;
                    if (mo.Groups[1].Value == "") m.Flags.Clear();
                    if (mo.Groups[1].Value == "-") foreach (string f in flags) m.Flags.Remove(f);
                    else foreach (string f in flags) m.Flags.Add(f);
                    if (!mo.Groups[2].Success)
                        Write("* " + t.Item1 + " FETCH (" + (byUid ? "UID " + m.Uid + " " : "") + "FLAGS (" + string.Join(" ", m.Flags) + "))\r\n");
                }
                m_sel.Save();
            }
            // Gmail's default "Auto-Expunge on": a mail marked \Deleted goes at once.
            Expunge(targets.Where(t => t.Item2.Flags.Contains(@"\Deleted")), true);
            Tagged(tag, "OK Success");
        }

        private static string CanonicalFlag(string flag)
        {
            foreach (string f in new[] { @"\Seen", @"\Answered", @"\Flagged", @"\Deleted", @"\Draft" })
            {
                if (f.Equals(flag, StringComparison.OrdinalIgnoreCase)) return f;
            }
            return flag;
        }

        private void Expunge(IEnumerable<Tuple<int, Msg>> targets, bool tell)
        {
            List<Msg> gone = targets.Select(t => t.Item2).ToList();
            if (gone.Count == 0) return;
            m_sel.Expunge(gone);
            foreach (Msg m in gone)
            {
                int i = m_view.IndexOf(m.Uid);
                if (i < 0) continue;
                if (tell) Write("* " + (i + 1) + " EXPUNGE\r\n");
                m_view.RemoveAt(i);
            }
        }

        private void Copy(string tag, bool byUid)
        {
            string set = Atom();
            string name = Mailbox();
            MailFolder target = OpenFolder(name);
            if (target == null) throw new ImapError("NO [TRYCREATE] Folder doesn't exist. (Failure)");
            foreach (Tuple<int, Msg> t in Targets(set, byUid)) target.AddCopy(t.Item2);
            // Gmail, with UIDPLUS, adds a COPYUID response code to this reply; this stub answers
            // plain OK.
            Tagged(tag, "OK Success");
        }

        // ---- SEARCH ----

        private void Search(string tag, bool byUid)
        {
            List<Tok> keys = Rest();
            if (keys.Count >= 2 && keys[0].L == null && keys[0].S.Equals("CHARSET", StringComparison.OrdinalIgnoreCase)) keys.RemoveRange(0, 2);
            if (keys.Count == 0) throw new ImapError("BAD Could not parse command");
            Cursor at = new Cursor { Keys = keys };
            List<Func<Msg, int, bool>> all = new List<Func<Msg, int, bool>>();
            while (at.At < keys.Count) all.Add(SearchKey(at));
            List<uint> hits = new List<uint>();
            foreach (Tuple<int, Msg> t in Targets("1:*", false))
            {
                if (all.All(k => k(t.Item2, t.Item1))) hits.Add(byUid ? t.Item2.Uid : (uint)t.Item1);
            }
            Write("* SEARCH" + string.Concat(hits.Select(h => " " + h)) + "\r\n");
            Tagged(tag, "OK SEARCH completed (Success)");
        }

        private sealed class Cursor
        {
            internal List<Tok> Keys;
            internal int At;
        }

        private Func<Msg, int, bool> SearchKey(Cursor at)
        {
            List<Tok> keys = at.Keys;
            if (at.At >= keys.Count) throw new ImapError("BAD Could not parse command");
            Tok t = keys[at.At++];
            if (t.L != null)
            {
                Cursor inner = new Cursor { Keys = t.L };
                List<Func<Msg, int, bool>> parts = new List<Func<Msg, int, bool>>();
                while (inner.At < t.L.Count) parts.Add(SearchKey(inner));
                return (m, s) => parts.All(p => p(m, s));
            }
            string key = t.S.ToUpperInvariant();
            Func<string> arg = () => { if (at.At >= keys.Count || keys[at.At].L != null) throw new ImapError("BAD Could not parse command"); return keys[at.At++].S; };
            switch (key)
            {
                case "ALL": case "OLD": return (m, s) => true;
                case "NEW": case "RECENT": return (m, s) => false;
                case "SEEN": return HasFlag(@"\Seen", true);
                case "UNSEEN": return HasFlag(@"\Seen", false);
                case "ANSWERED": return HasFlag(@"\Answered", true);
                case "UNANSWERED": return HasFlag(@"\Answered", false);
                case "FLAGGED": return HasFlag(@"\Flagged", true);
                case "UNFLAGGED": return HasFlag(@"\Flagged", false);
                case "DELETED": return HasFlag(@"\Deleted", true);
                case "UNDELETED": return HasFlag(@"\Deleted", false);
                case "DRAFT": return HasFlag(@"\Draft", true);
                case "UNDRAFT": return HasFlag(@"\Draft", false);
                case "KEYWORD": return HasFlag(arg(), true);
                case "UNKEYWORD": return HasFlag(arg(), false);
                case "SINCE": case "SENTSINCE": { DateTime d = SearchDate(arg()); return (m, s) => m.Date.Date >= d; }
                case "BEFORE": case "SENTBEFORE": { DateTime d = SearchDate(arg()); return (m, s) => m.Date.Date < d; }
                case "ON": case "SENTON": { DateTime d = SearchDate(arg()); return (m, s) => m.Date.Date == d; }
                case "LARGER": { long n = long.Parse(arg()); return (m, s) => m.Size > n; }
                case "SMALLER": { long n = long.Parse(arg()); return (m, s) => m.Size < n; }
                case "FROM": case "TO": case "CC": case "BCC": case "SUBJECT": { string v = arg(); return (m, s) => HeaderHas(m, key, v); }
                case "HEADER": { string f = arg(), v = arg(); return (m, s) => HeaderHas(m, f, v); }
                case "BODY": { string v = arg(); return (m, s) => Contains(Part(m.Bytes(), "TEXT"), v); }
                case "TEXT": { string v = arg(); return (m, s) => Contains(m.Bytes(), v); }
                case "UID": { List<Tuple<uint, uint>> r = ParseSet(arg(), m_view.Count > 0 ? m_view[m_view.Count - 1] : 0); return (m, s) => r.Any(x => m.Uid >= x.Item1 && m.Uid <= x.Item2); }
                case "NOT": { Func<Msg, int, bool> k = SearchKey(at); return (m, s) => !k(m, s); }
                case "OR": { Func<Msg, int, bool> a = SearchKey(at), b = SearchKey(at); return (m, s) => a(m, s) || b(m, s); }
            }
            if (IsSet(key)) { List<Tuple<uint, uint>> r = ParseSet(key, (uint)m_view.Count); return (m, s) => r.Any(x => s >= x.Item1 && s <= x.Item2); }
            // Gmail's X-GM-RAW search key is not served and ends here as BAD.
            throw new ImapError("BAD Could not parse command");
        }

        private Func<Msg, int, bool> HasFlag(string flag, bool wanted)
        {
            return (m, s) => { lock (m.Folder) return m.Flags.Contains(flag) == wanted; };
        }

        /// <summary>IMAP's date: d-Mon-yyyy (English month abbreviation).</summary>
        private static DateTime SearchDate(string text)
        {
            DateTime d;
            if (!DateTime.TryParseExact(text, new[] { "d-MMM-yyyy", "dd-MMM-yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                throw new ImapError("BAD Could not parse command");
            return d;
        }

        private static bool Contains(byte[] data, string text)
        {
            return Util.Latin1.GetString(data).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool HeaderHas(Msg m, string field, string text)
        {
            string header = Util.Latin1.GetString(Part(m.Bytes(), "HEADER")).Replace("\r\n ", " ").Replace("\r\n\t", " ");
            return header.Split(new[] { "\r\n" }, StringSplitOptions.None)
                .Any(l => l.StartsWith(field + ":", StringComparison.OrdinalIgnoreCase) && l.Substring(field.Length + 1).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }

    /// <summary>IMAP's modified UTF-7 for folder names (RFC 3501 5.1.3).</summary>
    internal static class ModifiedUtf7
    {
        internal static string Encode(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length;)
            {
                char c = s[i];
                if (c == '&') { sb.Append("&-"); i++; continue; }
                if (c >= 0x20 && c <= 0x7e) { sb.Append(c); i++; continue; }
                int start = i;
                while (i < s.Length && (s[i] < 0x20 || s[i] > 0x7e)) i++;
                string b64 = Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes(s.Substring(start, i - start)));
                sb.Append('&').Append(b64.TrimEnd('=').Replace('/', ',')).Append('-');
            }
            return sb.ToString();
        }

        internal static string Decode(string s)
        {
            return Regex.Replace(s, "&([^-]*)-", m =>
            {
                if (m.Groups[1].Value == "") return "&";
                string b64 = m.Groups[1].Value.Replace(',', '/');
                b64 = b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=');
                try { return Encoding.BigEndianUnicode.GetString(Convert.FromBase64String(b64)); }
                catch (FormatException) { return m.Value; }
            });
        }
    }
}

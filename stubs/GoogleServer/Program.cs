// Stand-in for Google's servers - Gmail's IMAP server and the Google APIs GMailBackup calls (OAuth token, Gmail v1,
// Calendar v3, Drive v2, Admin Directory, the GData contacts feed, the internet-check page). Not Google's code: written
// from what the program's readers send and parse. It serves a data folder that the user fills (see README.md,
// "The Google stand-in server") and listens on 127.0.0.1 only, until it is killed.
//
//   mono GoogleServer.exe <data folder> [imap port = 9993] [http port = 8080] [server .pfx = ../../certs/server.pfx] [pfx password]
//
// This file: start-up and the data folder (accounts, mail folders with stable UIDs and flags).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using MimeKit;
using MimeKit.Utils;

namespace GoogleServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1 || args[0] == "-h" || args[0] == "--help")
            {
                Console.Error.WriteLine("usage: GoogleServer.exe <data folder> [imap port=9993] [http port=8080] [server.pfx] [pfx password]");
                return 2;
            }
            string data = Path.GetFullPath(args[0]);
            if (!Directory.Exists(data))
            {
                Console.Error.WriteLine("no such data folder: " + data);
                return 2;
            }
            int imapPort = args.Length > 1 ? int.Parse(args[1]) : 9993;
            int httpPort = args.Length > 2 ? int.Parse(args[2]) : 8080;
            string pfx = args.Length > 3 ? args[3] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "certs", "server.pfx");
            if (!File.Exists(pfx))
            {
                Console.Error.WriteLine("no server certificate " + Path.GetFullPath(pfx) + ": run stubs/GoogleServer/make-cert.sh");
                return 2;
            }
            X509Certificate2 cert = new X509Certificate2(Path.GetFullPath(pfx), args.Length > 4 ? args[4] : "");

            DataStore store = new DataStore(data);
            Listen(imapPort, c => new ImapSession(store, c, cert).Run());
            Listen(httpPort, c => new HttpServer(store, c).Run());
            Log("serving " + data + ": IMAP over TLS on 127.0.0.1:" + imapPort + ", HTTP on http://127.0.0.1:" + httpPort + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>Accepts connections on the loopback address only, one thread per connection.</summary>
        private static void Listen(int port, Action<TcpClient> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        try { serve(client); }
                        catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException) { }
                        catch (Exception ex) { Log("connection failed: " + ex); }
                        finally { client.Close(); }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        internal static void Log(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
        }
    }

    /// <summary>Small helpers shared by the IMAP and HTTP parts.</summary>
    internal static class Util
    {
        internal static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        internal static string Hex(string text, int length)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                return string.Concat(hash.Select(b => b.ToString("x2"))).Substring(0, length);
            }
        }

        internal static uint Number(string text)
        {
            return (uint)(Convert.ToUInt64(Hex(text, 8), 16) % 1000000000UL) + 1;
        }

        internal static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
        }

        internal static string Rfc3339(DateTimeOffset t)
        {
            return t.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Makes every line end in CRLF (IMAP and RFC 822 want it; hand-made .eml files often have bare LF).</summary>
        internal static byte[] Crlf(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data.Length + data.Length / 30);
            for (int i = 0; i < data.Length; i++)
            {
                byte b = data[i];
                if (b == '\r')
                {
                    ms.WriteByte(13); ms.WriteByte(10);
                    if (i + 1 < data.Length && data[i + 1] == '\n') i++;
                }
                else if (b == '\n') { ms.WriteByte(13); ms.WriteByte(10); }
                else ms.WriteByte(b);
            }
            return ms.ToArray();
        }
    }

    /// <summary>Buffered reading of lines and counted bytes from a network stream.</summary>
    internal sealed class LineReader
    {
        private readonly Stream m_stream;
        private readonly byte[] m_buf = new byte[65536];
        private int m_pos, m_len;

        internal LineReader(Stream stream) { m_stream = stream; }

        private bool Fill()
        {
            if (m_pos < m_len) return true;
            m_pos = 0;
            m_len = m_stream.Read(m_buf, 0, m_buf.Length);
            return m_len > 0;
        }

        /// <summary>A line without its CRLF or bare LF (Latin-1), or null at the end of the stream.</summary>
        internal string ReadLine()
        {
            MemoryStream line = new MemoryStream();
            while (true)
            {
                if (!Fill()) return line.Length > 0 ? Util.Latin1.GetString(line.ToArray()) : null;
                byte b = m_buf[m_pos++];
                if (b == '\n')
                {
                    string s = Util.Latin1.GetString(line.ToArray());
                    return s.EndsWith("\r") ? s.Substring(0, s.Length - 1) : s;
                }
                line.WriteByte(b);
                if (line.Length > 8 * 1024 * 1024) throw new IOException("line too long");
            }
        }

        internal byte[] ReadBytes(int count)
        {
            byte[] result = new byte[count];
            int done = 0;
            while (done < count)
            {
                if (!Fill()) throw new IOException("connection closed");
                int n = Math.Min(count - done, m_len - m_pos);
                Buffer.BlockCopy(m_buf, m_pos, result, done, n);
                m_pos += n;
                done += n;
            }
            return result;
        }
    }

    /// <summary>One account of accounts.txt; its folder in the data folder is named after the e-mail address.</summary>
    internal sealed class Account
    {
        internal string Email, Password, Dir;
        internal string MailDir { get { return Path.Combine(Dir, "mail"); } }
        internal string Sub(string name) { return Path.Combine(Dir, name); }
        internal string Id { get { return Util.Number(Email.ToLowerInvariant()).ToString() + "00000000000"; } }
    }

    /// <summary>
    /// The data folder: accounts.txt ("e-mail password" a line) and one folder per account holding mail/ (one folder per
    /// Gmail folder, .eml files), contacts/ (.vcf), calendar/ (.ics) and drive/ (any files).
    /// </summary>
    internal sealed class DataStore
    {
        internal readonly string Root;
        private readonly Dictionary<string, MailFolder> m_folders = new Dictionary<string, MailFolder>(StringComparer.Ordinal);

        /// <summary>The folders Gmail always has, and the Gmail API label each one stands for (null: All Mail, no label).</summary>
        internal static readonly Dictionary<string, string> SystemFolders = new Dictionary<string, string>
        {
            { "INBOX", "INBOX" }, { "[Gmail]/All Mail", null }, { "[Gmail]/Drafts", "DRAFT" }, { "[Gmail]/Important", "IMPORTANT" },
            { "[Gmail]/Sent Mail", "SENT" }, { "[Gmail]/Spam", "SPAM" }, { "[Gmail]/Starred", "STARRED" }, { "[Gmail]/Trash", "TRASH" },
        };

        internal DataStore(string root) { Root = root; }

        /// <summary>Reads accounts.txt afresh on every call, so the user may edit it while the server runs.</summary>
        internal List<Account> Accounts()
        {
            List<Account> list = new List<Account>();
            string file = Path.Combine(Root, "accounts.txt");
            if (!File.Exists(file)) return list;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int sp = line.IndexOfAny(new[] { ' ', '\t' });
                string email = sp < 0 ? line : line.Substring(0, sp);
                list.Add(new Account { Email = email, Password = sp < 0 ? "" : line.Substring(sp + 1).Trim(), Dir = Path.Combine(Root, email) });
            }
            return list;
        }

        internal Account Find(string email)
        {
            if (string.IsNullOrEmpty(email)) return null;
            return Accounts().FirstOrDefault(a => string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>All folder names in IMAP form ("/" between levels): INBOX first, then the others in ordinal order.</summary>
        internal List<string> FolderNames(Account a)
        {
            HashSet<string> names = new HashSet<string>(SystemFolders.Keys, StringComparer.Ordinal) { "[Gmail]" };
            if (Directory.Exists(a.MailDir))
            {
                foreach (string dir in Directory.GetDirectories(a.MailDir, "*", SearchOption.AllDirectories))
                {
                    string rel = dir.Substring(a.MailDir.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                    if (rel.Split('/').Any(p => p.StartsWith("."))) continue;
                    string[] parts = rel.Split('/');
                    if (parts[0].Equals("INBOX", StringComparison.OrdinalIgnoreCase)) parts[0] = "INBOX";
                    for (int i = 1; i <= parts.Length; i++) names.Add(string.Join("/", parts.Take(i)));
                }
            }
            return names.OrderBy(n => n == "INBOX" ? 0 : 1).ThenBy(n => n, StringComparer.Ordinal).ToList();
        }

        /// <summary>The folder of that name (exact, else case-insensitive), or null.</summary>
        internal MailFolder Folder(Account a, string name)
        {
            List<string> names = FolderNames(a);
            string canonical = names.FirstOrDefault(n => n == name) ?? names.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (canonical == null) return null;
            string[] parts = canonical.Split('/');
            if (parts[0] == "INBOX" && Directory.Exists(a.MailDir))
            {
                string existing = Directory.GetDirectories(a.MailDir).Select(Path.GetFileName).FirstOrDefault(d => d.Equals("INBOX", StringComparison.OrdinalIgnoreCase));
                if (existing != null) parts[0] = existing;
            }
            string dir = Path.Combine(new[] { a.MailDir }.Concat(parts).ToArray());
            lock (m_folders)
            {
                MailFolder folder;
                if (!m_folders.TryGetValue(dir, out folder)) m_folders[dir] = folder = new MailFolder(canonical, dir);
                return folder;
            }
        }

        /// <summary>The selectable folders, each brought up to date with its directory.</summary>
        internal List<MailFolder> MailFolders(Account a)
        {
            List<MailFolder> list = FolderNames(a).Where(n => n != "[Gmail]").Select(n => Folder(a, n)).ToList();
            foreach (MailFolder f in list) f.Refresh();
            return list;
        }
    }

    /// <summary>
    /// One mail folder: the .eml files of its directory, each with a UID that stays while the file stays (new files get
    /// the next UID in file-name order) and its IMAP flags; both kept in the directory's ".imap-state" file.
    /// Lock the folder around any use of <see cref="Msgs"/>.
    /// </summary>
    internal sealed class MailFolder
    {
        internal const string StateFile = ".imap-state";
        internal readonly string Name, Dir;
        internal uint UidValidity, UidNext = 1;
        internal readonly List<Msg> Msgs = new List<Msg>();
        private bool m_loaded;

        internal MailFolder(string name, string dir)
        {
            Name = name;
            Dir = dir;
            UidValidity = Util.Number(name);
        }

        internal bool Selectable { get { return Name != "[Gmail]"; } }

        internal Msg Find(uint uid)
        {
            lock (this)
            {
                int lo = 0, hi = Msgs.Count - 1;
                while (lo <= hi)
                {
                    int mid = (lo + hi) / 2;
                    if (Msgs[mid].Uid == uid) return Msgs[mid];
                    if (Msgs[mid].Uid < uid) lo = mid + 1; else hi = mid - 1;
                }
                return null;
            }
        }

        /// <summary>Brings the message list up to date with the directory: gone files drop out, new ones get new UIDs.</summary>
        internal void Refresh()
        {
            lock (this)
            {
                bool changed = false;
                if (!m_loaded)
                {
                    m_loaded = true;
                    string state = Path.Combine(Dir, StateFile);
                    if (File.Exists(state))
                    {
                        foreach (string line in File.ReadAllLines(state))
                        {
                            string[] f = line.Split('\t');
                            if (f.Length == 2 && f[0] == "uidvalidity") UidValidity = uint.Parse(f[1]);
                            else if (f.Length == 2 && f[0] == "uidnext") UidNext = uint.Parse(f[1]);
                            else if (f.Length == 3) Msgs.Add(new Msg(this, uint.Parse(f[0]), f[2], f[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
                        }
                        Msgs.Sort((x, y) => x.Uid.CompareTo(y.Uid));
                    }
                }
                string[] files = Directory.Exists(Dir)
                    ? Directory.GetFiles(Dir, "*.eml").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray()
                    : new string[0];
                HashSet<string> present = new HashSet<string>(files, StringComparer.Ordinal);
                changed |= Msgs.RemoveAll(m => !present.Contains(m.File)) > 0;
                HashSet<string> known = new HashSet<string>(Msgs.Select(m => m.File), StringComparer.Ordinal);
                foreach (string file in files.Where(f => !known.Contains(f)))
                {
                    // A new mail starts read, unless its file name says "unread".
                    string[] flags = file.IndexOf("unread", StringComparison.OrdinalIgnoreCase) >= 0 ? new string[0] : new[] { @"\Seen" };
                    Msgs.Add(new Msg(this, UidNext++, file, flags));
                    changed = true;
                }
                if (changed) Save();
            }
        }

        internal void Save()
        {
            lock (this)
            {
                if (!Directory.Exists(Dir)) return;
                StringBuilder sb = new StringBuilder();
                sb.Append("uidvalidity\t").Append(UidValidity).Append('\n').Append("uidnext\t").Append(UidNext).Append('\n');
                foreach (Msg m in Msgs) sb.Append(m.Uid).Append('\t').Append(string.Join(" ", m.Flags)).Append('\t').Append(m.File).Append('\n');
                File.WriteAllText(Path.Combine(Dir, StateFile), sb.ToString());
            }
        }

        /// <summary>Removes the messages for good: their files are deleted.</summary>
        internal void Expunge(IEnumerable<Msg> gone)
        {
            lock (this)
            {
                foreach (Msg m in gone.ToList())
                {
                    Msgs.Remove(m);
                    try { File.Delete(m.Path); } catch (IOException) { }
                    Program.Log("expunged " + Name + " UID " + m.Uid + " (" + m.Path + ")");
                }
                Save();
            }
        }

        /// <summary>Puts a copy of the message's file into this folder (a new UID follows at the next refresh).</summary>
        internal void AddCopy(Msg m)
        {
            Directory.CreateDirectory(Dir);
            string name = Path.GetFileNameWithoutExtension(m.File), target = Path.Combine(Dir, m.File);
            for (int i = 2; File.Exists(target); i++) target = Path.Combine(Dir, name + "-" + i + ".eml");
            File.Copy(m.Path, target);
            Refresh();
        }
    }

    /// <summary>One .eml file of a folder: UID, flags, and (read once) size, date and the header values the API needs.</summary>
    internal sealed class Msg
    {
        internal readonly MailFolder Folder;
        internal readonly uint Uid;
        internal readonly string File;
        internal readonly SortedSet<string> Flags = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
        private long m_size = -1;
        private DateTimeOffset m_date;
        private string m_messageId, m_threadKey;

        internal Msg(MailFolder folder, uint uid, string file, IEnumerable<string> flags)
        {
            Folder = folder;
            Uid = uid;
            File = file;
            foreach (string f in flags) Flags.Add(f);
        }

        internal string Path { get { return System.IO.Path.Combine(Folder.Dir, File); } }
        internal bool Seen { get { return Flags.Contains(@"\Seen"); } }

        /// <summary>The message with CRLF line ends, as served.</summary>
        internal byte[] Bytes()
        {
            byte[] data;
            try { data = Util.Crlf(System.IO.File.ReadAllBytes(Path)); }
            catch (FileNotFoundException) { data = new byte[0]; } // expunged meanwhile by another connection
            if (m_size < 0) ReadMeta(data);
            return data;
        }

        internal long Size { get { if (m_size < 0) Bytes(); return m_size; } }

        /// <summary>The internal date: the Date header (the file's time when there is none).</summary>
        internal DateTimeOffset Date { get { if (m_size < 0) Bytes(); return m_date; } }

        internal string MessageId { get { if (m_size < 0) Bytes(); return m_messageId; } }

        /// <summary>The first message of the thread (References, In-Reply-To, else this one).</summary>
        internal string ThreadKey { get { if (m_size < 0) Bytes(); return m_threadKey; } }

        private void ReadMeta(byte[] data)
        {
            HeaderList headers;
            try { headers = HeaderList.Load(new MemoryStream(data)); }
            catch (FormatException) { headers = new HeaderList(); }
            DateTimeOffset date;
            string value = headers[HeaderId.Date];
            m_date = value != null && DateUtils.TryParse(value, out date) ? date
                : System.IO.File.Exists(Path) ? new DateTimeOffset(System.IO.File.GetLastWriteTime(Path)) : DateTimeOffset.Now;
            m_messageId = MimeUtils.EnumerateReferences(headers[HeaderId.MessageId] ?? "").FirstOrDefault() ?? Folder.Name + "/" + File;
            m_threadKey = MimeUtils.EnumerateReferences(headers[HeaderId.References] ?? "").FirstOrDefault()
                ?? MimeUtils.EnumerateReferences(headers[HeaderId.InReplyTo] ?? "").FirstOrDefault() ?? m_messageId;
            m_size = data.Length;
        }
    }
}

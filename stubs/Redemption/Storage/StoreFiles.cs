// Stand-in for Outlook Redemption (COM, not available): keeps the PST store as a folder tree of .msg files written with MsgKit;
// no PST format is written. This file holds the on-disk parts of the store other than the .msg files themselves: folder names as
// directory names, the folder properties file, the per-folder item index and the store manifest (layout: RDOSession.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Redemption.Storage
{
    /// <summary>MAPI errors, thrown as COMException with the MAPI code and name in the message as Redemption does.</summary>
    internal static class MapiError
    {
        internal const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);
        internal const int MAPI_E_COLLISION = unchecked((int)0x80040604);
        internal const int MAPI_E_NOT_ENOUGH_DISK = unchecked((int)0x8004010D);
        internal const int MAPI_E_INVALID_ENTRYID = unchecked((int)0x80040107);
        internal const int MAPI_E_CORRUPT_STORE = unchecked((int)0x80040600);

        internal static COMException Create(int code, string name, string what)
        {
            return new COMException(what + ": " + name + " (0x" + code.ToString("X8") + ")", code);
        }

        /// <summary>True for the IOException of a full disk (ERROR_HANDLE_DISK_FULL 0x27 on Mono/Linux, ERROR_DISK_FULL 0x70 on Windows).</summary>
        internal static bool IsDiskFull(IOException e)
        {
            int code = e.HResult & 0xFFFF;
            return code == 0x27 || code == 0x70;
        }
    }

    /// <summary>File and directory names for folders and items.</summary>
    internal static class Names
    {
        private const string Reserved = "\\/:*?\"<>|%";
        private const int MaxFolderNameBytes = 200;
        private const int MaxItemNameBytes = 120;

        /// <summary>
        /// The directory name of a folder: the folder name with \ / : * ? " &lt; &gt; | %, control characters, a leading '.' and a
        /// trailing '.' or ' ' written as %XX, so that the name is also valid on Windows and can be read back. A name longer than
        /// 200 UTF-8 bytes is cut and ends in "~" and a short hash (its exact name is then kept in the folder's .rdofolder file).
        /// </summary>
        internal static string FolderDirectory(string name)
        {
            StringBuilder encoded = new StringBuilder(name.Length + 8);
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool escape = c < 0x20 || c == 0x7F || Reserved.IndexOf(c) >= 0
                    || (i == 0 && c == '.') || (i == name.Length - 1 && (c == '.' || c == ' '));
                if (escape)
                {
                    encoded.Append('%').Append(((int)c).ToString("X2", CultureInfo.InvariantCulture));
                }
                else
                {
                    encoded.Append(c);
                }
            }
            string result = encoded.ToString();
            if (Encoding.UTF8.GetByteCount(result) <= MaxFolderNameBytes)
            {
                return result;
            }
            string hash = ShortHash(name);
            return CutToBytes(result, MaxFolderNameBytes - hash.Length - 1).TrimEnd('.', ' ', '%') + "~" + hash;
        }

        /// <summary>The folder name written in a directory name (the reverse of FolderDirectory for names that were not cut).</summary>
        internal static string FolderName(string directoryName)
        {
            StringBuilder decoded = new StringBuilder(directoryName.Length);
            for (int i = 0; i < directoryName.Length; i++)
            {
                int value;
                if (directoryName[i] == '%' && i + 2 < directoryName.Length
                    && int.TryParse(directoryName.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
                {
                    decoded.Append((char)value);
                    i += 2;
                }
                else
                {
                    decoded.Append(directoryName[i]);
                }
            }
            return decoded.ToString();
        }

        /// <summary>
        /// A new, unused .msg file name in a directory, made from the subject: characters that Windows does not allow and control
        /// characters become '_', the name is cut to 120 UTF-8 bytes, and " (2)", " (3)" ... is added when the name is taken.
        /// </summary>
        internal static string NewItemFile(string directory, string subject)
        {
            StringBuilder clean = new StringBuilder();
            foreach (char c in subject ?? string.Empty)
            {
                clean.Append(c < 0x20 || c == 0x7F || "\\/:*?\"<>|".IndexOf(c) >= 0 ? '_' : c);
            }
            string stem = CutToBytes(clean.ToString().Trim(), MaxItemNameBytes).TrimEnd('.', ' ');
            if (stem.Length == 0)
            {
                stem = "(no subject)";
            }
            if (stem[0] == '.')
            {
                stem = "_" + stem;
            }
            string candidate = Path.Combine(directory, stem + ".msg");
            for (int n = 2; File.Exists(candidate); n++)
            {
                candidate = Path.Combine(directory, stem + " (" + n.ToString(CultureInfo.InvariantCulture) + ").msg");
            }
            return candidate;
        }

        private static string CutToBytes(string text, int maxBytes)
        {
            if (Encoding.UTF8.GetByteCount(text) <= maxBytes)
            {
                return text;
            }
            int length = text.Length;
            while (length > 0 && Encoding.UTF8.GetByteCount(text.Substring(0, length)) > maxBytes)
            {
                length--;
            }
            if (length > 0 && char.IsHighSurrogate(text[length - 1]))
            {
                length--;
            }
            return text.Substring(0, length);
        }

        private static string ShortHash(string text)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash, 0, 4).Replace("-", string.Empty);
            }
        }
    }

    /// <summary>Escaping of values in the line-based files (tab, line breaks and backslash).</summary>
    internal static class LineFormat
    {
        internal static string Escape(string value)
        {
            if (value == null) return string.Empty;
            StringBuilder text = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': text.Append("\\\\"); break;
                    case '\t': text.Append("\\t"); break;
                    case '\n': text.Append("\\n"); break;
                    case '\r': text.Append("\\r"); break;
                    default: text.Append(c); break;
                }
            }
            return text.ToString();
        }

        internal static string Unescape(string value)
        {
            StringBuilder text = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    i++;
                    switch (value[i])
                    {
                        case 't': text.Append('\t'); break;
                        case 'n': text.Append('\n'); break;
                        case 'r': text.Append('\r'); break;
                        default: text.Append(value[i]); break;
                    }
                }
                else
                {
                    text.Append(value[i]);
                }
            }
            return text.ToString();
        }

        /// <summary>"key=value" fields separated by tabs.</summary>
        internal static string Join(IEnumerable<KeyValuePair<string, string>> fields)
        {
            return string.Join("\t", fields.Select(f => Escape(f.Key) + "=" + Escape(f.Value)));
        }

        internal static List<KeyValuePair<string, string>> Split(string line)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            foreach (string field in line.Split('\t'))
            {
                int equals = field.IndexOf('=');
                if (equals > 0)
                {
                    fields.Add(new KeyValuePair<string, string>(Unescape(field.Substring(0, equals)), Unescape(field.Substring(equals + 1))));
                }
            }
            return fields;
        }

        internal static void WriteAllLinesAtomically(string path, IEnumerable<string> lines)
        {
            string temporary = path + ".tmp";
            try
            {
                File.WriteAllLines(temporary, lines, new UTF8Encoding(false));
            }
            catch (IOException)
            {
                try { File.Delete(temporary); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                throw;
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temporary, path);
        }
    }

    /// <summary>The ".rdofolder" file of a folder directory: its exact name, container class and default item type.</summary>
    internal sealed class FolderInfo
    {
        internal const string FileName = ".rdofolder";

        internal string Name;
        internal string ContainerClass = "IPF.Note";
        internal int DefaultItemType = (int)rdoItemType.olMailItem;

        internal static FolderInfo Read(string directory)
        {
            FolderInfo info = new FolderInfo { Name = Names.FolderName(Path.GetFileName(directory)) };
            string path = Path.Combine(directory, FileName);
            if (!File.Exists(path))
            {
                return info;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                foreach (KeyValuePair<string, string> field in LineFormat.Split(line))
                {
                    int number;
                    switch (field.Key)
                    {
                        case "Name": info.Name = field.Value; break;
                        case "ContainerClass": info.ContainerClass = field.Value; break;
                        case "DefaultItemType":
                            if (int.TryParse(field.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) info.DefaultItemType = number;
                            break;
                    }
                }
            }
            return info;
        }

        internal void Write(string directory)
        {
            LineFormat.WriteAllLinesAtomically(Path.Combine(directory, FileName), new[]
            {
                LineFormat.Join(new[] { new KeyValuePair<string, string>("Name", Name) }),
                LineFormat.Join(new[] { new KeyValuePair<string, string>("ContainerClass", ContainerClass) }),
                LineFormat.Join(new[] { new KeyValuePair<string, string>("DefaultItemType", DefaultItemType.ToString(CultureInfo.InvariantCulture)) })
            });
        }

        /// <summary>Container class and default item type of a folder made with RDOFolders.Add(name, type).</summary>
        internal static FolderInfo ForType(string name, object type)
        {
            FolderInfo info = new FolderInfo { Name = name };
            int kind = type == null ? (int)rdoDefaultFolders.olFolderInbox : Convert.ToInt32(type, CultureInfo.InvariantCulture);
            switch (kind)
            {
                case (int)rdoDefaultFolders.olFolderCalendar:
                    info.ContainerClass = "IPF.Appointment"; info.DefaultItemType = (int)rdoItemType.olAppointmentItem; break;
                case (int)rdoDefaultFolders.olFolderContacts:
                    info.ContainerClass = "IPF.Contact"; info.DefaultItemType = (int)rdoItemType.olContactItem; break;
                case (int)rdoDefaultFolders.olFolderJournal:
                    info.ContainerClass = "IPF.Journal"; info.DefaultItemType = (int)rdoItemType.olJournalItem; break;
                case (int)rdoDefaultFolders.olFolderNotes:
                    info.ContainerClass = "IPF.StickyNote"; info.DefaultItemType = (int)rdoItemType.olNoteItem; break;
                case (int)rdoDefaultFolders.olFolderTasks:
                    info.ContainerClass = "IPF.Task"; info.DefaultItemType = (int)rdoItemType.olTaskItem; break;
                default:
                    info.ContainerClass = "IPF.Note"; info.DefaultItemType = (int)rdoItemType.olMailItem; break;
            }
            return info;
        }
    }

    /// <summary>
    /// The ".rdoitems" file of a folder directory: one line per saved .msg with what Restrict and the user properties need
    /// (file, message class, subject, sender, times, read/sent state, importance, size, user properties "UP.name" = "type:value").
    /// </summary>
    internal static class ItemIndex
    {
        internal const string FileName = ".rdoitems";

        internal static List<List<KeyValuePair<string, string>>> Read(string directory)
        {
            List<List<KeyValuePair<string, string>>> entries = new List<List<KeyValuePair<string, string>>>();
            string path = Path.Combine(directory, FileName);
            if (!File.Exists(path))
            {
                return entries;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                if (line.Length == 0) continue;
                List<KeyValuePair<string, string>> fields = LineFormat.Split(line);
                string file = fields.Where(f => f.Key == "File").Select(f => f.Value).FirstOrDefault();
                if (!string.IsNullOrEmpty(file) && File.Exists(Path.Combine(directory, file)))
                {
                    entries.Add(fields);
                }
            }
            return entries;
        }

        /// <summary>Adds or replaces the line of one item (matched by its file name).</summary>
        internal static void Upsert(string directory, List<KeyValuePair<string, string>> entry)
        {
            string file = entry.First(f => f.Key == "File").Value;
            List<string> lines = new List<string>();
            string path = Path.Combine(directory, FileName);
            bool replaced = false;
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    if (line.Length == 0) continue;
                    bool same = LineFormat.Split(line).Any(f => f.Key == "File" && f.Value == file);
                    if (same)
                    {
                        if (!replaced) lines.Add(LineFormat.Join(entry));
                        replaced = true;
                    }
                    else
                    {
                        lines.Add(line);
                    }
                }
            }
            if (!replaced)
            {
                lines.Add(LineFormat.Join(entry));
            }
            LineFormat.WriteAllLinesAtomically(path, lines);
        }
    }

    /// <summary>
    /// The store file itself (the ".pst" path): a small UTF-8 text file with a header, the display name and one line per message
    /// saved into the store ("relative/path.msg TAB bytes"); RDOPstStore.Save rewrites the list from the directory tree.
    /// </summary>
    internal static class Manifest
    {
        internal const string Signature = "# Outlook Redemption stand-in store.";

        internal static void Create(string pstPath, string displayName, object format)
        {
            File.WriteAllLines(pstPath, Header(pstPath, displayName, format), new UTF8Encoding(false));
        }

        internal static bool IsManifest(string pstPath)
        {
            using (StreamReader reader = new StreamReader(pstPath, Encoding.UTF8))
            {
                string first = reader.ReadLine();
                return first != null && first.StartsWith(Signature, StringComparison.Ordinal);
            }
        }

        internal static string ReadDisplayName(string pstPath)
        {
            foreach (string line in File.ReadLines(pstPath, Encoding.UTF8))
            {
                if (line.StartsWith("DisplayName=", StringComparison.Ordinal))
                {
                    return LineFormat.Unescape(line.Substring("DisplayName=".Length));
                }
            }
            return null;
        }

        internal static void Append(string pstPath, string relativePath, long bytes)
        {
            File.AppendAllText(pstPath, LineFormat.Escape(relativePath) + "\t" + bytes.ToString(CultureInfo.InvariantCulture) + Environment.NewLine, new UTF8Encoding(false));
        }

        /// <summary>Rewrites the file with the header and every .msg now in the tree.</summary>
        internal static void Rewrite(string pstPath, string treeDirectory, string displayName)
        {
            List<string> lines = Header(pstPath, displayName, ReadFormat(pstPath));
            if (Directory.Exists(treeDirectory))
            {
                string root = treeDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (string file in Directory.GetFiles(treeDirectory, "*.msg", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string relative = file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                    lines.Add(LineFormat.Escape(relative) + "\t" + new FileInfo(file).Length.ToString(CultureInfo.InvariantCulture));
                }
            }
            LineFormat.WriteAllLinesAtomically(pstPath, lines);
        }

        private static string ReadFormat(string pstPath)
        {
            if (!File.Exists(pstPath)) return null;
            foreach (string line in File.ReadLines(pstPath, Encoding.UTF8))
            {
                if (line.StartsWith("Format=", StringComparison.Ordinal)) return line.Substring("Format=".Length);
            }
            return null;
        }

        private static List<string> Header(string pstPath, string displayName, object format)
        {
            return new List<string>
            {
                Signature + " No PST format: the folders and messages are the directories and .msg files under \""
                    + Path.GetFileName(pstPath) + ".d\" beside this file.",
                "DisplayName=" + LineFormat.Escape(displayName),
                "Format=" + Convert.ToString(format ?? "1", CultureInfo.InvariantCulture)
            };
        }
    }
}

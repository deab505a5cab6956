// Stand-in for Outlook Redemption (COM, not available): keeps the PST store as a folder tree of .msg files written with MsgKit;
// no PST format is written, and a real .pst file cannot be opened.
//
// Layout of a store opened with RDOSession.LogonPstStore("<dir>/backup.pst", ...):
//   <dir>/backup.pst           the store file: a small UTF-8 text file (first line "# Outlook Redemption stand-in store. ..."),
//                              with the display name, the format argument, and one line per message saved into the store
//                              ("Inbox/Sub/Subject.msg<TAB>bytes"); RDOPstStore.Save() rewrites that list from the tree. It is a
//                              file so that the callers' File.Exists / FileInfo.Length / FileInfo.Delete on the .pst path work.
//   <dir>/backup.pst.d/        the IPM root folder ("Top of Personal Folders"); every folder is a directory below it
//   .../<folder>/              the directory name is the folder name with \ / : * ? " < > | %, control characters, a leading '.'
//                              and a trailing '.' or ' ' written as %XX (so "a/b" is "a%2Fb")
//   .../<folder>/.rdofolder    the folder's exact name, container class (IPF.Note, IPF.Appointment, ...) and default item type
//   .../<folder>/.rdoitems     the folder index: one line per message (file, message class, subject, sender, sent and received
//                              times, read/sent state, importance, size, user properties); Items, Restrict and UserProperties read it
//   .../<folder>/<subject>.msg one message, an Outlook .msg written by MsgKit (" (2)", " (3)" ... when the name is taken)
// A new store (no store file yet) gets the folder "Deleted Items", as a new PST does; ValidateIPMTree() adds the other default
// folders. A "<name>.pst.d" directory left without its store file (the caller deleted the .pst to start afresh) is moved aside to
// "<name>.pst.d.orphan-<yyyyMMddHHmmss>" rather than deleted, and a new empty store is made.
//
// Callers: PSTWriter RedemptionWriter.cs (RW-A splitNewPST/Release/saveSysEmailToPST, RW-D CreateFolderIfNotPresent) and
// GMailBackup/ExportManager.cs (createPST, splitNewPST). These are plain managed classes, not COM objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Redemption.Storage;

namespace Redemption
{
    /// <summary>A session: the stores it has logged on to and an address book for one-off addresses.</summary>
    public class RDOSession
    {
        private readonly List<RDOPstStore> m_stores = new List<RDOPstStore>();

        public RDOSession()
        {
            AddressBook = new RDOAddressBook();
        }

        public RDOAddressBook AddressBook { get; }

        public bool LoggedOn
        {
            get { return m_stores.Count > 0; }
        }

        /// <summary>
        /// Opens the store at Path, creating it when there is no store file (see the layout above). Format and Encryption are
        /// recorded/ignored, Password is ignored. DisplayName (null: the existing one, or the file name) names the store.
        /// </summary>
        public RDOPstStore LogonPstStore(string Path, object Format = null, object DisplayName = null, object Password = null, object Encryption = null)
        {
            // Password is ignored and the store is never protected, unlike Redemption, which uses
            // it to open or create a password-protected PST.
            if (string.IsNullOrEmpty(Path)) throw new ArgumentException("The store needs a path.", nameof(Path));
            string pstPath = System.IO.Path.GetFullPath(Path);
            RDOPstStore open = m_stores.FirstOrDefault(s => s.PstPath == pstPath);
            if (open != null) return open;

            string treePath = pstPath + ".d";
            string name = DisplayName as string;
            bool exists = File.Exists(pstPath) && new FileInfo(pstPath).Length > 0;
            if (exists)
            {
                if (!Manifest.IsManifest(pstPath))
                {
                    // A real PST file is refused here with MAPI_E_CORRUPT_STORE, unlike
                    // Redemption, which opens it. Only a store file that this stub wrote can be
                    // reopened.
                    throw MapiError.Create(MapiError.MAPI_E_CORRUPT_STORE, "MAPI_E_CORRUPT_STORE",
                        "'" + pstPath + "' is not a store of this stand-in (it keeps stores as .msg folder trees and cannot read PST files)");
                }
                string existingName = Manifest.ReadDisplayName(pstPath);
                if (string.IsNullOrEmpty(name))
                {
                    name = string.IsNullOrEmpty(existingName) ? System.IO.Path.GetFileNameWithoutExtension(pstPath) : existingName;
                }
                Directory.CreateDirectory(treePath);
                if (name != existingName)
                {
                    Manifest.Rewrite(pstPath, treePath, name);
                }
            }
            else
            {
                if (Directory.Exists(treePath))
                {
                    Directory.Move(treePath, treePath + ".orphan-" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
                }
                if (string.IsNullOrEmpty(name))
                {
                    name = System.IO.Path.GetFileNameWithoutExtension(pstPath);
                }
                Manifest.Create(pstPath, name, Format);
                Directory.CreateDirectory(treePath);
            }

            RDOPstStore store = new RDOPstStore(pstPath, treePath, name);
            if (!exists)
            {
                store.IPMRootFolder.Folders.Add("Deleted Items", (int)3);
            }
            m_stores.Add(store);
            return store;
        }

        /// <summary>
        /// The folder at a path of folder names separated by '\' (a name's own '\', '/' and '%' written %5C, %2F, %25). A path that
        /// starts with "\\" names the store first ("\\Store\Inbox\Sub"); otherwise it is below the IPM root of the store logged on
        /// last. A missing folder gives a COMException naming MAPI_E_NOT_FOUND.
        /// </summary>
        public RDOFolder GetFolderFromPath(string FolderPath)
        {
            if (m_stores.Count == 0)
            {
                throw MapiError.Create(MapiError.MAPI_E_NOT_FOUND, "MAPI_E_NOT_FOUND", "The session is not logged on to a store");
            }
            string path = FolderPath ?? string.Empty;
            List<string> names = path.TrimStart('\\').Split('\\')
                .Where(n => n.Length > 0)
                .Select(n => n.Replace("%5C", "\\").Replace("%5c", "\\").Replace("%2F", "/").Replace("%2f", "/").Replace("%25", "%"))
                .ToList();
            RDOPstStore store = m_stores[m_stores.Count - 1];
            if (path.StartsWith("\\\\", StringComparison.Ordinal))
            {
                string storeName = names.Count > 0 ? names[0] : string.Empty;
                store = m_stores.FirstOrDefault(s => string.Equals(s.Name, storeName, StringComparison.OrdinalIgnoreCase));
                if (store == null)
                {
                    throw MapiError.Create(MapiError.MAPI_E_NOT_FOUND, "MAPI_E_NOT_FOUND", "No store named '" + storeName + "'");
                }
                names.RemoveAt(0);
            }
            RDOFolder folder = store.IPMRootFolder;
            foreach (string name in names)
            {
                RDOFolder child = folder.Child(name);
                if (child == null)
                {
                    throw MapiError.Create(MapiError.MAPI_E_NOT_FOUND, "MAPI_E_NOT_FOUND", "Could not find the folder '" + path + "'");
                }
                folder = child;
            }
            return folder;
        }

        /// <summary>Closes the session's stores (everything is on disk already).</summary>
        public void Logoff()
        {
            m_stores.Clear();
        }
    }

    /// <summary>A store opened with RDOSession.LogonPstStore.</summary>
    public class RDOPstStore
    {
        private static readonly KeyValuePair<string, int>[] DefaultFolders =
        {
            new KeyValuePair<string, int>("Deleted Items", 3),
            new KeyValuePair<string, int>("Inbox", (int)rdoDefaultFolders.olFolderInbox),
            new KeyValuePair<string, int>("Outbox", 4),
            new KeyValuePair<string, int>("Sent Items", 5),
            new KeyValuePair<string, int>("Drafts", 16),
            new KeyValuePair<string, int>("Calendar", (int)rdoDefaultFolders.olFolderCalendar),
            new KeyValuePair<string, int>("Contacts", (int)rdoDefaultFolders.olFolderContacts),
            new KeyValuePair<string, int>("Journal", (int)rdoDefaultFolders.olFolderJournal),
            new KeyValuePair<string, int>("Notes", (int)rdoDefaultFolders.olFolderNotes),
            new KeyValuePair<string, int>("Tasks", (int)rdoDefaultFolders.olFolderTasks)
        };

        internal RDOPstStore(string pstPath, string treePath, string name)
        {
            PstPath = pstPath;
            TreePath = treePath;
            Name = name;
            IPMRootFolder = new RDOFolder(this, null, treePath);
        }

        /// <summary>The display name.</summary>
        public string Name { get; }

        /// <summary>The store file (the .pst path).</summary>
        public string PstPath { get; }

        internal string TreePath { get; }

        public RDOFolder IPMRootFolder { get; }

        /// <summary>Rewrites the store file's list of messages from the directory tree.</summary>
        public void Save()
        {
            Manifest.Rewrite(PstPath, TreePath, Name);
        }

        /// <summary>Creates the default folders that are missing (Deleted Items, Inbox, Outbox, Sent Items, Drafts, Calendar, Contacts, Journal, Notes, Tasks).</summary>
        public void ValidateIPMTree()
        {
            foreach (KeyValuePair<string, int> folder in DefaultFolders)
            {
                if (IPMRootFolder.Child(folder.Key) == null)
                {
                    IPMRootFolder.Folders.Add(folder.Key, folder.Value);
                }
            }
        }

        internal void RecordSaved(string messagePath, long bytes)
        {
            string root = TreePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string relative = messagePath.StartsWith(root, StringComparison.Ordinal) ? messagePath.Substring(root.Length) : messagePath;
            Manifest.Append(PstPath, relative.Replace(Path.DirectorySeparatorChar, '/'), bytes);
        }
    }

    /// <summary>The address book: one-off entry IDs (name, address type and address packed into an entry ID, as a hex string).</summary>
    public class RDOAddressBook
    {
        internal RDOAddressBook() { }

        public string CreateOneOffEntryID(string Name, string AddressType, string Address, bool SendRichInfo, bool Unicode)
        {
            return OneOffEntryId.Create(Name, AddressType, Address, SendRichInfo, Unicode);
        }

        /// <summary>The address entry of a one-off entry ID; other entry IDs give a COMException naming MAPI_E_INVALID_ENTRYID.</summary>
        public RDOAddressEntry GetAddressEntryFromID(object EntryID)
        {
            string hex = Convert.ToString(EntryID, CultureInfo.InvariantCulture);
            string name, type, address;
            if (!OneOffEntryId.TryParse(hex, out name, out type, out address))
            {
                throw MapiError.Create(MapiError.MAPI_E_INVALID_ENTRYID, "MAPI_E_INVALID_ENTRYID", "Not a one-off entry ID");
            }
            return new RDOAddressEntry(name, address, type, hex);
        }
    }

    /// <summary>An address: display name, address, address type and entry ID.</summary>
    public class RDOAddressEntry
    {
        internal RDOAddressEntry(string name, string address, string type, string entryId)
        {
            Name = name;
            Address = address;
            Type = type;
            EntryID = entryId;
        }

        public string Name { get; }

        public string Address { get; }

        public string Type { get; }

        public string EntryID { get; }
    }
}

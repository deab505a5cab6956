// Stand-in for Outlook Redemption (COM, not available): keeps the PST store as a folder tree of .msg files written with MsgKit;
// no PST format is written. A folder is a directory of the store's tree (layout: RDOSession.cs); its subfolders are its
// subdirectories and its items the .msg files listed in its .rdoitems index. Callers: PSTWriter RedemptionWriter.cs
// (Folders.Add(name, rdoDefaultFolders|null) and enumeration, Items.Add, Items.Restrict, Name, DefaultItemType) and
// GMailBackup/ExportManager.cs (Folders.Add(name, olFolderInbox) and enumeration, Items.Add(olMailItem), Name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Redemption.Storage;

namespace Redemption
{
    /// <summary>A folder of a store.</summary>
    public class RDOFolder
    {
        /// <summary>The name of the IPM root folder of a PST store.</summary>
        internal const string RootName = "Top of Personal Folders";

        internal RDOFolder(RDOPstStore store, RDOFolder parentFolder, string directoryPath)
        {
            Store = store;
            ParentFolder = parentFolder;
            DirectoryPath = directoryPath;
        }

        internal RDOPstStore Store { get; }

        internal RDOFolder ParentFolder { get; }

        internal string DirectoryPath { get; }

        private FolderInfo Info
        {
            get
            {
                if (ParentFolder == null) return new FolderInfo { Name = RootName };
                return FolderInfo.Read(DirectoryPath);
            }
        }

        public string Name
        {
            get { return Info.Name; }
        }

        /// <summary>The rdoItemType value of the items the folder holds by default (from the type given to Folders.Add).</summary>
        public int DefaultItemType
        {
            get { return Info.DefaultItemType; }
        }

        public RDOFolders Folders
        {
            get { return new RDOFolders(this); }
        }

        public RDOItems Items
        {
            get { return new RDOItems(this, null); }
        }

        internal IEnumerable<RDOFolder> Children()
        {
            if (!Directory.Exists(DirectoryPath)) return Enumerable.Empty<RDOFolder>();
            return Directory.GetDirectories(DirectoryPath)
                .Where(d => !Path.GetFileName(d).StartsWith(".", StringComparison.Ordinal))
                .OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => new RDOFolder(Store, this, d))
                .ToList();
        }

        internal RDOFolder Child(string name)
        {
            return Children().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The items listed in the folder index (their .msg files exist).</summary>
        internal List<RDOMail> LoadItems()
        {
            return ItemIndex.Read(DirectoryPath).Select(entry => RDOMail.FromIndex(this, entry)).ToList();
        }

        /// <summary>
        /// A new item. Type: null (the folder's default item type), an rdoItemType value, a message class string, or an
        /// rdoDefaultFolders constant (taken as the default item type of that kind of folder).
        /// </summary>
        internal RDOMail CreateItem(object type)
        {
            string messageClass;
            if (type == null)
            {
                messageClass = ClassOf(DefaultItemType);
            }
            else if (type is string)
            {
                messageClass = (string)type;
            }
            else if (type is rdoDefaultFolders)
            {
                messageClass = ClassOf(FolderInfo.ForType(string.Empty, type).DefaultItemType);
            }
            else
            {
                messageClass = ClassOf(Convert.ToInt32(type, CultureInfo.InvariantCulture));
            }
            return RDOMail.Create(this, messageClass);
        }

        private static string ClassOf(int itemType)
        {
            switch (itemType)
            {
                case 0: return "IPM.Note";
                case 1: return "IPM.Appointment";
                case 2: return "IPM.Contact";
                case 3: return "IPM.Task";
                case 4: return "IPM.Activity";
                case 5: return "IPM.StickyNote";
                case 6: return "IPM.Post";
                case 7: return "IPM.DistList";
                default: throw new ArgumentException("Unknown item type " + itemType.ToString(CultureInfo.InvariantCulture) + ".");
            }
        }
    }

    /// <summary>The subfolders of a folder.</summary>
    public class RDOFolders : IEnumerable
    {
        private readonly RDOFolder m_parent;

        internal RDOFolders(RDOFolder parent)
        {
            m_parent = parent;
        }

        public int Count
        {
            get { return m_parent.Children().Count(); }
        }

        /// <summary>A subfolder by 1-based index or by name (case-insensitive); null when there is no such name.</summary>
        public RDOFolder Item(object Index)
        {
            string name = Index as string;
            if (name != null)
            {
                return m_parent.Child(name);
            }
            List<RDOFolder> children = m_parent.Children().ToList();
            int index = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
            if (index < 1 || index > children.Count) throw new ArgumentOutOfRangeException(nameof(Index));
            return children[index - 1];
        }

        /// <summary>
        /// Creates a subfolder (a directory). Type: an rdoDefaultFolders value (or its int) that sets the container class and default
        /// item type, or null for a mail folder. A name that exists already (case-insensitive) gives a COMException naming MAPI_E_COLLISION.
        /// </summary>
        public RDOFolder Add(string Name, object Type = null)
        {
            if (string.IsNullOrEmpty(Name)) throw new ArgumentException("A folder needs a name.", nameof(Name));
            string directory = Path.Combine(m_parent.DirectoryPath, Names.FolderDirectory(Name));
            if (m_parent.Child(Name) != null || Directory.Exists(directory))
            {
                throw MapiError.Create(MapiError.MAPI_E_COLLISION, "MAPI_E_COLLISION", "Error in IMAPIFolder.CreateFolder: a folder named '" + Name + "' exists already");
            }
            Directory.CreateDirectory(directory);
            FolderInfo.ForType(Name, Type).Write(directory);
            return new RDOFolder(m_parent.Store, m_parent, directory);
        }

        public IEnumerator GetEnumerator()
        {
            return m_parent.Children().GetEnumerator();
        }
    }

    /// <summary>The items of a folder, or the result of a Restrict.</summary>
    public class RDOItems
    {
        private readonly RDOFolder m_folder;
        private readonly List<RDOMail> m_fixed;

        internal RDOItems(RDOFolder folder, List<RDOMail> items)
        {
            m_folder = folder;
            m_fixed = items;
        }

        private List<RDOMail> List
        {
            get { return m_fixed ?? m_folder.LoadItems(); }
        }

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>The item at a 1-based index.</summary>
        public RDOMail get_Item(object Index)
        {
            List<RDOMail> items = List;
            int index = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
            if (index < 1 || index > items.Count) throw new ArgumentOutOfRangeException(nameof(Index));
            return items[index - 1];
        }

        /// <summary>The item at a 1-based index.</summary>
        public RDOMail Item(object Index)
        {
            return get_Item(Index);
        }

        /// <summary>A new, unsaved item in the folder (see RDOFolder for the Type values); Save() writes it.</summary>
        public RDOMail Add(object Type = null)
        {
            return m_folder.CreateItem(Type);
        }

        /// <summary>
        /// The items matching a filter of comparisons "Property op 'value'" (or [Property]; ops = &lt;&gt; &lt; &gt; &lt;= &gt;=;
        /// values quoted, numbers or true/false) joined with AND, OR, NOT and parentheses. Dates compare to the minute, as in
        /// Outlook; text compares case-insensitively.
        /// </summary>
        public RDOItems Restrict(string Filter)
        {
            RestrictFilter filter = RestrictFilter.Parse(Filter);
            return new RDOItems(m_folder, List.Where(filter.Matches).ToList());
        }
    }
}

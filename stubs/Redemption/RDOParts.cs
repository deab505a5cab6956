// Stand-in for Outlook Redemption (COM, not available): keeps the PST store as a folder tree of .msg files written with MsgKit;
// no PST format is written. The parts of a message: recipients, attachments (their bytes are read when they are added, so the
// caller may delete the source file at once) and user properties (kept in the folder's .rdoitems index, not in the .msg).
// Callers: PSTWriter RedemptionWriter.cs (RW-A createMailItem: Recipients.Add; RW-A/RW-C/RW-D: Attachments.Add,
// RDOAttachment.Hidden/set_Fields/Save; RW-A: UserProperties.Add/Find, RDOUserProperty.Value).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MimeKit;

namespace Redemption
{
    /// <summary>One recipient of a message.</summary>
    public class RDORecipient
    {
        internal const int olOriginator = 0;
        internal const int olTo = 1;
        internal const int olCC = 2;
        internal const int olBCC = 3;

        internal RDORecipient(string name, string address, int type)
        {
            Name = name;
            Address = address;
            Type = type;
        }

        public string Name { get; set; }

        public string Address { get; set; }

        /// <summary>1 To, 2 CC, 3 BCC.</summary>
        public int Type { get; set; }

        /// <summary>The recipients of a ';' or ',' separated list ("Name &lt;address&gt;", "address" or a bare name, which is then also the address).</summary>
        internal static List<RDORecipient> ParseList(string text, int type)
        {
            List<RDORecipient> recipients = new List<RDORecipient>();
            if (string.IsNullOrWhiteSpace(text)) return recipients;
            foreach (string piece in text.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                RDORecipient recipient = Parse(piece, type);
                if (recipient != null) recipients.Add(recipient);
            }
            return recipients;
        }

        internal static RDORecipient Parse(string text, int type)
        {
            string piece = (text ?? string.Empty).Trim();
            if (piece.Length == 0) return null;
            MailboxAddress mailbox;
            if (MailboxAddress.TryParse(ParserOptions.Default, piece, out mailbox) && !string.IsNullOrEmpty(mailbox.Address))
            {
                return new RDORecipient(string.IsNullOrEmpty(mailbox.Name) ? mailbox.Address : mailbox.Name, mailbox.Address, type);
            }
            return new RDORecipient(piece, piece, type);
        }
    }

    /// <summary>The recipients of a message.</summary>
    public class RDORecipients
    {
        private readonly List<RDORecipient> m_list;

        internal RDORecipients(List<RDORecipient> list)
        {
            m_list = list;
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        /// <summary>Adds a To recipient from a name or address ("Name &lt;address&gt;" or "address").</summary>
        public RDORecipient Add(object Name)
        {
            RDORecipient recipient = RDORecipient.Parse(Convert.ToString(Name, CultureInfo.InvariantCulture), RDORecipient.olTo);
            if (recipient == null) throw new ArgumentException("A recipient needs a name or an address.", nameof(Name));
            m_list.Add(recipient);
            return recipient;
        }
    }

    /// <summary>One attachment of a message (held in memory until the message is saved).</summary>
    public class RDOAttachment
    {
        private readonly RDOAttachments m_owner;
        private readonly Dictionary<uint, object> m_fields = new Dictionary<uint, object>();

        internal RDOAttachment(RDOAttachments owner, byte[] data, string fileName, int type, long position)
        {
            m_owner = owner;
            Data = data;
            FileName = fileName;
            DisplayName = fileName;
            Type = type;
            Position = position;
        }

        internal byte[] Data { get; }

        internal string ContentID { get; set; }

        public string FileName { get; set; }

        public string DisplayName { get; set; }

        /// <summary>1 by value, 6 OLE (written as by value).</summary>
        public int Type { get; }

        /// <summary>The rendering position in the body (-1: none).</summary>
        public long Position { get; set; }

        /// <summary>Hidden (inline, shown in the body by its content ID rather than in the attachment list).</summary>
        public bool Hidden { get; set; }

        public object get_Fields(object PropTag)
        {
            uint tag = Storage.PropertyTypes.Normalize(unchecked((uint)Convert.ToInt64(PropTag, CultureInfo.InvariantCulture)));
            switch (tag >> 16)
            {
                case 0x3712: return ContentID;
                case 0x7FFE: return Hidden;
                case 0x3707: return FileName;
                case 0x3001: return DisplayName;
            }
            object value;
            return m_fields.TryGetValue(tag, out value) ? value : null;
        }

        /// <summary>Sets a property by numeric tag: PR_ATTACH_CONTENT_ID (0x3712), PR_ATTACHMENT_HIDDEN (0x7FFE), PR_ATTACH_LONG_FILENAME (0x3707) and PR_DISPLAY_NAME (0x3001) are written into the .msg; others are kept on the object.</summary>
        public void set_Fields(object PropTag, object Value)
        {
            uint tag = Storage.PropertyTypes.Normalize(unchecked((uint)Convert.ToInt64(PropTag, CultureInfo.InvariantCulture)));
            switch (tag >> 16)
            {
                case 0x3712: ContentID = Convert.ToString(Value, CultureInfo.InvariantCulture); return;
                case 0x7FFE: Hidden = Convert.ToBoolean(Value, CultureInfo.InvariantCulture); return;
                case 0x3707: FileName = Convert.ToString(Value, CultureInfo.InvariantCulture); return;
                case 0x3001: DisplayName = Convert.ToString(Value, CultureInfo.InvariantCulture); return;
            }
            m_fields[tag] = Value;
        }

        /// <summary>Commits the attachment to its message (it is written when the message is saved).</summary>
        public void Save()
        {
            // This stub writes nothing here: it only checks that the attachment is still in its
            // message's list, and the data reach the .msg only when the message is saved. In
            // Redemption, Save commits the attachment's properties.
            if (!m_owner.List.Contains(this))
            {
                throw new InvalidOperationException("The attachment was deleted.");
            }
        }

        /// <summary>Removes the attachment from its message.</summary>
        public void Delete()
        {
            m_owner.List.Remove(this);
        }
    }

    /// <summary>The attachments of a message.</summary>
    public class RDOAttachments : IEnumerable
    {
        internal RDOAttachments(RDOMail message)
        {
            Message = message;
        }

        internal RDOMail Message { get; }

        internal List<RDOAttachment> List { get; } = new List<RDOAttachment>();

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>The attachment at a 1-based index.</summary>
        public RDOAttachment Item(object Index)
        {
            int index = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
            if (index < 1 || index > List.Count) throw new ArgumentOutOfRangeException(nameof(Index));
            return List[index - 1];
        }

        /// <summary>
        /// Adds a file as an attachment; its bytes are read now. Type: null or olByValue (1), or olOLE (6), which is written as by
        /// value. Position: the rendering position (null: none). DisplayName: the attachment's name (empty: the source's file name).
        /// </summary>
        public RDOAttachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            string path = Source as string;
            // Redemption also takes a message or other item as Source; this stub takes only a file
            // path and throws for anything else.
            if (path == null)
            {
                throw new NotSupportedException("Attachments can be added only from a file path.");
            }
            int type = Type == null ? (int)rdoAttachmentType.olByValue : Convert.ToInt32(Type, CultureInfo.InvariantCulture);
            // Redemption also supports by-reference and embedded-item attachments; this stub
            // throws for those types and keeps an OLE attachment as by value.
            if (type != (int)rdoAttachmentType.olByValue && type != (int)rdoAttachmentType.olOLE)
            {
                throw new NotSupportedException("Attachment type " + type.ToString(CultureInfo.InvariantCulture) + " is not supported (only by value and OLE).");
            }
            byte[] data = File.ReadAllBytes(path);
            string name = Convert.ToString(DisplayName, CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(name))
            {
                name = Path.GetFileName(path);
                int backslash = name.LastIndexOf('\\');
                if (backslash >= 0) name = name.Substring(backslash + 1);
            }
            long position = Position == null ? -1 : Convert.ToInt64(Position, CultureInfo.InvariantCulture);
            RDOAttachment attachment = new RDOAttachment(this, data, name, type, position);
            List.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }

        /// <summary>A MIME part that is not the message body, as an attachment (embedded messages become .eml files).</summary>
        internal void AddFromMime(MimeEntity part)
        {
            byte[] data;
            string name;
            using (MemoryStream content = new MemoryStream())
            {
                MessagePart message = part as MessagePart;
                MimePart mimePart = part as MimePart;
                if (message != null)
                {
                    if (message.Message != null) message.Message.WriteTo(content);
                    string subject = message.Message == null ? null : message.Message.Subject;
                    name = (string.IsNullOrWhiteSpace(subject) ? "message" : subject.Trim()) + ".eml";
                }
                else if (mimePart != null)
                {
                    if (mimePart.Content != null) mimePart.Content.DecodeTo(content);
                    name = mimePart.FileName ?? part.ContentType.Name;
                }
                else
                {
                    part.WriteTo(content);
                    name = null;
                }
                data = content.ToArray();
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                name = "attachment" + (List.Count + 1).ToString(CultureInfo.InvariantCulture) + ExtensionOf(part.ContentType);
            }
            foreach (char c in Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':' }))
            {
                name = name.Replace(c, '_');
            }
            RDOAttachment attachment = new RDOAttachment(this, data, name, (int)rdoAttachmentType.olByValue, -1);
            attachment.ContentID = part.ContentId;
            attachment.Hidden = !part.IsAttachment && !string.IsNullOrEmpty(part.ContentId);
            List.Add(attachment);
        }

        private static string ExtensionOf(ContentType type)
        {
            string extension;
            return MimeTypes.TryGetExtension(type.MimeType, out extension) ? extension : ".dat";
        }
    }

    /// <summary>A user property of a message.</summary>
    public class RDOUserProperty
    {
        internal RDOUserProperty(string name, rdoUserPropertyType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        public rdoUserPropertyType Type { get; internal set; }

        public object Value { get; set; }
    }

    /// <summary>The user properties of a message.</summary>
    public class RDOUserProperties
    {
        internal List<RDOUserProperty> List { get; } = new List<RDOUserProperty>();

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>Adds a user property (an existing one of that name is returned, with the new type).</summary>
        public RDOUserProperty Add(string Name, rdoUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            if (string.IsNullOrEmpty(Name)) throw new ArgumentException("A user property needs a name.", nameof(Name));
            RDOUserProperty property = Find(Name);
            if (property == null)
            {
                property = new RDOUserProperty(Name, Type);
                List.Add(property);
            }
            property.Type = Type;
            return property;
        }

        /// <summary>The user property of that name (case-insensitive), or null.</summary>
        public RDOUserProperty Find(string Name, object Custom = null)
        {
            return List.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        internal void Restore(string name, rdoUserPropertyType type, string value)
        {
            RDOUserProperty property = Add(name, type);
            property.Value = value;
        }
    }
}

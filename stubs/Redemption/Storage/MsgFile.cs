// Stand-in for Outlook Redemption (COM, not available): keeps the PST store as a folder tree of .msg files written with MsgKit;
// no PST format is written. This file writes an item as an Outlook .msg (MsgKit builds it; the properties MsgKit has no setting
// for are then added to the compound file with OpenMcdf), reads .msg/EML files back as MIME, and encodes one-off entry IDs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MimeKit;
using MsgKit;
using MsgKit.Enums;
using MsgKit.Exceptions;
using OpenMcdf;

namespace Redemption.Storage
{
    internal static class MsgFile
    {
        internal const ushort PidMessageClass = 0x001A;
        internal const ushort PidMessageFlags = 0x0E07;
        internal const ushort PidConversationTopic = 0x0070;
        internal const ushort PidReceivedByName = 0x0040;
        internal const ushort PidReceivedRepresentingName = 0x0044;

        private const int MSGFLAG_READ = 0x01;
        private const int MSGFLAG_UNMODIFIED = 0x02;
        private const int MSGFLAG_UNSENT = 0x08;
        private const int MSGFLAG_HASATTACH = 0x10;
        private const int MSGFLAG_FROMME = 0x20;

        internal static bool IsCompoundFile(byte[] data)
        {
            return data.Length >= 8 && data[0] == 0xD0 && data[1] == 0xCF && data[2] == 0x11 && data[3] == 0xE0
                && data[4] == 0xA1 && data[5] == 0xB1 && data[6] == 0x1A && data[7] == 0xE1;
        }

        /// <summary>An EML file, or an Outlook .msg file converted to MIME by MsgKit (recognised by the compound-file signature).</summary>
        internal static MimeMessage ReadMime(byte[] data)
        {
            using (MemoryStream input = new MemoryStream(data))
            {
                if (!IsCompoundFile(data))
                {
                    return MimeMessage.Load(input);
                }
                using (MemoryStream mime = new MemoryStream())
                {
                    MsgKit.Converter.ConvertMsgToEml(input, mime);
                    mime.Position = 0;
                    return MimeMessage.Load(mime);
                }
            }
        }

        /// <summary>The first address of an Outlook address list ("a@b.com;" or "a@b.com;c@d.com").</summary>
        private static string FirstAddress(string addresses)
        {
            return (addresses ?? string.Empty).Split(';')[0].Trim();
        }

        /// <summary>The item as an Outlook .msg.</summary>
        internal static byte[] Build(RDOMail item)
        {
            Sender sender = new Sender(FirstAddress(item.SenderEmailAddress), item.SenderName ?? string.Empty);
            string representingAddress = FirstAddress(string.IsNullOrEmpty(item.SentOnBehalfOfEmailAddress) ? item.SenderEmailAddress : item.SentOnBehalfOfEmailAddress);
            string representingName = string.IsNullOrEmpty(item.SentOnBehalfOfName) ? item.SenderName : item.SentOnBehalfOfName;
            Representing representing = new Representing(representingAddress ?? string.Empty, representingName ?? string.Empty);

            using (MemoryStream output = new MemoryStream())
            {
                Email email = new Email(sender, representing, item.Subject ?? string.Empty, !item.Sent, item.ReadReceiptRequested);
                try
                {
                    foreach (RDORecipient recipient in item.RecipientList)
                    {
                        RecipientType type = recipient.Type == 2 ? RecipientType.Cc : recipient.Type == 3 ? RecipientType.Bcc : RecipientType.To;
                        email.Recipients.AddRecipient(recipient.Address ?? string.Empty, recipient.Name ?? string.Empty, AddressType.Smtp, type);
                    }
                    email.BodyText = item.BodyValue;
                    email.BodyHtml = item.HtmlValue;
                    string rtf = item.RtfValue;
                    if (!string.IsNullOrEmpty(rtf))
                    {
                        email.BodyRtf = rtf;
                        email.BodyRtfCompressed = true;
                    }
                    if (item.SentOnValue.HasValue) email.SentOn = item.SentOnValue.Value;
                    if (item.ReceivedTimeValue.HasValue) email.ReceivedOn = item.ReceivedTimeValue.Value;
                    if (!string.IsNullOrEmpty(item.InternetMessageId)) email.InternetMessageId = item.InternetMessageId;
                    if (!string.IsNullOrEmpty(item.TransportHeaders)) email.TransportMessageHeadersText = item.TransportHeaders;
                    email.Importance = item.Importance <= 0 ? MsgKit.Enums.MessageImportance.IMPORTANCE_LOW
                        : item.Importance >= 2 ? MsgKit.Enums.MessageImportance.IMPORTANCE_HIGH : MsgKit.Enums.MessageImportance.IMPORTANCE_NORMAL;
                    switch (item.BodyFormat)
                    {
                        case 1: email.MessageEditorFormat = MessageEditorFormat.EDITOR_FORMAT_PLAINTEXT; break;
                        case 2: email.MessageEditorFormat = MessageEditorFormat.EDITOR_FORMAT_HTML; break;
                        case 3: email.MessageEditorFormat = MessageEditorFormat.EDITOR_FORMAT_RTF; break;
                    }

                    int index = 1;
                    foreach (RDOAttachment attachment in item.Attachments.List)
                    {
                        string name = string.IsNullOrEmpty(attachment.FileName) ? "attachment" : attachment.FileName;
                        long position = attachment.Position;
                        bool inline = attachment.Hidden;
                        string contentId = string.IsNullOrEmpty(attachment.ContentID) ? null : attachment.ContentID;
                        try
                        {
                            email.Attachments.Add(new MemoryStream(attachment.Data, false), name, position, inline, contentId);
                        }
                        catch (MKAttachmentExists)
                        {
                            // An attachment whose file name MsgKit already holds is stored as
                            // name(n).ext instead, with n counting up from 1 across the whole
                            // item. The saved .msg can therefore carry attachment names that
                            // differ from the item's FileName values, whereas Outlook keeps
                            // same-named attachments side by side under the one name.
                            string renamed = Path.GetFileNameWithoutExtension(name) + "(" + (index++).ToString(CultureInfo.InvariantCulture) + ")" + Path.GetExtension(name);
                            email.Attachments.Add(new MemoryStream(attachment.Data, false), renamed, position, inline, contentId);
                        }
                    }
                    email.Save(output);
                }
                finally
                {
                    email.Dispose();
                }

                using (TopLevelProperties properties = new TopLevelProperties(output))
                {
                    string messageClass = string.IsNullOrEmpty(item.MessageClass) ? "IPM.Note" : item.MessageClass;
                    properties.SetString(PidMessageClass, messageClass);
                    int flags = MSGFLAG_UNMODIFIED;
                    if (!item.UnRead) flags |= MSGFLAG_READ;
                    if (!item.Sent) flags |= MSGFLAG_UNSENT | MSGFLAG_FROMME;
                    if (item.Attachments.List.Count > 0) flags |= MSGFLAG_HASATTACH;
                    properties.SetFixed(Tag(PidMessageFlags, PropertyTypes.Long), BitConverter.GetBytes(flags));
                    if (item.ConversationTopicValue != null) properties.SetString(PidConversationTopic, item.ConversationTopicValue);
                    if (!string.IsNullOrEmpty(item.ReceivedByName)) properties.SetString(PidReceivedByName, item.ReceivedByName);
                    if (!string.IsNullOrEmpty(item.ReceivedOnBehalfOfName)) properties.SetString(PidReceivedRepresentingName, item.ReceivedOnBehalfOfName);
                    foreach (KeyValuePair<uint, object> property in item.TaggedProperties)
                    {
                        properties.Set(property.Key, property.Value);
                    }
                    properties.Save();
                }
                return output.ToArray();
            }
        }

        internal static uint Tag(ushort id, ushort type)
        {
            return ((uint)id << 16) | type;
        }
    }

    /// <summary>MAPI property types used here.</summary>
    internal static class PropertyTypes
    {
        internal const ushort Short = 0x0002;
        internal const ushort Long = 0x0003;
        internal const ushort Boolean = 0x000B;
        internal const ushort LongLong = 0x0014;
        internal const ushort String8 = 0x001E;
        internal const ushort Unicode = 0x001F;
        internal const ushort SysTime = 0x0040;
        internal const ushort Binary = 0x0102;

        /// <summary>A tag with PT_STRING8 taken as PT_UNICODE (the .msg is written with Unicode strings).</summary>
        internal static uint Normalize(uint tag)
        {
            return (tag & 0xFFFF) == String8 ? (tag & 0xFFFF0000) | Unicode : tag;
        }

        internal static bool IsSupported(ushort type)
        {
            return type == Short || type == Long || type == Boolean || type == LongLong || type == Unicode || type == SysTime || type == Binary;
        }
    }

    /// <summary>
    /// The top-level property stream ("__properties_version1.0", [MS-OXMSG] 2.4) of a .msg held in a memory stream: properties
    /// are replaced in place or appended (16-byte entries; strings and binaries in their own "__substg1.0_TTTTTTTT" streams).
    /// </summary>
    internal sealed class TopLevelProperties : IDisposable
    {
        private const string PropertiesStream = "__properties_version1.0";
        private const int HeaderSize = 32;
        private readonly RootStorage m_root;
        private readonly MemoryStream m_entries = new MemoryStream();

        internal TopLevelProperties(MemoryStream message)
        {
            message.Position = 0;
            m_root = RootStorage.Open(message, StorageModeFlags.LeaveOpen);
            using (CfbStream stream = m_root.OpenStream(PropertiesStream))
            {
                stream.CopyTo(m_entries);
            }
        }

        /// <summary>Sets a property from a .NET value of the tag's type; unsupported types and values outside the FILETIME range are left out.</summary>
        internal void Set(uint tag, object value)
        {
            ushort type = (ushort)(tag & 0xFFFF);
            ushort id = (ushort)(tag >> 16);
            if (value == null || !PropertyTypes.IsSupported(type)) return;
            switch (type)
            {
                case PropertyTypes.Short:
                    SetFixed(tag, BitConverter.GetBytes(Convert.ToInt16(value, CultureInfo.InvariantCulture)));
                    break;
                case PropertyTypes.Long:
                    SetFixed(tag, BitConverter.GetBytes(Convert.ToInt32(value, CultureInfo.InvariantCulture)));
                    break;
                case PropertyTypes.Boolean:
                    SetFixed(tag, BitConverter.GetBytes((short)(Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1 : 0)));
                    break;
                case PropertyTypes.LongLong:
                    SetFixed(tag, BitConverter.GetBytes(Convert.ToInt64(value, CultureInfo.InvariantCulture)));
                    break;
                case PropertyTypes.SysTime:
                    DateTime time = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    DateTime utc = time.Kind == DateTimeKind.Utc ? time : DateTime.SpecifyKind(time, DateTimeKind.Local).ToUniversalTime();
                    if (utc.Year < 1602) return;
                    SetFixed(tag, BitConverter.GetBytes(utc.ToFileTimeUtc()));
                    break;
                case PropertyTypes.Unicode:
                    SetString(id, Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                case PropertyTypes.Binary:
                    byte[] bytes = value as byte[];
                    if (bytes != null) SetBinary(tag, bytes);
                    break;
            }
        }

        internal void SetFixed(uint tag, byte[] value)
        {
            byte[] eight = new byte[8];
            Array.Copy(value, eight, Math.Min(8, value.Length));
            WriteEntry(tag, eight);
        }

        internal void SetString(ushort id, string value)
        {
            uint tag = MsgFile.Tag(id, PropertyTypes.Unicode);
            byte[] bytes = Encoding.Unicode.GetBytes(value ?? string.Empty);
            WriteValueStream(tag, bytes);
            byte[] size = new byte[8];
            BitConverter.GetBytes(bytes.Length + 2).CopyTo(size, 0);
            WriteEntry(tag, size);
        }

        internal void SetBinary(uint tag, byte[] value)
        {
            WriteValueStream(tag, value);
            byte[] size = new byte[8];
            BitConverter.GetBytes(value.Length).CopyTo(size, 0);
            WriteEntry(tag, size);
        }

        internal void Save()
        {
            using (CfbStream stream = m_root.OpenStream(PropertiesStream))
            {
                stream.SetLength(0);
                stream.Position = 0;
                m_entries.Position = 0;
                m_entries.CopyTo(stream);
            }
            m_root.Flush(true);
        }

        public void Dispose()
        {
            m_root.Dispose();
        }

        private void WriteValueStream(uint tag, byte[] bytes)
        {
            string name = "__substg1.0_" + tag.ToString("X8", CultureInfo.InvariantCulture);
            CfbStream stream;
            if (!m_root.TryOpenStream(name, out stream))
            {
                stream = m_root.CreateStream(name);
            }
            using (stream)
            {
                stream.SetLength(0);
                stream.Position = 0;
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private void WriteEntry(uint tag, byte[] value)
        {
            byte[] entries = m_entries.GetBuffer();
            long length = m_entries.Length;
            for (long offset = HeaderSize; offset + 16 <= length; offset += 16)
            {
                if (BitConverter.ToUInt32(entries, (int)offset) == tag)
                {
                    m_entries.Position = offset + 8;
                    m_entries.Write(value, 0, 8);
                    return;
                }
            }
            m_entries.Position = length;
            m_entries.Write(BitConverter.GetBytes(tag), 0, 4);
            m_entries.Write(BitConverter.GetBytes(6), 0, 4); // PROPATTR_READABLE | PROPATTR_WRITABLE
            m_entries.Write(value, 0, 8);
        }
    }

    /// <summary>One-off entry IDs ([MS-OXCDATA] 2.2.5.1): a name, an address type and an address in an entry ID, as a hex string.</summary>
    internal static class OneOffEntryId
    {
        private static readonly byte[] ProviderUid = { 0x81, 0x2B, 0x1F, 0xA4, 0xBE, 0xA3, 0x10, 0x19, 0x9D, 0x6E, 0x00, 0xDD, 0x01, 0x0F, 0x54, 0x02 };
        private const ushort MAPI_ONE_OFF_NO_RICH_INFO = 0x0001;
        private const ushort MAPI_ONE_OFF_UNICODE = 0x8000;

        internal static string Create(string name, string addressType, string address, bool sendRichInfo, bool unicode)
        {
            using (MemoryStream id = new MemoryStream())
            {
                id.Write(new byte[4], 0, 4);
                id.Write(ProviderUid, 0, ProviderUid.Length);
                id.Write(new byte[2], 0, 2);
                ushort flags = (ushort)((unicode ? MAPI_ONE_OFF_UNICODE : 0) | (sendRichInfo ? 0 : MAPI_ONE_OFF_NO_RICH_INFO));
                id.Write(BitConverter.GetBytes(flags), 0, 2);
                Encoding encoding = unicode ? Encoding.Unicode : Encoding.GetEncoding(1252);
                foreach (string text in new[] { name, addressType, address })
                {
                    byte[] bytes = encoding.GetBytes((text ?? string.Empty) + "\0");
                    id.Write(bytes, 0, bytes.Length);
                }
                return BitConverter.ToString(id.ToArray()).Replace("-", string.Empty);
            }
        }

        internal static bool TryParse(string hex, out string name, out string addressType, out string address)
        {
            name = addressType = address = null;
            if (string.IsNullOrEmpty(hex) || hex.Length % 2 != 0) return false;
            byte[] id = new byte[hex.Length / 2];
            for (int i = 0; i < id.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out id[i])) return false;
            }
            if (id.Length < 24) return false;
            for (int i = 0; i < ProviderUid.Length; i++)
            {
                if (id[4 + i] != ProviderUid[i]) return false;
            }
            bool unicode = (BitConverter.ToUInt16(id, 22) & MAPI_ONE_OFF_UNICODE) != 0;
            string[] parts = new string[3];
            int position = 24;
            for (int p = 0; p < 3; p++)
            {
                int end = position;
                if (unicode)
                {
                    while (end + 1 < id.Length && (id[end] != 0 || id[end + 1] != 0)) end += 2;
                    if (end + 1 >= id.Length) return false;
                    parts[p] = Encoding.Unicode.GetString(id, position, end - position);
                    position = end + 2;
                }
                else
                {
                    while (end < id.Length && id[end] != 0) end++;
                    if (end >= id.Length) return false;
                    parts[p] = Encoding.GetEncoding(1252).GetString(id, position, end - position);
                    position = end + 1;
                }
            }
            name = parts[0];
            addressType = parts[1];
            address = parts[2];
            return true;
        }
    }
}

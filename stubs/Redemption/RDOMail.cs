// Stand-in for Outlook Redemption (COM, not available): keeps the PST store as a folder tree of .msg files written with MsgKit;
// no PST format is written. RDOMail is one message of a folder: Save() writes it as "<folder directory>/<subject>.msg" (MsgKit)
// and records it in the folder's .rdoitems index; Import() reads an EML (or .msg) file into the item, SaveAs() writes a .msg
// anywhere. Callers: PSTWriter RedemptionWriter.cs (RedemptionWriter.*.cs) and GMailBackup/ExportManager.cs.
//
// What is written into the .msg: subject, sender, sent-on-behalf-of, received-by, recipients, plain/HTML/RTF body, sent and received
// times, Internet message ID, transport headers, importance, editor format, attachments (with content ID and hidden state), the
// message class, the read/unsent/has-attachment flags, the conversation topic, and these MAPI properties: AlternateRecipientAllowed,
// AutoForwarded, DeferredDeliveryTime, DeleteAfterSubmit, FlagStatus, FlagIcon, OriginatorDeliveryReportRequested,
// ReadReceiptRequested, RecipientReassignmentProhibited, Sensitivity, and every Fields[tag] set with a numeric tag of a fixed-size,
// string or binary type. Outlook's named properties (Categories, BillingInformation, Companies, FlagRequest, FlagDueBy, Mileage,
// NoAging, DownloadPictures, HidePaperClip, Reminder*, VotingOptions/Response, and Fields set by a named-property URL) are kept on
// the object only: MsgKit cannot write named properties by name. User properties are kept in the folder's .rdoitems index.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using MimeKit.Utils;
using Redemption.Storage;

namespace Redemption
{
    /// <summary>A message (and the base of the other item kinds).</summary>
    public class RDOMail
    {
        /// <summary>Outlook's "no date" value, returned for a date that was never set.</summary>
        private static readonly DateTime NoDate = new DateTime(4501, 1, 1, 0, 0, 0, DateTimeKind.Local);

        private readonly Dictionary<uint, object> m_tagged = new Dictionary<uint, object>();
        private readonly Dictionary<string, object> m_named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<RDORecipient> m_recipients = new List<RDORecipient>();
        private readonly RDOAttachments m_attachments;
        private readonly RDOUserProperties m_userProperties = new RDOUserProperties();
        private string m_subject;
        private string m_body;
        private string m_html;
        private string m_rtf;
        private DateTime? m_sentOnUtc;
        private DateTime? m_receivedUtc;
        private int m_size;

        internal RDOMail(RDOFolder folder, string messageClass)
        {
            Folder = folder;
            MessageClass = messageClass;
            Importance = 1;
            m_attachments = new RDOAttachments(this);
        }

        /// <summary>The folder of the item.</summary>
        internal RDOFolder Folder { get; }

        /// <summary>The item's .msg file in the store, once saved (or when read back from the store).</summary>
        internal string FilePath { get; set; }

        /// <summary>Read back from the folder index: bodies, recipients and attachments are still only in the .msg file.</summary>
        internal bool ContentPending { get; set; }

        /// <summary>The folder (RDOFolder) that holds the item.</summary>
        public object Parent
        {
            get { return Folder; }
        }

        public string MessageClass { get; set; }

        public string Subject
        {
            get { return m_subject; }
            set { m_subject = value; }
        }

        public string Body
        {
            get { EnsureContent(); return m_body; }
            set { EnsureContent(); m_body = value; }
        }

        public string HTMLBody
        {
            get { EnsureContent(); return m_html; }
            set { EnsureContent(); m_html = value; }
        }

        /// <summary>The RTF body (a string starting with {\rtf).</summary>
        public object RTFBody
        {
            get { EnsureContent(); return m_rtf; }
            set
            {
                EnsureContent();
                byte[] bytes = value as byte[];
                m_rtf = bytes != null ? Encoding.GetEncoding(1252).GetString(bytes) : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>1 plain text, 2 HTML, 3 RTF.</summary>
        public int BodyFormat { get; set; }

        /// <summary>The code page of an HTML body given as bytes through Fields[PR_HTML].</summary>
        public int InternetCodepage { get; set; }

        /// <summary>0 low, 1 normal, 2 high.</summary>
        public int Importance { get; set; }

        /// <summary>False for an unsent (draft) message.</summary>
        public bool Sent { get; set; }

        public bool UnRead { get; set; }

        /// <summary>The size in bytes: of the .msg once saved, else of the imported file, else an estimate.</summary>
        public int Size
        {
            get
            {
                if (m_size > 0) return m_size;
                EnsureContent();
                long estimate = (m_subject ?? string.Empty).Length * 2 + (m_body ?? string.Empty).Length * 2
                    + (m_html ?? string.Empty).Length + (m_rtf ?? string.Empty).Length
                    + m_attachments.List.Sum(a => (long)a.Data.Length);
                return (int)Math.Min(int.MaxValue, estimate);
            }
        }

        public DateTime SentOn
        {
            get { return ToLocal(m_sentOnUtc); }
            set { m_sentOnUtc = ToUtc(value); }
        }

        public DateTime ReceivedTime
        {
            get { return ToLocal(m_receivedUtc); }
            set { m_receivedUtc = ToUtc(value); }
        }

        public string SenderName { get; set; }

        public string SenderEmailAddress { get; set; }

        public string SenderEmailType { get; set; }

        public string SenderEntryID { get; set; }

        public string SentOnBehalfOfName { get; set; }

        public string SentOnBehalfOfEmailAddress { get; set; }

        public string SentOnBehalfOfEmailType { get; set; }

        public string SentOnBehalfOfEntryID { get; set; }

        public string ReceivedByName { get; set; }

        public string ReceivedOnBehalfOfName { get; set; }

        /// <summary>The sender as an address entry (setting it sets SenderName, SenderEmailAddress, SenderEmailType and SenderEntryID).</summary>
        public RDOAddressEntry Sender
        {
            get
            {
                if (string.IsNullOrEmpty(SenderName) && string.IsNullOrEmpty(SenderEmailAddress)) return null;
                return new RDOAddressEntry(SenderName, SenderEmailAddress, SenderEmailType, SenderEntryID);
            }
            set
            {
                SenderName = value == null ? null : value.Name;
                SenderEmailAddress = value == null ? null : value.Address;
                SenderEmailType = value == null ? null : value.Type;
                SenderEntryID = value == null ? null : value.EntryID;
            }
        }

        /// <summary>The "sent on behalf of" address entry (setting it sets the four SentOnBehalfOf* properties).</summary>
        public RDOAddressEntry SentOnBehalfOf
        {
            get
            {
                if (string.IsNullOrEmpty(SentOnBehalfOfName) && string.IsNullOrEmpty(SentOnBehalfOfEmailAddress)) return null;
                return new RDOAddressEntry(SentOnBehalfOfName, SentOnBehalfOfEmailAddress, SentOnBehalfOfEmailType, SentOnBehalfOfEntryID);
            }
            set
            {
                SentOnBehalfOfName = value == null ? null : value.Name;
                SentOnBehalfOfEmailAddress = value == null ? null : value.Address;
                SentOnBehalfOfEmailType = value == null ? null : value.Type;
                SentOnBehalfOfEntryID = value == null ? null : value.EntryID;
            }
        }

        /// <summary>The To recipients' display names, separated by "; ". Setting it replaces them with the addresses of a ';' or ',' separated list.</summary>
        public string To
        {
            get { return GetRecipients(RDORecipient.olTo); }
            set { SetRecipients(RDORecipient.olTo, value); }
        }

        public string CC
        {
            get { return GetRecipients(RDORecipient.olCC); }
            set { SetRecipients(RDORecipient.olCC, value); }
        }

        public string BCC
        {
            get { return GetRecipients(RDORecipient.olBCC); }
            set { SetRecipients(RDORecipient.olBCC, value); }
        }

        public RDORecipients Recipients
        {
            get { EnsureContent(); return new RDORecipients(m_recipients); }
        }

        public RDOAttachments Attachments
        {
            get { EnsureContent(); return m_attachments; }
        }

        public RDOUserProperties UserProperties
        {
            get { return m_userProperties; }
        }

        public string ConversationTopic { get; set; }

        // Properties with a MAPI tag of their own: written into the .msg.
        public bool AlternateRecipientAllowed { get { return GetTagged(0x0002000B, true); } set { m_tagged[0x0002000B] = value; } }

        public bool AutoForwarded { get { return GetTagged(0x0005000B, false); } set { m_tagged[0x0005000B] = value; } }

        public DateTime DeferredDeliveryTime { get { return GetTagged(0x000F0040, NoDate); } set { m_tagged[0x000F0040] = value; } }

        public bool DeleteAfterSubmit { get { return GetTagged(0x0E01000B, false); } set { m_tagged[0x0E01000B] = value; } }

        /// <summary>The follow-up flag (rdoFlagStatus or its int value); reads back as rdoFlagStatus.</summary>
        public object FlagStatus
        {
            get { return (rdoFlagStatus)GetTagged(0x10900003, 0); }
            set { m_tagged[0x10900003] = Convert.ToInt32(value, CultureInfo.InvariantCulture); }
        }

        public int FlagIcon { get { return GetTagged(0x10950003, 0); } set { m_tagged[0x10950003] = value; } }

        public bool OriginatorDeliveryReportRequested { get { return GetTagged(0x0023000B, false); } set { m_tagged[0x0023000B] = value; } }

        public bool ReadReceiptRequested { get { return GetTagged(0x0029000B, false); } set { m_tagged[0x0029000B] = value; } }

        public bool RecipientReassignmentProhibited { get { return GetTagged(0x002B000B, false); } set { m_tagged[0x002B000B] = value; } }

        /// <summary>0 normal, 1 personal, 2 private, 3 confidential.</summary>
        public int Sensitivity { get { return GetTagged(0x00360003, 0); } set { m_tagged[0x00360003] = value; } }

        // Outlook named properties: kept on the object only (see the top of the file).
        public string Categories { get { return GetNamed<string>("Categories", null); } set { m_named["Categories"] = value; } }

        public string BillingInformation { get { return GetNamed<string>("BillingInformation", null); } set { m_named["BillingInformation"] = value; } }

        public string Companies { get { return GetNamed<string>("Companies", null); } set { m_named["Companies"] = value; } }

        public string FlagRequest { get { return GetNamed<string>("FlagRequest", null); } set { m_named["FlagRequest"] = value; } }

        public DateTime FlagDueBy { get { return GetNamed("FlagDueBy", NoDate); } set { m_named["FlagDueBy"] = value; } }

        public string Mileage { get { return GetNamed<string>("Mileage", null); } set { m_named["Mileage"] = value; } }

        public bool NoAging { get { return GetNamed("NoAging", false); } set { m_named["NoAging"] = value; } }

        public bool DownloadPictures { get { return GetNamed("DownloadPictures", false); } set { m_named["DownloadPictures"] = value; } }

        public bool HidePaperClip { get { return GetNamed("HidePaperClip", false); } set { m_named["HidePaperClip"] = value; } }

        public bool ReminderOverrideDefault { get { return GetNamed("ReminderOverrideDefault", false); } set { m_named["ReminderOverrideDefault"] = value; } }

        public bool ReminderPlaySound { get { return GetNamed("ReminderPlaySound", false); } set { m_named["ReminderPlaySound"] = value; } }

        public bool ReminderSet { get { return GetNamed("ReminderSet", false); } set { m_named["ReminderSet"] = value; } }

        public string ReminderSoundFile { get { return GetNamed<string>("ReminderSoundFile", null); } set { m_named["ReminderSoundFile"] = value; } }

        public DateTime ReminderTime { get { return GetNamed("ReminderTime", NoDate); } set { m_named["ReminderTime"] = value; } }

        public string VotingOptions { get { return GetNamed<string>("VotingOptions", null); } set { m_named["VotingOptions"] = value; } }

        public string VotingResponse { get { return GetNamed<string>("VotingResponse", null); } set { m_named["VotingResponse"] = value; } }

        /// <summary>A MAPI property by tag (int, or "http://schemas.microsoft.com/mapi/proptag/0xTTTTTTTT"), or a named property by its URL.</summary>
        public object get_Fields(object PropTag)
        {
            object key = FieldKey(PropTag);
            if (key is string)
            {
                object named;
                return m_named.TryGetValue((string)key, out named) ? named : null;
            }
            uint tag = (uint)key;
            switch (tag >> 16)
            {
                case 0x0037: return Subject;
                case 0x1000: return Body;
                case 0x1013: return HTMLBody;
                case 0x0C1A: return SenderName;
                case 0x0C1F: return SenderEmailAddress;
                case 0x0C1E: return SenderEmailType;
                case 0x0042: return SentOnBehalfOfName;
                case 0x0065: return SentOnBehalfOfEmailAddress;
                case 0x0064: return SentOnBehalfOfEmailType;
                case 0x0040: return ReceivedByName;
                case 0x0044: return ReceivedOnBehalfOfName;
                case 0x007D: EnsureContent(); return TransportHeaders;
                case 0x1035: EnsureContent(); return InternetMessageId;
                case 0x001A: return MessageClass;
                case 0x0070: return ConversationTopic;
                case 0x0039: return SentOn;
                case 0x0E06: return ReceivedTime;
                case 0x0017: return Importance;
            }
            object value;
            return m_tagged.TryGetValue(tag, out value) ? value : null;
        }

        /// <summary>Sets a MAPI property by tag, or a named property by its URL (kept on the object only).</summary>
        public void set_Fields(object PropTag, object Value)
        {
            object key = FieldKey(PropTag);
            if (key is string)
            {
                m_named[(string)key] = Value;
                return;
            }
            uint tag = (uint)key;
            string text = Value as string;
            switch (tag >> 16)
            {
                case 0x0037: Subject = text; return;
                case 0x1000: Body = text; return;
                case 0x1013:
                    byte[] html = Value as byte[];
                    HTMLBody = html != null ? DecodeHtml(html) : text;
                    return;
                case 0x0C1A: SenderName = text; return;
                case 0x0C1F: SenderEmailAddress = text; return;
                case 0x0C1E: SenderEmailType = text; return;
                case 0x0042: SentOnBehalfOfName = text; return;
                case 0x0065: SentOnBehalfOfEmailAddress = text; return;
                case 0x0064: SentOnBehalfOfEmailType = text; return;
                case 0x0040: ReceivedByName = text; return;
                case 0x0044: ReceivedOnBehalfOfName = text; return;
                case 0x007D: EnsureContent(); TransportHeaders = text; return;
                case 0x1035: EnsureContent(); InternetMessageId = text; return;
                case 0x001A: MessageClass = text; return;
                case 0x0070: ConversationTopic = text; return;
                case 0x0039: SentOn = Convert.ToDateTime(Value, CultureInfo.InvariantCulture); return;
                case 0x0E06: ReceivedTime = Convert.ToDateTime(Value, CultureInfo.InvariantCulture); return;
                case 0x0017: Importance = Convert.ToInt32(Value, CultureInfo.InvariantCulture); return;
            }
            if (Value == null)
            {
                m_tagged.Remove(tag);
            }
            else
            {
                m_tagged[tag] = Value;
            }
        }

        /// <summary>
        /// Reads a message file into the item: an EML (RFC 822/MIME) file, or an Outlook .msg; the format is recognised from the
        /// file's content, whatever Type says. The item counts as sent afterwards; its user properties are kept.
        /// </summary>
        public void Import(string Path, object Type)
        {
            // Redemption uses Type to choose the format it imports. Here Type is ignored, and the
            // format comes from the file's bytes.
            byte[] data = File.ReadAllBytes(Path);
            MimeMessage mime = MsgFile.ReadMime(data);
            ContentPending = false;
            ApplyEnvelope(mime);
            ApplyContent(mime);
            m_size = data.Length;
            Sent = true;
        }

        /// <summary>
        /// Writes the item into its folder as an Outlook .msg ("&lt;subject&gt;.msg"; saved again, the same file is replaced) and
        /// records it in the folder index and the store file. A full disk gives a COMException naming MAPI_E_NOT_ENOUGH_DISK.
        /// </summary>
        public void Save()
        {
            if (Folder == null)
            {
                throw new InvalidOperationException("The item does not belong to a folder.");
            }
            EnsureContent();
            bool isNew = FilePath == null;
            string path = FilePath ?? Names.NewItemFile(Folder.DirectoryPath, m_subject);
            try
            {
                byte[] data = MsgFile.Build(this);
                try
                {
                    using (FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        output.Write(data, 0, data.Length);
                    }
                    m_size = data.Length;
                    ItemIndex.Upsert(Folder.DirectoryPath, IndexEntry(path));
                }
                catch (IOException)
                {
                    // A new item that could not be written and indexed leaves no file behind (a saved item keeps its file).
                    if (isNew) TryDelete(path);
                    throw;
                }
                FilePath = path;
                if (isNew)
                {
                    Folder.Store.RecordSaved(path, data.Length);
                }
            }
            catch (IOException e) when (MapiError.IsDiskFull(e))
            {
                throw MapiError.Create(MapiError.MAPI_E_NOT_ENOUGH_DISK, "MAPI_E_NOT_ENOUGH_DISK", "Error in IMessage.SaveChanges (" + e.Message + ")");
            }
        }

        /// <summary>Writes the item as an Outlook .msg file (Type olMSG or olMSGUnicode; null means olMSG). The item is not saved into its folder.</summary>
        public void SaveAs(string Path, object Type)
        {
            int type = Type == null ? (int)rdoSaveAsType.olMSG : Convert.ToInt32(Type, CultureInfo.InvariantCulture);
            // Outlook Redemption's SaveAs also writes other formats, such as plain text, HTML and
            // RTF. This stub rejects every type except the two .msg ones.
            if (type != (int)rdoSaveAsType.olMSG && type != (int)rdoSaveAsType.olMSGUnicode)
            {
                throw new NotSupportedException("SaveAs writes only Outlook .msg files (olMSG, olMSGUnicode), not type " + type.ToString(CultureInfo.InvariantCulture) + ".");
            }
            EnsureContent();
            byte[] data = MsgFile.Build(this);
            try
            {
                File.WriteAllBytes(Path, data);
            }
            catch (IOException e) when (MapiError.IsDiskFull(e))
            {
                TryDelete(Path);
                throw MapiError.Create(MapiError.MAPI_E_NOT_ENOUGH_DISK, "MAPI_E_NOT_ENOUGH_DISK", "Error in SaveAs (" + e.Message + ")");
            }
        }

        // ---- what MsgFile.Build reads -------------------------------------------------------------------------------------

        internal string BodyValue { get { return m_body; } }

        internal string HtmlValue { get { return m_html; } }

        internal string RtfValue { get { return m_rtf; } }

        internal DateTime? SentOnValue { get { return m_sentOnUtc; } }

        internal DateTime? ReceivedTimeValue { get { return m_receivedUtc; } }

        internal string ConversationTopicValue { get { return ConversationTopic; } }

        internal string InternetMessageId { get; set; }

        internal string TransportHeaders { get; set; }

        internal IReadOnlyList<RDORecipient> RecipientList { get { return m_recipients; } }

        internal IEnumerable<KeyValuePair<uint, object>> TaggedProperties { get { return m_tagged; } }

        // ---- the folder index ---------------------------------------------------------------------------------------------

        internal List<KeyValuePair<string, string>> IndexEntry(string filePath)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>
            {
                Field("File", System.IO.Path.GetFileName(filePath)),
                Field("Class", MessageClass),
                Field("Subject", m_subject),
                Field("SenderName", SenderName),
                Field("SenderEmailAddress", SenderEmailAddress),
                Field("SentOn", m_sentOnUtc.HasValue ? m_sentOnUtc.Value.ToString("o", CultureInfo.InvariantCulture) : string.Empty),
                Field("ReceivedTime", m_receivedUtc.HasValue ? m_receivedUtc.Value.ToString("o", CultureInfo.InvariantCulture) : string.Empty),
                Field("UnRead", UnRead ? "1" : "0"),
                Field("Sent", Sent ? "1" : "0"),
                Field("Importance", Importance.ToString(CultureInfo.InvariantCulture)),
                Field("Size", m_size.ToString(CultureInfo.InvariantCulture))
            };
            foreach (RDOUserProperty property in m_userProperties.List)
            {
                fields.Add(Field("UP." + property.Name, ((int)property.Type).ToString(CultureInfo.InvariantCulture) + ":"
                    + Convert.ToString(property.Value, CultureInfo.InvariantCulture)));
            }
            return fields;
        }

        /// <summary>An item read back from a folder index; its content is read from the .msg when first needed.</summary>
        internal static RDOMail FromIndex(RDOFolder folder, List<KeyValuePair<string, string>> fields)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> field in fields) values[field.Key] = field.Value;
            string messageClass;
            values.TryGetValue("Class", out messageClass);
            RDOMail item = Create(folder, string.IsNullOrEmpty(messageClass) ? "IPM.Note" : messageClass);
            item.FilePath = System.IO.Path.Combine(folder.DirectoryPath, values["File"]);
            item.ContentPending = true;
            string value;
            if (values.TryGetValue("Subject", out value)) item.m_subject = value;
            if (values.TryGetValue("SenderName", out value)) item.SenderName = value;
            if (values.TryGetValue("SenderEmailAddress", out value)) item.SenderEmailAddress = value;
            item.m_sentOnUtc = ParseUtc(values, "SentOn");
            item.m_receivedUtc = ParseUtc(values, "ReceivedTime");
            item.UnRead = values.TryGetValue("UnRead", out value) && value == "1";
            item.Sent = values.TryGetValue("Sent", out value) && value == "1";
            int number;
            if (values.TryGetValue("Importance", out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) item.Importance = number;
            int size;
            if (values.TryGetValue("Size", out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out size)) item.m_size = size;
            foreach (KeyValuePair<string, string> field in fields.Where(f => f.Key.StartsWith("UP.", StringComparison.Ordinal)))
            {
                int colon = field.Value.IndexOf(':');
                int type;
                if (colon > 0 && int.TryParse(field.Value.Substring(0, colon), NumberStyles.Integer, CultureInfo.InvariantCulture, out type))
                {
                    item.m_userProperties.Restore(field.Key.Substring(3), (rdoUserPropertyType)type, field.Value.Substring(colon + 1));
                }
            }
            return item;
        }

        /// <summary>A new item of the kind its message class names.</summary>
        internal static RDOMail Create(RDOFolder folder, string messageClass)
        {
            string kind = messageClass ?? string.Empty;
            if (kind.StartsWith("IPM.Contact", StringComparison.OrdinalIgnoreCase)) return new RDOContactItem(folder, messageClass);
            if (kind.StartsWith("IPM.Appointment", StringComparison.OrdinalIgnoreCase)) return new RDOAppointmentItem(folder, messageClass);
            if (kind.StartsWith("IPM.Task", StringComparison.OrdinalIgnoreCase)) return new RDOTaskItem(folder, messageClass);
            if (kind.StartsWith("IPM.Activity", StringComparison.OrdinalIgnoreCase)) return new RDOJournalItem(folder, messageClass);
            if (kind.StartsWith("IPM.StickyNote", StringComparison.OrdinalIgnoreCase)) return new RDONoteItem(folder, messageClass);
            if (kind.StartsWith("IPM.DistList", StringComparison.OrdinalIgnoreCase)) return new RDODistListItem(folder, messageClass);
            return new RDOMail(folder, messageClass);
        }

        // ---- helpers ------------------------------------------------------------------------------------------------------

        private void EnsureContent()
        {
            if (!ContentPending) return;
            ContentPending = false;
            if (FilePath != null && File.Exists(FilePath))
            {
                ApplyContent(MsgFile.ReadMime(File.ReadAllBytes(FilePath)));
            }
        }

        /// <summary>Subject, sender, dates, importance and message ID of a MIME message.</summary>
        private void ApplyEnvelope(MimeMessage mime)
        {
            m_subject = mime.Subject ?? string.Empty;
            MailboxAddress from = mime.From.Mailboxes.FirstOrDefault();
            MailboxAddress sender = mime.Sender ?? from;
            SenderName = sender == null ? null : (string.IsNullOrEmpty(sender.Name) ? sender.Address : sender.Name);
            SenderEmailAddress = sender == null ? null : sender.Address;
            SenderEmailType = sender == null ? null : "SMTP";
            SenderEntryID = null;
            SentOnBehalfOfName = from == null ? null : (string.IsNullOrEmpty(from.Name) ? from.Address : from.Name);
            SentOnBehalfOfEmailAddress = from == null ? null : from.Address;
            SentOnBehalfOfEmailType = from == null ? null : "SMTP";
            SentOnBehalfOfEntryID = null;
            if (mime.Date != DateTimeOffset.MinValue)
            {
                m_sentOnUtc = mime.Date.UtcDateTime;
            }
            DateTimeOffset received;
            if (TryGetReceivedDate(mime, out received))
            {
                m_receivedUtc = received.UtcDateTime;
            }
            else if (mime.Date != DateTimeOffset.MinValue)
            {
                m_receivedUtc = mime.Date.UtcDateTime;
            }
            switch (mime.Importance)
            {
                case MessageImportance.Low: Importance = 0; break;
                case MessageImportance.High: Importance = 2; break;
                default:
                    Importance = mime.Priority == MessagePriority.Urgent ? 2 : mime.Priority == MessagePriority.NonUrgent ? 0 : 1;
                    break;
            }
            InternetMessageId = string.IsNullOrEmpty(mime.MessageId) ? null : "<" + mime.MessageId + ">";
        }

        /// <summary>Recipients, bodies, attachments and headers of a MIME message.</summary>
        private void ApplyContent(MimeMessage mime)
        {
            m_recipients.Clear();
            AddRecipients(mime.To, RDORecipient.olTo);
            AddRecipients(mime.Cc, RDORecipient.olCC);
            AddRecipients(mime.Bcc, RDORecipient.olBCC);

            TextPart plain = null, html = null, rtf = null;
            m_attachments.List.Clear();
            foreach (MimeEntity part in mime.BodyParts)
            {
                TextPart text = part as TextPart;
                if (text != null && !text.IsAttachment)
                {
                    if (text.IsPlain && plain == null) { plain = text; continue; }
                    if (text.IsHtml && html == null) { html = text; continue; }
                    if (text.IsRichText && rtf == null) { rtf = text; continue; }
                }
                m_attachments.AddFromMime(part);
            }
            m_body = plain == null ? null : plain.Text;
            m_html = html == null ? null : html.Text;
            m_rtf = rtf == null ? null : rtf.Text;
            BodyFormat = m_html != null ? 2 : m_rtf != null ? 3 : 1;

            using (MemoryStream headers = new MemoryStream())
            {
                mime.Headers.WriteTo(headers);
                TransportHeaders = Encoding.UTF8.GetString(headers.ToArray());
            }
            if (InternetMessageId == null && !string.IsNullOrEmpty(mime.MessageId))
            {
                InternetMessageId = "<" + mime.MessageId + ">";
            }
        }

        private void AddRecipients(InternetAddressList list, int type)
        {
            foreach (MailboxAddress mailbox in list.Mailboxes)
            {
                m_recipients.Add(new RDORecipient(string.IsNullOrEmpty(mailbox.Name) ? mailbox.Address : mailbox.Name, mailbox.Address, type));
            }
        }

        /// <summary>The date of the newest Received header (the text after its last ';').</summary>
        private static bool TryGetReceivedDate(MimeMessage mime, out DateTimeOffset date)
        {
            date = DateTimeOffset.MinValue;
            foreach (Header header in mime.Headers)
            {
                if (header.Id != HeaderId.Received) continue;
                string value = header.Value ?? string.Empty;
                int semicolon = value.LastIndexOf(';');
                return semicolon >= 0 && DateUtils.TryParse(value.Substring(semicolon + 1).Trim(), out date);
            }
            return false;
        }

        private string GetRecipients(int type)
        {
            EnsureContent();
            return string.Join("; ", m_recipients.Where(r => r.Type == type).Select(r => string.IsNullOrEmpty(r.Name) ? r.Address : r.Name));
        }

        private void SetRecipients(int type, string value)
        {
            EnsureContent();
            m_recipients.RemoveAll(r => r.Type == type);
            foreach (RDORecipient recipient in RDORecipient.ParseList(value, type))
            {
                m_recipients.Add(recipient);
            }
        }

        private string DecodeHtml(byte[] html)
        {
            Encoding encoding = Encoding.UTF8;
            if (InternetCodepage > 0)
            {
                try { encoding = Encoding.GetEncoding(InternetCodepage); }
                catch (ArgumentException) { }
                catch (NotSupportedException) { }
            }
            return encoding.GetString(html);
        }

        private T GetTagged<T>(uint tag, T fallback)
        {
            object value;
            return m_tagged.TryGetValue(tag, out value) && value != null ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : fallback;
        }

        private T GetNamed<T>(string name, T fallback)
        {
            object value;
            return m_named.TryGetValue(name, out value) && value != null ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : fallback;
        }

        private static object FieldKey(object propTag)
        {
            string text = propTag as string;
            if (text == null)
            {
                return PropertyTypes.Normalize(unchecked((uint)Convert.ToInt64(propTag, CultureInfo.InvariantCulture)));
            }
            const string prefix = "http://schemas.microsoft.com/mapi/proptag/0x";
            uint tag;
            if (text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                && uint.TryParse(text.Substring(prefix.Length), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out tag))
            {
                return PropertyTypes.Normalize(tag);
            }
            return text;
        }

        private static DateTime? ToUtc(DateTime value)
        {
            return value.Kind == DateTimeKind.Utc ? value : DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime();
        }

        private static DateTime ToLocal(DateTime? utc)
        {
            return utc.HasValue ? utc.Value.ToLocalTime() : NoDate;
        }

        private static DateTime? ParseUtc(Dictionary<string, string> values, string key)
        {
            string value;
            DateTime parsed;
            if (values.TryGetValue(key, out value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out parsed))
            {
                return parsed.ToUniversalTime();
            }
            return null;
        }

        private static KeyValuePair<string, string> Field(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value ?? string.Empty);
        }

        private static void TryDelete(string path)
        {
            try { File.Delete(path); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    /// <summary>A contact (IPM.Contact); saved like a message with that message class.</summary>
    public class RDOContactItem : RDOMail
    {
        internal RDOContactItem(RDOFolder folder, string messageClass) : base(folder, messageClass) { }
    }

    /// <summary>An appointment (IPM.Appointment); saved like a message with that message class.</summary>
    public class RDOAppointmentItem : RDOMail
    {
        internal RDOAppointmentItem(RDOFolder folder, string messageClass) : base(folder, messageClass) { }
    }

    /// <summary>A task (IPM.Task); saved like a message with that message class.</summary>
    public class RDOTaskItem : RDOMail
    {
        internal RDOTaskItem(RDOFolder folder, string messageClass) : base(folder, messageClass) { }
    }

    /// <summary>A journal entry (IPM.Activity); saved like a message with that message class.</summary>
    public class RDOJournalItem : RDOMail
    {
        internal RDOJournalItem(RDOFolder folder, string messageClass) : base(folder, messageClass) { }
    }

    /// <summary>A note (IPM.StickyNote); saved like a message with that message class.</summary>
    public class RDONoteItem : RDOMail
    {
        internal RDONoteItem(RDOFolder folder, string messageClass) : base(folder, messageClass) { }
    }

    /// <summary>A distribution list (IPM.DistList); saved like a message with that message class.</summary>
    public class RDODistListItem : RDOMail
    {
        internal RDODistListItem(RDOFolder folder, string messageClass) : base(folder, messageClass) { }
    }
}

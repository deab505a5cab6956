// Stand-in for the commercial Chilkat .NET library (not available): only the members this project calls, implemented on MimeKit/MailKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MailKit;
using MimeKit;
using MimeKit.IO;

namespace Chilkat
{
    /// <summary>An email on a MimeKit MimeMessage. Methods report failure by their return value instead of throwing.</summary>
    public class Email
    {
        private MimeMessage m_message;

        // What the IMAP server said about the message, when it was fetched by Imap.
        internal long ImapUid = -1;
        internal MessageFlags? ImapFlags;
        internal readonly HashSet<string> ImapKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal int ImapSize = -1;

        public Email()
        {
            m_message = new MimeMessage();
        }

        internal Email(MimeMessage message)
        {
            m_message = message;
        }

        public bool LoadEml(string mimePath)
        {
            try
            {
                m_message = MimeMessage.Load(mimePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SetFromMimeText(string mimeText)
        {
            try
            {
                // Lines before the first header field (such as an IMAP "* 1 FETCH (... BODY[HEADER] {n}" line) are passed over.
                Match firstField = Regex.Match(mimeText ?? string.Empty, @"^[!-9;-~]+:", RegexOptions.Multiline);
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes((mimeText ?? string.Empty).Substring(firstField.Success ? firstField.Index : 0))))
                    m_message = MimeMessage.Load(stream);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SaveEml(string filename)
        {
            try
            {
                m_message.WriteTo(MimeFormat(), filename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The whole message as MIME text with CRLF line ends.</summary>
        public string GetMime()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                m_message.WriteTo(MimeFormat(), stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public void Dispose()
        {
            m_message.Dispose();
        }

        /// <summary>The IMAP UID the email was fetched with, or -1.</summary>
        public int GetImapUid()
        {
            return (int)ImapUid;
        }

        public string Subject
        {
            get { return m_message.Subject ?? string.Empty; }
            set { m_message.Subject = value; }
        }

        /// <summary>The full From address, e.g. "Name &lt;user@example.com&gt;".</summary>
        public string From
        {
            get
            {
                MailboxAddress from = FirstFrom();
                return from == null ? string.Empty : from.ToString();
            }
        }

        public string FromName
        {
            get
            {
                MailboxAddress from = FirstFrom();
                return from == null ? string.Empty : from.Name ?? string.Empty;
            }
        }

        public string FromAddress
        {
            get
            {
                MailboxAddress from = FirstFrom();
                return from == null ? string.Empty : from.Address ?? string.Empty;
            }
            set
            {
                MailboxAddress from = FirstFrom();
                string name = from == null ? null : from.Name;
                m_message.From.Clear();
                m_message.From.Add(new MailboxAddress(name, value));
            }
        }

        /// <summary>The Date header in UTC. Set: a value not marked Local is taken as UTC.</summary>
        public DateTime EmailDate
        {
            get { return m_message.Date == DateTimeOffset.MinValue ? DateTime.MinValue : m_message.Date.UtcDateTime; }
            set { m_message.Date = value.Kind == DateTimeKind.Local ? new DateTimeOffset(value) : new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Utc)); }
        }

        /// <summary>The Date header in local time. Set: a value not marked Utc is taken as local time.</summary>
        public DateTime LocalDate
        {
            get { return m_message.Date == DateTimeOffset.MinValue ? DateTime.MinValue : m_message.Date.LocalDateTime; }
            set { m_message.Date = new DateTimeOffset(value); }
        }

        /// <summary>The size in bytes: the server's RFC822.SIZE for a fetched email, else the size of its MIME.</summary>
        public int Size
        {
            get
            {
                if (ImapSize >= 0)
                    return ImapSize;
                using (MeasuringStream stream = new MeasuringStream())
                {
                    m_message.WriteTo(MimeFormat(), stream);
                    return (int)stream.Length;
                }
            }
        }

        /// <summary>The HTML body if there is one, else the plain-text body. Set: replaces (or adds) the plain-text body.</summary>
        public string Body
        {
            get
            {
                TextPart part = FindTextBody(m_message.Body, "html") ?? FindTextBody(m_message.Body, "plain");
                return part == null ? string.Empty : part.Text;
            }
            set { SetTextBody("plain", value); }
        }

        public bool HasHtmlBody()
        {
            return FindTextBody(m_message.Body, "html") != null;
        }

        /// <summary>The HTML body, or null when there is none.</summary>
        public string GetHtmlBody()
        {
            TextPart part = FindTextBody(m_message.Body, "html");
            return part == null ? null : part.Text;
        }

        /// <summary>Replaces the HTML body, or adds one (as an alternative to a plain-text body).</summary>
        public void SetHtmlBody(string html)
        {
            SetTextBody("html", html);
        }

        /// <summary>The charset of the text body (utf-8 when it names none).</summary>
        public string Charset
        {
            get
            {
                TextPart part = FindTextBody(m_message.Body, "html") ?? FindTextBody(m_message.Body, "plain");
                return part == null || part.ContentType.Charset == null ? "utf-8" : part.ContentType.Charset;
            }
        }

        /// <summary>The HTML body encoded in the charset (UTF-8 when the charset is not known), or null when there is none.</summary>
        public byte[] GetMbHtmlBody(string charset)
        {
            TextPart part = FindTextBody(m_message.Body, "html");
            return part == null ? null : CharsetOrUtf8(charset).GetBytes(part.Text);
        }

        /// <summary>The plain-text body encoded in the charset (UTF-8 when the charset is not known), or null when there is none.</summary>
        public byte[] GetMbPlainTextBody(string charset)
        {
            TextPart part = FindTextBody(m_message.Body, "plain");
            return part == null ? null : CharsetOrUtf8(charset).GetBytes(part.Text);
        }

        public int NumTo
        {
            get { return m_message.To.Mailboxes.Count(); }
        }

        public int NumCC
        {
            get { return m_message.Cc.Mailboxes.Count(); }
        }

        public int NumBcc
        {
            get { return m_message.Bcc.Mailboxes.Count(); }
        }

        public string GetToAddr(int index)
        {
            MailboxAddress mailbox = Recipient(m_message.To, index);
            return mailbox == null ? null : mailbox.Address;
        }

        public string GetToName(int index)
        {
            MailboxAddress mailbox = Recipient(m_message.To, index);
            return mailbox == null ? null : mailbox.Name ?? string.Empty;
        }

        /// <summary>The full CC address at the index, e.g. "Name &lt;user@example.com&gt;".</summary>
        public string GetCC(int index)
        {
            MailboxAddress mailbox = Recipient(m_message.Cc, index);
            return mailbox == null ? null : mailbox.ToString();
        }

        public string GetCcAddr(int index)
        {
            MailboxAddress mailbox = Recipient(m_message.Cc, index);
            return mailbox == null ? null : mailbox.Address;
        }

        public string GetCcName(int index)
        {
            MailboxAddress mailbox = Recipient(m_message.Cc, index);
            return mailbox == null ? null : mailbox.Name ?? string.Empty;
        }

        /// <summary>The full BCC address at the index, e.g. "Name &lt;user@example.com&gt;".</summary>
        public string GetBcc(int index)
        {
            MailboxAddress mailbox = Recipient(m_message.Bcc, index);
            return mailbox == null ? null : mailbox.ToString();
        }

        public string GetBccAddr(int index)
        {
            MailboxAddress mailbox = Recipient(m_message.Bcc, index);
            return mailbox == null ? null : mailbox.Address;
        }

        public string GetBccName(int index)
        {
            MailboxAddress mailbox = Recipient(m_message.Bcc, index);
            return mailbox == null ? null : mailbox.Name ?? string.Empty;
        }

        /// <summary>Adds the addresses of a comma-separated list (semicolons are taken as commas too).</summary>
        public bool AddMultipleTo(string commaSeparatedAddresses)
        {
            return AddAddresses(m_message.To, commaSeparatedAddresses);
        }

        public bool AddMultipleCC(string commaSeparatedAddresses)
        {
            return AddAddresses(m_message.Cc, commaSeparatedAddresses);
        }

        public bool AddMultipleBcc(string commaSeparatedAddresses)
        {
            return AddAddresses(m_message.Bcc, commaSeparatedAddresses);
        }

        public int NumAttachments
        {
            get { return m_message.Attachments.Count(); }
        }

        public string GetAttachmentFilename(int index)
        {
            MimeEntity entity = AttachmentAt(index);
            if (entity is MimePart part)
                return part.FileName;
            if (entity != null)
                return entity.ContentDisposition?.FileName ?? entity.ContentType.Name;
            return null;
        }

        /// <summary>The attachment's MIME type, e.g. "image/png".</summary>
        public string GetAttachmentContentType(int index)
        {
            MimeEntity entity = AttachmentAt(index);
            return entity == null ? null : entity.ContentType.MimeType;
        }

        public string GetAttachmentContentID(int index)
        {
            MimeEntity entity = AttachmentAt(index);
            return entity == null ? null : entity.ContentId;
        }

        /// <summary>The value of a header field of the attachment's MIME part, or null.</summary>
        public string GetAttachmentHeader(int index, string fieldName)
        {
            MimeEntity entity = AttachmentAt(index);
            return entity == null || string.IsNullOrEmpty(fieldName) ? null : entity.Headers[fieldName];
        }

        /// <summary>The decoded size in bytes, or -1.</summary>
        public int GetAttachmentSize(int index)
        {
            byte[] data = GetAttachmentData(index);
            return data == null ? -1 : data.Length;
        }

        /// <summary>The decoded content of the attachment, or null.</summary>
        public byte[] GetAttachmentData(int index)
        {
            MimeEntity entity = AttachmentAt(index);
            if (entity == null)
                return null;
            using (MemoryStream stream = new MemoryStream())
            {
                if (entity is MimePart part)
                {
                    if (part.Content != null)
                        part.Content.DecodeTo(stream);
                }
                else if (entity is MessagePart message)
                {
                    message.Message.WriteTo(stream);
                }
                return stream.ToArray();
            }
        }

        /// <summary>Attaches a file. Returns its content type, or null on failure.</summary>
        public string AddFileAttachment(string path)
        {
            try
            {
                MimePart part = FilePart(path, ContentDisposition.Attachment);
                if (m_message.Body is Multipart mixed && mixed.ContentType.IsMimeType("multipart", "mixed"))
                {
                    mixed.Add(part);
                }
                else
                {
                    Multipart newMixed = new Multipart("mixed");
                    if (m_message.Body != null)
                        newMixed.Add(m_message.Body);
                    newMixed.Add(part);
                    m_message.Body = newMixed;
                }
                return part.ContentType.MimeType;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Adds a file related to the HTML body (e.g. an inline image). Returns its Content-ID (without "cid:"), or null on failure.</summary>
        public string AddRelatedFile(string path)
        {
            try
            {
                MimePart part = FilePart(path, ContentDisposition.Inline);
                part.ContentId = MimeKit.Utils.MimeUtils.GenerateMessageId();

                TextPart html = FindTextBody(m_message.Body, "html");
                if (html == null)
                {
                    // The HTML body usually comes after its related files: start an empty one.
                    SetTextBody("html", string.Empty);
                    html = FindTextBody(m_message.Body, "html");
                }
                Multipart parent = FindParent(m_message.Body, html);
                MultipartRelated related = parent as MultipartRelated;
                if (related == null)
                {
                    related = new MultipartRelated();
                    Replace(parent, html, related);
                    related.Add(html);
                }
                related.Add(part);
                return part.ContentId;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private MailboxAddress FirstFrom()
        {
            return m_message.From.Mailboxes.FirstOrDefault();
        }

        private static MailboxAddress Recipient(InternetAddressList list, int index)
        {
            return index < 0 ? null : list.Mailboxes.ElementAtOrDefault(index);
        }

        private static bool AddAddresses(InternetAddressList list, string addresses)
        {
            InternetAddressList parsed;
            if (string.IsNullOrEmpty(addresses))
                return false;
            if (!InternetAddressList.TryParse(addresses, out parsed) && !InternetAddressList.TryParse(addresses.Replace(';', ','), out parsed))
                return false;
            list.AddRange(parsed);
            return true;
        }

        private MimeEntity AttachmentAt(int index)
        {
            return index < 0 ? null : m_message.Attachments.ElementAtOrDefault(index);
        }

        private static FormatOptions MimeFormat()
        {
            FormatOptions options = FormatOptions.Default.Clone();
            options.NewLineFormat = NewLineFormat.Dos;
            return options;
        }

        private static Encoding CharsetOrUtf8(string charset)
        {
            try
            {
                return Encoding.GetEncoding(charset);
            }
            catch (Exception)
            {
                return Encoding.UTF8;
            }
        }

        private static MimePart FilePart(string path, string disposition)
        {
            MimePart part = new MimePart(MimeTypes.GetMimeType(path));
            part.Content = new MimeContent(new MemoryStream(File.ReadAllBytes(path)));
            part.ContentDisposition = new ContentDisposition(disposition);
            part.ContentTransferEncoding = ContentEncoding.Base64;
            part.FileName = Path.GetFileName(path);
            return part;
        }

        // The body text part of the subtype ("plain" or "html"): not an attachment, and only the root of a multipart/related.
        private static TextPart FindTextBody(MimeEntity entity, string subtype)
        {
            if (entity is TextPart text)
                return !text.IsAttachment && text.ContentType.IsMimeType("text", subtype) ? text : null;
            if (entity is MultipartRelated related)
                return FindTextBody(related.Root, subtype);
            if (entity is Multipart multipart)
            {
                foreach (MimeEntity child in multipart)
                {
                    TextPart found = FindTextBody(child, subtype);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private static Multipart FindParent(MimeEntity entity, MimeEntity target)
        {
            if (entity is Multipart multipart)
            {
                foreach (MimeEntity child in multipart)
                {
                    if (child == target)
                        return multipart;
                    Multipart found = FindParent(child, target);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private void Replace(Multipart parent, MimeEntity oldEntity, MimeEntity newEntity)
        {
            if (parent == null)
                m_message.Body = newEntity;
            else
                parent[parent.IndexOf(oldEntity)] = newEntity;
        }

        private void SetTextBody(string subtype, string text)
        {
            TextPart part = FindTextBody(m_message.Body, subtype);
            if (part == null)
            {
                part = new TextPart(subtype);
                AddTextBody(part, subtype);
            }
            part.SetText(Encoding.UTF8, text ?? string.Empty);
            part.ContentTransferEncoding = part.GetBestEncoding(EncodingConstraint.SevenBit);
        }

        private void AddTextBody(TextPart part, string subtype)
        {
            MimeEntity other = FindTextBody(m_message.Body, subtype == "html" ? "plain" : "html");
            if (other != null)
            {
                // Make the two bodies alternatives: plain text first, HTML (with its related files) second.
                Multipart parent = FindParent(m_message.Body, other);
                if (parent is MultipartRelated)
                {
                    other = parent;
                    parent = FindParent(m_message.Body, parent);
                }
                if (parent != null && parent.ContentType.IsMimeType("multipart", "alternative"))
                {
                    if (subtype == "html")
                        parent.Add(part);
                    else
                        parent.Insert(0, part);
                    return;
                }
                MultipartAlternative alternative = new MultipartAlternative();
                Replace(parent, other, alternative);
                alternative.Add(subtype == "html" ? other : part);
                alternative.Add(subtype == "html" ? part : other);
                return;
            }
            if (m_message.Body == null)
            {
                m_message.Body = part;
            }
            else if (m_message.Body is Multipart mixed && mixed.ContentType.IsMimeType("multipart", "mixed"))
            {
                mixed.Insert(0, part);
            }
            else
            {
                Multipart newMixed = new Multipart("mixed");
                newMixed.Add(part);
                newMixed.Add(m_message.Body);
                m_message.Body = newMixed;
            }
        }
    }
}

// Stand-in for Aspose.Email (not available): only the members this project calls, implemented on MimeKit and MsgKit.
// Used by MSGWriter/MailToMSGConverter.cs (convertMailToMSG_2): MailMessage.Load(eml, DefaultEml),
// ReplyToList/To/CC/Bcc .Clear()/.Add(MailAddress)/.Add(string), From (.Count and assignment of a MailAddress), Subject, Date,
// Save(path, SaveOptions.DefaultMsgUnicode), Dispose(). The message is held as a MimeKit MimeMessage; saving as MSG writes a real
// Outlook .msg through MsgKit's Converter.ConvertEmlToMsg.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using MimeKit;

namespace Aspose.Email.Mail
{
    /// <summary>How a file is read by <see cref="MailMessage.Load(string, MailMessageLoadOptions)"/>.</summary>
    public sealed class MailMessageLoadOptions
    {
        private MailMessageLoadOptions() { }

        /// <summary>Read the file as an EML (MIME) message. A file that is in fact an Outlook .msg is recognised and read as one.</summary>
        public static MailMessageLoadOptions DefaultEml { get; } = new MailMessageLoadOptions();
    }

    /// <summary>The output format of <see cref="MailMessage.Save(string, SaveOptions)"/>.</summary>
    public sealed class SaveOptions
    {
        internal readonly bool IsMsg;

        private SaveOptions(bool isMsg) { IsMsg = isMsg; }

        /// <summary>An Outlook .msg (Unicode properties), written with MsgKit.</summary>
        public static SaveOptions DefaultMsgUnicode { get; } = new SaveOptions(true);

        /// <summary>An EML (MIME) file.</summary>
        public static SaveOptions DefaultEml { get; } = new SaveOptions(false);
    }

    /// <summary>One mail address. With ignoreSmtpCheck an address that is not RFC 5322 syntax is kept as it is.</summary>
    public class MailAddress
    {
        public MailAddress(string address) : this(address, false) { }

        public MailAddress(string address, bool ignoreSmtpCheck)
        {
            string text = (address ?? string.Empty).Trim();
            MailboxAddress mailbox;
            if (text.Length > 0 && MailboxAddress.TryParse(ParserOptions.Default, text, out mailbox))
            {
                Address = mailbox.Address ?? string.Empty;
                DisplayName = mailbox.Name ?? string.Empty;
                return;
            }
            if (!ignoreSmtpCheck)
            {
                throw new FormatException("The specified string is not in the form required for an e-mail address: '" + address + "'");
            }
            Address = text;
            DisplayName = string.Empty;
        }

        internal MailAddress(MailboxAddress mailbox)
        {
            Address = mailbox.Address ?? string.Empty;
            DisplayName = mailbox.Name ?? string.Empty;
        }

        public string Address { get; }

        public string DisplayName { get; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(DisplayName) ? Address : DisplayName + " <" + Address + ">";
        }

        /// <summary>The MimeKit mailbox, or null when there is no address at all (an empty From).</summary>
        internal MailboxAddress ToMailbox()
        {
            if (string.IsNullOrEmpty(Address) && string.IsNullOrEmpty(DisplayName))
            {
                return null;
            }
            return new MailboxAddress(DisplayName, Address);
        }
    }

    /// <summary>A list of addresses (To, CC, Bcc, ReplyToList and From).</summary>
    public class MailAddressCollection : Collection<MailAddress>
    {
        /// <summary>Adds every address of a comma- or semicolon-separated list. A blank list is not an address: FormatException.</summary>
        public void Add(string addresses)
        {
            if (string.IsNullOrWhiteSpace(addresses))
            {
                throw new FormatException("The specified string is not in the form required for an e-mail address.");
            }
            InternetAddressList list;
            if (InternetAddressList.TryParse(ParserOptions.Default, addresses.Replace(';', ','), out list))
            {
                foreach (MailboxAddress mailbox in list.Mailboxes)
                {
                    Add(new MailAddress(mailbox));
                }
                return;
            }
            Add(new MailAddress(addresses, false));
        }

        /// <summary>A single address assigned where a list is expected (MailMessage.From = new MailAddress(...)).</summary>
        public static implicit operator MailAddressCollection(MailAddress address)
        {
            MailAddressCollection collection = new MailAddressCollection();
            if (address != null)
            {
                collection.Add(address);
            }
            return collection;
        }

        internal static MailAddressCollection From(InternetAddressList list)
        {
            MailAddressCollection collection = new MailAddressCollection();
            foreach (MailboxAddress mailbox in list.Mailboxes)
            {
                collection.Add(new MailAddress(mailbox));
            }
            return collection;
        }

        internal void CopyTo(InternetAddressList list)
        {
            list.Clear();
            foreach (MailAddress address in this)
            {
                MailboxAddress mailbox = address == null ? null : address.ToMailbox();
                if (mailbox != null)
                {
                    list.Add(mailbox);
                }
            }
        }
    }

    /// <summary>A mail message read from an EML (or MSG) file.</summary>
    public class MailMessage : IDisposable
    {
        private readonly MimeMessage m_message;
        private MailAddressCollection m_from;

        public MailMessage() : this(new MimeMessage()) { }

        private MailMessage(MimeMessage message)
        {
            m_message = message;
            To = MailAddressCollection.From(message.To);
            CC = MailAddressCollection.From(message.Cc);
            Bcc = MailAddressCollection.From(message.Bcc);
            ReplyToList = MailAddressCollection.From(message.ReplyTo);
            m_from = MailAddressCollection.From(message.From);
            Headers = new Aspose.Email.Mime.HeaderCollection(message.Headers);
        }

        /// <summary>Reads a message file. Outlook .msg files (compound files) are converted to MIME with MsgKit first.</summary>
        public static MailMessage Load(string fileName, MailMessageLoadOptions options)
        {
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));
            byte[] data = File.ReadAllBytes(fileName);
            using (MemoryStream input = new MemoryStream(data))
            {
                if (IsCompoundFile(data))
                {
                    using (MemoryStream mime = new MemoryStream())
                    {
                        MsgKit.Converter.ConvertMsgToEml(input, mime);
                        mime.Position = 0;
                        return new MailMessage(MimeMessage.Load(mime));
                    }
                }
                return new MailMessage(MimeMessage.Load(input));
            }
        }

        public MailAddressCollection To { get; }

        public MailAddressCollection CC { get; }

        public MailAddressCollection Bcc { get; }

        public MailAddressCollection ReplyToList { get; }

        /// <summary>The sender list; assign a MailAddress to replace it.</summary>
        public MailAddressCollection From
        {
            get { return m_from; }
            set { m_from = value ?? new MailAddressCollection(); }
        }

        public string Subject
        {
            get { return m_message.Subject; }
            set { m_message.Subject = value ?? string.Empty; }
        }

        /// <summary>The Date header in local time; DateTime.MinValue when the message has none. An Unspecified value is taken as local time.</summary>
        public DateTime Date
        {
            get { return m_message.Date == DateTimeOffset.MinValue ? DateTime.MinValue : m_message.Date.LocalDateTime; }
            set
            {
                DateTime local = value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : DateTime.SpecifyKind(value, DateTimeKind.Local);
                m_message.Date = new DateTimeOffset(local);
            }
        }

        /// <summary>The message headers (a live view).</summary>
        public Aspose.Email.Mime.HeaderCollection Headers { get; }

        /// <summary>Writes the message. MSG: a real Outlook .msg through MsgKit; EML: the MIME text. An existing file is replaced.</summary>
        public void Save(string fileName, SaveOptions options)
        {
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));
            if (options == null) throw new ArgumentNullException(nameof(options));
            SyncAddresses();
            if (!options.IsMsg)
            {
                m_message.WriteTo(fileName);
                return;
            }
            using (MemoryStream mime = new MemoryStream())
            {
                MimeForMsg().WriteTo(mime);
                mime.Position = 0;
                bool written = false;
                try
                {
                    using (FileStream output = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        MsgKit.Converter.ConvertEmlToMsg(mime, output);
                    }
                    written = true;
                }
                finally
                {
                    if (!written)
                    {
                        try { File.Delete(fileName); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                    }
                }
            }
        }

        public void Dispose()
        {
            m_message.Dispose();
        }

        private void SyncAddresses()
        {
            To.CopyTo(m_message.To);
            CC.CopyTo(m_message.Cc);
            Bcc.CopyTo(m_message.Bcc);
            ReplyToList.CopyTo(m_message.ReplyTo);
            m_from.CopyTo(m_message.From);
        }

        /// <summary>
        /// The message as MsgKit's converter needs it: it casts every address to a mailbox, so address groups are
        /// flattened to their members, and it needs a date, so a message without one gets the current time.
        /// </summary>
        private MimeMessage MimeForMsg()
        {
            using (MemoryStream copy = new MemoryStream())
            {
                m_message.WriteTo(copy);
                copy.Position = 0;
                MimeMessage clone = MimeMessage.Load(copy);
                Flatten(clone.From);
                Flatten(clone.To);
                Flatten(clone.Cc);
                Flatten(clone.Bcc);
                Flatten(clone.ReplyTo);
                if (clone.Date == DateTimeOffset.MinValue)
                {
                    clone.Date = DateTimeOffset.Now;
                }
                return clone;
            }
        }

        private static void Flatten(InternetAddressList list)
        {
            MailboxAddress[] mailboxes = list.Mailboxes.ToArray();
            list.Clear();
            list.AddRange(mailboxes);
        }

        internal static bool IsCompoundFile(byte[] data)
        {
            return data.Length >= 8 && data[0] == 0xD0 && data[1] == 0xCF && data[2] == 0x11 && data[3] == 0xE0
                && data[4] == 0xA1 && data[5] == 0xB1 && data[6] == 0x1A && data[7] == 0xE1;
        }
    }
}

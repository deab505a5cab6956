// Stand-in for MailBee.NET (not available): only the members this project calls, implemented on MimeKit and MsgKit.
// MsgConvert converts between EML (MIME) and Outlook .msg: MsgKit's Converter does the work. Callers: MSGWriter
// MailToMSGConverter.cs (static LicenseKey; MsgToMailMessage, MailMessageToMsg) and the MSG writer's Methods.ConvertEmlToMSG
// (EmlToMsg).
using System;
using System.IO;
using System.Linq;
using MimeKit;
using MailBee.Mime;

namespace MailBee.Outlook
{
    /// <summary>EML to MSG and MSG to EML.</summary>
    public class MsgConvert
    {
        /// <summary>The licence key. Kept only: there is no licence check here.</summary>
        public static string LicenseKey { get; set; }

        /// <summary>Converts an EML file into an Outlook .msg file (an existing file is replaced).</summary>
        public void EmlToMsg(string emlFilename, string msgFilename)
        {
            MimeMessage message;
            using (FileStream input = File.OpenRead(emlFilename))
            {
                message = MimeMessage.Load(input);
            }
            WriteMsg(message, msgFilename);
        }

        /// <summary>Converts an Outlook .msg file into an EML file (an existing file is replaced).</summary>
        public void MsgToEml(string msgFilename, string emlFilename)
        {
            MimeMessage message = ReadMsg(msgFilename);
            message.WriteTo(emlFilename);
        }

        /// <summary>Reads an Outlook .msg file into a MailMessage.</summary>
        public MailMessage MsgToMailMessage(string msgFilename)
        {
            return new MailMessage(ReadMsg(msgFilename));
        }

        /// <summary>Writes a MailMessage as an Outlook .msg file (an existing file is replaced).</summary>
        public void MailMessageToMsg(MailMessage msg, string msgFilename)
        {
            if (msg == null) throw new ArgumentNullException(nameof(msg));
            WriteMsg(msg.Message, msgFilename);
        }

        private static MimeMessage ReadMsg(string msgFilename)
        {
            using (FileStream input = File.OpenRead(msgFilename))
            using (MemoryStream mime = new MemoryStream())
            {
                MsgKit.Converter.ConvertMsgToEml(input, mime);
                mime.Position = 0;
                return MimeMessage.Load(mime);
            }
        }

        /// <summary>
        /// MsgKit's converter casts every address to a mailbox and needs a date: address groups are flattened to their members
        /// and a message without a Date gets the current time (in a copy; the caller's message is left as it is).
        /// </summary>
        private static void WriteMsg(MimeMessage message, string msgFilename)
        {
            if (msgFilename == null) throw new ArgumentNullException(nameof(msgFilename));
            MimeMessage copy;
            using (MemoryStream buffer = new MemoryStream())
            {
                message.WriteTo(buffer);
                buffer.Position = 0;
                copy = MimeMessage.Load(buffer);
            }
            foreach (InternetAddressList list in new[] { copy.From, copy.To, copy.Cc, copy.Bcc, copy.ReplyTo })
            {
                MailboxAddress[] mailboxes = list.Mailboxes.ToArray();
                list.Clear();
                list.AddRange(mailboxes);
            }
            if (copy.Date == DateTimeOffset.MinValue)
            {
                copy.Date = DateTimeOffset.Now;
            }
            using (MemoryStream mime = new MemoryStream())
            {
                copy.WriteTo(mime);
                mime.Position = 0;
                bool written = false;
                try
                {
                    using (FileStream output = new FileStream(msgFilename, FileMode.Create, FileAccess.Write))
                    {
                        MsgKit.Converter.ConvertEmlToMsg(mime, output);
                    }
                    written = true;
                }
                finally
                {
                    if (!written)
                    {
                        try { File.Delete(msgFilename); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                    }
                }
            }
        }
    }
}

// Stand-in for MailBee.NET (not available): only the members this project calls, implemented on MimeKit and MsgKit.
// Used by MSGWriter/MailToMSGConverter.cs (ModifyMSGProperties): new MailMessage(), Headers["Received"] = ...,
// DateSent = .... The message is held as a MimeKit MimeMessage.
using System;
using MimeKit;

namespace MailBee.Mime
{
    /// <summary>A MIME message.</summary>
    public class MailMessage
    {
        internal MailMessage(MimeMessage message)
        {
            Message = message;
            Headers = new HeaderCollection(message.Headers);
        }

        public MailMessage() : this(new MimeMessage()) { }

        internal MimeMessage Message { get; }

        /// <summary>The message headers (a live view).</summary>
        public HeaderCollection Headers { get; }

        /// <summary>The Date header in local time (DateTime.MinValue when there is none). An Unspecified value is taken as local time.</summary>
        public DateTime DateSent
        {
            get { return Message.Date == DateTimeOffset.MinValue ? DateTime.MinValue : Message.Date.LocalDateTime; }
            set
            {
                DateTime local = value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : DateTime.SpecifyKind(value, DateTimeKind.Local);
                Message.Date = new DateTimeOffset(local);
            }
        }
    }

    /// <summary>The headers of a message.</summary>
    public class HeaderCollection
    {
        private readonly HeaderList m_headers;

        internal HeaderCollection(HeaderList headers)
        {
            m_headers = headers;
        }

        public int Count
        {
            get { return m_headers.Count; }
        }

        /// <summary>The first value of the named header, or null; setting replaces every header of that name (null removes them).</summary>
        public string this[string name]
        {
            get { return m_headers.Contains(name) ? m_headers[name] : null; }
            set
            {
                if (value == null)
                {
                    m_headers.RemoveAll(name);
                }
                else
                {
                    m_headers[name] = value;
                }
            }
        }
    }
}

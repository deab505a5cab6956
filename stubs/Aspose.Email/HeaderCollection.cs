// Stand-in for Aspose.Email (not available): only the members this project calls, implemented on MimeKit and MsgKit.
// The callers import the namespace Aspose.Email.Mime (MailToMSGConverter.cs, JournalToMSGConverter.cs); its one type here is the
// header list behind MailMessage.Headers.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Aspose.Email.Mime
{
    /// <summary>The headers of a message: a live view of the MimeKit header list.</summary>
    public class HeaderCollection : IEnumerable<string>
    {
        private readonly MimeKit.HeaderList m_headers;

        internal HeaderCollection(MimeKit.HeaderList headers)
        {
            m_headers = headers;
        }

        public int Count
        {
            get { return m_headers.Count; }
        }

        /// <summary>The first value of the named header, or null; setting replaces every header of that name.</summary>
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

        public void Add(string name, string value)
        {
            m_headers.Add(name, value);
        }

        /// <summary>The header names, in order.</summary>
        public IEnumerator<string> GetEnumerator()
        {
            return m_headers.Select(h => h.Field).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

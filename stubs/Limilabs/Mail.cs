// Stand-in for Limilabs Mail.dll (not available): only the members this project calls, implemented on MimeKit.
// Callers: OAuthWebMailReader Download.cs (DownloadItems, IteratratingMail, createMailInstance).
using System.IO;
using System.Text;
using MimeKit;

namespace Limilabs.Mail
{
    /// <summary>A mail read from its EML text.</summary>
    public interface IMail
    {
        void Save(string p_strFileName);
    }

    /// <summary>Makes mails from EML text, parsed by MimeKit.</summary>
    public class MailBuilder
    {
        /// <summary>The text holds one byte a character (as Imap.GetMessageByUID gives it).</summary>
        public IMail CreateFromEml(string p_strEml)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.GetEncoding(28591).GetBytes(p_strEml ?? string.Empty)))
                return new MimeMail(MimeMessage.Load(stream));
        }
    }

    /// <summary>An IMail on a MimeKit MimeMessage.</summary>
    internal class MimeMail : IMail
    {
        private readonly MimeMessage m_message;

        internal MimeMail(MimeMessage p_objMessage)
        {
            m_message = p_objMessage;
        }

        /// <summary>Writes the mail as an EML file, with CRLF line ends on every system.</summary>
        public void Save(string p_strFileName)
        {
            FormatOptions objOptions = FormatOptions.Default.Clone();
            objOptions.NewLineFormat = NewLineFormat.Dos;
            m_message.WriteTo(objOptions, p_strFileName);
        }
    }
}

namespace Limilabs.Mail.Licensing
{
    /// <summary>The state of the library's licence: the stand-in has none.</summary>
    public enum LicenseStatus
    {
        NoLicense
    }

    /// <summary>The library's licence check. The stand-in has no licence file and never answers that a licence is valid.</summary>
    public static class LicenseHelper
    {
        public static string GetLicensePath()
        {
            return string.Empty;
        }

        public static LicenseStatus GetLicenseStatus()
        {
            return LicenseStatus.NoLicense;
        }
    }
}

using TORTEZA.Writer;

namespace PSTWriter
{
    /// <summary>The PST writer's base: the writer contract with its events.</summary>
    public abstract class PSTWriter : WriterBase
    {
    }

    /// <summary>The address type of an Internet mail address.</summary>
    internal static class Constants
    {
        public const string SMTP = "SMTP";
    }

    /// <summary>
    /// The formats RDOMail.Import reads a mail's .eml with: Redemption's own RFC 822 reader (olRFC822, 0x400, the value GMailBackup's
    /// ExportManager passes too), and the one the writer falls back on. Outlook's own reader has no value known here, so the
    /// fallback names the same reader.
    /// </summary>
    internal static class PSTFormatsType
    {
        public const int olRFC822_Redemption = 1024;
        /// <summary>
        /// Same value as the Redemption reader, so a fallback import with this format reads with
        /// the same reader. Changing olRFC822_Redemption changes both.
        /// </summary>
        public const int olRFC822_Outlook = olRFC822_Redemption;
    }
}

// Stand-in for MailBee.NET (not available): only the members this project calls.
// MSGWriter's TaskToMSGConverter.cs and StickyNoteToMSGConverter.cs import the namespace MailBee.SmtpMail but use nothing
// from it; this internal type only makes the namespace exist. No SMTP client is provided.
namespace MailBee.SmtpMail
{
    internal static class NamespaceMarker
    {
    }
}

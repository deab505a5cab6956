// Stand-in for Itenso.Rtf (not available): RTF to HTML and plain text, implemented on RtfPipe.
// MSGWriter's MailToMSGConverter.cs imports Itenso.Rtf.Converter.Html and Itenso.Rtf.Interpreter; the RTF work itself sits in the
// MSG writer's Methods.ConvertRtfToHtml / GetPlainTextFromRtfScript, which use the usual Itenso calls:
//   IRtfDocument doc = RtfInterpreterTool.BuildDoc(rtf); string html = new RtfHtmlConverter(doc).Convert();
//   RtfTextConverter text = new RtfTextConverter(); RtfInterpreterTool.Interpret(rtf, text); string plain = text.PlainText;
// The interpreter listener is a reduced form of Itenso's (no interpreter context, no fonts/colours/images): it gets the text
// and the line breaks.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Itenso.Rtf
{
    /// <summary>An interpreted RTF document.</summary>
    public interface IRtfDocument
    {
        /// <summary>The RTF version of the document's \rtfN header.</summary>
        int RtfVersion { get; }
    }

    /// <summary>Receives the content of an interpreted document (reduced: text runs and line breaks only).</summary>
    public interface IRtfInterpreterListener
    {
        void BeginDocument();

        void InsertText(string text);

        void InsertBreak();

        void EndDocument();
    }

    /// <summary>The RTF source with what the interpreter made of it.</summary>
    internal sealed class RtfDocument : IRtfDocument
    {
        private static readonly Regex VersionPattern = new Regex(@"^\s*\{\\rtf(\d+)", RegexOptions.CultureInvariant);
        private string m_fragment;
        private string m_full;

        internal RtfDocument(string rtfText)
        {
            if (rtfText == null) throw new ArgumentNullException(nameof(rtfText));
            Match match = VersionPattern.Match(rtfText);
            if (!match.Success)
            {
                throw new RtfException("The text is not RTF: it does not start with {\\rtf");
            }
            RtfText = rtfText;
            RtfVersion = int.Parse(match.Groups[1].Value);
        }

        internal string RtfText { get; }

        public int RtfVersion { get; }

        /// <summary>The HTML of the document, as a fragment or as a full document (html/head/body), converted once by RtfPipe.</summary>
        internal string ToHtml(bool fullDocument)
        {
            if (fullDocument)
            {
                return m_full ?? (m_full = Convert(new RtfPipe.RtfHtmlSettings().WithFullDocument()));
            }
            return m_fragment ?? (m_fragment = Convert(new RtfPipe.RtfHtmlSettings()));
        }

        private string Convert(RtfPipe.RtfHtmlSettings settings)
        {
            try
            {
                using (StringReader reader = new StringReader(RtfText))
                {
                    return RtfPipe.Rtf.ToHtml(new RtfPipe.RtfSource(reader), settings);
                }
            }
            catch (Exception e) when (!(e is RtfException))
            {
                throw new RtfException("The RTF could not be converted: " + e.Message, e);
            }
        }
    }

    /// <summary>An RTF text that cannot be read.</summary>
    public class RtfException : Exception
    {
        public RtfException(string message) : base(message) { }

        public RtfException(string message, Exception inner) : base(message, inner) { }
    }
}

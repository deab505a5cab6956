// Stand-in for Itenso.Rtf (not available): RTF to HTML and plain text, implemented on RtfPipe.
using System;
using Itenso.Rtf.Interpreter;

namespace Itenso.Rtf.Support
{
    /// <summary>Builds and interprets RTF documents.</summary>
    public static class RtfInterpreterTool
    {
        /// <summary>Reads an RTF text. Throws RtfException when the text is not RTF.</summary>
        public static IRtfDocument BuildDoc(string rtfText)
        {
            return new RtfDocument(rtfText);
        }

        /// <summary>Reads an RTF text and reports its content to the listeners.</summary>
        public static void Interpret(string rtfText, params IRtfInterpreterListener[] listeners)
        {
            new RtfInterpreter(listeners).Interpret(BuildDoc(rtfText));
        }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    /// <summary>How much of an HTML page <see cref="RtfHtmlConverter"/> writes.</summary>
    public enum RtfHtmlConvertScope
    {
        /// <summary>A full page: html, head and body.</summary>
        All,

        /// <summary>Only the converted content, for embedding into another page.</summary>
        Content
    }

    public class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertScope ConvertScope { get; set; } = RtfHtmlConvertScope.All;
    }

    /// <summary>Converts an RTF document to HTML (RtfPipe does the conversion).</summary>
    public class RtfHtmlConverter
    {
        public RtfHtmlConverter(IRtfDocument rtfDocument) : this(rtfDocument, new RtfHtmlConvertSettings()) { }

        public RtfHtmlConverter(IRtfDocument rtfDocument, RtfHtmlConvertSettings settings)
        {
            if (rtfDocument == null) throw new ArgumentNullException(nameof(rtfDocument));
            if (!(rtfDocument is RtfDocument)) throw new ArgumentException("The document was not built by RtfInterpreterTool.", nameof(rtfDocument));
            RtfDocument = rtfDocument;
            Settings = settings ?? new RtfHtmlConvertSettings();
        }

        public IRtfDocument RtfDocument { get; }

        public RtfHtmlConvertSettings Settings { get; }

        /// <summary>The HTML of the document.</summary>
        public string Convert()
        {
            return ((RtfDocument)RtfDocument).ToHtml(Settings.ConvertScope == RtfHtmlConvertScope.All);
        }
    }
}

namespace Itenso.Rtf.Converter.Text
{
    using System.Text;

    /// <summary>Collects the plain text of an interpreted document; lines end with Environment.NewLine.</summary>
    public class RtfTextConverter : IRtfInterpreterListener
    {
        private readonly StringBuilder m_text = new StringBuilder();

        public string PlainText
        {
            get { return m_text.ToString(); }
        }

        public void BeginDocument()
        {
            m_text.Clear();
        }

        public void InsertText(string text)
        {
            m_text.Append(text);
        }

        public void InsertBreak()
        {
            m_text.Append(Environment.NewLine);
        }

        public void EndDocument()
        {
        }
    }
}

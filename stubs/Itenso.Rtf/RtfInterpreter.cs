// Stand-in for Itenso.Rtf (not available): RTF to HTML and plain text, implemented on RtfPipe.
// The interpreter turns the document (RtfPipe's HTML of it) into text runs and line breaks for its listeners.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Itenso.Rtf.Interpreter
{
    /// <summary>Interprets a document and reports its text to listeners.</summary>
    public class RtfInterpreter
    {
        private readonly List<IRtfInterpreterListener> m_listeners = new List<IRtfInterpreterListener>();

        public RtfInterpreter(params IRtfInterpreterListener[] listeners)
        {
            if (listeners != null)
            {
                foreach (IRtfInterpreterListener listener in listeners)
                {
                    AddInterpreterListener(listener);
                }
            }
        }

        public void AddInterpreterListener(IRtfInterpreterListener listener)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            m_listeners.Add(listener);
        }

        /// <summary>Reports the document's lines: BeginDocument, then text and a break per line, then EndDocument.</summary>
        public void Interpret(IRtfDocument document)
        {
            RtfDocument rtf = document as RtfDocument;
            if (rtf == null) throw new ArgumentException("The document was not built by RtfInterpreterTool.", nameof(document));
            string text = HtmlText.FromHtml(rtf.ToHtml(false));
            foreach (IRtfInterpreterListener listener in m_listeners) listener.BeginDocument();
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                foreach (IRtfInterpreterListener listener in m_listeners)
                {
                    if (lines[i].Length > 0) listener.InsertText(lines[i]);
                    if (i < lines.Length - 1) listener.InsertBreak();
                }
            }
            foreach (IRtfInterpreterListener listener in m_listeners) listener.EndDocument();
        }
    }

    /// <summary>The text of an HTML fragment: block ends and &lt;br&gt; become line breaks, table cells tabs, entities are decoded.</summary>
    internal static class HtmlText
    {
        private static readonly Regex Skipped = new Regex(@"<(style|script|head|title)\b[^>]*>.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        private static readonly Regex Tag = new Regex(@"<(/?)([a-zA-Z][a-zA-Z0-9]*)\b[^>]*?(/?)>", RegexOptions.CultureInvariant);
        private static readonly Regex Comment = new Regex(@"<!--.*?-->", RegexOptions.Singleline | RegexOptions.CultureInvariant);
        private static readonly HashSet<string> Blocks = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "p", "div", "li", "tr", "h1", "h2", "h3", "h4", "h5", "h6", "table", "ul", "ol", "blockquote", "pre"
        };

        internal static string FromHtml(string html)
        {
            if (string.IsNullOrEmpty(html)) return string.Empty;
            string body = Comment.Replace(html, string.Empty);
            body = Skipped.Replace(body, string.Empty);
            body = body.Replace("\r\n", "\n").Replace('\r', '\n');
            StringBuilder text = new StringBuilder(body.Length);
            int position = 0;
            foreach (Match tag in Tag.Matches(body))
            {
                text.Append(body, position, tag.Index - position);
                position = tag.Index + tag.Length;
                string name = tag.Groups[2].Value;
                bool closing = tag.Groups[1].Value == "/";
                if (name.Equals("br", StringComparison.OrdinalIgnoreCase))
                {
                    text.Append('\n');
                }
                else if (closing && Blocks.Contains(name))
                {
                    AppendLineEnd(text);
                }
                else if (!closing && (name.Equals("td", StringComparison.OrdinalIgnoreCase) || name.Equals("th", StringComparison.OrdinalIgnoreCase)))
                {
                    if (text.Length > 0 && text[text.Length - 1] != '\n') text.Append('\t');
                }
            }
            text.Append(body, position, body.Length - position);
            string decoded = WebUtility.HtmlDecode(text.ToString()).Replace('\u00A0', ' ');
            return decoded.TrimEnd('\n');
        }

        private static void AppendLineEnd(StringBuilder text)
        {
            if (text.Length > 0 && text[text.Length - 1] != '\n') text.Append('\n');
        }
    }
}

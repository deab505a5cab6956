// Stand-in for Outlook Redemption (COM, not available): keeps the PST store as a folder tree of .msg files written with MsgKit;
// no PST format is written. The filter of RDOItems.Restrict (the Jet-style subset that PSTWriter's RedemptionWriter uses:
// "ReceivedTime = 'yyyy-MM-dd HH:mm:ss'"), evaluated on the items' properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Redemption.Storage
{
    internal abstract class RestrictFilter
    {
        internal abstract bool Matches(RDOMail item);

        internal static RestrictFilter Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) throw new ArgumentException("The filter is empty.");
            Parser parser = new Parser(Tokenize(text));
            RestrictFilter filter = parser.ParseOr();
            if (!parser.AtEnd) throw new ArgumentException("Unexpected text in the filter: " + text);
            return filter;
        }

        private enum TokenKind { Name, Value, Operator, Open, Close, And, Or, Not }

        private sealed class Token
        {
            internal TokenKind Kind;
            internal string Text;
        }

        private static List<Token> Tokenize(string text)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '(') { tokens.Add(new Token { Kind = TokenKind.Open }); i++; continue; }
                if (c == ')') { tokens.Add(new Token { Kind = TokenKind.Close }); i++; continue; }
                if (c == '[')
                {
                    int end = text.IndexOf(']', i + 1);
                    if (end < 0) throw new ArgumentException("Missing ']' in the filter: " + text);
                    tokens.Add(new Token { Kind = TokenKind.Name, Text = text.Substring(i + 1, end - i - 1) });
                    i = end + 1;
                    continue;
                }
                if (c == '\'')
                {
                    StringBuilder value = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= text.Length) throw new ArgumentException("Missing closing quote in the filter: " + text);
                        if (text[i] == '\'')
                        {
                            if (i + 1 < text.Length && text[i + 1] == '\'') { value.Append('\''); i += 2; continue; }
                            i++;
                            break;
                        }
                        value.Append(text[i++]);
                    }
                    tokens.Add(new Token { Kind = TokenKind.Value, Text = value.ToString() });
                    continue;
                }
                if (c == '=' || c == '<' || c == '>')
                {
                    string op = c.ToString();
                    if (i + 1 < text.Length && (text[i + 1] == '=' || (c == '<' && text[i + 1] == '>'))) op += text[i + 1];
                    tokens.Add(new Token { Kind = TokenKind.Operator, Text = op });
                    i += op.Length;
                    continue;
                }
                int start = i;
                while (i < text.Length && !char.IsWhiteSpace(text[i]) && "()[]'=<>".IndexOf(text[i]) < 0) i++;
                string word = text.Substring(start, i - start);
                switch (word.ToUpperInvariant())
                {
                    case "AND": tokens.Add(new Token { Kind = TokenKind.And }); break;
                    case "OR": tokens.Add(new Token { Kind = TokenKind.Or }); break;
                    case "NOT": tokens.Add(new Token { Kind = TokenKind.Not }); break;
                    default:
                        bool isValue = word.Length > 0 && (char.IsDigit(word[0]) || word[0] == '-' || word.Equals("true", StringComparison.OrdinalIgnoreCase) || word.Equals("false", StringComparison.OrdinalIgnoreCase));
                        tokens.Add(new Token { Kind = isValue ? TokenKind.Value : TokenKind.Name, Text = word });
                        break;
                }
            }
            return tokens;
        }

        private sealed class Parser
        {
            private readonly List<Token> m_tokens;
            private int m_position;

            internal Parser(List<Token> tokens)
            {
                m_tokens = tokens;
            }

            internal bool AtEnd
            {
                get { return m_position >= m_tokens.Count; }
            }

            internal RestrictFilter ParseOr()
            {
                RestrictFilter left = ParseAnd();
                while (Peek(TokenKind.Or))
                {
                    m_position++;
                    left = new Logical(left, ParseAnd(), false);
                }
                return left;
            }

            private RestrictFilter ParseAnd()
            {
                RestrictFilter left = ParseUnary();
                while (Peek(TokenKind.And))
                {
                    m_position++;
                    left = new Logical(left, ParseUnary(), true);
                }
                return left;
            }

            private RestrictFilter ParseUnary()
            {
                if (Peek(TokenKind.Not))
                {
                    m_position++;
                    return new Negation(ParseUnary());
                }
                if (Peek(TokenKind.Open))
                {
                    m_position++;
                    RestrictFilter inner = ParseOr();
                    Expect(TokenKind.Close);
                    return inner;
                }
                string name = Expect(TokenKind.Name).Text;
                string op = Expect(TokenKind.Operator).Text;
                string value = Expect(TokenKind.Value).Text;
                return new Comparison(name, op, value);
            }

            private bool Peek(TokenKind kind)
            {
                return m_position < m_tokens.Count && m_tokens[m_position].Kind == kind;
            }

            private Token Expect(TokenKind kind)
            {
                if (!Peek(kind)) throw new ArgumentException("The filter is not understood: " + kind + " expected.");
                return m_tokens[m_position++];
            }
        }

        private sealed class Logical : RestrictFilter
        {
            private readonly RestrictFilter m_left, m_right;
            private readonly bool m_and;

            internal Logical(RestrictFilter left, RestrictFilter right, bool and)
            {
                m_left = left;
                m_right = right;
                m_and = and;
            }

            internal override bool Matches(RDOMail item)
            {
                return m_and ? m_left.Matches(item) && m_right.Matches(item) : m_left.Matches(item) || m_right.Matches(item);
            }
        }

        private sealed class Negation : RestrictFilter
        {
            private readonly RestrictFilter m_inner;

            internal Negation(RestrictFilter inner)
            {
                m_inner = inner;
            }

            internal override bool Matches(RDOMail item)
            {
                return !m_inner.Matches(item);
            }
        }

        private sealed class Comparison : RestrictFilter
        {
            private readonly PropertyInfo m_property;
            private readonly string m_operator;
            private readonly string m_value;

            internal Comparison(string name, string op, string value)
            {
                m_property = typeof(RDOMail).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (m_property == null || !m_property.CanRead) throw new ArgumentException("Unknown property in the filter: " + name);
                m_operator = op;
                m_value = value;
            }

            internal override bool Matches(RDOMail item)
            {
                object actual = m_property.GetValue(item, null);
                int order;
                if (actual is DateTime)
                {
                    DateTime wanted;
                    if (!DateTime.TryParse(m_value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out wanted)
                        && !DateTime.TryParse(m_value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out wanted))
                    {
                        throw new ArgumentException("Not a date in the filter: " + m_value);
                    }
                    order = ToMinute((DateTime)actual).CompareTo(ToMinute(wanted));
                }
                else if (actual is bool)
                {
                    bool wanted = m_value == "1" || m_value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    order = ((bool)actual).CompareTo(wanted);
                }
                else if (actual is Enum || actual is int || actual is long || actual is short || actual is double)
                {
                    double wanted;
                    if (!double.TryParse(m_value, NumberStyles.Float, CultureInfo.InvariantCulture, out wanted))
                    {
                        throw new ArgumentException("Not a number in the filter: " + m_value);
                    }
                    order = Convert.ToDouble(actual, CultureInfo.InvariantCulture).CompareTo(wanted);
                }
                else
                {
                    order = string.Compare(Convert.ToString(actual, CultureInfo.InvariantCulture) ?? string.Empty, m_value, StringComparison.OrdinalIgnoreCase);
                }
                switch (m_operator)
                {
                    case "=": return order == 0;
                    case "<>": return order != 0;
                    case "<": return order < 0;
                    case ">": return order > 0;
                    case "<=": return order <= 0;
                    case ">=": return order >= 0;
                    default: throw new ArgumentException("Unknown operator in the filter: " + m_operator);
                }
            }

            private static DateTime ToMinute(DateTime value)
            {
                DateTime local = value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value;
                return new DateTime(local.Year, local.Month, local.Day, local.Hour, local.Minute, 0);
            }
        }
    }
}

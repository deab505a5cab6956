// Stand-in for Google's servers (Gmail IMAP and the Google APIs the program calls); not Google's code.
// This file: plain HTTP on loopback with the OAuth token endpoint ("token"), Gmail v1, Drive v2, Admin Directory v1
// and the internet-check page "/"; Calendar v3 and the contacts feed are in Feeds.cs. Every API request needs
// "Authorization: Bearer <token>" from the token endpoint; the token tells whose data ("me", "default") is meant.

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using MimeKit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GoogleServer
{
    internal sealed class HttpRequest
    {
        internal string Method, RawPath, Host;
        internal string[] Path;
        internal Dictionary<string, List<string>> Query = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        internal Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal byte[] Body = new byte[0];
        internal string User; // whose token came with the request

        internal string Q(string name)
        {
            List<string> v;
            return Query.TryGetValue(name, out v) ? v[0] : null;
        }

        internal int Int(string name, int fallback, int max)
        {
            int n;
            return int.TryParse(Q(name), out n) && n > 0 ? Math.Min(n, max) : fallback;
        }

        internal string Root { get { return "http://" + (Host ?? "127.0.0.1") + "/"; } }

        internal static Dictionary<string, List<string>> ParseForm(string text)
        {
            Dictionary<string, List<string>> form = new Dictionary<string, List<string>>(StringComparer.Ordinal);
            foreach (string pair in (text ?? "").Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = Unescape(eq < 0 ? pair : pair.Substring(0, eq)), v = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
                if (!form.ContainsKey(k)) form[k] = new List<string>();
                form[k].Add(v);
            }
            return form;
        }

        private static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }

    internal sealed class HttpResponse
    {
        internal int Status = 200;
        internal string ContentType = "application/json; charset=UTF-8";
        internal byte[] Body = new byte[0];
        internal Dictionary<string, string> Headers = new Dictionary<string, string>();

        internal static HttpResponse Json(JToken json, int status = 200)
        {
            return new HttpResponse { Status = status, Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.Indented)) };
        }

        internal static HttpResponse Text(int status, string text, string type = "text/plain; charset=UTF-8")
        {
            return new HttpResponse { Status = status, ContentType = type, Body = Encoding.UTF8.GetBytes(text) };
        }

        /// <summary>A Google API error in Google's JSON shape.</summary>
        internal static HttpResponse Error(int code, string message, string reason, string status)
        {
            return Json(new JObject
            {
                ["error"] = new JObject
                {
                    ["code"] = code,
                    ["message"] = message,
                    ["errors"] = new JArray(new JObject { ["message"] = message, ["domain"] = "global", ["reason"] = reason }),
                    ["status"] = status,
                },
            }, code);
        }

        internal static HttpResponse NotFound() { return Error(404, "Requested entity was not found.", "notFound", "NOT_FOUND"); }
    }

    /// <summary>One HTTP connection (keep-alive, one thread).</summary>
    internal sealed partial class HttpServer
    {
        private static readonly ConcurrentDictionary<string, Tuple<string, DateTime>> s_tokens = new ConcurrentDictionary<string, Tuple<string, DateTime>>();
        private const int TokenSeconds = 3599;

        private readonly DataStore m_store;
        private readonly TcpClient m_client;

        internal HttpServer(DataStore store, TcpClient client)
        {
            m_store = store;
            m_client = client;
        }

        internal void Run()
        {
            m_client.ReceiveTimeout = 5 * 60 * 1000;
            NetworkStream net = m_client.GetStream();
            LineReader input = new LineReader(net);
            while (true)
            {
                HttpRequest req = Read(input, net);
                if (req == null) return;
                HttpResponse resp;
                try { resp = Dispatch(req); }
                catch (Exception ex)
                {
                    Program.Log("HTTP " + req.Method + " " + req.RawPath + " failed: " + ex);
                    resp = HttpResponse.Error(500, "Backend Error", "backendError", "INTERNAL");
                }
                Program.Log("HTTP " + req.Method + " " + req.RawPath + " -> " + resp.Status + (req.User != null ? " (" + req.User + ")" : ""));
                string connection;
                bool close = req.Headers.TryGetValue("Connection", out connection) && connection.Equals("close", StringComparison.OrdinalIgnoreCase);
                StringBuilder head = new StringBuilder();
                head.Append("HTTP/1.1 ").Append(resp.Status).Append(' ').Append(Reason(resp.Status)).Append("\r\n");
                head.Append("Content-Type: ").Append(resp.ContentType).Append("\r\n");
                head.Append("Content-Length: ").Append(resp.Body.Length).Append("\r\n");
                head.Append("Date: ").Append(DateTime.UtcNow.ToString("r")).Append("\r\n");
                foreach (KeyValuePair<string, string> h in resp.Headers) head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
                head.Append(close ? "Connection: close\r\n\r\n" : "\r\n");
                byte[] h2 = Encoding.ASCII.GetBytes(head.ToString());
                net.Write(h2, 0, h2.Length);
                if (req.Method != "HEAD") net.Write(resp.Body, 0, resp.Body.Length);
                net.Flush();
                if (close) return;
            }
        }

        private static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 206: return "Partial Content";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 416: return "Requested Range Not Satisfiable";
                default: return "Internal Server Error";
            }
        }

        private static HttpRequest Read(LineReader input, NetworkStream net)
        {
            string first = input.ReadLine();
            while (first != null && first.Length == 0) first = input.ReadLine();
            if (first == null) return null;
            string[] parts = first.Split(' ');
            if (parts.Length < 2) return null;
            HttpRequest req = new HttpRequest { Method = parts[0].ToUpperInvariant(), RawPath = parts[1] };
            for (string line = input.ReadLine(); !string.IsNullOrEmpty(line); line = input.ReadLine())
            {
                int colon = line.IndexOf(':');
                if (colon > 0) req.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string value;
            req.Headers.TryGetValue("Host", out req.Host);
            if (req.Headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                net.Write(cont, 0, cont.Length);
            }
            if (req.Headers.TryGetValue("Content-Length", out value)) req.Body = input.ReadBytes(int.Parse(value));
            else if (req.Headers.TryGetValue("Transfer-Encoding", out value) && value.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                MemoryStream body = new MemoryStream();
                for (int n = Convert.ToInt32(input.ReadLine().Split(';')[0].Trim(), 16); n > 0; n = Convert.ToInt32(input.ReadLine().Split(';')[0].Trim(), 16))
                {
                    byte[] chunk = input.ReadBytes(n);
                    body.Write(chunk, 0, n);
                    input.ReadLine();
                }
                while (!string.IsNullOrEmpty(input.ReadLine())) { }
                req.Body = body.ToArray();
            }
            string target = req.RawPath;
            if (target.StartsWith("http://") || target.StartsWith("https://")) target = new Uri(target).PathAndQuery;
            int q = target.IndexOf('?');
            if (q >= 0) req.Query = HttpRequest.ParseForm(target.Substring(q + 1));
            req.Path = (q >= 0 ? target.Substring(0, q) : target).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            return req;
        }

        private static bool At(HttpRequest r, params string[] prefix)
        {
            return r.Path.Length >= prefix.Length && prefix.Select((p, i) => p == "*" || p == r.Path[i]).All(b => b);
        }

        private HttpResponse Dispatch(HttpRequest r)
        {
            if (r.Path.Length == 0)
                return HttpResponse.Text(200, "<!doctype html><title>Google</title><p>Stand-in for Google's servers.</p>", "text/html; charset=UTF-8");
            if (r.Path[r.Path.Length - 1] == "token" && (r.Path.Length == 1 || At(r, "o", "oauth2", "token") || At(r, "oauth2", "v4", "token")))
                return r.Method == "POST" ? Token(r) : HttpResponse.Text(405, "POST only");

            string header, token = r.Q("access_token");
            if (r.Headers.TryGetValue("Authorization", out header) && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                token = header.Substring(7).Trim();
            Tuple<string, DateTime> issued;
            if (token == null || !s_tokens.TryGetValue(token, out issued) || issued.Item2 < DateTime.UtcNow)
            {
                HttpResponse denied = At(r, "m8")
                    ? HttpResponse.Text(401, "<HTML><HEAD><TITLE>Token invalid</TITLE></HEAD><BODY><H1>Token invalid</H1></BODY></HTML>", "text/html; charset=UTF-8")
                    : HttpResponse.Error(401, "Request had invalid authentication credentials. Expected OAuth 2 access token, login cookie or other valid authentication credential.",
                        "authError", "UNAUTHENTICATED");
                denied.Headers["WWW-Authenticate"] = "Bearer realm=\"https://accounts.google.com/\", error=\"invalid_token\"";
                return denied;
            }
            r.User = issued.Item1;
            // Only GET and HEAD get past this check, so every write to an API path (POST, PUT,
            // PATCH, DELETE) is answered 405 here, while the real Google APIs accept writes such
            // as sending or modifying Gmail messages and uploading Drive files.
            if (r.Method != "GET" && r.Method != "HEAD") return HttpResponse.Error(405, "Method not allowed.", "methodNotAllowed", "INVALID_ARGUMENT");

            if (At(r, "gmail", "v1", "users", "*")) return Gmail(r);
            if (At(r, "calendar", "v3")) return Calendar(r);
            if (At(r, "drive", "v2", "files")) return Drive(r);
            if (At(r, "admin", "directory", "v1", "users")) return Directory(r);
            if (At(r, "m8", "feeds")) return Contacts(r);
            return HttpResponse.NotFound();
        }

        // ---- OAuth 2 token endpoint ----

        /// <summary>
        /// Issues an access token for a well-formed request: a service account's signed JWT (the user is its "sub", else
        /// its "iss"; the signature is not checked), or a refresh token that ends with the user's e-mail address.
        /// </summary>
        private HttpResponse Token(HttpRequest r)
        {
            Dictionary<string, List<string>> form = HttpRequest.ParseForm(Encoding.UTF8.GetString(r.Body));
            Func<string, string> f = k => form.ContainsKey(k) ? form[k][0] : null;
            string grant = f("grant_type"), user = null, scope = f("scope");
            Func<string, HttpResponse> refuse = text => HttpResponse.Json(new JObject { ["error"] = "invalid_grant", ["error_description"] = text }, 400);
            if (grant == "urn:ietf:params:oauth:grant-type:jwt-bearer")
            {
                string[] jwt = (f("assertion") ?? "").Split('.');
                if (jwt.Length != 3) return refuse("Invalid JWT: Token must be a short-lived token and in a reasonable timeframe");
                JObject claims;
                try
                {
                    string b64 = jwt[1].Replace('-', '+').Replace('_', '/');
                    claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='))));
                }
                catch (Exception) { return refuse("Invalid JWT Signature."); }
                user = (string)claims["sub"] ?? (string)claims["iss"];
                scope = (string)claims["scope"] ?? scope;
                if (string.IsNullOrEmpty(user)) return refuse("Invalid email or User ID");
            }
            else if (grant == "refresh_token")
            {
                string refresh = f("refresh_token") ?? "";
                Account a = m_store.Accounts().Where(x => refresh.EndsWith(x.Email, StringComparison.OrdinalIgnoreCase)).OrderByDescending(x => x.Email.Length).FirstOrDefault();
                if (a == null) return refuse("Token has been expired or revoked.");
                user = a.Email;
            }
            else
            {
                return HttpResponse.Json(new JObject { ["error"] = "unsupported_grant_type", ["error_description"] = "Invalid grant_type: " + grant }, 400);
            }
            string token = "ya29.stand-in." + Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            s_tokens[token] = Tuple.Create(user, DateTime.UtcNow.AddSeconds(TokenSeconds));
            Program.Log("token issued for " + user + " (" + grant + ")");
            JObject answer = new JObject { ["access_token"] = token, ["expires_in"] = TokenSeconds, ["token_type"] = "Bearer" };
            if (!string.IsNullOrEmpty(scope)) answer["scope"] = scope;
            return HttpResponse.Json(answer);
        }

        /// <summary>The account a path's user key means: "me"/"default" or the token's own user; null with the reply otherwise.</summary>
        private Account UserOf(HttpRequest r, string key, out HttpResponse refused)
        {
            refused = null;
            string who = key == "me" || key == "default" || string.Equals(key, r.User, StringComparison.OrdinalIgnoreCase) ? r.User : null;
            if (who == null)
            {
                refused = HttpResponse.Error(403, "Delegation denied for " + r.User, "forbidden", "PERMISSION_DENIED");
                return null;
            }
            Account a = m_store.Find(who);
            if (a == null) refused = HttpResponse.Error(400, "Mail service not enabled", "failedPrecondition", "FAILED_PRECONDITION");
            return a;
        }

        // ---- Gmail v1 ----

        /// <summary>A message as the API sees it: one per Message-ID, with a label per folder that holds a copy.</summary>
        private sealed class ApiMessage
        {
            internal string Id, ThreadId;
            internal Msg First;
            internal readonly List<string> Folders = new List<string>();
            internal readonly SortedSet<string> Labels = new SortedSet<string>(StringComparer.Ordinal);
        }

        private static string LabelOf(string folder)
        {
            string system;
            if (DataStore.SystemFolders.TryGetValue(folder, out system)) return system;
            return "Label_" + Util.Number(folder);
        }

        private List<ApiMessage> Messages(Account a)
        {
            Dictionary<string, ApiMessage> byId = new Dictionary<string, ApiMessage>();
            foreach (MailFolder f in m_store.MailFolders(a))
            {
                List<Msg> msgs;
                lock (f) msgs = f.Msgs.ToList();
                foreach (Msg m in msgs)
                {
                    string id = Util.Hex(m.MessageId, 16);
                    ApiMessage api;
                    if (!byId.TryGetValue(id, out api)) byId[id] = api = new ApiMessage { Id = id, ThreadId = Util.Hex(m.ThreadKey, 16), First = m };
                    api.Folders.Add(f.Name);
                    string label = LabelOf(f.Name);
                    if (label != null) api.Labels.Add(label);
                    lock (f)
                    {
                        if (!m.Seen) api.Labels.Add("UNREAD");
                        if (m.Flags.Contains(@"\Flagged")) api.Labels.Add("STARRED");
                    }
                }
            }
            return byId.Values.OrderByDescending(m => m.First.Date).ThenBy(m => m.Id, StringComparer.Ordinal).ToList();
        }

        private JArray LabelList(Account a)
        {
            JArray labels = new JArray();
            foreach (string id in new[] { "INBOX", "SENT", "DRAFT", "SPAM", "TRASH", "IMPORTANT", "STARRED", "UNREAD" })
            {
                JObject l = new JObject { ["id"] = id, ["name"] = id, ["type"] = "system" };
                if (id == "INBOX" || id == "SENT" || id == "DRAFT") { l["messageListVisibility"] = "hide"; l["labelListVisibility"] = "labelShow"; }
                labels.Add(l);
            }
            foreach (string folder in m_store.FolderNames(a).Where(n => n != "[Gmail]" && !DataStore.SystemFolders.ContainsKey(n)))
            {
                labels.Add(new JObject
                {
                    ["id"] = LabelOf(folder), ["name"] = folder, ["messageListVisibility"] = "show",
                    ["labelListVisibility"] = "labelShow", ["type"] = "user",
                });
            }
            return labels;
        }

        private HttpResponse Gmail(HttpRequest r)
        {
            HttpResponse refused;
            Account a = UserOf(r, r.Path[3], out refused);
            if (a == null) return refused;
            string[] p = r.Path.Skip(4).ToArray();
            if (p.Length == 1 && p[0] == "profile")
            {
                List<ApiMessage> all = Messages(a);
                // The historyId here and in MessageJson is always the fixed "1", whereas Gmail
                // returns history ids that grow as the mailbox changes.
                return HttpResponse.Json(new JObject
                {
                    ["emailAddress"] = a.Email, ["messagesTotal"] = all.Count,
                    ["threadsTotal"] = all.Select(m => m.ThreadId).Distinct().Count(), ["historyId"] = "1",
                });
            }
            if (p.Length >= 1 && p[0] == "labels")
            {
                JArray labels = LabelList(a);
                if (p.Length == 1) return HttpResponse.Json(new JObject { ["labels"] = labels });
                JObject label = labels.OfType<JObject>().FirstOrDefault(l => (string)l["id"] == p[1]);
                if (label == null) return HttpResponse.NotFound();
                List<ApiMessage> with = Messages(a).Where(m => m.Labels.Contains(p[1])).ToList();
                label["messagesTotal"] = with.Count;
                label["messagesUnread"] = with.Count(m => m.Labels.Contains("UNREAD"));
                label["threadsTotal"] = with.Select(m => m.ThreadId).Distinct().Count();
                label["threadsUnread"] = with.Where(m => m.Labels.Contains("UNREAD")).Select(m => m.ThreadId).Distinct().Count();
                return HttpResponse.Json(label);
            }
            if (p.Length == 1 && p[0] == "messages") return MessageList(r, a);
            if (p.Length >= 2 && p[0] == "messages")
            {
                ApiMessage m = Messages(a).FirstOrDefault(x => x.Id == p[1]);
                if (m == null) return HttpResponse.NotFound();
                MimeMessage mime = MimeMessage.Load(new MemoryStream(m.First.Bytes()));
                if (p.Length == 4 && p[2] == "attachments")
                {
                    MimeEntity part = Parts(mime.Body, "0").Where(x => "part" + x.Item1 == p[3]).Select(x => x.Item2).FirstOrDefault();
                    if (part == null) return HttpResponse.NotFound();
                    byte[] content = Content(part);
                    return HttpResponse.Json(new JObject { ["size"] = content.Length, ["data"] = Util.Base64Url(content) });
                }
                if (p.Length != 2) return HttpResponse.NotFound();
                return HttpResponse.Json(MessageJson(m, mime, r.Q("format") ?? "full", r.Query.ContainsKey("metadataHeaders") ? r.Query["metadataHeaders"] : null));
            }
            return HttpResponse.NotFound();
        }

        private HttpResponse MessageList(HttpRequest r, Account a)
        {
            string q = r.Q("q") ?? "";
            List<string> labelIds = r.Query.ContainsKey("labelIds") ? r.Query["labelIds"] : new List<string>();
            bool spamTrash = string.Equals(r.Q("includeSpamTrash"), "true", StringComparison.OrdinalIgnoreCase)
                || labelIds.Contains("SPAM") || labelIds.Contains("TRASH")
                || System.Text.RegularExpressions.Regex.IsMatch(q, @"\b(in|label):""?(spam|trash|anywhere|\[gmail\]/(spam|trash))", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            List<ApiMessage> hits = Messages(a).Where(m => labelIds.All(l => m.Labels.Contains(l))
                && (spamTrash || !(m.Labels.Contains("SPAM") || m.Labels.Contains("TRASH")))
                && SearchTerms(q).All(t => MatchesTerm(m, t))).ToList();
            int start = r.Int("pageToken", 0, int.MaxValue), size = r.Int("maxResults", 100, 500);
            JObject answer = new JObject();
            List<ApiMessage> page = hits.Skip(start).Take(size).ToList();
            if (page.Count > 0) answer["messages"] = new JArray(page.Select(m => new JObject { ["id"] = m.Id, ["threadId"] = m.ThreadId }));
            if (start + size < hits.Count) answer["nextPageToken"] = (start + size).ToString(CultureInfo.InvariantCulture);
            answer["resultSizeEstimate"] = hits.Count;
            return HttpResponse.Json(answer);
        }

        /// <summary>Gmail search terms: key:value, key:"quoted value", bare words; a leading "-" negates.</summary>
        private static List<string> SearchTerms(string q)
        {
            return System.Text.RegularExpressions.Regex.Matches(q, @"-?[^\s:""]+:""[^""]*""|-?""[^""]*""|\S+").Cast<System.Text.RegularExpressions.Match>()
                .Select(m => m.Value).Where(t => !t.Equals("AND", StringComparison.Ordinal)).ToList();
        }

        private static string Norm(string s)
        {
            return System.Text.RegularExpressions.Regex.Replace((s ?? "").ToLowerInvariant(), @"[\s/_-]+", "-");
        }

        private static bool MatchesTerm(ApiMessage m, string term)
        {
            bool negate = term.StartsWith("-");
            if (negate) term = term.Substring(1);
            int colon = term.IndexOf(':');
            string key = colon > 0 ? term.Substring(0, colon).ToLowerInvariant() : "", value = (colon > 0 ? term.Substring(colon + 1) : term).Trim('"');
            bool hit;
            switch (key)
            {
                case "after": case "newer": case "before": case "older":
                    DateTime d;
                    long epoch;
                    if (long.TryParse(value, out epoch)) d = DateTimeOffset.FromUnixTimeSeconds(epoch).UtcDateTime.Date;
                    else if (!DateTime.TryParseExact(value, new[] { "yyyy/M/d", "yyyy/MM/dd", "yyyy-M-d", "M/d/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return true;
                    hit = key == "after" || key == "newer" ? m.First.Date.Date >= d : m.First.Date.Date < d;
                    break;
                case "label": case "in":
                    string v = Norm(value);
                    Dictionary<string, string> alias = new Dictionary<string, string>
                    {
                        { "sent", "SENT" }, { "sent-mail", "SENT" }, { "draft", "DRAFT" }, { "drafts", "DRAFT" }, { "spam", "SPAM" }, { "trash", "TRASH" }, { "bin", "TRASH" },
                        { "starred", "STARRED" }, { "important", "IMPORTANT" }, { "unread", "UNREAD" }, { "inbox", "INBOX" },
                    };
                    hit = v == "anywhere" || v == "all" || v == "all-mail" || m.Labels.Any(l => Norm(l) == v || (alias.ContainsKey(v) && alias[v] == l))
                        || m.Folders.Any(f => Norm(f) == v || Norm(f.Replace("[Gmail]/", "")) == v);
                    break;
                case "is":
                    string flag = value.ToLowerInvariant();
                    hit = flag == "read" ? !m.Labels.Contains("UNREAD") : m.Labels.Contains(flag.ToUpperInvariant());
                    break;
                case "from": case "to": case "cc": case "subject":
                    hit = HeaderContains(m.First, key, value);
                    break;
                default:
                    hit = Util.Latin1.GetString(m.First.Bytes()).IndexOf(colon > 0 ? term.Trim('"') : value, StringComparison.OrdinalIgnoreCase) >= 0;
                    break;
            }
            return hit != negate;
        }

        private static bool HeaderContains(Msg m, string field, string text)
        {
            HeaderList headers = HeaderList.Load(new MemoryStream(m.Bytes()));
            return headers.Where(h => h.Field.Equals(field, StringComparison.OrdinalIgnoreCase)).Any(h => h.Value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static JObject MessageJson(ApiMessage m, MimeMessage mime, string format, List<string> metadataHeaders)
        {
            byte[] raw = m.First.Bytes();
            string text = mime.TextBody ?? "";
            text = System.Text.RegularExpressions.Regex.Replace(text, @"\s+", " ").Trim();
            JObject json = new JObject
            {
                ["id"] = m.Id, ["threadId"] = m.ThreadId, ["labelIds"] = new JArray(m.Labels),
                ["snippet"] = text.Length > 120 ? text.Substring(0, 120) : text, ["sizeEstimate"] = raw.Length, ["historyId"] = "1",
                ["internalDate"] = m.First.Date.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture),
            };
            switch (format)
            {
                case "raw":
                    json["raw"] = Util.Base64Url(raw);
                    break;
                case "metadata":
                    json["payload"] = new JObject
                    {
                        ["mimeType"] = mime.Body != null ? mime.Body.ContentType.MimeType : "text/plain",
                        ["headers"] = Headers(mime.Headers.Where(h => metadataHeaders == null || metadataHeaders.Any(n => n.Equals(h.Field, StringComparison.OrdinalIgnoreCase)))),
                    };
                    break;
                case "full":
                    JObject payload = Payload(mime.Body, "", "0");
                    payload["headers"] = Headers(mime.Headers);
                    json["payload"] = payload;
                    break;
            }
            return json;
        }

        private static JArray Headers(IEnumerable<Header> headers)
        {
            return new JArray(headers.Select(h => new JObject { ["name"] = h.Field, ["value"] = h.Value }));
        }

        /// <summary>A MIME part as Gmail's MessagePart: leaves carry their decoded data, or an attachmentId when they have a file name.</summary>
        private static JObject Payload(MimeEntity e, string partId, string path)
        {
            JObject part = new JObject
            {
                ["partId"] = partId, ["mimeType"] = e.ContentType.MimeType,
                ["filename"] = (e as MimePart)?.FileName ?? "", ["headers"] = Headers(e.Headers),
            };
            Multipart multi = e as Multipart;
            if (multi != null)
            {
                part["body"] = new JObject { ["size"] = 0 };
                part["parts"] = new JArray(multi.Select((child, i) => Payload(child, (partId == "" ? "" : partId + ".") + i, path + "." + i)));
                return part;
            }
            byte[] content = Content(e);
            JObject body = new JObject { ["size"] = content.Length };
            if (((string)part["filename"]).Length > 0) body["attachmentId"] = "part" + path;
            else body["data"] = Util.Base64Url(content);
            part["body"] = body;
            return part;
        }

        /// <summary>The leaves of a MIME tree with the path used in attachment ids ("0", "0.1", ...).</summary>
        private static IEnumerable<Tuple<string, MimeEntity>> Parts(MimeEntity e, string path)
        {
            Multipart multi = e as Multipart;
            if (multi == null) return new[] { Tuple.Create(path, e) };
            return multi.SelectMany((child, i) => Parts(child, path + "." + i));
        }

        private static byte[] Content(MimeEntity e)
        {
            MemoryStream ms = new MemoryStream();
            MimePart leaf = e as MimePart;
            if (leaf != null && leaf.Content != null) leaf.Content.DecodeTo(ms);
            else if (e is MessagePart) ((MessagePart)e).Message.WriteTo(ms);
            return ms.ToArray();
        }

        // ---- Drive v2 ----

        private sealed class DriveItem
        {
            internal string Id, Path, Rel, Parent;
            internal bool Folder;
        }

        private static List<DriveItem> DriveItems(Account a)
        {
            string root = a.Sub("drive");
            List<DriveItem> items = new List<DriveItem>();
            if (!System.IO.Directory.Exists(root)) return items;
            foreach (string path in System.IO.Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
            {
                string rel = path.Substring(root.Length + 1).Replace(System.IO.Path.DirectorySeparatorChar, '/');
                if (rel.Split('/').Any(x => x.StartsWith("."))) continue;
                string parentRel = rel.Contains("/") ? rel.Substring(0, rel.LastIndexOf('/')) : null;
                items.Add(new DriveItem
                {
                    Id = DriveId(a, rel), Path = path, Rel = rel, Folder = System.IO.Directory.Exists(path),
                    Parent = parentRel == null ? RootId(a) : DriveId(a, parentRel),
                });
            }
            return items;
        }

        private static string DriveId(Account a, string rel) { return "1" + Util.Hex(a.Email.ToLowerInvariant() + "/" + rel, 32); }
        private static string RootId(Account a) { return "0A" + Util.Hex(a.Email.ToLowerInvariant(), 20); }

        private static JObject DriveJson(HttpRequest r, Account a, DriveItem item)
        {
            DateTimeOffset modified = File.GetLastWriteTimeUtc(item.Path), created = File.GetCreationTimeUtc(item.Path);
            string title = System.IO.Path.GetFileName(item.Path);
            JObject json = new JObject
            {
                ["kind"] = "drive#file", ["id"] = item.Id, ["etag"] = "\"" + Util.Hex(item.Id + modified.Ticks, 20) + "\"",
                ["selfLink"] = r.Root + "drive/v2/files/" + item.Id, ["title"] = title,
                ["mimeType"] = item.Folder ? "application/vnd.google-apps.folder" : System.Web.MimeMapping.GetMimeMapping(title),
                ["labels"] = new JObject { ["starred"] = false, ["hidden"] = false, ["trashed"] = false, ["restricted"] = false, ["viewed"] = true },
                ["createdDate"] = Util.Rfc3339(created < modified ? created : modified), ["modifiedDate"] = Util.Rfc3339(modified),
                ["parents"] = new JArray(new JObject
                {
                    ["kind"] = "drive#parentReference", ["id"] = item.Parent, ["isRoot"] = item.Parent == RootId(a),
                }),
                ["ownerNames"] = new JArray(a.Email), ["editable"] = true, ["copyable"] = true, ["shared"] = false,
            };
            if (!item.Folder)
            {
                byte[] data = File.ReadAllBytes(item.Path);
                json["downloadUrl"] = r.Root + "drive/v2/files/" + item.Id + "?alt=media";
                json["originalFilename"] = title;
                json["fileExtension"] = System.IO.Path.GetExtension(title).TrimStart('.');
                json["fileSize"] = data.Length.ToString(CultureInfo.InvariantCulture);
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                    json["md5Checksum"] = string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
            }
            return json;
        }

        private HttpResponse Drive(HttpRequest r)
        {
            HttpResponse refused;
            Account a = UserOf(r, "me", out refused);
            if (a == null) return refused;
            List<DriveItem> items = DriveItems(a);
            if (r.Path.Length == 3)
            {
                // Drive v2 parameters such as q and orderBy are never read, so the list holds
                // every file and folder at every depth that has no name part starting with ".",
                // whereas Drive v2 filters the list by its q query.
                int start = r.Int("pageToken", 0, int.MaxValue), size = r.Int("maxResults", 100, 1000);
                JObject list = new JObject { ["kind"] = "drive#fileList", ["etag"] = "\"" + Util.Hex(a.Email + items.Count, 20) + "\"", ["selfLink"] = r.Root + "drive/v2/files" };
                if (start + size < items.Count)
                {
                    list["nextPageToken"] = (start + size).ToString(CultureInfo.InvariantCulture);
                    list["nextLink"] = r.Root + "drive/v2/files?pageToken=" + (start + size) + "&maxResults=" + size;
                }
                list["items"] = new JArray(items.Skip(start).Take(size).Select(i => DriveJson(r, a, i)));
                return HttpResponse.Json(list);
            }
            DriveItem item = items.FirstOrDefault(i => i.Id == r.Path[3]);
            if (r.Path.Length != 4 || item == null) return HttpResponse.Error(404, "File not found: " + r.Path[3], "notFound", "NOT_FOUND");
            if (r.Q("alt") != "media") return HttpResponse.Json(DriveJson(r, a, item));
            if (item.Folder) return HttpResponse.Error(403, "Only files with binary content can be downloaded.", "fileNotDownloadable", "PERMISSION_DENIED");
            return Download(r, File.ReadAllBytes(item.Path), System.Web.MimeMapping.GetMimeMapping(item.Path));
        }

        /// <summary>The file, or with "Range: bytes=a-b" (also a- and -n) that part as 206 Partial Content.</summary>
        private static HttpResponse Download(HttpRequest r, byte[] data, string type)
        {
            string range;
            HttpResponse resp = new HttpResponse { ContentType = type, Body = data };
            resp.Headers["Accept-Ranges"] = "bytes";
            if (!r.Headers.TryGetValue("Range", out range)) return resp;
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(range, @"^bytes=(\d*)-(\d*)$");
            if (!m.Success) return resp;
            long first, last;
            if (m.Groups[1].Value == "") { first = Math.Max(0, data.Length - long.Parse(m.Groups[2].Value)); last = data.Length - 1; }
            else { first = long.Parse(m.Groups[1].Value); last = m.Groups[2].Value == "" ? data.Length - 1 : Math.Min(long.Parse(m.Groups[2].Value), data.Length - 1); }
            resp.Status = 206;
            if (data.Length == 0)
            {
                // An empty file: the program asks for bytes=0-10000000 and waits for a 206.
                resp.Headers["Content-Range"] = "bytes */0";
                return resp;
            }
            if (first >= data.Length || first > last)
            {
                resp.Status = 416;
                resp.Body = new byte[0];
                resp.Headers["Content-Range"] = "bytes */" + data.Length;
                return resp;
            }
            resp.Body = new byte[last - first + 1];
            Buffer.BlockCopy(data, (int)first, resp.Body, 0, resp.Body.Length);
            resp.Headers["Content-Range"] = "bytes " + first + "-" + last + "/" + data.Length;
            return resp;
        }

        // ---- Admin Directory v1 ----

        private static JObject UserJson(Account a)
        {
            // The given and family names are made by splitting the address's local part on dots,
            // underscores and hyphens, and isAdmin, customerId and orgUnitPath are fixed values,
            // whereas the Directory API returns what is stored for the account.
            string local = a.Email.Substring(0, Math.Max(0, a.Email.IndexOf('@')));
            string[] names = local.Split('.', '_', '-');
            string given = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(names[0]);
            string family = names.Length > 1 ? CultureInfo.InvariantCulture.TextInfo.ToTitleCase(string.Join(" ", names.Skip(1))) : "";
            return new JObject
            {
                ["kind"] = "admin#directory#user", ["id"] = a.Id, ["etag"] = "\"" + Util.Hex(a.Email, 20) + "\"", ["primaryEmail"] = a.Email,
                ["name"] = new JObject { ["givenName"] = given, ["familyName"] = family, ["fullName"] = (given + " " + family).Trim() },
                ["isAdmin"] = false, ["isDelegatedAdmin"] = false, ["agreedToTerms"] = true, ["suspended"] = false, ["archived"] = false,
                ["emails"] = new JArray(new JObject { ["address"] = a.Email, ["primary"] = true }),
                ["customerId"] = "C0standin", ["orgUnitPath"] = "/", ["isMailboxSetup"] = true, ["includeInGlobalAddressList"] = true,
            };
        }

        private HttpResponse Directory(HttpRequest r)
        {
            // Any valid token may read every account here, whereas the Admin Directory API only
            // lets administrators read other users. When domain is missing, users.list returns all
            // accounts here, while the real API requires a customer or domain parameter.
            List<Account> accounts = m_store.Accounts();
            if (r.Path.Length == 5)
            {
                Account a = accounts.FirstOrDefault(x => string.Equals(x.Email, r.Path[4], StringComparison.OrdinalIgnoreCase) || x.Id == r.Path[4]);
                return a != null ? HttpResponse.Json(UserJson(a)) : HttpResponse.Error(404, "Resource Not Found: userKey", "notFound", "NOT_FOUND");
            }
            if (r.Path.Length != 4) return HttpResponse.NotFound();
            string domain = r.Q("domain");
            List<Account> hits = accounts.Where(x => domain == null || x.Email.EndsWith("@" + domain, StringComparison.OrdinalIgnoreCase)).ToList();
            int start = r.Int("pageToken", 0, int.MaxValue), size = r.Int("maxResults", 100, 500);
            JObject list = new JObject { ["kind"] = "admin#directory#users", ["etag"] = "\"" + Util.Hex(string.Join(",", hits.Select(x => x.Email)), 20) + "\"" };
            list["users"] = new JArray(hits.Skip(start).Take(size).Select(UserJson));
            if (start + size < hits.Count) list["nextPageToken"] = (start + size).ToString(CultureInfo.InvariantCulture);
            return HttpResponse.Json(list);
        }
    }
}

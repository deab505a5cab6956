// Stand-in for Google's GData .NET client (not available): only the members this project calls; reads the contacts Atom feed over HTTP.
//
// Google.GData.Client: request settings and credentials, the Atom feed/entry model, the feed query base,
// the service base (HTTP GET with Bearer or 2-legged OAuth 1.0 authorisation) and the paged Feed<T>.
// Callers: GMailDownloaderDataSource.Contacts.cs (CreateVCard), GMailDownloaderDataSource.cs (fields), OAuthWebMailReader Download.cs
// (contactDownload, downloaddocs), GoogleReader ProcessMailBox.cs (GetContactsServiceObject, GetContactsForUser).

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Google.GData.Client
{
    /// <summary>
    /// Settings for a <c>ContactsRequest</c>: application name plus the authorisation to send.
    /// A token (OAuth 2 access token) is sent as <c>Authorization: Bearer &lt;token&gt;</c>;
    /// the consumer key/secret form is sent as a 2-legged OAuth 1.0 (HMAC-SHA1) request for user@domain.
    /// </summary>
    public class RequestSettings
    {
        public RequestSettings(string applicationName)
        {
            Application = applicationName;
        }

        public RequestSettings(string applicationName, string authSubToken)
            : this(applicationName)
        {
            Token = authSubToken;
        }

        public RequestSettings(string applicationName, GDataCredentials credentials)
            : this(applicationName)
        {
            Token = credentials != null ? credentials.Token : null;
        }

        public RequestSettings(string applicationName, string consumerKey, string consumerSecret, string user, string domain)
            : this(applicationName)
        {
            ConsumerKey = consumerKey;
            ConsumerSecret = consumerSecret;
            if (!string.IsNullOrEmpty(user))
            {
                RequestorId = (user.IndexOf('@') >= 0 || string.IsNullOrEmpty(domain)) ? user : user + "@" + domain;
            }
        }

        /// <summary>When true, <see cref="Feed{T}.Entries"/> follows the feed's "next" links by itself.</summary>
        public bool AutoPaging { get; set; }

        /// <summary>Accepted for compatibility; the default addresses are https already.</summary>
        public bool UseSSL { get; set; }

        internal string Application { get; private set; }
        internal string Token { get; private set; }
        internal string ConsumerKey { get; private set; }
        internal string ConsumerSecret { get; private set; }
        internal string RequestorId { get; private set; }
    }

    /// <summary>A token credential; the token is sent as a Bearer token.</summary>
    public class GDataCredentials
    {
        public GDataCredentials(string clientToken)
        {
            Token = clientToken;
        }

        internal string Token { get; private set; }
    }

    /// <summary>2-legged OAuth 1.0 request factory (consumer key and secret, HMAC-SHA1).</summary>
    public class GOAuthRequestFactory
    {
        public GOAuthRequestFactory(string service, string applicationName)
        {
            ServiceName = service;
            Application = applicationName;
        }

        public string ConsumerKey { get; set; }

        public string ConsumerSecret { get; set; }

        internal string ServiceName { get; private set; }
        internal string Application { get; private set; }
    }

    /// <summary>Base of the GData services: authenticated HTTP GET of feeds, entries and media.</summary>
    public class Service
    {
        internal Service(string applicationName)
        {
            Application = applicationName;
        }

        /// <summary>OAuth 1.0 factory; when it carries a consumer key, requests are signed with it.</summary>
        public GOAuthRequestFactory RequestFactory { get; set; }

        /// <summary>Sets the token sent as <c>Authorization: Bearer &lt;token&gt;</c>.</summary>
        public void SetAuthenticationToken(string token)
        {
            Token = token;
        }

        /// <summary>Fetches one entry (or, for a feed address, the feed's first entry; null if it is empty).</summary>
        public AtomEntry Get(string entryUri)
        {
            if (entryUri == null) throw new ArgumentNullException("entryUri");
            XElement root = AtomXml.Parse(Fetch(entryUri));
            if (root.Name == AtomXml.Atom + "entry")
            {
                AtomEntry entry = CreateEntry();
                entry.Load(root);
                return entry;
            }
            if (root.Name == AtomXml.Atom + "feed")
            {
                AtomFeed feed = new AtomFeed();
                feed.Load(root, CreateEntry);
                return feed.Entries.Count > 0 ? feed.Entries[0] : null;
            }
            throw new InvalidDataException("The response from " + entryUri + " is neither an Atom entry nor an Atom feed (root element " + root.Name + ").");
        }

        /// <summary>Fetches any address (photo, export link) and returns the response body as a stream.</summary>
        public Stream Query(Uri queryUri)
        {
            if (queryUri == null) throw new ArgumentNullException("queryUri");
            return new MemoryStream(Fetch(queryUri.AbsoluteUri), false);
        }

        internal string Application { get; set; }
        internal string Token { get; set; }
        internal string ConsumerKey { get; set; }
        internal string ConsumerSecret { get; set; }
        internal string RequestorId { get; set; }

        /// <summary>The entry type of this service's feeds.</summary>
        internal virtual AtomEntry CreateEntry()
        {
            return new AtomEntry();
        }

        internal TFeed QueryFeed<TFeed>(FeedQuery query, TFeed into) where TFeed : AtomFeed
        {
            if (query == null) throw new ArgumentNullException("query");
            return LoadFeed(query.BuildUri(), into);
        }

        internal TFeed LoadFeed<TFeed>(string url, TFeed into) where TFeed : AtomFeed
        {
            XElement root = AtomXml.Parse(Fetch(url));
            if (root.Name != AtomXml.Atom + "feed")
            {
                throw new InvalidDataException("The response from " + url + " is not an Atom feed (root element " + root.Name + ").");
            }
            into.Load(root, CreateEntry);
            return into;
        }

        internal byte[] Fetch(string url)
        {
            // Moving requests under the GoogleApiBaseUri app setting happens only in this client.
            // The GData client always calls the address it is given.
            string target = GDataEndpoint.Rewrite(url);
            if (!string.IsNullOrEmpty(RequestorId) && !UriQuery.Has(target, "xoauth_requestor_id"))
            {
                target = UriQuery.Add(target, "xoauth_requestor_id", RequestorId);
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
            request.Method = "GET";
            request.UserAgent = UserAgent();
            request.Headers["GData-Version"] = "3.0";
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            string key = RequestFactory != null && !string.IsNullOrEmpty(RequestFactory.ConsumerKey) ? RequestFactory.ConsumerKey : ConsumerKey;
            string secret = RequestFactory != null && !string.IsNullOrEmpty(RequestFactory.ConsumerKey) ? RequestFactory.ConsumerSecret : ConsumerSecret;
            if (!string.IsNullOrEmpty(key))
            {
                request.Headers[HttpRequestHeader.Authorization] = OAuth1.AuthorizationHeader("GET", request.RequestUri, key, secret);
            }
            else if (!string.IsNullOrEmpty(Token))
            {
                // Every token, whether it came from the AuthSub constructor or from
                // GDataCredentials, goes out as an OAuth 2 Bearer token. The GData client sends an
                // AuthSub token with the AuthSub scheme and a credential token as a ClientLogin
                // token. So the token passed in here must be an OAuth 2 access token or the server
                // will reject it.
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + Token;
            }

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream body = response.GetResponseStream())
                using (MemoryStream copy = new MemoryStream())
                {
                    if (body != null) body.CopyTo(copy);
                    return copy.ToArray();
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse failed = ex.Response as HttpWebResponse;
                if (failed == null) throw;
                string detail = string.Empty;
                try
                {
                    using (StreamReader reader = new StreamReader(failed.GetResponseStream()))
                    {
                        detail = reader.ReadToEnd();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    failed.Close();
                }
                if (detail.Length > 500) detail = detail.Substring(0, 500);
                // Failed requests surface as a WebException whose message holds the status and up
                // to 500 characters of the response body. The GData client throws
                // GDataRequestException instead, so callers that catch only that type will not see
                // these failures.
                throw new WebException("GData request GET " + target + " failed: " + (int)failed.StatusCode + " " + failed.StatusDescription
                    + (detail.Length > 0 ? " - " + detail : string.Empty), ex, ex.Status, null);
            }
        }

        private string UserAgent()
        {
            string app = Application;
            if (string.IsNullOrEmpty(app) && RequestFactory != null) app = RequestFactory.Application;
            StringBuilder clean = new StringBuilder();
            foreach (char c in app ?? string.Empty)
            {
                if (c >= 0x20 && c < 0x7f) clean.Append(c);
            }
            return (clean.Length > 0 ? clean + " " : string.Empty) + "GData-stand-in/1.0";
        }
    }

    /// <summary>Base of the feed queries: a feed address plus query parameters.</summary>
    public class FeedQuery
    {
        internal FeedQuery(string baseUri)
        {
            if (baseUri == null) throw new ArgumentNullException("baseUri");
            BaseUri = baseUri;
        }

        /// <summary>Sent as max-results when greater than zero.</summary>
        public int NumberToRetrieve { get; set; }

        internal string BaseUri { get; private set; }

        internal virtual void AddParameters(IList<KeyValuePair<string, string>> parameters)
        {
            if (NumberToRetrieve > 0)
            {
                parameters.Add(new KeyValuePair<string, string>("max-results", NumberToRetrieve.ToString(CultureInfo.InvariantCulture)));
            }
        }

        internal string BuildUri()
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            AddParameters(parameters);
            string uri = BaseUri;
            foreach (KeyValuePair<string, string> p in parameters)
            {
                if (!UriQuery.Has(uri, p.Key)) uri = UriQuery.Add(uri, p.Key, p.Value);
            }
            return uri;
        }
    }

    /// <summary>An Atom feed page: its entries and the address of the next page.</summary>
    public class AtomFeed
    {
        private readonly List<AtomEntry> m_entries = new List<AtomEntry>();

        internal AtomFeed()
        {
        }

        public IList<AtomEntry> Entries
        {
            get { return m_entries; }
        }

        /// <summary>The href of the feed's &lt;link rel="next"&gt;, or null on the last page.</summary>
        public string NextChunk { get; internal set; }

        internal void Load(XElement feed, Func<AtomEntry> entryFactory)
        {
            NextChunk = null;
            foreach (XElement link in feed.Elements(AtomXml.Atom + "link"))
            {
                if ((string)link.Attribute("rel") == "next")
                {
                    NextChunk = (string)link.Attribute("href");
                }
            }
            foreach (XElement e in feed.Elements(AtomXml.Atom + "entry"))
            {
                AtomEntry entry = entryFactory();
                entry.Load(e);
                m_entries.Add(entry);
            }
        }
    }

    /// <summary>An Atom entry: id, title, content, updated time and links.</summary>
    public class AtomEntry
    {
        internal AtomEntry()
        {
            Title = new AtomTextConstruct(null);
            Content = new AtomContent(null, null, null);
            Links = new List<AtomLink>();
            Categories = new List<KeyValuePair<string, string>>();
        }

        /// <summary>The text of &lt;id&gt;.</summary>
        public string Id { get; internal set; }

        public AtomTextConstruct Title { get; internal set; }

        public AtomContent Content { get; internal set; }

        /// <summary>&lt;updated&gt; in local time (DateTime.MinValue when absent).</summary>
        public DateTime Updated { get; internal set; }

        internal List<AtomLink> Links { get; private set; }

        /// <summary>(scheme, term) of each &lt;category&gt;.</summary>
        internal List<KeyValuePair<string, string>> Categories { get; private set; }

        internal AtomLink FindLink(string rel)
        {
            return Links.FirstOrDefault(l => l.Rel == rel);
        }

        internal virtual void Load(XElement entry)
        {
            Id = AtomXml.Text(entry.Element(AtomXml.Atom + "id"));
            Title = new AtomTextConstruct(AtomXml.Text(entry.Element(AtomXml.Atom + "title")));
            XElement content = entry.Element(AtomXml.Atom + "content");
            if (content != null)
            {
                string src = (string)content.Attribute("src");
                Content = new AtomContent(src != null ? new AtomUri(src) : null, src == null ? content.Value : null, (string)content.Attribute("type"));
            }
            Updated = AtomXml.ParseDate(AtomXml.Text(entry.Element(AtomXml.Atom + "updated")));
            foreach (XElement link in entry.Elements(AtomXml.Atom + "link"))
            {
                Links.Add(new AtomLink(
                    (string)link.Attribute("rel"),
                    (string)link.Attribute("type"),
                    (string)link.Attribute("href"),
                    (string)link.Attribute("title"),
                    (string)link.Attribute(AtomXml.Gd + "etag")));
            }
            foreach (XElement category in entry.Elements(AtomXml.Atom + "category"))
            {
                Categories.Add(new KeyValuePair<string, string>((string)category.Attribute("scheme"), (string)category.Attribute("term")));
            }
        }
    }

    /// <summary>An Atom &lt;link&gt;.</summary>
    public class AtomLink
    {
        internal AtomLink(string rel, string type, string href, string title, string etag)
        {
            Rel = rel;
            Type = type;
            HRef = new AtomUri(href);
            Title = title;
            ETag = etag;
        }

        public string Title { get; private set; }

        public AtomUri HRef { get; private set; }

        internal string Rel { get; private set; }
        internal string Type { get; private set; }
        internal string ETag { get; private set; }
    }

    /// <summary>An address inside an Atom element.</summary>
    public class AtomUri
    {
        internal AtomUri(string content)
        {
            Content = content;
        }

        public string Content { get; private set; }

        public override string ToString()
        {
            return Content;
        }
    }

    /// <summary>An Atom text construct (title).</summary>
    public class AtomTextConstruct
    {
        internal AtomTextConstruct(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>An Atom &lt;content&gt;: inline text, or a src address.</summary>
    public class AtomContent
    {
        internal AtomContent(AtomUri src, string text, string type)
        {
            Src = src;
            Text = text;
            Type = type;
        }

        /// <summary>The src attribute (null for inline content).</summary>
        public AtomUri Src { get; private set; }

        internal string Text { get; private set; }
        internal string Type { get; private set; }
    }

    /// <summary>A typed page of a feed; <see cref="Entries"/> follows "next" links only when AutoPaging is on.</summary>
    public class Feed<T> where T : class
    {
        private readonly IList<T> m_items;
        private readonly bool m_autoPaging;
        private readonly Func<string, Feed<T>> m_loadNext;

        internal Feed(AtomFeed atomFeed, IList<T> items, bool autoPaging, Func<string, Feed<T>> loadNext)
        {
            AtomFeed = atomFeed;
            m_items = items;
            m_autoPaging = autoPaging;
            m_loadNext = loadNext;
        }

        /// <summary>The underlying Atom page (Entries.Count, NextChunk).</summary>
        public AtomFeed AtomFeed { get; private set; }

        public IEnumerable<T> Entries
        {
            get
            {
                Feed<T> page = this;
                while (page != null)
                {
                    foreach (T item in page.m_items)
                    {
                        yield return item;
                    }
                    if (!m_autoPaging || string.IsNullOrEmpty(page.AtomFeed.NextChunk) || m_loadNext == null)
                    {
                        yield break;
                    }
                    page = m_loadNext(page.AtomFeed.NextChunk);
                }
            }
        }
    }

    /// <summary>Where requests go: Google's addresses, or &lt;GoogleApiBaseUri&gt; + path when that app setting is present.</summary>
    internal static class GDataEndpoint
    {
        internal const string SettingKey = "GoogleApiBaseUri";
        internal const string DefaultRoot = "https://www.google.com/";

        private static readonly string[] s_googleHosts =
        {
            "www.google.com", "google.com", "docs.google.com", "spreadsheets.google.com"
        };

        /// <summary>The root (with a trailing slash) for the m8/feeds addresses.</summary>
        internal static string Root()
        {
            string setting = Setting();
            return setting ?? DefaultRoot;
        }

        /// <summary>https://www.google.com/m8/feeds/contacts/{user}/full (or the same under GoogleApiBaseUri).</summary>
        internal static string ContactsFeed(string user)
        {
            return Root() + "m8/feeds/contacts/" + (string.IsNullOrEmpty(user) ? "default" : user) + "/full";
        }

        /// <summary>With GoogleApiBaseUri present, an absolute address on a Google GData host is moved under it (path and query kept).</summary>
        internal static string Rewrite(string url)
        {
            string setting = Setting();
            if (setting == null) return url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return url;
            if (!s_googleHosts.Contains(uri.Host.ToLowerInvariant())) return url;
            return setting + uri.GetComponents(UriComponents.PathAndQuery, UriFormat.UriEscaped).TrimStart('/');
        }

        private static string Setting()
        {
            string value;
            try
            {
                value = ConfigurationManager.AppSettings[SettingKey];
            }
            catch (ConfigurationErrorsException)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(value)) return null;
            value = value.Trim();
            return value.EndsWith("/", StringComparison.Ordinal) ? value : value + "/";
        }
    }

    /// <summary>Atom/GData XML helpers.</summary>
    internal static class AtomXml
    {
        internal static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        internal static readonly XNamespace Gd = "http://schemas.google.com/g/2005";
        internal static readonly XNamespace GContact = "http://schemas.google.com/contact/2008";
        internal static readonly XNamespace Docs = "http://schemas.google.com/docs/2007";

        internal static XElement Parse(byte[] data)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(new MemoryStream(data, false), settings))
            {
                return XDocument.Load(reader).Root;
            }
        }

        internal static string Text(XElement element)
        {
            return element != null ? element.Value : null;
        }

        /// <summary>Parses an xs:date / xs:dateTime; offsets are converted to local time. MinValue when absent or invalid.</summary>
        internal static DateTime ParseDate(string value)
        {
            if (string.IsNullOrEmpty(value)) return DateTime.MinValue;
            DateTime result;
            if (DateTime.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }
    }

    /// <summary>Query-string helpers.</summary>
    internal static class UriQuery
    {
        internal static bool Has(string url, string name)
        {
            return Parameters(url).Any(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        internal static string Add(string url, string name, string value)
        {
            return url + (url.IndexOf('?') >= 0 ? "&" : "?") + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? string.Empty);
        }

        /// <summary>The decoded name/value pairs of the query part of <paramref name="url"/>.</summary>
        internal static List<KeyValuePair<string, string>> Parameters(string url)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            int q = url.IndexOf('?');
            if (q < 0) return result;
            string query = url.Substring(q + 1);
            int hash = query.IndexOf('#');
            if (hash >= 0) query = query.Substring(0, hash);
            foreach (string part in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string name = eq >= 0 ? part.Substring(0, eq) : part;
                string value = eq >= 0 ? part.Substring(eq + 1) : string.Empty;
                result.Add(new KeyValuePair<string, string>(Decode(name), Decode(value)));
            }
            return result;
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }

    /// <summary>2-legged OAuth 1.0 signing (RFC 5849, HMAC-SHA1, no token).</summary>
    internal static class OAuth1
    {
        internal static string AuthorizationHeader(string method, Uri uri, string consumerKey, string consumerSecret)
        {
            List<KeyValuePair<string, string>> oauth = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("oauth_consumer_key", consumerKey ?? string.Empty),
                new KeyValuePair<string, string>("oauth_nonce", Guid.NewGuid().ToString("N")),
                new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"),
                new KeyValuePair<string, string>("oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("oauth_version", "1.0"),
            };

            List<KeyValuePair<string, string>> all = new List<KeyValuePair<string, string>>(oauth);
            all.AddRange(UriQuery.Parameters(uri.AbsoluteUri));
            string normalized = string.Join("&", all
                .Select(p => new KeyValuePair<string, string>(Encode(p.Key), Encode(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));

            string baseUrl = uri.Scheme.ToLowerInvariant() + "://" + uri.Host.ToLowerInvariant()
                + (uri.IsDefaultPort ? string.Empty : ":" + uri.Port.ToString(CultureInfo.InvariantCulture)) + uri.AbsolutePath;
            string baseString = method.ToUpperInvariant() + "&" + Encode(baseUrl) + "&" + Encode(normalized);

            string signature;
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(consumerSecret ?? string.Empty) + "&")))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }
            oauth.Add(new KeyValuePair<string, string>("oauth_signature", signature));
            return "OAuth " + string.Join(", ", oauth.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\""));
        }

        /// <summary>RFC 3986 percent-encoding of everything but the unreserved characters.</summary>
        internal static string Encode(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? string.Empty))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
                }
            }
            return sb.ToString();
        }
    }
}

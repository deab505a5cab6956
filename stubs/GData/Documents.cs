// Stand-in for Google's GData .NET client (not available): only the members this project calls; reads the contacts Atom feed over HTTP.
//
// Google.GData.Documents: the Documents List feed (DocumentsService, DocumentsListQuery, DocumentsFeed, DocumentEntry).
// Caller: OAuthWebMailReader Download.cs (downloaddocs, ProcessTheFeedForFindingDocuments, FindParentFolders),
// which signs with GOAuthRequestFactory (2-legged OAuth 1.0) and downloads exports via Service.Query(Uri).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Google.GData.Client;

namespace Google.GData.Documents
{
    /// <summary>The Documents List service.</summary>
    public class DocumentsService : Service
    {
        public DocumentsService(string applicationName)
            : base(applicationName)
        {
        }

        /// <summary>Reads one page of the documents feed at the query's address.</summary>
        public DocumentsFeed Query(DocumentsListQuery feedQuery)
        {
            return QueryFeed(feedQuery, new DocumentsFeed());
        }

        internal override AtomEntry CreateEntry()
        {
            return new DocumentEntry();
        }
    }

    /// <summary>A query on the documents feed (default https://docs.google.com/feeds/default/private/full).</summary>
    public class DocumentsListQuery : FeedQuery
    {
        internal const string DefaultUri = "https://docs.google.com/feeds/default/private/full";

        public DocumentsListQuery()
            : base(DefaultUri)
        {
        }

        public DocumentsListQuery(string queryUri)
            : base(queryUri)
        {
        }

        /// <summary>Sent as showfolders=true.</summary>
        public bool ShowFolders { get; set; }

        internal override void AddParameters(IList<KeyValuePair<string, string>> parameters)
        {
            base.AddParameters(parameters);
            if (ShowFolders)
            {
                parameters.Add(new KeyValuePair<string, string>("showfolders", "true"));
            }
        }
    }

    /// <summary>A page of the documents feed; its Entries are <see cref="DocumentEntry"/> objects.</summary>
    public class DocumentsFeed : AtomFeed
    {
        internal DocumentsFeed()
        {
        }
    }

    /// <summary>A documents feed entry; the kind comes from its http://schemas.google.com/g/2005#kind category.</summary>
    public class DocumentEntry : AtomEntry
    {
        internal const string KindScheme = "http://schemas.google.com/g/2005#kind";
        internal const string KindPrefix = "http://schemas.google.com/docs/2007#";
        internal const string ParentRel = "http://schemas.google.com/docs/2007#parent";
        internal const string RevisionsRel = "http://schemas.google.com/docs/2007/revisions";

        /// <summary>
        /// Unlike the GData client, where DocumentEntry has a public constructor, this one is
        /// internal here, so entries come only from a documents feed read.
        /// </summary>
        internal DocumentEntry()
        {
            ParentFolders = new List<AtomLink>();
        }

        public bool IsFolder { get { return IsKind("folder"); } }
        public bool IsSpreadsheet { get { return IsKind("spreadsheet"); } }
        public bool IsPresentation { get { return IsKind("presentation"); } }
        public bool IsPDF { get { return IsKind("pdf"); } }
        public bool IsDrawing { get { return IsKind("drawing"); } }
        public bool IsDocument { get { return IsKind("document"); } }
        public bool IsForm { get { return IsKind("form"); } }

        /// <summary>The href of the gd:feedLink to the entry's revisions feed (null when absent).</summary>
        public string RevisionDocument { get; internal set; }

        /// <summary>The entry's parent-folder links (Title = folder name, HRef = folder entry address).</summary>
        public IList<AtomLink> ParentFolders { get; private set; }

        internal override void Load(XElement entry)
        {
            base.Load(entry);
            foreach (AtomLink link in Links.Where(l => l.Rel == ParentRel))
            {
                ParentFolders.Add(link);
            }
            foreach (XElement feedLink in entry.Elements(AtomXml.Gd + "feedLink"))
            {
                if ((string)feedLink.Attribute("rel") == RevisionsRel)
                {
                    RevisionDocument = (string)feedLink.Attribute("href");
                }
            }
        }

        private bool IsKind(string kind)
        {
            string term = KindPrefix + kind;
            return Categories.Any(c => c.Key == KindScheme && c.Value == term);
        }
    }
}

// Stand-in for Google's GData .NET client (not available): only the members this project calls; reads the contacts Atom feed over HTTP.
//
// Google.GData.Contacts: ContactsService, ContactsQuery, ContactEntry and the gContact: elements
// (event, website, relation, nickname, birthday). Google.Contacts: Contact and ContactsRequest.
// Callers: GMailDownloaderDataSource.Contacts.cs (CreateVCard, incl. the photo via ContactsService.Query(Uri)),
// GMailDownloaderDataSource.cs (RequestSettings/ContactsRequest fields), OAuthWebMailReader Download.cs (contactDownload),
// GoogleReader ProcessMailBox.cs (GetContactsServiceObject, GetContactsForUser).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;

namespace Google.GData.Contacts
{
    /// <summary>The contacts service (feeds of <see cref="ContactEntry"/>; Query(Uri) for photos).</summary>
    public class ContactsService : Service
    {
        public ContactsService(string applicationName)
            : base(applicationName)
        {
        }

        internal override AtomEntry CreateEntry()
        {
            return new ContactEntry();
        }
    }

    /// <summary>A query on a contacts feed address (e.g. a "next" link).</summary>
    public class ContactsQuery : FeedQuery
    {
        public ContactsQuery(string queryUri)
            : base(queryUri)
        {
        }

        /// <summary>https://www.google.com/m8/feeds/contacts/{user or "default"}/full (or under GoogleApiBaseUri).</summary>
        public static string CreateContactsUri(string userEmailAddress)
        {
            return GDataEndpoint.ContactsFeed(userEmailAddress);
        }
    }

    /// <summary>A contact entry of the GData contacts feed.</summary>
    public class ContactEntry : AtomEntry
    {
        internal const string PhotoRel = "http://schemas.google.com/contacts/2008/rel#photo";

        /// <summary>
        /// Unlike the GData client, where callers can construct a ContactEntry themselves, this
        /// constructor is internal here, so entries come only from a feed read or from new
        /// Contact().
        /// </summary>
        internal ContactEntry()
        {
            Events = new List<Event>();
            Websites = new List<Website>();
            Relations = new List<Relation>();
            Emails = new List<EMail>();
            IMs = new List<IMAddress>();
            Phonenumbers = new List<PhoneNumber>();
            PostalAddresses = new List<StructuredPostalAddress>();
            Organizations = new List<Organization>();
        }

        /// <summary>gContact:nickname.</summary>
        public string Nickname { get; internal set; }

        /// <summary>gContact:birthday/@when as sent ("1980-07-04" or "--07-04").</summary>
        public string Birthday { get; internal set; }

        /// <summary>gContact:event elements.</summary>
        public IList<Event> Events { get; private set; }

        /// <summary>gContact:website elements.</summary>
        public IList<Website> Websites { get; private set; }

        /// <summary>gContact:relation elements.</summary>
        public IList<Relation> Relations { get; private set; }

        internal Name Name { get; set; }
        internal IList<EMail> Emails { get; private set; }
        internal IList<IMAddress> IMs { get; private set; }
        internal IList<PhoneNumber> Phonenumbers { get; private set; }
        internal IList<StructuredPostalAddress> PostalAddresses { get; private set; }
        internal IList<Organization> Organizations { get; private set; }

        internal AtomLink PhotoLink
        {
            get { return FindLink(PhotoRel); }
        }

        internal override void Load(XElement entry)
        {
            base.Load(entry);

            XElement name = entry.Element(AtomXml.Gd + "name");
            Name = name != null ? Name.FromXml(name) : null;
            foreach (XElement e in entry.Elements(AtomXml.Gd + "email")) Emails.Add(EMail.FromXml(e));
            foreach (XElement e in entry.Elements(AtomXml.Gd + "im")) IMs.Add(IMAddress.FromXml(e));
            foreach (XElement e in entry.Elements(AtomXml.Gd + "phoneNumber")) Phonenumbers.Add(PhoneNumber.FromXml(e));
            foreach (XElement e in entry.Elements(AtomXml.Gd + "structuredPostalAddress")) PostalAddresses.Add(StructuredPostalAddress.FromXml(e));
            foreach (XElement e in entry.Elements(AtomXml.Gd + "organization")) Organizations.Add(Organization.FromXml(e));

            Nickname = AtomXml.Text(entry.Element(AtomXml.GContact + "nickname"));
            XElement birthday = entry.Element(AtomXml.GContact + "birthday");
            Birthday = birthday != null ? (string)birthday.Attribute("when") : null;
            foreach (XElement e in entry.Elements(AtomXml.GContact + "event")) Events.Add(Event.FromXml(e));
            foreach (XElement e in entry.Elements(AtomXml.GContact + "website")) Websites.Add(Website.FromXml(e));
            foreach (XElement e in entry.Elements(AtomXml.GContact + "relation")) Relations.Add(Relation.FromXml(e));
        }
    }

    /// <summary>gContact:event (rel such as "anniversary", with a gd:when).</summary>
    public class Event
    {
        internal Event()
        {
        }

        /// <summary>The rel attribute (or the label when there is no rel).</summary>
        public string Relation { get; internal set; }

        public When When { get; internal set; }

        internal static Event FromXml(XElement e)
        {
            XElement when = e.Element(AtomXml.Gd + "when");
            return new Event
            {
                Relation = (string)e.Attribute("rel") ?? (string)e.Attribute("label"),
                When = when != null ? When.FromXml(when) : null,
            };
        }
    }

    /// <summary>gContact:website.</summary>
    public class Website
    {
        internal Website()
        {
        }

        /// <summary>The rel attribute ("home-page", "work", ...; null when only a label is given).</summary>
        public string Rel { get; internal set; }

        public string Href { get; internal set; }

        internal static Website FromXml(XElement e)
        {
            return new Website
            {
                Rel = (string)e.Attribute("rel"),
                Href = (string)e.Attribute("href"),
            };
        }
    }

    /// <summary>gContact:relation (rel such as "spouse", text value).</summary>
    public class Relation
    {
        internal Relation()
        {
        }

        /// <summary>The rel attribute (null when only a label is given).</summary>
        public string Rel { get; internal set; }

        public string Value { get; internal set; }

        internal static Relation FromXml(XElement e)
        {
            return new Relation
            {
                Rel = (string)e.Attribute("rel"),
                Value = e.Value,
            };
        }
    }
}

namespace Google.Contacts
{
    /// <summary>A contact: a typed view on a <see cref="Google.GData.Contacts.ContactEntry"/>.</summary>
    public class Contact
    {
        private ContactEntry m_entry;

        public Contact()
        {
            m_entry = new ContactEntry();
        }

        internal void Attach(ContactEntry entry)
        {
            m_entry = entry ?? new ContactEntry();
        }

        public ContactEntry ContactEntry
        {
            get { return m_entry; }
        }

        /// <summary>The entry's &lt;id&gt;.</summary>
        public string Id
        {
            get { return m_entry.Id; }
        }

        /// <summary>The entry's &lt;title&gt; text.</summary>
        public string Title
        {
            get { return m_entry.Title != null ? m_entry.Title.Text : null; }
        }

        /// <summary>The entry's &lt;content&gt; text (the notes).</summary>
        public string Content
        {
            get { return m_entry.Content != null ? m_entry.Content.Text : null; }
        }

        /// <summary>gd:name, or null when the entry has none.</summary>
        public Name Name
        {
            get { return m_entry.Name; }
        }

        public IList<Organization> Organizations
        {
            get { return m_entry.Organizations; }
        }

        /// <summary>The gd:email marked primary="true", or null.</summary>
        public EMail PrimaryEmail
        {
            get { return m_entry.Emails.FirstOrDefault(e => e.Primary); }
        }

        public IList<EMail> Emails
        {
            get { return m_entry.Emails; }
        }

        public IList<IMAddress> IMs
        {
            get { return m_entry.IMs; }
        }

        public IList<PhoneNumber> Phonenumbers
        {
            get { return m_entry.Phonenumbers; }
        }

        public IList<StructuredPostalAddress> PostalAddresses
        {
            get { return m_entry.PostalAddresses; }
        }

        /// <summary>The gd:etag of the photo link; present only when the contact has a photo.</summary>
        public string PhotoEtag
        {
            get
            {
                AtomLink link = m_entry.PhotoLink;
                return link != null ? link.ETag : null;
            }
        }

        /// <summary>The href of the photo link (fetch it with ContactsService.Query(Uri)).</summary>
        public Uri PhotoUri
        {
            get
            {
                AtomLink link = m_entry.PhotoLink;
                Uri uri;
                return link != null && link.HRef.Content != null && Uri.TryCreate(link.HRef.Content, UriKind.Absolute, out uri) ? uri : null;
            }
        }
    }

    /// <summary>Reads contacts feeds with the authorisation of a <see cref="RequestSettings"/>.</summary>
    public class ContactsRequest
    {
        private readonly RequestSettings m_settings;
        private readonly ContactsService m_service;

        public ContactsRequest(RequestSettings settings)
        {
            if (settings == null) throw new ArgumentNullException("settings");
            m_settings = settings;
            m_service = new ContactsService(settings.Application);
            m_service.Token = settings.Token;
            m_service.ConsumerKey = settings.ConsumerKey;
            m_service.ConsumerSecret = settings.ConsumerSecret;
            m_service.RequestorId = settings.RequestorId;
        }

        /// <summary>The <see cref="ContactsService"/> used by this request.</summary>
        public Service Service
        {
            get { return m_service; }
        }

        /// <summary>The first page of the user's contacts (m8/feeds/contacts/default/full).</summary>
        public Feed<Contact> GetContacts()
        {
            return Get<Contact>(new ContactsQuery(ContactsQuery.CreateContactsUri(null)));
        }

        /// <summary>The page of contacts at the query's address (e.g. AtomFeed.NextChunk).</summary>
        public Feed<T> Get<T>(FeedQuery query) where T : Contact, new()
        {
            AtomFeed page = m_service.QueryFeed(query, new AtomFeed());
            List<T> items = new List<T>();
            foreach (AtomEntry entry in page.Entries)
            {
                T item = new T();
                item.Attach(entry as ContactEntry);
                items.Add(item);
            }
            return new Feed<T>(page, items, m_settings.AutoPaging, next => Get<T>(new ContactsQuery(next)));
        }
    }
}

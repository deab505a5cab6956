// Stand-in for Google's GData .NET client (not available): only the members this project calls; reads the contacts Atom feed over HTTP.
//
// Google.GData.Extensions: the gd: elements of a contact entry that the callers read
// (gd:name, gd:phoneNumber, gd:structuredPostalAddress, gd:organization, gd:email, gd:im, gd:when).
// Callers: GMailDownloaderDataSource.Contacts.cs (CreateVCard), OAuthWebMailReader Download.cs (contactDownload),
// GoogleReader ProcessMailBox.cs (Name).

using System;
using System.Xml.Linq;
using Google.GData.Client;

namespace Google.GData.Extensions
{
    /// <summary>gd:name.</summary>
    public class Name
    {
        internal Name()
        {
        }

        public string FullName { get; internal set; }
        public string GivenName { get; internal set; }
        public string AdditionalName { get; internal set; }
        public string FamilyName { get; internal set; }
        public string NamePrefix { get; internal set; }
        public string NameSuffix { get; internal set; }

        internal static Name FromXml(XElement e)
        {
            return new Name
            {
                FullName = AtomXml.Text(e.Element(AtomXml.Gd + "fullName")),
                GivenName = AtomXml.Text(e.Element(AtomXml.Gd + "givenName")),
                AdditionalName = AtomXml.Text(e.Element(AtomXml.Gd + "additionalName")),
                FamilyName = AtomXml.Text(e.Element(AtomXml.Gd + "familyName")),
                NamePrefix = AtomXml.Text(e.Element(AtomXml.Gd + "namePrefix")),
                NameSuffix = AtomXml.Text(e.Element(AtomXml.Gd + "nameSuffix")),
            };
        }
    }

    /// <summary>gd:phoneNumber (text value, rel such as http://schemas.google.com/g/2005#mobile).</summary>
    public class PhoneNumber
    {
        internal PhoneNumber()
        {
        }

        public string Value { get; internal set; }

        /// <summary>True when the number's rel equals <paramref name="rel"/>.</summary>
        public bool IsType(string rel)
        {
            return Rel != null && string.Equals(Rel, rel, StringComparison.Ordinal);
        }

        /// <summary>
        /// Internal here; in the GData library Rel is a public settable property.
        /// </summary>
        internal string Rel { get; set; }

        internal static PhoneNumber FromXml(XElement e)
        {
            return new PhoneNumber
            {
                Value = e.Value,
                Rel = (string)e.Attribute("rel"),
            };
        }
    }

    /// <summary>gd:structuredPostalAddress.</summary>
    public class StructuredPostalAddress
    {
        internal StructuredPostalAddress()
        {
        }

        /// <summary>The rel attribute (null when the address carries a label instead).</summary>
        public string Rel { get; internal set; }
        public string Street { get; internal set; }
        public string Region { get; internal set; }
        public string City { get; internal set; }
        public string Country { get; internal set; }
        public string Postcode { get; internal set; }
        public string Pobox { get; internal set; }

        internal static StructuredPostalAddress FromXml(XElement e)
        {
            return new StructuredPostalAddress
            {
                Rel = (string)e.Attribute("rel"),
                Street = AtomXml.Text(e.Element(AtomXml.Gd + "street")),
                Region = AtomXml.Text(e.Element(AtomXml.Gd + "region")),
                City = AtomXml.Text(e.Element(AtomXml.Gd + "city")),
                Country = AtomXml.Text(e.Element(AtomXml.Gd + "country")),
                Postcode = AtomXml.Text(e.Element(AtomXml.Gd + "postcode")),
                Pobox = AtomXml.Text(e.Element(AtomXml.Gd + "pobox")),
            };
        }
    }

    /// <summary>gd:organization (gd:orgName, gd:orgTitle).</summary>
    public class Organization
    {
        internal Organization()
        {
        }

        public string Name { get; internal set; }
        public string Title { get; internal set; }

        internal static Organization FromXml(XElement e)
        {
            return new Organization
            {
                Name = AtomXml.Text(e.Element(AtomXml.Gd + "orgName")),
                Title = AtomXml.Text(e.Element(AtomXml.Gd + "orgTitle")),
            };
        }
    }

    /// <summary>gd:email.</summary>
    public class EMail
    {
        internal EMail()
        {
        }

        public string Address { get; internal set; }

        /// <summary>
        /// Internal here, as are all constructors in this file; in GData, Primary is public and
        /// settable, and these classes have public constructors.
        /// </summary>
        internal bool Primary { get; set; }

        internal static EMail FromXml(XElement e)
        {
            return new EMail
            {
                Address = (string)e.Attribute("address"),
                Primary = string.Equals((string)e.Attribute("primary"), "true", StringComparison.OrdinalIgnoreCase),
            };
        }
    }

    /// <summary>gd:im.</summary>
    public class IMAddress
    {
        internal IMAddress()
        {
        }

        public string Address { get; internal set; }

        internal static IMAddress FromXml(XElement e)
        {
            return new IMAddress { Address = (string)e.Attribute("address") };
        }
    }

    /// <summary>gd:when (startTime; a date-only value gives midnight).</summary>
    public class When
    {
        internal When()
        {
        }

        public DateTime StartTime { get; internal set; }

        /// <summary>
        /// Reads only startTime; GData's When also carries EndTime and AllDay.
        /// </summary>
        internal static When FromXml(XElement e)
        {
            return new When { StartTime = AtomXml.ParseDate((string)e.Attribute("startTime")) };
        }
    }
}

// Stand-in for Google's servers (Gmail IMAP and the Google APIs the program calls); not Google's code.
// This file: Calendar v3 from the account's .ics files (one calendar per file) and the GData contacts feed
// (Atom, m8/feeds/contacts/...) from its .vcf files, with the small iCalendar/vCard reader both need.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace GoogleServer
{
    /// <summary>One content line of an iCalendar or vCard file: NAME;PARAM=V;BARE-TYPE:value.</summary>
    internal sealed class Prop
    {
        internal string Name, Value;
        internal readonly Dictionary<string, string> Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly HashSet<string> Types = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal string P(string name)
        {
            string v;
            return Params.TryGetValue(name, out v) ? v : null;
        }

        /// <summary>The value with the format's escapes undone (\n, \, \; \\).</summary>
        internal string Text
        {
            get { return Regex.Replace(Value, @"\\([nN,;\\:])", m => m.Groups[1].Value == "n" || m.Groups[1].Value == "N" ? "\n" : m.Groups[1].Value); }
        }

        /// <summary>The value split at unescaped ';' (N, ADR, ORG), each part unescaped.</summary>
        internal string[] Parts
        {
            get { return Regex.Split(Value, @"(?<!\\);").Select(x => new Prop { Value = x }.Text).ToArray(); }
        }

        internal static List<Prop> Read(string file)
        {
            List<string> lines = new List<string>();
            foreach (string raw in File.ReadAllText(file).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            {
                bool qpSoftBreak = lines.Count > 0 && lines[lines.Count - 1].EndsWith("=") && lines[lines.Count - 1].IndexOf("QUOTED-PRINTABLE", StringComparison.OrdinalIgnoreCase) >= 0;
                if (lines.Count > 0 && raw.Length > 0 && (raw[0] == ' ' || raw[0] == '\t')) lines[lines.Count - 1] += raw.Substring(1);
                else if (qpSoftBreak) lines[lines.Count - 1] = lines[lines.Count - 1].Substring(0, lines[lines.Count - 1].Length - 1) + raw;
                else if (raw.Length > 0) lines.Add(raw);
            }
            List<Prop> props = new List<Prop>();
            foreach (string line in lines)
            {
                int colon = -1;
                bool quoted = false;
                for (int i = 0; i < line.Length && colon < 0; i++)
                {
                    if (line[i] == '"') quoted = !quoted;
                    else if (line[i] == ':' && !quoted) colon = i;
                }
                if (colon < 0) continue;
                string[] head = Regex.Split(line.Substring(0, colon), ";(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
                Prop p = new Prop { Name = head[0].ToUpperInvariant(), Value = line.Substring(colon + 1) };
                if (p.Name.Contains(".")) p.Name = p.Name.Substring(p.Name.IndexOf('.') + 1); // item1.EMAIL
                foreach (string param in head.Skip(1))
                {
                    int eq = param.IndexOf('=');
                    if (eq < 0) { p.Types.Add(param); continue; }
                    string key = param.Substring(0, eq), value = param.Substring(eq + 1).Trim('"');
                    p.Params[key] = value;
                    if (key.Equals("TYPE", StringComparison.OrdinalIgnoreCase)) foreach (string t in value.Split(',')) p.Types.Add(t.Trim('"'));
                }
                if (string.Equals(p.P("ENCODING"), "QUOTED-PRINTABLE", StringComparison.OrdinalIgnoreCase))
                {
                    byte[] bytes = Regex.Matches(p.Value, "=([0-9A-Fa-f]{2})|.", RegexOptions.Singleline).Cast<Match>()
                        .SelectMany(m => m.Groups[1].Success ? new[] { Convert.ToByte(m.Groups[1].Value, 16) } : Encoding.UTF8.GetBytes(m.Value)).ToArray();
                    Encoding enc;
                    try { enc = Encoding.GetEncoding(p.P("CHARSET") ?? "utf-8"); } catch (ArgumentException) { enc = Encoding.UTF8; }
                    p.Value = enc.GetString(bytes);
                }
                props.Add(p);
            }
            return props;
        }

        /// <summary>The components of that kind (BEGIN:kind ... END:kind), each with its own lines; nested components stay inside.</summary>
        internal static List<List<Prop>> Components(List<Prop> props, string kind)
        {
            List<List<Prop>> found = new List<List<Prop>>();
            List<Prop> current = null;
            int depth = 0;
            foreach (Prop p in props)
            {
                bool begin = p.Name == "BEGIN", end = p.Name == "END";
                if (current == null)
                {
                    if (begin && p.Value.Trim().Equals(kind, StringComparison.OrdinalIgnoreCase)) { current = new List<Prop>(); depth = 0; }
                    continue;
                }
                if (end && depth == 0 && p.Value.Trim().Equals(kind, StringComparison.OrdinalIgnoreCase)) { found.Add(current); current = null; continue; }
                if (begin) depth++;
                if (end) depth--;
                current.Add(p);
            }
            return found;
        }
    }

    internal sealed partial class HttpServer
    {
        // ---- Calendar v3 ----

        private sealed class Cal
        {
            internal string Id, Summary, TimeZone, File;
            internal bool Primary;
        }

        private sealed class CalEvent
        {
            internal JObject Json;
            internal DateTimeOffset Start, End;
            internal bool Recurring;
        }

        private static List<Cal> Calendars(Account a)
        {
            string dir = a.Sub("calendar");
            List<Cal> cals = new List<Cal>();
            if (!System.IO.Directory.Exists(dir)) return cals;
            string[] files = System.IO.Directory.GetFiles(dir, "*.ics").OrderBy(f => f, StringComparer.Ordinal).ToArray();
            string primary = files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals("primary", StringComparison.OrdinalIgnoreCase)
                || Path.GetFileNameWithoutExtension(f).Equals(a.Email, StringComparison.OrdinalIgnoreCase)) ?? files.FirstOrDefault();
            foreach (string file in files)
            {
                List<Prop> head = Prop.Read(file).TakeWhile(p => !(p.Name == "BEGIN" && !p.Value.Trim().Equals("VCALENDAR", StringComparison.OrdinalIgnoreCase))).ToList();
                Prop name = head.FirstOrDefault(p => p.Name == "X-WR-CALNAME"), tz = head.FirstOrDefault(p => p.Name == "X-WR-TIMEZONE");
                bool isPrimary = file == primary;
                cals.Add(new Cal
                {
                    Id = isPrimary ? a.Email : Util.Hex(a.Email.ToLowerInvariant() + "/" + Path.GetFileName(file), 26) + "@group.calendar.google.com",
                    Summary = name != null ? name.Text : isPrimary ? a.Email : Path.GetFileNameWithoutExtension(file),
                    TimeZone = tz != null ? tz.Text : "UTC", File = file, Primary = isPrimary,
                });
            }
            return cals;
        }

        private HttpResponse Calendar(HttpRequest r)
        {
            HttpResponse refused;
            Account a = UserOf(r, "me", out refused);
            if (a == null) return refused;
            List<Cal> cals = Calendars(a);
            string[] p = r.Path.Skip(2).ToArray();
            Func<string, Cal> find = id => cals.FirstOrDefault(c => c.Id.Equals(id, StringComparison.OrdinalIgnoreCase) || (id == "primary" && c.Primary));
            if (p.Length >= 3 && p[0] == "users" && p[1] == "me" && p[2] == "calendarList")
            {
                if (p.Length == 3)
                    return HttpResponse.Json(new JObject
                    {
                        ["kind"] = "calendar#calendarList", ["etag"] = "\"" + Util.Hex(string.Join(",", cals.Select(c => c.Id)), 16) + "\"",
                        ["items"] = new JArray(cals.Select(ListEntry)),
                    });
                Cal one = p.Length == 4 ? find(p[3]) : null;
                return one != null ? HttpResponse.Json(ListEntry(one)) : HttpResponse.Error(404, "Not Found", "notFound", "NOT_FOUND");
            }
            if (p.Length < 2 || p[0] != "calendars") return HttpResponse.NotFound();
            Cal cal = find(p[1]);
            if (cal == null) return HttpResponse.Error(404, "Not Found", "notFound", "NOT_FOUND");
            if (p.Length == 2)
                return HttpResponse.Json(new JObject
                {
                    ["kind"] = "calendar#calendar", ["etag"] = "\"" + Util.Hex(cal.Id, 16) + "\"", ["id"] = cal.Id,
                    ["summary"] = cal.Summary, ["timeZone"] = cal.TimeZone,
                });
            if (p[2] != "events" || p.Length > 4) return HttpResponse.NotFound();
            List<CalEvent> events = Events(a, cal);
            if (p.Length == 4)
            {
                CalEvent e = events.FirstOrDefault(x => (string)x.Json["id"] == p[3]);
                return e != null ? HttpResponse.Json(e.Json) : HttpResponse.Error(404, "Not Found", "notFound", "NOT_FOUND");
            }
            DateTimeOffset min, max;
            bool hasMin = DateTimeOffset.TryParse(r.Q("timeMin") ?? "", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out min);
            bool hasMax = DateTimeOffset.TryParse(r.Q("timeMax") ?? "", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out max);
            // Only timeMin and timeMax are read here. Parameters such as singleEvents, orderBy, q,
            // showDeleted and syncToken are not applied. A recurring event therefore comes back as
            // one item carrying its recurrence lines, never expanded into instances as Google
            // Calendar does with singleEvents=true, and that item passes any timeMin.
            List<CalEvent> hits = events.Where(e => (!hasMax || e.Start < max) && (!hasMin || e.Recurring || e.End > min)).ToList();
            // The page token is the decimal offset of the first item to return: with 600 hits and
            // the default size of 250, the first page sets nextPageToken "250" and the second sets
            // "500". Google issues opaque token strings instead.
            int start = r.Int("pageToken", 0, int.MaxValue), size = r.Int("maxResults", 250, 2500);
            // accessRole and defaultReminders are the same fixed values for every calendar here,
            // whereas Google reports each calendar's own role and reminders.
            JObject list = new JObject
            {
                ["kind"] = "calendar#events", ["etag"] = "\"" + Util.Hex(cal.Id + hits.Count, 16) + "\"", ["summary"] = cal.Summary,
                ["updated"] = Util.Rfc3339(File.GetLastWriteTimeUtc(cal.File)), ["timeZone"] = cal.TimeZone, ["accessRole"] = "owner",
                ["defaultReminders"] = new JArray(new JObject { ["method"] = "popup", ["minutes"] = 30 }),
            };
            if (start + size < hits.Count) list["nextPageToken"] = (start + size).ToString(CultureInfo.InvariantCulture);
            list["items"] = new JArray(hits.Skip(start).Take(size).Select(e => e.Json));
            return HttpResponse.Json(list);
        }

        private static JObject ListEntry(Cal c)
        {
            // Colour, selected state, access role and default reminders are fixed values given to
            // every calendar alike; Google returns each list entry's own settings.
            JObject e = new JObject
            {
                ["kind"] = "calendar#calendarListEntry", ["etag"] = "\"" + Util.Hex(c.Id, 16) + "\"", ["id"] = c.Id, ["summary"] = c.Summary,
                ["timeZone"] = c.TimeZone, ["colorId"] = "14", ["backgroundColor"] = "#9fe1e7", ["foregroundColor"] = "#000000",
                ["selected"] = true, ["accessRole"] = "owner", ["defaultReminders"] = new JArray(),
            };
            if (c.Primary) e["primary"] = true;
            return e;
        }

        private static List<CalEvent> Events(Account a, Cal cal)
        {
            List<CalEvent> events = new List<CalEvent>();
            List<List<Prop>> vevents = Prop.Components(Prop.Read(cal.File), "VEVENT");
            for (int n = 0; n < vevents.Count; n++)
            {
                List<Prop> ev = vevents[n];
                List<Prop> own = ev.Where((x, i) => Depth(ev, i) == 0).ToList();
                Func<string, Prop> get = name => own.FirstOrDefault(x => x.Name == name);
                Prop uid = get("UID"), dtStart = get("DTSTART"), dtEnd = get("DTEND"), recurrenceId = get("RECURRENCE-ID");
                if (dtStart == null) continue;
                string uidText = uid != null ? uid.Text : cal.Id + "#" + n;
                string id = Util.Hex(cal.Id + "/" + uidText + "/" + (recurrenceId != null ? recurrenceId.Value : ""), 26);
                DateTimeOffset start, end;
                JObject startJson = When(dtStart, cal.TimeZone, out start), endJson;
                if (dtEnd != null) endJson = When(dtEnd, cal.TimeZone, out end);
                else
                {
                    TimeSpan length = get("DURATION") != null ? Duration(get("DURATION").Value) : startJson["date"] != null ? TimeSpan.FromDays(1) : TimeSpan.Zero;
                    end = start + length;
                    endJson = startJson["date"] != null ? new JObject { ["date"] = end.ToString("yyyy-MM-dd") } : new JObject { ["dateTime"] = end.ToString("yyyy-MM-dd'T'HH:mm:sszzz") };
                    if (startJson["timeZone"] != null) endJson["timeZone"] = startJson["timeZone"];
                }
                Prop org = get("ORGANIZER");
                string organizer = org != null ? Regex.Replace(org.Value, "^mailto:", "", RegexOptions.IgnoreCase) : a.Email;
                Prop created = get("CREATED") ?? get("DTSTAMP"), modified = get("LAST-MODIFIED") ?? get("DTSTAMP");
                JObject json = new JObject
                {
                    ["kind"] = "calendar#event", ["etag"] = "\"" + Util.Hex(id + File.GetLastWriteTimeUtc(cal.File).Ticks, 16) + "\"", ["id"] = id,
                    ["status"] = get("STATUS") != null ? get("STATUS").Value.Trim().ToLowerInvariant() : "confirmed",
                    ["htmlLink"] = "https://www.google.com/calendar/event?eid=" + Util.Base64Url(Encoding.UTF8.GetBytes(id + " " + cal.Id)).TrimEnd('='),
                    ["created"] = Util.Rfc3339(created != null ? Instant(created) : File.GetCreationTimeUtc(cal.File)),
                    ["updated"] = Util.Rfc3339(modified != null ? Instant(modified) : File.GetLastWriteTimeUtc(cal.File)),
                };
                if (get("SUMMARY") != null) json["summary"] = get("SUMMARY").Text;
                if (get("DESCRIPTION") != null) json["description"] = get("DESCRIPTION").Text;
                if (get("LOCATION") != null) json["location"] = get("LOCATION").Text;
                JObject person = new JObject { ["email"] = organizer };
                if (org != null && org.P("CN") != null) person["displayName"] = org.P("CN");
                if (organizer.Equals(a.Email, StringComparison.OrdinalIgnoreCase)) person["self"] = true;
                json["creator"] = person;
                json["organizer"] = person.DeepClone();
                json["start"] = startJson;
                json["end"] = endJson;
                List<string> recurrence = own.Where(x => x.Name == "RRULE" || x.Name == "EXRULE" || x.Name == "RDATE" || x.Name == "EXDATE")
                    .Select(x => x.Name + string.Concat(x.Params.Select(kv => ";" + kv.Key + "=" + kv.Value)) + ":" + x.Value).ToList();
                if (recurrence.Count > 0) json["recurrence"] = new JArray(recurrence);
                if (recurrenceId != null)
                {
                    DateTimeOffset original;
                    json["recurringEventId"] = Util.Hex(cal.Id + "/" + uidText + "/", 26);
                    json["originalStartTime"] = When(recurrenceId, cal.TimeZone, out original);
                }
                if (get("TRANSP") != null && get("TRANSP").Value.Trim().Equals("TRANSPARENT", StringComparison.OrdinalIgnoreCase)) json["transparency"] = "transparent";
                if (get("CLASS") != null && get("CLASS").Value.Trim() != "") json["visibility"] = get("CLASS").Value.Trim().ToLowerInvariant();
                json["iCalUID"] = uid != null ? uid.Text : id + "@google.com";
                json["sequence"] = get("SEQUENCE") != null ? int.Parse(get("SEQUENCE").Value.Trim()) : 0;
                JArray attendees = new JArray();
                foreach (Prop att in own.Where(x => x.Name == "ATTENDEE"))
                {
                    string email = Regex.Replace(att.Value, "^mailto:", "", RegexOptions.IgnoreCase);
                    JObject one = new JObject { ["email"] = email };
                    if (att.P("CN") != null) one["displayName"] = att.P("CN");
                    if (email.Equals(organizer, StringComparison.OrdinalIgnoreCase)) one["organizer"] = true;
                    if (email.Equals(a.Email, StringComparison.OrdinalIgnoreCase)) one["self"] = true;
                    string status = (att.P("PARTSTAT") ?? "NEEDS-ACTION").ToUpperInvariant();
                    one["responseStatus"] = status == "ACCEPTED" ? "accepted" : status == "DECLINED" ? "declined" : status == "TENTATIVE" ? "tentative" : "needsAction";
                    if (string.Equals(att.P("ROLE"), "OPT-PARTICIPANT", StringComparison.OrdinalIgnoreCase)) one["optional"] = true;
                    attendees.Add(one);
                }
                if (attendees.Count > 0) json["attendees"] = attendees;
                JArray overrides = new JArray();
                foreach (List<Prop> alarm in Prop.Components(ev, "VALARM"))
                {
                    Prop trigger = alarm.FirstOrDefault(x => x.Name == "TRIGGER"), action = alarm.FirstOrDefault(x => x.Name == "ACTION");
                    if (trigger == null) continue;
                    double minutes = string.Equals(trigger.P("VALUE"), "DATE-TIME", StringComparison.OrdinalIgnoreCase)
                        ? (start - Instant(trigger)).TotalMinutes : -Duration(trigger.Value).TotalMinutes;
                    overrides.Add(new JObject
                    {
                        ["method"] = action != null && action.Value.Trim().Equals("EMAIL", StringComparison.OrdinalIgnoreCase) ? "email" : "popup",
                        ["minutes"] = (int)Math.Max(0, Math.Round(minutes)),
                    });
                }
                json["reminders"] = overrides.Count > 0 ? new JObject { ["useDefault"] = false, ["overrides"] = overrides } : new JObject { ["useDefault"] = true };
                events.Add(new CalEvent { Json = json, Start = start, End = end, Recurring = recurrence.Count > 0 });
            }
            // Events are always ordered by start time here, whatever orderBy asks; Google keeps an
            // unspecified order unless orderBy is given.
            return events.OrderBy(e => e.Start).ToList();
        }

        private static int Depth(List<Prop> props, int index)
        {
            int depth = 0;
            for (int i = 0; i < index; i++)
            {
                if (props[i].Name == "BEGIN") depth++;
                else if (props[i].Name == "END") depth--;
            }
            return props[index].Name == "END" ? depth - 1 : depth;
        }

        /// <summary>An iCalendar DATE or DATE-TIME as Calendar's EventDateTime (date, or dateTime with offset and timeZone).</summary>
        private static JObject When(Prop p, string calendarZone, out DateTimeOffset at)
        {
            string v = p.Value.Trim();
            DateTime d;
            if (string.Equals(p.P("VALUE"), "DATE", StringComparison.OrdinalIgnoreCase) || v.Length == 8)
            {
                d = DateTime.ParseExact(v.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
                at = new DateTimeOffset(d, TimeSpan.Zero);
                return new JObject { ["date"] = d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
            }
            d = DateTime.ParseExact(v.TrimEnd('Z', 'z'), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
            if (v.EndsWith("Z", StringComparison.OrdinalIgnoreCase))
            {
                at = new DateTimeOffset(d, TimeSpan.Zero);
                return new JObject { ["dateTime"] = d.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) };
            }
            string zone = p.P("TZID") ?? calendarZone;
            TimeSpan offset = TimeSpan.Zero;
            try { offset = TimeZoneInfo.FindSystemTimeZoneById(zone).GetUtcOffset(d); }
            catch (Exception ex) when (ex is TimeZoneNotFoundException || ex is InvalidTimeZoneException || ex is ArgumentException) { }
            at = new DateTimeOffset(d, offset);
            JObject json = new JObject { ["dateTime"] = at.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture) };
            if (p.P("TZID") != null) json["timeZone"] = p.P("TZID");
            return json;
        }

        private static DateTimeOffset Instant(Prop p)
        {
            DateTimeOffset at;
            When(p, "UTC", out at);
            return at;
        }

        /// <summary>An iCalendar DURATION such as -PT15M, P1D, P1W.</summary>
        private static TimeSpan Duration(string text)
        {
            Match m = Regex.Match(text.Trim(), @"^([+-]?)P(?:(\d+)W)?(?:(\d+)D)?(?:T(?:(\d+)H)?(?:(\d+)M)?(?:(\d+)S)?)?$");
            if (!m.Success) return TimeSpan.Zero;
            Func<int, int> n = g => m.Groups[g].Success ? int.Parse(m.Groups[g].Value) : 0;
            TimeSpan t = new TimeSpan(n(2) * 7 + n(3), n(4), n(5), n(6));
            return m.Groups[1].Value == "-" ? -t : t;
        }

        // ---- GData contacts feed ----

        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom", Gd = "http://schemas.google.com/g/2005",
            GContact = "http://schemas.google.com/contact/2008", OpenSearch = "http://a9.com/-/spec/opensearch/1.1/";
        private const string Rel = "http://schemas.google.com/g/2005#";

        private sealed class Contact
        {
            internal string Id, File;
            internal List<Prop> Props;
            internal string Photo;
        }

        private static List<Contact> ContactList(Account a)
        {
            string dir = a.Sub("contacts");
            List<Contact> list = new List<Contact>();
            if (!System.IO.Directory.Exists(dir)) return list;
            foreach (string file in System.IO.Directory.GetFiles(dir, "*.vcf").OrderBy(f => f, StringComparer.Ordinal))
            {
                List<List<Prop>> cards = Prop.Components(Prop.Read(file), "VCARD");
                for (int i = 0; i < cards.Count; i++)
                {
                    Prop photo = cards[i].FirstOrDefault(x => x.Name == "PHOTO");
                    string data = null;
                    if (photo != null && photo.Value.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && photo.Value.Contains("base64,"))
                        data = photo.Value.Substring(photo.Value.IndexOf("base64,") + 7);
                    else if (photo != null && Regex.IsMatch(photo.P("ENCODING") ?? "", "^(b|base64)$", RegexOptions.IgnoreCase))
                        data = photo.Value;
                    list.Add(new Contact
                    {
                        Id = Util.Hex(a.Email.ToLowerInvariant() + "/" + Path.GetFileName(file) + "#" + i, 16), File = file, Props = cards[i],
                        Photo = data != null ? Regex.Replace(data, @"\s", "") : null,
                    });
                }
            }
            return list;
        }

        private HttpResponse Contacts(HttpRequest r)
        {
            // m8/feeds/contacts/{user}/full[/{id}] and m8/feeds/photos/media/{user}/{id}
            bool photos = At(r, "m8", "feeds", "photos", "media", "*", "*");
            // Only the full projection of the contacts feed is served, and other projections such
            // as thin get a 404, unlike the Google contacts feed.
            if (!photos && !At(r, "m8", "feeds", "contacts", "*", "full")) return HttpResponse.Text(404, "Not Found");
            HttpResponse refused;
            Account a = UserOf(r, r.Path[photos ? 4 : 3], out refused);
            if (a == null) return refused;
            List<Contact> contacts = ContactList(a);
            if (photos)
            {
                Contact c = contacts.FirstOrDefault(x => x.Id == r.Path[5]);
                if (c == null || c.Photo == null) return HttpResponse.Text(404, "Photo not found");
                return new HttpResponse { ContentType = "image/*", Body = Convert.FromBase64String(c.Photo) };
            }
            string feedUri = r.Root + "m8/feeds/contacts/" + Uri.EscapeDataString(r.Path[3]) + "/full";
            if (r.Path.Length == 6)
            {
                Contact c = contacts.FirstOrDefault(x => x.Id == r.Path[5]);
                if (c == null) return HttpResponse.Text(404, "Contact not found.");
                return Xml(Entry(r, a, c, feedUri));
            }
            if (r.Path.Length != 5) return HttpResponse.Text(404, "Not Found");
            // Only start-index and max-results are read. Query parameters of the Google feed such
            // as q, updated-min, orderby, showdeleted and group are not applied, so every contact
            // of the account is counted and paged.
            int start = r.Int("start-index", 1, int.MaxValue), size = r.Int("max-results", 25, int.MaxValue);
            DateTime updated = contacts.Select(c => File.GetLastWriteTimeUtc(c.File)).DefaultIfEmpty(DateTime.UtcNow).Max();
            XElement feed = new XElement(Atom + "feed",
                new XAttribute(XNamespace.Xmlns + "openSearch", OpenSearch), new XAttribute(XNamespace.Xmlns + "gContact", GContact),
                new XAttribute(XNamespace.Xmlns + "gd", Gd), new XAttribute(Gd + "etag", "W/\"" + Util.Hex(a.Email + updated.Ticks, 20) + ".\""),
                new XElement(Atom + "id", a.Email), new XElement(Atom + "updated", Util.Rfc3339(updated)),
                new XElement(Atom + "category", new XAttribute("scheme", Rel + "kind"), new XAttribute("term", "http://schemas.google.com/contact/2008#contact")),
                new XElement(Atom + "title", a.Email + "'s Contacts"),
                new XElement(Atom + "link", new XAttribute("rel", "http://schemas.google.com/g/2005#feed"), new XAttribute("type", "application/atom+xml"), new XAttribute("href", feedUri)),
                new XElement(Atom + "link", new XAttribute("rel", "self"), new XAttribute("type", "application/atom+xml"),
                    new XAttribute("href", feedUri + "?start-index=" + start + "&max-results=" + size)));
            if (start - 1 + size < contacts.Count)
                feed.Add(new XElement(Atom + "link", new XAttribute("rel", "next"), new XAttribute("type", "application/atom+xml"),
                    new XAttribute("href", feedUri + "?start-index=" + (start + size) + "&max-results=" + size)));
            feed.Add(new XElement(Atom + "author", new XElement(Atom + "name", a.Email), new XElement(Atom + "email", a.Email)),
                new XElement(Atom + "generator", new XAttribute("version", "1.0"), new XAttribute("uri", "http://www.google.com/m8/feeds"), "Contacts"),
                new XElement(OpenSearch + "totalResults", contacts.Count), new XElement(OpenSearch + "startIndex", start),
                new XElement(OpenSearch + "itemsPerPage", size));
            foreach (Contact c in contacts.Skip(start - 1).Take(size)) feed.Add(Entry(r, a, c, feedUri));
            return Xml(feed);
        }

        private static HttpResponse Xml(XElement root)
        {
            return new HttpResponse
            {
                ContentType = "application/atom+xml; charset=UTF-8; type=" + (root.Name.LocalName == "feed" ? "feed" : "entry"),
                Body = Encoding.UTF8.GetBytes("<?xml version='1.0' encoding='UTF-8'?>" + root.ToString(SaveOptions.DisableFormatting)),
            };
        }

        /// <summary>A vCard as a contacts-feed entry (gd:name, gd:email, gd:phoneNumber, gd:structuredPostalAddress, gd:organization, ...).</summary>
        private static XElement Entry(HttpRequest r, Account a, Contact c, string feedUri)
        {
            Func<string, Prop> get = n => c.Props.FirstOrDefault(x => x.Name == n);
            Func<Prop, string, string> rel = (p, fallback) => Rel + (p.Types.Contains("work") ? "work" : p.Types.Contains("home") ? "home" : fallback);
            DateTimeOffset updated = File.GetLastWriteTimeUtc(c.File);
            Prop fn = get("FN"), n = get("N"), note = get("NOTE"), org = get("ORG"), title = get("TITLE"), nick = get("NICKNAME"), bday = get("BDAY");
            string[] np = n != null ? n.Parts : new string[0];
            Func<int, string> part = i => i < np.Length && np[i].Trim() != "" ? np[i].Trim() : null;
            string full = fn != null && fn.Text.Trim() != "" ? fn.Text.Trim() : string.Join(" ", new[] { part(3), part(1), part(2), part(0), part(4) }.Where(x => x != null));
            XElement e = new XElement(Atom + "entry",
                new XAttribute(XNamespace.Xmlns + "gContact", GContact), new XAttribute(XNamespace.Xmlns + "gd", Gd),
                new XAttribute(Gd + "etag", "\"" + Util.Hex(c.Id + updated.Ticks, 20) + ".\""),
                new XElement(Atom + "id", "http://www.google.com/m8/feeds/contacts/" + Uri.EscapeDataString(a.Email) + "/base/" + c.Id),
                new XElement(Atom + "updated", Util.Rfc3339(updated)),
                new XElement(Atom + "category", new XAttribute("scheme", Rel + "kind"), new XAttribute("term", "http://schemas.google.com/contact/2008#contact")),
                new XElement(Atom + "title", full));
            if (note != null) e.Add(new XElement(Atom + "content", new XAttribute("type", "text"), note.Text));
            XElement photo = new XElement(Atom + "link", new XAttribute("rel", "http://schemas.google.com/contacts/2008/rel#photo"), new XAttribute("type", "image/*"),
                new XAttribute("href", r.Root + "m8/feeds/photos/media/" + Uri.EscapeDataString(a.Email) + "/" + c.Id));
            if (c.Photo != null) photo.Add(new XAttribute(Gd + "etag", "\"" + Util.Hex(c.Photo, 20) + "\""));
            e.Add(photo,
                new XElement(Atom + "link", new XAttribute("rel", "self"), new XAttribute("type", "application/atom+xml"), new XAttribute("href", feedUri + "/" + c.Id)),
                new XElement(Atom + "link", new XAttribute("rel", "edit"), new XAttribute("type", "application/atom+xml"), new XAttribute("href", feedUri + "/" + c.Id)));
            XElement name = new XElement(Gd + "name");
            if (part(1) != null) name.Add(new XElement(Gd + "givenName", part(1)));
            if (part(2) != null) name.Add(new XElement(Gd + "additionalName", part(2)));
            if (part(0) != null) name.Add(new XElement(Gd + "familyName", part(0)));
            if (part(3) != null) name.Add(new XElement(Gd + "namePrefix", part(3)));
            if (part(4) != null) name.Add(new XElement(Gd + "nameSuffix", part(4)));
            if (full != "") name.Add(new XElement(Gd + "fullName", full));
            e.Add(name);
            if (nick != null) e.Add(new XElement(GContact + "nickname", nick.Text));
            if (bday != null)
            {
                string digits = bday.Value.Trim().Replace("-", "");
                if (digits.Length >= 8) e.Add(new XElement(GContact + "birthday", new XAttribute("when", digits.Substring(0, 4) + "-" + digits.Substring(4, 2) + "-" + digits.Substring(6, 2))));
            }
            if (org != null || title != null)
            {
                XElement o = new XElement(Gd + "organization", new XAttribute("rel", Rel + "work"), new XAttribute("primary", "true"));
                if (org != null) o.Add(new XElement(Gd + "orgName", org.Parts[0]));
                if (org != null && org.Parts.Length > 1 && org.Parts[1] != "") o.Add(new XElement(Gd + "orgDepartment", org.Parts[1]));
                if (title != null) o.Add(new XElement(Gd + "orgTitle", title.Text));
                e.Add(o);
            }
            List<Prop> emails = c.Props.Where(x => x.Name == "EMAIL").ToList();
            foreach (Prop m in emails)
            {
                XElement x = new XElement(Gd + "email", new XAttribute("rel", rel(m, "other")), new XAttribute("address", m.Text.Trim()));
                if (m.Types.Contains("pref") || m.P("PREF") == "1" || (m == emails[0] && !emails.Any(y => y.Types.Contains("pref")))) x.Add(new XAttribute("primary", "true"));
                e.Add(x);
            }
            foreach (Prop im in c.Props.Where(x => x.Name == "IMPP" || Regex.IsMatch(x.Name, "^X-(AIM|ICQ|JABBER|MSN|YAHOO|SKYPE|QQ|GOOGLE-TALK|GTALK)$")))
            {
                string proto = im.Name == "IMPP" ? im.Value.Split(':')[0].ToUpperInvariant() : im.Name.Substring(2);
                proto = proto == "XMPP" ? "JABBER" : proto == "GTALK" || proto == "GOOGLE-TALK" ? "GOOGLE_TALK" : proto;
                e.Add(new XElement(Gd + "im", new XAttribute("address", im.Name == "IMPP" ? im.Value.Substring(im.Value.IndexOf(':') + 1) : im.Text),
                    new XAttribute("protocol", Rel + proto), new XAttribute("rel", Rel + "other")));
            }
            foreach (Prop tel in c.Props.Where(x => x.Name == "TEL"))
            {
                HashSet<string> t = tel.Types;
                string kind = t.Contains("fax") ? (t.Contains("home") ? "home_fax" : t.Contains("work") ? "work_fax" : "other_fax")
                    : t.Contains("cell") || t.Contains("mobile") ? "mobile" : t.Contains("pager") ? "pager" : t.Contains("car") ? "car"
                    : t.Contains("isdn") ? "isdn" : t.Contains("main") ? "main" : t.Contains("x-company_main") || t.Contains("company") ? "company_main"
                    : t.Contains("textphone") || t.Contains("tty") ? "tty_tdd" : t.Contains("x-assistant") || t.Contains("assistant") ? "assistant"
                    : t.Contains("x-callback") || t.Contains("callback") ? "callback" : t.Contains("x-radio") || t.Contains("radio") ? "radio"
                    : t.Contains("x-telex") || t.Contains("telex") ? "telex" : t.Contains("home") ? "home" : t.Contains("work") ? "work" : "other";
                string number = Regex.Replace(tel.Text, "^tel:", "", RegexOptions.IgnoreCase).Trim();
                e.Add(new XElement(Gd + "phoneNumber", new XAttribute("rel", Rel + kind), number));
            }
            foreach (Prop adr in c.Props.Where(x => x.Name == "ADR"))
            {
                string[] ap = adr.Parts;
                Func<int, string> at = i => i < ap.Length ? ap[i].Trim() : "";
                XElement x = new XElement(Gd + "structuredPostalAddress", new XAttribute("rel", rel(adr, "other")));
                string street = string.Join("\n", new[] { at(1), at(2) }.Where(s => s != ""));
                if (street != "") x.Add(new XElement(Gd + "street", street));
                if (at(0) != "") x.Add(new XElement(Gd + "pobox", at(0)));
                if (at(3) != "") x.Add(new XElement(Gd + "city", at(3)));
                if (at(4) != "") x.Add(new XElement(Gd + "region", at(4)));
                if (at(5) != "") x.Add(new XElement(Gd + "postcode", at(5)));
                if (at(6) != "") x.Add(new XElement(Gd + "country", at(6)));
                x.Add(new XElement(Gd + "formattedAddress", string.Join("\n", new[] { at(0), street, (at(5) + " " + at(3)).Trim(), at(4), at(6) }.Where(s => s != ""))));
                e.Add(x);
            }
            foreach (Prop url in c.Props.Where(x => x.Name == "URL"))
                e.Add(new XElement(GContact + "website", new XAttribute("href", url.Text.Trim()), new XAttribute("rel", url.Types.Contains("work") ? "work" : "home-page")));
            foreach (Prop ann in c.Props.Where(x => x.Name == "ANNIVERSARY" || x.Name == "X-ANNIVERSARY"))
            {
                string digits = ann.Value.Trim().Replace("-", "");
                if (digits.Length >= 8)
                    e.Add(new XElement(GContact + "event", new XAttribute("rel", "anniversary"),
                        new XElement(Gd + "when", new XAttribute("startTime", digits.Substring(0, 4) + "-" + digits.Substring(4, 2) + "-" + digits.Substring(6, 2)))));
            }
            foreach (Prop rr in c.Props.Where(x => x.Name == "RELATED" || Regex.IsMatch(x.Name, "^X-(SPOUSE|MANAGER|ASSISTANT|CHILD)$")))
            {
                string kind = rr.Name == "RELATED" ? (rr.Types.FirstOrDefault() ?? "friend").ToLowerInvariant() : rr.Name.Substring(2).ToLowerInvariant();
                e.Add(new XElement(GContact + "relation", new XAttribute("rel", kind), rr.Text));
            }
            return e;
        }
    }
}

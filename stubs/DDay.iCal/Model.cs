// Stand-in for the DDay.iCal library (not available; Ical.Net does not restore on net48): an own small iCalendar writer/reader with only the members this project calls.
// No caller loads .ics files (they only build calendars and serialize them), so only the writer side exists.
//
// DDay.iCal: the object model the callers build.
// Callers: GMailDownloaderDataSource.Calendar.cs (CreateICSFile, createCalendarEvent,
// WriteCalenderEntry), GMailDownloaderDataSource FileWriterManager.cs (WriteCalenderEntry), GoogleReader CalendarManager.cs
// (createCalendarEvent, ResumeCalendarDownloadingItem, CreateSysMessingAppointmentItem, WriteCalenderEntry),
// GoogleReader WriteCalendarEntry.cs and GMailDownloaderDataSourceFactory.cs (iCalendar fields).

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using DDay.iCal.Components;

namespace DDay.iCal
{
    /// <summary>A calendar (VCALENDAR) holding the components created with <see cref="Create{T}"/>.</summary>
    public class iCalendar
    {
        private readonly List<RecurringComponent> m_components = new List<RecurringComponent>();

        public iCalendar()
        {
        }

        /// <summary>Creates a component (Create&lt;Event&gt;() gives a VEVENT) and adds it to this calendar.</summary>
        public T Create<T>() where T : RecurringComponent, new()
        {
            T component = new T();
            m_components.Add(component);
            return component;
        }

        internal IList<RecurringComponent> Components
        {
            get { return m_components; }
        }
    }

    /// <summary>A component that can carry a RECURRENCE-ID.</summary>
    public class RecurringComponent
    {
        /// <summary>Creates a component with the given name; its RecurrenceID is not set.</summary>
        public RecurringComponent(string name)
        {
            Name = name;
        }

        /// <summary>RECURRENCE-ID (null when not set).</summary>
        public iCalDateTime RecurrenceID { get; set; }

        internal string Name { get; private set; }
    }

    /// <summary>VEVENT.</summary>
    public class Event : RecurringComponent
    {
        private EventStatus? m_status;

        public Event()
            : base(ComponentNames.Event)
        {
            UID = Guid.NewGuid().ToString();
            DTStamp = DateTime.UtcNow;
            Attendees = new List<Attendee>();
            Attachments = new List<Attachment>();
            RecurrenceRules = new List<IRecurrencePattern>();
            Alarms = new List<IAlarm>();
        }

        /// <summary>SUMMARY.</summary>
        public string Summary { get; set; }

        /// <summary>DESCRIPTION.</summary>
        public string Description { get; set; }

        /// <summary>LOCATION.</summary>
        public string Location { get; set; }

        /// <summary>CLASS (written upper-case).</summary>
        public string Class { get; set; }

        /// <summary>URL.</summary>
        public Uri Url { get; set; }

        /// <summary>UID (a new GUID until set).</summary>
        public string UID { get; set; }

        /// <summary>ORGANIZER.</summary>
        public Organizer Organizer { get; set; }

        /// <summary>STATUS (written only once set).</summary>
        public EventStatus Status
        {
            get { return m_status ?? EventStatus.Tentative; }
            set { m_status = value; }
        }

        /// <summary>CREATED.</summary>
        public iCalDateTime Created { get; set; }

        /// <summary>DTSTART.</summary>
        public iCalDateTime Start { get; set; }

        /// <summary>DTEND.</summary>
        public iCalDateTime End { get; set; }

        /// <summary>ATTENDEE properties.</summary>
        public IList<Attendee> Attendees { get; private set; }

        /// <summary>ATTACH properties.</summary>
        public IList<Attachment> Attachments { get; private set; }

        /// <summary>RRULE (and EXRULE/RDATE/EXDATE) properties.</summary>
        public IList<IRecurrencePattern> RecurrenceRules { get; private set; }

        /// <summary>VALARM sub-components.</summary>
        public IList<IAlarm> Alarms { get; private set; }

        internal bool HasStatus
        {
            get { return m_status.HasValue; }
        }

        /// <summary>DTSTAMP: the creation time of this object, UTC.</summary>
        internal DateTime DTStamp { get; private set; }
    }

    /// <summary>STATUS values of a VEVENT.</summary>
    public enum EventStatus
    {
        Tentative,
        Confirmed,
        Cancelled,
    }

    /// <summary>ORGANIZER (a CAL-ADDRESS such as "mailto:someone@example.com").</summary>
    public class Organizer
    {
        public Organizer(string value)
        {
            Value = value;
        }

        internal string Value { get; private set; }
    }

    /// <summary>ATTENDEE (a CAL-ADDRESS).</summary>
    public class Attendee
    {
        public Attendee(Uri value)
        {
            Value = value;
        }

        internal Uri Value { get; private set; }
    }

    /// <summary>ATTACH with inline binary data (written as ENCODING=BASE64;VALUE=BINARY plus the added parameters).</summary>
    public class Attachment
    {
        public Attachment()
        {
            Parameters = new NameValueCollection();
        }

        /// <summary>The attachment bytes (an attachment without data is not written).</summary>
        public byte[] Data { get; set; }

        /// <summary>Extra property parameters, e.g. Add("X-FILENAME", name).</summary>
        public NameValueCollection Parameters { get; private set; }
    }

    /// <summary>A DATE or DATE-TIME value, optionally with a TZID.</summary>
    public class iCalDateTime
    {
        /// <summary>A DATE-TIME; a UTC or local value without TZID is written in UTC ("Z"), an unspecified one as floating time.</summary>
        public iCalDateTime(DateTime value)
        {
            Value = value;
            HasTime = true;
        }

        /// <summary>A DATE (all-day) value.</summary>
        public iCalDateTime(int year, int month, int day)
        {
            Value = new DateTime(year, month, day);
            HasTime = false;
        }

        /// <summary>A DATE-TIME value (floating unless a TZID is set).</summary>
        public iCalDateTime(int year, int month, int day, int hour, int minute, int second)
        {
            Value = new DateTime(year, month, day, hour, minute, second);
            HasTime = true;
        }

        /// <summary>The TZID parameter (ignored for DATE values, where RFC 5545 forbids it).</summary>
        public string TZID { get; set; }

        internal DateTime Value { get; private set; }

        internal bool HasTime { get; private set; }
    }

    /// <summary>A recurrence rule.</summary>
    public interface IRecurrencePattern
    {
        /// <summary>UNTIL (DateTime.MinValue when the rule has none).</summary>
        DateTime Until { get; set; }
    }

    /// <summary>
    /// A recurrence rule built from a rule text: "FREQ=WEEKLY;..." or a whole Google recurrence line
    /// ("RRULE:FREQ=...", and also "EXRULE:", "RDATE...:" or "EXDATE...:", which are written back as they are).
    /// </summary>
    public class RecurrencePattern : IRecurrencePattern
    {
        private static readonly string[] s_propertyNames = { "RRULE", "EXRULE", "RDATE", "EXDATE" };

        public RecurrencePattern(string value)
        {
            if (value == null) throw new ArgumentNullException("value");
            string text = value.Trim();
            PropertyName = "RRULE";
            PropertyParameters = string.Empty;

            int colon = text.IndexOf(':');
            if (colon > 0)
            {
                string head = text.Substring(0, colon);
                int semicolon = head.IndexOf(';');
                string name = (semicolon >= 0 ? head.Substring(0, semicolon) : head).Trim().ToUpperInvariant();
                if (Array.IndexOf(s_propertyNames, name) >= 0)
                {
                    PropertyName = name;
                    PropertyParameters = semicolon >= 0 ? head.Substring(semicolon) : string.Empty;
                    text = text.Substring(colon + 1).Trim();
                }
            }
            RawValue = text;
            Parts = new List<KeyValuePair<string, string>>();

            if (!IsRule)
            {
                return;
            }

            foreach (string part in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0) throw new ArgumentException("Not a recurrence rule part: \"" + part + "\" in \"" + value + "\".", "value");
                Parts.Add(new KeyValuePair<string, string>(part.Substring(0, eq).Trim().ToUpperInvariant(), part.Substring(eq + 1).Trim()));
            }
            if (!Parts.Exists(p => p.Key == "FREQ"))
            {
                throw new ArgumentException("A recurrence rule needs FREQ: \"" + value + "\".", "value");
            }

            KeyValuePair<string, string> until = Parts.Find(p => p.Key == "UNTIL");
            if (until.Key != null)
            {
                string u = until.Value;
                UntilUtc = u.EndsWith("Z", StringComparison.OrdinalIgnoreCase);
                string digits = UntilUtc ? u.Substring(0, u.Length - 1) : u;
                DateTime parsed;
                if (DateTime.TryParseExact(digits, "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                {
                    Until = parsed;
                }
                else if (DateTime.TryParseExact(digits, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                {
                    Until = parsed;
                    UntilDateOnly = true;
                }
            }
        }

        /// <summary>UNTIL (DateTime.MinValue when the rule has none); a set value replaces the rule's UNTIL part.</summary>
        public DateTime Until { get; set; }

        internal string PropertyName { get; private set; }

        internal string PropertyParameters { get; private set; }

        internal string RawValue { get; private set; }

        internal List<KeyValuePair<string, string>> Parts { get; private set; }

        internal bool UntilUtc { get; private set; }

        internal bool UntilDateOnly { get; private set; }

        internal bool IsRule
        {
            get { return PropertyName == "RRULE" || PropertyName == "EXRULE"; }
        }
    }

    /// <summary>VALARM.</summary>
    public interface IAlarm
    {
        AlarmAction Action { get; set; }

        ITrigger Trigger { get; set; }
    }

    /// <summary>VALARM (ACTION defaults to DISPLAY; an alarm without a trigger is not written).</summary>
    public class Alarm : IAlarm
    {
        public Alarm()
        {
        }

        public AlarmAction Action { get; set; }

        public ITrigger Trigger { get; set; }
    }

    /// <summary>ACTION values of a VALARM.</summary>
    public enum AlarmAction
    {
        /// <summary>
        /// Only Display and Email exist here. DDay.iCal's AlarmAction also has Audio and Procedure.
        /// An unset Action reads as Display only because Display is the first member of this enum.
        /// </summary>
        Display,
        Email,
    }

    /// <summary>TRIGGER.</summary>
    public interface ITrigger
    {
    }

    /// <summary>TRIGGER as a duration relative to the start (written as given: a positive span is after the start).</summary>
    public class Trigger : ITrigger
    {
        public Trigger(TimeSpan duration)
        {
            Duration = duration;
        }

        internal TimeSpan Duration { get; private set; }
    }
}

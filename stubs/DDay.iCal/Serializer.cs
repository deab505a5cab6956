// Stand-in for the DDay.iCal library (not available; Ical.Net does not restore on net48): an own small iCalendar writer/reader with only the members this project calls.
// No caller loads .ics files (they only build calendars and serialize them), so only the writer side exists.
//
// DDay.iCal.Serialization.iCalendar: iCalendarSerializer.Serialize(iCalendar, path) writes RFC 5545 text.
// Callers: GMailDownloaderDataSource.Calendar.cs WriteCalenderEntry,
// GMailDownloaderDataSource FileWriterManager.cs WriteCalenderEntry, GoogleReader CalendarManager.cs WriteCalenderEntry.
// Their readICS code splits the file on "END:VEVENT" lines and re-creates the header with
// "PRODID:-//ddaysoftware.com//NONSGML DDay.iCal 1.0//EN", so the writer puts the VEVENTs one after the
// other right after the three header lines, and ends with END:VCALENDAR. DDay.iCal.Components only holds
// the component names (it exists because callers import that namespace).

using System;
using System.Globalization;
using System.IO;
using System.Text;
using DDay.iCal.Components;
using Cal = DDay.iCal;

namespace DDay.iCal.Components
{
    /// <summary>Component names written by the serializer.</summary>
    internal static class ComponentNames
    {
        internal const string Calendar = "VCALENDAR";
        internal const string Event = "VEVENT";
        internal const string Alarm = "VALARM";
    }
}

namespace DDay.iCal.Serialization.iCalendar
{
    /// <summary>Writes an <see cref="Cal.iCalendar"/> as iCalendar (RFC 5545) text.</summary>
    public class iCalendarSerializer
    {
        public iCalendarSerializer()
        {
        }

        /// <summary>Writes the calendar to <paramref name="filename"/> (UTF-8 without BOM, CRLF lines), replacing the file.</summary>
        public void Serialize(Cal.iCalendar iCal, string filename)
        {
            if (iCal == null) throw new ArgumentNullException("iCal");
            if (filename == null) throw new ArgumentNullException("filename");
            File.WriteAllText(filename, IcsWriter.Write(iCal), new UTF8Encoding(false));
        }
    }

    /// <summary>The RFC 5545 text writer behind <see cref="iCalendarSerializer"/>.</summary>
    internal static class IcsWriter
    {
        internal const string ProductId = "-//ddaysoftware.com//NONSGML DDay.iCal 1.0//EN";
        private const int MaxLineOctets = 75;

        internal static string Write(Cal.iCalendar calendar)
        {
            StringBuilder sb = new StringBuilder();
            Line(sb, "BEGIN:" + ComponentNames.Calendar);
            Line(sb, "VERSION:2.0");
            Line(sb, "PRODID:" + ProductId);
            // Only VEVENT components are written, so any other component in the calendar is
            // silently dropped. The DDay.iCal serializer also writes the calendar's other
            // components, such as to-dos and journals.
            foreach (Cal.RecurringComponent component in calendar.Components)
            {
                Cal.Event ev = component as Cal.Event;
                if (ev != null)
                {
                    WriteEvent(sb, ev);
                }
            }
            Line(sb, "END:" + ComponentNames.Calendar);
            return sb.ToString();
        }

        private static void WriteEvent(StringBuilder sb, Cal.Event ev)
        {
            Line(sb, "BEGIN:" + ComponentNames.Event);
            Line(sb, "DTSTAMP:" + ev.DTStamp.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(ev.UID)) Line(sb, "UID:" + Text(ev.UID));
            if (ev.Created != null) Line(sb, DateProperty("CREATED", ev.Created));
            if (ev.Start != null) Line(sb, DateProperty("DTSTART", ev.Start));
            if (ev.End != null) Line(sb, DateProperty("DTEND", ev.End));
            if (ev.RecurrenceID != null) Line(sb, DateProperty("RECURRENCE-ID", ev.RecurrenceID));
            if (ev.Summary != null) Line(sb, "SUMMARY:" + Text(ev.Summary));
            if (ev.Description != null) Line(sb, "DESCRIPTION:" + Text(ev.Description));
            if (ev.Location != null) Line(sb, "LOCATION:" + Text(ev.Location));
            if (!string.IsNullOrEmpty(ev.Class)) Line(sb, "CLASS:" + Text(ev.Class.ToUpperInvariant()));
            if (ev.HasStatus) Line(sb, "STATUS:" + StatusText(ev.Status));
            if (ev.Url != null) Line(sb, "URL:" + Raw(ev.Url.IsAbsoluteUri ? ev.Url.AbsoluteUri : ev.Url.OriginalString));
            if (ev.Organizer != null && !string.IsNullOrEmpty(ev.Organizer.Value)) Line(sb, "ORGANIZER:" + Raw(ev.Organizer.Value));

            foreach (Cal.Attendee attendee in ev.Attendees)
            {
                if (attendee != null && attendee.Value != null)
                {
                    Line(sb, "ATTENDEE:" + Raw(attendee.Value.IsAbsoluteUri ? attendee.Value.AbsoluteUri : attendee.Value.OriginalString));
                }
            }

            foreach (Cal.Attachment attachment in ev.Attachments)
            {
                if (attachment != null && attachment.Data != null)
                {
                    Line(sb, AttachProperty(attachment));
                }
            }

            foreach (Cal.IRecurrencePattern pattern in ev.RecurrenceRules)
            {
                Cal.RecurrencePattern rule = pattern as Cal.RecurrencePattern;
                if (rule != null)
                {
                    Line(sb, RecurrenceProperty(rule));
                }
            }

            foreach (Cal.IAlarm alarm in ev.Alarms)
            {
                Cal.Trigger trigger = alarm != null ? alarm.Trigger as Cal.Trigger : null;
                if (trigger == null)
                {
                    continue;
                }
                // Every alarm is written with the event summary, or "Reminder" when the summary is
                // empty, as its description. The alarm's own description and attendees are never
                // read here, whereas DDay.iCal writes the properties the alarm itself holds.
                string text = !string.IsNullOrEmpty(ev.Summary) ? ev.Summary : "Reminder";
                Line(sb, "BEGIN:" + ComponentNames.Alarm);
                Line(sb, "ACTION:" + (alarm.Action == Cal.AlarmAction.Email ? "EMAIL" : "DISPLAY"));
                Line(sb, "TRIGGER:" + Duration(trigger.Duration));
                Line(sb, "DESCRIPTION:" + Text(text));
                if (alarm.Action == Cal.AlarmAction.Email)
                {
                    Line(sb, "SUMMARY:" + Text(text));
                    if (ev.Organizer != null && !string.IsNullOrEmpty(ev.Organizer.Value))
                    {
                        Line(sb, "ATTENDEE:" + Raw(ev.Organizer.Value));
                    }
                }
                Line(sb, "END:" + ComponentNames.Alarm);
            }

            Line(sb, "END:" + ComponentNames.Event);
        }

        private static string StatusText(Cal.EventStatus status)
        {
            switch (status)
            {
                case Cal.EventStatus.Confirmed: return "CONFIRMED";
                case Cal.EventStatus.Cancelled: return "CANCELLED";
                default: return "TENTATIVE";
            }
        }

        /// <summary>NAME;VALUE=DATE:yyyyMMdd, NAME;TZID=..:yyyyMMddTHHmmss, NAME:...Z (UTC/local values) or floating time.</summary>
        private static string DateProperty(string name, Cal.iCalDateTime value)
        {
            if (!value.HasTime)
            {
                return name + ";VALUE=DATE:" + value.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            if (!string.IsNullOrEmpty(value.TZID))
            {
                return name + ";TZID=" + ParameterValue(value.TZID) + ":" + value.Value.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
            }
            DateTime dt = value.Value;
            if (dt.Kind == DateTimeKind.Local)
            {
                dt = dt.ToUniversalTime();
            }
            return name + ":" + dt.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + (dt.Kind == DateTimeKind.Utc ? "Z" : string.Empty);
        }

        private static string AttachProperty(Cal.Attachment attachment)
        {
            StringBuilder sb = new StringBuilder("ATTACH");
            sb.Append(";ENCODING=BASE64;VALUE=BINARY");
            foreach (string key in attachment.Parameters.AllKeys)
            {
                if (string.IsNullOrEmpty(key)) continue;
                if (string.Equals(key, "ENCODING", StringComparison.OrdinalIgnoreCase) || string.Equals(key, "VALUE", StringComparison.OrdinalIgnoreCase)) continue;
                string[] values = attachment.Parameters.GetValues(key);
                if (values == null) continue;
                StringBuilder joined = new StringBuilder();
                foreach (string v in values)
                {
                    if (v == null) continue;
                    if (joined.Length > 0) joined.Append(',');
                    joined.Append(ParameterValue(v));
                }
                if (joined.Length == 0) continue;
                sb.Append(';').Append(Raw(key)).Append('=').Append(joined);
            }
            sb.Append(':').Append(Convert.ToBase64String(attachment.Data));
            return sb.ToString();
        }

        private static string RecurrenceProperty(Cal.RecurrencePattern rule)
        {
            if (!rule.IsRule)
            {
                return rule.PropertyName + Raw(rule.PropertyParameters) + ":" + Raw(rule.RawValue);
            }

            StringBuilder value = new StringBuilder();
            bool untilWritten = false;
            foreach (var part in rule.Parts)
            {
                string partValue = part.Value;
                if (part.Key == "UNTIL" && rule.Until != DateTime.MinValue)
                {
                    partValue = UntilText(rule);
                    untilWritten = true;
                }
                if (value.Length > 0) value.Append(';');
                value.Append(part.Key).Append('=').Append(partValue);
            }
            if (!untilWritten && rule.Until != DateTime.MinValue)
            {
                value.Append(";UNTIL=").Append(UntilText(rule));
            }
            return rule.PropertyName + Raw(rule.PropertyParameters) + ":" + Raw(value.ToString());
        }

        private static string UntilText(Cal.RecurrencePattern rule)
        {
            DateTime until = rule.Until;
            if (rule.UntilDateOnly && until.TimeOfDay == TimeSpan.Zero)
            {
                return until.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            bool utc = rule.UntilUtc || until.Kind == DateTimeKind.Utc;
            if (!utc && until.Kind == DateTimeKind.Local)
            {
                until = until.ToUniversalTime();
                utc = true;
            }
            return until.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + (utc ? "Z" : string.Empty);
        }

        /// <summary>An RFC 5545 dur-value: [-]P[nD][T[nH][nM][nS]].</summary>
        internal static string Duration(TimeSpan span)
        {
            StringBuilder sb = new StringBuilder();
            if (span < TimeSpan.Zero)
            {
                sb.Append('-');
                span = span.Duration();
            }
            sb.Append('P');
            if (span.Days > 0)
            {
                sb.Append(span.Days.ToString(CultureInfo.InvariantCulture)).Append('D');
            }
            if (span.Hours > 0 || span.Minutes > 0 || span.Seconds > 0 || span.Days == 0)
            {
                sb.Append('T');
                if (span.Hours > 0) sb.Append(span.Hours.ToString(CultureInfo.InvariantCulture)).Append('H');
                if (span.Minutes > 0) sb.Append(span.Minutes.ToString(CultureInfo.InvariantCulture)).Append('M');
                if (span.Seconds > 0 || (span.Hours == 0 && span.Minutes == 0)) sb.Append(span.Seconds.ToString(CultureInfo.InvariantCulture)).Append('S');
            }
            return sb.ToString();
        }

        /// <summary>TEXT escaping: backslash, semicolon, comma and line breaks.</summary>
        private static string Text(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case ';': sb.Append("\\;"); break;
                    case ',': sb.Append("\\,"); break;
                    case '\r':
                        if (i + 1 < value.Length && value[i + 1] == '\n') i++;
                        sb.Append("\\n");
                        break;
                    case '\n': sb.Append("\\n"); break;
                    default:
                        if (c >= 0x20 || c == '\t') sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Non-TEXT values (URIs, rules): control characters removed so the value stays on its line.</summary>
        private static string Raw(string value)
        {
            if (value == null) return string.Empty;
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c >= 0x20 || c == '\t') sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>A parameter value, double-quoted when it holds ':', ';' or ','.</summary>
        private static string ParameterValue(string value)
        {
            string clean = Raw(value).Replace("\"", string.Empty);
            return clean.IndexOfAny(new[] { ':', ';', ',' }) >= 0 ? "\"" + clean + "\"" : clean;
        }

        /// <summary>Appends a content line with CRLF, folded at 75 octets (continuation lines start with a space).</summary>
        private static void Line(StringBuilder sb, string line)
        {
            int octets = 0;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                int units = char.IsHighSurrogate(c) && i + 1 < line.Length && char.IsLowSurrogate(line[i + 1]) ? 2 : 1;
                int size = c < 0x80 ? 1 : (units == 2 ? 4 : (c < 0x800 ? 2 : 3));
                if (octets + size > MaxLineOctets)
                {
                    sb.Append("\r\n ");
                    octets = 1;
                }
                sb.Append(line, i, units);
                octets += size;
                i += units - 1;
            }
            sb.Append("\r\n");
        }
    }
}

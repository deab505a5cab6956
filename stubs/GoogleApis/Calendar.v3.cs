// Stand-in for the Google.Apis.Calendar.v3 client package (not served here): only the members this project calls, built on the real Google.Apis core; requests go to the service's BaseUri.

using System;
using System.Collections.Generic;
using Google.Apis.Clients;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3
{
    /// <summary>The Calendar API v3 service.</summary>
    public class CalendarService : BaseClientService
    {
        /// <summary>The API version.</summary>
        public const string Version = "v3";

        private const string DefaultRoot = "https://www.googleapis.com/";
        private const string ServicePath = "calendar/v3/";

        /// <summary>Constructs a new service with default settings.</summary>
        public CalendarService() : this(new Initializer())
        {
        }

        /// <summary>Constructs a new service.</summary>
        public CalendarService(Initializer initializer) : base(initializer)
        {
            CalendarList = new CalendarListResource(this);
            Calendars = new CalendarsResource(this);
            Events = new EventsResource(this);
        }

        /// <inheritdoc/>
        public override IList<string> Features => new string[0];

        /// <inheritdoc/>
        public override string Name => "calendar";

        /// <inheritdoc/>
        public override string BaseUri => GetEffectiveUri(BaseUriOverride, GoogleApiEndpoint.Resolve(DefaultRoot, ServicePath));

        /// <inheritdoc/>
        public override string BasePath => ServicePath;

        /// <summary>OAuth 2.0 scopes used by this project.</summary>
        public class Scope
        {
            /// <summary>See, edit, share and permanently delete all the calendars you can access.</summary>
            public static string Calendar = "https://www.googleapis.com/auth/calendar";
        }

        /// <summary>Gets the CalendarList resource.</summary>
        public virtual CalendarListResource CalendarList { get; }

        /// <summary>Gets the Calendars resource.</summary>
        public virtual CalendarsResource Calendars { get; }

        /// <summary>Gets the Events resource.</summary>
        public virtual EventsResource Events { get; }
    }

    /// <summary>The "calendarList" collection of methods.</summary>
    public class CalendarListResource
    {
        private const string Resource = "calendarList";

        private readonly IClientService service;

        /// <summary>Constructs a new resource.</summary>
        public CalendarListResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>Returns the calendars on the user's calendar list.</summary>
        public virtual ListRequest List()
        {
            return new ListRequest(service);
        }

        /// <summary>Returns the calendars on the user's calendar list (GET users/me/calendarList).</summary>
        public class ListRequest : ClientServiceRequest<Google.Apis.Calendar.v3.Data.CalendarList>
        {
            /// <summary>Constructs a new List request.</summary>
            public ListRequest(IClientService service) : base(service)
            {
                InitParameters();
            }

            /// <inheritdoc/>
            public override string MethodName => "list";

            /// <inheritdoc/>
            public override string HttpMethod => "GET";

            /// <inheritdoc/>
            public override string RestPath => "users/me/calendarList";
        }
    }

    /// <summary>The "calendars" collection of methods.</summary>
    public class CalendarsResource
    {
        private const string Resource = "calendars";

        private readonly IClientService service;

        /// <summary>Constructs a new resource.</summary>
        public CalendarsResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>Returns metadata for a calendar.</summary>
        /// <param name="calendarId">Calendar identifier.</param>
        public virtual GetRequest Get(string calendarId)
        {
            return new GetRequest(service, calendarId);
        }

        /// <summary>Returns metadata for a calendar (GET calendars/{calendarId}).</summary>
        public class GetRequest : ClientServiceRequest<Google.Apis.Calendar.v3.Data.Calendar>
        {
            /// <summary>Constructs a new Get request.</summary>
            public GetRequest(IClientService service, string calendarId) : base(service)
            {
                CalendarId = calendarId;
                InitParameters();
            }

            /// <summary>Calendar identifier.</summary>
            [RequestParameter("calendarId", RequestParameterType.Path)]
            public virtual string CalendarId { get; private set; }

            /// <inheritdoc/>
            public override string MethodName => "get";

            /// <inheritdoc/>
            public override string HttpMethod => "GET";

            /// <inheritdoc/>
            public override string RestPath => "calendars/{calendarId}";

            /// <summary>Initializes Get parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("calendarId", GoogleApiEndpoint.Param("calendarId", "path", true));
            }
        }
    }

    /// <summary>The "events" collection of methods.</summary>
    public class EventsResource
    {
        private const string Resource = "events";

        private readonly IClientService service;

        /// <summary>Constructs a new resource.</summary>
        public EventsResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>Returns events on the specified calendar.</summary>
        /// <param name="calendarId">Calendar identifier.</param>
        public virtual ListRequest List(string calendarId)
        {
            return new ListRequest(service, calendarId);
        }

        /// <summary>Returns events on the specified calendar (GET calendars/{calendarId}/events).</summary>
        public class ListRequest : ClientServiceRequest<Google.Apis.Calendar.v3.Data.Events>
        {
            /// <summary>Constructs a new List request.</summary>
            public ListRequest(IClientService service, string calendarId) : base(service)
            {
                CalendarId = calendarId;
                InitParameters();
            }

            /// <summary>Calendar identifier.</summary>
            [RequestParameter("calendarId", RequestParameterType.Path)]
            public virtual string CalendarId { get; private set; }

            /// <summary>Token specifying which result page to return.</summary>
            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            /// <summary>Upper bound (exclusive) for an event's start time to filter by (sent as RFC 3339).</summary>
            [RequestParameter("timeMax", RequestParameterType.Query)]
            public virtual DateTime? TimeMax { get; set; }

            /// <summary>Lower bound (exclusive) for an event's end time to filter by (sent as RFC 3339).</summary>
            [RequestParameter("timeMin", RequestParameterType.Query)]
            public virtual DateTime? TimeMin { get; set; }

            /// <inheritdoc/>
            public override string MethodName => "list";

            /// <inheritdoc/>
            public override string HttpMethod => "GET";

            /// <inheritdoc/>
            public override string RestPath => "calendars/{calendarId}/events";

            /// <summary>Initializes List parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("calendarId", GoogleApiEndpoint.Param("calendarId", "path", true));
                RequestParameters.Add("pageToken", GoogleApiEndpoint.Param("pageToken", "query", false));
                RequestParameters.Add("timeMax", GoogleApiEndpoint.Param("timeMax", "query", false));
                RequestParameters.Add("timeMin", GoogleApiEndpoint.Param("timeMin", "query", false));
            }
        }
    }
}

namespace Google.Apis.Calendar.v3.Data
{
    /// <summary>A calendar's metadata (calendars resource).</summary>
    public class Calendar : IDirectResponseSchema
    {
        /// <summary>Identifier of the calendar.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>ETag of the resource.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    /// <summary>The user's calendar list (calendarList.list response).</summary>
    public class CalendarList : IDirectResponseSchema
    {
        /// <summary>Calendars that are present on the user's calendar list.</summary>
        [JsonProperty("items")]
        public virtual IList<CalendarListEntry> Items { get; set; }

        /// <summary>ETag of the collection.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    /// <summary>One entry of the user's calendar list.</summary>
    public class CalendarListEntry : IDirectResponseSchema
    {
        /// <summary>Identifier of the calendar.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>Title of the calendar.</summary>
        [JsonProperty("summary")]
        public virtual string Summary { get; set; }

        /// <summary>ETag of the resource.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    /// <summary>A page of events on a calendar (events.list response).</summary>
    public class Events : IDirectResponseSchema
    {
        /// <summary>List of events on the calendar.</summary>
        [JsonProperty("items")]
        public virtual IList<Event> Items { get; set; }

        /// <summary>Token used to access the next page of this result.</summary>
        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }

        /// <summary>Title of the calendar.</summary>
        [JsonProperty("summary")]
        public virtual string Summary { get; set; }

        /// <summary>ETag of the collection.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    /// <summary>A calendar event.</summary>
    public class Event : IDirectResponseSchema
    {
        /// <summary>Whether anyone can invite themselves to the event.</summary>
        [JsonProperty("anyoneCanAddSelf")]
        public virtual bool? AnyoneCanAddSelf { get; set; }

        /// <summary>File attachments for the event.</summary>
        [JsonProperty("attachments")]
        public virtual IList<EventAttachment> Attachments { get; set; }

        /// <summary>The attendees of the event.</summary>
        [JsonProperty("attendees")]
        public virtual IList<EventAttendee> Attendees { get; set; }

        /// <summary>Whether attendees may have been omitted from the event's representation.</summary>
        [JsonProperty("attendeesOmitted")]
        public virtual bool? AttendeesOmitted { get; set; }

        /// <summary>The color of the event.</summary>
        [JsonProperty("colorId")]
        public virtual string ColorId { get; set; }

        /// <summary>Creation time of the event (as RFC 3339 timestamp), as sent.</summary>
        [JsonProperty("created")]
        public virtual string CreatedRaw { get; set; }

        /// <summary><see cref="DateTime"/> representation of <see cref="CreatedRaw"/>.</summary>
        [JsonIgnore]
        public virtual DateTime? Created
        {
            get => Utilities.GetDateTimeFromString(CreatedRaw);
            set => CreatedRaw = Utilities.GetStringFromDateTime(value);
        }

        /// <summary>The creator of the event.</summary>
        [JsonProperty("creator")]
        public virtual CreatorData Creator { get; set; }

        /// <summary>Description of the event.</summary>
        [JsonProperty("description")]
        public virtual string Description { get; set; }

        /// <summary>The (exclusive) end time of the event.</summary>
        [JsonProperty("end")]
        public virtual EventDateTime End { get; set; }

        /// <summary>Whether the end time is actually unspecified.</summary>
        [JsonProperty("endTimeUnspecified")]
        public virtual bool? EndTimeUnspecified { get; set; }

        /// <summary>Extended properties of the event.</summary>
        [JsonProperty("extendedProperties")]
        public virtual ExtendedPropertiesData ExtendedProperties { get; set; }

        /// <summary>An absolute link to this event in the Google Calendar Web UI.</summary>
        [JsonProperty("htmlLink")]
        public virtual string HtmlLink { get; set; }

        /// <summary>Event unique identifier as defined in RFC5545.</summary>
        [JsonProperty("iCalUID")]
        public virtual string ICalUID { get; set; }

        /// <summary>Opaque identifier of the event.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>Geographic location of the event as free-form text.</summary>
        [JsonProperty("location")]
        public virtual string Location { get; set; }

        /// <summary>The organizer of the event.</summary>
        [JsonProperty("organizer")]
        public virtual OrganizerData Organizer { get; set; }

        /// <summary>For an instance of a recurring event, the time at which this event would start according to the recurrence data.</summary>
        [JsonProperty("originalStartTime")]
        public virtual EventDateTime OriginalStartTime { get; set; }

        /// <summary>Whether this is a private event copy.</summary>
        [JsonProperty("privateCopy")]
        public virtual bool? PrivateCopy { get; set; }

        /// <summary>List of RRULE, EXRULE, RDATE and EXDATE lines for a recurring event.</summary>
        [JsonProperty("recurrence")]
        public virtual IList<string> Recurrence { get; set; }

        /// <summary>For an instance of a recurring event, the id of the recurring event.</summary>
        [JsonProperty("recurringEventId")]
        public virtual string RecurringEventId { get; set; }

        /// <summary>Information about the event's reminders for the authenticated user.</summary>
        [JsonProperty("reminders")]
        public virtual RemindersData Reminders { get; set; }

        /// <summary>Sequence number as per iCalendar.</summary>
        [JsonProperty("sequence")]
        public virtual int? Sequence { get; set; }

        /// <summary>Source from which the event was created.</summary>
        [JsonProperty("source")]
        public virtual SourceData Source { get; set; }

        /// <summary>The (inclusive) start time of the event.</summary>
        [JsonProperty("start")]
        public virtual EventDateTime Start { get; set; }

        /// <summary>Status of the event: "confirmed", "tentative" or "cancelled".</summary>
        [JsonProperty("status")]
        public virtual string Status { get; set; }

        /// <summary>Title of the event.</summary>
        [JsonProperty("summary")]
        public virtual string Summary { get; set; }

        /// <summary>Whether the event blocks time on the calendar: "opaque" or "transparent".</summary>
        [JsonProperty("transparency")]
        public virtual string Transparency { get; set; }

        /// <summary>Visibility of the event.</summary>
        [JsonProperty("visibility")]
        public virtual string Visibility { get; set; }

        /// <summary>ETag of the resource.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }

        /// <summary>The creator of the event.</summary>
        public class CreatorData
        {
            /// <summary>The creator's email address, if available.</summary>
            [JsonProperty("email")]
            public virtual string Email { get; set; }
        }

        /// <summary>Extended properties of the event.</summary>
        public class ExtendedPropertiesData
        {
            /// <summary>Properties that are private to the copy of the event that appears on this calendar.</summary>
            [JsonProperty("private")]
            public virtual IDictionary<string, string> Private__ { get; set; }

            /// <summary>Properties that are shared between copies of the event on other attendees' calendars.</summary>
            [JsonProperty("shared")]
            public virtual IDictionary<string, string> Shared { get; set; }
        }

        /// <summary>The organizer of the event.</summary>
        public class OrganizerData
        {
            /// <summary>The organizer's email address, if available.</summary>
            [JsonProperty("email")]
            public virtual string Email { get; set; }
        }

        /// <summary>Information about the event's reminders for the authenticated user.</summary>
        public class RemindersData
        {
            /// <summary>Reminders specific to the event, used instead of the default ones.</summary>
            [JsonProperty("overrides")]
            public virtual IList<EventReminder> Overrides { get; set; }

            /// <summary>Whether the default reminders of the calendar apply to the event.</summary>
            [JsonProperty("useDefault")]
            public virtual bool? UseDefault { get; set; }
        }

        /// <summary>Source from which the event was created.</summary>
        public class SourceData
        {
            /// <summary>Title of the source.</summary>
            [JsonProperty("title")]
            public virtual string Title { get; set; }
        }
    }

    /// <summary>A file attached to an event.</summary>
    public class EventAttachment : IDirectResponseSchema
    {
        /// <summary>ID of the attached (Drive) file.</summary>
        [JsonProperty("fileId")]
        public virtual string FileId { get; set; }

        /// <summary>Attachment title.</summary>
        [JsonProperty("title")]
        public virtual string Title { get; set; }

        /// <summary>ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>An attendee of an event.</summary>
    public class EventAttendee : IDirectResponseSchema
    {
        /// <summary>The attendee's email address, if available.</summary>
        [JsonProperty("email")]
        public virtual string Email { get; set; }

        /// <summary>ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A start or end time of an event.</summary>
    public class EventDateTime : IDirectResponseSchema
    {
        /// <summary>The date, in the format "yyyy-mm-dd", if this is an all-day event.</summary>
        [JsonProperty("date")]
        public virtual string Date { get; set; }

        /// <summary>The time, as a combined date-time value (RFC 3339), as sent.</summary>
        [JsonProperty("dateTime")]
        public virtual string DateTimeRaw { get; set; }

        /// <summary><see cref="System.DateTime"/> representation of <see cref="DateTimeRaw"/>.</summary>
        [JsonIgnore]
        public virtual DateTime? DateTime
        {
            get => Utilities.GetDateTimeFromString(DateTimeRaw);
            set => DateTimeRaw = Utilities.GetStringFromDateTime(value);
        }

        /// <summary>The time zone in which the time is specified (IANA name).</summary>
        [JsonProperty("timeZone")]
        public virtual string TimeZone { get; set; }

        /// <summary>ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A reminder of an event.</summary>
    public class EventReminder : IDirectResponseSchema
    {
        /// <summary>The method used by this reminder: "email" or "popup".</summary>
        [JsonProperty("method")]
        public virtual string Method { get; set; }

        /// <summary>Number of minutes before the start of the event when the reminder should trigger.</summary>
        [JsonProperty("minutes")]
        public virtual int? Minutes { get; set; }

        /// <summary>ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }
}

/*
 * Exports a user's Google calendars to iCalendar (.ics) files and can also write each event as an
 * appointment into a PST through m_objFileWriteManager. CreateICSFile authenticates, lists the
 * calendars, pages through each calendar's events and converts each one with createCalendarEvent
 * into a DDay.iCal event inside one iCalendar per Google calendar. It then hands that iCalendar to
 * WriteCalenderEntry, which serializes it to a unique file name. In PST mode WriteCalenderEntry
 * uses readICS to split the file into one-event files, writes each as an appointment and deletes
 * the temporary files. The pause, network and timer flags and the m_CalendarIDList /
 * m_objiCalCount state are shared with the rest of the class and are checked between calendars and
 * between events.
 */
namespace GoogleMailDownloaderDataSource
{
    #region "Usings"
    using TORTEZA.SysMessagingItems;
    using DataSource;
    using DataSourceCommon;
    using DDay.iCal;
    using DDay.iCal.Serialization.iCalendar;
    using Google.Apis.Auth.OAuth2;
    using Google.Apis.Auth.OAuth2.Flows;
    using Google.Apis.Auth.OAuth2.Responses;
    using Google.Apis.Drive.v2;
    using Google.Apis.Requests;
    using Google.Apis.Services;
    using GoogleMailDownloaderDataSource.Classes;
    using GoogleMailDownloaderDataSource.Events;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Timers;
    using Google.Apis.Calendar.v3;
    #endregion

    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        /// <summary>
        /// Builds a backslash-separated folder path by fetching the folder from Drive and
        /// recursively prepending the path of each parent whose IsRoot is false. For example,
        /// folder B inside folder A inside the root gives "A\B", and the root's own title never
        /// appears. Only the folder title passes through removeInvalidChar before the prefix is
        /// added. It relies on m_ObjDriveService having been created already, for example by
        /// GetCalFileData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getDirectoryPath(Google.Apis.Drive.v2.Data.ParentReference objParentFolder)
        {
            // Stays null if the very first Drive request throws, because the empty catch below
            // swallows the error and this value is returned unchanged.
            String objStrPath = null;
            try
            {
                FilesResource.GetRequest objFileRequest = m_ObjDriveService.Files.Get(objParentFolder.Id);
                Google.Apis.Drive.v2.Data.File objCurrentFolder = objFileRequest.Execute();
                objStrPath = objCurrentFolder.Title;
                if (objCurrentFolder.Parents != null && objCurrentFolder.Parents.Count > 0)
                {
                    foreach (var objParent in objCurrentFolder.Parents)
                    {
                        objStrPath = removeInvalidChar(objStrPath);
                        // A null IsRoot is treated like the root, so the recursion stops there and
                        // no prefix is added.
                        if (objParent.IsRoot != null && !(bool)objParent.IsRoot)
                            objStrPath = getDirectoryPath(objParent) + "\\" + objStrPath;

                    }
                }
                else
                {
                    objStrPath = removeInvalidChar(objStrPath);
                }
            }
            catch (Exception)
            {
 
            }
            return objStrPath;
        }

        /// <summary>
        /// Entry point for the calendar export. It checks connectivity, authenticates with folder
        /// type CALENDAR, builds a CalendarService from m_UserCredentials and then processes each
        /// calendar in turn. Per-calendar errors are logged and the loop moves on to the next
        /// calendar. The finally block stops m_timer on every exit, including the early returns for
        /// lost connectivity or a pause.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateICSFile(string p_strUserName, string p_strDestPathWithUser, bool p_IsPST)
        {
            string METHOD_NAME = "CreateICSFile()";
            bool successfull = false;
            // Holds the result of the most recent WriteCalenderEntry call. It decides whether the
            // counter is advanced and whether the PST cleanup runs.
            bool Flag = false;
            try
            {
                #region "Try"

                // Without a connection the method returns at once and sets m_ISNetworkNotAvailable
                // so callers can tell this case apart from a finished export. The finally block
                // still stops the timer.
                if (!CheckForInternetConnection())
                {
                    m_ISNetworkNotAvailable = true;
                    return;
                }

                // m_FolderType is set before authenticateUser because the same value is passed to
                // it and stays in shared state afterwards.
                m_FolderType = "CALENDAR";
                successfull = authenticateUser(p_strUserName, m_FolderType);
                if (successfull)
                {
                    BaseClientService.Initializer InitializeCalender = new BaseClientService.Initializer();
                    InitializeCalender.HttpClientInitializer = m_UserCredentials;
                    InitializeCalender.ApplicationName = "";
                    m_objCalendarService = new CalendarService(InitializeCalender);
                    if (m_objCalendarService != null)
                    {
                        m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar Service is created.");
                    }
                    if (m_objCalendarService != null)
                    {
                        IList<Google.Apis.Calendar.v3.Data.CalendarListEntry> cl = null;
                        // A single List().Execute() call supplies the calendars. Unlike the events
                        // below, no NextPageToken is followed for the calendar list.
                        if (m_objCalendarService.CalendarList != null) cl = m_objCalendarService.CalendarList.List().Execute().Items;
                        if (cl != null)
                        {
                            if (cl.Count > 0)
                            {
                                foreach (Google.Apis.Calendar.v3.Data.CalendarListEntry cale in cl)
                                {
                                    #region "Foreach calendar" 
                                    try
                                    {
                                        // A pause leaves the calendar loop with break. Calendars
                                        // already written keep their ids in m_CalendarIDList.
                                        if (m_bPause)
                                        {
                                            break;
                                        }

                                        if (m_bISDemoVersion)
                                        {
                                            if (!(m_objiCalCount < 25))
                                            {
                                                break;
                                            }
                                        }


                                        #region "Pause And Stop/Resume"
                                        // Connectivity is re-checked before each calendar. Losing
                                        // it returns from the whole method rather than skipping
                                        // one calendar.
                                        if (!CheckForInternetConnection())
                                        {
                                            m_ISNetworkNotAvailable = true;
                                            return;
                                        }

                                        // When the timer has fired, the flag is cleared first and
                                        // RestartServiceObject is called. If that call returns
                                        // false, no further calendars are processed.
                                        if (m_ISTimerElapsed)
                                        {
                                            m_ISTimerElapsed = false;
                                            if (!RestartServiceObject())
                                            {
                                                break;
                                            }
                                        }
                                        #endregion


                                        if (cale != null)
                                        {
                                            CalendarsResource.GetRequest objRequest = m_objCalendarService.Calendars.Get(cale.Id);
                                            if (objRequest != null)
                                            {
                                                // This check runs before the Calendars.Get request
                                                // is executed, so calendars recorded on an earlier
                                                // pass cost no request and are not exported twice.
                                                if (m_CalendarIDList != null && m_CalendarIDList.Contains(cale.Id))
                                                {
                                                    continue;
                                                }

                                                Google.Apis.Calendar.v3.Data.Calendar objCalendar = objRequest.Execute();
                                                if (objCalendar != null)
                                                {
                                                    var request = m_objCalendarService.Events.List(objCalendar.Id);
                                                    Google.Apis.Calendar.v3.Data.Events objEvent = request.Execute();
                                                    string strPageToken = objEvent.NextPageToken;
                                                    while (!String.IsNullOrEmpty(strPageToken))
                                                    {
                                                        request.PageToken = strPageToken;
                                                        Google.Apis.Calendar.v3.Data.Events objNextPage = request.Execute();
                                                        if (objNextPage.Items != null)
                                                        {
                                                            foreach (Google.Apis.Calendar.v3.Data.Event objNextEntry in objNextPage.Items) objEvent.Items.Add(objNextEntry);
                                                        }
                                                        strPageToken = objNextPage.NextPageToken;
                                                    }

                                                    // One iCalendar collects all events of this Google
                                                    // calendar and becomes one .ics file.
                                                    iCalendar objiCalendar = new iCalendar();
                                                    // Records the calendar currently being processed in
                                                    // the shared field m_CalendarEntryID.
                                                    m_CalendarEntryID = cale.Id;
                                                    foreach (Google.Apis.Calendar.v3.Data.Event objCalEntry in objEvent.Items)
                                                    {
                                                        #region "Pause And Stop/Resume"
                                                        if (m_bPause)
                                                        {
                                                            return;
                                                        }

                                                        if (!CheckForInternetConnection())
                                                        {
                                                            m_ISNetworkNotAvailable = true;
                                                            return;
                                                        }

                                                        // If the service restart fails, only the event loop
                                                        // ends. The events converted so far are still
                                                        // written below as this calendar's file.
                                                        if (m_ISTimerElapsed)
                                                        {
                                                            m_ISTimerElapsed = false;
                                                            if (!RestartServiceObject())
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        #endregion
                                                        // Create<Event> adds the event to objiCalendar
                                                        // before it is filled. If conversion fails partway,
                                                        // the event stays in the calendar with whatever
                                                        // fields were already set.
                                                        Event objEve = objiCalendar.Create<Event>();
                                                        try
                                                        {
                                                            createCalendarEvent(ref objEve, objCalEntry);
                                                        }
                                                        catch (Exception objException)
                                                        {
                                                            m_objExceptionLogger.LogError(CLASS_NAME, METHOD_NAME + ":: Inside Foreach : ", objException.Message);
                                                            m_objExceptionLogger.LogError("Stack Trace", null, objException.StackTrace);
                                                        }

                                                    }
                                                    // Files go into a Calendars subfolder of the
                                                    // per-user destination path.
                                                    string strTemp = p_strDestPathWithUser;
                                                    strTemp = Path.Combine(strTemp, "Calendars");
                                                    string CalendarName = objEvent.Summary;
                                                    CalendarName = removeInvalidChar(CalendarName);
                                                    // The calendar's summary becomes the file name after
                                                    // removeInvalidChar. WriteCalenderEntry may replace
                                                    // that name with a numbered or fallback name and
                                                    // stores the final name back into m_strFileName.
                                                    WriteCalendarEntry objWriteCalendarEntry = new WriteCalendarEntry(CalendarName, strTemp, objiCalendar, p_IsPST);
                                                    Flag = WriteCalenderEntry(objWriteCalendarEntry);
                                                    m_CalendarIDList.Add(cale.Id);

                                                    if (Flag)
                                                    {
                                                        // The counter and the m_objCalender_OnCalEvent
                                                        // notification advance only when the write succeeded
                                                        // and the destination directory exists.
                                                        // m_ArrCalenderEntry collects the ids of calendars
                                                        // counted this way.
                                                        if (Directory.Exists(objWriteCalendarEntry.m_strDestinationPath))
                                                        {
                                                            m_objiCalCount++;
                                                            m_objCalender_OnCalEvent(m_objiCalCount);
                                                            m_ArrCalenderEntry.Add(cale.Id);
                                                        }

                                                        // In PST mode the data already lives in the PST, so
                                                        // the .ics file named by the possibly renamed
                                                        // m_strFileName is deleted. The whole Calendars
                                                        // directory is then removed recursively.
                                                        if (p_IsPST)
                                                        {
                                                            File.Delete(Path.Combine(objWriteCalendarEntry.m_strDestinationPath, objWriteCalendarEntry.m_strFileName + ".ics"));
                                                            try
                                                            {
                                                                // Failures during the recursive delete are ignored
                                                                // so that one locked file does not abort the
                                                                // remaining calendars.
                                                                if (Directory.Exists(objWriteCalendarEntry.m_strDestinationPath)) Directory.Delete(objWriteCalendarEntry.m_strDestinationPath, true);
                                                            }
                                                            catch
                                                            {

                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                    catch (Exception objException)
                                    {
                                        // Any error for one calendar is logged here and the loop
                                        // continues with the next calendar.
                                        m_objExceptionLogger.LogError(CLASS_NAME, METHOD_NAME + ": : Iterating each google calendar : ", objException.Message);
                                        m_objExceptionLogger.LogError("Stack Trace", null, objException.StackTrace);
                                    }
                                    #endregion
                                }
                            }
                            else
                            {
                                m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar count is zero");
                            }
                        }
                        else
                        {
                            m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar list  is null");
                        }
                    }
                    else
                    {
                        m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar Service is null.");
                    }


                }
                #endregion
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, METHOD_NAME, objException.Message);
                m_objExceptionLogger.LogError("Stack Trace", null, objException.StackTrace);
            }
            finally
            {
                // Stopping the timer in finally ensures it halts on normal completion, on early
                // returns and after an unhandled error.
                m_timer.Stop();
            }
        }

        /// <summary>
        /// Copies fields of a Google Calendar event onto the DDay.iCal event. These are the
        /// summary, the organizer taken from the creator's email, the description, the status, the
        /// location, the class from visibility, the URL and the UID. It then adds attendees,
        /// attachments downloaded from Drive, the creation time, start and end, recurrence rules, a
        /// recurrence id and alarms. The outer catch means a failure partway leaves every later
        /// field unset on the event, which is still part of the calendar. Attendee, recurrence-line
        /// and reminder failures are caught one by one, so the other entries are still added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createCalendarEvent(ref Event iCalEvent, Google.Apis.Calendar.v3.Data.Event cal_EventEntry)
        {
            try
            {
                #region "Calendar Properties"
                iCalEvent.Summary = cal_EventEntry.Summary;
                var AnyOne = cal_EventEntry.AnyoneCanAddSelf;
                var OmittedAttendees = cal_EventEntry.AttendeesOmitted;
                var ColorId = cal_EventEntry.ColorId;
                if (cal_EventEntry.Creator != null)
                {
                    // The organizer is built as a mailto value from the creator's email. A creator
                    // without an email gives the bare prefix.
                    iCalEvent.Organizer = new Organizer("MailTo:" + (cal_EventEntry.Creator.Email));
                }

                iCalEvent.Description = cal_EventEntry.Description;
                var Sequence = Convert.ToInt32(cal_EventEntry.Sequence);
                string SourceTtitle = null;
                if (cal_EventEntry.Source != null)
                {
                    SourceTtitle = cal_EventEntry.Source.Title;
                }
                string Status = cal_EventEntry.Status;
                // Status is compared case-insensitively, and any value other than the three known
                // ones leaves the default status. A null Status throws on ToLower, and the outer
                // catch then ends the copy.
                if (Status.ToLower() == "confirmed") iCalEvent.Status = EventStatus.Confirmed;
                if (Status.ToLower() == "cancelled") iCalEvent.Status = EventStatus.Cancelled;
                if (Status.ToLower() == "tentative") iCalEvent.Status = EventStatus.Tentative;
                iCalEvent.Location = cal_EventEntry.Location;
                var Visibility = (cal_EventEntry.Visibility);
                // Google's visibility string is copied unchanged into the iCalendar CLASS
                // property.
                iCalEvent.Class = Visibility;
                var TimeUnspecified = cal_EventEntry.EndTimeUnspecified;
                // HtmlLink is parsed as an absolute URI. A null or invalid link throws and stops
                // the copy at this point through the outer catch.
                iCalEvent.Url = new Uri(cal_EventEntry.HtmlLink);
                // Reusing Google's iCalUID keeps the same event identity in the exported file.
                iCalEvent.UID = cal_EventEntry.ICalUID;
                var PrivateCopy = cal_EventEntry.PrivateCopy;

                #endregion
                //Attendee
                #region "Attendee"
                if (cal_EventEntry.Attendees != null && cal_EventEntry.Attendees.Count > 0)
                {
                    IList<Google.Apis.Calendar.v3.Data.EventAttendee> Attendees = cal_EventEntry.Attendees;
                    if (Attendees != null && Attendees.Count > 0)
                    {
                        foreach (Google.Apis.Calendar.v3.Data.EventAttendee Attendee in Attendees)
                        {
                            try
                            {
                                // Each attendee becomes a mailto URI. A malformed address is
                                // logged and skipped without dropping the other attendees.
                                iCalEvent.Attendees.Add(

                                        new DDay.iCal.Attendee(new Uri("mailto:" + (Attendee.Email)))
                                        );
                            }
                            catch (Exception ObjException)
                            {
                                m_objExceptionLogger.LogError(CLASS_NAME, "createCalendarEvent:", ObjException);
                            }
                        }
                        #endregion
                    }

                }
                //Attachments
                #region "Attachments"
                if (cal_EventEntry.Attachments != null && cal_EventEntry.Attachments.Count > 0)
                {
                    IList<Google.Apis.Calendar.v3.Data.EventAttachment> EventAttachments = cal_EventEntry.Attachments;
                    if (EventAttachments != null && EventAttachments.Count > 0)
                    {
                        foreach (Google.Apis.Calendar.v3.Data.EventAttachment EventAttachment in EventAttachments)
                        {
                            // The attachment content is downloaded from Drive by FileId and may be
                            // null when the download fails or no DownloadUrl exists. The Drive
                            // title travels in an X-FILENAME parameter.
                            DDay.iCal.Attachment objAttachment = new DDay.iCal.Attachment();
                            objAttachment.Data = GetCalFileData(EventAttachment.FileId);
                            objAttachment.Parameters.Add("X-FILENAME", EventAttachment.Title);
                            iCalEvent.Attachments.Add(objAttachment);
                        }
                    }
                }
                #endregion
                //Created
                if (cal_EventEntry.Created.HasValue)
                {
                    iCalEvent.Created = new iCalDateTime(cal_EventEntry.Created.Value);
                }
                //Start and Date Time
                #region "Start and Date Time"
                if (cal_EventEntry.Start != null)
                {
                    int Year = 0, Month = 0, Day = 0;
                    int Hour = 0, Minute = 0, Second = 0;

                    // A timed start is rebuilt from its components down to whole seconds, so
                    // sub-second precision is dropped. The TZID is then taken from Start.TimeZone,
                    // which may be null.
                    if (cal_EventEntry.Start.DateTime.HasValue)
                    {
                        Year = cal_EventEntry.Start.DateTime.Value.Year;
                        Month = cal_EventEntry.Start.DateTime.Value.Month;
                        Day = cal_EventEntry.Start.DateTime.Value.Day;
                        Hour = cal_EventEntry.Start.DateTime.Value.Hour;
                        Minute = cal_EventEntry.Start.DateTime.Value.Minute;
                        Second = cal_EventEntry.Start.DateTime.Value.Second;
                        iCalEvent.Start = new iCalDateTime(Year, Month, Day, Hour, Minute, Second);
                        iCalEvent.Start.TZID = cal_EventEntry.Start.TimeZone;
                    }
                    else
                    {
                        // All-day events carry only a date string shaped yyyy-MM-dd. Characters
                        // 0–3 give the year, 5–6 the month and 8–9 the day, which produces a
                        // date-only iCalDateTime.
                        if (cal_EventEntry.Start.Date != null)
                        {
                            Year = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(0, 4));
                            Month = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(5, 2));
                            Day = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(8, 2));
                            iCalEvent.Start = new iCalDateTime(Year, Month, Day);
                            iCalEvent.Start.TZID = cal_EventEntry.Start.TimeZone;
                        }
                    }
                }
                #endregion

                //End Date TIme
                #region "End Date Time"
                if (cal_EventEntry.End != null)
                {
                    int Year = 0, Month = 0, Day = 0;
                    int Hour = 0, Minute = 0, Second = 0;

                    // Same conversion as for the start: a timed end is rebuilt to whole seconds,
                    // and a date-only end is parsed from fixed positions in yyyy-MM-dd.
                    if (cal_EventEntry.End.DateTime.HasValue)
                    {
                        Year = cal_EventEntry.End.DateTime.Value.Year;
                        Month = cal_EventEntry.End.DateTime.Value.Month;
                        Day = cal_EventEntry.End.DateTime.Value.Day;
                        Hour = cal_EventEntry.End.DateTime.Value.Hour;
                        Minute = cal_EventEntry.End.DateTime.Value.Minute;
                        Second = cal_EventEntry.End.DateTime.Value.Second;
                        iCalEvent.End = new iCalDateTime(Year, Month, Day, Hour, Minute, Second);
                        iCalEvent.End.TZID = cal_EventEntry.End.TimeZone;
                    }
                    else
                    {
                        if (cal_EventEntry.End.Date != null)
                        {
                            Year = Convert.ToInt32(cal_EventEntry.End.Date.Substring(0, 4));
                            Month = Convert.ToInt32(cal_EventEntry.End.Date.Substring(5, 2));
                            Day = Convert.ToInt32(cal_EventEntry.End.Date.Substring(8, 2));
                            iCalEvent.End = new iCalDateTime(Year, Month, Day);
                            iCalEvent.End.TZID = cal_EventEntry.End.TimeZone;
                        }
                    }
                }
                #endregion

                //Custom Properites 
                #region "Custom Properties"

                IDictionary<string, string> pstCustomProperties = null;
                IDictionary<string, string> sharedCustomProperties = null;
                if (cal_EventEntry.ExtendedProperties != null)
                {
                    if (cal_EventEntry.ExtendedProperties.Private__ != null && cal_EventEntry.ExtendedProperties.Private__.Count > 0)
                    {
                        pstCustomProperties = cal_EventEntry.ExtendedProperties.Private__;
                    }
                    if (cal_EventEntry.ExtendedProperties.Shared != null && cal_EventEntry.ExtendedProperties.Shared.Count > 0)
                    {
                        sharedCustomProperties = cal_EventEntry.ExtendedProperties.Shared;
                    }
                }

                #endregion

                //Recurrence
                #region "Recurrence"

                if (cal_EventEntry.Recurrence != null && cal_EventEntry.Recurrence.Count > 0)
                {
                    try
                    {
                        IRecurrencePattern objPattern = null;
                        // Each non-empty recurrence string is parsed on its own. An exception in
                        // one string is logged and that string is skipped, while the others are
                        // still added.
                        foreach (string Temp in cal_EventEntry.Recurrence)
                        {
                            try
                            {
                                    if (String.IsNullOrEmpty(Temp))
                                    {
                                        continue;
                                    }
                                    objPattern = new DDay.iCal.RecurrencePattern(Temp);

                                // The UNTIL value is re-parsed by hand from everything after
                                // "UNTIL=" to the end of the string. For
                                // "...;UNTIL=yyyyMMddTHHmmssZ", strUntil is "yyyyMMddTHHmmssZ".
                                if (Temp.Contains("UNTIL="))
                                {
                                    string strYear = null, strMonth = null, strDay = null;
                                    string strHour = null, strMinute = null, strSecond = null;
                                    string strUntil = null;
                                    strUntil = Temp.Substring(Temp.IndexOf("UNTIL=") + 6, Temp.Length - Temp.IndexOf("UNTIL=") - 6);

                                    if (!String.IsNullOrEmpty(strUntil))
                                    {
                                        // A T at index 8 marks a date-time form. Only the first
                                        // six characters after the T are read, so a trailing Z is
                                        // ignored and the DateTime has unspecified kind. A
                                        // date-only UNTIL such as yyyyMMdd gets the time "000000",
                                        // which is midnight.
                                        bool bHasTime = strUntil.Length > 8 && strUntil[8] == 'T';
                                        string strDate = bHasTime ? strUntil.Substring(0, strUntil.IndexOf('T')) : strUntil;
                                        strYear = strDate.Substring(0, 4);
                                        strMonth = strDate.Substring(4, 2);
                                        strDay = strDate.Substring(6, 2);
                                        string strTime = bHasTime ? strUntil.Substring(strUntil.IndexOf('T') + 1, strUntil.Length - strUntil.IndexOf('T') - 1) : "000000";
                                        strHour = strTime.Substring(0, 2);
                                        strMinute = strTime.Substring(2, 2);
                                        strSecond = strTime.Substring(4, 2);
                                        DateTime dateTime = new DateTime(Convert.ToInt32(strYear), Convert.ToInt32(strMonth), Convert.ToInt32(strDay),
                                            Convert.ToInt32(strHour), Convert.ToInt32(strMinute), Convert.ToInt32(strSecond));
                                        objPattern.Until = dateTime;
                                    }
                                }
                                // The pattern is added only after the UNTIL override succeeds. If
                                // parsing UNTIL throws, the catch below skips this rule entirely.
                                iCalEvent.RecurrenceRules.Add(objPattern);
                                }
                                catch (Exception objexception)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "createCalendarEvent::recurrence", objexception);
                                }
                                
                            
                        }
                    }
                    catch (Exception objexception)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, "createCalendarEvent::recurrence", objexception);
                    }


                    Google.Apis.Calendar.v3.Data.EventDateTime AttendeeTime = cal_EventEntry.OriginalStartTime;
                    // Runs once per event after all rules, and only inside the recurrence branch.
                    // An event without Recurrence lines never gets a RecurrenceID.
                    DDay.iCal.RecurringComponent objRecurrence = new RecurringComponent(cal_EventEntry.RecurringEventId);
                    iCalEvent.RecurrenceID = objRecurrence.RecurrenceID;
                }


                //Reminder               

                Google.Apis.Calendar.v3.Data.Event.RemindersData Reminder = cal_EventEntry.Reminders;
                // Only the reminder Overrides list becomes alarms, and Reminder.UseDefault is not
                // read.
                if (Reminder != null && Reminder.Overrides != null)
                {
                    IList<Google.Apis.Calendar.v3.Data.EventReminder> EventReminderlist = Reminder.Overrides;
                    if (EventReminderlist != null && EventReminderlist.Count > 0)
                    {
                        foreach (Google.Apis.Calendar.v3.Data.EventReminder objEventReminder in EventReminderlist)
                        {
                            try
                            {
                                IAlarm objAlarm = new Alarm();
                                string strReminderType = objEventReminder.Method;

                                // A popup reminder maps to a display alarm and an email reminder
                                // to an email alarm. Any other method leaves the alarm's default
                                // action.
                                if (!String.IsNullOrEmpty(strReminderType) && strReminderType.ToLower() == "popup") objAlarm.Action = AlarmAction.Display;
                                if (!String.IsNullOrEmpty(strReminderType) && strReminderType.ToLower() == "email") objAlarm.Action = AlarmAction.Email;

                                // The trigger is a negative offset from the start. For example, 30
                                // minutes gives TimeSpan(0, -30, 0), which fires 30 minutes before
                                // the event. Without Minutes the alarm is still added, but with no
                                // trigger.
                                if (objEventReminder.Minutes != null)
                                {
                                    int Minute = Convert.ToInt32(objEventReminder.Minutes);
                                    ITrigger objTrigger = new DDay.iCal.Trigger(new TimeSpan(0, -Minute, 0));
                                    objAlarm.Trigger = objTrigger;
                                }
                                iCalEvent.Alarms.Add(objAlarm);
                            }
                            catch (Exception objException)
                            {
                                m_objExceptionLogger.LogError(CLASS_NAME, "createCalendarEvent:::Reminder", objException);
                            }
                        }
                    }
                }
                #endregion

                DateTime objtime = DateTime.MinValue;
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "createCalendarEvent", objException);
            }

        }

        /// <summary>
        /// Downloads a Drive file's content for a calendar attachment. It first fetches the file
        /// metadata by id, then reads DownloadUrl through the Drive service's authenticated
        /// HttpClient. The Drive service is created lazily from m_UserCredentials and kept in
        /// m_ObjDriveService for later calls, including getDirectoryPath. It returns null when
        /// there is no DownloadUrl or when any step fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] GetCalFileData(string p_strFileID)
        {
            byte[] calFile = null;
            try
            {
                if (m_ObjDriveService == null)
                {
                    
                    BaseClientService.Initializer InitializeDrive = new BaseClientService.Initializer();
                    InitializeDrive.HttpClientInitializer = m_UserCredentials;
                    InitializeDrive.ApplicationName = ObjectHolder.ApplicationName;
                    m_ObjDriveService = new DriveService(InitializeDrive);
                }

                Google.Apis.Drive.v2.Data.File file = m_ObjDriveService.Files.Get(p_strFileID).Execute();

                if (file.DownloadUrl != null)
                {
                    // .Result blocks until the download finishes. A failed request surfaces as an
                    // exception that the catch logs, and the method then returns null.
                    calFile = m_ObjDriveService.HttpClient.GetByteArrayAsync(file.DownloadUrl).Result;

                }

            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetCalFileData", objException);
            }

            return calFile;
        }

        /// <summary>
        /// Serializes one iCalendar to a .ics file with a collision-free name and returns whether
        /// that worked. In PST mode it then splits the file into one-event files with readICS and
        /// writes each as an appointment in a Calendar\&lt;name&gt; folder. Afterwards it deletes
        /// the temporary files, so SUCCESS then reflects the last appointment write. If an
        /// exception reaches the outer catch, it checks free disk space and may raise
        /// eventOnDriveFull.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool WriteCalenderEntry(WriteCalendarEntry p_objWriteCalenderEntry)
        {
            bool SUCCESS = false;
            string strFilename = string.Empty;
            string strDestinationPath = string.Empty;
            iCalendar objCalenderEntry = null;
            string strDestPathMsg = string.Empty;
            int intCount = 1;
            AppointmentItem objAppointMentItem = null;
            Folder objFolder = null;
            try
            {
                #region "Try"

                // A single AppointmentItem is reused for every split event. Only its ICSPath
                // changes between writes.
                objAppointMentItem = new AppointmentItem();
                strFilename = p_objWriteCalenderEntry.m_strFileName;
                strDestinationPath = p_objWriteCalenderEntry.m_strDestinationPath;
                objCalenderEntry = p_objWriteCalenderEntry.m_objCalenderEntry;

                if (!Directory.Exists(strDestinationPath)) Directory.CreateDirectory(strDestinationPath);

                iCalendarSerializer ObjSerializer = new iCalendarSerializer();

                string strFilenameWithoutPath = removeInvalidChar(strFilename);
                // The sanitized name is written back into the entry so that CreateICSFile later
                // deletes the file actually created.
                p_objWriteCalenderEntry.m_strFileName = strFilenameWithoutPath;
                strDestPathMsg = strDestinationPath;
                // An empty name or a name of 230 characters or more falls back to
                // cal_Big_path.ics.
                if (!String.IsNullOrEmpty(strFilenameWithoutPath) && strFilenameWithoutPath.Length < 230) strFilenameWithoutPath = Path.Combine(strDestPathMsg, strFilenameWithoutPath + ".ics");
                else
                {
                    strFilenameWithoutPath = Path.Combine(strDestPathMsg, "cal_Big_path.ics");
                }
                // strFilenameWithoutPath already includes the directory, so the checked length
                // counts the directory twice. With a 100-character directory and a 50-character
                // name, 100 + 1 + 155 = 256 exceeds 244, and the fallback name is used.
                if (((strDestPathMsg + "\\" + strFilenameWithoutPath)).Length > 244)
                {
                    strFilenameWithoutPath = Path.Combine(strDestPathMsg, "cal_Big_path.ics");
                }


                // On a clash, a counter is appended to the unsanitized original name, giving
                // Work(1), then Work(2). m_strFileName is kept in step with each try. When the
                // fallback name is used, intCount has already been incremented, so the first clash
                // yields cal_Big_path(2).ics.
                while (File.Exists(strFilenameWithoutPath))
                {
                    string strNewFilename = strFilename + "(" + intCount++ + ")";
                    strFilenameWithoutPath = strNewFilename;
                    p_objWriteCalenderEntry.m_strFileName = strFilenameWithoutPath;
                    strDestPathMsg = strDestinationPath;
                    if (!String.IsNullOrEmpty(strFilenameWithoutPath) && strFilenameWithoutPath.Length < 230)
                    {
                        strFilenameWithoutPath = Path.Combine(strDestPathMsg, strFilenameWithoutPath + ".ics");
                    }
                    else
                    {
                        strFilenameWithoutPath = Path.Combine(strDestPathMsg, "cal_Big_path(" + intCount + ").ics");
                    }
                    if (((strDestPathMsg + "\\" + strFilenameWithoutPath)).Length > 244)
                    {
                        strFilenameWithoutPath = Path.Combine(strDestPathMsg, "cal_Big_path(" + intCount + ").ics");
                    }
                }

                try
                {
                    // A serialization error only sets SUCCESS to false. The PST branch below still
                    // runs.
                    ObjSerializer.Serialize(objCalenderEntry, strFilenameWithoutPath);
                    SUCCESS = true;
                }
                catch
                {
                    SUCCESS = false;
                }
                if (p_objWriteCalenderEntry.m_IsPst)
                {

                    // Describes the target PST folder as Calendar\<calendar name> under the
                    // mailbox m_UserName. The first path and name values are replaced a few lines
                    // later.
                    objFolder = new Folder();
                    objFolder.m_FolderType = FolderType.Calendar;
                    objFolder.m_folderPath = "Calendar";
                    objFolder.m_strFolderName = "Calendar";


                    objFolder.m_folderPath = "Calendar\\" + strFilename;
                    objFolder.m_strFolderName = strFilename;
                    objFolder.m_strMailboxName = m_UserName;

                    // readICS writes the split one-event files into <destination>\<calendar name>.
                    // That directory is removed recursively once all appointments are written.
                    string strProposedDestPathMsg = Path.Combine(strDestinationPath, strFilename);
                    int cnt = 1;
                    string strTemp = strProposedDestPathMsg;
                    while (Directory.Exists(strTemp))
                    {
                        strTemp = strFilename + "(" + cnt + ")";
                        cnt++;
                    }
                    Directory.CreateDirectory(strTemp);

                    ArrayList TemArrayList = readICS(strFilenameWithoutPath, strProposedDestPathMsg);

                    // The folder is written once before any items are written, and its result is
                    // not checked.
                    bool SUCCESS1 = m_objFileWriteManager.writeFolder(objFolder);

                    // Each split file is sent as an appointment to the PST writer. A split file is
                    // deleted as soon as its write succeeds, and any that remain go with the
                    // directory delete below.
                    foreach (string temProposedPath in TemArrayList)
                    {
                        if (File.Exists(temProposedPath))
                        {
                            objAppointMentItem.ICSPath = temProposedPath;
                            objAppointMentItem.m_objIPMClassType = IPMClassType.Appointment;

                            TORTEZA.Writer.CreateParams objcreatepara = new TORTEZA.Writer.CreateParams();
                            objcreatepara.DestinationFileNameWithoutExtension = strFilename;
                            objcreatepara.objGenericMsgItem = objAppointMentItem;

                            Events.WriterEvents.OnWriteEmailEntry objOnWriteEmailEntry = new Events.WriterEvents.OnWriteEmailEntry(objAppointMentItem, strDestinationPath, OUTPUT_MAILSTORE_TYPE.PST_FILE);
                            objOnWriteEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = objcreatepara;
                            objOnWriteEmailEntry.SYS_FOLDER = objFolder;

                            SUCCESS = m_objFileWriteManager.WriteEmailEntry(objOnWriteEmailEntry);
                            if (SUCCESS)
                            {
                                try
                                {
                                    File.Delete(temProposedPath);
                                }
                                catch (Exception objException)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "WriteCalenderEntry", objException.Message + objException.StackTrace + "\nerror in deleting ics");
                                }
                            }
                        }
                    }

                    // In PST mode the combined .ics file is removed here so that only the PST
                    // keeps the data.
                    if (File.Exists(strFilenameWithoutPath))
                    {
                        File.Delete(strFilenameWithoutPath);
                    }
                    if (Directory.Exists(strProposedDestPathMsg)) Directory.Delete(strProposedDestPathMsg, true);


                }


                #endregion
            }
            catch (Exception objException)
            {
                #region check if space is available while writing
                // AvailableFreeSpace is divided as a whole number before conversion to float, so
                // the fraction is dropped. For example, 9.9 MB becomes 9, which is under 10, and
                // eventOnDriveFull is raised with the user name.
                DriveInfo curDriveInfo = new DriveInfo(Path.GetPathRoot(strDestinationPath));

                float freeMegaBytes = curDriveInfo.AvailableFreeSpace / 1048576;
                if (freeMegaBytes < 10)
                {
                    if (eventOnDriveFull != null) eventOnDriveFull(m_UserName);
                }
                #endregion
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteCalenderEntry", objException.Message + objException.StackTrace + "\n");
            }
            finally
            {
                strFilename = null;
                strDestinationPath = null;
                objCalenderEntry = null;
            }

            return SUCCESS;
        }

        /// <summary>
        /// Splits a serialized calendar into one file per VEVENT, named 1.ics, 2.ics and so on in
        /// f_DestPath, and returns their paths in order. The first file copies every line from the
        /// top of the source, including the calendar header, up to the first END:VEVENT. Later
        /// files start with a fresh BEGIN:VCALENDAR, VERSION and PRODID header. Each file is closed
        /// with END:VEVENT and END:VCALENDAR.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList readICS(string p_Path, string f_DestPath)
        {
            int cnt = 1;
            ArrayList arr = new ArrayList();
            StreamReader objReader = null;
            StreamWriter objWriter = null;
            string fileContent = string.Empty;
            string currentString = string.Empty;
            string strDestFilePath = string.Empty;
            try
            {
                strDestFilePath = Path.Combine(f_DestPath, cnt + ".ics");
                objReader = new StreamReader(p_Path);
                objWriter = new StreamWriter(strDestFilePath);
                // ReadLine returns null at end of file. A calendar with no END:VEVENT reaches that
                // point, the null comparison throws, and the outer catch logs it, so an empty list
                // is returned.
                currentString += objReader.ReadLine();
                while (!currentString.Equals("END:VEVENT"))
                {
                    try
                    {
                        fileContent = fileContent + currentString + Environment.NewLine;
                        currentString = objReader.ReadLine();
                    }
                    catch (Exception objException)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, "readICSreading ics file", objException);
                        break;

                    }
                }
                fileContent = fileContent + "END:VEVENT" + Environment.NewLine;
                fileContent = fileContent + "END:VCALENDAR" + Environment.NewLine;
                objWriter.WriteLine(fileContent);
                objWriter.Flush();
                objWriter.Close();
                fileContent = string.Empty;

                string fileToken = cnt + ".ics";

                arr.Add(strDestFilePath);
                cnt++;

                // Lines after one END:VEVENT, up to and including the next event's lines, go into
                // the next numbered file.
                while (!objReader.EndOfStream)
                {
                    try
                    {
                        fileContent = string.Empty;
                        strDestFilePath = string.Empty;
                        strDestFilePath = Path.Combine(f_DestPath, cnt + ".ics");
                        objWriter = new StreamWriter(strDestFilePath);
                        currentString = string.Empty;
                        fileContent = fileContent + "BEGIN:VCALENDAR" + Environment.NewLine;
                        fileContent = fileContent + "VERSION:2.0" + Environment.NewLine;
                        fileContent = fileContent + "PRODID:-//ddaysoftware.com//NONSGML DDay.iCal 1.0//EN)" + Environment.NewLine;
                        currentString += objReader.ReadLine();
                        while (!currentString.Equals("END:VEVENT") && !currentString.Equals("END:VCALENDAR"))
                        {
                            fileContent = fileContent + currentString + Environment.NewLine;
                            currentString = objReader.ReadLine();
                        }
                        // Reaching END:VCALENDAR means no further event exists. The file just
                        // opened is closed, deleted and left out of the list. For example, two
                        // events give 1.ics and 2.ics, while 3.ics is created here and removed.
                        if (currentString.Equals("END:VCALENDAR"))
                        {
                            objWriter.Close();
                            File.Delete(strDestFilePath);
                            break;
                        }
                        fileContent = fileContent + "END:VEVENT" + Environment.NewLine;
                        fileContent = fileContent + "END:VCALENDAR" + Environment.NewLine;
                        objWriter.WriteLine(fileContent);
                        objWriter.Flush();
                        objWriter.Close();
                        fileToken = cnt + ".ics";
                        arr.Add(strDestFilePath);
                        cnt++;
                    }
                    catch (Exception objException)
                    {
                        // An error while building one file is logged, and the loop continues until
                        // the reader reaches the end of the stream.
                        m_objExceptionLogger.LogError(CLASS_NAME, "readICS", objException);
                    }
                }
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "readICS", objException);
            }
            finally
            {
                // Closes the reader and the last writer on every path, including after an
                // exception in the middle of a file.
                if (objReader != null)
                {
                    objReader.Close();
                    objReader.Dispose();
                    objReader = null;
                }
                if (objWriter != null)
                {
                    objWriter.Close();
                    objWriter = null;
                }
            }
            return arr;
        }
    }
}

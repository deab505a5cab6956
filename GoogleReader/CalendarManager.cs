/*
 * Pulls a user's Google Calendar data through the Calendar v3 API and hands each result to
 * subscribers through events. It connects either by impersonating the user with a P12
 * service-account certificate or through an installed-app OAuth flow. CreateICSFile lists the
 * calendars, pages through each one's events and turns every event into an AppointmentItem via
 * CreateSysMessingAppointmentItem, raising eveCalendarEntryFound for each.
 * ResumeCalendarDownloadingItem skips calendars that CreateICSFile recorded in
 * m_CalItemsDownloadedList and builds one DDay.iCal iCalendar per remaining calendar with
 * createCalendarEvent. Both passes poll the shared m_StopProcess flag and set
 * ISCaledarDownloadCompleted only when no stop or lost connection was recorded. WriteCalenderEntry
 * serializes an iCalendar to a uniquely named .ics file and, for PST output, splits it into one
 * file per event with readICS, while GetFileData fetches event attachments from Drive through one
 * cached DriveService.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Google.Apis.Services;
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Http;
using System.Windows.Forms;
using Google.Apis.Util.Store;

using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Drive.v2;

using DDay.iCal;
using DDay.iCal.Serialization.iCalendar;
using TORTEZA.SysMessagingItems;
using System.Collections;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using ICloudReader = TORTEZA.Reader.Reader2.ICloudReader;

namespace PrinoVex.GoogleReader
{
    /// <summary>
    /// Reads the calendars of a user and converts their events into appointment items.
    /// </summary>
    class CalendarManager
    {
        /// <summary>
        /// Signature of eveCalendarEntryFound. The first argument is typed object because
        /// CreateSysMessingAppointmentItem passes one AppointmentItem per event, while
        /// ResumeCalendarDownloadingItem passes a whole DDay.iCal iCalendar per calendar, so
        /// handlers must check the runtime type. The second argument carries a calendar title and
        /// the third the user name held in m_USerName.
        /// </summary>
        internal delegate void CalendarEntryFound(object p_Calendarobj, string p_strCalendarName, string p_Username);

        /// <summary>
        /// Event CalendarEntryFound to read calendar item
        /// </summary>
        internal event CalendarEntryFound eveCalendarEntryFound;

        /// <summary>
        /// Signature of eveOnCalendarDownload. CreateICSFile raises it with the Google calendar Id
        /// after that calendar's event pages have been processed and the Id recorded, so
        /// subscribers get one progress call per finished calendar.
        /// </summary>
        internal delegate void OnCalenarDownload(string p_strContactID);

        /// <summary>
        /// Event raised when a calendar has been downloaded.
        /// </summary>
        internal event OnCalenarDownload eveOnCalendarDownload;

        /// <summary>
        /// Signature of eveCheckPreviousDownload. CreateICSFile consults it only when m_bIsResume
        /// is true and skips any calendar whose Id makes it return true, so the subscriber owns the
        /// record of what earlier runs completed.
        /// </summary>
        internal delegate bool CheckPreviousDownload(string p_DocID);
        /// <summary>
        /// Event CheckPreviousDownload to return bool whether the item is already dowloaded or not.
        /// </summary>
        internal event CheckPreviousDownload eveCheckPreviousDownload;

        /// <summary>
        /// Signature of eveStopProcess. CreateICSFile raises it when it finds m_StopProcess set,
        /// before any work or between calendars, and then returns; ResumeCalendarDownloadingItem
        /// does not raise it and signals StopPrcoessEvent instead.
        /// </summary>
        internal delegate void StopProcess();
        /// <summary>
        /// Event StopProcess to Write/Update stop message to the log file.
        /// </summary>
        internal event StopProcess eveStopProcess;

        /// <summary>
        /// Represents Class Name.
        /// </summary>
        private static string CLASS_NAME = "CalendarManager";

        /// <summary>
        /// Represents logger object.
        /// </summary>
        public static Logger.ExceptionLogger m_objLogFile = new Logger.ExceptionLogger(CLASS_NAME);

        /// <summary>
        /// Represents address of calendar folder.
        /// </summary>
        private Folder m_CalendarFolder;

        /// <summary>
        /// Represents object of iCal Count.
        /// </summary>
        private int m_objiCalCount;

        /// <summary>
        /// Represents Calendar entry ID.
        /// </summary>
        private string m_CalendarEntryID;

        /// <summary>
        /// Represents to the demo version.
        /// </summary>
        private bool m_bIsDemoVersion;

        /// <summary>
        /// Represents Calendar entry.
        /// </summary>
        private List<string> m_ArrCalenderEntry;

        /// <summary>
        /// OAuth user credential filled by authenticateUser and read by createCalendarService. It
        /// stays null until authenticateUser obtains a credential, so the service has to be created
        /// after authentication.
        /// </summary>
        private UserCredential m_UserCredentials;

        /// <summary>
        /// Represents user name.
        /// </summary>
        private string m_USerName;

        /// <summary>
        /// Reader identifier copied from ThreadUSerData in the constructor.
        /// </summary>
        private string m_readerID;

        /// <summary>
        /// Service-account email used as the issuer when GetCalendarServiceObject and GetFileData
        /// build a ServiceAccountCredential.
        /// </summary>
        private string m_ServiceEmail;
        /// <summary>
        /// Application name given to the CalendarService and DriveService objects built from the
        /// service-account settings and to the single-user calendar service.
        /// </summary>
        private string m_ProjectName;
        /// <summary>
        /// Password that unlocks m_P12FileBytes whenever an X509Certificate2 is created from them.
        /// </summary>
        private string m_p12Password;
        /// <summary>
        /// Raw P12 key bytes. GetCalendarServiceObject and GetFileData each load a certificate from
        /// them, so both depend on the constructor having copied them successfully.
        /// </summary>
        private byte[] m_P12FileBytes;

        /// <summary>
        /// Ids of calendars whose events have been paged through. CreateICSFile and
        /// ResumeCalendarDownloadingItem add to it and ResumeCalendarDownloadingItem skips any Id
        /// already present; reset() does not clear it, so one instance remembers finished calendars
        /// across runs.
        /// </summary>
        private List<string> m_CalItemsDownloadedList = new List<string>();
        /// <summary>
        /// Set true only when a calendar pass ends with neither m_StopProcess nor
        /// m_IsNetConnectionNotAvailable set; nothing in this class sets it back to false.
        /// </summary>
        public bool ISCaledarDownloadCompleted = false;
        /// <summary>
        /// Last failure category recorded by the service builders and connection checks; each new
        /// failure overwrites it and nothing here clears it.
        /// </summary>
        ICloudReader.ErrorCode_Messages LastErrorCode;
        /// <summary>
        /// Service-account credential built by GetCalendarServiceObject. If building it throws, the
        /// earlier value, null on first use, is what the new CalendarService receives.
        /// </summary>
        ServiceAccountCredential m_ServiceCredential;
        /// <summary>
        /// Cooperative stop flag polled before each calendar and, in ResumeCalendarDownloadingItem,
        /// before each event; setting it does not interrupt a request that is already executing.
        /// </summary>
        public bool m_StopProcess = false;

        /// <summary>
        /// Created anew at the start of each CreateICSFile call and signalled by
        /// ResumeCalendarDownloadingItem when it stops. ResumeCalendarDownloadingItem therefore
        /// needs a prior CreateICSFile call, because before that the field is null and Set throws
        /// into its outer handler.
        /// </summary>
        private ManualResetEvent StopPrcoessEvent = null;

        /// <summary>
        /// Set when a connection check fails in CreateICSFile or GetFileData; it keeps
        /// ISCaledarDownloadCompleted from being set and is cleared only by reset().
        /// </summary>
        internal bool m_IsNetConnectionNotAvailable = false;
        /// <summary>
        /// When true, CreateICSFile asks eveCheckPreviousDownload about each calendar before
        /// downloading it.
        /// </summary>
        public bool m_bIsResume = false;

        /// <summary>
        /// Drive client built by GetFileData the first time an attachment is needed and reused for
        /// every later attachment of this instance.
        /// </summary>
        DriveService m_objDriveService = null;

        bool m_IsSingleUser ;

        /// <summary>
        /// Initializes an instance of CalendarManager
        /// </summary>
        internal CalendarManager(ThreadUSerData p_UserData, bool p_bIsDemoVersion)
        {
            // Every field gets a known starting value before the copy below. If reading p_UserData
            // throws part-way, the fields not yet reached stay null and the demo flag stays false.
            m_CalendarFolder = null;
            m_objiCalCount = 0;
            m_CalendarEntryID = null;
            m_bIsDemoVersion = false;
            m_ArrCalenderEntry = new List<string>();
            m_UserCredentials = null;
            m_USerName = null;
            m_readerID = null ;
            m_ServiceEmail = null;
            m_ProjectName = null;
            m_p12Password = null;
            m_P12FileBytes = null;

            string methodName = "CalendarManager";

            try
            {
                m_USerName = p_UserData.UserEmail;

                m_readerID = p_UserData.ReaderId;

                m_bIsDemoVersion = p_bIsDemoVersion;

                // The four service-account settings come from the nested POCParamObject. If any
                // link in that chain is null, the exception is logged, this setting and the later
                // ones remain null, and certificate loading later throws inside the service
                // builders.
                m_ServiceEmail = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountEmail;

                m_ProjectName = p_UserData.p_objDownloadParams.POCParamObject.GoogleDeveloperAppName;

                m_p12Password = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountP12Pass;

                m_P12FileBytes = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountP12Key;
            }
            catch (Exception ex)
            {
                // Only the message is logged and the object is still constructed, so callers
                // cannot tell from the constructor that the settings are incomplete.
                m_objLogFile.LogError(CLASS_NAME, methodName, ex.Message);
            }
        }

        /// <summary>
        /// Reads the Calendar.
        /// </summary>
        internal void readCalendaras()
        {
            // Delegates the whole download pass to CreateICSFile; anything escaping it is logged
            // here instead of reaching the caller's thread.
            try
            {
                //This function Checks whether all user calendar exist or not and reads all of them.
                CreateICSFile();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " GetFileData ", ex.Message);
            }
        }

        /// <summary>
        /// Sets m_StopProcess to true in case of Stopping Thread.
        /// </summary>
        internal void stopProcess()
        {
            try
            {
                // Only raises the flag. Running loops notice it at their next check; in
                // CreateICSFile that check sits between calendars, so the remaining pages of the
                // current calendar are still processed.
                if (!m_StopProcess)
                {
                    m_StopProcess = true;
                }
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, " ->  stopProcess() : ", oEx.Message);
            }
        }

        /// <summary>
        /// Sets m_StopProcess to false in case of Stopping Thread.
        /// </summary>
        internal void reset()
        {
            // Clears only the stop and connection flags. m_objiCalCount, m_CalItemsDownloadedList
            // and ISCaledarDownloadCompleted keep their values, so a reused instance keeps its
            // demo count and its list of finished calendars.
            m_StopProcess = false;
            m_IsNetConnectionNotAvailable = false;
        }

        /// <summary>
        /// This function returns the service object which is to be used for retriving the calendar.
        /// </summary>
        /// <returns>Calendar Service object</returns>
        private CalendarService GetCalendarServiceObject()
        {
            m_objLogFile.LogDebug("-----In GetCalendarServiceObject");
            CalendarService CalendarService = null;
            X509Certificate2 certificate;

            try
            {
                // The certificate is loaded before the connection check, so bad key bytes or a
                // wrong password throw here and reach the outer handler, which returns null
                // without setting LastErrorCode. MachineKeySet keeps the private key in the
                // machine store rather than the user profile, and Exportable lets FromCertificate
                // read the key it signs token requests with.
                certificate = new X509Certificate2(m_P12FileBytes, m_p12Password,
                                      X509KeyStorageFlags.MachineKeySet
                                      | X509KeyStorageFlags.Exportable);

                //Check Internet Connection.
                if (!MessageClass.CheckInternetConnection())
                {
                    // This path records only LastErrorCode and leaves
                    // m_IsNetConnectionNotAvailable untouched; the caller just receives a null
                    // service.
                    LastErrorCode = ICloudReader.ErrorCode_Messages.NET_CONNECTION_NOT_AVAILABLE;
                    return null;
                }

                try
                {
                    // Builds a credential that acts on behalf of m_USerName through the service
                    // account (the User property names the account being impersonated) with the
                    // full Calendar scope, signed by the certificate and sent to
                    // MessageClass.TokenServerUrl. No token is requested here; a refused grant
                    // appears only when the first request executes in CreateICSFile.
                    m_ServiceCredential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(m_ServiceEmail, MessageClass.TokenServerUrl)
                    {
                        User = m_USerName,
                        Scopes = new[] { CalendarService.Scope.Calendar }
                    }.FromCertificate(certificate));
                }
                catch (Exception oEx)
                {
                    m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", oEx);
                    // A construction failure is reported as GRANT_ACCESS_DENIED, but the method
                    // carries on and builds a service around whatever m_ServiceCredential already
                    // held.
                    LastErrorCode = ICloudReader.ErrorCode_Messages.GRANT_ACCESS_DENIED;
                }

                try
                {
                    // The service is built even after the credential step failed, so a non-null
                    // return does not prove access; CreateICSFile finds out on its first Execute
                    // and logs it in its outer handler.
                    CalendarService = new CalendarService(new BaseClientService.Initializer()
                    {
                        ApplicationName = m_ProjectName,
                        HttpClientInitializer = m_ServiceCredential
                    });
                }
                catch (Exception oEx)
                {
                    m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", oEx);
                    LastErrorCode = ICloudReader.ErrorCode_Messages.GRANT_ACCESS_DENIED;
                }
            }
            catch (Exception oEx)
            {
                // Reached for certificate errors and anything else outside the inner handlers;
                // CalendarService is still null at that point, so the caller receives null.
                m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", oEx);
            }

            m_objLogFile.LogDebug("-----Out GetDriveServiceObject");
            return CalendarService;
        }

        /// <summary>
        /// Runs the installed-application OAuth flow for p_strUserName with the scopes of one
        /// folder kind, stores the token in a per-user folder beside the program and keeps the
        /// credential in m_UserCredentials for createCalendarService. It returns true only when a
        /// credential is obtained and a token refresh succeeds; every exception ends in false.
        /// </summary>
        public bool authenticateUser(string p_strUserName, string p_FolderKind)
        {
            string MethodName = "authenticateUser";

            bool bReturn = false;

            try
            {
                List<string> _Scopes = new List<string>();

                // Matching uses ToUpper, so "calendar" and "Calendar" both select the Calendar
                // scope. An unknown kind adds nothing and the request goes out with an empty scope
                // list, and a null p_FolderKind throws here so the method returns false.
                switch (p_FolderKind.ToUpper())
                {
                    case "CALENDAR":
                        _Scopes.Add(CalendarService.Scope.Calendar);
                        break;
                    case "MAIL":
                        _Scopes.Add(@"https://mail.google.com/");
                        break;
                    case "CONTACTS":
                        _Scopes.Add(@"https://www.google.com/m8/feeds");
                        break;
                    case "DOCUMENTS":
                        // Documents requests both the full and the read-only Drive scope in the
                        // same authorization.
                        _Scopes.Add("https://www.googleapis.com/auth/drive");
                        _Scopes.Add("https://www.googleapis.com/auth/drive.readonly");
                        break;
                }

                var path = (string)null;

                ClientSecrets oClientSecrets = new ClientSecrets();

                oClientSecrets.ClientId = @"YOUR_CLIENT_ID.apps.googleusercontent.com";

                oClientSecrets.ClientSecret = @"YOUR_CLIENT_SECRET";

                // The token folder is named after the part of the user name before its last '@',
                // inside GoogleApiAuth next to the executable. A name without '@' makes
                // LastIndexOf return -1, Substring(0, -1) throws and the method returns false.
                path = Application.StartupPath + @"\GoogleApiAuth\" + p_strUserName.Substring(0, p_strUserName.LastIndexOf('@'));
                
                // The client id and secret actually passed to the broker come from
                // client_secret.json in GoogleApiAuth; if that file is missing, FileStream throws
                // and the method returns false.
                FileStream oFileStream = new FileStream(Application.StartupPath + @"\GoogleApiAuth\client_secret.json", FileMode.Open, FileAccess.Read);
                // Passing true makes FileDataStore use path exactly as given instead of placing it
                // under the user's application-data folder, so each account's token lives in its
                // own folder beside the program.
                FileDataStore oFileDataStore = new FileDataStore(path, true);

                // Blocks on AuthorizeAsync through Result. A stored token for p_strUserName in the
                // data store is reused when present; otherwise the browser consent flow starts, so
                // this call can wait on the user. Failures arrive wrapped in an AggregateException
                // and land in the catch below.
                m_UserCredentials = GoogleWebAuthorizationBroker.AuthorizeAsync(
                                GoogleClientSecrets.Load(oFileStream).Secrets, _Scopes,
                                p_strUserName, CancellationToken.None, oFileDataStore).Result;

                if (m_UserCredentials != null)
                {
                    // A successful refresh confirms the stored refresh token is still accepted;
                    // only then is true returned, although m_UserCredentials stays set when the
                    // refresh returns false.
                    if (m_UserCredentials.RefreshTokenAsync(CancellationToken.None).Result)
                    {
                        bReturn = true;
                    }
                }

                return bReturn;
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, oEx.Message);
                m_objLogFile.LogError("Stack Trace", null, oEx.StackTrace);
                return bReturn;
            }
        }

        /// <summary>
        /// Builds a CalendarService around m_UserCredentials, so authenticateUser has to have
        /// produced a credential before this is called; any construction error is logged and null
        /// is returned.
        /// </summary>
        private CalendarService createCalendarService(string p_strUserName)
        {
            CalendarService oCalendarService = null;

            try
            {
                oCalendarService = new CalendarService(new BaseClientService.Initializer()
                                 {
                                     HttpClientInitializer = m_UserCredentials,
                                     ApplicationName = ""
                                 });
                // An object created with new is never null once construction returns, so this log
                // line marks every successful creation.
                if (oCalendarService != null)
                {
                    m_objLogFile.LogInformation(p_strUserName + "=> Calendar Service is created.");
                }
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, "createCalendarService", oEx.Message);
                m_objLogFile.LogError("Stack Trace", null, oEx.StackTrace);
            }

            return oCalendarService;
        }

        /// <summary>
        /// To Read the Calendar item information.
        /// </summary>
        /// <param name="iCalEvent"></param>
        /// <param name="cal_EventEntry"></param>
        private void createCalendarEvent(ref DDay.iCal.Event iCalEvent, Google.Apis.Calendar.v3.Data.Event cal_EventEntry)
        {
            // Maps one Google event onto the DDay.iCal event passed by ref, field by field.
            // Everything sits inside one try, so an exception in a step without its own handler,
            // such as a null Status or HtmlLink, skips all later steps and leaves iCalEvent partly
            // filled; attendees, recurrence lines and reminders each have inner handlers that skip
            // only the entry that failed.
            try
            {
                DateTime CreateDateTime = DateTime.MinValue;
                string strCalendarSource = null;
                IList<Google.Apis.Calendar.v3.Data.EventAttendee> oEventAttendees = null;
                IList<Google.Apis.Calendar.v3.Data.EventAttachment> m_EventAttachments = null;
                IDictionary<string, string> oExtendedPropertiesPrivate = null;
                IDictionary<string, string> oExtendedPropertiesShared = null;

                // Created is copied only when the API supplied it; otherwise the iCal Created
                // property keeps its default.
                if (cal_EventEntry.Created.HasValue)
                {
                    iCalEvent.Created = new iCalDateTime(cal_EventEntry.Created.Value);
                }

                if (cal_EventEntry.Start != null)
                {
                    int year = 0;
                    int month = 0;
                    int day = 0;
                    // Timed start: the components are copied one by one, so milliseconds and
                    // DateTimeKind are dropped and the wall-clock fields are paired with the
                    // Google TimeZone name as TZID. When TimeZone is null, TZID is null as well
                    // and the time carries no zone reference.
                    if (cal_EventEntry.Start.DateTime != null)
                    {
                        //////Start date for the event.

                        int hour = 0;
                        int minute = 0;
                        int second = 0;
                        year = cal_EventEntry.Start.DateTime.Value.Year;
                        month = cal_EventEntry.Start.DateTime.Value.Month;
                        day = cal_EventEntry.Start.DateTime.Value.Day;
                        hour = cal_EventEntry.Start.DateTime.Value.Hour;
                        minute = cal_EventEntry.Start.DateTime.Value.Minute;
                        second = cal_EventEntry.Start.DateTime.Value.Second;

                        iCalEvent.Start = new iCalDateTime(year, month, day, hour, minute, second);
                        iCalEvent.Start.TZID = cal_EventEntry.Start.TimeZone;                      
                    }
                    else
                    {
                        // An all-day start arrives as a "yyyy-MM-dd" string; characters 0-3, 5-6
                        // and 8-9 give year, month and day. A string of another shape makes
                        // Substring or Convert throw and ends the mapping for this event.
                        if (cal_EventEntry.Start.Date != null)
                        {
                            year = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(0, 4));
                            month = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(5, 2));
                            day = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(8, 2));
                            iCalEvent.Start = new iCalDateTime(year, month, day);
                            iCalEvent.Start.TZID = cal_EventEntry.Start.TimeZone;
                        }
                    }
                }

                // The end is mapped exactly like the start. For all-day events the Calendar API
                // gives an exclusive end date, and it is copied unchanged.
                if (cal_EventEntry.End != null)
                {
                    int year = 0;
                    int month = 0;
                    int day = 0;
                    if (cal_EventEntry.End.DateTime != null)
                    {
                        //////End date of the event.
                        int hour = 0;
                        int minute = 0;
                        int second = 0;
                        year = cal_EventEntry.End.DateTime.Value.Year;
                        month = cal_EventEntry.End.DateTime.Value.Month;
                        day = cal_EventEntry.End.DateTime.Value.Day;
                        hour = cal_EventEntry.End.DateTime.Value.Hour;
                        minute = cal_EventEntry.End.DateTime.Value.Minute;
                        second = cal_EventEntry.End.DateTime.Value.Second;

                        iCalEvent.End = new iCalDateTime(year, month, day, hour, minute, second);
                        iCalEvent.End.TZID = cal_EventEntry.End.TimeZone;
                    }
                    else
                    {
                        if (cal_EventEntry.End.Date != null)
                        {
                            year = Convert.ToInt32(cal_EventEntry.End.Date.Substring(0, 4));
                            month = Convert.ToInt32(cal_EventEntry.End.Date.Substring(5, 2));
                            day = Convert.ToInt32(cal_EventEntry.End.Date.Substring(8, 2));
                            iCalEvent.End = new iCalDateTime(year, month, day);
                            iCalEvent.End.TZID = cal_EventEntry.End.TimeZone;
                        }
                    }
                }

                // A null Summary leaves the iCal summary untouched rather than clearing it.
                if (cal_EventEntry.Summary != null)
                    iCalEvent.Summary = cal_EventEntry.Summary;

                System.Nullable<bool> AnyoneCanAddSelf = cal_EventEntry.AnyoneCanAddSelf;

                System.Nullable<bool> AttendeesOmitted = cal_EventEntry.AttendeesOmitted;

                string ColorId = cal_EventEntry.ColorId;

                // The iCal organizer comes from the event's creator, not from its Organizer field,
                // written as a MailTo address.
                if (cal_EventEntry.Creator != null)
                {
                    iCalEvent.Organizer = new Organizer("MailTo:" + cal_EventEntry.Creator.Email);
                }

                //////Description for the calendar event.
                iCalEvent.Description = cal_EventEntry.Description;

                int Sequence = System.Convert.ToInt32(cal_EventEntry.Sequence);

                if (cal_EventEntry.Source != null)
                {
                    strCalendarSource = cal_EventEntry.Source.Title;
                }

                // Status is compared case-insensitively against confirmed, cancelled and
                // tentative; any other value leaves iCalEvent.Status unchanged, while a null
                // Status throws on ToLower and ends the mapping here.
                string EventStatus = cal_EventEntry.Status;
                if(EventStatus.ToLower()=="confirmed")
                    iCalEvent.Status = DDay.iCal.EventStatus.Confirmed;

                if (EventStatus.ToLower() == "cancelled")
                    iCalEvent.Status = DDay.iCal.EventStatus.Cancelled;

                if (EventStatus.ToLower() == "tentative")
                    iCalEvent.Status = DDay.iCal.EventStatus.Tentative;

                //////Location for the calendar event.
                iCalEvent.Location = cal_EventEntry.Location;

                string Visibility = cal_EventEntry.Visibility;

                // The Google visibility text is stored verbatim as the iCal CLASS value, or null
                // when the event has none.
                iCalEvent.Class = Visibility;

                System.Nullable<bool> EndTimeUnspecified = cal_EventEntry.EndTimeUnspecified;

                // HtmlLink must be an absolute URI; a null or malformed value throws here, and
                // then the UID, attendee, recurrence and reminder steps below do not run for that
                // event.
                iCalEvent.Url = new Uri(cal_EventEntry.HtmlLink);

                // The iCal UID comes from ICalUID rather than from the Google event Id.
                iCalEvent.UID = cal_EventEntry.ICalUID;

                System.Nullable<bool> PrivateCopy = cal_EventEntry.PrivateCopy;

                //////Gets the attendees info.
                if (cal_EventEntry.Attendees != null && cal_EventEntry.Attendees.Count > 0)
                {
                    oEventAttendees = cal_EventEntry.Attendees;
                    if (oEventAttendees != null && oEventAttendees.Count > 0)
                    {
                        foreach (Google.Apis.Calendar.v3.Data.EventAttendee oEventAttendee in oEventAttendees)
                        {
                            try
                            {
                                // Each attendee becomes a mailto URI. The per-attendee try means
                                // an address that cannot form a valid URI is logged and skipped
                                // while the others are still added.
                                iCalEvent.Attendees.Add(new Attendee(new Uri("mailto:" + oEventAttendee.Email)));
                            }
                            catch (Exception oExp)
                            {
                                m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent:", oExp);
                            }
                        }
                    }
                }

                if (cal_EventEntry.ExtendedProperties != null)
                {
                    if (cal_EventEntry.ExtendedProperties.Private__ != null && cal_EventEntry.ExtendedProperties.Private__.Count > 0)
                    {
                        oExtendedPropertiesPrivate = cal_EventEntry.ExtendedProperties.Private__;
                    }

                    if (cal_EventEntry.ExtendedProperties.Shared != null && cal_EventEntry.ExtendedProperties.Shared.Count > 0)
                    {
                        oExtendedPropertiesShared = cal_EventEntry.ExtendedProperties.Shared;
                    }
                }

                //Recurrence rules
                if (cal_EventEntry.Recurrence != null && cal_EventEntry.Recurrence.Count > 0)
                {
                    try
                    {
                        IRecurrencePattern oRecurrencePattern = null;
                        // The Calendar API returns RRULE, EXRULE, RDATE and EXDATE lines in one
                        // list. Every non-empty line is handed to the RecurrencePattern parser and
                        // added as a rule, and a line whose handling throws is logged and skipped.
                        foreach (string strRecurrence in cal_EventEntry.Recurrence)
                        {
                            try
                            {
                                if(string.IsNullOrEmpty(strRecurrence))
                                {
                                    continue;
                                }
                                oRecurrencePattern = new RecurrencePattern(strRecurrence);
                                // UNTIL is read again by hand and assigned to Until after parsing,
                                // so the pattern's end date comes from this code's reading of the
                                // value.
                                if (strRecurrence.Contains("UNTIL="))
                                {
                                    string yr = null;
                                    string month = null;
                                    string day = null;
                                    string Hr = null;
                                    string Min = null;
                                    string Sec = null;
                                    string RecurrenceEndDate = null;
                                    string strTime = null;

                                    // Takes everything after "UNTIL=" to the end of the line,
                                    // including any later ";"-separated parts; the fixed-position
                                    // reads below only use the leading characters, so trailing
                                    // parts do not disturb them.
                                    RecurrenceEndDate = strRecurrence.Substring(
                                                                   strRecurrence.IndexOf("UNTIL=") + 6,
                                                                   strRecurrence.Length - strRecurrence.IndexOf("UNTIL=") - 6
                                                                );

                                    if (!string.IsNullOrEmpty(RecurrenceEndDate))
                                    {
                                        // Index 8 is 'T' only in the date-time form
                                        // yyyyMMddTHHmmss with an optional Z. In that form
                                        // characters 0-7 give the date and the six digits after
                                        // 'T' give hour, minute and second; the date-only form
                                        // yyyyMMdd gets "000000", i.e. midnight. A trailing Z is
                                        // not carried over, so Until is built with an unspecified
                                        // DateTimeKind.
                                        bool bHasTime = RecurrenceEndDate.Length > 8 && RecurrenceEndDate[8] == 'T';
                                        strTime = bHasTime ? RecurrenceEndDate.Substring(0, RecurrenceEndDate.IndexOf('T')) : RecurrenceEndDate;
                                        yr = strTime.Substring(0, 4);
                                        month = strTime.Substring(4, 2);
                                        day = strTime.Substring(6, 2);

                                        string Time = bHasTime ? RecurrenceEndDate.Substring(RecurrenceEndDate.IndexOf('T') + 1, RecurrenceEndDate.Length - RecurrenceEndDate.IndexOf('T') - 1) : "000000";
                                        Hr = Time.Substring(0, 2);
                                        Min = Time.Substring(2, 2);
                                        Sec = Time.Substring(4, 2);

                                        DateTime DtRecDate = new DateTime(Convert.ToInt32(yr), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(Hr), Convert.ToInt32(Min), Convert.ToInt32(Sec));
                                        oRecurrencePattern.Until = DtRecDate;
                                    }
                                }
                                // The pattern is added whether or not it had an UNTIL part; lines
                                // without one keep whatever COUNT or open end the parser found.
                                iCalEvent.RecurrenceRules.Add(oRecurrencePattern);
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent::recurrence", ex);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent::recurrence", ex);
                    }

                    Google.Apis.Calendar.v3.Data.EventDateTime OriginalStartTime = cal_EventEntry.OriginalStartTime;

                    RecurringComponent RecurranceObj = new RecurringComponent(cal_EventEntry.RecurringEventId);

                    iCalEvent.RecurrenceID = RecurranceObj.RecurrenceID;
                }
                //Reminder Info.
                Google.Apis.Calendar.v3.Data.Event.RemindersData CalReminders = cal_EventEntry.Reminders;

                // Only explicit reminder overrides become alarms. An event that uses the
                // calendar's default reminders gets none here, whereas
                // CreateSysMessingAppointmentItem assigns a fixed ten-minute reminder in that
                // case.
                if (CalReminders != null && CalReminders.Overrides != null)
                {

                    IList<Google.Apis.Calendar.v3.Data.EventReminder> ReminderOverride = CalReminders.Overrides;

                    if (ReminderOverride != null && ReminderOverride.Count > 0)
                    {

                        foreach (Google.Apis.Calendar.v3.Data.EventReminder EventReminder in ReminderOverride)
                        {
                            try
                            {
                                IAlarm oIAlarm = new Alarm();
                                string strReminderMethod = EventReminder.Method;

                                // Method "popup" maps to a display alarm and "email" to an email
                                // alarm, compared case-insensitively; any other method leaves
                                // Action at the Alarm default.
                                if (!string.IsNullOrEmpty(strReminderMethod) && strReminderMethod.ToLower()== "popup")
                                    oIAlarm.Action = AlarmAction.Display;

                                if (!string.IsNullOrEmpty(strReminderMethod) && strReminderMethod.ToLower() =="email")
                                    oIAlarm.Action = AlarmAction.Email;

                                if (EventReminder.Minutes != null)
                                {
                                    int iMinutes = System.Convert.ToInt32(EventReminder.Minutes);

                                    // The trigger is the reminder's minutes negated, so it fires
                                    // before the start: 10 gives -00:10:00, and 90 gives -01:30:00
                                    // because TimeSpan carries minutes over into hours.
                                    ITrigger oTrigger = new Trigger(new TimeSpan(0, -iMinutes, 0));

                                    oIAlarm.Trigger = oTrigger;
                                }

                                // The alarm is added even when Minutes is missing, in which case
                                // it has no trigger.
                                iCalEvent.Alarms.Add(oIAlarm);
                            }
                            catch (Exception oExp)
                            {
                                m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent:::Reminder", oExp);
                            }
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent", oEx);
            }
        }

        /// <summary>
        /// Downloads every calendar in the user's calendar list and raises eveCalendarEntryFound
        /// once per converted event. For each calendar the order is stop check, optional resume
        /// skip, connection check, demo cap, calendar fetch, optional date window, paged event
        /// listing, then recording the Id and raising eveOnCalendarDownload. A failure inside one
        /// calendar is logged and the loop moves on to the next.
        /// </summary>
        public void CreateICSFile()
        {
            string strMethodName = "CreateICSFile()";
            bool bResult = false;
            bool bReturn = false;
            CalendarService oCalnderService;
            IList<CalendarListEntry> AllCalendarLists;
            
            try
            {
                // The stop event is recreated on every call; ResumeCalendarDownloadingItem signals
                // this object, which is why it needs a prior CreateICSFile call.
                StopPrcoessEvent = new ManualResetEvent(false);

                // A stop requested before the run begins returns at once after notifying
                // eveStopProcess subscribers; nothing is downloaded and ISCaledarDownloadCompleted
                // keeps its value.
                if(m_StopProcess)
                {
                    if(eveStopProcess!= null)
                        eveStopProcess();
                    return;
                }

                //Check Internet Connection.
                if (!MessageClass.CheckInternetConnection())
                {
                    // The network flag set here is what later keeps ISCaledarDownloadCompleted
                    // false; it stays set until reset().
                    m_IsNetConnectionNotAvailable = true;
                    LastErrorCode = ICloudReader.ErrorCode_Messages.NET_CONNECTION_NOT_AVAILABLE;
                    return;
                }


                oCalnderService = null;
                // Multi-user mode impersonates the user through the service account, while
                // single-user mode runs the interactive OAuth flow with MessageClass client
                // credentials. Either builder can return null, which leads to the "Calendar
                // Service is null" log below.
                if (!MessageClass.IsSingleUser)
                {
                    oCalnderService = GetCalendarServiceObject();
                }
                else
                {
                    oCalnderService = GetCalendarServiceObjectForSingleUser();
                }

                if (oCalnderService != null)
                {
                    AllCalendarLists = null;
                    // Execute sends the first real request, so an authorization problem from a
                    // service built with a failed credential throws here into the outer handler
                    // and the pass ends without setting the completion flag.
                    if (oCalnderService.CalendarList != null)
                        AllCalendarLists = oCalnderService.CalendarList.List().Execute().Items;
                    if (AllCalendarLists !=null)
                    { 
                        if (AllCalendarLists.Count > 0)
                        {
                            foreach (CalendarListEntry oCalendarListEntry in AllCalendarLists)
                            {
                                try
                                {
                                    // Checked before each calendar, so a stop takes effect between
                                    // calendars and returns without setting
                                    // ISCaledarDownloadCompleted.
                                    if (m_StopProcess)
                                    {
                                        if (eveStopProcess != null)
                                            eveStopProcess();
                                        return;
                                    }

                                    if (eveCheckPreviousDownload != null)
                                    {
                                        // Skipping requires both a subscriber and m_bIsResume;
                                        // without a subscriber every calendar is downloaded again
                                        // even on resume.
                                        if (m_bIsResume)
                                        {
                                            if (eveCheckPreviousDownload(oCalendarListEntry.Id))
                                            {
                                                continue;
                                            }
                                        }
                                    }

                                    // Rechecked per calendar, so losing the network mid-run
                                    // returns at once, leaves m_IsNetConnectionNotAvailable set
                                    // and leaves ISCaledarDownloadCompleted untouched.
                                    if (!MessageClass.CheckInternetConnection())
                                    {
                                        m_IsNetConnectionNotAvailable = true;
                                        LastErrorCode = ICloudReader.ErrorCode_Messages.NET_CONNECTION_NOT_AVAILABLE;
                                        return;
                                    }

                                    if (m_bIsDemoVersion)
                                    {
                                        // m_objiCalCount counts events raised across all calendars
                                        // of this instance, and CreateSysMessingAppointmentItem
                                        // raises at most 25 in demo mode. Once the count reaches
                                        // 25 no further calendar is opened, and because the loop
                                        // is left with break rather than return,
                                        // ISCaledarDownloadCompleted can still be set afterwards.
                                        if (m_objiCalCount >= 25)
                                        {
                                            break;
                                        }
                                    }

                                    // Calendars.Get fetches the calendar's own metadata; only its
                                    // Id is used afterwards, to build the event listing request.
                                    CalendarsResource.GetRequest oCalendarsResourceGetRequest = oCalnderService.Calendars.Get(oCalendarListEntry.Id);

                                    if (oCalendarsResourceGetRequest != null)
                                    {
                                        Google.Apis.Calendar.v3.Data.Calendar calendar = oCalendarsResourceGetRequest.Execute();

                                        ////To retrive Events list from Calendar Instance
                                        if (calendar != null)
                                        {
                                            EventsResource.ListRequest data = oCalnderService.Events.List(calendar.Id);

                                            // The window is applied only when both MessageClass
                                            // dates differ from DateTime.MinValue; the MinValue
                                            // comparisons are the tests that decide it.
                                            if(!string.IsNullOrEmpty(MessageClass.CalFromDate.ToString()) &&
                                                      !string.IsNullOrEmpty(MessageClass.CalToDate.ToString()) &&
                                                       MessageClass.CalFromDate != DateTime.MinValue && 
                                                            MessageClass.CalToDate != DateTime.MinValue)
                                            {
                                                // TimeMin is moved one day past CalFromDate. With
                                                // CalFromDate = D and CalToDate = D + 5 days the
                                                // difference is 5 days, so the request covers D + 1
                                                // to D + 6.
                                                DateTime CalFromDate = System.Convert.ToDateTime(MessageClass.CalFromDate).AddDays(1);
                                                TimeSpan CalDateDifference = MessageClass.CalToDate - MessageClass.CalFromDate;

                                                DateTime CalToDate;
                                                // When the two dates lie less than a day apart in
                                                // either direction, two days are added instead of
                                                // one so the window is still one day wide: from = to
                                                // = D gives TimeMin D + 1 and TimeMax D + 2.
                                                if (CalDateDifference.TotalDays < 1 && CalDateDifference.TotalDays > -1)
                                                {
                                                    CalToDate = System.Convert.ToDateTime(MessageClass.CalToDate).AddDays(2);
                                                }
                                                else
                                                {
                                                    CalToDate = System.Convert.ToDateTime(MessageClass.CalToDate).AddDays(1);
                                                }

                                                // TimeMin and TimeMax are server-side bounds on
                                                // event times, so only events overlapping the window
                                                // come back.
                                                data.TimeMin = CalFromDate;
                                                data.TimeMax = CalToDate;

                                            }

                                            ////To Read Events from CalendarInstance
                                            Google.Apis.Calendar.v3.Data.Events oResultedEvents = null;
                                            try
                                            {
                                                // Pages are requested until a response carries no
                                                // NextPageToken; each page is converted before the
                                                // next request, so events are raised in page order.
                                                do
                                                {
                                                    //To retrive all the new events issued from the calendar server “nextPageToken”
                                                    //used for retrieving additional pages from the calendar server.
                                                    oResultedEvents = data.Execute();

                                                    if (oResultedEvents.Items != null)
                                                    {
                                                        try
                                                        {
                                                            // A conversion failure is logged and paging
                                                            // continues with the next page of the same calendar.
                                                            CreateSysMessingAppointmentItem(oResultedEvents, oCalendarListEntry);
                                                        }
                                                        catch (Exception exp)
                                                        {
                                                            m_objLogFile.LogInformation("GoogleReader.CalendarManager -> CreateICSFile()=> " + exp.Message);
                                                        }

                                                        if (oResultedEvents.NextPageToken != null)
                                                        {
                                                            //Set the value of pageToken property to resultsEvents.NextPageToken
                                                            //for getting nextpage results.
                                                            data.PageToken = oResultedEvents.NextPageToken;
                                                        }
                                                    }
                                                } while (oResultedEvents.NextPageToken != null);
                                            }
                                            catch (Exception oEx)
                                            {
                                                // A failed page request ends paging for this
                                                // calendar, yet the calendar is still recorded and
                                                // reported below, so events on later pages are not
                                                // fetched in this pass.
                                                m_objLogFile.LogError(CLASS_NAME, strMethodName + " : Iterating Events :", oEx.Message);
                                            }

                                            // Recording the Id lets ResumeCalendarDownloadingItem
                                            // skip this calendar; the progress event then fires
                                            // with the same Id.
                                            m_CalItemsDownloadedList.Add(oCalendarListEntry.Id);
                                            //Report progress    
                                            if (eveOnCalendarDownload != null)
                                                eveOnCalendarDownload(oCalendarListEntry.Id);
                                        }
                                    }
                                }
                                catch (Exception oEx)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, strMethodName + ": : Iterating each google calendar : ", oEx.Message);
                                    m_objLogFile.LogError("Stack Trace", null, oEx.StackTrace);
                                }
                            }
                            // Set only when the calendar loop finished without a stop and no
                            // connection loss was seen; an empty or null calendar list never
                            // reaches this line, so the flag stays as it was.
                            if(!m_StopProcess && !m_IsNetConnectionNotAvailable)
                            {
                                ISCaledarDownloadCompleted = true;
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation(m_USerName + "=> Calendar count is zero");
                        }
                    }
                    else
                    {
                        m_objLogFile.LogInformation(m_USerName + "=> Calendar list  is null");
                    }
                }
                else
                {
                    m_objLogFile.LogInformation(m_USerName + "=> Calendar Service is null.");
                }
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, oEx.Message);
                m_objLogFile.LogError("Stack Trace", null, oEx.StackTrace);
            }
        }

        /// <summary>
        /// Converts one page of Google events into AppointmentItem objects and raises
        /// eveCalendarEntryFound for each, tagged with the calendar's Summary and m_USerName. The
        /// only handler around the whole loop is the outer catch, so an exception outside the inner
        /// handlers, such as an event without Organizer or a timed start without a timed end, drops
        /// the remaining events of this page.
        /// </summary>
        private void CreateSysMessingAppointmentItem(Google.Apis.Calendar.v3.Data.Events cal_Events, Google.Apis.Calendar.v3.Data.CalendarListEntry _calendarEntry)
        {
            string strMethodName = "CreateSysMessingAppointmentItem";
            bool bResult = false;
            try
            {
                // Items must be non-null; CreateICSFile calls this only after checking that.
                if (cal_Events.Items.Count > 0)
                {
                    foreach (Google.Apis.Calendar.v3.Data.Event eventResultItem in cal_Events.Items)
                    {
                        AppointmentItem oAppointmentItem = new AppointmentItem();
                        // The Google event Id becomes the appointment id first; a non-empty
                        // ICalUID further down replaces it, so ICalUID wins whenever both are
                        // present.
                        if (!string.IsNullOrEmpty(eventResultItem.Id))
                        {
                            AppointmentID appointmentId = new AppointmentID();
                            appointmentId.strCalendarID = eventResultItem.Id;
                            oAppointmentItem.Appointment_ID = appointmentId;
                        }
                        if (!string.IsNullOrEmpty(eventResultItem.Summary))
                        {
                            oAppointmentItem.Subject = eventResultItem.Summary;
                        }
                        if (!string.IsNullOrEmpty(eventResultItem.Location))
                        {
                            oAppointmentItem.Location = eventResultItem.Location;
                        }

                        DateTime CreateDateTime = DateTime.MinValue;
                        string strCalendarSource = null;
                        IList<Google.Apis.Calendar.v3.Data.EventAttendee> oEventAttendees = null;
                        IList<Google.Apis.Calendar.v3.Data.EventAttachment> m_EventAttachments=null;
                        IDictionary<string, string> oExtendedPropertiesPrivate = null;
                        IDictionary<string, string> oExtendedPropertiesShared = null;

                        if (eventResultItem.Summary != null)
                            oAppointmentItem.Subject = eventResultItem.Summary;

                        System.Nullable<bool> AnyoneCanAddSelf = eventResultItem.AnyoneCanAddSelf;

                        System.Nullable<bool> AttendeesOmitted = eventResultItem.AttendeesOmitted;

                        string ColorId = eventResultItem.ColorId;

                        // The organizer's email, not the creator's, becomes the appointment
                        // organizer.
                        if (eventResultItem.Organizer.Email != null)
                        {
                            //////Organizer of the calendar event
                            oAppointmentItem.Organizer = eventResultItem.Organizer.Email;
                        }

                        // "transparent" means the event does not block time, so it maps to Free;
                        // "opaque", any other value and an absent value all map to Busy.
                        if (eventResultItem.Transparency != null)
                        {
                            //Whether transparent or opaque
                            if (eventResultItem.Transparency.ToString().Equals("transparent"))
                            {
                                oAppointmentItem.BusyStatus = BusyStatus.Free;
                            }
                            else
                            {
                                oAppointmentItem.BusyStatus = BusyStatus.Busy;
                            }
                        }
                        else
                        {
                            oAppointmentItem.BusyStatus = BusyStatus.Busy;
                        }
                        //Description for the calendar event
                        if (!string.IsNullOrEmpty(eventResultItem.Description))
                        {
                            oAppointmentItem.Body = eventResultItem.Description;
                        }

                        // ColorId is parsed with Int32.Parse, so a value that is not a number
                        // throws into the outer handler and ends this page.
                        if (!string.IsNullOrEmpty(eventResultItem.ColorId))
                        {
                            oAppointmentItem.ApptColor = Int32.Parse(eventResultItem.ColorId);
                        }
                                               
                        //Description for the calendar event
                        if (!string.IsNullOrEmpty(eventResultItem.Description))
                        {
                            oAppointmentItem.Body = eventResultItem.Description;
                        }

                        int Sequence = System.Convert.ToInt32(eventResultItem.Sequence);

                        if (eventResultItem.Source != null)
                        {
                            strCalendarSource = eventResultItem.Source.Title;
                        }

                        // Only "confirmed" sets a response status (Accepted); tentative and
                        // cancelled events keep the AppointmentItem default.
                        if (eventResultItem.Status != null && eventResultItem.Status.ToLower() == "confirmed")
                        {
                            oAppointmentItem.ResponseStatus = OlResponseStatus.Accepted;
                        }

                        //Location for the calendar event
                        if (!string.IsNullOrEmpty(eventResultItem.Location))
                        {
                            oAppointmentItem.Location = eventResultItem.Location;
                        }

                        // Comparisons are case-sensitive. "private" gives a private item with
                        // Private sensitivity and "public" a non-private Normal one; any other
                        // value or null sets only Normal sensitivity and leaves IsPrivate as it
                        // was, and PrivateCopy below can still override IsPrivate.
                        if (eventResultItem.Visibility == "private")
                        {
                            oAppointmentItem.IsPrivate = true;
                            oAppointmentItem.Sensitivity = Sensitivity.Private;
                        }
                        else if (eventResultItem.Visibility == "public")
                        {
                            oAppointmentItem.IsPrivate = false;
                            oAppointmentItem.Sensitivity = Sensitivity.Normal;
                        }
                        else
                        {
                            oAppointmentItem.Sensitivity = Sensitivity.Normal; 
                        }


                        //if the end time is unspecified.
                        System.Nullable<bool> EndTimeUnspecified = eventResultItem.EndTimeUnspecified;

                        //Absolute URL of the event.
                        if (!string.IsNullOrEmpty(eventResultItem.HtmlLink))
                        {
                            // The event's web link is kept in NetShowURL.
                            oAppointmentItem.NetShowURL = eventResultItem.HtmlLink;
                        }

                        if (!string.IsNullOrEmpty(eventResultItem.ICalUID))
                        {
                            AppointmentID appointmentId = new AppointmentID();
                            appointmentId.strCalendarID = eventResultItem.ICalUID;
                            oAppointmentItem.Appointment_ID = appointmentId;
                        }

                        //if the event is copied from anyone calendar or not
                        if (eventResultItem.PrivateCopy != null)
                        {
                            // PrivateCopy is applied after the visibility mapping, so when Google
                            // supplies it, it alone decides IsPrivate; Sensitivity keeps the value
                            // chosen above.
                            oAppointmentItem.IsPrivate = eventResultItem.PrivateCopy.Value;
                        }

                        //Gets the attendees info.                        
                        if (eventResultItem.Attendees != null && eventResultItem.Attendees.Count > 0)
                        {
                            oEventAttendees = eventResultItem.Attendees;
                            if (oEventAttendees != null && oEventAttendees.Count > 0)
                            {
                                foreach (Google.Apis.Calendar.v3.Data.EventAttendee oEventAttendee in oEventAttendees)
                                {
                                    try
                                    {
                                        // Each address is put in front with a ";" separator, so
                                        // attendees A then B give "A;" and then "B;A;", which is
                                        // reverse order with a trailing separator. An attendee
                                        // without Email adds an empty entry.
                                        oAppointmentItem.RequiredAttendees = (oEventAttendee.Email) + ";" + oAppointmentItem.RequiredAttendees;
                                    }
                                    catch (Exception oExp)
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent:", oExp);
                                    }
                                }                                
                            }
                        }

                        try
                        {
                            if (eventResultItem.Attachments != null && eventResultItem.Attachments.Count > 0)
                            {
                                ArrayList AttachmentList = new ArrayList();
                                m_EventAttachments = eventResultItem.Attachments;
                                if (m_EventAttachments != null && m_EventAttachments.Count > 0)
                                {
                                    // One try wraps the whole loop, so the first attachment that
                                    // fails to download or write ends it. Attachments added before
                                    // the failure are kept because the list is assigned to the
                                    // item after the handler; a null result from GetFileData makes
                                    // WriteAllBytes throw and stops the loop the same way.
                                    try
                                    {
                                        foreach (Google.Apis.Calendar.v3.Data.EventAttachment oIEventAttachment in m_EventAttachments)
                                        {
                                            TORTEZA.SysMessagingItems.Attachment AttachFile = new TORTEZA.SysMessagingItems.Attachment();
                                            // GetFileData downloads the Drive file behind the
                                            // attachment and returns null when the file has no
                                            // DownloadUrl or the request fails.
                                            AttachFile.AsArray = GetFileData(oIEventAttachment.FileId);
                                            // A copy is written to a Temp folder beside the
                                            // executing assembly under the attachment title with
                                            // invalid file-name characters replaced. The folder
                                            // must already exist, and a later attachment with the
                                            // same title overwrites the earlier file.
                                            string _path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Temp\\" + RemoveInvalidChar(oIEventAttachment.Title);
                                            File.WriteAllBytes(_path, AttachFile.AsArray);
                                            AttachFile.FileName = oIEventAttachment.Title;
                                            AttachmentList.Add(AttachFile);
                                        }
                                    }
                                    catch (Exception oExp)
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent:", oExp);
                                    }
                                    oAppointmentItem.Attachments = AttachmentList;
                                }
                            }
                        }
                        catch (Exception oEx)
                        {
                            m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent:", oEx);
                        }

                        if (eventResultItem.Created != null)
                        {
                            // Created is converted from its nullable value only after the null
                            // check.
                            oAppointmentItem.CreationTime = (DateTime)eventResultItem.Created;
                        }


                        if (eventResultItem.Start != null)
                        {
                            // For timed events the parsed DateTime is taken first; when no
                            // TimeZone accompanies it, the value is replaced just below from the
                            // raw text.
                            if (eventResultItem.Start.DateTime != null)
                            {
                                oAppointmentItem.Start = (DateTime)eventResultItem.Start.DateTime;
                                if (eventResultItem.Start.TimeZone == null)
                                {
                                    // Without a TimeZone the raw text is cut after the seconds to
                                    // drop the offset. For "yyyy-MM-ddTHH:mm:ss+hh:mm" the 'T'
                                    // sits at index 10, so Substring(0, 19) keeps
                                    // "yyyy-MM-ddTHH:mm:ss" and Convert.ToDateTime reads that
                                    // wall-clock time as local.
                                    string strStartTime = eventResultItem.Start.DateTimeRaw;
                                    strStartTime = strStartTime.Substring(0, strStartTime.IndexOf('T') + 9);
                                    oAppointmentItem.Start = System.Convert.ToDateTime(strStartTime);
                                }
                                else
                                {
                                    // With a TimeZone the parsed DateTime is kept and the zone
                                    // name goes into StartTimeZone.
                                    oAppointmentItem.StartTimeZone = eventResultItem.Start.TimeZone;
                                }
                            }
                            else if (eventResultItem.Start.Date != null)
                            {
                                // All-day events give a "yyyy-MM-dd" date, which converts to
                                // midnight of that day.
                                oAppointmentItem.Start = System.Convert.ToDateTime(eventResultItem.Start.Date);
                            }
                        }

                        if (eventResultItem.End != null)
                        {
                            if (eventResultItem.End.DateTime != null)
                            {
                                // The end follows the same rules as the start, but when
                                // End.TimeZone is supplied it is not stored anywhere.
                                oAppointmentItem.End = (DateTime)eventResultItem.End.DateTime;
                                if (eventResultItem.End.TimeZone == null)
                                {
                                    string strEndTime = eventResultItem.End.DateTimeRaw;
                                    strEndTime = strEndTime.Substring(0, strEndTime.IndexOf('T') + 9);
                                    oAppointmentItem.End = System.Convert.ToDateTime(strEndTime);
                                }
                            }
                            else if (eventResultItem.End.Date != null)
                            {
                                // For all-day events the API's end date is exclusive, so a one-day
                                // event ends at midnight of the following day.
                                oAppointmentItem.End = System.Convert.ToDateTime(eventResultItem.End.Date);
                            }
                        }

                        //////Gets the extended property (Private).
                        if (eventResultItem.ExtendedProperties != null)
                        {
                            if (eventResultItem.ExtendedProperties.Private__ != null && eventResultItem.ExtendedProperties.Private__.Count > 0)
                            {
                                oExtendedPropertiesPrivate = eventResultItem.ExtendedProperties.Private__;
                            }

                            if (eventResultItem.ExtendedProperties.Shared != null && eventResultItem.ExtendedProperties.Shared.Count > 0)
                            {
                                oExtendedPropertiesShared = eventResultItem.ExtendedProperties.Shared;
                            }
                        }


                        //Recurrence rules
                        if (eventResultItem.Recurrence != null && eventResultItem.Recurrence.Count > 0)
                        {
                            try
                            {
                                // Start must already be set because it becomes
                                // RecurrenceStartDate, which is why recurrence handling comes
                                // after the start and end mapping.
                                oAppointmentItem.IsRecurring = true;
                                foreach (string strRecurrence in eventResultItem.Recurrence)
                                {
                                    try
                                    {
                                        // Only lines containing "FREQ=" are used, so RDATE and
                                        // EXDATE lines are skipped. Each such line replaces
                                        // RecurrenceObject, so with several rules the last one
                                        // wins.
                                        if (!strRecurrence.Contains("FREQ="))
                                            continue;
                                        oAppointmentItem.RecurrenceObject = new Recurrence();
                                        oAppointmentItem.RecurrenceObject.RecurrenceStartDate = oAppointmentItem.Start;
                                        if (strRecurrence.Contains("UNTIL"))
                                        {
                                            // The UNTIL value is cut at the next ";" and read as
                                            // yyyyMMdd, so any time part is ignored and
                                            // RecurrenceEndDate is midnight of that date.
                                            string sRecurrenceEndDate = strRecurrence.Substring(strRecurrence.IndexOf("UNTIL=") + "UNTIL=".Length);
                                            if (sRecurrenceEndDate.Contains(";"))
                                                sRecurrenceEndDate = sRecurrenceEndDate.Substring(0, sRecurrenceEndDate.IndexOf(';'));
                                            string strYear = sRecurrenceEndDate.Substring(0, 4);
                                            string strMonth = sRecurrenceEndDate.Substring(4, 2);
                                            string strDay = sRecurrenceEndDate.Substring(6, 2);
                                            oAppointmentItem.RecurrenceObject.RecurrenceEndDate = new DateTime(int.Parse(strYear), int.Parse(strMonth), int.Parse(strDay));
                                        }

                                        if (strRecurrence.Contains("FREQ="))
                                        {
                                            // Frequency is chosen with Contains in the order
                                            // WEEKLY, DAILY, MONTHLY, YEARLY, so the first of
                                            // these words found anywhere in the line decides the
                                            // branch.
                                            if (strRecurrence.Contains("WEEKLY"))
                                            {
                                                try
                                                {
                                                    oAppointmentItem.RecurrenceObject.RecurrencePattern = RecType.Weekly;
                                                    oAppointmentItem.RecurrenceObject.WeeklyRecurrence = new Weekly();
                                                    if (strRecurrence.Contains("UNTIL"))
                                                    {
                                                        oAppointmentItem.RecurrenceObject.WeeklyRecurrence.EndBy = true;
                                                    }
                                                    if (strRecurrence.Contains("COUNT"))
                                                    {
                                                        // Example:
                                                        // "RRULE:FREQ=WEEKLY;COUNT=10;INTERVAL=2;BYDAY=MO,WE"
                                                        // leaves "10;INTERVAL=2;BYDAY=MO,WE" after "COUNT=",
                                                        // cut at ";" to "10", so Occurrence is 10 with
                                                        // EndAfter set; INTERVAL gives 2, and BYDAY "MO,WE"
                                                        // becomes "1;3" through getWeekDays.
                                                        string strOccurrence = strRecurrence.Substring(strRecurrence.IndexOf("COUNT=") + "COUNT=".Length);
                                                        if (strOccurrence.Contains(";"))
                                                            strOccurrence = strOccurrence.Substring(0, strOccurrence.IndexOf(';'));
                                                        int Count = int.Parse(strOccurrence);
                                                        oAppointmentItem.RecurrenceObject.WeeklyRecurrence.Occurrence = Count;
                                                        oAppointmentItem.RecurrenceObject.WeeklyRecurrence.EndAfter = true;
                                                    }
                                                    if (strRecurrence.Contains("INTERVAL"))
                                                    {
                                                        string strInterval = strRecurrence.Substring(strRecurrence.IndexOf("INTERVAL=") + "INTERVAL=".Length);
                                                        if (strInterval.Contains(";"))
                                                            strInterval = strInterval.Substring(0, strInterval.IndexOf(';'));
                                                        int Interval = int.Parse(strInterval);
                                                        oAppointmentItem.RecurrenceObject.WeeklyRecurrence.Interval = Interval;
                                                    }
                                                    else
                                                    {
                                                        // A missing INTERVAL means every week, hence 1.
                                                        oAppointmentItem.RecurrenceObject.WeeklyRecurrence.Interval = 1;
                                                    }
                                                    if (strRecurrence.Contains("BYDAY"))
                                                    {
                                                        string BYDAY = strRecurrence.Substring(strRecurrence.IndexOf("BYDAY=") + "BYDAY=".Length);
                                                        if (BYDAY.Contains(";"))
                                                            BYDAY = BYDAY.Substring(0, BYDAY.IndexOf(';'));
                                                        BYDAY = getWeekDays(BYDAY);
                                                        oAppointmentItem.RecurrenceObject.WeeklyRecurrence.WeekDays = BYDAY;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem() -> Weekly Recurrence", ex.Message);
                                                }
                                            }
                                            else if (strRecurrence.Contains("DAILY"))
                                            {
                                                try
                                                {
                                                    oAppointmentItem.RecurrenceObject.RecurrencePattern = RecType.Daily;
                                                    oAppointmentItem.RecurrenceObject.DailyRecurrence = new Daily();
                                                    if (strRecurrence.Contains("UNTIL"))
                                                    {
                                                        oAppointmentItem.RecurrenceObject.DailyRecurrence.EndBy = true;
                                                    }
                                                    // Daily COUNT sets Occurrence but, unlike the weekly
                                                    // branch, not EndAfter.
                                                    if (strRecurrence.Contains("COUNT"))
                                                    {
                                                        string strOccurrence = strRecurrence.Substring(strRecurrence.IndexOf("COUNT=") + "COUNT=".Length);
                                                        if (strOccurrence.Contains(";"))
                                                            strOccurrence = strOccurrence.Substring(0, strOccurrence.IndexOf(';'));
                                                        int Count = int.Parse(strOccurrence);
                                                        oAppointmentItem.RecurrenceObject.DailyRecurrence.Occurrence = Count;
                                                    }
                                                    if (strRecurrence.Contains("INTERVAL"))
                                                    {
                                                        string strInterval = strRecurrence.Substring(strRecurrence.IndexOf("INTERVAL=") + "INTERVAL=".Length);
                                                        if (strInterval.Contains(";"))
                                                            strInterval = strInterval.Substring(0, strInterval.IndexOf(';'));
                                                        int Interval = int.Parse(strInterval);
                                                        oAppointmentItem.RecurrenceObject.DailyRecurrence.Interval = Interval;
                                                    }
                                                    else
                                                    {
                                                        oAppointmentItem.RecurrenceObject.DailyRecurrence.Interval = 1;
                                                    }
                                                    if (strRecurrence.Contains("BYDAY"))
                                                    {
                                                        string BYDAY = strRecurrence.Substring(strRecurrence.IndexOf("BYDAY=") + "BYDAY=".Length);
                                                        if (BYDAY.Contains(";"))
                                                            BYDAY = BYDAY.Substring(0, BYDAY.IndexOf(';'));
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem() -> Daily Recurrence", ex.Message);
                                                }
                                            }
                                            else if (strRecurrence.Contains("MONTHLY"))
                                            {
                                                try
                                                {
                                                    oAppointmentItem.RecurrenceObject.RecurrencePattern = RecType.Monthly;
                                                    oAppointmentItem.RecurrenceObject.MonthlyRecurrence = new Monthly();
                                                    if (strRecurrence.Contains("UNTIL"))
                                                    {
                                                        // Monthly UNTIL is parsed again with the same
                                                        // yyyyMMdd rule, setting EndBy together with the
                                                        // same RecurrenceEndDate as above.
                                                        string sRecurrenceEndDate = strRecurrence.Substring(strRecurrence.IndexOf("UNTIL=") + "UNTIL=".Length);
                                                        if (sRecurrenceEndDate.Contains(";"))
                                                            sRecurrenceEndDate = sRecurrenceEndDate.Substring(0, sRecurrenceEndDate.IndexOf(';'));
                                                        string strYear = sRecurrenceEndDate.Substring(0, 4);
                                                        string strMonth = sRecurrenceEndDate.Substring(4, 2);
                                                        string strDay = sRecurrenceEndDate.Substring(6, 2);
                                                        oAppointmentItem.RecurrenceObject.MonthlyRecurrence.EndBy = true;
                                                        oAppointmentItem.RecurrenceObject.RecurrenceEndDate = new DateTime(int.Parse(strYear), int.Parse(strMonth), int.Parse(strDay));
                                                    }
                                                    if (strRecurrence.Contains("COUNT"))
                                                    {
                                                        string strOccurrence = strRecurrence.Substring(strRecurrence.IndexOf("COUNT=") + "COUNT=".Length);
                                                        if (strOccurrence.Contains(";"))
                                                            strOccurrence = strOccurrence.Substring(0, strOccurrence.IndexOf(';'));
                                                        int Count = int.Parse(strOccurrence);
                                                        oAppointmentItem.RecurrenceObject.MonthlyRecurrence.Occurrence = Count;
                                                    }
                                                    if (strRecurrence.Contains("INTERVAL"))
                                                    {
                                                        string strInterval = strRecurrence.Substring(strRecurrence.IndexOf("INTERVAL=") + "INTERVAL=".Length);
                                                        if (strInterval.Contains(";"))
                                                            strInterval = strInterval.Substring(0, strInterval.IndexOf(';'));
                                                        int Interval = int.Parse(strInterval);
                                                        oAppointmentItem.RecurrenceObject.MonthlyRecurrence.Interval = Interval;
                                                    }
                                                    else
                                                    {
                                                        oAppointmentItem.RecurrenceObject.MonthlyRecurrence.Interval = 1;
                                                    }
                                                    if (strRecurrence.Contains("BYDAY"))
                                                    {
                                                        string BYDAY = strRecurrence.Substring(strRecurrence.IndexOf("BYDAY=") + "BYDAY=".Length);
                                                        if (BYDAY.Contains(";"))
                                                            BYDAY = BYDAY.Substring(0, BYDAY.IndexOf(';'));
                                                        // BYDAY is read as an ordinal followed by a weekday,
                                                        // such as "2TU": the first character "2" sets Week
                                                        // to 1 (zero-based), the length above 2 strips it to
                                                        // "TU", and getWeekDays maps that to "2". A value
                                                        // starting with a sign or a letter makes int.Parse
                                                        // throw, which the monthly handler logs, leaving the
                                                        // later monthly settings unset.
                                                        string strWeekNumber = BYDAY.Substring(0, 1);
                                                        oAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week = int.Parse(strWeekNumber) - 1;
                                                        if (BYDAY.Length > 2)
                                                        {
                                                            BYDAY = BYDAY.Substring(1);
                                                        }
                                                        BYDAY = getWeekDays(BYDAY);
                                                        oAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day = BYDAY;
                                                    }
                                                    // With neither a day of month nor a weekday rule
                                                    // set, the recurrence falls back to the start's day
                                                    // of month: a start on the 15th gives DayOfMonth
                                                    // "15" with MonthDayBased.
                                                    if (oAppointmentItem.RecurrenceObject.MonthlyRecurrence.DayOfMonth == null && oAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day == null)
                                                    {
                                                        oAppointmentItem.RecurrenceObject.MonthlyRecurrence.DayOfMonth = oAppointmentItem.Start.Day.ToString();
                                                        oAppointmentItem.RecurrenceObject.MonthlyRecurrence.RecSubType = RecSubType.MonthDayBased;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem() -> Monthly Recurrence", ex.Message);
                                                }
                                            }
                                            else if (strRecurrence.Contains("YEARLY"))
                                            {
                                                try
                                                {
                                                    // Yearly rules are set to recur on the start's month
                                                    // and day whatever BYMONTH or BYDAY say, and, unlike
                                                    // the other branches, no default INTERVAL of 1 is
                                                    // set when the rule has none.
                                                    oAppointmentItem.RecurrenceObject.RecurrencePattern = RecType.Yearly;
                                                    oAppointmentItem.RecurrenceObject.YearlyRecurrence = new Yearly();
                                                    if (strRecurrence.Contains("UNTIL"))
                                                    {
                                                        oAppointmentItem.RecurrenceObject.YearlyRecurrence.EndBy = true;
                                                    }
                                                    if (strRecurrence.Contains("COUNT"))
                                                    {
                                                        string strOccurrence = strRecurrence.Substring(strRecurrence.IndexOf("COUNT=") + "COUNT=".Length);
                                                        if (strOccurrence.Contains(";"))
                                                            strOccurrence = strOccurrence.Substring(0, strOccurrence.IndexOf(';'));
                                                        int Count = int.Parse(strOccurrence);
                                                        oAppointmentItem.RecurrenceObject.YearlyRecurrence.Occurrence = Count;
                                                    }
                                                    if (strRecurrence.Contains("INTERVAL"))
                                                    {
                                                        string strInterval = strRecurrence.Substring(strRecurrence.IndexOf("INTERVAL=") + "INTERVAL=".Length);
                                                        if (strInterval.Contains(";"))
                                                            strInterval = strInterval.Substring(0, strInterval.IndexOf(';'));
                                                        int Interval = int.Parse(strInterval);
                                                        oAppointmentItem.RecurrenceObject.YearlyRecurrence.Interval = Interval;
                                                    }
                                                    if (strRecurrence.Contains("BYDAY"))
                                                    {
                                                        string BYDAY = strRecurrence.Substring(strRecurrence.IndexOf("BYDAY=") + "BYDAY=".Length);
                                                        if (BYDAY.Contains(";"))
                                                            BYDAY = BYDAY.Substring(0, BYDAY.IndexOf(';'));
                                                    }


                                                    // GetMonth turns the start's month number into the
                                                    // Months value, for example 3 into March.
                                                    Months monthOfYear = GetMonth(oAppointmentItem);
                                                    oAppointmentItem.RecurrenceObject.YearlyRecurrence.MonthOfYearEnum = monthOfYear;
                                                    oAppointmentItem.RecurrenceObject.YearlyRecurrence.DayOfMonth = oAppointmentItem.Start.Day.ToString();
                                                    oAppointmentItem.RecurrenceObject.YearlyRecurrence.RecSubType = RecSubType.MonthDayBased;

                                                }
                                                catch (Exception ex)
                                                {
                                                    m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem() -> Yearly Recurrence", ex.Message);
                                                }
                                            }
                                            else if (strRecurrence.Contains("Custom"))
                                            {
                                                try
                                                {
                                                    oAppointmentItem.RecurrenceObject.RecurrencePattern = RecType.Custom;
                                                    oAppointmentItem.RecurrenceObject.CustomRecurrence = new Custom();
                                                    if (strRecurrence.Contains("UNTIL"))
                                                    {
                                                        oAppointmentItem.RecurrenceObject.YearlyRecurrence.EndBy = true;
                                                    }
                                                    if (strRecurrence.Contains("COUNT"))
                                                    {
                                                        string strOccurrence = strRecurrence.Substring(strRecurrence.IndexOf("COUNT=") + "COUNT=".Length);
                                                        if (strOccurrence.Contains(";"))
                                                            strOccurrence = strOccurrence.Substring(0, strOccurrence.IndexOf(';'));
                                                        int Count = int.Parse(strOccurrence);
                                                    }
                                                    if (strRecurrence.Contains("INTERVAL"))
                                                    {
                                                        string strInterval = strRecurrence.Substring(strRecurrence.IndexOf("INTERVAL=") + "INTERVAL=".Length);
                                                        if (strInterval.Contains(";"))
                                                            strInterval = strInterval.Substring(0, strInterval.IndexOf(';'));
                                                        int Interval = int.Parse(strInterval);
                                                    }
                                                    if (strRecurrence.Contains("BYDAY"))
                                                    {
                                                        string BYDAY = strRecurrence.Substring(strRecurrence.IndexOf("BYDAY=") + "BYDAY=".Length);
                                                        if (BYDAY.Contains(";"))
                                                            BYDAY = BYDAY.Substring(0, BYDAY.IndexOf(';'));
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem() -> Custom Recurrence", ex.Message);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem()", ex.Message);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem() -> Recurrence", ex.Message);
                            }

                            Google.Apis.Calendar.v3.Data.EventDateTime OriginalStartTime = eventResultItem.OriginalStartTime;

                            RecurringComponent RecurranceObj = new RecurringComponent(eventResultItem.RecurringEventId);
                        }
                        else
                        {
                            // A non-recurring event without a timed start is marked all-day; its
                            // start and end stay as set from the date strings above.
                            if (eventResultItem.Start.DateTime == null)
                            {
                                oAppointmentItem.AllDayEvent = true;
                            }
                            else
                            {
                                if (eventResultItem.Start.DateTime != null)
                                {
                                    oAppointmentItem.AllDayEvent = false;
                                    int year = 0;
                                    int month = 0;
                                    int day = 0;
                                    int Hour = 0;
                                    int Minute = 0;
                                    int Second = 0;

                                    year = eventResultItem.Start.DateTime.Value.Year;
                                    month = eventResultItem.Start.DateTime.Value.Month;
                                    day = eventResultItem.Start.DateTime.Value.Day;
                                    Hour = eventResultItem.Start.DateTime.Value.Hour;
                                    Minute = eventResultItem.Start.DateTime.Value.Minute;
                                    Second = eventResultItem.Start.DateTime.Value.Second;

                                    // Start and End are rebuilt from the parsed DateTime
                                    // components, replacing the raw-text values set above.
                                    // End.DateTime is read without its own check, so a timed start
                                    // needs a timed end or the outer handler ends this page.
                                    oAppointmentItem.Start = new DateTime(year, month, day, Hour, Minute, Second);

                                    year = eventResultItem.End.DateTime.Value.Year;
                                    month = eventResultItem.End.DateTime.Value.Month;
                                    day = eventResultItem.End.DateTime.Value.Day;
                                    Hour = eventResultItem.End.DateTime.Value.Hour;
                                    Minute = eventResultItem.End.DateTime.Value.Minute;
                                    Second = eventResultItem.End.DateTime.Value.Second;

                                    oAppointmentItem.End = new DateTime(year, month, day, Hour, Minute, Second);
                                }
                            }
                        }


                        Google.Apis.Calendar.v3.Data.Event.RemindersData CalReminders = eventResultItem.Reminders;

                        if (CalReminders != null && CalReminders.Overrides != null)
                        {
                            IList<Google.Apis.Calendar.v3.Data.EventReminder> ReminderOverride = CalReminders.Overrides;
                            // Overrides take precedence over default reminders. Each override
                            // overwrites ReminderMinutesBeforeStart, so with overrides of 30 and
                            // then 10 minutes the item keeps 10, the last in the list.
                            if (ReminderOverride != null && ReminderOverride.Count > 0)
                            {
                                oAppointmentItem.ReminderSet = true;
                                oAppointmentItem.ReminderOverrideDefault = true;
                                foreach (Google.Apis.Calendar.v3.Data.EventReminder EventReminder in ReminderOverride)
                                {
                                    try
                                    {
                                        if (EventReminder.Minutes != null)
                                        {
                                            oAppointmentItem.ReminderMinutesBeforeStart = System.Convert.ToInt32(EventReminder.Minutes);
                                        }
                                    }
                                    catch (Exception oExp)
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem() -> reminder", oExp.Message);
                                    }
                                }
                            }
                        }
                        else if (CalReminders != null && CalReminders.UseDefault == true)//////It doesn't reads the overridden value if this property is there.
                        {
                            // Calendar default reminders are not read from the API; a fixed 10
                            // minutes is used instead.
                            oAppointmentItem.ReminderSet = true;
                            oAppointmentItem.ReminderOverrideDefault = true;
                            oAppointmentItem.ReminderMinutesBeforeStart = 10;
                        }


                        if (oAppointmentItem != null)
                        {
                            // The count rises before the cap check, so in demo mode items 1 to 25
                            // are raised and the 26th only lifts the count to 26 and ends this
                            // page; later pages stop on their first item and CreateICSFile opens
                            // no further calendar.
                            m_objiCalCount++;
                            if (m_bIsDemoVersion && m_objiCalCount > 25)
                            {
                                break;
                            }
                            
                            // Raised without a null check, so a handler must be attached before
                            // CreateICSFile runs; otherwise the call throws and the outer handler
                            // ends this page.
                            eveCalendarEntryFound(oAppointmentItem, _calendarEntry.Summary, m_USerName);
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem() ", oEx.Message);
            }


            try
            {
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, "CreateSysMessagingAppointmentItem() ", oEx.Message);
            }
        }

        /// <summary>
        /// Maps the appointment start's month number, 1 to 12, to the Months enum; January is the
        /// starting value and also the result if the switch matches nothing.
        /// </summary>
        private Months GetMonth(AppointmentItem f_objAppointment)
        {
            Months _month = Months.January;
            try
            {
                switch (f_objAppointment.Start.Month)
                {
                    case 1:
                        _month = Months.January;
                        break;
                    case 2:
                        _month = Months.February;
                        break;
                    case 3:
                        _month = Months.March;
                        break;
                    case 4:
                        _month = Months.April;
                        break;
                    case 5:
                        _month = Months.May;
                        break;
                    case 6:
                        _month = Months.June;
                        break;
                    case 7:
                        _month = Months.July;
                        break;
                    case 8:
                        _month = Months.August;
                        break;
                    case 9:
                        _month = Months.September;
                        break;
                    case 10:
                        _month = Months.October;
                        break;
                    case 11:
                        _month = Months.November;
                        break;
                    case 12:
                        _month = Months.Decemeber;
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetMonth() ", ex.Message);
            }
            return _month;
        }

        /// <summary>
        /// Converts a comma-separated RRULE weekday list into ";"-separated digits in input order,
        /// with Sunday as 0 and Monday to Saturday as 1 to 6: "MO,WE,SU" gives "1;3;0". Tokens with
        /// an ordinal prefix such as "2TU" or any unknown code are skipped, and input with no known
        /// code returns null.
        /// </summary>
        private string getWeekDays(string p_day)
        {
            string dayOfWeek = null;
            try
            {
                string[] DAYS = { "," };
                // RemoveEmptyEntries drops blanks from doubled or trailing commas, so "MO,,FR,"
                // still yields "1;5".
                string[] SPLIT_DAYS = p_day.Split(DAYS, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < SPLIT_DAYS.Length; i++)
                {
                    switch (SPLIT_DAYS[i].ToString())
                    {
                        case "MO":
                            // The first match starts the string and each later match appends ";"
                            // and its digit.
                            if (dayOfWeek == null)
                            {
                                dayOfWeek = "1";
                            }
                            else
                            {
                                dayOfWeek += ";1";
                            }
                            break;
                        case "TU":
                            if (dayOfWeek == null)
                            {
                                dayOfWeek = "2";
                            }
                            else
                            {
                                dayOfWeek += ";2";
                            }

                            break;
                        case "WE":
                            if (dayOfWeek == null)
                            {
                                dayOfWeek = "3";
                            }
                            else
                            {
                                dayOfWeek += ";3";
                            }

                            break;
                        case "TH":
                            if (dayOfWeek == null)
                            {
                                dayOfWeek = "4";
                            }
                            else
                            {
                                dayOfWeek += ";4";
                            }

                            break;
                        case "FR":
                            if (dayOfWeek == null)
                            {
                                dayOfWeek = "5";
                            }
                            else
                            {
                                dayOfWeek += ";5";
                            }
                            break;
                        case "SA":
                            if (dayOfWeek == null)
                            {
                                dayOfWeek = "6";
                            }
                            else
                            {
                                dayOfWeek += ";6";
                            }
                            break;
                        case "SU":
                            if (dayOfWeek == null)
                            {
                                dayOfWeek = "0";
                            }
                            else
                            {
                                dayOfWeek += ";0";
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "getWeekDays() ", ex.Message);
            }
            return dayOfWeek;
        }

        /// <summary>
        /// To download files and attachments.
        /// </summary>
        /// <param name="strFileID"></param>
        /// <returns></returns>
        private byte[] GetFileData(string p_strFileID)
        {
            ServiceAccountCredential xCreden = null;
            byte[] FileBody = null;

            try
            {
                // The Drive service is built once per instance and cached, so the certificate load
                // and connection check run only for the first attachment; later calls go straight
                // to the request.
                if (m_objDriveService == null)
                {
                    X509Certificate2 certificate = new X509Certificate2(m_P12FileBytes, m_p12Password,
                                                           X509KeyStorageFlags.MachineKeySet
                                                           | X509KeyStorageFlags.Exportable);
                    //Check Internet Connection.
                    if (!MessageClass.CheckInternetConnection())
                    {
                        m_IsNetConnectionNotAvailable = true;
                        LastErrorCode = ICloudReader.ErrorCode_Messages.NET_CONNECTION_NOT_AVAILABLE;
                        return null;
                    }

                    try
                    {
                        // Same impersonation pattern as the calendar service but with the full
                        // Drive scope. If this throws, xCreden stays null and the service below is
                        // built with a null HttpClientInitializer.
                        xCreden = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(m_ServiceEmail, MessageClass.TokenServerUrl)
                        {
                            User = m_USerName,
                            Scopes = new[] { DriveService.Scope.Drive }
                        }.FromCertificate(certificate));
                    }
                    catch (Exception oEx)
                    {
                        m_objLogFile.LogError(CLASS_NAME, " GetFileData ", oEx);
                    }
                    try
                    {
                        m_objDriveService = new DriveService(new BaseClientService.Initializer()
                        {
                            ApplicationName = m_ProjectName,
                            HttpClientInitializer = xCreden
                        });
                    }
                    catch (Exception oEx)
                    {
                        m_objLogFile.LogError(CLASS_NAME, " GetFileData ", oEx);
                    }
                }

                // Files.Get fetches the file metadata; a null m_objDriveService or a refused
                // request throws into the outer handler and null is returned.
                Google.Apis.Drive.v2.Data.File body = m_objDriveService.Files.Get(p_strFileID).Execute();

                // Only files that expose DownloadUrl are fetched; for any other file FileBody
                // stays null.
                if (body.DownloadUrl != null)
                {
                    // The service's own HttpClient carries the credential, so the download is
                    // authorized the same way as the metadata request; Result blocks until all
                    // bytes arrive.
                    Task<byte[]> byteArray = m_objDriveService.HttpClient.GetByteArrayAsync((string)body.DownloadUrl);
                    FileBody = byteArray.Result;
                }
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, " GetFileData ", oEx);
            }

            return FileBody;
        }

        /// <summary>
        /// Reads ICS.
        /// </summary>
        public void ResumeCalendarDownloadingItem()
        {
            string strMethodName = "ResumeCalendarDownloadingItem";

            try
            {
                
                // A stop here signals StopPrcoessEvent instead of raising eveStopProcess; that
                // event object exists only after CreateICSFile has run.
                if (m_StopProcess)
                {
                    StopPrcoessEvent.Set();
                    return;
                }

                CalendarService oCalnderService = null;

                // The service is chosen exactly as in CreateICSFile: service-account impersonation
                // in multi-user mode, interactive OAuth in single-user mode.
                if (!MessageClass.IsSingleUser)
                {
                    oCalnderService = GetCalendarServiceObject();
                }
                else
                {
                    oCalnderService = GetCalendarServiceObjectForSingleUser();
                }

                if (oCalnderService != null)
                {
                    IList<CalendarListEntry> AllCalendarLists = null;
                    if (oCalnderService.CalendarList != null)
                        AllCalendarLists = oCalnderService.CalendarList.List().Execute().Items;
                    if (AllCalendarLists !=null)
                    { 
                        if (AllCalendarLists.Count > 0)
                        {
                            foreach (CalendarListEntry oCalendarListEntry in AllCalendarLists)
                            {
                                try
                                {
                                    // Calendars already recorded by an earlier pass on this
                                    // instance are skipped before the stop check.
                                    if (m_CalItemsDownloadedList.Contains(oCalendarListEntry.Id))
                                    {
                                        continue;
                                    }
                                    if (m_StopProcess)
                                    {
                                        StopPrcoessEvent.Set();
                                        return;
                                    }

                                    CalendarsResource.GetRequest oCalendarsResourceGetRequest = oCalnderService.Calendars.Get(oCalendarListEntry.Id);

                                    if (oCalendarsResourceGetRequest != null)
                                    {
                                        Google.Apis.Calendar.v3.Data.Calendar calendar = oCalendarsResourceGetRequest.Execute();

                                        ////To retrive Events list from Calendar Instance
                                        if (calendar != null)
                                        {
                                            // Unlike CreateICSFile, no date window is applied and
                                            // no demo cap is checked, so every event of the
                                            // calendar is converted.
                                            EventsResource.ListRequest data = oCalnderService.Events.List(calendar.Id);

                                            ////To Read Events from CalendarInstance
                                            Google.Apis.Calendar.v3.Data.Events resultsEvents = data.Execute();
                                            // All events of one calendar, across all pages, go
                                            // into one iCalendar, which is raised once after the
                                            // last page.
                                            iCalendar iCalNew = new iCalendar();
                                            m_CalendarEntryID = oCalendarListEntry.Id;
                                            do
                                            {
                                            foreach (Google.Apis.Calendar.v3.Data.Event eventResultItem in resultsEvents.Items)
                                            {

                                                // Stop is checked per event; returning here abandons
                                                // the partly filled iCalendar without recording the
                                                // calendar, so a later pass processes it again.
                                                if (m_StopProcess)
                                                {
                                                    StopPrcoessEvent.Set();
                                                    return;
                                                }

                                                // Create adds the new event to iCalNew before
                                                // mapping, so an event whose mapping stops part-way
                                                // stays in the calendar with whatever fields were
                                                // set.
                                                DDay.iCal.Event oCalEvent = iCalNew.Create<DDay.iCal.Event>();
                                                try
                                                {
                                                    createCalendarEvent(ref oCalEvent, eventResultItem);
                                                }
                                                catch (Exception oEx)
                                                {
                                                    m_objLogFile.LogError(CLASS_NAME, strMethodName + ":: Inside Foreach : ", oEx.Message);
                                                    m_objLogFile.LogError("Stack Trace", null, oEx.StackTrace);
                                                }
                                            }
                                            // The token of the page just processed decides whether
                                            // another request is made; the loop ends after a page
                                            // with no NextPageToken.
                                            data.PageToken = resultsEvents.NextPageToken;
                                            if (data.PageToken != null)
                                                resultsEvents = data.Execute();
                                            } while (data.PageToken != null);
                                            m_CalItemsDownloadedList.Add(oCalendarListEntry.Id);

                                            // The iCalendar is raised with the Summary of the last
                                            // page fetched, which the Events response carries as
                                            // the calendar title.
                                            if (iCalNew != null)
                                            {
                                                //////Add items to an ArrayList
                                                if (eveCalendarEntryFound != null)
                                                    eveCalendarEntryFound(iCalNew, resultsEvents.Summary, m_USerName);
                                            }
                                        }
                                    }
                                }
                                catch (Exception oEx)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, strMethodName + ": : Iterating each google calendar : ", oEx.Message);
                                    m_objLogFile.LogError("Stack Trace", null, oEx.StackTrace);
                                }
                            }
                        }
                    }
                    // Here the completion flag is set even when the calendar list was empty or
                    // null, as long as no stop or connection loss was recorded.
                    if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                    {
                        ISCaledarDownloadCompleted = true;
                    }
                }
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError("", strMethodName + ":  ", oEx.Message);
                m_objLogFile.LogError("", strMethodName + ":  ", oEx.StackTrace);
            }
        }

        /// <summary>
        /// This function returns the service object which is to be used for retriving the calendar.
        /// </summary>
        /// <returns>Calendar Service object</returns>
        private CalendarService GetCalendarServiceObjectForSingleUser()
        {
            m_objLogFile.LogDebug("-----In GetCalendarServiceObject");
            CalendarService CalendarService = null;
            

            try
            {
                UserCredential credential = null;
                string[] Scopes = { CalendarService.Scope.Calendar };
                // Same per-user token folder rule as authenticateUser: the part of the name before
                // the last "@" inside GoogleApiAuth; a name without "@" throws and null is
                // returned.
                string path = Application.StartupPath + @"\GoogleApiAuth\" + m_USerName.Substring(0, m_USerName.LastIndexOf('@'));

                // Authorization, either with a stored token or through interactive consent, runs
                // before the connection check and uses client credentials from MessageClass
                // instead of client_secret.json.
                credential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                                                                     new ClientSecrets()
                                                                        {
                                                                            ClientId = MessageClass.ClientID,
                                                                            ClientSecret = MessageClass.ClientSecret
                                                                        },
                                                                        Scopes,
                                                                        m_USerName,
                                                                        CancellationToken.None,
                                                                        new FileDataStore(path, true)
                                                                    ).Result;

                //Check Internet Connection.
                if (!MessageClass.CheckInternetConnection())
                {
                    LastErrorCode = ICloudReader.ErrorCode_Messages.NET_CONNECTION_NOT_AVAILABLE;
                    return null;
                }

                try
                {
                    // The credential is not kept in a field; the returned service is the only
                    // holder of it.
                    CalendarService = new CalendarService(new BaseClientService.Initializer()
                    {
                        HttpClientInitializer = credential,
                        ApplicationName = m_ProjectName
                    });
                }
                catch (Exception oEx)
                {
                    m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", oEx);
                    LastErrorCode = ICloudReader.ErrorCode_Messages.GRANT_ACCESS_DENIED;
                }
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", oEx);
            }

            m_objLogFile.LogDebug("-----Out GetDriveServiceObject");
            return CalendarService;
        }

        /// <summary>
        /// Writes a calendar entry to an ICS file and, for PST output, splits it into single-event files.
        /// </summary>
        /// <param name="p_objWriteCalenderEntry"></param>
        /// <returns>
        /// Returns true if the calendar was written.
        /// </returns>
        internal bool WriteCalenderEntry(WriteCalendarEntry p_objWriteCalenderEntry)
        {
            bool bRes = false;
            string strFileName = string.Empty;
            string strCalendarAddress = string.Empty;
            iCalendar m_CalenderEntry = null;
            string strCalendarPath = string.Empty;
            int count = 0;
            AppointmentItem oFileAppointmentItem = null;

            try
            {
                oFileAppointmentItem = new AppointmentItem();
                strFileName = p_objWriteCalenderEntry.m_strFileName;
                strCalendarAddress = p_objWriteCalenderEntry.m_strDestinationPath;
                m_CalenderEntry = p_objWriteCalenderEntry.m_objCalenderEntry;

                // The destination folder is created when missing.
                if (!Directory.Exists(strCalendarAddress))
                    Directory.CreateDirectory(strCalendarAddress);

                iCalendarSerializer s = new iCalendarSerializer();

                // The sanitized name is written back to the caller's object so it sees the name
                // actually used.
                string strModFile = RemoveInvalidChar(strFileName);
                p_objWriteCalenderEntry.m_strFileName = strModFile;

                // Names shorter than 230 characters become "<folder>\<name>.ics"; empty or longer
                // names fall back to "cal_Big_path.ics", and so does any full path longer than 244
                // characters.
                strCalendarPath = strCalendarAddress;
                //Path length problem fix.
                if (!string.IsNullOrEmpty(strModFile) && strModFile.Length < 230)
                    strModFile = strCalendarPath + "\\" + strModFile + ".ics";
                else
                {
                    strModFile = strCalendarPath + "\\" + "cal_Big_path" + ".ics";
                }

                if (strModFile.Length > 244)
                {
                    strModFile = strCalendarPath + "\\" + "cal_Big_path" + ".ics";

                }

                // Collisions append "_" and a counter to the unsanitized original name,
                // cumulatively: if "Work.ics" exists, "Work_0.ics" is tried, then "Work_0_1.ics".
                // Fallback names use the already incremented counter, so the first fallback
                // collision tries "cal_Big_path(1).ics".
                while (File.Exists(strModFile))
                {
                    strFileName = strFileName + "_" + count++;
                    strModFile = strFileName;

                    p_objWriteCalenderEntry.m_strFileName = strModFile;


                    strCalendarPath = strCalendarAddress;
                    //Path length problem fix.
                    if (!string.IsNullOrEmpty(strModFile) && strModFile.Length < 230)
                    {
                        strModFile = strCalendarPath + "\\" + strModFile + ".ics";
                    }
                    else
                    {
                        strModFile = strCalendarPath + "\\" + "cal_Big_path(" + count + ").ics";
                    }

                    if (strModFile.Length > 244)
                    {
                        strModFile = strCalendarPath + "\\" + "cal_Big_path(" + count + ").ics";
                    }
                }

                try
                {
                    // Any serialization error is swallowed and reported only through the false
                    // return value.
                    s.Serialize(m_CalenderEntry, strModFile);//m_CalenderEntry
                    bRes = true;
                }
                catch
                {
                    bRes = false;
                }

                // PST output needs a calendar folder descriptor, built once per instance with a
                // fresh GUID as its folder id.
                if (p_objWriteCalenderEntry.m_IsPst)
                {
                    if (m_CalendarFolder == null)
                    {
                        Folder oCalFolder = null;
                        m_CalendarFolder = new Folder();
                        m_CalendarFolder.m_FolderType = FolderType.CalendarFolder;

                        m_CalendarFolder.m_folderPath = "Calendar";
                        m_CalendarFolder.m_strFolderName = "Calendar";
                        m_CalendarFolder.m_objFolderID = new FolderID();
                        m_CalendarFolder.m_objFolderID.m_strFolderID = System.Guid.NewGuid().ToString();
                        m_CalendarFolder.m_strMailboxName = "Calendar";

                        // oCalFolder is null here, so both null-conditional reads leave the
                        // mailbox id and the parent folder id null.
                        m_CalendarFolder.m_objFolderID.m_objMailboxId = oCalFolder?.m_objFolderID.m_objMailboxId;
                        m_CalendarFolder.m_parentFolderID = oCalFolder?.m_objFolderID.m_strFolderID;
                    }

                    // The per-event files go into a subfolder named after the final file name,
                    // created before readICS writes into it.
                    string _attachmentPath = strCalendarAddress + "\\" + strFileName;
                    string attachmentPath = _attachmentPath;
                    System.IO.Directory.CreateDirectory(attachmentPath);
                    ArrayList OLendCalendarAttachmentAL = readICS(strModFile, _attachmentPath);

                    // The per-event files are deleted only when serialization succeeded; the
                    // subfolder is then removed recursively either way.
                    foreach (string path in OLendCalendarAttachmentAL)
                    {
                        if (File.Exists(path))
                        {
                            if (bRes)
                            {
                                try
                                {
                                    File.Delete(path);
                                }
                                catch (Exception oEx)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, "WriteCalenderEntry", oEx.Message);
                                }
                            }
                        }
                    }
                    try
                    {
                        Directory.Delete(attachmentPath, true);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "WriteCalenderEntry", ex.Message);
                    }
                }
            }
            catch (Exception oEx)
            {
                m_objLogFile.LogError(CLASS_NAME, "WriteCalenderEntry", oEx.Message + oEx.StackTrace + "\n");
            }
            finally
            {
                strFileName = null;
                strCalendarAddress = null;
                m_CalenderEntry = null;
            }

            return bRes;
        }

        /// <summary>
        ///  Calendar ICS file reader.
        /// </summary>
        /// <param name="p_Path"></param>
        /// <param name="f_DestPath"></param>
        private System.Collections.ArrayList readICS(string p_Path, string f_DestPath)
        {
            // Numbering starts at 1, so the output files are 1.ics, 2.ics and so on in event
            // order.
            int fileCount = 1;
            System.Collections.ArrayList t_AL = new System.Collections.ArrayList();
            StreamReader oEventReader = null;
            StreamWriter oOLendCalendarWriter = null;
            string content = string.Empty;
            string currentLine = string.Empty;
            string targetPath = string.Empty;

            try
            {
                //Reading ics files
                targetPath = f_DestPath + "\\" + fileCount + ".ics";
                oEventReader = new StreamReader(p_Path);
                oOLendCalendarWriter = new StreamWriter(targetPath);

                // The first file copies the serialized calendar verbatim from its first line up to
                // the first END:VEVENT, so it keeps the VCALENDAR header and any time-zone blocks,
                // then closes the event and the calendar itself.
                currentLine += oEventReader.ReadLine();

                while (!currentLine.Equals("END:VEVENT"))
                {
                    try
                    {
                        content += currentLine + Environment.NewLine;
                        currentLine = oEventReader.ReadLine();
                    }
                    catch (Exception oEx)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "readICSreading ics file", oEx);
                        break;
                    }
                }

                content += "END:VEVENT" + Environment.NewLine;
                content += "END:VCALENDAR" + Environment.NewLine;

                oOLendCalendarWriter.WriteLine(content);

                oOLendCalendarWriter.Flush();
                oOLendCalendarWriter.Close();

                content = string.Empty;
                string fileNumberInString = fileCount + ".ics";
                t_AL.Add(targetPath);

                fileCount++;
                // Each further file gets a fixed three-line VCALENDAR header plus the lines up to
                // the next END:VEVENT, so time-zone blocks from the source appear only in the
                // first file.
                while (!oEventReader.EndOfStream)
                {
                    try
                    {
                        content = string.Empty;
                        targetPath = string.Empty;

                        targetPath = f_DestPath + "\\" + fileCount + ".ics";
                        oOLendCalendarWriter = new StreamWriter(targetPath);
                        currentLine = string.Empty;

                        content += "BEGIN:VCALENDAR" + Environment.NewLine;
                        content += "VERSION:2.0" + Environment.NewLine;
                        content += "PRODID:-//ddaysoftware.com//NONSGML DDay.iCal 1.0//EN)" + Environment.NewLine;

                        currentLine += oEventReader.ReadLine();

                        // Reading stops at END:VEVENT for a complete event, or at END:VCALENDAR
                        // when no event is left.
                        while (!currentLine.Equals("END:VEVENT") && !currentLine.Equals("END:VCALENDAR"))
                        {
                            content += currentLine + Environment.NewLine;
                            currentLine = oEventReader.ReadLine();
                        }
                        // Reaching END:VCALENDAR means only trailing lines remained, so the file
                        // just opened is closed, deleted and left out of the list.
                        if (currentLine.Equals("END:VCALENDAR"))
                        {
                            oOLendCalendarWriter.Close();
                            File.Delete(targetPath);
                            break;
                        }

                        content += "END:VEVENT" + Environment.NewLine;
                        content += "END:VCALENDAR" + Environment.NewLine;

                        oOLendCalendarWriter.WriteLine(content);
                        oOLendCalendarWriter.Flush();
                        oOLendCalendarWriter.Close();
                        fileNumberInString = fileCount + ".ics";
                        // Only completed files are listed; WriteCalenderEntry uses this list to
                        // delete them.
                        t_AL.Add(targetPath);
                        fileCount++;
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "readICS", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "readICS", ex);
            }
            finally
            {
                // The finally block closes both streams whatever happened, including a writer left
                // open when an exception interrupted a file.
                if (oEventReader != null)
                {
                    oEventReader.Close();
                    oEventReader.Dispose();
                    oEventReader = null;
                }
                if (oOLendCalendarWriter != null)
                {
                    oOLendCalendarWriter.Close();
                    oOLendCalendarWriter = null;
                }
            }
            return t_AL;
        }

        //Returns the string with all invalid file name characters replaced by '_'.
        public static string RemoveInvalidChar(string strString)
        {
            string strMethodName = "RemoveInvalidChar";
            try
            {
                // Every character that Path.GetInvalidFileNameChars reports for the platform
                // becomes "_"; on Windows "a/b:c" becomes "a_b_c". Path separators are among them,
                // so the result is a single name and never a path.
                char[] _IfileChars = System.IO.Path.GetInvalidFileNameChars();

                for (int i = 0; i < _IfileChars.Length; i++)
                {
                    char replaceChar = _IfileChars[i];
                    strString = strString.Replace(replaceChar, '_');
                }
                return strString;
            }
            catch (Exception Ex)
            {
                // A null input throws on Replace, so after logging the method returns null.
                m_objLogFile.LogError(CLASS_NAME, strMethodName, Ex.Message);
            }
            return null;
        }

    }
}

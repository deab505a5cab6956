using System;

namespace TORTEZA.SysMessagingItems
{
    [Serializable]
    public partial class ContactID : ItemID
    {
        public ContactID() { }
        public ContactID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strContactID)
            : base(p_strReaderID, p_strMailboxID, p_strFolderID, p_strContactID) { }

        /// <summary>
        /// This reads and writes the base m_strItemID, so setting either one changes both.
        /// </summary>
        public string strContactID { get { return m_strItemID; } set { m_strItemID = value; } }
    }

    [Serializable]
    public partial class DocumentID : ItemID
    {
        /// <summary>
        /// This is a separate field, not tied to m_strItemID.
        /// </summary>
        public string m_strGenericID;

        /// <summary>
        /// This is another view of m_strItemID, like strContactID.
        /// </summary>
        public string m_strDocumentID { get { return m_strItemID; } set { m_strItemID = value; } }
    }

    [Serializable]
    public partial class AppointmentID : ItemID
    {
    }

    [Serializable]
    public partial class TaskID : ItemID
    {
    }

    [Serializable]
    public partial class NoteID : ItemID
    {
    }

    [Serializable]
    public partial class JournalID : ItemID
    {
    }

    [Serializable]
    public partial class DistributionListID : ItemID
    {
    }

    /// <summary>The identity of an attachment: the item it belongs to.</summary>
    [Serializable]
    public partial class AttachmentID
    {
        /// <summary>
        /// Null until set; it names the owning item, not the attachment.
        /// </summary>
        public ItemID m_objItemID;
        public string m_strAttachmentID;
    }

    [Serializable]
    public partial class TaskItem : GenericMessageItem
    {
    }

    [Serializable]
    public partial class NoteItem : GenericMessageItem
    {
    }

    [Serializable]
    public partial class JournalItem : GenericMessageItem
    {
    }

    [Serializable]
    public partial class DistListItem : GenericMessageItem
    {
    }

    // What the MSG writer (MSGWriter) and the PST writer (PSTWriter) read of the items besides mail.

    public partial class AppointmentItem
    {
        /// <summary>
        /// Each appointment creates its own ID object, so Appointment_ID starts as non-null.
        /// </summary>
        public AppointmentID Appointment_ID = new AppointmentID();
        public int AppoinmentType;
        public BusyStatus BusyStatus;
        public int RecurrenceType;
        public Recurrence RecurrenceObject;
    }

    // What the service-account calendar reader (GoogleReader CalendarManager) sets on an appointment.

    public enum BusyStatus { Free, Tentative, Busy, OutOfOffice }

    /// <summary>
    /// Values are explicit: Sensitivity has no name for 1, and OlResponseStatus has none for 1 or
    /// 2. A cast from int can hold an unnamed value.
    /// </summary>
    public enum Sensitivity { Normal, Private = 2 }

    public enum OlResponseStatus { None, Accepted = 3 }

    public enum RecType { Daily, Weekly, Monthly, Yearly, Custom }

    public enum RecSubType { MonthDayBased }

    /// <summary>
    /// This starts at 1, so January to Decemeber is 1 to 12, like DateTime.Month. default(Months)
    /// is 0 and has no name.
    /// </summary>
    public enum Months { January = 1, February, March, April, May, June, July, August, September, October, November, Decemeber }

    public partial class AppointmentID
    {
        /// <summary>
        /// This is the same backing field as m_strItemID.
        /// </summary>
        public string strCalendarID { get { return m_strItemID; } set { m_strItemID = value; } }
    }

    public partial class AppointmentItem
    {
        public string Location, Body, RequiredAttendees, StartTimeZone, Organizer, NetShowURL;
        public DateTime Start, End, CreationTime;
        public bool AllDayEvent, IsPrivate, IsRecurring, ReminderSet, ReminderOverrideDefault;
        public int ReminderMinutesBeforeStart, ApptColor;
        public Sensitivity Sensitivity;
        public OlResponseStatus ResponseStatus;
    }

    /// <summary>An appointment's recurrence: its dates and the pattern that is set.</summary>
    [Serializable]
    public class Recurrence
    {
        public DateTime RecurrenceStartDate, RecurrenceEndDate;
        public RecType RecurrencePattern;
        public Daily DailyRecurrence;
        public Weekly WeeklyRecurrence;
        public Monthly MonthlyRecurrence;
        public Yearly YearlyRecurrence;
        public Custom CustomRecurrence;
    }

    [Serializable]
    public class Daily
    {
        public bool EndBy, EndAfter;
        public int Occurrence, Interval;
    }

    [Serializable]
    public class Weekly : Daily
    {
        public string WeekDays;
    }

    [Serializable]
    public class Monthly : Daily
    {
        public int Week;
        public string Week_Day, DayOfMonth;
        public RecSubType RecSubType;
    }

    [Serializable]
    public class Yearly : Monthly
    {
        /// <summary>
        /// Yearly inherits every Monthly and Daily field, so Interval and EndBy apply here too.
        /// </summary>
        public Months MonthOfYearEnum;
    }

    [Serializable]
    public class Custom : Daily
    {
    }

    public partial class TaskItem
    {
        public TaskID Task_ID = new TaskID();
        /// <summary>
        /// Sensitivity here is an int, while AppointmentItem uses the Sensitivity enum.
        /// </summary>
        public int ActualWork, BodyFormat, DelegationState, FlagIcon, Flags, FlagStatus, Ownership, Priority, Sensitivity, TaskHistory, TaskMode, TaskState;
        /// <summary>
        /// This is typed object, not Recurrence, so readers must cast it.
        /// </summary>
        public object ObjectRecurrence;
    }

    public partial class NoteItem
    {
        public NoteID Note_ID = new NoteID();
        public int Top, Left, TaskMode, Priority, Color;
    }

    public partial class JournalItem
    {
        public JournalID Journal_ID = new JournalID();
        public int Priority, BodyFormat, LogFlags, TaskMode;
    }
}

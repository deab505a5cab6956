using System;

namespace TORTEZA.SysMessagingItems
{
    [Serializable]
    public partial class ContactID : ItemID
    {
        public ContactID() { }
        public ContactID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strContactID)
            : base(p_strReaderID, p_strMailboxID, p_strFolderID, p_strContactID) { }

        public string strContactID { get { return m_strItemID; } set { m_strItemID = value; } }
    }

    [Serializable]
    public partial class DocumentID : ItemID
    {
        public string m_strGenericID;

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

    // What the MSG writer (002) and the PST writer (009) read of the items besides mail.

    public partial class AppointmentItem
    {
        public AppointmentID Appointment_ID = new AppointmentID();
        public int AppoinmentType;
        public int BusyStatus;
        public int RecurrenceType;
        public object RecurrenceObject;
    }

    public partial class TaskItem
    {
        public TaskID Task_ID = new TaskID();
        public int ActualWork, BodyFormat, DelegationState, FlagIcon, Flags, FlagStatus, Ownership, Priority, Sensitivity, TaskHistory, TaskMode, TaskState;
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

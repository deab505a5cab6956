// Stand-in for Outlook Redemption (COM, not available): keeps the PST store as a folder tree of .msg files written with MsgKit;
// no PST format is written. The enumerations the callers use, with Redemption's/Outlook's values.
namespace Redemption
{
    /// <summary>Item types for RDOItems.Add.</summary>
    public enum rdoItemType
    {
        olMailItem = 0,
        /// <summary>Same as olMailItem (spelling used by PSTWriter's RedemptionWriter).</summary>
        olMail = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3,
        olJournalItem = 4,
        olNoteItem = 5,
        olDistributionListItem = 7
    }

    /// <summary>Default folder kinds; as the type of RDOFolders.Add they set the new folder's default item type.</summary>
    public enum rdoDefaultFolders
    {
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderJournal = 11,
        olFolderNotes = 12,
        olFolderTasks = 13
    }

    /// <summary>File formats of RDOMail.SaveAs (the ones this stand-in writes: Outlook .msg).</summary>
    public enum rdoSaveAsType
    {
        olMSG = 3,
        olMSGUnicode = 9
    }

    /// <summary>Attachment kinds of RDOAttachments.Add.</summary>
    public enum rdoAttachmentType
    {
        olByValue = 1,
        olOLE = 6
    }

    /// <summary>Value types of user properties.</summary>
    public enum rdoUserPropertyType
    {
        olText = 1
    }

    /// <summary>Follow-up flag states (PR_FLAG_STATUS).</summary>
    public enum rdoFlagStatus
    {
        olNoFlag = 0,
        olFlagComplete = 1,
        olFlagMarked = 2
    }
}

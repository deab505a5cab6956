using System;
using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>The kinds of item. A name that the parts use for the same kind shares its value.</summary>
    public enum IPMClassType
    {
        IPMMail,
        IPM_NOTE = IPMMail,
        IPM_Note = IPMMail,
        IPM_MAIL = IPMMail,
        Mail = IPMMail,
        Note = IPMMail,
        MESSAGE = IPMMail,
        ICT_GMAIL = IPMMail,
        hpIPM_Note_Mail = IPMMail,
        /// <summary>
        /// IPMContact follows the alias before it and so is 1, IPMAppointment is 2 and Document is
        /// 3. An alias set to an existing member takes no new number.
        /// </summary>
        IPMContact,
        IPM_CONTACTS = IPMContact,
        Contact = IPMContact,
        IPMAppointment,
        IPM_APPOINTMENT = IPMAppointment,
        Appointment = IPMAppointment,
        Document,
        IPM_DOCUMENT = Document
    }

    /// <summary>The kinds of folder. A name that the parts use for the same kind shares its value.</summary>
    public enum FolderType
    {
        Mail,
        FT_MAIL = Mail,
        FT_Mail = Mail,
        FolderInbox = Mail,
        /// <summary>
        /// A member without a value takes the value of the member before it plus one, so Contacts
        /// is 1, Calendar 2, FolderDistList 3 and FolderOutbox 8. These numbers are written into
        /// unique folder ids, so moving or inserting a member that is not an alias changes how
        /// stored ids read back.
        /// </summary>
        Contacts,
        Contact = Contacts,
        FolderContacts = Contacts,
        Calendar,
        CalendarFolder = Calendar,
        FolderCalendar = Calendar,
        OfficeOutlook = Calendar,
        FolderDistList,
        FolderJournal,
        FolderNotes,
        FolderTasks,
        FolderSendItems,
        FolderOutbox
    }

    [Serializable]
    public partial class MailboxID
    {
        public string m_strReaderID;
        public string m_strMailboxID;

        public MailboxID() { }

        public MailboxID(string p_strReaderID, string p_strMailboxID)
        {
            m_strReaderID = p_strReaderID;
            m_strMailboxID = p_strMailboxID;
        }
    }

    [Serializable]
    public partial class FolderID
    {
        public MailboxID m_objMailboxId = new MailboxID();
        public string m_strFolderID;

        public FolderID() { }

        public FolderType m_FolderType;

        public FolderID(string p_strReaderID, string p_strMailboxID, string p_strFolderID)
        {
            m_objMailboxId = new MailboxID(p_strReaderID, p_strMailboxID);
            m_strFolderID = p_strFolderID;
        }

        public FolderID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, FolderType p_FolderType)
            : this(p_strReaderID, p_strMailboxID, p_strFolderID)
        {
            m_FolderType = p_FolderType;
        }

        /// <summary>The folder's id with its reader's and mailbox's, one text that GetFolderObject reads back.</summary>
        public string GetUniqueFolderID()
        {
            // Joins reader, mailbox, folder and type number with '|', e.g. "r|m|f|2" for a
            // calendar folder. A null part joins as empty text, so after GetFolderObject it comes
            // back as "" and not as null.
            return m_objMailboxId.m_strReaderID + "|" + m_objMailboxId.m_strMailboxID + "|" + m_strFolderID + "|" + (int)m_FolderType;
        }

        public static FolderID GetFolderObject(string p_strUniqueFolderID)
        {
            // No part may hold a '|'. Fewer than four pieces throws IndexOutOfRangeException, and
            // extra pieces shift the fields. A last piece that is not a whole number makes
            // int.Parse throw.
            string[] strParts = p_strUniqueFolderID.Split('|');
            return new FolderID(strParts[0], strParts[1], strParts[2], (FolderType)int.Parse(strParts[3]));
        }
    }

    /// <summary>The identity of an item: its folder and its own id.</summary>
    [Serializable]
    public partial class ItemID
    {
        public FolderID m_objFolderID = new FolderID();
        public string m_strItemID;

        public ItemID() { }

        public ItemID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strItemID)
        {
            m_objFolderID = new FolderID(p_strReaderID, p_strMailboxID, p_strFolderID);
            m_strItemID = p_strItemID;
        }

        public string GetUniqueID()
        {
            // Holds only mailbox, folder and item, e.g. "m|f|i". The reader id and the folder type
            // are not part of it.
            return m_objFolderID.m_objMailboxId.m_strMailboxID + "|" + m_objFolderID.m_strFolderID + "|" + m_strItemID;
        }
    }

    [Serializable]
    public partial class MailID : ItemID
    {
        public MailID() { }
        public MailID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strMailID)
            : base(p_strReaderID, p_strMailboxID, p_strFolderID, p_strMailID) { }

        public string m_strMailID { get { return m_strItemID; } set { m_strItemID = value; } }

        /// <summary>The mail id whose unique id is given (the reader's id is not part of it).</summary>
        public static MailID GetMailIDObject(string p_strUniqueID)
        {
            string[] strParts = p_strUniqueID.Split('|');
            // The three-part FolderID constructor leaves the folder type at its default, Mail.
            return new MailID(null, strParts[0], strParts[1], strParts[2]);
        }
    }

    [Serializable]
    public partial class Mailbox
    {
        public MailboxID m_objMailboxID = new MailboxID();
        public string m_strMailboxName;

        public Mailbox() { }

        public Mailbox(MailboxID p_objMailboxID, string p_strMailboxName)
        {
            m_objMailboxID = p_objMailboxID;
            m_strMailboxName = p_strMailboxName;
        }
    }

    [Serializable]
    public partial class Folder
    {
        public FolderID m_objFolderID = new FolderID();
        public FolderType m_FolderType;
        public string m_folderPath;
        public string m_strFolderName;
        public string m_strMailboxName;
        public string m_parentFolderID;
        public bool m_isSystemFolder;

        public Folder() { }

        public Folder(FolderID p_objFolderID, string p_strMailboxName, string p_strParentFolderID, string p_strFolderName)
        {
            m_objFolderID = p_objFolderID;
            // The type is read from the id, so a null id throws NullReferenceException.
            m_FolderType = p_objFolderID.m_FolderType;
            m_strMailboxName = p_strMailboxName;
            m_parentFolderID = p_strParentFolderID;
            m_strFolderName = p_strFolderName;
        }

        /// <summary>Copies the given folder into this one.</summary>
        public void Clone(Folder p_objFolder)
        {
            // The FolderID reference is shared and not copied, so a change made through one
            // folder's id shows in the other. m_isSystemFolder keeps this folder's own value.
            m_objFolderID = p_objFolder.m_objFolderID;
            m_FolderType = p_objFolder.m_FolderType;
            m_folderPath = p_objFolder.m_folderPath;
            m_strFolderName = p_objFolder.m_strFolderName;
            m_strMailboxName = p_objFolder.m_strMailboxName;
            m_parentFolderID = p_objFolder.m_parentFolderID;
        }
    }

    /// <summary>An item's attachment: its name, content and how it is shown.</summary>
    [Serializable]
    public partial class Attachment
    {
        public string FileName;
        public string DisplayName;
        public string ContentID;
        public byte[] AsArray;
        public bool Hidden;
        public bool IsEmbeded;
        public bool IsOLEObject;
        public object EmbeddedMessage;
        public int Position;
    }

    /// <summary>The base of every item a reader finds and a writer writes.</summary>
    [Serializable]
    public partial class GenericMessageItem
    {
        public IPMClassType m_objIPMClassType;
        public ArrayList Attachments = new ArrayList();
        public Hashtable m_objCustomPropertiesHash = new Hashtable();
        public string IPMClass;
        public int Importance;
        public string RTFBody;
        public bool UnRead;

        public string Subject { get; set; }

        /// <summary>Lets go of the item's attachments and properties once it is written.</summary>
        public void Dispose()
        {
            // This only empties the two collections. The item stays usable, with no attachments
            // and no custom properties.
            Attachments.Clear();
            m_objCustomPropertiesHash.Clear();
        }
    }

    /// <summary>A mail: its .eml, its folder and the properties the writers map.</summary>
    [Serializable]
    public partial class Mail : GenericMessageItem
    {
        public MailID m_objMail_ID = new MailID();
        public string m_strEMLFilePath;
        public string m_strFolderPath;
        public string HTMLBody, Body, BodyPrefix, FlagRequest, Categories, ReceivedByName, SentOnBehalfOfName, BillingInformation, Companies,
                      ConversationTopic, MessageClass, Mileage, ReceivedOnBehalfOfName, ReminderSoundFile, SenderEmailType, SenderEntryID,
                      SentOnBehalfOfEmailAddress, SentOnBehalfOfEmailType, SentOnBehalfOfEntryID, VotingOptions, VotingResponse, Contacts,
                      InetAcctID, InetAcctName, RemoteEID, XMailer, NextSendAcct, PrimarySentAcct, TransportMessageHeader, InternetMessageID,
                      ListUnsubscribe;
        public DateTime ReceivedDateTime, SentOn, FlagDueBy, ReminderTime, DeferredDeliveryTime;
        public long Size;
        public bool ReminderSet, IsDeleted, ReadReceiptRequested, OriginatorDeliveryReportRequested, AlternateRecipientAllowed, AutoForwarded,
                    DeleteAfterSubmit, DownloadPictures, HidePaperClip, NoAging, RecipientReassignmentProhibited, ReminderOverrideDefault,
                    ReminderPlaySound;
        public int FlagStatus, BodyFormat, _Reserved4, FlagIcon, InternetCodepage, RTFCompression, Sensitivity;
        public byte[] ByteArrHtmlBody;
        public string MD5;
        public string EntryID;
        public object ExtraMailProperties;

        /// <summary>The mail's id; the readers set it under this name, the data source reads m_objMail_ID.</summary>
        public MailID m_objMailID { get { return m_objMail_ID; } set { m_objMail_ID = value; } }

        public Mail()
        {
            m_objIPMClassType = IPMClassType.IPMMail;
        }

        public string SenderEmailAddress { get; set; }
        public string SenderName { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
    }

    [Serializable]
    public partial class ContactItem : GenericMessageItem
    {
        public ContactID Contact_ID = new ContactID();
        public string VCardPath;
        public string FirstName;

        public ContactItem()
        {
            m_objIPMClassType = IPMClassType.IPMContact;
        }

        public string Email1Address { get; set; }
    }

    [Serializable]
    public partial class AppointmentItem : GenericMessageItem
    {
        public string ICSPath;

        public AppointmentItem()
        {
            m_objIPMClassType = IPMClassType.IPMAppointment;
        }
    }

    [Serializable]
    public partial class DocumentItem : GenericMessageItem
    {
        public DocumentID Doc_ID = new DocumentID();
        public string FileName;
        public string FilePath;

        public DocumentItem()
        {
            m_objIPMClassType = IPMClassType.Document;
        }
    }
}

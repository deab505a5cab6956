/*
 * Defines the payload classes passed to a mail backup's progress, folder, mail-read,
 * download-error, connection and login events. Each payload takes all its values through the
 * constructor and exposes them through properties, some of which can also be set afterwards.
 * EmailClass copies the subject, sender, recipients, bodies and attachments of a Chilkat.Email
 * into its own arrays and byte buffers when it is constructed. BackupECodeEnum lists numeric codes
 * for connection and login outcomes.
 */
using System;
using Chilkat;
using GMailBackupLib;
namespace GoogleMailDownloaderDataSource.Events
{
    #region Event Arguments

    /// <summary>
    /// Carries a user name, a message and a percentage. Message and Percentage have public setters,
    /// so a handler can change them after construction, while UserName stays read-only.
    /// </summary>
    public class OnProgressEventArgs : EventArgs
    {
        string m_userName;
        int m_percentage;
        string m_Message;
        /// <summary>
        /// The message comes before the percentage in the argument list, which is the reverse of
        /// the field order, so callers must pass (user, text, number).
        /// </summary>
        public OnProgressEventArgs(string userName, string Message, int Percentage)
        {
            m_Message = Message;
            m_userName = userName;
            m_percentage = Percentage;
        }
        public string UserName
        {
            get { return m_userName; }
        }
        public int Percentage
        {
            get { return m_percentage; }
            set { m_percentage = value; }
        }
        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }
    }


    /// <summary>
    /// Describes a folder read for a given user and host, with folder and subfolder counts and a
    /// percentage. Every property is read-only, so the values fixed at construction cannot change
    /// while handlers run.
    /// </summary>
    public class OnEmptyFolderReadEventArgs : EventArgs
    {
        string m_userName;
        string m_IMAP_hostname;
        string m_folderName;
        string m_folderPath;
        int m_folderCount;
        int m_subfolderCount;
        string m_message;
        int m_percent;
        /// <summary>
        /// The arguments map one-to-one, in order, onto the properties UserName, IMAPhostName,
        /// FolderName, FolderPath, FolderCount, SubFolderCount, Message and Percent.
        /// </summary>
        public OnEmptyFolderReadEventArgs(string uName, string hostName, string fName, string fPath, int fCount, int sfCount, string message, int percent)
        {
            m_userName = uName;
            m_IMAP_hostname = hostName;
            m_folderName = fName;
            m_folderPath = fPath;
            m_folderCount = fCount;
            m_subfolderCount = sfCount;
            m_message = message;
            m_percent = percent;
        }
        public string UserName
        {
            get { return m_userName; }
        }
        public string IMAPhostName
        {
            get { return m_IMAP_hostname; }
        }
        public string FolderName
        {
            get { return m_folderName; }
        }
        public string FolderPath
        {
            get { return m_folderPath; }
        }
        public int FolderCount
        {
            get { return m_folderCount; }
        }
        public int SubFolderCount
        {
            get { return m_subfolderCount; }
        }
        public string Message
        {
            get { return m_message; }
        }
        public int Percent
        {
            get { return m_percent; }
        }
    }



    /// <summary>
    /// Raised when a mail is read successfully..
    /// </summary>
    public class OnMailReadEventArgs : EventArgs
    {
        string m_userName;
        string m_IMAPhostName;
        string m_folderName;
        string m_folderPath;
        Email m_emailClass;
        int m_percentageMail;
        string m_Error;
        /// <summary>
        /// Backs the Read property and is set only from the seen argument of the eight-argument
        /// constructor.
        /// </summary>
        bool m_Read;

        /// <summary>
        /// Chains to the full constructor with seen set to false, so a payload built this way
        /// always reports Read as false.
        /// </summary>
        public OnMailReadEventArgs(string userName, string IMAPhostName, string folderName, string folderPath, Email email, int percentageMail, string error)
            : this(userName, IMAPhostName, folderName, folderPath, email, percentageMail, error, false) { }

        public OnMailReadEventArgs(string userName, string IMAPhostName, string folderName, string folderPath, Email email, int percentageMail, string error, bool seen)
        {
            m_userName = userName;
            m_IMAPhostName = IMAPhostName;
            m_folderName = folderName;
            m_folderPath = folderPath;
            m_emailClass = email;
            m_percentageMail = percentageMail;
            m_Error = error;
            m_Read = seen;
        }
        public bool Read
        {
            get { return m_Read; }
        }
        public string UserName
        {
            get { return m_userName; }
        }
        public string IMAPhostName
        {
            get { return m_IMAPhostName; }
        }
        public string FolderName
        {
            get { return m_folderName; }
        }
        public string FolderPath
        {
            get { return m_folderPath; }
        }
        public Chilkat.Email EmailCLS
        {
            get { return m_emailClass; }
        }
        public int EmailPercent
        {
            get { return m_percentageMail; }
        }
        public string Error
        {
            get { return m_Error; }
        }
    }



    /// <summary>
    /// Holds a display name and an address in public fields. EmailClass fills them only when the
    /// source email has a sender, so otherwise both stay null.
    /// </summary>
    public class From
    {
        public string m_userName;
        public string m_emailAddress;
    }



    /// <summary>
    /// Carries the same folder, email and percentage context as the mail-read payload, but holds an
    /// error message and a stack trace instead of an error string and a read flag. All of its
    /// properties are read-only.
    /// </summary>
    public class OnMailDownloadErrorEventArgs : EventArgs
    {
        string m_userName;
        string m_IMAPhostName;
        string m_folderName;
        string m_folderPath;
        Email m_emailClass;
        int m_percentageMail;
        string m_message; string m_stackTrace;

        public OnMailDownloadErrorEventArgs(string userName, string IMAPhostName, string folderName, string folderPath, Email email, int percentageMail, string message, string stackTrace)
        {
            m_userName = userName;
            m_IMAPhostName = IMAPhostName;
            m_folderName = folderName;
            m_folderPath = folderPath;
            m_emailClass = email;
            m_percentageMail = percentageMail;
            m_message = message;
            m_stackTrace = stackTrace;
        }
        public string UserName
        {
            get { return m_userName; }
        }
        public string IMAPhostName
        {
            get { return m_IMAPhostName; }
        }
        public string FolderName
        {
            get { return m_folderName; }
        }
        public string FolderPath
        {
            get { return m_folderPath; }
        }
        public Chilkat.Email EmailCLS
        {
            get { return m_emailClass; }
        }
        public int EmailPercent
        {
            get { return m_percentageMail; }
        }
        public string Message
        {
            get { return m_message; }
        }
        public string StackTrace
        {
            get { return m_stackTrace; }
        }

    }


    /// <summary>
    /// Reports a host name with a code and message. ErrorCode can be set only inside this assembly,
    /// while HostName and ErrorMessage can be reassigned by any handler.
    /// </summary>
    public class ConnectionSuccessEventArgs : EventArgs
    {
        int m_errorCode;
        string m_errorMessage;
        string m_hostName;
        public ConnectionSuccessEventArgs(string hostName, int errorCode, string errorMessage)
        {
            m_hostName = hostName;
            m_errorCode = errorCode;
            m_errorMessage = errorMessage;
        }
        public string HostName
        {
            get { return m_hostName; }
            set { m_hostName = value; }
        }
        public int ErrorCode
        {
            get { return m_errorCode; }
            internal set { m_errorCode = value; }
        }
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }
    }
    #endregion Event Arguments
    public class NoOpHelper
    {
    }

    /// <summary>
    /// Has the same shape as ConnectionSuccessEventArgs, but keyed by user name instead of host
    /// name. ErrorCode again has an internal setter.
    /// </summary>
    public class OnLoginSuccessEventArgs : EventArgs
    {
        int m_errorCode;
        string m_errorMessage;
        string m_userName;
        public OnLoginSuccessEventArgs(string userName, int errorCode, string errorMessage)
        {
            m_userName = userName;
            m_errorCode = errorCode;
            m_errorMessage = errorMessage;
        }
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }
        public int ErrorCode
        {
            get { return m_errorCode; }
            internal set { m_errorCode = value; }
        }
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }
    }
    /// <summary>
    /// Mirrors ConnectionSuccessEventArgs field for field, so handlers for both outcomes read
    /// HostName, ErrorCode and ErrorMessage the same way.
    /// </summary>
    public class ConnectionFailureEventArgs : EventArgs
    {
        int m_errorCode;
        string m_errorMessage;
        string m_hostName;
        public ConnectionFailureEventArgs(string hostName, int errorCode, string errorMessage)
        {
            m_hostName = hostName;
            m_errorCode = errorCode;
            m_errorMessage = errorMessage;
        }
        public string HostName
        {
            get { return m_hostName; }
            set { m_hostName = value; }
        }
        public int ErrorCode
        {
            get { return m_errorCode; }
            internal set { m_errorCode = value; }
        }
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }
    }
    /// <summary>
    /// Numbering starts at 1, so the default value 0 of this enum matches no named member.
    /// </summary>
    public enum BackupECodeEnum
    {
        CONNECTION_TO_THE_IMAP_SERVER_FAILED = 1,
        USER_NAME_AND_PASSWORD_IS_INCORRECT = 2,
        CONNECTION_TO_THE_IMAP_SERVER_SUCCESS = 3,
        LOGIN_SUCCESS = 4
    }

    #region Wrapper Class

    /// <summary>
    /// Snapshots a Chilkat.Email into plain fields at construction time. It does not reread the
    /// source email later.
    /// </summary>
    public class EmailClass
    {
        #region Private Variables
        private string m_subject;
        private string m_from;
        private string m_to;
        private string m_cc;
        private string m_bcc;
        private byte[] m_plaintextbody;
        private byte[] m_htmlbody;
        /// <summary>
        /// Each recipient and attachment array stays null when the source has zero entries of that
        /// kind, so callers must check for null rather than for an empty array.
        /// </summary>
        private Attachment[] objAttachment;
        private ToRecipient[] objTo;
        private CarbonCopyRecipient[] objCC;
        private BlindCopyRecipient[] objBCC;
        private From objFrom;

        #endregion

        /// <summary>
        /// The constructor copies the source in a fixed order: subject, sender, To, CC, BCC, HTML
        /// and plain-text bodies, then attachments. The source email must be non-null, because its
        /// Subject is read before any check.
        /// </summary>
        public EmailClass(Chilkat.Email email)
        {
            objFrom = new From();
            m_subject = email.Subject;
            // objFrom is always created, but its name and address are filled only when the source
            // has a From value.
            if (email.From != null)
            {
                objFrom.m_userName = email.FromName;
                objFrom.m_emailAddress = email.FromAddress;
            }
            // The To array is allocated only for a nonzero count. The loop is inside the same
            // branch, so no element access happens when NumTo is 0.
            if (email.NumTo != 0)
            {
                objTo = new ToRecipient[email.NumTo];
                for (int i = 0; i < email.NumTo; i++)
                {
                    objTo[i] = new ToRecipient();
                    // The display name is copied only when both the address and the name are
                    // non-null and non-empty, while the address is always copied. For example, an
                    // entry with address "a@x" and name "" ends up with m_userName null and
                    // m_emailAddress "a@x".
                    if (email.GetToAddr(i) != null && email.GetToName(i) != null && email.GetToAddr(i) != "" && email.GetToName(i) != "")
                        objTo[i].m_userName = email.GetToName(i);
                    objTo[i].m_emailAddress = email.GetToAddr(i);
                }
            }
            // The CC loop sits outside this if. When NumCC is 0 the loop body never runs, so the
            // unallocated null array is never indexed. The BCC and attachment blocks below follow
            // the same pattern.
            if (email.NumCC != 0)
                objCC = new CarbonCopyRecipient[email.NumCC];
            for (int i = 0; i < email.NumCC; i++)
            {
                objCC[i] = new CarbonCopyRecipient();
                objCC[i].m_userName = email.GetCcName(i);
                objCC[i].m_emailAddress = email.GetCcAddr(i);
            }
            if (email.NumBcc != 0)
                objBCC = new BlindCopyRecipient[email.NumBcc];
            for (int i = 0; i < email.NumBcc; i++)
            {
                objBCC[i] = new BlindCopyRecipient();
                objBCC[i].m_userName = email.GetBccName(i);
                objBCC[i].m_emailAddress = email.GetBccAddr(i);
            }
            // Both bodies are fetched as raw bytes in the source email's own Charset. The bytes
            // are not decoded to strings, so readers must apply that same charset to interpret
            // them.
            m_htmlbody = email.GetMbHtmlBody(email.Charset);
            m_plaintextbody = email.GetMbPlainTextBody(email.Charset);
            if (email.NumAttachments != 0)
                objAttachment = new Attachment[email.NumAttachments];
            for (int i = 0; i < email.NumAttachments; i++)
            {
                objAttachment[i] = new Attachment();
                objAttachment[i].m_AttachmentFileName = email.GetAttachmentFilename(i);
                // The attachment's MIME content type is what gets stored in the field named
                // m_AttachmentExtension.
                objAttachment[i].m_AttachmentExtension = email.GetAttachmentContentType(i);
                // Stores the raw value of the attachment's Content-Disposition header.
                objAttachment[i].m_AttachmentHeader = email.GetAttachmentHeader(i, "Content-Disposition");
                objAttachment[i].m_AttachmentId = email.GetAttachmentContentID(i);
                objAttachment[i].m_AttachmentSize = email.GetAttachmentSize(i);
                // The attachment's data is fetched last for each index, after its name, type,
                // header, ID and size.
                objAttachment[i].m_AttachmentData = email.GetAttachmentData(i);
            }
        }
        /// <summary>
        /// Subject is set by the constructor from the source email. Its setter is internal, so only
        /// code in this assembly can replace it.
        /// </summary>
        public string Subject
        {
            get { return m_subject; }
            internal set { m_subject = value; }
        }
        public string To
        {
            get { return m_to; }
            internal set { m_to = value; }
        }
        public string CC
        {
            get { return m_cc; }
            internal set { m_cc = value; }
        }
        public string BCC
        {
            get { return m_bcc; }
            internal set { m_bcc = value; }
        }
    }

    #endregion
}

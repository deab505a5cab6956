/*
 * Copies a Chilkat email's subject, sender, To, CC and BCC recipients, byte-encoded HTML and
 * plain-text bodies, and attachments into private fields when the object is constructed. Each
 * recipient and attachment array is sized from the email's matching count and stays null when that
 * count is zero. The string To, CC and BCC properties read separate fields that the constructor
 * never sets, so they return null unless internal code assigns them.
 */
namespace GoogleMailDownloaderDataSource.Classes
{
    public class EmailClass
    {
        #region "Class Members"


        private string m_subject;
        private string m_from;
        private string m_to;
        private string m_cc;
        private string m_bcc;
        private byte[] m_plaintextbody;
        private byte[] m_htmlbody;
        private Attachment[] objAttachment;
        private GMailBackupLib.ToRecipient[] objTo;
        private CC[] objCC;
        private BCC[] objBCC;
        private Events.From objFrom;
        #endregion
        #region "Constructor"

        public EmailClass(Chilkat.Email email)
        {
            // The sender object is created even when email.From is null, so its name and address
            // then keep their default values.
            objFrom = new Events.From();

            m_subject = email.Subject;

            if (email.From != null)
            {
                objFrom.m_userName = email.FromName;
                objFrom.m_emailAddress = email.FromAddress;
            }


            if (email.NumTo != 0)
                objTo = new GMailBackupLib.ToRecipient[email.NumTo];

            for (int i = 0; i < email.NumTo; i++)
            {
                objTo[i] = new GMailBackupLib.ToRecipient();

                // A To name is copied only when both the name and the address are non-null and
                // non-empty. The address is copied regardless, so an entry can have a null name.
                if (email.GetToAddr(i) != null && email.GetToName(i) != null && email.GetToAddr(i) != "" && email.GetToName(i) != "")
                    objTo[i].m_userName = email.GetToName(i);

                objTo[i].m_emailAddress = email.GetToAddr(i);
            }

            if (email.NumCC != 0)
                objCC = new CC[email.NumCC];

            for (int i = 0; i < email.NumCC; i++)
            {
                objCC[i] = new CC();

                // Unlike the To loop, CC and BCC names are copied without any null or empty check.
                objCC[i].m_userName = email.GetCcName(i);
                objCC[i].m_emailAddress = email.GetCcAddr(i);
            }

            if (email.NumBcc != 0)
                objBCC = new BCC[email.NumBcc];

            for (int i = 0; i < email.NumBcc; i++)
            {
                objBCC[i] = new BCC();

                objBCC[i].m_userName = email.GetBccName(i);
                objBCC[i].m_emailAddress = email.GetBccAddr(i);
            }

            // Both bodies are read as bytes in the email's declared charset, so decoding them to
            // text is left to the consumer.
            m_htmlbody = email.GetMbHtmlBody(email.Charset);
            m_plaintextbody = email.GetMbPlainTextBody(email.Charset);

            if (email.NumAttachments != 0)
                objAttachment = new Attachment[email.NumAttachments];

            for (int i = 0; i < email.NumAttachments; i++)
            {
                objAttachment[i] = new Attachment();

                objAttachment[i].m_AttachmentFileName = email.GetAttachmentFilename(i);

                // The content type is stored here, not a file extension.
                objAttachment[i].m_AttachmentExtension = email.GetAttachmentContentType(i);

                // Only the Content-Disposition header is kept for each attachment.
                objAttachment[i].m_AttachmentHeader = email.GetAttachmentHeader(i, "Content-Disposition");

                objAttachment[i].m_AttachmentId = email.GetAttachmentContentID(i);

                objAttachment[i].m_AttachmentSize = email.GetAttachmentSize(i);

                // Every attachment's full data is held in memory for the object's lifetime.
                objAttachment[i].m_AttachmentData = email.GetAttachmentData(i);
            }
        }


        #endregion
        #region "Properties"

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

        #endregion
    }
}

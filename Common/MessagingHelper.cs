using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MimeKit;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    public delegate void AttachmentFound1(object p_objAttachment);

    /// <summary>Maps between a mail's .eml file and its Mail item.</summary>
    public class MailManipulator
    {
        public Mail m_objMail = new Mail();
        public event AttachmentFound1 eGetAttachment;

        /// <summary>
        /// Fills m_objMail from the headers and attachments of the downloaded .eml; a line the server's reply left before the
        /// headers is taken out of the file.
        /// </summary>
        public void MailHeaderPropertiesMapping(string p_strEMLPath, string p_strFolderPath, string p_strDestinationPath, AttachFilterOptions p_objAttachFilter)
        {
            byte[] bytData = File.ReadAllBytes(p_strEMLPath);
            int iFirst = 0;
            // This skips every leading line that starts with "* ". For "* OK\nFrom: a" iFirst ends
            // at 5, the start of "From:". A "* " line with no '\n' moves iFirst to the end of the
            // data, leaving nothing.
            while (iFirst + 1 < bytData.Length && bytData[iFirst] == '*' && bytData[iFirst + 1] == ' ')
            {
                int iEnd = Array.IndexOf(bytData, (byte)'\n', iFirst);
                iFirst = iEnd < 0 ? bytData.Length : iEnd + 1;
            }
            // The file is rewritten only when something was skipped, and before MimeKit loads it,
            // so the Size below counts the trimmed file.
            if (iFirst > 0)
                File.WriteAllBytes(p_strEMLPath, bytData.Skip(iFirst).ToArray());

            MimeMessage objMessage = MimeMessage.Load(p_strEMLPath);
            // A mail with no From gives null here, and the sender fields are then set to null.
            MailboxAddress objSender = objMessage.From.Mailboxes.FirstOrDefault();
            m_objMail.Subject = objMessage.Subject;
            m_objMail.SenderName = objSender == null ? null : objSender.Name;
            m_objMail.SenderEmailAddress = objSender == null ? null : objSender.Address;
            // Only addresses are joined, with ';'. With no recipients the result is an empty
            // string, not null.
            m_objMail.To = string.Join(";", objMessage.To.Mailboxes.Select(a => a.Address));
            m_objMail.CC = string.Join(";", objMessage.Cc.Mailboxes.Select(a => a.Address));
            m_objMail.BCC = string.Join(";", objMessage.Bcc.Mailboxes.Select(a => a.Address));
            // LocalDateTime converts the Date header's offset to this machine's time zone, and
            // both fields get the same value.
            m_objMail.SentOn = m_objMail.ReceivedDateTime = objMessage.Date.LocalDateTime;
            m_objMail.InternetMessageID = objMessage.MessageId;
            m_objMail.Body = objMessage.TextBody;
            m_objMail.HTMLBody = objMessage.HtmlBody;
            m_objMail.Size = new FileInfo(p_strEMLPath).Length;
            m_objMail.m_strEMLFilePath = p_strEMLPath;
            m_objMail.m_strFolderPath = p_strFolderPath;
            // OfType<MimePart> leaves out attached messages, since MessagePart is not a MimePart.
            foreach (MimePart objPart in objMessage.Attachments.OfType<MimePart>())
            {
                Attachment objAttachment = ToAttachment(objPart);
                m_objMail.Attachments.Add(objAttachment);
                // The handler is raised for each attachment as it is added, in message order.
                if (eGetAttachment != null)
                    eGetAttachment(objAttachment);
            }
        }

        /// <summary>Fills m_objMail from the .eml as MailHeaderPropertiesMapping does, with no attachment filter.</summary>
        public void MailHeaderPropertiesMappingUsingChilkat(string p_strEMLPath, string p_strFolderPath, string p_strDestinationPath)
        {
            MailHeaderPropertiesMapping(p_strEMLPath, p_strFolderPath, p_strDestinationPath, null);
        }

        /// <summary>The attachment of the .eml that the id names (by file name or content id).</summary>
        public Attachment GetAttachment(string p_strEMLPath, AttachmentID p_objAttachmentID, string p_strFolderPath, string p_strDestinationPath)
        {
            // Each call parses the whole file again. The first part whose file name or content id
            // equals the id is returned, and no match gives null.
            MimePart objPart = MimeMessage.Load(p_strEMLPath).Attachments.OfType<MimePart>()
                .FirstOrDefault(a => a.FileName == p_objAttachmentID.m_strAttachmentID || a.ContentId == p_objAttachmentID.m_strAttachmentID);
            return objPart == null ? null : ToAttachment(objPart);
        }

        /// <summary>The MD5 of the mail's sender, recipients, subject and date, which tells duplicates apart.</summary>
        public string GetMD5Value(Mail p_objMail)
        {
            // Mails with equal sender, To, subject and date hash alike whatever their bodies. The
            // "o" format keeps the full ticks, so times one tick apart differ.
            string strKey = p_objMail.SenderEmailAddress + "," + p_objMail.To + "," + p_objMail.Subject + "," + p_objMail.SentOn.ToString("o");
            using (MD5 objMD5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(objMD5.ComputeHash(Encoding.UTF8.GetBytes(strKey))).Replace("-", "");
        }

        private static Attachment ToAttachment(MimePart p_objPart)
        {
            using (MemoryStream objStream = new MemoryStream())
            {
                // DecodeTo undoes the transfer encoding, such as base64, so AsArray holds the
                // decoded content.
                p_objPart.Content.DecodeTo(objStream);
                return new Attachment { FileName = p_objPart.FileName, DisplayName = p_objPart.FileName, ContentID = p_objPart.ContentId, AsArray = objStream.ToArray() };
            }
        }

        /// <summary>
        /// Writes the mail's .eml again, with the item's subject and sender, into the temp folder,
        /// and points the item at the new file.
        /// </summary>
        public void convertEmailItemToEml(ref Mail p_objMail, string p_strEMLPath, string p_strTempFolder)
        {
            MimeMessage objMessage = MimeMessage.Load(p_strEMLPath);
            objMessage.Subject = p_objMail.Subject;
            if (!string.IsNullOrEmpty(p_objMail.SenderEmailAddress))
            {
                objMessage.From.Clear();
                // TrimEnd removes every trailing ';' so that MailboxAddress gets a bare address.
                objMessage.From.Add(new MailboxAddress(p_objMail.SenderName, p_objMail.SenderEmailAddress.TrimEnd(';')));
            }
            Directory.CreateDirectory(p_strTempFolder);
            // A new GUID name means repeated calls never overwrite one another, and the source
            // .eml is left as it was.
            string strNewPath = Path.Combine(p_strTempFolder, Guid.NewGuid().ToString() + ".eml");
            objMessage.WriteTo(strNewPath);
            p_objMail.m_strEMLFilePath = strNewPath;
        }
    }
}

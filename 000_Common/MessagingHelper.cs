using System;
using System.IO;
using MimeKit;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    /// <summary>Maps between a mail's .eml file and its Mail item.</summary>
    public class MailManipulator
    {
        public Mail m_objMail;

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
                objMessage.From.Add(new MailboxAddress(p_objMail.SenderName, p_objMail.SenderEmailAddress.TrimEnd(';')));
            }
            Directory.CreateDirectory(p_strTempFolder);
            string strNewPath = Path.Combine(p_strTempFolder, Guid.NewGuid().ToString() + ".eml");
            objMessage.WriteTo(strNewPath);
            p_objMail.m_strEMLFilePath = strNewPath;
        }
    }
}

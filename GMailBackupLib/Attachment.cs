/*
 * Plain data holder for one attachment; its public fields start unset and nothing in this class
 * fills or checks them.
 */
using System.Resources;

using Chilkat;
using log4net;
using log4net.Config;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace GMailBackupLib
{
    class Attachment
    {

        public string m_AttachmentFileName;

        public string m_AttachmentId;

        public string m_AttachmentExtension;

        public byte[] m_AttachmentData;

        /// <summary>
        /// Stored apart from m_AttachmentData, so nothing keeps it equal to the array's length.
        /// </summary>
        public int m_AttachmentSize;

        public string m_AttachmentHeader;
    }
}

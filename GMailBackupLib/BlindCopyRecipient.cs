using System.Timers;
using System.Resources;
using Chilkat;

namespace GMailBackupLib
{
    /// <summary>
    /// Plain data holder; both public fields start as null until assigned.
    /// </summary>
    public class BlindCopyRecipient
    {
        public string m_userName;                //User Name
        public string m_emailAddress;            //Email ID of User
    }
}

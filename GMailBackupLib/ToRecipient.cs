using System.Timers;
using System.Resources;
using Chilkat;

namespace GMailBackupLib
{
    /// <summary>
    /// Name and address are set independently; either may stay null.
    /// </summary>
    public class ToRecipient
    {
        public string m_userName;                //User Name
        public string m_emailAddress;            //Email ID of User        
    }
}

/*
 * Declares a class whose only member is a constructor that does nothing.
 */
using System.Timers;
using System.Resources;
using Chilkat;

namespace GMailBackupLib
{
    class GmailBackupEngineConstants
    {
        public GmailBackupEngineConstants()
        { }
    }
}

using System;

using Chilkat;

namespace GoogleMailDownloaderDataSource.Events
{
    /// <summary>
    /// class to store User Name and Number of Folders in Mailbox: informatiom returned as Event
    /// </summary>
    public class OnMailboxReadEventArgs : EventArgs
    {
        /// <summary>
        /// Mailbox Object to store various info regarding mailbox
        /// </summary>
        private Mailboxes objMailboxes = null;

        /// <summary>
        /// parametrised constructor
        /// </summary>
        /// <param name="objMailboxes"></param>
        public OnMailboxReadEventArgs(Mailboxes objMailboxes)
        {
            // Holds the listing taken at the start of Start. The reference is null when the
            // listing returned null or threw.
            this.objMailboxes = objMailboxes;
        }
    }
}

using System.Collections.Generic;
using GoogleMailDownloaderDataSource.Events;

namespace GMailBackup
{
    /// <summary>
    /// The queue between the older engine's download and its saving: BusinessAccessLayer adds each mail the data source reads
    /// (OnMailReadEvent), and its logging thread takes them out in the same order to log and save them.
    /// </summary>
    public class DownloadedMailQue
    {
        /// <summary>
        /// The queue itself is the lock object. Every access goes through this class under that
        /// lock, because Queue&lt;T&gt; does not guard concurrent Enqueue and Dequeue.
        /// </summary>
        private readonly Queue<OnMailReadEventArgs> m_objQue = new Queue<OnMailReadEventArgs>();

        public void addMailToQue(OnMailReadEventArgs p_objMail)
        {
            lock (m_objQue)
            {
                m_objQue.Enqueue(p_objMail);
            }
        }

        /// <summary>Takes the oldest mail out of the queue; null when it is empty.</summary>
        public OnMailReadEventArgs getMailFromQue()
        {
            lock (m_objQue)
            {
                // The Count check and the Dequeue share one lock, so another thread cannot empty
                // the queue between them. An empty queue gives null rather than an exception.
                return m_objQue.Count > 0 ? m_objQue.Dequeue() : null;
            }
        }

        /// <summary>
        /// The count can be out of date as soon as the lock is released.
        /// </summary>
        public int getMailCount()
        {
            lock (m_objQue)
            {
                return m_objQue.Count;
            }
        }

        public void ClearAllQue()
        {
            lock (m_objQue)
            {
                m_objQue.Clear();
            }
        }
    }
}

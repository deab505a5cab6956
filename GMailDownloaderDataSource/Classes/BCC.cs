/*
 * Holds one blind-copy recipient as a user name and email address, both null until assigned.
 */
using Chilkat;
using DataSourceCommon;
using Logger;
using TORTEZA.Reader;

namespace GoogleMailDownloaderDataSource.Classes
{
    public class BCC
    {
        public string m_userName = null;
        public string m_emailAddress = null;

        public BCC()
        {
        }
    }
}

/*
 * Holds one copy recipient's user name and email address; both fields start null.
 */
using DataSourceCommon;
using Logger;
using TORTEZA.Reader;

namespace GoogleMailDownloaderDataSource.Classes
{
    public class CC
    {
        public string m_userName = null;
        public string m_emailAddress = null;

        public CC()
        {
        }
    }
}

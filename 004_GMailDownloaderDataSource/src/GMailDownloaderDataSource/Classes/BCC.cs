using Chilkat;
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Source_Code.Common;
using Logger;
using Reader;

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

using System.Net.Security;
using System.Runtime.CompilerServices;

namespace TORTEZA.WebMailReader
{
  internal class ReceiveResponseParams
  {
    internal string command;
    internal SslStream ssl;
    internal bool bAppendDataTofile;
    internal string fileName;
    internal string DownloadingString;
    internal bool chkforOK_MSG;
    internal bool result;
    internal bool isMailProper;
    internal bool RetryDownloading;
    internal bool isForceFullyCloseConnection;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ReceiveResponseParams()
    {
      // Result and mail validity start true, so they report success unless the receive step clears
      // them; retry and forced close start off.
      this.result = true;
      this.isMailProper = true;
      this.RetryDownloading = false;
      this.isForceFullyCloseConnection = false;
    }
  }
}

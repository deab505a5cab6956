using System.Collections;

namespace PrinoVex.GoogleReader
{
    public partial class GoogleReader
    {
        /// <summary>This reader skips no mail: there is no list to give.</summary>
        public ArrayList GetSkippedMailList()
        {
            // Returns null rather than an empty list, so callers must test for null first.
            return null;
        }
    }
}

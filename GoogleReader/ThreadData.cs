/*
 * Two plain field holders with no behaviour: one groups a numeric from/to range with a URI, a path
 * and an optional size, the other a user's email, id, parameters and percentage.
 */
using System;
using TORTEZA.MailExaminerCommon;
namespace PrinoVex.GoogleReader
{
    class ThreadData
    {
        public ThreadData()
        {
            
        }
        internal Int64 rangeFrom;
        internal Int64 rangeTO;
        internal string downloadUri;
        internal string FilePath;
        internal Int64? fileSize;
    }

    public class ThreadUSerData
    {
        /// <summary>
        /// The strings start empty rather than null, and the percentage starts at zero.
        /// </summary>
        public ThreadUSerData()
        {
            UserEmail = "";
            ReaderId = "";
            p_objDownloadParams = null;
            PerUserPercentage = 0;
        }
        internal string UserEmail;
        internal string ReaderId;
        internal DownloadParams p_objDownloadParams;
        internal int PerUserPercentage;
    }
}

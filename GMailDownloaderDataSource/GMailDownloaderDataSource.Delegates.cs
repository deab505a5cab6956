/*
 * Declares the callback signatures the GMail downloader data source uses for status, login,
 * network, progress and write notifications, and downloads a Drive file's content as a byte array
 * through the data source's Drive service. The download first fetches the file's metadata by id
 * and then reads the content URL. Any failure is logged and yields null instead of an exception.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

using TORTEZA.MailExaminerCommon;

using DataSource;
using TORTEZA.Writer;
using DataSourceCommon;
using TORTEZA.ReaderManager;
using TORTEZA.Reader;

using ChilkatObj = Chilkat;

using TORTEZA.Writer.SysWriterCommon;
using TORTEZA.SysMessagingItems;
using log4net.Core;
using Google.Apis.Auth;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using File = Google.Apis.Drive.v2.Data.File;
using Google.Apis.Auth.OAuth2.Flows;
using Google.GData.Client;
using DDay.iCal;
using DDay.iCal.Components;
using DDay.iCal.Serialization.iCalendar;


namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        #region delegste
        public delegate void Status(string p_StatusVal);
        public delegate void OnDriveFull(string p_strUserName);
        public delegate void OnInvalidLogin(string p_uerName);
        public delegate void OnLoginFailure(string p_uerName, string p_ErrorMess);
        public delegate void dAllUsersCompleted(int p_intThreadCount);
        public delegate void OnEmailsEventCreated(int iCount, string rate);
        public delegate void OnFileNameChanged(DataTable p_DataTableObj);
        /// <summary>
        /// These handlers return bool, unlike the void notifications above, so a subscriber can
        /// hand a result back to the code that raises the event.
        /// </summary>
        public delegate bool OnEmlWriteEventHandler(object sender, Events.WriterEvents.OnWriteEmailEntry ee);
        public delegate bool OnEmlWriteFolderEventHandler(object sender);
        public delegate bool OnWiteFileTypeEventHandler(object sender, Events.WriterEvents.OnWriteOutputFileFromUserName ee);
        public delegate void NetworkFailure(string p_uerName, string p_ErrorMess);
        #endregion



        /// <summary>
        /// The id and the URL are passed separately: the id is used only for the metadata request
        /// and the URL only for the content request, so they should describe the same file.
        /// </summary>
        public async Task<byte[]> DownloadFileAsync(string p_Fileid, string p_Downloadurl)

        {

            // Stays null if either request throws, so callers must treat null as a failed
            // download.
            byte[] bytearr = null;

            try

            {

                // The metadata request runs first; if the id cannot be fetched, it throws and the
                // content download is skipped.
                var file = await m_ObjDriveService.Files.Get(p_Fileid).ExecuteAsync();

                // Uses the Drive service's own HTTP client, which carries the service's
                // credentials, rather than a separate unauthenticated client.
                bytearr = await m_ObjDriveService.HttpClient.GetByteArrayAsync(p_Downloadurl);


            }

            catch (Exception ex)

            {
                // The exception is not rethrown; it is logged under the name getDriveFiles and the
                // method falls through to return null.
                m_objExceptionLogger.LogError(CLASS_NAME, "getDriveFiles", ex);

            }

            return bytearr;

        }

    }
}

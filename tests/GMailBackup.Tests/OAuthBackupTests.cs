using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;
using System.Windows.Forms;
using DataSourceCommon;
using GMailBackup.Controlls;
using MimeKit;
using Xunit;

namespace GMailBackup.Tests
{
    /// <summary>A domain backup with a service account (Import By OAuth), as FrmMain joins it, against the stand-in server.</summary>
    [Collection("Stand-in server")]
    public class OAuthBackupTests : IDisposable
    {
        /// <summary>
        /// Per-instance destination, removed recursively in Dispose together with the generated key
        /// files.
        /// </summary>
        private readonly string m_strDestination = Path.Combine(Path.GetTempPath(), "oauth-" + Guid.NewGuid().ToString("N"));

        private readonly StandInServer m_objServer;

        public OAuthBackupTests(StandInServer p_objServer)
        {
            m_objServer = p_objServer;
            Directory.CreateDirectory(m_strDestination);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDestination, true);
        }

        /// <summary>A service account's .p12 key (made with openssl, in the form Mono reads) and its admin data.</summary>
        private AdminData MakeAdminData(string p_strCsv)
        {
            string strKey = Path.Combine(m_strDestination, "key.pem"), strP12 = Path.Combine(m_strDestination, "service.p12");
            Run("req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=backup -keyout \"" + strKey + "\" -out \"" + strKey + ".crt\"");
            // The PBE and MAC algorithms are given explicitly rather than left to openssl's
            // defaults, so the .p12 stays in the form the summary above names.
            Run("pkcs12 -export -in \"" + strKey + ".crt\" -inkey \"" + strKey + "\" -out \"" + strP12 + "\" -passout pass:notasecret -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            return new AdminData
            {
                csvFilepath = p_strCsv, ProjectName = "backup", serviceEmailID = "backup@backup.iam.gserviceaccount.com", p12key = "notasecret",
                p12FileBytes = BitConverter.ToString(File.ReadAllBytes(strP12)).Replace("-", "")
            };
        }

        private static void Run(string p_strArguments)
        {
            using (Process objProcess = Process.Start(new ProcessStartInfo("openssl", p_strArguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Stderr is drained before WaitForExit so a full pipe cannot stall openssl and
                // hang the wait.
                objProcess.StandardError.ReadToEnd();
                objProcess.WaitForExit();
                Assert.Equal(0, objProcess.ExitCode);
            }
        }

        /// <summary>Runs the progress grid as FrmMain.LoadMultiUserProgressDetails starts it for Import By OAuth (the demo).</summary>
        private DataGridViewRow[] RunBackup(ArrayList p_objUsers, AdminData p_objAdminData, OUTPUT_MAILSTORE_TYPE p_enumFormat, bool p_bOthers = false,
                                            DateTime? p_dtFrom = null, DateTime? p_dtTo = null)
        {
            // With no bound given, both dates are DateTime.MinValue. The single p_bOthers flag
            // switches on three item kinds at once, which the PST test counts as contacts,
            // calendar and documents.
            ClsGMailDownLoadOptions objOptions = new ClsGMailDownLoadOptions(true, p_bOthers, p_bOthers, p_bOthers, false, p_enumFormat, m_strDestination,
                p_dtFrom ?? DateTime.MinValue, p_dtTo ?? DateTime.MinValue, false, "1", Path.Combine(m_strDestination, "TempFolder"), null, false, null);
            // Set after construction; this flag sends the backup through the Gmail API with the
            // service account instead of a password sign-in.
            objOptions.IsOauthCredential = true;
            MutiUserBackUpControlProgress objProgress = new MutiUserBackUpControlProgress(objOptions, p_objUsers, null, null, "example.com", "ann", null, true);
            objProgress.m_AdminData = p_objAdminData;
            return BackupTests.Run(objProgress);
        }

        [Fact]
        public void DomainUserIsBackedUpAsEmlThroughTheGmailApi()
        {
            DataGridViewRow[] objRows = RunBackup(new ArrayList { "ann@example.com" }, MakeAdminData(null), OUTPUT_MAILSTORE_TYPE.EML);

            string strUser = Path.Combine(m_strDestination, "ann@example.com");
            // Cell 1 is the mail count; ann holds four mails on the server these tests expect.
            Assert.Equal("4", objRows.Single().Cells[1].Value.ToString());
            Assert.True(File.Exists(Path.Combine(strUser, "INBOX", "Hello AnnPrinoVex.eml")));
            Assert.True(File.Exists(Path.Combine(strUser, "Work", "Project planPrinoVex.eml")));
            MimeMessage objReport = MimeMessage.Load(Path.Combine(strUser, "INBOX", "Report attachedPrinoVex.eml"));
            Assert.Equal("report.txt", objReport.Attachments.OfType<MimePart>().Single().FileName);
        }

        [Fact]
        public void DateRangeIsAskedOfTheGmailApi()
        {
            // The range keeps two of ann's four mails, so both the count and the written file
            // names show the filter was applied.
            DataGridViewRow[] objRows = RunBackup(new ArrayList { "ann@example.com" }, MakeAdminData(null), OUTPUT_MAILSTORE_TYPE.EML, false, new DateTime(2026, 3, 5), new DateTime(2026, 3, 11));

            Assert.Equal("2", objRows.Single().Cells[1].Value.ToString());
            Assert.Equal(new[] { "Re: LunchPrinoVex.eml", "Report attachedPrinoVex.eml" },
                Directory.GetFiles(Path.Combine(m_strDestination, "ann@example.com"), "*.eml", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(f => f).ToArray());
        }

        [Fact]
        public void TheDemoWritesAHundredMailsOfADomainUser()
        {
            // One mail more than the demo's cap of 100, so the cut shows in both the count and the
            // files on disk.
            m_objServer.AddAccountWithMails("ivy@example.com", "ivypass", 101);

            DataGridViewRow[] objRows = RunBackup(new ArrayList { "ivy@example.com" }, MakeAdminData(null), OUTPUT_MAILSTORE_TYPE.EML);

            Assert.Equal("100", objRows.Single().Cells[1].Value.ToString());
            Assert.Equal(100, Directory.GetFiles(Path.Combine(m_strDestination, "ivy@example.com"), "*.eml", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void DomainUsersContactsCalendarAndDocumentsGoIntoThePstStore()
        {
            string strUser = Path.Combine(m_objServer.DataFolder, "ann@example.com");
            Directory.CreateDirectory(Path.Combine(strUser, "calendar"));
            Directory.CreateDirectory(Path.Combine(strUser, "contacts"));
            Directory.CreateDirectory(Path.Combine(strUser, "drive"));
            File.WriteAllText(Path.Combine(strUser, "calendar", "primary.ics"), BackupTests.CalendarOfTwoEvents);
            File.WriteAllText(Path.Combine(strUser, "contacts", "friends.vcf"), BackupTests.TwoContacts);
            File.WriteAllText(Path.Combine(strUser, "drive", "notes.txt"), "some notes");
            // The folders live in the server's shared data folder, so they are removed even on
            // failure, or other tests in the collection would see them.
            try
            {
                DataGridViewRow[] objRows = RunBackup(new ArrayList { "ann@example.com" }, MakeAdminData(null), OUTPUT_MAILSTORE_TYPE.PST, true);

                // Cells 1 to 4 hold the per-kind counts: four mails, two contacts, two events and
                // one document.
                Assert.Equal(new[] { "4", "2", "2", "1" }, objRows.Single().Cells.Cast<DataGridViewCell>().Skip(1).Take(4).Select(c => c.Value.ToString()).ToArray());
                // A PST backup goes under a domain subfolder, with a ".pst.d" folder beside the
                // store that holds one .msg per item.
                string strStore = Path.Combine(m_strDestination, "ann@example.com", "example.com", "ann@example.com.pst.d");
                Assert.Equal(new[] { "Review.msg", "Standup.msg" }, Directory.GetFiles(Path.Combine(strStore, "Calendar", "ann@example.com"), "*.msg").Select(Path.GetFileName).OrderBy(f => f).ToArray());
                Assert.Equal(new[] { "Carol Cole.msg", "Dave Dunn.msg" }, Directory.GetFiles(Path.Combine(strStore, "Contact", "ann@example.com"), "*.msg").Select(Path.GetFileName).OrderBy(f => f).ToArray());
                // Documents are copied as they are into the user's Documents folder, outside the
                // store.
                Assert.Equal("some notes", File.ReadAllText(Path.Combine(m_strDestination, "ann@example.com", "Documents", "notes.txt")));
            }
            finally
            {
                Directory.Delete(Path.Combine(strUser, "calendar"), true);
                Directory.Delete(Path.Combine(strUser, "contacts"), true);
                Directory.Delete(Path.Combine(strUser, "drive"), true);
            }
        }

        /// <summary>
        /// A user's Google sign-in as the browser would leave it: a token of the stand-in server's sign-in, stored where the
        /// broker's data store (&lt;exe dir&gt;/GoogleApiAuth/...) reads it.
        /// </summary>
        internal static void StoreToken(string p_strStore, string p_strUser)
        {
            using (WebClient objClient = new WebClient())
            {
                string strAnswer = Encoding.UTF8.GetString(objClient.UploadValues(System.Configuration.ConfigurationManager.AppSettings["GoogleTokenUri"],
                    new System.Collections.Specialized.NameValueCollection { { "grant_type", "refresh_token" }, { "refresh_token", "1//stand-in-" + p_strUser } }));
                TokenResponse objToken = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenResponse>(strAnswer);
                // The refresh token is put back because a refresh answer may leave it out.
                // IssuedUtc set to now makes the stored token count as unexpired.
                objToken.RefreshToken = "1//stand-in-" + p_strUser;
                objToken.IssuedUtc = DateTime.UtcNow;
                // The true flag makes the path full rather than relative to the user's profile,
                // and the token is stored under the user's address as key.
                new FileDataStore(Path.Combine(Application.StartupPath, "GoogleApiAuth", p_strStore), true).StoreAsync(p_strUser, objToken).Wait();
            }
        }

        [Fact]
        public void CsvUsersAreCheckedInTheDirectoryAndTheKnownOneIsBackedUpIntoPst()
        {
            string strCsv = Path.Combine(m_strDestination, "users.csv");
            // One user the directory knows and one it does not, so both the accepted list and the
            // alert are exercised.
            File.WriteAllText(strCsv, "ann@example.com\nnobody@example.com\n");
            // The store folder is named after the admin, which must match the m_strAdminID set
            // below.
            StoreToken(Path.Combine("DomainUser", "bob@example.com"), "bob@example.com");
            OathUserProfile objProfile = new OathUserProfile(MakeAdminData(strCsv)) { m_strAdminID = "bob@example.com" };
            ArrayList objUsers = null;
            AdminData objAdminData = null;
            objProfile.OnUpdateList += (users, admin) => { objUsers = users; objAdminData = admin; };
            List<string> objAlerts = new List<string>();
            // Collects alert texts and closes the dialogs so the lookup cannot block waiting for a
            // click.
            using (BackupTests.CloseAlerts(objAlerts))
            {
                objProfile.GetFromOath();
                BackupTests.Wait(() => objAlerts.Count > 0, 30);
            }
            // OnUpdateList fires here, handing on only the users the directory accepted, together
            // with the admin data.
            objProfile.ProcessOnNextButtonClick();

            Assert.Equal(new[] { "ann@example.com" }, objUsers.Cast<string>().ToArray());
            Assert.Contains("invalid user ID", objAlerts.Single());
            DataGridViewRow[] objRows = RunBackup(objUsers, objAdminData, OUTPUT_MAILSTORE_TYPE.PST);
            Assert.Equal("4", objRows.Single().Cells[1].Value.ToString());
            string strStore = Path.Combine(m_strDestination, "ann@example.com", "example.com", "ann@example.com.pst");
            Assert.True(File.Exists(strStore));
            // The items are written as .msg files under the store's ".pst.d" folder, in a
            // subfolder per kind.
            Assert.True(Directory.GetFiles(strStore + ".d", "Project planPrinoVex.msg", SearchOption.AllDirectories).Any());
        }
    }
}

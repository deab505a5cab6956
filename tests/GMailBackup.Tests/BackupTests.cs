using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataSourceCommon;
using GMailBackup.Controlls;
using MimeKit;
using Xunit;

namespace GMailBackup.Tests
{
    /// <summary>Password backups as the progress grid runs them, against the stand-in server.</summary>
    [Collection("Stand-in server")]
    public class BackupTests : IDisposable
    {
        private readonly StandInServer m_objServer;
        private readonly string m_strDestination = Path.Combine(Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N"));

        public BackupTests(StandInServer p_objServer)
        {
            m_objServer = p_objServer;
            Directory.CreateDirectory(m_strDestination);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDestination, true);
        }

        /// <summary>Runs the progress grid as FrmMain.LoadMultiUserProgressDetails starts it (the demo) and returns the grid's rows.</summary>
        internal static DataGridViewRow[] RunBackup(ListDictionary p_objUsers, OUTPUT_MAILSTORE_TYPE p_enumFormat, string p_strDestination, bool p_bDeleteAfterDownload = false,
                                                     DateTime? p_dtFrom = null, DateTime? p_dtTo = null, System.Collections.ArrayList p_objIncludeFolders = null, bool p_bOthers = false)
        {
            return Run(Progress(p_objUsers, p_enumFormat, p_strDestination, p_bDeleteAfterDownload, p_dtFrom, p_dtTo, p_objIncludeFolders, p_bOthers));
        }

        /// <summary>The progress grid of a password backup with these download options, as FrmMain.LoadMultiUserProgressDetails makes it (the demo).</summary>
        internal static MutiUserBackUpControlProgress Progress(ListDictionary p_objUsers, OUTPUT_MAILSTORE_TYPE p_enumFormat, string p_strDestination, bool p_bDeleteAfterDownload = false,
                                                               DateTime? p_dtFrom = null, DateTime? p_dtTo = null, System.Collections.ArrayList p_objIncludeFolders = null,
                                                               bool p_bOthers = false, DataTable p_objThrottle = null)
        {
            ClsGMailDownLoadOptions objOptions = new ClsGMailDownLoadOptions(true, p_bOthers, p_bOthers, p_bOthers, false, p_enumFormat, p_strDestination,
                p_dtFrom ?? DateTime.MinValue, p_dtTo ?? DateTime.MinValue, p_bDeleteAfterDownload, "1", Path.Combine(p_strDestination, "TempFolder"), p_objThrottle,
                p_objIncludeFolders != null, p_objIncludeFolders);
            return new MutiUserBackUpControlProgress(objOptions, p_objUsers, true);
        }

        /// <summary>The users' Google sign-in as the browser would leave it (README, "Signing in"), for the categories beside the mail.</summary>
        private static void SignIn(System.Collections.ICollection p_objUserNames)
        {
            string strAuth = Path.Combine(Application.StartupPath, "GoogleApiAuth");
            Directory.CreateDirectory(strAuth);
            File.WriteAllText(Path.Combine(strAuth, "client_secret.json"), "{\"installed\":{\"client_id\":\"stand-in\",\"client_secret\":\"stand-in\"}}");
            foreach (string strUserName in p_objUserNames)
            {
                OAuthBackupTests.StoreToken(strUserName.Split('@')[0], strUserName);
            }
        }

        /// <summary>Shows the progress grid in a window, starts its backup, runs p_actStarted with the grid, waits until all users are done, runs p_actDone while its window is still open, and returns the grid's rows.</summary>
        internal static DataGridViewRow[] Run(MutiUserBackUpControlProgress objProgress, Action p_actDone = null, Action<DataGridView> p_actStarted = null)
        {
            objProgress.Dock = DockStyle.Fill;
            bool bCompleted = false;
            objProgress.OnAllUsersCompleted += (count, table) => bCompleted = true;
            System.Collections.Generic.List<string> lstAlerts = new System.Collections.Generic.List<string>();
            using (Form objForm = new Form())
            using (Timer objAlertCloser = CloseAlerts(lstAlerts))
            {
                objForm.Controls.Add(objProgress);
                objForm.Show();
                DataGridView objGrid = (DataGridView)objProgress.Controls.Find("sysUserNameGridView", true).Single();
                objProgress.StartMultiUserBackUpBackUp();
                p_actStarted?.Invoke(objGrid);
                Wait(() => bCompleted, 90);
                Assert.True(bCompleted, "the backup did not complete; alerts: " + string.Join(" | ", lstAlerts));
                p_actDone?.Invoke();
                return objGrid.Rows.Cast<DataGridViewRow>().ToArray();
            }
        }

        /// <summary>Lets the window's events run until p_funcDone holds or p_iSeconds have passed.</summary>
        internal static bool Wait(Func<bool> p_funcDone, int p_iSeconds)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(p_iSeconds);
            while (!p_funcDone() && DateTime.Now < dtEnd)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Application.DoEvents();
            return p_funcDone();
        }

        /// <summary>The data source that the progress grid runs for a user.</summary>
        private static GoogleMailDownloaderDataSource.GMailDownloaderDataSource DataSourceOf(MutiUserBackUpControlProgress p_objProgress, string p_strUser)
        {
            System.Reflection.FieldInfo objField = typeof(MutiUserBackUpControlProgress).GetField("m_HTReaderIdNObj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)((System.Collections.Hashtable)objField.GetValue(p_objProgress))[p_strUser];
        }

        /// <summary>The Pause / Resume link of the grid's first row, as a click on it raises it.</summary>
        private static void ClickAction(DataGridView p_objGrid)
        {
            p_objGrid.CurrentCell = p_objGrid.Rows[0].Cells[6];
            typeof(DataGridView).GetMethod("OnCellContentClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(p_objGrid, new object[] { new DataGridViewCellEventArgs(6, 0) });
        }

        /// <summary>Closes the program's alerts (MessageBoxForm, modal) as they come up and keeps their text, so that none holds a test up.</summary>
        internal static Timer CloseAlerts(System.Collections.Generic.List<string> p_lstAlerts)
        {
            Timer objTimer = new Timer { Interval = 200 };
            objTimer.Tick += (s, e) =>
            {
                foreach (Form objAlert in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    p_lstAlerts.Add((string)objAlert.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(objAlert));
                    objAlert.Close();
                }
            };
            objTimer.Start();
            return objTimer;
        }

        [Fact]
        public void OneAccountIsBackedUpAsEmlInItsLabelFolders()
        {
            DataGridViewRow[] objRows = RunBackup(new ListDictionary { { "ann@example.com", "annpass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination);

            string strUser = Path.Combine(m_strDestination, "ann@example.com");
            Assert.Equal("4", objRows.Single().Cells[1].Value.ToString());
            Assert.True(File.Exists(Path.Combine(strUser, "INBOX", "Hello AnnPrinoVex.eml")));
            Assert.True(File.Exists(Path.Combine(strUser, "[Gmail]", "Sent Mail", "Re_ LunchPrinoVex.eml")) || File.Exists(Path.Combine(strUser, "[Gmail]", "Sent Mail", "Re: LunchPrinoVex.eml")));
            Assert.True(File.Exists(Path.Combine(strUser, "Work", "Project planPrinoVex.eml")));
            MimeMessage objReport = MimeMessage.Load(Path.Combine(strUser, "INBOX", "Report attachedPrinoVex.eml"));
            Assert.Equal("report.txt", objReport.Attachments.OfType<MimePart>().Single().FileName);
            Assert.Equal("carol@PrinoVex.com", objReport.From.Mailboxes.Single().Address);
        }

        [Fact]
        public void AMailInAnEightBitCharsetKeepsItsBytes()
        {
            System.Text.Encoding objLatin1 = System.Text.Encoding.GetEncoding(28591);
            Directory.CreateDirectory(m_objServer.MailPath("jay@example.com", "INBOX"));
            File.WriteAllBytes(Path.Combine(m_objServer.MailPath("jay@example.com", "INBOX"), "menu.eml"), objLatin1.GetBytes(
                "From: bob@example.com\r\nTo: jay@example.com\r\nSubject: Menu\r\nDate: Mon, 02 Mar 2026 10:00:00 +0000\r\nMessage-ID: <menu@example.com>\r\n"
                + "MIME-Version: 1.0\r\nContent-Type: text/plain; charset=iso-8859-1\r\nContent-Transfer-Encoding: 8bit\r\n\r\nCaf\u00e9 cr\u00e8me\r\n"));
            m_objServer.AddAccount("jay@example.com", "jaypass");

            RunBackup(new ListDictionary { { "jay@example.com", "jaypass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination);

            string strWritten = objLatin1.GetString(File.ReadAllBytes(Directory.GetFiles(Path.Combine(m_strDestination, "jay@example.com", "INBOX"), "*.eml").Single()));
            Assert.Contains("Caf\u00e9 cr\u00e8me", strWritten);
        }

        [Fact]
        public void CsvOfTwoAccountsIsBackedUpAsMbox()
        {
            string strCsv = Path.Combine(m_strDestination, "users.csv");
            File.WriteAllText(strCsv, "ann@example.com,annpass\nbob@example.com,bobpass\n");
            ListDictionary objUsers = null;
            CreateMultiUserProfie objProfile = new CreateMultiUserProfie("", "@", "", false, null, null);
            objProfile.OnUpdateDictionary += d => objUsers = d;
            objProfile.GetAllUserFromCSVFile(strCsv);
            objProfile.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "Next").PerformClick();

            DataGridViewRow[] objRows = RunBackup(objUsers, OUTPUT_MAILSTORE_TYPE.MBOX, m_strDestination);

            Assert.Equal(new[] { "4", "1" }, objRows.Select(r => r.Cells[1].Value.ToString()).ToArray());
            string[] strAnnInbox = File.ReadAllLines(Path.Combine(m_strDestination, "ann@example.com", "INBOX", "INBOX.mbox"));
            Assert.Equal(2, strAnnInbox.Count(l => l.StartsWith("From ")));
            Assert.Contains("Subject: Hello AnnPrinoVex", strAnnInbox);
            Assert.Contains("Subject: Hi BobPrinoVex", File.ReadAllLines(Path.Combine(m_strDestination, "bob@example.com", "INBOX", "INBOX.mbox")));
        }

        private static MimeMessage ReadMsg(string p_strMsgPath)
        {
            string strEml = p_strMsgPath + ".eml";
            MsgKit.Converter.ConvertMsgToEml(p_strMsgPath, strEml);
            return MimeMessage.Load(strEml);
        }

        [Fact]
        public void OneAccountIsBackedUpAsMsgFiles()
        {
            DataGridViewRow[] objRows = RunBackup(new ListDictionary { { "ann@example.com", "annpass" } }, OUTPUT_MAILSTORE_TYPE.MSG, m_strDestination);

            Assert.Equal("4", objRows.Single().Cells[1].Value.ToString());
            MimeMessage objMail = ReadMsg(Path.Combine(m_strDestination, "ann@example.com", "INBOX", "Hello AnnPrinoVex.msg"));
            Assert.Equal("Hello AnnPrinoVex", objMail.Subject);
            Assert.Equal("bob@PrinoVex.com", objMail.From.Mailboxes.Single().Address);
            Assert.Contains("Body of Hello Ann.", objMail.TextBody);
            Assert.True(File.Exists(Path.Combine(m_strDestination, "ann@example.com", "Work", "Project planPrinoVex.msg")));
        }

        [Fact]
        public void OneAccountIsBackedUpIntoThePstStore()
        {
            DataGridViewRow[] objRows = RunBackup(new ListDictionary { { "ann@example.com", "annpass" } }, OUTPUT_MAILSTORE_TYPE.PST, m_strDestination);

            Assert.Equal("4", objRows.Single().Cells[1].Value.ToString());
            string strStore = Path.Combine(m_strDestination, "ann@example.com", "ann@example.com.pst");
            Assert.True(File.Exists(strStore));
            MimeMessage objMail = ReadMsg(Path.Combine(strStore + ".d", "ann@example.com", "Work", "Project planPrinoVex.msg"));
            Assert.Equal("Project planPrinoVex", objMail.Subject);
            Assert.Contains("Body of Project plan.", objMail.TextBody);
        }

        [Fact]
        public void WrongPasswordIsReportedAsWrongCredentials()
        {
            DataGridViewRow[] objRows = RunBackup(new ListDictionary { { "ann@example.com", "not-the-password" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination);

            Assert.Equal("Wrong Credentials", objRows.Single().Cells[5].Value.ToString());
            Assert.Equal("0", objRows.Single().Cells[1].Value.ToString());
        }

        private string[] WrittenMails(string p_strUser)
        {
            return Directory.GetFiles(Path.Combine(m_strDestination, p_strUser), "*.eml", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void DateRangeKeepsTheMailsOfItsDaysOnly()
        {
            DataGridViewRow[] objRows = RunBackup(new ListDictionary { { "ann@example.com", "annpass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination, false, new DateTime(2026, 3, 5), new DateTime(2026, 3, 11));

            Assert.Equal("2", objRows.Single().Cells[1].Value.ToString());
            Assert.Equal(new[] { "Re: LunchPrinoVex.eml", "Report attachedPrinoVex.eml" }, WrittenMails("ann@example.com"));
        }

        [Fact]
        public void OnlyTheListedLabelsAreRead()
        {
            // The download options hand the label names on in capitals, as the reader compares them.
            DataGridViewRow[] objRows = RunBackup(new ListDictionary { { "ann@example.com", "annpass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination, p_objIncludeFolders: new System.Collections.ArrayList { "WORK" });

            Assert.Equal("1", objRows.Single().Cells[1].Value.ToString());
            Assert.Equal(new[] { "Project planPrinoVex.eml" }, WrittenMails("ann@example.com"));
        }

        [Fact]
        public void MailsAreDeletedOnTheServerOnceWritten()
        {
            m_objServer.WriteMail("cy@example.com", "INBOX", "1.eml", "To delete", "Bob <bob@example.com>", "Mon, 02 Mar 2026 10:00:00 +0000", null);
            m_objServer.WriteMail("cy@example.com", "INBOX", "2.eml", "Also to delete", "Bob <bob@example.com>", "Mon, 02 Mar 2026 11:00:00 +0000", null);
            m_objServer.AddAccount("cy@example.com", "cypass");

            RunBackup(new ListDictionary { { "cy@example.com", "cypass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination, true);

            Assert.Equal(new[] { "Also to deletePrinoVex.eml", "To deletePrinoVex.eml" }, WrittenMails("cy@example.com"));
            Assert.Empty(Directory.GetFiles(m_objServer.MailPath("cy@example.com", "INBOX"), "*.eml"));
        }

        [Fact]
        public void TheDemoWritesAHundredMailsOfAUser()
        {
            m_objServer.AddAccountWithMails("dan@example.com", "danpass", 101);

            DataGridViewRow[] objRows = RunBackup(new ListDictionary { { "dan@example.com", "danpass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination);

            Assert.Equal("100", objRows.Single().Cells[1].Value.ToString());
            Assert.Equal(100, WrittenMails("dan@example.com").Length);
        }

        [Fact]
        public void TheDemoWritesTwentyFiveContactsCalendarsAndDocumentsOfAUser()
        {
            m_objServer.WriteMail("hal@example.com", "INBOX", "1.eml", "Hi Hal", "Bob <bob@example.com>", "Mon, 02 Mar 2026 10:00:00 +0000", null);
            m_objServer.AddAccount("hal@example.com", "halpass");
            Directory.CreateDirectory(Path.Combine(m_objServer.DataFolder, "hal@example.com", "contacts"));
            Directory.CreateDirectory(Path.Combine(m_objServer.DataFolder, "hal@example.com", "calendar"));
            Directory.CreateDirectory(Path.Combine(m_objServer.DataFolder, "hal@example.com", "drive"));
            for (int i = 0; i < 26; i++)
            {
                File.WriteAllText(Path.Combine(m_objServer.DataFolder, "hal@example.com", "calendar", "cal" + i + ".ics"), CalendarOfTwoEvents);
                File.WriteAllText(Path.Combine(m_objServer.DataFolder, "hal@example.com", "drive", "doc" + i + ".txt"), "document " + i);
            }
            File.WriteAllText(Path.Combine(m_objServer.DataFolder, "hal@example.com", "contacts", "all.vcf"), string.Concat(Enumerable.Range(0, 26).Select(i =>
                "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Friend " + i + "\r\nN:" + i + ";Friend;;;\r\nEMAIL:friend" + i + "@example.com\r\nEND:VCARD\r\n")));
            ListDictionary objUsers = new ListDictionary { { "hal@example.com", "halpass" } };
            SignIn(objUsers.Keys);

            DataGridViewRow[] objRows = RunBackup(objUsers, OUTPUT_MAILSTORE_TYPE.MBOX, m_strDestination, p_bOthers: true);

            Assert.Equal(new[] { "25", "25", "25" }, objRows.Single().Cells.Cast<DataGridViewCell>().Skip(2).Take(3).Select(c => c.Value.ToString()).ToArray());
            Assert.Equal(25, Directory.GetFiles(Path.Combine(m_strDestination, "hal@example.com", "Contacts"), "*.vcf").Length);
            Assert.Equal(25, Directory.GetFiles(Path.Combine(m_strDestination, "hal@example.com", "Calendars"), "*.ics").Length);
            Assert.Equal(25, Directory.GetFiles(Path.Combine(m_strDestination, "hal@example.com", "Documents")).Length);
        }

        [Fact]
        public void APausedUserResumesWhereItStoppedWithoutWritingAMailTwice()
        {
            m_objServer.AddAccountWithMails("eve@example.com", "evepass", 99);
            MutiUserBackUpControlProgress objProgress = Progress(new ListDictionary { { "eve@example.com", "evepass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination);
            Run(objProgress, p_actStarted: objGrid =>
            {
                Assert.True(Wait(() => objGrid.Rows.Count > 0 && "In Progress".Equals(objGrid.Rows[0].Cells[5].Value), 30));
                ClickAction(objGrid);
                Assert.Equal("Resume", objGrid.Rows[0].Cells[6].Value);
                Wait(() => false, 3);
                int iPaused = WrittenMails("eve@example.com").Length;
                Wait(() => false, 2);
                Assert.Equal(iPaused, WrittenMails("eve@example.com").Length);
                Assert.InRange(iPaused, 1, 98);
                string strState = File.ReadAllText(DataSourceOf(objProgress, "eve@example.com").m_StrSerializePath);
                Assert.True(strState.Contains("eve@example.com") && !strState.Contains("evepass"), "the saved state holds the password as text");
                ClickAction(objGrid);
            });
            Assert.Equal(Enumerable.Range(0, 99).Select(i => "Mail " + i + "PrinoVex.eml").OrderBy(f => f).ToArray(), WrittenMails("eve@example.com"));
        }

        [Fact]
        public void AUserResumedAfterTheServerConnectionDroppedGoesOnWithTheFolderItWasReading()
        {
            m_objServer.AddAccountWithMails("gus@example.com", "guspass", 99);
            Run(Progress(new ListDictionary { { "gus@example.com", "guspass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination), p_actStarted: objGrid =>
            {
                Assert.True(Wait(() => Directory.Exists(Path.Combine(m_strDestination, "gus@example.com")) && WrittenMails("gus@example.com").Length > 0, 30));
                m_objServer.Stop();
                try
                {
                    Assert.True(Wait(() => "Resume".Equals(objGrid.Rows[0].Cells[6].Value), 30), "the dropped connection left no Resume");
                    Assert.InRange(WrittenMails("gus@example.com").Length, 1, 98);
                }
                finally
                {
                    m_objServer.Start();
                }
                ClickAction(objGrid);
            });
            Assert.Equal(Enumerable.Range(0, 99).Select(i => "Mail " + i + "PrinoVex.eml").OrderBy(f => f).ToArray(), WrittenMails("gus@example.com"));
        }

        [Fact]
        public void TheGridTakesTheMouseOffTheCellsItReplacesWhenAUserCompletesAndWhenItsFolderLinkIsClicked()
        {
            MutiUserBackUpControlProgress objProgress = Progress(new ListDictionary { { "ann@example.com", "annpass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination);
            DataGridView objGrid = (DataGridView)objProgress.Controls.Find("sysUserNameGridView", true).Single();
            System.Reflection.BindingFlags enumFlags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // The mouse moved onto a cell of the grid, as the window hands the grid the move (an exception here is one on the window's thread).
            Action<int> mouseTo = p_iColumn =>
            {
                System.Drawing.Rectangle objCell = objGrid.GetCellDisplayRectangle(p_iColumn, 0, false);
                typeof(DataGridView).GetMethod("OnMouseMove", enumFlags).Invoke(objGrid, new object[] { new MouseEventArgs(MouseButtons.None, 0, objCell.X + 2, objCell.Y + 2, 0) });
            };
            objGrid.RowsAdded += (s, e) => objGrid.BeginInvoke(new Action(() => mouseTo(6)));

            DataGridViewRow objRow = Run(objProgress, () =>
            {
                mouseTo(0);
                // The Status cell's "Click Here" makes it a link to the user's folder.
                mouseTo(5);
                typeof(DataGridView).GetMethod("OnCellMouseClick", enumFlags).Invoke(objGrid, new object[] { new DataGridViewCellMouseEventArgs(5, 0, 2, 2, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                mouseTo(0);
            }).Single();

            Assert.Equal(7, objRow.Cells.Count);
            Assert.Equal(Path.Combine(m_strDestination, "ann@example.com"), objRow.Cells[5].Value);
            Assert.IsType<DataGridViewLinkCell>(objRow.Cells[5]);
            Assert.Equal("Complete", objRow.Cells[6].Value);
            Assert.IsType<DataGridViewTextBoxCell>(objRow.Cells[6]);
        }

        [Fact]
        public void AMailWrittenUnderAShorterPathIsInTheEndReport()
        {
            string strSubject = "Long " + new string('x', 200);
            m_objServer.WriteMail("fay@example.com", "INBOX", "1.eml", strSubject, "Bob <bob@example.com>", "Mon, 02 Mar 2026 10:00:00 +0000", null);
            m_objServer.AddAccount("fay@example.com", "faypass");
            MutiUserBackUpControlProgress objProgress = Progress(new ListDictionary { { "fay@example.com", "faypass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination);
            DataTable objReport = null;
            objProgress.OnAllUsersCompleted += (count, table) => objReport = table;

            Run(objProgress);

            string strWritten = Directory.GetFiles(Path.Combine(m_strDestination, "fay@example.com"), "*.eml", SearchOption.AllDirectories).Single();
            Assert.Equal(Path.Combine(m_strDestination, "fay@example.com", "CDTPL"), Path.GetDirectoryName(strWritten));
            DataRow objRow = objReport.Rows.Cast<DataRow>().Single();
            Assert.Equal(Path.Combine(m_strDestination, "fay@example.com", "INBOX", strSubject + "PrinoVex.eml"), objRow["Original File Path"]);
            Assert.Equal(strWritten, objRow["Changed File Path"]);
        }

        [Fact]
        public void TheThrottleSlotOfThePreferencesReachesTheReader()
        {
            DataTable objThrottle = null;
            using (GMailBackup.Dialog.ThrottleValue objPreferences = new GMailBackup.Dialog.ThrottleValue())
            {
                objPreferences.OnThrottleInfo += t => objThrottle = t;
                objPreferences.Show();
                Func<string, Control> find = p_strName => objPreferences.Controls.Find(p_strName, true).Single();
                ((DateTimePicker)find("dt_FromTime")).Value = DateTime.Today.AddHours(9);
                ((DateTimePicker)find("dt_ToTime")).Value = DateTime.Today.AddHours(17);
                ((NumericUpDown)find("nThrotlevalue")).Value = 50;
                ((Button)find("btnAdd")).PerformClick();
                ((NumericUpDown)find("nBandwidthvalue")).Value = 2;
                ((ComboBox)find("cbUnit")).Text = "mbps";
                ((Button)find("btnOk")).PerformClick();
            }
            MutiUserBackUpControlProgress objProgress = Progress(new ListDictionary { { "ann@example.com", "annpass" } }, OUTPUT_MAILSTORE_TYPE.EML, m_strDestination, p_objThrottle: objThrottle);

            Assert.Equal("4", Run(objProgress).Single().Cells[1].Value.ToString());
            System.Reflection.BindingFlags enumFlags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;
            object objSource = DataSourceOf(objProgress, "ann@example.com");
            object objReader = objSource.GetType().GetField("m_Reader2Obj", enumFlags).GetValue(objSource);
            TORTEZA.MailExaminerCommon.DownloadParams objParams = (TORTEZA.MailExaminerCommon.DownloadParams)objReader.GetType().GetField("m_downLoadParams", enumFlags).GetValue(objReader);
            TORTEZA.MailExaminerCommon.ThrottleOptions objSlot = objParams.ThrottleValueList.Single();
            Assert.Equal(new object[] { DateTime.Today.AddHours(9), DateTime.Today.AddHours(17), 2000L, 50f },
                         new object[] { objSlot.StartTime, objSlot.EndTime, objSlot.Throttlingkbps, objSlot.ThrottlingPercentage });
        }

        /// <summary>A calendar of two events as the stand-in server reads it from a user's calendar folder.</summary>
        internal const string CalendarOfTwoEvents = "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//test//EN\r\n"
                + "BEGIN:VEVENT\r\nUID:e1@example.com\r\nDTSTART:20260310T100000Z\r\nDTEND:20260310T110000Z\r\nSUMMARY:Standup\r\nORGANIZER:mailto:ann@example.com\r\nEND:VEVENT\r\n"
                + "BEGIN:VEVENT\r\nUID:e2@example.com\r\nDTSTART:20260312T100000Z\r\nDTEND:20260312T120000Z\r\nSUMMARY:Review\r\nORGANIZER:mailto:ann@example.com\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";

        /// <summary>Two contacts as the stand-in server reads them from a user's contacts folder.</summary>
        internal const string TwoContacts = "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Carol Cole\r\nN:Cole;Carol;;;\r\nEMAIL:carol@example.com\r\nEND:VCARD\r\n"
                + "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Dave Dunn\r\nN:Dunn;Dave;;;\r\nEMAIL:dave@example.com\r\nEND:VCARD\r\n";

        /// <summary>Puts two contacts, a calendar of two events and a document in ann's data and runs the backup with all four categories.</summary>
        private DataGridViewRow[] RunWithContactsCalendarAndDocuments(ListDictionary p_objUsers, OUTPUT_MAILSTORE_TYPE p_enumFormat)
        {
            string strUser = Path.Combine(m_objServer.DataFolder, "ann@example.com");
            Directory.CreateDirectory(Path.Combine(strUser, "contacts"));
            Directory.CreateDirectory(Path.Combine(strUser, "calendar"));
            Directory.CreateDirectory(Path.Combine(strUser, "drive"));
            File.WriteAllText(Path.Combine(strUser, "contacts", "friends.vcf"), TwoContacts);
            File.WriteAllText(Path.Combine(strUser, "calendar", "primary.ics"), CalendarOfTwoEvents);
            File.WriteAllText(Path.Combine(strUser, "drive", "notes.txt"), "some notes");
            SignIn(p_objUsers.Keys);
            try
            {
                return RunBackup(p_objUsers, p_enumFormat, m_strDestination, p_bOthers: true);
            }
            finally
            {
                Directory.Delete(Path.Combine(strUser, "contacts"), true);
                Directory.Delete(Path.Combine(strUser, "calendar"), true);
                Directory.Delete(Path.Combine(strUser, "drive"), true);
            }
        }

        [Fact]
        public void ContactsCalendarAndDocumentsGoWithTheMailsIntoThePstStore()
        {
            DataGridViewRow[] objRows = RunWithContactsCalendarAndDocuments(new ListDictionary { { "ann@example.com", "annpass" } }, OUTPUT_MAILSTORE_TYPE.PST);

            Assert.Equal(new[] { "4", "1", "2", "1" }, objRows.Single().Cells.Cast<DataGridViewCell>().Skip(1).Take(4).Select(c => c.Value.ToString()).ToArray());
            string strStore = Path.Combine(m_strDestination, "ann@example.com", "ann@example.com.pst.d");
            Assert.Equal(new[] { "carol@example.com.msg", "dave@example.com.msg" }, Directory.GetFiles(Path.Combine(strStore, "Contacts"), "*.msg").Select(Path.GetFileName).OrderBy(f => f).ToArray());
            Assert.Equal(2, Directory.GetFiles(Path.Combine(strStore, "Calendar", "ann@example.com"), "*.msg").Length);
            Assert.Equal("some notes", File.ReadAllText(Path.Combine(m_strDestination, "ann@example.com", "Documents", "notes.txt")));
        }

        [Fact]
        public void BesideMboxMailsContactsAreVCardsAndTheCalendarAnICalendarFileAndAUserWithNoneGetsNone()
        {
            DataGridViewRow[] objRows = RunWithContactsCalendarAndDocuments(new ListDictionary { { "ann@example.com", "annpass" }, { "bob@example.com", "bobpass" } }, OUTPUT_MAILSTORE_TYPE.MBOX);

            Assert.Equal(new[] { "4 1 2 1", "1 0 0 0" }, objRows.Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Skip(1).Take(4).Select(c => c.Value.ToString()))).ToArray());
            string strAnn = Path.Combine(m_strDestination, "ann@example.com");
            Assert.Contains("FN;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:Dave Dunn", File.ReadAllText(Path.Combine(strAnn, "Contacts", "dave@example.com.vcf")));
            Assert.Contains("carol@example.com", File.ReadAllText(Path.Combine(strAnn, "Contacts", "carol@example.com.vcf")));
            string[] strCalendar = File.ReadAllLines(Path.Combine(strAnn, "Calendars", "ann@example.com.ics"));
            Assert.Equal(new[] { "SUMMARY:Standup", "SUMMARY:Review" }, strCalendar.Where(l => l.StartsWith("SUMMARY:")).ToArray());
            Assert.Equal("some notes", File.ReadAllText(Path.Combine(strAnn, "Documents", "notes.txt")));
            string strBob = Path.Combine(m_strDestination, "bob@example.com");
            Assert.False(Directory.Exists(Path.Combine(strBob, "Contacts")) && Directory.EnumerateFiles(Path.Combine(strBob, "Contacts")).Any());
        }
    }
}

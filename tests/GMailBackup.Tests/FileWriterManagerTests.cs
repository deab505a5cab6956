using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using DataSourceCommon;
using GoogleMailDownloaderDataSource;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using MimeKit;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using Xunit;

namespace GMailBackup.Tests
{
    /// <summary>FileWriterManager writing a user's items as the data source hands them on.</summary>
    public class FileWriterManagerTests : IDisposable
    {
        private readonly string m_strRoot = Path.Combine(Path.GetTempPath(), "fwm-" + Guid.NewGuid().ToString("N"));
        private readonly string m_strUserFolder;

        public FileWriterManagerTests()
        {
            m_strUserFolder = Path.Combine(m_strRoot, "out", "ann@example.com");
            Directory.CreateDirectory(m_strUserFolder);
        }

        public void Dispose()
        {
            Directory.Delete(m_strRoot, true);
        }

        private string MakeEml(string subject)
        {
            var message = new MimeMessage();
            message.From.Add(new MailboxAddress("Bob", "bob@example.com"));
            message.To.Add(new MailboxAddress("Ann", "ann@example.com"));
            message.Subject = subject;
            message.Body = new TextPart("html") { Text = "<html><body><p>Hello Ann</p></body></html>" };
            string path = Path.Combine(m_strRoot, Guid.NewGuid().ToString("N") + ".eml");
            message.WriteTo(path);
            return path;
        }

        // As the data source's ConvertMailToEml hands a reader's mail on.
        private bool WriteEml(FileWriterManager writer, string subject)
        {
            var mail = new Mail { Subject = subject, SenderEmailAddress = "bob@example.com", m_strEMLFilePath = MakeEml(subject), m_strFolderPath = "ann@example.com\\INBOX" };
            var entry = new OnWriteEmailEntry(mail, m_strUserFolder, OUTPUT_MAILSTORE_TYPE.EML);
            entry.CREATE_PARAMS_FOR_SINGLE_ITEM = new CreateParams { objGenericMsgItem = mail, DestinationFileNameWithoutExtension = m_strUserFolder };
            return writer.WriteEmailEntry(entry);
        }

        private static FileWriterManager EmlWriter()
        {
            var writer = new FileWriterManager();
            Assert.True(writer.CreateBackupFile(new OnWriteOutputFileFromUserName("ann@example.com", Path.GetDirectoryName(Path.GetTempPath()), OUTPUT_MAILSTORE_TYPE.EML)));
            return writer;
        }

        [Fact]
        public void MailIsWrittenAsEmlInItsLabelFolder_AndAClashGetsANewName()
        {
            var writer = EmlWriter();

            Assert.True(WriteEml(writer, "Quarterly report"));
            Assert.True(WriteEml(writer, "Quarterly report"));

            var first = MimeMessage.Load(Path.Combine(m_strUserFolder, "INBOX", "Quarterly report.eml"));
            Assert.Equal("Quarterly report", first.Subject);
            Assert.Equal("bob@example.com", first.From.Mailboxes.Single().Address);
            Assert.True(File.Exists(Path.Combine(m_strUserFolder, "INBOX", "Quarterly report(1).eml")));
        }

        [Fact]
        public void DemoMarksSubjectAndSenderOfTheWrittenMail()
        {
            var writer = EmlWriter();
            writer.m_IsDemoVersion = true;

            Assert.True(WriteEml(writer, "Invoice"));

            var written = MimeMessage.Load(Path.Combine(m_strUserFolder, "INBOX", "InvoicePrinoVex.eml"));
            Assert.Equal("InvoicePrinoVex", written.Subject);
            Assert.Equal("bob@PrinoVex.com", written.From.Mailboxes.Single().Address);
        }

        [Fact]
        public void ContactIsWrittenAsVCardInTheContactsFolder()
        {
            // The contact table as the data source's contact download builds it.
            var source = new GMailDownloaderDataSource(new ClsSourceCredentials(m_strRoot, "ann@example.com", "pw", 993, true, true, m_strRoot, null, null, null, null));
            var table = (DataTable)typeof(GMailDownloaderDataSource).GetMethod("createDataTable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(source, null);
            DataRow row = table.NewRow();
            row["First Name"] = "Carol";
            row["Last Name"] = "Smith";
            row["E-mail Address"] = "carol@example.com";
            row["Mobile Phone"] = "+1 555 0100";
            table.Rows.Add(row);
            string contacts = Path.Combine(m_strUserFolder, "Contacts");

            Assert.True(new FileWriterManager().WriteContactEntry(new OnWriteContactEntry("", contacts, table, false)));

            string vcard = File.ReadAllText(Path.Combine(contacts, "carol@example.com.vcf"));
            Assert.Contains("BEGIN:VCARD", vcard);
            Assert.Contains("Smith;Carol", vcard);
            Assert.Contains("+1 555 0100", vcard);
        }
    }
}
